// Stand-in for the smaller parts of the Emgu.CV 2.x wrapper (enums, exception, point helpers, the image box,
// motion history, background detector interface), which no NuGet registry serves in this API shape.
// Written from the suite's callers: only the members they use.
using System;
using System.Drawing;
using Emgu.CV.Structure;

namespace Emgu.CV.CvEnum
{
    /// <summary>Interpolation used by Image.Resize.</summary>
    public enum INTER
    {
        CV_INTER_NN = 0,
        CV_INTER_LINEAR = 1,
        CV_INTER_CUBIC = 2,
        CV_INTER_AREA = 3
    }
}

namespace Emgu.CV
{
    /// <summary>Raised by image operations that cannot run (for example CopyTo between different sizes).</summary>
    [Serializable]
    public class CvException : Exception
    {
        public CvException(string functionName, string errorMessage, string fileName = "", int line = 0)
            : base("OpenCV: " + errorMessage)
        {
            FunctionName = functionName; ErrorMessage = errorMessage; ErrorStr = errorMessage; FileName = fileName; Line = line;
        }
        protected CvException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public string ErrorMessage { get; }
        public string ErrorStr { get; }
        public string FunctionName { get; }
        public string FileName { get; }
        public int Line { get; }
    }

    public static class PointCollection
    {
        /// <summary>The segments joining consecutive points; closed adds the segment from the last point back to the first.</summary>
        public static LineSegment2D[] PolyLine(Point[] points, bool closed)
        {
            if (points.Length < 2) return new LineSegment2D[0];
            int n = closed ? points.Length : points.Length - 1;
            var res = new LineSegment2D[n];
            for (int i = 0; i < n; i++) res[i] = new LineSegment2D(points[i], points[(i + 1) % points.Length]);
            return res;
        }
    }

    /// <summary>Motion history settings holder; the suite only constructs it (durations in seconds).</summary>
    public class MotionHistory
    {
        public MotionHistory(double mhiDuration, double maxTimeDelta, double minTimeDelta) { }
    }
}

namespace Emgu.CV.VideoSurveillance
{
    /// <summary>Foreground/background detector contract; only declared as a field type in the suite.</summary>
    public interface IBGFGDetector<TColor> where TColor : struct, IColor { }
}

namespace Emgu.CV.UI
{
    /// <summary>A PictureBox that shows an Emgu image (its live Bitmap).</summary>
    public class ImageBox : System.Windows.Forms.PictureBox
    {
        public enum FunctionalModeOption { Minimum = 0 }

        private IImage _image;
        public FunctionalModeOption FunctionalMode { get; set; }

        public new IImage Image
        {
            get => _image;
            set { _image = value; base.Image = value?.Bitmap; Invalidate(); }
        }
    }
}

