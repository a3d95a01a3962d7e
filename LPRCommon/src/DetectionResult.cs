/*
 * Holds everything known about one plate detection (plate text, camera and server names, position,
 * verification details and trend) together with the camera frames, which are kept only as JPG
 * bytes. The Emgu frame properties encode on set and decode a new image on every get, and the
 * chosen JPG qualities are not serialised and are restored to 95 after deserialisation. The
 * bounding box is stored in fractions of the frame; VehicleRectangle and NumberPlateRectangle
 * scale it by FrameWidth and FrameHeight into pixel rectangles, which GetNumberPlateJPG and
 * VehicleInFrame then use to cut regions out of the decoded detection frame. The plate crop is
 * cached until a new detection frame is assigned.
 */
using System;
using Emgu.CV;
using LPRCommon.Utility.ErrorHandler;
using Emgu.CV.Structure;
using LPRCommon.Utility;
using System.Drawing;
using System.Collections.Generic;

namespace LPRCommon
{
    /// <summary>
    /// A minimal pairing of plate text and frame; the frame is excluded from serialisation, so only
    /// NumberPlate survives a round trip.
    /// </summary>
    [Serializable()]
    public class RawDetectionResult
    {
        [NonSerialized()] public Image<Bgr, Byte> DetectionFrame;
        public string NumberPlate;
    }

    [Serializable()]
    public class DetectionResult
    {
        #region PropertyEnum
    	/// <summary>
    	/// Unknown (-1) is the constructor's default; the numeric values rise with confidence.
    	/// </summary>
    	public enum ConfidenceLevelEnum
		{
            Unknown = -1,
			Poor = 0,
            Fair = 1,
			Moderate=2,
			Good = 3,
			Excellent=4
		}
        public enum DetectionResultTypeEnum { Uninitialised = -1, LPRPlateResult = 0, LPRUnknownPlate = 1, LineCrossing = 2, FaceDetected = 3 }
        public enum VehicleTravelDirectionEnum { Unknown = 0, Towards = 1, Away = 2 }
        #endregion PropertyEnum

        #region Properties
        //Server variables
        public string Username;
        public string Password;
        //Detection information
        public string NumberPlate;
        public long DatabaseID;
        public bool Automatic;
        public long VerificationID;
        public string LPRServerName;
        public string LPRServerType;
        public string CameraName;
        public float Latitude;
        public float Longitude;
        public DateTime DetectionTime;
        /// <summary>
        /// Pixel size of the detection frame; filled in by the DetectionFrame setter and by the
        /// VehicleRectangle getter, and read by NumberPlateRectangle, which returns an empty
        /// rectangle while both are 0.
        /// </summary>
        public int FrameWidth;
        public int FrameHeight;
        /// <summary>
        /// Held as fractions of the frame in the 0.0 to 1.0 range, as the pixel properties below
        /// multiply it by the frame size.
        /// </summary>
        public System.Drawing.RectangleF NumberPlateBoundingBox;
        public System.Collections.Generic.List<System.Drawing.PointF> NumberPlatePolygon;
        public System.Collections.Generic.List<System.Drawing.PointF> CameraDetectionArea;
        public string CountryCode;

        private int _TrendX;
        private int _TrendY;

