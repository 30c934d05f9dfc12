namespace App.Math
{
    public struct HsvColor
    {
        public float A;
        public float a;
        public float B;

        public HsvColor(float hue, float saturation, float value)
        {
            A = hue;
            a = saturation;
            B = value;
        }

        public static bool operator ==(HsvColor left, HsvColor right)
        {
            return left.A == right.A && left.a == right.a && left.B == right.B;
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
            return System.HashCode.Combine(A, a, B);
        }
    }
}
