// Stand-in for Unity's AudioSource and AudioClip, not the real engine: no sound; the source knows whether it is playing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		bool playing;

		// Clips have no length here, so a started sound plays until Stop.
		public bool isPlaying { get { return playing; } }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) playing = true; }
		public void Stop() { playing = false; }
	}
}
