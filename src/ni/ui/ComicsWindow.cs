/*
 * Shows the current frame of currentComics: a background mesh, its text, and Next, Back and Skip
 * buttons. Next and Back disable themselves and ask the Comics object to move, and initialize
 * later redraws the frame, re-enables Next and enables Back only past the first frame. Skip pauses
 * the comics timer and, unless already on the last frame, asks for confirmation first.
 */
using UnityEngine;
using ni.game.logic;
using ni.game.based;
using ni.game.based.ui;
using ni.core;
using ni.events;
using ni.game.briefings;
using ni.utils.str;
using App.Collections;
using AppGlobals;

namespace ni.ui
{
	public class ComicsWindow : UIWindowBaseObject
	{
		//	Basic objects
		private MeshAnimatorObject myBackScreen;

		//	texts
		private ni.game.based.text.TextObjectTMP myComicsText;

		//	buttons
		private NIButtonMesh myNextButton;
		private NIButtonMesh myBackButton;
		private NIButtonMesh mySkipButton;

		//	data
		public Comics currentComics;

		protected override void onCreated()
		{
			base.onCreated();

			//	Basic objects
			myBackScreen = getChildByName<MeshAnimatorObject>("BackScreen");

			//	texts
			myComicsText = getChildByName<ni.game.based.text.TextObjectTMP>("ComicsText");

			//	buttons
			myNextButton = getChildByName<NIButtonMesh>("NextButton");
			myNextButton.addListener((btn) => {
				if(currentComics != null)
				{
					// Blocks repeated clicks until initialize re-enables the button.
					btn.setEnabled(false);

					// On the last frame Next completes the comics instead of advancing: with five
					// frames, index 4 completes.
					if(currentComics.getCurrentFrameIndex() >= currentComics.getFramesCount() - 1)
					{
						currentComics.complete();
					}
					else
					{
						currentComics.startNextFrame();
					}
				}
			});

			myBackButton = getChildByName<NIButtonMesh>("BackButton");
			myBackButton.addListener((btn) => {
				if(currentComics != null)
				{
					btn.setEnabled(false);
					currentComics.startPreviousFrame();
				}
			});

			mySkipButton = getChildByName<NIButtonMesh>("SkipButton");
			mySkipButton.addListener((btn) => {
				if(currentComics != null)
					currentComics.setTimerPause(true);

				// On the last frame Skip completes at once without asking; the timer stays paused
				// as set above.
				if(currentComics != null && currentComics.getCurrentFrameIndex() >= currentComics.getFramesCount() - 1)
				{
					currentComics.complete();
				}
				else
				{
					ConfirmationWindowMesh confirmationWindow =
						Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System, default(Vector3), null);
					confirmationWindow.setFirstText("%EXIT_COMICS?%");
					confirmationWindow.setActionButtonText("%YES_BTN%");
					confirmationWindow.setCancelButtonText("%NO_BTN%");
					// Confirming destroys the dialog directly, so its closed delegate does not run
					// and the timer is not resumed here. Without a comics, the window itself is
					// destroyed.
					confirmationWindow.setActionDelegate(() => {
						if(confirmationWindow != null)
							confirmationWindow.destroy();

						if(currentComics != null)
						{
							currentComics.complete();
						}
						else
						{
							destroy();
						}
					});

					// Runs when the dialog is cancelled and resumes the paused timer.
					confirmationWindow.setClosedDelegate(() => {
						if(currentComics != null)
							currentComics.setTimerPause(false);
					});
				}
			});
		}

		public void initialize()
		{
			if(currentComics != null)
			{
				Str backRes = currentComics.getCurrentFrameBackgroundRes();
				if(!Str.isNullOrEmpty(backRes))
				{
					myBackScreen.setMesh(backRes);
				}
				
				string text = currentComics.getCurrentFrameText();
				// A null text is shown as empty.
				myComicsText.setText(!string.IsNullOrEmpty(text) ? text : string.Empty, string.Empty);

				myBackButton.setEnabled(currentComics.getCurrentFrameIndex() > 0);
				myNextButton.setEnabled(true);
			}
		}
	}
}
