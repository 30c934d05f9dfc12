/*
 * Hands jobs from any thread to one consumer thread through a linked list guarded by listLock.
 * Enqueue appends a node and pulses consumerLock; ProcessNext detaches the whole list and, holding
 * consumerLock, applies each node to the jobs tree and the jobIds set. It then runs at most one
 * job whose end time has come, or waits. Times are milliseconds taken from UTC ticks. listLock is
 * held only for short list operations and is released before any wait.
 */
using System;
using AppGlobals;

namespace App.Collections
{
	public partial class Handler
	{
        /// <summary>
        /// Passes a job to the consumer thread: to be scheduled, or with cancel set, to be taken out.
        /// </summary>
        private void Enqueue(Job job, bool cancel)
        {
            try
            {
                listLock.Enter();
                JobNode<Job> node = new JobNode<Job>(job, cancel, null);
                if (tail == null)
                {
                    head = tail = node;
                }
                else
                {
                    tail.Next = node;
                    tail = node;
                }
            }
            finally
            {
                listLock.Exit();
            }

            // The pulse comes after listLock is released. A consumer about to wait checks
            // HasPassed while holding consumerLock, so a node added after TakePassed is either
            // seen by that check or its pulse has to wait until the consumer lets go of
            // consumerLock.
            try
            {
                consumerLock.Enter();
                consumerLock.PulseAll();
            }
            finally
            {
                consumerLock.Exit();
            }
        }

        /// <summary>
        /// Takes in the passed jobs, then runs the first due job or waits until one is due.
        /// </summary>
        public void ProcessNext()
        {
            JobNode<Job> passed = TakePassed();
            Job due = null;

            try
            {
                consumerLock.Enter();
                long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;

                for (; passed != null; passed = passed.Next)
                {
                    Job job = passed.Value;
                    // A job already in the tree is taken out first, so passing the same job again
                    // moves it instead of adding it twice.
                    if (jobIds.Remove(job.Id))
                    {
                        jobs.Remove(job);
                    }

                    // Flag carries the cancel argument of Enqueue; a cancelled job is only marked
                    // and is not put back.
                    if (passed.Flag)
                    {
                        job.isCancelled = true;
                        job.isDone = true;
                    }
                    else
                    {
                        job.isCancelled = false;
                        job.startTime = now;
                        // The due time is now plus lastRunTime: a job passed at 5000 with
                        // lastRunTime 200 comes due at 5200.
                        job.endTime = now + job.lastRunTime;
                        jobs.Add(job);
                        jobIds.Add(job.Id);
                    }
                }

                HeapNode first = jobs.MinEntry();
                if (first == null)
                {
                    if (!HasPassed())
                    {
                        consumerLock.Wait();
                    }
                    return;
                }

                Job next = (Job)first.Value;
                if (next.endTime > now)
                {
                    if (!HasPassed())
                    {
                        // Waits only for the milliseconds left until the earliest job, capped at
                        // int.MaxValue; the pulse in Enqueue is what can end the wait sooner.
                        consumerLock.WaitFor((int)System.Math.Min(next.endTime - now, int.MaxValue));
                    }
                    return;
                }

                jobs.RemoveNode(first);
                jobIds.Remove(next.Id);
                due = next;
            }
            finally
            {
                consumerLock.Exit();
            }

            // This part runs outside consumerLock. A job with a positive delay is handed back to
            // Schedule before Run, and other jobs are marked done. An exception from Run goes to
            // onError instead of leaving ProcessNext.
            if (due.delay > 0L)
            {
                Schedule(due.delay, due);
            }
            else
            {
                due.isDone = true;
            }

            try
            {
                due.Run();
            }
            catch (Exception exception)
            {
                onError(exception);
            }
        }

        /// <summary>
        /// Detaches the whole passed list in one step, so jobs enqueued meanwhile start a fresh
        /// list.
        /// </summary>
        private JobNode<Job> TakePassed()
        {
            try
            {
                listLock.Enter();
                JobNode<Job> passed = head;
                head = tail = null;
                return passed;
            }
            finally
            {
                listLock.Exit();
            }
        }

        private bool HasPassed()
        {
            try
            {
                listLock.Enter();
                return head != null;
            }
            finally
            {
                listLock.Exit();
            }
        }
	}
}
