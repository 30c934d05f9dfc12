// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }

		public Matrix4x4 transform { get; set; }
	}
}
