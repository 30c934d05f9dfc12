/*
 * Runs jobs on a dedicated background consumer thread, which the constructor creates and Start
 * launches. The thread then loops on ProcessNext until Stop raises the volatile stopped flag.
 * Producers add jobs by building and scheduling one from an action and name, or by passing a ready
 * Job, and both paths funnel into Enqueue. State is split between a linked list of JobNode entries
 * (head, tail) guarded by listLock and a RedBlackTree of jobs guarded by consumerLock. Errors are
 * routed to onError, which falls back to a shared no-op handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppGlobals;

namespace App.Collections
{
	/// <summary>
	/// Singly linked list node holding one value plus a boolean flag; Next is null for the last
	/// node.
	/// </summary>
	class JobNode<T0>
	{
		public T0 Value;
		public bool Flag;
		public JobNode<T0> Next;

		public JobNode(T0 value, bool flag, JobNode<T0> next)
		{
			this.Value = value;
			this.Flag = flag;
			this.Next = next;
		}
	}


	public partial class Handler
	{
        private readonly RedBlackTree jobs = new RedBlackTree();
        /// <summary>
        /// Guards the jobs tree in Clear; head and tail use the separate listLock.
        /// </summary>
        private readonly SyncObject consumerLock = new SyncObject();
        private readonly Thread thread; // the consumer thread
        private JobNode<Job> head; // head
        private JobNode<Job> tail; // tail
        private readonly SyncObject listLock = new SyncObject();
        /// <summary>
        /// Volatile so that a Stop call on another thread is seen by the consumer loop's next
        /// check.
        /// </summary>
        private volatile bool stopped;
        private ErrorCallback onError;
        private HashSet<int> jobIds = new HashSet<int>();

        public void Start()
		{
			thread.Start();
		}

        // ------------------------------------------------------------------
        //  Main queue operations
        // ------------------------------------------------------------------

        /// <summary>
        /// Creates a new job and adds it into this queue.
        /// </summary>
        /// <param name="time">timestamp</param>
        /// <param name="name">job name, required</param>
        /// <returns>created job</returns>
        public Job AddJob(long time, VoidAction action, String name, bool disposable = false, int delay = 0)
        {
            // The name is required, so both null and "" are rejected before any job is built.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("Please, specify job name");
            }

            // The time is stored on the job only for disposable jobs; otherwise 0 is passed, so
            // AddJob(100, a, "x") stores 0 while AddJob(100, a, "x", true) stores 100.
            var job = new Job(action, name, disposable ? time : 0, delay);

            return Schedule(time, job);
        }

        /// <summary>
        /// Pass specified job to this queue.
        /// </summary>
        public void AddJob(Job job)
        {
            if (job == null) return;
            // Jobs passed in directly are enqueued with true, while Schedule passes false.
            Enqueue(job, true);
        }

        /// <summary>
        /// Removes all jobs from this queue.
        /// </summary>
        public void Clear()
        {
            // The list and the tree are cleared under their own locks one after the other, and
            // neither lock is held while the other is taken.
            try
            {
                listLock.Enter();
                head = tail = null;
            }
            finally
            {
                listLock.Exit();
            }

            try
            {
                consumerLock.Enter();
                jobs.Clear();
            }
            finally
            {
                consumerLock.Exit();
            }
        }

        // ------------------------------------------------------------------
        //  Job queries
        // ------------------------------------------------------------------

        /// <summary>
        /// Returns the number of jobs in this queue.
        /// </summary>
        public int Count()
        {
            return jobs.Count;
        }
        
        /// <summary>
        /// Bumps the job's run counter and records the time before enqueuing. A fresh job from
        /// AddJob therefore has runCount 1 and lastRunTime equal to the time given.
        /// </summary>
        private Job Schedule(long time, Job job)
		{
			job.runCount++;
			job.lastRunTime = time;
			Enqueue(job, false);
			return job;
		}
		
        public void SetErrorCallback(ErrorCallback callback)
		{
			// A null callback is ignored, so this method never resets onError to null.
			if (callback != null)
			{
				this.onError = callback;
			}
		}

        private void Run()
        {
            // Checked before each ProcessNext call, so after Stop the thread finishes the call in
            // progress and then exits.
            while (thread.IsAlive && !stopped)
            {
                this.ProcessNext();
            }
        }

        private static ErrorCallback defaultErrorCallback;

        private static void IgnoreError(Exception error)
        {
        }

        public Handler(ErrorCallback errorCallback = null)
        {
            // A background thread does not keep the process alive once foreground threads end.
            thread = new Thread(Run) {IsBackground = true};

            if (errorCallback == null)
            {
                // The static default is created once as IgnoreError and shared by every Handler
                // built without a callback, so errors are silently dropped.
                onError = defaultErrorCallback = defaultErrorCallback ?? IgnoreError;
            }
            else
            {
                onError = errorCallback;
            }
        }

        /// <summary>
        /// Stop this queue thread
        /// </summary>
        public void Stop()
        {
            this.stopped = true;
        }
	}
}
