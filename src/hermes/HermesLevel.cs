using System;
using System.Collections.Generic;

using UnityEngine;

using App.Caching;
using App.Collections;
using App.Data;
using App.Math;
using AnimationEditor;
using AppGlobals;
using EditorFactories;
using Events;
using hermes.ui;
using ni.ai.b3;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.briefings;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.tutorial;
using ni.game.units;
using ni.manuscript;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

using Entity = Events.Entity;
using TweenManager = EditorFactories.TweenManager;


namespace hermes
{
	/// <summary>
	/// Level object for this game mode. It holds the level window texts, the start dialog and start
	/// window flow, the boosters, the fight music and the event sounds.
	/// </summary>
	public class HermesLevel  : EELevelObject {

		private static int randomIndex;
		public App.Caching.Entity myWorkerBase;
		
		private string myLevelWindowTitle;
		private string myLevelWindowDescription;
		private string myLevelWindowIcon;

		private static BirdsHolder myGullHolder;
		private static BirdsHolder myEagleHolder;

		private AudioSource aresMusicSource, hermesMusicSource;

		private static IDisposableHandle myLevelStartWindowTween;

		/// <summary>
		/// Written only by the TriggerEvent handler in onLoaded.
		/// </summary>
		private static uint previousCountCompletedTasks = 0;
		private static uint currentCountCompletedTasks = 0;

		/// <summary>
		/// Animator names of the bosses whose fights switch the music.
		/// </summary>
		private static readonly List<Str> questBosses = new List<Str> ()
		{
			Str.create ("cerber"),
			Str.create ("charon"),
			Str.create ("moira"),
			Str.create ("witch"),
			Str.create ("hades")
		};
		private static readonly Str str_ares			= Str.create ("ares");
		private static readonly Str str_hermes			= Str.create ("hermes");
		private static readonly Str str_work1			= Str.create ("work1");

		private static readonly Str strHerobase			= Str.create("herobase");
		private static readonly Str str_DataWindows_LevelStartWindow = Str.create ("Data/Windows/LevelStartWindow");
		private static readonly Str str_wolf 			= Str.create ("wolf");
		private static readonly Str str_baselights		= Str.create("effectsphere1rotate");

		private static readonly Str str_boosterHighlighting		= Str.create("boosterHighlighting");
		private static readonly Str str_boosterHighlightName		= Str.create("selectorbonusactive");
		private static readonly Str str_boosterHighlightBigName	= Str.create("selectorbonusactivebig");
		private static readonly Str str_effectResPickupName		= Str.create("effectrespickup");
		private static readonly Str str_effectDotName			= Str.create("effectdot");

		private static readonly DarkenAllObjects darkenAllObjects = new DarkenAllObjects();
		private static readonly RemoveDarkenAllObjects removeDarkenAllObjects = new RemoveDarkenAllObjects();

		private static bool myStartGameplay = false;
		
		private static IListenerHolder myGameplayPauseEventListenerHolder;
		
		private static TextObjectTMP myStartLevelText;
		private static IDisposableHandle myStartLevelTextTween;

		public static LevelStartWindow myLevelStartWindow;
		
		private static BaseObject fogScreen = null;
		
		private Job myStartDialogJob;
		private Dialog myStartDialog;
		private readonly List<BoosterTimePair> myBoosterNamesAndTimes = new List<BoosterTimePair>();
		/// <summary>
		/// Slot 0 is never used: getBoosterButtonIndex returns 1-based indexes and uses 0 for "no
		/// button".
		/// </summary>
		private readonly Job[] myBoosterEndJobs = new Job[AppConfig.BoostersCount() + 1];
		private readonly Dictionary<Str, IListenerHolder> myBoosterClickListeners = new Dictionary<Str, IListenerHolder>();
		private readonly Dictionary<Str, Job> myBoosterClickJobs = new Dictionary<Str, Job>();
		private readonly List<FeatureBase> myFeaturesUnderBoostItemProductionSpeed = new List<FeatureBase>();
		private readonly List<FeatureBase> myFeaturesUnderBoostAutoProductionSpeed = new List<FeatureBase>();
		private IListenerHolder myPauseWindowListener;
		private List<Entity> myBoosterUpgradeEntitiesList;
		private IListenerHolder myAddLabelActionEventListenerHolder;
		private IListenerHolder myBoosterRemoveBlockersListenerHolder;
		private IListenerHolder myBoosterUpgradeProductionListenerHolder;
		
		public HermesLevel()
		{
		}

		public override void prepareForEditor(int xSize, int ySize)
		{
			prepareStructure(null);
		}

		public string getLevelWindowTitle()
		{
			return myLevelWindowTitle;
		}
		
		public string getLevelWindowDescription()
		{
			return myLevelWindowDescription;
		}
		
		public string getLevelWindowIcon()
		{
			return myLevelWindowIcon;
		}
		
		/// <summary>
		/// Newbie mode adds the configured extra time to the three-star limit.
		/// </summary>
		public override float getLevel3StarsTime()
		{
			//for member newbie we increase time limit
			if (Globals.GetCurrentMode() == HermesStrings.str_newbie)
				return base.getLevel3StarsTime() + AppConfig.NewbieMode3StarsExtraTime();
			else
				return base.getLevel3StarsTime();
		}

		/// <summary>
		/// Empty fields are left out. After a load, the title and description always hold a value,
		/// so the generated key is written out as well.
		/// </summary>
		public override void serialize(JsonSerializer serializer)
		{
			if (!string.IsNullOrEmpty(myLevelWindowTitle))
				serializer.add("levelWindowTitle", myLevelWindowTitle);
			if (!string.IsNullOrEmpty(myLevelWindowDescription))
				serializer.add("levelWindowDescription", myLevelWindowDescription);
			if (!string.IsNullOrEmpty(myLevelWindowIcon))
				serializer.add("levelWindowIcon", myLevelWindowIcon);
			
			base.serialize(serializer);
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// Base data is read first, because the fallbacks below use getLevelNum(). For level 7,
			// a missing title becomes "%levelWindowTitle7%".
			base._unSerializeImpl(serializer, callOnCreate);

			myLevelWindowTitle = serializer.getString("levelWindowTitle", string.Empty);
			if (string.IsNullOrEmpty(myLevelWindowTitle))
				myLevelWindowTitle = "%levelWindowTitle" + getLevelNum() + "%";

			myLevelWindowDescription = serializer.getString("levelWindowDescription", string.Empty);
			if (string.IsNullOrEmpty(myLevelWindowDescription))
				myLevelWindowDescription = "%levelWindowDescription" + getLevelNum() + "%";

			// The icon has no fallback and stays an empty string when absent.
			myLevelWindowIcon = serializer.getString("levelWindowIcon", string.Empty);
		}
		
		protected override void onEntityLoaded(int layer, App.Caching.Entity entity)
		{
			base.onEntityLoaded(layer, entity);
			
			NameBinding selectable = entity.GetComponentById<NameBinding>(NameBinding.TypeId);
			if (Globals.IsPaused())
				return;
			
			// The entity named "herobase" becomes the worker base, used for the base light and for
			// resource positions.
			if (selectable.DefaultName == strHerobase)
				myWorkerBase = entity;
		}
		
		public bool isGameplayStarted()
		{
			return myStartGameplay;
		}
		
		private static void addFog()
		{
			fogScreen = Globals.Windows.createFogScreen(WindowType.System);
			fogScreen.name = "fog: levelLoaded";
		}
		
		private static void removeFog()
		{
			if (fogScreen != null)
			{
				fogScreen.destroy();
				fogScreen = null;
			}
		}
		
