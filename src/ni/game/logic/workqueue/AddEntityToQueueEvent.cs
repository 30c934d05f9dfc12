/*
 * Event describing an entity queued for work under a QueueForWorkAction. It tracks the workers
 * assigned to it and can send them back to the queue. Its ordering puts earlier-created events
 * first and treats two events for the same entity as equal.
 */
using System;
using System.Collections.Generic;
using ni.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using Events;

namespace ni.game.logic.workqueue
{
	public class AddEntityToQueueEvent : AbstractEvent, IComparable
	{
		/// <summary>
		/// Shared creation counter; each new event takes the next value as its __system_index.
		/// </summary>
		private static int __system_indexer = 0;
		
		public int __system_index;
		public QueueForWorkAction myQueueForWorkAction;
		public Entity myEntity;
		public QueueForWorkFeature myQueueForWorkFeature;
		private List<Entity> myWorkers = new List<Entity>();
		public int myWorkersAtWorkPlace;
		
		public AddEntityToQueueEvent(QueueForWorkFeature feature, QueueForWorkAction queueForWorkAction, Entity entity)
		{
			__system_index = __system_indexer++;
			myQueueForWorkAction = queueForWorkAction;
			myQueueForWorkFeature = feature;
			myEntity = entity;
		}

		public int getWorkersCount()
		{
			return myWorkers.Count;
		}
		
		public void addWorker(Entity entity)
		{
			myWorkers.Add(entity);
		}

		/// <summary>
		/// Sets IsQueued on each assigned worker's WorkQueueFeature, then forgets all of the
		/// workers.
		/// </summary>
		public void cancelWork()
		{
			List<Entity> list = myWorkers;
			for (int i = 0; i < list.Count; i++)
			{
				Entity item = list[i];
				WorkQueueFeature wsc = item.GetComponentById<WorkQueueFeature>(WorkQueueFeature.TypeId);
				wsc.IsQueued = true;
			}
			myWorkers.Clear();
		}

		/// <summary>
		/// Events for the same entity compare as equal; otherwise the earlier-created one sorts
		/// first. For example, indices 3 and 7 give -4.
		/// </summary>
		public int CompareTo(object obj)
		{
			AddEntityToQueueEvent oe = (AddEntityToQueueEvent) obj;
			if (myEntity == oe.myEntity) return 0;
			return __system_index - oe.__system_index;
		}
	}
}
