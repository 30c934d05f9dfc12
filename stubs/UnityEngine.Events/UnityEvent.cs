// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Only AddListener listeners run; Unity's also runs persistent Inspector listeners.
	/// </summary>
	public class UnityEvent
	{
		private readonly List<UnityAction> myListeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			myListeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction listener in myListeners.ToArray())
			{
				listener();
			}
		}
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> myListeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			myListeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in myListeners.ToArray())
			{
				listener(arg0);
			}
		}
	}
}