		/// <summary>
		/// Speed coefficients are reset to neutral before base.onLoaded, so a booster from an
		/// earlier level never carries over.
		/// </summary>
		public override void onLoaded()
		{
			myWorkerRunSpeedCoeff = 1f;
			myWorkerJobSpeedCoeff = 1f;
			myCharacterRunSpeedCoeff = 1f;
			myCharacterJobSpeedCoeff = 1f;
			base.onLoaded();
			
			// While paused, none of the birds, start sequence, listeners or booster setup below is
			// set up.
			if (Globals.IsPaused())
				return;
			
			// The bird holders are static. They are created once, then activated on every load and
			// deactivated by the destroy handler.
			if (myEagleHolder == null) {
				myEagleHolder = new BirdsHolder();
				myEagleHolder.setup (Str.create("eagle"), SystemStrings.str_run0, getGridLayer().transform.position.z - 92f, 30000, 60000, 0.025f, 1f, 1.2f);
			}

			myEagleHolder.activate ();

			if (myGullHolder == null) {
				myGullHolder = new BirdsHolder();
				myGullHolder.setup (Str.create("gull"), SystemStrings.str_run0, getGridLayer().transform.position.z - 91f, 10000, 60000, 0.025f, 0.5f, 0.7f);
			}

			myGullHolder.activate ();

			// The start dialog and level start window sequence runs only for levels without a
			// foreword comic.
			if (getForewordComics() == null) {
				var mul = Time.deltaTime;
				darkenAllObjects.execute(null, mul);

				TutorialManager.openFogScreen();
				// Starts as true because the fog was just opened above. The lambda updates this
				// captured local on each pause.
				bool wasTutorialFogScreen = true;
				// While the pause window is open, the pending start dialog is cancelled and the
				// tutorial fog is hidden. On close, the fog is reopened only if it was open before
				// the pause.
				myPauseWindowListener = Globals.Events.registerListener<PauseWindowEvent>(delegate(PauseWindowEvent evt) {
					if (evt.isOpen)
					{
						if (myStartDialogJob != null && !myStartDialogJob.isDone)
							Globals.PrimaryTicker.CancelJob(myStartDialogJob);
					
						wasTutorialFogScreen = TutorialManager.isFogScreenOpened();
						if (wasTutorialFogScreen)
							TutorialManager.closeFogScreen();
					}
					else
					{
						if (myStartDialogJob != null && myStartDialogJob.isDone)
							Globals.PrimaryTicker.RestartJob(myStartDialogJob);
					
						if (wasTutorialFogScreen && !TutorialManager.isFogScreenOpened())
							TutorialManager.openFogScreen();
					}
				});

				myStartDialog = getDialog("startDialog");
				// The start dialog opens 1200 ms after load. Without a "startDialog", the level
				// start window is shown instead.
				myStartDialogJob = Globals.PrimaryTicker.CreateJob(1200, delegate {				
					Globals.PrimaryTicker.CancelJob(myStartDialogJob);
					myStartDialogJob = null;
					if (myStartDialog != null)
						Globals.GetBootManager().processDialog(myStartDialog, delegate { onStartDialogCompleted(); } );
					else
					{
						if (myPauseWindowListener != null)
						{
							myPauseWindowListener.unlisten();
						}
					
						Globals.PrimaryTicker.CancelJob(myStartDialogJob);
						myStartDialogJob = null;
						
						TutorialManager.closeFogScreen();
						showLevelStartWindow();
					}
				}, "DialogStarterJob", false, 0);
			}
			
			listenEvents<ResourceProducedEvent>(delegate(ResourceProducedEvent evt ) {
				// Unknown resource names are ignored.
				CalcVarBase res = Globals.MainLogic.tryGetVariable(evt.RESOURCE_NAME);
				if (res != null)
					res.inc(evt.AMOUNT);
			});
			
			//after command execute in tutorial
			for (int i = 0; i < myScripts.Count; ++i)
			{
				Manuscript manuscript = myScripts[i];
				if (manuscript.getType() == "tutorial") 
				{
					manuscript.addAfterCommandExecuteDelegate(afterTutorialCommandExecuteHolder);
				}
			}
			
			//clear level
			addDestroyHandler(delegate
			                  {
				myEagleHolder.deactivate();
				myGullHolder.deactivate();

				if (myStartLevelText != null)
					myStartLevelText.setActive(false);
				TweenManager.RemoveTween(myStartLevelTextTween);

				if (myAddLabelActionEventListenerHolder != null) {
					myAddLabelActionEventListenerHolder.unlisten ();
					myAddLabelActionEventListenerHolder = null;
				}
				if (myBoosterRemoveBlockersListenerHolder != null) {
					myBoosterRemoveBlockersListenerHolder.unlisten ();
					myBoosterRemoveBlockersListenerHolder = null;
				}
				if (myBoosterUpgradeProductionListenerHolder != null) {
					myBoosterUpgradeProductionListenerHolder.unlisten ();
					myBoosterUpgradeProductionListenerHolder = null;
				}

				TweenManager.RemoveTween(myLevelStartWindowTween);
				if (myLevelStartWindow != null)
				{
					// showLevelStartWindow adds this delegate on every call. Removing it here
					// keeps a later level from reacting to the window hiding.
					myLevelStartWindow.removeOnHideDelegate(showStartLevelText);
					myLevelStartWindow.hideNow();
				}

				Globals.PrimaryTicker.CancelJob(myStartDialogJob);
				myStartDialogJob = null;

				// Boosted production features get timerCoeff 1 back, so the speed-up does not
				// outlast the level.
				for (int i = 0; i < myFeaturesUnderBoostItemProductionSpeed.Count; ++i)
				{
					FeatureBase feature = myFeaturesUnderBoostItemProductionSpeed[i];
					feature.timerCoeff = 1f;
				}
				myFeaturesUnderBoostItemProductionSpeed.Clear();

				for (int i = 0; i < myFeaturesUnderBoostAutoProductionSpeed.Count; ++i)
				{
					FeatureBase feature = myFeaturesUnderBoostAutoProductionSpeed[i];
					feature.timerCoeff = 1f;
				}
				myFeaturesUnderBoostAutoProductionSpeed.Clear();

				if (myStartDialog != null)
					myStartDialog.destroy();
				
				if (myGameplayPauseEventListenerHolder != null)
				{
					myGameplayPauseEventListenerHolder.unlisten();
					myGameplayPauseEventListenerHolder = null;
				}
			});
			
			
			CalcVarBase workerVar = Globals.MainLogic.getVariable(SystemStrings.str_worker);
			Str str_runToWork = Str.create ("runToWork");
			Globals.Descriptors.registerRoleFabric(SystemStrings.str_worker, delegate {
				Entity ret = new MeshAnimatorSerializer(Str.create(AppConfig.WorkerMAName()), SystemStrings.str_run0).createEntity();

				UnitsManager.insertBrain(ret, AIEngine.getBTree(str_runToWork));

				TransformController md = ret.GetComponentById<TransformController>(TransformController.TypeId);
				md.Offset = DotRegistry.GetDotPosition(ret, SystemStrings.str_pivot);

				MeshAnimation meshAnim = ret.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
				MeshAnimator animator = meshAnim.Animator;
				animator.setSequence(SystemStrings.str_run0, false);

				return ret;
			});
			
			//need to register on scene start
			UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, (int)workerVar.getValue ());
			
			// A second BoosterEvent listener below also reacts to starts. Both run for each event.
			listenEvents<BoosterEvent>(delegate(BoosterEvent evt) {
				if (evt.isStarted)
				{
					// Scripts can wait on "boosterstart:<name>" and "boosterfinish:<name>"
					// actions.
					Globals.Events.fireEvent(new ActionEvent("boosterstart:" + evt.boosterName.String));
					onStartBooster(evt.boosterName);
				}
				else
				{
					Globals.Events.fireEvent(new ActionEvent("boosterfinish:" + evt.boosterName.String));
					onFinishBooster(evt.boosterName);
				}
			});

