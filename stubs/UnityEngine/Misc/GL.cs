// Stand-in for Unity's low-level drawing (UnityEngine.GL), not the real engine: nothing is rendered, so every call does nothing.
namespace UnityEngine
{
	public static class GL
	{
		public const int LINES = 1;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void Vertex(Vector3 v) { }
		public static void End() { }
	}
}
