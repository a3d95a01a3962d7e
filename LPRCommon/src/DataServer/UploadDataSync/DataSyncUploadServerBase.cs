/*
 * Defines the common shape of every outside receiver that detections are uploaded to. The shared
 * config object supplies the historical sync period and unique ID. Callers start a receiver, pass
 * each detection to NewDetectionResult, check IsConnected, and shut it down. Subclasses update
 * LastCommunicationTime whenever traffic succeeds.
 */
using LPRCommon;
using LPRCommon.Alerts;
using NetSDKCS;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Http;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Web;
using System.Net.Http.Headers;

namespace LPRCommon.DataServer.UploadDataSync
{
    public abstract partial class DataSyncUploadServerBase
    {
        public int HistoricalSyncPeriod { get { return Config.HistoricalSyncPeriod; } }
        public int UniqueID { get { return Config.UniqueID; } }

        public DateTime LastCommunicationTime { get; set; }

        LPRCommon.Config.DataSync_UploadServerBase Config = null;

        public DataSyncUploadServerBase(LPRCommon.Config.DataSync_UploadServerBase cnf)
        {
            Config = cnf;
            // The timestamp starts five minutes after construction time, so it lies in the future
            // until a subclass records real traffic.
            LastCommunicationTime = DateTime.Now.AddMinutes(5);
        }
        public abstract bool Start();
        public abstract bool Shutdown();
        public abstract bool IsConnected();
        public abstract bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical);
    }
}
