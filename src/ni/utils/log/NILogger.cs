/*
 * Filters each log call by channel, formats its text, sends it to the Unity console at the
 * matching level, and then passes the same LogMessage to every registered ILogger in the order
 * they were added. setConfig replaces the whole set of suppressed channels, while addLogger and
 * removeLogger manage the shared static list of listeners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Events;

namespace ni.utils.log
{
	public static class NILogger
	{
		private static readonly HashSet<string> mySuppressedChannels = new HashSet<string>();
		private static readonly List<ILogger> myLoggers = new List<ILogger>();

		public static void addLogger(ILogger logger)
		{
			myLoggers.Add(logger);
		}

		public static void removeLogger(ILogger logger)
		{
			myLoggers.Remove(logger);
		}

		public static void setConfig(LoggerConfig config)
		{
			mySuppressedChannels.Clear();
			foreach (SuppressedChannel suppressed in config.Channels)
			{
				mySuppressedChannels.Add(suppressed.Channel);
			}
		}

		public static void log(string color, string channel, UnityEngine.Object context, LogSeverity severity, object message, object[] parameters)
		{
			// Errors always get through; any other severity is dropped when its non-empty channel
			// was listed by the last setConfig call.
			if (severity != LogSeverity.Error && !string.IsNullOrEmpty(channel) && mySuppressedChannels.Contains(channel))
			{
				return;
			}
			LogMessage logMessage = new LogMessage(color, channel, severity, format(message, parameters));
			switch (logMessage.Severity)
			{
				case LogSeverity.Error:
					UnityEngine.Debug.LogError(logMessage.ToString());
					break;
				case LogSeverity.Warning:
					UnityEngine.Debug.LogWarning(logMessage.ToString());
					break;
				default:
					UnityEngine.Debug.Log(logMessage.ToString());
					break;
			}
			for (int i = 0; i < myLoggers.Count; i++)
			{
				myLoggers[i].log(logMessage);
			}
		}

		private static string format(object message, object[] parameters)
		{
			string text = message == null ? "null" : message.ToString();
			// With no parameters the text is returned as it is, so braces in plain messages cannot
			// break formatting.
			if (parameters == null || parameters.Length == 0)
			{
				return text;
			}
			try
			{
				return string.Format(CultureInfo.InvariantCulture, text, parameters);
			}
			catch (FormatException)
			{
				// A malformed pattern, or one that refers to more parameters than were passed,
				// falls back to the unformatted text.
				return text;
			}
		}
	}
}
