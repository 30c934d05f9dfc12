/*
 * Win popup shows the faith gained, the player's and best times in a flagged mode, up to three
 * animated stars, and Next and Restart buttons. initialize first cancels leftover animation, fills
 * the texts, then builds four tweens for each earned star: an X arc, a Y arc, a scale pulse and a
 * rotation. Ticker jobs start them staggered per star. Jobs and tweens are kept in lists so
 * cancelJobsAndTweens, called from initialize and onHide, can stop and destroy them. What Next
 * does depends on whether the level is the last one.
 */
using System.Collections.Generic;
using ni.ui;
using UnityEngine;
using ni.utils;
using ni.game.based.ui;
using ni.game.logic;
using ni.utils.math;
using ni.game.based;
using ni.utils.str;
using ni.game.based.text;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;

namespace hermes.ui {
	public class LevelWinPopup : UIWindowBase {
		private TextObjectTMP myYourTimeLabel;
		/// <summary>
		/// Every star tween created by initialize, kept so it can be stopped and destroyed.
		/// </summary>
		private List<IDisposableHandle> myTweens = new List<IDisposableHandle>();
		/// <summary>
		/// Delayed start jobs for the stars, cancelled together with the tweens.
		/// </summary>
		private List<Job> myJobs = new List<Job>();
		/// <summary>
		/// Stars come from children named Star0 to Star2. Their rest positions are read once,
		/// because the tweens move them.
		/// </summary>
		private MeshAnimatorObject[] myStars = new MeshAnimatorObject[3];
		private Vector3[] myStarLocalPositions = new Vector3[3];
		private NIButtonMesh myNextButton;
		private NIButtonMesh myRestartButton;
		
		public LevelWinPopup () {
		}

		protected override void onCreated () {
			base.onCreated();
			
			myYourTimeLabel = getChildByName<TextObjectTMP>("YourTimeLabel");
			
			for (var i = 0; i < myStars.Length; i++) {
				myStars[i] = getChildByName<MeshAnimatorObject>("Star" + i);
				myStarLocalPositions[i] = myStars[i].transform.localPosition;
			}
			
			myRestartButton = getChildByName<NIButtonMesh>("RestartButton");
			myRestartButton.addListener((NIButtonBaseMesh btn) => {
				hideNow();
			});
			
			myNextButton = getChildByName<NIButtonMesh>("NextButton");
		}
		
