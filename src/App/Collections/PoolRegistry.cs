/*
 * Keeps one ObjectPool2 per type and creates pooled objects through small factories. Pools
 * registered without callbacks use BaseObjectFactory, which creates inactive scene objects under
 * the root and resets them on acquire and release. It also tracks acquired objects in a static set
 * that ReleaseAll drains. Get creates an eight-slot pool on first use for an unregistered type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.game.based;
using AppGlobals;
namespace App.Collections
{
	public class PoolRegistry
	{	private Dictionary<Type,ObjectPool2> pools = new Dictionary<Type, ObjectPool2>();

		public 	PoolRegistry()
		{
			
		}
		/// <summary>
		/// With isGrow, acquires size objects at once so their instances are created now. Those
		/// objects stay acquired.
		/// </summary>
		public void Register<T>(System.Type type, int size, bool isGrow = false, IValueProvider newObject = null, IObjectReceiver onAcquire = null, IObjectObserver onRelease = null)
		{
			ObjectPool2 pool = new ObjectPool2(size, newObject, onAcquire, onRelease);
			for (int i = 0; isGrow && i < size; i++) {
				pool.Acquire ();
			}
			pools.Add(type, pool);
		}
		public void Register(System.Type type, int size, bool isGrow = false)
		{

			BaseObjectFactory newObject = new BaseObjectFactory(type);
				
			// One factory instance serves as creator, acquire callback and release callback.
			ObjectPool2 pool = new ObjectPool2(size, newObject, newObject, newObject);
			for (int i = 0; isGrow && i < size; i++) {
				pool.Acquire ();
			}
			pools.Add(type, pool);
		}
		public void Register<T>(int size, bool isGrow = false)
			where T : BaseObject
		{
			Register(typeof(T), size, isGrow);
		}
		public T Get<T>()
		{
			Type type = typeof(T);
			ObjectPool2 pool;
			pools.TryGetValue(type, out pool);
			if (pool == null) {
				pool = new ObjectPool2(8, new ActivatorFactory(type), null, null);
				pools.Add(type, pool);
			}
			return (T)pool.Acquire ();
		}
		/// <summary>
		/// Finds the pool by the object's exact runtime type. The dictionary indexer throws when no
		/// pool is registered for it.
		/// </summary>
		public void Release(object o)
		{
			pools[o.GetType()].Release (o);
		}
		public void ReleaseAll()
		{
			// Iterates over a copy, because each release removes the object from disposables.
			List<object> list = new List<object> (disposables);
			for (int i = 0; i < list.Count; i++) {
				Release (list[i]);
			}

		}
		/// <summary>
		/// Static, so it is shared by every PoolRegistry.
		/// </summary>
		private static HashSet<object> disposables = new HashSet<object>();
		private class BaseObjectFactory : IValueProvider, IObjectReceiver, IObjectObserver
		{	private Type type;

			public BaseObjectFactory(Type type)
			{
				this.type = type;
			}

			public object Create(string s)
			{
				BaseObject obj = BaseObject.createObject<BaseObject>(type, true);
				obj.setActive(false);
				Globals.GetRootObject().addChild(obj, default(Vector3), false);
				return obj;
			}
			public object Create()
			{
				BaseObject obj = BaseObject.createObject<BaseObject>(type, true);
				obj.setActive(false);
				Globals.GetRootObject().addChild(obj, default(Vector3), false);
				return obj;
			}
			public string Describe()
			{
				return string.Empty;
			}

			public void OnAcquire(object o)
			{
				BaseObject obj = (BaseObject)o;
				obj.reset();
				disposables.Add (obj);
			}

			public void Release(object o)
			{
				BaseObject obj = (BaseObject)o;
				obj.reset();
				obj.setActive(false);
				disposables.Remove(o);
				Globals.GetRootObject().addChild(obj, default(Vector3), false);
			}
		}
		private class ActivatorFactory : IValueProvider
		{	private Type type;

			public ActivatorFactory(Type type)
			{
				this.type = type;
			}

			public object Create(string s)
			{
				return Activator.CreateInstance(type);

			}
			public object Create()
			{
				return Activator.CreateInstance(type);
			}
			public string Describe()
			{
				return string.Empty;
			}

		}

	}
}
