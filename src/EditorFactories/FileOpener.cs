/*
 * Opens a path through the operating system shell, so its associated program handles it.
 */
using System.Diagnostics;

namespace EditorFactories
{
	public static class FileOpener
	{
		public static void Open(string path)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo(path);
			startInfo.UseShellExecute = true;
			Process.Start(startInfo);
		}
	}
}
