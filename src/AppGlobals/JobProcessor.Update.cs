/*
 * Drives per-frame listeners and timed jobs off GameTime. Update advances the clock, applies
 * queued listener changes and calls each listener with the frame delta; a throwing listener goes
 * to errorHandler and the rest still run. Once the time reaches nextUpdateTime, Update runs the
 * jobs that are due. UpdateQueue takes a job out and then either finishes it or reschedules it,
 * and resets nextUpdateTime from the earliest entry.
 */
using System.Collections.Generic;
using App.Collections;
using EditorFactories;

namespace AppGlobals
{
	public partial class JobProcessor
	{
		public void Update()
		{
			float time = GameTime.GetTime(this.useRealTime);
			float delta = time - this.currentTime;
			this.currentTime = time;

			// Changes apply in queue order, so adding and then removing the same listener leaves
			// it out.
			for (int i = 0; i < this.listenerChanges.Count; i++)
			{
				ListenerChange change = this.listenerChanges[i];
				if (change.IsAdd)
				{
					this.listeners.Add(change.Listener);
				}
				else
				{
					this.listeners.Remove(change.Listener);
				}
			}
			this.listenerChanges.Clear();

			for (int i = 0; i < this.listeners.Count; i++)
			{
				try
				{
					this.listeners[i](delta);
				}
				catch (System.Exception exception)
				{
					this.errorHandler(exception);
				}
			}

			long now = this.GetTimeMillis();
			if (now < this.nextUpdateTime)
			{
				return;
			}

			// only the jobs due now run in this update: jobs that they add wait for the next one
			List<Job> dueJobs = new List<Job>();
			this.currentNode = this.jobQueue.MinEntry();
			while (this.currentNode != null && ((Job)this.currentNode.Value).endTime <= now)
			{
				dueJobs.Add((Job)this.currentNode.Value);
				this.currentNode = this.jobQueue.Successor(this.currentNode);
			}
			this.currentNode = null;

			for (int i = 0; i < dueJobs.Count; i++)
			{
				Job job = dueJobs[i];
				// Skips a collected job that has since left pendingJobIds or been moved to a later
				// endTime.
				if (!this.pendingJobIds.Contains(job.Id) || job.endTime > now)
				{
					continue;
				}
				if (job.delay > 0L)
				{
					this.Enqueue(job.delay, job);
				}
				else
				{
					// A job without delay is taken out as done, and isCancelled is then reset so
					// it reads as finished rather than cancelled.
					this.UpdateQueue(job, true);
					job.isCancelled = false;
				}
				job.Run();
			}
		}

		void UpdateQueue(Job job, bool cancel)
		{
			if (this.pendingJobIds.Remove(job.Id))
			{
				HeapNode node = job.queueNode;
				job.queueNode = null;
				this.jobQueue.RemoveNode(node);
				Job moved = (Job)node.Value;
				if (moved != job)
				{
					// the tree moved the next job into the node that it kept
					moved.queueNode = node;
				}
			}

			if (cancel)
			{
				job.isCancelled = true;
				job.isDone = true;
			}
			else
			{
				job.isCancelled = false;
				job.startTime = this.GetTimeMillis();
				// At 5000 ms with a lastRunTime of 250, the new endTime is 5250.
				job.endTime = job.startTime + job.lastRunTime;
				HeapNode node;
				this.jobQueue.FindOrInsert(job, out node);
				job.queueNode = node;
				this.pendingJobIds.Add(job.Id);
			}

			this.nextNode = this.jobQueue.MinEntry();
			this.nextUpdateTime = (this.nextNode == null) ? this.noJobTime : ((Job)this.nextNode.Value).endTime;
		}

		long GetTimeMillis()
		{
			// Converts seconds to rounded milliseconds: 12.3456 s gives 12346.
			return System.Convert.ToInt64(this.currentTime * 1000f);
		}
	}
}
