/*
 * Shared tween timing: each Play call steps time by GameTime.GetDelta for the constructor's scaled
 * flag, consuming the delay first, and subclasses turn time into values through moveTo and
 * advance. Start, and Play after completion or with restart, rewind the time, delay and completion
 * flags. Seek clamps through moveTo, marks completion at the total duration and fires the
 * completed callback at most once until a rewind or an earlier seek re-arms it. Start, Stop, Play
 * and destroy do nothing once destroyed.
 */
using EditorFactories;
using ni.utils.str;

namespace Events
{
	// What FloatTween and TweenSequence share: their time with a delay and a loop, running, and completion.
	public abstract class TweenBase : IDisposableHandle
	{
		private readonly bool myScaled;
		protected float myTime;
		private float myDelay;
		protected float myDelayLeft;
		protected bool myLoop;
		private bool myRunning;
		private bool myCompleted;
		private bool myDestroyed;
		private bool myCompletedFired;
		private ClearAction myCompletedCallback;
		private Str myKey;

		protected TweenBase(bool scaled)
		{
			myScaled = scaled;
		}

		public Str GetKey()
		{
			return myKey;
		}

		public void SetKey(Str key)
		{
			myKey = key;
		}

		public void Start()
		{
			if (myDestroyed)
			{
				return;
			}
			rewind();
			myRunning = true;
		}

		public bool IsRunning()
		{
			return myRunning && !myCompleted && !myDestroyed;
		}

		public float GetProgress()
		{
			float total = getTotalDuration();
			if (total <= 0f)
			{
				// A zero-length tween reports 0 until completed and then 1, avoiding a division by
				// zero.
				return myCompleted ? 1f : 0f;
			}
			return UnityEngine.Mathf.Clamp01(myTime / total);
		}

		public void Stop(bool complete = false)
		{
			if (myDestroyed)
			{
				return;
			}
			if (complete && !myCompleted)
			{
				// Jumping to the end applies the final values and fires the callback before the
				// tween stops.
				seek(getTotalDuration());
			}
			myRunning = false;
		}

		public void Play(bool restart = false)
		{
			if (myDestroyed)
			{
				return;
			}
			// A finished tween restarts from zero on the next Play instead of staying at its end.
			if (restart || myCompleted)
			{
				rewind();
			}
			myRunning = true;
			float delta = GameTime.GetDelta(myScaled);
			if (myDelayLeft > 0f)
			{
				myDelayLeft -= delta;
				if (myDelayLeft > 0f)
				{
					return;
				}
				// Time left over after the delay carries into this frame: 0.1 of delay left and a
				// delta of 0.25 advance by 0.15.
				delta = -myDelayLeft;
				myDelayLeft = 0f;
			}
			advance(delta);
		}

		public void destroy(bool suppressCompletedDelegate = false)
		{
			if (myDestroyed)
			{
				return;
			}
			myDestroyed = true;
			myRunning = false;
			onDestroy();
			// An unfinished tween still reports completion when destroyed unless suppressed;
			// TweenSequence suppresses it for its children.
			if (!suppressCompletedDelegate && !myCompleted)
			{
				fireCompleted();
			}
		}

		public abstract IDisposableHandle Animate(float duration, object target, FloatCombiner easing = null, ObjectAction onUpdate = null);

		public void SetCompletedCallback(ClearAction callback)
		{
			myCompletedCallback = callback;
		}

		public void SetDelay(float delay)
		{
			myDelay = delay;
			myDelayLeft = delay;
		}

		public bool IsCompleted()
		{
			// A destroyed tween counts as completed even if its time never reached the end.
			return myCompleted || myDestroyed;
		}

		public IDisposableHandle SetLoop(bool loop)
		{
			myLoop = loop;
			return this;
		}

		internal abstract float getTotalDuration();

		internal virtual void rewind()
		{
			myTime = 0f;
			myDelayLeft = myDelay;
			myCompleted = false;
			myCompletedFired = false;
		}

		internal virtual void seek(float time)
		{
			moveTo(time);
			// Completion is tested after clamping, so any time at or past the total completes.
			myCompleted = myTime >= getTotalDuration();
			if (myCompleted)
			{
				myRunning = false;
				fireCompleted();
			}
			else
			{
				// Seeking before the end re-arms the callback so a later completion fires again.
				myCompletedFired = false;
			}
		}

		// Sets the time, clamped to the duration, and the values that it gives.
		protected abstract void moveTo(float time);

		// One frame's time after the delay.
		protected abstract void advance(float delta);

		protected virtual void onDestroy()
		{
		}

		private void fireCompleted()
		{
			if (myCompletedFired)
			{
				return;
			}
			myCompletedFired = true;
			if (myCompletedCallback != null)
			{
				myCompletedCallback();
			}
		}
	}
}
