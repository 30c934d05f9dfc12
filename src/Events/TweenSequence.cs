using EditorFactories;
using ni.utils.str;

namespace Events
{
	public class TweenSequence : IDisposableHandle
	{
		private readonly IDisposableHandle[] myTweens;
		private readonly bool myScaled;
		private int myIndex;
		private float myTime;
		private bool myForward = true;
		private float myDelay;
		private float myDelayLeft;
		private bool myLoop;
		private bool myPingPong;
		private bool myRunning;
		private bool myCompleted;
		private bool myDestroyed;
		private bool myCompletedFired;
		private ClearAction myCompletedCallback;
		private Str myKey;

		public TweenSequence(IDisposableHandle[] tweens, bool scaled)
		{
			myTweens = tweens ?? new IDisposableHandle[0];
			myScaled = scaled;
		}

		public TweenSequence(IDisposableHandle tween, bool scaled) : this(new IDisposableHandle[] { tween }, scaled)
		{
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
				myForward = true;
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
			float total = getTotalDuration();
			float time = myForward ? myTime + delta : myTime - delta;
			if (myPingPong && total > 0f)
			{
				while (time > total || time < 0f)
				{
					if (time > total)
					{
						moveTo(total);
						time = 2f * total - time;
						myForward = false;
					}
					else
					{
						moveTo(0f);
						time = -time;
						myForward = true;
					}
				}
				moveTo(time);
				return;
			}
			if (myLoop && total > 0f && time >= total)
			{
				moveTo(total);
				rewind();
				myDelayLeft = 0f;
				time = time % total;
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
			for (int i = 0; i < myTweens.Length; i++)
			{
				myTweens[i].destroy(true);
			}
			if (!suppressCompletedDelegate && !myCompleted)
			{
				fireCompleted();
			}
		}

		public IDisposableHandle Animate(float duration, object target, FloatCombiner easing = null, ObjectAction onUpdate = null)
		{
			if (myTweens.Length == 0)
			{
				return this;
			}
			return myTweens[myIndex].Animate(duration, target, easing, onUpdate);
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

		public IDisposableHandle SetPingPong(bool pingPong)
		{
			myPingPong = pingPong;
			return this;
		}

		internal float getTotalDuration()
		{
			float total = 0f;
			for (int i = 0; i < myTweens.Length; i++)
			{
				total += durationOf(myTweens[i]);
			}
			return total;
		}

		internal void rewind()
		{
			myTime = 0f;
			myIndex = 0;
			myForward = true;
			myDelayLeft = myDelay;
			myCompleted = false;
			myCompletedFired = false;
			for (int i = 0; i < myTweens.Length; i++)
			{
				FloatTween floatTween = myTweens[i] as FloatTween;
				if (floatTween != null)
				{
					floatTween.rewind();
				}
				TweenSequence sequence = myTweens[i] as TweenSequence;
				if (sequence != null)
				{
					sequence.rewind();
				}
			}
		}

		internal void seek(float time)
		{
			float total = getTotalDuration();
			moveTo(time);
			myCompleted = myTime >= total;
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

		private void moveTo(float time)
		{
			myTime = UnityEngine.Mathf.Clamp(time, 0f, getTotalDuration());
			if (myTweens.Length == 0)
			{
				return;
			}
			int index = 0;
			float start = 0f;
			while (index < myTweens.Length - 1)
			{
				float duration = durationOf(myTweens[index]);
				if (myTime < start + duration)
				{
					break;
				}
				start += duration;
				index++;
			}
			while (myIndex < index)
			{
				seekChild(myTweens[myIndex], durationOf(myTweens[myIndex]));
				myIndex++;
			}
			while (myIndex > index)
			{
				seekChild(myTweens[myIndex], 0f);
				myIndex--;
			}
			seekChild(myTweens[index], myTime - start);
		}

		private static float durationOf(IDisposableHandle tween)
		{
			FloatTween floatTween = tween as FloatTween;
			if (floatTween != null)
			{
				return floatTween.getTotalDuration();
			}
			TweenSequence sequence = tween as TweenSequence;
			if (sequence != null)
			{
				return sequence.getTotalDuration();
			}
			return 0f;
		}

		private static void seekChild(IDisposableHandle tween, float time)
		{
			FloatTween floatTween = tween as FloatTween;
			if (floatTween != null)
			{
				floatTween.seek(time);
				return;
			}
			TweenSequence sequence = tween as TweenSequence;
			if (sequence != null)
			{
				sequence.seek(time);
				return;
			}
			if (!tween.IsCompleted())
			{
				tween.Stop(true);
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
