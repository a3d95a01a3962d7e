/*
 * Serves one connected client's requests for VOI databases, the dashboard, app configuration, the
 * data store list and the server configuration. Each handler returns at once and does its work on
 * a new TrackedThread named after the session. On that thread it decodes packet.JSONData, checks
 * AuthenticatedUser with VaultServer.HasPermission, reads or writes through VaultServer.Database
 * using the session, and converts between stored and WS types with ClassConversionTool. It then
 * sends one reply built from the request's Parameters. Any exception on the thread is logged, and
 * then no reply is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.WebSockets;
using System.Threading;
using System.Web;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Types;
using Newtonsoft.Json;

namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    public partial class WebSocketClientClass
    {
        /// <summary>
        /// Add and update share one path, and the action name does not decide between them. A VOI
        /// database whose DatabaseID already exists on the server is updated; otherwise it is
        /// created. So "add voi database" with an existing ID performs an update.
        /// </summary>
        protected void ProcessVOIDatabaseRequest(WSPacket packet)
        {
            new TrackedThread(() =>
                {
                    try
                    {
                        // The reply starts as a copy of the request's parameters. Every branch
                        // below replaces it with a status packet.
                        WSPacket responsePacket = new WSPacket(packet.Parameters);

                        // Actions are matched ignoring case. A null Action throws here; the outer
                        // catch logs it and no reply is sent.
                        if (packet.Action.ToLower() == "update voi database" || packet.Action.ToLower() == "add voi database")
                        {
                            VOIDatabase voiDatabase = null;
                            if (packet.JSONData != null)
                            {
                                WSVOIDatabase wsDatabase = null;
                                try
                                {
                                    // Only a JsonException is caught here and logged with the raw
                                    // JSON. Any other exception goes to the outer catch, and then
                                    // no reply is sent.
                                    wsDatabase = JsonConvert_DeserializeObject<WSVOIDatabase>(packet.JSONData);
                                }
                                catch (JsonException ex)
                                {
                                    string errorMsg = "Error during decoding JSON data." + ex.Message;
                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating VOI Database.", errorMsg, packet);
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessVOIDatabaseRequest: " + errorMsg, ex, packet.JSONData);
                                }

                                if (wsDatabase != null)
                                {
                                    // A null result from the conversion is answered as invalid
                                    // data by the else branch further down.
                                    voiDatabase = ClassConversionTool.Convert<VOIDatabase>(wsDatabase);
                                    if (voiDatabase != null)
                                    {//Check whether it is an add or an update
                                        // This lookup by the client's DatabaseID is what chooses
                                        // between add and update.
                                        VOIDatabase currentDB = VaultServer.Database.GetObject<VOIDatabase>(WebConnection.CurrentSession, voiDatabase.DatabaseID);
                                        if (currentDB == null)
                                        {//Add new Database
                                            // On add, the owner is always the calling user,
                                            // whatever OwnerID the client sent.
                                            voiDatabase.OwnerID = AuthenticatedUser.DatabaseID; //Set the Owner ID for this VOIDatabase.
                                            // Creating requires the server-level CreateVOIDatabase
                                            // permission, checked against the server configuration
                                            // rather than against any database.
                                            if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, ServerConfiguration.PermissionsEnum.CreateVOIDatabase))
                                            {
                                                // A non-null object list means the store succeeded;
                                                // null is reported as a write error.
                                                var objectList = VaultServer.Database.StoreObject(WebConnection.CurrentSession, voiDatabase);
                                                if (objectList != null)
                                                {
                                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The VOI Database has been created.", "The VOI Database '" + voiDatabase.Name + "' has been stored on the server.", packet);
                                                    // Sites using this database are rechecked and the
                                                    // VOI data manager reloads it only after a
                                                    // successful store. A failed write leaves both
                                                    // untouched.
                                                    VaultServer.ActiveSitesManager.CheckSitesUsingVOIDatabase(voiDatabase);
                                                    VaultServer.VOIDatamanager.ReloadDatabase(voiDatabase.DatabaseID);
                                                }
                                                else
                                                {
                                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error wrting to databse.", "There was an error writing the VOI Database '" + voiDatabase.Name + "' to the database.", packet);
                                                }
                                            }
                                            else
                                            {
                                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The logged in user does not have permission to create the VOI Database '" + voiDatabase.Name + "'.", packet);
                                            }
                                        }
                                        else
                                        {//Update existing Database
                                            // Edit rights are checked against the stored copy, so
                                            // permissions carried in the client's copy play no
                                            // part in this check.
                                            if (VaultServer.HasPermission(AuthenticatedUser, currentDB, VOIDatabase.PermissionsEnum.EditListDetails))
                                            {
                                                // Example: a non-owner with EditListDetails but not
                                                // EditPermissions has both OwnerID and Permissions
                                                // restored from the stored copy. With
                                                // EditPermissions, only OwnerID is restored. An
                                                // owner's values are stored as sent.
                                                if (!IsOwner(AuthenticatedUser, currentDB))
                                                {//A non-owner keeps the stored owner, and the stored permissions unless allowed to edit them
                                                    voiDatabase.OwnerID = currentDB.OwnerID;
                                                    if (!VaultServer.HasPermission(AuthenticatedUser, currentDB, VOIDatabase.PermissionsEnum.EditPermissions))
                                                        voiDatabase.Permissions = currentDB.Permissions;
                                                }
                                                // The incoming object, after the restores above,
                                                // replaces the stored one. Sites are rechecked and
                                                // the data is reloaded only on success.
                                                var objectList = VaultServer.Database.StoreObject(WebConnection.CurrentSession, voiDatabase);
                                                if (objectList != null)
                                                {
                                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The VOI Database has been update.", "The VOI Database '" + voiDatabase.Name + "' has been stored on the server.", packet);
                                                    VaultServer.ActiveSitesManager.CheckSitesUsingVOIDatabase(voiDatabase);
                                                    VaultServer.VOIDatamanager.ReloadDatabase(voiDatabase.DatabaseID);
                                                }
                                                else
                                                {
                                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error writing to databse.", "There was an error writing the VOI Database '" + voiDatabase.Name + "' to the database.", packet);
                                                }
                                            }
                                            else
                                            {
                                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The logged in user does not have permission to update the VOI Database '" + voiDatabase.Name + "'.", packet);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to update/add VOI database.", "The VOI database data passed to the server to save was not valid.", packet);
                                    }
                                }
                                else
                                {
                                    string errorMsg = "Error during decoding JSON data.";
                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating VOI database.", errorMsg, packet);
                                }
                            }
                            else
                            {
                                string errorMsg = "JSONData field in the packet is null.";
                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating VOI database.", errorMsg, packet);
                            }
                        }
                        else if (packet.Action.ToLower() == "delete voi database")
                        {
                            // Delete needs the same JSON as an update, but only DatabaseID and
                            // Name are read from it.
                            if (packet.JSONData != null)
                            {
                                WSVOIDatabase wsDatabase = null;
                                try
                                {
                                    wsDatabase = JsonConvert_DeserializeObject<WSVOIDatabase>(packet.JSONData);
                                }
                                catch (JsonException ex)
                                {
                                    string errorMsg = "Error during decoding JSON data." + ex.Message;
                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating VOI Database.", errorMsg, packet);
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "ProcessVOIDatabaseRequest: " + errorMsg, ex, packet.JSONData);
                                }

                                if (wsDatabase != null)
                                {
                                    // The name in the reply messages comes from the client's copy,
                                    // not from the stored one.
                                    VOIDatabase clientDatabase = ClassConversionTool.Convert<VOIDatabase>(wsDatabase);
                                    if (clientDatabase != null)
                                    {
                                        VOIDatabase currentDBServer = VaultServer.Database.GetObject<VOIDatabase>(WebConnection.CurrentSession, clientDatabase.DatabaseID);
                                        if (currentDBServer != null)
                                        {
                                            // Deleting needs both the server-level
                                            // CreateVOIDatabase permission and EditListDetails on
                                            // the stored database. Lacking either one gives
                                            // Permission denied.
                                            if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, ServerConfiguration.PermissionsEnum.CreateVOIDatabase) && VaultServer.HasPermission(AuthenticatedUser, currentDBServer, VOIDatabase.PermissionsEnum.EditListDetails))
                                            {
                                                // The row is identified by the database ID and the
                                                // converted object's type name. A false return is
                                                // reported as a delete error.
                                                if (VaultServer.Database.DeleteFromObjectTable(WebConnection.CurrentSession, clientDatabase.DatabaseID, clientDatabase.GetType().ToString(), null, null, "object"))
                                                {
                                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The VOI Database has been deleted.", "The VOI Database '" + clientDatabase.Name + "' has been deleted from the server.", packet);
                                                }
                                                else
                                                {
                                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error writing to databse.", "There was an error deleting the VOI Database '" + clientDatabase.Name + "' from the server.", packet);
                                                }
                                            }
                                            else
                                            {
                                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The logged in user does not have permission to delete the VOI Database '" + clientDatabase.Name + "'.", packet);
                                            }
                                        }
                                        else
                                        {
                                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "VOI Database does not exist.", "The VOI Databae '" + clientDatabase.Name + "' does not exist.", packet);
                                        }
                                    }
                                    else
                                    {
                                        responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to delete VOI database.", "The VOI database data passed to the server to save was not valid.", packet);
                                    }
                                }
                                else
                                {
                                    string errorMsg = "Error during decoding JSON data.";
                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error deleting VOI database.", errorMsg, packet);
                                }
                            }
                            else
                            {
                                string errorMsg = "JSONData field in the packet is null.";
                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error deleting VOI database.", errorMsg, packet);
                            }
                        }
                        else
                        {//Unhandled action
                            // Any other action gets a not-implemented error that echoes the action
                            // text.
                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }

                        // Sent once, after whichever branch ran, on the same thread.
                        Send(responsePacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessVOIDatabaseRequest:" + ex.Message, ex);
                    }
                })
            { Name = "WebsocketClient.ProcessVOIDatabaseRequest: " + WebConnection.CurrentSession.SessionName }.Start();
        }

        /// <summary>
        /// Lists VOI databases. An optional filter in JSONData can restrict the list to one site.
        /// </summary>
        protected void GetVOIDatabaseList(WSPacket packet)
        {
            new TrackedThread(() =>
                {
                    try
                    {//Note a User with no permissions will be able to see the VOI Database List as there would not be an easy way to allow the user to get permissions to donwload a VOI database from Client to Server 
                        WSVOIDatabaseFilter VOIFilter = null;

                        if (packet.JSONData != null)
                        {
                            // This call has no JsonException catch of its own. Bad JSON goes to
                            // the outer catch, and then no reply is sent.
                            VOIFilter = JsonConvert_DeserializeObject<WSVOIDatabaseFilter>(packet.JSONData);
                        }

                        String siteGUID = null;
                        if (VOIFilter != null)
                        {
                            // Exactly one GUID selects site filtering. Zero or several GUIDs log
                            // an error and leave siteGUID null. For example, ["a","b"] falls back
                            // to the permission-based listing of all databases.
                            if (VOIFilter.ValidSiteGUIDs.Count == 1)
                            {//Multiple SiteGUIDs are not supported, we should always only have 1 SiteGUID
                                siteGUID = VOIFilter.ValidSiteGUIDs[0];
                            }
                            else
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in GetVOIDatabaseListCallback, multiple SiteGUIDS not allowed in filter.");
                            }
                        }

                        // Fetched once before the loop and used only for non-owners' permission
                        // strings.
                        List<long> userGroupIDs = GetGroupIDForAllGroupsToWhichTheUserBelongs();
                        List<VOIDatabase> voiDatabaseList = new List<VOIDatabase>();

                        foreach (VOIDatabase voiDatabase in VaultServer.Database.GetAllObjects<VOIDatabase>(WebConnection.CurrentSession))
                        {
                            // With a site GUID, a database is included purely because it lists
                            // that GUID. RequestingUserPermissions is not filled in on this path.
                            if (siteGUID != null)
                            {//Only return databases in the filtered site guid, we are only supporting 1 SiteGUID
                                String guid = siteGUID;
                                if (voiDatabase.ValidSiteGUIDs.IndexOf(guid) != -1)
                                {
                                    voiDatabaseList.Add(voiDatabase);
                                }
                            }
                            else if (VaultServer.HasPermission(AuthenticatedUser, voiDatabase, VOIDatabase.PermissionsEnum.ViewList) || VaultServer.HasPermission(AuthenticatedUser, voiDatabase, VOIDatabase.PermissionsEnum.EditVOI))
                            {
                                // This branch is reached only when the caller has ViewList or
                                // EditVOI on the database.
                                if (IsOwner(AuthenticatedUser, voiDatabase))
                                {//Owners of the VOI Database get to see the permissions for this database
                                    voiDatabase.RequestingUserPermissions = voiDatabase.GetAllPermissionsAsString();
                                }
                                else
                                {//Users not an owner of the VOI database only get the group view of the group which is being looked at
                                    voiDatabase.RequestingUserPermissions = voiDatabase.GetGroupsPermissionsAsString(userGroupIDs);
                                }

                                voiDatabaseList.Add(voiDatabase);
                            }
                        }

                        // Databases are converted to their WS form only after the selection above,
                        // so the permission strings set there travel with them.
                        WSVOIDatabaseList databaseList = new WSVOIDatabaseList();
                        foreach (VOIDatabase voiDatabase in voiDatabaseList)
                        {
                            WSVOIDatabase wsvoiDatabase = ClassConversionTool.Convert<WSVOIDatabase>(voiDatabase);
                            databaseList.DatabaseList.Add(wsvoiDatabase);
                        }

                        string JSONData = null;
                        JSONData = JsonConvert.SerializeObject(databaseList).ToString();

                        // The reply keeps the request's parameters and adds status "ok".
                        WSPacket responsePacket = new WSPacket(packet.Parameters);
                        responsePacket.Action = "voi database list";
                        responsePacket.JSONData = JSONData;
                        responsePacket.Parameters.Add("status", "ok");

                        Send(responsePacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.GetVOIDatabaseList:" + ex.Message, ex);
                    }
                })
            { Name = "WebsocketClient.GetVOIDatabaseList: " + WebConnection.CurrentSession.SessionName }.Start();
        }

        /// <summary>
        /// Builds dashboard data: status for each active site the user may see, and statistics for
        /// each VOI database the user may view.
        /// </summary>
        protected void ProcessDashboardInfoRequest(WSPacket packet)
        {
            new TrackedThread(() =>
                {
                    try
                    {
                        WSPacket responsePacket = new WSPacket(packet.Parameters);
                        if (packet.Action.ToLower() == "get dashboard info")
                        {
                            WSDashboardResults dashboardResults = new WSDashboardResults();

                            foreach (KeyValuePair<string, ActiveSiteClass> activeSitePair in VaultServer.ActiveSitesManager.ActiveSites)
                            {
                                ActiveSiteClass activeSite = activeSitePair.Value;
                                // A site is shown if the user has any one of Edit, CameraStats or
                                // Search on its details.
                                if ((VaultServer.HasPermission(AuthenticatedUser, activeSite.SiteDetails, Site.PermissionsEnum.Edit) || VaultServer.HasPermission(AuthenticatedUser, activeSite.SiteDetails, Site.PermissionsEnum.CameraStats) || VaultServer.HasPermission(AuthenticatedUser, activeSite.SiteDetails, Site.PermissionsEnum.Search)))
                                {
                                    WSDashboardSiteStatus siteStatus = new WSDashboardSiteStatus();
                                    siteStatus.GUID = activeSite.SiteDetails.GUID;
                                    siteStatus.Name = activeSite.SiteDetails.Name;
                                    // Connection state and address are read from the live active
                                    // site at the time of the request.
                                    siteStatus.Connected = activeSite.IsConnected();
                                    siteStatus.Address = activeSite.ConnectionAddress;
                                    foreach (DashboardCameraStatus cameraStatus in activeSite.CameraStatus)
                                    {
                                        WSDashboardCameraStatus wsCameraStatus = ClassConversionTool.Convert<WSDashboardCameraStatus>(cameraStatus);
                                        // Camera entries that fail conversion are left out, and
                                        // the other cameras are still listed.
                                        if (wsCameraStatus != null)
                                        {
                                            siteStatus.CameraStatus.Add(wsCameraStatus);
                                        }
                                    }

                                    siteStatus.SiteStatus = ClassConversionTool.Convert<WSSiteStatus>(activeSite.Status);

                                    dashboardResults.Sites.Add(siteStatus);
                                }
                            }

                            // Statistics use the VOI manager's own permission check against the
                            // user's DatabaseID, with ViewStatistics, rather than
                            // VaultServer.HasPermission.
                            foreach (VOIDatabaseClass vOIDatabaseManager in VaultServer.VOIDatamanager.GetVOIDatabases())
                            {
                                if (vOIDatabaseManager.HasPermission(AuthenticatedUser.DatabaseID, VOIDatabase.PermissionsEnum.ViewStatistics))
                                {
                                    // GetStats already returns the WS type, so no conversion is
                                    // needed.
                                    WSDashboardVOIDatabaseStatus status = vOIDatabaseManager.GetStats();
                                    dashboardResults.VOIDatabases.Add(status);
                                }
                            }

                            string JSONData = null;
                            JSONData = JsonConvert.SerializeObject(dashboardResults).ToString();

                            responsePacket.Action = "dashboard info";
                            responsePacket.JSONData = JSONData;
                            responsePacket.Parameters.Add("status", "ok");
                        }
                        else
                        {//Unhandled action
                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }

                        Send(responsePacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessDashboardInfoRequest:" + ex.Message, ex);
                    }
                })
            { Name = "WebsocketClient.ProcessDashboardInfoRequest: " + WebConnection.CurrentSession.SessionName }.Start();
        }
        
        /// <summary>
        /// Every action, including the two named ones, is answered with the same not-implemented
        /// error.
        /// </summary>
        protected void ProcessAppConfigurationRequest(WSPacket packet)
        {
            new TrackedThread(() =>
                {
                    try
                    {
                        WSPacket responsePacket = new WSPacket(packet.Parameters);
                        if (packet.Action.ToLower() == "get app configuration")
                        {
                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else if (packet.Action.ToLower() == "save app configuration")
                        {
                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }
                        else
                        {//Unhandled action
                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }

                        Send(responsePacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessAppConfigurationRequest:" + ex.Message, ex);
                    }
                })
            { Name = "WebsocketClient.ProcessAppConfigurationRequest: " + WebConnection.CurrentSession.SessionName }.Start();
        }

        /// <summary>
        /// The action is not examined: every packet routed here gets the data store list.
        /// </summary>
        protected void GetDataStoreList(WSPacket packet)
        {
            new TrackedThread(() =>
                {
                    try
                    {
                        ServerConfiguration ServerConfiguration = new ServerConfiguration();
                        ServerConfiguration.OwnerID = 1; //Set to 1 to always get back the server configuration even if we are connected to a replicated server

                        // Only the first stored configuration is used. With none stored, the list
                        // comes from the DataStores of the new, otherwise default object above.
                        List<ServerConfiguration> allServerConfigurations = VaultServer.Database.GetAllObjects<ServerConfiguration>();
                        if (allServerConfigurations.Count > 0)
                        {
                            ServerConfiguration = allServerConfigurations[0]; //Should check whether the current user has permission to see the ServerConfiguration first
                        }

                        // The data stores are converted as a whole into their WS list before any
                        // masking is applied.
                        WSDataStoreList wsdataStoreList = ClassConversionTool.Convert<WSDataStoreList>(ServerConfiguration.DataStores);

                        //If the user has no permission mask the actual database access details from them
                        if (AuthenticatedUser.IsSuperAdministrator == false)
                        {
                            foreach (WSVehicleDetectionDataStoreConfiguration dataStoreConfig in wsdataStoreList.Configs)
                            {
                                // For a MySQL store, JSONTypeData holds the JSON that
                                // MySQLDataStoreConfigForm writes, including server, username and
                                // password. Callers who are not super administrators get an empty
                                // string here; the rest of each entry is sent unchanged.
                                dataStoreConfig.JSONTypeData = "";
                            }
                        }

                        WSPacket responsePacket = new WSPacket(packet.Parameters);
                        // The JSON is built after masking, so the blanked values are what goes
                        // out.
                        string JSONData = JsonConvert.SerializeObject(wsdataStoreList).ToString();
                        responsePacket.Action = "get datastore list";
                        responsePacket.SetParameter("status", "ok");
                        responsePacket.JSONData = JSONData;

                        Send(responsePacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.DataServerConfigRequests:" + ex.Message, ex);
                    }
                })
            { Name = "WebsocketClient.DataServerConfigRequests: " + WebConnection.CurrentSession.SessionName }.Start();
        }
        
        /// <summary>
        /// Handles reading and updating the server configuration. Both actions require
        /// EditServerPermissions.
        /// </summary>
        protected void ProcessServerConfigurationRequest(WSPacket packet)
        {
            new TrackedThread(() =>
                {
                    try
                    {
                        WSPacket responsePacket = new WSPacket(packet.Parameters);
                        // Even reading requires EditServerPermissions. Without it the caller gets
                        // Permission denied and no data.
                        if (packet.Action.ToLower() == "get server configuration")
                        {
                            ServerConfiguration ServerConfiguration = new ServerConfiguration();
                            ServerConfiguration.OwnerID = 1; //Set to 1 to always get back the server configuration even if we are connected to a replicated server

                            List<ServerConfiguration> allServerConfigurations = VaultServer.Database.GetAllObjects<ServerConfiguration>();
                            if (allServerConfigurations.Count > 0)
                            {
                                ServerConfiguration = allServerConfigurations[0]; //Should check whether the current user has permission to see the ServerConfiguration first
                            }

                            if (!VaultServer.HasPermission(AuthenticatedUser, ServerConfiguration, ServerConfiguration.PermissionsEnum.EditServerPermissions))
                            {
                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to modify the server configuration.", "The logged in user does not have permission to modify the server configuration.", packet);
                            }
                            else
                            {
                                // The whole configuration is converted and sent, with data store
                                // JSONTypeData as stored, unlike in GetDataStoreList.
                                WSServerConfiguration configuration = ClassConversionTool.Convert<WSServerConfiguration>(ServerConfiguration);
                                string JSONData = JsonConvert.SerializeObject(configuration).ToString();
                                responsePacket.Action = "server configuration";
                                responsePacket.JSONData = JSONData;
                                responsePacket.Parameters.Add("status", "ok");
                            }
                        }
                        else if (packet.Action.ToLower() == "update server configuration")
                        {
                            if (packet.JSONData != null)
                            {
                                WSServerConfiguration wsConfiguration = null;
                                try
                                {
                                    // Decoding failures caught here leave wsConfiguration null,
                                    // which leads to the invalid-data branch below.
                                    wsConfiguration = JsonConvert_DeserializeObject<WSServerConfiguration>(packet.JSONData);
                                }
                                catch (JsonException ex)
                                {
                                    string errorMsg = "Error during decoding JSON data." + ex.Message;
                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating server configuration.", errorMsg, packet);
                                }

                                if (wsConfiguration != null)
                                {
                                    // This is the configuration that will be stored, exactly as
                                    // the client sent it after conversion.
                                    ServerConfiguration ServerConfiguration = ClassConversionTool.Convert<ServerConfiguration>(wsConfiguration);
                                    if (ServerConfiguration != null)
                                    {
                                        // The permission check uses the stored configuration,
                                        // found the same way as for reading, so permissions in the
                                        // incoming copy play no part in it.
                                        ServerConfiguration storedConfiguration = new ServerConfiguration();
                                        storedConfiguration.OwnerID = 1; //Set to 1 to always get back the server configuration even if we are connected to a replicated server

                                        List<ServerConfiguration> allServerConfigurations = VaultServer.Database.GetAllObjects<ServerConfiguration>();
                                        if (allServerConfigurations.Count > 0)
                                        {
                                            storedConfiguration = allServerConfigurations[0];
                                        }

                                        if (VaultServer.HasPermission(AuthenticatedUser, storedConfiguration, ServerConfiguration.PermissionsEnum.EditServerPermissions))
                                        {
                                            // A non-null object list means the store succeeded;
                                            // null discards the update with an error reply.
                                            var objectList = VaultServer.Database.StoreObject(WebConnection.CurrentSession, ServerConfiguration);
                                            if (objectList != null)
                                            {
                                                // The reply is set before the reload. If
                                                // ReloadServerConfiguration or the audit write
                                                // throws, the outer catch logs the exception and no
                                                // reply is sent, although the configuration is
                                                // already stored.
                                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The configuration has been udpated.", "The configration has been saved to the database and applied to the server.", packet);
                                                VaultServer.ReloadServerConfiguration();

                                                // An audit record is written only after a successful
                                                // store. It carries the session, the
                                                // UpdateServerConfiguration action and the client's
                                                // source IP, keyed by the configuration's ID and
                                                // type name.
                                                AuditNetworkAction nwAction = new AuditNetworkAction(WebConnection.CurrentSession);
                                                nwAction.Action = AuditBase.AuditActionEnum.UpdateServerConfiguration;
                                                nwAction.SourceIP = SourceIP;
                                                VaultServer.Database.RecordAuditDetails(ServerConfiguration.DatabaseID, ServerConfiguration.GetType().ToString(), nwAction);
                                            }
                                            else
                                            {
                                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "There was an error saving the configuration to the database.", "Unable to save the configuration to the database, the update has been discarded.", packet);
                                            }
                                        }
                                        else
                                        {
                                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied to modify the server configuration.", "The logged in user does not have permission to modify the server configuration.", packet);
                                        }
                                    }
                                    else
                                    {
                                        responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error during class conversion.", "Unable to save the configuration to the database, the update has been discarded.", packet);
                                    }
                                }
                                else
                                {
                                    responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to save configuration.", "The configuration data passed to the server to save was not valid.", packet);
                                }
                            }
                            else
                            {
                                string errorMsg = "JSONData field in the packet is null.";
                                responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error updating server configuration.", errorMsg, packet);
                            }
                        }
                        else
                        {//Unhandled action
                            // Any other action gets a not-implemented error that echoes the action
                            // text.
                            responsePacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        }

                        // Sent once, after whichever branch ran.
                        Send(responsePacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        // Also catches failures in Send itself, which are logged like any other.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "WebsocketClient.ProcessServerConfigurationRequest:" + ex.Message, ex);
                    }
                })
            { Name = "WebsocketClient.ProcessServerConfigurationRequest: " + WebConnection.CurrentSession.SessionName }.Start();
        }
    }
}
