// Stand-in for Unity's Java bridge (AndroidJavaClass/AndroidJavaObject) and the Android device behind it, not the real engine:
// a plain device whose activity grants every permission, answers image requests with the file the host picks,
// prints alarms and logs, and keeps a stable android_id in the data folder.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string className;

		/// <summary>
		/// Unlike Unity, which creates an instance of the Java class through JNI, this stub only
		/// keeps the class name and has every call answered by `AndroidDevice`.
		/// </summary>
		public AndroidJavaObject(string className) { this.className = className; }

		public void Call(string methodName, params object[] args) { AndroidDevice.Invoke(className, methodName, args); }

		public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevice.Invoke(className, methodName, args); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T CallStatic<T>(string methodName, params object[] args) { return (T)AndroidDevice.Invoke(className, methodName, args); }

		/// <summary>
		/// Unity reads the Java static field. Here the name goes through the same member switch
		/// with null arguments, so only the names listed there answer.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return (T)AndroidDevice.Invoke(className, fieldName, null); }
	}

	public static class AndroidDevice
	{
		const string Activity = "com.unity3d.player.UnityActivity";
		static string callbackObject;
		static bool imageAsked;

		internal static object Invoke(string cls, string member, object[] args)
		{
			switch (cls + "." + member)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject(Activity);
				case Activity + ".setCallbackObject": callbackObject = (string)args[0]; return null;
				case Activity + ".authorizePushPermission":
				case Activity + ".autorizeCameraPermissions":
				case Activity + ".autorizeStoragePermissions":
				case Activity + ".checkCameraPermissions":
				case Activity + ".checkStoragePermissions": return true;
				case Activity + ".pickImage":
				case Activity + ".takePicture": imageAsked = true; Runtime.Print("Device: waiting for an image (pick FILE)"); return true;
				case Activity + ".getUrlScheme": return string.Empty;
				case Activity + ".log": Runtime.Print("Device log " + args[0] + ": " + args[1]); return null;
				case Activity + ".setAlarm": Runtime.Print("Device alarm " + args[0] + " in " + args[3] + " s: " + args[1] + " - " + args[2]); return null;
				case Activity + ".removeAlarm": Runtime.Print("Device alarm " + args[0] + " removed"); return null;
				case Activity + ".getContentResolver": return new AndroidJavaObject("android.content.ContentResolver");
				case Activity + ".getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
				case "android.content.pm.PackageManager.getInstallerPackageName": return null;
				case "android.provider.Settings$Secure.getString": return (string)args[1] == "android_id" ? AndroidId() : null;
				case "java/util/Locale.getDefault": return new AndroidJavaObject("java/util/Locale");
				case "java/util/Locale.toString":
					string name = CultureInfo.CurrentCulture.Name;
					return name.Length == 5 ? name.Replace('-', '_') : "en_US";
			}
			throw new NotSupportedException("The device has no " + cls + "." + member);
		}

		static string AndroidId()
		{
			string file = Path.Combine(Runtime.DataPath, "android_id");
			if (!File.Exists(file))
				File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
			return File.ReadAllText(file).Trim();
		}

		// Host hook for `pick FILE`: the gallery or camera asked for by pickImage/takePicture returns that file.
		public static void Pick(string file)
		{
			if (!imageAsked)
			{
				Runtime.Print("Device: no image was asked for");
				return;
			}
			imageAsked = false;
			GameObject.Find(callbackObject).SendMessage("onCropSucceed", Path.GetFullPath(file));
		}
	}
}
