/*
 * The toolbar images of the main window. The artwork is not part of the sources, so each image is
 * a placeholder made in code: a 32x32 transparent bitmap with a plain symbol (e.g. "+" for add
 * camera), enough to tell the buttons apart. Each property returns a new bitmap, as resource
 * properties do.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LPRServer.Properties
{
    internal class Resources
    {
        internal static Bitmap addcamera { get { return Placeholder("+", Color.DarkGreen); } }
        internal static Bitmap deletecamera { get { return Placeholder("\u2212", Color.DarkRed); } }
        internal static Bitmap novideodisplay { get { return Placeholder("D", Color.DimGray, true); } }
        internal static Bitmap videodisplay { get { return Placeholder("D", Color.SteelBlue); } }
        internal static Bitmap startcapture { get { return Placeholder("\u25B6", Color.DarkGreen); } }
        internal static Bitmap stopcapture { get { return Placeholder("\u25A0", Color.DarkRed); } }
        internal static Bitmap tools { get { return Placeholder("T", Color.DimGray); } }

        private static Bitmap Placeholder(string symbol, Color color, bool struckThrough = false)
        {
            Bitmap bmp = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold))
            using (Brush brush = new SolidBrush(color))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.Transparent);
                g.DrawString(symbol, font, brush, new RectangleF(0, 0, 32, 32), format);
                if (struckThrough)
                    using (Pen pen = new Pen(color, 2))
                        g.DrawLine(pen, 6, 26, 26, 6);
            }
            return bmp;
        }
    }
}
