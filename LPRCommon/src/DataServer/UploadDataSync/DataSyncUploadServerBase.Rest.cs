/*
 * The REST part shared by the HTTP upload targets (ITS, RedDot, vehicle recognition): each request goes
 * through a new RestClient whose base URL is the target's address (RestBaseAddress). A request whose
 * Resource is an absolute URL goes to that URL; one whose Resource is a path is sent relative to the base
 * address. RestSharp reports transport failures in the response (ResponseStatus) instead of throwing.
 */
using System;
using RestSharp;

namespace LPRCommon.DataServer.UploadDataSync
{
    public abstract partial class DataSyncUploadServerBase
    {
        /// <summary>
        /// Milliseconds allowed for one request.
        /// </summary>
        protected int RestTimeout = 10000;

        /// <summary>
        /// Base URL of the target; null (or an address that is not a valid absolute URL) sends requests to
        /// their Resource as given.
        /// </summary>
        protected virtual string RestBaseAddress
        {
            get { return null; }
        }

        protected IRestResponse Execute(RestRequest request)
        {
            RestClient client = new RestClient();
            Uri baseUri;
            if (RestBaseAddress != null && Uri.TryCreate(RestBaseAddress, UriKind.Absolute, out baseUri))
            {
                client.BaseUrl = baseUri;
            }
            client.Timeout = RestTimeout;
            client.ReadWriteTimeout = RestTimeout;
            IRestResponse response = client.Execute(request);
            if (response.ResponseStatus == ResponseStatus.Completed)
            {
                LastCommunicationTime = DateTime.Now;
            }
            return response;
        }
    }
}
