/*
 * The request runner of ZonkeUnicodePlateCheckerAlertClass: each request goes through a new
 * RestClient on BaseAddress (built by the constructor from the rule's server, port and SSL
 * setting). RestSharp reports transport failures in the response rather than throwing.
 */
using RestSharp;

namespace LPRCommon.Alerts.Unicode
{
    public partial class ZonkeUnicodePlateCheckerAlertClass
    {
        protected IRestResponse Execute(RestRequest request)
        {
            var client = new RestClient(BaseAddress);
            client.Timeout = 30000;
            return client.Execute(request);
        }
    }
}
