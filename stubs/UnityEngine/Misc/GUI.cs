// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI), not the real engine: nothing is drawn; labels and buttons are recorded in GUIRecorder.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		public static Color contentColor = Color.white;

		public static void Label(Rect position, string text) { GUIRecorder.Labels.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { GUIRecorder.Labels.Add(text); }

		public static bool Button(Rect position, string text) { return Button(position, text, null); }

		// A button without text is known by its background texture's name, else by its style's name.
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			string id = text;
			if (string.IsNullOrEmpty(id) && style != null)
				id = style.normal.background != null ? style.normal.background.name : style.name;
			return GUIRecorder.Button(id);
		}

		public static void DrawTexture(Rect position, Texture image) { }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
