/*
 * Shows one channel read from cqo in the required UI Text, as a whole number scaled into
 * MinValue..MaxValue.
 */
using UnityEngine;
using App.Math;

namespace HsvColorPicker.Components
{
    [AddComponentMenu("HsvColorPicker/Color Label")]
    [RequireComponent(typeof (UnityEngine.UI.Text))]
    public class ColorLabel : ColorPickerListener
    {
        public OptionKind Channel;
        public string prefix = string.Empty;
        public float MinValue;
        public float MaxValue = 255f;
        private UnityEngine.UI.Text label;

        public override void Initialize()
        {
            this.label = GetComponent<UnityEngine.UI.Text>();
        }

        public override void OnColorChanged()
        {
            // The channel is mapped linearly and then floored. For example, 0.5 with MinValue 0
            // and MaxValue 255 gives 127.5, shown as prefix plus 127.
            float time = this.MinValue + cqo.GetChannel(Channel) * (MaxValue - MinValue);
            this.label.text = prefix + Mathf.FloorToInt(time);
        }
    }
}
