// A plain stand-in for Unity's engine.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single
	}
}
