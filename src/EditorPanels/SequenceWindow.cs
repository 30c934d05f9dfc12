/*
 * Lists the animator's sequences in a SequenceScrollContainer, each as a DropdownItem with child
 * items for its cameras. RebuildSequenceList destroys the old rows and creates new ones from the
 * editor's mesh animator. Local functions that capture each row are attached to its three
 * checkboxes. The select box drives bulk selection marks, and the item box makes that sequence or
 * camera current and fires SequenceChangedEvent. The dropdown box inserts or removes the camera
 * rows in the container. The new-sequence button creates a sequence named by the input field,
 * whose text is reduced to lowercase letters and digits when editing ends.
 */
using AnimationEditor;
using App.Collections;
using App.Editor.Panels;
using AppGlobals;
using EditorFactories;
using Events;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace EditorPanels {
    public class SequenceWindow : UIWindowBase {
        private static readonly Str SequenceItemPath = Str.create("Data/Windows/MAEditorComponents/SequenceItem");
        private static readonly Str CameraItemPath = Str.create("Data/Windows/MAEditorComponents/CameraItem");
        private static readonly Str DefaultSequenceName = Str.create("newSequence");
        /// <summary>
        /// True after a sequence row is chosen or matches the current sequence; false after a
        /// camera row is chosen.
        /// </summary>
        public bool CurrentSequenceSelected;
        public InputFieldObject NewSequenceNameField;
        private NIButtonMesh newSequenceButton;
        private MeshAnimatorEditor editor;
        private readonly List<DropdownItem> sequenceItems = new List<DropdownItem>();
        private SequenceScrollContainer sequenceContainer;
        private NICheckbox selectAllCheckbox;

        protected override void onCreated() {
            base.onCreated();
            this.editor = CheatController.GetDebugCheats();
            this.sequenceContainer = this.getChildByName<SequenceScrollContainer>("SequenceContainerScroll");
            this.selectAllCheckbox = this.getChildByName<NICheckbox>("SelectAllCheck");
            this.newSequenceButton = this.getChildByName<NIButtonMesh>("NewSequenceButton");
            this.newSequenceButton.addListener(this.OnNewSequencePressed);
            this.NewSequenceNameField = this.getChildByName<InputFieldObject>("NewSequenceNameInputField");
            this.NewSequenceNameField.setText(DefaultSequenceName.String);
            this.NewSequenceNameField.setOnEndEditDelegate(this.OnNameEditEnd);
            this.NewSequenceNameField.setActive(false);
            this.NewSequenceNameField.setActive(true);
            // The scroll container starts empty.
            this.sequenceContainer.ClearItems();
        }

        public List<DropdownItem> GetSequenceItems() {
            return this.sequenceItems;
        }

        public void RebuildSequenceList() {
            this.ClearSequenceItems();
            var meshAnimator = this.editor.GetMeshAnimator();
            if (meshAnimator == null)
                return;
            var sequences = meshAnimator.getSequences();
            for (int i = 0; i < sequences.Count(); i++) {
                var sequencesItem = Globals.Windows.createAsControl<DropdownItem>("SequenceListItem");
                sequencesItem.loadFromFile(SequenceItemPath);
                sequencesItem.SetItemText(sequences.Get(i));
                // Every row starts selected, and the select-all box is checked after the loop to
                // match.
                sequencesItem.SelectChecked = true;

                // A sequence row's select state is copied to all of its camera rows.
                void onSelectChanged(NIButtonBase button) {
                    bool isChecked = sequencesItem.SelectChecked;
                    var collection = ((WeightedPanel) sequencesItem).GetChildren();
                    for (int j = 0; j < collection.Count; j++) {
                        ((DropdownItem) collection[j]).GetSelectCheckbox().setChecked(isChecked);
                    }
                }

                sequencesItem.GetSelectCheckbox().addListener(onSelectChanged);
                void onSequencePressed(NIButtonBase button) {
                    // Pending edits are written into the old sequence before switching. Playback
                    // then restarts at frame 0, only this row stays highlighted, and the fired
                    // event makes the editor window refresh its timeline.
                    this.editor.UpdateSequence();
                    meshAnimator.setSequence(sequencesItem.GetItemText(), true);
                    this.CurrentSequenceSelected = true;
                    this.editor.SetPausedFrame(0);
                    this.DeselectAllItems();
                    sequencesItem.ItemChecked = true;
                    Globals.Events.fireEvent(new SequenceChangedEvent());
                }

                sequencesItem.GetItemCheckbox().addListener(onSequencePressed);
                // The row for the animator's current sequence starts checked.
                if (meshAnimator.getCurrentSequenceName(false) == sequences.Get(i)) {
                    sequencesItem.GetItemCheckbox().setChecked(true);
                    this.CurrentSequenceSelected = true;
                }

                this.sequenceItems.Add(sequencesItem);
                // Every row, sequence or camera, takes 0.45 units in the container.
                this.sequenceContainer.AddItem(sequencesItem, 0.45F);
                var cameras = meshAnimator.getSequence(sequences.Get(i)).myCameras;
                if (cameras != null) {
                    for (int j = 0; j < cameras.Count(); j++) {
                        var cameraItem = Globals.Windows.createAsControl<DropdownItem>("CameraListItem");
                        cameraItem.loadFromFile(CameraItemPath);
                        // Camera rows are labelled with their zero-based index and stay hidden
                        // until their sequence is expanded.
                        cameraItem.SetItemText(Str.create(j.ToString()));
                        cameraItem.SelectChecked = true;
                        cameraItem.setActive(false);
                        // A per-iteration copy is needed because a C# for-loop variable is shared
                        // by all closures made in the loop.
                        int cameraIndex = j;

                        // Checking a camera marks its sequence selected. Unchecking one leaves the
                        // sequence selected only while any sibling camera is still checked; with
                        // three cameras where one remains checked, the parent stays selected.
                        void onCameraSelectChanged(NIButtonBase button) {
                            bool task = cameraItem.SelectChecked;
                            if (task) {
                                sequencesItem.SelectChecked = true;
                            } else {
                                var itemsChildrens = ((WeightedPanel) sequencesItem).GetChildren();
                                for (int k = 0; k < itemsChildrens.Count; k++) {
                                    task |= ((DropdownItem) itemsChildrens[k]).SelectChecked;
                                }

                                sequencesItem.SelectChecked = task;
                            }
                        }

                        cameraItem.GetSelectCheckbox().addListener(onCameraSelectChanged);
                        void onCameraPressed(NIButtonBase button) {
                            this.editor.UpdateSequence();
                            // The sequence is set before the camera index, so the index applies to
                            // that sequence's cameras.
                            meshAnimator.setSequence(sequencesItem.GetItemText(), true);
                            meshAnimator.setCameraIndex(cameraIndex);
                            this.CurrentSequenceSelected = false;
                            this.editor.SetPausedFrame(0);
                            this.DeselectAllItems();
                            cameraItem.ItemChecked = true;
                            Globals.Events.fireEvent(new SequenceChangedEvent());
                        }

                        cameraItem.GetItemCheckbox().addListener(onCameraPressed);
                        sequencesItem.AddChild(cameraItem);
                    }
                }

                void onExpandToggled(NIButtonBase button) {
                    bool expanded = sequencesItem.DropdownChecked;
                    if (expanded) {
                        // Children are inserted at the same index in reverse, which keeps their
                        // order. With the parent at 2, c1 goes to 3, and then c0 goes to 3 and
                        // pushes c1 to 4.
                        int index = this.sequenceContainer.IndexOfItem(sequencesItem) + 1;
                        var children = ((WeightedPanel) sequencesItem).GetChildren();
                        for (int k = children.Count - 1; k >= 0; k--) {
                            this.sequenceContainer.InsertItem(index, children[k], 0.45F);
                        }
                    } else {
                        var children = ((WeightedPanel) sequencesItem).GetChildren();
                        for (int k = 0; k < children.Count; k++) {
                            this.sequenceContainer.RemoveItem(children[k]);
                        }
                    }
                }

                sequencesItem.GetDropdownCheckbox().addListener(onExpandToggled);
            }

            this.selectAllCheckbox.setChecked(true);

            // Select-all sets the selection flag on every sequence row and every camera row.
            void onSelectAllChanged(NIButtonBase button) {
                bool task = this.selectAllCheckbox.isChecked();
                for (int i = 0; i < this.sequenceItems.Count; i++) {
                    this.sequenceItems[i].SelectChecked = task;
                    var collection = ((WeightedPanel) this.sequenceItems[i]).GetChildren();
                    for (int j = 0; j < collection.Count; j++) {
                        ((DropdownItem) collection[j]).SelectChecked = task;
                    }
                }
            }

            this.selectAllCheckbox.addListener(onSelectAllChanged);
        }

        /// <summary>
        /// Clears only the highlight (ItemChecked), not the selection marks.
        /// </summary>
        public void DeselectAllItems() {
            for (int i = 0; i < this.sequenceItems.Count; i++) {
                this.sequenceItems[i].ItemChecked = false;
                var collection = ((WeightedPanel) this.sequenceItems[i]).GetChildren();
                for (int j = 0; j < collection.Count; j++) {
                    ((DropdownItem) collection[j]).ItemChecked = false;
                }
            }
        }

        public void ClearSequenceItems() {
            // The container forgets the rows first. Then each camera row is destroyed and its
            // parent's child list emptied before the parent row itself is destroyed.
            this.sequenceContainer.ClearItems();
            for (int i = 0; i < this.sequenceItems.Count; i++) {
                var itemData = ((WeightedPanel) this.sequenceItems[i]).GetChildren();
                for (int j = 0; j < itemData.Count; j++) {
                    itemData[j].destroy();
                }

                itemData.Clear();
                this.sequenceItems[i].destroy();
            }

            this.sequenceItems.Clear();
        }

        private void OnNewSequencePressed(NIButtonBaseMesh button) {
            // The name is passed as it is typed; filtering happens only when editing ends.
            this.editor.CreateSequence(this.NewSequenceNameField.getText(), true);
        }

        private void OnNameEditEnd() {
            // The text is lowercased and everything except a-z and 0-9 is removed, so "New Seq_1"
            // becomes "newseq1".
            this.NewSequenceNameField.setText(Regex.Replace(this.NewSequenceNameField.getText().ToLower(), "[^a-z0-9]", string.Empty));
        }
    }
}
