// Stand-in for Emgu.CV.Image<TColor, TDepth> of the Emgu.CV 2.x wrapper, which no NuGet registry serves in this
// API shape. Written from the suite's callers: only the members they use, with the work done by plain .NET and
// System.Drawing. Pixels are 8-bit (TDepth is byte everywhere in the suite), held in a managed buffer laid out
// in rows of interleaved channels; the Bitmap property is a bitmap over that same buffer (Gray: 8bpp indexed
// grey, Bgr: 32bpp RGB, the fourth byte unused, since libgdiplus cannot draw on a 24bpp bitmap over outside
// memory; Bgra: 32bpp ARGB), so drawing on it changes the image.
// Width, Height, Size and every operation below act on the ROI when one is set.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>What an ImageBox needs to show an image.</summary>
    public interface IImage : IDisposable
    {
        Bitmap Bitmap { get; }
        Size Size { get; }
        Bitmap ToBitmap();
    }

    [Serializable]
    public class Image<TColor, TDepth> : IImage, ISerializable, IXmlSerializable
        where TColor : struct, IColor
        where TDepth : new()
    {
        private static readonly int Ch = new TColor().Dimension;
        private PixelBuffer _buf; // replaced only by ReadXml
        private Rectangle _roi; // Empty: the whole image

        public Image(int width, int height) { _buf = new PixelBuffer(width, height, Ch); }

        /// <summary>An empty image: XmlSerializer creates images through it and ReadXml fills them in.</summary>
        public Image() { _buf = new PixelBuffer(0, 0, Ch); }

        public XmlSchema GetSchema() { return null; }

        /// <summary>XML form (search results carry detection frames): Width and Height attributes, the Bytes as base64 text.</summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Width", _buf.Width.ToString());
            writer.WriteAttributeString("Height", _buf.Height.ToString());
            writer.WriteString(System.Convert.ToBase64String(Bytes));
        }

        public void ReadXml(XmlReader reader)
        {
            int width = int.Parse(reader.GetAttribute("Width") ?? "0"), height = int.Parse(reader.GetAttribute("Height") ?? "0");
            string data = reader.ReadElementContentAsString();
            _buf = new PixelBuffer(width, height, Ch);
            _roi = Rectangle.Empty;
            Bytes = System.Convert.FromBase64String(data);
        }

        /// <summary>Copies height rows of width pixels from scan0 (rows stride bytes apart).</summary>
        public Image(int width, int height, int stride, IntPtr scan0) : this(width, height)
        {
            byte[] row = new byte[width * Ch];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(scan0 + y * stride, row, 0, row.Length);
                _buf.WriteRow(row, 0, 0, y, width);
            }
        }

        /// <summary>Copies (and converts) the pixels of any bitmap.</summary>
        public Image(Bitmap bmp)
        {
            _buf = new PixelBuffer(bmp.Width, bmp.Height, Ch);
            WriteRoi(Pixels.Convert(Pixels.ReadBgra(bmp), 4, Ch));
        }

        protected Image(SerializationInfo info, StreamingContext context)
        {
            _buf = new PixelBuffer(info.GetInt32("Width"), info.GetInt32("Height"), Ch);
            Bytes = (byte[])info.GetValue("Bytes", typeof(byte[]));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Width", _buf.Width);
            info.AddValue("Height", _buf.Height);
            info.AddValue("Bytes", Bytes);
        }

        private Rectangle Roi => _roi.IsEmpty ? new Rectangle(0, 0, _buf.Width, _buf.Height) : _roi;

        /// <summary>Region the other members act on; Rectangle.Empty selects the whole image again.</summary>
        public Rectangle ROI
        {
            get => Roi;
            set => _roi = value.IsEmpty ? Rectangle.Empty : Rectangle.Intersect(value, new Rectangle(0, 0, _buf.Width, _buf.Height));
        }

        public int Width => Roi.Width;
        public int Height => Roi.Height;
        public Size Size => Roi.Size;

        /// <summary>The whole image as a bitmap sharing this image's pixels.</summary>
        public Bitmap Bitmap => _buf.Bitmap;

        /// <summary>A copy of the whole image, rows of interleaved channels padded to 4 bytes (IplImage layout);
        /// setting copies such data in.</summary>
        public byte[] Bytes
        {
            get
            {
                int step = (_buf.Width * Ch + 3) & ~3;
                byte[] b = new byte[step * _buf.Height];
                for (int y = 0; y < _buf.Height; y++) _buf.ReadRow(b, y * step, 0, y, _buf.Width);
                return b;
            }
            set
            {
                int step = (_buf.Width * Ch + 3) & ~3;
                for (int y = 0; y < _buf.Height; y++)
                {
                    int n = Math.Min(_buf.Width, (value.Length - y * step) / Ch);
                    if (n <= 0) break;
                    _buf.WriteRow(value, y * step, 0, y, n);
                }
            }
        }

        /// <summary>Pixel at row, col of the ROI.</summary>
        public TColor this[int row, int col]
        {
            get
            {
                int o = Offset(row, col);
                byte[] d = _buf.Data;
                TColor c = new TColor();
                c.MCvScalar = new MCvScalar(d[o], Ch > 1 ? d[o + 1] : 0, Ch > 2 ? d[o + 2] : 0, Ch > 3 ? d[o + 3] : 0);
                return c;
            }
            set
            {
                int o = Offset(row, col);
                byte[] px = Pixels.ColorBytes(value.MCvScalar, Ch);
                Buffer.BlockCopy(px, 0, _buf.Data, o, Ch);
            }
        }

        private int Offset(int row, int col)
        {
            Rectangle r = Roi;
            if (row < 0 || col < 0 || row >= r.Height || col >= r.Width)
                throw new CvException("cvGet2D", "index is out of range");
            return (r.Y + row) * _buf.Stride + (r.X + col) * _buf.PixelBytes;
        }

        /// <summary>The ROI's pixels, rows packed without padding.</summary>
        internal byte[] ReadRoi()
        {
            Rectangle r = Roi;
            byte[] p = new byte[r.Width * Ch * r.Height];
            for (int y = 0; y < r.Height; y++) _buf.ReadRow(p, y * r.Width * Ch, r.X, r.Y + y, r.Width);
            return p;
        }

        internal void WriteRoi(byte[] p)
        {
            Rectangle r = Roi;
            for (int y = 0; y < r.Height; y++) _buf.WriteRow(p, y * r.Width * Ch, r.X, r.Y + y, r.Width);
        }

        private void CheckSameSize(Size other, string function)
        {
            if (other != Size)
                throw new CvException(function, "Assertion failed: src.size == dst.size (" + Size + " vs " + other + ")");
        }

        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>()
            where TOtherColor : struct, IColor
            where TOtherDepth : new()
        {
            var res = new Image<TOtherColor, TOtherDepth>(Width, Height);
            res.WriteRoi(Pixels.Convert(ReadRoi(), Ch, new TOtherColor().Dimension));
            return res;
        }

        public Image<TColor, TDepth> Resize(int width, int height, INTER interpolationType)
        {
            if (width <= 0 || height <= 0)
                throw new CvException("cvResize", "Assertion failed: dsize.area() > 0");
            var res = new Image<TColor, TDepth>(width, height);
            res.WriteRoi(Pixels.Resize(ReadRoi(), Width, Height, Ch, width, height, interpolationType));
            return res;
        }

        /// <summary>preserveScale: fit inside width x height keeping the aspect ratio.</summary>
        public Image<TColor, TDepth> Resize(int width, int height, INTER interpolationType, bool preserveScale)
        {
            if (preserveScale)
            {
                double s = Math.Min((double)width / Width, (double)height / Height);
                width = (int)(Width * s);
                height = (int)(Height * s);
            }
            return Resize(width, height, interpolationType);
        }

        public Image<TColor, TDepth> Resize(double scale, INTER interpolationType)
        {
            return Resize((int)(Width * scale), (int)(Height * scale), interpolationType);
        }

        /// <summary>A new image holding a copy of the ROI.</summary>
        public Image<TColor, TDepth> Copy()
        {
            var res = new Image<TColor, TDepth>(Width, Height);
            res.CopyFrom(this);
            return res;
        }

        /// <summary>A new image holding a copy of the whole image, with the same ROI.</summary>
        public Image<TColor, TDepth> Clone()
        {
            var res = new Image<TColor, TDepth>(_buf.Width, _buf.Height);
            Buffer.BlockCopy(_buf.Data, 0, res._buf.Data, 0, _buf.Data.Length);
            res._roi = _roi;
            return res;
        }

        /// <summary>Copies this ROI into the destination's ROI; the sizes must match.</summary>
        public void CopyTo(Image<TColor, TDepth> destination)
        {
            destination.CheckSameSize(Size, "cvCopy");
            destination.CopyFrom(this);
        }

        private void CopyFrom(Image<TColor, TDepth> src)
        {
            if (_roi.IsEmpty && src._roi.IsEmpty)
                Buffer.BlockCopy(src._buf.Data, 0, _buf.Data, 0, _buf.Data.Length); // same size: one block
            else
                WriteRoi(src.ReadRoi());
        }

        public void SetValue(TColor color)
        {
            byte[] px = Pixels.ColorBytes(color.MCvScalar, Ch);
            byte[] p = new byte[Width * Height * Ch];
            for (int i = 0; i < p.Length; i++) p[i] = px[i % Ch];
            WriteRoi(p);
        }

        /// <summary>In-place bitwise AND with another image of the same size.</summary>
        public void _And(Image<TColor, TDepth> img2)
        {
            CheckSameSize(img2.Size, "cvAnd");
            byte[] p = ReadRoi(), q = img2.ReadRoi();
            for (int i = 0; i < p.Length; i++) p[i] &= q[i];
            WriteRoi(p);
        }

        /// <summary>Mean of each channel over the ROI.</summary>
        public TColor GetAverage()
        {
            byte[] p = ReadRoi();
            double[] sum = new double[4];
            for (int i = 0; i < p.Length; i++) sum[i % Ch] += p[i];
            double n = Math.Max(1, p.Length / Ch);
            TColor c = new TColor();
            c.MCvScalar = new MCvScalar(sum[0] / n, sum[1] / n, sum[2] / n, sum[3] / n);
            return c;
        }

        /// <summary>Draws a rectangle (ROI coordinates) with lines thickness pixels wide inside it; thickness below 1 fills it.</summary>
        public void Draw(Rectangle rect, TColor color, int thickness)
        {
            Rectangle r = Rectangle.Intersect(rect, new Rectangle(Point.Empty, Size));
            byte[] px = Pixels.ColorBytes(color.MCvScalar, Ch);
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                {
                    bool edge = x < rect.Left + thickness || x >= rect.Right - thickness || y < rect.Top + thickness || y >= rect.Bottom - thickness;
                    if (thickness < 1 || edge)
                        Buffer.BlockCopy(px, 0, _buf.Data, Offset(y, x), Ch);
                }
        }

        /// <summary>A new bitmap (own memory) holding a copy of the ROI.</summary>
        public Bitmap ToBitmap()
        {
            Bitmap bmp = new Bitmap(Width, Height, Ch == 1 ? PixelFormat.Format8bppIndexed : Ch == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            if (Ch == 1) PixelBuffer.SetGrayPalette(bmp);
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            try
            {
                byte[] p = ReadRoi();
                for (int y = 0; y < Height; y++)
                    Marshal.Copy(p, y * Width * Ch, bd.Scan0 + y * bd.Stride, Width * Ch);
            }
            finally { bmp.UnlockBits(bd); }
            return bmp;
        }

        /// <summary>The ROI encoded as JPEG (quality 0-100).</summary>
        public byte[] ToJpegData(int quality = 95)
        {
            using (Bitmap bmp = Ch == 3 ? ToBitmap() : Convert<Bgr, byte>().ToBitmap())
            using (MemoryStream ms = new MemoryStream())
            {
                ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
                EncoderParameters ep = new EncoderParameters(1);
                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                bmp.Save(ms, jpeg, ep);
                return ms.ToArray();
            }
        }

        /// <summary>Nothing to free early: the pixels are managed memory, released by the garbage collector
        /// once neither the image nor its Bitmap is referenced (a Bitmap handed out stays valid).</summary>
        public void Dispose() { }
    }

    /// <summary>Pixel buffer of an image and the bitmap over it; pinned only once that bitmap exists, and kept
    /// alive by the bitmap as well as by the image.</summary>
    internal sealed class PixelBuffer
    {
        private static readonly ConditionalWeakTable<Bitmap, PixelBuffer> Owners = new ConditionalWeakTable<Bitmap, PixelBuffer>();
        public readonly int Width, Height, Channels, PixelBytes, Stride;
        public readonly byte[] Data;
        private GCHandle _pin;
        private Bitmap _bmp;

        public PixelBuffer(int width, int height, int channels)
        {
            Width = width; Height = height; Channels = channels;
            PixelBytes = channels == 1 ? 1 : 4;
            Stride = (width * PixelBytes + 3) & ~3;
            Data = new byte[Stride * height];
        }

        private PixelFormat Format =>
            Channels == 1 ? PixelFormat.Format8bppIndexed : Channels == 3 ? PixelFormat.Format32bppRgb : PixelFormat.Format32bppArgb;

        /// <summary>Copies n pixels of row y from column x into dst as packed channels.</summary>
        public void ReadRow(byte[] dst, int dstIndex, int x, int y, int n)
        {
            int o = y * Stride + x * PixelBytes;
            if (PixelBytes == Channels) { Buffer.BlockCopy(Data, o, dst, dstIndex, n * Channels); return; }
            for (int i = 0; i < n; i++, o += PixelBytes, dstIndex += Channels)
                for (int c = 0; c < Channels; c++) dst[dstIndex + c] = Data[o + c];
        }

        /// <summary>Copies n pixels of packed channels from src into row y from column x.</summary>
        public void WriteRow(byte[] src, int srcIndex, int x, int y, int n)
        {
            int o = y * Stride + x * PixelBytes;
            if (PixelBytes == Channels) { Buffer.BlockCopy(src, srcIndex, Data, o, n * Channels); return; }
            for (int i = 0; i < n; i++, o += PixelBytes, srcIndex += Channels)
            {
                for (int c = 0; c < Channels; c++) Data[o + c] = src[srcIndex + c];
                Data[o + 3] = 255;
            }
        }

        public static void SetGrayPalette(Bitmap bmp)
        {
            ColorPalette pal = bmp.Palette;
            for (int i = 0; i < pal.Entries.Length && i < 256; i++) pal.Entries[i] = Color.FromArgb(i, i, i);
            bmp.Palette = pal;
        }

        public Bitmap Bitmap
        {
            get
            {
                lock (this)
                {
                    if (_bmp == null)
                    {
                        _pin = GCHandle.Alloc(Data, GCHandleType.Pinned);
                        _bmp = new Bitmap(Width, Height, Stride, Format, _pin.AddrOfPinnedObject());
                        if (Channels == 1) SetGrayPalette(_bmp);
                        Owners.Add(_bmp, this);
                    }
                    return _bmp;
                }
            }
        }

        ~PixelBuffer()
        {
            if (_pin.IsAllocated) _pin.Free();
        }
    }

    /// <summary>Pixel arithmetic on packed 8-bit buffers.</summary>
    internal static class Pixels
    {
        public static byte[] ColorBytes(MCvScalar s, int ch)
        {
            double[] v = { s.v0, s.v1, s.v2, s.v3 };
            byte[] b = new byte[ch];
            for (int i = 0; i < ch; i++) b[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(v[i])));
            return b;
        }

        /// <summary>All pixels of a bitmap as packed B,G,R,A bytes.</summary>
        public static byte[] ReadBgra(Bitmap src)
        {
            int w = src.Width, h = src.Height;
            PixelFormat f = src.PixelFormat;
            bool direct = f == PixelFormat.Format24bppRgb || f == PixelFormat.Format32bppArgb || f == PixelFormat.Format32bppRgb || f == PixelFormat.Format32bppPArgb;
            Bitmap tmp = null;
            if (!direct)
            {
                // Other formats (indexed, 16bpp, ...): let GDI+ draw it onto a 32bpp bitmap.
                tmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(tmp)) g.DrawImage(src, new Rectangle(0, 0, w, h));
                src = tmp;
            }
            byte[] p = new byte[w * h * 4];
            lock (src)
            {
                BitmapData bd = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < h; y++) Marshal.Copy(bd.Scan0 + y * bd.Stride, p, y * w * 4, w * 4);
                }
                finally { src.UnlockBits(bd); }
            }
            tmp?.Dispose();
            return p;
        }

        /// <summary>Channel conversion between grey (1), BGR (3) and BGRA (4); grey is 0.299 R + 0.587 G + 0.114 B.</summary>
        public static byte[] Convert(byte[] s, int from, int to)
        {
            if (from == to) return s;
            int n = s.Length / from;
            byte[] d = new byte[n * to];
            for (int i = 0, si = 0, di = 0; i < n; i++, si += from, di += to)
            {
                if (from == 1)
                {
                    for (int c = 0; c < Math.Min(to, 3); c++) d[di + c] = s[si];
                }
                else if (to == 1)
                {
                    d[di] = (byte)((s[si] * 114 + s[si + 1] * 587 + s[si + 2] * 299 + 500) / 1000);
                    continue;
                }
                else
                {
                    d[di] = s[si]; d[di + 1] = s[si + 1]; d[di + 2] = s[si + 2];
                }
                if (to == 4) d[di + 3] = 255;
            }
            return d;
        }

        /// <summary>Scales a packed W x H image to w x h: nearest neighbour, area averaging when shrinking with
        /// CV_INTER_AREA, bilinear otherwise (CV_INTER_CUBIC is done as bilinear).</summary>
        public static byte[] Resize(byte[] s, int W, int H, int ch, int w, int h, INTER mode)
        {
            byte[] d = new byte[w * h * ch];
            if (W == 0 || H == 0) return d;
            double fx = (double)W / w, fy = (double)H / h;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int di = (y * w + x) * ch;
                    if (mode == INTER.CV_INTER_NN)
                    {
                        int si = (Math.Min((int)(y * fy), H - 1) * W + Math.Min((int)(x * fx), W - 1)) * ch;
                        Buffer.BlockCopy(s, si, d, di, ch);
                    }
                    else if (mode == INTER.CV_INTER_AREA && fx >= 1 && fy >= 1)
                    {
                        int x0 = (int)(x * fx), x1 = Math.Min(W, Math.Max(x0 + 1, (int)((x + 1) * fx)));
                        int y0 = (int)(y * fy), y1 = Math.Min(H, Math.Max(y0 + 1, (int)((y + 1) * fy)));
                        int n = (x1 - x0) * (y1 - y0);
                        for (int c = 0; c < ch; c++)
                        {
                            int sum = 0;
                            for (int yy = y0; yy < y1; yy++)
                                for (int xx = x0; xx < x1; xx++) sum += s[(yy * W + xx) * ch + c];
                            d[di + c] = (byte)((sum + n / 2) / n);
                        }
                    }
                    else
                    {
                        double sx = Math.Max(0, (x + 0.5) * fx - 0.5), sy = Math.Max(0, (y + 0.5) * fy - 0.5);
                        int x0 = Math.Min((int)sx, W - 1), y0 = Math.Min((int)sy, H - 1);
                        int x1 = Math.Min(x0 + 1, W - 1), y1 = Math.Min(y0 + 1, H - 1);
                        double ax = Math.Min(1, sx - x0), ay = Math.Min(1, sy - y0);
                        for (int c = 0; c < ch; c++)
                        {
                            double top = s[(y0 * W + x0) * ch + c] * (1 - ax) + s[(y0 * W + x1) * ch + c] * ax;
                            double bottom = s[(y1 * W + x0) * ch + c] * (1 - ax) + s[(y1 * W + x1) * ch + c] * ax;
                            d[di + c] = (byte)(top * (1 - ay) + bottom * ay + 0.5);
                        }
                    }
                }
            return d;
        }
    }
}
