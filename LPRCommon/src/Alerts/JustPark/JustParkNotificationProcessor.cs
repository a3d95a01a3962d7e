/*
 * Asks a parking server over HTTP whether to act on a detection, and if the reply says yes, fires
 * each configured camera trigger in turn. Start hands the work to a worker thread.
 * WorkerProcessAlerts builds the query URL from Config and calls TriggerCamera. TriggerCamera
 * reads each trigger's Parameters after ReplaceFields and either drives a device alarm output
 * ("hik" prefix) or sends a plain GET ("http" prefix). The constructor must fill Result, VOI and
 * Config before Start, because the worker reads them, and failures are logged through
 * GlobalErrorHandler rather than thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System.Net.Http;

namespace LPRCommon.Alerts.JustPark
{
    public class JustParkNotificationProcessor : BaseNotificationClass
    {
        /// <summary>
        /// Holds the server, port and path for the query, plus the list of camera triggers with
        /// their delays and parameter strings.
        /// </summary>
        protected Config.JustParkNotificationConfig Config;

        public JustParkNotificationProcessor(DetectionResult dr, VehicleOfInterest vi, Config.JustParkNotificationConfig conf)
        {
            Result = ObjectCopier.Clone(dr);
            VOI = ObjectCopier.Clone(vi);
            Config = ObjectCopier.Clone(conf);
        }

        /// <summary>
        /// All network work happens inside the named TrackedThread, not in Start itself.
        /// </summary>
        public void Start()
        {
            var t = new TrackedThread(new System.Threading.ThreadStart(() => { WorkerProcessAlerts(null); }));
            t.Name = "Just Park Notification";
            t.Start();
        }

        /// <summary>
        /// Runs the triggers strictly in list order on the worker thread, and each Sleep adds to
        /// the ones before it. So delays of 2 and 3 seconds fire the first trigger after 2 s and
        /// the second about 5 s after the start, plus request time.
        /// </summary>
        private void TriggerCamera()
        {
            //construct URL
            foreach (var jp in Config.JP_CameraTriggers)
            {
                //wait since last arm
                System.Threading.Thread.Sleep(jp.DelayInSeconds * 1000);

                var url = ReplaceFields(jp.Parameters);
                // The prefix is compared in lower case, so "HIK" and "Http" also match; a string
                // starting with neither is skipped without a log entry.
                if ((url.ToLower()).StartsWith("hik"))
                {
                    //parse params
                    var split = url.Split(':');
                    // Exactly seven colon-separated fields are required: prefix, address, port,
                    // user name, password, alarm number and action. A port, alarm or action that
                    // is not an integer makes int.Parse throw, which ends the loop, and the
                    // exception is logged by WorkerProcessAlerts.
                    if (split.Length == 7)
                    {
                        var deviceAddress = split[1];
                        var devicePort = int.Parse(split[2]);
                        var deviceUserName = split[3];
                        var devicePassword = split[4];
                        var alarmNum = int.Parse(split[5]);
                        var action = int.Parse(split[6]);

                        HikVisionSupport.HikVisionDevice device = new HikVisionSupport.HikVisionDevice();
                        device.ErrorEvent += Device_ErrorEvent;
                        if (device.Connect(deviceAddress, devicePort, deviceUserName, devicePassword))
                        {
                            // Action 1 switches the output on; any other number switches it off.
                            if (!device.TriggerEvent(alarmNum, (action == 1) ? true : false))
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to trigger alarm output on address:" + deviceAddress);
                            else
                            {
                                var status = (action == 1) ? "ON" : "OFF";
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Alarm output on address " + deviceAddress + " was set to " + status);
                            }
                        }
                        else
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to device on address:" + deviceAddress);

                        // Disconnect and handler removal run whether or not Connect succeeded, so
                        // the subscription made above doesn't outlive this trigger.
                        device.Disconnect();
                        device.ErrorEvent -= Device_ErrorEvent;
                        device = null;
                    }
                    else
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Wrong number of parameters for a HikVision Alarm");
                }
                else if ((url.ToLower()).StartsWith("http"))
                {
                    HttpClient cameraClient = new HttpClient();
                    try
                    {
                        // Only the status code is checked and the body is ignored. Exceptions are
                        // caught per trigger, so one failing URL doesn't stop the later ones.
                        Task<HttpResponseMessage> getCamUrl = cameraClient.GetAsync(url);
                        getCamUrl.Wait();

                        if (!getCamUrl.Result.IsSuccessStatusCode)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error connecting to camera trigger");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Turns device error events into error log entries, passing description as the extra
        /// argument.
        /// </summary>
        private void Device_ErrorEvent(HikVisionSupport.ErrorLevel Level, string errmsg, string description)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HikVision Device Error:" + errmsg, null, description);
        }

        private void WorkerProcessAlerts(object obj)
        {
            //Build URL

            var url = "http://" + Config.JP_Server;
            if (Config.JP_Port != 80 && Config.JP_Port != 0)
                url = url + ":" + Config.JP_Port.ToString();
            url += ReplaceFields(Config.JP_Path);

            HttpClient client = new HttpClient();
            try
            {
                Task<HttpResponseMessage> getTask = client.GetAsync(url);
                getTask.Wait();
                HttpResponseMessage response = getTask.Result;

                // Result blocks until the body is read. Any body containing "true" in any letter
                // case counts as yes, while a failed status or any other body triggers nothing and
                // logs nothing.
                Task<string> contentTask = response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    if ((contentTask.Result.ToLower()).Contains("true"))
                    {
                        TriggerCamera();
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
            }
        }
    }
}
