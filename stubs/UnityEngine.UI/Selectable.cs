// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public Graphic targetGraphic { get; set; }

		public Navigation navigation { get; set; }

		/// <summary>
		/// Colors are stored only; Unity tints targetGraphic with them.
		/// </summary>
		public ColorBlock colors { get; set; } = new ColorBlock
		{
			normalColor = Color.white,
			highlightedColor = Color.white,
			colorMultiplier = 1f
		};

		public Image image
		{
			get
			{
				return targetGraphic as Image;
			}
			set
			{
				targetGraphic = value;
			}
		}
	}
}
