/*
 * Drives the editor toolbar: choosing an object category and an object, naming and requesting new
 * objects, switching library mode, toggling tech parts, and showing or hiding a separately set
 * PanelStack window. The handlers store checkbox and category choices in EditorConfig, and
 * onCreated restores them, some through ticker jobs. That window is shown only while
 * AdditionalVisible is true. ShowPanel and HidePanel open and close it without touching the
 * properties checkbox, so the checkbox decides whether it comes back. Object selection and
 * new-object requests leave the toolbar as events on the global event bus.
 */
using ni.animation.mesh;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.ui;
using ni.utils.str;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace EditorPanels {
	public class EditorToolbarWindow : UIWindowBase {
		public NIButton ExitButton;
		public NIButton SaveButton;
		public NIButton ReloadButton;
		public NIButton TimelineButton;
		private NIButton moveToolbarButton;
		/// <summary>
		/// Holds whether the additional window should be open; ShowPanel and HidePanel read it, and
		/// its handler saves it.
		/// </summary>
		private NICheckbox showPropertiesCheckbox;
		private NIButton hideButton;
		public NICheckbox ShowObjectsInfoCheckbox;
		private NICheckbox techPartActiveCheckbox;
		private DropDownListMesh categoriesDropDownList;
		private PreviewDropdownList objectsDropDownList;
		private NIButton showEditorUIButton;
		private NIButtonMesh newObjectButton;
		public InputFieldObject NewObjectNameInput;
		private NIButton objectsButton;
		private NIButton libraryButton;
		private UIWindowBase parentWindow;
		/// <summary>
		/// Set by SetAdditionalWindow; only one window is held at a time, and a replaced one is
		/// hidden.
		/// </summary>
		private PanelStack additionalWindow;
		/// <summary>
		/// Open and Close flip this flag, and ShowAdditionalContent and HideAdditionalContent do
		/// nothing while it is false.
		/// </summary>
		public bool AdditionalVisible;
		public bool IsLibraryMode = true;

		public EditorToolbarWindow() :  base() {
		}

		private void RefreshObjectsList() {
			if (objectsDropDownList != null && categoriesDropDownList != null) {
				List<Str> names = null;
				// Index 0 is the "Spots" entry that onCreated puts first, so it lists spot type
				// names with spot previews; any other category lists its registered animator
				// types, sorted, with mesh previews.
				if (categoriesDropDownList.getSelectedItemIndex() == 0) {
					names = ni.game.based.EELevelObject.getSpotTypeNames();
					objectsDropDownList.setOnSetupItemButtonDelegate(OnObjectItemSetup);
				} else {
					names = ni.animation.AnimatorRegistry.getTypesForCategory(categoriesDropDownList.getSelectedItem().String);
					names.Sort();
					objectsDropDownList.setOnSetupItemButtonDelegate(OnObjectItemSetupPlus);
				}

				objectsDropDownList.initialize(names);
				objectsDropDownList.setOnSelectItemDelegate(onObjectSelected);
			}
		}

		public void SetAdditionalWindow(PanelStack window) {
			// When a different window replaces the current one, the old one is hidden at once;
			// passing the same window again keeps it as is.
			if (additionalWindow != null && additionalWindow != window) {
				additionalWindow.hideNow();
			}

			additionalWindow = window;

			if (additionalWindow != null) {
				if (AdditionalVisible && additionalWindow != null) {
					additionalWindow.show();
				}

				// The default X puts the window's right edge on the camera's right edge: with a
				// right X of 10 and a width of 4, X is 10 - 2 = 8. A stored value, such as one
				// written by a panel's onDrag, takes precedence.
				float t = global::EditorFactories.EditorConfig.GetFloat("AdditionalWindowPositionX", (ni.camera.CameraUtils.getRightTopPoint().x - additionalWindow.getWindowSize().x / 2));

				additionalWindow.transform.position = global::App.Math.TransformUtils.WithX(additionalWindow.transform.position, t);
				// Writing the resolved X back stores the default once, so later reads return the
				// same value.
				global::EditorFactories.EditorConfig.SetFloat("AdditionalWindowPositionX", t, true);
			}
		}

		public void SetParentWindow(UIWindowBase window) {
			parentWindow = window;

			// The restore button is a child of the parent window, so it is built here once that
			// window is known; it stays inactive until a HIDE_EDITOR_UI action.
			showEditorUIButton = global::ni.game.based.BaseObject.createObject<NIButton>(null, true);
			showEditorUIButton.setSprites("Textures/editor/editor_button0");
			showEditorUIButton.applyModifications();
			showEditorUIButton.setEnabled(true);
			showEditorUIButton.setHoverable(true);

			var tPlusIcon = global::ni.game.based.BaseObject.createObject<global::ni.game.based.SpriteObject>(null, true);
			tPlusIcon.setSprite(Str.create("Textures/editor/plus_icon"));
			showEditorUIButton.addChild(tPlusIcon);
			global::App.Math.TransformUtils.SetPositionZ(tPlusIcon.transform, -0.001f);

			parentWindow.addChild(showEditorUIButton);

			showEditorUIButton.setActive(false);

			if (showEditorUIButton != null) {
				showEditorUIButton.addListener(NIHideEditorUIButtonOnButtonPressed);
			}
			// Action events are handled only after SetParentWindow has run, so the hide action has
			// no effect before that.
			listenEvents<ActionEvent>(processReceivedEvent);
		}
		public void ShowPanel() {
			show();

			// Reopens the additional window only if the checkbox stayed checked; passing false
			// leaves the checkbox as it is.
			if (showPropertiesCheckbox.isChecked()) {
				OpenAdditionalWindow(false);
				ShowAdditionalContent();
			}
		}

		public void HidePanel() {
			hide();

			// Closes without unchecking, so a later ShowPanel brings the window back.
			if (showPropertiesCheckbox.isChecked()) {
				CloseAdditionalWindow(false);
			}
		}

		protected override void onCreated() {
			base.onCreated();

			objectsDropDownList = getChildByName<PreviewDropdownList>("ObjectsDropDownList");
			categoriesDropDownList = getChildByName<DropDownListMesh>("CategoriesDropDownList");
			if (categoriesDropDownList != null) {
				// "Spots" is always index 0, which RefreshObjectsList relies on; the rest are the
				// registry's non-empty categories.
				var categories = new List<string> { "Spots" };
				categories.AddRange(ni.animation.AnimatorRegistry.getNotEmptyCategories());
				categoriesDropDownList.initialize(categories);
				// Restores the last category, with "Spots" as the default; the select delegate is
				// attached only afterwards, so onObjectCategorySelected does not run for this
				// restore.
				categoriesDropDownList.setSelectedItem(Str.create(global::EditorFactories.EditorConfig.GetString("LastSelectedObjectCategory", "Spots")));
				categoriesDropDownList.setOnSelectItemDelegate(onObjectCategorySelected);
				categoriesDropDownList.setActive(false);
				categoriesDropDownList.setActive(true);
			}

			// Fills the object list for the restored category, because the select delegate did not
			// run.
			this.RefreshObjectsList();

			SaveButton = getChildByName<NIButton>("SaveButton");
			ReloadButton = getChildByName<NIButton>("ReloadButton");
			TimelineButton = getChildByName<NIButton>("TimelineButton");

			showPropertiesCheckbox = getChildByName<NICheckbox>("ShowPropertiesCheckbox");
			// The checkbox state is restored in a ticker job rather than inline, and the click
			// listener is added right after.
			global::AppGlobals.Globals.PrimaryTicker.CreateJob(0, InitShowPropertiesCheckbox, "InitShowPropertiesCheckboxJob");
			showPropertiesCheckbox.addListener(onShowPropertyWindowButtonClicked);

			ExitButton = getChildByName<NIButton>("ExitButton");

			ShowObjectsInfoCheckbox = getChildByName<NICheckbox>("ShowObjectsInfoCheckbox");
			if (ShowObjectsInfoCheckbox != null) {
				ShowObjectsInfoCheckbox.setChecked(global::EditorFactories.EditorConfig.GetBool("ShowObjectsInfo", true));
				ShowObjectsInfoCheckbox.addListener(OnShowObjectsInfoCheckboxPressed);
			}

			hideButton = getChildByName<NIButton>("HideButton");

			newObjectButton = getChildByName<NIButtonMesh>("NewObjectButton");
			// newObjectButton, the name input, and the objects and library buttons are used
			// without null checks, so the layout must contain them.
			newObjectButton.addListener(NewObjectButtonOnButtonPressed);
			NewObjectNameInput = getChildByName<InputFieldObject>("NewObjectNameInputField");
			var tName = "newobject";
			var tIndex = 1;
			// Picks the first free default name: "newobject", then "newobject1", "newobject2" and
			// so on. A name is taken if a custom animation file exists for it or the registry has
			// JSON for it; with the first two taken, the loop ends at "newobject2".
			while (File.Exists(global::AnimationEditor.MeshAnimatorEditor.GetCustomAnimationPath(tName)) || ni.animation.AnimatorRegistry.getJson(Str.create(tName)) != null) {
				tName = "newobject" + tIndex;
				++tIndex;
			}
			NewObjectNameInput.setText(tName);
			NewObjectNameInput.setOnEndEditDelegate(onNewObjectNameInputFieldEdited);
			NewObjectNameInput.setActive(false);
			NewObjectNameInput.setActive(true);

			objectsButton = getChildByName<NIButton>("ObjectsButton");
			objectsButton.addListener(onObjectsButtonPressed);
			libraryButton = getChildByName<NIButton>("LibraryButton");
			libraryButton.addListener(onLibraryButtonPressed);
			// Exactly one of the two mode buttons is enabled at a time, depending on
			// IsLibraryMode.
			objectsButton.setEnabled(!(IsLibraryMode));
			libraryButton.setEnabled(IsLibraryMode);

			techPartActiveCheckbox = getChildByName<NICheckbox>("TechPartActiveCheckbox");
			if (techPartActiveCheckbox != null) {
				global::AppGlobals.Globals.PrimaryTicker.CreateJob(0, InitTechPartActiveCheckbox, "InitTechPartActiveCheckbox");
				techPartActiveCheckbox.addListener(techPartActiveCheckboxPressed);
			}

			moveToolbarButton = getChildByName<NIButton>("MoveToolbarButton");
			if (moveToolbarButton != null) {
				moveToolbarButton.addListener(moveToolbarButtonPressed);
			}

			listenEvents<global::Events.AssetLoadedEvent>(OnTranslatorActivityChanged);

			recalcToolbarPosition();
		}

		public void SetLibraryMode(bool isLibraryMode) {
			IsLibraryMode = isLibraryMode;

			objectsButton.setEnabled(!(IsLibraryMode));
			libraryButton.setEnabled(IsLibraryMode);
		}

		public Str GetSelectedObjectName() {
			return objectsDropDownList.getSelectedItem();
		}

		private void recalcToolbarPosition() {
			Vector3 tPos = transform.position;
			// Snaps to the left edge when X is zero or negative and to the right edge otherwise,
			// with the center placed half the window width inside that edge.
			if (tPos.x <= 0) {
				transform.position = global::App.Math.TransformUtils.WithX(tPos, (ni.camera.CameraUtils.getLeftBottomPoint().x + getWindowSize().x / 2));
			} else {
				transform.position = global::App.Math.TransformUtils.WithX(tPos, (ni.camera.CameraUtils.getRightTopPoint().x - getWindowSize().x / 2));
			}
		}

		public void ShowAdditionalContent() {
			if (!(AdditionalVisible)) return;

			if (additionalWindow != null) {
				additionalWindow.Reset();
			}
		}

		public void HideAdditionalContent() {
			if (!(AdditionalVisible)) return;

			if (additionalWindow != null) {
				additionalWindow.ClearPanels();
			}
		}
		public void OpenAdditionalWindow(bool updateCheckbox = true) {
			// The window is shown only when the flag changes from hidden to visible, so repeated
			// calls do not show it again; the checkbox is updated only when asked.
			if (!AdditionalVisible) {
				AdditionalVisible = true;
				if (additionalWindow != null) {
					additionalWindow.show();
				}
			}

			if (updateCheckbox) {
				showPropertiesCheckbox.setChecked(true);
			}
		}
		public void CloseAdditionalWindow(bool updateCheckbox = true) {
			if (AdditionalVisible) {
				AdditionalVisible = false;
				if (additionalWindow != null) {
					additionalWindow.hideNow();
				}
			}

			if (updateCheckbox) {
				showPropertiesCheckbox.setChecked(false);
			}
		}
		private void OnObjectItemSetup(int index, NIButton otherObject) {
			objectsDropDownList.SetSpotPreview(index, index);
		}
		private void OnObjectItemSetupPlus(int index, NIButton otherObject) {
			var tObjectNameStr = objectsDropDownList.getItem(index);
			objectsDropDownList.SetMeshPreview(index, tObjectNameStr, new Vector2(0.24f, 0.24f));
		}
		private void onObjectSelected() {
			// The event's Category field receives the selected object name, not the category,
			// along with the current library mode.
			global::AppGlobals.Globals.Events.fireEvent<global::Events.ObjectCategoryChangedEvent>(new global::Events.ObjectCategoryChangedEvent(objectsDropDownList.getSelectedItem(), IsLibraryMode));
		}

		private void NIHideEditorUIButtonOnButtonPressed(NIButtonBase obj) {
			ShowPanel();

			if (showEditorUIButton != null) {
				showEditorUIButton.setActive(false);
			}
		}

		private void processReceivedEvent(ActionEvent actionEvent) {
			// The restore button is placed where the hide button is and shown, then the toolbar
			// hides; pressing the restore button calls ShowPanel and hides the button again.
			if (actionEvent.ACTION == "HIDE_EDITOR_UI") {
				if (showEditorUIButton != null) {
					showEditorUIButton.transform.position = hideButton.transform.position;
					showEditorUIButton.setActive(true);
				}
				HidePanel();
			}
		}

		private void onObjectCategorySelected() {
			RefreshObjectsList();

			global::EditorFactories.EditorConfig.SetString("LastSelectedObjectCategory", categoriesDropDownList.getSelectedItem().String, true);
		}
		private void InitShowPropertiesCheckbox() {
			// Restores the window from EditorConfig, open by default; false is passed because the
			// checkbox has just been set here.
			if (global::EditorFactories.EditorConfig.GetBool("ShowAdditionalWindow", true)) {
				showPropertiesCheckbox.setChecked(true);
				OpenAdditionalWindow(false);
				ShowAdditionalContent();
			} else {
				showPropertiesCheckbox.setChecked(false);
				CloseAdditionalWindow(false);
			}
		}
		private void onShowPropertyWindowButtonClicked(NIButtonBase obj) {
			if (showPropertiesCheckbox.isChecked()) {
				OpenAdditionalWindow(false);
				ShowAdditionalContent();
			} else {
				CloseAdditionalWindow(false);
			}

			// The state is saved after the window is opened or closed, so the next onCreated
			// restores the same choice.
			global::EditorFactories.EditorConfig.SetBool("ShowAdditionalWindow", showPropertiesCheckbox.isChecked(), true);
		}
		private void OnShowObjectsInfoCheckboxPressed(NIButtonBase obj) {
			global::EditorFactories.EditorConfig.SetBool("ShowObjectsInfo", ShowObjectsInfoCheckbox.isChecked(), true);
		}
		private void NewObjectButtonOnButtonPressed(NIButtonBaseMesh obj) {
			// Sends the input text as it is now; the end-edit handler has filtered it only if an
			// edit has ended.
			global::AppGlobals.Globals.Events.fireEvent<global::Events.NewObjectRequestedEvent>(new global::Events.NewObjectRequestedEvent(Str.create(NewObjectNameInput.getText())));
		}
		private void onNewObjectNameInputFieldEdited() {
			// Lowercases the text, then removes everything except a-z and 0-9: "My Obj-2" becomes
			// "myobj2", and text with none of these becomes empty.
			var tNew = Regex.Replace(NewObjectNameInput.getText().ToLower(), "[^a-z0-9]", string.Empty);
			NewObjectNameInput.setText(tNew);
		}
		private void onObjectsButtonPressed(NIButtonBase obj) {
			// The Objects button switches into library mode and the Library button switches out of
			// it, so each press enables the other button.
			SetLibraryMode(true);
		}
		private void onLibraryButtonPressed(NIButtonBase obj) {
			SetLibraryMode(false);
		}
		private void InitTechPartActiveCheckbox() {
			techPartActiveCheckbox.setChecked(global::EditorFactories.EditorConfig.GetBool("TechPartActive", true));
		}
		private void techPartActiveCheckboxPressed(NIButtonBase obj) {
			global::EditorFactories.EditorConfig.SetBool("TechPartActive", techPartActiveCheckbox.isChecked(), true);
			// The choice is saved first and then applied to the editor's tech parts.
			global::EditorFactories.CheatController.GetDebugCheats().SetTechPartsVisible(techPartActiveCheckbox.isChecked());
		}
		private void moveToolbarButtonPressed(NIButtonBase obj) {
			var nowPosition = transform.position;
			// Mirrors X about zero, which moves the toolbar to the opposite side;
			// recalcToolbarPosition snaps it to that side's edge.
			transform.position = global::App.Math.TransformUtils.WithX(nowPosition, (-nowPosition.x));
		}

		private void OnTranslatorActivityChanged(global::Events.AssetLoadedEvent assetLoadedEvent) {
			recalcToolbarPosition();
		}
	}
}
