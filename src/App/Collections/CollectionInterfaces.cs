/*
 * Declares small shared contracts with no implementation: a value provider, a read-only indexed
 * collection, walkability, cell-change listening, an alive/destroy lifecycle, object acquire and
 * release, and many single-method delegate types. Callers implement the interfaces on their own
 * types and pass the delegates in as callbacks.
 */
using System;
using System.Collections.Generic;
using ni.game.based;
using ni.game.spots;

namespace App.Collections
{
    //=========================================
    //				IValueProvider
    //=========================================
    public interface IValueProvider
    {
        object Create();
        object Create(string name);
        string Describe();
    }

    public delegate void ObjectEventHandler(object sender, EvictedEventArgs args);

    //=========================================
    //				IIndexedCollection
    //=========================================
    public interface IIndexedCollection<T>
    {
        bool Contains(T item);
        int IndexOf(T item);
        int Count();
        int Capacity();
        bool IsWithinCapacity(int index);
        bool IsEmpty();
        T Get(int index);
        /// <summary>
        /// CopyTo takes a list and returns a List&lt;T&gt;, so a caller can hand in an existing
        /// list.
        /// </summary>
        List<T> CopyTo(List<T> items);
    }

    public interface IActivatable
    {
        bool IsWalkable();
    }

    public interface IListener
    {
        void OnCellChanged(Cell cell);
    }

    public interface IDestroyable
    {
        bool isAlive();
        void destroy();
    }

    /// <summary>
    /// FloatCallback and FloatChangedCallback share a signature but are distinct delegate types, so
    /// an instance of one cannot be assigned to the other without wrapping it.
    /// </summary>
    public delegate void FloatCallback(float value);
    public delegate void VoidCallback();
    public delegate int IntProvider();
    public delegate void ValueCallback(App.Caching.Entity entity);
    public delegate bool BaseObjectPredicate(BaseObject obj);
    public delegate void FloatChangedCallback(float value);

    public interface IObjectReceiver
    {
        void OnAcquire(object obj);
    }

    public interface IObjectObserver
    {
        void Release(object obj);
    }

    public interface IOptionsHandler
    {
        void Handle(HeapNode node);
    }

    public interface IValueProperty
    {
        int Value { get; set; }
    }

    public delegate void ErrorCallback(Exception exception);
    public delegate bool BoolCallback();
    public delegate float FloatProvider();
    public delegate void BaseObjectCallback(BaseObject obj);
    public delegate bool DotPredicate(Dot dot);
    public delegate void StringCallback(string value);
}
