// Stand-in for Unity's GUIStyle and GUIStyleState, not the real engine: they hold their values.
using System;

namespace UnityEngine
{
	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public int fontSize;
		public bool wordWrap;
	}
}
