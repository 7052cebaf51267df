// Host-side record of Unity's immediate-mode GUI (stand-in support, not part of the real engine): what GUI drew this frame and which button the host clicks.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUIRecorder
	{
		// Texts drawn by the last OnGUI pass: labels as drawn, buttons as "[text]".
		public static List<string> Labels = new List<string>();
		// Set by the host; the GUI.Button drawn with this text returns true once and clears it.
		public static string PendingClick;

		static string offered;

		// Called by the runtime before each frame's OnGUI pass. A click no button took during one pass is dropped, as a tap on nothing.
		public static void BeginFrame()
		{
			if (PendingClick != null && PendingClick == offered)
			{
				Runtime.Print("GUI: no button \"" + PendingClick + "\" to click");
				PendingClick = null;
			}
			offered = PendingClick;
			Labels = new List<string>();
		}

		// Records a button drawn with this id; true when it is the one the host clicks (by the text as seen: outer spaces do not show).
		internal static bool Button(string id)
		{
			Labels.Add("[" + id + "]");
			if (PendingClick == null || PendingClick != id.Trim()) return false;
			PendingClick = offered = null;
			return true;
		}
	}
}
