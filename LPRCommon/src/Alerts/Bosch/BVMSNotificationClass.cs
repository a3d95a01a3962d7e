/*
 * Sends a rule's text for one detection to a BVMS POS bridge through the bridge manager. The port
 * and the text are filled with the detection fields; the port may be a number (1-16) or one of the
 * bridge's port names. Work runs on a background thread; failures are logged.
 */
using System;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Alerts.Bosch
{
    public class BVMSNotificationClass : BaseNotificationClass
    {
        protected BRDBridgeClientManagementClass BridgeManager;
        protected BVMSNotificationConfig Config;

        public BVMSNotificationClass(BRDBridgeClientManagementClass bridgemanager, DetectionResult dr, VehicleOfInterest vi, BVMSNotificationConfig conf)
        {
            BridgeManager = bridgemanager;
            Result = ObjectCopier.Clone(dr);
            VOI = ObjectCopier.Clone(vi);
            Config = ObjectCopier.Clone(conf);
        }

        public void Start()
        {
            new TrackedThread(new ThreadStart(() => WorkerProcessAlerts())) { Name = "BVMS Notification" }.Start();
        }

        private void WorkerProcessAlerts()
        {
            try
            {
                BoschPOSBridgeConfig bridge = BridgeManager.GetBridgeConfig(Config.BVMSBridgeGUID);
                if (bridge == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "BVMS notification: the bridge " + Config.BVMSBridgeGUID + " is not configured.");
                    return;
                }
                string portText = ReplaceFields(Config.Port ?? "").Trim();
                int port;
                if (!int.TryParse(portText, out port))
                    port = bridge.Names.FindIndex(n => string.Equals(n, portText, StringComparison.OrdinalIgnoreCase)) + 1;
                if (port < 1)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "BVMS notification: unknown port '" + portText + "'.");
                    return;
                }
                BridgeManager.SendText(Config.BVMSBridgeGUID, port, ReplaceFields(Config.Text ?? ""));
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "BVMS notification error: " + ex.Message, ex);
            }
        }
    }
}
