/*
 * Delays showing and hiding one popup through jobs on Globals.SecondaryTicker, with an optional
 * scale-in tween on the owner's transform. The caller passes its own show and hide callbacks with
 * each request. Every request first cancels any pending show or hide job, so only the latest one
 * takes effect; destroy cancels jobs and tween alike.
 */
using App.Collections;
using AppGlobals;
using EditorFactories;
using ni.game.based;
using UnityEngine;

namespace ni.ui
{
	public class PopupTiming
	{
		private readonly BaseObject myOwner;
		private readonly int myShowTimeout;
		private readonly int myHideTimeout;
		private readonly float myShowTweenDuration;
		private Job myShowJob;
		private Job myHideJob;
		private IDisposableHandle myShowTween;
		private bool myIsShown;
		private Vector3 myShownScale;

		public PopupTiming(BaseObject owner, int showTimeout, int hideTimeout, float showTweenDuration = 0f)
		{
			myOwner = owner;
			myShowTimeout = showTimeout;
			myHideTimeout = hideTimeout;
			myShowTweenDuration = showTweenDuration;
		}

		public bool LockUpdates
		{
			// True while a hide is pending or the show tween is still running.
			get { return myHideJob != null || myShowTween != null; }
		}

		public void queueShowPopup(VoidCallback show, VoidCallback hide, int showTimeout = -1)
		{
			cancelJobs();
			// A negative argument takes the constructor's timeout; a timeout of zero or less shows
			// at once.
			int timeout = showTimeout < 0 ? myShowTimeout : showTimeout;
			if (timeout <= 0)
			{
				doShow(show);
				return;
			}
			// A popup already shown is hidden first, so it reappears only after the delay.
			if (myIsShown)
			{
				stopShowTween();
				myIsShown = false;
				hide();
			}
			myShowJob = Globals.SecondaryTicker.CreateJob(timeout, () =>
			{
				myShowJob = null;
				doShow(show);
			}, "PopupTimingShow");
		}

		public void queueHidePopup(bool forcedHide, VoidCallback hide, int hideTimeout = -1)
		{
			cancelJobs();
			int timeout = hideTimeout < 0 ? myHideTimeout : hideTimeout;
			if (forcedHide || timeout <= 0)
			{
				doHide(hide);
				return;
			}
			myHideJob = Globals.SecondaryTicker.CreateJob(timeout, () =>
			{
				myHideJob = null;
				doHide(hide);
			}, "PopupTimingHide");
		}

		public void destroy()
		{
			cancelJobs();
			stopShowTween();
		}

		private void doShow(VoidCallback show)
		{
			show();
			myIsShown = true;
			if (myShowTweenDuration > 0f && myOwner != null)
			{
				stopShowTween();
				Transform target = myOwner.transform;
				// The full scale is kept so stopShowTween can restore it; x and y grow from 0 to
				// it while z stays.
				myShownScale = target.localScale;
				IDisposableHandle tween = null;
				tween = new Events.FloatTween(myShowTweenDuration, 0f, 1f, null, (value) =>
				{
					float x = (float)value;
					target.localScale = new Vector3(myShownScale.x * x, myShownScale.y * x, myShownScale.z);
					// Only the current tween clears the handle, so an older one ending late can't
					// clear a newer one.
					if (x >= 1f && myShowTween == tween)
					{
						myShowTween = null;
					}
				}, true);
				myShowTween = TweenManager.AddTween(tween);
			}
		}

		private void doHide(VoidCallback hide)
		{
			stopShowTween();
			myIsShown = false;
			hide();
		}

		private void stopShowTween()
		{
			if (myShowTween != null)
			{
				IDisposableHandle tween = myShowTween;
				// Cleared before destroy, and the scale restored, so a tween stopped midway leaves
				// the popup at full size.
				myShowTween = null;
				tween.destroy(false);
				if (myOwner != null)
				{
					myOwner.transform.localScale = myShownScale;
				}
			}
		}

		private void cancelJobs()
		{
			if (myShowJob != null)
			{
				Globals.SecondaryTicker.CancelJob(myShowJob);
				myShowJob = null;
			}
			if (myHideJob != null)
			{
				Globals.SecondaryTicker.CancelJob(myHideJob);
				myHideJob = null;
			}
		}
	}
}
