/*
 * Starts the client by setting up crash logging, preparing the per-user data folder, loading
 * settings, running the main form and then saving settings before waiting on tracked background
 * threads. Settings live in the static config field: LoadConfig replaces it wholesale, other code
 * edits it in place, and SaveConfig writes it back. Loading tries the encrypted file, then a plain
 * XML file of the same base name, then the .bak copy that SaveConfig leaves behind. If none of
 * these can be read, the default config built in Main is kept.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LPRCommon;
using LPRCommon.Database;
using LPRCommon.Security;
using LPRCommon.UI.ClientForms;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

using Formatting = System.Xml.Formatting;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;
using XmlTextWriter = System.Xml.XmlTextWriter;
using XmlReader = System.Xml.XmlReader;
using XmlTextReader = System.Xml.XmlTextReader;
using LPRCommon.Config;


namespace DataServerClient
{
    /// <summary>
    /// Holds the application-wide state that forms read directly; PopupNotificationForm, for
    /// example, reads CurrentUser, Config and MainForm from here.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main form, our actual program.
        /// </summary>
        public static ApplicationForm MainForm;

        /// <summary>
        /// Our config property, this way we can check if the Config has been set yet.
        /// </summary>
        private static ClientConfig config;
        /// <summary>
        /// Only LoadConfig swaps the instance, so callers change settings through its properties
        /// and rely on SaveConfig to persist them.
        /// </summary>
        public static ClientConfig Config
        {
            get { return config; }
        }
        /// <summary>
        /// Must be set before any PopupNotificationForm is built, because its constructor calls
        /// GetPermission on it.
        /// </summary>
        public static UserDetails CurrentUser;

        public static DataServerFeaturesClass DataServerFeatures;

        /// <summary>
        /// The name of the config file.
        /// </summary>
        static private string ConfigFile;


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version appVersion = Assembly.GetEntryAssembly().GetName().Version;

            // Hooked before anything else so that failures during folder setup or config loading
            // are still logged.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.ApplicationExit += Application_ApplicationExit;

            // A default instance is needed before LoadConfig, which builds its serializer from
            // config.GetType() and keeps this instance when no file exists or both file and backup
            // fail.
            config = new ClientConfig();

            // Set the Branding for the ApplicationConfig
            ApplicationConfig.GlobalApplicationConfig.ApplicationBranding = ApplicationConfig.ApplicationBrandingEnum.Default;

            // Create the program data directory or load our config from it.
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenteTraLPR";
            ConfigFile = dir + "\\ClientConfig.ecfg";

            // Update the directory from VTrackLPR to RenteTraLPR
            if (!Directory.Exists(dir) && Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VTrackLPR"))
            {
                // Runs only when the new folder is absent and the old one exists, so it happens
                // once; the moved folder keeps its config and log files.
                Directory.Move(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VTrackLPR", dir);
            }

            // Ensures the folder exists so the log and the config save have somewhere to write.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // Setup Logging
            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.FileName = dir + "\\DataServerClient.log";
            // Marks the start of this run in the log; Main writes another break line when it ends.
            GlobalErrorHandler.WriteBreakLineToLogFile();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Logger Started.", null);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Version: " + appVersion.ToString(), null);

            
            // Check installed .NET version
            try
            {
                if (SystemQueryTools.GetDotNetVersion() < 4.72)
                {
                    MessageBox.Show("This application requires .Net Frameword 4.7.2 or later be installed.");
                    // Returning here skips LoadConfig and SaveConfig, so any existing settings file is
                    // left untouched.
                    return;
                }
            }
            catch (Exception ex)
            {
                // No .NET registry keys to read (as under Mono): log it and start anyway.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to check the .NET version: " + ex.Message, ex);
            }

            System.Net.ServicePointManager.Expect100Continue = true;
            // Applies process-wide, so every later web connection made by the client uses TLS 1.2.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            LoadConfig(ConfigFile);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            MainForm = new ApplicationForm();
            // Run blocks until the main form closes, so settings changed during the session are
            // saved only after a normal close.
            Application.Run(MainForm);

            SaveConfig(ConfigFile);

            try
            {
                // ThreadListClone returns a snapshot, which is why the loop re-reads it after
                // every wait or abort; the loop ends only when a fresh snapshot is empty, after an
                // initial three-second grace period.
                var threads = TrackedThread.ThreadListClone;
                if (threads.Count > 0)
                {
                    Thread.Sleep(3000);

                    while (threads.Count > 0)
                    {
                        // Let the user know that the UI thread has been closed but there are inprocess running.
                        if (MessageBox.Show("Some process are not complete, do you want to force the application to close?", "Force Close Data Server Client", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // On Yes, every thread in the snapshot is aborted and the list
                            // re-read; on No, Main waits five seconds and asks again while threads
                            // remain.
                            foreach (TrackedThread t in threads)
                            {
                                if (t != null)
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Killing Thread: " + t.FullName, null);
                                    t.Abort();
                                }
                            }
                            threads = TrackedThread.ThreadListClone;
                        }
                        else
                        {
                            Thread.Sleep(5000);
                            threads = TrackedThread.ThreadListClone;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Main still reaches the closing break line after logging this.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error killing threads: " + ex.Message, ex);
            }

            GlobalErrorHandler.WriteBreakLineToLogFile();
        }

        /// <summary>
        /// On any exception, calls itself once with ".bak" appended; the case-insensitive "bak"
        /// check stops a second retry. Example: ClientConfig.ecfg fails, so ClientConfig.ecfg.bak
        /// is tried, and if that also fails config stays as it was, since it is assigned only after
        /// Deserialize returns.
        /// </summary>
        static public void LoadConfig(string filename)
        {
            try
            {
                // Load the config from the file.
                string xmlConfigFilename = filename.Substring(0, filename.Length - 5) + ".xml";
                // The plain-XML name drops the last five characters, so ClientConfig.ecfg becomes
                // ClientConfig.xml.
                if (File.Exists(filename))
                {
                    FileStream fileStream = new FileStream(filename, FileMode.Open);

                    // Decrypt the config file
                    byte[] encyBytes = new byte[fileStream.Length];
                    fileStream.Read(encyBytes, 0, encyBytes.Length);
                    // The file holds the encrypted text as UTF-16 bytes, matching what SaveConfig
                    // writes; the decrypted string is the XML the serializer reads.
                    string encryptedText = System.Text.Encoding.Unicode.GetString(encyBytes);
                    XmlReader xmlReader = new XmlTextReader(new StringReader(StringEncryptionClass.DefaultEncryptor.Decrypt(encryptedText)));

                    XmlSerializer xmlSerializer = new XmlSerializer(config.GetType());
                    config = (ClientConfig)xmlSerializer.Deserialize(xmlReader);

                    xmlReader.Close();

                    fileStream.Close();
                }
                else if (File.Exists(xmlConfigFilename))
                {
                    // Used only when the encrypted file is missing; the next SaveConfig creates
                    // the encrypted file, so after that this plain file is no longer read.
                    FileStream fileStream = new FileStream(xmlConfigFilename, FileMode.Open);
                    XmlReader xmlReader = new XmlTextReader(fileStream);
                    XmlSerializer xmlSerializer = new XmlSerializer(config.GetType());
                    config = (ClientConfig)xmlSerializer.Deserialize(xmlReader);
                    xmlReader.Close();
                    fileStream.Close();
                }
            }
            catch (System.Exception ex)
            {
                // if the file open fails try opening the backup file if it exists.
                if (!filename.ToLower().EndsWith("bak"))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to load config, attempt to load backup.", ex);
                    LoadConfig(filename + ".bak");
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to load backup config, starting with blank configuration.", ex);
                }
            }
        }

        /// <summary>
        /// With no argument it writes to the path Main set. It first copies the existing file to
        /// .bak, overwriting any older backup, so LoadConfig has something to fall back on if this
        /// write is damaged.
        /// </summary>
        static public void SaveConfig(string filename = null)
        {
            if (filename == null) { filename = ConfigFile; }

            // Create a backup of our config file, just in case.
            if (File.Exists(filename))
            {
                // On the very first save there is no file yet, so no backup is made.
                File.Copy(filename, filename + ".bak", true);
            }

            using (StringWriter stringWriter = new StringWriter())
            {
                // Save to memory.
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter))
                {
                    xmlTextWriter.Formatting = Formatting.Indented;
                    XmlSerializer xmlSerializer = new XmlSerializer(config.GetType());
                    xmlSerializer.Serialize(xmlTextWriter, config);
                    xmlTextWriter.Close();
                }

                // Serialization happens in memory before this point, so a serializer exception
                // leaves the existing file untouched; FileMode.Create truncates it only once the
                // encrypted text is ready.
                FileStream fileStream = new FileStream(filename, FileMode.Create);
                string encData = StringEncryptionClass.DefaultEncryptor.Encrypt(stringWriter.ToString());
                byte[] encBytes = System.Text.Encoding.Unicode.GetBytes(encData);
                fileStream.Write(encBytes, 0, encBytes.Length);
                fileStream.Close();
            }
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Application Exiting", null);
        }

        /// <summary>
        /// Catches exceptions from any thread that nothing else handled; it logs them and ends the
        /// process with exit code 0.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "************************************************", null);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unhandled Exception", e.ExceptionObject as Exception);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "************************************************", null);

            Environment.Exit(0);
        }
        /// <summary>
        /// Catches exceptions raised in the UI thread's message loop; it logs them the same way and
        /// ends the process.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "************************************************", null);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unhandled Thread Exception", e.Exception);
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "************************************************", null);

            Environment.Exit(0);
        }
    }
}
