/*
 * The data server program. It loads DataServerConfig.xml from the application data folder
 * (<ApplicationData>/RenteTraLPR, created with the defaults on the first run), logs to DataServer.log
 * beside it through GlobalErrorHandler, checks the licence in the background, starts
 * DataServerClass and runs until it is stopped (Ctrl+C, SIGTERM, or a remote "shutdown" command).
 *
 *   DataServer.exe [--config <file>] [--log <file>] [--dbadmin <user> <password>] [--debug]
 *
 * --dbadmin names a database administrator account that creates the database (schema, the
 * application's database user and the default users) when it does not exist yet.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.DataServer;
using LPRCommon.Licensing;
using LPRCommon.Utility.ErrorHandler;

namespace DataServer
{
    static class Program
    {
        static readonly ManualResetEvent StopRequested = new ManualResetEvent(false);

        static int Main(string[] args)
        {
            string applicationName = LicenceServerClass.LicenceEntry.DATASERVER_APPLICATION;
            string applicationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RenteTraLPR");
            string configFile = Path.Combine(applicationFolder, "DataServerConfig.xml");
            string logFile = Path.Combine(applicationFolder, "DataServer.log");
            string dbAdminUser = null, dbAdminPassword = null;
            bool debug = false;

            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i].ToLower())
                {
                    case "--config": configFile = args[++i]; break;
                    case "--log": logFile = args[++i]; break;
                    case "--dbadmin": dbAdminUser = args[++i]; dbAdminPassword = args[++i]; break;
                    case "--debug": debug = true; break;
                    default:
                        Console.Error.WriteLine("Usage: DataServer.exe [--config <file>] [--log <file>] [--dbadmin <user> <password>] [--debug]");
                        return 2;
                }
            }

            Directory.CreateDirectory(applicationFolder);
            GlobalErrorHandler.FileName = logFile;
            if (debug)
                GlobalErrorHandler.Level = LogLevelEnum.Debug;
            GlobalErrorHandler.WriteBreakLineToLogFile();
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, applicationName + " version " + version + " starting.");
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "Unhandled exception.", e.ExceptionObject as Exception);

            DataServerClass server = null;
            int exitCode = 0;
            try
            {
                bool newConfig = !File.Exists(configFile);
                DataServerConfig config = DataServerClass.LoadConfig(configFile);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Configuration: " + configFile);

                LicenceManagerClass licenceManager = new LicenceManagerClass(applicationName,
                    version.Major + "." + version.Minor + "." + version.Build,
                    @"SOFTWARE\renteTraLPR\" + applicationName + @"\", LicenceServerClass.LicenceEntry.ValidApplicationEnum.DataServer);
                licenceManager.BackgroundCheckLicensing();

                server = new DataServerClass(config, licenceManager, configFile);
                server.DatabaseAdministratorUsername = dbAdminUser;
                server.DatabaseAdministratorPassword = dbAdminPassword;
                if (newConfig)
                    server.SaveConfig();
                server.ShutdownRequested += (s, e) => StopRequested.Set();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; StopRequested.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { StopRequested.Set(); };

                if (!server.Start())
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The data server started with errors, see above.");
                Console.WriteLine(applicationName + " running on port " + config.ListenPort + ", licensed: " + licenceManager.IsLicensed + ". Press Ctrl+C to stop.");

                // Runs until stopped; the licence is checked again every hour (the manager checks the server every 12 hours).
                while (!StopRequested.WaitOne(TimeSpan.FromHours(1)))
                    licenceManager.CheckLicensing(true);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Fatal, "The data server failed: " + ex.Message, ex);
                Console.Error.WriteLine(ex);
                exitCode = 1;
            }
            finally
            {
                if (server != null)
                    server.Stop();
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, applicationName + " stopped.");
            }
            // Ends the threads that parts of the server may leave behind.
            Environment.Exit(exitCode);
            return exitCode;
        }
    }
}
