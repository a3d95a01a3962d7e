/*
 * The report forms' resources. The only one they read is "NoImage", the picture a camera status
 * row shows when the server sent no snapshot. The art does not ship, so the resource manager
 * answers that name with a plain grey placeholder drawn here and every other name with null.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace LPRCommon.Reporting.Properties
{
    internal class Resource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new PlaceholderResourceManager();
                }
                return resourceMan;
            }
        }

        internal static Bitmap NoImage
        {
            get { return (Bitmap)ResourceManager.GetObject("NoImage"); }
        }

        private class PlaceholderResourceManager : ResourceManager
        {
            public override object GetObject(string name)
            {
                return GetObject(name, null);
            }

            public override object GetObject(string name, CultureInfo culture)
            {
                if (name != "NoImage")
                {
                    return null;
                }
                Bitmap bmp = new Bitmap(320, 240);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.LightGray);
                }
                return bmp;
            }
        }
    }
}
