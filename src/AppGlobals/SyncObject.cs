/*
 * Monitor helpers: LockPair takes two locks in a fixed order, and SyncObject exposes Monitor calls
 * on itself.
 */
using System.Threading;

namespace AppGlobals
{
	public class LockPair : System.IDisposable
	{
		object first;
		object second;

		public LockPair(object left, object right)
		{
			// Ordering by hash code makes two threads that lock the same pair with swapped
			// arguments acquire it in the same order; Dispose releases in reverse.
			if (left.GetHashCode() < right.GetHashCode())
			{
				this.first = left;
				this.second = right;
			}
			else {
				this.second = left;
				this.first = right;
			}
			Monitor.Enter(this.first);
			Monitor.Enter(this.second);
		}

		public void Dispose()
		{
			Monitor.Exit(this.second);
			Monitor.Exit(this.first);
		}
	}

	public class SyncObject
	{
		public void Enter()
		{
			Monitor.Enter(this);
		}

		public void Exit()
		{
			Monitor.Exit(this);
		}

		public void PulseAll()
		{
			Monitor.PulseAll(this);
		}

		/// <summary>
		/// As with Monitor.Wait, Enter must be called first, or SynchronizationLockException is
		/// thrown.
		/// </summary>
		public void Wait()
		{
			Monitor.Wait(this);
		}

		public void WaitFor(int milliseconds)
		{
			Monitor.Wait(this, milliseconds);
		}
	}
}
