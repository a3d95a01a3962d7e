/*
 * Shows video frames in an Emgu CV image box, scaled to fit with bars on the spare sides, and
 * paints status notices and overlays on top. Frames arrive through the SetFrame overloads,
 * possibly on a worker thread. They are thinned while rendering is disabled, throttled to
 * FrameRate, scaled into CurrentFrame under CurrentFrameLock, and then a repaint is posted to the
 * UI thread. OnPaint calls Draw, which builds everything in a reusable OffscreenImage sized to the
 * image box and hands that image to the box. A size change discards OffscreenImage so the next
 * Draw rebuilds it, and a timer keeps the stopped or disabled notice repainting while no frames
 * arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using AForge.Vision;
using AForge.Vision.Motion;
using AForge.Imaging;
using LPRCommon.LPR;
using LPRCommon.Utility.ErrorHandler;
using System.Runtime.InteropServices;
using System.Diagnostics;
using LPRCommon.Utility;
using AForge;
using Point = System.Drawing.Point;

namespace LPRCommon.UI.Video
{
    public partial class VideoFrameDisplayControl : UserControl
    {
        /// <summary>
        /// Raised when the inner image box is clicked, with this control as sender. The image box
        /// fills the whole control, so it is the part that receives the clicks.
        /// </summary>
        public delegate void MouseButtonClickHandler(object sender, EventArgs e);
        public event MouseButtonClickHandler MouseButtonClick;

        protected string _DisplayName;
        protected int _FrameRate;
        protected bool _RenderDisabled;
        protected bool _VideoStopped;
        protected bool _OSDEnabled;
        protected string _NumberPlate;
        /// <summary>
        /// Detection region given as fractions of the frame. Draw multiplies X by the scaled
        /// picture width and Y by its height, so the point (0.5, 0.25) on a 536x402 picture lands
        /// at (268, 100).
        /// </summary>
        protected List<PointF> _LPRPolygon;
        protected bool _DrawLPRRegion;
        protected bool _DrawLPRQueueDisplay;
        protected string _LPRStats;
        protected bool _ShowMotionDetection;
        protected float _CurrentLPRMotionDetectionLevel;
        protected bool _LPRMotionDetected;
        protected float _MotionAlarmLevel;
        protected Color _SelectedHighlightColor;
        protected bool _Selected;

        /// <summary>
        /// Measures the time since the last accepted frame. SetFrame compares it with
        /// FrameRenderInterval, a minimum gap in milliseconds, whenever FrameRate is above zero.
        /// </summary>
        private Stopwatch FrameRateTimer;
        private float FrameRenderInterval;
        private Stopwatch Timer_FramesReceived;
        private Stopwatch Timer_FramesDisplayed;
        /// <summary>
        /// Counts the frames that arrived since the last one was stored. SetFrame resets it to 0
        /// and uses it to thin frames while rendering is disabled.
        /// </summary>
        private int FrameCount;
        /// <summary>
        /// Never reset, and it counts dropped frames too. It drives the colour of the
        /// frame-received indicator.
        /// </summary>
        private int TotalFramesReceived;
        /// <summary>
        /// Buffer where each picture is built, at image-box size. Draw creates it lazily and the
        /// size-change handlers discard it.
        /// </summary>
        private Image<Bgr, byte> OffscreenImage;
        /// <summary>
        /// Latest stored frame, scaled to fit 640x480. It is replaced in SetFrame and read in Draw
        /// and GetCurrentFrame, each time only while CurrentFrameLock is held.
        /// </summary>
        private Image<Bgr, byte> CurrentFrame;
        private Bitmap PreviousFrame;
        /// <summary>
        /// Cached overlay images with rounded translucent backgrounds. Draw rebuilds them when the
        /// measured text size changes, rebuilds the plate image also when its text changes, and
        /// rebuilds the stats image also when ForceLPRStatsUpdate is set.
        /// </summary>
        private Bitmap DisplayNameBitmap;
        private Bitmap NumberPlateBitmap;
        private string NumberPlateText;
        private Bitmap LPRStatsBitmap;
        private object CurrentFrameLock = new object();
        /// <summary>
        /// Notice state set by SetStatusMessage. When DisappearOnFirstFrame is true, the next frame
        /// accepted by SetFrame clears the notice.
        /// </summary>
        private bool DisplayStatusMessage;
        private string StatusMessage;
        private bool DisappearOnFirstFrame;
        /// <summary>
        /// Lets Draw rebuild the stats image when the text changes but its measured size stays the
        /// same.
        /// </summary>
        private bool ForceLPRStatsUpdate;
        private MotionDetector detector = new MotionDetector( new SimpleBackgroundModelingDetector(), new GridMotionAreaProcessing(16, 16));
        /// <summary>
        /// Gauge inputs supplied by SetLPRQueueLevel. The maximum defaults to 10.
        /// </summary>
        private int LPRQueueLevel;
        private int LPRQueueMax;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                _DisplayName = value;
            }
        }

        public int FrameRate
        {
            get
            {
                return _FrameRate;
            }
            set
            {
                // Negative values are ignored and the previous rate stays. For example, 25 gives
                // an interval of 1/25*1000 = 40 ms, so SetFrame drops any frame that comes sooner
                // than 40 ms after the last accepted one. Setting 0 stops the timer and turns
                // throttling off.
                if (value >= 0)
                {
                    _FrameRate = value;
                    if (value > 0)
                    {
                        FrameRateTimer.Start();
                        FrameRenderInterval = (1.0F / (float)value) * 1000;
                    }
                    else
                    {
                        FrameRateTimer.Stop();
                    }
                }
            }
        }

        public bool RenderDisabled
        {
            get
            {
                return _RenderDisabled;
            }
            set
            {
                _RenderDisabled = value;
            }
        }

        public bool VideoStopped
        {
            get
            {
                return _VideoStopped;
            }
            set
            {
                _VideoStopped = value;
            }
        }

        public bool OSDEnabled
        {
            get
            {
                return _OSDEnabled;
            }
            set
            {
                _OSDEnabled = value;
            }
        }

        public string LastNumberPlate
        {
            get
            {
                return _NumberPlate;
            }
            set
            {
                _NumberPlate = value;
                // Repaints at once so a new plate shows without waiting for the next frame.
                Invalidate();
            }
        }

        public List<PointF> LPRPolygon
        {
            get
            {
                return _LPRPolygon;
            }
            set
            {
                _LPRPolygon = ObjectCopier.Clone<List<PointF>>(value);
            }
        }

        public bool DrawLPRRegion
        {
            get
            {
                return _DrawLPRRegion;
            }
            set
            {
                _DrawLPRRegion = value;
            }
        }

        public bool DrawLPRQueueDisplay
        {
            get
            {
                return _DrawLPRQueueDisplay;
            }
            set
            {
                _DrawLPRQueueDisplay = value;
            }
        }

        public string LPRStats
        {
            get
            {
                return _LPRStats;
            }
            set
            {
                // Only a real change forces the rebuild. Setting the same text again clears the
                // flag.
                ForceLPRStatsUpdate = _LPRStats != value ? true : false;
                _LPRStats = value;
            }
        }

        public bool ShowMotionDetection
        {
            get
            {
                return _ShowMotionDetection;
            }
            set
            {
                _ShowMotionDetection = value;
            }
        }

        public float CurrentLPRMotionDetectionLevel
        {
            get
            {
                return _CurrentLPRMotionDetectionLevel;
            }
            set
            {
                // Each assignment is also appended to MotionHistory, which keeps only the newest
                // 1000 values by dropping the oldest. DrawMotionHistory plots that history as a
                // graph.
                _CurrentLPRMotionDetectionLevel = value;
                MotionHistory.Add(value);
                if (MotionHistory.Count > 1000)
                {
                    MotionHistory.RemoveAt(0);
                }
            }
        }
        private List<float> MotionHistory = new List<float>();

        public bool LPRMotionDetected
        {
            get
            {
                return _LPRMotionDetected;
            }
            set
            {
                _LPRMotionDetected = value;
            }
        }

        public float MotionAlarmLevel
        {
            get
            {
                return _MotionAlarmLevel;
            }
            set
            {
                _MotionAlarmLevel = value;
            }
        }

        public Color SelectedHighlightColor
        {
            get
            {
                return _SelectedHighlightColor;
            }
            set
            {
                _SelectedHighlightColor = value;
            }
        }

        public bool Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                _Selected = value;
            }
        }

        // Used to signify that SetFrame has been called
        // rather than just the Render
        public bool ShowFrameReceiveUpdate
        {
            get;
            set;
        }

        [DllImport("kernel32.dll", SetLastError = false)]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>
        /// InitializeComponent runs first so imageBox1 and the update timer exist before any
        /// defaults are set.
        /// </summary>
        public VideoFrameDisplayControl()
        {
            ShowFrameReceiveUpdate = false;
            InitializeComponent();

            CurrentFrame = null;
            PreviousFrame = null;
            CurrentFrameLock = new object();
            _RenderDisabled = false;
            _FrameRate = 0;
            _DrawLPRRegion = false;
            _LPRPolygon = null;
            _DrawLPRQueueDisplay = false;

            // FrameRateTimer must exist before FrameRate is assigned, because the FrameRate setter
            // starts or stops it.
            FrameRateTimer = new Stopwatch();
            Timer_FramesReceived = new Stopwatch();
            FrameCount = 0;
            TotalFramesReceived = 0;
            Timer_FramesDisplayed = new Stopwatch();
            this.BackColor = Color.DarkGray;
            _OSDEnabled = true;
            ForceLPRStatsUpdate = true;
            LPRQueueLevel = 0;
            LPRQueueMax = 10;
            // The default alarm threshold is 0.125 of the maximum motion level. DrawMotionHistory
            // turns this into 6 px (0.125*50 = 6.25, truncated).
            _MotionAlarmLevel = 0.125F;
            _SelectedHighlightColor = Color.Red;
        }

        /// <summary>
        /// Builds the whole picture in OffscreenImage and then assigns it to the image box. Runs on
        /// the UI thread from OnPaint.
        /// </summary>
        public void Draw()
        {
            Rectangle rect = new Rectangle(0, 0, imageBox1.Width, imageBox1.Height);

            // The buffer is created here at image-box size. The size-change handlers set it to
            // null, so the first Draw after a resize builds a buffer of the new size.
            if (OffscreenImage == null)
            {
                OffscreenImage = new Image<Bgr, byte>(imageBox1.Width, imageBox1.Height);
            }

            // When the video is stopped, display is disabled or a status notice is set, the buffer
            // is filled with BackColor and a centred red notice is drawn. Stopped takes precedence
            // over disabled, and disabled over the status notice.
            if (_RenderDisabled || _VideoStopped || DisplayStatusMessage)
            {
                Graphics graphics = Graphics.FromImage(OffscreenImage.Bitmap);
                OffscreenImage.SetValue(new Bgr(this.BackColor));
                if (_VideoStopped)
                {
                    Font fonttype = new Font("Arial", 16);
                    SolidBrush brush = new SolidBrush(Color.Red);
                    StringFormat centerFormat = new StringFormat();
                    centerFormat.Alignment = StringAlignment.Center;
                    centerFormat.LineAlignment = StringAlignment.Center;
                    graphics.DrawString("Video Stopped", fonttype, brush, rect, centerFormat);
                    fonttype.Dispose();
                    brush.Dispose();
                    centerFormat.Dispose();
                }
                else if (_RenderDisabled)
                {
                    Bitmap bmp = OffscreenImage.ToBitmap();
                    Font fonttype = new Font("Arial", 16);
                    SolidBrush brush = new SolidBrush(Color.Red);
                    PointF location = new PointF(5.0F, 5.0F);
                    StringFormat centerFormat = new StringFormat();
                    centerFormat.Alignment = StringAlignment.Center;
                    centerFormat.LineAlignment = StringAlignment.Center;
                    graphics.DrawString("Display Disabled", fonttype, brush, rect, centerFormat);
                    bmp.Dispose();
                    fonttype.Dispose();
                    brush.Dispose();
                    centerFormat.Dispose();
                }
                else if(DisplayStatusMessage)
                {
                    Font fonttype = new Font("Arial", 16);
                    SolidBrush brush = new SolidBrush(Color.Red);
                    StringFormat centerFormat = new StringFormat();
                    centerFormat.Alignment = StringAlignment.Center;
                    centerFormat.LineAlignment = StringAlignment.Center;
                    graphics.DrawString(StatusMessage, fonttype, brush, rect, centerFormat);
                    fonttype.Dispose();
                    brush.Dispose();
                    centerFormat.Dispose();
                }
                graphics.Dispose();
            }
            else if( CurrentFrame != null && Monitor.TryEnter(CurrentFrameLock, 1))
            {
                try
                {
                    // Compares aspect ratios to find which side limits the fit. Example: a 536x432
                    // box (ratio 1.24) and a 640x480 frame (ratio 1.33). The frame is wider, so
                    // width = 536, height = (int)(480 / (640/536)) = 402 and y = (432-402)/2 = 15,
                    // which leaves a bar at top and bottom.
                    var controlRatio = (float)imageBox1.Width / (float)imageBox1.Height;
                    float frameAsFloat = (float)CurrentFrame.Width / (float)CurrentFrame.Height;
                    int width;
                    int height;
                    int x;
                    int y;

                    if( controlRatio > frameAsFloat)
                    {
                        // height constrained
                        height = imageBox1.Height;
                        y = 0;
                        width = (int)(CurrentFrame.Width / ((float)CurrentFrame.Height / (float)imageBox1.Height));
                        x = (imageBox1.Width - width) / 2;
                    }
                    else
                    {
                        width = imageBox1.Width;
                        x = 0;
                        height = (int)(CurrentFrame.Height / ((float)CurrentFrame.Width / (float)imageBox1.Width));
                        y = (imageBox1.Height - height) / 2;
                    }

                    // Clears the buffer to near-black so the bars do not keep pixels from the
                    // previous picture.
                    OffscreenImage.SetValue(new Bgr(10.0, 10.0, 10.0));
                    var img = CurrentFrame.Resize(width, height, Emgu.CV.CvEnum.INTER.CV_INTER_LINEAR, false);

                    // If there's an LPR region to draw, then do so
                    if (_LPRPolygon != null && _DrawLPRRegion)
                    {
                        // The region is drawn on the scaled copy, so its coordinates are relative
                        // to the picture, not the control. The copy is later placed at (x, y).
                        Graphics graphics = Graphics.FromImage(img.Bitmap);
                        // Convert the polygon to screen coordinates
                        int count = _LPRPolygon.Count();
                        Point[] points = new Point[count];
                        for (int i = 0; i < count; i++)
                        {
                            points[i] = new Point(0 + (int)(_LPRPolygon[i].X * width), 0 + (int)(_LPRPolygon[i].Y * height));
                        }

                        Pen pen = new Pen(Color.Purple, 2);
                        // Uses the same purple at alpha 80, giving a translucent fill under the 2
                        // px outline.
                        SolidBrush brush = new SolidBrush(Color.FromArgb(80, (int)pen.Color.R, (int)pen.Color.G, (int)pen.Color.B));
                        graphics.DrawPolygon(pen, points);
                        graphics.FillPolygon(brush, points);
                        brush.Dispose();
                        pen.Dispose();
                        graphics.Dispose();
                    }

                    // Setting the ROI to the target rectangle makes CopyTo write only into that
                    // area. The ROI is reset to Empty afterwards, so the overlays and the display
                    // use the whole buffer.
                    OffscreenImage.ROI = new Rectangle(x, y, width, height);
                    img.CopyTo(OffscreenImage);
                    OffscreenImage.ROI = System.Drawing.Rectangle.Empty;
                    img.Dispose();
                }
                catch (Exception ex)
                {
                    // Errors are logged, and the overlays below are still drawn over whatever the
                    // buffer holds.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Render Exception: ", ex);
                }
                finally
                {
                    Monitor.Exit(CurrentFrameLock);
                }
            }
            else
            {
                return;
            }

            // Add any overlays
            if (OSDEnabled)
            {
                Graphics graphics = Graphics.FromImage(OffscreenImage.Bitmap);
                Font fonttype = new Font(new FontFamily("Arial"), 10, FontStyle.Bold);

                // A null name still produces a label of two spaces, which measures as non-empty.
                // So this block, including the plate overlay inside it, runs whenever OSD is on.
                string label = _DisplayName + "  ";
                SizeF strSize = graphics.MeasureString(label, fonttype);
                if (!strSize.IsEmpty)
                {
                    PointF location = new PointF(10, 5);
                    int width = (int)(strSize.Width + 4);
                    int height = (int)(strSize.Height + 4);
                    // The cached image is rebuilt only when the measured size differs. A new name
                    // with the same measured size keeps the cached image.
                    if (DisplayNameBitmap == null || DisplayNameBitmap.Width != width || DisplayNameBitmap.Height != height)
                    {
                        if (DisplayNameBitmap != null)
                        {
                            DisplayNameBitmap.Dispose();
                        }

                        DisplayNameBitmap = new Bitmap(width, height);
                        Point drawPoint = new Point(2, 2);

                        Graphics namegraphics = Graphics.FromImage(DisplayNameBitmap);
                        namegraphics.Clear(Color.FromArgb(0, 0, 0, 0));
                        Rectangle theRectangle = new Rectangle(0, 0, width, height);
                        // Paints a 50% black rounded background (radius 6) on a transparent
                        // bitmap, so the white text stays readable over the video.
                        namegraphics.FillPath(new SolidBrush(Color.FromArgb(128, 0, 0, 0)), RoundedRectangle.Create(theRectangle, 6.0F));

                        SolidBrush brush = new SolidBrush(Color.White);
                        StringFormat centerFormat = new StringFormat();
                        centerFormat.Alignment = StringAlignment.Center;
                        centerFormat.LineAlignment = StringAlignment.Center;
                        namegraphics.DrawString(label, fonttype, brush, new RectangleF(0, 0, width, height), centerFormat);
                        namegraphics.Dispose();
                        brush.Dispose();
                        centerFormat.Dispose();
                    }
                    if (DisplayNameBitmap != null)
                    {
                       graphics.DrawImage(DisplayNameBitmap, location);
                    }

                    // Draw the current license plate result, bottom right
                    strSize = graphics.MeasureString(_NumberPlate, fonttype);
                    if (!strSize.IsEmpty)
                    {
                        width = (int)(strSize.Width + 4);
                        height = (int)(strSize.Height + 4);
                        if (NumberPlateBitmap == null || NumberPlateBitmap.Width != width || NumberPlateBitmap.Height != height || NumberPlateText != _NumberPlate)
                        {
                            if (NumberPlateBitmap != null)
                            {
                                NumberPlateBitmap.Dispose();
                            }

                            NumberPlateBitmap = new Bitmap(width, height);
                            Point drawPoint = new Point(2, 2);

                            Graphics namegraphics = Graphics.FromImage(NumberPlateBitmap);
                            namegraphics.Clear(Color.FromArgb(0, 0, 0, 0));
                            Rectangle theRectangle = new Rectangle(0, 0, width, height);
                            namegraphics.FillPath(new SolidBrush(Color.FromArgb(128, 0, 0, 0)), RoundedRectangle.Create(theRectangle, 6.0F));

                            SolidBrush brush = new SolidBrush(Color.White);
                            StringFormat centerFormat = new StringFormat();
                            centerFormat.Alignment = StringAlignment.Center;
                            centerFormat.LineAlignment = StringAlignment.Center;
                            namegraphics.DrawString(_NumberPlate, fonttype, brush, new RectangleF(0, 0, width, height), centerFormat);
                            NumberPlateText = _NumberPlate;
                            namegraphics.Dispose();
                            brush.Dispose();
                            centerFormat.Dispose();
                        }
                        // Places the plate in the bottom-right corner with a 5 px margin.
                        location = new PointF(rect.Width - 5 - width, rect.Height - 5 - height);
                        if (NumberPlateBitmap != null)
                        {
                            graphics.DrawImage(NumberPlateBitmap, location);
                        }
                    }
                }

                // Draw the queue level gauge
                if (_DrawLPRQueueDisplay)
                {
                    Pen gaugePen = new Pen(Color.DarkGray);
                    SolidBrush gaugeBrush = new SolidBrush(Color.DarkGray);

                    SolidBrush queueBrush;
                    // Clamps the level to 0..LPRQueueMax before the percentage is taken. Example:
                    // level 5 of 10 gives 50%, which is yellow. The bands are under 40 green,
                    // under 60 yellow, under 90 orange, and dark red from 90.
                    int queuelevel = LPRQueueLevel < 0 ? 0 : LPRQueueLevel;
                    queuelevel = queuelevel > LPRQueueMax ? LPRQueueMax : queuelevel;
                    int percent = queuelevel * 100 / LPRQueueMax;
                    if (percent < 40)
                    {
                        queueBrush = new SolidBrush(Color.Green);
                    }
                    else if (percent < 60)
                    {
                        queueBrush = new SolidBrush(Color.Yellow);
                    }
                    else if (percent < 90)
                    {
                        queueBrush = new SolidBrush(Color.Orange);
                    }
                    else
                    {
                        queueBrush = new SolidBrush(Color.DarkRed);
                    }
                    // The bar height is proportional to the control height. A level of 5/10 on a
                    // 432 px rect gives 216 px, drawn 4 px wide at x=2, rising from the bottom
                    // edge.
                    int scaledlevel = (int)((float)queuelevel / (float)LPRQueueMax * rect.Height);
                    graphics.FillRectangle(queueBrush, 2, rect.Height - scaledlevel, 4, scaledlevel);
                    queueBrush.Dispose();
                    gaugeBrush.Dispose();
                    gaugePen.Dispose();

                    // If there's any stats, draw them in the lower left corner
                    string strStats = "";
                    // Stats are drawn in the bottom-left corner, and only while the queue gauge is
                    // enabled.
                    if (_LPRStats != null && _LPRStats.Length > 0)
                    {
                        strStats = _LPRStats;
                    }
                    if (strStats != null && strStats.Length > 0)
                    {
                        SizeF strStatsSize = graphics.MeasureString(strStats, fonttype);
                        if (!strStatsSize.IsEmpty)
                        {
                            int width = (int)(strStatsSize.Width + 4);
                            int height = (int)(strStatsSize.Height + 4);
                            PointF statslocation = new PointF(10, rect.Height - 5 - height);
                            // This is where ForceLPRStatsUpdate is consumed and cleared, so the
                            // stats image is rebuilt once per text change.
                            if (LPRStatsBitmap == null || LPRStatsBitmap.Width != width || LPRStatsBitmap.Height != height || ForceLPRStatsUpdate)
                            {
                                ForceLPRStatsUpdate = false;
                                if (LPRStatsBitmap != null)
                                {
                                    LPRStatsBitmap.Dispose();
                                }

                                LPRStatsBitmap = new Bitmap(width, height);
                                Point drawPoint = new Point(2, 2);

                                Graphics statsgraphics = Graphics.FromImage(LPRStatsBitmap);
                                statsgraphics.Clear(Color.FromArgb(0, 0, 0, 0));
                                Rectangle theRectangle = new Rectangle(0, 0, width, height);
                                statsgraphics.FillPath(new SolidBrush(Color.FromArgb(128, 0, 0, 0)), RoundedRectangle.Create(theRectangle, 6.0F));

                                SolidBrush brush = new SolidBrush(Color.White);
                                StringFormat centerFormat = new StringFormat();
                                centerFormat.Alignment = StringAlignment.Center;
                                centerFormat.LineAlignment = StringAlignment.Center;
                                statsgraphics.DrawString(strStats, fonttype, brush, new RectangleF(0, 0, width, height), centerFormat);
                                statsgraphics.Dispose();
                                brush.Dispose();
                                centerFormat.Dispose();
                            }
                            if (LPRStatsBitmap != null)
                            {
                                graphics.DrawImage(LPRStatsBitmap, statslocation);
                            }
                        }
                    }
                }

                if (ShowMotionDetection)
                {
                    // The graph is drawn directly into the buffer's bitmap pixels, under the dots
                    // below.
                    DrawMotionHistory(OffscreenImage.Bitmap);
                }

                // Draw the red dot for the LPR motion detection recording period
                if (_LPRMotionDetected)
                {
                    SolidBrush brush = new SolidBrush(Color.Red);
                    // Draws the motion dot 20 px from the right edge, near the top.
                    graphics.FillEllipse(brush, imageBox1.Width - 20, 10, 10, 10);
                    brush.Dispose();
                }

                if (ShowFrameReceiveUpdate)
                {
                    // Draw a flashing LED
                    SolidBrush brush = new SolidBrush(Color.Red);
                    // The colour steps once per received frame, cycling red, green, blue and
                    // white. For example, 7 frames received gives 7 % 4 = 3, which is white.
                    // Dropped frames also advance the count, so the indicator changes even when
                    // the picture does not.
                    switch (TotalFramesReceived % 4)
                    {
                        case 0:
                            brush = new SolidBrush(Color.Red);
                            break;
                        case 1:
                            brush = new SolidBrush(Color.Green);
                            break;
                        case 2:
                            brush = new SolidBrush(Color.Blue);
                            break;
                        case 3:
                            brush = new SolidBrush(Color.White);
                            break;
                    }

                    graphics.FillEllipse(brush, imageBox1.Width - 50, 10, 10, 10);
                    brush.Dispose();
                }
                fonttype.Dispose();
                graphics.Dispose();
            }

            // Show if selected for dragging
            if (_Selected)
            {
                // Draws a 1 px border in the highlight colour around the whole area, whether OSD
                // is on or off.
                Bgr color = new Bgr(_SelectedHighlightColor);
                OffscreenImage.Draw(rect, color, 1);
            }

            // finally update the imagebox
            imageBox1.Image = OffscreenImage;
        }

        /// <summary>
        /// Converts a GDI bitmap handle with Bitmap.FromHbitmap and passes the result on. The
        /// managed Bitmap is disposed once the chained SetFrame returns; the handle itself is left
        /// to the caller.
        /// </summary>
        public void SetFrame(System.IntPtr Frame)
        {
            System.Drawing.Bitmap bitmap = System.Drawing.Bitmap.FromHbitmap(Frame);
            SetFrame(null, bitmap);
            bitmap.Dispose();
            return;
        }

        /// <summary>
        /// Wraps the Bitmap in an Emgu image and forwards it to the main overload.
        /// </summary>
        public void SetFrame(object sender, System.Drawing.Bitmap Frame)
        {
            Image<Bgr, byte> imageFrame = new Image<Bgr, byte>(Frame);
            SetFrame(sender, imageFrame);
            imageFrame.Dispose();
        }

        /// <summary>
        /// Forwards frame.Bitmap to the Bitmap overload.
        /// </summary>
        public void SetFrame(object sender, VideoFrameClass frame)
        {
            SetFrame(sender, frame.Bitmap);
        }

        /// <summary>
        /// Main entry point, which may run on any thread. The steps are, in order: count the frame,
        /// thin frames while disabled, clear the status notice, throttle, store under the lock,
        /// then post a repaint.
        /// </summary>
        public void SetFrame(object sender, Image<Bgr, byte> Frame)
        {
            TotalFramesReceived++;
            FrameCount++;

            // While rendering is disabled and a frame is already held, frames are dropped until
            // FrameCount reaches 75. Storing a frame resets FrameCount to 0, so only about every
            // 75th frame refreshes CurrentFrame.
            if (RenderDisabled && CurrentFrame != null && FrameCount < 75)
            {
                return;
            }

            // A notice set with Disappear true is cleared by the first frame that gets past the
            // disabled check.
            if (DisplayStatusMessage && DisappearOnFirstFrame && !RenderDisabled)
            {
                DisplayStatusMessage = false;
            }

            // The throttle runs after the counters are updated, so dropped frames still advance
            // them. The timer restarts only for frames that pass this check.
            if (_FrameRate > 0 && FrameRateTimer.ElapsedMilliseconds < FrameRenderInterval)
            {
                return;
            }
            FrameRateTimer.Restart();

            // If we don't get a lock within 1 ms then just forget about this frame
            if (Monitor.TryEnter(CurrentFrameLock, 1))
            {
                try
                {
                    // Scales the frame to fit within 640x480 with its aspect ratio kept (the last
                    // argument is true), using cubic interpolation. FrameCount resets only when a
                    // frame is actually stored.
                    Image<Bgr, byte> previousFrame = CurrentFrame;
                    CurrentFrame = Frame.Resize(640, 480, Emgu.CV.CvEnum.INTER.CV_INTER_CUBIC, true);
                    if (previousFrame != null)
                    {
                        previousFrame.Dispose();
                    }
                    FrameCount = 0;
                }
                finally
                {
                    Monitor.Exit(CurrentFrameLock);
                }

                // this may be called from a worker thread, 
                // so the control is invalidated on the control's own thread
                if (!this.IsDisposed && this.IsHandleCreated) 
                {
                    // BeginInvoke needs a created handle, so frames that arrive before the control
                    // is shown, or after it is disposed, only update CurrentFrame.
                    this.BeginInvoke(new Action(() =>
                    {
                        this.Invalidate();
                    }));
                }
            }
        }

        /// <summary>
        /// Shows Message as a notice. With Disappear true, the next accepted frame clears it.
        /// </summary>
        public void SetStatusMessage(string Message, bool Disappear = true)
        {
            DisplayStatusMessage = true;
            StatusMessage = Message;
            DisappearOnFirstFrame = Disappear;
            Invalidate();
        }

        protected void ProcessCurrentFrame()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draw runs on every paint except in the form designer, where no frames exist.
            if (!DesignMode)
            {
                Draw();
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Plots MotionHistory as vertical bars rising from the bottom edge. The newest value is at
        /// the right edge, and each older value moves one pixel left, until the history or the
        /// image width runs out. LockBits gives AForge's Drawing.Line direct pixel access, and
        /// UnlockBits must follow before the bitmap is used again.
        /// </summary>
        private void DrawMotionHistory(Bitmap image)
        {
            Color line1Color = Color.FromArgb(128, 0, 255, 0);  // green
            Color line2Color = Color.FromArgb(128, 255, 255, 0);  // yellow
            Color line3Color = Color.FromArgb(128, 255, 0, 0);  // red

            // lock image
            BitmapData data = image.LockBits(
                new System.Drawing.Rectangle(0, 0, image.Width, image.Height),
                ImageLockMode.ReadWrite, image.PixelFormat);

            float maxlevel = LPRDetectorClass.MaxMotionDetectionLevel;
            // Heights are scaled so that the maximum motion level is 50 px. With the default alarm
            // of 0.125, the alarm mark sits at 6 px.
            int alarmLevel = (int)(_MotionAlarmLevel * 50.0F);
            // process each motion detection value
            int count = MotionHistory.Count;
            for (int i = 1; (i < count) && (i < image.Width); i++)
            {
                // get X position of the line
                if ((count - i) < 0)
                    break;

                // get motion level   
                int motionLevel;
                try
                {
                    // Example: a value at 30% of the maximum gives 0.3*50 = 15 px. That draws a
                    // green bar up to 6 px and a red bar from 6 to 15 px, while values at or under
                    // the alarm height are drawn green only. A failure reading the value gives 0,
                    // which draws nothing.
                    motionLevel = (int)((MotionHistory[(count - i)] / maxlevel) * 50.0F);
                }
                catch (Exception)
                {
                    motionLevel = 0;
                }
                if (motionLevel != 0)
                {
                    // cap the value at 450
                    if (motionLevel > 450)
                        motionLevel = 450;

                    // check if it "is normal" or pass the alarm level
                    if (motionLevel <= alarmLevel)
                    {
                        // draw line 1
                        Drawing.Line(data,
                      new IntPoint(image.Width - i, image.Height - 1),
                      new IntPoint(image.Width - i, image.Height - 1 - motionLevel),
                      line1Color);
                    }
                    else
                    {
                        // draw max of line 1
                        Drawing.Line(data,
                        new IntPoint(image.Width - i, image.Height - 1),
                        new IntPoint(image.Width - i, image.Height - 1 - alarmLevel),
                        line1Color);
                    }

                    // check if it has passed the alarm level
                    if (motionLevel > alarmLevel)
                    {
                        // draw line 2 over limit
                        Drawing.Line(data,
                             new IntPoint(image.Width - i, image.Height - 1 - alarmLevel),
                             new IntPoint(image.Width - i, image.Height - 1 - motionLevel),
                             line3Color);
                    }
                }
            }
            // unlock image
            image.UnlockBits(data);
        }

        /// <summary>
        /// Drops the buffer so the next Draw rebuilds it at the new size. If the lock is not
        /// obtained within 100 ms, nothing changes.
        /// </summary>
        private void BitmapControl_SizeChanged(object sender, EventArgs e)
        {
            // If we don't get a lock within 100 ms then just forget about this frame
            if (Monitor.TryEnter(CurrentFrameLock, 100))
            {
                try
                {
                    if (OffscreenImage != null)
                    {
                        OffscreenImage.Dispose();
                    }
                    OffscreenImage = null;
                    Invalidate();
                }
                finally
                {
                    Monitor.Exit(CurrentFrameLock);
                }
            }
        }

        /// <summary>
        /// Resets the buffer in the same way as BitmapControl_SizeChanged.
        /// </summary>
        private void VideoFrameDisplayControl_Resize(object sender, EventArgs e)
        {
            // If we don't get a lock within 100 ms then just forget about this frame
            if (Monitor.TryEnter(CurrentFrameLock, 100))
            {
                try
                {
                    if (OffscreenImage != null)
                    {
                        OffscreenImage.Dispose();
                    }
                    OffscreenImage = null;
                    Invalidate();
                }
                finally
                {
                    Monitor.Exit(CurrentFrameLock);
                }
            }
        }

        /// <summary>
        /// Resets the buffer in the same way as BitmapControl_SizeChanged.
        /// </summary>
        private void VideoFrameDisplayControl_SizeChanged(object sender, EventArgs e)
        {
            // If we don't get a lock within 100 ms then just forget about this frame
            if (Monitor.TryEnter(CurrentFrameLock, 100))
            {
                try
                {
                    if (OffscreenImage != null)
                    {
                        OffscreenImage.Dispose();
                    }
                    OffscreenImage = null;
                    Invalidate();
                }
                finally
                {
                    Monitor.Exit(CurrentFrameLock);
                }
            }
        }
        /// <summary>
        /// Returns a copy, so the caller can keep it while SetFrame replaces CurrentFrame. Returns
        /// null if no frame is stored yet or the lock is not free within 50 ms.
        /// </summary>
        public Image<Bgr, byte> GetCurrentFrame()
        {
            if (CurrentFrame == null)
                return null;

            Image<Bgr, byte> result = null;
            if(Monitor.TryEnter(CurrentFrameLock, 50))
            {
                try
                {
                    result = CurrentFrame.Copy();
                }
                finally
                {
                    Monitor.Exit(CurrentFrameLock);
                }
            }
            return result;
        }

        /// <summary>
        /// This is the size handler the designer attaches. It resets the buffer like the others,
        /// and also logs any exception instead of letting it leave the event.
        /// </summary>
        private void VideoFrameDisplayControl_SizeChanged_1(object sender, EventArgs e)
        {
            try
            {
                // If we don't get a lock within 100 ms then just forget about this frame
                if (Monitor.TryEnter(CurrentFrameLock, 100))
                {
                    try
                    {
                        if (OffscreenImage != null)
                        {
                            OffscreenImage.Dispose();
                        }
                        OffscreenImage = null;
                        Invalidate();
                    }
                    finally
                    {
                        Monitor.Exit(CurrentFrameLock);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception:", ex);
            }
        }

        /// <summary>
        /// Stores the gauge level and maximum and repaints. Draw clamps the level to 0..max.
        /// </summary>
        public void SetLPRQueueLevel(int value, int max)
        {
            LPRQueueLevel = value;
            LPRQueueMax = max;
            Invalidate();
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // While the video is stopped or disabled, no frames post repaints, so each tick
            // invalidates the control to keep the notice drawn.
            if (_RenderDisabled || _VideoStopped)
            {
                Invalidate();
            }
        }

        private void imageBox1_Click(object sender, EventArgs e)
        {
            // Copies the delegate to a local so that a handler removed on another thread between
            // the check and the call cannot leave it null.
            MouseButtonClickHandler handler = MouseButtonClick;
            if ( handler != null)
            {
                handler(this, e);
            }
        }
    }
}
