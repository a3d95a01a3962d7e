/*
 * Decides for each camera frame whether there is motion inside the configured detection polygon,
 * and reports the result through an event. AddFrame drops out-of-order frames and then calls
 * CheckForMotion. CheckForMotion shrinks the frame to quarter size in grey, masks it with the
 * polygon mask built by UpdateDetectionRegion, and feeds it to an AForge background-modelling
 * detector with a 16x16 grid. The resulting level is compared with a trigger level that by default
 * follows 1.1 times the moving average of recent levels, so a scene with steady background
 * movement raises its own threshold. The mask is rebuilt whenever the quarter-size dimensions
 * change, and the result is written onto the frame before Fire_NewFrame passes it on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LPRCommon.LPR
{
    /// <summary>
    /// All detection state here (mask, level history, detector background model) carries over from
    /// frame to frame, so every frame fed to one instance is treated as part of one continuous
    /// scene.
    /// </summary>
    public class MotionDetectionProcessorClass : ImageProcessorClass
    {
        protected int motiondetectionframesave;
        protected bool MotionDetectedOnCurrentFrame;
        protected AForge.Vision.Motion.MotionDetector BackgroundDetectorGray;
        protected AForge.Vision.Motion.MotionDetector TwoFrameDetector;
        protected AForge.Vision.Motion.SimpleBackgroundModelingDetector detector;
        protected AForge.Vision.Motion.GridMotionAreaProcessing motionprocesor;
        protected Emgu.CV.Image<Gray, byte> MotionDetectionMaskReduced = null;
        protected Emgu.CV.Image<Gray, byte> prev_frame = null;
        protected Emgu.CV.Image<Gray, byte> current_frame = null;
        protected Emgu.CV.Image<Gray, byte> next_frame = null;

        /// <summary>
        /// Holds recent motion levels for the moving average. With a size of 300 the list holds at
        /// most 299 entries, because the oldest is removed as soon as the count reaches 300.
        /// </summary>
        protected List<float> MotionLevelHistory;
        protected int MotionLevelHistorySize;
        protected float MovingAverageTotal = 0f;
        /// <summary>
        /// Starting trigger factor, which is replaced on the first frame when UseMovingAverage is
        /// true.
        /// </summary>
        protected float MotionDetectionTriggerLevel = 0.025f;
        public bool UseMovingAverage { get; set; }

        protected MotionHistory _motionHistory;
        protected Emgu.CV.VideoSurveillance.IBGFGDetector<Gray> _forgroundDetector;

        #region notifications

        public delegate void MotionDetectionLevelHandler(float level, bool MotionDetected, float MotionTriggerLevel);
        public event MotionDetectionLevelHandler MotionDetectionLevel;

        #endregion

        protected long CurrentFrameNumber = 0;
        public MotionDetectionProcessorClass()
        {
            prev_frame = null;
            current_frame = null;
            next_frame = null;

            UseMovingAverage = true;
            detector = new AForge.Vision.Motion.SimpleBackgroundModelingDetector();
            motionprocesor = new AForge.Vision.Motion.GridMotionAreaProcessing(16, 16);
            BackgroundDetectorGray = new AForge.Vision.Motion.MotionDetector(detector, motionprocesor);

            TwoFrameDetector = new AForge.Vision.Motion.MotionDetector(new AForge.Vision.Motion.TwoFramesDifferenceDetector());
            _motionHistory = new MotionHistory(1, 0.05, 0.5); //in seconds
            // This 5x5 mask is rebuilt on the first frame unless that frame's quarter size is also
            // 5x5, which is true for widths and heights of 20 to 23 pixels.
            MotionDetectionMaskReduced = new Image<Gray, Byte>(5, 5);
            MotionDetectionMaskReduced.SetValue(new Gray(1));

            MotionLevelHistory = new List<float>();
            MotionLevelHistorySize = 300;
        }


        private static bool IsParallelogram(System.Drawing.Point[] pts)
        {
            Emgu.CV.Structure.LineSegment2D[] edges = Emgu.CV.PointCollection.PolyLine(pts, true);

            double diff1 = Math.Abs(edges[0].Length - edges[2].Length);
            double diff2 = Math.Abs(edges[1].Length - edges[3].Length);
            if (diff1 / edges[0].Length <= 0.05 && diff1 / edges[2].Length <= 0.05 && diff2 / edges[1].Length <= 0.05 && diff2 / edges[3].Length <= 0.05)
                return true;
            return false;
        }

        public override void AddFrame(VideoFrameClass frame)
        {
            // Frames older than the last processed one are dropped, and equal numbers pass.
            // ClearFrames resets the counter so that a stream which restarts its numbering is
            // accepted again.
            if (frame.FrameNumber < CurrentFrameNumber)
                return;

            CurrentFrameNumber = frame.FrameNumber;
            CheckForMotion(frame);
            Fire_NewFrame(frame);
        }
        public void Fire_MotionDetectionLevel(float level, bool MotionDetected, float MotionTriggerLevel)
        {
            // Copying the delegate first stops a subscriber removed on another thread from turning
            // it null between the check and the call.
            MotionDetectionLevelHandler handler = MotionDetectionLevel;
            if (handler != null)
                handler(level, MotionDetected, MotionTriggerLevel);
        }

        public void ClearFrames()
        {
            CurrentFrameNumber = 0;
        }
        protected void UpdateDetectionRegion(VideoFrameClass frame)
        {
            frame.UpdateDetectionRegion = true;

            Size Size = frame.Bitmap.Size;
            LPRCommon.Config.LPRConfig config = this.Config.LPRConfig;
            Bitmap detectionmask = new Bitmap(Size.Width, Size.Height);
            Graphics g = Graphics.FromImage(detectionmask);
            int i = 0;
            Point[] configPolyPoints = new Point[config.DetectionPolygon.Count];
            foreach (PointF basepoint in config.DetectionPolygon)
            {
                // Polygon points are fractions of the frame size, rounded to the nearest pixel:
                // 0.5 on a 640-wide frame gives x = 320.
                configPolyPoints[i++] = new Point((int)((basepoint.X * Size.Width) + 0.5), (int)((basepoint.Y * Size.Height) + 0.5));
            }
            g.FillRectangle(new SolidBrush(Color.Black), new Rectangle(0, 0, Size.Width, Size.Height));
            g.FillPolygon(new SolidBrush(Color.White), configPolyPoints);


            int reducedwidth = Size.Width / 4;
            int reducedheight = Size.Height / 4;
            // Nearest-neighbour scaling keeps the mask strictly black or white, so the later
            // bitwise AND either keeps a pixel (white, 255) or clears it (black, 0).
            Emgu.CV.Image<Bgr, Byte> resized = new Emgu.CV.Image<Bgr, byte>(detectionmask).Resize(reducedwidth, reducedheight, Emgu.CV.CvEnum.INTER.CV_INTER_NN);
            MotionDetectionMaskReduced = resized.Convert<Gray, byte>();
        }
        protected void CheckForMotion(VideoFrameClass frame)
        {
            if (frame == null)
                return;
            frame.MotionDetected = false;
            int reducedwidth = frame.Bitmap.Width / 4;
            int reducedheight = frame.Bitmap.Height / 4;
            if ((reducedwidth != MotionDetectionMaskReduced.Width) || (reducedheight != MotionDetectionMaskReduced.Height))
            {
                UpdateDetectionRegion(frame);
            }
            Emgu.CV.Image<Gray, Byte> greyframe = frame.Bitmap.Convert<Gray, Byte>();
            Emgu.CV.Image<Gray, Byte> motionframe = greyframe.Resize(reducedwidth, reducedheight, Emgu.CV.CvEnum.INTER.CV_INTER_AREA, false);
            greyframe.Dispose();
            motionframe._And(MotionDetectionMaskReduced);
            Gray gray = motionframe.GetAverage();
            frame.MotionLevel = BackgroundDetectorGray.ProcessFrame(motionframe.Bitmap);
            motionframe.Dispose();
            // An average below 1 means the masked quarter-size frame is almost entirely black. The
            // level is then taken from the 16x16 motion grid as the share of cells above 0.1,
            // doubled: 32 such cells give 32 / 256 * 2 = 0.25.
            if (gray.MCvScalar.v0 < 1)
            {
                frame.MotionLevel *= 2;
                Int32 count = 0;
                float[,] grid = motionprocesor.MotionGrid;
                int upper0 = grid.GetUpperBound(0);
                int upper1 = grid.GetUpperBound(1);
                for (int i = grid.GetLowerBound(0); i <= upper0; i++)
                {
                    for (int j = grid.GetLowerBound(1); j <= upper1; j++)
                    {
                        if (grid[i, j] > 0.1)
                            count++;
                    }
                }
                frame.MotionLevel = (float)count / (float)(motionprocesor.GridHeight * motionprocesor.GridWidth) * 2;
            }
            if (UseMovingAverage)
            {
                MotionLevelHistory.Add(frame.MotionLevel);
                MovingAverageTotal += frame.MotionLevel;
                if (MotionLevelHistory.Count >= MotionLevelHistorySize)
                {
                    MovingAverageTotal -= MotionLevelHistory[0];
                    MotionLevelHistory.RemoveAt(0);
                }
                // The trigger is 1.1 times the running mean. For example, a mean of 0.02 gives
                // 0.022, and motion is flagged when the level exceeds
                // LPRDetectorClass.MaxMotionDetectionLevel times that.
                Single movingaverage = MovingAverageTotal / MotionLevelHistory.Count;
                MotionDetectionTriggerLevel = movingaverage * 1.1f;
            }

            frame.MotionDetected = ((frame.MotionLevel) > (LPRDetectorClass.MaxMotionDetectionLevel * MotionDetectionTriggerLevel));
            Fire_MotionDetectionLevel(frame.MotionLevel, frame.MotionDetected, MotionDetectionTriggerLevel);
        }
    }
}
