// A plain stand-in for Unity's engine.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		internal static readonly List<Canvas> ourCanvases = new List<Canvas>();

		private RenderMode myRenderMode;

		public Canvas()
		{
			ourCanvases.Add(this);
		}

		// An overlay canvas spans the screen, as Unity drives its rectangle.
		public RenderMode renderMode
		{
			get { return myRenderMode; }
			set
			{
				myRenderMode = value;
				if (value == RenderMode.ScreenSpaceOverlay && transform is RectTransform rect)
				{
					rect.sizeDelta = new Vector2(Screen.width, Screen.height);
					rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
				}
			}
		}

		// The topmost graphic under a screen point: the last one hit in hierarchy order.
		internal Graphic RaycastAt(Vector3 screenPoint)
		{
			return LastHit(transform, screenPoint);
		}

		private static Graphic LastHit(Transform node, Vector3 screenPoint)
		{
			Graphic graphic = node.GetComponent<Graphic>();
			Graphic hit = graphic != null && graphic.IsHitAt(screenPoint) ? graphic : null;
			for (int i = 0; i < node.childCount; i++)
			{
				hit = LastHit(node.GetChild(i), screenPoint) ?? hit;
			}
			return hit;
		}
	}
}
