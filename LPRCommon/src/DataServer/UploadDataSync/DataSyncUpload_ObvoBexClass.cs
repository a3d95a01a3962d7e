/*
 * Links the local data server to a central database client. Outgoing detections and verification
 * requests are forwarded to the client, and the events it raises become local detection records,
 * vehicle-of-interest records, alerts, verification updates and SQL query replies. The client
 * reference is shared state guarded by CentralDatabaseClientLockObject. Start replaces the client
 * and wires four event handlers, Shutdown unwires and drops it, and
 * SetCentralDatabaseDataServerClient swaps in a client from outside. Successful exchanges stamp
 * LastCommunicationTime, and several handlers pass their database or alert work to a new
 * TrackedThread so the event returns without waiting for that work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LPRCommon.Alerts;
using LPRCommon.CentralDatabase;
using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.Config;
using LPRCommon.DataServer;
using LPRCommon.Database;
using static LPRCommon.Database.DetectionDatabase;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;

namespace LPRCommon.DataServer.UploadDataSync
{
	public class DataSyncUpload_ObvoBexClass : DataSyncUploadServerBase
	{
		protected LPRCommon.Config.DataSync_UploadObvoBex Config = null;
		protected LPRCommon.CentralDatabase.CDBClient.CentralDatabaseDataServerClientClass CentralDatabaseClient = null;
		/// <summary>
		/// Guards every read and replacement of CentralDatabaseClient in the start, stop, swap,
		/// send and connection-check methods.
		/// </summary>
		protected object CentralDatabaseClientLockObject = null;
        protected LPRCommon.DataServer.DataServerClass DataServer;
		public DataSyncUpload_ObvoBexClass(LPRCommon.Config.DataSync_UploadObvoBex cnf, LPRCommon.DataServer.DataServerClass ds)
			:
			base(cnf)
		{
			this.Config = cnf;
			CentralDatabaseClient = null;
			CentralDatabaseClientLockObject = new object();
            this.DataServer = ds;
		}
		/// <summary>
		/// Succeeds only when a client exists, reports itself connected and accepts the result.
		/// Otherwise it returns false without queueing or retrying.
		/// </summary>
		override public bool NewDetectionResult(DetectionResult dr, List<VehicleOfInterest> vois, bool historical)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "New detection result '" + dr.NumberPlate + "' in LPR Vault sync '" + Config.Name + "'");

			lock (CentralDatabaseClientLockObject)
			{
				if (CentralDatabaseClient != null)
				{
					if(CentralDatabaseClient.IsConnected)
					{
						if (CentralDatabaseClient.NewLPRResult(dr, historical))
						{
							LastCommunicationTime = DateTime.Now;
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Any existing client is shut down and unsubscribed before a new one is built, so a
		/// restart leaves no handlers attached to an old instance.
		/// </summary>
		override public bool Start()
		{
			lock (CentralDatabaseClientLockObject)
			{
				if (CentralDatabaseClient != null)
				{
					CentralDatabaseClient.Shutdown();

					CentralDatabaseClient.PlateQueryResult -= CentralDatabaseClient_PlateQueryResult;
					CentralDatabaseClient.VOIDatabaseHitProcessor -= this.CentralDatabaseClient_VOIDatabaseHitProcessor; 
					CentralDatabaseClient.VOIDetectionVerificationResult -= this.CentralDatabaseClient_VOIVerificationResult;
					CentralDatabaseClient.ObvoBexSQLQueryProcessor -= CentralDatabaseClient_ObvoBexSQLQueryProcessor;

					CentralDatabaseClient = null;
				}

				CentralDatabaseClient = new CentralDatabaseDataServerClientClass(Config.Config, this.DataServer);
				// Handlers are attached only after a successful Start. On failure the new client
				// is shut down and left null, but Start still returns true, so IsConnected is how
				// the outcome shows.
				if (CentralDatabaseClient.Start())
				{
					CentralDatabaseClient.VOIDatabaseHitProcessor += new CentralDatabaseDataServerClientClass.VOIDatabaseHitProcessorHandler(CentralDatabaseClient_VOIDatabaseHitProcessor);
					CentralDatabaseClient.PlateQueryResult += CentralDatabaseClient_PlateQueryResult;
					CentralDatabaseClient.VOIDetectionVerificationResult += this.CentralDatabaseClient_VOIVerificationResult;
					CentralDatabaseClient.ObvoBexSQLQueryProcessor += CentralDatabaseClient_ObvoBexSQLQueryProcessor;

					LastCommunicationTime = DateTime.Now;
				}
				else
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in connecting to the LPR Vault.");
					CentralDatabaseClient.Shutdown();
					CentralDatabaseClient = null;
				}
			}
			return true;
		}
		override public bool Shutdown()
		{
			lock (CentralDatabaseClientLockObject)
			{
				if (CentralDatabaseClient != null)
				{
					CentralDatabaseClient.Shutdown();

					CentralDatabaseClient.PlateQueryResult -= CentralDatabaseClient_PlateQueryResult;
					CentralDatabaseClient.VOIDatabaseHitProcessor -= this.CentralDatabaseClient_VOIDatabaseHitProcessor;
					CentralDatabaseClient.VOIDetectionVerificationResult -= this.CentralDatabaseClient_VOIVerificationResult;
					CentralDatabaseClient.ObvoBexSQLQueryProcessor -= CentralDatabaseClient_ObvoBexSQLQueryProcessor;

					CentralDatabaseClient = null;
					// Set only when a client was actually released. A Shutdown with no client
					// leaves the timestamp unchanged.
					LastCommunicationTime = DateTime.MaxValue;
				}
			}

			return true;
		}
		override public bool IsConnected()
		{
			lock (CentralDatabaseClientLockObject)
			{
				if (CentralDatabaseClient != null)
				{
					return CentralDatabaseClient.IsConnected;
				}
			}
			return false;
		}
		/// <summary>
		/// Moves only the PlateQueryResult subscription. The previous client is detached but not
		/// shut down, the other three events are not wired on the supplied client, and passing null
		/// simply clears the reference.
		/// </summary>
		public void SetCentralDatabaseDataServerClient(LPRCommon.CentralDatabase.CDBClient.CentralDatabaseDataServerClientClass db)
		{

			lock (CentralDatabaseClientLockObject)
			{
				if (CentralDatabaseClient != null)
				{
					CentralDatabaseClient.PlateQueryResult -= CentralDatabaseClient_PlateQueryResult;
					CentralDatabaseClient = null;
				}
				CentralDatabaseClient = db;
				if (CentralDatabaseClient != null)
				{
					CentralDatabaseClient.PlateQueryResult += CentralDatabaseClient_PlateQueryResult;
				}
			}
		}



		/// <summary>
		/// Stamps the communication time at once, then builds and stores the detection on a
		/// separate thread named 'Alert Processing'. Any exception on that thread is logged there.
		/// </summary>
		private void CentralDatabaseClient_VOIDatabaseHitProcessor(LPRCommon.CentralDatabase.Types.VOIDatabaseHit result)
		{
			LastCommunicationTime = DateTime.Now;

			TrackedThread t = new TrackedThread(() =>
			{
				try
				{
					DetectionResult dr = null;
					
					dr = new DetectionResult();
					dr.CameraName = result.CameraDetails.Name;
					dr.LPRServerName = result.SiteName;
					dr.DetectionTime = result.DetectionTime;
					dr.NumberPlate = result.NumberPlate;
					dr.Latitude = result.Latitude;
					dr.Longitude = result.Longitude;
					dr.Levels = "";
					dr.ObvoBexID = "ObvoBex";
					// Joins the VOI levels with commas, so levels 2 and 5 give '2,5'. No levels
					// leave an empty string.
					foreach (int l in result.VOIDetails.Levels)
					{
						if (dr.Levels.Length > 0)
							dr.Levels += ",";
						dr.Levels += l.ToString();
					}

					// The image bytes are decoded to a Bitmap and converted to a Bgr image. The
					// bounding box is copied only when an image is present.
					if (result.ImageData != null)
					{
						Bitmap im = (Bitmap)Image.FromStream(new MemoryStream(result.ImageData));
						dr.DetectionFrame = new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(im);
						dr.NumberPlateBoundingBox = result.NumberPlateBoundingBox;
					}
					
					//record the detection locally without uploading it again
					this.DataServer.RecordDetection(dr);

					// Alerts are raised only when both the VOI insert and the detection link
					// succeed, and each failure is logged separately.
					VehicleOfInterest voi = CreateLocalVOIFromCentralDBVOI(result.VOIDetails);

					//Add to local database
					if (DataServer.Database.AddVehicleOfInterest(voi))
					{
						VehicleVerificationDetails vvd;
						if (DataServer.Database.RecordVehicleOfInterestDetection(voi, dr, out vvd))
						{
							DataServer.AlertProcessor.ProcessAlerts(dr, voi, vvd, null);
						}
						else
						{
							GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to record Vehicle of Interest detection in the database.");
						}
					}
					else
					{
						GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to record Vehicle of Interest in the database.");
					}


				}
				catch (Exception ex)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in CentralDatabaseClient_VOIDatabaseHitProcessor:" + ex.Message, ex);
				}
			   
			});
			t.Name = "Alert Processing";
			t.Start();
		}
		/// <summary>
		/// Acts only when the query result is flagged; an unflagged result only refreshes the
		/// timestamp.
		/// </summary>
		private void CentralDatabaseClient_PlateQueryResult(LPRCommon.CentralDatabase.Types.PlateQueryResult result)
		{
			DetectionResult FoundDR;
	 
			LastCommunicationTime = DateTime.Now;
			if (result.Result)
			{
				FoundDR = DataServer.Database.GetDetectionResult(result.DetectionID, DateTime.Now, true, true);
				//if we can't find it then our record may not yet have been saved.
				if (FoundDR == null)
				{
					// This single retry blocks the event-raising thread for 1500 ms. A second miss
					// goes to the Debug log below.
					System.Threading.Thread.Sleep(1500);
					FoundDR = DataServer.Database.GetDetectionResult(result.DetectionID, DateTime.Now, true, true);
				}

				if (FoundDR != null)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Result from LPR Vault: Flagged plate - " + FoundDR.NumberPlate);
					// Each VOI in the list is stored and linked to the detection, and its alerts
					// run on their own thread. Because voi and vvd are declared inside the loop,
					// every thread captures its own pair.
					foreach (VOI vt in result.VOIList)
					{
						VehicleOfInterest voi = CreateLocalVOIFromCentralDBVOI (vt);

						//Add to local database
						if (DataServer.Database.AddVehicleOfInterest(voi))
						{
							VehicleVerificationDetails vvd;
							if (DataServer.Database.RecordVehicleOfInterestDetection(voi, FoundDR, out vvd))
							{
								TrackedThread t = new TrackedThread( () =>
								{
									DataServer.AlertProcessor.ProcessAlerts(FoundDR, voi, vvd, null);
								});
								t.Name = "Vehicle Alert Processor";
								t.Start();
							}
						}
					}

					


				}
				else
				{
					string msg = "Detection ID:" + result.DetectionID.ToString() + Environment.NewLine;
					GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Result from LPR Vault for query not sent", null,msg);
				}
			}
		}



		/// <summary>
		/// Copies the central VOI into a local record filed under list 'CentralDatabase', and keeps
		/// the whole source object serialized in JSONData. Crime and resident fields are filled
		/// only when those sections are present, so ShortDescription stays empty without crime
		/// details.
		/// </summary>
		public static VehicleOfInterest CreateLocalVOIFromCentralDBVOI(VOI voi)
		{

			VehicleOfInterest v = new VehicleOfInterest();

			v.NumberPlate = voi.NumberPlate;
			v.ShortDescription = "";
			v.ListName = "CentralDatabase";
			v.VehicleFeatures = voi.VehicleFeatures;
			v.VehicleType = voi.VehicleType;
			v.DataSource = voi.DataSource;
			v.Levels = voi.Levels;
			v.Make = voi.Make;
			v.Model = voi.Model;
			v.Colour = voi.Color;
			v.PlateStatus = voi.PlateStatus;
			v.PrimaryEmail = voi.PrimaryEmail;
			v.SecondaryEmail = voi.SecondaryEmail;
			v.Notes = voi.Notes;

			if (voi.CrimeDetails != null)
				{
					v.CaseNo = voi.CrimeDetails.CaseNo;
					// IODetails 'A' and IOContact 'B' give 'A(B)'. The offence date is rendered
					// with ToLongDateString, so its text follows the current culture.
					v.IOContact = voi.CrimeDetails.IODetails + "(" + voi.CrimeDetails.IOContact + ")";
					v.DateOfOffence = voi.CrimeDetails.DateOfOffence.ToLongDateString();
					v.CrimeType = voi.CrimeDetails.Offence;
					v.ReportedBy = voi.CrimeDetails.ReportedBy;
					v.ShortDescription = voi.CrimeDetails.ShortDescription;
					v.SMSAlert = voi.CrimeDetails.AlertMessage;
				}
				
			if (voi.ResidentDetails != null)
				{
					v.ResidentAddress = voi.ResidentDetails.Address;
					v.ResidentCellphone = voi.ResidentDetails.Cellphone;
					v.ResidentFirstName = voi.ResidentDetails.FirstName;
					v.ResidentSurname = voi.ResidentDetails.Surname;
					v.ResidentTelephone = voi.ResidentDetails.Telephone;
			}

			v.JSONData = Utility.JSONUtilities.SerialiseToString(voi);

			return v;
		}

		/// <summary>
		/// Forwards the verification request only when a connected client exists. The outcome is
		/// not returned, and only a success updates LastCommunicationTime.
		/// </summary>
		public void NewVOIDetectionVerificationMessage(LPRCommon.CentralDatabase.Types.VOIDetectionVerificationClass vdv)
		{
			GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "New VOI Detection verification request for '" + vdv.VOIDetectionVerificationDetails.NumberPlate + "' in LPR Vault sync '" + Config.Name + "'");

			lock (CentralDatabaseClientLockObject)
			{
				if (CentralDatabaseClient != null)
				{
					if (CentralDatabaseClient.IsConnected)
					{
							if (CentralDatabaseClient.NewVOIDetectionVerificationMessage(vdv))
							{
								LastCommunicationTime = DateTime.Now;
							
							}
					}
				}
			}
		}
		/// <summary>
		/// Accept and Reject are recorded locally with user ID -1 and the name 'positive' or
		/// 'negative' as the verifier. The remote verifier's name, organisation and email are added
		/// when both those details and the stored verification exist. Any other status goes to
		/// DataSyncManager.UpdatePendingAlert.
		/// </summary>
		private void CentralDatabaseClient_VOIVerificationResult(LPRCommon.CentralDatabase.Types.VOIDetectionVerificationClass vdv)
		{
			if(vdv.VerificationStatus == WSDefaults.VerificationStatusEnum.Accept || vdv.VerificationStatus == WSDefaults.VerificationStatusEnum.Reject)
			{
				long verifyingUserID = -1;
				string verifyingUserName = vdv.VerificationStatus == WSDefaults.VerificationStatusEnum.Accept ? "positive" : "negative";
				VehicleOfInterestDetectionDetails vvd = null;
			   
				DataServer.Database.GetVehicleVerification(vdv.VOIDetectionDatabaseID, out vvd);

				if(vdv.VerifiedByDetails != null && vvd != null)
				{
					vvd.VerifierName = vdv.VerifiedByDetails.FullName;
					vvd.VerifierOrganisation = vdv.VerifiedByDetails.Organisation;
					vvd.VerifierEmail = vdv.VerifiedByDetails.Email;
				}

				VehicleVerificationUpdateStatus res = DataServer.Database.VerifyRecordVehicleOfInterestDetection(vdv.VOIDetectionDatabaseID, verifyingUserID, verifyingUserName, vvd);

				// Only a fresh update raises the verification alert. statusalreadyset means the
				// detection was already decided, so it is logged at Info rather than as an error.
				if (res == VehicleVerificationUpdateStatus.noerror)
				{
					//Get the verification details again to get the vehicle alert with the correct index
					vvd = null;
					VehicleVerificationDetails verDetails = DataServer.Database.GetVehicleVerification(vdv.VOIDetectionDatabaseID, out vvd);

					DataServer.AlertProcessor.VerificationVehicleAlert(vdv.VOIDetectionDatabaseID, vdv.NotificationAlertGUID, verDetails);
				}
				else if (res == VehicleVerificationUpdateStatus.statusalreadyset)
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Update of status too late, it has already been set: '" + vdv.VOIDetectionVerificationDetails.NumberPlate);
				}
				else
				{
					GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating verification status for '" + vdv.VOIDetectionVerificationDetails.NumberPlate + "'");
				}
			}
			else
			{
				DataServer.DataSyncManager.UpdatePendingAlert(vdv);
			}

		   

		}
		
		/// <summary>
		/// Runs only when the local database is a MySQLDetectionDatabase; for any other type the
		/// query is ignored. The query runs on its own thread, and its record set is sent back with
		/// status 'Success' or 'Error' through the client's SendSQLResponse.
		/// </summary>
		private void CentralDatabaseClient_ObvoBexSQLQueryProcessor(ObvoBexSQLQuery query)
		{
			MySQLDetectionDatabase mysqldb = DataServer.Database as MySQLDetectionDatabase;
			if (mysqldb != null)
			{
				TrackedThread t = new TrackedThread(() =>
				{
					MySQLDetectionDatabase.MySQLQueryResult res = mysqldb.ExecuteSQLQuery(query.Query);

					ObvoBexSQLResponse ret = new ObvoBexSQLResponse();
					ret.Records = res.RecordSet;
					ret.Status = (res.Success ? "Success" : "Error");
					CentralDatabaseClient.SendSQLResponse(ret);

					CDBCommunicationPacket packet = new CDBCommunicationPacket();
				});
				t.Name = "LPR Vault SQL Query Processor";
				t.Start();
			}
		}


	}


}
