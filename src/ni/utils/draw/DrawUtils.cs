/*
 * Creates a new scene object with a two-point line renderer between two positions, with separate
 * start and end widths.
 */
using UnityEngine;

namespace ni.utils.draw
{
	public static class DrawUtils
	{
		public static LineRenderer createLine(Vector3 start, Vector3 end, float startWidth, float endWidth)
		{
			GameObject lineObject = new GameObject("line");
			LineRenderer line = lineObject.AddComponent<LineRenderer>();
			line.positionCount = 2;
			line.SetPosition(0, start);
			line.SetPosition(1, end);
			line.startWidth = startWidth;
			line.endWidth = endWidth;
			return line;
		}
	}
}
