/*
 * Builds two ready-made animations from FloatTween steps. The first scales a display object by the
 * tweened value and maps that value onto an alpha. The second grows an object from 0.6 past 1.06
 * back to 1 while sliding it up 0.3 units. Each call keeps its data in a small state object, whose
 * methods are handed to the tweens as callbacks. Easing combiners are created on first use and
 * shared by every later call through static fields.
 */
using ni.game.based;
using Events;
using App.Collections;
using UnityEngine;

namespace EditorFactories
{
	public class TweenEffects
	{
		private static FloatCombiner scaleFadeEasing;
		
		private static FloatCombiner popupGrowEasing;
		
		private static FloatCombiner popupSettleEasing;
		
		public static IDisposableHandle CreateScaleFadeTween(ref DisplayObject target)
		{
			TweenEffects.ScaleTweenState state = new TweenEffects.ScaleTweenState();
			state.target = target;
			state.startScaleX = state.target.transform.localScale.x;
			state.startScaleY = state.target.transform.localScale.y;
			state.startTime = 0.9f;
			state.endTime = 1f;
			state.startAlpha = 0f;
			state.endAlpha = 1f;
			// The sequence is returned without being passed to TweenManager.AddTween here, unlike
			// the tweens in ShowPopup.
			IDisposableHandle[] steps = new IDisposableHandle[]
			{
				new FloatTween(1f, state.startTime, state.endTime, scaleFadeEasing = ((scaleFadeEasing != null) ? scaleFadeEasing : new FloatCombiner(SmoothCurves.InOutSine)), new ObjectAction(state.ApplyScaleAndAlpha), false)
			};
			return new TweenSequence(steps, false);
		}
		
		public static void ShowPopup(BaseObject target, Vector3 position = default(Vector3), VoidCallback onComplete = null)
		{
			TweenEffects.PopupState state = new TweenEffects.PopupState();
			state.target = target;
			state.position = position;
			state.onComplete = onComplete;
			state.target.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			state.target.transform.localPosition = new Vector3(state.position.x, state.position.y - 0.3f, state.position.z);
			IDisposableHandle[] steps = new IDisposableHandle[]
			{
				new FloatTween(0.5f, 0.6f, 1.06f, popupGrowEasing = ((popupGrowEasing != null) ? popupGrowEasing : new FloatCombiner(SmoothCurves.InOutSine)), new ObjectAction(state.ApplyScale), false),
				new FloatTween(0.1f, 1.06f, 1f, popupSettleEasing = ((popupSettleEasing != null) ? popupSettleEasing : new FloatCombiner(EasingFunctions.Sine)), new ObjectAction(state.ApplyScaleSecondary), false)
			};
			// Both tweens are registered and run side by side: the scale sequence (0.6 to 1.06,
			// then 1.06 to 1) and a vertical slide from -0.3 to 0 with no easing.
			state.scaleTween = TweenManager.AddTween(new TweenSequence(steps, false));
			state.offsetTween = TweenManager.AddTween(new FloatTween(0.5f, -0.3f, 0f, null, new ObjectAction(state.ApplyVerticalOffset), false));
			// The two handles must be stored before this callback is set, because Finish destroys
			// both of them before calling onComplete.
			state.scaleTween.SetCompletedCallback(new ClearAction(state.Finish));
		}
		
		private sealed class ScaleTweenState
		{
			public DisplayObject target;
			public float startScaleX;
			public float startScaleY;
			public float startAlpha;
			public float endAlpha;
			public float startTime;
			public float endTime;
			public ScaleTweenState()
			{
			}
			internal void ApplyScaleAndAlpha(object value)
			{
				if (target != null)
				{
					float transSpeed = (float)value;
					target.transform.localScale = new Vector3(startScaleX * transSpeed, startScaleY * transSpeed, 1f);
					// Maps the value linearly from [startTime, endTime] onto [startAlpha,
					// endAlpha]: a value of 0.95 gives 0 + 1 * 0.05 / 0.1 = 0.5 alpha, and the
					// same value scales the object to 0.95 of its captured size.
					float alpha = startAlpha + (endAlpha - startAlpha) * (transSpeed - startTime) / (endTime - startTime);
					target.setAlpha(alpha);
				}
			}
		}
		private sealed class PopupState
		{
			public BaseObject target;
			public Vector3 position;
			public IDisposableHandle scaleTween;
			public IDisposableHandle offsetTween;
			public VoidCallback onComplete;

			public PopupState()
			{
			}
			internal void ApplyScale(object value)
			{
				float num = (float)value;
				if (target != null)
				{
					// Only x and y follow the tween; z keeps its current value, which ShowPopup
					// set to 0.6.
					target.transform.localScale = new Vector3(num, num, target.transform.localScale.z);
				}
			}
			internal void ApplyScaleSecondary(object value)
			{
				float num = (float)value;
				if (target != null)
				{
					target.transform.localScale = new Vector3(num, num, target.transform.localScale.z);
				}
			}
			internal void ApplyVerticalOffset(object value)
			{
				if (target != null)
				{
					// Offsets from the stored position, so the final value 0 leaves the object
					// exactly at the position passed to ShowPopup.
					target.transform.localPosition = new Vector3(position.x, position.y + (float)value, position.z);
				}
			}
			internal void Finish()
			{
				scaleTween.destroy(false);
				offsetTween.destroy(false);
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}
	}
}
