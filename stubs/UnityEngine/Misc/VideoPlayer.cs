// Stand-in for Unity's VideoPlayer (UnityEngine.Video), not the real engine: holds the camera it would draw to.
namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		public Camera targetCamera;
	}
}
