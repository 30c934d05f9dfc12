// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class Sprite : Object
	{
		internal Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			this.texture = texture;
			this.rect = rect;
			this.pivot = pivot;
			this.pixelsPerUnit = pixelsPerUnit;
		}

		public Texture2D texture { get; }

		public Rect rect { get; }

		internal Vector2 pivot { get; }

		public float pixelsPerUnit { get; }

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
