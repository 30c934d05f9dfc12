// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	/// <summary>
	/// Only stores the keys; Unity's Gradient also returns and evaluates them.
	/// </summary>
	public class Gradient
	{
		private GradientColorKey[] myColorKeys = new GradientColorKey[0];
		private GradientAlphaKey[] myAlphaKeys = new GradientAlphaKey[0];

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			myColorKeys = colorKeys;
			myAlphaKeys = alphaKeys;
		}
	}
}
