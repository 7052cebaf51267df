/*
 * Shows a live camera preview and turns a capture into an image file for the level-building flow.
 * Init takes the Scenario from extra and starts a WebCamTexture when any camera exists; otherwise
 * it moves straight to source selection. Update falls back to source selection if the camera stops
 * playing, and Exit stops the camera. A preview capture is rotated when needed, written as a PNG
 * under Game.instance.path, and stored in scenario.filename before the state moves to the cropper.
 * A native photo skips the cropper and goes straight to compute.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class StateBuildTakePicture : StateProcess
{
	WebCamTexture webcamTexture;
	public RawImage ecranWebCam;
	Scenario scenario;
	/// <summary>
	/// When true, both the preview and the captured pixels are turned half a turn; Init sets it
	/// only for one device model string.
	/// </summary>
	bool reverseScreen = false;

	public override void Init()
	{
		scenario = extra as Scenario;

		if (SystemInfo.deviceModel.Contains("LGE Nexus 5X")) { 
			reverseScreen = true;
			// Scaling by -1 on both axes turns the preview upside down, matching the pixel remap
			// in GetTexture2D.
			ecranWebCam.transform.localScale = new Vector3(-1, -1, 1);
		}
		WebCamDevice[] devices = WebCamTexture.devices;
		if (devices.Length > 0)
		{
			// The size is only requested; the actual width and height are read from the texture at
			// capture time.
			webcamTexture = new WebCamTexture(1024, 1024);
			ecranWebCam.texture = webcamTexture;
			webcamTexture.Play();
		}
		else
		{
			Process.SetState(typeof(StateBuildSelectSource), scenario);
		}
	}

	public void Update()
	{
		if (Input.GetButtonDown("Cancel"))
		{
			OnClickClose();
		}

		if (webcamTexture != null && !webcamTexture.isPlaying)
		{
			Debug.Log("Can't start camera");
			// A camera that stops playing, or never starts, sends the user to source selection
			// with the scenario.
			Process.SetState(typeof(StateBuildSelectSource), scenario, true);
		}
	}

	public override void Exit()
	{
		if (webcamTexture != null)
		{
			webcamTexture.Stop();
		}
		webcamTexture = null;
	}

	public void OnClickClose()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);

		// Returns to level setup only when the scenario's level already has pages; otherwise goes
		// to the local level list.
		if (scenario.level != null && scenario.level.GetNumberOfPages()>0)
		{
			Process.SetState(typeof(StateBuildSetup), scenario.level);
		}
		else
		{
			Process.SetState(typeof(StateListLevelsLocal), LIST_LEVEL_TYPE.LOCAL);
		}
	}

	public void OnClickParam()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
	}

	public void OnClickNativePhoto ( ) {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        NativeInterface.instance.TakePhoto(OnGetImage);
	}

	public void OnClickPhoto()
	{
		// Captures one frame of the current preview; GetTexture2D applies the same rotation the
		// preview shows.
		Texture2D captureTexture = GetTexture2D(webcamTexture.GetPixels32(), webcamTexture.width, webcamTexture.height, reverseScreen);
		byte[] b = captureTexture.EncodeToPNG();
		// The temporary texture is destroyed once encoded, since only the PNG bytes are kept.
		Destroy(captureTexture);
		// Random suffix from 0 to 9999, for example photo42.png under Game.instance.path.
		scenario.filename = Game.instance.path + "photo" + UnityEngine.Random.Range(0, 10000).ToString() + ".png";
		BinaryWriter bw = new BinaryWriter(new FileStream(scenario.filename, FileMode.Create));
		bw.Write(b);
		bw.Close();

		Process.SetState(typeof(StateBuildCropper), scenario);
	}

    private void OnGetImage(bool success, string filename)
    {
        // A failed result leaves the state unchanged.
        if (success)
        {
            scenario.filename = filename;
            Process.SetState(typeof(StateBuildCompute), scenario);
        }
    }

    public void OnClickGalery()
	{
	}

	private static Texture2D GetTexture2D(Color32[] pixels, int width, int height, bool reversed)
	{
		Texture2D texture = new Texture2D(width, height);

		if (reversed)
		{
			Color32[] newPixels = new Color32[width * height];
			for (int j = 0; j < width; j++)
			{
				for (int k = 0; k < height; k++)
				{
					// Maps source pixel (width-1-j, k) to (j, height-1-k), flipping both axes. For
					// example, with width 4 and height 2, source index 3 (x 3, y 0) goes to index
					// 4 (x 0, y 1).
					newPixels[j + (height - k - 1) * width] = pixels[width - j - 1 + k * width];
				}
			}
			texture.SetPixels32(newPixels);
		}
		else
		{
			texture.SetPixels32(pixels);
		}
		// Apply uploads the pixels before the caller encodes them.
		texture.Apply();
		return texture;
	}


}
