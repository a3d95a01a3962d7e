/*
 * Displays a vehicle image inside a panel where the inner PictureBox pbImage is resized and moved
 * to zoom and pan, and outlines the number plate directly on the image. Setting PictureImage
 * copies the image, clears any plate data and resets the view to fill the control. The plate is
 * then given as a normalised bounding box or polygon, and ShowNumberPlate zooms to it and draws
 * the outline, so the image must be set before the plate. Dragging, the mouse wheel and resizing
 * all end in SetPictureFramePosition, which keeps the image covering the whole control.
 */
using LPRCommon.Utility.ErrorHandler;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LPRCommon.UI
{
    /// <summary>
    /// This class shows a picture and enables users to zoom the picture and move the picture and show the number plate
    /// </summary>
    public partial class InteractivePictureBox : UserControl
    {
        #region Protected Field
        /// <summary>
        /// Left-button press point in pbImage coordinates; MouseMove and MouseUp measure the drag
        /// offset from it.
        /// </summary>
        protected Point mouseDown;
        /// <summary>
        /// Normalised box last passed to the NumberPlateBoundingBox setter; the getter recomputes
        /// from NumberPlateBoundBoxInPixels and does not read this field.
        /// </summary>
        protected RectangleF _NumberPlateBoundingBox;
        /// <summary>
        /// Plate corners as fractions of image width and height, which are scaled to pixels when
        /// drawn; null or empty means the bounding box is used instead.
        /// </summary>
        protected System.Collections.Generic.List<PointF> _NumberPlatePolygon;
        #endregion

        #region Private Field
        /// <summary>
        /// The control's own copy of the image; pbImage shows it, and highlights are drawn straight
        /// onto it.
        /// </summary>
        private Image _pictureImage;
        #endregion

        #region Public Property
        /// <summary>
        /// Plate box as fractions of the image size, from 0 to 1, stored internally in pixels.
        /// </summary>
        public RectangleF NumberPlateBoundingBox
        {
            get
            {
                // Converts the pixel box back to fractions, e.g. X 250 on a 1000-pixel-wide image
                // gives 0.25, so precision is limited to whole pixels.
                float left = (float)NumberPlateBoundBoxInPixels.X / _pictureImage.Width;
                float top = (float)NumberPlateBoundBoxInPixels.Y / _pictureImage.Height;
                float width = (float)NumberPlateBoundBoxInPixels.Width / _pictureImage.Width;
                float height = (float)NumberPlateBoundBoxInPixels.Height / _pictureImage.Height;

                return new RectangleF(left, top, width, height);
            }
            set
            {
                if (_pictureImage != null)
                {
                    _NumberPlateBoundingBox = value.Clone();

                    // Scales each fraction to pixels and rounds to nearest by adding 0.5 before
                    // truncating: Left 0.2504 on a 1000-pixel width gives 250.9, stored as 250,
                    // while 0.2506 gives 251.1, stored as 251.
                    int left = (int)(value.Left * _pictureImage.Width + 0.5);
                    int top = (int)(value.Top * _pictureImage.Height + 0.5);
                    int width = (int)(value.Width * _pictureImage.Width + 0.5);
                    int height = (int)(value.Height * _pictureImage.Height + 0.5);

                    NumberPlateBoundBoxInPixels = new Rectangle(left, top, width, height);
                }
                else
                {
                    // Without an image there is no size to scale by, so the pixel box is cleared
                    // and the normalised value is not kept.
                    NumberPlateBoundBoxInPixels = Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Plate box in image pixel coordinates; the source for the NumberPlateBoundingBox getter
        /// and for the rectangle outline.
        /// </summary>
        public Rectangle NumberPlateBoundBoxInPixels { get; set; }

        public System.Collections.Generic.List<PointF> NumberPlatePolygon
        {
            get
            {
                return _NumberPlatePolygon;
            }
            set
            {
                _NumberPlatePolygon = value.Clone();
            }
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when pbImage is clicked, with pbImage as sender and its MouseEventArgs passed as
        /// EventArgs.
        /// </summary>
        public event MouseButtonClickHandler MouseButtonClick;
        #endregion

        #region Public Delegates
        public delegate void MouseButtonClickHandler(object sender, EventArgs e);
        #endregion

        #region Constructors
        public InteractivePictureBox()
        {
            InitializeComponent();

            // Starts with the logo from the application config, so the geometry methods have an
            // image to work with from the start.
            PictureImage = new Bitmap(LPRCommon.Config.ApplicationConfig.GlobalApplicationConfig.GetLogo());
            // The designer does not hook MouseWheel. Wheel events reach the control only while it
            // has focus, which pbImage_MouseDown gives it.
            MouseWheel += InteractivePictureBox_MouseWheel;
            SetPictureFramePositionAndSize(0, 0, Width, Height);
        }
        #endregion

        #region Public Property
        public Image PictureImage
        {
            get
            {
                return _pictureImage;
            }
            set
            {
                // Plate data refers to the previous image, so it is dropped first; any plate must
                // be set after the image.
                _NumberPlatePolygon = null;
                _NumberPlateBoundingBox = Rectangle.Empty;
                NumberPlateBoundBoxInPixels = Rectangle.Empty;
                if (value != null)
                {
                    try
                    {
                        // Control members must be touched on the UI thread, so a call from another
                        // thread is marshalled with Invoke, which blocks until it finishes.
                        if (InvokeRequired)
                        {
                            this.Invoke((Action)(() =>
                           {
                               // Image.Clone gives the control its own copy, so highlights drawn
                               // later leave the caller's image unchanged; the view is then reset
                               // to fit the control.
                               _pictureImage = (Image)value.Clone();
                               pbImage.Image = _pictureImage;
                               SetPictureFramePositionAndSize(0, 0, Width, Height);
                           }));

                        }
                        else
                        {
                            _pictureImage = (Image)value.Clone();
                            pbImage.Image = _pictureImage;
                            SetPictureFramePositionAndSize(0, 0, Width, Height);
                        }
                    }
                    catch (OutOfMemoryException) // image format is not supported
                    {
                        RedCross();
                    }
                }
                else
                {
                    pbImage.Image = null;
                }
            }
        }
        #endregion

        #region Private Field

        /// <summary>
        /// Shown for an image that cannot be used: a bitmap the size of pbImage with two red
        /// diagonals, placed in pbImage but not stored in _pictureImage.
        /// </summary>
        private void RedCross()
        {
            Bitmap output = new Bitmap(pbImage.Width, pbImage.Height, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
            Graphics showMyImage = Graphics.FromImage(output);

            Pen p = new Pen(Color.Red, 5);
            showMyImage.DrawLine(p, 0, 0, pbImage.Width, pbImage.Height);
            showMyImage.DrawLine(p, 0, pbImage.Height, pbImage.Width, 0);

            pbImage.Image = output;

            showMyImage.Dispose();
        }
        #endregion

        #region Private Method

        /// <summary>
        ///  Sets the position and size of the image frame
        /// </summary>
        private void SetDisplayRectangle(int x, int y, int width, int height)
        {
            // Takes a region in image pixels and clamps it to the image. A start outside the image
            // resets to 0, a negative size means the full size, and a size running past the edge
            // is cut at the edge.
            if (x < 0)
            {
                x = 0;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (x >= _pictureImage.Width)
            {
                x = 0;
            }
            if (y >= _pictureImage.Height)
            {
                y = 0;
            }
            if (width > _pictureImage.Width)
            {
                width = _pictureImage.Width;
            }
            if (height > _pictureImage.Height)
            {
                height = _pictureImage.Height;
            }
            if (width < 0)
            {
                width = _pictureImage.Width;
            }
            if (height < 0)
            {
                height = _pictureImage.Height;
            }
            if (x + width > _pictureImage.Width)
            {
                width = _pictureImage.Width - x;
            }
            if (y + height > _pictureImage.Height)
            {
                height = _pictureImage.Height - y;
            }
            // ratio is the scale that fits the whole image into the control; multiplying by image
            // size over region size enlarges it so the region fills the control. Example: image
            // 1000x500, control 440x377 and region (250,125,500,250) give ratio 0.44, w1 =
            // 1000*2*0.44 = 880 and h1 = 440.
            float ratio1 = (float)Width / _pictureImage.Width;
            float ratio2 = (float)Height / _pictureImage.Height;
            float ratio = ratio1 < ratio2 ? ratio1 : ratio2;
            int w1 = (int)(_pictureImage.Width * ((float)_pictureImage.Width / width) * ratio);
            int h1 = (int)(_pictureImage.Height * ((float)_pictureImage.Height / height) * ratio);

            // Grows the shorter side so the frame keeps the image's aspect ratio, matching how
            // pbImage's Zoom mode scales the picture; in the example both ratios are 2, so w1
            // stays 880.
            float f1 = (float)_pictureImage.Width / _pictureImage.Height;
            float f2 = (float)w1 / h1;

            if (f1 < f2)
            {
                h1 = (int)(w1 / f1);
            }
            else
            {
                w1 = (int)(h1 * f1);
            }
            // Shifts the frame so the region's top-left corner sits at the control's corner:
            // -250/1000*880 = -220 and -125/500*440 = -110.
            int x1 = (int)((float)(-x) / _pictureImage.Width * w1);
            int y1 = (int)((float)(-y) / _pictureImage.Height * h1);

            pbImage.Location = new Point(x1, y1);
            pbImage.Size = new Size(w1, h1);
        }


        /// <summary>
        /// Clamps a frame position so the image covers the control: the left and top edges stay at
        /// 0 or less, and the right and bottom edges stay at the control size or more. E.g. with
        /// control width 440 and frame width 600, x -300 becomes 440 - 600 = -160.
        /// </summary>
        private void SetPictureFramePosition(int x, int y)
        {
            if (x > 0)
            {
                x = 0;
            }
            if (y > 0)
            {
                y = 0;
            }
            if (x + pbImage.Width < Width)
            {
                x = Width - pbImage.Width;
            }
            if (y + pbImage.Height < Height)
            {
                y = Height - pbImage.Height;
            }
            pbImage.Location = new Point(x, y);
        }

        /// <summary>
        /// Enlarges the requested size to at least the control size before positioning, so the
        /// clamp in SetPictureFramePosition can keep the image covering the control.
        /// </summary>
        private void SetPictureFramePositionAndSize(int x, int y, int width, int height)
        {
            if (width < Width)
            {
                width = Width;
            }
            if (height < Height)
            {
                height = Height;
            }
            pbImage.Size = new Size(width, height);
            SetPictureFramePosition(x, y);
        }
        #endregion

        #region Event Handlers
        private void pbImage_MouseDown(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeAll;
            // Focus is taken so the control receives later MouseWheel events.
            Focus();
            switch (e.Button)
            {
                case MouseButtons.Left:
                    mouseDown = e.Location;
                    break;
            }
        }

        private void pbImage_MouseUp(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
            switch (e.Button)
            {
                case MouseButtons.Left:
                    Point mouseUpLocation = e.Location;
                    // Applies the remaining offset on release, in the same way as MouseMove.
                    int deltaX = mouseUpLocation.X - mouseDown.X;
                    int deltaY = mouseUpLocation.Y - mouseDown.Y;

                    int newX = pbImage.Location.X + deltaX;
                    int newY = pbImage.Location.Y + deltaY;
                    SetPictureFramePosition(newX, newY);

                    break;
            }
        }

        private void pbImage_MouseMove(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    Point mouseMoveLocation = e.Location;
                    // e.Location is relative to pbImage, which moves with the drag, so the offset
                    // from the press point is the cursor's movement relative to the image. Moving
                    // the frame by that offset keeps the grabbed point under the cursor. This case
                    // matches only while the left button alone is held.
                    int deltaX = mouseMoveLocation.X - mouseDown.X;
                    int deltaY = mouseMoveLocation.Y - mouseDown.Y;

                    int newX = pbImage.Location.X + deltaX;
                    int newY = pbImage.Location.Y + deltaY;
                    SetPictureFramePosition(newX, newY);
                    break;
            }
        }
        #endregion

        #region Event Handler
        private void InteractivePictureBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // Each wheel notch scales the frame by a tenth of its current size and moves it by
            // half that change, so the zoom stays centred: a 440-wide frame at x 0 grows to 484 at
            // x -22.
            Image image = pbImage.Image;
            if (image == null)
            {
                return;
            }
            int w = image.Width;
            int h = image.Height;
            int x = pbImage.Location.X;
            int y = pbImage.Location.Y;


            if (e.Delta > 0)
            {
                w = pbImage.Size.Width + pbImage.Size.Width / 10;
                h = pbImage.Size.Height + pbImage.Size.Height / 10;

                x = pbImage.Location.X - pbImage.Size.Width / 10 / 2;
                y = pbImage.Location.Y - pbImage.Size.Height / 10 / 2;
            }
            else if (e.Delta < 0)
            {
                w = pbImage.Size.Width - pbImage.Size.Width / 10;
                h = pbImage.Size.Height - pbImage.Size.Height / 10;

                x = pbImage.Location.X + pbImage.Size.Width / 10 / 2;
                y = pbImage.Location.Y + pbImage.Size.Height / 10 / 2;
            }
            // Zooming out stops at the control size, and positions are limited to 0 or less before
            // the final clamp in SetPictureFramePosition.
            if (x > 0)
            {
                x = 0;
            }
            if (y > 0)
            {
                y = 0;
            }
            if (w < Width)
            {
                w = Width;
            }
            if (h < Height)
            {
                h = Height;
            }
            SetPictureFramePositionAndSize(x, y, w, h);
        }
        #endregion

        #region Public method
        /// <summary>
        /// Resets zoom and pan so the whole image fits the control.
        /// </summary>
        public void ShowWholeFrame()
        {
            SetPictureFramePositionAndSize(0, 0, Width, Height);
        }

        /// <summary>
        /// Zooms using the polygon's bounds or, if the list is null or empty, the bounding box;
        /// the outline is drawn in either case.
        /// </summary>
        public void ShowNumberPlate()
        {
            //first step: zoom and display the image by _NumberPlatePolygon
            if (_pictureImage != null)
            {
                System.Drawing.RectangleF platePolygon = System.Drawing.RectangleF.Empty;
                //find bounding box to the polygon
                if (_NumberPlatePolygon != null && _NumberPlatePolygon.Count > 0)
                {
                    float minX = _NumberPlatePolygon.Min(p => p.X);
                    float minY = _NumberPlatePolygon.Min(p => p.Y);
                    float maxX = _NumberPlatePolygon.Max(p => p.X);
                    float maxY = _NumberPlatePolygon.Max(p => p.Y);
                    platePolygon = new System.Drawing.RectangleF(new System.Drawing.PointF(minX, minY), new System.Drawing.SizeF(maxX - minX, maxY - minY));
                }
                if (platePolygon == System.Drawing.RectangleF.Empty)
                {
                    // A missing or empty polygon list falls back to the bounding box, which is read back
                    // from the pixel box.
                    if (NumberPlateBoundingBox != System.Drawing.RectangleF.Empty)
                    {
                        platePolygon = NumberPlateBoundingBox;
                    }
                }
                if (platePolygon != System.Drawing.RectangleF.Empty)
                {

                    // Frames three times the plate size around its centre. Example: a 1000x500
                    // image and plate bounds (0.25, 0.5, 0.125, 0.0625) give w 375, h 93 and
                    // centre (312, 265).
                    int w = (int)((platePolygon.Right - platePolygon.Left) * _pictureImage.Width * 3);
                    int h = (int)((platePolygon.Bottom - platePolygon.Top) * _pictureImage.Height * 3);
                    int centerX = (int)(((platePolygon.Right + platePolygon.Left) / 2) * _pictureImage.Width);
                    int centerY = (int)(((platePolygon.Bottom + platePolygon.Top) / 2) * _pictureImage.Height);


                    // Grows the shorter side to the image's aspect ratio. In the example 375/93 is
                    // about 4.03, which exceeds 2, so h becomes 187 and SetDisplayRectangle
                    // receives (125, 172, 375, 187).
                    float fvr = (float)_pictureImage.Width / _pictureImage.Height;
                    float ffr = (float)w / h;

                    if (fvr < ffr)
                    {
                        h = (int)(w / fvr);
                    }
                    else
                    {
                        w = (int)(h * fvr);
                    }
                    //make the rectangle bigger to show more of the context.
                    SetDisplayRectangle(centerX - w / 2, centerY - h / 2, w, h);
                }
            }
            //second step: draw the number plate
            DrawNumberPlateHighlight();
        }

        /// <summary>
        /// Draws onto _pictureImage itself, so each call adds another outline to the bitmap, and
        /// the outline stays until a new image is set. The polygon takes priority over the box; a
        /// pen of width 0 draws a one-pixel line.
        /// </summary>
        public void DrawNumberPlateHighlight()
        {
            try
            {
                bool highlighted = false;
                Graphics graphics = Graphics.FromImage(_pictureImage);
                if (_NumberPlatePolygon != null && _NumberPlatePolygon.Count > 0)
                {
                    Pen p = new Pen(Color.Red, 1);
                    Point[] points = new Point[_NumberPlatePolygon.Count];
                    for (int i = 0; i < _NumberPlatePolygon.Count; i++)
                    {
                        // Fractions are scaled to pixels and rounded to nearest, as in the
                        // NumberPlateBoundingBox setter.
                        points[i].X = (int)(_NumberPlatePolygon[i].X * _pictureImage.Width + 0.5);
                        points[i].Y = (int)(_NumberPlatePolygon[i].Y * _pictureImage.Height + 0.5);
                    }
                    graphics.DrawPolygon(p, points);
                    highlighted = true;
                }
                if (!highlighted)
                {
                    if (!NumberPlateBoundBoxInPixels.IsEmpty)
                    {
                        Pen p = new Pen(Color.Red, 0);
                        graphics.DrawRectangle(p, NumberPlateBoundBoxInPixels);
                    }
                }
            }
            catch (Exception e)
            {
                // Drawing failures, such as Graphics.FromImage on an indexed-format image, are
                // logged rather than thrown.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error drawing number plate highlight.", e);
            }
        }

        #endregion

        #region Event Handler
        #region InteractivePictureBox_Resize
        private void InteractivePictureBox_Resize(object sender, EventArgs e)
        {
            // Any resize resets the view to the whole image, discarding zoom and pan.
            SetPictureFramePositionAndSize(0, 0, Width, Height);
        }
        #endregion
        #region InteractivePictureBox_Click
        private void InteractivePictureBox_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #region Raise MouseButtonClick
        private void pbImage_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseButtonClick != null)
            {
                MouseButtonClick(sender, e);
            }
        }
        #endregion
        #endregion
    }
}
