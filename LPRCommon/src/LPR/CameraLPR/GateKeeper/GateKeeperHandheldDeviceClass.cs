/*
 * Represents a handheld plate reader that is never polled. Its start, reboot, focus and connection
 * overrides return fixed values, and reads arrive instead through ProcessLPRResult with an already
 * parsed multipart upload. That method builds a DetectionResult from the config's identity fields,
 * from image file parts and from plate, time and position parameters. It then hands the result to
 * NewResult on the base class. The Config field holds the same object passed to the base
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using LPRCommon.Networking.HttpMultipartParser;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LPRCommon.LPR.CameraLPR.GateKeeper
{
    public class GateKeeperHandheldDeviceClass : LPRCameraClass
    {
        public string DeviceID
        {
            get
            {
                if (Config != null)
                    return Config.DeviceID;
                else
                    return null;
            }
        }

        LPRCommon.Config.GateKeeperDeviceConfig Config;

        /// <summary>
        /// gpsdm is not kept, and position comes from the upload's latitude and longitude
        /// parameters.
        /// </summary>
        public GateKeeperHandheldDeviceClass(LPRCommon.Config.GateKeeperDeviceConfig config, LPRCommon.GPS.GPSDeviceManagerClass gpsdm)
            : base(config)
        {
            Config = config;
        }

        public override bool Autofocus()
        {
            return false;
        }

        /// <summary>
        /// Returns true without checking anything, since this class opens no connection of its own.
        /// </summary>
        public override bool IsCameraConnected()
        {
            return true;
        }

        public override bool Reboot()
        {
            return false;
        }

        public override bool Shutdown()
        {
            return true;
        }

        public override bool Start()
        {
            return true;
        }

        /// <summary>
        /// Any part that is missing or fails to parse leaves its property unset. The result is
        /// still passed on as long as a number plate parameter was present.
        /// </summary>
        public void ProcessLPRResult(LPRCommon.Networking.HttpMultipartParser.MultipartFormDataParser parser)
        {
            DetectionResult result = new DetectionResult();
            //copy the basics from the camera
            result.CameraName = Config.CameraName;
            result.CameraID = Config.CameraID;
            result.CameraP1 = Config.Param1;
            result.CameraP2 = Config.Param2;
            // Every result gets Excellent, as nothing in the upload is read as a score.
            result.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Excellent;
            result.ObvoBexID = Config.CentralDBID;

            foreach (FilePart file in parser.Files)
            {
                // Part names match case-insensitively. Unknown names are skipped, and a repeated
                // name overwrites the earlier image.
                switch (file.Name.ToLower())
                {
                    case "frame":
                        // The part's stream is decoded to a Bitmap and wrapped as an Emgu BGR
                        // image. An exception while decoding is not caught here, so it ends the
                        // method before NewResult. Only this part sets the frame size.
                        result.DetectionFrame = new Image<Bgr, Byte>((System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(file.Data));
                        result.FrameHeight = result.DetectionFrame.Height;
                        result.FrameWidth = result.DetectionFrame.Width;
                        break;

                    case "previousframe":
                        result.PreviousFrame = new Image<Bgr, Byte>((System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(file.Data));
                        break;

                    case "nextframe":
                        result.NextFrame = new Image<Bgr, Byte>((System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(file.Data));
                        break;
                }
            }

            foreach (KeyValuePair<string, ParameterPart> param in parser.Parameters)
            {
                // Every parameter is logged at Info before matching, including ones that are then
                // ignored.
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Info, "Parameters:" + param.Key + " -- " + param.Value.Data.ToString());
                switch (param.Key.ToLower())
                {
                    case "numberplate":
                        result.NumberPlate = param.Value.Data.ToString();
                        break;

                    case "detectiontime":
                        try
                        {
                            // Expects year.month.day and then 24-hour hour.minute.second, both
                            // with dots and separated by one space. Any other layout logs a
                            // warning and leaves DetectionTime as DetectionResult set it.
                            result.DetectionTime = DateTime.ParseExact(param.Value.Data.ToString(), "yyyy.MM.dd HH.mm.ss", CultureInfo.InvariantCulture);
                        }
                        catch (FormatException e1)
                        {
                            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Warning, "Format error in detection time:" + param.Value.Data.ToString(), e1);
                        }
                        break;

                    case "latitude":
                        try
                        {
                            // Invariant culture means a dot is always the decimal separator, so
                            // "-33.86" gives -33.86 even on a machine whose locale uses a comma.
                            result.Latitude = float.Parse(param.Value.Data, CultureInfo.InvariantCulture);
                        }
                        catch (FormatException e2)
                        {
                            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Warning, "Format error in latitude:" + param.Value.Data.ToString(), e2);
                        }
                        break;

                    case "longitude":
                        try
                        {
                            result.Longitude = float.Parse(param.Value.Data, CultureInfo.InvariantCulture);
                        }
                        catch (FormatException e3)
                        {
                            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Warning, "Format error in longitude:" + param.Value.Data.ToString(), e3);
                        }
                        break;
                }
            }

            // An empty plate string is not null and is still passed on.
            if (result.NumberPlate != null)
                //make sure there is a number plate, just in case of screw ups
                NewResult(result);
        }

        public override void PerformHealthCheck()
        {
            base.PerformHealthCheck();
        }
    }
}
