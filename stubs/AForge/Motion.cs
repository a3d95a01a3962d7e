// Stand-in for AForge.Vision.Motion (motion detectors and grid motion processing) as the suite uses it, which the
// suite's build does not take from a registry. Written from the suite's callers: only the members they use. The
// motion is really computed: frames are read as 8-bit grey (LockBits), compared with the previous frame or with a
// slowly adapting background, thresholded, cleaned by a 3x3 erosion, and counted.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Vision.Motion
{
    /// <summary>A motion detector that MotionDetector can run.</summary>
    public interface IMotionDetector { }

    /// <summary>A step that MotionDetector runs on the detector's motion map.</summary>
    public interface IMotionProcessing { }

    internal interface IDetector : IMotionDetector
    {
        /// <summary>Share of pixels that changed in the last frame (0..1).</summary>
        float MotionLevel { get; }
        /// <summary>Last motion map: width x height bytes, 255 where motion was found.</summary>
        byte[] MotionFrame { get; }
        void ProcessFrame(Gray8 frame);
    }

    internal interface IProcessing : IMotionProcessing
    {
        void ProcessFrame(Gray8 frame, byte[] motionFrame);
    }

    /// <summary>An 8-bit grey copy of a frame.</summary>
    internal sealed class Gray8
    {
        public readonly int Width, Height;
        public readonly byte[] Pixels;

        private Gray8(int w, int h) { Width = w; Height = h; Pixels = new byte[w * h]; }

        /// <summary>Reads 8bpp (taken as grey), 24bpp or 32bpp bitmaps; grey = 0.2125 R + 0.7154 G + 0.0721 B.</summary>
        public static Gray8 From(Bitmap bmp)
        {
            int bpp = Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
            if (bpp != 1 && bpp != 3 && bpp != 4)
                throw new ArgumentException("Unsupported pixel format of the source image.");
            Gray8 g = new Gray8(bmp.Width, bmp.Height);
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            try
            {
                byte[] row = new byte[g.Width * bpp];
                for (int y = 0; y < g.Height; y++)
                {
                    Marshal.Copy(bd.Scan0 + y * bd.Stride, row, 0, row.Length);
                    for (int x = 0; x < g.Width; x++)
                        g.Pixels[y * g.Width + x] = bpp == 1 ? row[x]
                            : (byte)(0.0721 * row[x * bpp] + 0.7154 * row[x * bpp + 1] + 0.2125 * row[x * bpp + 2]);
                }
            }
            finally { bmp.UnlockBits(bd); }
            return g;
        }
    }

    /// <summary>Shared thresholding, noise suppression and counting of the two detectors.</summary>
    public abstract class DifferenceDetectorBase : IDetector
    {
        private protected byte[] reference;
        private protected int width, height;
        public int DifferenceThreshold { get; set; } = 15;
        public bool SuppressNoise { get; set; } = true;
        public float MotionLevel { get; private set; }
        public byte[] MotionFrame { get; private set; }

        void IDetector.ProcessFrame(Gray8 frame)
        {
            if (reference == null || frame.Width != width || frame.Height != height)
            {
                width = frame.Width; height = frame.Height;
                reference = (byte[])frame.Pixels.Clone();
                MotionFrame = new byte[reference.Length];
                MotionLevel = 0;
                return;
            }
            UpdateReferenceBefore(frame.Pixels);
            byte[] m = new byte[reference.Length];
            for (int i = 0; i < m.Length; i++)
                m[i] = Math.Abs(frame.Pixels[i] - reference[i]) >= DifferenceThreshold ? (byte)255 : (byte)0;
            if (SuppressNoise) m = Erode(m);
            UpdateReferenceAfter(frame.Pixels);
            int count = 0;
            foreach (byte b in m) if (b != 0) count++;
            MotionFrame = m;
            MotionLevel = m.Length == 0 ? 0 : (float)count / m.Length;
        }

        private protected virtual void UpdateReferenceBefore(byte[] current) { }
        private protected virtual void UpdateReferenceAfter(byte[] current) { }

        /// <summary>3x3 binary erosion: a pixel stays set only if all its in-image neighbours are set.</summary>
        private byte[] Erode(byte[] m)
        {
            byte[] r = new byte[m.Length];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    byte v = 255;
                    for (int dy = -1; dy <= 1 && v != 0; dy++)
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            int yy = y + dy, xx = x + dx;
                            if (yy >= 0 && yy < height && xx >= 0 && xx < width && m[yy * width + xx] == 0) { v = 0; break; }
                        }
                    r[y * width + x] = v;
                }
            return r;
        }
    }

    /// <summary>Motion = pixels that differ from the previous frame.</summary>
    public class TwoFramesDifferenceDetector : DifferenceDetectorBase
    {
        private protected override void UpdateReferenceAfter(byte[] current) { Buffer.BlockCopy(current, 0, reference, 0, current.Length); }
    }

    /// <summary>Motion = pixels that differ from a background that starts as the first frame and moves one grey
    /// level towards the current frame every FramesPerBackgroundUpdate frames.</summary>
    public class SimpleBackgroundModelingDetector : DifferenceDetectorBase
    {
        private int framesCounter;
        public int FramesPerBackgroundUpdate { get; set; } = 2;

        private protected override void UpdateReferenceBefore(byte[] current)
        {
            if (++framesCounter < FramesPerBackgroundUpdate) return;
            framesCounter = 0;
            for (int i = 0; i < current.Length; i++)
            {
                if (current[i] > reference[i]) reference[i]++;
                else if (current[i] < reference[i]) reference[i]--;
            }
        }
    }

    /// <summary>Splits the motion map into GridWidth x GridHeight cells; MotionGrid[row, column] is the share of
    /// moving pixels in each cell. (The frame itself is not highlighted.)</summary>
    public class GridMotionAreaProcessing : IProcessing
    {
        public GridMotionAreaProcessing(int gridWidth, int gridHeight)
        {
            GridWidth = Math.Max(1, gridWidth);
            GridHeight = Math.Max(1, gridHeight);
            MotionGrid = new float[GridHeight, GridWidth];
        }

        public int GridWidth { get; }
        public int GridHeight { get; }
        public float[,] MotionGrid { get; private set; }

        void IProcessing.ProcessFrame(Gray8 frame, byte[] motionFrame)
        {
            int w = frame.Width, h = frame.Height;
            float[,] grid = new float[GridHeight, GridWidth];
            int[,] cells = new int[GridHeight, GridWidth];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int gy = y * GridHeight / h, gx = x * GridWidth / w;
                    cells[gy, gx]++;
                    if (motionFrame[y * w + x] != 0) grid[gy, gx]++;
                }
            for (int gy = 0; gy < GridHeight; gy++)
                for (int gx = 0; gx < GridWidth; gx++)
                    if (cells[gy, gx] > 0) grid[gy, gx] /= cells[gy, gx];
            MotionGrid = grid;
        }
    }

    /// <summary>Runs a detector (and an optional processing step) on each frame.</summary>
    public class MotionDetector
    {
        private readonly IDetector detector;
        private readonly IProcessing processing;
        private readonly object sync = new object();

        public MotionDetector(IMotionDetector detector) : this(detector, null) { }

        public MotionDetector(IMotionDetector detector, IMotionProcessing processing)
        {
            this.detector = (IDetector)detector;
            this.processing = (IProcessing)processing;
        }

        /// <summary>Feeds a frame (8bpp grey, 24bpp or 32bpp) and returns the motion level (0..1).</summary>
        public float ProcessFrame(Bitmap videoFrame)
        {
            Gray8 frame = Gray8.From(videoFrame);
            lock (sync)
            {
                detector.ProcessFrame(frame);
                processing?.ProcessFrame(frame, detector.MotionFrame);
                return detector.MotionLevel;
            }
        }
    }
}
