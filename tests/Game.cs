using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using AppGlobals;
using ni.game.based;
using ni.ui;
using UnityEngine;

// The host's part, as example/ plays it, for the tests: one boot per test process (the game's state is static),
// frames, and clicks through the stand-in's Input. Each test project runs in its own process, with its own boot.
public static class Game
{
	private static bool myBooted;

	/// <summary>
	/// One folder per process, so test projects running at the same time keep their files apart.
	/// </summary>
	public static readonly string Home = Path.Combine(Path.GetTempPath(), "hermes-tests-" + Environment.ProcessId);

	public static readonly string SaveFolder = Path.Combine(Home, ".config", "Hermes");

	public static readonly List<string> LoadedWindows = new List<string>();

	public static readonly Dictionary<string, UIWindowBaseObject> LoadedWindowObjects = new Dictionary<string, UIWindowBaseObject>();

	// The profiles file that the boot finds, if any, is given as text. Settings, if given, are sysConfig keys that
	// this process's own settings file gives otherwise: the game then runs in Home, where the loaders find that file
	// (Assets/Resources/<path>.txt from the current directory) before the project's resources.
	public static void Boot(string profilesFile = null, Dictionary<string, string> settings = null)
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
		// With XDG_CONFIG_HOME unset, the XDG rule puts the config folder at HOME/.config, which
		// is where SaveFolder is.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
		// tests/bin/... for the tests at the top, tests/<Area>/bin/... for an area's project.
		string root = AppContext.BaseDirectory;
		// If no parent holds src/Assets, GetDirectoryName gives null at the root and Path.Combine
		// throws.
		while (!Directory.Exists(Path.Combine(root, "src", "Assets")))
		{
			root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root));
		}
		Directory.SetCurrentDirectory(Path.Combine(root, "src"));
		if (settings != null)
		{
			Application.dataPath = Path.Combine(root, "src", "Assets");
			string config = Path.Combine(Home, "Assets", "Resources", "Common", "Config");
			Directory.CreateDirectory(config);
			JsonObject sysConfig = JsonNode.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "Common", "Config", "sysConfig.txt"))).AsObject();
			foreach (KeyValuePair<string, string> setting in settings)
			{
				// Values go in as JSON strings, so DebugMode is written as "true" with quotes.
				sysConfig[setting.Key] = setting.Value;
			}
			// The relaxed encoder leaves characters such as <, & and non-ASCII text unescaped.
			File.WriteAllText(Path.Combine(config, "sysConfig.txt"), sysConfig.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
			Directory.SetCurrentDirectory(Home);
		}
		// Every window load in the process is recorded; the dictionary keeps the last object for
		// each path.
		Globals.Events.registerListener<UIWindowLoadedEvent>(evt =>
		{
			LoadedWindows.Add(evt.windowPath.String);
			LoadedWindowObjects[evt.windowPath.String] = evt.windowObject;
		}, false);
		// the scene's camera stands in front of z=0, where Unity puts a new scene's Main Camera (the editor's dot spots sit at z=0)
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("Launcher").AddComponent<ni.core.Launcher>();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			// Fixed steps of 1/60 s: 60 frames are a second, and FramesUntil's default of 600
			// frames is ten seconds.
			EngineLoop.Step(1f / 60f);
		}
	}

	// Steps frames until the condition holds; fails after the given count.
	public static void FramesUntil(Func<bool> condition, int maxFrames = 600)
	{
		// The condition is checked before each step, so one that is already met steps no frame.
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

	// Puts the mouse on a point of the world and steps a frame.
	public static void MoveMouse(Vector3 position)
	{
		Camera camera = Globals.MainCamera();
		Vector3 bottomLeft = camera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
		// The world point maps linearly between the view's corners: for example, a view from x -8
		// to 8 on 800 pixels puts x 0 at 400.
		Input.mousePosition = new Vector3(
			(position.x - bottomLeft.x) / (topRight.x - bottomLeft.x) * Screen.width,
			(position.y - bottomLeft.y) / (topRight.y - bottomLeft.y) * Screen.height, 0f);
		Frames(1);
	}

	// Puts the mouse on the object's position on the screen and steps a frame.
	public static void Hover(BaseObject target)
	{
		MoveMouse(target.transform.position);
	}

	// A click (left by default) on the object's position on the screen, pressed for one frame.
	public static void Click(BaseObject target, int button = 0)
	{
		MoveMouse(target.transform.position);
		Input.SetMouseButton(button, true);
		Frames(1);
		Input.SetMouseButton(button, false);
		Frames(3);
	}

	// The world point under the centre of an overlay canvas's UI element, whose positions are in screen pixels.
	public static Vector3 UIPoint(RectTransform area)
	{
		Rect rect = area.rect;
		// rect.x and rect.y are offsets from the pivot, so for a 100-wide rect pivoted in the
		// middle, rect.x is -50 and the centre is the position.
		Vector3 centre = area.position + new Vector3(rect.x + rect.width / 2f, rect.y + rect.height / 2f, 0f);
		return Globals.MainCamera().ScreenToWorldPoint(centre);
	}

	// A left click on a world point, with the given keys held.
	public static void ClickAt(Vector3 position, params KeyCode[] held)
	{
		// A drag of no length: the move steps are skipped.
		Drag(position, position, held);
	}

	// Presses the left button on the object, moves the mouse by the offset in world units in a few steps and releases it.
	public static void Drag(BaseObject target, Vector3 offset)
	{
		Drag(target.transform.position, target.transform.position + offset);
	}

	// Presses the left button on one world point, moves to another in a few frames, and releases it there.
	public static void Drag(Vector3 from, Vector3 to, params KeyCode[] held)
	{
		foreach (KeyCode key in held)
		{
			Input.SetKey(key, true);
		}
		MoveMouse(from);
		Input.SetMouseButton(0, true);
		Frames(1);
		// Four quarter steps of one frame each; the last one reaches the end point.
		for (int i = 1; i <= 4 && from != to; i++)
		{
			MoveMouse(from + (to - from) * (i / 4f));
		}
		Input.SetMouseButton(0, false);
		Frames(2);
		// The held keys stay down for two frames after the release, so the click is read with them
		// held.
		foreach (KeyCode key in held)
		{
			Input.SetKey(key, false);
		}
		Frames(1);
	}

	// Presses the keys together (the first ones held as modifiers) for one frame, and releases them.
	public static void Press(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			Input.SetKey(key, true);
		}
		Frames(1);
		// Keys are released in reverse order, so the modifiers go last.
		for (int i = keys.Length - 1; i >= 0; i--)
		{
			Input.SetKey(keys[i], false);
		}
		Frames(1);
	}

	// Types the text into the object's input field, as the player's keys would.
	public static void Type(BaseObject field, string text)
	{
		field.transform.Find("Canvas").Find("InputField").GetComponent<TMPro.TMP_InputField>().text = text;
		Frames(1);
	}
}
