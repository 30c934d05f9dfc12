// A plain stand-in for Unity's engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private readonly List<Component> myComponents = new List<Component>();
		private Transform myTransform;
		private bool myActiveSelf = true;

		public GameObject(string name, params Type[] components)
			: this(typeof(Transform), name)
		{
			SceneManager.AddRoot(this);
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		private GameObject(Type transformType, string name)
		{
			this.name = name;
			myTransform = (Transform)Activator.CreateInstance(transformType, true);
			Attach(myTransform);
		}

		public Transform transform
		{
			get { return myTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return myActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = myTransform.parent;
				return myActiveSelf && (parent == null || parent.EngineGameObject.activeInHierarchy);
			}
		}

		internal string EngineTag { get; set; } = "Untagged";

		internal SceneContent EngineScene { get; set; }

		public void SetActive(bool value)
		{
			if (myActiveSelf != value)
			{
				myActiveSelf = value;
				RefreshSubtree();
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component component in myComponents)
			{
				if (component is T found)
				{
					return found;
				}
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				return ReplaceTransform(componentType);
			}
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type requiredType = required.RequiredType;
				if (!requiredType.IsAbstract && !requiredType.IsInterface && FindComponent(requiredType) == null)
				{
					AddComponent(requiredType);
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			// As in Unity, a new mesh collider takes the mesh of the object's mesh filter.
			if (component is MeshCollider collider && FindComponent(typeof(MeshFilter)) is MeshFilter filter)
			{
				collider.sharedMesh = filter.sharedMesh;
			}
			// As in Unity, a new box collider fits the bounds of the object's mesh.
			if (component is BoxCollider box && FindComponent(typeof(MeshFilter)) is MeshFilter boxFilter && boxFilter.sharedMesh != null)
			{
				box.Center = boxFilter.sharedMesh.bounds.center;
				box.size = boxFilter.sharedMesh.bounds.size;
			}
			if (component is Behaviour behaviour)
			{
				behaviour.RefreshState();
			}
			return component;
		}

		/// <summary>
		/// Matches whole object names only, while Unity's Find also takes a slash-separated path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject root in SceneManager.AllRoots())
			{
				GameObject found = root.FindActive(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private GameObject FindActive(string name)
		{
			if (!activeInHierarchy)
			{
				return null;
			}
			if (this.name == name)
			{
				return this;
			}
			for (int i = 0; i < myTransform.childCount; i++)
			{
				GameObject found = myTransform.GetChild(i).EngineGameObject.FindActive(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private Component FindComponent(Type type)
		{
			return myComponents.Find(component => type.IsInstanceOfType(component));
		}

		private void Attach(Component component)
		{
			myComponents.Add(component);
			component.EngineGameObject = this;
			if (component is MonoBehaviour behaviour)
			{
				MonoBehaviour.Register(behaviour);
			}
		}

		internal void EngineRemoveComponent(Component component)
		{
			myComponents.Remove(component);
		}

		// Adding a RectTransform to an object with a plain Transform takes the Transform's place.
		private Component ReplaceTransform(Type transformType)
		{
			if (transformType.IsInstanceOfType(myTransform))
			{
				return null;
			}
			Transform replacement = (Transform)Activator.CreateInstance(transformType, true);
			replacement.EngineGameObject = this;
			replacement.TakePlaceOf(myTransform);
			myTransform.MarkDestroyed();
			myComponents[myComponents.IndexOf(myTransform)] = replacement;
			myTransform = replacement;
			return replacement;
		}

		internal List<GameObject> Subtree()
		{
			List<GameObject> result = new List<GameObject> { this };
			for (int i = 0; i < result.Count; i++)
			{
				Transform transform = result[i].myTransform;
				for (int child = 0; child < transform.childCount; child++)
				{
					result.Add(transform.GetChild(child).EngineGameObject);
				}
			}
			return result;
		}

		internal void RefreshSubtree()
		{
			foreach (GameObject gameObject in Subtree())
			{
				foreach (Component component in gameObject.myComponents.ToArray())
				{
					if (component is Behaviour behaviour)
					{
						behaviour.RefreshState();
					}
				}
			}
		}

		internal override void DestroyNow()
		{
			if (IsDestroyed)
			{
				return;
			}
			List<GameObject> subtree = Subtree();
			foreach (GameObject gameObject in subtree)
			{
				foreach (Component component in gameObject.myComponents.ToArray())
				{
					component.BeforeDestroy();
				}
			}
			if (IsDestroyed)
			{
				return;
			}
			myTransform.Detach();
			foreach (GameObject gameObject in subtree)
			{
				foreach (Component component in gameObject.myComponents)
				{
					component.MarkDestroyed();
				}
				gameObject.MarkGameObjectDestroyed();
			}
		}

		private void MarkGameObjectDestroyed()
		{
			base.DestroyNow();
		}

		// A new tree with copies of the components: their fields are copied as they are (shallow).
		internal override Object CloneObject()
		{
			GameObject copy = CloneTree();
			copy.name = name + "(Clone)";
			SceneManager.AddRoot(copy);
			copy.RefreshSubtree();
			return copy;
		}

		private GameObject CloneTree()
		{
			GameObject copy = new GameObject(myTransform.GetType(), name);
			copy.layer = layer;
			copy.EngineTag = EngineTag;
			copy.myActiveSelf = myActiveSelf;
			copy.myTransform.CopyLocalFrom(myTransform);
			foreach (Component component in myComponents)
			{
				if (component is Transform)
				{
					continue;
				}
				Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
				// Unlike Unity, every field, including private unserialised ones, is copied, and
				// references to objects inside the copied tree still point at the original tree
				// rather than at its copies.
				CopyFields(component, componentCopy);
				if (component is Behaviour behaviour)
				{
					((Behaviour)componentCopy).CopyEnabledFrom(behaviour);
				}
				copy.Attach(componentCopy);
			}
			for (int i = 0; i < myTransform.childCount; i++)
			{
				GameObject childCopy = myTransform.GetChild(i).EngineGameObject.CloneTree();
				childCopy.myTransform.AttachTo(copy.myTransform);
			}
			return copy;
		}

		private static void CopyFields(Component source, Component target)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(flags))
				{
					// A readonly field keeps what the copy's own constructor gave it.
					if (!field.IsInitOnly)
					{
						field.SetValue(target, field.GetValue(source));
					}
				}
			}
		}
	}
}
