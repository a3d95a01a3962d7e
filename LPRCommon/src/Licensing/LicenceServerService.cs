/*
 * Hosts the licence server inside a Windows service: OnStart builds and starts it with the admin
 * credentials, and OnStop shuts it down and logs the stop.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace LPRCommon.Licensing
{
    public class LicenceServerService : ServiceBase
    {
        /// <summary>
        /// Copied into the server only in OnStart, so set both before the service starts.
        /// </summary>
        public string AdminUser { get; set; }
        public string AdminPassword { get; set; }

        protected LicenceServerClass LicenceServer;

        private IContainer components;

        public LicenceServerService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            LicenceServer = new LicenceServerClass();
            LicenceServer.AdminUser = AdminUser;
            LicenceServer.AdminPassword = AdminPassword;
            LicenceServer.Start();
        }

        protected override void OnStop()
        {
            // Relies on OnStart having assigned LicenceServer.
            LicenceServer.Shutdown();
            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LPRCommon.Utility.ErrorHandler.LogLevelEnum.Info, "Service stopped");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name the service runs under.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }
    }
}
