/*
 * Receives a plate-read push from a camera as a multipart HTTP body, decodes the 'image' part into
 * an Emgu CV image and the 'event' part into a WisenetResponse, and passes both to the
 * WisenetLPRCameraClass whose sensor ID matches. An unlicensed server replies 503 before any of
 * this. Every licensed request is numbered, logged and given that number in an 'ID' cookie, and it
 * always finishes with status 200.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Net;

using Emgu.CV;
using Emgu.CV.Structure;
using Newtonsoft.Json;

using LPRCommon.LPR;
using LPRCommon.LPR.CameraLPR.Wisenet;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Networking.HttpMultipartParser;
namespace LPRCommon.DataServer.HTTP
{
    class HTTPProcessLPRWisenetQuery
    {

        HttpListenerContext ListenerContext;

        DataServerClass DataServer = null;

        /// <summary>
        /// This is a static counter used by all instances of this class, separate from the other
        /// handlers' counters. Query IDs start at 0.
        /// </summary>
        protected volatile static int QueryCount = 0;

        public HTTPProcessLPRWisenetQuery(HttpListenerContext context, DataServerClass ds)
        {
            DataServer = ds;
            ListenerContext = context;
        }

        public void ProcessQuery()
        {
            System.String filename = ListenerContext.Request.RawUrl;
            MultipartFormDataParser parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);
            // The first five characters of the raw URL are dropped for the log line. A shorter URL
            // throws ArgumentOutOfRangeException here.
            System.String command_filename = filename.Remove(0, 5);
            command_filename.ToLower();

            if (DataServer.LicenceManager.IsLicensed == false)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The software is not licensed, incoming connection ignored.");
                ListenerContext.Response.StatusCode = 503;
                ListenerContext.Response.Close();
                return;
            }

            int QueryID = QueryCount;
            QueryCount++;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info,
              QueryID.ToString() + ": Query '" + command_filename + "' from " + ListenerContext.Request.RemoteEndPoint.Address.ToString());

            ListenerContext.Response.Cookies.Add(new Cookie("ID", QueryID.ToString()));

            LPRCommon.LPR.CameraLPR.Wisenet.WisenetLPRCameraClass.WisenetResponse resp = null;
            Image<Bgr, byte> img = null;

            // Names are compared in lower case. Parts other than 'image' and 'event' are ignored,
            // and a repeated part overwrites the earlier one. A missing image leaves img null for
            // NewDetectionResult.
            foreach (FilePart file in parser.Files)
            {
                switch (file.Name.ToLower())
                {
                    case "image":
                        // Convert the image into a format we can use.
                        using (System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(file.Data))
                        {
                            img = new Image<Bgr, byte>(bmp);
                        }
                        break;

                    case "event":
                        resp = JsonConvert.DeserializeObject<WisenetLPRCameraClass.WisenetResponse>(new StreamReader(file.Data).ReadToEnd());
                        break;
                }
            }

            if (resp != null)
            {
                // A response without a sensor ID cannot be matched to a camera, so it is dropped
                // with a Debug log entry.
                if (resp.sensorProviderID != null)
                {
                    // Null here means no camera is registered under this sensor ID, and the result
                    // is only logged.
                    WisenetLPRCameraClass cam = DataServer.LPRCameraManager.GetWisenetCameraFromSensorID(resp.sensorProviderID);
                    if (cam != null)
                    {
                        cam.NewDetectionResult(resp, img);
                    }
                    else
                    {
                        System.String clientinfo = "Source IP:" + ListenerContext.Request.RemoteEndPoint.Address.ToString();
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Wisenet Camera: Result received from Wisenet camera but no camera with the correct ID was found.", null, clientinfo);
                    }
                }
                else
                {
                    System.String clientinfo = "Source IP:" + ListenerContext.Request.RemoteEndPoint.Address.ToString();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Wisenet Camera: Result received from Wisenet camera with no sensor id, plate read has been discarded.", null, clientinfo);
                }
            }

            ListenerContext.Response.StatusCode = 200;
            ListenerContext.Response.Close();
        }
    }
}
