/*
 * Shows editable panels for the editor's current selection. onCreated builds four child panels
 * once and hides them. Reset lays them out again on every call: for a single selected entity it
 * sets the title from its serializer's object type and shows the mesh animator, transform and
 * selector panels that fit its components; for several entities it shows the count and the
 * multi-select panel. Shown panels go into the inherited panels list. After the apply or reset
 * buttons act on the panels, ResetPreviewSpot saves a temp file, reloads the level and restores
 * the selection.
 */
using System;
using System.Collections.Generic;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.utils.str;
using UnityEngine;
using App.Data;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using Events;

namespace App.Editor.Panels
{
	public class ObjectInspectorWindow : DotInfoPanel
	{
		private NIButton applyButton;

		private NIButton resetButton;

		private NIButton resetToDefaultsButton;

		private Str objectType;

		private MeshAnimatorGlobalsPanel meshAnimatorPanel;

		private TransformGlobalsPanel transformPanel;

		private ObjectSelectorGlobalsPanel selectorPanel;

		private MultiSelectCategoryPanel multiSelectPanel;

		public ObjectInspectorWindow()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();
			applyButton = getChildByName<NIButton>("ApplyButton");
			applyButton.addListener(new NIButtonBase.onButtonPressed(onApplyButtonPressed));
			resetToDefaultsButton = getChildByName<NIButton>("ResetToDefaultsButton");
			resetToDefaultsButton.addListener(new NIButtonBase.onButtonPressed(onResetToDefaultsButtonPressed));
			resetButton = getChildByName<NIButton>("ResetButton");
			resetButton.addListener(new NIButtonBase.onButtonPressed(onResetButtonPressed));
			// Each panel is created once and reused across selections; it stays inactive until
			// Reset places it and activates it.
			meshAnimatorPanel = BaseObject.createObject<MeshAnimatorGlobalsPanel>(null, true);
			addChild(meshAnimatorPanel, default(Vector3), false);
			meshAnimatorPanel.setActive(false);
			multiSelectPanel = BaseObject.createObject<MultiSelectCategoryPanel>(null, true);
			addChild(multiSelectPanel, default(Vector3), false);
			multiSelectPanel.setActive(false);
			transformPanel = BaseObject.createObject<TransformGlobalsPanel>(null, true);
			addChild(transformPanel, default(Vector3), false);
			transformPanel.setActive(false);
			selectorPanel = BaseObject.createObject<ObjectSelectorGlobalsPanel>(null, true);
			addChild(selectorPanel, default(Vector3), false);
			selectorPanel.setActive(false);
		}

		public void ResetPreviewSpot()
		{
			// Declared before assignment so the handler can unregister itself; it therefore runs
			// for one LevelLoadedEvent only and restores the selection saved before the reload.
			IListenerHolder listenerHolder = null;
			CheatController.GetKeyCheats().SaveTempFile();
			CheatController.GetKeyCheats().ReloadTempLevel();
			listenerHolder = Globals.Events.registerListener<LevelLoadedEvent>(delegate(LevelLoadedEvent levelLoadedEvent)
			{
				listenerHolder.unlisten();
				CheatController.GetKeyCheats().RestoreSelection();
			}, false);
		}

		public override void Reset()
		{
			// Layout restarts at the top. Each stacked panel is placed at nextY, which then drops
			// by a height. Depth is -0.1 plus 0.01 per panel already listed, so the third panel
			// sits at z -0.08.
			nextY = 4.45f;
			ClearPanels();
			objectType = Str.Empty;
			if (CheatController.GetKeyCheats().GetSingleSelected() != null)
			{
				SerializerReference serializerReference = CheatController.GetKeyCheats().GetSingleSelected().GetComponentById<SerializerReference>(SerializerReference.TypeId);
				if (serializerReference != null)
				{
					// If the entity has no SerializerReference, objectType stays Str.Empty and the
					// title is blank.
					objectType = serializerReference.Serializer.getObjectType();
				}
				ShowSelectedObject();
				ShowTransformPanel();
				ShowSelectorPanel();
			}
			else if (CheatController.GetKeyCheats().GetSelectedCount() > 1)
			{
				// With several entities selected the title shows only the count, for example
				// "Selected: 3".
				setTextAsIs("TitleText", "Selected: " + CheatController.GetKeyCheats().GetSelectedCount());
				multiSelectPanel.UpdateFolding();
				multiSelectPanel.transform.localPosition = new Vector3(0f, nextY, -0.1f + panels.Count * 0.01f);
				panels.Add(multiSelectPanel);
				multiSelectPanel.setActive(true);
				nextY -= meshAnimatorPanel.GetHeight();
			}
		}

