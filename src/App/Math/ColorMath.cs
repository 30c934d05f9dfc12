/*
 * Converts between RGB and HSV, with the hue given as a fraction of a full turn and brought back
 * into the 0 to 1 range by WrapHue.
 */
using UnityEngine;

namespace App.Math
{
    public static class ColorMath
    {
        public static float Clamp01(float value)
        {
            return Mathf.Clamp01(value);
        }

        public static float WrapHue(float hue)
        {
            // Keeps the fractional part, also for negative values: -0.25 gives 0.75 and 1.0 gives
            // 0.
            return hue - Mathf.Floor(hue);
        }

        public static HsvColor RgbToHsv(float red, float green, float blue)
        {
            float max = Mathf.Max(red, Mathf.Max(green, blue));
            float delta = max - Mathf.Min(red, Mathf.Min(green, blue));
            float hue = 0f;
            if (delta > 0f)
            {
                // Hue is found in sixths from the largest channel. For (1, 0, 0.5) red is the
                // largest, (0 - 0.5) / 1 = -0.5, and dividing by 6 and wrapping gives about 0.917.
                if (max == red)
                {
                    hue = (green - blue) / delta;
                }
                else if (max == green)
                {
                    hue = 2f + (blue - red) / delta;
                }
                else
                {
                    hue = 4f + (red - green) / delta;
                }
                hue = WrapHue(hue / 6f);
            }
            return new HsvColor(hue, max > 0f ? delta / max : 0f, max);
        }

        public static Color HsvToRgb(float hue, float saturation, float value, float alpha)
        {
            float sector = WrapHue(hue) * 6f;
            int index = Mathf.FloorToInt(sector);
            float fraction = sector - index;
            float p = value * (1f - saturation);
            float q = value * (1f - saturation * fraction);
            float t = value * (1f - saturation * (1f - fraction));
            // The sixth of the wheel picks the channel order. Hue 1/12 gives sector 0.5, index 0
            // and fraction 0.5, so with saturation and value 1 the result is (1, 0.5, 0).
            switch (index)
            {
                case 0: return new Color(value, t, p, alpha);
                case 1: return new Color(q, value, p, alpha);
                case 2: return new Color(p, value, t, alpha);
                case 3: return new Color(p, q, value, alpha);
                case 4: return new Color(t, p, value, alpha);
                default: return new Color(value, p, q, alpha);
            }
        }
    }
}
