/*
 * Sends one event to an alarm server for a detection. The configured message and event number are
 * filled in and checked, then passed with the sending time and the local IP address to the
 * client's SendEvent. Start runs this on a named worker thread, and every outcome, including an
 * exception, ends in a log entry.
 */
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System;
using System.Linq;

namespace LPRCommon.Alerts.IndigoVision
{
    public class IndigoVisionNotificationProcessor : BaseNotificationClass
    {
        protected Config.IndigoVisionNotificationConfig Config;

        public IndigoVisionNotificationProcessor(DetectionResult dr, VehicleOfInterest vi, Config.IndigoVisionNotificationConfig conf)
        {
            Result = ObjectCopier.Clone(dr);
            VOI = ObjectCopier.Clone(vi);
            Config = ObjectCopier.Clone(conf);
        }

        public void Start()
        {
            var t = new TrackedThread(new System.Threading.ThreadStart(() => { WorkerProcessAlerts(); }));
            t.Name = "IndigoVision Notification Thread";
            t.Start();
        }

        private void WorkerProcessAlerts()
        {
            try
            {
                var message = ReplaceFields(Config.Message);

                // The configured number is trimmed. Only when it holds both "{" and "}" is it
                // replaced by the ReplaceFields result, which is then used untrimmed.
                var eventNumberstr = Config.EventNumber.Trim();
                if (Config.EventNumber != null && Config.EventNumber.Contains('{') && Config.EventNumber.Contains('}'))
                {
                    eventNumberstr = ReplaceFields(Config.EventNumber);
                }
                int eventNo = 0;
                // A value that doesn't parse as an integer stops the send here, and the log
                // records both the configured text and the evaluated text.
                if (!int.TryParse(eventNumberstr, out eventNo))
                {
                    var errmsg = "Event Number in Config: " + Config.EventNumber + System.Environment.NewLine;
                    errmsg += "Event Number after evaluation: " + eventNumberstr;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "IndigoVision Notification: " +
                        "Unable to send notification to IndigoVision server: Invalid event number.",
                        null, errmsg);
                    return;
                }

                //create new ivision client
                IndigoVisionSupport.IndigoVisionClientClass ivClient = new IndigoVisionSupport.IndigoVisionClientClass();

                // Messages over 256 characters are cut to their first 250 plus "...", so a
                // 300-character message goes out as 253 characters. Both versions are logged as an
                // error, but sending still continues.
                if (message.Length > 256)
                {
                    var errmsg = "Original Message:" + System.Environment.NewLine + message;
                    message = message.Substring(0, 250);
                    message += "...";
                    errmsg += System.Environment.NewLine + "Truncated Message:" + System.Environment.NewLine + message;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "IndigoVision Notification: " +
                        "Message too long, message has been truncated.",
                        null, errmsg);
                }

                // DateTime.Now stamps the event with the local time of sending, not the time of
                // detection.
                if (!ivClient.SendEvent(Config.AlarmServerAddres, eventNo,
                    Config.LocalIpAddress, DateTime.Now, message))
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "IndigoVision Notification: " +
                        "Unable to send notification to IndigoVision server:" + ivClient.GetLastErrorMessage());
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "IndigoVision Notification: " +
                        "Notification successfully sent to IndigoVision server.");
                }

            }
            catch (Exception ex)
            {
                // The whole exception text goes into the message, and the exception object is
                // passed alongside it.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "IndigoVision Notification Error: " + ex.ToString(), ex);

            }
        }
    }
}
