/*
 * Serves one HTTP client request against the data server: ProcessQuery checks the licence, gives
 * the request a running number, stores it in an "ID" response cookie and dispatches on the
 * lower-cased query name to one handler method. Each handler reads a multipart form from the
 * request body, taking a username and password plus optional XML file parts, and resolves the user
 * through DataServer.Database. It then checks one permission and reads or changes the database,
 * the shared DataServerConfig lists, the template managers or the alert processor. Finally it sets
 * a status code, usually writes an XML body and closes the response. Handlers read the "ID" cookie
 * in their debug logging, so they expect ProcessQuery to have run first, and changes to
 * Notifications and RemoteSites happen under the configuration's synchronisation object.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using LPRCommon.Security;
using LPRCommon.Database;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Communication;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Alerts;
using LPRCommon.Alerts.Email;
using LPRCommon.Alerts.PhpBB;
using LPRCommon.Config;
using LPRCommon.Licensing;

namespace LPRCommon.DataServer.HTTP
{
	/// <summary>
	/// One instance wraps one HttpListenerContext, and ProcessQuery is the public entry point that
	/// picks the handler. Apart from ReturnUserDetails and VerifyNumberPlate, the handlers are
	/// protected, so outside code reaches them only through ProcessQuery or a subclass.
	/// </summary>
	public class HTTPProcessClientQuery
	{
		/// <summary>
		/// The request and response of the single call being served; every handler reads the form
		/// from its input stream and writes status and body to its response.
		/// </summary>
		private HttpListenerContext ListenerContext;
		/// <summary>
		/// Gives the handlers the database, configuration, licence manager, alert processor and
		/// template managers, and lets them save the configuration.
		/// </summary>
		private DataServerClass DataServer;

		/// <summary>
		/// Static, so the counter is shared by every instance and numbers queries across the whole
		/// process; ProcessQuery reads and increments it to build the ID that appears in logs and
		/// in the "ID" cookie.
		/// </summary>
		protected static volatile int QueryCount = 0;

		/// <summary>
		/// Only stores the two references; no request data is read until ProcessQuery is called.
		/// </summary>
		public HTTPProcessClientQuery(HttpListenerContext context, DataServerClass ds)
		{
			this.DataServer = ds;
			this.ListenerContext = context;
		}

		/// <summary>
		/// This function returns XML containing the search parameters possible for
		/// clients to search the database.
		/// </summary>
		protected void ReturnSearchParameters()
		{
			// Unlike the other handlers this one does not switch to chunked sending, and its
			// refusals carry an XML error body written by ReturnErrorMessage instead of a bare
			// status code.
			DetectionDatabase database = DataServer.Database;

			bool authenticsted = false;
			try
			{
				// For any method other than POST the flag stays false, so the code falls through
				// to Close and the client receives the listener's default status with an empty
				// body.
				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					// The parser consumes the request body; form fields end up in Parameters and
					// uploaded parts in Files, and both are looked up by name in the loops that
					// follow.
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);
					
					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					// Keys are lower-cased before matching, so "UserName" and "username" are
					// treated alike; fields the switch does not name are ignored, and fields that
					// are absent leave their variables as empty strings.
					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;

						}
					}

					// The "ID" cookie is added by ProcessQuery before dispatch; if a handler is
					// entered without it, the indexer returns null, reading Value throws, and the
					// catch block turns the request into a 500.
					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnSearchParameters:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					// A negative result means the credentials did not match; the code accepts any
					// ID of zero or above as a valid user.
					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetSearchResults))
						{
							authenticsted = false;
							// ReturnErrorMessage sets the status and writes an XMLErrorMessage
							// body, so the client gets a readable reason along with the 403.
							ReturnErrorMessage(ListenerContext, HttpStatusCode.Forbidden, "Forbidden");
						}
						else
							authenticsted = true;
					}
					else
					{
						authenticsted = false;
						// Bad credentials also answer 403 here, not 401; only the message text
						// tells a wrong login apart from a missing GetSearchResults permission.
						ReturnErrorMessage(ListenerContext, HttpStatusCode.Forbidden, "Unauthorized");
					}
				}

				if (authenticsted)
				{
					// Get search parameters from database
					DBSearchParameters parameters = database.GetSearchParameters();

					if (parameters != null)
					{
						// serialize response to xml
						WriteXMLToListenerContext(ListenerContext, HttpStatusCode.OK, parameters);
					}
					else
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}

				// Close completes the response for every non-exception path, including refusals
				// and non-POST requests.
				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ReturnSearchParameters:" + exception.Message);
				// Setting the status can itself fail once headers have gone out, so it has its own
				// try and the second failure is only logged.
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
					// This catch path also closes the response, so the client is not left waiting
					// after an error.
					ListenerContext.Response.Close();
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}

		}

		/// <summary>
		/// Needs only a valid login, with no permission check, and returns the database's
		/// autocomplete suggestions as XML, or 404 when the database returns null.
		/// </summary>
		protected void ReturnAutocompleteSuggestions()
		{
			DetectionDatabase database = DataServer.Database;

			bool authenticsted = false;
			try
			{

				// Chunked transfer lets the body be written without knowing its length first; it
				// must be set before anything is written to the output stream.
				ListenerContext.Response.SendChunked = true;


				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnAutocompleteSuggestions:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					// Any user ID of zero or above counts as authenticated for this request.
					if (DataServer.Database.GetUserID(username, password) >= 0)
						authenticsted = true;
					else
					{
						authenticsted = false;
						// Refusal here is a bare 401 with no body, unlike ReturnSearchParameters,
						// which writes an XML message.
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}
				}

				if (authenticsted)
				{

					// Get autocomplete suggestions from database
					DBAutocompleteSuggestions parameters = database.GetAutoCompleteSuggestions();

					if (parameters != null)
					{
						// serialize response to xml
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						// The object is first serialised into memory as indented UTF-16 XML and
						// then copied to the response in one pass.
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						XmlSerializer ser = new XmlSerializer(parameters.GetType());
						ser.Serialize(writer, parameters);
						// The serializer leaves the stream positioned at its end; rewinding to 0
						// is required or CopyTo would send nothing.
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
					else
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotFound;
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "GetAutocompleteSuggestions:" + exception.Message);
				try
				{
					// This catch path sets 500 but does not call Close.
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}

		}

		/// <summary>
		/// Takes an XML search query from a "query" file part, checks GetSearchResults, and streams
		/// the matching results back, compressed as the client asks.
		/// </summary>
		protected void ReturnSearchResults()
		{
			DetectionDatabase database = DataServer.Database;

			// If the form has no "query" part, this default query object is what reaches the
			// database.
			var queryParameters = new DBSearchQueryParameters();
			// Set from the ViewResidentsInSearch permission; if it stays false, residents are
			// excluded from the search further down.
			bool viewresidents = false;

			bool authenticsted = false;
			// Passed unchanged to CompressedResultsHelperClass.SendResults, which decides how the
			// value is applied; it stays "none" when the form does not send it.
			string compression = "none";
			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						// File part names are compared case-insensitively; if several parts are
						// named "query", each one is parsed in turn and the last one wins.
						if (file.Name.ToLower() == "query")
						{
							// DTD processing is prohibited and no XmlResolver is set, so the
							// reader rejects document type declarations and loads no external
							// entities or resources.
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(queryParameters.GetType());

							// A malformed document throws here, and the outer catch answers 500.
							queryParameters = (DBSearchQueryParameters)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "compression":
								compression = param.Value.Data.ToString();
								break;

						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnSearchResults:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						bool permission1 = database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetSearchResults);
						// Both permissions are looked up for any valid user, even when the first
						// one will cause a refusal.
						viewresidents = database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.ViewResidentsInSearch);

						if (!permission1)
						{
							authenticsted = false;
							// The refusal is a bare status code; the else branch further down
							// closes the response without a body.
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticsted = true;
					}
					else
					{
						authenticsted = false;
						// Wrong credentials give 401, while a valid user without permission gets
						// 403 above.
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

				}

				if (authenticsted)
				{

					if (!viewresidents)
					{
						// This overrides whatever the client put in ExcludeResidents, so a user
						// without ViewResidentsInSearch cannot turn the exclusion off.
						queryParameters.ExcludeResidents = true;
					}

					// Query the database
					if (database.GetSearchResults(queryParameters))
					{
						// Send the results back to client (the status first: it cannot change once the body is sent)
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						// GetSearchResults fills queryParameters.SearchResults, and that object is
						// what gets serialised and sent with the requested compression.
						CompressedResultsHelperClass.SendResults<DBSearchResults>(queryParameters.SearchResults, ListenerContext, compression);
					}
					else
					{
						// We could not handle the query
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
					}

					// The authenticated path finishes by flushing and closing the output stream
					// rather than calling Response.Close.
					ListenerContext.Response.OutputStream.Flush();
					ListenerContext.Response.OutputStream.Close();
				}
				else
					ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ReturnSearchResults:" + exception.Message);
				try
				{
					// The error path also closes the output stream so that the client sees the
					// response end.
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
					ListenerContext.Response.OutputStream.Flush();
					ListenerContext.Response.OutputStream.Close();
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Walks the codec list from GetImageDecoders and returns the first entry whose FormatID
		/// equals the format's Guid, or null when no entry matches; ReturnFrame uses it to get the
		/// JPEG codec for quality-controlled saving.
		/// </summary>
		private ImageCodecInfo GetEncoder(ImageFormat format)
		{

			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
			foreach (ImageCodecInfo codec in codecs)
			{
				if (codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns one JPEG image for a detection. Form fields choose the frame (the detection
		/// frame or the one before or after it), a reduced size and an optional JPEG quality.
		/// Requires GetFrameImage.
		/// </summary>
		protected void ReturnFrame()
		{
			DetectionDatabase database = DataServer.Database;
			// Starts as true, but it is only read inside the POST branch after the credential
			// checks have reassigned it, so a non-POST request never sends an image.
			bool authenticated = true;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					// These defaults apply when a field is missing: the detection frame itself,
					// full size and the default JPEG encoder settings.
					string frametype = "frame";
					string quality = "default";
					string size = "full";
					// Stays -1 when no "detectionid" field arrives; that value is passed straight
					// to GetImage.
					int detectionid = -1;

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "frametype":
								frametype = param.Value.Data.ToString();
								break;
							case "detectionid":
								// Convert.ToInt32 throws on text that is not a number, which sends
								// the request to the outer catch and a 500.
								detectionid = Convert.ToInt32(param.Value.Data.ToString());
								break;
							case "framesize":
								size = param.Value.Data.ToString();
								break;
							case "quality":
								quality = param.Value.Data.ToString();
								break;

						}
					}

					DetectionDatabase.DetectionFrameEnum framet;
					// Matching is case-insensitive, and any unrecognised value, like a missing
					// one, falls back to the detection frame.
					switch (frametype.ToLower())
					{
						case "frame":
							framet = DetectionDatabase.DetectionFrameEnum.DetectionFrame;
							break;
						case "nextframe":
							framet = DetectionDatabase.DetectionFrameEnum.NextFrame;
							break;
						case "previousframe":
							framet = DetectionDatabase.DetectionFrameEnum.PreviousFrame;
							break;

						default:
							framet = DetectionDatabase.DetectionFrameEnum.DetectionFrame;
							break;
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnFrame:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					// Credentials are checked after all fields have been parsed, so bad field
					// values fail before authentication is even tried.
					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						// If the user is valid and has permission to retrieve images
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetFrameImage))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{
						// Retrieve the image from the database
						Image image = database.GetImage(detectionid, framet);

						// A null image from the database is reported as 404.
						if (image != null)
						{
							// We have found the image, size it properly if necessary
							if (size != "full")
							{
								// Each named size divides both sides using integer division; for
								// example a 1600x1200 frame with "quarter" becomes 400x300, and a
								// width of 100 with "eighth" becomes 12.
								Size imagesize = image.Size;
								switch (size)
								{
									case "half":
										imagesize.Width /= 2;
										imagesize.Height /= 2;
										break;
									case "quarter":
										imagesize.Width /= 4;
										imagesize.Height /= 4;
										break;
									case "eighth":
										imagesize.Width /= 8;
										imagesize.Height /= 8;
										break;
									case "sixteenth":
										imagesize.Width /= 16;
										imagesize.Height /= 16;
										break;
								}
								// Any value other than "full" builds a new Bitmap, so an
								// unrecognised size string still produces a copy at the original
								// size.
								image = new Bitmap(image, imagesize);
							}

							// Send the image to the client (the status first: it cannot change once the body is sent)
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
							if (quality != "default")
							{

								// Parsed with Convert.ToInt32 and widened to long, since the
								// quality EncoderParameter takes a long; for example "75" becomes
								// 75L, and text that is not a number throws into the catch block.
								long qlevel = Convert.ToInt32(quality);
								// Jpeg image codec
								ImageCodecInfo encoder = GetEncoder(ImageFormat.Jpeg);
								// Create an Encoder object based on the GUID
								// for the Quality parameter category.
								Encoder myEncoder = Encoder.Quality;

								// Save the bitmap as a JPEG file with the quality level.
								// An EncoderParameters object has an array of EncoderParameter
								// objects. In this case, there is only one
								// EncoderParameter object in the array.
								EncoderParameters myEncoderParameters = new EncoderParameters(1);

								// A single parameter in the Quality category carries the requested
								// level to the JPEG codec found by GetEncoder.
								EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, qlevel);
								myEncoderParameters.Param[0] = myEncoderParameter;
								// The image is saved straight into the response stream; this
								// branch does not set a ContentType.
								image.Save(ListenerContext.Response.OutputStream, encoder, myEncoderParameters);
							}
							else
							{
								// With the default quality the built-in JPEG encoder is used and
								// the content type header is set before writing.
								ListenerContext.Response.ContentType = "img/jpg";
								image.Save(ListenerContext.Response.OutputStream, ImageFormat.Jpeg);
							}
						}
						else
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotFound;
					}
				}

				// Close ends the response for success, refusal, not-found and non-POST requests
				// alike.
				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ReturnSearchResults:" + exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Bulk-loads vehicles of interest from a "voilist" file part, optionally clearing a named
		/// list first, then adds or updates each entry by its GUID and refreshes the alert
		/// processor. Requires UpdateVOIList.
		/// </summary>
		protected void UpdateVOIList()
		{
			DetectionDatabase database = DataServer.Database;

			bool authenticated = true;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Without a "voilist" part the list stays empty, so an authorised call can
					// still clear a list through "deletemissing" without adding anything.
					List<VehicleOfInterest> vois = new List<VehicleOfInterest>();
					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "voilist")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(vois.GetType());

							vois = (List<VehicleOfInterest>)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					// "listname" is used only to pick the list that "deletemissing" clears; the
					// entries themselves are stored as they arrive.
					string listname = "locallist";
					// Only the exact lower-case value "yes" triggers the delete; any other value
					// keeps the existing list.
					string deletemissing = "no";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "listname":
								listname = param.Value.Data.ToString();
								break;
							case "deletemissing":
								deletemissing = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateVOIList:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{

						// 200 is set before the loop so that an empty list still reports success.
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						// Remove the voi's currently in that list
						if (deletemissing == "yes")
						{
							// The whole list is removed before any entry is written, so entries in
							// the database but not in the upload are gone afterwards.
							database.DeleteVOIList(listname);
						}

						foreach (VehicleOfInterest voi in vois)
						{
							// The GUID decides between update and insert: -1 means no stored
							// entry, so the entry is added, and any other ID means the stored
							// entry is updated in place by its GUID.
							if (database.GetVehicleOfInterestID(voi.VehicleGUID) != -1)
							{
								// Each iteration overwrites the status, so the final code reflects
								// only the last entry processed; for example a failed first entry
								// followed by a successful second one ends as 200.
								if (database.UpdateVehicleOfInterest(voi, voi.VehicleGUID))
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
								else
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.BadRequest;
							}
							else
							{
								// Add
								if (database.AddVehicleOfInterest(voi))
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
								else
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.BadRequest;
							}
						}
						// The alert processor reloads its vehicles of interest once, after the
						// whole batch, whatever the individual results were.
						DataServer.AlertProcessor.UpdateVehiclesOfInterest();
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "UpdateVOI:" + exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Adds, updates or deletes a single vehicle of interest sent as a "voi" file part. Access
		/// comes from the general UpdateVOIList permission or from a per-level permission matching
		/// the entry's level. Users holding EncryptVehiclesOfInterest are refused.
		/// </summary>
		protected void UpdateVOI()
		{
			DetectionDatabase database = DataServer.Database;

			bool authenticated = true;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// A fresh object is used when no "voi" part is sent; its DatabaseID then
					// decides between add and update below.
					VehicleOfInterest voi = new VehicleOfInterest();
					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "voi")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(voi.GetType());

							voi = (VehicleOfInterest)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					// Only the exact value "yes" deletes; anything else takes the add or update
					// path.
					string deleteVOI = "no";


					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "listname":
								param.Value.Data.ToString();
								break;
							case "delete":
								deleteVOI = param.Value.Data.ToString();
								break;
						}
					}

					int userid = -1;

					// GetUser returns null for bad credentials; userid then stays -1 and the
					// request is refused with 401.
					UserDetails user = DataServer.Database.GetUser(username, password);
					if(user!=null)
					userid = user.ID;

					if (userid >= 0)
					{
						// Holding EncryptVehiclesOfInterest blocks all changes through this call
						// with a 403, even when the user also has update permissions.
						if (user.GetPermission(DetectionDatabase.PermissionEnum.EncryptVehiclesOfInterest))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
						{
                            // With the general permission no level checks are needed; only when it
                            // is missing does the code fall back to the per-level permissions.
                            bool permission = database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList);

                            //If we have permission to add this VOI, then great, otherwise we need to check individual permissions matching the VOI list entry VehicleConfidentialityLevel
                            if (!permission)
                            {
                                // Each line grants access only if the entry is at that level and
                                // the user has the matching permission; for example an entry where
                                // IsLevel(3) is true needs UpdateVOIList_L3, and holding only
                                // UpdateVOIList_L2 leaves permission false and gives 403.
                                permission |= voi.IsLevel(0) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L0);
                                permission |= voi.IsLevel(1) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L1);
                                permission |= voi.IsLevel(2) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L2);
                                permission |= voi.IsLevel(3) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L3);
                                permission |= voi.IsLevel(4) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L4);
                                permission |= voi.IsLevel(5) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L5);
                                permission |= voi.IsLevel(6) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L6);
                                permission |= voi.IsLevel(7) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L7);
                                permission |= voi.IsLevel(8) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L8);
                                permission |= voi.IsLevel(9) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L9);
                                permission |= voi.IsLevel(10) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_L10);
                                // Level 49 stands for residents, the same number GetVOIList uses
                                // for the "residents" flag; levels 11 to 15 are not checked here,
                                // so entries at those levels need the general permission.
                                permission |= voi.IsLevel(49) && database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateVOIList_Resident);

                                // When a level permission matched, authenticated keeps its initial
                                // true value and the update goes ahead.
                                if (!permission)
                                {
                                    authenticated = false;
                                    ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                                }
                            }
                            else
                            {
                                authenticated = true;
                            }
                        }

                        // Logged only for valid users and after the permission decision; user is
                        // non-null here, so its stored Username is used rather than the submitted
                        // one.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateVOI:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + user.Username);
                    }
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                        // The submitted username is appended to the log line so that failed logins
                        // can be traced.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateVOI:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: Invalid username/password supplied." + username);
                    }


                    if (authenticated)
					{
						// Set first so that the branches below only have to replace it on failure
						// or with a repeat 200.
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

						// The capture fields are always taken from the authenticated account,
						// replacing whatever the uploaded XML contained.
						voi.CapturedBy = user.Username;
						voi.CapturedByID = user.ID;

						if (deleteVOI == "yes")
						{
							// The alert processor is refreshed only when the delete succeeds; a
							// failed delete reports 400 and leaves the processor as it was.
							if (database.DeleteVehicleOfInterest(voi))
							{
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
								DataServer.AlertProcessor.UpdateVehiclesOfInterest();
							}
							else
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.BadRequest;
						}
						else
						{
							// A DatabaseID of 0 marks a new entry to add; any other value is the
							// stored row to update.
							if (voi.DatabaseID == 0)
							{
								// Add
								if (database.AddVehicleOfInterest(voi))
								{
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
									DataServer.AlertProcessor.UpdateVehiclesOfInterest();
								}
								else
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.BadRequest;
							}
							else
							{
								// This is an update
								if (database.UpdateVehicleOfInterest(voi, voi.DatabaseID))
								{
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
									// Each successful change refreshes the alert processor right
									// away, so new or changed entries are matched against later
									// detections.
									DataServer.AlertProcessor.UpdateVehiclesOfInterest();
								}
								else
									ListenerContext.Response.StatusCode = (int)HttpStatusCode.BadRequest;
							}
						}
					}
					else
					{
						// On every refused path this replaces the 401 or 403 set above, so the
						// client sees 500 for a refused request.
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
					}
				}
				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "UpdateVOI:" + exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back status code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Returns the vehicles of interest in a named list, filtered by confidentiality level. The
		/// client may ask for specific levels, and the user's permissions narrow those further.
		/// Plates are encrypted for users holding EncryptVehiclesOfInterest.
		/// </summary>
		protected void GetVOIList()
		{
			DetectionDatabase database = DataServer.Database;
			UserDetails user = null;
			// Set when the client asks for no levels at all; a true value makes the filter below
			// keep every entry.
			bool admin = false;
			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string listname = "locallist";
					string compression = "none";

					// Flags for levels 0 to 15 plus residents start true and are only narrowed by
					// the level requests and permission checks further down.
					bool level0 = true;
					bool level1 = true;
					bool level2 = true;
					bool level3 = true;
					bool level4 = true;
					bool level5 = true;
					bool level6 = true;
					bool level7 = true;
					bool level8 = true;
					bool level9 = true;
					bool level10 = true;
					bool level11 = true;
					bool level12 = true;
					bool level13 = true;
					bool level14 = true;
					bool level15 = true;
					bool residents = true;

					// Collects the levels the client asked for as numbers, with residents recorded
					// as 49 so that it matches voi.IsLevel(49).
					List<int> levels = new List<int>();

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "listname":
								listname = param.Value.Data.ToString();
								break;
							case "compression":
								compression = param.Value.Data.ToString();
								break;
							// The value is lower-cased before comparing, so "True" and "TRUE" both
							// add the level; any other value, or a missing field, leaves the level
							// out.
							case "level0":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(0);
								}
								break;
							case "level1":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(1);
								}
								break;
							case "level2":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(2);
								}
								break;
							case "level3":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(3);
								}
								break;
							case "level4":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(4);
								}
								break;
							case "level5":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(5);
								}
								break;
							case "level6":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(6);
								}
								break;
							case "level7":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(7);
								}
								break;
							case "level8":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(8);
								}
								break;
							case "level9":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(9);
								}
								break;
							case "level10":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(10);
								}
								break;
							case "level11":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(11);
								}
								break;
							case "level12":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(12);
								}
								break;
							case "level13":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(13);
								}
								break;
							case "level14":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(14);
								}
								break;
							case "level15":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(15);
								}
								break;
							case "residents":
								if (param.Value.Data.ToString().ToLower() == "true")
								{
									levels.Add(49);
								}
								break;




						}
					}

					// No requested levels means the request is treated as one for all levels, and
					// admin is set.
					if (levels.Count == 0)
					{
						level0 = level1 = level2 = level3 = level4 = level5 = level6 = level7 = level8 = level9 = level10 = level11 = level12 = level13 = level14 = level15 = residents = true;
						admin = true;
					}
					else
					{
						admin = false;
						// When any level was requested, every flag is first cleared and only the
						// requested ones are set again; for example level2=true plus
						// residents=true leaves just level2 and residents on.
						level0 = level1 = level2 = level3 = level4 = level5 = level6 = level7 = level8 = level9 = level10 = level11 = level12 = level13 = level14 = level15 = residents = false;

						foreach (int lvl in levels)
						{
							switch (lvl)
							{
								case 0:
									level0 = true;
									break;
								case 1:
									level1 = true;
									break;
								case 2:
									level2 = true;
									break;
								case 3:
									level3 = true;
									break;
								case 4:
									level4 = true;
									break;
								case 5:
									level5 = true;
									break;
								case 6:
									level6 = true;
									break;
								case 7:
									level7 = true;
									break;
								case 8:
									level8 = true;
									break;
								case 9:
									level9 = true;
									break;
								case 10:
									level10 = true;
									break;
								case 11:
									level11 = true;
									break;
								case 12:
									level12 = true;
									break;
								case 13:
									level13 = true;
									break;
								case 14:
									level14 = true;
									break;
								case 15:
									level15 = true;
									break;
								case 49:
									residents = true;
									break;
							}
						}
					}

					bool authenticated = false;
					// GetUser returns null for bad credentials, which leads to the 401 branch
					// below.
					user = database.GetUser(username, password);

					// The true default is never read, because the value is only used after
					// authentication, which requires a user, and at that point it has been
					// replaced.
					bool level0_data = true;

					if (user != null)
					{
						// The same permission that blocks UpdateVOI decides here whether the
						// returned plates are encrypted.
						level0_data = user.GetPermission(DetectionDatabase.PermissionEnum.EncryptVehiclesOfInterest);

						// A user with the general GetVOIList permission keeps every requested
						// level; otherwise each flag is ANDed with its per-level permission, so a
						// level survives only if it was both requested and permitted.
						if (!user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList))
						{
							level0 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L0);
							level1 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L1);
							level2 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L2);
							level3 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L3);
							level4 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L4);
							level5 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L5);
							level6 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L6);
							level7 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L7);
							level8 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L8);
							level9 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L9);
							level10 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L10);
							level11 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L11);
							level12 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L12);
							level13 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L13);
							level14 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L14);
							level15 &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L15);
							residents &= user.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_Resident);

							// At least one surviving level is enough to proceed; for example
							// requesting level2 and residents with only GetVOIList_L2 leaves
							// level2 true and allows the request.
							if (level0 || level1 || level2 || level3 || level4 || level5 || level6 || level7 || level8 || level9 ||
									level10 || level11 || level12 || level13 || level14 || level15 || residents)
								authenticated = true;
							else
							{
								authenticated = false;
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
							}
						}
						else
							authenticated = true;

						// Logged for every valid user, whether or not the level checks refused the
						// request.
						GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetVOIList:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
						// Failed logins are logged at debug level with the submitted username
						// appended.
						GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetVOIList:" + ListenerContext.Response.Cookies["ID"].Value + ": Invalid username/password supplied." + username);
					}

					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

						// The list is fetched for the named list and this user; the level
						// filtering happens afterwards, in memory.
						List<VehicleOfInterest> vois = database.GetVehiclesOfInterest(listname, user, false);
						// If the user's number plates are to be encrypted, encrypt them.
						if (level0_data)
						{
							foreach (VehicleOfInterest voi in vois)
							{
								// Each returned entry's plate is replaced with the output of
								// VehicleOfInterest.EncryptePlate before filtering and sending.
								voi.NumberPlate = VehicleOfInterest.EncryptePlate(voi.NumberPlate);
							}
						}

						List<VehicleOfInterest> filteredVOIs = new List<VehicleOfInterest>();
						foreach (VehicleOfInterest voi in vois)
						{
							// An entry is kept if admin is set or if it sits at a level whose flag
							// is still true; admin is not changed by the permission checks, so a
							// request with no level flags that passes returns every entry in the
							// list.
							if (admin || (voi.IsLevel(0) && level0) || (voi.IsLevel(1) && level1) || (voi.IsLevel(2) && level2) || (voi.IsLevel(3) && level3) ||
								(voi.IsLevel(4) && level4) || (voi.IsLevel(5) && level5) || (voi.IsLevel(6) && level6) || (voi.IsLevel(7) && level7) ||
								(voi.IsLevel(8) && level8) || (voi.IsLevel(9) && level9) || (voi.IsLevel(10) && level10) || (voi.IsLevel(11) && level11) ||
								(voi.IsLevel(12) && level12) || (voi.IsLevel(13) && level13) || (voi.IsLevel(14) && level14) || (voi.IsLevel(15) && level15) ||
								(voi.IsLevel(49) && residents)
								) // resident
							{
								filteredVOIs.Add(voi);
							}
						}

						// The filtered list is serialised and sent using the client's compression
						// choice, which defaults to "none".
						CompressedResultsHelperClass.SendResults<List<VehicleOfInterest>>(filteredVOIs, ListenerContext, compression);
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "GetVOIList:" + exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Sends the configured notification list as XML to users holding GetNotificationList whose
		/// client version is not older than the server's assembly version. Older or missing
		/// versions get 426 with an XML message.
		/// </summary>
		protected void GetNotificationList()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string clientVersion = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "clientversion":
								clientVersion = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetNotificationList:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!DataServer.Database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetNotificationList))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
						{
							//Check client version
							int currentVersion = 0;
							int appVersion = 0;

							int clientVersionLength = clientVersion.Length;
							// Both version strings are split on dots; the comparison below runs
							// only when each one has exactly four parts.
							string[] IDS = clientVersion.Split(new char[] { '.' });
							string[] IDA = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Split(new char[] { '.' });
							// If either side does not have four parts, both numbers stay 0, so any
							// non-empty client version passes; for example "2.5" is accepted.
							if (IDA.Length == 4 && IDS.Length == 4)
							{
								currentVersion = int.Parse(IDA[0]) * 1000 * 1000 + int.Parse(IDA[1]) * 1000 + int.Parse(IDA[2]);
								// int.Parse throws on a part that is not a number, which ends in
								// the outer catch with a 500.
								appVersion = int.Parse(IDS[0]) * 1000 * 1000 + int.Parse(IDS[1]) * 1000 + int.Parse(IDS[2]);

							}
							// An empty version string always forces an upgrade; otherwise only a
							// client strictly older than the server is refused, so equal versions
							// pass.
							if (clientVersion.Length == 0 || (currentVersion > appVersion))
							{
								// The XML error body is written here with status 426.
								ReturnErrorMessage(ListenerContext, HttpStatusCode.UpgradeRequired, "Upgrade of client required.");
								authenticated = false;
							}
							else
								authenticated = true;
						}
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}


					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

						// serialize response to xml
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						// config.Notifications is serialised directly, without taking the
						// configuration's synchronisation object.
						XmlSerializer ser = new XmlSerializer(config.Notifications.GetType());
						ser.Serialize(writer, config.Notifications);
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Adds, replaces or deletes one notification in the data server configuration, matched by
		/// GuidID. It then re-sorts the list, renumbers priorities and saves the configuration.
		/// Requires UpdateNotification.
		/// </summary>
		protected void UpdateNotification()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string delete = "no";
					string type = "";

					// The form fields are read before the file parts because "type" picks the
					// serializer used for the "notification" part.
					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "delete":
								delete = param.Value.Data.ToString();
								break;
							case "type":
								type = param.Value.Data.ToString();
								break;
						}
					}

					// This base object is what gets stored when no "notification" part arrives or
					// when "type" matches none of the names below.
					NotificationConfig notification = new NotificationConfig();
					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "notification")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

							// "type" must equal the full type name exactly, case included; the
							// serializer is built for that concrete type and the result is stored
							// through the base NotificationConfig.
							if (type == "LPRCommon.Config.EmailNotificationConfig")
							{
								EmailNotificationConfig enc = new EmailNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (NotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.HttpPostNotificationConfig")
							{
								HttpPostNotificationConfig enc = new HttpPostNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (NotificationConfig)ser.Deserialize(reader);

								reader.Close();
								// HTTP POST notifications are stored inactive whatever the
								// uploaded XML says, so they must be switched on separately; the
								// HTTP GET branch below does the same.
								notification.Active = false;
							}
							else if (type == "LPRCommon.Config.HttpGetNotificationConfig")
							{
								HttpGetNotificationConfig enc = new HttpGetNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (NotificationConfig)ser.Deserialize(reader);

								reader.Close();
								notification.Active = false;
							}
							else if (type == "LPRCommon.Config.DataServerNotificationConfig")
							{
								DataServerNotificationConfig enc = new DataServerNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (NotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.PopupNotificationConfig")
							{
								PopupNotificationConfig enc = new PopupNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (NotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.NuuoNotificationConfig")
							{
								NuuoNotificationConfig enc = new NuuoNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (NotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.BulkSMSNotificationConfig")
							{
								BulkSMSNotificationConfig enc = new BulkSMSNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (BulkSMSNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.ClickatellSMSNotificationConfig")
							{
								ClickatellSMSNotificationConfig enc = new ClickatellSMSNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (ClickatellSMSNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.JustParkNotificationConfig")
							{
								JustParkNotificationConfig enc = new JustParkNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (JustParkNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.CameraNotificationConfig")
							{
								CameraNotificationConfig enc = new CameraNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (CameraNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.BVMSNotificationConfig")
							{
								BVMSNotificationConfig enc = new BVMSNotificationConfig();

								XmlSerializer ser = new XmlSerializer(enc.GetType());

								notification = (BVMSNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.ZonkeUnicodeNotificationConfig")
							{
								ZonkeUnicodeNotificationConfig enc = new ZonkeUnicodeNotificationConfig();
								
								XmlSerializer ser = new XmlSerializer((enc).GetType());

								notification = (ZonkeUnicodeNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.SeldelorHttpNotificationConfig")
							{
								SeldelorHttpNotificationConfig enc = new SeldelorHttpNotificationConfig();

								XmlSerializer ser = new XmlSerializer((enc).GetType());

								notification = (SeldelorHttpNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.TelegramNotificationConfig")
							{
								TelegramNotificationConfig enc = new TelegramNotificationConfig();

								XmlSerializer ser = new XmlSerializer((enc).GetType());

								notification = (TelegramNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.PhpBBNotificationConfig")
							{
								// typeof gives the same serializer type as the instance-based
								// branches above, without creating a throwaway object.
								XmlSerializer ser = new XmlSerializer(typeof(PhpBBNotificationConfig));

								notification = (PhpBBNotificationConfig)ser.Deserialize(reader);

								reader.Close();
							}
							else if (type == "LPRCommon.Config.MilestoneEventNotificationConfig")
							{
								XmlSerializer ser = new XmlSerializer(typeof(MilestoneEventNotificationConfig));

								notification = (MilestoneEventNotificationConfig)ser.Deserialize(reader);

								reader.Close();

							}
							else if (type == "LPRCommon.Config.GateKeeperNotificationConfig")
							{
								XmlSerializer ser = new XmlSerializer(typeof(GateKeeperNotificationConfig));

								notification = (GateKeeperNotificationConfig)ser.Deserialize(reader);

								reader.Close();

							}
							else if (type == "LPRCommon.Config.IndigoVisionNotificationConfig")
							{
								XmlSerializer ser = new XmlSerializer(typeof(IndigoVisionNotificationConfig));

								notification = (IndigoVisionNotificationConfig)ser.Deserialize(reader);

								reader.Close();

							}

						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateNotification:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!DataServer.Database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateNotification))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
						{
							authenticated = true;
						}
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

						// Holds the existing entry with the same GuidID, if any, so that it can be
						// removed before the new one is added.
						NotificationConfig OldNotification = null;

						//Lock dataserver configuration while the notification list is being changed
						object syncObject = DataServer.Configuration.GetSynchronisationObject();
						// Waits up to 20,000 ms for the configuration lock; if the lock is not
						// obtained, the list is left unchanged and the response still carries the
						// 200 set above.
						if (Monitor.TryEnter(syncObject, 20000))
						{
							try
							{
								// search for existing notidication

								foreach (NotificationConfig n in DataServer.Configuration.Notifications)
								{
									// Only the first entry with a matching GuidID is found and
									// removed.
									if (n.GuidID == notification.GuidID)
									{
										OldNotification = n;
										break;
									}
								}

								if (OldNotification != null)
								{
									// The old entry is removed both for a delete and for a
									// replacement; a replacement then re-adds the uploaded
									// version.
									DataServer.Configuration.Notifications.Remove(OldNotification);
								}

								// Only the exact value "no", which is also the default, adds the
								// uploaded notification; any other value, "yes" included, leaves
								// it removed.
								if (delete == "no")
								{
									//add new notification: either new one or replacement for removed
									DataServer.Configuration.Notifications.Add(notification);
								}

								// resort list to make sure that the notification is in the correct priority
								NotificationComparer notificationcomparer = new NotificationComparer();
								// NotificationComparer defines the order; priorities are then
								// recomputed from that order so that they stay consistent with the
								// list.
								DataServer.Configuration.Notifications.Sort(notificationcomparer);

								int priority = 0;
								foreach (NotificationConfig nc in DataServer.Configuration.Notifications)
								{
									// Automatic notifications get priorities 0, 10, 20 and so on
									// in sorted order, and all others get 1000; for example three
									// automatic and one manual entry become 0, 10, 20 and 1000.
									if (nc.Automatic == true)
									{
										nc.Priority = priority;
										priority += 10;
									}
									else
										nc.Priority = 1000;
								}
							}
							finally
							{
								// Ensure that the lock is released.
								Monitor.Exit(syncObject);
							}
						}
					}
				}

				// SaveConfig runs after the lock has been released and whatever the method or
				// authentication result, so even a refused request writes the configuration.
				DataServer.SaveConfig();

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Records an accept or reject decision on a vehicle-of-interest detection and, on success,
		/// raises the matching alert with the verification details. Requires VerifyDetection.
		/// </summary>
		protected void VerifyVehicle()
		{
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string notification = "";
					string status = "";
					// Stays -1 when the form has no "verificationid"; a non-numeric value throws
					// into the catch block.
					int verificationid = -1;

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "verificationid":
								verificationid = Convert.ToInt32(param.Value.Data.ToString());
								break;
							case "verificationnotification":
								notification = param.Value.Data.ToString();
								break;
							case "verificationstatus":
								status = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VerifyVehicle:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;
					UserDetails user = DataServer.Database.GetUser(username, password);
					int userid = -1;
					if (user != null)
					{
						userid = user.ID;
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.VerifyDetection))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					// Whatever the checks above set, the response carries 406 unless the
					// authenticated branch below replaces it, so refused requests answer 406.
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotAcceptable;

					if (authenticated)
					{
						// Only the exact value "accept" maps to "positive"; any other value,
						// including an empty one, records "negative".
						string verificationstatus = status == "accept" ? "positive" : "negative";
						// The result enum separates success, an already-set status (sent as 304)
						// and any other failure (sent as 500).
						DetectionDatabase.VehicleVerificationUpdateStatus result = database.VerifyRecordVehicleOfInterestDetection(verificationid, userid, verificationstatus);

						if (result == DetectionDatabase.VehicleVerificationUpdateStatus.noerror)
						{
							VehicleOfInterestDetectionDetails details = null;
							// After a successful update the stored verification is read back so
							// that the alert carries the recorded details.
							VehicleVerificationDetails verificationDetails = database.GetVehicleVerification(verificationid, out details);
							// The "verificationnotification" field is passed along with the ID and
							// details, leaving the alert processor to decide how they are used.
							DataServer.AlertProcessor.VerificationVehicleAlert(verificationid, notification, verificationDetails);

							ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						}
						else if (result == DetectionDatabase.VehicleVerificationUpdateStatus.statusalreadyset)
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotModified;
						else
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
					}
				}
				else
				{
					// Non-POST requests get 406 here instead of the default status.
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotAcceptable;
				}

				ListenerContext.Response.Close();
			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Public counterpart to VerifyVehicle for plate image checks: it hands the image
		/// verification status to the alert processor and maps that call's string result to a
		/// status code. Requires VerifyDetection.
		/// </summary>
		public void VerifyNumberPlate()
		{
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string imageStatus = "";
					int verificationid = -1;

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "verificationid":
								verificationid = Convert.ToInt32(param.Value.Data.ToString());
								break;
							case "verificationnotification":
								param.Value.Data.ToString();
								break;
							case "imageverificationstatus":
								imageStatus = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "VerifyNumberPlate:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.VerifyDetection))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					// As in VerifyVehicle, 406 replaces any 401 or 403 set above and stays unless
					// the authenticated branch below sets another code.
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotAcceptable;

					if (authenticated)
					{
						bool accept = imageStatus == "accept";

						// imageStatus is passed as received; the alert processor's reply "success"
						// maps to 200, "alreadyverified" to 304 and anything else to 500.
						string result = DataServer.AlertProcessor.VerifyVehicleNumberPlate(verificationid, imageStatus, userid);

						if (result == "success")
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						else if (result == "alreadyverified")
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotModified;
						else
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
					}
				}
				else
				{
					// Non-POST requests answer 406.
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotAcceptable;
				}

				ListenerContext.Response.Close();


			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Returns every user from the database as indented XML to callers with the GetUserList
		/// permission.
		/// </summary>
		protected void GetUserList()
		{
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetUserList:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetUserList))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{
						// The list is fetched before the status is set, so a database exception
						// here still lets the catch block set 500 before anything is written.
						List<UserDetails> userlist = database.GetUserList();
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						// serialize response to xml
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						XmlSerializer ser = new XmlSerializer(userlist.GetType());
						ser.Serialize(writer, userlist);
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Stores a user object uploaded as a "user" file part, provided the caller has the
		/// UpdateUser permission.
		/// </summary>
		protected void UpdateUser()
		{
			bool authenticated = false;
			// Without a "user" part this empty object is what gets passed to the database update.
			UserDetails user = new UserDetails();

			DetectionDatabase database = DataServer.Database;


			// Get the user object that was sent from the client for the
			// update operation
			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "user")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(user.GetType());

							user = (UserDetails)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateUser))
						{
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
							authenticated = false;
						}
						else
							authenticated = true;
					}
					else
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
						authenticated = false;
					}

					// Unlike most handlers, the debug log here is written after the credential
					// check.
					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateUser:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

				}

				if (authenticated)
				{
					// true from the database gives 200 and false gives 304, so the client cannot
					// tell a rejected update from one that changed nothing.
					if (database.UpdateUser(user))
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
					}
					else
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotModified;
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Public handler that returns the calling user's own details as XML; a valid login is all
		/// it needs.
		/// </summary>
		public void ReturnUserDetails()
		{
			DetectionDatabase database = DataServer.Database;

			// 501 is preset so that a non-POST request, which skips the whole branch below, is
			// answered with 501.
			ListenerContext.Response.StatusCode = (int)(HttpStatusCode.NotImplemented);

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnUserDetails:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					// Only exactly -1 is treated as a failed login here, where other handlers
					// treat any negative ID as failed.
					if (userid == -1)
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}
					else
						authenticated = true;

					if (authenticated)
					{
						// The user is reloaded by ID, so the reply carries the stored record
						// rather than anything the client sent.
						UserDetails user = database.GetUser(userid);
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						// serialize response to xml
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						XmlSerializer ser = new XmlSerializer(user.GetType());
						ser.Serialize(writer, user);
						mem.Position = 0;

						// The stopwatch times only the copy of the serialised bytes to the
						// network, and the result is logged at debug level.
						MicroStopwatch ms = new MicroStopwatch();
						ms.Start();
						mem.CopyTo(ListenerContext.Response.OutputStream);
						ms.Stop();
						GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Send user data: elapsed time in ms = " + ms.ElapsedMilliseconds.ToString());
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Returns the configured remote VOI list sites as XML to callers with
		/// GetExternalVOIListEntries.
		/// </summary>
		protected void GetRemoteVOIListEntries()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "GetRemoteVOIListEntries:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetExternalVOIListEntries))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						// config.RemoteSites is serialised directly, without taking the
						// configuration lock used by UpdateRemoteVOIListEntry.
						XmlSerializer ser = new XmlSerializer(config.RemoteSites.GetType());
						ser.Serialize(writer, config.RemoteSites);
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Adds, replaces or deletes one remote VOI list site in the configuration, matched by
		/// GuidID, then saves the configuration. Requires UpdateExternalVOIListEntries.
		/// </summary>
		protected void UpdateRemoteVOIListEntry()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string delete = "no";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "delete":
								delete = param.Value.Data.ToString();
								break;
						}
					}

					// Without a "remotevoilistentry" part this default object is what gets matched
					// and added.
					RemoteVOIListSiteConfig remote = new RemoteVOIListSiteConfig();
					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "remotevoilistentry")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(typeof(RemoteVOIListSiteConfig));

							remote = (RemoteVOIListSiteConfig)ser.Deserialize(reader);

							reader.Close();
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateRemoteVOIListEntry:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateExternalVOIListEntries))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						RemoteVOIListSiteConfig OldRemote = null;

						object syncObject = DataServer.Configuration.GetSynchronisationObject();
						// Waits up to 20,000 ms for the shared configuration lock; if it is not
						// obtained, nothing changes and the 200 set above still goes out.
						if (Monitor.TryEnter(syncObject, 20000))
						{
							try
							{
								foreach (RemoteVOIListSiteConfig r in config.RemoteSites)
								{
									// The first site with the same GuidID is taken as the one
									// being replaced or deleted.
									if (r.GuidID == remote.GuidID)
									{
										OldRemote = r;
										break;
									}
								}

								if (OldRemote != null)
								{
									config.RemoteSites.Remove(OldRemote);
									// The database VOI list named by the old site's GuidID string
									// is deleted as well, both when the site is deleted and when
									// it is replaced, so a replaced site starts with an empty
									// list.
									database.DeleteVOIList(OldRemote.GuidID.ToString());
								}
								// Only the exact value "no", the default, adds the uploaded site;
								// any other value leaves it removed.
								if (delete == "no")
								{
									config.RemoteSites.Add(remote);
								}
							}
							finally
							{
								// Ensure that the lock is released.
								Monitor.Exit(syncObject);
							}
						}
					}
				}

				// Saved after the lock has been released and whatever the method or authentication
				// outcome.
				DataServer.SaveConfig();

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Asks the data server to refresh the remote VOI list whose GuidID matches the "guid"
		/// field. It checks the GetExternalVOIListEntries permission, the same one the read call
		/// uses.
		/// </summary>
		protected void RequestRemoteVOIListUpdate()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string guidid = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "guid":
								guidid = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "RequestRemoteVOIListUpdate:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetExternalVOIListEntries))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}


					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						foreach (RemoteVOIListSiteConfig remote in config.RemoteSites)
						{
							// GUIDs are compared as strings; with no matching site nothing is
							// refreshed and the response is still 200.
							if (remote.GuidID.ToString() == guidid.ToString())
							{
								// Only the first matching site is refreshed, after which the loop
								// stops.
								DataServer.UpdateRemoteVOIList(remote);
								break;
							}
						}
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Returns the configured email templates as XML to callers with UpdateMailTemplates;
		/// reading and changing templates use the same permission.
		/// </summary>
		protected void ReturnEmailTemplates()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnEmailTemplates:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateMailTemplates))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}


					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						// config.EmailTemplates is serialised directly from the configuration,
						// without taking its lock.
						XmlSerializer ser = new XmlSerializer(config.EmailTemplates.GetType());
						ser.Serialize(writer, config.EmailTemplates);
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Adds, replaces or deletes an email template sent as an "emailtemplate" file part through
		/// the data server's EmailTemplateManager. Requires UpdateMailTemplates.
		/// </summary>
		protected void UpdateEmailTemplate()
		{
			bool authenticated = false;
			// A default template is used when no "emailtemplate" part is sent, and that default is
			// what the manager receives.
			EmailTemplate template = new EmailTemplate();

			DetectionDatabase database = DataServer.Database;


			// Get the template object that was sent from the client for the
			// update operation
			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "emailtemplate")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(template.GetType());

							template = (EmailTemplate)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string delete = "";


					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "delete":
								// The value is lower-cased, so "Yes" and "YES" also delete.
								delete = param.Value.Data.ToString().ToLower();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateEmailTemplate:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateMailTemplates))
						{
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
							authenticated = false;
						}
						else
							authenticated = true;
					}
					else
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
						authenticated = false;
					}

					if (authenticated)
					{
						EmailTemplate t = DataServer.EmailTemplateManager.GetTemplate(template.GUID);

						// Only "yes" removes the template; anything else, including an empty
						// value, goes to UpdateAddTemplate, which handles both new and existing
						// templates.
						if (delete == "yes")
						{
							DataServer.EmailTemplateManager.RemoveTemplate(template);
						}
						else
						{
							// No status is set on this path, so a successful change answers with
							// the default 200.
							DataServer.EmailTemplateManager.UpdateAddTemplate(template);
						}
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Returns the configured phpBB forum templates as XML; access uses the UpdateMailTemplates
		/// permission, the same as the email templates.
		/// </summary>
		protected void ReturnForumTemplates()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;


				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnForumTemplates:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateMailTemplates))
						{
							authenticated = false;
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
						}
						else
							authenticated = true;
					}
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}


					if (authenticated)
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						// config.PhpBBTemplates is serialised directly from the configuration,
						// without taking its lock.
						XmlSerializer ser = new XmlSerializer(config.PhpBBTemplates.GetType());
						ser.Serialize(writer, config.PhpBBTemplates);
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
				}


				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back status code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Adds, replaces or deletes a phpBB forum template sent as a "forumtemplate" file part
		/// through PhpBBTemplateManager. Requires UpdateMailTemplates.
		/// </summary>
		protected void UpdateForumTemplate()
		{
			bool authenticated = false;
			// Starts as null, unlike the email template handler, so a missing "forumtemplate" part
			// can be detected below.
			PhpBBTemplateClass template = null;

			DetectionDatabase database = DataServer.Database;


			// Get the template object that was sent from the client for the
			// update operation
			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "forumtemplate")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(typeof(PhpBBTemplateClass));

							template = (PhpBBTemplateClass)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string delete = "";


					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "delete":
								delete = param.Value.Data.ToString().ToLower();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateForumTemplate:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateMailTemplates))
						{
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
							authenticated = false;
						}
						else
							authenticated = true;
					}
					else
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
						authenticated = false;
					}

					// A missing template gives 500 whether or not the caller authenticated,
					// replacing any 401 or 403 set above.
					if (template != null)
					{
						if (authenticated)
						{
							PhpBBTemplateClass t = DataServer.PhpBBTemplateManager.GetTemplate(template.GUID);
							if (delete == "yes")
							{
								DataServer.PhpBBTemplateManager.RemoveTemplate(template);
							}
							else
							{
								// "yes", in any letter case, removes the template; any other value
								// adds or updates it through the manager.
								DataServer.PhpBBTemplateManager.UpdateAddTemplate(template);
							}
						}
					}
					else
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Returns all contact information from the database as XML; any valid login is enough.
		/// </summary>
		protected void ReturnAllContactInformation()
		{
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnAllContactInformation:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					// No permission check follows the credential check, so every valid user can
					// read all contacts.
					if (userid >= 0)
						authenticated = true;
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{
						// The data is loaded before the status is set, so a database exception
						// still lets the catch block set 500.
						AllContactInformation all = database.GetAllContactInformation();
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

						// serialize response to xml
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						XmlSerializer ser = new XmlSerializer(all.GetType());
						ser.Serialize(writer, all);
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Updates or deletes a contact sent as a "contact" file part; after a successful update
		/// the stored contact is echoed back as XML. Requires UpdateContacts.
		/// </summary>
		protected void UpdateContact()
		{
			bool authenticated = false;
			Contact contact = new Contact();

			DetectionDatabase database = DataServer.Database;


			// Get the contact object that was sent from the client for the
			// update operation
			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "contact")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(contact.GetType());

							contact = (Contact)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string delete = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "delete":
								delete = param.Value.Data.ToString().ToLower();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateContact:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateContacts))
						{
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
							authenticated = false;
						}
						else
							authenticated = true;
					}
					else
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
						authenticated = false;
					}

					if (authenticated)
					{
						// The value was lower-cased when read, so any letter case of "yes"
						// deletes; every other value updates.
						if (delete == "yes")
						{
							if (database.DeleteContact(contact))
							{
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
							}
							else
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
						}
						else
						{
							// A successful update answers 200 with the contact serialised back; a
							// failure answers 500 with no body.
							if (database.UpdateContact(contact))
							{

								ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

								// serialize response to xml
								MemoryStream mem = new MemoryStream();
								XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
								writer.Formatting = Formatting.Indented;
								XmlSerializer ser = new XmlSerializer(contact.GetType());
								// The same contact object that was passed to UpdateContact is
								// serialised, so any fields the database call set on it appear in
								// the reply.
								ser.Serialize(writer, contact);
								mem.Position = 0;
								mem.CopyTo(ListenerContext.Response.OutputStream);
							}
							else
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
						}
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Updates or deletes a contact group sent as a "contactgroup" file part; after a
		/// successful update the group is echoed back as XML. Requires UpdateContacts.
		/// </summary>
		protected void UpdateContactGroup()
		{
			bool authenticated = false;
			// Starts as null and stays null when no "contactgroup" part is sent; the database
			// calls below then receive null.
			ContactGroup group = null;

			DetectionDatabase database = DataServer.Database;


			// Get the contact group object that was sent from the client for the
			// update operation
			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					MultipartFormDataParser parser = null;
					// Save the file data to a stream
					parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Find the xml we were sent
					foreach (FilePart file in parser.Files)
					{
						if (file.Name.ToLower() == "contactgroup")
						{
							XmlReader reader = new XmlTextReader(file.Data) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
							XmlSerializer ser = new XmlSerializer(typeof(ContactGroup));

							group = (ContactGroup)ser.Deserialize(reader);

							reader.Close();
						}
					}

					// Store the values in the appropriate variables
					string username = "";
					string password = "";
					string delete = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
							case "delete":
								delete = param.Value.Data.ToString().ToLower();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "UpdateContactGroup:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
					{
						if (!database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.UpdateContacts))
						{
							ListenerContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
							authenticated = false;
						}
						else
							authenticated = true;
					}
					else
					{
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
						authenticated = false;
					}

					if (authenticated)
					{
						if (delete == "yes")
						{
							// A failed delete answers 500, and a successful one answers 200 with
							// no body.
							if (database.DeleteContactGroup(group))
							{
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;
							}
							else
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
						}
						else
						{
							// On success the same group object is serialised back to the client.
							if (database.UpdateContactGroup(group))
							{
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

								// serialize response to xml
								MemoryStream mem = new MemoryStream();
								XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
								writer.Formatting = Formatting.Indented;
								XmlSerializer ser = new XmlSerializer(typeof(ContactGroup));
								ser.Serialize(writer, group);
								mem.Position = 0;
								mem.CopyTo(ListenerContext.Response.OutputStream);
							}
							else
								ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
						}
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Builds a feature description for any valid user: the server version, the licensed LPR
		/// camera count, the Bosch POS bridge settings, the server name and a logo image, all
		/// serialised as XML.
		/// </summary>
		protected void ReturnDataServerFeatures()
		{
			DataServerConfig config = DataServer.Configuration;
			DetectionDatabase database = DataServer.Database;

			try
			{
				ListenerContext.Response.SendChunked = true;

				if (ListenerContext.Request.HttpMethod.ToUpper() == "POST")
				{
					var parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

					// Store the values in the appropriate variables
					string username = "";
					string password = "";

					foreach (var param in parser.Parameters)
					{
						switch (param.Key.ToLower())
						{
							case "username":
								username = param.Value.Data.ToString();
								break;
							case "password":
								password = param.Value.Data.ToString();
								break;
						}
					}

					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnDataServerFeatures:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);

					bool authenticated = false;

					int userid = DataServer.Database.GetUserID(username, password);
					if (userid >= 0)
						authenticated = true;
					else
					{
						authenticated = false;
						ListenerContext.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
					}

					if (authenticated)
					{
						DataServerFeaturesClass all = new DataServerFeaturesClass();
						all.Features.Add("VERSION:" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
						// The licensed camera count from the licence manager is sent as
						// "LPRCAMERAS:" followed by the number.
						all.Features.Add("LPRCAMERAS:" + DataServer.LicenceManager.LPRCameras.ToString());
						// The bridge configuration and server name are taken by reference from the
						// live configuration.
						all.BVMSBridgeConfig = DataServer.Configuration.BoschPOSBridges;
						all.DataServerName = DataServer.Configuration.DataServerName;

						byte[] data = null;
						Bitmap image = ApplicationConfig.GlobalApplicationConfig.GetLogo() ?? new Bitmap(400, 400); // no logo art ships: a blank one
						MemoryStream stream = new MemoryStream();
						// The logo is encoded as PNG, whatever the name of the field it is stored
						// in.
						image.Save(stream, ImageFormat.Png);
						data = stream.GetBuffer();
						// The raw byte array is placed in CustomLogoJPG, so the XML serializer
						// writes it as base64 text inside the reply.
						all.CustomLogoJPG = data;

						ListenerContext.Response.StatusCode = (int)HttpStatusCode.OK;

						// serialize response to xml
						MemoryStream mem = new MemoryStream();
						XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
						writer.Formatting = Formatting.Indented;
						XmlSerializer ser = new XmlSerializer(all.GetType());
						ser.Serialize(writer, all);
						mem.Position = 0;
						mem.CopyTo(ListenerContext.Response.OutputStream);
					}
				}

				ListenerContext.Response.Close();

			}
			catch (Exception exception)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, exception.Message);
				try
				{
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
				}
				catch (Exception e1)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + e1.Message);
				}
			}
		}

		/// <summary>
		/// Entry point for one request. It refuses all work while the licence manager reports the
		/// software as unlicensed, numbers the request, tags the response with an "ID" cookie and
		/// dispatches on the query name. Unknown names get a 501 HTML page.
		/// </summary>
		public void ProcessQuery()
		{
			// Strips the first eight characters of the raw URL and uses the rest as the query
			// name; a raw URL shorter than eight characters makes Remove throw, and that exception
			// is not caught here.
			string query = ListenerContext.Request.RawUrl.Remove(0, 8);
			// Lower-casing makes the dispatch case-insensitive; any query string left in the URL
			// stays part of the name, so such a request does not match a case and falls to the
			// default.
			query = query.ToLower();

			// An unlicensed server answers 503 and closes before any counting or dispatch takes
			// place.
			if (DataServer.LicenceManager.IsLicensed == false)
			{
				GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The software is not licensed, incoming connection ignored.");

				ListenerContext.Response.StatusCode = (int)HttpStatusCode.ServiceUnavailable;
				ListenerContext.Response.Close();
				return;
			}

			// Each request takes the current counter value as its ID and advances the counter for
			// the next one; for example, with the counter at 41 the request is logged as 41 and
			// the counter becomes 42.
			int ID = QueryCount++;
			
			GlobalErrorHandler.LogMessage(LogLevelEnum.Info, ID.ToString() + ": Query '" + query + "' from " + ListenerContext.Request.RemoteEndPoint.Address.ToString());

			// This cookie carries the request ID both to the client and to the handlers' debug
			// logs; it has to be added before dispatch, because the handlers read it back from the
			// response.
			ListenerContext.Response.Cookies.Add(new Cookie("ID", ID.ToString()));

			// The name matches exactly one handler; each handler is responsible for closing the
			// response itself.
			switch (query)
			{
				case "getuserdetails":
					this.ReturnUserDetails();
					break;
				case "getsearchparameters":
					this.ReturnSearchParameters();
					break;
				case "getsearchresults":
					this.ReturnSearchResults();
					break;
				case "getframe":
					this.ReturnFrame();
					break;
				case "getvoilist":
					this.GetVOIList();
					break;
				case "updatevoi":
					this.UpdateVOI();
					break;
				case "updatevoilist":
					this.UpdateVOIList();
					break;
				case "getnotificationlist":
					this.GetNotificationList();
					break;
				case "updatenotification":
					this.UpdateNotification();
					break;
				case "verifyvehicle":
					VerifyVehicle();
					break;
				case "verifynumberplate":
					VerifyNumberPlate();
					break;
				case "getuserlist":
					GetUserList();
					break;
				case "updateuser":
					UpdateUser();
					break;
				case "updateremotevoilist":
					UpdateRemoteVOIListEntry();
					break;
				case "getremotevoilist":
					GetRemoteVOIListEntries();
					break;
				case "downloadremotelist":
					RequestRemoteVOIListUpdate();
					break;
				case "getautocomplete":
					ReturnAutocompleteSuggestions();
					break;
				case "getemailtemplates":
					ReturnEmailTemplates();
					break;
				case "updateemailtemplate":
					UpdateEmailTemplate();
					break;
				case "getforumtemplates":
					ReturnForumTemplates();
					break;
				case "updateforumtemplate":
					UpdateForumTemplate();
					break;
				case "getallcontactinformation":
					ReturnAllContactInformation();
					break;
				case "updatecontact":
					UpdateContact();
					// The alert processor is refreshed from the database after every
					// "updatecontact" request, whether or not the update succeeded.
					DataServer.AlertProcessor.RefreshFromDatabase();
					break;
				case "updatecontactgroup":
					UpdateContactGroup();
					// The same refresh follows contact group updates so that alerts use current
					// group membership.
					DataServer.AlertProcessor.RefreshFromDatabase();
					break;
				case "getfeatures":
					ReturnDataServerFeatures();
					break;

				default:

					// Unknown query names answer 501 with a small HTML page that shows the
					// component is running.
					ListenerContext.Response.StatusCode = (int)HttpStatusCode.NotImplemented;
					ListenerContext.Response.SendChunked = true;
					// Disposing the writer at the end of the using block flushes the text and
					// closes the output stream before Response.Close runs.
					using (TextWriter writer = new StreamWriter(ListenerContext.Response.OutputStream))
					{
						writer.WriteLine("<html><body><h1>The renteTra Data Server Client response component is running.</h1>");
						writer.WriteLine("</body></html>");
					}

					ListenerContext.Response.Close();
					break;
			}
		}

		/// <summary>
		/// The body of error replies written by ReturnErrorMessage; XmlSerializer writes the one
		/// public field as a Message element inside an XMLErrorMessage root element.
		/// </summary>
		[Serializable]
		public class XMLErrorMessage
		{
			/// <summary>
			/// The text shown to the client, such as "Forbidden" or "Upgrade of client required.".
			/// </summary>
			public string Message;
		}

		/// <summary>
		/// Wraps the text in an XMLErrorMessage and writes it with the given status; like the
		/// helper below, it does not close the response, so the caller must still do that.
		/// </summary>
		private static void ReturnErrorMessage(HttpListenerContext context, HttpStatusCode code, string errormessage)
		{
			XMLErrorMessage e = new XMLErrorMessage();
			e.Message = errormessage;

			WriteXMLToListenerContext(context, code, e);
		}


		/// <summary>
		/// Shared serialisation helper: it sets the status first, because the status can no longer
		/// change once body bytes have been sent, then serialises the object as indented UTF-16 XML
		/// into memory and copies it to the response.
		/// </summary>
		private static void WriteXMLToListenerContext(HttpListenerContext context, HttpStatusCode code, object obj)
		{
			// Must come before the copy below, since writing the body sends the headers.
			context.Response.StatusCode = (int)code;
			MemoryStream mem = new MemoryStream();
			XmlTextWriter writer = new XmlTextWriter(mem, System.Text.Encoding.Unicode);
			writer.Formatting = Formatting.Indented;
			// The serializer is built for the object's runtime type, so subclasses are written
			// with their own members.
			XmlSerializer ser = new XmlSerializer(obj.GetType());
			ser.Serialize(writer, obj);
			// Rewinding is required because serialisation leaves the memory stream at its end;
			// without it CopyTo would send an empty body.
			mem.Position = 0;
			mem.CopyTo(context.Response.OutputStream);

		}
	}
}
