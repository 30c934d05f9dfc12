// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }

		public int height { get; protected set; }
	}
}
