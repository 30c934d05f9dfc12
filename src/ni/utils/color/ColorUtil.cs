/*
 * Color helpers. They pack a Color into a 32-bit ARGB int and back, make a gray copy that keeps
 * alpha, and convert between RGB and HSL, with hue in degrees and saturation and lightness in
 * 0..1.
 */
using UnityEngine;

namespace ni.utils.color
{
    public static class ColorUtil
    {
        public static int toInt(Color color)
        {
            // The implicit conversion to Color32 turns each channel into a byte before packing.
            Color32 color32 = color;
            int value = 0;

            // Alpha takes the top byte, so any alpha of 128 or more sets the sign bit and the int
            // comes out negative. fromInt handles this with its masks.
            value |= color32.a << 24;
            value |= color32.r << 16;
            value |= color32.g << 8;
            value |= color32.b;

            return value;
        }

        public static Color fromInt(int color)
        {
            // The mask after the shift matters because >> on a negative int fills with sign bits.
            // For alpha 255, color >> 24 is -1, and & 0xff restores 255.
            byte a = (byte) ((color >> 24) & 0xff);
            byte r = (byte) ((color >> 16) & 0xff);
            byte g = (byte) ((color >> 8) & 0xff);
            byte b = (byte) (color & 0xff);

            return new Color32(r, g, b, a);
        }

        public static Color getGrayscaleColor(this Color color)
        {
            float grayValue = color.grayscale;
            return new Color(grayValue, grayValue, grayValue, color.a);
        }

        //-- converts a rgb color to hsl values
        public static Vector3 rgb2hsl(Color color)
        {
            float h = 0f;
            float s = 0f;
            float l = 0f;
            float r = color.r;
            float g = color.g;
            float b = color.b;

            float cMax = Mathf.Max(r, Mathf.Max(g, b));
            float cMin = Mathf.Min(r, Mathf.Min(g, b));

            // Gray has no defined hue and is given 0.
            if (cMax == cMin)
            {
                h = 0;
            }
            else if (cMax == r && (g >= b))
            {
                h = 60 * (g - b) / (cMax - cMin);
            }
            else if (cMax == r && g < b)
            {
                // Red is the maximum and blue exceeds green, so the raw angle is negative and 360
                // is added. For example, (1, 0, 0.5) gives -30 + 360 = 330. When red ties for the
                // maximum, a red branch wins.
                h = 60 * (g - b) / (cMax - cMin) + 360;
            }
            else if (cMax == g)
            {
                h = 60 * (b - r) / (cMax - cMin) + 120;
            }
            else if (cMax == b)
            {
                h = 60 * (r - g) / (cMax - cMin) + 240;
            }

            l = (cMax + cMin) / 2;

            // Up to half lightness the lower formula applies, and above it the upper one. Pure red
            // (1, 0, 0) has lightness 0.5 and saturation 1/1 = 1.
            if ((l == 0) || (cMax == cMin))
            {
                s = 0;
            }
            else if ((0 < l) && (l <= 0.5f))
            {
                s = (cMax - cMin) / (cMax + cMin);
            }
            else if (l > 0.5f)
            {
                s = (cMax - cMin) / (2 - (cMax + cMin));
            }

            return new Vector3(h, s, l);
        }



        //-- converts an hsl color to rgb values
        public static Color hsl2rgb(float hue, float saturation, float light)
        {
            int r;
            int g;
            int b;

            // With no saturation, every channel equals the lightness, rounded to the nearest
            // 0..255 step.
            if (saturation == 0)
            {
                r = (int) Mathf.Round(light * 255f);
                g = (int) Mathf.Round(light * 255f);
                b = (int) Mathf.Round(light * 255f);
            }
            else
            {
                var t1 = light < 0.5 ? light * (1 + saturation) : (light + saturation) - (light * saturation);
                var t2 = 2 * light - t1;
                // Hue is taken in degrees and scaled to 0..1. Red samples it a third ahead, green
                // at the hue itself, and blue a third behind.
                var h = hue / 360;
                var tr = h + (1.0f / 3.0f);
                var tg = h;
                var tb = h - (1.0f / 3.0f);

                float[] trgb = new float[3];

                trgb[0] = tr;
                trgb[1] = tg;
                trgb[2] = tb;

                for (int i = 0; i < 3; i++)
                {
                    // For hues in 0..360, one wrap pass brings each offset back into 0..1.
                    if (trgb[i] < 0) trgb[i] += 1.0f;
                    if (trgb[i] > 1) trgb[i] -= 1.0f;

                    // Each channel follows a piecewise ramp. For hue 0, saturation 1 and lightness
                    // 0.5, t1 = 1 and t2 = 0. Red at 1/3 lands on the t1 plateau, green at 0 gives
                    // 0, and blue wraps to 2/3 and falls to t2, so the result is (1, 0, 0).
                    if ((trgb[i] * 6) < 1)
                        trgb[i] = t2 + (t1 - t2) * 6.0f * trgb[i];
                    else if ((trgb[i] * 2.0f) < 1)
                        trgb[i] = t1;
                    else if ((trgb[i] * 3.0f) < 2)
                        trgb[i] = (t2 + (t1 - t2) * ((2.0f / 3.0f) - trgb[i]) * 6.0f);
                    else
                        trgb[i] = t2;
                }

                // This truncates, unlike the rounding in the gray branch, so each channel snaps
                // down to a multiple of 1/255.
                r = (int) (trgb[0] * 255.0f);
                g = (int) (trgb[1] * 255.0f);
                b = (int) (trgb[2] * 255.0f);
            }

            // The three-argument Color constructor leaves alpha at 1.
            return new Color(r / 255f, g / 255f, b / 255f);
        }
    }
}
