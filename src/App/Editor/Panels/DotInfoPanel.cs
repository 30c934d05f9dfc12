/*
 * Builds the info window for the current editor selection by stacking sub-panels down the window.
 * onCreated makes every sub-panel once and hides it. Reset then clears the window and reads the
 * selection from CheatController.GetKeyCheats(). A single selected entity gets the decor option
 * and descriptor, then each component panel whose bind call returns true. More than one selected
 * entity gets only the flip buttons. The shared nextY cursor and the panels list hold the layout,
 * so the Show methods must run after Reset has reset them.
 */
using ni.game.based.ui;
using ni.game.based.text;
using UnityEngine;
using EditorPanels;
using App.Caching;
using System.Collections.Generic;
using ni.ui;
using App.Data;
using EditorFactories;
using ni.game.spots;
using ni.game.based;
using ni.animation.mesh;

#pragma warning disable IDE1006

namespace App.Editor.Panels
{
    /// <summary>
    /// Info window for the selected entity:
    /// descriptor, transform, layer, local dots, name, mesh animator and tags panels
    /// </summary>
    public class DotInfoPanel : ToolbarWindow
    {
        #region fields

        /// <summary>
        /// Each sub-panel is created once in onCreated and reused on every Reset; only whether it
        /// is active and where it sits change.
        /// </summary>
        private DescriptorIndicatorPanel descriptorPanel;
        private EditorLayerComponent layerPanel;
        private DotsListPanel dotsListPanel;
        private GlobalDotPanel globalDotPanel;
        private DotPropertiesWindow dotPropertiesWindow;
        private MeshAnimatorEditorPanel meshAnimatorPanel;
        private TagsPanel tagsPanel;
        private NameComponentPanel namePanel;
        private TransformDataPanel transformPanel;
        private FlipButtonsPanel flipButtonsPanel;
        private NICheckbox decorCheckbox;
        private ni.game.based.text.TextObjectTMP decorLabel;

        #endregion

        public DotInfoPanel() { }

        /// <summary>
        /// The decor checkbox and label come from the window's own children, while the other panels
        /// are created and attached here; everything starts hidden so that only Reset decides what
        /// is shown.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();

            decorCheckbox = getChildByName<NICheckbox>("DecorCheckbox");
            decorCheckbox.setActive(false);
            decorLabel = getChildByName<TextObjectTMP>("DecorLabel");
            decorLabel.setActive(false);

            descriptorPanel = BaseObject.createObject<DescriptorIndicatorPanel>();
            addChild(descriptorPanel);
            descriptorPanel.setActive(false);

            layerPanel = BaseObject.createObject<EditorLayerComponent>();
            addChild(layerPanel);
            layerPanel.setActive(false);

            meshAnimatorPanel = BaseObject.createObject<MeshAnimatorEditorPanel>();
            addChild(meshAnimatorPanel);
            meshAnimatorPanel.setActive(false);

            dotsListPanel = BaseObject.createObject<DotsListPanel>();
            addChild(dotsListPanel);
            dotsListPanel.setActive(false);

            globalDotPanel = BaseObject.createObject<GlobalDotPanel>();
            addChild(globalDotPanel);
            globalDotPanel.setActive(false);

            dotPropertiesWindow = BaseObject.createObject<DotPropertiesWindow>();
            addChild(dotPropertiesWindow);
            dotPropertiesWindow.setActive(false);

            tagsPanel = BaseObject.createObject<TagsPanel>();
            addChild(tagsPanel);
            tagsPanel.setActive(false);

            namePanel = BaseObject.createObject<NameComponentPanel>();
            addChild(namePanel);
            namePanel.setActive(false);

            transformPanel = BaseObject.createObject<TransformDataPanel>();
            addChild(transformPanel);
            transformPanel.setActive(false);

            flipButtonsPanel = BaseObject.createObject<FlipButtonsPanel>();
            addChild(flipButtonsPanel);
            flipButtonsPanel.setActive(false);
        }

        /// <summary>
        /// Removing the decor checkbox listeners here means each Reset leaves exactly one listener
        /// added by ShowDecorOption; the panels list is emptied after its members are hidden so the
        /// next layout starts with no entries.
        /// </summary>
        public override void ClearPanels() //hide all content items
        {
            base.ClearPanels();

            setTextAsIs("TitleText", string.Empty);

            decorCheckbox.setActive(false);
            decorCheckbox.removeAllListeners();
            decorLabel.setActive(false);

            descriptorPanel.setActive(false);

            foreach (BaseObject m in panels)
            {
                m.setActive(false);
            }

            panels.Clear();
        }