        /// <summary>
        /// Two characters kept in step by TrendX and TrendY; it must be at least two characters
        /// long before either of them is set.
        /// </summary>
        public String VehicleTrend;
        public ConfidenceLevelEnum ConfidenceLevel;
        public string XMLExtra;
        /// <summary>
        /// OptionalField lets data serialised without this field still deserialise, leaving the
        /// field at its default.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public String Levels;
        public string VerifierFullName;
        public string VerificationStatus;
        public DateTime VerificationTime;
        [System.Runtime.Serialization.OptionalField()]
        public string CameraID;
        [System.Runtime.Serialization.OptionalField()]
        public string ObvoBexID;
        [System.Runtime.Serialization.OptionalField()]
        public string CameraP1;
        [System.Runtime.Serialization.OptionalField()]
        public string CameraP2;
        [System.Runtime.Serialization.OptionalField()]
        public string DataServerName;
        [System.Runtime.Serialization.OptionalField()]
        public bool NoNumberPlateFound;
        [System.Runtime.Serialization.OptionalField()]
        public float DetectionCount;
        [System.Runtime.Serialization.OptionalField()]
        public int DetectionRating;
        /// <summary>
        /// Cached JPG of the plate crop; built on demand by GetNumberPlateJPG and cleared whenever
        /// DetectionFrame is assigned.
        /// </summary>
        [System.Runtime.Serialization.OptionalField()]
        protected byte[] NumberPlateJPG;
        [System.Runtime.Serialization.OptionalField()]
        public DetectionResultTypeEnum DetectionResultType;
        [System.Runtime.Serialization.OptionalField()]
        public int Speed;
        [System.Runtime.Serialization.OptionalField()]
        public int Height;
        [System.Runtime.Serialization.OptionalField()]
        public int Heading;
        [System.Runtime.Serialization.OptionalField()]
        public List<string> SyncDataServerGUIDs;
        [System.Runtime.Serialization.OptionalField()]
        public int UploadServerCount;
        [System.Runtime.Serialization.OptionalField()]
        public string UploadServerIDs;        
        [System.Runtime.Serialization.OptionalField()]
        public VehicleTravelDirectionEnum VehicleTravelDirection;
        [System.Runtime.Serialization.OptionalField()]
        public bool CheckUserNamePassword;
        /// <summary>
        /// Not serialised, so it would come back as 0 after deserialisation; OnDeserialized puts it
        /// back to 95.
        /// </summary>
        [NonSerialized()] protected int DetectionFrameJPGQuality=95;
        [NonSerialized()] protected int OtherFramesJPGQuality=95;
        [System.Runtime.Serialization.OptionalField()]
        public string CameraGUID;

        /// <summary>
        /// The stored detection frame; the DetectionFrame property encodes into and decodes from
        /// these bytes, and the data server post attaches them as the image.
        /// </summary>
        public byte[] DetectionFrameJPG { get; set; }
        public byte[] PreviousFrameJPG { get; set; }
        public byte[] NextFrameJPG { get; set; }





        /// <summary>
        /// Set the horizontal vehicle trend on an image
        /// </summary>
        public Int32 TrendX
        {
            get 
            {
                return _TrendX;
            }
            set
            {
                _TrendX = value;
                // TrendX writes only the second character and keeps the first, e.g. "??" with
                // TrendX = -3 becomes "?L", and a positive value gives "R".
                if (value == 0) { VehicleTrend = VehicleTrend[0].ToString() + " "; }
                else if (value < 0) { VehicleTrend = VehicleTrend[0].ToString() + "L"; }
                else { VehicleTrend = VehicleTrend[0].ToString() + "R"; }
            }
        }

        /// <summary>
        /// Set the vertical vehicle trend on an image
        /// </summary>
        public Int32 TrendY
        {
            get
            {
                return _TrendY;
            }
            set
            {
                _TrendY = value;
                // TrendY writes only the first character and keeps the second, e.g. "?L" with
                // TrendY = 2 becomes "BL", and a negative value gives "T".
                if (value == 0) { VehicleTrend = (" " + VehicleTrend[1].ToString()); }
                else if (value < 0) { VehicleTrend = ("T" + VehicleTrend[1].ToString()); }
                else { VehicleTrend = ("B" + VehicleTrend[1].ToString()); }
            }
        }
        #endregion Properties



