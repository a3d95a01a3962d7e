using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Utility.ErrorHandler;
using System.Net;
using System.Globalization;

namespace LPRCommon.DataServer.HTTP
{
    /// <summary>This query type is sent by the original Visec cameras on V3.8 firmware and below.  It provides a little more data (such as GPS, etc.) because the plugin can populate that
    /// data on behalf of the camera.
    /// </summary>
    class HTTPProcessLPRQueryVisec : HTTPProcessLPRQuery
    {
        #region Constructors

        /// <summary>Required constructor which must be exposed by HTTP query classes.
        /// </summary>
        /// <param name="context">The HTTP listener context to obtain network query results from.</param>
        /// <param name="ds">A reference to the dataserver infrastructure.</param>
        public HTTPProcessLPRQueryVisec(HttpListenerContext context, DataServerClass ds)
            : base(context, ds)
        {

        }

        #endregion

        #region Private Methods

        /// <summary>This is the overriden method which is used to parse the post query.  It will be parsed to create a detection result that we can use locally as the argument to the
        /// RecordDetection method.
        /// </summary>
        /// <param name="parser">The multipart parser which is to be parsed from the http input.</param>
        /// <returns></returns>
        protected override DetectionResult ProcessPOSTParameters(MultipartFormDataParser parser)
        {
            string debugOutput = "";
            DetectionResult detectionResult = null;

            try
            {
                detectionResult = new DetectionResult();
                detectionResult.CheckUserNamePassword = false;

                // First get the image files for anything with the name "frame" will be the detection frame.
                foreach (FilePart file in parser.Files)
                {
                    switch (file.Name.ToLower())
                    {
                        case "frame":
                            detectionResult.DetectionFrame = new Image<Bgr, byte>((Bitmap)Image.FromStream(file.Data));
                            debugOutput += "Detection frame received" + System.Environment.NewLine;
                            break;
                        default:
                            break;
                    }
                }

                foreach (KeyValuePair<string, ParameterPart> param in parser.Parameters)
                {
                    debugOutput += "Parameter: " + param.Key + " - " + param.Value.Data.ToString() + System.Environment.NewLine;

                    switch (param.Key.ToLower())
                    {
                        case "fld_username":
                            detectionResult.Username = param.Value.Data.ToString();
                            break;
                        case "fld_password":
                            detectionResult.Password = param.Value.Data.ToString();
                            break;
                        case "lpid":
                            detectionResult.NumberPlate = param.Value.Data.ToString();
                            break;
                        case "fld_lprservername":
                            detectionResult.LPRServerName = param.Value.Data.ToString();
                            break;
                        case "fld_guid":
                            detectionResult.CameraGUID = param.Value.Data.ToString();
                            break;
                        case "lane":
                            detectionResult.CameraName = param.Value.Data.ToString();
                            break;
                        case "fld_latitude":
                            try
                            {
                                detectionResult.Latitude = (float)Convert.ToDouble(param.Value.Data.ToString(), CultureInfo.InvariantCulture.NumberFormat);
                            }
                            catch (FormatException fex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception when interpreting latitude data from Visec", fex, param.Value.Data.ToString());
                            }
                            break;
                        case "fld_longitude":
                            try
                            {
                                detectionResult.Longitude = (float)Convert.ToDouble(param.Value.Data.ToString(), CultureInfo.InvariantCulture.NumberFormat);
                            }
                            catch (FormatException fex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception when interpreting longitude data from Visec", fex, param.Value.Data.ToString());
                            }
                            break;
                        case "platerect_rel":
                            try
                            {
                                string[] split = param.Value.Data.ToString().Trim().Split(' ');
                                float x = (float)Convert.ToDouble(split[0].Trim(), CultureInfo.InvariantCulture.NumberFormat);
                                float y = (float)Convert.ToDouble(split[1].Trim(), CultureInfo.InvariantCulture.NumberFormat);
                                float width = (float)Convert.ToDouble(split[2].Trim(), CultureInfo.InvariantCulture.NumberFormat) - (float)Convert.ToDouble(split[0].Trim(), CultureInfo.InvariantCulture.NumberFormat);
                                float height = (float)Convert.ToDouble(split[3].Trim(), CultureInfo.InvariantCulture.NumberFormat) - (float)Convert.ToDouble(split[1].Trim(), CultureInfo.InvariantCulture.NumberFormat);
                                detectionResult.NumberPlateBoundingBox = new RectangleF(x, y, width, height);
                            }
                            catch (FormatException fex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception when interpreting plate rectangle data from Visec", fex, param.Value.Data.ToString());
                            }
                            break;
                        case "time_local":
                            // ignored
                            break;
                        case "framesize_pix":
                            // ignored
                            break;
                        case "lanerect_pix":
                            // ignored
                            break;
                        case "platerect_pix":
                            // ignored
                            break;
                    }
                }

                // For the moment the Visec cameras don't provide username/passwords.  Put them in here so that validation still works.
                detectionResult.Username = "LPRCamera";
                detectionResult.Password = "LPRCamera";

            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception when interpreting data from Visec", ex, debugOutput);
            }

            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Detection from VISEC - Number Plate:" + parser.Parameters["LPID"].Data.ToString(), null, debugOutput);

            return detectionResult;

        }

        #endregion

    }
}
