/*
 * Main starts the server process. It first sets up logging, the Milestone SDK and the licence
 * manager, checks the .NET version and reads the command-line flags. It then either runs only the
 * watchdog form, or loads the XML configuration, reports the configured cameras and the VALMENO
 * engine's licence state to the licence manager, starts the multichannel listener and the
 * watchdog, and runs the main form. When that form closes, it saves the configuration and shuts
 * the listener down. The static fields hold this shared state: LoadConfig records the path that
 * SaveConfig falls back to, and config must already hold an instance before LoadConfig runs.
 * Restart launches a new copy with --clobber and this process id, and that new copy kills the old
 * one if it is still running after a delay.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using LPRCommon;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility;
using LPRCommon.Licensing;
using LPRCommon.UI;
using DTKANPRLib;


namespace LPRServer
{
	/// <summary>
	/// All state is static and process-wide, so every form and the watchdog reach the server,
	/// configuration and licence manager through these members.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Stays null until StartMultiChannelServer creates it; Main calls Shutdown on it only
		/// after the main form closes.
		/// </summary>
		private static MultiChannelServer     server;
		/// <summary>
		/// LoadConfig replaces this object as a whole, so values set on it before loading survive
		/// only when no file is read.
		/// </summary>
		private static SystemConfig           config;
		/// <summary>
		/// Holds the path last passed to LoadConfig, including the backup path when the recursive
		/// fallback runs; SaveConfig uses it when called without a filename.
		/// </summary>
		private static string                 ConfigurationFileName;
		/// <summary>
		/// Assigned only on the non-watchdog path; Restart calls Shutdown on it.
		/// </summary>
		private static ApplicationForm        MainForm             = null;
		static LPRServerWatchdogClass         Watchdog             = null;
		/// <summary>
		/// Created near the start of Main, before anything else uses it, and ended with EndThread
		/// on both the normal and the watchdog exit paths.
		/// </summary>
		public static LicenceManagerClass     LicenceManager;
		/// <summary>
		/// Remains null unless CreateVideoANPREngine succeeds.
		/// </summary>
		public static ANPREngine              DTKLPREngine         = null;

		public static MultiChannelServer Server
		{
		    get { return server; }
		}

		public static SystemConfig Config
		{
		    get { return config;  }
		}

		/// <summary>
		/// Set by GetRegistrySettings; when true, Main lowers the log level to Debug.
		/// </summary>
		public static bool InDebugMode
		{
		    get;
		    set;
		}

		public static bool MobileMode
		{
		    get;
		    set;
		}

		/// <summary>
		/// Must be set before the licence manager and GetRegistrySettings run, because both build
		/// their registry path from it.
		/// </summary>
		public static string ApplicationName
		{
		    get;
		    set;
		}

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            // Any exception that escapes startup or shutdown ends up in the final catch and is
            // shown in a message box with its stack trace.
            try
            {
                ApplicationName = LicenceServerClass.LicenceEntry.LPRSERVER_APPLICATION;

                // Both unhandled-exception handlers log a fatal entry and end the process with
                // exit code 0.
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

                // Recover currently executing code assembly properties
                Assembly  executingAssembly  = Assembly.GetExecutingAssembly();
                Version   executingVersion   = Assembly.GetEntryAssembly().GetName().Version;

                LicenceManager = new LicenceManagerClass(ApplicationName, executingVersion.Major.ToString() + "." + executingVersion.Minor.ToString() + "." + executingVersion.Build.ToString(), @"SOFTWARE\renteTraLPR\" + ApplicationName + @"\", LicenceServerClass.LicenceEntry.ValidApplicationEnum.LPRServer);

                ErrorModeContext.SetErrorMode(ErrorModeContext.ErrorModes.LogExceptions);

                // Get flags out of the registry
                InDebugMode = false;
                MobileMode  = false;
                // Overrides the false defaults only when the registry holds matching integer
                // values.
                GetRegistrySettings();

                string applicationfolder      = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\RenteTraLPR";
                string configurationfilename  = applicationfolder + @"\SystemConfig.xml";

                // Move an application folder left by the earlier branding
                if (Directory.Exists(applicationfolder) == false && Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VTrackLPR"))
                    Directory.Move(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VTrackLPR", applicationfolder);

                // The folder must exist before the log file, which lives inside it, is named.
                if (Directory.Exists(applicationfolder) == false)
                    Directory.CreateDirectory(applicationfolder);

                // Initialise the global error handler so we can log issues
                GlobalErrorHandler.FileName = applicationfolder + @"\LPRServer.log";
                GlobalErrorHandler.WriteBreakLineToLogFile();
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Logger Started.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Version: " + executingVersion.ToString());

                if (InDebugMode)
                {
                    GlobalErrorHandler.Level = LogLevelEnum.Debug;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Logging debug messages.");
                }

                // Let the SDK do its initialisation.
                try
                {
                    // A failure here is logged and startup carries on without the platform.
                    VideoOS.Platform.SDK.Environment.Initialize();
                    VideoOS.Platform.SDK.Media.Environment.Initialize();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Milestone Platform initialised.");
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to initialise Milestone environment.", ex);
                }
					
                // Make sure the hosting platform has the required version of the .Net framework installed & abort if it doesn't
                try
                {
                    // Startup stops if the reported version is below 4.72; if the check itself
                    // throws, the error is logged and startup continues.
                    if (SystemQueryTools.GetDotNetVersion() < 4.72)
                    {
                        MessageBox.Show("This application requires .Net Frameword 4.7.2 or later be installed.");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
                }

                // Create a default config
                config = new SystemConfig();

                // Work out what the machine name is so we can name ourselves
                string hostname = Dns.GetHostName();
                // Only takes effect when no configuration file is loaded, since LoadConfig then
                // replaces the whole object.
                config.ServerName = hostname;


                #region ProgramArgs

                // When several watchdog flags are given, the last one wins; unrecognised arguments
                // are ignored.
                bool watchdogmode = false;
                int previousprocess = -1;

                for (int c = 0; c < args.Length; c++)
                {

                    // Matching is case-insensitive.
                    switch (args[c].ToString().ToLower())
                    {
                        case "--watchdog":
                            watchdogmode = true;
                            break;

                        case "--nowatchdog":
                            watchdogmode = false;
                            break;

                        case "--watchdogpresent":
                            watchdogmode = false;
                            break;

                        case "--clobber":
                            // Consumes the next argument as a process id; if it is missing or not
                            // a number, the exception reaches the outer catch and startup ends
                            // with a message box.
                            c++;
                            previousprocess = Int32.Parse(args[c].ToString());
                            break;
                    }
                }

                #endregion

                // Set by Restart: the new instance waits up to five seconds for the old one to
                // exit, then kills it, and it does the same to every LPRSingleChannelClient
                // process.
                if (previousprocess != -1)
                {
                    ClobberPreviousProcess(previousprocess, 5);
                    foreach (Process proc in Process.GetProcessesByName("LPRSingleChannelClient"))
                        ClobberPreviousProcess(proc.Id, 5);
                }

                // Watchdog mode runs only its own form; no configuration is loaded and no server
                // is started.
                if (watchdogmode)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new WatchDogApplicationForm());
                }
                else
                {


                    //	Load whats required from the config file, we need to save all the settings down to the file
                    //	so that the configuration will be where it is expected and allow the status check to use
                    //	the loaded settings.
                    LoadConfig(configurationfilename);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Configuration loaded.");

                    // Update camera connection to licence
                    LicenceServerClass.ConnectedCameras  currentcameras = new LicenceServerClass.ConnectedCameras();

                    currentcameras.Date  = DateTime.Now.AddDays(-1);

                    // Builds two parallel lists, one entry per configured camera, with each read
                    // count starting at zero.
                    foreach (CameraConfig cam in Config.Cameras)
                    {
                        currentcameras.Cameras.Add(cam.CameraName);
                        currentcameras.CameraReads.Add(0);
                    }

                    LicenceManager.CurrentCameras  =  currentcameras;

                    // Check Engine Licence

                    DTKLPREngine = null;
                    // VALMENOLicence is set only when the engine is created and reports itself
                    // licensed; otherwise the status is left unchanged.
                    if (LPRCommon.LPR.VALMENOEngine.VALMENOEngineClass.CreateVideoANPREngine(ref DTKLPREngine) == true)
                    {
                        if (DTKLPREngine.LicenseManager.IsLicensed == true)
                        {
                            LicenceManager.CurrentStatus.VALMENOLicence = "Licenced";
                        }
                    }

                    //	Start the multi channel server up
                    try
                    {
                        if (Config.MultiChannelServer == null)
                            Config.MultiChannelServer = new MultiChannelServerConfig();

                        // Always forces port 6282, overriding any loaded value, and that port is
                        // written back when the configuration is saved.
                        Config.MultiChannelServer.Port = 6282;

                        // If the port cannot be bound, Main returns from the catch without calling
                        // LicenceManager.EndThread or starting the watchdog.
                        StartMultiChannelServer();
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                        MessageBox.Show("Unable to listen at port " + Config.MultiChannelServer.Port.ToString() + ". Is the LPRServer already running?");
                        return;
                    }

                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Multichannel server started.");

                    // Setup watch dog process
                    Watchdog = new LPRServerWatchdogClass();
                    Watchdog.FailureWaitTime = 60;
                    Watchdog.StartWatching();

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    MainForm = new ApplicationForm();

                    // Blocks until the main form closes; the teardown steps below run only after
                    // that.
                    Application.Run(MainForm);

                    Watchdog.StopWatching();

                    // Saving happens after the form closes, so settings changed while the server
                    // was running are persisted, with the previous file kept as the backup.
                    SaveConfig(configurationfilename);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Saved config file.");

                    server.Shutdown();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Server shutdown.");

                }

                // Stop the licence thread
                LicenceManager.EndThread();
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Licence manager closing.");

                GlobalErrorHandler.WriteBreakLineToLogFile();

            }

            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
        }

        
        /// <summary>
        /// The null check means repeated calls never open a second listener;
        /// Config.MultiChannelServer must be non-null before this is called.
        /// </summary>
        public static void StartMultiChannelServer()
		{
            if (server == null)
			{
                server = new MultiChannelServer(Config.MultiChannelServer.Port);
                server.StartListening();
			}
        }

        /// <summary> 
        ///     Loads the main server configuration.
        /// </summary>
        public static void LoadConfig(string filename)
        {
            // A missing file returns early and leaves the current config in place. A failed read
            // tries filename.bak exactly once, because the ".bak" ending stops further recursion.
            // For example, a bad SystemConfig.xml leads to SystemConfig.xml.bak, and if that also
            // fails, the default config is kept.
            try
            {
                ConfigurationFileName = filename;

                if (File.Exists(filename) == false)
                    return;

                // Load the configuration.
                using (XmlTextReader reader = new XmlTextReader(new FileStream(filename, FileMode.Open)))
                {
                    // Turning off the resolver stops the reader from fetching external DTDs or
                    // entities named in the file.
                    reader.XmlResolver = null;

                    // config.GetType() needs a non-null config, which is why Main creates a
                    // default instance before loading.
                    XmlSerializer serializer = new XmlSerializer(config.GetType());

                    config = (SystemConfig)serializer.Deserialize(reader);

                    reader.Close();
                }

            }
            catch (Exception ex)
            {
                if (filename.ToLower().EndsWith("bak") == false)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to load config, attempt to load backup.", ex);

                    LoadConfig(filename + ".bak");
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to load backup config, starting with blank configuration.", ex);
                }
            }
        }

        public static void SaveConfig(string filename = null)
        {
            if (filename == null)
                filename = ConfigurationFileName;

            try
            {
                // Copying the current file first means a write that fails partway still leaves the
                // last good copy for LoadConfig's fallback.
                if (File.Exists(filename) == true)
                    File.Copy(filename, filename + ".bak", true);

                // FileMode.Create truncates any existing file, and the XML is written as UTF-16.
                XmlTextWriter writer = new XmlTextWriter(new FileStream(filename, FileMode.Create), Encoding.Unicode);
                writer.Formatting = Formatting.Indented;

                XmlSerializer serializer = new XmlSerializer(config.GetType());

                serializer.Serialize(writer, config);

                writer.Close();

            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to save config.", ex);
            }
        }

        /// <summary> 
        ///     Reads the registry data for the debug mode.
        /// </summary>
        public static void GetRegistrySettings()
        {
            // Retrieve the debug mode flag from the registry
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\renteTraLPR\" + ApplicationName + @"\"))
            {
                // A missing key leaves both flags unchanged; only an Int32 value of exactly 1 sets
                // a flag true, and any other integer sets it false.
                if (key != null)
                {
                    object value = key.GetValue("DebugMode");

                    if (value != null)
                        if (value.GetType() == typeof(Int32))
                            InDebugMode = (int)value == 1;

                    value = key.GetValue("MobileMode");

                    if (value != null)
                        if (value.GetType() == typeof(Int32))
                            MobileMode = (int)value == 1;

                }
            }
        }

        // Starts a new instance of this program
        public static void Restart()
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "************************************************");
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "   Watchdog forced a restart of the server");
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "************************************************");

            // The new copy receives this process id through --clobber, so it can kill this
            // instance if Shutdown has not ended it within five seconds.
            Process CurrentProcess = System.Diagnostics.Process.GetCurrentProcess();
            int myid = CurrentProcess.Id;
            string ExecutingPath = LPRCommon.Utility.SystemTools.FindProcessClass.GetProcessExecutePathFromID(CurrentProcess.Id);


            Process.Start(new ProcessStartInfo { FileName = ExecutingPath, Arguments = " --clobber " + myid.ToString() });
            MainForm.Shutdown("Watchdog requested shutdown.");

        }

        // Kills a process (by process ID) after a delay
        #region ClobberPreviousProcess
        private static void ClobberPreviousProcess(int processid, int timeperiod = 5)
        {
            System.Diagnostics.Process existingprocess=null;
            
            try
            {
                // Throws when no process has this id; the failure is logged and existingprocess
                // stays null, so nothing is killed.
                existingprocess = System.Diagnostics.Process.GetProcessById(processid);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Get Process by ID Failed:" + ex.Message, ex);
            }

            try
            {
                if (existingprocess != null && existingprocess.HasExited==false)
                {
                    // Blocks the caller for timeperiod seconds, for example 5000 ms for the
                    // default of 5, giving the process a chance to exit on its own.
                    System.Threading.Thread.Sleep( timeperiod * 1000);
                    // Checked again after the wait so that a process that has already exited is
                    // not killed.
                    if (existingprocess.HasExited==false)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Killing previous process:" + existingprocess.Id.ToString());
                        existingprocess.Kill();
                    }
                }
            }            
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to kill previous LPR Server instance:" + ex.Message, ex);
            }

        }

        #endregion


        //---------------------------------------------------------------------------
        #region Events

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Application Exiting");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "************************************************");
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "Unhandled Exception", e.ExceptionObject as Exception);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "************************************************");
            Environment.Exit(0);
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "************************************************");
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "Unhandled Thread Exception", e.Exception);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "************************************************");
            Environment.Exit(0);
        }

        #endregion


    }
}
