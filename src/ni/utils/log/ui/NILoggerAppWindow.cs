/*
 * Acts as an on-screen log window and a file logger. It registers with NILogger in Awake, keeps
 * the latest 200 messages for display and, while runtime logging is enabled, buffers tab-separated
 * lines for log.txt in the persistent data folder. The buffer is appended to the file on destroy,
 * or after every message while the static mySyncWriting flag is set. OnGUI runs only when the
 * logger is enabled in settings and draws severity toggles, a Clear button and the kept messages
 * filtered by those toggles.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Collections;
using AppGlobals;
using ni.ui;
using UnityEngine;

namespace ni.utils.log.ui
{
	public class NILoggerAppWindow : BaseGUIWindow, ILogger
	{
		private const int MaxShownMessages = 200;
		private const string LogFileName = "log.txt";

		public static bool mySyncWriting;

		private readonly List<LogMessage> myMessages = new List<LogMessage>();
		private readonly StringBuilder myPendingText = new StringBuilder();
		private readonly object myFileLock = new object();
		private GUIStyle myStyle;
		private bool myShowMessages = true;
		private bool myShowWarnings = true;
		private bool myShowErrors = true;

		private void Awake()
		{
			NILogger.addLogger(this);
		}

		private void OnDestroy()
		{
			NILogger.removeLogger(this);
			asyncWriteLogsToFile();
		}

		public void log(LogMessage logInfo)
		{
			myMessages.Add(logInfo);
			// Drops the oldest entry so that at most 200 are kept; the 201st message evicts index
			// 0.
			if (myMessages.Count > MaxShownMessages)
			{
				myMessages.RemoveAt(0);
			}

			if (!GameSettings.RuntimeLogging())
			{
				return;
			}

			// The lock is needed because the write method also reads and clears this buffer.
			lock (myFileLock)
			{
				myPendingText.Append(logInfo.Severity).Append('\t').Append(logInfo.Channel).Append('\t').Append(logInfo.Text).Append('\n');
			}

			if (mySyncWriting)
			{
				asyncWriteLogsToFile();
			}
		}

		public void asyncWriteLogsToFile()
		{
			lock (myFileLock)
			{
				if (myPendingText.Length == 0)
				{
					return;
				}

				string folder = Globals.PersistentDataPath();
				Directory.CreateDirectory(folder);
				File.AppendAllText(Path.Combine(folder, LogFileName), myPendingText.ToString());
				// The buffer is cleared only after the append succeeds, so an IO exception leaves
				// the text pending for the next write.
				myPendingText.Length = 0;
			}
		}

		private void OnGUI()
		{
			if (!GameSettings.ShowLogger())
			{
				return;
			}

			if (myStyle == null)
			{
				myStyle = new GUIStyle();
			}

			myShowMessages = toggleClamped(myShowMessages, "Messages", myStyle);
			myShowWarnings = toggleClamped(myShowWarnings, "Warnings", myStyle);
			myShowErrors = toggleClamped(myShowErrors, "Errors", myStyle);

			if (buttonClamped("Clear", myStyle))
			{
				myMessages.Clear();
			}

			for (int i = 0; i < myMessages.Count; i++)
			{
				LogMessage message = myMessages[i];
				if (isShown(message.Severity))
				{
					labelClamped(message.ToString(), myStyle);
				}
			}
		}

		private bool isShown(LogSeverity severity)
		{
			switch (severity)
			{
				case LogSeverity.Error:
					return myShowErrors;
				case LogSeverity.Warning:
					return myShowWarnings;
				default:
					return myShowMessages;
			}
		}
	}
}
