/*
 * Lets the user shape a detection polygon over a camera image that is scaled to fit the control
 * with its aspect ratio kept. The region is held in AreaPoints as a ring of handles whose
 * coordinates are fractions from 0 to 1 of the scaled image. The ring alternates a real corner
 * with the midpoint of the edge to the next corner, and DetectionPolygon converts between that
 * ring and a plain point list. OnPaint rebuilds the scaled image when needed, paints image,
 * polygon and handles into an offscreen bitmap and copies it to the screen. The mouse handlers
 * pick a handle, turn a clicked midpoint into a new corner, and drag the picked handle while
 * keeping the midpoints on either side of it centred.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LPRRegionConfigTest
{
    /// <summary>
    /// Control for editing a polygonal detection region over a background image.
    /// </summary>
    public class LPRRegionEditControl : System.Windows.Forms.UserControl
    {
        // Define a structure for doing the draggable handles.
        protected class RegionHandle
        {
            /// <summary>
            /// True for a corner of the polygon and false for an edge-midpoint handle; the
            /// DetectionPolygon getter returns only handles with this set.
            /// </summary>
            public bool FinalPoint;
            /// <summary>
            /// Position as a fraction of the scaled image, 0 at left/top and 1 at right/bottom. It
            /// is a field rather than a property, which is what lets MouseMove change X and Y of
            /// this struct in place.
            /// </summary>
            public PointF Coordinate;
            public bool Highlight;

            /// <summary>
            /// Side length in pixels of the square that is drawn and hit-tested for this handle: 15
            /// for corners, 10 for midpoints.
            /// </summary>
            public int Size
            {
                get
                {
                    return FinalPoint ? 15 : 10;
                }
            }

            /// <summary>
            /// New handles start as corners; callers that create midpoints clear FinalPoint
            /// afterwards.
            /// </summary>
            public RegionHandle(float x, float y)
            {
                Coordinate = new PointF(x, y);
                FinalPoint = true;
                Highlight = true;
            }
        }

        private enum MouseClickArea
        {
            none,
            topleft,
            topright,
            bottomright,
            bottomleft,
            top,
            left,
            right,
            bottom
        }

        /// <summary>
        /// Replaces the region with the four corners of a rectangle, given in the same 0..1
        /// fractions and ordered clockwise from top-left, which DetectionPolygon turns into eight
        /// handles.
        /// </summary>
        public RectangleF DetectionRectangle
        {
            set
            {
                List<PointF> retPolygon = new List<PointF>();
                //Top left
                retPolygon.Add(new PointF(value.Left, value.Top));
                //Top right
                retPolygon.Add(new PointF(value.Right, value.Top));
                //Bottom right
                retPolygon.Add(new PointF(value.Right, value.Bottom));
                //Bottom left
                retPolygon.Add(new PointF(value.Left, value.Bottom));

                DetectionPolygon = retPolygon;

                Invalidate();
            }
        }

        public List<PointF> DetectionPolygon
        {
            get
            {
                // Collects only the corner handles, in ring order, so midpoints never leave the
                // control; each PointF is a struct, so the caller gets copies of the coordinates.
                List<PointF> retPolygon = new List<PointF>();
                foreach (RegionHandle pc in AreaPoints)
                {
                    if (!pc.FinalPoint)
                        continue;
                    retPolygon.Add(pc.Coordinate);
                }

                return retPolygon;
            }
            set
            {
                // For n input points this builds 2n handles, each point followed by the midpoint
                // to the next point, with the last one wrapping to the first. The unit square
                // gives (0,0),(0.5,0),(1,0),(1,0.5),(1,1),(0.5,1),(0,1),(0,0.5). An empty list
                // leaves no handles, which OnPaint answers with ResetRegion. The setter does not
                // repaint by itself.
                AreaPoints.Clear();
                for (int i = 0; i < value.Count; i++)
                {
                    PointF n;
                    if (i == value.Count - 1)
                        n = value[0];
                    else
                        n = value[i + 1];

                    RegionHandle final;
                    RegionHandle intermediate;

                    final = new RegionHandle(value[i].X, value[i].Y);

                    AreaPoints.Add(final);

                    intermediate = new RegionHandle((value[i].X + n.X) / 2, (value[i].Y + n.Y) / 2);
                    intermediate.FinalPoint = false;

                    AreaPoints.Add(intermediate);
                }
            }
        }

        /// <summary>
        /// Index in AreaPoints of the handle being dragged, or -1 when there is none; set on mouse
        /// down and cleared on mouse up.
        /// </summary>
        private int SelectedIndexPoint;

        // list of the handles to define region
        private List<RegionHandle> AreaPoints;

        // OffscreenImage this the image will will be drawn onto in memory.
        // This allows updates to come quicker
        private Bitmap OffscreenImage;
        /// <summary>
        /// The background drawn at control size with the image centred on black; null means the
        /// next paint must rebuild it.
        /// </summary>
        private Bitmap ScaledBackgroundImage;

        /// <summary>
        /// Polygon clickable areas
        /// </summary>
        private Rectangle TopLeft;
        private Rectangle TopRight;
        private Rectangle BottomLeft;
        private Rectangle BottomRight;


        // used to determine if the user is dragging the mouse.
        private bool bLeftMouseDown;
        /// <summary>
        /// Mouse position at the previous drag event, so each move applies only the change since
        /// then.
        /// </summary>
        private Point LastMousePoint;

        /// <summary>
        /// Size and top-left offset in pixels of the image inside ScaledBackgroundImage. These map
        /// 0..1 handle coordinates to control pixels and back, and they stay 0 until
        /// ResizeBackgroundImage runs with a background set.
        /// </summary>
        private int ScaledImageHeight;
        private int ScaledImageWidth;
        private int ScaledImagePosX;
        private int ScaledImagePosY;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Constructor Destructor
        public LPRRegionEditControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            AreaPoints = new List<RegionHandle>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Stores the image in the control's BackgroundImage and drops the scaled copy, so the next
        /// paint rescales it.
        /// </summary>
        public void SetBackgroundImage(Bitmap backgrnd)
        {
            BackgroundImage = backgrnd;

            ScaledBackgroundImage = null;

            Invalidate();
        }

        /// <summary>
        /// Draws everything into OffscreenImage, which is created once per control size, and then
        /// copies it to the screen in a single call.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // build the image that we will draw on.. only make it if it doesn't exist.
            if (OffscreenImage == null)
                OffscreenImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);

            // create a new graphics from the offscreen image
            Graphics offScreenGraphics = Graphics.FromImage(OffscreenImage);

            // Scaling is done here at paint time, so the size and offset fields are fresh after a
            // resize or a new background.
            if (ScaledBackgroundImage == null)
                ResizeBackgroundImage();

            // Without a background the control is painted plain white, and no region is drawn or
            // created.
            if (ScaledBackgroundImage != null)
            {
                // do our background first
                Rectangle offScreenRect = new Rectangle(0, 0, OffscreenImage.Width, OffscreenImage.Height);
                offScreenGraphics.DrawImage(ScaledBackgroundImage, 0, 0, offScreenRect, GraphicsUnit.Pixel);

                Pen redpen = new Pen(Color.Red, 3);
                Brush redbrush = new SolidBrush(redpen.Color);

                Pen lightredpen = new Pen(Color.RosyBrown, 1);
                Brush lightredbrush = new SolidBrush(lightredpen.Color);

                Pen areapen = new Pen(Color.Purple, 2);
                Brush areabrush = new SolidBrush(Color.FromArgb(80, areapen.Color.R, areapen.Color.G, areapen.Color.B));

                // An empty ring is filled with the full-image rectangle the first time a
                // background is shown, and it is drawn in this same pass.
                if (AreaPoints.Count == 0)
                    ResetRegion();

                if (AreaPoints.Count > 0)
                {
                    // Each handle maps to pixels as offset plus fraction times scaled size, with
                    // +0.5 to round. Midpoints are included, but they lie on the edges, so the
                    // shape matches the corners alone.
                    Point[] points = new Point[AreaPoints.Count];
                    int i = 0;
                    foreach (RegionHandle pc in AreaPoints)
                        points[i++] = new Point((int)(ScaledImagePosX + pc.Coordinate.X * ScaledImageWidth + 0.5),
                                                (int)(ScaledImagePosY + pc.Coordinate.Y * ScaledImageHeight + 0.5));

                    offScreenGraphics.DrawPolygon(areapen, points);
                    // The fill uses the outline colour at alpha 80 of 255, so the image stays
                    // visible under the region.
                    offScreenGraphics.FillPolygon(areabrush, points);

                    foreach (RegionHandle pc in AreaPoints)
                    {
                        Rectangle r = GetHandleRectangle(pc);

                        // Corners are drawn solid red, and midpoints smaller in a lighter colour.
                        if (pc.FinalPoint)
                        {
                            offScreenGraphics.DrawRectangle(redpen, r);
                            offScreenGraphics.FillRectangle(redbrush, r);
                        }
                        else
                        {
                            offScreenGraphics.FillRectangle(lightredbrush, r);
                            offScreenGraphics.DrawRectangle(lightredpen, r);
                        }

                    }
                }
            }
            else
            {
                // clear the offscreen image to white
                offScreenGraphics.Clear(Color.White);

                Brush blankBrush = new SolidBrush(Color.White);

                offScreenGraphics.FillRectangle(blankBrush, this.ClientRectangle);
            }
            // draw the offscreen image to the form graphics object
            e.Graphics.DrawImage(OffscreenImage, 0, 0);


            base.OnPaint(e);
        }

        /// <summary>
        /// Returns a square of Size pixels centred on the handle's pixel position, and is used for
        /// drawing, hovering and clicking so all three agree. Example: with a 495 px wide image at
        /// X offset 0, a corner at X 0.5 maps to cx 248, and its 15 px box starts at 241.
        /// </summary>
        protected Rectangle GetHandleRectangle(RegionHandle h)
        {
            int cx = (int)(ScaledImagePosX + h.Coordinate.X * ScaledImageWidth + 0.5f);
            int cy = (int)(ScaledImagePosY + h.Coordinate.Y * ScaledImageHeight + 0.5f);

            return new Rectangle(cx - h.Size / 2, cy - h.Size / 2, h.Size, h.Size);
        }

        #endregion

        /// <summary>
        /// Left empty so the background is not erased before OnPaint, which covers the whole client
        /// area with the offscreen bitmap; nothing is painted underneath first.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        #region Event Handlers

        /// <summary>
        /// A new size invalidates both cached bitmaps, which OnPaint recreates at the new client
        /// size.
        /// </summary>
        private void BitmapControl_SizeChanged(object sender, EventArgs e)
        {
            OffscreenImage = null;
            ScaledBackgroundImage = null;

            Invalidate();
        }

        /// <summary>
        /// Fits the whole background inside the client area using the smaller of the two scale
        /// factors, and centres it with black bars on the other axis. It returns early without a
        /// background, leaving ScaledBackgroundImage null. Example: a 640x480 image in a 495x471
        /// control gives scales 0.773 and 0.981, so scale 0.773, scaled size 495x371 and offset (0,
        /// 50).
        /// </summary>
        private void ResizeBackgroundImage()
        {
            if (BackgroundImage == null) return;

            ScaledBackgroundImage = new Bitmap(ClientSize.Width, ClientSize.Height);

            Graphics scaledGraphic = Graphics.FromImage(ScaledBackgroundImage);

            scaledGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            scaledGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            scaledGraphic.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            scaledGraphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            //Try to fit to control height

            double scaleWidth = (double)(ClientSize.Width) / (double)(BackgroundImage.Width);
            double scaleHeight = (double)(ClientSize.Height) / (double)(BackgroundImage.Height);
            double scale = (scaleWidth < scaleHeight) ? scaleWidth : scaleHeight;

            ScaledImageHeight = Convert.ToInt32(BackgroundImage.Height * scale);
            ScaledImageWidth = Convert.ToInt32(BackgroundImage.Width * scale);
            ScaledImagePosX = Convert.ToInt32((ClientSize.Width - BackgroundImage.Width * scale) / 2.0);
            ScaledImagePosY = Convert.ToInt32((ClientSize.Height - BackgroundImage.Height * scale) / 2.0);

            scaledGraphic.Clear(Color.Black);
            scaledGraphic.DrawImage(BackgroundImage, ScaledImagePosX, ScaledImagePosY, ScaledImageWidth, ScaledImageHeight);

        }

        /// <summary>
        /// While the button is down, this moves the selected handle by the mouse movement converted
        /// to image fractions, clamps it to 0..1 and re-centres the midpoints on both sides.
        /// Otherwise it only updates the cursor.
        /// </summary>
        private void BitmapControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (bLeftMouseDown)
            {
                // Determine how far the mouse has been dragged since the last mouse event.
                float draggedX = (float)(e.Location.X - LastMousePoint.X) / (float)ScaledImageWidth;
                float draggedY = (float)(e.Location.Y - LastMousePoint.Y) / (float)ScaledImageHeight;

                // Example: a 49 px move over a 495 px wide image adds about 0.099 to X. Nothing
                // moves when no handle was picked, but LastMousePoint still follows the mouse.
                if (SelectedIndexPoint >= 0 && SelectedIndexPoint < AreaPoints.Count)
                {
                    RegionHandle rh = AreaPoints[SelectedIndexPoint];

                    // Update the location of the handle 
                    // based on how far the mouse has moved.
                    rh.Coordinate.X += draggedX;
                    rh.Coordinate.Y += draggedY;
                    if (rh.Coordinate.X < 0)
                        rh.Coordinate.X = 0;
                    if (rh.Coordinate.Y < 0)
                        rh.Coordinate.Y = 0;
                    if (rh.Coordinate.X > 1)
                        rh.Coordinate.X = 1;
                    if (rh.Coordinate.Y > 1)
                        rh.Coordinate.Y = 1;

                    // The selected handle is always a corner, so the next entry is its following
                    // midpoint and the entry after that, wrapping to 0, is the next corner. That
                    // midpoint is reset to halfway between the two.
                    int n = SelectedIndexPoint + 1;

                    RegionHandle next = AreaPoints[n];

                    n = n == AreaPoints.Count - 1 ? 0 : n + 1;

                    RegionHandle nn = AreaPoints[n];

                    next.Coordinate.X = (rh.Coordinate.X + nn.Coordinate.X) / (float)2.0;
                    next.Coordinate.Y = (rh.Coordinate.Y + nn.Coordinate.Y) / (float)2.0;

                    // The same is done on the other side: for index 0 the previous midpoint wraps
                    // to the last entry, and the corner before it sits one entry further back.
                    n = SelectedIndexPoint > 0 ? SelectedIndexPoint - 1 : AreaPoints.Count - 1;

                    RegionHandle prev = AreaPoints[n];

                    n--;
                    RegionHandle pp = AreaPoints[n];

                    prev.Coordinate.X = (rh.Coordinate.X + pp.Coordinate.X) / (float)2.0;
                    prev.Coordinate.Y = (rh.Coordinate.Y + pp.Coordinate.Y) / (float)2.0;
                }

                LastMousePoint = e.Location;

                Invalidate();

                return;
            }

            //check mouse hovering over the corners and change cursor to sizeall if it is
            bool isHover = false;
            // Hover is tested against every handle, corners and midpoints, using the same boxes as
            // painting.
            foreach (RegionHandle pc in AreaPoints)
            {
                Rectangle r = GetHandleRectangle(pc);
                if (r.Contains(e.Location))
                    isHover = true;
            }
            if (isHover)
            {
                Cursor = Cursors.SizeAll;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Selects for dragging the first handle whose box contains the click. Clicking no handle
        /// leaves SelectedIndexPoint at -1, so MouseMove then moves nothing.
        /// </summary>
        private void BitmapControl_MouseDown(object sender, MouseEventArgs e)
        {
            bLeftMouseDown = true;

            bool match = false;
            if (TopLeft.Contains(e.Location) || TopRight.Contains(e.Location) || BottomLeft.Contains(e.Location) || BottomRight.Contains(e.Location))
                match = true;

            SelectedIndexPoint = -1;

            for (int i = 0; i < AreaPoints.Count; i++)
            {
                RegionHandle rh = AreaPoints[i];
                Rectangle r = GetHandleRectangle(rh);

                if (r.Contains(e.Location))
                {
                    if (rh.FinalPoint)
                    {
                        match = true;
                        SelectedIndexPoint = i;
                        break;
                    }
                    else
                    {
                        // A clicked midpoint becomes a corner, and new midpoints are inserted
                        // between it and each neighbouring corner, keeping the alternation.
                        // Midpoints sit at odd indices, so i - 1 is valid. Example: corner A at 0,
                        // midpoint M at 1 and corner B at 2 become A, new mid, M, new mid, B, and
                        // M at index 2 is selected so the same press drags it.
                        RegionHandle prev = AreaPoints[i - 1];
                        int n = i == AreaPoints.Count - 1 ? 0 : i + 1;
                        RegionHandle next = AreaPoints[n];

                        RegionHandle nh = new RegionHandle((rh.Coordinate.X + prev.Coordinate.X) / (float)2.0, (rh.Coordinate.Y + prev.Coordinate.Y) / (float)2.0);
                        nh.FinalPoint = false;
                        RegionHandle nh2 = new RegionHandle((rh.Coordinate.X + next.Coordinate.X) / (float)2.0, (rh.Coordinate.Y + next.Coordinate.Y) / (float)2.0);
                        nh2.FinalPoint = false;

                        rh.FinalPoint = true;

                        // nh2 is inserted first at i + 1, so inserting nh at i afterwards does not
                        // shift it out of place; rh ends up at i + 1.
                        AreaPoints.Insert(i + 1, nh2);
                        AreaPoints.Insert(i, nh);

                        SelectedIndexPoint = i + 1;

                        match = true;

                        break;
                    }
                }
            }

            // On a hit the cursor changes and the drag starts from the press point.
            if (match)
            {
                Cursor = Cursors.SizeAll;
                LastMousePoint = e.Location;
            }
        }

        /// <summary>
        /// Ends any drag, so the next move only updates the cursor.
        /// </summary>
        private void BitmapControl_MouseUp(object sender, MouseEventArgs e)
        {
            bLeftMouseDown = false;
            SelectedIndexPoint = -1;
        }

        #endregion

        /// <summary>
        /// Sets the region to the whole image, with four corners at fractions 0 and 1, and
        /// repaints.
        /// </summary>
        public void ResetRegion()
        {
            List<PointF> defaultPolygon = new List<PointF>();

            defaultPolygon.Add(new PointF(0, 0));
            defaultPolygon.Add(new PointF(1, 0));
            defaultPolygon.Add(new PointF(1, 1));
            defaultPolygon.Add(new PointF(0, 1));

            DetectionPolygon = defaultPolygon;

            Invalidate();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LPRRegionEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BitmapControl";
            this.Size = new System.Drawing.Size(495, 471);
            this.SizeChanged += new System.EventHandler(this.BitmapControl_SizeChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BitmapControl_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BitmapControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BitmapControl_MouseUp);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
