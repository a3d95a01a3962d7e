// Stand-in for the AForge.NET core and imaging parts the suite uses (IntPoint, Imaging.Drawing.Line), which the
// suite's build does not take from a registry. Written from the suite's callers: only the members they use,
// working on System.Drawing bitmap data.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge
{
    [Serializable]
    public struct IntPoint
    {
        public int X;
        public int Y;
        public IntPoint(int x, int y) { X = x; Y = y; }
    }
}

namespace AForge.Imaging
{
    public static class Drawing
    {
        /// <summary>Draws a one-pixel line (clipped to the image) on locked 8bpp grey, 24bpp or 32bpp data; on
        /// colour data a colour with alpha below 255 is blended over the pixels.</summary>
        public static void Line(BitmapData imageData, IntPoint point1, IntPoint point2, Color color)
        {
            int bpp = Image.GetPixelFormatSize(imageData.PixelFormat) / 8;
            if (bpp != 1 && bpp != 3 && bpp != 4)
                throw new ArgumentException("Unsupported pixel format of the source image.");
            int x0 = point1.X, y0 = point1.Y, x1 = point2.X, y1 = point2.Y;
            int dx = Math.Abs(x1 - x0), dy = -Math.Abs(y1 - y0), sx = x0 < x1 ? 1 : -1, sy = y0 < y1 ? 1 : -1, err = dx + dy;
            byte[] px = new byte[4];
            while (true)
            {
                if (x0 >= 0 && y0 >= 0 && x0 < imageData.Width && y0 < imageData.Height)
                {
                    IntPtr p = imageData.Scan0 + y0 * imageData.Stride + x0 * bpp;
                    if (bpp == 1)
                        Marshal.WriteByte(p, (byte)(0.2125 * color.R + 0.7154 * color.G + 0.0721 * color.B));
                    else
                    {
                        Marshal.Copy(p, px, 0, bpp);
                        double a = color.A / 255.0;
                        px[0] = (byte)(color.B * a + px[0] * (1 - a));
                        px[1] = (byte)(color.G * a + px[1] * (1 - a));
                        px[2] = (byte)(color.R * a + px[2] * (1 - a));
                        Marshal.Copy(px, 0, p, 3);
                    }
                }
                if (x0 == x1 && y0 == y1) break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x0 += sx; }
                if (e2 <= dx) { err += dx; y0 += sy; }
            }
        }
    }
}

