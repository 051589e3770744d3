// Stand-in for Unity's Texture, Texture2D, Sprite and texture enums: pixel data kept in memory, nothing is uploaded.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Bilinear = 1
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        private readonly int texWidth;
        private readonly int texHeight;
        private readonly Color[] pixels;

        /// <summary>
        /// mipChain is ignored and no mip levels exist, unlike Unity, which builds a mip chain when
        /// it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            texWidth = width;
            texHeight = height;
            format = textureFormat;
            pixels = new Color[Math.Max(0, width * height)];
        }

        private TextureFormat format { get; }

        public override int width
        {
            get { return texWidth; }
            set { throw new NotSupportedException("Texture2D width cannot be set"); }
        }

        public override int height
        {
            get { return texHeight; }
            set { throw new NotSupportedException("Texture2D height cannot be set"); }
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data in the texture");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void Apply()
        {
        }
    }

    /// <summary>
    /// No Sprite.Create exists here, so no Sprite can be made, unlike Unity.
    /// </summary>
    public class Sprite : Object
    {
        private Sprite()
        {
        }
    }
}
