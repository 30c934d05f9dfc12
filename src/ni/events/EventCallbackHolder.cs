/*
 * One listener registration in an event channel, identified by its id. It holds the callback
 * strongly, or, for weak registrations of instance methods, keeps only a weak reference to the
 * target plus the method and rebuilds the delegate on each invoke, so the listener can be
 * collected. unlisten removes it from its channel by that id.
 */
using System;
using System.Reflection;

namespace ni.events
{
	internal class EventCallbackHolder<T> : IEventCallbackHolder<T>, IListenerHolder where T : AbstractEvent
	{
		private readonly EventChannel<T> myChannel;
		private readonly ulong myId;
		private readonly EventCallback<T> myCallback;
		private readonly WeakReference myWeakTarget;
		private readonly MethodInfo myMethod;

		public EventCallbackHolder(EventChannel<T> channel, ulong id, EventCallback<T> callback, bool weak)
		{
			myChannel = channel;
			myId = id;
			// A static method has no target, so it is always held strongly.
			if (weak && callback.Target != null)
			{
				myWeakTarget = new WeakReference(callback.Target);
				myMethod = callback.Method;
			}
			else
			{
				myCallback = callback;
			}
		}

		public bool isAlive()
		{
			return myCallback != null || myWeakTarget.IsAlive;
		}

		public void invoke(T evt)
		{
			if (myCallback != null)
			{
				myCallback(evt);
				return;
			}
			object target = myWeakTarget.Target;
			if (target != null)
			{
				((EventCallback<T>)Delegate.CreateDelegate(typeof(EventCallback<T>), target, myMethod))(evt);
			}
		}

		public bool equals(ulong id)
		{
			return myId == id;
		}

		public void unlisten()
		{
			myChannel.unregisterListener(myId);
		}
	}
}
