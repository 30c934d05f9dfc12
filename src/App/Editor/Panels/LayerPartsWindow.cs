/*
 * Lists the edited object's parts as selectable rows in a scroll container, where the user can
 * select a part and reorder any part except "Main". RebuildLayerParts asks the editor to sort and
 * lay out its parts, then builds one row per part name in reverse order, so partItems holds the
 * rows reversed relative to the name list. The reorder handlers swap entries in the captured name
 * list and the matching rows, lay out the editor again and re-add the rows in their new order.
 * Dragging the window clamps its X to the camera edges and stores it under the position key the
 * toolbar reads back.
 */
using ni.game.based.ui;
using System.Collections.Generic;
using UnityEngine;

namespace App.Editor.Panels {
	public class LayerPartsWindow : global::EditorPanels.PanelStack {
		private global::AnimationEditor.MeshAnimatorEditor editor;
		private global::EditorPanels.SequenceScrollContainer partContainer;		
		private List<DotListItem> partItems = new List<DotListItem>();

		private static readonly ni.utils.str.Str MainPartName = ni.utils.str.Str.create("Main");
		private static readonly ni.utils.str.Str LayerPartItemPath = ni.utils.str.Str.create("Data/Windows/MAEditorComponents/LayerPartItem");

		public LayerPartsWindow() : base() {
		}

		protected override void onCreated() {
			base.onCreated();

			// The editor is fetched once here, and every later handler uses this instance.
			editor = global::EditorFactories.CheatController.GetDebugCheats();

			var propertiesButton = getChildByName<NIButton>("PropertiesButton");
			if (propertiesButton != null) {
				propertiesButton.addListener(onPropertiesButtonClicked);
			}

			var sequencesButton = getChildByName<NIButton>("SequencesButton");
			if (sequencesButton != null) {
				sequencesButton.addListener(onSequencesButtonClicked);
			}

			// Unlike the buttons, the scroll container is not null-checked, so the loaded layout
			// must contain it.
			partContainer = getChildByName<global::EditorPanels.SequenceScrollContainer>("LayerPartContainerScroll");
			partContainer.ClearItems();
		}

		/// <summary>
		/// Folds through the base, then sets every part row's interactable state to the same flag,
		/// so the rows follow the fold state passed in.
		/// </summary>
		public override void SetAllFolded(bool clearFlag = true) {
			base.SetAllFolded(clearFlag);

			for (int i=0; i<partItems.Count; ++i) {
				partItems[i].SetInteractable(clearFlag);
			}
		}

		public void RebuildLayerParts() {
			ClearLayerParts();

			editor.SortParts();
			editor.LayoutParts();

			var nameList = editor.GetPartNames();
			// Walking from the last name to the first puts nameList[l] at partItems position
			// Count-1-l; with names [A,B,C], C is row 0 and A is row 2.
			for (int l=nameList.Count - 1; l>=0; --l) {
				var name = nameList[l];
				var part = editor.GetPartByName(name);

				var partItem = global::AppGlobals.Globals.Windows.createAsControl<DotListItem>("LayerPartItem");
				partItem.loadFromFile(LayerPartItemPath);
				partItem.SetItemName(name);
				// Selecting a row unchecks all rows, checks this one and adds its part to the
				// editor selection, so only one row stays checked.
				partItem.ComputeTotalWeight().addListener((x) => {
					for (int i=0; i<partItems.Count; ++i) {
						partItems[i].SetChecked(false); 
					}

					partItem.SetChecked(true);

					editor.AddToSelection(part, true);
				});

				// The Main part gets no reorder buttons or listeners, so it only moves when
				// another part is swapped with it.
				if (name.Equals(MainPartName)) {
					partItem.GetMoveDownButton().setActive(false);
					partItem.GetWeight().setActive(false);
				} else {
					partItem.GetMoveDownButton().addListener((x) => {
						// The name is looked up again on each click because earlier swaps may have
						// moved it; index 0 cannot move further toward the front.
						var index = nameList.IndexOf(partItem.GetItemName());
						if (index > 0) {
							var newIndex = index-1;
							var indexObject = nameList[newIndex];
							nameList[newIndex] = nameList[index];
							nameList[index] = indexObject;
							// Rows are stored reversed, so a list index i maps to row Count-1-i;
							// with 3 names, moving index 2 to 1 swaps rows 0 and 1.
							SwapPartItems(nameList.Count - 1 - index, nameList.Count - 1 - newIndex);

							editor.LayoutParts();

							RefreshArea();
						}
					});
					partItem.GetWeight().addListener((x) => {
						var index = nameList.IndexOf(partItem.GetItemName());
						// The last name, at index Count-1, cannot move further toward the end.
						if (index < nameList.Count - 1) {
							var newIndex = index+1;
							var indexObject = nameList[newIndex];
							nameList[newIndex] = nameList[index];
							nameList[index] = indexObject;
							SwapPartItems(nameList.Count - 1 - index, nameList.Count - 1 - newIndex);

							editor.LayoutParts();

							RefreshArea();
						}
					});
				}

				partItems.Add(partItem);
				partContainer.AddItem(partItem, 0.45f);
			}

			SetAllFolded(!editor.HasCompositeRoot());
		}
		private void RefreshArea() {
			// Re-adds every existing row in partItems order so the container shows the swapped
			// order; no rows are recreated.
			partContainer.ClearItems();

			for (int i=0; i<partItems.Count; ++i) {
				partContainer.AddItem(partItems[i], 0.45f);
			}
		}
		private void SwapPartItems(int a, int b) {
			var tmp = partItems[a];
			partItems[a] = partItems[b];
			partItems[b] = tmp;
		}
		public void Reload() {
			RebuildLayerParts();
		}
		public void ClearLayerParts() {
			// The container is emptied before its rows are destroyed, and the list is then cleared
			// so a rebuild starts with no rows.
			partContainer.ClearItems();

			for (int i=0; i<partItems.Count; ++i) {
				partItems[i].destroy();
			}
			partItems.Clear();
		}

		private void onPropertiesButtonClicked(NIButtonBase obj) {
			editor.GetEditedObject().SetCurrentWindowType(global::EditorFactories.ActionKind.Properties);
			editor.GetEditedObject().ShowMainPanel();
		}
		private void onSequencesButtonClicked(NIButtonBase obj) {
			editor.GetEditedObject().GetSequenceWindow().setActive(!(editor.GetEditedObject().GetSequenceWindow().isActive()));
		}

		protected override void onDrag(Vector3 startFirstPos, Vector3 currentFirstPos) {
			var t = global::AppGlobals.Globals.MainCamera().ScreenToWorldPoint(currentFirstPos).x;

			// Clamps the dragged X between the camera's left and right top corners; with -8 and 8
			// as the corners and the pointer at 11, X becomes 8.
			if (t > ni.camera.CameraUtils.getRightTopPoint().x) {
				t = ni.camera.CameraUtils.getRightTopPoint().x; 
			} else if (t < ni.camera.CameraUtils.getLeftTopPoint().x) {
				t = ni.camera.CameraUtils.getLeftTopPoint().x;
			}

			transform.position = global::App.Math.TransformUtils.WithX(transform.position, t);

			global::EditorFactories.EditorConfig.SetFloat("AdditionalWindowPositionX", t, true);
		}
	}
}
