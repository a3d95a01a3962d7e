/*
 * The data server: owns the configuration and the detection database, and starts the parts that
 * hang off them - the HTTP listener on ListenPort (client queries, camera status, LPR posts), the
 * remote-control server (RemoteManagerPort), the REST server, the alert processor (which runs the
 * popup notification server on PopupListenPort), the LPR camera manager, data synchronisation and
 * the housekeeping thread. Every detection, wherever it comes from, goes through RecordDetection.
 * The licence stays with the LicenceManager given to the constructor; nothing here changes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using LPRCommon.Alerts;
using LPRCommon.Alerts.Email;
using LPRCommon.Alerts.PhpBB;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.DataServer.REST;
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.DataServer.UploadDataSync;
using LPRCommon.GPS;
using LPRCommon.Licensing;
using LPRCommon.LPR.CameraLPR;
using LPRCommon.LPR.VALMENOEngine;
using LPRCommon.LPRDataUpload;
using LPRCommon.Networking;
using LPRCommon.Scheduler;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.VehicleRecognition;

namespace LPRCommon.DataServer
{
    public partial class DataServerClass
    {
        /// <summary>The port the REST server listens on.</summary>
        public const int DefaultRESTPort = 7200;

        public DataServerConfig Configuration { get; protected set; }
        /// <summary>Where SaveConfig writes the configuration; null keeps it in memory only.</summary>
        public string ConfigurationFileName { get; set; }
        public DetectionDatabase Database { get; protected set; }
        public LicenceManagerClass LicenceManager { get; protected set; }
        public LPRCameraManagerClass LPRCameraManager { get; protected set; }
        public GPSDeviceManagerClass GPSDeviceManager { get; protected set; }
        public VehicleAlertChecker AlertProcessor { get; protected set; }
        public EmailTemplateManagerClass EmailTemplateManager { get; protected set; }
        public PhpBBTemplateManagerClass PhpBBTemplateManager { get; protected set; }
        public DataServerRemoteControlClass RemoteMonitorManager { get; protected set; }
        public TaskSchedulerProcessorClass TaskScheduler { get; protected set; }
        public DataSyncManagerClass DataSyncManager { get; protected set; }
        public DataServerImageProcessor GlobalLPRImageProcessor { get; protected set; }
        public VehicleRecognitionProcessor VehicleRecognitionProcessor { get; protected set; }
        public LPRDataUploadProcessorClass LPRDataUploadProcessor { get; protected set; }
        public DSRESTServerClass RESTServer { get; protected set; }
        public int RESTPort { get; set; }
        /// <summary>A database administrator account used to create the database when it does not exist yet (see MySQLDetectionDatabaseUpdate).</summary>
        public string DatabaseAdministratorUsername { get; set; }
        public string DatabaseAdministratorPassword { get; set; }
        public bool IsRunning { get; protected set; }

        /// <summary>Raised by InitiateShutdown (a remote client asked the server to stop); the program closes.</summary>
        public event EventHandler ShutdownRequested;
        /// <summary>Raised for every detection after it has been recorded.</summary>
        public event DataServerImageProcessor.NewDetectionResultHandler NewDetection;

        protected object ConfigLock = new object();

        public DataServerClass(DataServerConfig config, LicenceManagerClass licenceManager, string configurationFileName = null)
        {
            Configuration = config ?? new DataServerConfig();
            LicenceManager = licenceManager;
            ConfigurationFileName = configurationFileName;
            RESTPort = DefaultRESTPort;
        }

        /// <summary>Reads a DataServerConfig from an XML file; a missing or unreadable file gives the defaults.</summary>
        public static DataServerConfig LoadConfig(string filename)
        {
            try
            {
                if (filename != null && File.Exists(filename))
                {
                    using (XmlReader reader = new XmlTextReader(filename) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
                    {
                        return (DataServerConfig)new XmlSerializer(typeof(DataServerConfig)).Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to read the data server configuration " + filename + ", using the defaults.", ex);
            }
            return new DataServerConfig();
        }

        /// <summary>Opens the database, creating or updating its schema.</summary>
        protected bool OpenDatabase()
        {
            MySQLDetectionDatabaseUpdate update = new MySQLDetectionDatabaseUpdate();
            update.AdministratorUsername = DatabaseAdministratorUsername;
            update.AdministratorPassword = DatabaseAdministratorPassword;
            if (!update.CheckDatabase(Configuration, true))
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The detection database could not be checked or created.");

            MySQLDetectionDatabase db = new MySQLDetectionDatabase();
            db.Server = Configuration.DatabaseServer;
            db.Database = Configuration.DatabaseDatabase;
            db.Username = Configuration.DatabaseUsername;
            db.Password = Configuration.DatabasePassword;
            ApplyDatabaseSettings(db);
            Database = db;
            return db.Initialise();
        }

        protected void ApplyDatabaseSettings(DetectionDatabase db)
        {
            db.NextPreviousFrameHistoryInDays = Configuration.DBKeepNextPreviousFramesForDays;
            db.DetectionFrameHistoryInDays = Configuration.DBKeepFramesForDays;
            db.DetectionHistoryInDays = Configuration.DBKeepDetectionsForDays;
            db.ImageStorageDirectory = Configuration.ImageStorageDirectory;
        }

        /// <summary>Starts every part of the server; false when the database or the HTTP listener cannot start.</summary>
        public bool Start()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Starting the data server '" + Configuration.DataServerName + "'.");
            IsRunning = true;
            bool ok = OpenDatabase();
            if (!ok)
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to open the detection database.");

            TaskScheduler = new TaskSchedulerProcessorClass();
            TaskScheduler.Start();
            EmailTemplateManager = new EmailTemplateManagerClass(Configuration.EmailTemplates);
            PhpBBTemplateManager = new PhpBBTemplateManagerClass(Configuration.PhpBBTemplates);

            RemoteMonitorManager = new DataServerRemoteControlClass(this);
            RemoteMonitorManager.Start();

            // The alert processor's popup server keeps the data sync manager it finds here: create that first.
            DataSyncManager = new DataSyncManagerClass(this);
            StartPart("alert processor", () => { AlertProcessor = new VehicleAlertChecker(this); });
            StartPart("LPR data upload", () => { LPRDataUploadProcessor = new LPRDataUploadProcessorClass(Configuration.LPRDataUpload); });
            StartPart("data synchronisation", () => { DataSyncManager.Start(); });
            StartPart("static image LPR processor", () =>
            {
                GlobalLPRImageProcessor = new DataServerImageProcessor();
                GlobalLPRImageProcessor.NewDetectionResult += RecordDetection;
                GlobalLPRImageProcessor.Start();
            });
            StartPart("GPS devices", () => { GPSDeviceManager = new GPSDeviceManagerClass(Configuration.GPSDevices); GPSDeviceManager.Start(); });
            StartPart("LPR cameras", () =>
            {
                LPRCameraManager = new LPRCameraManagerClass(this, LicenceManager, GPSDeviceManager);
                LPRCameraManager.NewDetectionResultCallback += RecordDetection;
                LPRCameraManager.Start();
            });
            if (Configuration.EnableVehicleRecognition)
                StartPart("vehicle recognition", () => { VehicleRecognitionProcessor = new VehicleRecognitionProcessor(this); });

            bool listening = StartHTTPListener();
            StartPart("REST server", () => { RESTServer = new DSRESTServerClass(this, "*", RESTPort); RESTServer.Start(); });
            StartHousekeeping();

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Data server started.");
            return ok && listening;
        }

        /// <summary>Runs one step on a part of the server; a part that fails (a missing device SDK, a port in use) is logged and left out.</summary>
        protected void StartPart(string name, Action start)
        {
            try
            {
                start();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Data server, " + name + ": " + ex.Message, ex);
            }
        }

        /// <summary>Stops every part in the reverse order of Start.</summary>
        public void Stop()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Stopping the data server.");
            StopHousekeeping();
            StartPart("REST server stop", () => { if (RESTServer != null) RESTServer.Shutdown(); });
            StopHTTPListener();
            StartPart("vehicle recognition stop", () => { if (VehicleRecognitionProcessor != null) VehicleRecognitionProcessor.Shutdown(); });
            StartPart("LPR cameras stop", () => { if (LPRCameraManager != null) LPRCameraManager.Shutdown(); });
            StartPart("GPS devices stop", () => { if (GPSDeviceManager != null) GPSDeviceManager.Shutdown(); });
            StartPart("static image LPR processor stop", () => { if (GlobalLPRImageProcessor != null) GlobalLPRImageProcessor.RequestStop(); });
            StartPart("data synchronisation stop", () => { if (DataSyncManager != null) DataSyncManager.Shutdown(); });
            StartPart("LPR data upload stop", () => { if (LPRDataUploadProcessor != null) LPRDataUploadProcessor.Shutdown(); });
            StartPart("alert processor stop", () => { if (AlertProcessor != null) AlertProcessor.Shutdown(); });
            StartPart("remote control stop", () => { if (RemoteMonitorManager != null) RemoteMonitorManager.Shutdown(); });
            StartPart("task scheduler stop", () => { if (TaskScheduler != null) TaskScheduler.Shutdown(); });
            StartPart("database stop", () => { if (Database != null) Database.Shutdown(); });
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Data server stopped.");
        }

        /// <summary>A remote client asked the server to stop: tell the program, which stops the server and ends.</summary>
        public void InitiateShutdown()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Shutdown requested.");
            EventHandler handler = ShutdownRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Writes the configuration to ConfigurationFileName (the previous file is kept as .bak).</summary>
        public void SaveConfig()
        {
            if (string.IsNullOrEmpty(ConfigurationFileName))
                return;
            lock (ConfigLock)
            {
                try
                {
                    string tmp = ConfigurationFileName + ".tmp";
                    using (XmlTextWriter writer = new XmlTextWriter(tmp, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented })
                    {
                        new XmlSerializer(typeof(DataServerConfig)).Serialize(writer, Configuration);
                    }
                    if (File.Exists(ConfigurationFileName))
                        File.Copy(ConfigurationFileName, ConfigurationFileName + ".bak", true);
                    File.Copy(tmp, ConfigurationFileName, true);
                    File.Delete(tmp);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to save the data server configuration: " + ex.Message, ex);
                }
            }
        }

        /// <summary>Takes a new configuration (from the remote configuration tool), saves it and passes it to the running parts.</summary>
        public void UpdateConfig(DataServerConfig config)
        {
            if (config == null)
                return;
            Configuration = config;
            SaveConfig();
            if (Database != null)
                ApplyDatabaseSettings(Database);
            StartPart("configuration update", () =>
            {
                EmailTemplateManager = new EmailTemplateManagerClass(Configuration.EmailTemplates);
                PhpBBTemplateManager = new PhpBBTemplateManagerClass(Configuration.PhpBBTemplates);
                if (DataSyncManager != null)
                    DataSyncManager.UpdateConfig(Configuration);
                if (LPRDataUploadProcessor != null)
                    LPRDataUploadProcessor.UpdateConfig(Configuration.LPRDataUpload);
                if (LPRCameraManager != null)
                    LPRCameraManager.ConfigurationChanged();
            });
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Data server configuration updated.");
        }

        /// <summary>
        /// Records one detection: stores it (with its frames) in the database, which also updates the
        /// camera's status, then hands it to the alert processor, the remote monitors, data
        /// synchronisation and the LPR data upload.
        /// </summary>
        public void RecordDetection(DetectionResult dr)
        {
            if (dr == null || Database == null)
                return;
            if (string.IsNullOrEmpty(dr.DataServerName))
                dr.DataServerName = Configuration.DataServerName;
            if (!Database.RecordDetection(dr))
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to record the detection of '" + dr.NumberPlate + "' from camera '" + dr.CameraName + "'.");
                return;
            }
            StartPart("alert check", () => { if (AlertProcessor != null) AlertProcessor.CheckNumberPlate(dr); });
            StartPart("remote monitor update", () => { if (RemoteMonitorManager != null) RemoteMonitorManager.NewDetection(dr); });
            StartPart("data synchronisation", () => { if (DataSyncManager != null) DataSyncManager.NewDetectionResult(dr); });
            StartPart("LPR data upload", () => { if (LPRDataUploadProcessor != null) LPRDataUploadProcessor.RecordNewLPRDetections(dr); });
            DataServerImageProcessor.NewDetectionResultHandler handler = NewDetection;
            if (handler != null)
                handler(dr);
        }

        /// <summary>The status of every camera this server has seen, optionally with the image of its last detection.</summary>
        public List<CameraStatusClass> GetCameraStatuses(bool LoadImages = true)
        {
            if (Database == null)
                return new List<CameraStatusClass>();
            return Database.GetCameraStatuses(LoadImages);
        }

        /// <summary>Stores a change to the ignore list and reloads the alert processor's copy.</summary>
        public bool UpdateIgnoreVehicle(IgnoreVehicle iv)
        {
            if (Database == null || !Database.UpdateIgnoreVehicle(iv))
                return false;
            if (AlertProcessor != null)
                AlertProcessor.RefreshFromDatabase();
            return true;
        }

        /// <summary>
        /// Downloads the vehicles of interest of a remote data server (the levels the site allows) and
        /// keeps a copy of them as the list named by the site's GUID, the name that the site's list view,
        /// its deletion and the alert rules' "database name" condition use.
        /// </summary>
        public bool UpdateRemoteVOIList(RemoteVOIListSiteConfig remote)
        {
            bool ok = false;
            try
            {
                DataServerConnectionConfig conn = new DataServerConnectionConfig();
                conn.Server = remote.Server;
                conn.Port = remote.Port;
                conn.Username = remote.Username;
                conn.Password = remote.Password;
                UserDetails user = new UserDetails { Username = remote.Username, Password = remote.Password };

                List<VehicleOfInterest> list = DataServerQueryClass.RetrieveVOI(conn, user, "locallist", DetectionDatabase.CreateLevelsString(GetRemoteLevels(remote)));
                List<int> allowed = GetRemoteLevels(remote);
                List<VehicleOfInterest> keep = list.FindAll(v => v.IsLevel(allowed));
                ok = Database.UpdateVehicleOfInterestList(keep, remote.GuidID.ToString(), true);
                remote.LastUpdateStatus = ok ? "Updated " + keep.Count + " entries" : "Unable to store the list";
                if (ok && AlertProcessor != null)
                    AlertProcessor.UpdateVehiclesOfInterest();
            }
            catch (Exception ex)
            {
                remote.LastUpdateStatus = "Error: " + ex.Message;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to update the remote VOI list '" + remote.Name + "'.", ex);
            }
            remote.LastUpdate = DateTime.Now;
            SaveConfig();
            return ok;
        }

        /// <summary>The levels a remote site's settings select (L1..L10 flags, the Levels list, residents = 49).</summary>
        protected static List<int> GetRemoteLevels(RemoteVOIListSiteConfig remote)
        {
            List<int> levels = new List<int>();
            bool[] flags = { remote.L1, remote.L2, remote.L3, remote.L4, remote.L5, remote.L6, remote.L7, remote.L8, remote.L9, remote.L10 };
            for (int i = 0; i < flags.Length; i++)
                if (flags[i])
                    levels.Add(i + 1);
            if (remote.Levels != null)
                foreach (int l in remote.Levels)
                    if (!levels.Contains(l))
                        levels.Add(l);
            if (remote.Residents && !levels.Contains(49))
                levels.Add(49);
            return levels;
        }
    }
}
