// Stand-in for Unity's UnityEngine.Texture2D (the Unity Editor is not available here).
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        // Row 0 is the bottom row, as in Unity.
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain argument is ignored and no mip levels are kept, while Unity allocates a
        /// full mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        public override int width
        {
            get { return m_Width; }
            set { throw new Exception("not implemented; use Resize"); }
        }

        public override int height
        {
            get { return m_Height; }
            set { throw new Exception("not implemented; use Resize"); }
        }

        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0)
                return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
                return;
            m_Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data available");
            for (int i = 0; i < colors.Length; i++)
                m_Pixels[i] = colors[i];
        }

        /// <summary>
        /// Unity uploads pending pixel changes to the GPU here, but in this stub pixels live only
        /// in m_Pixels and are read back directly, so both Apply overloads do nothing.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>Reads from RenderTexture.active; nothing is rendered here, so the pixels are those of the render texture (blank).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : Color.black);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            ReadPixels(source, destX, destY);
        }

        public byte[] EncodeToPNG()
        {
            return StandIn.Png.Encode(m_Width, m_Height, m_Pixels);
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // The markNonReadable argument is ignored here, while in Unity passing true frees the
            // CPU copy so the texture can no longer be read back.
            if (!StandIn.Png.TryDecode(data, out int w, out int h, out Color[] pixels))
            {
                // Unity shows an 8x8 red-ish "?" texture for unreadable data and returns false.
                Resize(8, 8);
                for (int i = 0; i < m_Pixels.Length; i++)
                    m_Pixels[i] = new Color(1f, 0f, 1f, 1f);
                return false;
            }
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            return true;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(Texture2D tex)
        {
            return tex.EncodeToPNG();
        }

        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            return tex.LoadImage(data);
        }

        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            return tex.LoadImage(data, markNonReadable);
        }
    }
}
