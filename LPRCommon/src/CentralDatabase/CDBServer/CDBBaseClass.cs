/*
 * Decodes command packets, dispatches them to registered handlers and builds reply packets. Each
 * packet's command is lowercased and looked up in ObjectTypesForCommands to pick the type its JSON
 * payload is deserialized into, with decryption first when the payload starts with "EN:".
 * ProcessPacket then calls the first matching handler in CommandHandlers and returns that
 * handler's reply packet. Replies come from CreateResponseStringWithHeader, which encrypts the
 * payload once an encrypted incoming payload has set UseEncryption, so decoding and replying share
 * that flag. SplitIntoPackets is separate: it cuts received text into packet strings at each
 * PacketDivider.
 */
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Security;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace LPRCommon.CentralDatabase.CDBServer
{
    /// <summary>
    /// Each instance keeps its own handler list, command-to-type table and encryption flag, so
    /// encryption is switched on per instance rather than globally.
    /// </summary>
    public class CDBBaseClass
    {
        /// <summary>
        /// Command names carried in a packet's Command field. An incoming command is lowercased
        /// before it is compared with these values and with handler keys. Most come as a request
        /// and its reply, such as GETUSERLIST and USERLIST.
        /// </summary>
        public static string PLATEQUERYRESULT = "platequeryresult";
        public static string PLATEQUERY = "platequery";
        public static string GETUSERLIST = "getuserlist";
        /// <summary>
        /// The _V2 names are separate commands: the table below maps them to filter types
        /// (UserFilter, SiteFilter, VOIDatabaseFilter), while the original names map to the entity
        /// types User, Site and VOIDatabase.
        /// </summary>
        public static string GETUSERLIST_V2 = "getuserlist_v2";
        public static string USERLIST = "userlist";
        public static string ADDUSER = "adduser";
        public static string UPDATEUSER = "updateuser";
        public static string DELETEUSER = "deleteuser";
        public static string UPDATEUSERGROUPMEMBERSHIPFORUSER = "updateusergroupmembershipforuser";
        public static string GETUSERGROUPLIST = "getusergrouplist";
        public static string USERGROUPLIST = "usergrouplist";
        public static string ADDUSERGROUP = "addusergroup";
        public static string UPDATEUSERGROUP = "updateusergroup";
        public static string DELETEUSERGROUP = "deleteusergroup";

        public static string GETSITELIST = "getsitelist";
        public static string GETSITELIST_V2 = "getsitelist_v2";
        public static string SITELIST = "sitelist";
        public static string ADDSITE = "addsite";
        public static string UPDATESITE = "updatesite";
        public static string DELETESITE = "deletesite";

        public static string GETCAMERALIST = "getcameralist";
        public static string CAMERALIST = "cameralist";
        public static string ADDCAMERA = "addcamera";
        public static string DELETECAMERA = "deletecamera";
        public static string UPDATECAMERA = "updatecamera";


        public static string GETSEARCHABLESITEDETAILS = "getsearchablesitedetails";
        public static string SEARCHABLESITEDETAILS = "searchablesitedetails";

        public static string VEHICLESEARCH = "vehiclesearch";
        public static string VEHICLESEARCHLIST = "vehiclesearchlist";
        public static string VEHICLESEARCHSUBMITTED = "vehiclesearchsubmitted";

        public static string GETIMAGE = "getimage";

        public static string GETSTATISTICS = "getstatistics";

        public static string LOGINDETAILS = "logindetails";
        public static string LOGINSTATUS = "loginstatus";

        /// <summary>
        /// Used for error replies, and reported as the command by both ExtractBodyObject overloads
        /// when a packet cannot be decoded before its command is read.
        /// </summary>
        public static string STATUSMESSAGE = "statusmessage";

        public static string GETVOILIST = "getvoilist";
        public static string VOILIST = "voilist";
        public static string ADDVOI = "addvoi";
        public static string UPDATEVOI = "updatevoi";
        public static string UPDATEBULKVOI = "updatebulkvoi";
        public static string DELETEVOI = "deletevoi";
        public static string DELETEVOIS = "deletevois";

        public static string GETVOIDATABASELIST = "getvoidatabaselist";
        public static string GETVOIDATABASELIST_V2 = "getvoidatabaselist_v2";
        public static string VOIDATABASELIST = "voidatabaselist";
        public static string ADDVOIDATABASE = "addvoidatabase";
        public static string UPDATEVOIDATABASE = "updatevoidatabase";
        public static string DELETEVOIDATABASE = "deletevoiddatabase";

        public static string VEHICLEIMAGEREQUEST = "vehicleimagerequest";
        public static string VEHICLEIMAGERESULT = "vehicleimageresult";

        public static string GETSERVERCONFIGURATION = "getserverconfiguration";
        public static string UPDATESERVERCONFIGURATION = "updateserverconfiguration";
        public static string SERVERCONFIGURATION = "serverconfiguration";

        public static string GETVOIAUTOCOMPLETE = "getvoiautocomplete";
        public static string VOIAUTOCOMPLETE = "voiautocomplete";

        public static string VOIDATABASEHIT = "voidatabasehit";


        public static string GETCAMERASTATISTICS = "getcamerastatistics";
        public static string CAMERASTATISTICS = "camerastatistics";

        public static string GETAUDITOBJECTS = "getauditobjects";
        public static string AUDITOBJECTS = "auditobjects";

        public static string CHANGEPASSWORD = "changepassword";
        public static string PASSWORDUPDATED = "passwordupdated";

        public static string GETDASHBOARDINFO = "getdashboardinfo";
        public static string DASHBOARDINFO = "dashboardinfo";

        /// <summary>
        /// Both heartbeat commands map to a null type in the table, so with an empty payload the
        /// object handed to the handler is null.
        /// </summary>
        public static string HEARTBEAT = "heartbeat";
        public static string HEARTBEATRESPONSE = "heartbeatresponse";

        public static string REPORTREQUEST = "reportrequest";
        public static string REPORTRESPONSE = "reportresponse";

        public static string UPDATESITESTATUS = "updatesitestatus";

        public static string GETDATASERVERCONFIGURATIONREQUEST= "getdataserverconfigurationrequest";
        public static string GETDATASERVERCONFIGURATIONRESPONSE = "getdataserverconfigurationresponse";

        public static string UPDATEDATASERVERCONFIGURATIONREQUEST = "updatedataserverconfigurationrequest";
        public static string UPDATEDATASERVERCONFIGURATIONRESPONSE = "updatedataserverconfigurationresponse";

        public static string GETDATASTORELIST = "getdatastorelist";
        public static string DATASTORELIST = "datastorelist";

        public static string SITEMONITORINGSTATUS = "sitemonitoringstatus";
        
        public static string VOIDETECTIONVERIFICATIONREQUEST = "voidetectionverificationrequest";
        public static string VOIDETECTIONVERIFICATIONRESPONSE = "voidetectionverificationresponse";


        public static string SQLQUERY = "sqlquery";
        public static string SQLQUERYRESPONSE = "sqlqueryresponse";

        /// <summary>
        /// One row of the command-to-type table: a command string and the type its JSON payload is
        /// deserialized into. A null ObjectType is used for commands such as HEARTBEAT,
        /// GETSTATISTICS and GETDASHBOARDINFO.
        /// </summary>
        protected class CommandJSONTypeClass
        {
            public string command;
            public Type ObjectType;
        }

        /// <summary>
        /// Handler registrations as (command, callback) pairs, searched in list order by
        /// ProcessPacket. The first pair whose key equals the lowercased command handles it, so any
        /// later pair with the same key is never called.
        /// </summary>
        protected List<KeyValuePair<string, CommandCallbackHandler>> CommandHandlers;

        /// <summary>
        /// Searched linearly by both ExtractBodyObject overloads, stopping at the first matching
        /// command, so a duplicate command would resolve to the earlier row. A command with no row
        /// still decodes with a true result and a null object. Several commands share a type; for
        /// example ADDSITE, UPDATESITE and DELETESITE all decode into Site.
        /// </summary>
        protected List<CommandJSONTypeClass> ObjectTypesForCommands = new List<CommandJSONTypeClass>
        {
            new CommandJSONTypeClass { command = PLATEQUERYRESULT, ObjectType = typeof(PlateQueryResult) },
            new CommandJSONTypeClass { command = PLATEQUERY, ObjectType = typeof(PlateQuery) },
            new CommandJSONTypeClass { command = LOGINDETAILS, ObjectType = typeof(LoginDetails) },
            new CommandJSONTypeClass { command = LOGINSTATUS, ObjectType = typeof(LoginStatus) },
            new CommandJSONTypeClass { command = STATUSMESSAGE, ObjectType = typeof(StatusMessage) },
            new CommandJSONTypeClass { command = ADDSITE, ObjectType = typeof(Site) },
            new CommandJSONTypeClass { command = UPDATESITE, ObjectType = typeof(Site) },
            new CommandJSONTypeClass { command = DELETESITE, ObjectType = typeof(Site) },
            new CommandJSONTypeClass { command = GETSITELIST, ObjectType = typeof(Site) },
            new CommandJSONTypeClass { command = GETSITELIST_V2, ObjectType = typeof(SiteFilter) },

            new CommandJSONTypeClass { command = SITELIST, ObjectType = typeof(SiteList) },
            new CommandJSONTypeClass { command = GETUSERLIST, ObjectType = typeof(User) },
            new CommandJSONTypeClass { command = GETUSERLIST_V2, ObjectType = typeof(UserFilter) },

            new CommandJSONTypeClass { command = USERLIST, ObjectType = typeof(UserList) },
            new CommandJSONTypeClass { command = ADDUSER, ObjectType = typeof(User) },
            new CommandJSONTypeClass { command = UPDATEUSER, ObjectType = typeof(User) },
            new CommandJSONTypeClass { command = DELETEUSER, ObjectType = typeof(User) },
            new CommandJSONTypeClass { command = UPDATEUSERGROUPMEMBERSHIPFORUSER, ObjectType = typeof(UserGroupMembershipForUser) },
            new CommandJSONTypeClass { command = GETUSERGROUPLIST, ObjectType = typeof(UserGroupFilter) },
            new CommandJSONTypeClass { command = USERGROUPLIST, ObjectType = typeof(UserGroupList) },
            new CommandJSONTypeClass { command = ADDUSERGROUP, ObjectType = typeof(UserGroup) },
            new CommandJSONTypeClass { command = UPDATEUSERGROUP, ObjectType = typeof(UserGroup) },
            new CommandJSONTypeClass { command = DELETEUSERGROUP, ObjectType = typeof(UserGroup) },

            new CommandJSONTypeClass { command = GETCAMERALIST, ObjectType = typeof(CameraFilter) },
            new CommandJSONTypeClass { command = CAMERALIST, ObjectType = typeof(CameraList) },
            new CommandJSONTypeClass { command = ADDCAMERA, ObjectType = typeof(Camera) },
            new CommandJSONTypeClass { command = UPDATECAMERA, ObjectType = typeof(Camera) },
            new CommandJSONTypeClass { command = DELETECAMERA, ObjectType = typeof(Camera) },

            new CommandJSONTypeClass { command = GETSEARCHABLESITEDETAILS, ObjectType = null },
            new CommandJSONTypeClass { command = SEARCHABLESITEDETAILS, ObjectType = typeof(SearchableSites) },

            new CommandJSONTypeClass { command = VEHICLESEARCHLIST, ObjectType = typeof(VehicleSearchResult) },
            new CommandJSONTypeClass { command = VEHICLESEARCH, ObjectType = typeof(VehicleSearchParameters) },
            new CommandJSONTypeClass { command = VEHICLESEARCHSUBMITTED, ObjectType = typeof(VehicleSearchSubmitted) },

            new CommandJSONTypeClass { command = GETSTATISTICS, ObjectType = null },

            new CommandJSONTypeClass { command = GETVOILIST, ObjectType = typeof(VOIFilter) },
            new CommandJSONTypeClass { command = VOILIST, ObjectType = typeof(VOIList) },
            new CommandJSONTypeClass { command = ADDVOI, ObjectType = typeof(VOI) },
            new CommandJSONTypeClass { command = UPDATEVOI, ObjectType = typeof(VOI) },
            new CommandJSONTypeClass { command = UPDATEBULKVOI, ObjectType = typeof(List<VOI>) },
            new CommandJSONTypeClass { command = DELETEVOI, ObjectType = typeof(VOI) },
            new CommandJSONTypeClass { command = DELETEVOIS, ObjectType = typeof(List<VOI>) },

            new CommandJSONTypeClass { command = GETVOIDATABASELIST, ObjectType = typeof(VOIDatabase) },
            new CommandJSONTypeClass { command = GETVOIDATABASELIST_V2, ObjectType = typeof(VOIDatabaseFilter) },

            new CommandJSONTypeClass { command = VOIDATABASELIST, ObjectType = typeof(VOIDatabaseList) },
            new CommandJSONTypeClass { command = ADDVOIDATABASE, ObjectType = typeof(VOIDatabase) },
            new CommandJSONTypeClass { command = UPDATEVOIDATABASE, ObjectType = typeof(VOIDatabase) },
            new CommandJSONTypeClass { command = DELETEVOIDATABASE, ObjectType = typeof(VOIDatabase) },

            new CommandJSONTypeClass { command = VEHICLEIMAGEREQUEST, ObjectType = typeof(VehicleDetectionImage) },
            new CommandJSONTypeClass { command = VEHICLEIMAGERESULT, ObjectType = typeof(VehicleDetectionImage) },

            new CommandJSONTypeClass { command = UPDATESERVERCONFIGURATION, ObjectType = typeof(ServerConfiguration) },
            new CommandJSONTypeClass { command = GETSERVERCONFIGURATION, ObjectType = null },
            new CommandJSONTypeClass { command = SERVERCONFIGURATION, ObjectType = typeof(ServerConfiguration) },

            new CommandJSONTypeClass { command = GETVOIAUTOCOMPLETE, ObjectType = typeof(VOIAutoComplete) },
            new CommandJSONTypeClass { command = VOIAUTOCOMPLETE, ObjectType = typeof(VOIAutoComplete) },

            new CommandJSONTypeClass { command = VOIDATABASEHIT, ObjectType = typeof(VOIDatabaseHit) },

            new CommandJSONTypeClass { command = GETCAMERASTATISTICS, ObjectType = typeof(CameraStatisticsRequest) },
            new CommandJSONTypeClass { command = CAMERASTATISTICS, ObjectType = typeof(CameraStatisticsForSitesResult) },

            new CommandJSONTypeClass { command = GETAUDITOBJECTS, ObjectType = typeof(AuditObjectRequest) },
            new CommandJSONTypeClass { command = AUDITOBJECTS, ObjectType = typeof(AuditObjectResults) },

            new CommandJSONTypeClass { command = CHANGEPASSWORD, ObjectType = typeof(GenericCommandParameters) },
            new CommandJSONTypeClass { command = PASSWORDUPDATED, ObjectType = typeof(GenericCommandParameters) },

            new CommandJSONTypeClass { command = GETDASHBOARDINFO, ObjectType = null },
            new CommandJSONTypeClass { command = DASHBOARDINFO, ObjectType = typeof(DashboardResults) },

            new CommandJSONTypeClass { command = HEARTBEAT, ObjectType = null },
            new CommandJSONTypeClass { command = HEARTBEATRESPONSE, ObjectType = null },

            new CommandJSONTypeClass { command = REPORTREQUEST, ObjectType = typeof(ReportRequest) },
            new CommandJSONTypeClass { command = REPORTRESPONSE, ObjectType = typeof(ReportResponse) },

            new CommandJSONTypeClass { command = UPDATESITESTATUS, ObjectType = typeof(SiteStatus) },

            new CommandJSONTypeClass { command = GETDATASERVERCONFIGURATIONREQUEST, ObjectType = typeof(DataServerConfiguration) },
            new CommandJSONTypeClass { command = GETDATASERVERCONFIGURATIONRESPONSE, ObjectType = typeof(DataServerConfiguration) },

            new CommandJSONTypeClass { command = UPDATEDATASERVERCONFIGURATIONREQUEST, ObjectType = typeof(DataServerConfiguration) },
            new CommandJSONTypeClass { command = UPDATEDATASERVERCONFIGURATIONRESPONSE, ObjectType = typeof(DataServerConfiguration) },

            new CommandJSONTypeClass { command = GETDATASTORELIST, ObjectType = null },
            new CommandJSONTypeClass { command = DATASTORELIST, ObjectType = typeof(DataStoreList) },

            new CommandJSONTypeClass { command = VOIDETECTIONVERIFICATIONREQUEST, ObjectType = typeof(VOIDetectionVerificationClass) },
            new CommandJSONTypeClass { command = VOIDETECTIONVERIFICATIONRESPONSE, ObjectType = typeof(VOIDetectionVerificationClass) },

            new CommandJSONTypeClass { command = SQLQUERY, ObjectType = typeof(ObvoBexSQLQuery) },
            new CommandJSONTypeClass { command = SQLQUERYRESPONSE, ObjectType = typeof(ObvoBexSQLResponse) },
        };

        /// <summary>
        /// Separator expected after every packet in a received stream. SplitIntoPackets cuts the
        /// text at each occurrence and keeps anything after the last one as incomplete.
        /// </summary>
        public static string PacketDivider = "0xABCDEFEDCBAx0";

        /// <summary>
        /// Text after the last divider of a read, which SplitIntoPackets puts in front of the next one.
        /// </summary>
        protected string UnfinishedPacket = "";

        /// <summary>
        /// Every handler receives the lowercased command, the decoded payload object (null when the
        /// payload was empty or the command has no table row) and the sender's message id. It
        /// returns the reply packet, which ProcessPacket passes back unchanged, or null.
        /// </summary>
        protected delegate CDBCommunicationPacket CommandCallbackHandler(string command, object obj, int messageid);

        /// <summary>
        /// Starts false and is set by either ExtractBodyObject overload when a payload begins with
        /// "EN:". Nothing in this class clears it, so every reply built afterwards by
        /// CreateResponseStringWithHeader is encrypted.
        /// </summary>
        protected bool UseEncryption;
        /// <summary>
        /// The handler list starts empty, so ProcessPacket logs a missing-handler error for every
        /// command until pairs are added to CommandHandlers.
        /// </summary>
        public CDBBaseClass()
        {
            UseEncryption = false;
            CommandHandlers = new List<KeyValuePair<string, CommandCallbackHandler>>();
        }

        /// <summary>
        /// Create a response using the object
        /// </summary>
        /// <param name="command">The command that should be used in the response</param>
        /// <param name="obj">The object to be converted into JSON</param>
        /// <param name="messageid">The message id</param>
        /// <returns>A formatted response string or null in the case of an error.</returns>
        protected CDBCommunicationPacket CreateResponseStringWithHeader(string command, object obj, int messageid = 0)
        {
            // Example: a StatusMessage object with UseEncryption false gives Payload set to its
            // JSON, PayloadType set to its full type name including namespace, and the given
            // message id. With obj null, the payload stays empty and PayloadType is left unset.
            try
            {
                // When there is no object the payload is an empty string, not null, so a receiver
                // that tests Payload.Length sees zero and skips deserialization.
                string JSON = "";
                if (obj != null)
                {
                    JSON = JsonConvert.SerializeObject(obj).ToString();
                    // Only the serialized JSON is encrypted; Command, PayloadType and MessageID
                    // stay readable in the packet.
                    if (UseEncryption)
                        JSON = StringEncryptionClass.DefaultEncryptor.Encrypt(JSON);
                }

                CDBCommunicationPacket Packet = new CDBCommunicationPacket();
                Packet.Command = command;
                Packet.Payload = JSON;
                if(obj != null)
                    Packet.PayloadType = obj.GetType().ToString();
                // Carries the request's message id back in the reply; when no id is given, the
                // default 0 is used.
                Packet.MessageID = messageid;

                return Packet;
            }
            catch (Exception ex)
            {
                // Serialization or encryption failures are logged and turned into a null return
                // instead of an exception.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error creating JSON response string: " + ex.Message, ex);
            }

            return null;
        }

        /// <summary>
        /// Extract body object 
        /// New format using internal communication packet object
        /// </summary>
        /// <param name="packet">The packet containing the JSON data</param>
        /// <param name="command">Out command parameter.</param>
        /// <param name="obj">Out object parameter.</param>
        /// <param name="messageid">Out messageid parameter.</param>
        /// <returns>True if the packet was decoded, otherwise false.</returns>
        protected bool ExtractBodyObject(CDBCommunicationPacket packet, out string command, out object obj, out int messageid)
        {
            // The out values are preset to an error StatusMessage, message id -1 and
            // STATUSMESSAGE, so a null packet returns false with that error status. An exception
            // inside the try may instead leave obj null and command already set to the packet's
            // command.
            command = "";
            obj = new StatusMessage { Message = "Error decoding packet.", Description = "The packet was corrupt or incorrectly formatted." };
            messageid = -1;
            command = STATUSMESSAGE;

            if (packet == null)
                return false;

            // Decoded dates are converted to local time. The string overload passes no settings,
            // so the same date can come out with a different DateTimeKind depending on which
            // format carried it.
            JsonSerializerSettings DeserializationSettings = new JsonSerializerSettings();
            DeserializationSettings.DateTimeZoneHandling = DateTimeZoneHandling.Local;

            try
            {
                // The message id is copied before the payload is decoded, so it is kept even when
                // decoding later fails, and the error reply from ProcessPacket can carry it. A
                // null Command throws here and gives a false result.
                command = packet.Command.ToLower();
                messageid = packet.MessageID;

                // Cleared here, so a command with no table row, or one with an empty payload,
                // comes back as null with a true result rather than as the error status.
                obj = null;
                foreach (CommandJSONTypeClass CommandAndType in ObjectTypesForCommands)
                {
                    if (command == CommandAndType.command)
                    {
                        Type ObjectTypeForCommand = CommandAndType.ObjectType;
                        // An empty payload skips deserialization entirely. A null Payload throws
                        // here, is caught, and gives a false result.
                        if (packet.Payload.Length > 0)
                        {
                            // The whole payload, prefix included, is handed to Decrypt. Decoding
                            // one encrypted packet switches on encryption for every later reply
                            // from this instance.
                            if(packet.Payload.StartsWith("EN:"))
                            {
                                // encrypted
                                String DecryptedJSON = StringEncryptionClass.DefaultEncryptor.Decrypt(packet.Payload);
                                obj = JsonConvert.DeserializeObject(DecryptedJSON, ObjectTypeForCommand, DeserializationSettings);
                                UseEncryption = true;
                            }
                            else
                            {
                                // JSON
                                obj = JsonConvert.DeserializeObject(packet.Payload, ObjectTypeForCommand, DeserializationSettings);
                            }
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Decryption and JSON errors end here; returning false makes ProcessPacket answer
                // with an error status message.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode packet:", ex, packet.Payload);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Extract body object 
        /// Old format using JSON header
        /// </summary>
        /// <param name="packet">The packet containing the JSON data</param>
        /// <param name="command">Out command parameter.</param>
        /// <param name="obj">Out object parameter.</param>
        /// <param name="messageid">Out messageid parameter.</param>
        /// <returns>True if the packet was decoded, otherwise false.</returns>
        protected bool ExtractBodyObject(string packet, out string command, out object obj, out int messageid)
        {
            // Decodes the same way as the packet overload, except that command, message id and
            // payload are first read from a DSPacketHeader parsed from the whole string. If that
            // header parse fails, the preset error status is left in place and false is returned.
            obj = new StatusMessage { Message = "Error decoding packet.", Description = "The packet was corrupt or incorrectly formatted." };
            messageid = -1;
            command = STATUSMESSAGE;

            try
            {
                DSPacketHeader Header = JsonConvert.DeserializeObject<DSPacketHeader>(packet);
                command = Header.Command.ToLower();
                messageid = Header.MessageID;

                obj = null;
                foreach (CommandJSONTypeClass CommandAndType in ObjectTypesForCommands)
                {
                    if (command == CommandAndType.command)
                    {
                        Type ObjectTypeForCommand = CommandAndType.ObjectType;
                        if (Header.Payload.Length > 0)
                        {
                            if (Header.Payload.StartsWith("EN:"))
                            {
                                String DecyptedJSON = StringEncryptionClass.DefaultEncryptor.Decrypt(Header.Payload);
                                obj = JsonConvert.DeserializeObject(DecyptedJSON, ObjectTypeForCommand);
                                UseEncryption = true;
                            }
                            else
                            {
                                obj = JsonConvert.DeserializeObject(Header.Payload, ObjectTypeForCommand);
                            }
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to decode packet:", ex, packet);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true for commands whose payload carries credentials and must not be logged.
        /// </summary>
        private static bool IsSensitiveCommand(string command)
        {
            // Compares strings exactly, so it must be given the lowercased command that
            // ExtractBodyObject produces.
            return command == LOGINDETAILS || command == CHANGEPASSWORD;
        }

        /// <summary>
        /// Processes a packet adding a response 
        /// </summary>
        /// <remarks>
        /// This will call the registered command messages with the appropriate TYPE.
        /// </remarks>
        /// <param name="packet">A deserialized packet to be processed.</param>
        /// <returns>The response data or null in the case of an error.</returns>
        protected CDBCommunicationPacket ProcessPacket(CDBCommunicationPacket packet)
        {
            // Decode, then return the reply of the first handler whose key equals the command. A
            // decoded command with no handler is logged and gives null; a decode failure gives an
            // error StatusMessage packet; an exception from a handler gives a StatusMessage
            // holding the exception text.
            CDBCommunicationPacket ReturnPacket = null;
            object lvobj = null;

            string command = "";
            // These defaults are overwritten by ExtractBodyObject, which sets the message id to -1
            // when the packet is null.
            int messageid = 0;

            try
            {
                if (ExtractBodyObject(packet, out command, out lvobj, out messageid))
                {
                    foreach (KeyValuePair<string, CommandCallbackHandler> pair in CommandHandlers)
                    {
                        if (pair.Key == command)
                        {
                            MicroStopwatch ms = new MicroStopwatch();
                            // PLATEQUERY is neither timed nor logged; every other handled command
                            // gets a start entry and a timing entry.
                            bool Logstuff = (command != PLATEQUERY);
                            if (Logstuff)
                            {
                                ms.Start();
                                // IsSensitiveCommand decides whether the request payload goes into
                                // the start entry or is replaced by null.
                                GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "Processing command '" + command + "' ", null, IsSensitiveCommand(command) ? null : packet.Payload);
                            }
                            ReturnPacket = pair.Value(command, lvobj, messageid);
                            string packetJSON = null;
                            // A handler may return null; the timing entry is then logged without a
                            // payload, and null is returned.
                            if(ReturnPacket != null)
                                packetJSON = ReturnPacket.Payload;
                            if (Logstuff)
                                GlobalErrorHandler.LogMessage(LogLevelEnum.VeryVerboseDebug, "Processing time for '" + command + "' " + ms.ElapsedMilliseconds.ToString(), null, packetJSON);
                            return ReturnPacket;
                        }
                    }

                    // Reached when decoding succeeded, including for commands with no table row,
                    // but no handler key matched. ReturnPacket is still null here and is returned
                    // as null.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "CDBBaseClass: No command handler for command:" + command);
                }
                else
                {
                    // Decoding failed because of an unreadable command or payload. The reply is a
                    // STATUSMESSAGE with STATUS_ERROR under the request's message id, or -1 if
                    // that id was never read.
                    StatusMessage Status = new StatusMessage();
                    Status.Message = "Unknown command";
                    Status.Status = StatusMessage.STATUS_ERROR;
                    ReturnPacket = CreateResponseStringWithHeader(STATUSMESSAGE, Status, messageid);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "CDBBaseClass: Unknown command", null, packet.Command + Environment.NewLine + packet.Payload);
                }
            }
            catch (Exception ex)
            {
                // Any exception from decoding, a handler or logging replaces the reply with an
                // error status holding the exception message. If building that status also fails,
                // null is returned.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error processing packet: " + ex.Message, ex);
                StatusMessage Status = new StatusMessage();
                Status.Message = ex.Message;
                Status.Status = StatusMessage.STATUS_ERROR;
                ReturnPacket = CreateResponseStringWithHeader(STATUSMESSAGE, Status, messageid);
            }

            return ReturnPacket;
        }

        /// <summary>
        /// Splits a newly received data packet into potentially several packets of data
        /// </summary>
        /// <remarks>
        /// This function will split a networks stream up into multiple data packets, each of whom will be JSON objects.
        /// </remarks>
        /// <param name="data">A JSON string potentially with several words of data within the data</param>
        /// <returns>A list of JSON packets.</returns>
        protected List<String> SplitIntoPackets(String data)
        {
            // Example, with D standing for PacketDivider: "{a}D{b}D" gives index 3 and packet
            // "{a}", leaving "{b}D". The next pass gives packet "{b}" and an empty remainder, so
            // the result is ["{a}","{b}"].
            List<String> Packets = new List<string>();

            // A partial packet kept from the last read is completed by this one.
            data = UnfinishedPacket + data;
            UnfinishedPacket = "";

            // data must not be null, because IndexOf is called on it directly.
            int index = data.IndexOf(PacketDivider);

            // A missing trailing divider is only logged. The text after the last divider is not
            // returned here but kept for the next read.
            if (!data.EndsWith(PacketDivider))
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Fragmented packet found.");
            }

            if (index >= 0)
            {
                // Each pass takes the text before the first divider and continues with the text
                // after it. The loop runs only while the divider is found past position 0, so a
                // remainder that starts with the divider, as with two dividers in a row, ends it
                // and the rest is not returned.
                while (index > 0)
                {
                    String Packet = data.Substring(0, index);
                    Packets.Add(Packet);
                    data = data.Substring(index + PacketDivider.Length);
                    index = data.IndexOf(PacketDivider);
                }
            }
            else
            {
                // With no divider at all the list stays empty, and the unterminated packet waits
                // for the rest of it.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Packet divider not found.");
            }

            if (index < 0)
            {
                UnfinishedPacket = data;
            }

            return Packets;
        }
    }
}
