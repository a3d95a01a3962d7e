/*
 * Sends detections to a remote data server through a DataServerRemoteControlClientClass
 * connection, and keeps that connection alive by itself. Start connects and keeps the client only
 * if it reports connected. If the client then reports lost or disconnected, a thread repeats
 * Shutdown and Start every five seconds until a connected event ends it.
 * ClientConnectionLockObject guards ClientConnection, which detection sending, Start, Shutdown and
 * the reconnection thread all touch.
 */
using System;
using System.Collections.Generic;

using LPRCommon.Config;
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.Utility.ErrorHandler;
using static LPRCommon.DataServer.RemoteCommunication.DataServerRemoteControlClientClass;
using System.Security.Cryptography;
using LPRCommon.Alerts;
using System.Net.Sockets;
using System.Threading;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.DataServer.UploadDataSync
{
    public class DataSyncUpload_DataServerClass : DataSyncUploadServerBase
    {
        public ConnectionStatusEnum ConnectionStatus { get; set; }


        protected LPRCommon.DataServer.RemoteCommunication.DataServerRemoteControlClientClass ClientConnection;
        protected object ClientConnectionLockObject;
        protected TcpClient TcpClientConnection = null;
        protected bool EndThread = false;
        /// <summary>
        /// Set by a connected status event and cleared when a reconnection thread begins; the
        /// thread checks it after each attempt.
        /// </summary>
        protected bool EndReconnectionThread = false;

        protected LPRCommon.Config.DataSync_UploadDataServer Config;

        protected DataServerConfig DataServerConfigruation = null;

        public DataSyncUpload_DataServerClass(LPRCommon.Config.DataSync_UploadDataServer cnf, DataServerConfig dsconf):base(cnf) 
        {
            Config = cnf;
            DataServerConfigruation=dsconf;
            ClientConnectionLockObject = new object();
        }

 


        /// <summary>
        /// Returns false without sending when there is no client or it is not connected. In that
        /// case it only logs; reconnection is driven by the status event, not by this method.
        /// </summary>
        public override bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "New detection result in DataServer Class: " + Config.Name + " -- "+dr.NumberPlate);

            lock (ClientConnectionLockObject)
            {
                if (ClientConnection != null)
                {
                    if (ClientConnection.ConnectionStatus == ConnectionStatusEnum.connected)
                    {
                        LPRCommon.DataServer.RemoteCommunication.NewDetectionClass nd = new NewDetectionClass();
                        nd.DetectionTime = dr.DetectionTime;
                        nd.NumberPlate = dr.NumberPlate;
                        nd.DataServerName = dr.DataServerName;
                        nd.CameraID = dr.CameraID;
                        nd.CameraName = dr.CameraName;

                        // Each detection is tagged with this data server's GUID from the
                        // DataServerConfig passed to the constructor.
                        nd.SyncDataServerGUIDs.Add(DataServerConfigruation.DataServerGUID);

                        // If reading the frame JPEG fails, the error is logged and the detection
                        // is still sent without image data.
                        try
                        {
                            nd.JPGImageData = dr.DetectionFrameJPG;
                        }
                        catch(Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error extracting image in new vehicle detection.", ex);             
                        }
                        nd.Latitude = dr.Latitude;
                        nd.Longitude = dr.Longitude;
                        nd.LPRServerName = DataServerConfigruation.DataServerName;
                        nd.NumberPlateBoundingBox = dr.NumberPlateBoundingBox;

                        ClientConnection.SendDetectionResultToDataServer(nd);
                        LastCommunicationTime = DateTime.Now;
                        return (true);
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Connection to Dataserver '"+Config.ServerAddress+"' lost.");
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Always returns true. When the connection fails, ClientConnection stays null, so
        /// IsConnected and NewDetectionResult see no client.
        /// </summary>
        public override bool Start()
        {
            if( ClientConnection != null )
                Shutdown();

            LPRCommon.DataServer.RemoteCommunication.DataServerRemoteControlClientClass cc = new DataServerRemoteControlClientClass();
            // The handler is attached before Connect, so status changes raised during connection
            // reach this object.
            cc.ConnectionStatusEvent += ClientConnection_ConnectionStatusEvent;
            cc.Connect(Config.ServerAddress, (int)Config.Port, this.Config.UserName, this.Config.Password);

            if (cc.ConnectionStatus == ConnectionStatusEnum.connected)
            {
                lock (ClientConnectionLockObject)
                {
                    ClientConnection = cc;
                }
                LastCommunicationTime = DateTime.Now;
            }

            return (true);
        }

        private void ClientConnection_ConnectionStatusEvent(ConnectionStatusEnum status)
        {
            if(status== ConnectionStatusEnum.connectionlost || status== ConnectionStatusEnum.disconnected)
            {
                // Each attempt tears down any client and connects afresh. When a new client
                // connects, its connected event sets EndReconnectionThread, and the loop stops
                // after the five second sleep.
                new TrackedThread(() =>
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Connection to Dataserver '" + Config.ServerAddress + "' lost, reconnecting.");
                    EndReconnectionThread = false;
                    while (true)
                    {
                        Shutdown();
                        Start();
                        Thread.Sleep(5000);
                        if (EndReconnectionThread == true)
                            break;
                    }

                }) { Name = Config.Name+" Reconnection Thread" }.Start();
            }
            else
            if(status== ConnectionStatusEnum.connected)
            {
                EndReconnectionThread = true;
            }
        }

        public override bool Shutdown()
        {
            lock (ClientConnectionLockObject)
            {
                if (ClientConnection != null)
                {
                    // The handler is detached before Disconnect, so the disconnect this causes
                    // does not start another reconnection thread.
                    ClientConnection.ConnectionStatusEvent -= ClientConnection_ConnectionStatusEvent;
                    ClientConnection.Disconnect();
                    ClientConnection = null;
                }
            }
            return (true);
        }

        public override bool IsConnected()
        {
            if (ClientConnection == null)
                return (false);

            if (ClientConnection.ConnectionStatus == ConnectionStatusEnum.connected)
                return (true);

            return (false);
        }
    }
}
