/*
 * Encodes images as JPEG byte arrays at a given quality (0-100), for detection frames stored in
 * results, uploads and alerts. Emgu images are encoded through their System.Drawing bitmap.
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
        public byte[] ConvertImageToJpg(Image<Bgr, byte> image, long quality)
        {
            if (image == null)
                return null;
            return ConvertImageToJpg(image.Bitmap, quality);
        }

        public byte[] ConvertImageToJpg(Image image, long quality)
        {
            if (image == null)
                return null;

            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            using (MemoryStream ms = new MemoryStream())
            {
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                image.Save(ms, codec, parameters);
                return ms.ToArray();
            }
        }
    }
}
