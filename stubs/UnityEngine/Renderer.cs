// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material myMaterial;
		private bool myMaterialIsInstance;

		public bool enabled { get; set; } = true;

		// Like Unity, the first read of `material` after a shared one was set gives this renderer its own copy.
		public Material material
		{
			get
			{
				if (myMaterial != null && !myMaterialIsInstance)
				{
					myMaterial = new Material(myMaterial);
					myMaterialIsInstance = true;
				}
				return myMaterial;
			}
			set
			{
				myMaterial = value;
				myMaterialIsInstance = true;
			}
		}

		public Material sharedMaterial
		{
			get
			{
				return myMaterial;
			}
			set
			{
				myMaterial = value;
				myMaterialIsInstance = false;
			}
		}
	}
}
