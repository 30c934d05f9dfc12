// A plain stand-in for Unity's engine.
namespace TMPro
{
	public class TMP_TextInfo
	{
		public int characterCount;
		public int lineCount;
		public TMP_LineInfo[] lineInfo;
	}
}
