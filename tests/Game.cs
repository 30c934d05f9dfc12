using System;
using System.Collections.Generic;
using System.IO;
using AppGlobals;
using ni.game.based;
using ni.ui;
using UnityEngine;

// The host's part, as example/ plays it, for the tests: one boot per test process (the game's state is static),
// frames, and clicks through the stand-in's Input. Each test project runs in its own process, with its own boot.
public static class Game
{
	private static bool myBooted;

	public static readonly string Home = Path.Combine(Path.GetTempPath(), "hermes-tests-" + Environment.ProcessId);

	public static readonly string SaveFolder = Path.Combine(Home, ".config", "Hermes");

	public static readonly List<string> LoadedWindows = new List<string>();

	public static readonly Dictionary<string, UIWindowBaseObject> LoadedWindowObjects = new Dictionary<string, UIWindowBaseObject>();

	// The profiles file that the boot finds, if any, is given as text.
	public static void Boot(string profilesFile = null)
	{
		if (myBooted)
		{
			return;
		}
		myBooted = true;
		Directory.CreateDirectory(SaveFolder);
		if (profilesFile != null)
		{
			File.WriteAllText(Path.Combine(SaveFolder, "profiles.txt"), profilesFile);
		}
		Environment.SetEnvironmentVariable("HOME", Home);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "src", "Assets")))
		{
			root = Path.GetDirectoryName(root.TrimEnd('/'));
		}
		Directory.SetCurrentDirectory(Path.Combine(root, "src"));
		Globals.Events.registerListener<UIWindowLoadedEvent>(evt =>
		{
			LoadedWindows.Add(evt.windowPath.String);
			LoadedWindowObjects[evt.windowPath.String] = evt.windowObject;
		}, false);
		new GameObject("Main Camera").AddComponent<Camera>();
		new GameObject("Launcher").AddComponent<ni.core.Launcher>();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.Step(1f / 60f);
		}
	}

	// Steps frames until the condition holds; fails after the given count.
	public static void FramesUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			EngineLoop.Step(1f / 60f);
		}
		if (!condition())
		{
			throw new TimeoutException("not reached in " + maxFrames + " frames; top window " + Globals.Windows.getWindowOnTop() + "; game errors: " + string.Join(" | ", Globals.Errors.getAllExceptions()));
		}
	}

	public static T TopWindow<T>() where T : BaseObject
	{
		return Globals.Windows.getWindowOnTop() as T;
	}

	// A click (left by default) on the object's position on the screen, pressed for one frame.
	public static void Click(BaseObject target, int button = 0)
	{
		Camera camera = Globals.MainCamera();
		Vector3 bottomLeft = camera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
		Vector3 position = target.transform.position;
		Input.mousePosition = new Vector3(
			(position.x - bottomLeft.x) / (topRight.x - bottomLeft.x) * Screen.width,
			(position.y - bottomLeft.y) / (topRight.y - bottomLeft.y) * Screen.height, 0f);
		Frames(1);
		Input.SetMouseButton(button, true);
		Frames(1);
		Input.SetMouseButton(button, false);
		Frames(2);
	}
}
