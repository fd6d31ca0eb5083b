/*
 * Stand-in for the engine's textures, sprites and resources (Unity can't run here). Pixels are
 * kept bottom row first, as the engine keeps them; PNG and JPG go through StbImageSharp and
 * StbImageWriteSharp. Resources are read from the Resources folder beside the build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
        public FilterMode filterMode;
    }

    public class Texture2D : Texture
    {
        int w, h;
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            pixels = new Color32[w * h];
            name = "";
        }

        public override int width => w;
        public override int height => h;

        // Takes the size of the decoded picture; false, with the texture unchanged, when it can't.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            w = image.Width;
            h = image.Height;
            pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return true;
        }

        /// <summary>
        /// Does nothing, since set pixels are read straight from the array; Unity needs it to
        /// upload them.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG() => Encode((writer, data, stream) => writer.WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream));

        public byte[] EncodeToJPG() => Encode((writer, data, stream) => writer.WriteJpg(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75));

        byte[] Encode(Action<ImageWriter, byte[], Stream> write)
        {
            byte[] data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    int i = ((h - 1 - y) * w + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            using MemoryStream stream = new MemoryStream();
            write(new ImageWriter(), data, stream);
            return stream.ToArray();
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();

        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < w && y >= 0 && y < h) pixels[y * w + x] = color;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The rect, pivot and pixelsPerUnit are ignored and the sprite holds the whole
            // texture; Unity cuts the sprite from rect.
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class SpriteRenderer : MonoBehaviour
    {
        public Sprite sprite;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();

        // A PNG at Resources/<path>.png beside the build; null when there is none.
        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out Texture2D texture))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
                if (File.Exists(file))
                {
                    texture = new Texture2D(1, 1) { name = Path.GetFileName(path) };
                    texture.LoadImage(File.ReadAllBytes(file));
                }
                loaded[path] = texture;
            }
            if (texture == null) return null;
            if (typeof(T) == typeof(Sprite)) return (T)(Object)Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            // Only textures and sprites come back; any other asset type gives null, where Unity
            // loads it.
            return texture as T;
        }
    }
}
