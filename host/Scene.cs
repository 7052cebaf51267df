// The host's scene: built in code (no scene file), it stands in for the game's Unity scene with blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the game's scene entirely in code. Build sets up a 3D camera and a pixel-space GUI
/// camera. It puts every services type on one scripts object and gives each concrete StateProcess
/// subclass its own child under the canvas's Process object. It then wires the cameras, canvas and
/// colours into Game, and finishes with Prefabs.Build, Placeholders.Fill and Prefabs.AfterFill, in
/// that order. Get&lt;T&gt; later finds components among these parts.
/// </summary>
public class Scene
{
	public GameObject scripts, process, canvas, camera3D, cameraGUI;
	/// <summary>
	/// Holds one entry per concrete StateProcess subclass, keyed by its exact type.
	/// </summary>
	public readonly Dictionary<Type, StateProcess> states = new Dictionary<Type, StateProcess>();
	public static readonly Assembly Game = typeof(global::Game).Assembly;

	static readonly Type[] services =
	{
		typeof(NativeInterface), typeof(global::Game), typeof(GameFlowService), typeof(PlayerInterface), typeof(IAPInterface), typeof(FirebaseInterface),
		typeof(AuthenticateInterface), typeof(PushInterface), typeof(AudioInterface), typeof(UnityInterface),
		typeof(DownloadService), typeof(GoogleAnalytics), typeof(GoogleCloudInterface), typeof(UnityAdsInterface), typeof(YoutubeInterface),
		typeof(ScoreInterface), typeof(KeysInterface), typeof(AdvertisementManager), typeof(LineInterface), typeof(InputInterface),
	};

	/// <summary>A child object, with a RectTransform, holding the given components.</summary>
	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		// The RectTransform lets the object be laid out under the canvas, and SetParent with false
		// keeps its local position rather than its world one.
		GameObject g = new GameObject(name, typeof(RectTransform));
		if (parent != null) g.transform.SetParent(parent.transform, false);
		foreach (Type t in components) g.AddComponent(t);
		return g;
	}

	/// <summary>Makes a prefab: an object outside the scene that the code copies with Instantiate.</summary>
	public static GameObject Prefab(string name, params Type[] components)
	{
		GameObject g = Child(null, name, components);
		Runtime.MakeAsset(g);
		return g;
	}

	/// <summary>
	/// Looks on the scripts object first, then in states by exact type, then across the whole
	/// scene. A base type of a state is never a key, so it falls through to FindObjectOfType.
	/// </summary>
	public T Get<T>() where T : Component => scripts.GetComponent<T>() ?? (states.GetValueOrDefault(typeof(T)) as T) ?? Object.FindObjectOfType<T>();

	public static Scene Build(string serverUrl)
	{
		Scene s = new Scene();
		s.camera3D = new GameObject("Main Camera");
		s.camera3D.tag = "MainCamera";
		Camera cam = s.camera3D.AddComponent<Camera>();
		cam.orthographic = false;
		s.camera3D.transform.position = new Vector3(0, 0, -10);
		s.camera3D.AddComponent<CameraZoom>();
		s.cameraGUI = new GameObject("Camera GUI");
		s.cameraGUI.AddComponent<Camera>().orthographic = true;
		// A higher depth than the 3D camera makes the GUI draw on top of it.
		s.cameraGUI.GetComponent<Camera>().depth = 1;
		// The canvas draws in screen pixels: the GUI camera sees them one world unit per pixel.
		s.cameraGUI.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
		// Centred on the screen. On 1920 by 1080 the camera sits at (960, 540) with size 540, so
		// it sees x from 0 to 1920 and y from 0 to 1080.
		s.cameraGUI.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);

		s.scripts = new GameObject("~Scripts");
		foreach (Type t in services) s.scripts.AddComponent(t);
		// serverUrl is set only after the component has been added, so it must not be needed when
		// the component wakes.
		GoogleCloudInterface.instance = s.scripts.GetComponent<GoogleCloudInterface>();
		s.scripts.GetComponent<GoogleCloudInterface>().serverUrl = serverUrl;
		// androidGameId is not public, so it is written by reflection on the component just added.
		typeof(UnityAdsInterface).GetField("androidGameId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(s.scripts.GetComponent<UnityAdsInterface>(), "0000000");

		s.canvas = Child(null, "Canvas", typeof(Canvas));
		s.process = Child(s.canvas, "Process", typeof(Process));
		// Sorting by name gives the state objects the same creation order on every run.
		foreach (Type t in Game.GetTypes().Where(t => t.IsSubclassOf(typeof(StateProcess)) && !t.IsAbstract).OrderBy(t => t.Name))
			s.states[t] = (StateProcess)Child(s.process, t.Name, t).GetComponent(t);

		global::Game game = s.scripts.GetComponent<global::Game>();
		game.mainCamera3D = cam;
		game.mainCameraGUI = s.cameraGUI.GetComponent<Camera>();
		game.canvas = s.canvas.GetComponent<Canvas>();
		game.PW_Blue = new Color(0.2f, 0.4f, 1f); game.PW_Red = new Color(1f, 0.2f, 0.2f); game.PW_Green = new Color(0.2f, 0.8f, 0.2f);
		game.PW_Orange = new Color(1f, 0.6f, 0f); game.PW_DarkBlue = new Color(0.1f, 0.1f, 0.5f); game.PW_Grey = Color.grey; game.PW_Alpha = new Color(1, 1, 1, 0.5f);

		Prefabs.Build(s);
		Placeholders.Fill();
		Prefabs.AfterFill();
		return s;
	}
}
