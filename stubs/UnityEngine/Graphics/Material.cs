// Stand-in for Unity's Material and Shader (colour and texture properties by name), not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		/// <summary>
		/// A shader is returned for any name here, while Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}
		Material() { }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
		public void SetColor(string name, Color value) => colors[name] = value;
		public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
		public void SetTexture(string name, Texture value) => textures[name] = value;
		public bool SetPass(int pass) => true;
	}
}
