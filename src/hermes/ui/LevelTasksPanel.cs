/*
 * Shows the current level's tasks as a left-to-right row of text entries on the "TasksBack"
 * background, and passes booster and pause events on to a booster manager. onCreated builds a pool
 * of five hidden task containers. initialize must then be called to bind the level, size the
 * background from the camera width and fill one container per task. Each container shows the
 * localized task text, with a live remaining amount when the text has a {0} slot, and shows a
 * strike line and an arrow once the task is complete. Entries whose width would overrun the
 * background are hidden. When a task changes state or the screen size changes, updateTasks
 * re-sorts the level's tasks and lays the row out again if a hidden task is still incomplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.ui;
using ni.utils.str;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.game.gameresources.events;
using ni.utils.math;
using ni.events;
using ni.utils;
using ni.game.based.ui;
using ni.utils.debug;
using ni.camera;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;

namespace hermes.ui {
	public class LevelTasksPanel : UIWindowBase {
		/// <summary>
		/// Null when the level object is not a HermesLevel; every task method checks this before
		/// touching the level.
		/// </summary>
		private HermesLevel myHermesLevel;
		/// <summary>
		/// Created with the panel, given the panel in onCreated and the level in initialize.
		/// </summary>
		private HermesBoosterManager myHermesBoosterManager = new HermesBoosterManager();
		private Multiline myTasksBack;
		/// <summary>
		/// Container i displays task i of the level. The pool only grows, through
		/// addTaskUIContainers.
		/// </summary>
		private List<TaskUIContainer> myTaskUIContainers;
		
		/// <summary>
		/// One task entry: the text, a delimiter drawn before it, a completion line across the text
		/// and an arrow after it.
		/// </summary>
		private class TaskUIContainer : DisplayObject {
			private TextObjectTMP myTaskText;
			private MeshAnimatorObject myTaskDelimiter;
			private MeshAnimatorObject myTaskLine;
			private MeshAnimatorObject myTaskArrowApply;
			
			private static readonly Str str_TaskTextFontStyle = Str.create("BrushtypeSemiboldNormalWhite28_Brown");
			private static readonly Str str_DelimiterResource = Str.create("bgtasckline");
			private static readonly Str str_TaskLineResource = Str.create("tasklinecomplete");
			private static readonly Str str_TaskArrowApplyResource = Str.create("arrowapply");
			
			/// <summary>
			/// Offsets are local to the container. The text pivot is left-centre, so the text grows
			/// rightward from x 0.33.
			/// </summary>
			private static readonly Vector3 taskTextPosition = new Vector3(0.33f, -0.18f, -0.22f);
			private static readonly Vector3 taskDelimiterPosition = new Vector3(0.0f, -0.04f, -0.21f);
			private static readonly Vector3 taskArrowPosition = new Vector3(0.33f, -0.14f, -0.23f);
			private static readonly Vector3 taskArrowScale = new Vector3(0.65f, 0.65f, 1f);
			private static readonly Vector3 taskLinePosition = new Vector3(0.33f, -0.18f, -0.23f);
			
			/// <summary>
			/// Gap added to the text width to give the container's horizontal step.
			/// </summary>
			private const float defaultXOffset = 0.9f;
			
			public TaskUIContainer () {
			}
			
			/// <summary>
			/// The text starts 1 unit wide. The line and arrow placed here are moved again by
			/// arrangeComponents once the text is known.
			/// </summary>
			protected override void onCreated () {
				this.myTaskText = BaseObject.createObject<TextObjectTMP>();
				this.myTaskText.name = "TaskText";
				TransformUtils.setWidth(this.myTaskText.getRectTransform(), 1f);
				this.myTaskText.setAlignment("Left");
				this.myTaskText.setFontStyle(str_TaskTextFontStyle);
				this.myTaskText.getRectTransform().pivot = new Vector2(0.0f, 0.5f);
				this.addChild(this.myTaskText);
				this.myTaskText.transform.localPosition = taskTextPosition;
				
				this.myTaskDelimiter = BaseObject.createObject<MeshAnimatorObject>();
				this.myTaskDelimiter.name = "TaskDelimiter";
				this.myTaskDelimiter.setMesh(str_DelimiterResource);
				this.addChild(this.myTaskDelimiter);
				this.myTaskDelimiter.transform.localPosition = taskDelimiterPosition;
				
				this.myTaskArrowApply = BaseObject.createObject<MeshAnimatorObject>();
				this.myTaskArrowApply.name = "TaskArrowApply";
				this.myTaskArrowApply.setMesh(str_TaskArrowApplyResource);
				this.addChild(this.myTaskArrowApply);
				this.myTaskArrowApply.transform.localPosition = taskArrowPosition;
				this.myTaskArrowApply.transform.localScale = taskArrowScale;
				
				this.myTaskLine = BaseObject.createObject<MeshAnimatorObject>();
				this.myTaskLine.name = "TaskLine";
				this.myTaskLine.setMesh(str_TaskLineResource);
				this.addChild(this.myTaskLine);
				this.myTaskLine.transform.localPosition = taskLinePosition;
			}
			
			/// <summary>
			/// Sets the text for a task and shows the line and arrow only if the task is already
			/// complete. The trigger delegate is assigned rather than added, so it replaces any
			/// earlier one on the task.
			/// </summary>
			public void initialize (Task task) {
				this.setActive(true);
				var localizedTaskText = Globals.Platform.Localize(task.getLocalizedName());
				if (localizedTaskText.Contains("{0}")) {
					// The first shown value is the target of sub-condition 0.
					var defaultTaskTextWithValue = string.Format(localizedTaskText, StringUtils.formatAsInt(task.getSubCondition(0).getValue()));
					myTaskText.setTextAsIs(defaultTaskTextWithValue);
					task.myTriggerEventDelegate = (TriggerEvent evt) => {
						// For a greater-or-equal condition, the text shows what is left. With a
						// target of 10 and a current value of 3, it shows 7. Otherwise it falls
						// back to the target text.
						if (!task.isComplete() && evt.TRIGGER_SUB_CONDITION.getOp() == OP.GREATER_OR_EQUAL) {
							int taskValue = TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getValue()) - TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getCalcVar().getValue());
							myTaskText.setTextAsIs(string.Format(localizedTaskText, StringUtils.formatAsInt(taskValue))); 
						} else {
							myTaskText.setTextAsIs(defaultTaskTextWithValue);
						}
					};
				} else {
					myTaskText.setTextAsIs(localizedTaskText);
				}
				this.myTaskDelimiter.setActive(true);
				
				// Drops any show tween left from an earlier setCompleted, so a reused container
				// shows its line without animation.
				EntityUtils.destroyTweenFromTweenComponent(this.myTaskLine.getEntity(), SystemStrings.str_show);
				this.myTaskLine.setActive(task.isComplete());
				
				// Must follow setTextAsIs, because it measures the new text width.
				arrangeComponents();		
				this.myTaskArrowApply.setActive(task.isComplete());
			}
			
			private void arrangeComponents () {
				// The line is centred on the text: with a text width of 2.0, x = 0.33 + 1.0 =
				// 1.33. It is stretched to the text width plus 0.3 relative to its mesh bounds
				// width. The arrow sits 0.3 past the text end: 2.63 for the same width.
				this.myTaskLine.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(taskTextPosition.x + this.myTaskText.getTextWidth() / 2, 2), taskLinePosition.y, taskLinePosition.z);
				this.myTaskLine.transform.localScale = TransformUtils.WithX(myTaskLine.transform.localScale, (myTaskText.getTextWidth() + 0.3f) / this.myTaskLine.getBoundsSize().x);
				this.myTaskArrowApply.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(taskTextPosition.x + this.myTaskText.getTextWidth() + 0.3f, 2), taskArrowPosition.y, taskArrowPosition.z);
			}
			
			/// <summary>
			/// The show tween is created once, cached in the line entity's tween manager under
			/// str_show, and reused on later completions. Each time it is also handed to the global
			/// tween manager to play.
			/// </summary>
			public void setCompleted (bool completed) {
				this.myTaskArrowApply.setActive(completed);
				this.myTaskLine.setActive(completed);
				
				if (completed) {
					Events.TweenManager tweenManager = this.myTaskLine.getEntity().GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
					IDisposableHandle tween = tweenManager.GetTween(SystemStrings.str_show);
					if (tween == null) {
						tween = TweenFactory.CreateTransformScaleSingleTween(this.myTaskLine.transform, true);
						tweenManager.AddTween(SystemStrings.str_show, tween);
					}
					tween.Play();
					EditorFactories.TweenManager.AddTween(tween);
				}
			}
			
			public void setDelimeterActive (bool active) {
				myTaskDelimiter.setActive(active);
			}
			
			/// <summary>
			/// Width used both to place containers and to decide how many fit: 0.9 plus the text
			/// width.
			/// </summary>
			public float getXOffset () {
				return defaultXOffset + myTaskText.getTextWidth();
			}
		}
		
		/// <summary>
		/// X of the first container inside the background.
		/// </summary>
		private const float initialXOffset = 0.6f;
		private const float defaultYpositionTask = -0.52f;
		private const float defaultZpositionTask = -0.25f;
		
		public LevelTasksPanel () {
		}

		/// <summary>
		/// The pool starts with five containers. Booster events are sent to start or finish by
		/// their flag, pausing hides the bonus tooltip, and destroying the panel cancels pending
		/// tooltip jobs.
		/// </summary>
		protected override void onCreated () {
			base.onCreated();
			
			myHermesBoosterManager.initialize(this);
			
			clearHoverCollider();
			
			myTasksBack = getChildByName<Multiline>("TasksBack");
			
			myTaskUIContainers = new List<TaskUIContainer>();
			addTaskUIContainers(5);
			
			this.listenEvents<BoosterEvent>((BoosterEvent evt) => {
				if (evt.isStarted) {
					myHermesBoosterManager.onStartBooster(evt);
				} else {
					myHermesBoosterManager.onFinishBooster(evt);
				}
			});
			
			this.listenEvents<PauseChangedEvent>((PauseChangedEvent evt) => {
				if (evt.Paused) {
					myHermesBoosterManager.hideBonusInfoTooltip();
				}
			});
			
			addDestroyHandler(new HookHandler(() => {
				myHermesBoosterManager.cancelBonusInfoTooltipJobs();
			}));
		}
		
		/// <summary>
		/// Creates containers until the pool holds tasksCount. It does nothing if the pool is
		/// already that large. New containers stay hidden until a task is bound.
		/// </summary>
		private void addTaskUIContainers (int tasksCount) {
			for (var i = myTaskUIContainers.Count; i < tasksCount; i++) {
				var taskUIContainer = BaseObject.createObject<TaskUIContainer>();
				this.myTasksBack.addChild(taskUIContainer);
				taskUIContainer.setActive(false);
				myTaskUIContainers.Add(taskUIContainer);
			}
		}

		/// <summary>
		/// The panel is sized before the tasks are filled, because the fit check reads the
		/// background width. The booster manager receives the level even when it is null.
		/// </summary>
		public void initialize () {
			myHermesLevel = LevelObject.getLevelObject() as HermesLevel;
			myHermesBoosterManager.setHermesLevel(myHermesLevel);
			
			setPanelPositionAndSize();
			
			if (myHermesLevel != null) {
				initializeTasks();
				myHermesBoosterManager.resetBoosters();
				myHermesBoosterManager.initBoosters();
			}
		}
		
		private void initializeTasks () {
			// init tasks
			if (myHermesLevel != null) {
				var tasksCount = myHermesLevel.getTasksCount();
				if (tasksCount > myTaskUIContainers.Count) {
					addTaskUIContainers(tasksCount);
				}
				
				for (var i = 0; i < tasksCount; i++) {
					var innerI = i;
					var task = myHermesLevel.getTask(innerI);
					// A delegate is added for every call of initializeTasks. The task's index is
					// looked up after updateTasks because sorting may have moved it, so the
					// matching container is marked.
					task.addOnChangeStateDelegate((bool isCompleted) => {
						updateTasks();
						var taskCompleteIncIndex = myHermesLevel.getTaskIndex(task);
						myTaskUIContainers[taskCompleteIncIndex].setCompleted(isCompleted);
					});
					myTaskUIContainers[innerI].initialize(myHermesLevel.getTask(innerI));
				}
				
				// Не показываем контейнеры, которые не вошли в окно
				var containersCountThanFitToWindow = getTasksCountThatFitIntoWindow();
				for (var i = containersCountThanFitToWindow; i < myTaskUIContainers.Count; i++) {
					myTaskUIContainers[i].setActive(false);
				}
				
				// Positions every task container, including hidden ones.
				arrangeTasks(tasksCount);
			}
		}
		
		/// <summary>
		/// Re-lays the row after a state change or resize. When all tasks fit, it only repositions
		/// and shows them. When some do not fit and every hidden task is complete, nothing changes.
		/// Otherwise the tasks are sorted, rebound and re-shown.
		/// </summary>
		private void updateTasks () {
			if (myHermesLevel != null) {
				int tasksCountThanFitToWindow = getTasksCountThatFitIntoWindow();
				int tasksCount = myHermesLevel.getTasksCount();
				if (tasksCountThanFitToWindow < tasksCount) {
					bool tasksWasCompleted = false;
					for (var i = tasksCountThanFitToWindow; i < tasksCount; i++) {
						if (!myHermesLevel.getTask(i).isComplete()) {
							// Set when a hidden task is still incomplete.
							tasksWasCompleted = true;
							break;
						}
					}
					
					if (!tasksWasCompleted) {
						return;
					}
					
					// The order comes from the level, and each container is then rebound to the
					// task now at its index.
					myHermesLevel.sortTasks();
					
					for (var i = 0; i < tasksCount; i++) {
						myTaskUIContainers[i].initialize(myHermesLevel.getTask(i));
					}
					
					arrangeTasks(tasksCount);
					
					for (var i = 0; i < tasksCount; i++) {
						// Only the first entries that fit stay visible.
						myTaskUIContainers[i].setActive(i < tasksCountThanFitToWindow);
					}
				} else {
					arrangeTasks(tasksCount);
					for (var i = 0; i < tasksCount; i++) {
						myTaskUIContainers[i].setActive(true);
					}
				}
			}
		}
		
		/// <summary>
		/// Starts from all tasks and drops the last one while their total width is at least the
		/// background width minus 1.54. With steps of 3, 3 and 3 and a width of 9, the limit is
		/// 7.46: 9 fails, so two fit (6).
		/// </summary>
		private int getTasksCountThatFitIntoWindow () {
			var tasksCount = myHermesLevel.getTasksCount();
			while (getContainersWidth(tasksCount) >= myTasksBack.getWindowWidth() - 1.54f) {
				tasksCount--;
			}
			return tasksCount;
		}
		
		/// <summary>
		/// Sum of the first tasksCount container steps.
		/// </summary>
		private float getContainersWidth (int tasksCount) {
			var result = 0f;
			for (var i = 0; i < tasksCount; i++) {
				result += myTaskUIContainers[i].getXOffset();
			}
			return result;
		}

		protected override void onHide () {
			myHermesBoosterManager.hideBonusInfoTooltip();
		}
		
		/// <summary>
		/// Places the containers from x 0.6, each advancing by the previous step. Steps of 2.5 and
		/// 3.1 give x values of 0.6, 3.1 and 6.2. The first entry's delimiter is hidden because
		/// nothing precedes it.
		/// </summary>
		private void arrangeTasks (int tasksCount) {
			var xOffset = initialXOffset;
			
			for (var i = 0; i < tasksCount; i++) {
				if (i == 0) {
					myTaskUIContainers[i].setDelimeterActive(false);
				}
				
				myTaskUIContainers[i].transform.localPosition = new Vector3(xOffset, defaultYpositionTask, defaultZpositionTask);
				xOffset += myTaskUIContainers[i].getXOffset();
			}
		}
		
		/// <summary>
		/// A new width can change how many tasks fit, so the panel is resized before updateTasks.
		/// </summary>
		protected override void onChangeScreenSize (AssetLoadedEvent evt) {
			base.onChangeScreenSize(evt);
			setPanelPositionAndSize();
			updateTasks();
		}
		
		private void setPanelPositionAndSize () {
			// With a camera max X of 8.89, the width is (8.89 - 3.36) * 2 = 11.06, applied to part
			// 2 of the background.
			var panelWidth = (CameraUtils.getMaxX16x9() - 3.36f) * 2f;
			myTasksBack.setPartWidth(2, panelWidth);
			myTasksBack.applyModifications();
			
			// Shifting left by half the width centres the background on x 0. Both the transform
			// and the transform data component are set so they agree.
			var roundingXPosition = -myTasksBack.getWindowWidth() / 2;
			myTasksBack.transform.position = TransformUtils.WithX(myTasksBack.transform.position, roundingXPosition);
			myTasksBack.TransformDataComponent.PositionX = roundingXPosition;

			if (myHermesLevel != null) {
				// Central booster slots depend on how many boosters the level has.
				var boostersCount = myHermesLevel.getBoosterNamesAndTimes().Count;
				myHermesBoosterManager.setCentralBoosterPositions(boostersCount);
			}
		}
	}
}
