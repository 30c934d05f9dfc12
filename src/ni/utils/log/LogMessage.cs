/*
 * Holds one log entry and renders it as text, putting a non-empty channel in square brackets first
 * and wrapping everything in a color tag when a color is given.
 */
namespace ni.utils.log
{
	public class LogMessage
	{
		public readonly string Color;
		public readonly string Channel;
		public readonly LogSeverity Severity;
		public readonly string Text;

		public LogMessage(string color, string channel, LogSeverity severity, string text)
		{
			Color = color;
			Channel = channel;
			Severity = severity;
			Text = text;
		}

		public override string ToString()
		{
			string text = string.IsNullOrEmpty(Channel) ? Text : "[" + Channel + "] " + Text;
			return string.IsNullOrEmpty(Color) ? text : "<color=" + Color + ">" + text + "</color>";
		}
	}
}
