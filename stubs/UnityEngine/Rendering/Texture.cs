// Stand-in for the Unity engine: textures and sprites (Texture2D pixels are really stored).
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
            // A new texture starts out opaque white.
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.white;
            name = "";
        }

        int Coord(int v, int size) => wrapMode == TextureWrapMode.Repeat ? ((v % size) + size) % size : Math.Min(Math.Max(v, 0), size - 1);

        public Color GetPixel(int x, int y) => m_Pixels[Coord(y, height) * width + Coord(x, width)];

        // Both formats keep each channel as a byte, so the stored value is rounded.
        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = (Color32)c;
        }

        // Uploading to a graphics card is not needed: pixels are read from memory.
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; name = ""; }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, name = "" };
    }
}
