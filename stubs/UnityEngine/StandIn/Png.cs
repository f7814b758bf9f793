// Stand-in for the PNG codec inside Unity's ImageConversion (Texture2D.EncodeToPNG / LoadImage); host-side helper.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine.StandIn
{
    /// <summary>Real PNG: writes 8-bit RGBA; reads 8/16-bit gray, gray+alpha, RGB, RGBA and 8-bit palette, non-interlaced.</summary>
    public static class Png
    {
        private static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_CrcTable;

        #region Encode

        /// <summary>Pixels are bottom row first (Unity order).</summary>
        public static byte[] Encode(int width, int height, Color[] pixels)
        {
            var raw = new byte[(width * 4 + 1) * height];
            int o = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    raw[o++] = c.a;
                }
            }
            using (var ms = new MemoryStream())
            {
                ms.Write(s_Signature, 0, 8);
                var ihdr = new byte[13];
                PutUInt(ihdr, 0, (uint)width);
                PutUInt(ihdr, 4, (uint)height);
                ihdr[8] = 8;
                ihdr[9] = 6;
                WriteChunk(ms, "IHDR", ihdr);
                WriteChunk(ms, "IDAT", ZlibCompress(raw));
                WriteChunk(ms, "IEND", new byte[0]);
                return ms.ToArray();
            }
        }

        private static byte[] ZlibCompress(byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteByte(0x78);
                ms.WriteByte(0x9C);
                using (var ds = new DeflateStream(ms, CompressionMode.Compress, true))
                    ds.Write(data, 0, data.Length);
                var a = new byte[4];
                PutUInt(a, 0, Adler32(data));
                ms.Write(a, 0, 4);
                return ms.ToArray();
            }
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            PutUInt(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] t = Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            var crcInput = new byte[4 + data.Length];
            Array.Copy(t, crcInput, 4);
            Array.Copy(data, 0, crcInput, 4, data.Length);
            var crc = new byte[4];
            PutUInt(crc, 0, Crc32(crcInput));
            s.Write(crc, 0, 4);
        }

        #endregion

        #region Decode

        /// <summary>Decodes a PNG; pixels come out bottom row first (Unity order).</summary>
        public static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            try
            {
                return Decode(data, out width, out height, out pixels);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool Decode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            // Only PNG data is recognized here, so JPG bytes fail this signature check and give
            // false, while Unity's LoadImage also loads JPG files.
            if (data == null || data.Length < 8)
                return false;
            for (int i = 0; i < 8; i++)
                if (data[i] != s_Signature[i])
                    return false;
            int pos = 8;
            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (int)GetUInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (start + len + 4 > data.Length)
                    return false;
                uint crc = GetUInt(data, start + len);
                var crcInput = new byte[len + 4];
                Array.Copy(data, pos + 4, crcInput, 0, len + 4);
                if (Crc32(crcInput) != crc)
                    return false;
                switch (type)
                {
                    case "IHDR":
                        width = (int)GetUInt(data, start);
                        height = (int)GetUInt(data, start + 4);
                        bitDepth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = new byte[len];
                        Array.Copy(data, start, palette, 0, len);
                        break;
                    case "tRNS":
                        trns = new byte[len];
                        Array.Copy(data, start, trns, 0, len);
                        break;
                    case "IDAT":
                        idat.Write(data, start, len);
                        break;
                }
                pos = start + len + 4;
                if (type == "IEND")
                    break;
            }
            if (width <= 0 || height <= 0 || interlace != 0)
                return false;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (!(bitDepth == 8 || (bitDepth == 16 && colorType != 3)))
                return false;
            if (colorType == 3 && palette == null)
                return false;
            int bpp = channels * bitDepth / 8;
            int stride = width * bpp;
            byte[] raw = ZlibDecompress(idat.ToArray());
            if (raw.Length < (stride + 1) * height)
                return false;
            var cur = new byte[stride];
            var prev = new byte[stride];
            pixels = new Color[width * height];
            int r = 0;
            for (int row = 0; row < height; row++)
            {
                int filter = raw[r++];
                Array.Copy(raw, r, cur, 0, stride);
                r += stride;
                Unfilter(filter, cur, prev, bpp);
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                    pixels[y * width + x] = ReadPixel(cur, x * bpp, colorType, bitDepth, palette, trns);
                var t = prev;
                prev = cur;
                cur = t;
            }
            return true;
        }

        private static void Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
        {
            for (int i = 0; i < cur.Length; i++)
            {
                int a = i >= bpp ? cur[i - bpp] : 0;
                int b = prev[i];
                int c = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 0: add = 0; break;
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) / 2; break;
                    case 4: add = Paeth(a, b, c); break;
                    default: throw new InvalidDataException("bad PNG filter");
                }
                cur[i] = (byte)(cur[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
                return a;
            return pb <= pc ? b : c;
        }

        private static Color ReadPixel(byte[] row, int o, int colorType, int bitDepth, byte[] palette, byte[] trns)
        {
            int step = bitDepth / 8;
            Func<int, byte> s = k => row[o + k * step];
            switch (colorType)
            {
                case 0:
                    return new Color32(s(0), s(0), s(0), 255);
                case 2:
                    return new Color32(s(0), s(1), s(2), 255);
                case 3:
                {
                    int idx = row[o];
                    byte alpha = trns != null && idx < trns.Length ? trns[idx] : (byte)255;
                    if (idx * 3 + 2 >= palette.Length)
                        return new Color32(0, 0, 0, alpha);
                    return new Color32(palette[idx * 3], palette[idx * 3 + 1], palette[idx * 3 + 2], alpha);
                }
                case 4:
                    return new Color32(s(0), s(0), s(0), s(1));
                default:
                    return new Color32(s(0), s(1), s(2), s(3));
            }
        }

        private static byte[] ZlibDecompress(byte[] data)
        {
            using (var input = new MemoryStream(data, 2, data.Length - 2))
            using (var ds = new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                ds.CopyTo(output);
                return output.ToArray();
            }
        }

        #endregion

        #region Checksums

        public static uint Crc32(byte[] data)
        {
            if (s_CrcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
                crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        public static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        private static void PutUInt(byte[] buf, int o, uint v)
        {
            buf[o] = (byte)(v >> 24);
            buf[o + 1] = (byte)(v >> 16);
            buf[o + 2] = (byte)(v >> 8);
            buf[o + 3] = (byte)v;
        }

        private static uint GetUInt(byte[] buf, int o)
        {
            return ((uint)buf[o] << 24) | ((uint)buf[o + 1] << 16) | ((uint)buf[o + 2] << 8) | buf[o + 3];
        }

        #endregion
    }
}
