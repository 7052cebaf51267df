// Stand-in for the video playback plugin (HighQualityPlayback), not its code: playing prints the video id, and the video ends at once.
using UnityEngine;
using UnityEngine.Video;

public class HighQualityPlayback : MonoBehaviour
{
	// Music state handed over by the game for after the video.
	public bool musicEnable;

	VideoPlayer player;

	public VideoPlayer unityVideoPlayer
	{
		get
		{
			if (player == null)
				player = GetComponent<VideoPlayer>();
			if (player == null)
				player = gameObject.AddComponent<VideoPlayer>();
			return player;
		}
	}

	public void PlayYoutubeVideo(string videoId)
	{
		Runtime.Print("Video: playing " + videoId + " (ends at once)");
		Destroy(gameObject);
	}
}
