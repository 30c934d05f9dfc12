// A plain stand-in for Unity's engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	/// <summary>
	/// RefreshState sends Awake the first time the owner is active in the hierarchy, then OnEnable
	/// or OnDisable as enabled state changes; StartAll and SendToStarted drive Start and later
	/// messages. Messages are found by reflection and cached per type and name. An exception thrown
	/// inside a message reaches the caller with its original stack, whereas Unity logs it and
	/// carries on.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		private static readonly List<MonoBehaviour> ourLive = new List<MonoBehaviour>();
		private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> ourMessages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		private bool myAwoken;
		private bool myStarted;
		private bool myOnEnableSent;
		private bool myDestroySent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine);
		}

		internal static void Register(MonoBehaviour behaviour)
		{
			ourLive.Add(behaviour);
		}

		internal override void RefreshState()
		{
			GameObject owner = EngineGameObject;
			if (IsDestroyed || myDestroySent || owner == null)
			{
				return;
			}
			bool active = owner.activeInHierarchy;
			if (active && !myAwoken)
			{
				myAwoken = true;
				Send("Awake");
			}
			bool wanted = enabled && owner.activeInHierarchy && !IsDestroyed && !myDestroySent;
			if (wanted && !myOnEnableSent)
			{
				myOnEnableSent = true;
				Send("OnEnable");
			}
			else if (!wanted && myOnEnableSent)
			{
				myOnEnableSent = false;
				Send("OnDisable");
			}
			if (!owner.activeInHierarchy)
			{
				Coroutine.StopAll(this);
			}
		}

		internal override void BeforeDestroy()
		{
			if (myDestroySent)
			{
				return;
			}
			myDestroySent = true;
			if (myOnEnableSent)
			{
				myOnEnableSent = false;
				Send("OnDisable");
			}
			if (myAwoken)
			{
				Send("OnDestroy");
			}
			ourLive.Remove(this);
			Coroutine.StopAll(this);
		}

		internal static void StartAll()
		{
			foreach (MonoBehaviour behaviour in ourLive.ToArray())
			{
				if (!behaviour.myStarted && behaviour.myAwoken && !behaviour.myDestroySent && behaviour.isActiveAndEnabled)
				{
					behaviour.myStarted = true;
					behaviour.Send("Start");
				}
			}
		}

		internal static void SendToStarted(string message)
		{
			foreach (MonoBehaviour behaviour in ourLive.ToArray())
			{
				if (behaviour.myStarted && !behaviour.myDestroySent && behaviour.isActiveAndEnabled)
				{
					behaviour.Send(message);
				}
			}
		}

		// Messages are found by name, public or not, declared here or in a base class, with no parameters.
		private void Send(string message)
		{
			MethodInfo method = FindMessage(GetType(), message);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(this, null);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		private static MethodInfo FindMessage(Type type, string message)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, message);
			if (!ourMessages.TryGetValue(key, out MethodInfo method))
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (Type current = type; method == null && current != null && current != typeof(MonoBehaviour); current = current.BaseType)
				{
					method = current.GetMethod(message, flags, null, Type.EmptyTypes, null);
				}
				ourMessages[key] = method;
			}
			return method;
		}
	}
}
