// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		private Vector2 myAnchoredPosition = new Vector2(0f, 0f);
		private float myLocalZ;

		internal RectTransform()
		{
		}

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		// The pivot's place from the point of the anchors' rectangle that lies at the pivot's ratio.
		public Vector2 anchoredPosition
		{
			get { return myAnchoredPosition; }
			set { myAnchoredPosition = value; }
		}

		public Vector2 offsetMin
		{
			get { return new Vector2(myAnchoredPosition.x - sizeDelta.x * pivot.x, myAnchoredPosition.y - sizeDelta.y * pivot.y); }
			set
			{
				Vector2 change = value - offsetMin;
				sizeDelta = sizeDelta - change;
				myAnchoredPosition = new Vector2(myAnchoredPosition.x + change.x * (1f - pivot.x), myAnchoredPosition.y + change.y * (1f - pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { return new Vector2(myAnchoredPosition.x + sizeDelta.x * (1f - pivot.x), myAnchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
			set
			{
				Vector2 change = value - offsetMax;
				sizeDelta = sizeDelta + change;
				myAnchoredPosition = new Vector2(myAnchoredPosition.x + change.x * pivot.x, myAnchoredPosition.y + change.y * pivot.y);
			}
		}

		public Rect rect
		{
			get
			{
				Rect parentRect = ParentRect();
				float width = parentRect.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
				float height = parentRect.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * width, -pivot.y * height, width, height);
			}
		}

		internal override Vector3 LocalPositionValue
		{
			get
			{
				Vector2 reference = AnchorReference();
				return new Vector3(reference.x + myAnchoredPosition.x, reference.y + myAnchoredPosition.y, myLocalZ);
			}
			set
			{
				Vector2 reference = AnchorReference();
				myAnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
				myLocalZ = value.z;
			}
		}

		internal override void CopyLocalFrom(Transform source)
		{
			if (source is RectTransform rectSource)
			{
				anchorMin = rectSource.anchorMin;
				anchorMax = rectSource.anchorMax;
				pivot = rectSource.pivot;
				sizeDelta = rectSource.sizeDelta;
			}
			base.CopyLocalFrom(source);
		}

		// Under a parent that is no RectTransform, the anchors sit at the parent's origin.
		private Rect ParentRect()
		{
			return parent is RectTransform rectParent ? rectParent.rect : new Rect(0f, 0f, 0f, 0f);
		}

		private Vector2 AnchorReference()
		{
			Rect parentRect = ParentRect();
			float x = parentRect.x + parentRect.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x);
			float y = parentRect.y + parentRect.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y);
			return new Vector2(x, y);
		}
	}
}
