/*
 * Edits the name binding of the single selected entity. LoadName fills one input field from
 * BoundName and the other from PendingName. Edits to the first field go through SetEntityName and
 * then hide the properties window. Edits to the second set PendingName directly. Both handlers
 * trim the text and act on the current single selection.
 */
using App.Data;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;

namespace App.Editor.Panels
{
    public class NameComponentPanel : FoldablePanel
    {
        private static readonly Str _fileName = Str.create("Data/Windows/EditorNameComponentPanel");
        
        private InputFieldObject _inputFieldObject;
        private InputFieldObject _localeInputFieldObject;

        protected override void onCreated()
        {
            componentName = "NameComponent";
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
            panel.loadFromFile(_fileName);

            addChild(panel);
            
            base.onCreated();
   
            _inputFieldObject = getChildByName<InputFieldObject>("NameInputField");
            _inputFieldObject.setOnValueChangedDelegate(OnNameChanged);
            _localeInputFieldObject = getChildByName<InputFieldObject>("NameLocaleInputField");
            _localeInputFieldObject.setOnValueChangedDelegate(OnLocaleNameChanged);
        }

        /// <summary>
        /// Returns true when the base fold check returns true or when the fields were filled. It
        /// returns false only when the entity has no NameBinding.
        /// </summary>
        public bool LoadName(App.Caching.Entity object_)
        {
            if (base.UpdateFolding()) return true;

            NameBinding nc = object_.GetComponentById<NameBinding>(NameBinding.TypeId);
            if (nc != null)
            {
                _inputFieldObject.setText(nc.BoundName.String);
                _localeInputFieldObject.setText(nc.PendingName.String);
                return true;
            }

            return false;
        }
        
        private void OnNameChanged()
        {
            // The handlers look up the current single selection rather than the entity passed to
            // LoadName.
            Events.Entity object_ = CheatController.GetKeyCheats().GetSingleSelected();
            if(object_ != null)
            {
                NameBinding nc = object_.GetComponentById<NameBinding>(NameBinding.TypeId);
                if(nc != null)
                {
                    // Surrounding whitespace is dropped, so "  Door " is stored as "Door".
                    nc.SetEntityName(object_, Str.create(_inputFieldObject.getText().Trim()));
                }
            }
            // The properties window is hidden even when nothing is selected or the entity has no
            // NameBinding.
            CheatController.GetKeyCheats().editorWindow.HidePropertiesWindowIfOpen();
        }

        private void OnLocaleNameChanged()
        {
            App.Caching.Entity object_ = CheatController.GetKeyCheats().GetSingleSelected();
            if(object_ != null)
            {
                NameBinding nc = object_.GetComponentById<NameBinding>(NameBinding.TypeId);
                if(nc != null)
                {
                    nc.PendingName = Str.create(_localeInputFieldObject.getText().Trim());
                }
            }
        }
    }
}
