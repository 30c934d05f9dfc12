// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static Logger unityLogger { get; } = new Logger();

		public static void Log(object message)
		{
			if (unityLogger.logEnabled)
			{
				Console.WriteLine(message);
			}
		}

		public static void LogWarning(object message)
		{
			if (unityLogger.logEnabled)
			{
				Console.Error.WriteLine(message);
			}
		}

		public static void LogError(object message)
		{
			if (unityLogger.logEnabled)
			{
				Console.Error.WriteLine(message);
			}
		}

		/// <summary>
		/// Draws nothing; Unity draws in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public sealed class Logger
		{
			public bool logEnabled { get; set; } = true;
		}
	}
}
