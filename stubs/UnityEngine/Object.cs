// A plain stand-in for Unity's engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static readonly List<KeyValuePair<Object, float>> ourPendingDestroys = new List<KeyValuePair<Object, float>>();

		private string myName;
		private bool myIsDestroyed;

		public string name
		{
			get { return EngineName; }
			set { EngineName = value; }
		}

		internal virtual string EngineName
		{
			get { return myName; }
			set { myName = value; }
		}

		internal bool IsDestroyed
		{
			get { return myIsDestroyed; }
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null))
			{
				ourPendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!ReferenceEquals(obj, null))
			{
				obj.DestroyNow();
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject;
			if (target is Component component)
			{
				gameObject = component.EngineGameObject;
			}
			if (gameObject != null)
			{
				// Moves the root of the whole tree, while Unity applies this only to root objects
				// and warns for others.
				SceneManagement.SceneManager.MoveToDontDestroyOnLoad(gameObject.transform.Root().EngineGameObject);
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			// A null original throws NullReferenceException here, while Unity throws an
			// ArgumentException.
			return (T)original.CloneObject();
		}

		internal virtual Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.myIsDestroyed = false;
			return copy;
		}

		internal virtual void DestroyNow()
		{
			myIsDestroyed = true;
		}

		// Destroys what Destroy queued and is due; what their OnDestroy queues with no delay goes in the same pass.
		internal static void DestroyPending(float now)
		{
			while (true)
			{
				List<Object> due = new List<Object>();
				for (int i = ourPendingDestroys.Count - 1; i >= 0; i--)
				{
					if (ourPendingDestroys[i].Value <= now)
					{
						due.Insert(0, ourPendingDestroys[i].Key);
						ourPendingDestroys.RemoveAt(i);
					}
				}
				if (due.Count == 0)
				{
					return;
				}
				foreach (Object obj in due)
				{
					obj.DestroyNow();
				}
			}
		}

		private static bool IsMissing(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.myIsDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aMissing = IsMissing(a);
			bool bMissing = IsMissing(b);
			if (aMissing || bMissing)
			{
				return aMissing && bMissing;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsMissing(obj);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return myIsDestroyed;
			}
			return other is Object obj && this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
