// A plain stand-in for Unity's engine.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
