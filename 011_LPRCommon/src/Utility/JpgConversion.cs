/*
 * Encodes images as JPEG bytes at a chosen quality (0-100), for detection records, alerts and
 * network messages. Emgu images are converted through their bitmap; any System.Drawing image is
 * encoded directly with the JPEG codec and a Quality encoder parameter.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LPRCommon.Utility
{
    public class JpgConversion
    {
        /// <summary>
        /// Returns null for a null image.
        /// </summary>
        public byte[] ConvertImageToJpg<TColor>(Image<TColor, byte> image, long quality) where TColor : struct, IColor
        {
            if (image == null)
                return null;
            using (Bitmap bmp = image.ToBitmap())
            {
                return ConvertImageToJpg(bmp, quality);
            }
        }

        public byte[] ConvertImageToJpg(Image image, long quality)
        {
            if (image == null)
                return null;
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (MemoryStream ms = new MemoryStream())
            {
                if (codec == null)
                {
                    image.Save(ms, ImageFormat.Jpeg);
                }
                else
                {
                    using (EncoderParameters parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                        image.Save(ms, codec, parameters);
                    }
                }
                return ms.ToArray();
            }
        }
    }
}
