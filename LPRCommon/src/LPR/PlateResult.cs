/*
 * Builds DetectionResult records for plate reads: an empty default, an unknown-plate record for a
 * still image, and full results from either the DTKANPRLib IPlate engine or the VALMENO.LPR
 * LicensePlate engine. Each constructor copies camera identity and position from the camera
 * config, substituting "[unknown]" for a missing server or camera name. It also maps the engine's
 * confidence enum onto the shared one and stamps the detection type. Plate coordinates arrive in
 * pixels and are divided by the frame width and height, so the bounding box and corner polygon are
 * stored as fractions of the frame. Emgu image errors are logged, and some constructors escalate
 * repeated failures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;
using DTKANPRLib;
using Emgu.CV.Structure;
using LPRCommon.Utility.ErrorHandler;
using VALMENO.LPR;
namespace LPRCommon.LPR
{
    /// <summary>
    /// The counter is static, so it spans every PlateResult built in the process. In the
    /// still-image and IPlate constructors a successful image step resets it to 0, and the sixth
    /// consecutive CvException (count above 5) calls CriticalErrorOccurred.
    /// </summary>
    public class PlateResultStatic : DetectionResult
    {
        public static int ConsecutiveEmguExceptions = 0;
    }
    public class PlateResult : DetectionResult
    {
        public int FrameID;

        /// <summary>
        /// Constructor
        /// </summary>
        public PlateResult()
        {
            DetectionFrame = null;
            NumberPlatePolygon = new List<PointF>();
            NumberPlateBoundingBox = new RectangleF();
            DetectionTime = DateTime.Now;
            // FrameID starts at -1 and is not set by any other constructor shown here.
            FrameID = -1;
            DetectionResultType = DetectionResultTypeEnum.Uninitialised;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public PlateResult(LPRCommon.Config.CameraConfig conf, Image<Bgr, Byte> static_image, DateTime Timestamp)
        {
            // Only CvException is caught, so a null static_image or a null conf throws out of this
            // constructor.
            try
            { 
                DetectionFrame = static_image;
                FrameWidth = static_image.Width;
                FrameHeight = static_image.Height;
                LPRCommon.LPR.PlateResultStatic.ConsecutiveEmguExceptions = 0;
            }
            catch (CvException exc)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "CvException:" + exc.ErrorMessage+" : "+exc.ErrorStr+" : "+exc.FileName+"("+exc.Line.ToString()+") - "+exc.FunctionName);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Emgu Exception:" + exc.Message, exc);
                LPRCommon.LPR.PlateResultStatic.ConsecutiveEmguExceptions++;
                if (LPRCommon.LPR.PlateResultStatic.ConsecutiveEmguExceptions > 5)
                {
                    GlobalErrorHandler.CriticalErrorOccurred();

                }
            }
            LPRServerName = conf.ServerName == null ? "[unknown]" : conf.ServerName;
            CameraName = conf.CameraName == null ? "[unknown]" : conf.CameraName;
            Latitude = conf.Latitude;
            Longitude = conf.Longitude;
            CameraID = conf.CameraID;
            ObvoBexID = conf.CentralDBID;
            CameraP1 = conf.CameraP1;
            CameraP2 = conf.CameraP2;
            ConfidenceLevel = ConfidenceLevelEnum.Unknown;
            // Unlike the engine constructors, this one uses the supplied frame timestamp as the
            // detection time, not the current time.
            DetectionTime = Timestamp;
            DetectionResultType = DetectionResultTypeEnum.LPRUnknownPlate;

        }
        /// <summary>
        /// Constructor
        /// </summary>
        public PlateResult(DTKANPRLib.IPlate p, LPRCommon.Config.CameraConfig conf, Image<Bgr, Byte> static_image = null)
        {
            NumberPlate = p.Text;

            System.Drawing.Bitmap DetectionFrameBmp = null;
            try
            {
                // p.Bitmap is a GDI bitmap handle held as an integer. 0 means the engine supplied
                // no image, and static_image is then used if given.
                if (p.Bitmap != 0)
                {

                    DetectionFrameBmp = Image.FromHbitmap((IntPtr)p.Bitmap);
                    if (DetectionFrameBmp != null)
                    {
                        DetectionFrameBmp = (Bitmap)DetectionFrameBmp.Clone();
                        DetectionFrame = new Image<Bgr, Byte>(DetectionFrameBmp);
                        // Normalisation uses static_image's size when it is given, otherwise the
                        // size of the engine bitmap.
                        if (static_image != null)
                        {
                            FrameWidth = static_image.Width;
                            FrameHeight = static_image.Height;
                        }
                        else if (DetectionFrame != null)
                        {
                            FrameWidth = DetectionFrame.Width;
                            FrameHeight = DetectionFrame.Height;
                        }
                        else
                        {
                            FrameWidth = 0;
                            FrameHeight = 0;
                        }
                    }
                    else
                    {
                        DetectionFrame = null;
                        FrameWidth = 0;
                        FrameHeight = 0;

                    }
                }
                else if (static_image != null)
                {
                    DetectionFrame = static_image;
                    FrameWidth = static_image.Width;
                    FrameHeight = static_image.Height;
                }
                LPRCommon.LPR.PlateResultStatic.ConsecutiveEmguExceptions = 0;
            }
            catch (CvException exc)
            {
                String details = exc.Message + ":" + exc.ErrorMessage + ":" + exc.ErrorStr + ":" + exc.FunctionName;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Emgu Exception: " + details, exc);
                LPRCommon.LPR.PlateResultStatic.ConsecutiveEmguExceptions++;
                if (LPRCommon.LPR.PlateResultStatic.ConsecutiveEmguExceptions > 5)
                {
                    GlobalErrorHandler.CriticalErrorOccurred();
                }
            }
            // Coordinates are divided by the frame size: left 320 and right 480 on a 640-wide
            // frame give X 0.5 and width 0.25. When either size is 0, this constructor sets
            // neither the box nor the polygon.
            if (FrameWidth != 0 && FrameHeight != 0)
            {
                NumberPlateBoundingBox = new RectangleF((float)p.left / FrameWidth, (float)p.top / FrameHeight, (float)(p.right - p.left) / FrameWidth, (float)(p.bottom - p.top) / FrameHeight);
                NumberPlatePolygon = new List<PointF>();
                // Corners are added in the engine's order, Corner1 to Corner4.
                NumberPlatePolygon.Add(new PointF((float)p.Corner1X / FrameWidth, (float)p.Corner1Y / FrameHeight));
                NumberPlatePolygon.Add(new PointF((float)p.Corner2X / FrameWidth, (float)p.Corner2Y / FrameHeight));
                NumberPlatePolygon.Add(new PointF((float)p.Corner3X / FrameWidth, (float)p.Corner3Y / FrameHeight));
                NumberPlatePolygon.Add(new PointF((float)p.Corner4X / FrameWidth, (float)p.Corner4Y / FrameHeight));
            }
            CountryCode = p.countryCode;
            TrendX = p.TrendX;
            TrendY = p.TrendY;
            if (conf != null)
            {
                LPRServerName = conf.ServerName == null ? "[unknown]" : conf.ServerName;
                CameraName = conf.CameraName == null ? "[unknown]" : conf.CameraName;
                Latitude = conf.Latitude;
                Longitude = conf.Longitude;
                CameraID = conf.CameraID;
                ObvoBexID = conf.CentralDBID;
                CameraP1 = conf.CameraP1;
                CameraP2 = conf.CameraP2;
            }
            // A value outside the listed cases leaves ConfidenceLevel unchanged.
            switch (p.ConfidenceLevel)
            {
                case DTKANPRLib.ConfidenceLevelEnum.CL_Unknown: ConfidenceLevel = ConfidenceLevelEnum.Unknown; break;
                case DTKANPRLib.ConfidenceLevelEnum.CL_Poor: ConfidenceLevel = ConfidenceLevelEnum.Poor; break;
                case DTKANPRLib.ConfidenceLevelEnum.CL_Fair: ConfidenceLevel = ConfidenceLevelEnum.Fair; break;
                case DTKANPRLib.ConfidenceLevelEnum.CL_Moderate: ConfidenceLevel = ConfidenceLevelEnum.Moderate; break;
                case DTKANPRLib.ConfidenceLevelEnum.CL_Good: ConfidenceLevel = ConfidenceLevelEnum.Good; break;
                case DTKANPRLib.ConfidenceLevelEnum.CL_Excellent: ConfidenceLevel = ConfidenceLevelEnum.Excellent; break;
            }
            // The detection time is the construction time, not the frame's timestamp.
            DetectionTime = DateTime.Now;
            DetectionResultType = DetectionResultTypeEnum.LPRPlateResult;
        }

        public PlateResult(VALMENO.LPR.LicensePlate p, LPRCommon.Config.CameraConfig conf, Image<Bgr, Byte> static_image = null)
        {
            NumberPlate = p.Text;

            // Here only static_image supplies the frame and its size. Without it, FrameWidth and
            // FrameHeight keep whatever values they had, and if either is zero no box is stored.
            try
            {
                if (static_image != null)
                {
                    DetectionFrame = static_image;
                    FrameWidth = static_image.Width;
                    FrameHeight = static_image.Height;
                }
            }
            catch (CvException exc)
            {
                String details = exc.Message + ":" + exc.ErrorMessage + ":" + exc.ErrorStr + ":" + exc.FunctionName;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Emgu Exception: " + details, exc);
                // This constructor does not use the consecutive-exception counter. An Emgu failure
                // sets ShutdownErrorOccurred at once.
                GlobalErrorHandler.ShutdownErrorOccurred = true;
            }
            if (FrameWidth != 0 && FrameHeight != 0)
            {
                NumberPlateBoundingBox = new RectangleF((float)p.Left / FrameWidth, (float)p.Top / FrameHeight, (float)(p.Right - p.Left) / FrameWidth, (float)(p.Bottom - p.Top) / FrameHeight);
                // The polygon stays empty because no corner points are read from LicensePlate
                // here.
                NumberPlatePolygon = new List<PointF>();
            }
            // CountryCode is stored as the text form of the engine's country value.
            CountryCode = p.CountryCode.ToString();
            if (conf != null)
            {
                LPRServerName = conf.ServerName == null ? "[unknown]" : conf.ServerName;
                CameraName = conf.CameraName == null ? "[unknown]" : conf.CameraName;
                Latitude = conf.Latitude;
                Longitude = conf.Longitude;
                CameraID = conf.CameraID;
                ObvoBexID = conf.CentralDBID;
                CameraP1 = conf.CameraP1;
                CameraP2 = conf.CameraP2;
            }
            switch (p.ConfidenceLevel)
            {
                case VALMENO.LPR.ConfidenceLevelEnum.CL_Unknown: ConfidenceLevel = ConfidenceLevelEnum.Unknown; break;
                case VALMENO.LPR.ConfidenceLevelEnum.CL_Poor: ConfidenceLevel = ConfidenceLevelEnum.Poor; break;
                case VALMENO.LPR.ConfidenceLevelEnum.CL_Fair: ConfidenceLevel = ConfidenceLevelEnum.Fair; break;
                case VALMENO.LPR.ConfidenceLevelEnum.CL_Moderate: ConfidenceLevel = ConfidenceLevelEnum.Moderate; break;
                case VALMENO.LPR.ConfidenceLevelEnum.CL_Good: ConfidenceLevel = ConfidenceLevelEnum.Good; break;
                case VALMENO.LPR.ConfidenceLevelEnum.CL_Excellent: ConfidenceLevel = ConfidenceLevelEnum.Excellent; break;
            }
            DetectionTime = DateTime.Now;
            DetectionResultType = DetectionResultTypeEnum.LPRPlateResult;
        }

    }
}
