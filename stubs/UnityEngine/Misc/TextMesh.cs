// Stand-in for Unity's TextMesh component, not the real engine: holds its text.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
	}
}
