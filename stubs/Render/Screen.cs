// Plain stand-in for Unity's screen, display, quality, cursor and screenshot API (UnityEngine): no window, a fixed desktop.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, Windowed = 3 }
    public enum CursorLockMode { None, Locked }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// Always these six fixed modes at 60 Hz; Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            R(1280, 720), R(1366, 768), R(1600, 900), R(1920, 1080), R(2560, 1440), R(3840, 2160),
        };
        static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            // Takes effect at once and ignores preferredRefreshRate; Unity applies the change when
            // the current frame ends.
            Screen.width = Math.Max(1, width);
            Screen.height = Math.Max(1, height);
            fullScreenMode = fullscreenMode;
        }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// Fixed values here; Unity reports the monitor's native resolution.
        /// </summary>
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class ScreenCapture
    {
        // Writes a blank (black) PNG of the screen's size times superSize; relative paths are from the current folder.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int s = Math.Max(1, superSize), w = Screen.width * s, h = Screen.height * s;
            string path = Path.GetFullPath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file is written during this call; Unity captures the frame only after it has
            // been rendered.
            using var file = File.Create(path);
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = 2; // 8-bit RGB
            Chunk(file, "IHDR", ihdr);
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 3]; // filter 0, black pixels
                for (int y = 0; y < h; y++) z.Write(row);
            }
            Chunk(file, "IDAT", data.ToArray());
            Chunk(file, "IEND", new byte[0]);
        }

        static void BE(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream o, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            BE(tail, 0, crc);
            o.Write(head); o.Write(data); o.Write(tail);
        }

        static uint Crc(uint c, byte[] b, int start, int count)
        {
            for (int i = start; i < start + count; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            return c;
        }
    }
}
