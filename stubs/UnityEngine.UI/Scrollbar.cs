// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			BottomToTop
		}

		public RectTransform handleRect { get; set; }

		public Direction direction { get; set; }

		public void SetDirection(Direction direction, bool includeRectLayouts)
		{
			// Unlike Unity, this stub ignores includeRectLayouts, so no layout is ever flipped.
			this.direction = direction;
		}
	}
}
