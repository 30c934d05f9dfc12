// A plain stand-in for Unity's engine.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Transform : Component
	{
		private readonly List<Transform> myChildren = new List<Transform>();
		private Transform myParent;
		private Vector3 myLocalPosition = new Vector3(0f, 0f, 0f);
		private Quaternion myLocalRotation = Quaternion.identity;
		private Vector3 myLocalScale = new Vector3(1f, 1f, 1f);

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return LocalPositionValue; }
			set { LocalPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return myLocalRotation; }
			set { myLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return myLocalScale; }
			set { myLocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return myLocalRotation.eulerAngles; }
			set { myLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return myParent == null ? LocalPositionValue : myParent.LocalToWorld(LocalPositionValue); }
			set { LocalPositionValue = myParent == null ? value : myParent.WorldToLocal(value); }
		}

		public Quaternion rotation
		{
			get { return myParent == null ? myLocalRotation : myParent.rotation * myLocalRotation; }
			set { myLocalRotation = myParent == null ? value : Quaternion.Inverse(myParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return LocalToWorld(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return WorldToLocal(point);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(LocalPositionValue, myLocalRotation, myLocalScale);
				return myParent == null ? local : myParent.localToWorldMatrix * local;
			}
		}

		public Transform parent
		{
			get { return myParent; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return myChildren.Count; }
		}

		public Transform GetChild(int index)
		{
			return myChildren[index];
		}

		/// <summary>
		/// Only a direct child whose name matches exactly is found here. Unity's Find also accepts
		/// a path such as "Arm/Hand" and follows it down through the hierarchy, which this stub
		/// does not.
		/// </summary>
		public Transform Find(string name)
		{
			return myChildren.Find(child => child.name == name);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		// With worldPositionStays the object keeps its place, rotation and scale in the world; without, its local ones.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, myParent) || (parent != null && parent.IsInside(this)))
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = LossyScale();
			Detach();
			if (parent == null)
			{
				SceneManager.AddRoot(EngineGameObject);
			}
			else
			{
				AttachTo(parent);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = parent == null ? new Vector3(1f, 1f, 1f) : parent.LossyScale();
				myLocalScale = new Vector3(Divide(worldScale.x, parentScale.x, myLocalScale.x), Divide(worldScale.y, parentScale.y, myLocalScale.y), Divide(worldScale.z, parentScale.z, myLocalScale.z));
			}
			EngineGameObject.RefreshSubtree();
		}

		// A RectTransform places itself from its anchors instead.
		internal virtual Vector3 LocalPositionValue
		{
			get { return myLocalPosition; }
			set { myLocalPosition = value; }
		}

		internal Transform Root()
		{
			return myParent == null ? this : myParent.Root();
		}

		// Leaves the parent, or the scene for a root, with no life-cycle messages.
		internal void Detach()
		{
			if (myParent != null)
			{
				EngineGameObject.EngineScene = myParent.Root().EngineGameObject.EngineScene;
				myParent.myChildren.Remove(this);
				myParent = null;
			}
			else
			{
				SceneManager.RemoveRoot(EngineGameObject);
			}
		}

		internal void AttachTo(Transform parent)
		{
			myParent = parent;
			parent.myChildren.Add(this);
		}

		internal virtual void CopyLocalFrom(Transform source)
		{
			LocalPositionValue = source.LocalPositionValue;
			myLocalRotation = source.myLocalRotation;
			myLocalScale = source.myLocalScale;
		}

		internal void TakePlaceOf(Transform old)
		{
			CopyLocalFrom(old);
			myParent = old.myParent;
			if (myParent != null)
			{
				myParent.myChildren[myParent.myChildren.IndexOf(old)] = this;
			}
			foreach (Transform child in old.myChildren)
			{
				child.myParent = this;
				myChildren.Add(child);
			}
			old.myChildren.Clear();
			old.myParent = null;
		}

		private bool IsInside(Transform ancestor)
		{
			for (Transform current = this; current != null; current = current.myParent)
			{
				if (ReferenceEquals(current, ancestor))
				{
					return true;
				}
			}
			return false;
		}

		private Vector3 LossyScale()
		{
			Vector3 parentScale = myParent == null ? new Vector3(1f, 1f, 1f) : myParent.LossyScale();
			return new Vector3(parentScale.x * myLocalScale.x, parentScale.y * myLocalScale.y, parentScale.z * myLocalScale.z);
		}

		private Vector3 LocalToWorld(Vector3 point)
		{
			Vector3 inParent = LocalPositionValue + myLocalRotation * Vector3.Scale(myLocalScale, point);
			return myParent == null ? inParent : myParent.LocalToWorld(inParent);
		}

		private Vector3 WorldToLocal(Vector3 point)
		{
			Vector3 inParent = myParent == null ? point : myParent.WorldToLocal(point);
			Vector3 unrotated = Quaternion.Inverse(myLocalRotation) * (inParent - LocalPositionValue);
			return new Vector3(Divide(unrotated.x, myLocalScale.x, 0f), Divide(unrotated.y, myLocalScale.y, 0f), Divide(unrotated.z, myLocalScale.z, 0f));
		}

		private static float Divide(float value, float divisor, float whenZero)
		{
			return divisor == 0f ? whenZero : value / divisor;
		}
	}
}
