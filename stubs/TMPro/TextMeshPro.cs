// A plain stand-in for Unity's engine.
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
	}
}
