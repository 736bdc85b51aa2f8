// A plain stand-in for the Unity engine (not the engine): textures, the screen's frame and
// Resources, only the members that src/ calls. Pixels are kept bottom row first, as the engine
// keeps them; PNG files are read with StbImageSharp and written with StbImageWriteSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public class Texture : Object {
		public int width { get; protected set; }
		
		public int height { get; protected set; }
	}
	
	public class Texture2D : Texture {
		private Color[] pixels;
		
		public Texture2D(int width, int height) { Resize(width, height); }
		
		public Texture2D(int width, int height, TextureFormat format, bool mipmaps) : this(width, height) { }
		
		private void Resize(int newWidth, int newHeight) {
			width = newWidth;
			height = newHeight;
			pixels = new Color[newWidth * newHeight];
		}
		
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
			return block;
		}
		
		private void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] block) {
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(block, row * blockWidth, pixels, (y + row) * width + x, blockWidth);
		}
		
		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
		
		// Nothing to upload: no graphics card is driven here.
		public void Apply() { }
		
		// Copies from the frame that the renderer would have drawn.
		public void ReadPixels(Rect source, int destX, int destY) {
			int blockWidth = (int)source.width, blockHeight = (int)source.height;
			SetPixels(destX, destY, blockWidth, blockHeight, Screen.frame.GetPixels((int)source.x, (int)source.y, blockWidth, blockHeight));
		}
		
		// Packs the non-null textures, tallest first in rows, into the smallest power-of-two square
		// that holds them; returns one 0..1 rect per slot, origin bottom-left, empty for a null slot.
		public Rect[] PackTextures(Texture2D[] textures, int padding) {
			int[] order = Enumerable.Range(0, textures.Length).Where(i => textures[i] != null).OrderByDescending(i => textures[i].height).ToArray();
			var place = new (int x, int y)[textures.Length];
			int size = 1;
			while (!Place(textures, order, padding, size, place))
				size *= 2;
			
			Resize(size, size);
			Rect[] rects = new Rect[textures.Length];
			foreach (int i in order) {
				Texture2D texture = textures[i];
				SetPixels(place[i].x, place[i].y, texture.width, texture.height, texture.pixels);
				rects[i] = new Rect((float)place[i].x / size, (float)place[i].y / size, (float)texture.width / size, (float)texture.height / size);
			}
			return rects;
		}
		
		private static bool Place(Texture2D[] textures, int[] order, int padding, int size, (int x, int y)[] place) {
			int x = 0, y = 0, rowHeight = 0;
			foreach (int i in order) {
				Texture2D texture = textures[i];
				if (x + texture.width > size) {
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				if (x + texture.width > size || y + texture.height > size)
					return false;
				place[i] = (x, y);
				x += texture.width + padding;
				rowHeight = Math.Max(rowHeight, texture.height);
			}
			return true;
		}
		
		// PNG rows run top first: pixel i of the file is this one of the texture.
		private int FromTop(int i) { return (height - 1 - i / width) * width + i % width; }
		
		private static byte ToByte(float channel) { return (byte)Mathf.RoundToInt(Math.Clamp(channel, 0f, 1f) * 255f); }
		
		public byte[] EncodeToPNG() {
			byte[] rgba = new byte[pixels.Length * 4];
			for (int i = 0; i < pixels.Length; i++) {
				Color c = pixels[FromTop(i)];
				rgba[i * 4] = ToByte(c.r);
				rgba[i * 4 + 1] = ToByte(c.g);
				rgba[i * 4 + 2] = ToByte(c.b);
				rgba[i * 4 + 3] = ToByte(c.a);
			}
			using MemoryStream stream = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			return stream.ToArray();
		}
		
		internal static Texture2D LoadPNG(byte[] data) {
			StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			Texture2D texture = new Texture2D(image.Width, image.Height);
			for (int i = 0; i < texture.pixels.Length; i++)
				texture.pixels[texture.FromTop(i)] = new Color(image.Data[i * 4] / 255f, image.Data[i * 4 + 1] / 255f, image.Data[i * 4 + 2] / 255f, image.Data[i * 4 + 3] / 255f);
			return texture;
		}
	}
	
	// The screen: the host side (the example or a test) sets the frame that the renderer would draw.
	public static class Screen {
		public static Texture2D frame;
		
		public static int width { get { return frame.width; } }
		
		public static int height { get { return frame.height; } }
	}
	
	public static class Resources {
		// Loaded assets by path. The host side puts here what the engine's editor would have made,
		// such as a prebuilt UIAtlas.
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		
		// Reads <path>.png under the Resources folder beside the running program; the same path
		// gives the same object every time.
		public static Object Load(string path, Type systemTypeInstance) {
			if (!assets.TryGetValue(path, out Object asset)) {
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
				if (!File.Exists(file))
					return null;
				asset = assets[path] = Texture2D.LoadPNG(File.ReadAllBytes(file));
				asset.name = Path.GetFileName(path);
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
