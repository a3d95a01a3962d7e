/*
 * Starts one camera channel's recognition process. It installs crash and exception logging, parses
 * the command-line options, prepares the application-data folder and a per-client log, then reads
 * registry flags and the XML system configuration. It goes on only if full server details or a
 * camera index were given; it then creates the remote client and the image processor, wires their
 * events to the static handlers here, and runs the main form. Detections pass from the processor
 * to the form, server configuration pushes pass to the processor, and a critical processor error
 * closes the form. When the form closes, Main shuts both objects down and aborts any tracked
 * threads still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using LPRCommon.Config;
using LPRCommon.LPR;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRSingleChannelClient
{
    static class Program
    {
        #region Stop Crash Reporting

        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        static extern int SetErrorMode(int wMode);

        /// <summary>
        /// Signature of the native top-level filter; the Exception parameter is what the lambda in
        /// DisableCrashReport logs.
        /// </summary>
        public delegate bool FilterDelegate(Exception ex);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        static extern FilterDelegate SetUnhandledExceptionFilter(FilterDelegate lpTopLevelExceptionFilter);

        public static void DisableCrashReport()
        {
            // Installs a process-wide native filter that logs the exception at CRITICAL level
            // between banner lines; its true result is handed back to Windows as the filter's
            // answer in place of the default handling.
            SetUnhandledExceptionFilter((ex) =>
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "************************************************");
                GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "Unhandled Thread Exception" , ex);
                GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "************************************************");

                return true;
            });

            // The inner call passes 0 only to read the current mode, then flag 0x0002 is OR-ed
            // into it and the combined mode is set, so flags already present are kept.
            SetErrorMode(SetErrorMode(0x0) | 0x0002);
        }

        #endregion Stop Crash Reporting

        /// <summary>
        /// Shared by the static event handlers below, which reach the connection, processor and
        /// form through these fields without null checks, so they must be set before those events
        /// can fire.
        /// </summary>
        public static LPRRemoteClient RemoteClient = null;
        public static ImageAquisitionAndProcessorClass Manager = null;
        public static SingleChannelClientForm MainForm;
        private static string ConfigurationFileName;
        private static SystemConfig config;
        /// <summary>
        /// Cleared when the camera comes from the command line, because the settings are then taken
        /// from the local configuration.
        /// </summary>
        public static bool AutomaticConnect = true;
        public static bool ShowDebugPanel = false;
        public static int MaxFrameBufferSize = 20;
        public static int CameraID = -1;
        /// <summary>
        /// Read-only view of the configuration; LoadConfig replaces the object behind it, so
        /// callers should re-read it rather than keep a reference.
        /// </summary>
        public static SystemConfig Config
        {
            get
            {
                return config;
            }
        }
        public static string ApplicationName { get; set; }
        public static bool InDebugMode { get; set; }
        public static bool MobileMode { get; set; }
        public static bool StandAlone { get; set; }

        #region Application Main Entry Point

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            StandAlone = false;
            InDebugMode = false;

            ApplicationName = "LPR Single Channel Client";

            ErrorModeContext.SetErrorMode(ErrorModeContext.ErrorModes.SEM_NOGPFAULTERRORBOX);

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            Application.ThreadException += Application_ThreadException;
            Application.ThreadExit += Application_ThreadExit;
            Application.ApplicationExit += Application_ApplicationExit;

            // kernel32 is absent under Mono on Linux: there is no crash dialog to disable there.
            try { DisableCrashReport(); }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException) { }

            int clientID = 0;
            // Defaults used when no option overrides them: port 6282 and the loopback address.
            ushort appPort = 6282;
            string serverAddress = System.Net.IPAddress.Loopback.ToString();

            bool useArgCamera = false;

            // Must exist before LoadConfig runs, because LoadConfig takes the serializer type from
            // this object and keeps it when no file is found.
            config = new SystemConfig();

            // Options are matched case-insensitively and unknown ones are skipped; valued options
            // consume the next argument, so "--id 3 --port 7000" gives clientID 3 and appPort
            // 7000.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i].ToLower())
                {
                    case "--port":
                        i++;
                        appPort = Convert.ToUInt16(args[i]);
                        break;

                    case "--server":
                        i++;
                        serverAddress = args[i];
                        break;

                    case "--id":
                        i++;
                        clientID = Convert.ToInt32(args[i]);
                        break;

                    case "--standalone":
                        StandAlone = true;
                        break;

                    case "--debug":
                        ShowDebugPanel = true;
                        break;

                    case "--camera":
                        i++;
                        useArgCamera = true;
                        CameraID = Convert.ToInt32(args[i]);
                        break;
                }
            }

            //Milestone environment
            try
            {
                // A failure here is only logged and startup continues.
                VideoOS.Platform.SDK.Environment.Initialize();
                VideoOS.Platform.SDK.Media.Environment.Initialize();
            }
            catch (Exception excp)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to initialise Milestone environment.", excp);
            }

            string applicationDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\RenteTraLPR";
            string systemConfigurationFile = applicationDataFolder + "\\SystemConfig.xml";

            // If the target folder is missing but the other folder beside it exists, that folder
            // is moved into its place so its configuration and logs are reused.
            if (!Directory.Exists(applicationDataFolder) && Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\VTrackLPR"))
            {
                Directory.Move(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\VTrackLPR", applicationDataFolder);
            }

            if (!Directory.Exists(applicationDataFolder))
            {
                Directory.CreateDirectory(applicationDataFolder);
            }

            // The client ID is part of the log name, so each channel process writes its own file;
            // for example, ID 3 writes LPRSingleChannelClient_3.log.
            GlobalErrorHandler.FileName = applicationDataFolder + "\\LPRSingleChannelClient_" + clientID.ToString() + ".log";
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "**********************************************************");
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "     LPRSingleChannelClient Application Starting");
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "**********************************************************");
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Logger Started for client: " + clientID.ToString());
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Process ID: " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString());

            GlobalErrorHandler.NewLoggerEvent += GlobalLogger_NewLoggerEvent;

            // Runs after ApplicationName is set, since the key path is built from it, and before
            // the debug check below, which reads InDebugMode.
            GetRegistrySettings();

            //this will only load the setting if they exist...
            LoadConfig(systemConfigurationFile);
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Configuration loaded.");

            if (InDebugMode)
            {
                GlobalErrorHandler.Level = LogLevelEnum.DEBUG;
                GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Logging debug messages.");
            }
            // Runs unless the server details are incomplete and no camera index was given; with no
            // arguments clientID is 0 and CameraID is -1, so the message box appears, while
            // "--camera 2" alone runs with ID 0, port 6282 and loopback.
            if (!((clientID == 0 || appPort == 0 || serverAddress == string.Empty) && CameraID < 0))
            {
                RemoteClient = new LPRRemoteClient(serverAddress, appPort, clientID);
                RemoteClient.ConfigUpdate += RemoteClient_ConfigUpdate;

                // The processor is created before the form, so detection and critical-error events
                // have handlers before it is started.
                Manager = new ImageAquisitionAndProcessorClass(null, null);
                Manager.CriticalError += Manager_CriticalError;
                Manager.NewLPRDetection += Manager_NewLPRDetection;

                if (useArgCamera)
                {
                    AutomaticConnect = false;
                    // The camera index from the command line selects an entry in the locally
                    // loaded configuration.
                    RemoteClient.CameraSettings = Config.Cameras[CameraID];
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                MainForm = new SingleChannelClientForm();

                // Blocks until the form closes; everything after this is the shutdown sequence.
                Application.Run(MainForm);

                if (RemoteClient != null)
                {
                    // Unsubscribing before Shutdown keeps a late server update from reaching the
                    // processor through RemoteClient_ConfigUpdate while it is being shut down.
                    RemoteClient.ConfigUpdate -= RemoteClient_ConfigUpdate;
                    RemoteClient.Shutdown();
                    RemoteClient = null;
                }

                if (Manager != null)
                {
                    Manager.CriticalError -= Manager_CriticalError;
                    Manager.Shutdown();
                }

                try
                {
                    // Takes a snapshot of the tracked threads; after a 3-second grace period,
                    // every thread still listed is aborted and the snapshot is taken again until
                    // it is empty.
                    List<TrackedThread> list = TrackedThread.ThreadListClone;
                    if (list.Count > 0)
                    {
                        Thread.Sleep(3000);
                        while (list.Count > 0)
                        {
                            foreach (TrackedThread thread in list)
                            {
                                if (thread != null)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Killing Thread: " + thread.FullName);
                                    thread.Abort();
                                }
                            }
                            list = TrackedThread.ThreadListClone;
                        }
                    }
                }
                catch (Exception exExit)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "Error killing threads: " + exExit.Message, exExit);
                }

                GlobalErrorHandler.WriteBreakLineToLogFile();
            }
            else
            {
                MessageBox.Show("This program cannot be run on its own, it is started by the renteTraLPR application.");
            }

        }

        private static void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // First-chance events fire for every thrown exception, even ones caught later, so an
            // out-of-memory condition is reported at once.
            if (e.Exception.GetType() == typeof(OutOfMemoryException))
                GlobalErrorHandler.CriticalErrorOccurred();
        }

        private static void Manager_NewLPRDetection(string Numberplate)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Number Plate:" + Numberplate);
            MainForm.NewNumberPlate(Numberplate);
        }

        private static void Manager_CriticalError(string message)
        {
            // Closing the form ends Application.Run in Main, which then runs the normal shutdown
            // sequence; the message itself is not used here.
            MainForm.Close();
        }

        //This gets fired when the server wants to update the client with its
        //new settings
        private static void RemoteClient_ConfigUpdate()
        {
            // Passes the camera and data-server settings the remote client now holds on to the
            // processor.
            Manager.UpdateSettings(RemoteClient.CameraSettings, RemoteClient.DataServerSettings);
        }

        public static void LoadConfig(string filename)
        {
            try
            {
                // Records the path actually tried, so after a fallback it holds the backup name.
                ConfigurationFileName = filename;
                if (File.Exists(filename))
                {
                    // The resolver is cleared so the reader does not fetch external resources
                    // referenced by the document.
                    XmlReader reader = new XmlTextReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) { XmlResolver = null };

                    XmlSerializer serializer = new XmlSerializer(config.GetType());
                    config = (SystemConfig)serializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch (Exception exc)
            {
                // The suffix check limits recovery to one backup attempt: SystemConfig.xml failing
                // tries SystemConfig.xml.bak, and if that fails too the name ends with "bak" and
                // recursion stops, leaving the earlier configuration in place.
                if (!filename.ToLower().EndsWith("bak"))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to load config, attempt to load backup.", exc);
                    LoadConfig(filename + ".bak");
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to load backup config, starting with blank configuration.", exc);
                }
            }
        }

        public static void GetRegistrySettings()
        {
            // A missing key leaves every flag unchanged.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\renteTraLPR\\" + ApplicationName + "\\"))
            {
                if (key != null)
                {
                    // Only integer values count; 1 turns the flag on, any other integer turns it
                    // off, and values of other types are ignored.
                    if (key.GetValue("DebugMode") != null && key.GetValue("DebugMode").GetType() == typeof(int))
                    {
                        InDebugMode = ((int)key.GetValue("DebugMode")) == 1;
                    }

                    if (key.GetValue("MobileMode") != null && key.GetValue("MobileMode").GetType() == typeof(int))
                    {
                        MobileMode = ((int)key.GetValue("MobileMode")) == 1;
                    }
                }
            }
        }

        private static void GlobalLogger_NewLoggerEvent(LogLevelEnum level, string message, string details, Exception excp)
        {
            // An out-of-memory exception passed to the logger shuts the form down; other logged
            // exceptions are ignored here.
            if (excp != null && excp.GetType() == typeof(OutOfMemoryException))
            {
                MainForm.Shutdown();
            }
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Application Exiting");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "************************************************");
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "Unhandled Exception", (e.ExceptionObject as Exception));
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "************************************************");

            // The exception is logged before the process ends, because Exit skips any further
            // handling; the exit code is 0 even on failure.
            Environment.Exit(0);
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "************************************************");
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "Unhandled Thread Exception", e.Exception);
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "************************************************");

            // Exceptions on the UI thread end the process the same way, after being logged.
            Environment.Exit(0);
        }

        private static void Application_ThreadExit(object sender, EventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.CRITICAL, "Thread Exit");
        }
        #endregion
    }
}