        #region Constructors
        public DetectionResult()
        {
            DatabaseID = -1;
            // Assigning null through the property setter also clears DetectionFrameJPG and
            // NumberPlateJPG; the PreviousFrame and NextFrame setters ignore null.
            DetectionFrame = null;
            PreviousFrame = null;
            NextFrame = null;
            DetectionFrameJPG = null;
            PreviousFrameJPG = null;
            NextFrameJPG = null;
            NumberPlateJPG = null;
            DetectionFrameJPGQuality = 95;
            OtherFramesJPGQuality = 95;
            NumberPlatePolygon = new System.Collections.Generic.List<System.Drawing.PointF>();
            CameraDetectionArea = new System.Collections.Generic.List<System.Drawing.PointF>();
            SyncDataServerGUIDs = new System.Collections.Generic.List<string>();
            UploadServerIDs = "";
            UploadServerCount = 0;
            NumberPlateBoundingBox = new System.Drawing.RectangleF(0,0,0,0);
            DetectionTime = DateTime.Now;
            LPRServerName = "";
            DataServerName = "";
            LPRServerType = "";
            CameraName = "";
            CameraID = "";
            ObvoBexID = "";
            CameraP1 = "";
            CameraP2 = "";
            CountryCode = "";
            XMLExtra = "";
            Automatic = true;
            VerificationID = -1;
            ConfidenceLevel = ConfidenceLevelEnum.Unknown;
            // Must come before TrendX and TrendY, whose setters index into VehicleTrend; after
            // both run with 0 the value is two spaces.
            VehicleTrend = "??";
            TrendX = 0;
            TrendY = 0;
            Levels = null;
            VerifierFullName = null;
            VerificationStatus = null;
            VerificationTime = DateTime.MinValue;
            NumberPlate = "";
            NoNumberPlateFound = false;
            DetectionCount = 0;
            DetectionRating = 0;
            DetectionResultType = DetectionResultTypeEnum.Uninitialised;
            VehicleTravelDirection = VehicleTravelDirectionEnum.Unknown;
            CheckUserNamePassword = false;
        }
        #endregion Constructors



        #region Converter

