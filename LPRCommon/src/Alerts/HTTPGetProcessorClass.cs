/*
 * Sends a detection to each configured URL by HTTP GET on a background thread. The constructor
 * stores ObjectCopier.Clone results of the detection, the vehicle and the configuration. Start
 * launches a TrackedThread that walks the URL list in order: for each entry it waits that entry's
 * delay, fills the URL template and issues the request, and logs any failure.
 */
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System;
using System.Net.Http;
using System.Threading;

namespace LPRCommon.Alerts
{
    public class HTTPGetProcessorClass : BaseNotificationClass
    {
        protected HttpGetNotificationConfig Config;

        public HTTPGetProcessorClass(
          DetectionResult dr,
          VehicleOfInterest vi,
          HttpGetNotificationConfig conf)
        {
            Result = ObjectCopier.Clone<DetectionResult>(dr);
            VOI = ObjectCopier.Clone<VehicleOfInterest>(vi);
            Config = ObjectCopier.Clone<HttpGetNotificationConfig>(conf);
        }

        protected string ValidPostString(string input)
        {
            if (input == null)
                return "";
            return input;
        }

        public void Start()
        {
            new TrackedThread(new ThreadStart(() => this.WorkerProcessAlerts()))
            {
                Name = "HTTP Get Processor"
            }.Start();
        }

        protected void WorkerProcessAlerts()
        {
            foreach (HttpGetNotificationConfig.URLParameters url in Config.URLs)
            {
                // Delays add up because the URLs are handled one after another. With delays of 2
                // and 3 seconds, the second request goes out about 5 seconds after Start, plus
                // however long the first request took.
                Thread.Sleep(url.DelayInSeconds * 1000);

                SubstituteTemplateBaseClass fields = new SubstituteTemplateBaseClass();
                // Placeholders in each URL are filled from the stored Result and VOI, and an empty
                // or null VOI is left to the substitution class.
                string urlString = fields.ReplaceFields(url.URL, Result, VOI);
                HttpClient client = new HttpClient();
                // A failing URL is logged and the loop moves on to the next entry. A non-success
                // status is logged without its code.
                try
                {
                    var resultData = client.GetAsync(urlString);
                    resultData.Wait();

                    if (!resultData.Result.IsSuccessStatusCode)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error doing HTTP request.");
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                }
            }
        }
    }
}