			// The label of each altar water entity holds four numbers. They are converted to hue,
			// saturation, brightness and alpha and tweened in. The tween is also stored on the
			// entity under the same name.
			listenEvents<TriggerCompletedEvent>(delegate(TriggerCompletedEvent evt) {
				if (evt.TRIGGER_ACTION == "altarposeidon") {
					IIndexedCollection<App.Caching.Entity> fastList = Globals.Text.GetGroup(Globals.Text.AllOf(typeof (NameBinding), typeof (MeshAnimation), typeof (LabelData), typeof (global::Events.TweenManager)).GetMatcher());
					for (int i = 0; i < fastList.Count(); ++i) {
						Entity entity = (Entity) (object) fastList.Get (i).GetTail ();
						{
							NameBinding selectableComponent = entity.GetComponentById<NameBinding>(NameBinding.TypeId);
							if (selectableComponent.BoundName == HermesStrings.str_altarposeidonwater) {
								string localDot = entity.GetComponentById<LabelData>(LabelData.TypeId).Label;
								Vector4 hsba = StringUtils.stringToVector4(localDot);
								float hue = NumericConversions.IntToFloat ((int) hsba.x);
								float saturation = NumericConversions.PercentToFloat ((int) hsba.y);
								float brightness = NumericConversions.HundredthsToFloat ((int) hsba.z);
								float alpha = NumericConversions.CentsToFloat ((int) hsba.w);

								MeshAnimation meshAnimatorComponent = entity.GetComponentById<MeshAnimation> (MeshAnimation.TypeId);
								IDisposableHandle tween = TweenFactory.CreateHsbaLerpTween (meshAnimatorComponent.Animator.RendererHolder, true, new Vector4 (hue, saturation, brightness, alpha), 0, 1, 3, null);
								TweenManager.AddTween (tween);
								global::Events.TweenManager dynamicMaterialComponent =  entity.GetComponentById<global::Events.TweenManager>(global::Events.TweenManager.TypeId);
								dynamicMaterialComponent.AddTween (HermesStrings.str_altarposeidonwater, tween);
							}
						}
					} 
				}
			});

			// While gameplay runs, hovering a wolf sets disableMoving on its blackboard, and
			// leaving removes it.
			listenEvents<EntityHoverEnterEvent>(delegate(EntityHoverEnterEvent evt) {
				if (evt.entity != null) {
					if (isGameplayStarted ()) {
						NameBinding selComp = evt.entity.GetComponentById<NameBinding>(NameBinding.TypeId);
						if (selComp != null) {
							if (selComp.DefaultName == str_wolf) {
								WorkBlackboard clickableComponent = evt.entity.GetComponentById<WorkBlackboard> (WorkBlackboard.BlackboardTypeId);
								clickableComponent.values.SetValue(SystemStrings.str_disableMoving, true);
							}
						}
					}
				}
			});
			
			listenEvents<EntityHoverLeaveEvent>(delegate(EntityHoverLeaveEvent evt) {
				if (evt.entity != null) {
					if (isGameplayStarted ()) {
						NameBinding selComp = evt.entity.GetComponentById<NameBinding>(NameBinding.TypeId);
						if (selComp != null) {
							if (selComp.DefaultName == str_wolf) {
								WorkBlackboard clickableComponent = evt.entity.GetComponentById<WorkBlackboard> (WorkBlackboard.BlackboardTypeId);
								clickableComponent.values.Remove(SystemStrings.str_disableMoving);
							}
						}
					}
				}
			});

			//fill boosters array
			List<Variable> properties = getProperties();
			for (int i = 0; i < properties.Count; ++i)
			{
				Str varName = properties[i].getName();
				object varValue = getPropertyValue(varName);
				// Only properties whose name contains "booster." and that have a value become
				// booster buttons.
				if ((varName.String.Contains("booster.")) && (varValue != null))
				{
					BoosterTimePair boosterTimes = new BoosterTimePair();
					boosterTimes.boosterName = varName;
					// Unboxing object to long throws InvalidCastException if the property value is
					// stored as any other numeric type.
					boosterTimes.timeToEnable = (long)varValue;
					//insert it sorted
					for (int j = 0; j <= myBoosterNamesAndTimes.Count; j++)
					{
						if (j == myBoosterNamesAndTimes.Count) {
							myBoosterNamesAndTimes.Add(boosterTimes);
							break;
						}
						else if (boosterTimes.timeToEnable < myBoosterNamesAndTimes[j].timeToEnable) {
							myBoosterNamesAndTimes.Insert(j, boosterTimes);
							break;
						}
					}
				}
			}
			
			// The worker base light is created 500 ms after load. It is set just beside the base
			// on the side its scale faces, and fades in, holds, then fades out. Afterwards its
			// modifier is applied and the entity is removed.
			if (myWorkerBase != null)
			{
				Globals.SecondaryTicker.CreateJob(500, delegate {
					App.Caching.Entity baseLight = new MeshAnimatorSerializer(str_baselights, SystemStrings.str_idle0).createEntity();
					MeshAnimation baseAnimator = baseLight.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
					MeshAnimator mA = baseAnimator.Animator;
					getGridLayer().addChild (mA, new Vector3 (), false);
					TransformController lightMovement = baseLight.GetComponentById<TransformController>(TransformController.TypeId);
					TransformController workerMovement = myWorkerBase.GetComponentById<TransformController>(TransformController.TypeId);
					bool onLeft = (workerMovement.GetScaleX() < 0);
					lightMovement.PositionX = workerMovement.PositionX + (onLeft ? -0.1f : 0.1f);
					lightMovement.PositionY = workerMovement.PositionY - 0.45f;
					lightMovement.PositionZ = workerMovement.PositionZ + 0.1f;
					lightMovement.SetScale(1.3f, 0.65f);
					IDisposableHandle[] blinkSteps = new IDisposableHandle[3];
					blinkSteps[0] = TweenFactory.CreateRendererAlphaTween(mA.RendererHolder, true, 0f, 1f, 1f, EaseCurves2.EaseIn);
					blinkSteps[1] = new FloatTween(2f, 0f, 0f, null, null, true);
					blinkSteps[2] = TweenFactory.CreateRendererAlphaTween(mA.RendererHolder, true, 1f, 0f, 1f, EaseCurves2.EaseOut);
					TweenSequence workerLightTween = new TweenSequence(blinkSteps, true);
					
					workerLightTween.SetCompletedCallback(() =>
					{
						ConditionalModifier spawn = baseLight.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
						if (spawn != null)
							spawn.apply((Entity)baseLight);
						Globals.Text.RemoveEntity(baseLight);
					});
					TweenManager.AddTween(workerLightTween);
					
					// If the animator is destroyed first, the blink sequence is destroyed with it.
					mA.addDestroyHandler(delegate {
						workerLightTween.destroy(false);
					});
				}, "workbase blinking", false, 0);
			}
			
			// Ares switches to fight music whenever it heads for a quest boss, and any other
			// target stops it. Hermes switches only when the boss is playing "work1".
			listenEvents<WorkerRunningToEntity>(delegate(WorkerRunningToEntity evt) {
				if (evt.myAddEntityToQueueEvent.myQueueForWorkAction.myActor == str_ares) {
					if (questBosses.Contains (evt.myAddEntityToQueueEvent.myEntity.GetComponentById<MeshAnimation> (MeshAnimation.TypeId).Animator.getName ())) {
						Globals.Objects.PauseMusic ();
						Globals.Objects.PauseSounds ();
						aresMusicSource = Globals.Objects.PlaySound ("ares_music", false, 8);
					} else {
						stopFightMusic (aresMusicSource);
					}
				}
				if (evt.myAddEntityToQueueEvent.myQueueForWorkAction.myActor == str_hermes && questBosses.Contains (evt.myAddEntityToQueueEvent.myEntity.GetComponentById<MeshAnimation> (MeshAnimation.TypeId).Animator.getName ())) {
					if (evt.myAddEntityToQueueEvent.myEntity.GetComponentById<MeshAnimation> (MeshAnimation.TypeId).Animator.getCurrentSequenceName () == str_work1) {
						Globals.Objects.PauseMusic ();
						Globals.Objects.PauseSounds ();
						hermesMusicSource = Globals.Objects.PlaySound ("germes_fight", false, 8);
					} else {
						stopFightMusic (hermesMusicSource);
					}
				}
			});
			
			listenEvents<CancelWorkOnItemEvent>(delegate(CancelWorkOnItemEvent evt) {
				if (evt.myQueueForWorkAction.myActor == str_ares && questBosses.Contains (evt.myEntity.GetComponentById<MeshAnimation> (MeshAnimation.TypeId).Animator.getName ()))
					stopFightMusic (aresMusicSource);
				if (evt.myQueueForWorkAction.myActor == str_hermes && questBosses.Contains (evt.myEntity.GetComponentById<MeshAnimation> (MeshAnimation.TypeId).Animator.getName ()))
					stopFightMusic (hermesMusicSource);
			});

			listenEvents<WorkerParkedEvent>(delegate(WorkerParkedEvent evt) {
				if (evt.myWorkerRole == str_ares)
					stopFightMusic (aresMusicSource);
				if (evt.myWorkerRole == str_hermes)
					stopFightMusic (hermesMusicSource);
			});

