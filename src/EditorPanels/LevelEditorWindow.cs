/*
 * Hosts the level editor. On creation it opens the main toolbar panel, three hidden side windows
 * (properties, layers, globals) and an object info popup, gives the panel the saved side window
 * and hooks the panel's exit, save and reload buttons. Each update, while the left button and
 * Space are both held, it pans the level object with the mouse and turns off rubber band
 * selection. Clicks made with a control key place the object selected in the panel at the mouse,
 * and placing a spot also schedules a graph rebuild. Its public methods let other code show the
 * hover popup and reveal, hide or switch the side window.
 */
using System;
using App.Caching;
using App.Collections;
using App.Data;
using App.Editor.Panels;
using AnimationEditor;
using AppGlobals;
using EditorFactories;
using Events;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Entity = Events.Entity;

namespace EditorPanels
{
	public class LevelEditorWindow : UIWindowBase
	{
		private EditorMainPanel mainPanel;

		/// <summary>
		/// Which side window is attached to the panel; set by SetAdditionalWindowType and persisted
		/// as LastAdditionalWindowType.
		/// </summary>
		private ActionKind additionalWindowType;

		private ObjectInfoPopup objectInfoPopup;

		private DotInfoPanel propertiesWindow;

		private LayersWindow layersWindow;

		private ObjectInspectorWindow globalsWindow;

		/// <summary>
		/// World point of the mouse at the previous update during a pan; the next update moves the
		/// level by the difference.
		/// </summary>
		private Vector2 lastDragPoint;

		/// <summary>
		/// False on the first frame of a pan, so no delta is applied before lastDragPoint holds a
		/// real point.
		/// </summary>
		private bool dragging;

		/// <summary>
		/// Pending delayed show of the info popup, kept so that a newer hover can cancel it.
		/// </summary>
		private Job showPopupJob;

		public static readonly Str WindowName = Str.create("LevelEditorMainWindow");

