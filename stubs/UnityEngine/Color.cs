// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}

		public static Color white
		{
			get { return new Color(1f, 1f, 1f, 1f); }
		}

		public static Color black
		{
			get { return new Color(0f, 0f, 0f, 1f); }
		}

		public static Color gray
		{
			get { return new Color(0.5f, 0.5f, 0.5f, 1f); }
		}

		public static Color red
		{
			get { return new Color(1f, 0f, 0f, 1f); }
		}

		public static Color green
		{
			get { return new Color(0f, 1f, 0f, 1f); }
		}

		public static Color blue
		{
			get { return new Color(0f, 0f, 1f, 1f); }
		}

		public static Color yellow
		{
			get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); }
		}

		public static Color cyan
		{
			get { return new Color(0f, 1f, 1f, 1f); }
		}

		public static Color magenta
		{
			get { return new Color(1f, 0f, 1f, 1f); }
		}

		public float grayscale
		{
			get { return 0.299f * r + 0.587f * g + 0.114f * b; }
		}

		public static Color operator /(Color c, float d)
		{
			return new Color(c.r / d, c.g / d, c.b / d, c.a / d);
		}

		public static bool operator ==(Color lhs, Color rhs)
		{
			float dr = lhs.r - rhs.r;
			float dg = lhs.g - rhs.g;
			float db = lhs.b - rhs.b;
			float da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 1e-10f;
		}

		public static bool operator !=(Color lhs, Color rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			return other is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(r, g, b, a);
		}
	}
}
