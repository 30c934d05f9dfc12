// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh myMesh;

		/// <summary>
		/// The same mesh as sharedMesh, while Unity's mesh gives an instance copy.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				return myMesh;
			}
			set
			{
				myMesh = value;
			}
		}

		public Mesh sharedMesh
		{
			get
			{
				return myMesh;
			}
			set
			{
				myMesh = value;
			}
		}
	}
}
