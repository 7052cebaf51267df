// Stand-in for Unity's UI Text component (UnityEngine.UI), not the real engine: holds its text.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		public string text = "";
	}
}
