/*
 * Stores and reads vehicle-of-interest records, their detections and verifications, full detection
 * results with their frames, and the user list, all in MySQL, as one part of the partial
 * MySQLDetectionDatabase class. Almost every method opens its own connection with Connect(), runs
 * parameterised SQL, logs failures through GlobalErrorHandler and closes the connection, so errors
 * come back as false, null, an empty list or an error status rather than as exceptions. A list
 * update is the one multi-statement path: it holds RemoveVOIListUpdateSync, opens a transaction
 * and passes that connection into Internal_AddVehicleOfInterest and
 * Internal_UpdateVehicleOfInterest so every statement runs on it. Detections move through two
 * steps: RecordVehicleOfInterestDetection inserts a voi_detection row, and
 * VerifyRecordVehicleOfInterestDetection later reads it back with GetVehicleVerification and sets
 * its status only while it is still unconfirmed or pending.
 */
extern alias CND;


using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using MySql.Data.MySqlClient;
using LPRCommon.Alerts;
using LPRCommon.Utility.ErrorHandler;
using Emgu.CV;
using CND::Emgu.CV.Structure;
using System.Drawing;
using Newtonsoft.Json;
using LPRCommon.Utility;
using LPRCommon.Security;


namespace LPRCommon.Database
{
   public partial class MySQLDetectionDatabase: DetectionDatabase
   {
      /// <summary>
      /// Syncs a whole named list in one transaction: each incoming vehicle is matched by GUID
      /// against the list's current rows and inserted when absent or updated when present. With
      /// deletemissing set, every row of the list is soft-deleted first, so rows whose GUIDs aren't
      /// in vehicles stay Deleted=1. Returns true only after the commit; any failure is logged,
      /// rolled back and reported as false.
      /// </summary>
      public override bool UpdateVehicleOfInterestList(List<VehicleOfInterest> vehicles, string listname, bool deletemissing = false)
      {
         bool success = false;

         MySqlConnection conn = null;

         // The lock spans the GUID read and the whole transaction, so two updaters using this lock
         // can't interleave their reads and writes on the same lists.
         lock (RemoveVOIListUpdateSync)
         {
            // The current GUIDs are read before this method opens its own connection, so this read
            // is not part of the transaction begun below.
            List<string> currlist = GetVehicleOfInterestGuidsForList(listname);

            MySqlConnection mysqlconn = conn;
            MySqlTransaction trans = null;
            try
            {
               mysqlconn = conn = Connect();

               // Returning here leaves conn null, so the close after the lock is skipped and the
               // result is false.
               if (mysqlconn == null)
               {
                  return false;
               }
               // From here on every statement must run on mysqlconn, because this transaction
               // belongs to that connection; the commit and the rollback below only cover work
               // done on it.
               trans = mysqlconn.BeginTransaction();

               // The soft delete runs first, so vehicles inserted or updated afterwards in the
               // same transaction are written after it.
               if (deletemissing)
               {
                  string sQuery = "UPDATE VehicleOfInterest SET Deleted=1 WHERE ListName=?lname";

                  if (mysqlconn != null)
                  {
                     using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, mysqlconn))
                     {

                        // The list name is bound only when it is non-null.
                        if (listname != null)
                        {
                           commandDatabase.Parameters.AddWithValue("lname", listname);
                        }

                        commandDatabase.ExecuteNonQuery();
                     }
                  }
               }

               foreach (VehicleOfInterest voi in vehicles)
               {
                  // Each vehicle is stamped with the target list name, so the insert or update
                  // below stores it under listname whatever it held before.
                  voi.ListName = listname;

                  //Check if the item exists GUID
                  IEnumerable<string> query = currlist.Where(s => s == voi.VehicleGUID);

                  if (query.Count() == 0)
                  {
                     // The shared connection is passed, so the insert runs inside the transaction
                     // and, because the helper rethrows MySqlException when handed a connection, a
                     // failed insert reaches the catch below and triggers the rollback.
                     Internal_AddVehicleOfInterest(voi, mysqlconn); //mysqlconn passed so that transaction can be used
                  }
                  else if (query.Count() == 1)
                  {
                     // The shared connection is passed here for the same reason, so the update
                     // runs inside the transaction.
                     Internal_UpdateVehicleOfInterest(voi, voi.VehicleGUID, mysqlconn, false); //mysqlconn passed so that transaction can be used
                  }
                  else
                  {
                     //Duplicate. This should not happen so we log an error and try to delete the duplicate?
                     using (MySqlCommand commandDatabase = new MySqlCommand("DELETE FROM vehicleofinterest WHERE GUID=?GUID", mysqlconn))
                     {

                        // The DELETE removes every row with this GUID, in any list, and the
                        // vehicle itself is neither inserted nor updated on this pass.
                        commandDatabase.Parameters.AddWithValue("GUID", voi.VehicleGUID);
                        commandDatabase.ExecuteNonQuery();
                     }
                     GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Duplicate GUIDs found in update vehicle list for vehicle " + voi.NumberPlate);
                  }
               }

               // The commit is reached only when every vehicle has been processed without an
               // exception.
               trans.Commit();

               success = true;
            }
            catch (Exception ex)
            {
               GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating the vehicles: " + ex.Message, ex);

               // trans is null when Connect or BeginTransaction threw, and then there is nothing
               // to roll back.
               if (trans != null)
               {
                  try
                  {
                     // A failed rollback is only logged, so the method still returns false rather
                     // than throwing.
                     trans.Rollback();
                  }
                  catch (Exception ex1)
                  {
                     GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error rolling back transation: " + ex1.Message, ex1);
                  }
               }
            }
         }

