/*
 * Talks to the ObvoBex REST server: Connect logs in and stores the returned session details,
 * after which every request carries that session's GUID in a SessionGUID header. GetObject and
 * PostObject build a RestSharp request, add that header and any caller pairs as HTTP headers, and
 * send it through a new RestClient each time, so no cookies or connection state link calls and the
 * session rests on the header alone. Transport failures are rethrown as exceptions; the public
 * query methods turn any non-200 status or empty body into null, and Connect turns every failure
 * into false. Queries made before Connect succeeds go out without a SessionGUID header.
 */
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ObvoBex.WebClient.Connection
{
    /// <summary>
    /// Defines a object for connecting to an ObvoBex server.
    /// </summary>
    public class ObvoBexRESTConnectionClass
    {
        /// <summary>
        /// Defines the URL that is used to connect to the server - this defaults to localhost on port 7200.
        /// </summary>
        public String URL { get; set; }

        /// <summary>
        /// Defines whether this object is connected or not.
        /// </summary>
        public Boolean IsConnected { get; set; }

        /// <summary>
        /// Defines the session details that are used to communicate with the server.
        /// </summary>
        protected WSSessionDetails SessionDetails;

        /// <summary>
        /// Default constructor that creates the object with the default URL i.e. http://127.0.0.1:7200
        /// </summary>
        public ObvoBexRESTConnectionClass()
        {
            IsConnected = false;
            // Each request parses URL afresh, so it can be changed between calls; a value that is
            // not an absolute URI makes new Uri throw UriFormatException at request time, not
            // here.
            URL = "http://127.0.0.1:7200";
        }

        /// <summary>
        /// Performs a REST based GET request and returns the IRestResponse object from RestSharp.
        /// </summary>
        /// <param name="path">Defines the path of the request, for example /v1/search</param>
        /// <param name="parameters">Defines the name/value pairs that are sent as HTTP headers.</param>
        /// <returns>The response from RestSharp.</returns>
        protected IRestResponse GetObject(String path, List<System.Collections.Generic.KeyValuePair<String, String>> parameters = null)
        {
            // Criteria travel as HTTP headers rather than query string parameters, so the server
            // reads them from headers; SessionGUID is added first whenever a session exists.
            RestRequest request;
            IRestResponse result;
            RestClient client;

            request = new RestRequest();
            request.Resource = path;
            request.Method = RestSharp.Method.GET;
            if (this.SessionDetails != null)
                request.AddHeader("SessionGUID", this.SessionDetails.SessionGUID);
            if (parameters != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<String, String> kvp in parameters)
                {
                    request.AddHeader(kvp.Key, kvp.Value);
                }
            }

            client = new RestClient();
            // 180000 milliseconds gives three minutes for reading or writing before the transfer
            // fails.
            client.ReadWriteTimeout = 180000;
            client.BaseUrl = new Uri(this.URL);
            result = client.Execute(request);
            // RestSharp does not throw on network failure but records the exception on the
            // response; rethrowing it makes such failures reach callers as exceptions, while HTTP
            // error statuses still return normally for callers to check.
            if (result.ErrorException != null)
            {
                throw result.ErrorException;
            }
            return result;
        }

        /// <summary>
        /// Performs a HTTP/POST request and returns the IRestResponse from RestSharp.
        /// </summary>
        /// <param name="path">Defines the path of the request, for example /v1/search</param>
        /// <param name="obj">Defines a generic object that should be sent to the server as a JSON object body.</param>
        /// <param name="parameters">Defines the name/value pairs that are sent as HTTP headers.</param>
        /// <returns>The response from RestSharp.</returns>
        protected IRestResponse PostObject(String path, Object obj, List<System.Collections.Generic.KeyValuePair<String, String>> parameters = null)
        {
            RestRequest request;
            IRestResponse result;
            RestClient client;

            request = new RestRequest();
            request.Resource = path;
            request.Method = Method.POST;
            // The object is serialized into a JSON body; Connect and Disconnect pass null here and
            // put their data, if any, in headers.
            request.AddJsonBody(obj);
            request.RequestFormat = DataFormat.Json;
            if (this.SessionDetails != null)
                request.AddHeader("SessionGUID", this.SessionDetails.SessionGUID);
            if (parameters != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<String, String> kvp in parameters)
                {
                    request.AddHeader(kvp.Key, kvp.Value);
                }
            }

            client = new RestClient();
            client.ReadWriteTimeout = 180000;
            client.BaseUrl = new Uri(this.URL);
            result = client.Execute(request);
            if (result.ErrorException != null)
            {
                throw result.ErrorException;
            }
            return result;
        }

        /// <summary>
        /// Default wrapper to execute the request within restsharp.
        /// </summary>
        /// <param name="request">Defines the request to execute.</param>
        /// <returns>The response from RestSharp.</returns>
        protected IRestResponse Execute(RestRequest request)
        {
            RestClient client;
            IRestResponse result;

            // Same client setup, timeout and error rethrow as GetObject, for a request the caller
            // has already built; no SessionGUID header is added here, so the caller must attach
            // it.
            client = new RestClient();
            client.ReadWriteTimeout = 180000;
            client.BaseUrl = new Uri(this.URL);
            result = client.Execute(request);
            if (result.ErrorException != null)
            {
                throw result.ErrorException;
            }
            return result;
        }

        /// <summary>
        /// Attempts to Connect to the specified ObvoBex server via the URL indicated in the URL parameter. The returns is a JSON object with the following format, ErrorCode and the SessionGUID. Note the SessionGUID needs to be attached to all subsequent HTTP REST request via an HTTP header.
        /// </summary>
        /// <param name="username">Defines the username that is to be used to access the server. The user must exist on the server otherwise the connection will fail.</param>
        /// <param name="password">Defines the password that is to be used to access the server. The user must exist on the server otherwise the connection will fail.</param>
        /// <returns>True is returned if the connection was successful in which case the SessionGUID has been stored internally.</returns>
        public Boolean Connect(String username, String password)
        {
            try
            {
                IRestResponse response;
                List<KeyValuePair<string, string>> parameters;

                // Username and password go out as HTTP headers on a POST to the login path, with
                // null passed as the body object.
                parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("Username", username));
                parameters.Add(new KeyValuePair<string, string>("Password", password));
                response = PostObject("/v1/session/login", null, parameters);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Only a 200 reply with a non-empty body counts as success; the body is parsed
                    // as WSSessionDetails, whose SessionGUID every later request sends.
                    if (response.Content.Length > 0)
                    {
                        SessionDetails = JsonConvert.DeserializeObject<ObvoBex.WebClient.Types.WSSessionDetails>(response.Content);
                        IsConnected = true;
                        return true; 
                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached on any non-200 status, empty body, bad URL, network failure or unparsable
            // JSON, since the catch swallows every exception; SessionDetails keeps its previous
            // value in those cases.
            return false;
        }

        /// <summary>
        /// Disconnects from the ObvoBex and destroys the session on the server.
        /// </summary>
        /// <returns>Always returns True.</returns>
        public Boolean Disconnect()
        {
            // Sends the current SessionGUID header so the server can end that session; the
            // response is ignored, but a transport failure still throws from PostObject.
            PostObject("/v1/session/logout", null);
            IsConnected = false;

            return true;
        }

        /// <summary>
        /// Search for detection events on the ObvoBex server for the indicated numberplate over the indicated time period.
        /// </summary>
        /// <param name="numberplate">Defines the numberplate to search for.</param>
        /// <param name="start">Defines the start of the time period.</param>
        /// <param name="endtime">Defines the end of the time period.</param>
        /// <param name="exactsearch">Defines whether the numberplate must match exactly.</param>
        /// <returns>The search result, or null if nothing was returned.</returns>
        public WSVehicleSearchResult SearchForVehicle(String numberplate, DateTime start, DateTime endtime, Boolean exactsearch = false)
        {
            WSVehicleSearchResult returnobj;

            returnobj = null;

            List<KeyValuePair<string, string>> parameters;

            // Times are formatted with a 24-hour clock and no time zone or fraction of a second,
            // so 1:05:09 pm is sent as 13:05:09 whatever the DateTime Kind; ExactSearch goes as
            // True or False.
            parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("NumberPlate", numberplate));
            parameters.Add(new KeyValuePair<string, string>("StartTime", start.ToString("yyyy-MM-dd HH:mm:ss")));
            parameters.Add(new KeyValuePair<string, string>("EndTime", endtime.ToString("yyyy-MM-dd HH:mm:ss")));
            parameters.Add(new KeyValuePair<string, string>("ExactSearch", exactsearch.ToString()));

            IRestResponse response = GetObject("/v1/search", parameters);
            // A non-200 status or empty body leaves null; a transport failure throws instead,
            // because GetObject rethrows it.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (response.Content.Length > 0)
                {
                    returnobj = JsonConvert.DeserializeObject<WSVehicleSearchResult>(response.Content);
                }
            }
            return returnobj;
        }

        /// <summary>
        /// Gets the detection image that's associated with the WSVehicleSearchResult.
        /// </summary>
        /// <param name="SiteGUID">Defines the GUID that was sent with the WSVehicleSearchResult object.</param>
        /// <param name="DetectionID">Defines the ID that is within the WSVehicleSearchResult.</param>
        /// <returns>The detection image, or null if nothing was returned.</returns>
        public WSVehicleDetectionImage GetDetectionImage(String SiteGUID, Int64 DetectionID)
        {
            WSVehicleDetectionImage retobj;

            retobj = null;

            // DetectionID and SiteGUID are sent twice, inside the JSON body as a
            // WSVehicleDetectionImage and as headers, with the ID written as decimal text.
            WSVehicleDetectionImage inobj = new WSVehicleDetectionImage();
            inobj.DetectionID = DetectionID;
            inobj.SiteGUID = SiteGUID;
            List<KeyValuePair<string, string>> parameters;

            parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("DetectionID", DetectionID.ToString()));
            parameters.Add(new KeyValuePair<string, string>("SiteGUID", SiteGUID));

            IRestResponse response = PostObject("/v1/detectionimage/get", inobj, parameters);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (response.Content.Length > 0)
                {
                    retobj = JsonConvert.DeserializeObject<WSVehicleDetectionImage>(response.Content);
                }
            }
            return retobj;
        }

        /// <summary>
        /// Gets the list of detection sites (cameras) on the server.
        /// </summary>
        /// <returns>The site list, or null if nothing was returned.</returns>
        public WSSiteListResult GetSiteList()
        {
            WSSiteListResult obj = null;

            // No criteria are sent; only the SessionGUID header, when a session exists, goes with
            // the GET.
            IRestResponse response = GetObject("/v1/sitelist", null);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (response.Content.Length > 0)
                {
                    obj = JsonConvert.DeserializeObject<WSSiteListResult>(response.Content);
                }
            }
            return obj;
        }
    }
}
