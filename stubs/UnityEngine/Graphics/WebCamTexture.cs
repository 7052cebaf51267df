// Stand-in for Unity's WebCamTexture and WebCamDevice: one camera when the host names an image file (--camera); its frames are that file's pixels. Not the real engine.
using System.IO;

namespace UnityEngine
{
	public struct WebCamDevice
	{
		public string name { get; internal set; }
	}

	public sealed class WebCamTexture : Texture
	{
		// Image file the host's --camera option names; no file, no camera
		public static string cameraImagePath;

		public static WebCamDevice[] devices => string.IsNullOrEmpty(cameraImagePath) ? new WebCamDevice[0] : new[] { new WebCamDevice { name = "Camera 0" } };

		Texture2D frame;
		public bool isPlaying { get; private set; }

		public WebCamTexture(int requestedWidth, int requestedHeight)
		{
			width = requestedWidth;
			height = requestedHeight;
		}

		// Takes a frame: the camera image file as it is now
		void Capture()
		{
			if (!isPlaying || !File.Exists(cameraImagePath)) return;
			Texture2D t = new Texture2D(4, 4);
			if (!t.LoadImage(File.ReadAllBytes(cameraImagePath))) return;
			frame = t;
			width = t.width;
			height = t.height;
		}

		public void Play()
		{
			isPlaying = devices.Length > 0 && File.Exists(cameraImagePath);
			Capture();
		}
		public void Stop() { isPlaying = false; }
		public Color32[] GetPixels32()
		{
			Capture();
			return frame != null ? frame.GetPixels32() : new Color32[width * height];
		}
	}
}
