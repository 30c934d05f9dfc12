// A plain stand-in for Unity's engine.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		private string myText = string.Empty;

		public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();

		public string text
		{
			get
			{
				return myText;
			}
			set
			{
				string newText = value ?? string.Empty;
				if (newText == myText)
				{
					return;
				}
				myText = newText;
				onValueChanged.Invoke(myText);
			}
		}
	}
}
