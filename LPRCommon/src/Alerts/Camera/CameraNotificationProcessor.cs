/*
 * Fires the camera triggers of a rule for one detection on a background thread. Each trigger
 * waits its delay (delays add up, since triggers run one after another), fills its Parameters
 * with the detection fields and then either sets a device alarm output
 * ("hik:address:port:user:password:alarm:action", action 1 = on) or sends an HTTP GET to the
 * resulting URL ("http..."). Failures are logged and the next trigger still runs.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Alerts.Camera
{
    public class CameraNotificationProcessor : BaseNotificationClass
    {
        protected CameraNotificationConfig Config;

        public CameraNotificationProcessor(DetectionResult dr, VehicleOfInterest vi, CameraNotificationConfig conf)
        {
            Result = ObjectCopier.Clone(dr);
            VOI = ObjectCopier.Clone(vi);
            Config = ObjectCopier.Clone(conf);
        }

        public void Start()
        {
            var t = new TrackedThread(new ThreadStart(() => { WorkerProcessAlerts(); }));
            t.Name = "Camera Notification";
            t.Start();
        }

        private void WorkerProcessAlerts()
        {
            foreach (CameraNotificationConfig.CameraTrigger trigger in Config.CameraTriggers)
            {
                try
                {
                    Thread.Sleep(trigger.DelayInSeconds * 1000);

                    string parameters = ReplaceFields(trigger.Parameters);
                    if (parameters.ToLower().StartsWith("hik"))
                        TriggerHikVisionAlarm(parameters);
                    else if (parameters.ToLower().StartsWith("http"))
                        TriggerURL(parameters);
                    else
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unknown camera trigger: " + parameters);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Camera trigger error: " + ex.Message, ex);
                }
            }
        }

        private void TriggerURL(string url)
        {
            using (HttpClient client = new HttpClient())
            {
                Task<HttpResponseMessage> response = client.GetAsync(url);
                response.Wait();
                if (!response.Result.IsSuccessStatusCode)
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error triggering camera: " + url + " answered " + (int)response.Result.StatusCode);
            }
        }

        private void TriggerHikVisionAlarm(string parameters)
        {
            string[] split = parameters.Split(':');
            if (split.Length != 7)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Wrong number of parameters for a HikVision Alarm");
                return;
            }
            string address = split[1];
            int port = int.Parse(split[2]);
            int alarm = int.Parse(split[5]);
            bool on = int.Parse(split[6]) == 1;

            HikVisionSupport.HikVisionDevice device = new HikVisionSupport.HikVisionDevice();
            device.ErrorEvent += Device_ErrorEvent;
            if (device.Connect(address, port, split[3], split[4]))
            {
                if (!device.TriggerEvent(alarm, on))
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to trigger alarm output on address:" + address);
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Alarm output on address " + address + " was set to " + (on ? "ON" : "OFF"));
            }
            else
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to device on address:" + address);
            device.Disconnect();
            device.ErrorEvent -= Device_ErrorEvent;
        }

        private void Device_ErrorEvent(HikVisionSupport.ErrorLevel Level, string errmsg, string description)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HikVision Device Error:" + errmsg, null, description);
        }
    }
}
