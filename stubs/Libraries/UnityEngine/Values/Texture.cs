// Stand-in for Unity's Texture, Texture2D, TextureFormat, ImageConversion, Sprite and Material: textures hold a size and
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;   // null while blank (all clear)
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { base.width = width; base.height = height; format = textureFormat; }
        public TextureFormat format { get; private set; }

        Color[] Pixels => pixels ??= new Color[Math.Max(0, width * height)];
        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            // Out-of-range coordinates are always clamped to the edge pixel here, whereas Unity
            // follows the texture's wrap mode, which repeats by default.
            x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            return pixels == null ? Color.clear : pixels[y * width + x];
        }
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy); float tx = fx - x0, ty = fy - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx), ty);
        }
        public Color[] GetPixels() => GetPixels(0);
        /// <summary>
        /// The mip level is ignored and the full-size pixels come back, whereas Unity returns the
        /// pixels of the level asked for.
        /// </summary>
        public Color[] GetPixels(int miplevel) => (Color[])Pixels.Clone();
        public Color32[] GetPixels32() => Array.ConvertAll(Pixels, c => (Color32)c);
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        public void SetPixels(Color[] colors) => SetPixels(colors, 0);
        public void SetPixels(Color[] colors, int miplevel)
        {
            if (colors == null || colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color[])colors.Clone();
        }
        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));
        public bool Resize(int width, int height) { base.width = width; base.height = height; pixels = null; return true; }
        public void Apply() { }
        /// <summary>Nothing is drawn, so the screen has nothing to read: the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        internal bool Load(byte[] data)
        {
            // Only the size is read, from a PNG header or a JPEG start-of-frame segment, and the
            // pixels stay blank, unlike Unity's LoadImage, which decodes the image into them.
            if (!ImageSize(data, out int w, out int h)) return false;
            width = w; height = h; pixels = null; format = TextureFormat.RGBA32;
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19]; h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 8 < d.Length;)   // JPEG: walk the segments to a start-of-frame marker
            {
                if (d[i] != 0xFF) return false;
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
            }
            return false;
        }

        internal byte[] Png()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)   // PNG rows run top-down, Unity's bottom-up
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++) { Color32 c = GetPixel(x, y); z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b); z.WriteByte(c.a); }
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Be(ihdr, 0, (uint)width); Be(ihdr, 4, (uint)height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Be(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; Be(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFF;
            void Crc(byte[] b, int from) { for (int i = from; i < b.Length; i++) { crc ^= b[i]; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); } }
            Crc(head, 4); Crc(data, 0);
            var tail = new byte[4]; Be(tail, 0, ~crc);
            s.Write(head); s.Write(data); s.Write(tail);
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.Load(data);
        /// <summary>No JPEG encoder in the stand-in: the same pixels come out PNG-encoded.</summary>
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.Png();
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }

    public class Material : Object
    {
        /// <summary>
        /// Only the main texture, colour and name are copied, and textures set under other names
        /// are not, whereas Unity's copy constructor copies every property of the source.
        /// </summary>
        public Material(Material source) { mainTexture = source?.mainTexture; color = source?.color ?? Color.white; name = source?.name; }
        public Material() { }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; else textures[name] = value; }
        /// <summary>A texture the shader's art would hold and nobody set is blank (missing art is blank).</summary>
        public Texture GetTexture(string name) => name == "_MainTex" ? mainTexture : textures.TryGetValue(name, out var t) ? t : textures[name] = new Texture2D(128, 64);
    }
}
