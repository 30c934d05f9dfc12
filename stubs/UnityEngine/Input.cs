// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private const int MouseButtons = 3;

		private static readonly HashSet<KeyCode> myKeys = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> myAxes = new Dictionary<string, float>();
		private static bool[] myButtons = new bool[MouseButtons];
		private static bool[] myButtonsThisFrame = new bool[MouseButtons];
		private static bool[] myButtonsLastFrame = new bool[MouseButtons];

		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key)
		{
			return myKeys.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return myButtons[button];
		}

		// Down while held now and not held in the frame before this one.
		public static bool GetMouseButtonDown(int button)
		{
			return myButtons[button] && !myButtonsLastFrame[button];
		}

		public static float GetAxis(string axisName)
		{
			return myAxes.TryGetValue(axisName, out float value) ? value : 0f;
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed ? myKeys.Add(key) : myKeys.Remove(key))
			{
				Event.QueueKey(key, pressed);
			}
		}

		public static void SetMouseButton(int button, bool pressed)
		{
			myButtons[button] = pressed;
		}

		public static void SetAxis(string axisName, float value)
		{
			myAxes[axisName] = value;
		}

		// Called by the frame loop at the start of each frame.
		internal static void NextFrame()
		{
			myButtonsLastFrame = myButtonsThisFrame;
			myButtonsThisFrame = (bool[])myButtons.Clone();
		}
	}
}
