/*
 * A foldable panel that moves several selected objects between animator categories at once.
 * UpdateFolding fills the dropdown from AnimatorRegistry. It shows the shared category when every
 * selected entity's animator name maps to the same one, and blanks the text otherwise. It then
 * binds a handler that writes the chosen category for each selected entity. apply saves the
 * registry, while ClearCategories removes the entries and saves immediately.
 */
using System.Collections.Generic;
using App.Data;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using ni.animation;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;

namespace App.Editor.Panels
{
    public class MultiSelectCategoryPanel : FoldablePanel
    {
        private static readonly Str _fileName = Str.create("Data/Windows/EditorMultipleSelectedObjectsGlobalPanel");
        
        private NIDropDownList _moveToCategoryDropDownList;

        protected override void onCreated()
        {
            componentName = "MultipleSelectedPanel";
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
            panel.loadFromFile(_fileName);

            addChild(panel);
            base.onCreated();

            _moveToCategoryDropDownList = getChildByName<NIDropDownList>("MoveToCategoryDropDownList");
        }

        public new void UpdateFolding()
        {
            if (base.UpdateFolding()) return;
            
            _moveToCategoryDropDownList.initialize(AnimatorRegistry.getCategories());

            // The selection must be non-empty and every entity must carry a MeshAnimation with an
            // Animator, because objects[0] and each element are dereferenced without checks.
            List<Events.Entity> objects = CheatController.GetKeyCheats().GetSelectedEntities();
            string category = AnimatorRegistry.getCategory(objects[0].GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator.getName());
            bool allTheSame = true;
            // The loop starts at 0, so the first entity is compared with itself. The string !=
            // compares text. One mismatch is enough to leave the dropdown blank.
            for (int i = 0; i < objects.Count; i++) if (category != AnimatorRegistry.getCategory(objects[i].GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator.getName())) { allTheSame = false; break; }
            if(allTheSame) _moveToCategoryDropDownList.setSelectedItem(Str.create(category));
            else _moveToCategoryDropDownList.setDropdownText(string.Empty);
            // The delegate captures this list, so later selection changes are not seen until
            // UpdateFolding runs again.
            _moveToCategoryDropDownList.setOnSelectItemDelegate(delegate { onSelectCategoryEvent(objects); });
        }

        public override void apply()
        {
            AnimatorRegistry.saveRegistry();
        }

        /// <summary>
        /// Only registry state changes here; apply performs the save.
        /// </summary>
        private void onSelectCategoryEvent(List<Events.Entity> objects)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                AnimatorRegistry.setObjectCategoryToRegistry(objects[i].GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator.getName().String, _moveToCategoryDropDownList.getSelectedItem().String);
            }
        }

        public void ClearCategories()
        {
            List<Events.Entity> objects = CheatController.GetKeyCheats().GetSelectedEntities();
            for (int i = 0; i < objects.Count; i++)
            {
                AnimatorRegistry.removeObjectCategoryFromRegistry(objects[i].GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator.getName().String);
            }
            AnimatorRegistry.saveRegistry();
        }
    }
}