         // The connection is closed after the lock is released, and on every path that opened it,
         // including the failure path.
         if (conn != null)
         {
            conn.Close();
         }

         return success;
      }

      /// <summary>
      /// Public single insert: passing null makes the helper open and close its own connection and
      /// swallow database errors after logging them.
      /// </summary>
      public override bool AddVehicleOfInterest(VehicleOfInterest vehicle)
      {
         return Internal_AddVehicleOfInterest(vehicle, null);
      }

      /// <summary>
      /// Inserts one vehicle of interest. When conn is given, the caller owns it: it is used as it
      /// is, never closed here, and a MySqlException is rethrown so the caller's transaction can
      /// roll back. When conn is null, a connection is opened and closed here and a MySqlException
      /// is only logged. Returns true once a connection was available and the insert ran without a
      /// MySqlException, and sets vehicle.DatabaseID from the new row's ID.
      /// </summary>
      protected bool Internal_AddVehicleOfInterest(VehicleOfInterest vehicle, MySqlConnection conn)
      {
         string sQuery = "INSERT INTO VehicleOfInterest (NumberPlate,Make,Model,Colour,VehicleFeatures,Level,Levels,";
         sQuery += "SiteName,SMSAlert,StatusCode,DateOfOffence,CaseNo,IOContact,CapturedBy,ReportedBy,Datasource,Notes,";
         sQuery += "ShortEmailAlerts,LongEmailAlerts,Deleted,ListName,GUID,PlateStatus,Version,VehicleType,CrimeType,";
         sQuery += "ResidentFirstName, ResidentSurname, ResidentAddress, ResidentTelephone, ResidentCellphone, JSONData) ";
         sQuery += "VALUES(";
         sQuery += "?NumberPlate,";
         sQuery += "?Make,";
         sQuery += "?Model,";
         sQuery += "?Colour,";
         sQuery += "?VehicleFeatures,";
         sQuery += "?Level,";
         sQuery += "?Levels,";
         sQuery += "?SiteName,";
         sQuery += "?SMSAlert,";
         sQuery += "?StatusCode,";
         sQuery += "?DateOfOffence,";
         sQuery += "?CaseNo,";
         sQuery += "?IOContact,";
         sQuery += "?CapturedBy,";
         sQuery += "?ReportedBy,";
         sQuery += "?Datasource,";
         sQuery += "?Notes,";
         sQuery += "?ShortEmailAlerts,";
         sQuery += "?LongEmailAlerts,";
         sQuery += "?Deleted, ";
         sQuery += "?ListName, ";
         sQuery += "?GUID,?PlateStatus,?Version,?VehicleType,?CrimeType, ";
         sQuery += "?ResidentFirstName, ?ResidentSurname, ?ResidentAddress, ?ResidentTelephone, ?ResidentCellphone, ?JSONData ";
         // The column list and the VALUES list are in the same order, 32 entries each, so a column
         // added to one list has to be added at the same place in the other and then bound below.
         sQuery += ");";

         bool success = false;

         MySqlConnection mysqlconn = conn;

         try
         {
            if (mysqlconn == null)
            {
               mysqlconn = Connect();
            }

            if (mysqlconn != null)
            {
               using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, mysqlconn))
               {

                  // The plate is normalised before storage: " ab 12 cd " becomes "AB12CD". A null
                  // NumberPlate throws here, and only MySqlException is caught below.
                  string plate = vehicle.NumberPlate.ToUpper();
                  plate = plate.Trim();
                  plate = plate.Replace(" ", "");

                  commandDatabase.Parameters.AddWithValue("NumberPlate", plate);
                  commandDatabase.Parameters.AddWithValue("Make", vehicle.Make);
                  commandDatabase.Parameters.AddWithValue("Model", vehicle.Model);
                  commandDatabase.Parameters.AddWithValue("Colour", vehicle.Colour);
                  commandDatabase.Parameters.AddWithValue("VehicleFeatures", vehicle.VehicleFeatures);
                  // Level is always written as 0; the vehicle's level data goes into Levels,
                  // serialised by CreateLevelsString.
                  commandDatabase.Parameters.AddWithValue("Level", 0);
                  commandDatabase.Parameters.AddWithValue("Levels", CreateLevelsString(vehicle.Levels));
                  commandDatabase.Parameters.AddWithValue("SiteName", vehicle.SiteName);
                  string sms = vehicle.SMSAlert;
                  // Text over 200 characters is cut to its first 199 characters, so a
                  // 250-character alert is stored as 199 characters, while one of exactly 200 is
                  // stored unchanged.
                  if (sms != null && sms.Length > 200)
                  {
                     sms = sms.Substring(0, 199);
                  }
                  commandDatabase.Parameters.AddWithValue("SMSAlert", sms);
                  commandDatabase.Parameters.AddWithValue("StatusCode", vehicle.StatusCode);
                  commandDatabase.Parameters.AddWithValue("DateOfOffence", vehicle.DateOfOffence);
                  commandDatabase.Parameters.AddWithValue("CaseNo", vehicle.CaseNo);
                  commandDatabase.Parameters.AddWithValue("IOContact", vehicle.IOContact);
                  commandDatabase.Parameters.AddWithValue("CapturedBy", vehicle.CapturedBy);
                  commandDatabase.Parameters.AddWithValue("ReportedBy", vehicle.ReportedBy);
                  commandDatabase.Parameters.AddWithValue("Datasource", vehicle.DataSource);
                  commandDatabase.Parameters.AddWithValue("Notes", vehicle.Notes);
                  // The secondary email is stored in ShortEmailAlerts and the primary in
                  // LongEmailAlerts; readers of these columns must use the same mapping.
                  commandDatabase.Parameters.AddWithValue("ShortEmailAlerts", vehicle.SecondaryEmail);
                  commandDatabase.Parameters.AddWithValue("LongEmailAlerts", vehicle.PrimaryEmail);
                  // The bool is stored as 1 or 0.
                  commandDatabase.Parameters.AddWithValue("Deleted", vehicle.Deleted ? 1 : 0);
                  commandDatabase.Parameters.AddWithValue("ListName", vehicle.ListName);

                  commandDatabase.Parameters.AddWithValue("GUID", vehicle.VehicleGUID);
                  commandDatabase.Parameters.AddWithValue("PlateStatus", vehicle.PlateStatus);
                  commandDatabase.Parameters.AddWithValue("Version", vehicle.Version);
                  commandDatabase.Parameters.AddWithValue("VehicleType", vehicle.VehicleType);
                  commandDatabase.Parameters.AddWithValue("CrimeType", vehicle.CrimeType);

                  commandDatabase.Parameters.AddWithValue("ResidentFirstName", vehicle.ResidentFirstName);
                  commandDatabase.Parameters.AddWithValue("ResidentSurname", vehicle.ResidentSurname);
                  commandDatabase.Parameters.AddWithValue("ResidentAddress", vehicle.ResidentAddress);
                  commandDatabase.Parameters.AddWithValue("ResidentTelephone", vehicle.ResidentTelephone);
                  commandDatabase.Parameters.AddWithValue("ResidentCellphone", vehicle.ResidentCellphone);

                  commandDatabase.Parameters.AddWithValue("JSONData", vehicle.JSONData);

                  // LastInsertedId is read on the same command right after the insert, so it
                  // belongs to this row.
                  if (commandDatabase.ExecuteNonQuery() != 0)
                  {
                     vehicle.DatabaseID = commandDatabase.LastInsertedId;

                     GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "New Vehicle of interest: " + vehicle.DatabaseID + " - " + vehicle.NumberPlate);
                     success = true;
                  }
               }

               // success is set here even when the insert reported zero affected rows, so the
               // result means the statement ran without a MySqlException, not that a row was
               // confirmed.
               success = true;
            }
         }
         catch (MySqlException e)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error adding vehicle of interest:" + e.Message, e);
            // A rethrow happens only for a caller-supplied connection; a standalone insert logs
            // the error and returns false.
            if (conn != null)
            {
               throw;
            }
         }

         // Only a connection opened inside this method is closed, because a passed-in connection
         // still carries the caller's transaction.
         if (mysqlconn != null && conn == null)
         {
            mysqlconn.Close();
         }

         return success;
      }

      /// <summary>
      /// This is a soft delete keyed on vehicle.DatabaseID, so the row stays for history. The
      /// result is true once the UPDATE ran, even if no row matched, for example when DatabaseID
      /// was never filled in.
      /// </summary>
      public override bool DeleteVehicleOfInterest(VehicleOfInterest vehicle)
      {
         //Update the record to Deleted=1 (for history)
         string sQuery = "UPDATE VehicleOfInterest SET Deleted=1 WHERE ID=?ID";

         MySqlConnection conn = null;

         bool success = false;

         try
         {
            conn = Connect();

            if (conn != null)
            {
               using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, conn))
               {

                  commandDatabase.Parameters.AddWithValue("ID", vehicle.DatabaseID);

                  commandDatabase.ExecuteNonQuery();
               }

               success = true;
            }
         }
         catch (MySqlException e)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error deleting vehicle of interest:" + e.Message, e);
         }

         if (conn != null)
         {
            conn.Close();
         }

         return success;
      }

      /// <summary>
      /// Builds the detection details from the camera fields of the detection result, serialises
      /// them to JSON, gives this detection a fresh GUID and delegates the insert to the overload
      /// below. On success the new voi_detection ID is written back to dr.VerificationID; it is
      /// narrowed from long to int there. vvd stays null when the insert fails.
      /// </summary>
      public override bool RecordVehicleOfInterestDetection(VehicleOfInterest vehicle, DetectionResult dr, out VehicleVerificationDetails vvd)
      {
         VehicleOfInterestDetectionDetails detais = new VehicleOfInterestDetectionDetails();
         detais.CameraID = dr.CameraID;
         detais.ObvoBexID = dr.ObvoBexID;
         detais.Parameter1 = dr.CameraP1;
         detais.Parameter2 = dr.CameraP2;

         string detaisJSON = JsonConvert.SerializeObject(detais).ToString();
         vvd = null;

         string voiDetectionGUID = Guid.NewGuid().ToString();

         bool res = RecordVehicleOfInterestDetection(dr.DatabaseID, vehicle.DatabaseID, CreateLevelsString(vehicle.Levels), vehicle.VehicleGUID, detaisJSON, voiDetectionGUID, out vvd);

         if (vvd != null)
         {
            dr.VerificationID = (int)vvd.ID;
         }

         return res;
      }

      /// <summary>
      /// Inserts one voi_detection row linking an LPR entry to a vehicle of interest. On success
      /// vvd describes the new row, with its ID taken from LastInsertedId. Returns false with vvd
      /// null when there is no connection, no row is inserted or MySQL raises an error.
      /// </summary>
      public bool RecordVehicleOfInterestDetection(long lprentryID, long vehicleofinterestID, string levels, string voiGUID, string detectiondetails, string voiddetectionguid, out VehicleVerificationDetails vvd)
      {
         vvd = null;

         string sQuery = "INSERT INTO voi_detection (LPREntryID, VehicleOfInterestID, Levels, VehicleOfInterestGUID, DetectionDetails,VOIDetectionGUID)";

         sQuery += "VALUES(";
         sQuery += "?lprentryid,";
         // The parameter names are spelled "vehichleofinterest…" in both the SQL and the
         // AddWithValue calls below; they only have to match each other.
         sQuery += "?vehichleofinterestid,";
         sQuery += "?levels,";
         sQuery += "?vehichleofinterestguid, ?detectiondetails, ?voiddetectionguid);";

         MySqlConnection conn = null;

         bool success = false;

         try
         {
            conn = Connect();

            if (conn != null)
            {
               using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, conn))
               {

                  commandDatabase.Parameters.AddWithValue("lprentryid", lprentryID);
                  commandDatabase.Parameters.AddWithValue("vehichleofinterestid", vehicleofinterestID);
                  commandDatabase.Parameters.AddWithValue("levels", levels);
                  commandDatabase.Parameters.AddWithValue("vehichleofinterestguid", voiGUID);
                  commandDatabase.Parameters.AddWithValue("detectiondetails", detectiondetails);
                  commandDatabase.Parameters.AddWithValue("voiddetectionguid", voiddetectionguid);

                  if (commandDatabase.ExecuteNonQuery() != 0)
                  {
                     // VerificationStatus isn't part of the INSERT, so the stored row gets the
                     // column's default; "unknown" is set only on this in-memory object.
                     vvd = new VehicleVerificationDetails();
                     vvd.ID = commandDatabase.LastInsertedId;
                     vvd.DetectionID = lprentryID;
                     vvd.VehicleOfInterestID = vehicleofinterestID;
                     vvd.VerificationStatus = "unknown";
                     vvd.VOIDetectionGUID = voiddetectionguid;

                     GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "Verification ID: " + lprentryID, null, "Vehicle of interest identified");
                     success = true;
                  }
               }
            }
         }
         catch (MySqlException e)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error saving to database:" + e.Message, e);
         }

         if (conn != null)
         {
            conn.Close();
         }

         return success;
      }

      /// <summary>
      /// Changes a detection's verification status only while it is "unconfirmed" or "pending". The
      /// result is statusalreadyset for any other status, errorupdating when the row can't be read,
      /// there is no connection, the update doesn't hit exactly one row or MySQL raises an error,
      /// and noerror on success.
      /// </summary>
      public override VehicleVerificationUpdateStatus VerifyRecordVehicleOfInterestDetection(long VOIDetectionID, long UserID, string status, VehicleOfInterestDetectionDetails details = null)
      {
         VehicleVerificationUpdateStatus res = VehicleVerificationUpdateStatus.errorupdating;
         MySqlConnection conn = null;

         try
         {
            string detailsJSON = null;
            if (details != null)
            {
               detailsJSON = JSONUtilities.SerialiseToString(details);
            }

            VehicleOfInterestDetectionDetails dummy;
            // The current state is read first, on a separate connection, to tell an
            // already-verified detection apart from a failed update; the detection details it
            // returns are not needed here.
            VehicleVerificationDetails voi = GetVehicleVerification(VOIDetectionID, out dummy);
            if (voi != null)
            {
               if (voi.VerificationStatus == ("unconfirmed") || voi.VerificationStatus == ("pending"))
               {
                  string sQuery = "";

                  sQuery += "UPDATE voi_detection ";
                  sQuery += "SET ";
                  sQuery += "VerifiedByID = ?userid, ";
                  sQuery += "VerificationStatus = ?status, ";
                  // DetectionDetails is overwritten only when new details are given, and this test
                  // must match the one that binds ?detailsJSON below, or the statement would have
                  // an unbound parameter.
                  if (detailsJSON != null)
                  {
                     sQuery += "DetectionDetails = ?detailsJSON, ";
                  }
                  // The timestamp comes from the database server's clock, not the application's.
                  sQuery += "VerificationTime = NOW() ";
                  // The status condition is repeated in the WHERE clause, so if another caller
                  // verifies the row between the read above and this update, zero rows change and
                  // the result stays errorupdating instead of overwriting their decision.
                  sQuery += "WHERE ID = ?ID and VerificationStatus IN ('unconfirmed', 'pending'); ";

                  conn = Connect();

                  if (conn != null)
                  {
                     using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, conn))
                     {

                        commandDatabase.Parameters.AddWithValue("ID", VOIDetectionID);
                        commandDatabase.Parameters.AddWithValue("userid", UserID);
                        commandDatabase.Parameters.AddWithValue("status", status);
                        if (detailsJSON != null)
                        {
                           commandDatabase.Parameters.AddWithValue("detailsJSON", detailsJSON);
                        }

                        if (commandDatabase.ExecuteNonQuery() == 1)
                        {
                           GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "Verification successful by user with id:" + UserID);
                           res = VehicleVerificationUpdateStatus.noerror;
                        }
                        else
                        {
                           GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to update verification for user with id:" + UserID);
                        }
                     }
                  }
               }
               else
               {
                  res = VehicleVerificationUpdateStatus.statusalreadyset;
               }
            }
         }
         catch (MySqlException e)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error saving to database:" + e.Message, e);
         }

         if (conn != null)
         {
            conn.Close();
         }

         return res;
      }

      /// <summary>
      /// Convenience overload that passes DateTime.MinValue as the time hint.
      /// </summary>
      public override DetectionResult GetDetectionResult(long id, bool IncludeDetectionFrame = true, bool IncludeOtherFrames=true)
      {
         return GetDetectionResult(id, DateTime.MinValue, IncludeDetectionFrame, IncludeOtherFrames);
      }

      /// <summary>
      /// Loads one LPR entry with its frame geometry and, if asked, its images. The frame is LEFT
      /// JOINed, so an entry without a frame still loads, with its frame fields null. Returns null
      /// when nothing is found or there is no connection. Any exception is logged, and a result
      /// partly filled before the error is still returned.
      /// </summary>
      public override DetectionResult GetDetectionResult(long id, DateTime TimeHint, bool IncludeDetectionFrame = true, bool IncludeOtherFrames = true)
      {
         MySqlConnection conn = null;
         DetectionResult res = null;

         try
         {
            conn = Connect();

            if (conn != null)
            {
               string sQuery = "SELECT LPREntry.ID, LPRentry.NumberPlate, LPRentry.CameraName, LPRServerName, LPRServerType, DetectionTime, ";
               // When V1 is 8 or more the geometry columns are read with ST_AsText, otherwise with
               // AsText; both branches select the same aliases, so the reader code below serves
               // either one.
               if (V1 >= 8)
               {
                  sQuery += "LPRFrame.FrameWidth, LPRFrame.FrameHeight, ST_AsText(LPRFrame.DetectionBox) as DetectionBox, ";
                  // IFNULL turns a missing polygon or location into '', so those columns reach the
                  // parse helpers as empty text instead of being skipped by the IsFieldNull
                  // checks. DetectionBox has no IFNULL and can still be NULL.
                  sQuery += "IFNULL(ST_AsText(LPRFrame.PlatePolygon),'') as PlatePolygon, ";
                  sQuery += "IFNULL(ST_AsText(LPRFrame.DetectionAreaPolygon),'') as DetectionAreaPolygon, IFNULL(ST_AsText(Location),'') as Location, ";
               }
               else
               {
                  sQuery += "LPRFrame.FrameWidth, LPRFrame.FrameHeight, AsText(LPRFrame.DetectionBox) as DetectionBox, ";
                  sQuery += "IFNULL(AsText(LPRFrame.PlatePolygon),'') as PlatePolygon, ";
                  sQuery += "IFNULL(AsText(LPRFrame.DetectionAreaPolygon),'') as DetectionAreaPolygon, IFNULL(AsText(Location),'') as Location, ";
               }
               sQuery += "LPREntry.UploadServerCount, IFNULL(UploadServerIDs,'') as UploadServerIDs ";
               sQuery += "FROM LPREntry LEFT JOIN LPRFrame ON LPRentry.FrameID=LPRFrame.ID WHERE LPREntry.ID = ?id";

               using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, conn))
               {
                  // The timeout is 300 seconds, which allows for slow lookups on large LPREntry
                  // tables.
                  commandDatabase.CommandTimeout = 300;
                  commandDatabase.Parameters.AddWithValue("id", id);

                  using (MySqlDataReader reader = commandDatabase.ExecuteReader())
                  {
                     if (reader != null)
                     {
                        // A new result is built for each row read, so if several rows came back
                        // the last one would be returned.
                        while (reader.Read())
                        {
                           res = new DetectionResult();

                           res.DatabaseID = reader.GetInt32("ID");
                           res.NumberPlate = reader.GetString("NumberPlate");
                           res.CameraName = reader.GetString("CameraName");
                           res.LPRServerName = reader.GetString("LPRServerName");
                           res.LPRServerType = reader.GetString("LPRServerType");
                           res.DetectionTime = reader.GetDateTime("DetectionTime");
                           res.UploadServerCount = reader.GetInt32("UploadServerCount");
                           res.UploadServerIDs = reader.GetString("UploadServerIDs");

                           if (!IsFieldNull(reader, "FrameWidth"))
                           {
                              res.FrameWidth = reader.GetInt32("FrameWidth");
                           }

                           if (!IsFieldNull(reader, "FrameHeight"))
                           {
                              res.FrameHeight = reader.GetInt32("FrameHeight");
                           }
                           if (!IsFieldNull(reader, "DetectionBox"))
                           {
                              res.NumberPlateBoundingBox = GetBoundingBoxFromPolygonGeom(reader.GetString("DetectionBox"));
                           }

                           if (!IsFieldNull(reader, "DetectionAreaPolygon"))
                           {
                              res.CameraDetectionArea = ParsePolygonGeom(reader.GetString("DetectionAreaPolygon"));
                           }

                           if (!IsFieldNull(reader, "PlatePolygon"))
                           {
                              res.NumberPlatePolygon = ParsePolygonGeom(reader.GetString("PlatePolygon"));
                           }

                           if (!IsFieldNull(reader, "Location"))
                           {
                              // The point's X is the longitude and its Y the latitude.
                              PointF temp = ParsePointGeom(reader.GetString("Location"));
                              res.Latitude = temp.Y;
                              res.Longitude = temp.X;
                           }

                           //The frames are loaded separately
                           if (IncludeDetectionFrame)
                           {
                              // Each frame is fetched by a separate GetImage call keyed on the
                              // entry ID and wrapped in an Emgu Image; a missing image leaves that
                              // frame null.
                              Bitmap loadedImage = (Bitmap)GetImage(res.DatabaseID, DetectionFrameEnum.DetectionFrame);

                              if (loadedImage != null)
                              {
                                 res.DetectionFrame = new Image<Bgr, byte>(loadedImage);
                              }
                           }

                           // IncludeOtherFrames controls the next and previous frames together.
                           if (IncludeOtherFrames)
                           {
                              Bitmap loadedImage = (Bitmap)GetImage(res.DatabaseID, DetectionFrameEnum.NextFrame);

                              if (loadedImage != null)
                              {
                                 res.NextFrame = new Image<Bgr, byte>(loadedImage);
                              }

                              loadedImage = (Bitmap)GetImage(res.DatabaseID, DetectionFrameEnum.PreviousFrame);

                              if (loadedImage != null)
                              {
                                 res.PreviousFrame = new Image<Bgr, byte>(loadedImage);
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         catch (System.Exception ex)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
         }
         if (conn != null)
         {
            conn.Close();
         }
         return res;
      }

      /// <summary>
      /// Reads one voi_detection row by ID into a VehicleVerificationDetails and, when its
      /// DetectionDetails column holds JSON, also deserialises that into the out parameter. Both
      /// stay null when the row is missing or reading fails; database and JSON errors are both
      /// logged rather than thrown.
      /// </summary>
      public override VehicleVerificationDetails
          GetVehicleVerification(long id, out VehicleOfInterestDetectionDetails detectionresultdetails)
      {
         detectionresultdetails = null;
         MySqlConnection conn = null;
         VehicleVerificationDetails voi = null;

         string sQuery = "SELECT ID,LPREntryID,VehicleOfInterestID,VerifiedByID,VerificationTime,VerificationStatus,DetectionDetails,VOIDetectionGUID FROM voi_detection WHERE ID=?id";
         try
         {
            conn = Connect();

            if (conn != null)
            {
               using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, conn))
               {
                  commandDatabase.Parameters.AddWithValue("id", id);

                  using (MySqlDataReader reader = commandDatabase.ExecuteReader())
                  {
                     if (reader != null)
                     {
                        // If several rows matched, the last one wins for both outputs.
                        while (reader.Read())
                        {
                           voi = new VehicleVerificationDetails();
                           voi.ID = GetInt32(reader, "ID");
                           voi.DetectionID = GetInt32(reader, "LPREntryID");
                           voi.VehicleOfInterestID = GetInt32(reader, "VehicleOfInterestID");
                           voi.VerifiedByID = GetInt32(reader, "VerifiedByID");
                           voi.VerificationTime = GetDateTime(reader, "VerificationTime");
                           voi.VerificationStatus = GetString(reader, "VerificationStatus");
                           voi.VOIDetectionGUID = GetString(reader, "VOIDetectionGUID");

                           string dummy = GetString(reader, "DetectionDetails");
                           // A NULL DetectionDetails leaves the out parameter null while the
                           // verification itself is still returned.
                           if (dummy != null)
                           {
                              detectionresultdetails = JsonConvert.DeserializeObject<VehicleOfInterestDetectionDetails>(dummy);
                           }
                        }
                     }
                  }
               }
            }
         }
         catch (MySqlException e)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting verification details:" + e.Message, e);
         }
         catch (Exception e)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting verification details:" + e.Message, e);
         }
         if (conn != null)
         {
            conn.Close();
         }

         return voi;
      }

      /// <summary>
      /// Returns the users not marked deleted, ordered by username. Password and Pin values are
      /// returned in plain form: values stored with an "EN:" prefix are decrypted, and any other
      /// value is passed through as read. On no connection or a MySqlException the list is returned
      /// empty or as far as it was filled.
      /// </summary>
      public override List<UserDetails> GetUserList()
      {
         MySqlConnection conn = null;
         List<UserDetails> users = new List<UserDetails>();

         string sQuery = @"SELECT ID, Username, Password, Fullname, Deleted, Active, Email, Permissions, PhoneNumber, SeldelorRegistered,Pin
                  FROM users WHERE Deleted = 0 ORDER BY Username";
         try
         {
            conn = Connect();

            if (conn != null)
            {
               using (MySqlCommand commandDatabase = new MySqlCommand(sQuery, conn))
               {
                  using (MySqlDataReader reader = commandDatabase.ExecuteReader())
                  {
                     if (reader != null)
                     {
                        while (reader.Read())
                        {
                           UserDetails dets = new UserDetails();
                           dets.ID = GetInt32(reader, "ID");
                           dets.Username = GetString(reader, "Username");
                           dets.Password = GetString(reader, "Password");
                           // Only values starting with "EN:" are treated as encrypted, and the
                           // whole string, prefix included, is passed to Decrypt.
                           if (dets.Password != null && dets.Password.StartsWith("EN:"))
                           {
                              dets.Password = StringEncryptor.Decrypt(dets.Password);
                           }
                           dets.Fullname = GetString(reader, "Fullname");
                           dets.Email = GetString(reader, "Email");
                           dets.Permissions = GetString(reader, "Permissions");
                           dets.Deleted = GetBool(reader, "Deleted");
                           dets.Active = GetBool(reader, "Active");
                           dets.TelephoneNumber = GetString(reader, "PhoneNumber");
                           dets.IsSeldelorRegistered = GetBool(reader, "SeldelorRegistered");
                           dets.Pin = GetString(reader, "Pin");
                           if (dets.Pin != null && dets.Pin.StartsWith("EN:"))
                           {
                              dets.Pin = StringEncryptor.Decrypt(dets.Pin);
                           }
                           users.Add(dets);
                        }
                     }
                  }
               }
            }
         }
         catch (MySqlException e)
         {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error saving to database:" + e.Message, e);
         }
         if (conn != null)
         {
            conn.Close();
         }

         return users;
      }

      /// <summary>
      /// Soft-deletes by setting the flag and saving the whole record through UpdateUser, so
      /// GetUserList's Deleted = 0 filter leaves the user out once the update is stored. The flag
      /// is set on the caller's object before the write, so it stays true even if UpdateUser
      /// returns false.
      /// </summary>
      public override bool DeleteUser (UserDetails user)
      {
         user.Deleted = true;
         return UpdateUser(user);
      }
   }
}