		protected void ShowSelectedObject()
		{
			setTextAsIs("TitleText", objectType.String);
			MeshAnimation meshAnimation = CheatController.GetKeyCheats().GetSingleSelected().GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			if (meshAnimation != null)
			{
				// The animator panel is shown only when the selected entity has a MeshAnimation
				// component.
				meshAnimatorPanel.LoadAnimator(meshAnimation);
				meshAnimatorPanel.transform.localPosition = new Vector3(0f, nextY, -0.1f + panels.Count * 0.01f);
				panels.Add(meshAnimatorPanel);
				meshAnimatorPanel.setActive(true);
				nextY -= meshAnimatorPanel.GetHeight();
			}
		}

		private void ShowTransformPanel()
		{
			TransformController transformController = CheatController.GetKeyCheats().GetSingleSelected().GetComponentById<TransformController>(TransformController.TypeId);
			if (transformController != null)
			{
				transformPanel.BindGlobals(objectType, transformController);
				// Unlike the stacked panels, the transform panel sits at the fixed height 1.45 and
				// does not move nextY.
				transformPanel.transform.localPosition = new Vector3(0f, 1.45f, -0.1f + panels.Count * 0.01f);
				panels.Add(transformPanel);
				transformPanel.setActive(true);
			}
			else
			{
				panels.Remove(transformPanel);
				transformPanel.setActive(false);
			}
		}

		private void ShowSelectorPanel()
		{
			// Compares by reference, so only the exact SystemStrings.str_spot instance hides the
			// selector panel; for spots the panel is removed from the list and deactivated.
			if (!object.ReferenceEquals(objectType, SystemStrings.str_spot))
			{
				selectorPanel.LoadSelector(objectType);
				// The selector panel is pinned at y 0 and also leaves nextY unchanged.
				selectorPanel.transform.localPosition = new Vector3(0f, 0f, -0.1f + panels.Count * 0.01f);
				panels.Add(selectorPanel);
				selectorPanel.setActive(true);
			}
			else
			{
				panels.Remove(selectorPanel);
				selectorPanel.setActive(false);
			}
		}

		private void onApplyButtonPressed(NIButtonBase button)
		{
			// Applies each listed panel in the order it was added and skips null entries; the
			// level is then reloaded so the preview reflects the changes.
			for (int i = 0; i < panels.Count; i++)
			{
				FoldablePanel panel = panels[i];
				if (panel != null)
				{
					panel.apply();
				}
			}
			ResetPreviewSpot();
		}

		private void onResetToDefaultsButtonPressed(NIButtonBase button)
		{
			// For one selected entity, each existing panel runs its own reset and the preview is
			// reloaded. For a multi-selection only the categories are cleared, with no reload;
			// with nothing selected nothing happens.
			if (CheatController.GetKeyCheats().GetSingleSelected() != null)
			{
				if (meshAnimatorPanel != null)
				{
					meshAnimatorPanel.UpdateFolding();
				}
				if (transformPanel != null)
				{
					transformPanel.SaveAndRefresh();
				}
				if (selectorPanel != null)
				{
					selectorPanel.ResetAndSave();
				}
				ResetPreviewSpot();
			}
			else if (CheatController.GetKeyCheats().GetSelectedCount() > 1 && multiSelectPanel != null)
			{
				multiSelectPanel.ClearCategories();
			}
		}

		private void onResetButtonPressed(NIButtonBase button)
		{
			// Resets the transform and selector panels whenever they exist, whatever the
			// selection, then reloads the preview.
			if (transformPanel != null)
			{
				transformPanel.UpdateFolding();
			}
			if (selectorPanel != null)
			{
				selectorPanel.ResetScale();
			}
			ResetPreviewSpot();
		}
	}
}
