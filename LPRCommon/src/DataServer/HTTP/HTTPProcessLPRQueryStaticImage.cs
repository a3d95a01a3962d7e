using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using static LPRCommon.LPR.VALMENOEngine.DataServerImageProcessor;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.DataServer.HTTP
{
    /// <summary>This query type is sent by the Plugin modules, which source multiple camera so they may send multiple images to validate on the VALMENO processing thread.
    /// </summary>
    class HTTPProcessLPRQueryStaticImage : HTTPProcessLPRQuery
    {
        #region Members

        /// <summary>The wait handle we use to synchrnously wait on the detection functionality.
        /// </summary>
        private EventWaitHandle WaitHandle;

        /// <summary>If the image is processed synchronously, then this is where the detection result is saved (on the asynchronous result thread).
        /// </summary>
        private DetectionResult NewDetectionResult;

        #endregion

        #region Constructors

        /// <summary>Required constructor which must be exposed by HTTP query classes.
        /// </summary>
        /// <param name="context">The HTTP listener context to obtain network query results from.</param>
        /// <param name="ds">A reference to the dataserver infrastructure.</param>
        public HTTPProcessLPRQueryStaticImage(HttpListenerContext context, DataServerClass ds)
            :base(context, ds)
        {
            WaitHandle = new AutoResetEvent(false);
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
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Detection from Static Image");

            DetectionResult dr = new DetectionResult();
            dr.CheckUserNamePassword = true;

            StaticImageFrame frame = new StaticImageFrame();
            bool synchronous = false;

            // First assume a jpeg has been posted.
            foreach (FilePart file in parser.Files)
            {
                if (file.Name.ToLower() == "image")
                {
                    Bitmap bitmap = (Bitmap)Image.FromStream(file.Data);
                   


                    foreach (System.Drawing.Imaging.PropertyItem propItem in bitmap.PropertyItems)
                    {

                        if (propItem.Id == 0x0112 || propItem.Id == 0x501D)//0x0112 = 274 or 0x501D = 5029
                        {
                                     
                                int value =(int)propItem.Value[0];

                                if ((value) == 6)
                                {
                                    bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                    break;
                                }
                                else if ((value) == 8)
                                {
                                    bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                    break;

                                }
                                else if ((value) == 3)
                                {
                                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                    break;

                                }

                            


                        }
                    }

                    frame.Image = new Image<Bgr, byte>(bitmap);


                }
            }

            // And any parameters, such as the username, password and camera names.
            foreach (KeyValuePair<string, ParameterPart> param in parser.Parameters)
            {
                switch (param.Key.ToLower())    
                {
                    case "username":
                        frame.Username = param.Value.Data.ToString();
                        break;
                    case "password":
                        frame.Password = param.Value.Data.ToString();
                        break;
                    case "servername":
                        frame.LPRServerName = param.Value.Data.ToString();
                        break;
                    case "cameraname":
                        frame.CameraName = param.Value.Data.ToString();
                        break;
                    case "latitude":
                        frame.Latitude = (float)Convert.ToDouble(param.Value.Data.ToString());
                        break;
                    case "longitude":
                        frame.Longitude = (float)Convert.ToDouble(param.Value.Data.ToString());
                        break;
                    case "synchronous":
                        synchronous = true;
                        break;
                    default:
                        break;
                }
            }

            if (synchronous)
            {
                // Since we are returning synchronously, we had better register a new results delegate.
                frame.NewDetectionResultCallback += frame_NewDetectionResultCallback;
            }

            // Reset the result object
            NewDetectionResult = null;

            // Start the processing.
            DataServer.GlobalLPRImageProcessor.ProcessImage(frame);

            // If we are processing synchronously, wait until we get a result.
            if (synchronous)
            {
                if (WaitHandle.WaitOne(10000))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "HTTPProcessLPRQueryStaticImage: Result returned.");
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "HTTPProcessLPRQueryStaticImage: Time Out.");
                }
            }

            // Return the result - or null!
            return NewDetectionResult;
        }

        /// <summary>If we are processing synchronously then trigger the wait event and return the results to the calling thread.
        /// </summary>
        /// <param name="dr">The detection result to return to the caller on the synchronous call.</param>
        private void frame_NewDetectionResultCallback(DetectionResult dr)
        {
            NewDetectionResult = dr;
            WaitHandle.Set();
        }

        #endregion

     

    }
}
