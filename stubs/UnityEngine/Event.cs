// A plain stand-in for Unity's engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Event
	{
		private static readonly Queue<Event> myQueue = new Queue<Event>();
		private static readonly Event myRepaint = new Event(EventType.Repaint, KeyCode.None);

		private Event(EventType type, KeyCode keyCode)
		{
			this.type = type;
			this.keyCode = keyCode;
		}

		public static Event current { get; private set; } = myRepaint;

		public EventType type { get; }

		public KeyCode keyCode { get; }

		public bool isKey
		{
			get
			{
				return type == EventType.KeyDown || type == EventType.KeyUp;
			}
		}

		internal static void QueueKey(KeyCode keyCode, bool down)
		{
			myQueue.Enqueue(new Event(down ? EventType.KeyDown : EventType.KeyUp, keyCode));
		}

		// For the frame loop: calls onGUI once for each queued key event, then once more for the repaint.
		internal static void Dispatch(Action onGUI)
		{
			while (myQueue.Count > 0)
			{
				current = myQueue.Dequeue();
				onGUI();
			}
			current = myRepaint;
			onGUI();
		}
	}
}
