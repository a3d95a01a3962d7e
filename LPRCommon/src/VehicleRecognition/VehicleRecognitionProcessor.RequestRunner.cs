/*
 * The request runner of VehicleRecognitionProcessor: the token, upload and result requests carry
 * absolute URLs in their Resource, so they run through a RestClient without a base address.
 */
using RestSharp;

namespace LPRCommon.VehicleRecognition
{
    public partial class VehicleRecognitionProcessor
    {
        protected IRestResponse Execute(RestRequest request)
        {
            var client = new RestClient();
            client.Timeout = 60000;
            return client.Execute(request);
        }
    }
}
