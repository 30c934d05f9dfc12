// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool myEnabled = true;

		public bool enabled
		{
			get { return myEnabled; }
			set
			{
				if (myEnabled != value)
				{
					myEnabled = value;
					RefreshState();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return myEnabled && EngineGameObject != null && EngineGameObject.activeInHierarchy; }
		}

		internal void CopyEnabledFrom(Behaviour source)
		{
			myEnabled = source.myEnabled;
		}

		// Brings the life cycle in line with enabled and activeInHierarchy; MonoBehaviour sends the messages.
		internal virtual void RefreshState()
		{
		}
	}
}