			listenEvents<CantDoActionsEvent>(delegate(CantDoActionsEvent evt) {
				Globals.Objects.TryPlaySound("path_blocked", false, 8, false);
			});

			// Counts completed tasks on each trigger and plays a sound only when the count rose.
			// The counters are static, so the last count carries over between level instances.
			listenEvents<TriggerEvent>(delegate(TriggerEvent evt) {
				currentCountCompletedTasks = 0;
				for (int i = 0; i < this.getTasksCount(); i++) {
					if (this.getTask(i).isComplete())
					{
						currentCountCompletedTasks++;
					}
				}
				if (currentCountCompletedTasks > previousCountCompletedTasks) {
					Globals.Objects.TryPlaySound ("task_completed", false, 8, false);
				}
				previousCountCompletedTasks = currentCountCompletedTasks;
			});

			listenEvents<BoosterEvent>(delegate(BoosterEvent evt) {
				if (evt.isStarted)
				{
					// Only boosters that have a button play the activation sound.
					int boosterIndex = getBoosterButtonIndex(evt.boosterName);
					if (boosterIndex > 0)
					{
						Globals.Objects.TryPlaySound ("craft_activated", false, 8, false);
					}
				}
			});
			
			listenEvents<BoosterAvailableEvent>(delegate(BoosterAvailableEvent evt) {
				Globals.Objects.TryPlaySound ("craft_activated", false, 8, false);
			});

			listenEvents<CheckMarkEvent>(delegate(CheckMarkEvent evt) {
				if (evt.isAdded)
				{
					Globals.Objects.TryPlaySound ("queue_add", false, 8, false);
				}
				if (evt.isCanceled)
				{
					Globals.Objects.TryPlaySound ("queue_remove", false, 8, false);
				}
			});
			
			listenEvents<HouseBuildReadyEvent>(delegate(HouseBuildReadyEvent evt) {
				Globals.Objects.TryPlaySound ("building_ready", false, 8, false);
			});

			listenEvents<MessageEvent>(delegate(MessageEvent evt) {
				switch(evt.Text.String) {
				case "ares": {
					// A result of 0 plays no voice line. The same shared static field is reused
					// for every speaker.
					randomIndex = NIMathUtils.randomNormal(0, 5);
					if (randomIndex > 0) {
						Globals.Objects.PlaySound ("ares_speak_" + randomIndex, false, 8);
					}
				} break;
				case "artemida": {
					randomIndex = NIMathUtils.randomNormal(0, 5);
					if (randomIndex > 0) {
						Globals.Objects.PlaySound ("artemida_speak_" + randomIndex, false, 8);
					}
				} break;
				case "apolon": {
					randomIndex = NIMathUtils.randomNormal(0, 4);
					if (randomIndex > 0) {
						Globals.Objects.PlaySound ("apolon_speak_" + randomIndex, false, 8);
					}
				} break;
				case "hermes": {
					randomIndex = NIMathUtils.randomNormal(0, 5);
					if (randomIndex > 0) {
						Globals.Objects.PlaySound ("hermes_speak_" + randomIndex, false, 8);
					}
				} break;
				}
			});
		}

		/// <summary>
		/// Ends the start sequence: it unhooks the pause listener, cancels the dialog job and
		/// closes the fog. The start window opens only if the dialog ran to its end.
		/// </summary>
		private void onStartDialogCompleted()
		{
			if (myPauseWindowListener != null) {
				myPauseWindowListener.unlisten ();
			}

			Globals.PrimaryTicker.CancelJob(myStartDialogJob);
			myStartDialogJob = null;
			TutorialManager.closeFogScreen();
			if ((myStartDialog != null) && myStartDialog.myIsFinished)
				showLevelStartWindow();
		}
		
		/// <summary>
		/// Runs when the level start window hides. The game is paused here, and the first unpause
		/// hides the prompt and fires "gameplay:started".
		/// </summary>
		private void showStartLevelText()
		{
			removeFog();

			// The prompt text and its background are static and built only once. Later levels
			// reuse them.
			if (myStartLevelText == null)
			{
				myStartLevelText = createObject<TextObjectTMP>(null, true);
				myStartLevelText.name = "ClickToStartText";
				TransformUtils.SetScale(myStartLevelText.getRectTransform(), 1f);
				myStartLevelText.setAlignment("Center");
				myStartLevelText.setFontStyle(Str.create("BrushtypeSemiboldNormalWhite44_OutlineDarkGreen"));
				myStartLevelText.setText("%click_to_continue%", string.Empty);
				Globals.RegisterObject(myStartLevelText);
				myStartLevelText.transform.localPosition = new Vector3(0, -3.14f, 310);
				myStartLevelText.addDestroyHandler(delegate {
					if (myStartLevelTextTween != null)
						myStartLevelTextTween.destroy(false);
				});
				
				MeshAnimatorObject background = createObject<MeshAnimatorObject>(null, true);
				background.setMesh(Str.create("messagebg2"));
				background.name = "StartLevelTextBackground";
				myStartLevelText.addChild(background);
				background.transform.localPosition = new Vector3(0, 0, 0.01f);
				// The background is scaled uniformly to the text width plus 0.5. Text 3.5 wide on
				// a background 2 wide gives scale (3.5 + 0.5) / 2 = 2.
				float xScaleRequired = myStartLevelText.getTextWidth() + 0.5f;
				float backgroundScale = xScaleRequired / background.getBoundsSize().x;
				background.transform.localScale = new Vector3(backgroundScale, backgroundScale, 1f);
			}
			
			if (myStartLevelTextTween == null)
				myStartLevelTextTween = TweenFactory.CreateLocalScaleOnlyTween(myStartLevelText.transform, false);
			
			// When the boot manager is not waiting for a first click, the prompt stays hidden and
			// myStartGameplay keeps its current value.
			if (((HermesBootManager)Globals.GetBootManager()).myWaitForFirstClick)
			{
				myStartLevelText.setActive(true);
				TweenManager.AddTween(myStartLevelTextTween);
				myStartGameplay = false;
			}
			
			GameTime.SetPaused(true);
			// Registered once. The destroy handler unregisters it and clears the holder.
			if (myGameplayPauseEventListenerHolder == null)
			{
				myGameplayPauseEventListenerHolder = Globals.Events.registerListener<global::Events.PauseChangedEvent>(delegate(global::Events.PauseChangedEvent evt) {
					// Only the first unpause after the prompt starts gameplay. Later pause toggles
					// do nothing here.
					if (!evt.Paused && !myStartGameplay)
					{
						myStartLevelText.setActive(false);
						TweenManager.RemoveTween(myStartLevelTextTween);
						myStartGameplay = true;
						Globals.Events.fireEvent(new ActionEvent("gameplay:started", null));
					}
				});
			}
		}
		
		private void showLevelStartWindow()
		{
			// The window is created once and hidden at once, then reused and reshown on each call.
			// Before it hides, the scene darkening from onLoaded is removed.
			if (myLevelStartWindow == null)
			{
				myLevelStartWindow = Globals.Windows.openWindow<LevelStartWindow>(str_DataWindows_LevelStartWindow, WindowType.System, Vector3.zero,
					delegate (BaseObject target) { return null; });
				Globals.RegisterObject(myLevelStartWindow);
				myLevelStartWindow.hideNow();
				myLevelStartWindow.addOnBeforeHideDelegate(delegate
				{
					var mul = Time.deltaTime;
					removeDarkenAllObjects.execute(null, mul);
				});
				myLevelStartWindowTween = TweenFactory.CreateLocalScaleTween(myLevelStartWindow);
			}
			
			//show start text after window hide
			myLevelStartWindow.addOnHideDelegate(showStartLevelText);
			myLevelStartWindow.initialize();
			// The fog added here is removed in showStartLevelText, once the window hides.
			addFog();
			myLevelStartWindow.showNow();

			Globals.Objects.TryPlaySound ("task_completed", false, 8, false);

			EntityUtils.removeDarkenFromWindow(myLevelStartWindow);
			myLevelStartWindowTween.Play();
			TweenManager.AddTween(myLevelStartWindowTween);
		}

