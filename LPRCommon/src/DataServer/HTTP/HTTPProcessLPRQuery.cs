using System;
using System.Net;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Networking;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Config;
using LPRCommon.LPR.CameraLPR.LPRServer;
using LPRCommon.Networking.HttpMultipartParser;

namespace LPRCommon.DataServer.HTTP
{
    /// <summary>This is the baseclass for parsing the LPR input to the data server.  These are from LPR Cameras, Anpr Plugins, etc.  It processes the message 
    /// to extract the license plate result and the details on the detection.
    /// </summary>
    abstract class HTTPProcessLPRQuery : HTTPProcessQuery
    {
        protected static object CreateCamerasLockObject = new object();

        public HTTPProcessLPRQuery(HttpListenerContext context, DataServerClass ds)
            : base(ds)
        {
            ListenerContext = context;
        }

        /// <summary>This is the base class method which performs the generic functionality required for parsing the LPR query.
        /// It doesn't differentiate between the different types of LPR input.  That is left to the inheriting classes.
        /// </summary>
        public override void ProcessQuery()
        {
            if (!DataServer.LicenceManager.IsLicensed)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The software is not licensed, incoming connection ignored.");
                ListenerContext.Response.StatusCode = (int)HttpStatusCode.ServiceUnavailable;
                ListenerContext.Response.Close();
                return;
            }

            MultipartFormDataParser parser = null;
            try
            {
                // Determine the number plate to send back.
                string LicenseResult = "";

                // Attempt to get the request as a multipart file object - this is what is sent by the LPR camera.
                parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);
                if (parser != null)
                {
                    DetectionResult dr = ProcessPOSTParameters(parser);
                    if (dr != null)
                    {
                        LicenseResult = dr.NumberPlate;
                        dr.NoNumberPlateFound = false;
                        dr.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;

                        int userID = DataServer.Database.GetUserID(dr.Username, dr.Password);

                        bool result = false;
                        if (dr.CheckUserNamePassword)
                        {
                            if (userID != -1)
                            {
                                if (DataServer.Database.CheckPermissions(userID, Database.DetectionDatabase.PermissionEnum.RecordDetections))
                                {
                                    result = true;
                                }
                                else
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Attempt to log detection into database with incorrect permissions (" + dr.Username + ")");
                                    ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                                }
                            }
                            else
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Attempt to log detection into database with incorrect username/password (" + dr.Username + ")");
                                ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                            }
                        }
                        else
                        {
                            // No checking (such as if we are streaming the data - no password stored in the class)
                            result = true;
                        }

                        if (result)
                        {
                            // We have a successful detection result, pass it on to the LPR camera.
                            new TrackedThread(new ThreadStart(() =>
                            {
                                LPRServerCameraDeviceClass LPRCamera = null;

                                if (dr.CameraGUID != null)
                                {
                                    Guid cameraGuid = Guid.Empty;
                                    if (Guid.TryParse(dr.CameraGUID, out cameraGuid))
                                    {
                                        LPRCamera = DataServer.LPRCameraManager.GetCameraFromGUID(cameraGuid) as LPRServerCameraDeviceClass;
                                    }

                                    if (LPRCamera == null)
                                    {
                                        lock (CreateCamerasLockObject)
                                        {
                                            LPRCamera = DataServer.LPRCameraManager.GetCameraFromGUID(cameraGuid) as LPRServerCameraDeviceClass;
                                            if (LPRCamera == null)
                                            {
                                                // Camera is not known yet - add it to the configuration and restart the camera manager.
                                                LPRServerCameraDeviceConfig cameraConfig = new LPRServerCameraDeviceConfig();
                                                cameraConfig.CameraName = dr.CameraName;
                                                cameraConfig.CameraID = dr.CameraID;
                                                cameraConfig.CentralDBID = dr.ObvoBexID;
                                                cameraConfig.DeviceGuid = cameraGuid;
                                                cameraConfig.UseCameraGPS = true;
                                                cameraConfig.Param1 = dr.CameraP1;
                                                cameraConfig.Param2 = dr.CameraP2;
                                                cameraConfig.Latitude = dr.Latitude;
                                                cameraConfig.Longitude = dr.Longitude;
                                                cameraConfig.Disabled = false;
                                                DataServer.Configuration.LPRCameras.Add(cameraConfig);
                                                DataServer.SaveConfig();
                                                DataServer.LPRCameraManager.Shutdown();
                                                DataServer.LPRCameraManager.Start();
                                                LPRCamera = DataServer.LPRCameraManager.GetCameraFromGUID(cameraGuid) as LPRServerCameraDeviceClass;
                                            }
                                        }
                                    }
                                }

                                if (LPRCamera != null)
                                {
                                    LPRCamera.NewDetectionResult(dr);
                                }
                                else
                                {
                                    DataServer.RecordDetection(dr);
                                }
                            })) { Name = "HTTPProcessLPRQuery:" + LicenseResult }.Start();

                            ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
                        }
                    }
                }

                // Send the response back.
                ListenerContext.Response.SendChunked = true;
                using (System.IO.TextWriter textWriter = new System.IO.StreamWriter(ListenerContext.Response.OutputStream))
                {
                    string xml = @"<xml><response>ok</response><status>" + LicenseResult + "</status></xml>";
                    textWriter.WriteLine(xml);
                }
                ListenerContext.Response.Close();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HTTPProcessLPRQuery:" + ex.Message, ex);
                parser = null;
            }

        }

        /// <summary>This is the overriden method which must be implemented by inheriting classes, specific to the type of LPR input that is being parsed.
        /// </summary>
        /// <param name="parser">The inbound parser to parse.</param>
        /// <returns></returns>
        protected abstract DetectionResult ProcessPOSTParameters(MultipartFormDataParser parser);


    }
}
