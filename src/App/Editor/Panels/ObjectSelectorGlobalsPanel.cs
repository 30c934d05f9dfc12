/*
 * Edits the per-type scale kept in the ObjectSelector registry. The same values are mirrored onto
 * the GroupMembership component of the single selected entity, when there is one. LoadSelector
 * pushes the registry values onto that component and wires both spin controls to update the
 * registry item and the component. apply and ResetAndSave persist the registry.
 */
using App.Caching;
using App.Data;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.str;

namespace App.Editor.Panels
{
    public class ObjectSelectorGlobalsPanel : FoldablePanel
    {
        private static readonly Str _fileName = Str.create("Data/Windows/EditorObjectSelectorGlobalProperties");
        
        private NISpinControl _scaleXSpinControl;
        private NISpinControl _scaleYSpinControl;

        /// <summary>
        /// Set by LoadSelector and read by ResetScale, which therefore needs LoadSelector to have
        /// run first.
        /// </summary>
        private Str _type;
        
        protected override void onCreated()
        {
            componentName = "ObjectSelectorPanelGlobals";
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
            panel.loadFromFile(_fileName);
            addChild(panel);
            
            base.onCreated();
            
            _scaleXSpinControl = getChildByName<NISpinControl>("ScaleXSpin");
            _scaleYSpinControl = getChildByName<NISpinControl>("ScaleYSpin");
        }

        public void LoadSelector(Str type)
        {
            if (base.UpdateFolding()) return;
            // The component is captured at load time, so the delegates keep updating this instance
            // even if the selection later changes.
            GroupMembership osc = getSelectorComponent();
            _type = type;
            ObjectSelectorRegistryItem osri = ObjectSelector.getObjectSelectorRegistryItem(_type);
            if(osc != null)
            {
                // Registry values win on load and overwrite the component's current scale.
                osc.SetScaleX(osri.ScaleX);
                osc.SetScaleY(osri.ScaleY);
            } 
            _scaleXSpinControl.setValue(osri.ScaleX, false);
            // Both the registry item and the component are updated on each change, but nothing is
            // saved until apply.
            _scaleXSpinControl.setOnValueChangeDelegate(delegate(float value)
            {
                osri.ScaleX = value;
                if(osc != null) osc.SetScaleX(value);
            });
            _scaleYSpinControl.setValue(osri.ScaleY, false);
            _scaleYSpinControl.setOnValueChangeDelegate(delegate(float value)
            {
                osri.ScaleY = value;
                if(osc != null) osc.SetScaleY(value);
            });
        }

        private GroupMembership getSelectorComponent()
        {
            Entity entity = CheatController.GetKeyCheats().GetSingleSelected();
            if (entity != null)
            {
                return entity.GetComponentById<GroupMembership>(GroupMembership.TypeId);
            }
            return null;
        }

        public override void apply() => ObjectSelector.saveRegistry();

        /// <summary>
        /// The component goes back to scale 1 on both axes and the registry item for _type returns
        /// to its defaults.
        /// </summary>
        public void ResetScale()
        {
            GroupMembership osc = getSelectorComponent();
            if (osc != null)
            {
                osc.SetScaleX(1f);
                osc.SetScaleY(1f);
            }
            ObjectSelectorRegistryItem osri = ObjectSelector.getObjectSelectorRegistryItem(_type);
            osri.setDefault();
        }

        public void ResetAndSave()
        {
            ResetScale();
            ObjectSelector.saveRegistry();
        }
    }
}
