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

		// Called by the runtime before each frame's OnGUI pass.
		public static void BeginFrame() { Labels = new List<string>(); }
	}
}
