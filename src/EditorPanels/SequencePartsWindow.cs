/*
 * Foldable panel that shows the selected part's name and type as two drop-down lists. Its layout
 * is loaded into a child panel before the base onCreated runs, and then both lists are found by
 * name. InitializeFromPart fills the lists from the editor's part names and from the PartTypeEnum
 * names, and preselects the given part's values. Picking a name selects that part in the editor,
 * and picking a type writes it to the editor.
 */
using AnimationEditor;
using App.Caching;
using App.Data;
using AppGlobals;
using EditorFactories;
using ni.animation.mesh;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;

namespace EditorPanels {
    public class SequencePartsWindow : FoldablePanel {
        private static readonly Str PanelPath = Str.create("Data/Windows/MeshAnimatorSequencePartsPanel");
        private MeshAnimatorEditor editor;
        private DropDownListMesh partsList;
        private DropDownListMesh partTypeList;

        private static readonly Str MainPartName = Str.create("Main");

        protected override void onCreated() {
            this.editor = CheatController.GetDebugCheats();
            this.componentName = "SequenceParts";
            this.panel = Globals.Windows.createAsControl<UIWindowBaseObject>(this.componentName);
            this.panel.loadFromFile(PanelPath);
            this.addChild(this.panel, default(UnityEngine.Vector3), false);
            base.onCreated();
            this.partsList = this.getChildByName<DropDownListMesh>("SequencePartsList");
            this.partsList.setOnSelectItemDelegate(this.OnPartSelected);
            this.partTypeList = this.getChildByName<DropDownListMesh>("SequencePartTypeList");
            this.partTypeList.setOnSelectItemDelegate(this.OnPartTypeSelected);
        }

        public override void OnFoldChanged(bool folded) {
            base.OnFoldChanged(folded);
            // While the panel is folded the parts list is read-only.
            this.partsList.setReadOnly(folded);
        }

        public bool InitializeFromPart(Entity part) {
            // When UpdateFolding returns true the lists are not refilled; the method returns true
            // either way.
            if (base.UpdateFolding()) {
                return true;
            }
            this.partsList.initialize(this.editor.GetPartNames());
            var nameBinding = part.GetComponentById<NameBinding>(NameBinding.TypeId);
            this.partsList.setSelectedItem(nameBinding.BoundName);
            this.partTypeList.initialize(System.Enum.GetNames(typeof(PartTypeEnum)));
            var meshAnimation = part.GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId);
            this.partTypeList.setSelectedItem(Str.create(meshAnimation.Animator.PartType.ToString()));
            return true;
        }

        private void OnPartSelected() {
            // The "Main" entry clears the selection instead of looking up a part by that name.
            if (this.partsList.getSelectedItem() == MainPartName)
                this.editor.ClearSelection(true);
            else
                this.editor.SelectPart(this.editor.GetPartByName(this.partsList.getSelectedItem()));
        }

        private void OnPartTypeSelected() {
            this.editor.SetPartType(this.partTypeList.getSelectedItem());
        }
    }
}
