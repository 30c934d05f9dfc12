// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject myGameObject;

		public GameObject gameObject
		{
			get
			{
				ThrowIfDestroyed();
				return myGameObject;
			}
		}

		public Transform transform
		{
			get
			{
				ThrowIfDestroyed();
				return myGameObject != null ? myGameObject.transform : null;
			}
		}

		public string tag
		{
			get { return gameObject.EngineTag; }
			set { gameObject.EngineTag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		internal GameObject EngineGameObject
		{
			get { return myGameObject; }
			set { myGameObject = value; }
		}

		internal override string EngineName
		{
			get { return myGameObject != null ? myGameObject.name : base.EngineName; }
			set
			{
				if (myGameObject != null)
				{
					myGameObject.name = value;
				}
				else
				{
					base.EngineName = value;
				}
			}
		}

		// Sends OnDisable and OnDestroy where they are due; behaviours override it.
		internal virtual void BeforeDestroy()
		{
		}

		internal override void DestroyNow()
		{
			// Destroying a Transform is silently ignored here; Unity also refuses it, but logs an
			// error.
			if (IsDestroyed || this is Transform)
			{
				return;
			}
			BeforeDestroy();
			if (myGameObject != null)
			{
				myGameObject.EngineRemoveComponent(this);
			}
			base.DestroyNow();
		}

		internal void MarkDestroyed()
		{
			base.DestroyNow();
		}

		private void ThrowIfDestroyed()
		{
			if (IsDestroyed)
			{
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
			}
		}
	}
}
