/*
 * Event for finishing work on an entity under a QueueForWorkAction. It orders by creation through
 * a per-class counter and treats two events for the same entity as equal.
 */
using System;
using ni.events;
using ni.game.logic.actions;
using App.Caching;

namespace ni.game.logic.workqueue
{
	public class FinishWorkOnItemEvent : AbstractEvent, IComparable
	{
		/// <summary>
		/// This counter belongs to this class only, so its indices cannot be compared with those of
		/// the other work events.
		/// </summary>
		private static int __system_indexer = 0;
		
		public int __system_index;
		public QueueForWorkAction myQueueForWorkAction;
		public Entity myEntity;
		
		public FinishWorkOnItemEvent(QueueForWorkAction queueForWorkAction, Entity entity)
		{
			__system_index = __system_indexer++;
			myQueueForWorkAction = queueForWorkAction;
			myEntity = entity;
		}
		
		public int CompareTo(object obj)
		{
			FinishWorkOnItemEvent oe = (FinishWorkOnItemEvent) obj;
			if (myEntity == oe.myEntity) return 0;
			return __system_index - oe.__system_index;
		}
	}
}
