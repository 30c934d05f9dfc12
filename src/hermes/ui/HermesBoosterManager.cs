/*
 * Drives the booster strip of the level tasks panel: per-slot button, dark button, icon, active
 * effect, countdown timer and a horizontal progress bar that fills before a booster can be used.
 * After initialize finds the child objects, setHermesLevel must be called before initBoosters.
 * initBoosters reads the level's booster list and starts a chain of progress bars: slot 1 fills,
 * becomes available, then slot 2 starts, and so on. onStartBooster and onFinishBooster react to
 * booster events by pausing or resuming that chain, toggling availability and running the
 * countdown. A shared tooltip is shown after hovering a slot and hidden on leave or after a
 * lifetime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ni.game.logic;
using ni.utils.math;
using ni.utils.str;
using ni.game.tutorial;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.gameresources.events;
using ni.ui;
using AppGlobals;
using App.Math;
using App.Collections;
using App.Caching;
using EditorFactories;

namespace hermes.ui
{
	/// <summary>
	/// All per-slot arrays are sized BoostersCount() + 1 and used 1-based, so index 0 is never
	/// filled; any lookup of a child object can leave a slot null, and most methods check for that
	/// before touching it.
	/// </summary>
	public class HermesBoosterManager
	{
		private static readonly Str str_dpbonusbtn1 = Str.create("dpbonusbtn1");
		private static readonly Str str_icobonus0 = Str.create("icobonus0");
		private static readonly Str str_icobonus1 = Str.create("icobonus1");
		private static readonly Str str_icobonus2 = Str.create("icobonus2");

		private LevelTasksPanel myLevelTasksPanel;
		private HermesLevel myHermesLevel;

		private readonly MeshAnimatorObject[] myBonuses = new MeshAnimatorObject[AppConfig.BoostersCount() + 1];
		private readonly MeshAnimatorObject[] myBonusBacks = new MeshAnimatorObject[AppConfig.BoostersCount() + 1];
		private readonly MeshAnimatorObject[] myBonusIcons = new MeshAnimatorObject[AppConfig.BoostersCount() + 1];
		private readonly MeshAnimatorObject[] myBonusActives = new MeshAnimatorObject[AppConfig.BoostersCount() + 1];
		private readonly VoidCallback[] myBonusActivesRaycastEnterDelegates = new VoidCallback[AppConfig.BoostersCount() + 1];
		private readonly NIButtonMesh[] myBonusButtons = new NIButtonMesh[AppConfig.BoostersCount() + 1];
		private readonly VoidCallback[] myBonusButtonsRaycastEnterDelegates = new VoidCallback[AppConfig.BoostersCount() + 1];
		private readonly NIButtonMesh[] myBonusButtonsDark = new NIButtonMesh[AppConfig.BoostersCount() + 1];
		private readonly VoidCallback[] myBonusButtonsDarkRaycastEnterDelegates = new VoidCallback[AppConfig.BoostersCount() + 1];
		private readonly Job[] myBonusProgressJobs = new Job[AppConfig.BoostersCount() + 1];
		private readonly Multiline[] myBonusMultilineProgressbars = new Multiline[AppConfig.BoostersCount() + 1];
		private readonly Job[] myBonusMultilineProgressJobs = new Job[AppConfig.BoostersCount() + 1];
		/// <summary>
		/// Width of bar part 2 read from slot 1's bar at initialize; used both as the reset width
		/// and as the lower clamp while a bar fills.
		/// </summary>
		private float myBonusMultilineProgressbarMinWidth = 0;

		private readonly MeshAnimatorObject[] myBonusTimerBacks = new MeshAnimatorObject[AppConfig.BoostersCount() + 1];
		private readonly TextObjectTMP[] myBonusTimers = new TextObjectTMP[AppConfig.BoostersCount() + 1];
		private readonly Job[] myBonusTimerJobs = new Job[AppConfig.BoostersCount() + 1];

		/// <summary>
		/// Static, so every instance shares one tooltip; each initialize call creates a new one and
		/// replaces the reference.
		/// </summary>
		private static InfoTooltip myBonusInfoTooltip;
		private Job myShowBonusInfoTooltipJob;
		private Job myHideBonusInfoTooltipJob;

		/// <summary>
		/// Only reset to Str.Empty by resetBoosters in this class.
		/// </summary>
		private readonly Str[] myUsedActiveBonuses = new Str[AppConfig.BoostersCount() + 1];

		/// <summary>
		/// Slot whose progress bar currently owns the chain; 0 means none has claimed it yet, which
		/// lets the next restartBonusMultilineProgressbar call take over.
		/// </summary>
		private int myActiveBonusMultilineProgressbarIndex;
		/// <summary>
		/// When false, running progress jobs shift their start and finish times forward instead of
		/// advancing, which freezes the fill while a booster is active.
		/// </summary>
		private bool myIsHorizontalProgressbarEnabled;

		/// <summary>
		/// Entry i - 1 describes slot i; timeToEnable values are read as cumulative milliseconds
		/// from the start of the chain.
		/// </summary>
		List<BoosterTimePair> myBoosterTimePairList;

		public HermesBoosterManager()
		{
		}

		/// <summary>
		/// Must run before any other method, since every slot array and the tooltip are filled here
		/// from the panel's children named with the slot number as suffix.
		/// </summary>
		public void initialize(LevelTasksPanel levelTasksPanel)
		{
			myLevelTasksPanel = levelTasksPanel;

			// Shared leave handler: hiding the tooltip also cancels a pending show, so leaving a
			// slot within the show delay stops it from appearing.
			VoidCallback onRaycastLeaveDelegate = delegate()
			{
				if (TransformUtils.IsReleased())
				{
					hideBonusInfoTooltip();
				}
			};

			for (int i = 1; i <= AppConfig.BoostersCount(); i++)
			{
				myBonuses[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("Bonus" + i);
				myBonusBacks[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusBack" + i);
				myBonusIcons[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusIcon" + i);
				myBonusButtons[i] = myLevelTasksPanel.getChildByName<NIButtonMesh>("BonusButton" + i);
				myBonusButtonsDark[i] = myLevelTasksPanel.getChildByName<NIButtonMesh>("BonusButtonDark" + i);
				myBonusMultilineProgressbars[i] = myLevelTasksPanel.getChildByName<Multiline>("BonusMultilineProgress" + i);
				myBonusActives[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusActive" + i);
				myBonusTimerBacks[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusTimerBack" + i);
				myBonusTimers[i] = myLevelTasksPanel.getChildByName<TextObjectTMP>("TimerText" + i);

				// Copy of the loop variable so each state-change closure refreshes its own slot
				// rather than the final value of i.
				int index = i;

				if (myBonusButtons[i] != null)
				{
					myBonusButtons[i].addOnRaycastLeaveDelegate(onRaycastLeaveDelegate);
					myBonusButtons[i].addOnSetStateDelegate(delegate(NIButtonStates previousState, NIButtonStates currentState)
					{
						updateBonusIconFrameAndSequence(index);
					});
				}
				else
				{
					// Slots without a bright button take hover-leave on their active effect
					// instead, matching the fallback used for hover-enter in initializeBoosterUI.
					myBonusActives[i].addOnRaycastLeaveDelegate(onRaycastLeaveDelegate);

				}
				if (myBonusButtonsDark[i] != null)
				{
					myBonusButtonsDark[i].addOnRaycastLeaveDelegate(onRaycastLeaveDelegate);
					myBonusButtonsDark[i].addOnSetStateDelegate(delegate(NIButtonStates previousState, NIButtonStates currentState)
					{
						updateBonusIconFrameAndSequence(index);
					});
				}
			}

			// Requires slot 1 to have a progress bar; the width it has in the layout becomes the
			// minimum for all bars.
			myBonusMultilineProgressbarMinWidth = myBonusMultilineProgressbars[1].getPartWidth(2);

			myBonusInfoTooltip = BaseObject.createObject<InfoTooltip>();
			myBonusInfoTooltip.myText = "BonusInfoTooltip";
			Vector3 myBonusInfoTooltipPosition = myBonusInfoTooltip.myPositionOffset;
			// The tooltip is raised 0.3 units above its default offset before setup and then
			// parented to the panel.
			myBonusInfoTooltip.myPositionOffset = new Vector3(myBonusInfoTooltipPosition.x,
											  myBonusInfoTooltipPosition.y + 0.3f, myBonusInfoTooltipPosition.z);
			myBonusInfoTooltip.setup();
			myLevelTasksPanel.addChild(myBonusInfoTooltip);
		}

		public void hideBonusInfoTooltip()
		{
			// Cancel first so a pending show job cannot reactivate the tooltip right after it is
			// hidden.
			cancelBonusInfoTooltipJobs();
			if (myBonusInfoTooltip != null)
			{
				myBonusInfoTooltip.setActive(false);
			}
		}

		/// <summary>
		/// Clears both job references after cancelling, so later null checks can tell that no show
		/// or hide is pending.
		/// </summary>
		public void cancelBonusInfoTooltipJobs()
		{
			if (myShowBonusInfoTooltipJob != null)
			{
				Globals.SecondaryTicker.CancelJob(myShowBonusInfoTooltipJob);
				myShowBonusInfoTooltipJob = null;
			}
			if (myHideBonusInfoTooltipJob != null)
			{
				Globals.SecondaryTicker.CancelJob(myHideBonusInfoTooltipJob);
				myHideBonusInfoTooltipJob = null;
			}
		}

		/// <summary>
		/// Keeps the icon's look tied to whichever button is showing: sequence 1 with the bright
		/// button's frame when it is active, otherwise sequence 0 with the dark button's frame.
		/// </summary>
		private void updateBonusIconFrameAndSequence(int index)
		{
			if (myBonusIcons[index] != null)
			{
				if (myBonusButtons[index].isActive())
				{
					myBonusIcons[index].setSequence(1);
					myBonusIcons[index].setFrame(myBonusButtons[index].getFrame());
				}
				else
				{
					myBonusIcons[index].setSequence(0);
					myBonusIcons[index].setFrame(myBonusButtonsDark[index].getFrame());
				}
			}
		}

		public void setHermesLevel(HermesLevel hermesLevel)
		{
			myHermesLevel = hermesLevel;
		}

		/// <summary>
		/// Hides every slot and makes each unavailable; passing false to setBonusButtonAvailable
		/// fires no events, so it does not read the booster list, which is then set to null.
		/// </summary>
		public void resetBoosters()
		{
			hideBonusInfoTooltip();

			for (int i = 1; i <= AppConfig.BoostersCount(); i++)
			{
				if (myBonuses[i] != null)
				{
					myBonuses[i].setActive(false);
				}
				setBonusButtonAvailable(i, false);

				if (myBonusMultilineProgressbars[i] != null)
				{
					myBonusMultilineProgressbars[i].setActive(false);
				}
				if (myBonusProgressJobs[i] != null)
				{
					Globals.SecondaryTicker.CancelJob(myBonusProgressJobs[i]);
					myBonusProgressJobs[i] = null;
				}

				myBoosterTimePairList = null;
			}

			for (int i = 0; i < myUsedActiveBonuses.Length; i++)
				myUsedActiveBonuses[i] = Str.Empty;
		}

		/// <summary>
		/// Bright and dark buttons are shown as exact opposites, and the bright one is re-enabled
		/// each time, which undoes the setEnabled(false) applied in onStartBooster.
		/// </summary>
		private void setBonusButtonAvailable(int index, bool isAvailable)
		{
			if (myBonusButtons[index] != null)
			{
				myBonusButtons[index].setActive(isAvailable);
				myBonusButtons[index].setEnabled(true);
			}
			if (myBonusButtonsDark[index] != null)
			{
				myBonusButtonsDark[index].setActive(!isAvailable);
			}
			updateBonusIconFrameAndSequence(index);
			if (isAvailable)
			{
				// Only on becoming available: announces the booster by name through a generic
				// action event, so the booster list must be loaded and hold entry index - 1.
				Globals.Events.fireEvent(new BoosterAvailableEvent());
				Globals.Events.fireEvent(new ni.game.gameresources.events.ActionEvent("boosteravailable:" + myBoosterTimePairList[index - 1].boosterName.String));
			}
		}

		/// <summary>
		/// Slots beyond the level's booster count are left as they are; each used slot is wired,
		/// made unavailable and has its active effect and timer back hidden.
		/// </summary>
		public void initBoosters()
		{
			myBoosterTimePairList = myHermesLevel.getBoosterNamesAndTimes();

			for (int i = 1; i <= AppConfig.BoostersCount(); i++)
			{
				if (i <= myBoosterTimePairList.Count)
				{

					initializeBoosterUI(i, myBoosterTimePairList[i - 1].boosterName);

					setBonusButtonAvailable(i, false);
					myBonusActives[i].setActive(false);
					if (myBonusTimerBacks[i] != null)
						myBonusTimerBacks[i].setActive(false);
					// Slots 1 and 2 get sequence 2 when they hold the last booster and sequence 1
					// otherwise; with two boosters, slot 1 uses 1 and slot 2 uses 2, with one
					// booster slot 1 uses 2.
					if (i == 1 || i == 2)
					{
						if (i >= myBoosterTimePairList.Count)
						{
							myBonuses[i].setSequence(2);
							myBonusBacks[i].setSequence(2);
						}
						else
						{
							myBonuses[i].setSequence(1);
							myBonusBacks[i].setSequence(1);
						}
					}

					updateBonusIconFrameAndSequence(i);
				}
			}


			// Enable before restarting, otherwise the new progress job would only shift its times
			// and never fill.
			myIsHorizontalProgressbarEnabled = true;

			restartHorizontalProgressbar();
		}

		/// <summary>
		/// Plays a show or hide animation only on a real change of state; when the effect already
		/// matches the request it is just set directly.
		/// </summary>
		private void setBoosterActive(int index, bool isActive)
		{
			if (myBonusActives[index] != null)
			{
				if (!myBonusActives[index].isActive() && isActive)
				{
					myBonusActives[index].setActive(true);
					Events.TweenManager tweenManager = myBonusActives[index].getEntity().GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
					// Tweens are created once per entity, cached in its tween manager under the
					// show key and reused on later activations.
					IDisposableHandle myShowTween = tweenManager.GetTween(SystemStrings.str_show);
					if (myShowTween == null)
					{
						myShowTween = TweenFactory.CreateEntityScaleFadeTween((Entity)myBonusActives[index].getEntity(), 0.3f, 1f, true, true);
						tweenManager.AddTween(SystemStrings.str_show, myShowTween);
					}
					myShowTween.Start();
					EditorFactories.TweenManager.AddTween(myShowTween);
					myBonusActives[index].myMeshAnimator.setCurrentSequenceFPS(30);
					myBonusActives[index].myMeshAnimator.play();
				}
				else if (myBonusActives[index].isActive() && !isActive)
				{
					myBonusActives[index].myMeshAnimator.stop(null);
					Events.TweenManager tweenManager = myBonusActives[index].getEntity().GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
					IDisposableHandle myHideTween = tweenManager.GetTween(SystemStrings.str_hide);
					if (myHideTween == null)
					{
						// The hide tween's completion callback turns the effect off and sets its
						// scale to (1.2, 1.2, 0), so it is only hidden once the animation ends.
						myHideTween = TweenFactory.CreateEntityScaleFadeTween((Entity)myBonusActives[index].getEntity(), 1.2f, 0f, true, true);
						myHideTween.SetCompletedCallback(new ClearAction(delegate
												{
													myBonusActives[index].setActive(false);
													myBonusActives[index].myMeshAnimator.transform.localScale = new Vector3(1.2f, 1.2f, 0f);
												}));

						tweenManager.AddTween(SystemStrings.str_hide, myHideTween);
					}
					myHideTween.Start();
					EditorFactories.TweenManager.AddTween(myHideTween);
				}
				else
				{
					myBonusActives[index].setActive(isActive);
				}
			}

			// The timer background follows the requested state, even when the slot has no active
			// effect.
			if (myBonusTimerBacks[index] != null)
				myBonusTimerBacks[index].setActive(isActive);
		}

		/// <summary>
		/// Index comes from the level; 0 or below means the booster has no slot here and nothing
		/// changes.
		/// </summary>
		public void onStartBooster(BoosterEvent evt)
		{
			if (myHermesLevel != null)
			{
				int boosterButtonIndex = myHermesLevel.getBoosterButtonIndex(evt.boosterName);
				if (boosterButtonIndex > 0)
				{
					setBoosterActive(boosterButtonIndex, true);
					restartBonusTimer(boosterButtonIndex, myHermesLevel.getBoosterTimeInMilliseconds(evt.boosterName));

					// Using any of the first three boosters pauses the progress chain and greys
					// out the other two slots, while the used slot stays visible but disabled so
					// it cannot be clicked again.
					if (boosterButtonIndex >= 1 && boosterButtonIndex <= 3)
					{
						myIsHorizontalProgressbarEnabled = false;

						for (int i = 1; i <= 3; i++)
						{
							if (i != boosterButtonIndex)
							{
								setBonusButtonAvailable(i, false);
							}
							else
							{
								myBonusButtons[i].setEnabled(false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only slots 1 to 3 react; the timer job is cancelled, but its reference is kept.
		/// </summary>
		public void onFinishBooster(BoosterEvent evt)
		{
			if (myHermesLevel != null)
			{
				int boosterButtonIndex = myHermesLevel.getBoosterButtonIndex(evt.boosterName);
				if (boosterButtonIndex >= 1 && boosterButtonIndex <= 3)
				{
					setBoosterActive(boosterButtonIndex, false);
					if (myBonusTimerJobs[boosterButtonIndex] != null)
					{
						Globals.SecondaryTicker.CancelJob(myBonusTimerJobs[boosterButtonIndex]);
					}


					myIsHorizontalProgressbarEnabled = true;

					// A consumed booster restarts the whole chain from slot 1 and greys out its
					// own slot; otherwise availability is restored for slots whose bars had
					// finished.
					if (evt.isBoosterUsed)
					{
						restartHorizontalProgressbar();
						setBonusButtonAvailable(boosterButtonIndex, false);
					}
					else
					{
						for (int i = 1; i <= 3; i++)
						{
							// Slots before the active bar are finished, and the active slot counts
							// as finished once its job is gone; the loop stops at the first
							// unfinished slot. Example: active index 2 with its job running makes
							// slot 1 available and stops at 2.
							if (myActiveBonusMultilineProgressbarIndex > i || (myActiveBonusMultilineProgressbarIndex == i && isBonusMultilineProgressbarInProgress(i) == false))
							{
								setBonusButtonAvailable(i, true);
							}
							else
							{
								break;
							}
						}
					}
				}
			}
		}

		private void initializeBoosterUI(int boosterButtonIndex, Str boosterName)
		{
			if (boosterButtonIndex > 0)
			{
				MeshAnimatorObject bonus = myBonuses[boosterButtonIndex];
				bonus.setActive(true);

				// Hover handler: after a delay of 200 on the secondary ticker, show the tooltip
				// for this booster and schedule its hide after BoosterInfoPopupLifetime.
				VoidCallback onRaycastEnterDelegate = delegate()
				{
					if (TransformUtils.IsReleased())
					{
						int desiredIndex = 200;
						if (desiredIndex != -1)
						{
							int delay = desiredIndex;
							myShowBonusInfoTooltipJob = Globals.SecondaryTicker.CreateJob(delay, new VoidAction(delegate()
							{
								// The panel may be destroyed before the delay runs; the job then
								// does nothing.
								if (!myLevelTasksPanel.isAlive())
								{
									return;
								}
								
								// Clears this show job's own reference and any pending hide before
								// a new hide job is stored.
								cancelBonusInfoTooltipJobs();

								// The text is the localization key "%" + booster name + "_desc%",
								// anchored to this slot's bonus object.
								myBonusInfoTooltip.initialize("%" + boosterName + "_desc%", bonus);
								myBonusInfoTooltip.setActive(true);

								myHideBonusInfoTooltipJob = Globals.SecondaryTicker.CreateJob(AppConfig.BoosterInfoPopupLifetime(), new VoidAction(delegate()
								{
									hideBonusInfoTooltip();
								}), "HideBonusInfoTooltipJob", false, 0);
							}), "ShowBonusInfoTooltipJob", false, 0);
						}
					}
				};

				// Removes the previously stored handler from all three objects so re-running
				// initBoosters does not stack duplicate hover handlers.
				if (myBonusButtonsRaycastEnterDelegates[boosterButtonIndex] != null)
				{
					myBonusButtons[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
					myBonusButtonsDark[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
					myBonusActives[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
				}

				if (myBonusButtons[boosterButtonIndex] != null)
				{
					if (myBonusButtonsRaycastEnterDelegates[boosterButtonIndex] != null)
					{
						myBonusButtons[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
					}
					myBonusButtons[boosterButtonIndex].addOnRaycastEnterDelegate(onRaycastEnterDelegate);
					myBonusButtonsRaycastEnterDelegates[boosterButtonIndex] = onRaycastEnterDelegate;
				}
				else
				{
					if (myBonusActivesRaycastEnterDelegates[boosterButtonIndex] != null)
					{
						myBonusActives[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusActivesRaycastEnterDelegates[boosterButtonIndex]);
					}
					myBonusActives[boosterButtonIndex].addOnRaycastEnterDelegate(onRaycastEnterDelegate);
					myBonusActivesRaycastEnterDelegates[boosterButtonIndex] = onRaycastEnterDelegate;
				}

				if (myBonusButtonsDark[boosterButtonIndex] != null)
				{
					if (myBonusButtonsDarkRaycastEnterDelegates[boosterButtonIndex] != null)
					{
						myBonusButtonsDark[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsDarkRaycastEnterDelegates[boosterButtonIndex]);
					}
					myBonusButtonsDark[boosterButtonIndex].addOnRaycastEnterDelegate(onRaycastEnterDelegate);
					myBonusButtonsDarkRaycastEnterDelegates[boosterButtonIndex] = onRaycastEnterDelegate;
				}

				if (myBonusButtons[boosterButtonIndex] != null)
				{
					// Listeners are replaced, not added, so each click fires one BoosterEvent for
					// the current booster name.
					myBonusButtons[boosterButtonIndex].removeAllListeners();
					myBonusButtons[boosterButtonIndex].addListener(delegate(NIButtonBaseMesh b)
					{
						// The click only counts when the button's resource name is the same Str
						// instance as "dpbonusbtn1"; the object casts make this a reference
						// comparison.
						if (isBonusButtonAvailable(b))
						{
							Globals.Events.fireEvent(new BoosterEvent(boosterName, true, true));
						}
					});
				}

				if (myBonusIcons[boosterButtonIndex] != null)
				{

					// Swapping the mesh would lose the current frame, so it is saved and
					// reapplied.
					int currentFrame = myBonusIcons[boosterButtonIndex].getFrame();
					myBonusIcons[boosterButtonIndex].setMesh(getBonusIcon(boosterName));
					myBonusIcons[boosterButtonIndex].setFrame(currentFrame);
					if (TutorialManager.isDarkenMode)
						myBonusIcons[boosterButtonIndex].setDarken();
				}
			}
		}

		/// <summary>
		/// Replaces any running countdown; the timer background is shown only for a positive time.
		/// </summary>
		private void restartBonusTimer(int index, int timeInMilliseconds)
		{
			if (myBonusTimerJobs[index] != null)
			{
				Globals.SecondaryTicker.CancelJob(myBonusTimerJobs[index]);
			}
			if (myBonusTimerBacks[index] != null)
			{
				myBonusTimerBacks[index].setActive(timeInMilliseconds > 0);
			}

			if (myBonusTimers[index] != null)
			{
				// Integer division drops partial seconds: 15500 ms shows 15.
				int time = timeInMilliseconds / 1000;

				myBonusTimers[index].setText(time.ToString(), string.Empty);

				// Repeating job every 1000 ticker units decrements the captured seconds; display
				// stops changing once it reaches 0, but the job keeps running until cancelled.
				myBonusTimerJobs[index] = Globals.SecondaryTicker.CreateJob(1000, new VoidAction(delegate()
						{
							time--;
							if (time >= 0)
							{
								myBonusTimers[index].setText(time.ToString(), string.Empty);
							}
						}), "UpdateBoosterTimerJob" + index, true, 0);
			}
		}

		/// <summary>
		/// With the active index reset to 0, the first slot with a bar claims the chain and every
		/// later slot's bar is hidden and its job cancelled.
		/// </summary>
		private void restartHorizontalProgressbar()
		{
			myActiveBonusMultilineProgressbarIndex = 0;
			for (int i = 1; i <= myBoosterTimePairList.Count; i++)
			{
				restartBonusMultilineProgressbar(i);
			}
		}

		/// <summary>
		/// If another slot already owns the chain this bar is hidden; otherwise it takes ownership,
		/// resets to the minimum width and starts a repeating job every 100 ticker units.
		/// </summary>
		private void restartBonusMultilineProgressbar(int index)
		{
			if (myBonusMultilineProgressbars[index] != null)
			{
				if (myActiveBonusMultilineProgressbarIndex > 0 && myActiveBonusMultilineProgressbarIndex != index)
				{
					myBonusMultilineProgressbars[index].setActive(false);
					if (myBonusMultilineProgressJobs[index] != null)
					{
						Globals.SecondaryTicker.CancelJob(myBonusMultilineProgressJobs[index]);
						myBonusMultilineProgressJobs[index] = null;
					}
				}
				else
				{
					myActiveBonusMultilineProgressbarIndex = index;

					myBonusMultilineProgressbars[index].setActive(true);
					myBonusMultilineProgressbars[index].setPartWidth(2, myBonusMultilineProgressbarMinWidth);
					myBonusMultilineProgressbars[index].applyModifications();

					if (myBonusMultilineProgressJobs[index] != null)
					{
						Globals.SecondaryTicker.CancelJob(myBonusMultilineProgressJobs[index]);
					}

					float maxWidth = getBonusMultilineProgressbarMaxWidth(index);
					float startTime = GameTime.GetTime(true);
					float finishTime = startTime + getBonusMultilineProgressbarTimeInSeconds(index);
					int cachedIndex = index;

					float currentTime = startTime;

					myBonusMultilineProgressJobs[index] = Globals.SecondaryTicker.CreateJob(100, new VoidAction(delegate()
					{
						float prevTime = currentTime;
						currentTime = GameTime.GetTime(true);

						// While paused, start and finish move forward by the elapsed time, so the
						// fill rate is unchanged when it resumes.
						if (myIsHorizontalProgressbarEnabled == false)
						{
							float delta = currentTime - prevTime;
							startTime += delta;
							finishTime += delta;
							return;
						}

						if (myBonusMultilineProgressbars[cachedIndex] != null)
						{
							float rate;
							// A zero-length duration counts as already complete (rate 1).
							if (NIMathUtils.equal(finishTime - startTime, 0))
							{
								rate = 1;
							}
							else
							{
								rate = (currentTime - startTime) / (finishTime - startTime);
							}

							// Example: a 10 s bar with max width 0.9 is at rate 0.5 after 5 s,
							// giving width 0.45 unless the minimum width is larger.
							float width = Mathf.Clamp(rate * maxWidth, myBonusMultilineProgressbarMinWidth, maxWidth);

							myBonusMultilineProgressbars[cachedIndex].setPartWidth(2, width);
							myBonusMultilineProgressbars[cachedIndex].applyModifications();

							if (currentTime >= finishTime)
							{
								Globals.SecondaryTicker.CancelJob(myBonusMultilineProgressJobs[cachedIndex]);
								myBonusMultilineProgressJobs[cachedIndex] = null;
								// A full bar makes its slot available and hands the chain on: with
								// 3 boosters, slot 2 starts slot 3, and slot 3 starts nothing.
								setBonusButtonAvailable(cachedIndex, true);

								if (cachedIndex <= myBoosterTimePairList.Count - 1)
								{
									// Reset to 0 so the next slot's call takes the owning branch
									// instead of hiding itself.
									myActiveBonusMultilineProgressbarIndex = 0;
									restartBonusMultilineProgressbar(cachedIndex + 1);
								}
							}
						}
					}), "BonusProgressJob" + index, true, 0);
				}
			}
		}

		/// <summary>
		/// True while the bar's job reference is set; it is cleared when the bar finishes or is
		/// cancelled by a restart.
		/// </summary>
		private bool isBonusMultilineProgressbarInProgress(int index)
		{
			return myBonusMultilineProgressJobs[index] != null;
		}

		private bool isBonusButtonAvailable(NIButtonBaseMesh button)
		{
			return (object)button.getResName() == (object)str_dpbonusbtn1;
		}

		/// <summary>
		/// Maps booster names onto three icon meshes; unknown names fall back to icobonus0.
		/// </summary>
		private Str getBonusIcon(Str bonusName)
		{
			switch (bonusName.String)
			{
				case "booster.gather":
					return str_icobonus1;
				case "booster.remove.blockers":
					return str_icobonus0;
				case "booster.upgrade.production":
					return str_icobonus2;

				case "booster.wood":
					return str_icobonus0;
				case "booster.stone":
					return str_icobonus1;

				case "booster.runspeed":
					return str_icobonus2;
				case "booster.jobspeed":
					return str_icobonus0;
				case "booster.produce":
					return str_icobonus0;
				case "booster.productionspeed":
					return str_icobonus1;

				case "booster.worker.runspeed":
					return str_icobonus2;
				case "booster.worker.jobspeed":
					return str_icobonus0;
				case "booster.worker.add":
					return str_icobonus1;

				default:
					return str_icobonus0;
			}
		}

		/// <summary>
		/// Converts the cumulative unlock times into per-slot durations in seconds. Example: 30000
		/// and 75000 ms give 30 s for slot 1 and 45 s for slot 2; slots above 3 or beyond the list
		/// give 0, which completes at once.
		/// </summary>
		private float getBonusMultilineProgressbarTimeInSeconds(int index)
		{
			if (index <= myBoosterTimePairList.Count)
			{
				switch (index)
				{
					case 1:
						return myBoosterTimePairList[0].timeToEnable / 1000f;
					case 2:
						return (myBoosterTimePairList[1].timeToEnable - myBoosterTimePairList[0].timeToEnable) / 1000f;
					case 3:
						return (myBoosterTimePairList[2].timeToEnable - myBoosterTimePairList[1].timeToEnable) / 1000f;
				}
			}
			return 0;
		}

		/// <summary>
		/// Slot 1's bar fills to 0.9, slots 2 and 3 to 0.29; any other slot gets 0.
		/// </summary>
		private float getBonusMultilineProgressbarMaxWidth(int index)
		{
			switch (index)
			{
				case 1:
					return 0.9f;
				case 2:
					return 0.29f;
				case 3:
					return 0.29f;
			}
			return 0;
		}

		/// <summary>
		/// Shifts slots along X from their current positions by fixed offsets for one to three
		/// boosters; the offsets add each time, so another call moves them again.
		/// </summary>
		public void setCentralBoosterPositions(int boostersCount)
		{
			switch (boostersCount)
			{
				case 1:
					myBonuses[1].transform.localPosition = TransformUtils.IncrementX(myBonuses[1].transform.localPosition, 0.43f);
					break;
				case 2:
					myBonuses[1].transform.localPosition = TransformUtils.IncrementX(myBonuses[1].transform.localPosition, -0.02f);
					myBonuses[2].transform.localPosition = TransformUtils.IncrementX(myBonuses[2].transform.localPosition, 1.21f);
					break;
				case 3:
					myBonuses[1].transform.localPosition = TransformUtils.IncrementX(myBonuses[1].transform.localPosition, -0.8f);
					myBonuses[2].transform.localPosition = TransformUtils.IncrementX(myBonuses[2].transform.localPosition, 0.43f);
					myBonuses[3].transform.localPosition = TransformUtils.IncrementX(myBonuses[3].transform.localPosition, 1.66f);
					break;
			}
		}
	}
}
