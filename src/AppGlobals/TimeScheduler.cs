/*
 * JobScheduler keeps at most one job per name on the primary or secondary ticker, cancelling any
 * earlier job of that name before scheduling a new one. JobProcessor creates, restarts and cancels
 * jobs in a RedBlackTree ordered by Job.CompareTo. It queues listener adds and removals in
 * listenerChanges instead of changing listeners directly.
 */
using System.Collections.Generic;
using App.Collections;
using EditorFactories;
using UnityEngine;

namespace AppGlobals
{
	public class JobScheduler
	{
		public JobScheduler(bool useSecondaryTicker)
		{
			if (useSecondaryTicker)
			{
				this.processor = Globals.SecondaryTicker;
			}
			else
			{
				this.processor = Globals.PrimaryTicker;
			}
		}

		public Job Schedule(int delay, VoidAction action, string name, bool repeat = false, int priority = 0)
		{
			this.Cancel(name);
			Job val = this.processor.CreateJob(delay, action, name, repeat, priority);
			// The map is not updated when a job finishes, so Contains stays true until Cancel or
			// another Schedule with that name.
			this.jobs[name] = val;
			return val;
		}

		public bool Contains(string name)
		{
			return this.jobs.ContainsKey(name);
		}

		public void Cancel(string name)
		{
			Job unit;
			this.jobs.TryGetValue(name, out unit);
			if (unit != null)
			{
				this.jobs.Remove(name);
				this.processor.CancelJob(unit);
			}
		}

		public void CancelAll()
		{
			// Keys are copied first because Cancel removes entries from jobs during the loop.
			List<string> array = new List<string>(this.jobs.Keys);
			for (int i = 0; i < array.Count; i++)
			{
				this.Cancel(array[i]);
			}
		}

		JobProcessor processor;
		Dictionary<string, Job> jobs = new Dictionary<string, Job>();
	}

	public partial class JobProcessor
	{
		public Job CreateJob(int delay, VoidAction action, string name, bool repeat = false, int priority = 0)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentNullException("Please, specify job name");
			}
			// A repeating job needs a nonzero delay, which doubles as its interval: delay 500 with
			// repeat gives interval 500, and without repeat the interval is 0.
			if (repeat && delay == 0)
			{
                throw new ModuleConfigException("repeatable job cannot exectute each 0 milliseconds");
			}
			long interval = (!repeat) ? 0L : ((long)delay);
			Job unit = new Job(action, name, interval, priority);
			return this.Enqueue((long)delay, unit);
		}

		public Job CreateRandomDelayJob(int minDelay, int maxDelay, VoidAction action, string name)
		{
			// The delay comes from NIMathUtils.randomNormal(minDelay, maxDelay), and the job never
			// repeats.
			return this.CreateJob(ni.utils.math.NIMathUtils.randomNormal(minDelay, maxDelay), action, name, false, 0);
		}

		public void CancelJob(Job job)
		{
			if (job == null)
			{
				return;
			}
			// Null is ignored; otherwise UpdateQueue is called with true, where RestartJob passes
			// false.
			this.UpdateQueue(job, true);
		}

		/// <summary>
		/// Replaces errorHandler; a null handler keeps the current one.
		/// </summary>
		public void SetTimeSource(ErrorCallback handler)
		{
			if (handler != null)
			{
				this.errorHandler = handler;
			}
		}

		/// <summary>
		/// Drops every queued job and pending id, and nextUpdateTime returns to the infinite no-job
		/// value.
		/// </summary>
		public void Clear()
		{
			this.currentNode = null;
			this.nextNode = null;
			this.jobQueue.Clear();
			this.pendingJobIds.Clear();
			this.nextUpdateTime = this.noJobTime;
		}

		static void IgnoreError(System.Exception exception)
		{
		}

		public void RestartJob(Job job)
		{
			if (job == null)
			{
				return;
			}
			// Clearing isDone lets GetProgress report real progress again once the job is
			// requeued.
			job.isDone = false;
			this.UpdateQueue(job, false);
		}

		public int GetJobCount()
		{
			return this.jobQueue.Count;
		}

		public void AddListener(FloatCallback listener)
		{
			if (this.listeners.Contains(listener))
			{
                throw new ModuleConfigException("Such listener already registered");
			}
			// Duplicates are rejected among active listeners and among queued adds. RemoveListener
			// does no such check, and GetListenerCount counts only active listeners.
			for (int i = 0; i < this.listenerChanges.Count; i++)
			{
				ListenerChange change = this.listenerChanges[i];
				if (change.IsAdd && (System.Delegate)change.Listener == (System.Delegate)listener)
				{
                    throw new ModuleConfigException("Such listener already queued to add");
				}
			}
			this.listenerChanges.Add(new ListenerChange(true, listener));
		}

		public void RemoveListener(FloatCallback listener)
		{
			this.listenerChanges.Add(new ListenerChange(false, listener));
		}

		public int GetListenerCount()
		{
			return this.listeners.Count;
		}

		public List<Job> GetJobs()
		{
			List<Job> list = new List<Job>();
			// MinEntry followed by Successor walks the tree in Job.CompareTo order, earliest end
			// time first.
			HeapNode node = this.jobQueue.MinEntry();
			while (node != null)
			{
				list.Add((Job)node.Value);
				node = this.jobQueue.Successor(node);
			}
			return list;
		}

		Job Enqueue(long delay, Job job)
		{
			// runCount counts enqueues, and lastRunTime receives the delay just used.
			job.runCount++;
			job.lastRunTime = delay;
			this.UpdateQueue(job, false);
			return job;
		}

		public long GetCurrentTime()
		{
			// Seconds are multiplied by 1000, rounded to a long, then integer-divided by 1000:
			// 12.3456 gives 12346, then 12 whole seconds.
			return System.Convert.ToInt64(this.currentTime * 1000f) / 1000L;
		}

		public JobProcessor(bool useRealTime = false, ErrorCallback errorHandler = null)
		{
			this.useRealTime = useRealTime;
			this.currentTime = GameTime.GetTime(this.useRealTime);
			this.nextUpdateTime = this.noJobTime;
			if (errorHandler == null)
			{
				if (defaultErrorHandler == null)
				{
					// When no handler is given, a shared static handler that discards exceptions
					// is used.
					defaultErrorHandler = new ErrorCallback(JobProcessor.IgnoreError);
				}
				errorHandler = defaultErrorHandler;
			}
			this.errorHandler = errorHandler;
		}

		/// <summary>
		/// Infinity marks that no job is scheduled.
		/// </summary>
		float noJobTime = float.PositiveInfinity;

		float nextUpdateTime;
		HeapNode currentNode;

		HeapNode nextNode;
		readonly RedBlackTree jobQueue = new RedBlackTree();
		readonly List<FloatCallback> listeners = new List<FloatCallback>();
		readonly List<ListenerChange> listenerChanges = new List<ListenerChange>();
		float currentTime;
		readonly HashSet<int> pendingJobIds = new HashSet<int>();
		bool useRealTime;

		ErrorCallback errorHandler;
		static ErrorCallback defaultErrorHandler;
		static readonly SplitTimer watcher = new SplitTimer("JobProcessorWatcher");

		private class ListenerChange
		{
			public ListenerChange(bool isAdd, FloatCallback listener)
			{
				this.IsAdd = isAdd;
				this.Listener = listener;
			}

			public bool IsAdd;
			public FloatCallback Listener;
		}
	}
}