		/// <summary>
		/// Game sounds and music are resumed only if the fight track was still playing. Stopping a
		/// source that already ended therefore leaves them as they are.
		/// </summary>
		private void stopFightMusic(AudioSource music)
		{
			if (music != null)
				if (music.isPlaying) {
					music.Stop ();
					Globals.Objects.ResumeSounds ();
					Globals.Objects.ResumeMusic ();
				}
		}
		
		/// <summary>
		/// With hints turned off, the running tutorial script is retyped to "_tutorial" so it is
		/// not disabled along with the other tutorial scripts. It then jumps to just before its
		/// first end-tutorial command, or ends. On completion the type is restored and the tutorial
		/// flag is cleared.
		/// </summary>
		private void afterTutorialCommandExecuteHolder(Manuscript manuscript, IManuscriptExpression manuscriptExpression)
		{
			if (!Globals.Tracker.GetBool("CURRENT_HINT_CHECKBOX_STATE", true))
			{
				manuscript.setType("_tutorial");
				ManuscriptEngine.enableScriptsForType("tutorial", false);
				int endTutorialCommand = manuscript.getLibraryEndTutorialCommandFirstIndex();
				if (endTutorialCommand >= 0 && (manuscript.getCurrentCommand() < endTutorialCommand))
					manuscript.setCurrentCommand(endTutorialCommand - 1);
				else
					manuscript.endOfScript();
				
				manuscript.addCompletedListener(delegate {
					manuscript.setType("tutorial");
					Globals.MainLogic.getVariable(SystemStrings.str_IsTutorialActive).setValue(0);
				});
			}
		}
		
		private void onStartBooster(Str boosterName)
		{
			switch(boosterName.String)
			{
			case "booster.gather": {
				// Gathers every current item at once. While the booster lasts, items labelled
				// later are gathered on the next tick. The holder check keeps a second start from
				// adding another listener.
				if (myAddLabelActionEventListenerHolder == null) {
					gatherItems();
					myAddLabelActionEventListenerHolder = Globals.Events.registerListener<AddLabelActionEvent>(delegate(AddLabelActionEvent evn) {
						if (evn.label == HermesStrings.str_gatherItem) {
							Globals.PrimaryTicker.CreateJob(0, delegate {
								gatherItem(evn.entity);
							}, "GatherItemJob", false, 0);
						}
						
					});
				}
			} break;
			case "booster.remove.blockers": {
				List<Entity> entities = GroupMembership.GetOrCreateGroup(HermesStrings.str_removeBlockersBoosterItem);
				// Entries are removed from the shared group list itself, not from a copy.
				// Under-construction or marked blockers leave the group for good.
				for (int i = entities.Count - 1; i >= 0; i--)
					if ((EntityUtils.isUnderConstruction(entities[i])) || (EntityUtils.isMarked(entities[i])))
						entities.RemoveAt(i);
				
				removeClickListener (boosterName);
				if (entities.Count > 0) {
					addClickListener(boosterName);
					for (int i = entities.Count - 1; i >= 0; i--) {
						EntityUtils.disableClickActions(entities[i]);
						highlightEntity(entities[i]);
					}
					
					// Registered only once per booster use; onFinishBooster clears it. The
					// delegate captures this call's boosterName.
					if (myBoosterRemoveBlockersListenerHolder == null)
						myBoosterRemoveBlockersListenerHolder = Globals.Events.registerListener<EntityClickEvent>(delegate(EntityClickEvent evt) {
							if (GroupMembership.IsInGroup (evt.myEntity, HermesStrings.str_removeBlockersBoosterItem)) {
								removeClickListener (boosterName);
								EntityUtils.setUnderConstruction(evt.myEntity);
								QueueForWorkFeature queueFeature = EntityUtils.getQueueForWorkFeature(evt.myEntity) as QueueForWorkFeature;
								if (queueFeature != null) {
									queueFeature.doActionsBeforeWorkTarget(evt.myEntity, delegate {
										FeatureCallbackRegistry featuresComponent = evt.myEntity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
										FeatureBase completedFeature = featuresComponent.descriptor.getFeature(SystemStrings.str_workCompleted);
										if (completedFeature != null)
											completedFeature.doActions(evt.myEntity, null);
									});
								}
								// Runs on the next tick, after the click has been processed. The
								// entity is then unhighlighted, leaves the group, and the booster
								// is reported as used and finished.
								Globals.PrimaryTicker.CreateJob (0, delegate {
									unhighlightEntity (evt.myEntity);
									GroupMembership.GetOrCreateGroup (HermesStrings.str_removeBlockersBoosterItem).Remove (evt.myEntity);
									Globals.Objects.TryPlaySound ("bonus_remove_blockers", false, 8, false);

									ActionEvent actionevent = new ActionEvent("boosterused:" + boosterName.String);
									Globals.Events.fireEvent(actionevent);

									Globals.Events.fireEvent(new BoosterEvent(boosterName, false, true));
								}, "FireBoosterEventJob", false, 0);
							}
						});
				}
				else {
					// With no valid targets, the booster is cancelled on the next tick and not
					// used. The cancel fires "boostercancel:" and a BoosterEvent with the third
					// argument false.
					Globals.PrimaryTicker.CreateJob(0, delegate {
						ActionEvent actionevent = new ActionEvent("boostercancel:" + boosterName.String);
						Globals.Events.fireEvent(actionevent);
						
						Globals.Events.fireEvent(new BoosterEvent(boosterName, false, false));
					}, "FireBoosterEventJob", false, 0);
				}

			} break;
			case "booster.upgrade.production": {
				myBoosterUpgradeEntitiesList = getUpgradableObjects ();
				removeClickListener (boosterName);
				if (myBoosterUpgradeEntitiesList.Count > 0) {
					addClickListener (boosterName);
					for (int i = myBoosterUpgradeEntitiesList.Count - 1; i >= 0; i--) {
						EntityUtils.disableClickActions (myBoosterUpgradeEntitiesList [i]);
						highlightEntity (myBoosterUpgradeEntitiesList [i], true);
					}

					// A previous click listener is replaced, so only the latest target list reacts
					// to clicks.
					if (myBoosterUpgradeProductionListenerHolder != null) {
						myBoosterUpgradeProductionListenerHolder.unlisten ();
					}
					myBoosterUpgradeProductionListenerHolder = Globals.Events.registerListener<EntityClickEvent> (delegate(EntityClickEvent evt) {
						if (myBoosterUpgradeEntitiesList != null) {
							if (myBoosterUpgradeEntitiesList.Contains (evt.myEntity)) {
								removeClickListener (boosterName);
								Globals.PrimaryTicker.CreateJob (0, delegate {
									Globals.Events.fireEvent (new BoosterEvent (boosterName, false, true));
									Globals.Objects.TryPlaySound ("bonus_building_upgrade", false, 8, false);
									ActionEvent actionevent = new ActionEvent ("boosterused:" + boosterName.String);
									Globals.Events.fireEvent (actionevent);
									
									levelUpBuilding (evt.myEntity);
								}, "FireBoosterEventJob", false, 0);
							}
						}
					});
				} else {
					Globals.PrimaryTicker.CreateJob(0, delegate {
						ActionEvent actionevent = new ActionEvent("boostercancel:" + boosterName.String);
						Globals.Events.fireEvent(actionevent);
						
						Globals.Events.fireEvent(new BoosterEvent(boosterName, false, false));
					}, "FireBoosterEventJob", false, 0);
				}
			} break;
			case "booster.wood": {
				CalcVarBase woodVar = Globals.MainLogic.tryGetVariable(Str.create(AppConfig.BoosterWoodAmuletVariable()));
				if (woodVar != null)
					woodVar.inc(AppConfig.BoosterWoodAmuletIncValue());
			} break;
			case "booster.stone": {
				CalcVarBase workResource = Globals.MainLogic.tryGetVariable(Str.create(AppConfig.BoosterStoneAmuletVariable()));
				if (workResource != null)
					workResource.inc(AppConfig.BoosterStoneAmuletIncValue());
			} break;
			case "booster.runspeed": {
				myCharacterRunSpeedCoeff = AppConfig.BoosterRunspeed();
			} break;
			case "booster.jobspeed": {
				myCharacterJobSpeedCoeff = AppConfig.BoosterJobspeed();
			} break;
			case "booster.produce": {
				itemProductionBuildings();
			} break;
			case "booster.productionspeed": {
				itemProductionSpeed(AppConfig.BoosterProductionspeed());
				autoProductionSpeed(AppConfig.BoosterProductionspeed());
			} break;	
			case "booster.worker.runspeed": {
				myWorkerRunSpeedCoeff = AppConfig.BoosterWorkerRunspeed();
			} break;
			case "booster.worker.jobspeed": {
				myWorkerJobSpeedCoeff = AppConfig.BoosterWorkerJobspeed();
			} break;
			case "booster.worker.add": {
				UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, AppConfig.BoosterWorkerAdd());
				Globals.Events.fireEvent(new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker,
					UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
			} break;
			}
			
			// Only boosters with a button get a timed end. Restarting a booster cancels its
			// earlier end job, so the full duration starts again.
			int boosterIndex = getBoosterButtonIndex(boosterName);
			if (boosterIndex > 0)
			{
				Job boosterEndJob = myBoosterEndJobs[boosterIndex];
				if (boosterEndJob != null)
				{
					Globals.SecondaryTicker.CancelJob(boosterEndJob);
					myBoosterEndJobs[boosterIndex] = null;
				}
				
				// A duration of 0 (remove.blockers, upgrade.production, unknown names) means no
				// end job is created. These boosters end through their own click or cancel paths.
				int remainingTimeInMillis = getBoosterTimeInMilliseconds(boosterName);
				if (remainingTimeInMillis > 0)
				{
					myBoosterEndJobs[boosterIndex] = Globals.SecondaryTicker.CreateJob(remainingTimeInMillis, delegate {
						// The handler clears its own slot before firing the finish event, so a
						// later start sees an empty slot.
						Job boosterEndJob2 = myBoosterEndJobs[boosterIndex];
						if (boosterEndJob2 != null)
						{
							Globals.SecondaryTicker.CancelJob(boosterEndJob2);
							myBoosterEndJobs[boosterIndex] = null;
						}
						
						Globals.Events.fireEvent(new BoosterEvent(boosterName, false, true));
					}, "WaitForBoosterEndJob", false, 0);
				}
			}
		}
		
