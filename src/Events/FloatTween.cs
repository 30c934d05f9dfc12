/*
 * Tweens one float between two values over a duration, easing each step (linear when none is
 * given) and handing every value to the update callback. advance wraps looping time, and moveTo
 * computes the value.
 */
using EditorFactories;

namespace Events
{
	public class FloatTween : TweenBase
	{
		private static readonly FloatCombiner defaultEasing = EasingFunctions.Linear;

		private float myDuration;
		private float myFrom;
		private float myTo;
		private float myValue;
		private FloatCombiner myEasing;
		private ObjectAction myOnUpdate;

		public FloatTween(float duration, float from, float to, FloatCombiner easing, ObjectAction onUpdate, bool scaled = false) : base(scaled)
		{
			myDuration = duration;
			myFrom = from;
			myTo = to;
			myValue = from;
			myEasing = easing;
			myOnUpdate = onUpdate;
		}

		public static FloatTween Empty()
		{
			return new FloatTween(0f, 0f, 0f, null, null, false);
		}

		/// <summary>
		/// Retargets from the current value, so an interrupted tween continues from where it is. A
		/// null easing or callback keeps the previous one.
		/// </summary>
		public override IDisposableHandle Animate(float duration, object target, FloatCombiner easing = null, ObjectAction onUpdate = null)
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

		internal override float getTotalDuration()
		{
			return myDuration;
		}

		protected override void advance(float delta)
		{
			float time = myTime + delta;
			if (myLoop && time >= myDuration)
			{
				// Looping wraps the time: a duration of 2 and a time of 2.5 give 0.5. A loop with
				// zero duration restarts at 0.
				time = myDuration > 0f ? time % myDuration : 0f;
			}
			seek(time);
		}

		protected override void moveTo(float time)
		{
			myTime = UnityEngine.Mathf.Clamp(time, 0f, myDuration);
			// At or past the end the value snaps to exactly myTo. Before that, the easing gets the
			// elapsed time, the duration, the start value and the change myTo - myFrom.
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
		}
	}
}
