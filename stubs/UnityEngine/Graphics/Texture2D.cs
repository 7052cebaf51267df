// Stand-in for Unity's Texture2D: real RGBA32 pixels (row 0 at the bottom), PNG/JPG through the Stb libraries. Not the real engine.
using System;
using System.IO;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color32[] pixels;
		Texture2D owner;		// the texture whose pixel array this is: a copy made by Instantiate copies it before writing
		public TextureFormat format { get; private set; }

		Texture2D() { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color32[width * height];
			owner = this;
		}

		Color32[] Writable()
		{
			if (!ReferenceEquals(owner, this)) { pixels = (Color32[])pixels.Clone(); owner = this; }
			return pixels;
		}

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult img;
			try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null) return false;
			width = img.Width;
			height = img.Height;
			pixels = new Color32[width * height];
			owner = this;
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
				}
			return true;
		}

		// Rows top first, as the image files store them
		byte[] TopDownBytes()
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream s = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
				return s.ToArray();
			}
		}

		public byte[] EncodeToJPG() => EncodeToJPG(75);
		public byte[] EncodeToJPG(int quality)
		{
			using (MemoryStream s = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, quality);
				return s.ToArray();
			}
		}

		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
			else { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
			return y * width + x;
		}

		public Color GetPixel(int x, int y) => pixels[Index(x, y)];
		public void SetPixel(int x, int y, Color color) => Writable()[Index(x, y)] = color;
		public Color[] GetPixels() => GetPixels(0);
		/// <summary>
		/// There are no mipmaps here, so miplevel is ignored and the full image is always returned;
		/// Unity returns the smaller level.
		/// </summary>
		public Color[] GetPixels(int miplevel) => Array.ConvertAll(pixels, c => (Color)c);
		public Color32[] GetPixels32() => GetPixels32(0);
		public Color32[] GetPixels32(int miplevel) => (Color32[])pixels.Clone();
		public void SetPixels(Color[] colors) => SetPixels(colors, 0);
		public void SetPixels(Color[] colors, int miplevel) { Color32[] p = Writable(); for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i]; }
		public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
		public void SetPixels32(Color32[] colors, int miplevel) => Array.Copy(colors, Writable(), Math.Min(colors.Length, pixels.Length));
		/// <summary>
		/// Apply does nothing here because reads use the same pixel array; Unity uploads the
		/// changes to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
			owner = this;
			return true;
		}
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}
	}
}