		/// <summary>
		/// Reverses onStartBooster per booster. "booster.produce" acts at start only, so it has
		/// nothing to undo.
		/// </summary>
		private void onFinishBooster(Str boosterName)
		{
			switch(boosterName.String)
			{
				case "booster.gather": {
					if (myAddLabelActionEventListenerHolder != null) {
						myAddLabelActionEventListenerHolder.unlisten ();
						myAddLabelActionEventListenerHolder = null;
					}
				} break;
				case "booster.remove.blockers": {
					List<Entity> entities = GroupMembership.GetOrCreateGroup(HermesStrings.str_removeBlockersBoosterItem);
					for (int i = entities.Count - 1; i >= 0; i--)
					{
						EntityUtils.enableClickActions(entities[i]);
						unhighlightEntity(entities[i]);
					}
					if (myBoosterRemoveBlockersListenerHolder != null)
					{
						myBoosterRemoveBlockersListenerHolder.unlisten();
						myBoosterRemoveBlockersListenerHolder = null;
					}
				} break;
				case "booster.upgrade.production": {
					if (myBoosterUpgradeEntitiesList != null) {
						for (int i = myBoosterUpgradeEntitiesList.Count - 1; i >= 0; i--) {
							EntityUtils.enableClickActions (myBoosterUpgradeEntitiesList [i]);
							unhighlightEntity (myBoosterUpgradeEntitiesList [i]);
						}
						
						myBoosterUpgradeEntitiesList.Clear ();
					}
					if (myBoosterUpgradeProductionListenerHolder != null) {
						myBoosterUpgradeProductionListenerHolder.unlisten ();
						myBoosterUpgradeProductionListenerHolder = null;
					}
				} break;
				case "booster.wood": {
					CalcVarBase woodVar = Globals.MainLogic.getVariable(Str.create(AppConfig.BoosterWoodAmuletVariable()));
					if (woodVar != null)
						woodVar.setDefaultValue();
				} break;
				case "booster.stone": {
					CalcVarBase workResource = Globals.MainLogic.getVariable(Str.create(AppConfig.BoosterStoneAmuletVariable()));
					if (workResource != null)
						workResource.setDefaultValue();
				} break;
				case "booster.runspeed": {
					myCharacterRunSpeedCoeff = 1f;
				} break;
				case "booster.jobspeed": {
					myCharacterJobSpeedCoeff = 1f;
				} break;
				case "booster.produce": {
				} break;
				case "booster.productionspeed": {
					itemProductionSpeed(1f);
					autoProductionSpeed(1f);
				} break;
				case "booster.worker.runspeed": {
					myWorkerRunSpeedCoeff = 1f;
				} break;
				case "booster.worker.jobspeed": {
					myWorkerJobSpeedCoeff = 1f;
				} break;
				case "booster.worker.add": {
					UnitWorkQueue.unRegisterWorkersAmount(SystemStrings.str_worker, 1);
					Globals.Events.fireEvent(new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker,
						UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
				} break;
			}
		}
		
		private void addClickListener(Str boosterName)
		{
			// Dictionary.Add throws ArgumentException if this booster already has a listener, so
			// onStartBooster always calls removeClickListener first.
			myBoosterClickListeners.Add(boosterName, Globals.Events.registerListener<MouseClickEvent>(delegate (MouseClickEvent evt) {
				if (!myBoosterClickJobs.ContainsKey(boosterName))
				{
					// Any mouse click while the booster waits for a target schedules a cancelling
					// BoosterEvent 200 ms later. A click on a valid target calls
					// removeClickListener within that window, which drops the pending job, so the
					// booster is consumed rather than cancelled. Only one pending cancel job is
					// kept per booster.
					myBoosterClickJobs.Add(boosterName, Globals.PrimaryTicker.CreateJob(200, delegate {					
						Globals.Events.fireEvent(new BoosterEvent(boosterName, false, false));
					}, "FireBoosterEventJob", false, 0));
				}
			}));
		}
		
		private void removeClickListener(Str boosterName)
		{
			if (myBoosterClickListeners.ContainsKey(boosterName))
			{
				myBoosterClickListeners[boosterName].unlisten();
				myBoosterClickListeners.Remove(boosterName);
			}
			if (myBoosterClickJobs.ContainsKey(boosterName))
			{
				Globals.PrimaryTicker.CancelJob(myBoosterClickJobs[boosterName]);
				myBoosterClickJobs.Remove(boosterName);
			}
		}
		
		private void highlightEntity(Entity entity, bool useBigHighlight = false)
		{
			global::Events.TweenManager dynamicMaterialComponent = entity.GetComponentById<global::Events.TweenManager>(global::Events.TweenManager.TypeId);
			MeshAnimation meshAnimatorComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			
			if ((dynamicMaterialComponent != null) && (meshAnimatorComponent != null))
			{
				// The tween is cached on the entity under the highlight name. Highlighting again
				// reuses it instead of creating another.
				IDisposableHandle tween = dynamicMaterialComponent.GetTween(str_boosterHighlighting);
				if (tween == null)
				{
					tween = TweenFactory.CreateMeshAnimatorTween(meshAnimatorComponent.Animator, false);
					dynamicMaterialComponent.AddTween(str_boosterHighlighting, tween);
				}
				TweenManager.AddTween(tween);
			}
			
			if (useBigHighlight)
				ObjectSelector.addObjectSelector(str_boosterHighlighting, entity, str_boosterHighlightBigName);
			else
				ObjectSelector.addObjectSelector(str_boosterHighlighting, entity, str_boosterHighlightName);
		}
		
		/// <summary>
		/// Looping is switched off before removal. The cached tween stays on the component for
		/// reuse by highlightEntity.
		/// </summary>
		private void unhighlightEntity(Entity entity)
		{
			if (entity == null)
				return;
			
			global::Events.TweenManager dynamicMaterialComponent = entity.GetComponentById<global::Events.TweenManager>(global::Events.TweenManager.TypeId);
			if (dynamicMaterialComponent != null)
			{
				IDisposableHandle tween = dynamicMaterialComponent.GetTween(str_boosterHighlighting);
				if (tween != null)
				{
					tween.SetLoop(false);
					TweenManager.RemoveTween(tween);
				}
			}
			
			ObjectSelector.removeObjectSelector(str_boosterHighlighting, entity);
		}
		
		public void levelUpBuilding(Entity entity) {
			FeatureCallbackRegistry featuresComponent = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			if (featuresComponent != null) {
				FeaturesMenuFeature featuresMenu = featuresComponent.descriptor.getFeature(SystemStrings.str_featuresMenu) as FeaturesMenuFeature;
				if (featuresMenu != null) {
					UnorderedList<FeatureBase> features = featuresMenu.getFeaturesInMenu();
					for (int i = 0; i < features.Count(); ++i) {
						FeatureBase basefeature = features.Get(i);
						{
							// Same selection rule as isUpgradableObject, and the two must stay in
							// step. Only the first matching upgrade feature is run, then the
							// method returns.
							if (basefeature.getName() == SystemStrings.str_queueForWork && basefeature.getMinLevel () <= getLevelNum() && 
							basefeature.getPresentationName().Contains("upgrade") && basefeature.checkSwitchVar())
							{
								QueueForWorkFeature feature = basefeature as QueueForWorkFeature;
								if (feature != null) {
									EntityUtils.disableClickActions(entity);
									feature.doActionsBeforeWorkTarget(entity, delegate {
										QueueForWorkAction action = feature.getActionByType(SystemStrings.str_queueForWork) as QueueForWorkAction;
										if (action != null)
										{
											// Click actions stay disabled for the action's work
											// time. If the entity is still alive after that, the
											// completed feature runs and the lock flag is removed.
											Globals.PrimaryTicker.CreateJob(action.myWorkTime, delegate {
												if (entity.isAlive()) {
													FeatureBase completedFeature = feature.getWorkCompletedFeature();
													if (completedFeature != null)
														completedFeature.doActions(entity, null);
													entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId).values.Remove(SystemStrings.str_clickActionsDisabled);
												}
											}, "RemoveEntityLockingJob", false, 0);
										}

									});
								}
								return;
							}
						}
					}
				}
			}
		}
		
