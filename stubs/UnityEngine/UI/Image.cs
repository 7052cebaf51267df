// Stand-in for Unity's UI Image and RawImage components (UnityEngine.UI), not the real engine: they hold their sprite or texture.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}
}
