/*
 * Top-level application configuration holding the camera list, UI setup, multi-channel server
 * settings and the data server connection. The ServerName setter keeps the cameras' server names
 * in step with its own value.
 */
using CsvHelper.Configuration;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility.ErrorHandler;
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace LPRCommon.Config
{
    public class SystemConfig
    {
        string strServerName;        
        protected List<DataServerConnectionConfig> DataServers;        
        public DataServerConnectionConfig DataServer;
        public List<CameraConfig> Cameras;
        public ApplicationUISetup UISetup;
        public MultiChannelServerConfig MultiChannelServer;
        public bool RunFirstTime;
        public String LPR_LicenceKey;        

        /// <summary>
        /// Setting ServerName copies the value into each camera currently in Cameras. Cameras added
        /// later and DataServer.Server are not changed.
        /// </summary>
        public String ServerName {
            get { return strServerName; } 
            set
                {
                strServerName = value;
                // Cameras must not be null at this point; the constructor starts it as an empty
                // list.
                for (int f = 0; f < Cameras.Count; f++)
                    Cameras[f].ServerName = value;
                }
        }

        public SystemConfig()
            {
            Cameras = new List<CameraConfig>();
            DataServers = new List<DataServerConnectionConfig>();
            UISetup = new ApplicationUISetup();
            strServerName = "127.0.0.1";
            this.RunFirstTime = true;
            this.LPR_LicenceKey = "";
            // DataServer defaults to the local server name and a fixed username, while DataServers
            // stays an empty list.
            DataServer = new DataServerConnectionConfig();
            DataServer.Username = "lprserver";
            DataServer.Password = "<db_password>";
            DataServer.Server = strServerName;
            }

    }
}
