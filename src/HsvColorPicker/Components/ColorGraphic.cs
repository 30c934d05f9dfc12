/*
 * Tints the required UI Graphic with the color from cqo.GetColor() each time OnColorChanged runs,
 * optionally flattened to gray.
 */
using UnityEngine;
using App.Math;
using ni.utils.color;

namespace HsvColorPicker.Components
{
    [AddComponentMenu("HsvColorPicker/Color Graphic")]
    [RequireComponent(typeof (UnityEngine.UI.Graphic))]
    public class ColorGraphic : ColorPickerListener
    {
        public bool Grayscale;
        private UnityEngine.UI.Graphic graphic;

        public override void Initialize()
        {
            this.graphic = this.GetComponent<UnityEngine.UI.Graphic>();
        }

        public override void OnColorChanged()
        {
            // The grayscale path keeps alpha and sets r, g and b to Unity's grayscale value.
            // Initialize must already have cached the graphic.
            this.graphic.color = !this.Grayscale ? cqo.GetColor() : cqo.GetColor().getGrayscaleColor();
        }
    }
}
