/*
 * Plays child tweens one after another on one timeline whose length is the sum of the children's
 * durations, with children that are not TweenBase counting as zero. moveTo finds the child whose
 * span holds the time, finishes or resets the children passed over, and seeks the current child to
 * the local offset. advance moves forward or backward, reflecting off both ends in ping-pong mode,
 * wrapping when looping, and otherwise seeking to completion. Destroying the sequence destroys
 * each child without firing the children's callbacks.
 */
using EditorFactories;

namespace Events
{
	public class TweenSequence : TweenBase
	{
		private readonly IDisposableHandle[] myTweens;
		private int myIndex;
		private bool myForward = true;
		private bool myPingPong;

		public TweenSequence(IDisposableHandle[] tweens, bool scaled) : base(scaled)
		{
			myTweens = tweens ?? new IDisposableHandle[0];
		}

		public TweenSequence(IDisposableHandle tween, bool scaled) : this(new IDisposableHandle[] { tween }, scaled)
		{
		}

		public override IDisposableHandle Animate(float duration, object target, FloatCombiner easing = null, ObjectAction onUpdate = null)
		{
			if (myTweens.Length == 0)
			{
				return this;
			}
			// Animate is forwarded to the child at the current index; with no children the
			// sequence itself is returned.
			return myTweens[myIndex].Animate(duration, target, easing, onUpdate);
		}

		public IDisposableHandle SetPingPong(bool pingPong)
		{
			myPingPong = pingPong;
			return this;
		}

		internal override float getTotalDuration()
		{
			float total = 0f;
			for (int i = 0; i < myTweens.Length; i++)
			{
				total += durationOf(myTweens[i]);
			}
			return total;
		}

		internal override void rewind()
		{
			base.rewind();
			myIndex = 0;
			myForward = true;
			for (int i = 0; i < myTweens.Length; i++)
			{
				TweenBase tween = myTweens[i] as TweenBase;
				if (tween != null)
				{
					// Children are rewound too, so a restart replays each one from zero.
					tween.rewind();
				}
			}
		}

		internal override void seek(float time)
		{
			// Any seek leaves the sequence moving forward, which ends a ping-pong reversal.
			myForward = true;
			base.seek(time);
		}

		protected override void advance(float delta)
		{
			float total = getTotalDuration();
			float time = myForward ? myTime + delta : myTime - delta;
			if (myPingPong && total > 0f)
			{
				while (time > total || time < 0f)
				{
					if (time > total)
					{
						moveTo(total);
						// Overshoot reflects back: with total 2, time 2.5 becomes 1.5 moving
						// backward, and the loop repeats for larger deltas.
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
				// Finishing the children before the rewind lets them complete; clearing the delay
				// keeps it from running again on each lap. With total 2 and time 5, play continues
				// at 1.
				moveTo(total);
				rewind();
				myDelayLeft = 0f;
				time = time % total;
			}
			seek(time);
		}

		protected override void onDestroy()
		{
			for (int i = 0; i < myTweens.Length; i++)
			{
				myTweens[i].destroy(true);
			}
		}

		protected override void moveTo(float time)
		{
			myTime = UnityEngine.Mathf.Clamp(time, 0f, getTotalDuration());
			if (myTweens.Length == 0)
			{
				return;
			}
			int index = 0;
			float start = 0f;
			// The last child takes any time beyond the earlier spans. With durations 1, 2 and 3,
			// time 2.5 passes the first span and stops in the second at local time 1.5.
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
			// Stepping one child at a time finishes each skipped child going forward, or resets
			// each child left behind going backward, so none stays midway.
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
			TweenBase part = tween as TweenBase;
			return part != null ? part.getTotalDuration() : 0f;
		}

		private static void seekChild(IDisposableHandle tween, float time)
		{
			TweenBase part = tween as TweenBase;
			if (part != null)
			{
				part.seek(time);
				return;
			}
			// A handle that is not a TweenBase can only be finished, whatever the target time, and
			// only if it is not already completed.
			if (!tween.IsCompleted())
			{
				tween.Stop(true);
			}
		}
	}
}
