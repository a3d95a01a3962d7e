/*
 * Sends synchronous HTTP POST requests to a data server and turns the replies into user details,
 * autocomplete suggestions, vehicle-of-interest lists or search results. Each method builds a
 * multipart form carrying a username and password. It then adds a fixed path to a URL made from
 * the configured server and port, blocks until the reply arrives, and reads the body either as XML
 * or through CompressedResultsHelperClass. The methods keep no state between calls. All but
 * GetUserDetails take a UserDetails object whose Username and Password are resent with every
 * request. Failures reach the caller as the nested DataServerQueryException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using LPRCommon.Communication;
using LPRCommon.Utility.ErrorHandler;
using System.IO;
using LPRCommon.Database;
using LPRCommon.Config;

namespace LPRCommon.Networking {
	public class DataServerQueryClass {
		/// <summary>
		///  This function queries the server to determine the details of the logged on user.
		/// </summary>
		/// <param name="conf"></param>
		/// <param name="username"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public static UserDetails GetUserDetails(DataServerConnectionConfig conf,string username,string password) {
			// Each value goes into the form as its own named string part.
			MultipartFormDataContent formData=new MultipartFormDataContent();
			// Add all the form values.
			formData.Add(new StringContent(username),"Username");
			formData.Add(new StringContent(password),"Password");

			string url="http://"+conf.Server;
			if((conf.Port!=80)&&(conf.Port!=0)) {
				url+=":"+conf.Port.ToString();
			}
			url+="/client/getuserdetails";

			// Stays null, and is returned as null, when the server answers with any status other
			// than OK, Unauthorized or ServiceUnavailable.
			UserDetails details=null;

			HttpClient client=new HttpClient(new HttpClientHandler());
			try {
				// Handle Response From Web Site.
				HttpRequestMessage message=new HttpRequestMessage(HttpMethod.Post,url);
				// Turning off Expect: 100-continue makes the client send the form body straight
				// away instead of first waiting for an interim reply from the server.
				message.Headers.ExpectContinue=false;
				message.Content=formData;

				// The asynchronous calls are blocked on with Wait, so this method runs
				// synchronously on the caller's thread until both the reply and its body have
				// arrived.
				var response=client.SendAsync(message);
				response.Wait();
				var output=response.Result.Content.ReadAsStreamAsync();
				output.Wait();
				if(response.Result.StatusCode==HttpStatusCode.OK) {
					// Generate the user details from the output.
					details=new UserDetails();
					// DTD processing is prohibited, so a reply that carries a DTD makes the reader
					// throw instead of processing it.
					XmlReader reader=new XmlTextReader(output.Result) { DtdProcessing=DtdProcessing.Prohibit };
					// The serializer is built from the runtime type of a fresh UserDetails, and
					// Deserialize returns a new object that replaces that placeholder.
					XmlSerializer ser=new XmlSerializer(details.GetType());
					details=(UserDetails)ser.Deserialize(reader);
					reader.Close();
				} else if(response.Result.StatusCode==HttpStatusCode.Unauthorized) {
					// This throw, like the one below, happens inside the try, so the catch hands
					// it to the caller as UNKNOWN_EXCEPTION with this exception as InnerException,
					// which is where the specific message can be found.
					throw new DataServerQueryException(DataServerQueryException.ErrorCode.USERNAME_PASSWORD_INCORRECT);
				} else if(response.Result.StatusCode==HttpStatusCode.ServiceUnavailable) {
					throw new DataServerQueryException(DataServerQueryException.ErrorCode.DATASERVER_NOT_LICENSED);
				}

			} catch (Exception ex) {
				// A failed request surfaces from Wait as an AggregateException, and it ends up
				// here as the inner exception just like XML errors do.
				throw new DataServerQueryException(DataServerQueryException.ErrorCode.UNKNOWN_EXCEPTION,ex);
			}
			return details;
		}

		public static DBAutocompleteSuggestions RetrieveAutocompleteSuggestions(DataServerConnectionConfig conf,UserDetails user) {
			// Returned as null when the status is anything other than OK, because only OK bodies
			// are read.
			DBAutocompleteSuggestions ret=null;

			// The credentials are read from user before the try, so a null user throws here and
			// that exception is not wrapped in DataServerQueryException.
			MultipartFormDataContent formData=new MultipartFormDataContent();
			// Add all the form values.
			formData.Add(new StringContent(user.Username),"Username");
			formData.Add(new StringContent(user.Password),"Password");

			string url="http://"+conf.Server;
			if((conf.Port!=80)&&(conf.Port!=0)) {
				url+=":"+conf.Port.ToString();
			}
			url+="/client/getautocomplete";

			HttpClient client=new HttpClient(new HttpClientHandler());
			try {
				// Handle Response From Web Site.
				HttpRequestMessage message=new HttpRequestMessage(HttpMethod.Post,url);
				message.Headers.ExpectContinue=false;
				message.Content=formData;

				var response=client.SendAsync(message);
				response.Wait();
				// Unlike GetUserDetails, the body is read only after the status is known to be OK.
				if(response.Result.StatusCode==HttpStatusCode.OK) {
					var output=response.Result.Content.ReadAsStreamAsync();
					output.Wait();
					// Generate the autocomplete from the output.
					XmlReader reader=new XmlTextReader(output.Result) { DtdProcessing=DtdProcessing.Prohibit };
					XmlSerializer ser=new XmlSerializer(typeof(DBAutocompleteSuggestions));
					ret=(DBAutocompleteSuggestions)ser.Deserialize(reader);
					reader.Close();
				}
			} catch (Exception ex) {
				throw new DataServerQueryException(DataServerQueryException.ErrorCode.UNKNOWN_EXCEPTION,ex);
			}

			return ret;
		}

		/// <summary>
		/// Sends one vehicle of interest as an XML attachment together with a Delete part set to
		/// yes or no. It returns true or throws, and never returns false.
		/// </summary>
		public static bool UpdateVOI(DataServerConnectionConfig conf,UserDetails user,LPRCommon.Alerts.VehicleOfInterest voi,bool delete=false) {
			bool ret=false;

			MultipartFormDataContent formData=new MultipartFormDataContent();
			// Add all the form values.
			formData.Add(new StringContent(user.Username),"Username");
			formData.Add(new StringContent(user.Password),"Password");
			// The list name is fixed here, so this method always targets locallist, whereas
			// RetrieveVOI takes the list name as a parameter.
			formData.Add(new StringContent("locallist"),"ListName");
			if(delete) {
				formData.Add(new StringContent("yes"),"Delete");
			} else {
				formData.Add(new StringContent("no"),"Delete");
			}

			// The object is serialized to UTF-16 XML in memory, and those bytes are then attached
			// as a file part named voi with the file name voi.xml.
			MemoryStream vois=new MemoryStream();
			XmlTextWriter writer=new XmlTextWriter(vois,System.Text.Encoding.Unicode);
			writer.Formatting=Formatting.Indented;
			// Using the runtime type lets a subclass of VehicleOfInterest serialize with its own
			// members included.
			XmlSerializer ser=new XmlSerializer(voi.GetType());
			ser.Serialize(writer,voi);

			ByteArrayContent voiData=new ByteArrayContent(vois.GetBuffer());
			voiData.Headers.ContentType=new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
			voiData.Headers.ContentDisposition=new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
			voiData.Headers.ContentDisposition.Name="voi";
			voiData.Headers.ContentDisposition.FileName="voi.xml";

			formData.Add(voiData);

			string url="http://"+conf.Server;
			if((conf.Port!=80)&&(conf.Port!=0)) {
				url+=":"+conf.Port.ToString();
			}
			url+="/client/updatevoi";

			// This method uses plain PostAsync, so the Expect header is left at the HttpClient
			// default, unlike the methods that set ExpectContinue.
			HttpClient client=new HttpClient();
			try {
				// Handle Response From Web Site.
				var response=client.PostAsync(url,formData);
				response.Wait();

				var results=response.Result;
				var result=results.Content.ReadAsStreamAsync();
				result.Wait();

				// Determine if update worked based on http status code.
				if(response.Result.IsSuccessStatusCode)  {
					ret=true;
					// Only on success is the caller's voi changed: its Version goes up by one, so
					// 3 becomes 4. A failed request leaves Version unchanged.
					voi.Version+=1;
				} else {
					// Any non-success status, including 401 and 403, gives this code.
					throw new DataServerQueryException(DataServerQueryException.ErrorCode.UNABLE_TO_UPDATE_VOI);
				}
			} catch (Exception ex) {
				throw new DataServerQueryException(DataServerQueryException.ErrorCode.UNKNOWN_EXCEPTION,ex);
			}

			return ret;
		}

		public static List<LPRCommon.Alerts.VehicleOfInterest> RetrieveVOI(DataServerConnectionConfig conf,UserDetails user,string ListName,string Levels="") {
			// Starts as an empty list, so a reply with a status other than OK or Forbidden returns
			// an empty list rather than null.
			List<LPRCommon.Alerts.VehicleOfInterest> ret=new List<LPRCommon.Alerts.VehicleOfInterest>();

			MultipartFormDataContent formData=new MultipartFormDataContent();
			// The same compression name is sent to the server and passed to the decoder below, so
			// both uses must be changed together.
			string compressionType="binary-gzip";
			// Add all the form values.
			formData.Add(new StringContent(user.Username),"Username");
			formData.Add(new StringContent(user.Password),"Password");
			formData.Add(new StringContent(ListName),"ListName");
			formData.Add(new StringContent(compressionType),"Compression");

			string url="http://"+conf.Server;
			if((conf.Port!=80)&&(conf.Port!=0)) {
				url+=":"+conf.Port.ToString();
			}
			url+="/client/getvoilist";

			HttpClient client=new HttpClient();
			try {
				// Handle Response From Web Site.
				var response=client.PostAsync(url,formData);
				response.Wait();

				var results=response.Result;
				var result=results.Content.ReadAsStreamAsync();
				result.Wait();
				// The body stream is fetched before the status check, but it is decoded only for
				// an OK reply.
				Stream istrm=result.Result;

				// Determine if retrieval worked based on http status code.
				if(response.Result.StatusCode==HttpStatusCode.OK) {
					ret=CompressedResultsHelperClass.GetServerResponse<List<LPRCommon.Alerts.VehicleOfInterest>>(istrm,compressionType);
					// A null result from the decoder is reported as UNABLE_TO_RETRIEVE_VOI rather
					// than being returned.
					if(ret==null) {
						throw new DataServerQueryException(DataServerQueryException.ErrorCode.UNABLE_TO_RETRIEVE_VOI);
					}
				} else if(response.Result.StatusCode==HttpStatusCode.Forbidden) {
					throw new DataServerQueryException(DataServerQueryException.ErrorCode.NO_PERMISSION);
				}
			} catch (Exception ex) {
				throw new DataServerQueryException(DataServerQueryException.ErrorCode.UNKNOWN_EXCEPTION,ex);
			}

			return ret;
		}


		/// <summary>
		/// This function retrieves results from the database based on the incoming search parameters.
		/// </summary>
		/// <param name="conf"></param>
		/// <param name="user"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public static DBSearchResults GetSearchResults(DataServerConnectionConfig conf,UserDetails user,DBSearchQueryParameters parameters) {
			// Stays null for any status other than OK and Forbidden.
			DBSearchResults results=null;
			string compressionType="binary-gzip";

			MultipartFormDataContent formData=new MultipartFormDataContent();
			// Add all the form values.
			formData.Add(new StringContent(user.Username),"Username");
			formData.Add(new StringContent(user.Password),"Password");
			formData.Add(new StringContent(compressionType),"Compression");
			// Add the query.
			// Construct the query object as an XML then convert to a byte stream and add to form data.
			MemoryStream query=new MemoryStream();
			XmlTextWriter writer=new XmlTextWriter(query,System.Text.Encoding.Unicode);
			writer.Formatting=Formatting.Indented;
			XmlSerializer ser=new XmlSerializer(parameters.GetType());
			ser.Serialize(writer,parameters);

			ByteArrayContent queryData=new ByteArrayContent(query.GetBuffer());
			queryData.Headers.ContentType=new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
			queryData.Headers.ContentDisposition=new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
			queryData.Headers.ContentDisposition.Name="query";
			queryData.Headers.ContentDisposition.FileName="query.xml";

			formData.Add(queryData);

			string url="http://"+conf.Server;
			if((conf.Port!=80)&&(conf.Port!=0)) {
				url+=":"+conf.Port.ToString();
			}
			url+="/client/getsearchresults";

			HttpClient client=new HttpClient(new HttpClientHandler());
			// TimeSpan(0,3,0) is zero hours, three minutes and zero seconds, which is longer than
			// the 100-second HttpClient default the other methods keep. A request that runs past
			// it fails and reaches the caller as UNKNOWN_EXCEPTION.
			client.Timeout=new TimeSpan(0,3,0);
			try {
				// Handle Response From Web Site.
				HttpRequestMessage message=new HttpRequestMessage(HttpMethod.Post,url);
				message.Headers.ExpectContinue=false;
				message.Content=formData;

				var response=client.SendAsync(message);
				response.Wait();
				if(response.Result.StatusCode==HttpStatusCode.OK) {
					// The body is read through .Result and handed, with the compression name, to
					// the decoder that produces the DBSearchResults returned.
					results=CompressedResultsHelperClass.GetServerResponse<DBSearchResults>(response.Result.Content.ReadAsStreamAsync().Result,compressionType);
				} else if(response.Result.StatusCode==HttpStatusCode.Forbidden) {
					throw new DataServerQueryException(DataServerQueryException.ErrorCode.NO_PERMISSION);
				}
			} catch (Exception ex) {
				throw new DataServerQueryException(DataServerQueryException.ErrorCode.UNKNOWN_EXCEPTION,ex);
			}

			return results;
		}

		/// <summary>
		/// Carries only a message chosen from ErrorCode. The code itself is not stored, so handlers
		/// can tell cases apart only by the message text or the inner exception.
		/// </summary>
		public class DataServerQueryException:Exception {
			public enum ErrorCode {
				UNKNOWN_EXCEPTION=0,
				DATASERVER_NOT_LICENSED=1,
				USERNAME_PASSWORD_INCORRECT=2,
				NO_PERMISSION=3,
				UNABLE_TO_UPDATE_VOI=4,
				UNABLE_TO_RETRIEVE_VOI=5,
			};

			/// <summary>
			/// Maps each code to its message text. A value outside the enum, such as (ErrorCode)9,
			/// falls through to the default text.
			/// </summary>
			public static string GetMessageString(ErrorCode code) {
				switch(code) {
					case ErrorCode.UNKNOWN_EXCEPTION:return "Unknown exception.";
					case ErrorCode.DATASERVER_NOT_LICENSED:return "The Data Server is not licenced and is not accepting connections.";
					case ErrorCode.USERNAME_PASSWORD_INCORRECT:return "Username/Password are incorrect.";
					case ErrorCode.NO_PERMISSION:return "The user does not have permission for the operation.";
					case ErrorCode.UNABLE_TO_UPDATE_VOI:return "Unable to update the database.";
					case ErrorCode.UNABLE_TO_RETRIEVE_VOI:return "Unable to retrieve list of vehicles.";
					default:return "Unknown Error Code";
				}
			}

			public DataServerQueryException() : base("") {

			}

			public DataServerQueryException(ErrorCode code) : base (DataServerQueryException.GetMessageString(code)) {
			}

			/// <summary>
			/// Every catch above uses this constructor, so the underlying failure is kept as
			/// InnerException.
			/// </summary>
			public DataServerQueryException(ErrorCode code, Exception excp) : base(DataServerQueryException.GetMessageString(code),excp) {
			}
		}
	}
}
