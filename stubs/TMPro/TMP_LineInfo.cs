// A plain stand-in for Unity's engine.
namespace TMPro
{
	public struct TMP_LineInfo
	{
		public Extents lineExtents;
	}
}
