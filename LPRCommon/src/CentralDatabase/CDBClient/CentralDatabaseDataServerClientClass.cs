/*
 * The site side of the central database's socket server (port 6285), used by a data server's
 * ObvoBex data sync. It logs in with the site token of its connection settings (no username), sends
 * every plate read as a PLATEQUERY and VOI verification changes as VOIDETECTIONVERIFICATIONREQUEST,
 * and raises an event for each plate query result, VOI database hit, verification response and SQL
 * query the server sends. Requests the server makes of the site (detection images and the data
 * server's configuration) are answered from the DataServerClass it was given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using LPRCommon.CentralDatabase.Types;
using LPRCommon.Config;
using LPRCommon.DataServer;
using LPRCommon.Database;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.CentralDatabase.CDBClient
{
    public class CentralDatabaseDataServerClientClass : CDBBaseClientClass
    {
        public delegate void PlateQueryResultHandler(LPRCommon.CentralDatabase.Types.PlateQueryResult result);
        public delegate void VOIDatabaseHitProcessorHandler(VOIDatabaseHit result);
        public delegate void VOIDetectionVerificationResultHandler(VOIDetectionVerificationClass vdv);
        public delegate void ObvoBexSQLQueryProcessorHandler(ObvoBexSQLQuery query);

        public event PlateQueryResultHandler PlateQueryResult;
        public event VOIDatabaseHitProcessorHandler VOIDatabaseHitProcessor;
        public event VOIDetectionVerificationResultHandler VOIDetectionVerificationResult;
        public event ObvoBexSQLQueryProcessorHandler ObvoBexSQLQueryProcessor;

        protected DataServerClass DataServer;

        /// <summary>
        /// A site logs in by token only: the server takes the token path when no username is sent.
        /// </summary>
        public CentralDatabaseDataServerClientClass(ObvoBexConnectionConfig conf, DataServerClass dataserver) : base(conf, "", "")
        {
            DataServer = dataserver;
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(PLATEQUERYRESULT, PlateQueryResultCallback));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VOIDATABASEHIT, VOIDatabaseHitCallback));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VOIDETECTIONVERIFICATIONRESPONSE, VOIDetectionVerificationCallback));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(SQLQUERY, SQLQueryCallback));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(VEHICLEIMAGEREQUEST, VehicleImageRequestCallback));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(GETDATASERVERCONFIGURATIONREQUEST, GetDataServerConfigurationCallback));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(UPDATEDATASERVERCONFIGURATIONREQUEST, UpdateDataServerConfigurationCallback));
        }

        /// <summary>
        /// Sends one plate read for checking against the site's VOI databases; the answer comes back
        /// through PlateQueryResult. The read's camera ID must be the number the site record gives
        /// the camera.
        /// </summary>
        public bool NewLPRResult(DetectionResult dr, bool historical)
        {
            PlateQuery query = new PlateQuery();
            query.NumberPlate = dr.NumberPlate;
            int cameraid;
            query.CameraID = int.TryParse(dr.CameraID, out cameraid) ? cameraid : 0;
            query.DetectionTime = dr.DetectionTime;
            query.DetectionID = dr.DatabaseID;
            query.Token = Config.UserToken;
            query.Latitude = dr.Latitude;
            query.Longitude = dr.Longitude;
            query.HistoricalData = historical;
            return SendData(CreateResponseStringWithHeader(PLATEQUERY, query, 0));
        }

        public bool NewVOIDetectionVerificationMessage(VOIDetectionVerificationClass vdv)
        {
            return SendData(CreateResponseStringWithHeader(VOIDETECTIONVERIFICATIONREQUEST, vdv, 0));
        }

        public bool SendSQLResponse(ObvoBexSQLResponse response)
        {
            return SendData(CreateResponseStringWithHeader(SQLQUERYRESPONSE, response, 0));
        }

        protected CDBCommunicationPacket PlateQueryResultCallback(string command, object obj, int messageid)
        {
            LPRCommon.CentralDatabase.Types.PlateQueryResult result = obj as LPRCommon.CentralDatabase.Types.PlateQueryResult;
            if (result != null)
            {
                PlateQueryResult?.Invoke(result);
            }
            return null;
        }

        protected CDBCommunicationPacket VOIDatabaseHitCallback(string command, object obj, int messageid)
        {
            VOIDatabaseHit hit = obj as VOIDatabaseHit;
            if (hit != null)
            {
                VOIDatabaseHitProcessor?.Invoke(hit);
            }
            return null;
        }

        protected CDBCommunicationPacket VOIDetectionVerificationCallback(string command, object obj, int messageid)
        {
            VOIDetectionVerificationClass vdv = obj as VOIDetectionVerificationClass;
            if (vdv != null)
            {
                VOIDetectionVerificationResult?.Invoke(vdv);
            }
            return null;
        }

        protected CDBCommunicationPacket SQLQueryCallback(string command, object obj, int messageid)
        {
            ObvoBexSQLQuery query = obj as ObvoBexSQLQuery;
            if (query != null)
            {
                ObvoBexSQLQueryProcessor?.Invoke(query);
            }
            return null;
        }

        /// <summary>
        /// Answers with the detection frame of the asked detection and the plate's rectangle, or
        /// with a Status text when the site has no such image.
        /// </summary>
        protected CDBCommunicationPacket VehicleImageRequestCallback(string command, object obj, int messageid)
        {
            VehicleDetectionImage request = obj as VehicleDetectionImage;
            if (request == null)
            {
                return null;
            }
            VehicleDetectionImage result = new VehicleDetectionImage();
            result.SiteGUID = request.SiteGUID;
            result.DetectionID = request.DetectionID;
            result.RequestedImage = request.RequestedImage;
            result.Status = "Image not found.";
            try
            {
                RectangleF platerect;
                byte[] jpg = DataServer.Database.GetImageJPGWithPlateRectangle(request.DetectionID, out platerect);
                if (jpg != null)
                {
                    using (Image img = Image.FromStream(new MemoryStream(jpg)))
                    {
                        result.ImageWidth = img.Width;
                        result.ImageHeight = img.Height;
                    }
                    result.ImageData = jpg;
                    result.NumberPlateRect = Rectangle.Round(platerect);
                    result.Status = "OK";
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error reading image for the LPR Vault: " + ex.Message, ex);
                result.Status = "Error reading image: " + ex.Message;
            }
            return CreateResponseStringWithHeader(VEHICLEIMAGERESULT, result, messageid);
        }

        /// <summary>
        /// Answers with the data server's configuration as XML.
        /// </summary>
        protected CDBCommunicationPacket GetDataServerConfigurationCallback(string command, object obj, int messageid)
        {
            DataServerConfiguration config = (obj as DataServerConfiguration) ?? new DataServerConfiguration();
            try
            {
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlTextWriter xw = new XmlTextWriter(sw))
                    {
                        xw.Formatting = System.Xml.Formatting.Indented;
                        new XmlSerializer(DataServer.Configuration.GetType()).Serialize(xw, DataServer.Configuration);
                    }
                    config.ConfigXML = sw.ToString();
                }
                config.Status = "OK";
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error serialising the configuration for the LPR Vault: " + ex.Message, ex);
                config.Status = "Unable to read the configuration: " + ex.Message;
            }
            return CreateResponseStringWithHeader(GETDATASERVERCONFIGURATIONRESPONSE, config, messageid);
        }

        /// <summary>
        /// Remote changes to the configuration are refused: the data server's configuration is
        /// changed on the data server itself.
        /// </summary>
        protected CDBCommunicationPacket UpdateDataServerConfigurationCallback(string command, object obj, int messageid)
        {
            DataServerConfiguration config = (obj as DataServerConfiguration) ?? new DataServerConfiguration();
            config.Status = "This data server does not accept configuration changes from the LPR Vault.";
            return CreateResponseStringWithHeader(UPDATEDATASERVERCONFIGURATIONRESPONSE, config, messageid);
        }
    }
}
