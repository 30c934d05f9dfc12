/*
 * Event for starting work on an entity under a QueueForWorkAction. It orders by creation through a
 * per-class counter and treats two events for the same entity as equal.
 */
using System;
using ni.events;
using ni.game.logic.actions;
using App.Caching;

namespace ni.game.logic.workqueue
{
	public class StartWorkOnItemEvent : AbstractEvent, IComparable
	{
		private static int __system_indexer = 0;
		
		public int __system_index;
		public QueueForWorkAction myQueueForWorkAction;
		public Entity myEntity;
		
		public StartWorkOnItemEvent(QueueForWorkAction queueForWorkAction, Entity entity)
		{
			__system_index = __system_indexer++;
			myQueueForWorkAction = queueForWorkAction;
			myEntity = entity;
		}
		
		/// <summary>
		/// Example: events for different entities with indices 4 and 1 give 3, so the later-created
		/// one sorts after.
		/// </summary>
		public int CompareTo(object obj)
		{
			StartWorkOnItemEvent oe = (StartWorkOnItemEvent) obj;
			if (myEntity == oe.myEntity) return 0;
			return __system_index - oe.__system_index;
		}
	}
}
