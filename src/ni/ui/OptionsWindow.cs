/*
 * Settings window that binds named children to global settings in onCreated. The sound and music
 * sliders change volume live and keep their progress bars in step, the fullscreen checkbox applies
 * at once, and the optional cursor checkbox switches the cursor and saves its state. The hints
 * checkbox is read only when the window is destroyed, where it updates tutorial scripts and the
 * stored preference.
 */
using ni.events;
using UnityEngine;
using ni.game.based;
using ni.game.based.ui;
using ni.manuscript;
using ni.utils.str;
using AppGlobals;
using App.Collections;

namespace ni.ui
{
	public class OptionsWindow : UIWindowBase
	{
		private NIProgressbarMesh mySoundBar;
		private NIProgressbarMesh myMusicBar;
		private NIButtonMesh myAuthorsButton;

		protected override void onCreated()
		{
			base.onCreated();

			// Apart from the authors button and the cursor checkbox, named children are used
			// without a null check, so the layout must provide them.
			myAuthorsButton = getChildByName<NIButtonMesh>("AuthorsButton");

			var soundScroll = getChildByName<NIScrollMesh>("SoundScroll");
			mySoundBar = soundScroll.getChildByName<NIProgressbarMesh>("scrollProgress");
			soundScroll.setPercentage(Globals.Objects.GetSoundVolume());
			mySoundBar.setValue(Globals.Objects.GetSoundVolume(), false);
			// Fires while dragging, so the volume and the bar follow the slider live.
			soundScroll.setChangeScrollDelegate(delegate
			{
				var val = soundScroll.getPercentage();
				Globals.Objects.SetSoundVolume(val);
				mySoundBar.setValue(val, false);
			});
			// Fires when the drag ends, playing one click rather than one per step.
			soundScroll.setChangeCompletedScrollDelegate(delegate
			{
				Globals.Objects.TryPlaySound("Menu click", false, 8, false);
			});

			var musicScroll = getChildByName<NIScrollMesh>("MusicScroll");
			myMusicBar = musicScroll.getChildByName<NIProgressbarMesh>("scrollProgress");
			musicScroll.setPercentage(Globals.Objects.GetMusicVolume());
			myMusicBar.setValue(Globals.Objects.GetMusicVolume(), false);
			musicScroll.setChangeScrollDelegate(delegate
			{
				var val = musicScroll.getPercentage();
				Globals.Objects.SetMusicVolume(val);
				myMusicBar.setValue(val, false);
			});
			musicScroll.setChangeCompletedScrollDelegate(delegate
			{
				Globals.Objects.TryPlaySound("Menu click", false, 8, false);
			});

			var fullscreenCheckbox = getChildByName<NICheckboxMesh>("fullscreenCheckbox");
			fullscreenCheckbox.setChecked(Screen.fullScreen);
			fullscreenCheckbox.addListener(checkbox => {
				Globals.Windows.setFullscreen(fullscreenCheckbox.isChecked());
			});

			var hintsCheckbox = getChildByName<NICheckboxMesh>("hintsCheckbox");
			// Starts from the stored choice, or from the game's hint setting when none is stored.
			hintsCheckbox.setChecked(Globals.Tracker.GetBool("CURRENT_HINT_CHECKBOX_STATE", GameSettings.ShowHints()));

			addDestroyHandler(delegate
			{
				var levelObject = LevelObject.getLevelObject();
				// Tutorial scripts are switched only outside a numbered level, meaning no level
				// object or level number 0 or below. The static state and the saved flag are
				// updated in every case.
				if (levelObject == null || levelObject.getLevelNum() <= 0) {
					ManuscriptEngine.enableScriptsForType("tutorial", hintsCheckbox.isChecked());
				}
				lastTutorialScriptsState = hintsCheckbox.isChecked();

				Globals.Tracker.SetBool("CURRENT_HINT_CHECKBOX_STATE", hintsCheckbox.isChecked());
				Globals.Tracker.Save(false);
			});

			var cursorCheckbox = getChildByName<NICheckboxMesh>("cursorCheckbox");
			if (cursorCheckbox != null) {
				cursorCheckbox.setChecked(Globals.Tracker.GetBool("CUSTOM_CURSOR_CHECKBOX_STATE", true));
				cursorCheckbox.addListener(checkbox => {
					if (cursorCheckbox.isChecked()) {
						// Checked selects the custom cursor through setCursor and unchecked resets
						// it; the choice is saved immediately.
						Globals.Cursor.setCursor(0);
					} else {
						Globals.Cursor.resetCursor();
					}
					Globals.Tracker.SetBool("CUSTOM_CURSOR_CHECKBOX_STATE", cursorCheckbox.isChecked());
					Globals.Tracker.Save(false);
				});
			}
		}
		
		protected override void onSetActive(bool isActive)
		{
			base.onSetActive(isActive);

			// Re-enables the authors button each time the window becomes active.
			if (isActive) {
				if (myAuthorsButton != null) {
					myAuthorsButton.setEnabled(true);
				}
			}
		}

		/// <summary>
		/// Shared by all instances; holds the hints choice from the most recently destroyed options
		/// window.
		/// </summary>
		public static bool lastTutorialScriptsState;
	}
}
