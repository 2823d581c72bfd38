// Stand-in for UnityEngine.ScreenCapture: writes the screen as a PNG; nothing is rendered, so the image is the main camera's background colour.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        /// <summary>Saves the screen, superSize times larger, to the file (relative paths from the working folder).</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = Mathf.Max(1, superSize), w = Screen.width * scale, h = Screen.height * scale;
            Camera cam = Camera.main;
            Color32 bg = cam != null ? cam.backgroundColor : Color.black;
            try
            {
                // The file is written at once, before the call returns. Unity captures at the end
                // of the current frame, so there the file appears only later.
                File.WriteAllBytes(Path.GetFullPath(filename), Png(w, h, bg));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Failed to store screen shot (" + filename + "): " + e.Message);
            }
        }

        // An RGB PNG of one colour.
        static byte[] Png(int w, int h, Color32 c)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 3];
                for (int x = 0; x < w; x++) { row[1 + x * 3] = c.r; row[2 + x * 3] = c.g; row[3 + x * 3] = c.b; }
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, w);
            BigEndian(header, 4, h);
            header[8] = 8;  // bits per channel
            header[9] = 2;  // RGB
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[12 + data.Length];
            BigEndian(buf, 0, data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            Array.Copy(data, 0, buf, 8, data.Length);
            BigEndian(buf, 8 + data.Length, (int)Crc(buf, 4, 4 + data.Length));
            s.Write(buf, 0, buf.Length);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint Crc(byte[] b, int start, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