        /// <summary>
        /// Returns the plate text followed by the camera name in square brackets, e.g. "AB12CD
        /// [Gate]".
        /// </summary>
        public override String ToString()
        {
            return (NumberPlate + "  [" + CameraName + "]");
        }
        /// <summary>
        /// Copies a Width by Height block starting at StartAtX, StartAtY into a new 24-bit bitmap,
        /// re-encodes it as JPEG and returns it decoded from that stream. The input image is
        /// disposed on success, so callers must not use it afterwards; any failure is rethrown
        /// wrapped with the original message.
        /// </summary>
        public static System.Drawing.Image CropImage(System.Drawing.Image Image, int Height, int Width, int StartAtX, int StartAtY)
        {
            System.IO.MemoryStream ms = null;
            try
            {
                //-- Don't go over the size of the image.
                if (Image.Height < Height) { Height = Image.Height; }
                if (Image.Width < Width) { Width = Image.Width; }
                //-- create a new bitmap based on the height and width setting and make it a 72X72 resolution
                System.Drawing.Bitmap MyBitmap = new System.Drawing.Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                MyBitmap.SetResolution(72, 72);

                //-- copy the image to a graph
                System.Drawing.Graphics Grphx = System.Drawing.Graphics.FromImage(MyBitmap);
                Grphx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                Grphx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                Grphx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                // The source rectangle and the destination are the same size, so the region is
                // copied at 1:1 scale rather than resized.
                Grphx.DrawImage(Image, new System.Drawing.Rectangle(0, 0, Width, Height), StartAtX, StartAtY, Width, Height, System.Drawing.GraphicsUnit.Pixel);
                ms = new System.IO.MemoryStream();
                //-- convert to a stream
                MyBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                //-- dispose/cleanup
                Image.Dispose();
                // The stream ms is not disposed here, as an image loaded with Image.FromStream
                // reads from its stream while it is in use.
                MyBitmap.Dispose();
                Grphx.Dispose();

                //-- return the image
                return System.Drawing.Image.FromStream(ms);
            }
            catch (Exception ex)
            {
                throw new Exception("Error cropping image, the error was: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Convert an Emgu image to a byte array for storage in the object class. We don't store the whole image but a compressed jpg instead.
        /// </summary>
        /// <param name="image">The Emgu image to convert.</param>
        /// <returns>Byte array with jpg data.</returns>
        public byte[] CreateJPGData(Emgu.CV.Image<Bgr, byte> image, long quality=95)
        {
            try
            {
                // Returns the encoded bytes, or null after logging if encoding throws, so callers
                // must handle a null result.
                return (new JpgConversion()).ConvertImageToJpg(image, quality);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception creating jpg data:" + ex.Message, ex);
            }
            return null;
        }


        /// <summary>
        /// Builds the plate crop once from the stored detection frame and caches it; returns null
        /// when there is no frame, the plate rectangle is empty, or the work throws.
        /// </summary>
        public byte[] GetNumberPlateJPG()
        {
            try
            {
                // An existing cache is returned untouched, so a changed bounding box has no effect
                // until DetectionFrame is assigned again.
                if (NumberPlateJPG == null && DetectionFrameJPG != null)
                {
                    //Extract the number plate image
                    Image<Bgr, Byte> DetectionFrame = new Image<Bgr, byte>((Bitmap)System.Drawing.Image.FromStream(new System.IO.MemoryStream(DetectionFrameJPG)));
                    // Uses FrameWidth and FrameHeight, so these must match the stored frame for
                    // the crop to land on the plate.
                    System.Drawing.Rectangle NumberPlateRegion = NumberPlateRectangle;
                    // A zero-sized region leaves NumberPlateJPG null, and the next call tries
                    // again.
                    if ((NumberPlateRegion.Width > 0) && (NumberPlateRegion.Height > 0))
                    {
                        //Create a new image the size of the ROI
                        Image<Bgr, byte> NumberPlateImage = new Image<Bgr, byte>(NumberPlateRegion.Width, NumberPlateRegion.Height);
                        //Select the ROI so that only this region will be modifed
                        DetectionFrame.ROI = NumberPlateRegion;
                        //Copy the ROI to the new image
                        DetectionFrame.CopyTo(NumberPlateImage);
                        //Reset the region original image
                        DetectionFrame.ROI = System.Drawing.Rectangle.Empty;
                        //Create a jpg data that can be stored in the number plate image variable
                        NumberPlateJPG = CreateJPGData(NumberPlateImage);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception creating number frame jpg data:" + ex.Message, ex);
            }
            return NumberPlateJPG;
        }


        /// <summary>
        /// Only affects frames assigned after this call; JPGs already stored keep their quality.
        /// </summary>
        public void SetJPGQuality(int DetectionFrame, int OtherFrames)
        {
            DetectionFrameJPGQuality = DetectionFrame;
            OtherFramesJPGQuality = OtherFrames;
        }


        [System.Runtime.Serialization.OnSerializing()] 
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
        }
        /// <summary>
        /// Restores the non-serialised JPG qualities, which the field initialisers do not set
        /// during deserialisation.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()] 
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            DetectionFrameJPGQuality = 95;
            OtherFramesJPGQuality = 95;
        }
        #endregion CVServer specific


        #region TrueFrame2 Server specific
        /// <summary>
        /// Used by the TrueFrame2 Server only, not by the verifier client. Returns the vehicle rectangle in pixel coordinates in the detection frame.
        /// It uses the NumberPlateBoundingBox which is in 0.0 to 1.0 coords and the dimensions of the DetectionFrame
        /// The Server will try to guess the vehicle based on a geometric calculation base on the position of the number plate in the image.
        /// </summary>
        public System.Drawing.Rectangle VehicleRectangle
        {
            // Decodes the detection frame and also overwrites FrameWidth and FrameHeight with its
            // size as a side effect.
            get
            {
                if (DetectionFrame == null) { return new System.Drawing.Rectangle(0, 0, 0, 0); }
                FrameWidth = DetectionFrame.Width;
                FrameHeight = DetectionFrame.Height ;
                float left = NumberPlateBoundingBox.Left;
                float top = NumberPlateBoundingBox.Top;
                float width = NumberPlateBoundingBox.Width;
                float height = NumberPlateBoundingBox.Height;
                if (!NumberPlateBoundingBox.IsEmpty)
                {
                    // Converts the fractional box to pixels, rounding to the nearest integer by
                    // adding 0.5 before truncating.
                    int myLeft = (int)(left * FrameWidth + 0.5);
                    int myTop = (int)(top * FrameHeight + 0.5);
                    int myWidth = (int)(width * FrameWidth + 0.5);
                    int myHeight = (int)(height * FrameHeight + 0.5);
                    // Widens the plate box into a guessed vehicle area: 3 plate widths to the left
                    // and 4 to the right, 9 plate heights above and 6 below. E.g. a 1000x800 frame
                    // with box left 0.4, top 0.5, width 0.1, height 0.05 gives a 100x40 plate at
                    // (400,400) and a vehicle area of 700x600 at (100,40).
                    myLeft = myLeft - (myWidth * 3);
                    myTop = myTop - (myHeight * 9);
                    System.Drawing.Rectangle ROI = new System.Drawing.Rectangle(myLeft, myTop, myWidth * (3 + 4), myHeight * (9 + 6));
                    // Clips the area to the frame, so a plate near an edge yields a smaller
                    // rectangle.
                    ROI.Intersect(new System.Drawing.Rectangle(0, 0, FrameWidth, FrameHeight));
                    return ROI;
                }
                else
                {
                    // With an empty bounding box the whole frame is treated as the vehicle.
                    return new System.Drawing.Rectangle(0,0,FrameWidth,FrameHeight);
                }
            }
        }

        /// <summary>
        /// Used by the TrueFrame2 Server only, not by the verifier client. Returns the number plate recangle in pixels in the detection frame.
        /// </summary>
        public System.Drawing.Rectangle NumberPlateRectangle
        {
            // Converts the fractional box to pixels and pushes each edge outward by a margin of
            // 20% of the plate's pixel size, clamped to the frame. E.g. a 1000x800 frame with box
            // left 0.4, top 0.5, width 0.1, height 0.05 gives margins of 20 and 8 and the
            // rectangle (392,380) with size 116x80.
            get
            {
                int xMargin = (int)(FrameWidth * NumberPlateBoundingBox.Width * 0.2);
                int yMargin = (int)(FrameHeight * NumberPlateBoundingBox.Height * 0.2);
                int myTop = (int)Math.Max(NumberPlateBoundingBox.Top * FrameHeight - xMargin, 0);
                int myBottom = (int)Math.Min(NumberPlateBoundingBox.Bottom * FrameHeight + xMargin, FrameHeight);
                int myLeft = (int)Math.Max(NumberPlateBoundingBox.Left * FrameWidth - yMargin, 0);
                int myRight = (int)Math.Min(NumberPlateBoundingBox.Right * FrameWidth + yMargin, FrameWidth);
                // Depends on FrameWidth and FrameHeight already being set; while they are 0 the
                // result is an empty rectangle.
                return new System.Drawing.Rectangle(myLeft, myTop, myRight - myLeft, myBottom - myTop);
            }
        }

        /// <summary>
        /// Used by the TrueFrame2 Server only, not by the verifier client. Returns an Emgu image of the vehicle in the DetectionFrame. (Use VehicleRectangle to identify the portion in the DetectionFrame
        /// </summary>
        public Image<Bgr, Byte> VehicleInFrame 
        { 
            get 
            {
                // Each read of DetectionFrame decodes a fresh image, so this property and
                // VehicleRectangle each decode the JPG once.
                Image<Bgr, Byte> DetectionFrame = this.DetectionFrame;
                if (DetectionFrame == null) { return null; }
                System.Drawing.Rectangle VehicleArea = VehicleRectangle;
                Image<Bgr, byte> VehicleImage = new Image<Bgr, byte>(VehicleArea.Width, VehicleArea.Height);
                // The ROI limits CopyTo to the vehicle area; it is reset afterwards, but only on
                // this local decoded copy.
                DetectionFrame.ROI = VehicleArea;
                DetectionFrame.CopyTo(VehicleImage);
                DetectionFrame.ROI = System.Drawing.Rectangle.Empty;
                return VehicleImage; 
            } 
        }
        #endregion




        #region Emgu Frames
        /// <summary>
        /// The number plate image on which the initial series of methods return results
        /// </summary>
        public Emgu.CV.Image<Bgr, byte> DetectionFrame

        {
            // Returns a newly decoded image on every read, or null when there is no JPG or
            // decoding fails; changes made to the returned image are not stored back.
            get
            {
                if (DetectionFrameJPG != null)
                {
                    try
                    {
                        return new Image<Bgr, Byte>((Bitmap)System.Drawing.Image.FromStream(new System.IO.MemoryStream(DetectionFrameJPG)));
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error converting detection frame JPG data to image:" + ex.Message, ex);
                    }
                }
                return null;
            }
            set
            {
                // Any new assignment clears the cached plate crop so it is rebuilt from the new
                // frame.
                NumberPlateJPG = null;
                DetectionFrameJPG = null;
                if (value != null)
                {
                    // Encodes with the current DetectionFrameJPGQuality and records the pixel size
                    // used by the rectangle properties.
                    DetectionFrameJPG = CreateJPGData(value, DetectionFrameJPGQuality);
                    FrameWidth = value.Width;
                    FrameHeight = value.Height;
                }
            }
        }
        /// <summary>
        /// One of the images extracted from the video stream at the time the vehicle is in view 
        /// but before the time the he image in DetectionFrame 
        /// </summary>
        public Emgu.CV.Image<Bgr, byte> PreviousFrame
        {
            get
            {
                // Decodes PreviousFrameJPG on each read; null when absent or undecodable.
                if (PreviousFrameJPG != null)
                {
                    try
                    {
                        return new Image<Bgr, Byte>((Bitmap)System.Drawing.Image.FromStream(new System.IO.MemoryStream(PreviousFrameJPG)));
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error converting previous frame JPG data to image:" + ex.Message, ex);
                    }
                }
                return null;
            }
            set
            {
                // Null is ignored, so an already stored previous frame cannot be cleared through
                // this setter.
                if (value != null)
                {
                    PreviousFrameJPG = CreateJPGData(value, OtherFramesJPGQuality);
                }
            }
        }
        /// <summary>
        /// One of the images extracted from the video stream at the time the vehicle is in view 
        /// after time the time when the image in DetectionFrame 
        /// </summary>
        public Emgu.CV.Image<Bgr, byte> NextFrame
        {
            get
            {
                // Decodes NextFrameJPG on each read; null when absent or undecodable.
                if (NextFrameJPG != null)
                {
                    try
                    {
                        return new Image<Bgr, Byte>((Bitmap)System.Drawing.Image.FromStream(new System.IO.MemoryStream(NextFrameJPG)));
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error converting next frame JPG data to image:" + ex.Message, ex);
                    }
                }
                return null;
            }
            set
            {
                // Null is ignored here too; only a non-null image replaces NextFrameJPG, using
                // OtherFramesJPGQuality.
                if (value != null)
                {
                    NextFrameJPG = CreateJPGData(value, OtherFramesJPGQuality);
                }
            }
        }
        /// <summary>
        /// Image of just the number plate
        /// </summary>
        public Emgu.CV.Image<Bgr, byte> NumberPlateImage
        {
            get
            {
                // Builds the crop on first use through GetNumberPlateJPG, then decodes the cached
                // JPG into a new image.
                if (NumberPlateJPG == null)
                {
                    GetNumberPlateJPG();
                }
                if (NumberPlateJPG != null)
                {
                    try
                    {
                        return new Image<Bgr, Byte>((Bitmap)System.Drawing.Image.FromStream(new System.IO.MemoryStream(NumberPlateJPG)));
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error converting number plate image JPG data to image:" + ex.Message, ex);
                    }
                }
                return null;
            }
        }


        #endregion Emgu Frames
    }
}
