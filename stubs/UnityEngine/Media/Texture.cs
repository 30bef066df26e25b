// Stand-in for the Unity engine (not rebuilt here): textures, render targets and materials; sizes are kept, nothing is drawn.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public abstract class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        [SerializeField] FilterMode m_FilterMode = FilterMode.Bilinear;

        public int width => m_Width;
        public int height => m_Height;
        public FilterMode filterMode { get => m_FilterMode; set => m_FilterMode = value; }

        internal override string Show() => $"texture {m_Width}x{m_Height}";
    }

    public class Texture2D : Texture
    {
        internal Texture2D() : this(4, 4) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
        }

        public bool LoadImage(byte[] data)
        {
            bool png = data != null && data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            bool jpeg = data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpeg) return false;
            try
            {
                ImageResult image = ImageResult.FromMemory(data);
                m_Width = image.Width;
                m_Height = image.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            return true;
        }

        public void Apply(bool updateMipmaps = true) { }
        /// <summary>
        /// No pixels are read here, while Unity copies the given rectangle of the active render
        /// target into the texture at destX, destY.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Draws nothing and leaves RenderTexture.active as it was, whereas Unity copies source
        /// into dest and makes dest the active render target.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
    }

    public class Material : Object
    {
        [SerializeField] Texture m_MainTexture;

        internal Material() { }

        public Texture mainTexture { get => m_MainTexture; set => m_MainTexture = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;

        public Material material { get => m_Material ? m_Material : m_Material = new Material(); set => m_Material = value; }

        internal override string Show() => material.mainTexture ? material.mainTexture.Show() : "no texture";
    }

    public class MeshRenderer : Renderer { }
}
