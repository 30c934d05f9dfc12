/*
 * Edits the selected dot's type and z position in a foldable panel whose controls come from a
 * layout file. ShowDot fills the type dropdown, text field and z spin from a dot. Afterwards, each
 * control's change handler writes to whichever dot is selected at that moment. Type changes
 * rebuild the spots of the single selected entity and select the dot's spot again. Picking from
 * the dropdown while the text field holds a type not in the known list asks for confirmation
 * first.
 */
using System.Collections.Generic;
using App.Collections;
using App.Data;
using App.Math;
using AppGlobals;
using EditorFactories;
using ni.animation.mesh;
using ni.game.based.ui;
using ni.game.spots;
using ni.ui;
using ni.utils.str;

#pragma warning disable IDE1006

namespace EditorPanels
{
    /// <summary>
    /// Properties panel for selected local (decorational dot)
    /// </summary>
    public class DotPropertiesWindow : FoldablePanel
    {
        #region fields

        /// <summary>
        /// Window layout file
        /// </summary>
        private static readonly Str propertiesPath = Str.create("Data/windows/EditorLocalDotsProperties");

        /// <summary>
        /// Input(text) field for local dot type
        /// </summary>
        private InputFieldObject dotInputField;

        /// <summary>
        /// List of local dot types
        /// </summary>
        private NIDropDownList dotsDataList;

        /// <summary>
        /// Z position spin widget
        /// </summary>
        private NISpinControl positionZSpin;

        #endregion

        public DotPropertiesWindow() { }

        protected override void onCreated()
        {
            // The layout is loaded and attached before the named controls are looked up, since
            // those controls come from that layout.
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>("EditorLocalDotsProperties");
            panel.loadFromFile(propertiesPath);
            addChild(panel);

            positionZSpin = getChildByName<NISpinControl>("PositionZSpin");
            positionZSpin.setOnValueChangeDelegate(OnPositionZChanged);

            dotInputField = getChildByName<InputFieldObject>("DotInputField");
            dotInputField.setOnValueChangedDelegate(delegate () { OnDotTextChanged(); });

            dotsDataList = getChildByName<NIDropDownList>("DotsDataList");
            dotsDataList.setOnSelectItemDelegate(delegate () { OnDotTypeSelected(); });
        }

        /// <summary>
        /// Z position spin widget OnChange method
        /// </summary>
        /// <param name="value">New Z value</param>
        private static void OnPositionZChanged(float value)
        {
            Dot localDot = CheatController.GetKeyCheats().selectedDot;
            // Only the z component of the position is replaced; with no selected dot the change is
            // ignored.
            if (localDot != null) localDot.myPosition = TransformUtils.WithZ(localDot.myPosition, value);
        }

        public void ShowDot(Dot dot)
        {
            // The dropdown is refilled with the known dot types on every call, then the dot's type
            // is selected and copied into the text field.
            dotsDataList.initialize(DotRegistry.GetKnownDotTypes());
            dotsDataList.setSelectedItem(dot.myData);
            dotInputField.setText(dot.myData.String);
            positionZSpin.setValue(dot.myPosition.z);
        }

        private void OnDotTextChanged() //Text field changed
        {
            Dot dot = CheatController.GetKeyCheats().selectedDot;
            if (dot != null)
            {
                // Any typed text becomes the dot's type, even one outside the known list, and the
                // spots are rebuilt before the dot's spot is selected again.
                dot.myData = Str.create(dotInputField.getText());
                SpotHelper.RebuildSpots(CheatController.GetKeyCheats().GetSingleSelected(), CheatController.GetKeyCheats());
                CheatController.GetKeyCheats().SelectDotSpot(dot);
            }
        }

        private void OnDotTypeSelected() //dots-dropdownlist Changed - confirm before replacing an unknown dot type
        {
            // Example: text "custom" that is not a known type opens the confirmation window; empty
            // text or a known type applies the dropdown choice at once.
            if (!string.IsNullOrEmpty(dotInputField.getText()) && !DotRegistry.GetKnownDotTypes().Contains(Str.create(dotInputField.getText())))
            {
                ConfirmationWindowMesh window = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System);

                window.setFirstText("%REPLACE_DOT_TYPE?%");
                window.setActionButtonText("%YES_BTN%");
                window.setCancelButtonText("%NO_BTN%");
                window.setActionDelegate(delegate () {
                    // The selected dot is read again when the action is confirmed, so the choice
                    // goes to whichever dot is selected then; the window is destroyed even when no
                    // dot is selected.
                    Dot dot = CheatController.GetKeyCheats().selectedDot;

                    if (dot != null)
                    {
                        dot.myData = dotsDataList.getSelectedItem();
                        dotInputField.setText(dotsDataList.getSelectedItem().String);
                        SpotHelper.RebuildSpots(CheatController.GetKeyCheats().GetSingleSelected(), CheatController.GetKeyCheats());
                        CheatController.GetKeyCheats().SelectDotSpot(dot);
                    }

                    window.destroy();
                });
            }
            else
            {
                Dot dot = CheatController.GetKeyCheats().selectedDot;

                if (dot != null)
                {
                    dot.myData = dotsDataList.getSelectedItem();
                    dotInputField.setText(dotsDataList.getSelectedItem().String);
                    SpotHelper.RebuildSpots(CheatController.GetKeyCheats().GetSingleSelected(), CheatController.GetKeyCheats());
                    CheatController.GetKeyCheats().SelectDotSpot(dot);
                }
            }
        }
    }
}
