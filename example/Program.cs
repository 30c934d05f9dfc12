using System;
using System.IO;
using UnityEngine;

// Unity's part: the Unity project root as the current directory, the first scene's camera and an object
// with ni.core.Launcher on it, then frames until the game quits or the given frame count is reached.
public static class Program
{
	public static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "../../../../src"));
		Application.isEditor = false;
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("Launcher").AddComponent<ni.core.Launcher>();
		for (int frame = 0; frame < frames; frame++)
		{
			EngineLoop.Step(1f / 60f);
		}
	}
}