		private List<Entity> getUpgradableObjects() {
			List<Entity> ret = new List<Entity>();
			IIndexedCollection<App.Caching.Entity> fastList = Globals.Text.GetGroup(Globals.Text.AllOf(typeof (FeatureCallbackRegistry), typeof (WorkBlackboard)).GetMatcher());
			for (int i = 0; i < fastList.Count(); ++i) {
				Entity entity = (Entity) (object) fastList.Get (i).GetTail ();
				if (isUpgradableObject (entity) && !EntityUtils.isUnderConstruction (entity)) {
					ret.Add (entity);
				}
			}
			return ret;
		}
		
		private bool isUpgradableObject(App.Caching.Entity entity) {
			FeatureCallbackRegistry featuresComponent = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			if (featuresComponent != null) {
				FeaturesMenuFeature featuresMenu = featuresComponent.descriptor.getFeature(SystemStrings.str_featuresMenu) as FeaturesMenuFeature;
				if (featuresMenu != null) {
					UnorderedList<FeatureBase> features = featuresMenu.getFeaturesInMenu();
					for (int i = 0; i < features.Count(); ++i) {
						FeatureBase basefeature = features.Get(i);
						{
							// Matches an upgrade entry: a queueForWork feature unlocked at the
							// current level, a presentation name containing "upgrade", and its
							// switch variable set.
							if (basefeature.getName() == SystemStrings.str_queueForWork && basefeature.getMinLevel () <= LevelObject.getLevelObject().getLevelNum() && 
							basefeature.getPresentationName().Contains("upgrade") && basefeature.checkSwitchVar())
							{
								return true;
							} 
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Running production timers finish at once. A non-repeatable timer is cancelled first, so
		/// its actions do not run a second time later.
		/// </summary>
		private void itemProductionBuildings() {
			List<Entity> entityHolders = GroupMembership.GetOrCreateGroup(SystemStrings.str_itemProduction);
			for(int i = entityHolders.Count - 1; i >= 0; --i)
			{
				Entity entity = entityHolders[i];
				FeatureCallbackRegistry selComp = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
				if (selComp != null) {
					FeatureBase feature = selComp.descriptor.getFeature(SystemStrings.str_itemProduction);
					if (feature != null) {
						if (feature.hasTimerTween(entity)) {
							if (!feature.isTimerRepeatable())
								feature.cancelTimerTween(entity);

							feature.doActions(entity, null);
						}
					}
				}
			}
		}
		
		private void gatherItems() {
			List<Entity> entityHolders = GroupMembership.GetOrCreateGroup(HermesStrings.str_gatherItem);
			for(int i = entityHolders.Count - 1; i >= 0; --i)
			{
				Entity entity = entityHolders[i];
				gatherItem(entity);
			}
		}

		/// <summary>
		/// Order matters: queued work is cancelled, the work-completed actions run, and then the
		/// returned-to-base actions run. The resources are reported as coming from the worker base
		/// position, and only if that base exists.
		/// </summary>
		private void gatherItem(Entity entity) {
			FeatureCallbackRegistry feature = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			if (feature != null)
			{
				FeatureBase feature2 = feature.descriptor.getFeature(SystemStrings.str_queueForWork);
				if (feature2 != null)
				{
					QueueForWorkAction action = feature2.getActionByType(SystemStrings.str_queueForWork) as QueueForWorkAction;
					if (action != null)
					{
						UnitWorkQueue.cancelWorkOnItem(entity, action.myActor);
					}
				}
				
				FeatureBase feature3 = feature.descriptor.getFeature(SystemStrings.str_workCompleted);
				if (feature3 != null)
				{
					feature3.doActions(entity, null);
				}
				FeatureBase feature4 = feature.descriptor.getFeature(SystemStrings.str_returnedToBase);
				if (feature4 != null)
				{
					createFlashOverResource(entity);
					feature4.doActions(entity, null);
					
					ActionBase action2 = feature4.getActionByType(SystemStrings.str_changeVariables);
					if (action2 != null)
					{
						List<CalcVarBase> variables = ((ChangeVariablesAction)action2).myVariables;
						if (variables.Count > 0 && myWorkerBase != null) {
							Vector3 tvec3 = myWorkerBase.GetComponentById<TransformController>(TransformController.TypeId).BaseObject.transform.position;
							Globals.Events.fireEvent(new ResourcesAddedEvent(variables, tvec3));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The pickup flash copies the entity's z index so that it sorts with it. It is bound only
		/// after it has been placed and scaled.
		/// </summary>
		private void createFlashOverResource(Entity entity)
		{
			Entity effectResPickup = Globals.Descriptors.createAndBindEntity(str_effectResPickupName, false);
		    MeshAnimation mac = effectResPickup.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
		    MeshAnimator effectResPickupAnim = mac.Animator;
			effectResPickupAnim.RendererHolder.setHSBA(new Vector4(0, 0, 0, 0));
			
			ResetCounter effectResPickupZIndex = effectResPickup.GetComponentById<ResetCounter>(ResetCounter.TypeId);
			ResetCounter entityZIndex = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
			effectResPickupZIndex.Value = entityZIndex.Value;
			
			TransformController efectMovement = effectResPickup.GetComponentById<TransformController>(TransformController.TypeId);
			UnitsManager.placeEntityAtDot(effectResPickup, str_effectDotName, entity, false, 0, 0, -0.001f);
			efectMovement.SetScale(0.5f, 0.5f);
			
			Globals.Descriptors.bindEntity(effectResPickup);
			
			Globals.Events.fireEvent(new GameObjectCreatedEvent(effectResPickup));
		}
		
		/// <summary>
		/// Scales running item-production timers and sets timerCoeff on every feature found. The
		/// remaining time is multiplied by oldCoeff / newCoeff. For example, starting the booster
		/// with coefficient 2 from 1 gives 1/2, so a timer with 10 s left finishes in 5 s.
		/// Finishing with 1 from 2 gives 2, so 5 s left becomes 10 s.
		/// </summary>
		private void itemProductionSpeed(float coeff) {
			// The list is rebuilt from the current group on each call. A call with 1f therefore
			// restores only features whose entities are still in the group.
			myFeaturesUnderBoostItemProductionSpeed.Clear();
			List<Entity> entityHolders = GroupMembership.GetOrCreateGroup(SystemStrings.str_itemProduction);
			for(int i = entityHolders.Count - 1; i >= 0; --i)
			{
				Entity entity = entityHolders[i];
				FeatureCallbackRegistry selComp = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
				if (selComp != null) {
					FeatureBase feature = selComp.descriptor.getFeature(SystemStrings.str_itemProduction);
					if (feature != null) {
						WorkBlackboard abilityComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
						if (abilityComponent != null) {
							// The old feature.timerCoeff must be read here, before the loop below
							// overwrites it. Otherwise the ratio would always be 1.
							TimerTween timerTween = FeatureBase.getTimerTweenForFeature(abilityComponent, feature.id);
							if (timerTween != null)
								timerTween.setCoeffForRemainingTime(feature.timerCoeff / coeff);
						}

						if (!myFeaturesUnderBoostItemProductionSpeed.Contains(feature))
							myFeaturesUnderBoostItemProductionSpeed.Add(feature);
					}
				}
			}

			for (int i = 0; i < myFeaturesUnderBoostItemProductionSpeed.Count; ++i)
			{
				FeatureBase feature = myFeaturesUnderBoostItemProductionSpeed[i];
				feature.timerCoeff = coeff;
			}
		}

		/// <summary>
		/// Same scheme as itemProductionSpeed, applied to the autoproduction feature of entities in
		/// the item-production group.
		/// </summary>
		private void autoProductionSpeed(float coeff) {
			myFeaturesUnderBoostAutoProductionSpeed.Clear();
			List<Entity> entityHolders = GroupMembership.GetOrCreateGroup(SystemStrings.str_itemProduction);
			for(int i = entityHolders.Count - 1; i >= 0; --i)
			{
				Entity entity = entityHolders[i];
				FeatureCallbackRegistry selComp = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
				if (selComp != null) {
					FeatureBase feature = selComp.descriptor.getFeature(SystemStrings.str_autoproduction);
					if (feature != null) {
						WorkBlackboard abilityComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
						if (abilityComponent != null) {
							TimerTween timerTween = FeatureBase.getTimerTweenForFeature(abilityComponent, feature.id);
							if (timerTween != null)
								timerTween.setCoeffForRemainingTime(feature.timerCoeff / coeff);
						}

						if (!myFeaturesUnderBoostAutoProductionSpeed.Contains(feature))
							myFeaturesUnderBoostAutoProductionSpeed.Add(feature);
					}
				}
			}
			
			for (int i = 0; i < myFeaturesUnderBoostAutoProductionSpeed.Count; ++i)
			{
				FeatureBase feature = myFeaturesUnderBoostAutoProductionSpeed[i];
				feature.timerCoeff = coeff;
			}
		}

		/// <summary>
		/// Returns the live list, sorted by time to enable. Positions plus 1 are the button
		/// indexes.
		/// </summary>
		public List<BoosterTimePair> getBoosterNamesAndTimes()
		{
			return myBoosterNamesAndTimes;
		}


		/**
		 * Function return a button starting index for button 1, non-oterwise 0
		 */
		public int getBoosterButtonIndex(Str boosterName)
		{
			for (int i = 0; i < myBoosterNamesAndTimes.Count; i++)
			{
				if (myBoosterNamesAndTimes[i].boosterName == boosterName)
					return i + 1;
			}
			return 0;
		}

		/// <summary>
		/// Milliseconds until the booster ends by itself; 0 means it never does.
		/// </summary>
		public int getBoosterTimeInMilliseconds(Str boosterName)
		{
			switch(boosterName.String)
			{
				case "booster.gather": {
					return AppConfig.BoosterGatherTime();
				}
				case "booster.remove.blockers": {
					return 0;
				}
				case "booster.upgrade.production": {
					return 0;
				}
				case "booster.wood": {
					return AppConfig.BoosterWoodTime();
				}
				case "booster.stone": {
					return AppConfig.BoosterStoneTime();
				}
				case "booster.runspeed": {
					return AppConfig.BoosterRunspeedTime();
				}
				case "booster.jobspeed": {
					return AppConfig.BoosterJobspeedTime();
				}
				case "booster.worker.runspeed": {
					return AppConfig.BoosterWorkerRunspeedTime();
				}
				case "booster.worker.jobspeed": {
					return AppConfig.BoosterWorkerJobspeedTime();
				}
				case "booster.worker.add": {
					return AppConfig.BoosterWorkerAddTime();
				}
				case "booster.produce": {
					return AppConfig.BoosterProduceTime();
				}
				case "booster.productionspeed": {
					return AppConfig.BoosterProductionspeedTime();
				}
			}
			return 0;
		}

		/// <summary>
		/// Sets every building on all layers into its upgraded state. Returns true if any entity
		/// changed.
		/// </summary>
		public override bool upgradeAllBuildings()
		{
			bool ret = false;
			for(int layerId = 0; layerId < GameSettings.LayersNumber(); ++layerId)
			{
				List<Entity> entities = getEntities(layerId);
				for(int i = 0; i < entities.Count; ++i)
				{
					Entity entity = entities[i];
					
					// The explicit casts below throw InvalidCastException if a descriptor holds a
					// feature of another type under these names.
					GameObjectDescriptor descriptor = Globals.Descriptors.getGameObjectDescriptor(entity);
					if (descriptor != null)
					{
						//set item build animation
						QueueForWorkFeature queueForWorkFeature = 
							(QueueForWorkFeature)descriptor.getFeature(SystemStrings.str_queueForWork);
						if (queueForWorkFeature != null)
						{
							ActionBase action = queueForWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator);
							if (action != null)
							{
								MeshAnimation meshAnimatorComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
								meshAnimatorComponent.Animator.setSequence(Str.create("work2"), false);
								ret = true;
							}
						}
						
						//production build
						FeaturesMenuFeature featuresMenuFeature =
							(FeaturesMenuFeature)descriptor.getFeature(SystemStrings.str_featuresMenu);
						if (featuresMenuFeature != null)
						{
							UnorderedList<FeatureBase> features = featuresMenuFeature.getFeaturesInMenu();
							QueueForWorkFeature feature = null;
							// The exact type is compared, so subclasses of QueueForWorkFeature are
							// not picked.
							for (int j = 0; j < features.Count(); j++)
								if (features.Get(j).GetType() == typeof(QueueForWorkFeature))
								{
									feature = (QueueForWorkFeature)features.Get(j);
									break;
								}
							if (feature != null)
							{
								ActionBase action = feature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator);
								if (action != null)
								{
									MeshAnimation meshAnimatorComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
									meshAnimatorComponent.Animator.setSequence(Str.create("work2"), false);
									ret = true;
								}
								
								action = feature.getActionBeforeWorkTargetByType(SystemStrings.str_createObject);
								if (action != null)
								{
									MeshAnimation meshAnimatorComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
									Vector3 temp = meshAnimatorComponent.Animator.transform.position;
									meshAnimatorComponent.Animator.setActive(false);
									// The animator is swapped for "forge" at the same position,
									// and the renderer reference is pointed at the new one.
									meshAnimatorComponent.Animator = AnimatorRegistry.createFromResource(Str.create("forge"), true, false);
									meshAnimatorComponent.Animator.setSequence(Str.create("work2"), false);
									meshAnimatorComponent.Animator.transform.position = temp;
									ret = true;
									RendererReference dynamicMaterialComponent = entity.GetComponentById<RendererReference>(RendererReference.TypeId);
									dynamicMaterialComponent.Renderer = meshAnimatorComponent.Animator.RendererHolder;
								}
							}
						}
						
						//spawn blacksmith
						FeatureBase feature2 = descriptor.getFeature(SystemStrings.str_ownerspawn);
						if (feature2 != null) {
							CreateObjectAction action = feature2.getActionByType(SystemStrings.str_createObject) as CreateObjectAction;
							if (action != null && action.getDot() == SystemStrings.str_spawn_character) {
								action.process(feature2, entity, delegate {});
								ret = true;
							}
						}
						
						//and crystals for boosters
						feature2 = descriptor.getFeature(SystemStrings.str_itemProduction);
						if (feature2 != null) {
							CreateObjectAction action = feature2.getActionByType(SystemStrings.str_createObject) as CreateObjectAction;
							if (action != null && action.getDot() == SystemStrings.str_spawn_item) {
								action.process(feature2, entity, delegate {});
								ret = true;
							}
						}
					}
					
				}
			}
			return ret;
		}
	}
}