		public LevelEditorWindow()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();
			mainPanel = Globals.Windows.openWindow<EditorMainPanel>(Str.create("Data/Windows/EditorMainPanel"), WindowType.SystemTopNoModal);
			mainPanel.InitializeWithParent(this);
			// The side windows are opened once here and hidden; afterwards this class only shows
			// or hides them.
			propertiesWindow = Globals.Windows.openWindow<DotInfoPanel>(Str.create("Data/Windows/EditorPropertiesWindow"), WindowType.SystemTopNoModal);
			propertiesWindow.hideNow();
			layersWindow = Globals.Windows.openWindow<LayersWindow>(Str.create("Data/Windows/EditorLayersWindow"), WindowType.SystemTopNoModal);
			layersWindow.hideNow();
			globalsWindow = Globals.Windows.openWindow<ObjectInspectorWindow>(Str.create("Data/Windows/EditorGlobalsWindow"), WindowType.SystemTopNoModal);
			globalsWindow.hideNow();
			// -1 means no saved choice and falls back to Properties; a saved value is cast back to
			// ActionKind, and SetAdditionalWindowType turns an unknown one into None.
			int k = EditorConfig.GetInt("LastAdditionalWindowType", -1);
			if (k < 0)
			{
				SetAdditionalWindowType(ActionKind.Properties);
			}
			else
			{
				SetAdditionalWindowType((ActionKind)k);
			}
			objectInfoPopup = Globals.Windows.openWindow<ObjectInfoPopup>(Str.create("Data/Windows/EditorObjectInfoPopup"), WindowType.Tooltip);
			objectInfoPopup.hideNow();
			// Mouse clicks drive object placement in OnMouseClick.
			listenEvents(new EventCallback<MouseClickEvent>(OnMouseClick));
			if (mainPanel.ExitButton != null)
			{
				mainPanel.ExitButton.addListener(OnExitPressed);
			}
			if (mainPanel.SaveButton != null)
			{
				mainPanel.SaveButton.addListener(OnSavePressed);
			}
			if (mainPanel.ReloadButton != null)
			{
				mainPanel.ReloadButton.addListener(OnReloadPressed);
			}
			listenEvents<ComponentFoldedEvent>(OnComponentFolded);
			listenEvents<ComponentUnfoldedEvent>(OnComponentUnfolded);
			listenEvents<SequenceChangedEvent>(OnSequenceChanged);
		}

		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();
			// Pan mode is recomputed every update from the left button and Space together.
			LevelEditor.suspended = Globals.Windows.isLBPressed() && Globals.Windows.isKeyPressed(KeyCode.Space);
			if (LevelEditor.suspended)
			{
				LevelEditor.rubberBand.enabled = false;
				Vector2 vector = Globals.MainCamera().ScreenToWorldPoint(Globals.Windows.getMousePoint());
				if (dragging)
				{
					LevelObject levelObject = LevelObject.getLevelObject();
					if (levelObject != null)
					{
						Vector3 localPosition = levelObject.transform.localPosition;
						// Moves the level by the mouse's world delta: a mouse at (1, 1) on the
						// last update and (1.5, 0.8) now shifts the level by (0.5, -0.2) and keeps
						// its z.
						Vector2 vector2 = vector - lastDragPoint;
						levelObject.transform.localPosition = new Vector3(localPosition.x + vector2.x, localPosition.y + vector2.y, localPosition.z);
					}
				}
				else
				{
					dragging = true;
				}
				lastDragPoint = vector;
				return;
			}
			// Releasing either input re-enables the rubber band and resets dragging, so the next
			// pan starts without a jump.
			LevelEditor.rubberBand.enabled = true;
			dragging = false;
		}

		public Str GetSelectedObject()
		{
			return mainPanel.GetSelectedObjectName();
		}

		/// <summary>
		/// Acts only when the popup exists, the left button is up and the objects info checkbox is
		/// ticked. The popup is hidden, filled from the entity's serializer info and moved to its
		/// TransformController position, then a job with delay 100 shows it. Any pending job is
		/// cancelled first, so quick hovering shows only the last entity, and a null entity leaves
		/// the popup hidden.
		/// </summary>
		public void ShowObjectInfoPopup(Entity j)
		{
			if (!(objectInfoPopup == null) && !Globals.Windows.isLBPressed() && !(mainPanel.ShowObjectsInfoCheckbox == null) && mainPanel.ShowObjectsInfoCheckbox.isChecked())
			{
				objectInfoPopup.hideNow();
				if (j != null)
				{
					// Expects the entity to carry both a SerializerReference and a
					// TransformController component.
					objectInfoPopup.SetInfoText(j.GetComponentById<SerializerReference>(SerializerReference.TypeId).Serializer.getInfo());
					TransformController transformController = j.GetComponentById<TransformController>(TransformController.TypeId);
					objectInfoPopup.transform.position = new Vector3(transformController.PositionX, transformController.PositionY, objectInfoPopup.transform.position.z);
					if (showPopupJob != null)
					{
						Globals.PrimaryTicker.CancelJob(showPopupJob);
						showPopupJob = null;
					}
					showPopupJob = Globals.PrimaryTicker.CreateJob(100, ShowObjectInfoPopupNow, "ShowObjectInfoPopupJob");
				}
			}
		}

		public void HideObjectInfoPopup()
		{
			if (!(objectInfoPopup == null) && objectInfoPopup.isActiveDeeply())
			{
				objectInfoPopup.hideNow();
			}
		}

		public ActionKind GetAdditionalWindowType()
		{
			return additionalWindowType;
		}

		public void RevealAdditionalWindow()
		{
			mainPanel.RevealAdditionalWindowIfOpen();
		}

		/// <summary>
		/// Attaches the matching side window to the panel; any other value attaches none and
		/// records None. The raw value of j is persisted, not the resolved type.
		/// </summary>
		public void SetAdditionalWindowType(ActionKind j)
		{
			switch (j)
			{
			case ActionKind.Properties:
				mainPanel.SetAdditionalWindow(propertiesWindow);
				additionalWindowType = ActionKind.Properties;
				break;
			case ActionKind.Layers:
				mainPanel.SetAdditionalWindow(layersWindow);
				additionalWindowType = ActionKind.Layers;
				break;
			case ActionKind.Globals:
				mainPanel.SetAdditionalWindow(globalsWindow);
				additionalWindowType = ActionKind.Globals;
				break;
			default:
				mainPanel.SetAdditionalWindow(null);
				additionalWindowType = ActionKind.None;
				break;
			}
			EditorConfig.SetInt("LastAdditionalWindowType", (int)j, true);
		}

		public void HideAdditionalWindow()
		{
			mainPanel.HideAdditionalWindowIfOpen();
		}

		/// <summary>
		/// Affects only the properties window, and only while the side window is open and set to
		/// Properties.
		/// </summary>
		public void ShowPropertiesWindowIfOpen()
		{
			if (mainPanel.AdditionalWindowOpen && additionalWindowType == ActionKind.Properties)
			{
				propertiesWindow.DisposePreview();
			}
		}

		public void HidePropertiesWindowIfOpen()
		{
			if (mainPanel.AdditionalWindowOpen && additionalWindowType == ActionKind.Properties)
			{
				propertiesWindow.ResetPreviewSpot();
			}
		}

		/// <summary>
		/// Placement needs a left click away from the main panel, a control key held, a current
		/// layer that is not frozen and IsCurrentLayerHidden returning true. Nothing is placed when
		/// no object name is selected.
		/// </summary>
		private void OnMouseClick(MouseClickEvent j)
		{
			if (j.isLeftButtonClick && !mainPanel.isMouseHovered() && Globals.Windows.isAnyControlPressed() && !CheatController.GetKeyCheats().IsCurrentLayerFrozen() && CheatController.GetKeyCheats().IsCurrentLayerHidden())
			{
				Str str = GetSelectedObject();
				if (!Str.isNullOrEmpty(str))
				{
					CheatController.GetKeyCheats().CreateEntityAtMouse(str);
					// Names found in the spot type list are spots, and placing one queues
					// BuildGraph as a job with delay 0.
					if (EELevelObject.getSpotTypeNames().IndexOf(str) != -1)
					{
						Globals.PrimaryTicker.CreateJob(0, BuildGraph, "BuildGraphJob");
					}
				}
			}
		}

		/// <summary>
		/// With the editor on and saving allowed, a confirmation chooses between SaveAndExit and
		/// ExitWithoutSaving; otherwise the editor closes and the level replays at once.
		/// </summary>
		private static void OnExitPressed(NIButtonBase j)
		{
			if (CheatController.GetKeyCheats().IsEditorEnabled() && CheatController.GetKeyCheats().canSave)
			{
				ConfirmationWindowMesh confirmationWindowMesh = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System);
				confirmationWindowMesh.setFirstText("%SAVE_LEVEL_CHANGES?%");
				confirmationWindowMesh.setActionButtonText("%YES_BTN%");
				confirmationWindowMesh.setCancelButtonText("%NO_BTN%");
				confirmationWindowMesh.setActionDelegate(SaveAndExit);
				confirmationWindowMesh.setClosedDelegate(ExitWithoutSaving);
			}
			else
			{
				CheatController.GetKeyCheats().CloseEditor();
				Globals.GetBootManager().replayLevel();
			}
		}

		/// <summary>
		/// Saves and replays when canSave is true; otherwise it opens an info window with fixed
		/// text instead.
		/// </summary>
		private static void OnSavePressed(NIButtonBase j)
		{
			if (CheatController.GetKeyCheats().canSave)
			{
				CheatController.GetKeyCheats().SaveLevel(null);
				CheatController.GetKeyCheats().ReplayLevel();
			}
			else
			{
				InfoWindow infoWindow = Globals.Windows.openWindow<InfoWindow>(Str.create(GameSettings.InfoWindowPath()), WindowType.System);
				infoWindow.setHeadText("Уровень не может быть сохранен!");
				infoWindow.setInfoText("Необходимо перезагрузить уровень или заново зайти в редактор");
			}
		}

		/// <summary>
		/// The confirmation destroys itself inside its own action before the level replays; no
		/// closed delegate is set, so dismissing it does nothing more.
		/// </summary>
		private static void OnReloadPressed(NIButtonBase j)
		{
			ConfirmationWindowMesh reloadConfirmationWindow = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System);
			reloadConfirmationWindow.setFirstText("%RELOAD_LEVEL?%");
			reloadConfirmationWindow.setActionButtonText("%YES_BTN%");
			reloadConfirmationWindow.setCancelButtonText("%NO_BTN%");
			reloadConfirmationWindow.setActionDelegate(() =>
			{
				reloadConfirmationWindow.destroy();
				CheatController.GetKeyCheats().ReplayLevel();
			});
		}

		/// <summary>
		/// Folding or unfolding a component resets the side window if it is open.
		/// </summary>
		private void OnComponentFolded(ComponentFoldedEvent j)
		{
			RevealAdditionalWindow();
		}

		private void OnComponentUnfolded(ComponentUnfoldedEvent j)
		{
			RevealAdditionalWindow();
		}

		/// <summary>
		/// A sequence change resets the properties preview spot while the properties window is
		/// showing.
		/// </summary>
		private void OnSequenceChanged(SequenceChangedEvent j)
		{
			HidePropertiesWindowIfOpen();
		}

		private void ShowObjectInfoPopupNow()
		{
			if (objectInfoPopup != null)
			{
				objectInfoPopup.showNow();
			}
		}

		/// <summary>
		/// Casts the level object to EELevelObject, so the loaded level must be of that type.
		/// </summary>
		private static void BuildGraph()
		{
			EELevelObject eELevelObject = (EELevelObject)LevelObject.getLevelObject();
			eELevelObject.buildGraph();
		}

		private static void SaveAndExit()
		{
			CheatController.GetKeyCheats().SaveLevel(null);
			CheatController.GetKeyCheats().CloseEditor();
			Globals.GetBootManager().replayLevel();
		}

		private static void ExitWithoutSaving()
		{
			CheatController.GetKeyCheats().CloseEditor();
			Globals.GetBootManager().replayLevel();
		}
	}
}
