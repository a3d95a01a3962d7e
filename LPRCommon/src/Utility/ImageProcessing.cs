using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace LPRCommon.Utility
{
    public static class ImageProcessing
    {
        /// <summary>
        /// Writes text in the bottom-right corner of a JPEG image (white on a dark shadow) and
        /// returns the new JPEG bytes. Empty text leaves the picture as it is, re-encoded.
        /// </summary>
        public static byte[] WatermarkImage(byte[] jpegData, string text)
        {
            using (MemoryStream input = new MemoryStream(jpegData))
            using (Bitmap bitmap = new Bitmap(input))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    using (Font font = new Font(FontFamily.GenericSansSerif, System.Math.Max(8, bitmap.Height / 40)))
                    {
                        SizeF size = g.MeasureString(text, font);
                        float x = bitmap.Width - size.Width - 4, y = bitmap.Height - size.Height - 4;
                        g.DrawString(text, font, Brushes.Black, x + 1, y + 1);
                        g.DrawString(text, font, Brushes.White, x, y);
                    }
                }
                using (MemoryStream output = new MemoryStream())
                {
                    bitmap.Save(output, ImageFormat.Jpeg);
                    return output.ToArray();
                }
            }
        }
    }
}
