// Stand-in of the engine's textures (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		internal int w, h;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	// Pixels are kept as the format stores them (8 bits a channel, no alpha in RGB24), row by row
	// from the bottom row, as GetPixels returns them.
	public class Texture2D : Texture
	{
		readonly TextureFormat format;
		readonly bool mipmap;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			this.mipmap = mipmap;
			Allocate(width, height);
		}

		void Allocate(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
			Color blank = Stored(new Color(205f / 255f, 205f / 255f, 205f / 255f, 205f / 255f));
			for (int i = 0; i < pixels.Length; i++) pixels[i] = blank;
		}

		public int mipmapCount
		{
			get { return mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(w, h), 1), 2)) : 1; }
		}

		Color Stored(Color c)
		{
			return new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), format == TextureFormat.RGB24 ? 1f : Quantize(c.a));
		}
		static float Quantize(float v) { return (float)Math.Round(Mathf.Clamp01(v) * 255f) / 255f; }

		// Coordinates outside the texture are clamped or repeated as wrapMode says.
		int Wrap(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return i < 0 ? 0 : i >= size ? size - 1 : i;
			i %= size;
			return i < 0 ? i + size : i;
		}

		public Color GetPixel(int x, int y) { return pixels[Wrap(x, w) + Wrap(y, h) * w]; }
		public void SetPixel(int x, int y, Color color) { pixels[Wrap(x, w) + Wrap(y, h) * w] = Stored(color); }

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (!InBounds(x, y, blockWidth, blockHeight)) return new Color[0];
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(pixels, x + (y + j) * w, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (!InBounds(x, y, blockWidth, blockHeight)) return;
			if (colors == null || colors.Length != blockWidth * blockHeight)
			{
				Debug.LogError("SetPixels called with invalid number of pixels in the array");
				return;
			}
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					pixels[x + i + (y + j) * w] = Stored(colors[i + j * blockWidth]);
		}

		bool InBounds(int x, int y, int blockWidth, int blockHeight)
		{
			if (x >= 0 && y >= 0 && blockWidth >= 0 && blockHeight >= 0 && x + blockWidth <= w && y + blockHeight <= h) return true;
			Debug.LogError("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + w + ") or (" + y + " + " + blockHeight + " > " + h + ")");
			return false;
		}

		// u, v from 0 to 1 across the texture; texel centres sit at half-texel offsets.
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
			float tx = fx - x, ty = fy - y;
			Color bottom = Color.Lerp(GetPixel(x, y), GetPixel(x + 1, y), tx);
			Color top = Color.Lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		// Uploading and compressing change nothing here: the pixels stay readable as they are.
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		public void Compress(bool highQuality) { }

		// The contents after a resize are new (the engine leaves them undefined).
		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
		}
	}

	public class Cubemap : Texture
	{
		public Cubemap(int size, TextureFormat format, bool mipmap)
		{
			w = size;
			h = size;
		}
	}
}
