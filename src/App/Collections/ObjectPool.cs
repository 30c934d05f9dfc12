/*
 * Keeps reusable BaseObject-derived items in two groups: an idle stack of disabled items parked
 * under a parent object, and a set of items currently handed out. Acquire pops an idle item or
 * creates a new one, and Release and ReleaseAll reset, disable and reparent items back onto the
 * idle stack. SetParent has to be called before Prewarm, Release or ReleaseAll, because each of
 * them adds items as children of that parent.
 */
using System.Collections.Generic;
using ni.game.based;
using UnityEngine;

namespace App.Collections
{
	public class ObjectPool<T> where T : BaseObject
	{
		private BaseObject parent;
		private Stack<T> idle;
		private HashSet<T> active;

		public ObjectPool()
		{
			idle = new Stack<T>();
			active = new HashSet<T>();
		}

		public void SetParent(BaseObject newParent)
		{
			this.parent = newParent;
		}

		/// <summary>
		/// Creates count items up front, each disabled and parked under the parent, so that later
		/// Acquire calls can pop them instead of creating new ones.
		/// </summary>
		public void Prewarm(int count)
		{
			for (int i = 0; i < count; i++)
			{
				T item = BaseObject.createObject<T>(null, true);
				item.setActive(false);
				this.parent.addChild(item, default(Vector3), false);
				this.idle.Push(item);
			}
		}

		public List<T> GetActive()
		{
			return new List<T>(active);
		}

        public T Acquire()
		{
			T item;
			if (this.idle.Count > 0)
			{
				item = this.idle.Pop();
				item.reset();
				this.active.Add(item);
				return item;
			}
			// A newly created item is neither reset nor reparented here; only items popped from
			// the idle stack get reset.
			item = BaseObject.createObject<T>(null, true);
			this.active.Add(item);
			return item;
		}

		public void Release(T item)
		{
			item.reset();
			item.setActive(false);
			this.active.Remove(item);
			this.parent.addChild(item, default(Vector3), false);
			this.idle.Push(item);
		}

		public void ReleaseAll()
		{
			foreach (T item in this.active)
			{
				item.reset();
				item.setActive(false);
				this.parent.addChild(item, default(Vector3), false);
				this.idle.Push(item);
			}
			this.active.Clear();
		}

		/// <summary>
		/// Destroys idle items only. Items still in the active set are left alone, so call
		/// ReleaseAll first if every item should go.
		/// </summary>
		public void destroyAll()
		{
			while (this.idle.Count > 0)
			{
				T item = this.idle.Pop();
				if (item != null)
				{
					item.destroy();
				}
			}
			this.idle.Clear();
		}

		public int CountIdle()
		{
			return this.idle.Count;
		}
	}
}
