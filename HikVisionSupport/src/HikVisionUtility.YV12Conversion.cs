/*
 * The other half of HikVisionUtility: ConvertYV12toBGR, which its callers use on decoded camera frames.
 */
using System;
using System.Runtime.InteropServices;
using Emgu.CV;
using Emgu.CV.Structure;

namespace HikVisionSupport
{
    public partial class HikVisionUtility
    {
        /// <summary>
        /// Converts a YV12 frame (a width x height Y plane, then V and U planes at half width and half height)
        /// to a BGR image, with the BT.601 video-range formulas:
        /// R = 1.164(Y-16) + 1.596(V-128), G = 1.164(Y-16) - 0.813(V-128) - 0.391(U-128),
        /// B = 1.164(Y-16) + 2.018(U-128), each clamped to 0..255.
        /// </summary>
        public static Image<Bgr, Byte> ConvertYV12toBGR(IntPtr pBuf, int width, int height)
        {
            int cw = Math.Max(1, width / 2), ch = Math.Max(1, height / 2);
            byte[] yuv = new byte[width * height + 2 * cw * ch];
            Marshal.Copy(pBuf, yuv, 0, yuv.Length);
            int vPlane = width * height, uPlane = vPlane + cw * ch;

            int step = (width * 3 + 3) & ~3;
            byte[] bgr = new byte[step * height];
            for (int y = 0; y < height; y++)
            {
                int crow = Math.Min(y / 2, ch - 1) * cw;
                for (int x = 0; x < width; x++)
                {
                    int c = crow + Math.Min(x / 2, cw - 1);
                    int yy = 1192 * (yuv[y * width + x] - 16); // 1.164 * 1024
                    int v = yuv[vPlane + c] - 128, u = yuv[uPlane + c] - 128;
                    int o = y * step + x * 3;
                    bgr[o] = Clamp((yy + 2066 * u) >> 10);
                    bgr[o + 1] = Clamp((yy - 833 * v - 400 * u) >> 10);
                    bgr[o + 2] = Clamp((yy + 1634 * v) >> 10);
                }
            }

            Image<Bgr, Byte> image = new Image<Bgr, Byte>(width, height);
            image.Bytes = bgr;
            return image;
        }

        private static byte Clamp(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }
    }
}
