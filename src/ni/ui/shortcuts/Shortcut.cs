/*
 * Binding of one key plus exact modifier flags to an action name, with an optional callback,
 * guard, repeat flag and release callback. An entry with KeyCode.None never matches a key and only
 * holds an action. An entry without a callback only maps a key to a name, which ShortcutManager
 * resolves.
 */
using App.Collections;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.shortcuts
{
	public class Shortcut
	{
		private readonly KeyCode myKeyCode;
		private readonly Str myActionName;
		private readonly bool myControl;
		private readonly bool myAlt;
		private readonly bool myShift;
		private readonly VoidCallback myAction;
		private readonly BoolCallback myCanExecute;
		private readonly bool myRepeat;
		private readonly VoidCallback myOnRelease;

		public Shortcut(KeyCode keyCode, Str actionName, bool control, bool alt, bool shift, VoidCallback action, BoolCallback canExecute, bool repeat, VoidCallback onRelease)
		{
			myKeyCode = keyCode;
			myActionName = actionName;
			myControl = control;
			myAlt = alt;
			myShift = shift;
			myAction = action;
			myCanExecute = canExecute;
			myRepeat = repeat;
			myOnRelease = onRelease;
		}

		public KeyCode getKeyCode()
		{
			return myKeyCode;
		}

		public Str getActionName()
		{
			return myActionName;
		}

		public bool isRepeat()
		{
			return myRepeat;
		}

		public bool hasAction()
		{
			return myAction != null;
		}

		public bool matches(KeyCode keyCode, bool control, bool alt, bool shift)
		{
			// Modifiers must match exactly: Control+S does not match Control+Shift+S.
			return myKeyCode != KeyCode.None && myKeyCode == keyCode && myControl == control && myAlt == alt && myShift == shift;
		}

		public bool execute()
		{
			// Returns false without acting when there is no callback or the guard refuses; the
			// manager records a press only on true.
			if (myAction == null || (myCanExecute != null && !myCanExecute()))
			{
				return false;
			}
			myAction();
			return true;
		}

		public void release()
		{
			if (myOnRelease != null)
			{
				myOnRelease();
			}
		}
	}
}
