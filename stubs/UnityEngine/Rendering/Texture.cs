// Stand-in for Unity's textures and sprites: they keep their size (read from a PNG header) and bytes; nothing is drawn.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] m_Data = new byte[0];

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        internal static Texture2D FromFile(string file)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(file));
            return texture;
        }

        // Reads the size from a PNG or JPEG header and keeps the bytes.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            m_Data = data;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = ReadInt(data, 16);
                height = ReadInt(data, 20);
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length; i++)
                    if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
                    {
                        height = data[i + 5] << 8 | data[i + 6];
                        width = data[i + 7] << 8 | data[i + 8];
                        return true;
                    }
            }
            return false;
        }

        private static int ReadInt(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];

        /// <summary>
        /// Returns the stored bytes unchanged, so JPEG or raw data comes back as given; Unity
        /// encodes the texture's pixels into a new PNG.
        /// </summary>
        public byte[] EncodeToPNG() => m_Data;

        public void LoadRawTextureData(byte[] data) => m_Data = data;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
    }
}