		public void initialize () {
			cancelJobsAndTweens();
			this.setTextAsIs("FaithInGodsLabel", string.Format(Globals.Platform.Localize("%faith_in_gods_with_value%"), "<color=#FFFFFF>" + TypeConvert.asInt(Globals.MainLogic.getVariable(HermesStrings.str_deltaFaithInGods).getValue())));
			
			// Defaults to 3, so all stars show outside flagged modes. In a flagged mode it takes
			// the last level's star count.
			var starsIndex = 3;
			if (Globals.IsCurrentModeFlagged()) {
				myYourTimeLabel.setActive(true);
				starsIndex = TypeConvert.asInt(Globals.MainLogic.getVariable(SystemStrings.str_lastLevelStars).getValue());
				this.setTextAsIs("YourTimeValue", StringUtils.millisecondsToTimeString(TypeConvert.asInt(Globals.MainLogic.getVariable(SystemStrings.str_lastLevelTime).getValue())));
				this.setTextAsIs("BestTimeValue", StringUtils.millisecondsToTimeString(TypeConvert.asInt(Globals.MainLogic.getVariable(SystemStrings.str_lastLevelBestTime).getValue())));
			} else {
				myYourTimeLabel.setActive(false);
			}
			
			myNextButton.setEnabled(true);
			myRestartButton.setEnabled(true);
			
			var starSpeed = 2.0f;
			for (var i = 0; i < 3; i++) {
				var innerI = i;
				// Every star is first pushed 0.1 further in z. An earned star returns to its rest
				// z in the second half of its X tween.
				myStars[innerI].transform.localPosition = TransformUtils.WithZ(myStarLocalPositions[innerI], myStarLocalPositions[innerI].z + 0.1f);
				if (i < starsIndex) {
					var star = myStars[i];
					star.setActive(true);
					
					var pos0 = myStarLocalPositions[i];
					// Each star flies out to x -5 or 5, chosen at random.
					float posX1 = UnityEngine.Random.Range(-1f, 1f) < 0 ? -5f : 5f;
					
					// One second out to the side, then one second back to the rest x.
					IDisposableHandle starTweenX = new TweenSequence(new IDisposableHandle[] {
						new FloatTween(1f, pos0.x, posX1, SmoothCurves.QuadraticOut, (x) => {
							var value = (float) x;
							star.transform.localPosition = new Vector3(value, star.transform.localPosition.y, pos0.z + 0.1f);
							star.TransformDataComponent.SetPosition(new Vector3(value, star.TransformDataComponent.PositionY, pos0.z + 0.1f));
						}, false),
						new FloatTween(1f, posX1, pos0.x, SmoothCurves.QuadraticIn, (x) => {
							var value = (float) x;
							star.transform.localPosition = new Vector3(value, star.transform.localPosition.y, pos0.z);
							star.TransformDataComponent.SetPosition(new Vector3(value, star.TransformDataComponent.PositionY, pos0.z));
						}, false)
					}, false);
					myTweens.Add(starTweenX);
					
					// Starts 2 above rest, rises to 3 above over one second, then falls to rest. A
					// sound named after the star's index plays when it lands.
					IDisposableHandle starTweenY = new TweenSequence(new IDisposableHandle[] {
						new FloatTween(1f, pos0.y + 2f, pos0.y + 3.0f, SmoothCurves.QuadraticOut, (x) => {
							var value = (float) x;
							star.transform.localPosition = new Vector3(star.transform.localPosition.x, value, star.transform.localPosition.z);
							star.TransformDataComponent.SetPosition(new Vector3(star.TransformDataComponent.PositionX, value, star.TransformDataComponent.PositionZ));
						}, false),
						new FloatTween(1f, pos0.y + 3.0f, pos0.y, SmoothCurves.QuadraticIn, (x) => {
							var value = (float) x;
							star.transform.localPosition = new Vector3(star.transform.localPosition.x, value, star.transform.localPosition.z);
							star.TransformDataComponent.SetPosition(new Vector3(star.TransformDataComponent.PositionX, value, star.TransformDataComponent.PositionZ));
						}, false)
					}, false);
					starTweenY.SetCompletedCallback(() => {
						Globals.Objects.TryPlaySound("win_star_" + innerI, false, 8, false);
					});
					myTweens.Add(starTweenY);
					
					// A 2 s shrink from 1.12 to 0.94, a 0.15 s pop to 1.64, then 0.15 s back to 1.
					IDisposableHandle scaleTween = new TweenSequence(new IDisposableHandle[] {
						new FloatTween(2f, 1.12f, 0.94f, SmoothCurves.QuadraticOut, (value) => {
							var scaleXY = (float) value;
							star.transform.localScale = new Vector3(scaleXY, scaleXY, 1f);
							star.TransformDataComponent.SetScale(scaleXY, scaleXY);
						}, false),
						new FloatTween(0.15f, 0.94f, 1.64f, SmoothCurves.QuadraticOut, (value) => {
							var scaleXY = (float) value;
							star.transform.localScale = new Vector3(scaleXY, scaleXY, 1f);
							star.TransformDataComponent.SetScale(scaleXY, scaleXY);
						}, false),
						new FloatTween(0.15f, 1.64f, 1f, SmoothCurves.QuadraticIn, (value) => {
							var scaleXY = (float) value;
							star.transform.localScale = new Vector3(scaleXY, scaleXY, 1f);
							star.TransformDataComponent.SetScale(scaleXY, scaleXY);
						}, false)
					}, false);
					myTweens.Add(scaleTween);
					
					FloatTween rotateTween = TweenFactory.CreateRotationTween(star.transform, 1f, 2.3f);
					myTweens.Add(rotateTween);
					
					// Delay is 2 * i * 200, giving 0, 400 and 800 for the three stars.
					myJobs.Add(Globals.PrimaryTicker.CreateJob((int)(starSpeed * i * 200f), () => {
						EditorFactories.TweenManager.AddTween(rotateTween);
						EditorFactories.TweenManager.AddTween(starTweenX);
						EditorFactories.TweenManager.AddTween(starTweenY);
						EditorFactories.TweenManager.AddTween(scaleTween);
					}, "startStarTweenJob" + i, false, 0));
				} else {
					myStars[i].setActive(false);
				}
			}
			
			LevelObject level = LevelObject.getLevelObject();
			if (level != null) {
				// Old listeners are cleared so repeated initialize calls do not stack actions.
				myNextButton.removeAllListeners();
				// On the last level, Next clears its action and opens the authors window, whose
				// back button goes to the menu. Otherwise it hides the popup and uses the map
				// action.
				if (level.getLevelNum() >= GameSettings.LevelsNumber()) {
					myNextButton.BUTTON_ACTION = string.Empty;
					myNextButton.addListener((NIButtonBaseMesh btn) => {
						hideNow();
						HermesBootManager.openAuthorsWindow().setBackButtonAction("GOTO_MENU");
					});
				} else {
					myNextButton.BUTTON_ACTION = "GOTO_MAP";
					myNextButton.addListener((NIButtonBaseMesh btn) => {
						hideNow();
					});
				}
			}
		}

		/// <summary>
		/// Opens with fog, then registers itself as a system window once that completes.
		/// </summary>
		public override void showNow () {
			Globals.Windows.openWithFog<LevelWinPopup>(this, () => {
				Globals.Windows.addWindow(this, WindowType.System); // Чтобы ХУД переоткрылся (в нём листенер на процесс уровня)
			});
		}

		protected override void onHide () {
			cancelJobsAndTweens();
		}
		
		/// <summary>
		/// Cancels pending jobs first so no new tween starts, then stops and destroys each tween.
		/// </summary>
		private void cancelJobsAndTweens () {
			for (var i = 0; i < myJobs.Count; i++) {
				Globals.PrimaryTicker.CancelJob(myJobs[i]);
			}
			myJobs.Clear();
			
			for (var i = 0; i < myTweens.Count; i++) {
				if (myTweens[i] != null) {
					myTweens[i].Stop(false);
					myTweens[i].destroy(false);
				}
			}
			myTweens.Clear();
		}
	}
}
