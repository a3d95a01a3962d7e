/*
 * Reports each detection to a video-surveillance alarm server as a camera number, time and plate.
 * There is no lasting connection. Start, Shutdown and IsConnected always succeed, and a new client
 * object is created for every detection. The camera number comes from the detection field named by
 * SourceFieldParameter and must parse as an integer.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

using IndigoVisionSupport;
using LPRCommon.Config;
using LPRCommon.Alerts;



namespace LPRCommon.DataServer.UploadDataSync
{
    public class DataSyncUpload_IndigoVisionClass : DataSyncUploadServerBase
    {
        protected LPRCommon.Config.DataSync_UploadIndigoVision Config;

        DateTime LastPlateSent;
        int PlateSentCount;

        public DataSyncUpload_IndigoVisionClass(LPRCommon.Config.DataSync_UploadIndigoVision cnf):base(cnf) 
        {
            Config = cnf;
            LastPlateSent = DateTime.MinValue;
            PlateSentCount = 0;
        }

        public override bool IsConnected()
        {
            return (true);
        }


        /// <summary>
        /// Always returns true. A missing source field, an unparsable camera number and a failed
        /// send are only logged.
        /// </summary>
        public override bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical)
        {

            IndigoVisionClientClass ic = new IndigoVisionClientClass();

            string cameraIndex = null;
            // Only CAMERA_ID, CAMERA_P1 and CAMERA_P2 are recognised; any other setting leaves
            // cameraIndex null.
            if (Config.SourceFieldParameter == "CAMERA_ID")
                cameraIndex = dr.CameraID;
            else
            if (Config.SourceFieldParameter == "CAMERA_P1")
                cameraIndex = dr.CameraP1;
            else
            if (Config.SourceFieldParameter == "CAMERA_P2")
                cameraIndex = dr.CameraP2;

            if (cameraIndex != null)
            {
                // A value such as "12" is sent as camera 12, while text such as "C12" fails to
                // parse and nothing is sent.
                if (int.TryParse(cameraIndex, out int cameraID) == true)
                {
                    if (ic.SendData(Config.AlarmServerAddress, Config.ExtSystemAddress, cameraID, dr.DetectionTime, dr.NumberPlate) == false)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to upload data to IndigoVision server:" + ic.GetLastErrorMessage());
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "Data uploaded to IndigoVision server:" + dr.NumberPlate);
                    }
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to upload data to IndigoVision server: Unable to parse source field:" + cameraIndex);
                }
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to upload data to IndigoVision server: Source field not set or invalid: '"+ Config.SourceFieldParameter+"'");
            }
            // The count grows on every call, whether or not the data was sent.
            PlateSentCount++;
               
            return (true);
        }

        public override bool Shutdown()
        {
            return (true);
        }

        public override bool Start()
        {
            return (true);
        }
    }
}
