/*
 * Converts a multipart POST from a detection source into a DetectionResult, or returns null when
 * the request carries neither parameters nor files. Text parameters are read first. Each is
 * matched by its lowercased name and copied or parsed into one field of the result, and names not
 * listed are ignored. Numeric, time and geometry values that throw a FormatException are logged as
 * warnings, and that field keeps the value it already had. File parts are read next, and the one
 * named frame is decoded into the detection image, whose size is copied onto the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Utility.ErrorHandler;
using System.Net;

namespace LPRCommon.DataServer.HTTP
{
    /// <summary>This query type is sent by the ANPR plugin (and other plugins) to the data server thread to connect directly to it.
    /// </summary>
    class HTTPProcessLPRQueryRenteTra : HTTPProcessLPRQuery
    {
        #region Constructors

        /// <summary>Required constructor which must be exposed by HTTP query classes.
        /// </summary>
        /// <param name="context">The HTTP listener context to obtain network query results from.</param>
        /// <param name="ds">A reference to the dataserver infrastructure.</param>
        public HTTPProcessLPRQueryRenteTra(HttpListenerContext context, DataServerClass ds)
            : base(context, ds)
        {
            // Assigned here as well, after the base constructor has run with the same context.
            ListenerContext = context;
        }

        #endregion

        #region Methods

        /// <summary>This is the overriden method which is used to parse the post query.  It will be parsed to create a detection result that we can use locally as the argument to the
        /// RecordDetection method.
        /// </summary>
        /// <param name="parser">The multipart parser which is to be parsed from the http input.</param>
        /// <returns></returns>
        protected override DetectionResult ProcessPOSTParameters(MultipartFormDataParser parser)
        {
            // With no parameters and no files there is nothing to record, so null is returned
            // instead of an empty result.
            if ((parser.Files.Count == 0) && (parser.Parameters.Count == 0))
            {
                return null;
            }

            DetectionResult detectionResult = new DetectionResult();
            // The flag is set before any parameter is read, so it is true on every non-null result
            // from this method.
            detectionResult.CheckUserNamePassword = true;

            // First process the parameters
            foreach (KeyValuePair<string, ParameterPart> param in parser.Parameters)
            {
                // Keys are lowercased before matching, so UserName, USERNAME and username all fill
                // the same field.
                switch (param.Key.ToLower())
                {
                    case "username":
                        detectionResult.Username = param.Value.Data.ToString();
                        break;
                    case "password":
                        detectionResult.Password = param.Value.Data.ToString();
                        break;
                    case "numberplate":
                        detectionResult.NumberPlate = param.Value.Data.ToString();
                        break;
                    case "lprservername":
                        detectionResult.LPRServerName = param.Value.Data.ToString();
                        break;
                    case "cameraname":
                        detectionResult.CameraName = param.Value.Data.ToString();
                        break;
                    case "cameraid":
                        detectionResult.CameraID = param.Value.Data.ToString();
                        break;
                    // Two names share the ObvoBexID field, so when both are sent, the one
                    // enumerated later overwrites the other.
                    case "centraldbid":
                        detectionResult.ObvoBexID = param.Value.Data.ToString();
                        break;
                    case "obvobexid":
                        detectionResult.ObvoBexID = param.Value.Data.ToString();
                        break;
                    case "camerap1":
                        detectionResult.CameraP1 = param.Value.Data.ToString();
                        break;
                    case "camerap2":
                        detectionResult.CameraP2 = param.Value.Data.ToString();
                        break;
                    case "latitude":
                        try
                        {
                            // The invariant culture makes '.' the decimal separator whatever the
                            // server's locale, so "51.5" parses to 51.5. A value that throws is
                            // logged, and Latitude keeps its prior value.
                            detectionResult.Latitude = float.Parse(param.Value.Data, CultureInfo.InvariantCulture);
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in latitude:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "longitude":
                        try
                        {
                            detectionResult.Longitude = float.Parse(param.Value.Data, CultureInfo.InvariantCulture);
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in longitude:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "detectiontime":
                        try
                        {
                            // The text must match the pattern exactly: a four-digit year, then
                            // two-digit month and day, separated by dots, then a space, then a
                            // 24-hour time with dots between hours, minutes and seconds. Anything
                            // else, such as colons in the time, throws FormatException, and
                            // DetectionTime keeps its prior value.
                            detectionResult.DetectionTime = DateTime.ParseExact(param.Value.Data.ToString(), "yyyy.MM.dd HH.mm.ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in detection time:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "confidencelevel":
                        // Matching ignores case. Both average and moderate map to Moderate, and a
                        // word not listed leaves ConfidenceLevel unchanged without any warning.
                        switch (param.Value.Data.ToString().ToLower())
                        {
                            case "unknown":
                                detectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Unknown;
                                break;
                            case "poor":
                                detectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Poor;
                                break;
                            case "good":
                                detectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Good;
                                break;
                            case "fair":
                                detectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Fair;
                                break;
                            case "average":
                            case "moderate":
                                detectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Moderate;
                                break;
                            case "excellent":
                                detectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Excellent;
                                break;
                            default:
                                break;
                        }
                        break;
                    case "numberplatepolygon":
                        try
                        {
                            string polygonValue = param.Value.Data.ToString();
                            // Points are separated by '|', and each point is written as x,y. So
                            // "10,20|30,40" adds (10,20) and then (30,40). An empty value adds no
                            // points.
                            if (polygonValue.Length > 0)
                            {
                                string[] pointSplit = polygonValue.Split('|');
                                foreach (string point in pointSplit)
                                {
                                    string[] valueSplit = point.Split(',');
                                    float x = float.Parse(valueSplit[0], CultureInfo.InvariantCulture);
                                    float y = float.Parse(valueSplit[1], CultureInfo.InvariantCulture);

                                    detectionResult.NumberPlatePolygon.Add(new PointF(x, y));
                                }
                            }
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in number plate polygon:" + param.Value.Data.ToString(), fex);
                            // Clearing discards the points added before the bad one, so a format
                            // error never leaves a partial polygon.
                            detectionResult.NumberPlatePolygon.Clear();
                        }
                        break;
                    case "numberplateboundingbox":
                        try
                        {
                            // The four space-separated values are the left, top, right and bottom
                            // edges, not a width and height. Any other count leaves the box unset
                            // without logging.
                            string[] numberPlateBoundingBox = param.Value.Data.ToString().Split(' ');
                            if (numberPlateBoundingBox.Count() == 4)
                            {
                                float left = float.Parse(numberPlateBoundingBox[0], CultureInfo.InvariantCulture);
                                float top = float.Parse(numberPlateBoundingBox[1], CultureInfo.InvariantCulture);
                                // Width and height come from the edges. For example, "10 20 110
                                // 60" gives left 10, top 20, width 100 and height 40.
                                float width = float.Parse(numberPlateBoundingBox[2], CultureInfo.InvariantCulture) - left;
                                float height = float.Parse(numberPlateBoundingBox[3], CultureInfo.InvariantCulture) - top;

                                // The rectangle is assigned only after all four values parse, so a
                                // failure part way through leaves the earlier box untouched.
                                detectionResult.NumberPlateBoundingBox = new RectangleF(left, top, width, height);
                            }
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in number plate bounding box:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "xmlextra":
                        detectionResult.XMLExtra = param.Value.Data.ToString();
                        break;
                    case "trendx":
                        try
                        {
                            // Convert.ToInt32 accepts only whole numbers here. "3.5" throws
                            // FormatException, and TrendX keeps its prior value.
                            detectionResult.TrendX = Convert.ToInt32(param.Value.Data.ToString());
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in trendX:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "trendy":
                        try
                        {
                            detectionResult.TrendY = Convert.ToInt32(param.Value.Data.ToString());
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in trendY:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "guid":
                        detectionResult.CameraGUID = param.Value.Data.ToString();
                        break;
                    case "speed":
                        try
                        {
                            // Speed, heading and height take whole numbers in the same way as the
                            // trend values. A format error is logged, and the field keeps its
                            // earlier value.
                            detectionResult.Speed = System.Convert.ToInt32(param.Value.Data);
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in speed:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "heading":
                        try
                        {
                            detectionResult.Heading = System.Convert.ToInt32(param.Value.Data);
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in heading:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    case "height":
                        try
                        {
                            detectionResult.Height = System.Convert.ToInt32(param.Value.Data);
                        }
                        catch (FormatException fex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, @"Format error in height:" + param.Value.Data.ToString(), fex);
                        }
                        break;
                    // Parameter names not matched above are skipped silently.
                    default:
                        break;
                }
            }

            // Then deal with the images
            foreach (FilePart file in parser.Files)
            {
                // File parts are handled only after every parameter, and they are matched by their
                // lowercased form field name.
                switch (file.Name.ToLower())
                {
                    case "frame":
                        // System.Drawing decodes the upload, and the bitmap is wrapped as an Emgu
                        // BGR byte image. FrameWidth and FrameHeight are read from that same
                        // image, so they match DetectionFrame.
                        Image<Bgr, byte> detectionFrame = new Image<Bgr, byte>((Bitmap)Image.FromStream(file.Data));
                        detectionResult.DetectionFrame = detectionFrame;
                        detectionResult.FrameHeight = detectionFrame.Height;
                        detectionResult.FrameWidth = detectionFrame.Width;
                        break;
                    case "previousframe":
                        Image<Bgr, byte> previousFrame = new Image<Bgr, byte>((Bitmap)Image.FromStream(file.Data));
                        break;
                    case "nextframe":
                        Image<Bgr, byte> nextFrame = new Image<Bgr, byte>((Bitmap)Image.FromStream(file.Data));
                        break;

                    default:
                        break;
                }
            }

            // The result is returned even when no listed parameter or frame was found, as long as
            // the request had at least one part.
            return detectionResult;
        }


        #endregion

    }
}
