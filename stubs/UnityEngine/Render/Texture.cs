// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Cubemap (Unity engine).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Textures keep four RGBA bytes per pixel in memory whatever their format, and rows run
    /// bottom-up. A RenderTexture has no GPU surface, so ReadPixels copies bytes straight from
    /// RenderTexture.active.
    /// </summary>
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum TextureWrapMode { Repeat }

    public class Texture : Object
    {
        internal byte[] pixels;
        int m_Width, m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public TextureWrapMode wrapMode { get; set; }

        internal void Allocate(int w, int h)
        {
            m_Width = w; m_Height = h;
            pixels = new byte[Math.Max(0, w * h * 4)];
        }

        internal byte[] Pixels => pixels ?? (pixels = new byte[Math.Max(0, width * height * 4)]);

        internal void Fill(Color c)
        {
            var p = Pixels;
            byte r = B(c.r), g = B(c.g), b = B(c.b), a = B(c.a);
            for (int i = 0; i < p.Length; i += 4) { p[i] = r; p[i + 1] = g; p[i + 2] = b; p[i + 3] = a; }
        }

        internal static byte B(float v) => (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D s_White;

        Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and no mip levels are kept, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        public static Texture2D whiteTexture => s_White ?? (s_White = Solid(new Color(1, 1, 1, 1)));

        static Texture2D Solid(Color c)
        {
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            t.Fill(c);
            return t;
        }

        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return new Color(0, 0, 0, 0);
            x = Wrap(x, width); y = Wrap(y, height);
            int i = (y * width + x) * 4;
            var p = Pixels;
            return new Color(p[i] / 255f, p[i + 1] / 255f, p[i + 2] / 255f, p[i + 3] / 255f);
        }

        int Wrap(int v, int size) => wrapMode == TextureWrapMode.Repeat ? ((v % size) + size) % size : Mathf.Clamp(v, 0, size - 1);

        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            int i = (y * width + x) * 4;
            var p = Pixels;
            p[i] = B(c.r); p[i + 1] = B(c.g); p[i + 2] = B(c.b); p[i + 3] = B(Alpha(c.a));
        }

        float Alpha(float a) => format == TextureFormat.RGB24 || format == TextureFormat.RGB565 ? 1f : a;

        public Color[] GetPixels()
        {
            var r = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) r[y * width + x] = GetPixel(x, y);
            return r;
        }

        public void SetPixels(Color[] colors)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) SetPixel(x, y, colors[y * width + x]);
        }

        /// <summary>
        /// Apply does nothing here, because reads and writes share one byte array. In Unity it
        /// uploads changes to the GPU.
        /// </summary>
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    Color c = new Color(0, 0, 0, 1);
                    int x = sx + i, y = sy + j;
                    if (rt != null && x >= 0 && y >= 0 && x < rt.width && y < rt.height)
                    {
                        int k = (y * rt.width + x) * 4;
                        var p = rt.Pixels;
                        c = new Color(p[k] / 255f, p[k + 1] / 255f, p[k + 2] / 255f, p[k + 3] / 255f);
                    }
                    SetPixel(destX + i, destY + j, c);
                }
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { Allocate(8, 8); Fill(new Color(1, 0, 1, 1)); return false; }
            format = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            Allocate(img.Width, img.Height);
            int row = img.Width * 4;
            for (int y = 0; y < img.Height; y++)
                Buffer.BlockCopy(img.Data, (img.Height - 1 - y) * row, pixels, y * row, row);
            return true;
        }

        byte[] TopDown(out StbImageWriteSharp.ColorComponents comps)
        {
            bool rgb = format == TextureFormat.RGB24 || format == TextureFormat.RGB565;
            int n = rgb ? 3 : 4;
            comps = rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
            var src = Pixels;
            var r = new byte[width * height * n];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = (y * width + x) * 4, d = ((height - 1 - y) * width + x) * n;
                    for (int c = 0; c < n; c++) r[d + c] = src[s + c];
                }
            return r;
        }

        public byte[] EncodeToPNG()
        {
            var data = TopDown(out var comps);
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, comps, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            var data = TopDown(out var comps);
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(data, width, height, comps, ms, quality);
                return ms.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        RenderTexture() : this(256, 256, 24) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.depth = depth;
            this.format = format;
            Allocate(width, height);
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            for (int i = 0; i < s_Pool.Count; i++)
            {
                var t = s_Pool[i];
                // A pooled texture is reused whenever width, height and format match, whatever its
                // depth. Unity also matches depth and other settings.
                if (t != null && t.width == width && t.height == height && t.format == format)
                {
                    s_Pool.RemoveAt(i);
                    return t;
                }
            }
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public void Release() { pixels = null; }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_Pool.Contains(temp)) s_Pool.Add(temp);
        }
    }

    public sealed class Cubemap : Texture
    {
        Cubemap() { }
    }
}
