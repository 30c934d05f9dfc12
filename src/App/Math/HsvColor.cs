/*
 * Holds hue, saturation and value as plain floats, compared by value. == compares all three fields
 * exactly, Equals hands boxed HsvColor values to it, and the hash combines the same three fields
 * so equal colours hash alike.
 */
namespace App.Math
{
    public struct HsvColor
    {
        public float Hue;
        public float Saturation;
        public float Value;

        public HsvColor(float hue, float saturation, float value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }

        public static bool operator ==(HsvColor left, HsvColor right)
        {
            // The float comparison is exact, so 0.5f and 0.50001f count as different colours.
            return left.Hue == right.Hue && left.Saturation == right.Saturation && left.Value == right.Value;
        }

        public static bool operator !=(HsvColor left, HsvColor right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is HsvColor other && this == other;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(Hue, Saturation, Value);
        }
    }
}
