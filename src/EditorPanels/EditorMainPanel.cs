/*
 * Drives the editor toolbar panel. onCreated finds the named child controls, restores each
 * checkbox from EditorConfig and attaches handlers that write each change back under the key it
 * was read from. The panel also owns one switchable side window (additionalWindow), whose
 * visibility follows AdditionalWindowOpen and the properties checkbox. InitializeWithParent adds a
 * separate show button to the parent window, and that button brings the panel back after a
 * HIDE_EDITOR_UI action. Two drop-downs form the object picker: the chosen category decides which
 * names and which preview setup fill the objects list, and GetSelectedObjectName reads the pick
 * back.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using App.Editor.Panels;
using App.Math;
using AnimationEditor;
using AppGlobals;
using EditorFactories;
using Events;
using ni.animation;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace EditorPanels
{
	public class EditorMainPanel : UIWindowBase
	{
		/// <summary>
		/// Public so that LevelEditorWindow can attach its exit, save and reload handlers;
		/// onCreated looks these three buttons up but gives them no listener here.
		/// </summary>
		public NIButton ExitButton;

	    public NIButton SaveButton;

	    public NIButton ReloadButton;

        private NIButton moveToolbarButton;

		private NIButton defaultPositionToolbarButton;

        private NICheckbox showPropertiesCheckbox;

		private NICheckbox showTechnicalUiCheckbox;

	    /// <summary>
	    /// Public checkboxes read from outside this class; ShowObjectsInfoCheckbox gates the hover
	    /// popup in LevelEditorWindow, while the spots and hotzone ones only persist their state
	    /// here, the spots one also reloading hidden layers.
	    /// </summary>
	    public NICheckbox GlobalShowSpotsCheckbox;

	    public NICheckbox ShowHotzoneCheckbox;

		private NIButton hideButton;

	    public NICheckbox ShowObjectsInfoCheckbox;

		private NICheckbox defaultDecorCheckbox;

		private NIDropDownList categoriesDropDownList;

		private PreviewDropdownList objectsDropDownList;
				
		private NIButton showEditorButton;

		private NIButton previousLevelButton;

		private NIButton nextLevelButton;

		private InputFieldObject levelNumberInputField;

		/// <summary>
		/// Window passed to InitializeWithParent; the show-editor button is added to it rather than
		/// to this panel.
		/// </summary>
		private UIWindowBase parentWindow;

		/// <summary>
		/// The single side window currently attached, or null for none; SetAdditionalWindow hides
		/// the previous one when a different one replaces it.
		/// </summary>
		private ToolbarWindow additionalWindow;

		/// <summary>
		/// Whether the side window should be showing; kept apart from additionalWindow so that a
		/// window attached later by SetAdditionalWindow is shown at once when this is true.
		/// </summary>
		public bool AdditionalWindowOpen;

		public EditorMainPanel()
		{
		}

		/// <summary>
		/// Fills the objects list from the selected category. Index 0 is the Spots entry that
		/// onCreated always puts first, so it lists spot type names with spot previews; any other
		/// index lists the registry types for that category name, sorted, with mesh previews. Does
		/// nothing until both drop-downs have been found.
		/// </summary>
		private void RefreshObjectsList()
		{
			if (objectsDropDownList != null && categoriesDropDownList != null)
			{
				List<Str> list;
				if (categoriesDropDownList.getSelectedItemIndex() == 0)
				{
					list = EELevelObject.getSpotTypeNames();
					objectsDropDownList.setOnSetupItemButtonDelegate(SetupSpotItemButton);
				}
				else
				{
					list = AnimatorRegistry.getTypesForCategory(categoriesDropDownList.getSelectedItem().String);
					list.Sort();
					objectsDropDownList.setOnSetupItemButtonDelegate(SetupMeshItemButton);
				}
				objectsDropDownList.initialize(list);
			}
		}

		/// <summary>
		/// Swaps in side window j. The old window is hidden only when it differs from j, so passing
		/// the current window again keeps it visible. The new window is shown only while
		/// AdditionalWindowOpen is true, then placed at the saved X.
		/// </summary>
		public void SetAdditionalWindow(ToolbarWindow j)
		{
			if (additionalWindow != null && additionalWindow != j)
			{
				additionalWindow.hideNow();
			}
			additionalWindow = j;
			if (additionalWindow != null)
			{
				if (this.AdditionalWindowOpen && additionalWindow != null)
				{
					additionalWindow.show();
				}
				// Saved X, or by default flush with the right screen edge: with the right edge at
				// 8 and a window width of 3 the centre goes to 8 - 1.5 = 6.5. Writing the value
				// back stores that default on first use.
				float num = EditorConfig.GetFloat("AdditionalWindowPositionX", CameraUtils.getRightTopPoint().x - additionalWindow.getWindowSize().x / 2f);
				additionalWindow.transform.position = TransformUtils.WithX(additionalWindow.transform.position, num);
				EditorConfig.SetFloat("AdditionalWindowPositionX", num, true);
			}
		}

		/// <summary>
		/// Needs the parent window, so LevelEditorWindow calls it straight after opening this
		/// panel. The show button starts inactive and only OnAction activates it.
		/// </summary>
		public void InitializeWithParent(UIWindowBase j)
		{
			parentWindow = j;
			showEditorButton = BaseObject.createObject<NIButton>();
			showEditorButton.setSprites("Textures/editor/editor_button0");
			showEditorButton.applyModifications();
			showEditorButton.setEnabled(true);
			showEditorButton.setHoverable(true);
			SpriteObject t = BaseObject.createObject<SpriteObject>();
			t.setSprite(Str.create("Textures/editor/plus_icon"));
			showEditorButton.addChild(t, Vector3.zero);
			// Sets the icon's world z to -0.001 so it does not sit at the same depth as the button
			// sprite.
			TransformUtils.SetPositionZ(t.transform, -0.001f);
			parentWindow.addChild(showEditorButton, Vector3.zero);
			showEditorButton.setActive(false);
			if (showEditorButton != null)
			{
				showEditorButton.addListener(OnShowEditorButtonPressed);
			}
			// Listens for the HIDE_EDITOR_UI action that hides this panel.
			listenEvents<ActionEvent>(OnAction);
		}

		/// <summary>
		/// Reopens the side window only if the properties checkbox is ticked; passing false leaves
		/// the checkbox as it is.
		/// </summary>
		public void ShowPanel()
		{
			show();
			if (showPropertiesCheckbox.isChecked())
			{
				OpenAdditionalWindow(false);
				RevealAdditionalWindowIfOpen();
			}
		}

		/// <summary>
		/// Mirror of ShowPanel: the side window closes only when the checkbox is ticked, and the
		/// checkbox stays ticked, so a later ShowPanel brings the window back.
		/// </summary>
		public void HidePanel()
		{
			hide();
			if (showPropertiesCheckbox.isChecked())
			{
				CloseAdditionalWindow(false);
			}
		}

		protected override void onCreated()
		{
			base.onCreated();
			objectsDropDownList = getChildByName<PreviewDropdownList>("ObjectsDropDownList");
			categoriesDropDownList = getChildByName<NIDropDownList>("CategoriesDropDownList");
			if (categoriesDropDownList != null)
			{
				// Spots always comes first, ahead of the registry categories, and
				// RefreshObjectsList relies on that index.
				List<string> list = new List<string> { "Spots" };
				list.AddRange(AnimatorRegistry.getNotEmptyCategories());
				categoriesDropDownList.initialize(list);
				// Restores the last chosen category by name, with Spots as the default.
				categoriesDropDownList.setSelectedItem(Str.create(EditorConfig.GetString("LastSelectedObjectCategory", "Spots")));
				categoriesDropDownList.setOnSelectItemDelegate(new NIDropDownList.OnSelectItemDelegate(OnCategorySelected));
			}
			RefreshObjectsList();
			SaveButton = getChildByName<NIButton>("SaveButton");
			ReloadButton = getChildByName<NIButton>("ReloadButton");
			showTechnicalUiCheckbox = getChildByName<NICheckbox>("ShowTechnicalUICheckbox");
			if (showTechnicalUiCheckbox != null)
			{
				showTechnicalUiCheckbox.setChecked(EditorConfig.GetBool("ShowTechnicalUI", true));
				// The cursor state follows the technical UI checkbox, both here and on each
				// toggle.
				CheatController.GetKeyCheats().SetCursorActive(showTechnicalUiCheckbox.isChecked());
				showTechnicalUiCheckbox.addListener(OnShowTechnicalUiToggled);
			}
			GlobalShowSpotsCheckbox = getChildByName<NICheckbox>("GlobalShowSpotsCheckbox");
			if (GlobalShowSpotsCheckbox != null)
			{
				GlobalShowSpotsCheckbox.setChecked(EditorConfig.GetBool("GlobalShowSpotsCheckbox", true));
				GlobalShowSpotsCheckbox.addListener(OnGlobalShowSpotsToggled);
			}
			ShowHotzoneCheckbox = getChildByName<NICheckbox>("ShowHotzoneCheckbox");
			if (ShowHotzoneCheckbox != null)
			{
				ShowHotzoneCheckbox.setChecked(EditorConfig.GetBool("ShowHotzoneCheckbox", false));
				ShowHotzoneCheckbox.addListener(OnShowHotzoneToggled);
			}
			showPropertiesCheckbox = getChildByName<NICheckbox>("ShowPropertiesCheckbox");
			// The properties checkbox is applied through a ticker job with delay 0 rather than
			// inline; the job reads ShowAdditionalWindow and opens or closes the side window to
			// match.
			Globals.PrimaryTicker.CreateJob(0, InitShowPropertiesCheckbox, "InitShowPropertiesCheckboxJob");
			showPropertiesCheckbox.addListener(OnShowPropertiesToggled);
			ExitButton = getChildByName<NIButton>("ExitButton");
			ShowObjectsInfoCheckbox = getChildByName<NICheckbox>("ShowObjectsInfoCheckbox");
			if (ShowObjectsInfoCheckbox != null)
			{
				ShowObjectsInfoCheckbox.setChecked(EditorConfig.GetBool("ShowObjectsInfo", true));
				ShowObjectsInfoCheckbox.addListener(OnShowObjectsInfoToggled);
			}
			hideButton = getChildByName<NIButton>("HideButton");
			defaultDecorCheckbox = getChildByName<NICheckbox>("DefaultDecorCheckbox");
			if (defaultDecorCheckbox != null)
			{
				Globals.PrimaryTicker.CreateJob(0, InitDefaultDecorCheckbox, "InitDefaultDecorCheckboxJob");
				defaultDecorCheckbox.addListener(OnDefaultDecorToggled);
			}
			moveToolbarButton = getChildByName<NIButton>("MoveToolbarButton");
			if (moveToolbarButton != null)
			{
				moveToolbarButton.addListener(OnMoveToolbarPressed);
			}
			defaultPositionToolbarButton = getChildByName<NIButton>("DefaultPositionToolbarButton");
			if (defaultPositionToolbarButton != null)
			{
				defaultPositionToolbarButton.addListener(OnDefaultPositionToolbarPressed);
			}
			previousLevelButton = getChildByName<NIButton>("PreviousLevelButton");
			if (previousLevelButton != null)
			{
				previousLevelButton.addListener(OnPreviousLevelPressed);
			}
			nextLevelButton = getChildByName<NIButton>("NextLevelButton");
			if (nextLevelButton != null)
			{
				nextLevelButton.addListener(OnNextLevelPressed);
			}
			levelNumberInputField = getChildByName<InputFieldObject>("LevelNumberInputField");
			if (levelNumberInputField != null)
			{
				levelNumberInputField.Interactable = false;
				// Shows the current level number as read-only text.
				levelNumberInputField.setText(LevelObject.getLevelObject().getLevelNum().ToString());
			}
			levelNumberInputField.setActive(false);
			levelNumberInputField.setActive(true);
			// Every loaded asset re-snaps the panel to its screen edge, as happens at creation.
			listenEvents<AssetLoadedEvent>(OnAssetLoaded);
			SnapToScreenEdge();
		}

		/// <summary>
		/// Name of the entry picked in the objects list; LevelEditorWindow places objects by this
		/// name.
		/// </summary>
		public Str GetSelectedObjectName()
		{
			return objectsDropDownList.getSelectedItem();
		}

		/// <summary>
		/// Keeps the panel on the side it already occupies: x at or below 0 snaps to the left edge,
		/// otherwise to the right. With the left edge at -8 and a width of 3, x becomes -8 + 1.5 =
		/// -6.5.
		/// </summary>
		private void SnapToScreenEdge()
		{
			Vector3 position = transform.position;
			if (position.x <= 0f)
			{
				transform.position = TransformUtils.WithX(position, CameraUtils.getLeftBottomPoint().x + getWindowSize().x / 2f);
			}
			else
			{
				transform.position = TransformUtils.WithX(position, CameraUtils.getRightTopPoint().x - getWindowSize().x / 2f);
			}
		}

		/// <summary>
		/// Resets the side window only while AdditionalWindowOpen is true; it does nothing when the
		/// flag is false or no window is attached.
		/// </summary>
		public void RevealAdditionalWindowIfOpen()
		{
			if (!AdditionalWindowOpen)
			{
				return;
			}
			if (additionalWindow != null)
			{
				additionalWindow.Reset();
			}
		}

		/// <summary>
		/// Same guard as RevealAdditionalWindowIfOpen, but clears the window's panels instead.
		/// </summary>
		public void HideAdditionalWindowIfOpen()
		{
			if (!AdditionalWindowOpen)
			{
				return;
			}
			if (additionalWindow != null)
			{
				additionalWindow.ClearPanels();
			}
		}

		/// <summary>
		/// Sets the flag and shows the attached window only on a change from closed to open. j true
		/// also ticks the checkbox; the checkbox's own handlers pass false.
		/// </summary>
		public void OpenAdditionalWindow(bool j = true)
		{
			if (!AdditionalWindowOpen)
			{
				AdditionalWindowOpen = true;
				if (additionalWindow != null)
				{
					additionalWindow.show();
				}
			}
			if (j)
			{
				showPropertiesCheckbox.setChecked(true);
			}
		}

		/// <summary>
		/// Counterpart of OpenAdditionalWindow: it clears the flag and hides the window at once
		/// only when it was open; j true also unticks the checkbox.
		/// </summary>
		public void CloseAdditionalWindow(bool j = true)
		{
			if (AdditionalWindowOpen)
			{
				AdditionalWindowOpen = false;
				if (additionalWindow != null)
				{
					additionalWindow.hideNow();
				}
			}
			if (j)
			{
				showPropertiesCheckbox.setChecked(false);
			}
		}

		private void SetupSpotItemButton(int j, NIButton k)
		{
			objectsDropDownList.SetSpotPreview(j, j);
		}

		/// <summary>
		/// Mesh entries get a 0.24 by 0.24 preview of the named item.
		/// </summary>
		private void SetupMeshItemButton(int j, NIButton k)
		{
			Str str = objectsDropDownList.getItem(j);
			objectsDropDownList.SetMeshPreview(j, str, new Vector2(0.24f, 0.24f));
		}

		private void OnShowEditorButtonPressed(NIButtonBase j)
		{
			ShowPanel();
			if (showEditorButton != null)
			{
				showEditorButton.setActive(false);
			}
		}

		/// <summary>
		/// On HIDE_EDITOR_UI the show button is moved to the hide button's position and activated,
		/// and then the panel hides.
		/// </summary>
		private void OnAction(ActionEvent j)
		{
			if (j.ACTION == "HIDE_EDITOR_UI")
			{
				if (showEditorButton != null)
				{
					showEditorButton.transform.position = hideButton.transform.position;
					showEditorButton.setActive(true);
				}
				HidePanel();
			}
		}

	    private void OnCategorySelected()
	    {
	        RefreshObjectsList();
	        EditorConfig.SetString("LastSelectedObjectCategory", categoriesDropDownList.getSelectedItem().String, true);
	    }

	    /// <summary>
	    /// Switches the cursor to match the checkbox before persisting the new state.
	    /// </summary>
	    private void OnShowTechnicalUiToggled(NIButtonBase j)
	    {
	        CheatController.GetKeyCheats().SetCursorActive(showTechnicalUiCheckbox.isChecked());
	        EditorConfig.SetBool("ShowTechnicalUI", showTechnicalUiCheckbox.isChecked(), true);
	    }

	    /// <summary>
	    /// Saves the new spots state and then reloads the hidden layers.
	    /// </summary>
	    private void OnGlobalShowSpotsToggled(NIButtonBase j)
	    {
	        EditorConfig.SetBool("GlobalShowSpotsCheckbox", GlobalShowSpotsCheckbox.isChecked(), true);
	        CheatController.GetKeyCheats().LoadHiddenLayers();
	    }

	    private void OnShowHotzoneToggled(NIButtonBase j)
	    {
	        EditorConfig.SetBool("ShowHotzoneCheckbox", ShowHotzoneCheckbox.isChecked(), true);
	    }

	    private void InitShowPropertiesCheckbox()
	    {
	        if (EditorConfig.GetBool("ShowAdditionalWindow", true))
	        {
	            showPropertiesCheckbox.setChecked(true);
	            OpenAdditionalWindow(false);
	            RevealAdditionalWindowIfOpen();
	        }
	        else
	        {
	            showPropertiesCheckbox.setChecked(false);
	            CloseAdditionalWindow(false);
	        }
	    }

        /// <summary>
        /// User toggle: opens and resets, or closes, the side window, then saves the checked state
        /// under ShowAdditionalWindow, the key that InitShowPropertiesCheckbox reads.
        /// </summary>
        private void OnShowPropertiesToggled(NIButtonBase j)
		{
			if (showPropertiesCheckbox.isChecked())
			{
				OpenAdditionalWindow(false);
				RevealAdditionalWindowIfOpen();
			}
			else
			{
				CloseAdditionalWindow(false);
			}
			EditorConfig.SetBool("ShowAdditionalWindow", showPropertiesCheckbox.isChecked(), true);
		}

	    private void OnShowObjectsInfoToggled(NIButtonBase j)
	    {
	        EditorConfig.SetBool("ShowObjectsInfo", ShowObjectsInfoCheckbox.isChecked(), true);
	    }

	    private void InitDefaultDecorCheckbox()
	    {
	        defaultDecorCheckbox.setChecked(EditorConfig.GetBool("DefaultDecor", true));
	    }

	    private void OnDefaultDecorToggled(NIButtonBase j)
	    {
	        EditorConfig.SetBool("DefaultDecor", defaultDecorCheckbox.isChecked(), true);
	    }

	    /// <summary>
	    /// Mirrors the panel across x = 0, so 5.2 becomes -5.2, putting it on the opposite side;
	    /// SnapToScreenEdge keeps that side on the next asset load.
	    /// </summary>
	    private void OnMoveToolbarPressed(NIButtonBase j)
	    {
	        Vector3 position = transform.position;
	        transform.position = TransformUtils.WithX(position, -position.x);
	    }

	    /// <summary>
	    /// Puts the side window back flush with the right screen edge, using the same formula as
	    /// the default in SetAdditionalWindow, and saves that X.
	    /// </summary>
	    private void OnDefaultPositionToolbarPressed(NIButtonBase j)
	    {
	        if (additionalWindow != null)
	        {
	            additionalWindow.transform.position = TransformUtils.WithX(additionalWindow.transform.position, CameraUtils.getRightTopPoint().x - additionalWindow.getWindowSize().x / 2f);
	            EditorConfig.SetFloat("AdditionalWindowPositionX", CameraUtils.getRightTopPoint().x - additionalWindow.getWindowSize().x / 2f, true);
	        }
	    }

        /// <summary>
        /// When the editor is on and the level can be saved, the user is asked first: the action
        /// delegate saves and then moves back one level, and the closed delegate moves back without
        /// saving. Otherwise it moves at once.
        /// </summary>
        private static void OnPreviousLevelPressed(NIButtonBase j)
		{
			if (CheatController.GetKeyCheats().IsEditorEnabled() && CheatController.GetKeyCheats().canSave)
			{
				ConfirmationWindowMesh confirmationWindowMesh = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System);
				confirmationWindowMesh.setFirstText("%SAVE_LEVEL_CHANGES?%");
				confirmationWindowMesh.setActionButtonText("%YES_BTN%");
				confirmationWindowMesh.setCancelButtonText("%NO_BTN%");
				confirmationWindowMesh.setActionDelegate(SaveAndGoToPreviousLevel);
				confirmationWindowMesh.setClosedDelegate(DiscardAndGoToPreviousLevel);
			}
			else
			{
				LevelEditor.GoToPreviousLevel();
			}
		}

		/// <summary>
		/// Same flow as OnPreviousLevelPressed, but for the next level.
		/// </summary>
		private static void OnNextLevelPressed(NIButtonBase j)
		{
			if (CheatController.GetKeyCheats().IsEditorEnabled() && CheatController.GetKeyCheats().canSave)
			{
				ConfirmationWindowMesh confirmationWindowMesh = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System);
				confirmationWindowMesh.setFirstText("%SAVE_LEVEL_CHANGES?%");
				confirmationWindowMesh.setActionButtonText("%YES_BTN%");
				confirmationWindowMesh.setCancelButtonText("%NO_BTN%");
				confirmationWindowMesh.setActionDelegate(SaveAndGoToNextLevel);
				confirmationWindowMesh.setClosedDelegate(DiscardAndGoToNextLevel);
			}
			else
			{
				LevelEditor.GoToNextLevel();
			}
		}

	    private void OnAssetLoaded(AssetLoadedEvent j)
	    {
	        SnapToScreenEdge();
	    }

	    /// <summary>
	    /// Saves before switching, so the switch happens only after SaveLevel returns.
	    /// </summary>
	    private static void SaveAndGoToPreviousLevel()
	    {
	        CheatController.GetKeyCheats().SaveLevel(null);
	        LevelEditor.GoToPreviousLevel();
	    }

	    private static void DiscardAndGoToPreviousLevel()
	    {
	        LevelEditor.GoToPreviousLevel();
	    }

	    private static void SaveAndGoToNextLevel()
	    {
	        CheatController.GetKeyCheats().SaveLevel(null);
	        LevelEditor.GoToNextLevel();
	    }

	    private static void DiscardAndGoToNextLevel()
	    {
	        LevelEditor.GoToNextLevel();
	    }
	}
}
