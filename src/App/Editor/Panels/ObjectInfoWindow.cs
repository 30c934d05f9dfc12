/*
 * Shows information panels for the part currently selected in the editor. onCreated creates the
 * transform, sequence-parts and mesh-animator panels once, as hidden children. Reset then adds, in
 * that order, each panel that accepts the selected part. Fold, unfold and animator-update events
 * all trigger a full Reset. Dragging moves the window along X within the camera edges and stores
 * the position under the same key the layer window and the toolbar use.
 */
using ni.animation.mesh;
using ni.game.based.text;
using UnityEngine;
using ni.game.based.ui;
using Events;

namespace App.Editor.Panels {
	public class ObjectInfoWindow : global::EditorPanels.PanelStack {
		private global::AnimationEditor.MeshAnimatorEditor editor;
		private global::EditorPanels.SequencePartsWindow sequencePartsPanel;
		private global::EditorPanels.MeshAnimatorComponentPanel meshAnimatorPanel;
		private TransformDataPanel transformPanel;

		public ObjectInfoWindow() : base() {
		}

		protected override void onCreated() {
			base.onCreated();

			editor = global::EditorFactories.CheatController.GetDebugCheats();

			// The subpanels are created once and reused; Reset only decides which of them are
			// added, so their objects survive between resets.
			sequencePartsPanel = ni.game.based.BaseObject.createObject<global::EditorPanels.SequencePartsWindow>(null, true);
			addChild(sequencePartsPanel);
			sequencePartsPanel.setActive(false);

			meshAnimatorPanel = ni.game.based.BaseObject.createObject<global::EditorPanels.MeshAnimatorComponentPanel>(null, true);
			addChild(meshAnimatorPanel);
			meshAnimatorPanel.setActive(false);

			transformPanel = ni.game.based.BaseObject.createObject<TransformDataPanel>(null, true);
			addChild(transformPanel);
			transformPanel.setActive(false);

			var copyToClipboardButton = getChildByName<NIButton>("CopyToClipboardButton");
			if (copyToClipboardButton != null) {
				copyToClipboardButton.addListener(onCopyToClipboardButtonClicked);
			}

			var layersButton = getChildByName<NIButton>("LayersButton");
			if (layersButton != null) {
				layersButton.addListener(onLayersButtonClicked);
			}

			var sequencesButton = getChildByName<NIButton>("SequencesButton");
			if (sequencesButton != null) {
				sequencesButton.addListener(onSequencesButtonClicked);
			}

			listenEvents<ComponentFoldedEvent>(OnComponentFolded);
			listenEvents<ComponentUnfoldedEvent>(OnComponentUnfolded);
			listenEvents<MeshAnimatorUpdatedEvent>(OnAnimatorPartListChanged);
		}

		public override void ClearPanels() {
			base.ClearPanels();

			// Besides the base clearing, the title is emptied so the copy button finds no stale
			// name.
			setTextAsIs("TitleText", string.Empty);
		}

		public override void Reset() {
			base.Reset();

			// nextY is reset before any AddPanel call below.
			nextY = 4.3f;
			
			var tSelectedObject = global::EditorFactories.CheatController.GetDebugCheats().GetSelectedPart();
			MeshAnimator tMeshAnimator = null;
			if (tSelectedObject != null) {
				// The component is read without a null check, so a selected part is expected to
				// carry a MeshAnimation component.
				var tMAO = tSelectedObject.GetComponentById<global::App.Data.MeshAnimation>(global::App.Data.MeshAnimation.TypeId);
				tMeshAnimator = tMAO.Animator;
			}

			// Each panel is added only if its bind or init call returns true; the sequence-parts
			// and mesh-animator panels also need a non-null animator.
			if (tSelectedObject != null && transformPanel.BindEntity(tSelectedObject)) {
				AddPanel(transformPanel);
			}
			if (tMeshAnimator != null && sequencePartsPanel.InitializeFromPart(tSelectedObject)) {
				AddPanel(sequencePartsPanel);
			}
			if (tMeshAnimator != null && meshAnimatorPanel.SetMeshAnimator(tMeshAnimator)) {
				AddPanel(meshAnimatorPanel);
			}
			
			// Panels are folded when the editor has no composite root, the same rule the layer
			// window applies to its rows.
			SetAllFolded(!(editor.HasCompositeRoot()));
		}

		public void RebuildObjectsPanel() {
			if (transformPanel != null) {
				// Only the transform panel is refreshed here, by updating its folding; the other
				// panels are left as they are.
				transformPanel.UpdateFolding();
			}
		}
		protected override void onDrag(Vector3 startFirstPos, Vector3 currentFirstPos) {
			var t = global::AppGlobals.Globals.MainCamera().ScreenToWorldPoint(currentFirstPos).x;

			if (t > ni.camera.CameraUtils.getRightTopPoint().x) {
				t = ni.camera.CameraUtils.getRightTopPoint().x; 
			} else if (t < ni.camera.CameraUtils.getLeftTopPoint().x) {
				t = ni.camera.CameraUtils.getLeftTopPoint().x;
			}

			transform.position = global::App.Math.TransformUtils.WithX(transform.position, t);

			global::EditorFactories.EditorConfig.SetFloat("AdditionalWindowPositionX", t, true);
		}

		private void onCopyToClipboardButtonClicked(ni.game.based.ui.NIButtonBase obj) {
			var nameObject = getChildByName<TextObjectTMP>("TitleText");
			if (nameObject != null) {
				// Copies the current title text to the system clipboard; if the TitleText child is
				// missing, nothing happens.
				GUIUtility.systemCopyBuffer = nameObject.getText();
			}
		}
		private void onLayersButtonClicked(NIButtonBase obj) {
			// Switches the edited object to its Layers window type and shows its main panel.
			editor.GetEditedObject().SetCurrentWindowType(global::EditorFactories.ActionKind.Layers);
			editor.GetEditedObject().ShowMainPanel();
		}
		private void onSequencesButtonClicked(NIButtonBase obj) {
			// Toggles the sequence window between active and inactive.
			editor.GetEditedObject().GetSequenceWindow().setActive(!(editor.GetEditedObject().GetSequenceWindow().isActive()));
		}

		private void OnComponentFolded(ComponentFoldedEvent foldedEvent) {
			// A fold change can change which panels apply, so the whole panel list is rebuilt.
			Reset();
		}
		private void OnComponentUnfolded(ComponentUnfoldedEvent unfoldedEvent) {
			Reset();
		}
		private void OnAnimatorPartListChanged(MeshAnimatorUpdatedEvent updatedEvent) {
			Reset();
		}
	}
}
