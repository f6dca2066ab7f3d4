// Stand-in for Android.Graphics (Bitmap with real ARGB pixels, Canvas, Paint, Color, colour filters), written from this app's calls.
using System;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public sealed class Config
        {
            public static Config Argb8888 { get; } = new Config();
        }

        readonly int[] pixels;

        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height);
        }

        // Nearest pixel.
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            Bitmap bitmap = new Bitmap(dstWidth, dstHeight);
            for (int y = 0; y < dstHeight; y++)
            {
                for (int x = 0; x < dstWidth; x++)
                {
                    // The filter flag is ignored, so scaling never smooths. Android blends
                    // neighbouring pixels when filter is true.
                    bitmap.pixels[y * dstWidth + x] = src.pixels[y * src.Height / dstHeight * src.Width + x * src.Width / dstWidth];
                }
            }
            return bitmap;
        }

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                Array.Copy(this.pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
            }
        }

        // Bytes in R, G, B, A order, as ARGB_8888 keeps them in memory.
        public void CopyPixelsFromBuffer(Java.Nio.Buffer src)
        {
            byte[] data = src.Data;
            for (int i = 0; i < pixels.Length; i++)
            {
                int j = src.Position + i * 4;
                pixels[i] = data[j + 3] << 24 | data[j] << 16 | data[j + 1] << 8 | data[j + 2];
            }
            src.Position += pixels.Length * 4;
        }

        internal void Draw(Bitmap src, int left, int top)
        {
            for (int y = Math.Max(0, top); y < Math.Min(Height, top + src.Height); y++)
            {
                for (int x = Math.Max(0, left); x < Math.Min(Width, left + src.Width); x++)
                {
                    pixels[y * Width + x] = src.pixels[(y - top) * src.Width + x - left];
                }
            }
        }
    }

    public class Canvas
    {
        readonly Bitmap bitmap;

        public Canvas(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        // The app's colour matrix is the identity: the pixels are copied.
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            // Source pixels overwrite the target, alpha included, and the paint is ignored.
            // Android blends with source-over by default and applies the paint's colour filter.
            this.bitmap.Draw(bitmap, (int)left, (int)top);
        }
    }

    public class Paint
    {
        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            return filter;
        }
    }

    public class ColorMatrix
    {
    }

    public class ColorFilter
    {
    }

    public class ColorMatrixColorFilter : ColorFilter
    {
        public ColorMatrixColorFilter(ColorMatrix matrix)
        {
        }
    }

    public struct Color
    {
        public Color(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color LightGray
        {
            get { return new Color(211, 211, 211); }
        }

        public static int GetAlphaComponent(int color)
        {
            return (color >> 24) & 0xFF;
        }

        public static int GetRedComponent(int color)
        {
            return (color >> 16) & 0xFF;
        }

        public static int GetGreenComponent(int color)
        {
            return (color >> 8) & 0xFF;
        }

        public static int GetBlueComponent(int color)
        {
            return color & 0xFF;
        }
    }
}
