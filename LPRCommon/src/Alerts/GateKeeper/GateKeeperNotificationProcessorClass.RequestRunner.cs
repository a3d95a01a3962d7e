/*
 * The request runner of GateKeeperNotificationProcessorClass: the request goes to the rule's
 * server and port (https unless Server already names a scheme). RestSharp reports transport
 * failures in the response rather than throwing.
 */
using System;
using RestSharp;

namespace LPRCommon.Alerts.GateKeeper
{
    public partial class GateKeeperNotificationProcessorClass
    {
        protected IRestResponse Execute(RestRequest request)
        {
            string server = (Config.Server ?? "").Trim().TrimEnd('/');
            if (!server.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !server.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                server = "https://" + server;
            UriBuilder baseUrl = new UriBuilder(server);
            if (Config.Port != 0)
                baseUrl.Port = Config.Port;
            var client = new RestClient(baseUrl.Uri);
            client.Timeout = 30000;
            return client.Execute(request);
        }
    }
}
