/*
 * Holds the listeners of one event type in registration order, gives each a fresh id and delivers
 * fired events to them. Delivery drops holders whose weak target has been collected.
 */
using System.Collections.Generic;

namespace ni.events
{
	internal class EventChannel<T> where T : AbstractEvent
	{
		private readonly List<IEventCallbackHolder<T>> myHolders = new List<IEventCallbackHolder<T>>();
		private ulong myLastId;

		public IListenerHolder registerListener(EventCallback<T> callback, bool weak)
		{
			// Ids start at 1 and increase, so no two registrations in a channel share one.
			EventCallbackHolder<T> holder = new EventCallbackHolder<T>(this, ++myLastId, callback, weak);
			myHolders.Add(holder);
			return holder;
		}

		public void unregisterListener(ulong id)
		{
			for (int i = 0; i < myHolders.Count; i++)
			{
				if (myHolders[i].equals(id))
				{
					myHolders.RemoveAt(i);
					return;
				}
			}
		}

		public void fireEvent(T anEvent)
		{
			// listeners may register or unregister while the event is being delivered
			IEventCallbackHolder<T>[] holders = myHolders.ToArray();
			for (int i = 0; i < holders.Length; i++)
			{
				IEventCallbackHolder<T> holder = holders[i];
				if (!holder.isAlive())
				{
					myHolders.Remove(holder);
					continue;
				}
				// A holder removed by an earlier listener during this delivery is skipped.
				if (myHolders.Contains(holder))
				{
					holder.invoke(anEvent);
				}
			}
		}
	}
}
