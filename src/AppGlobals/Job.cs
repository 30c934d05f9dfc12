/*
 * One scheduled action with its timing state, ordered for the RedBlackTree queue by end time and
 * then by creation Id.
 */
using System;

using App.Collections;

namespace AppGlobals
{
	public class Job : System.IComparable
	{
		/// <summary>
		/// Taken from a static counter, so a later job gets a larger Id and sorts after earlier
		/// jobs with the same end time.
		/// </summary>
		public int Id = nextId++;

		private VoidAction action;
		internal string title;

		internal long delay;
		internal int priority;
		internal int runCount;
		internal long startTime;
		internal long lastRunTime;
		internal long endTime;
		internal long interval;
		internal bool isCancelled;
		internal bool isDone;
		internal HeapNode queueNode;

		/// <summary>
		/// CreateJob passes the repeat interval as delay, which is 0 for one-shot jobs.
		/// </summary>
		public Job(VoidAction action, string title, long delay = 0L, int priority = 0)
		{
			this.action = action;
			this.title = title;
			this.delay = delay;
			this.priority = priority;
		}

		public string Name
		{
			get { return this.title; }
		}

        /// <summary>
        /// Exceptions from the action are reported to Globals.Errors rather than propagated to the
        /// caller.
        /// </summary>
        public void Run()
		{
            try
            {
                this.action();
            }
            catch (Exception e)
            {
                Globals.Errors.registerException(e, string.Empty);
            }
		}

		public int CompareTo(object other)
		{
			if (this == other)
			{
				return 0;
			}

			Job unit = (Job)other;
			if (this.endTime < unit.endTime)
			{
				return -1;
			}
			if (this.endTime == unit.endTime)
			{
				// Ties fall back to Id, so two distinct jobs never compare equal.
				return this.Id.CompareTo(unit.Id);
			}
			return 1;
		}

		public float GetProgress(long time)
		{
			if (this.isDone || this.endTime <= this.startTime || this.endTime <= time)
			{
				return 1f;
			}
			// Example: start 1000, end 3000 and time 1500 give 0.25.
			return UnityEngine.Mathf.Clamp((time - this.startTime) / (float)(this.endTime - this.startTime), 0f, 1f);
		}

		static int nextId = 0;
	}
}
