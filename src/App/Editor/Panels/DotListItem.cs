/*
 * Holds one row of a dot list: a checkbox, up and down buttons, a text label and the name it
 * shows. The row only keeps state; callers read the checkbox state, fetch the controls to attach
 * their own behavior, and set or read the item name.
 */
using ni.game.based.ui;
using ni.game.based.text;
using ni.utils.str;

#pragma warning disable IDE1006

namespace App.Editor.Panels
{
    public class DotListItem : WeightedPanel
    {
        #region fields

        /// <summary>
        /// Checkbox button to show/hide layer
        /// </summary>
        private NICheckbox itemCheckbox;

        /// <summary>
        /// Button for moving layer up
        /// </summary>
        private NIButton upButton;

        /// <summary>
        /// Button for moving layer down
        /// </summary>
        private NIButton downButton;

        /// <summary>
        /// Text object
        /// </summary>
        private TextObjectTMP itemText;

        /// <summary>
        /// Item name
        /// </summary>
        private Str itemName;

        #endregion

        public DotListItem() { }

        protected override void onCreated()
        {
            itemCheckbox = getChildByName<NICheckbox>("Item");
            upButton = getChildByName<NIButton>("ButtonUp");
            downButton = getChildByName<NIButton>("ButtonDown");
            itemText = getChildByName<TextObjectTMP>("ItemText");
        }

        public bool GetChildren()
        {
            return itemCheckbox.isChecked();
        }

        public void SetChecked(bool value)
        {
            itemCheckbox.setChecked(value);
        }

        public NICheckbox ComputeTotalWeight()
        {
            return itemCheckbox;
        }

        public NIButton GetWeight()
        {
            return upButton;
        }

        public NIButton GetMoveDownButton()
        {
            return downButton;
        }

        public void SetItemName(Str text)
        {
            // The name is kept as the Str given so GetItemName returns the same value the label
            // was built from.
            itemName = text;
            itemText.setText(itemName.String, string.Empty);
        }

        public Str GetItemName()
        {
            return itemName;
        }

        public void SetInteractable(bool value)
        {
            // Enables all three controls when value is false and disables them when it is true.
            itemCheckbox.setEnabled(!value);
            downButton.setEnabled(!value);
            upButton.setEnabled(!value);
        }
    }
}
