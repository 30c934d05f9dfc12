/*
 * Holds one color in both RGB and HSV form and keeps the two in step. Each setter normalizes its
 * input and returns early when the stored channel already equals it. Otherwise it writes the
 * channel and runs UpdateFromRgb or UpdateFromHsv, which rebuild CurrentColor, CurrentHsv and the
 * other model's fields before invoking the changed listeners. Alpha belongs to neither model and
 * is copied into CurrentColor on every rebuild. SetChannel and GetChannel route an OptionKind to
 * the matching setter or getter, so UI components can address channels generically.
 */
using System;
using UnityEngine;

namespace App.Math
{
    [AddComponentMenu("HsvColorPicker/Color Picker")]
    public class ColorPicker : MonoBehaviour
    {
        /// <summary>
        /// AddChangedListener builds up this multicast delegate. It is null until the first
        /// listener is added, hence the ?.Invoke in the update methods.
        /// </summary>
        private ChangedHandler changed;
        /// <summary>
        /// These public fields can be written directly, but such writes skip UpdateFromRgb and
        /// UpdateFromHsv, so CurrentColor, CurrentHsv and the listeners stay stale until a setter
        /// runs.
        /// </summary>
        public Color CurrentColor;
        public HsvColor CurrentHsv;
        public float Hue;
        public float Saturation;
        public float Value;
        public float Red;
        public float Green;
        public float Blue;
        /// <summary>
        /// Starts opaque. SetColor and SetAlpha are the only methods that change it, and both
        /// rebuild methods carry it into CurrentColor.
        /// </summary>
        private float alpha = 1f;

        public void AddChangedListener(ChangedHandler handler)
        {
            changed += handler;
        }

        public void RemoveChangedListener(ChangedHandler handler)
        {
            changed -= handler;
        }

        public Color GetColor()
        {
            return CurrentColor;
        }

        public void SetColor(Color color)
        {
            // The comparison covers the whole color, alpha included, so setting the color it
            // already holds fires no change event.
            if (CurrentColor == color) return;
            Red = color.r;
            Green = color.g;
            Blue = color.b;
            this.alpha = color.a;
            UpdateFromRgb();
        }

        public HsvColor GetHsv()
        {
            return CurrentHsv;
        }

        public void SetHsv(HsvColor hsv)
        {
            // Unlike the single-channel setters, this takes the HSV components as given, with no
            // clamping or wrapping.
            if (CurrentHsv == hsv) return;
            Hue = hsv.Hue;
            Saturation = hsv.Saturation;
            Value = hsv.Value;
            UpdateFromHsv();
        }

        public float GetRed()
        {
            return Red;
        }

        public void SetRed(float value)
        {
            // Clamping comes before the equality check, so an out-of-range value whose clamped
            // result equals Red is a no-op.
            value = ColorMath.Clamp01(value);
            if (Red == value) return;
            Red = value;
            UpdateFromRgb();
        }

        public float GetGreen()
        {
            return Green;
        }

        public void SetGreen(float value)
        {
            value = ColorMath.Clamp01(value);
            if (Green == value) return;
            Green = value;
            UpdateFromRgb();
        }

        public float GetBlue()
        {
            return Blue;
        }

        public void SetBlue(float value)
        {
            value = ColorMath.Clamp01(value);
            if (Blue == value) return;
            Blue = value;
            UpdateFromRgb();
        }

        public float GetAlpha()
        {
            return alpha;
        }

        public void SetAlpha(float value)
        {
            value = ColorMath.Clamp01(value);
            if (alpha == value) return;
            alpha = value;
            // Alpha plays no part in the RGB or HSV math, but rebuilding from RGB is what copies
            // the new alpha into CurrentColor and notifies the listeners.
            UpdateFromRgb();
        }

        public float GetHue()
        {
            return Hue;
        }

        public void SetHue(float value)
        {
            value = ColorMath.WrapHue(value);
            if (Hue == value) return;
            Hue = value;
            UpdateFromHsv();
        }

        public float GetSaturation()
        {
            return Saturation;
        }

        public void SetSaturation(float value)
        {
            value = ColorMath.Clamp01(value);
            if (Saturation == value) return;
            Saturation = value;
            UpdateFromHsv();
        }

        public float GetValue()
        {
            return Value;
        }

        public void SetValue(float value)
        {
            value = ColorMath.Clamp01(value);
            if (Value == value) return;
            Value = value;
            UpdateFromHsv();
        }

        /// <summary>
        /// The RGB fields are the source here, and the HSV fields are overwritten with whatever
        /// RgbToHsv returns, replacing any HSV values set earlier.
        /// </summary>
        private void UpdateFromRgb()
        {
            CurrentColor = new Color(Red, Green, Blue, this.alpha);
            CurrentHsv = ColorMath.RgbToHsv(Red, Green, Blue);
            Hue = CurrentHsv.Hue;
            Saturation = CurrentHsv.Saturation;
            Value = CurrentHsv.Value;
            this.changed?.Invoke();
        }

        private void UpdateFromHsv()
        {
            // HsvToRgb is passed alpha 1, and the next line writes the stored alpha over it, so
            // the conversion never decides alpha.
            CurrentColor = ColorMath.HsvToRgb(Hue, Saturation, Value, 1f);
            CurrentColor.a = this.alpha;
            // CurrentHsv is built from the fields rather than from the converted color, so the
            // caller's HSV values are kept exactly as set.
            CurrentHsv = new HsvColor(Hue, Saturation, Value);
            Red = CurrentColor.r;
            Green = CurrentColor.g;
            Blue = CurrentColor.b;
            this.changed?.Invoke();
        }

        public void SetChannel(OptionKind kind, float value)
        {
            switch (kind)
            {
                case OptionKind.Red:
                    SetRed(value);
                    break;
                case OptionKind.Green:
                    SetGreen(value);
                    break;
                case OptionKind.Blue:
                    SetBlue(value);
                    break;
                case OptionKind.Alpha:
                    SetAlpha(value);
                    break;
                case OptionKind.Hue:
                    SetHue(value);
                    break;
                case OptionKind.Saturation:
                    SetSaturation(value);
                    break;
                case OptionKind.Value:
                    SetValue(value);
                    break;
                default:
                    // An OptionKind without a case throws, both here and in GetChannel, instead of
                    // being ignored.
                    throw new ArgumentOutOfRangeException(nameof(kind));
            }
        }

        public float GetChannel(OptionKind kind)
        {
            switch (kind)
            {
                case OptionKind.Red:
                    return GetRed();
                case OptionKind.Green:
                    return GetGreen();
                case OptionKind.Blue:
                    return GetBlue();
                case OptionKind.Alpha:
                    return GetAlpha();
                case OptionKind.Hue:
                    return GetHue();
                case OptionKind.Saturation:
                    return GetSaturation();
                case OptionKind.Value:
                    return GetValue();
                default:
                    throw new ArgumentOutOfRangeException(nameof(kind));
            }
        }

        public delegate void ChangedHandler();
    }
}
