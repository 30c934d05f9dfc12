// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	/// <summary>
	/// Has no sample data, only length.
	/// </summary>
	public class AudioClip : Object
	{
		internal AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
			loadState = AudioDataLoadState.Loaded;
		}

		public float length { get; }

		public AudioDataLoadState loadState { get; internal set; }
	}
}
