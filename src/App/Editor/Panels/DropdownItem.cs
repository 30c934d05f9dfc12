/*
 * A list-row panel that wraps three checkboxes and a text label. They are found by child name when
 * the row is created. The bool properties and getters pass straight through to those checkboxes.
 * SetItemText keeps the Str it was given alongside the label it shows.
 */
using ni.game.based.text;
using ni.game.based.ui;
using ni.utils.str;

namespace App.Editor.Panels
{
    public class DropdownItem : WeightedPanel
    {
        private NICheckbox _buttonItem;
        private NICheckbox _selectCheckbox;
        private NICheckbox _dropdownCheck;
        private TextObjectTMP _text;
        private Str _name;

        /// <summary>
        /// These lookups fill every field that the properties and getters use. Nothing else on the
        /// row works until they have run.
        /// </summary>
        protected override void onCreated()
        {
            _buttonItem = getChildByName<NICheckbox>("Item");
            _selectCheckbox = getChildByName<NICheckbox>("SelectCheckbox");
            _dropdownCheck = getChildByName<NICheckbox>("DropdownCheck");
            _text = getChildByName<TextObjectTMP>("ItemText");
        }

        public bool ItemChecked
        {
            get => _buttonItem.isChecked();
            set => _buttonItem.setChecked(value);
        }

        public bool SelectChecked
        {
            get => _selectCheckbox.isChecked();
            set => _selectCheckbox.setChecked(value);
        }

        public bool DropdownChecked
        {
            get => _dropdownCheck.isChecked();
            set => _dropdownCheck.setChecked(value);
        }

        public NICheckbox GetItemCheckbox() => _buttonItem;
        public NICheckbox GetSelectCheckbox() => _selectCheckbox;
        public NICheckbox GetDropdownCheckbox() => _dropdownCheck;

        /// <summary>
        /// The Str is stored as well as shown. GetItemText hands back this same value rather than
        /// reading the label back.
        /// </summary>
        public void SetItemText(Str name)
        {
            _name = name;
            _text.setText(_name.String, string.Empty);
        }

        public Str GetItemText() => _name;
    }
}
