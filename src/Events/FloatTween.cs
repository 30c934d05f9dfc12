using EditorFactories;
using ni.utils.str;

namespace Events
{
	public class FloatTween : IDisposableHandle
	{
		private static readonly FloatCombiner defaultEasing = EasingFunctions.Linear;

		private float myDuration;
		private float myFrom;
		private float myTo;
		private float myValue;
		private FloatCombiner myEasing;
		private ObjectAction myOnUpdate;
		private readonly bool myScaled;
		private float myTime;
		private float myDelay;
		private float myDelayLeft;
		private bool myLoop;
		private bool myRunning;
		private bool myCompleted;
		private bool myDestroyed;
		private bool myCompletedFired;
		private ClearAction myCompletedCallback;
		private Str myKey;

		public FloatTween(float duration, float from, float to, FloatCombiner easing, ObjectAction onUpdate, bool scaled = false)
		{
			myDuration = duration;
			myFrom = from;
			myTo = to;
			myValue = from;
			myEasing = easing;
			myOnUpdate = onUpdate;
			myScaled = scaled;
		}

		public static FloatTween c()
		{
			return new FloatTween(0f, 0f, 0f, null, null, false);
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
			if (myDuration <= 0f)
			{
				return myCompleted ? 1f : 0f;
			}
			return UnityEngine.Mathf.Clamp01(myTime / myDuration);
		}

		public void Stop(bool complete = false)
		{
			if (myDestroyed)
			{
				return;
			}
			if (complete && !myCompleted)
			{
				seek(myDuration);
			}
			myRunning = false;
		}

		public void Play(bool restart = false)
		{
			if (myDestroyed)
			{
				return;
			}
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
				delta = -myDelayLeft;
				myDelayLeft = 0f;
			}
			float time = myTime + delta;
			if (myLoop && time >= myDuration)
			{
				time = myDuration > 0f ? time % myDuration : 0f;
			}
			seek(time);
		}

		public void destroy(bool suppressCompletedDelegate = false)
		{
			if (myDestroyed)
			{
				return;
			}
			myDestroyed = true;
			myRunning = false;
			if (!suppressCompletedDelegate && !myCompleted)
			{
				fireCompleted();
			}
		}

		public IDisposableHandle Animate(float duration, object target, FloatCombiner easing = null, ObjectAction onUpdate = null)
		{
			myFrom = myValue;
			myTo = System.Convert.ToSingle(target);
			myDuration = duration;
			if (easing != null)
			{
				myEasing = easing;
			}
			if (onUpdate != null)
			{
				myOnUpdate = onUpdate;
			}
			Start();
			return this;
		}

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
			return myCompleted || myDestroyed;
		}

		public IDisposableHandle SetLoop(bool loop)
		{
			myLoop = loop;
			return this;
		}

		internal float getTotalDuration()
		{
			return myDuration;
		}

		internal void rewind()
		{
			myTime = 0f;
			myDelayLeft = myDelay;
			myCompleted = false;
			myCompletedFired = false;
		}

		internal void seek(float time)
		{
			myTime = UnityEngine.Mathf.Clamp(time, 0f, myDuration);
			if (myTime >= myDuration)
			{
				myValue = myTo;
			}
			else
			{
				myValue = (myEasing ?? defaultEasing)(myTime, myDuration, myFrom, myTo - myFrom);
			}
			if (myOnUpdate != null)
			{
				myOnUpdate(myValue);
			}
			myCompleted = myTime >= myDuration;
			if (myCompleted)
			{
				myRunning = false;
				fireCompleted();
			}
			else
			{
				myCompletedFired = false;
			}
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
