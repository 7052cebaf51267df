// Stand-in for Unity's Time, Screen, SystemInfo, Application, Debug, PlayerPrefs, Resources and TextAsset, fed by the host. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class Time
	{
		public static float time => Runtime.time;
		public static float deltaTime => Runtime.deltaTime;
		/// <summary>
		/// Assigning fixedDeltaTime is ignored here and the step always comes from the host; in
		/// Unity it changes the physics step.
		/// </summary>
		public static float fixedDeltaTime { get => Runtime.FixedStep; set { } }
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// This gives the same value as time; in Unity it is real time that timeScale does not
		/// affect.
		/// </summary>
		public static float realtimeSinceStartup => Runtime.time;
		public static int frameCount => Runtime.frameCount;
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// The screen size and dpi are fixed defaults that can be assigned here; Unity reports the
		/// real display.
		/// </summary>
		public static int width = 800, height = 480;
		public static float dpi = 160f;
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Host device";
		public static string deviceName => "host";
		public static DeviceType deviceType => DeviceType.Handheld;
	}

	public static class Application
	{
		public static string persistentDataPath => Runtime.DataPath;
		public static string streamingAssetsPath => Runtime.StreamingAssetsPath;
		public static string dataPath => Runtime.DataPath;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string identifier => "com.paper.levels";
		public static string version => "1.0";
		public static string loadedLevelName => "Main";
		/// <summary>
		/// Always false here, and identifier, version and loadedLevelName are fixed strings; Unity
		/// reports the running app and scene.
		/// </summary>
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		/// <summary>
		/// OpenURL only prints the address here and Quit only prints and sets a flag, while Unity
		/// opens the link or exits the player.
		/// </summary>
		public static void OpenURL(string url) => Runtime.Print("OPEN URL: " + url);
		public static void Quit() { Runtime.Print("QUIT"); Runtime.QuitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) => Runtime.Print("LOG: " + message);
		public static void Log(object message, Object context) => Log(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Runtime.Print("WARNING: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Runtime.Print("ERROR: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogException(Exception e) => LogError(e.ToString());
		/// <summary>
		/// Break only logs here and DrawLine draws nothing; in the Unity editor they pause play
		/// mode and draw a line in the Scene view.
		/// </summary>
		public static void Break() => Runtime.Print("LOG: Debug.Break");
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
	}

	/// <summary>
	/// Values are kept in a JSON file under the data path, and every set or delete rewrites that
	/// file at once; Unity keeps them in platform storage and writes on Save or quit.
	/// </summary>
	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, string> s { get; set; } = new(); public Dictionary<string, int> i { get; set; } = new(); public Dictionary<string, float> f { get; set; } = new(); }
		static Store store;
		static string loadedFrom;
		static string FilePath => Path.Combine(Runtime.DataPath, "playerprefs.json");
		static Store Data
		{
			get
			{
				if (store == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				}
				return store;
			}
		}
		public static void Save()
		{
			Directory.CreateDirectory(Runtime.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
		}
		/// <summary>Forgets the in-memory copy (the host's restart on the same folder).</summary>
		public static void Reload() { store = null; }
		public static bool HasKey(string k) => Data.s.ContainsKey(k) || Data.i.ContainsKey(k) || Data.f.ContainsKey(k);
		public static void DeleteKey(string k) { Data.s.Remove(k); Data.i.Remove(k); Data.f.Remove(k); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
		public static string GetString(string k) => GetString(k, "");
		public static string GetString(string k, string d) => Data.s.TryGetValue(k, out string v) ? v : d;
		public static int GetInt(string k) => GetInt(k, 0);
		public static int GetInt(string k, int d) => Data.i.TryGetValue(k, out int v) ? v : d;
		public static float GetFloat(string k) => GetFloat(k, 0);
		public static float GetFloat(string k, float d) => Data.f.TryGetValue(k, out float v) ? v : d;
		public static void SetString(string k, string v) { DeleteQuiet(k); Data.s[k] = v; Save(); }
		public static void SetInt(string k, int v) { DeleteQuiet(k); Data.i[k] = v; Save(); }
		public static void SetFloat(string k, float v) { DeleteQuiet(k); Data.f[k] = v; Save(); }
		static void DeleteQuiet(string k) { Data.s.Remove(k); Data.i.Remove(k); Data.f.Remove(k); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes => data;
		public string text => Encoding.UTF8.GetString(data);
	}

	public static class Resources
	{
		static readonly string[] textExt = { ".txt", ".bytes", ".json", ".xml", ".csv" };
		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };

		/// <summary>
		/// Only files with the listed text or image extensions become assets, and any other file
		/// gives null; Unity loads many more asset types.
		/// </summary>
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(Runtime.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Object asset = null;
				if (textExt.Contains(ext)) asset = new TextAsset(File.ReadAllBytes(file));
				else if (imageExt.Contains(ext))
				{
					Type tex = typeof(Object).Assembly.GetType("UnityEngine.Texture2D");
					asset = (Object)Activator.CreateInstance(tex, 2, 2);
					tex.GetMethod("LoadImage", new[] { typeof(byte[]) }).Invoke(asset, new object[] { File.ReadAllBytes(file) });
				}
				if (asset != null && type.IsInstanceOfType(asset)) { asset.name = name; return asset; }
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}

namespace UnityEngine
{
	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() => System.Environment.StackTrace;
	}
}
