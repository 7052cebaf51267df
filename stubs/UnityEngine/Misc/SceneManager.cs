// Stand-in for Unity's UnityEngine.SceneManagement namespace, not the real engine: the game imports it but calls nothing in it.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
