// A plain stand-in for Unity's engine.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
