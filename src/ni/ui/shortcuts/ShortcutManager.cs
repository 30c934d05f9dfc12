/*
 * Maps key combinations, which give a key and modifiers an action name, to actions, which give a
 * name a callback. The constructor loads combinations from Config/shortcuts. The first
 * registration subscribes once to key down, key up and the secondary ticker. On key down every
 * matching combination runs its own callback or the named action. Each success is recorded with
 * its key until key up releases it, and repeat actions run again on every tick while the key is
 * held.
 */
using System.Collections.Generic;
using App.Collections;
using AppGlobals;
using System;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.shortcuts
{
	public class ShortcutManager
	{
		/// <summary>
		/// Combinations, searched in order on each key press.
		/// </summary>
		private readonly List<Shortcut> myCombinations = new List<Shortcut>();
		/// <summary>
		/// Actions by name, at most one per name.
		/// </summary>
		private readonly Dictionary<Str, Shortcut> myActions = new Dictionary<Str, Shortcut>();
		/// <summary>
		/// Successful executions with the key that triggered them, waiting for release.
		/// </summary>
		private readonly List<KeyValuePair<KeyCode, Shortcut>> myPressed = new List<KeyValuePair<KeyCode, Shortcut>>();
		/// <summary>
		/// Ensures the listeners are subscribed only once.
		/// </summary>
		private bool myIsListening;

		private static readonly Str str_ConfigShortcuts = Str.create("Config/shortcuts");

		public ShortcutManager()
		{
			loadShortcutCombinations(str_ConfigShortcuts);
		}

		// Key bindings as data: {"shortcuts":[{"action":"gameplay.pause","key":"P","control":true}, ...]}
		public void loadShortcutCombinations(Str path)
		{
			JsonSerializer config = JsonSerializer.createFromTextFile(path, false);
			JsonSerializer.Array shortcuts = config == null ? null : config.getArray("shortcuts");
			for (int i = 0; shortcuts != null && i < shortcuts.size(); i++)
			{
				JsonSerializer item = shortcuts.getItem(i);
				// A missing file or array loads nothing. A key name that is not a KeyCode member
				// makes Enum.Parse throw, and loading stops at that entry.
				KeyCode keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), item.getString("key"));
				// Loaded combinations have no callback; the action is looked up by name at press
				// time.
				myCombinations.Add(new Shortcut(keyCode, item.getStr("action"), item.getBool("control"), item.getBool("alt"), item.getBool("shift"), null, null, false, null));
			}
		}

		public void addShortcut(Shortcut shortcut)
		{
			myCombinations.Add(shortcut);
			// Registers the shortcut as both combination and action, replacing any action of the
			// same name.
			myActions[shortcut.getActionName()] = shortcut;
			listen();
		}

		public void registerShortcutCombination(KeyCode keyCode, Str actionName)
		{
			myCombinations.Add(new Shortcut(keyCode, actionName, false, false, false, null, null, false, null));
			listen();
		}

		public void registerShortcutAction(Str actionName, VoidCallback action, BoolCallback canExecute, bool repeat)
		{
			// KeyCode.None keeps this entry from matching a key itself; only combinations reach
			// it.
			myActions[actionName] = new Shortcut(KeyCode.None, actionName, false, false, false, action, canExecute, repeat, null);
			listen();
		}

		public void unRegisterShortcutAction(Str actionName)
		{
			myActions.Remove(actionName);
			// Also removes that name's combinations, including loaded ones, so registering the
			// action again does not bring its keys back.
			myCombinations.RemoveAll(combination => combination.getActionName() == actionName);
			// Pressed entries are dropped without calling release.
			myPressed.RemoveAll(pressed => pressed.Value.getActionName() == actionName);
		}

		private void listen()
		{
			if (myIsListening)
			{
				return;
			}
			myIsListening = true;
			Globals.Events.registerListener<KeyDownEvent>(onKeyDown, false);
			Globals.Events.registerListener<KeyUpEvent>(onKeyUp, false);
			Globals.SecondaryTicker.AddListener(onTick);
		}

		private static bool isHeld(KeyCode left, KeyCode right)
		{
			return Input.GetKey(left) || Input.GetKey(right);
		}

		private void onKeyDown(KeyDownEvent evt)
		{
			// Modifiers are read from the live key state at the moment of the key-down event.
			bool control = isHeld(KeyCode.LeftControl, KeyCode.RightControl);
			bool alt = isHeld(KeyCode.LeftAlt, KeyCode.RightAlt);
			bool shift = isHeld(KeyCode.LeftShift, KeyCode.RightShift);

			// Iterates a copy, so an action that registers or unregisters shortcuts does not
			// disturb the loop.
			List<Shortcut> combinations = new List<Shortcut>(myCombinations);
			for (int i = 0; i < combinations.Count; i++)
			{
				if (!combinations[i].matches(evt.myKeyCode, control, alt, shift))
				{
					continue;
				}
				Shortcut action = combinations[i];
				// The out parameter replaces action with the named one, so the recorded press is
				// the entry that actually ran. Every matching combination runs, not just the
				// first.
				if (action.hasAction() ? action.execute() : myActions.TryGetValue(action.getActionName(), out action) && action.execute())
				{
					myPressed.Add(new KeyValuePair<KeyCode, Shortcut>(evt.myKeyCode, action));
				}
			}
		}

		private void onKeyUp(KeyUpEvent evt)
		{
			// Walks backwards, so RemoveAt skips nothing; every entry for the key is released.
			for (int i = myPressed.Count - 1; i >= 0; i--)
			{
				if (myPressed[i].Key == evt.myKeyCode)
				{
					Shortcut action = myPressed[i].Value;
					myPressed.RemoveAt(i);
					action.release();
				}
			}
		}

		private void onTick(float deltaTime)
		{
			// Copy, because an executed action may change myPressed.
			List<KeyValuePair<KeyCode, Shortcut>> pressed = new List<KeyValuePair<KeyCode, Shortcut>>(myPressed);
			for (int i = 0; i < pressed.Count; i++)
			{
				// Runs once per tick whatever deltaTime is; execute still consults the guard each
				// time.
				if (pressed[i].Value.isRepeat() && Input.GetKey(pressed[i].Key))
				{
					pressed[i].Value.execute();
				}
			}
		}
	}
}