        public override void Reset()
        {
            ClearPanels();
            // 4.3 is the top of the stack; every panel shown afterwards moves nextY down by its
            // own height.
            nextY = 4.3f;

            var playerData = CheatController.GetKeyCheats().GetSingleSelected();
            // With no single selected entity, the multi-selection branch runs only when more than
            // one entity is selected, so an empty selection leaves the window cleared.
            if (playerData != null)
            {
                // The decor option runs before the descriptor panel, which takes its y from the
                // checkbox; each bind call returns whether its panel applies to this entity, and
                // only then is the panel added.
                ShowDecorOption();
                ShowDescriptorPanel();
                if (transformPanel.BindEntity(playerData)) AddPanel(transformPanel);
                if (layerPanel.SyncFromSelection(playerData)) AddPanel(layerPanel);
                ShowSelectedDot();
                if (namePanel.LoadName(playerData)) AddPanel(namePanel);
                if (meshAnimatorPanel.ApplyEntity(playerData)) AddPanel(meshAnimatorPanel);
                if (tagsPanel.ShowTags(playerData)) AddPanel(tagsPanel);
            }
            else if (CheatController.GetKeyCheats().GetSelectedCount() > 1) ShowMultiSelection();
        }

        public void ResetPreviewSpot()
        {
            descriptorPanel.GetWidth();
        }

        private void ShowDescriptorPanel()
        {
            descriptorPanel.GetWidth();

            // x 0.46 with the checkbox's y puts the descriptor on the same row as the decor
            // checkbox, whether or not that checkbox is active.
            descriptorPanel.transform.localPosition = new Vector3(0.46f, decorCheckbox.transform.localPosition.y, -0.1f);
            descriptorPanel.setActive(true);
        }

        private void ShowDotsList()
        {
            Entity playerData = CheatController.GetKeyCheats().GetSingleSelected();

            // Only entities carrying a DotRegistry component get a dots list.
            if (playerData != null && playerData.HasComponentById(DotRegistry.TypeId))
            {
                DotRegistry layerData = playerData.GetComponentById<DotRegistry>(DotRegistry.TypeId);

                if (layerData != null)
                {
                    dotsListPanel.PopulateDots(layerData.AddDots(new List<Dot>()));
                    // Each stacked panel is pushed a little further along z by the number already
                    // added, for example the third panel (panels.Count 2) sits at z -0.08.
                    dotsListPanel.transform.localPosition = new Vector3(0f, nextY, -0.1f + panels.Count * 0.01f);
                    panels.Add(dotsListPanel);
                    dotsListPanel.setActive(true);
                    // Moves the cursor below this panel, for example from 4.3 with a height of 1.2
                    // to 3.1.
                    nextY -= dotsListPanel.GetHeight();
                }
            }
        }

        private void ShowSelectedDot()
        {
            // The list is laid out first so the selected dot's panels stack beneath it.
            ShowDotsList();
            Dot localDot = CheatController.GetKeyCheats().selectedDot;

            // Calls GetSingleSelected() without a null check, so this relies on Reset calling it
            // only after a single entity was found.
            if (localDot != null && CheatController.GetKeyCheats().GetSingleSelected().HasComponentById(DotRegistry.TypeId))
            {
                globalDotPanel.SetDot(localDot);
                globalDotPanel.transform.localPosition = new Vector3(0f, nextY, -0.1f + panels.Count * 0.01f);
                panels.Add(globalDotPanel);
                globalDotPanel.setActive(true);
                nextY -= globalDotPanel.GetHeight();

                // The properties window appears only for dots DotRegistry.Exists reports false
                // for; otherwise it stays hidden and does not take any height.
                if (DotRegistry.Exists(localDot))
                {
                    dotPropertiesWindow.setActive(false);
                }
                else
                {
                    dotPropertiesWindow.ShowDot(localDot);
                    dotPropertiesWindow.transform.localPosition = new Vector3(0f, nextY, -0.1f + panels.Count * 0.01f);
                    panels.Add(dotPropertiesWindow);
                    dotPropertiesWindow.setActive(true);
                    nextY -= dotPropertiesWindow.GetHeight();
                }
            }
        }

        private void ShowDecorOption()
        {
            // Like ShowSelectedDot, this expects a single selected entity; the title shows the
            // serializer's object type only when the component is present.
            SerializerReference pOptionsData = CheatController.GetKeyCheats().GetSingleSelected().GetComponentById<SerializerReference>(SerializerReference.TypeId);

            if (pOptionsData != null)
            {
                setTextAsIs("TitleText", pOptionsData.Serializer.getObjectType().String);

                decorCheckbox.setActive(true);
                decorLabel.setActive(true);
                decorCheckbox.setChecked(pOptionsData.Serializer.isDecor);
                // The listener writes the checkbox state back to the captured serializer on every
                // click.
                decorCheckbox.addListener(delegate (NIButtonBase button) { pOptionsData.Serializer.isDecor = decorCheckbox.isChecked(); });
            }
        }

        public void DisposePreview()
        {
            // Does nothing until onCreated has created the transform panel.
            if (transformPanel != null)
            {
                transformPanel.UpdateFolding();
            }
        }

        public void ShowMultiSelection()
        {
            // The count is checked again here so that a direct call with one or no selected
            // entities adds nothing.
            if (CheatController.GetKeyCheats().GetSelectedCount() > 1)
            {
                flipButtonsPanel.transform.localPosition = new Vector3(0f, nextY, -0.1f + panels.Count * 0.01f);
                panels.Add(flipButtonsPanel);
                flipButtonsPanel.setActive(true);
                nextY -= flipButtonsPanel.GetHeight();
            }
        }
    }
}
