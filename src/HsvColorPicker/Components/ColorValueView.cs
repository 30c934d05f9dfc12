/*
 * Shows the picker's colour as text in an InputField and sends complete typed colours back to the
 * picker. mySilent guards both directions so that a change from one side doesn't echo back.
 */
using UnityEngine;
using UnityEngine.UI;
using App.Math;
using ni.serialization;

namespace HsvColorPicker.Components
{
    [AddComponentMenu("HsvColorPicker/Color Value View")]
    [RequireComponent(typeof (InputField))]
    public class ColorValueView : ColorPickerListener
    {
        private InputField myField;
        private bool mySilent;

        public override void Initialize()
        {
            this.myField = GetComponent<InputField>();
            this.myField.onValueChanged.AddListener(this.onTextChanged);
        }

        public override void OnColorChanged()
        {
            if (this.mySilent) return;
            // This is skipped while onTextChanged is pushing a colour into the picker, so the
            // field isn't rewritten under the user.
            setTextWithoutNotification(SerializerHelper.stringFromColor(cqo.GetColor()));
        }

        public void setTextWithoutNotification(string text)
        {
            // Setting text fires onValueChanged, which is why the flag is raised around the
            // assignment.
            this.mySilent = true;
            this.myField.text = text;
            this.mySilent = false;
        }

        private void onTextChanged(string text)
        {
            if (this.mySilent || cqo == null) return;
            // Only a whole colour (#RRGGBB or #RRGGBBAA) reaches the picker, not each key while typing.
            int digits = text.Trim().TrimStart('#').Length;
            // For " #a1b2c3 " trimming leaves 6 characters and the colour is parsed; "#a1b" leaves
            // 3 and is ignored.
            if (digits != 6 && digits != 8) return;
            this.mySilent = true;
            cqo.SetColor(SerializerHelper.colorFromString(text));
            this.mySilent = false;
        }
    }
}
