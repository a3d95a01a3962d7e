/*
 * Serves the site-related requests of one websocket client: listing the sites the user may see,
 * adding, updating or deleting a site, reading or changing a site's data-server configuration, and
 * listing the sites and cameras the user may search. Each of the four handlers starts a named
 * TrackedThread, so the caller returns at once and the work runs on that thread. A request arrives
 * as a WSPacket with an Action and optional JSONData, and database types are converted to and from
 * the WS types with ClassConversionTool. Access is decided by VaultServer.HasPermission for
 * AuthenticatedUser, and stores or deletes are followed by ActiveSitesManager.ReloadSite. Each
 * thread body catches every exception and only logs it, so a request that throws before its Send
 * gets no reply.
 */
namespace LPRCommon.CentralDatabase.CDBServer.WSocketServer
{
    using Database;
    using ObvoBex.WebClient.Types;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.WebSockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;

    public partial class WebSocketClientClass
    {
        /// <summary>
        /// Replies with every stored site the user holds Edit, ViewDetails, EditCameras or
        /// EditVOIDatabase on, plus any site matched by an optional "include" filter in the JSON.
        /// The filter can only add sites, never hide ones the user already has access to. The reply
        /// reuses the request's Parameters so the client can match it to its request.
        /// </summary>
        protected void ProcessSiteListRequest(WSPacket packet)
        {
            // The thread name carries the session name, which makes log entries from concurrent
            // requests on different sessions easier to tell apart.
            new Utility.SystemTools.TrackedThread(() =>
            {
                try
                {
                    WSPacket retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error getting site list.", "An unknown error occurred searching for the plate.", packet);

                    // The group IDs are only used further down, to build the permission string
                    // shown to a user who is not the site's owner.
                    List<long> usersGroupIDs = GetGroupIDForAllGroupsToWhichTheUserBelongs(WebConnection);

                    // Query all sites and return any connected ones.
                    CentralDatabase.Types.SiteList clSiteList = new CentralDatabase.Types.SiteList();
                    // Every Site in the database is loaded, and all filtering happens in memory in
                    // the loop below.
                    List<CentralDatabase.Types.Site> lDBSites = VaultServer.Database.GetAllObjects<CentralDatabase.Types.Site>();
                    clSiteList.Sites = new List<CentralDatabase.Types.Site>();

                    WSSiteFilter filterPacket = null;
                    // Missing JSONData means no filter, so only the user's own permission checks
                    // decide which sites are listed.
                    if (packet.JSONData != null)
                    {
                        try
                        {
                            // If decoding fails, filterPacket stays null and the listing goes on
                            // unfiltered; the error packet built in the catch is replaced by the
                            // success packet before anything is sent.
                            filterPacket = JsonConvert_DeserializeObject<WSSiteFilter>(packet.JSONData);
                        }
                        catch (JsonException jsonException)
                        {
                            string strMessage = "Error during decoding JSON data." + jsonException.Message;
                            retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error getting site list.", strMessage, packet);
                            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "ProcessSiteListRequest: " + strMessage, jsonException, packet.JSONData);
                        }
                    }

                    foreach (CentralDatabase.Types.Site site in lDBSites)
                    {
                        // The three filter tests below are ORed: any one that matches sets the
                        // flag, and none of them clears it.
                        bool addThisSite = false;
                        if (filterPacket != null)
                        {
                            // The command is lower-cased before comparing, so "Include" and
                            // "INCLUDE" also match; any other command adds nothing.
                            if (filterPacket.FilterCommand.ToLower() == "include")
                            {
                                // Only a filter holding exactly one GUID is tested. For example, a
                                // filter of ["A"] matches a site whose list is ["A", "B"], but a
                                // filter of ["A", "B"] matches no site here.
                                if (filterPacket.VOIDatabaseGuids != null && filterPacket.VOIDatabaseGuids.Count == 1 && site.VOIDatabaseGuids.IndexOf(filterPacket.VOIDatabaseGuids[0]) != -1)
                                {
                                    addThisSite = true;
                                }
                                // A GroupDBID of zero or below turns this test off.
                                if (filterPacket.GroupDBID > 0)
                                {
                                    // Site.Permissions maps a group ID to that group's permission
                                    // values; the site is added when the requested group has at
                                    // least one entry, whatever those entries are.
                                    foreach (KeyValuePair<long, List<long>> permission in site.Permissions)
                                    {
                                        // Site has a permission for the specified group, and there are permissions to add.
                                        if (permission.Key == filterPacket.GroupDBID && permission.Value.Count > 0)
                                        {
                                            addThisSite = true;
                                        }
                                    }
                                }
                                if (filterPacket.UserPermissionsStr != null)
                                {
                                    // Each entry pairs a key, passed to HasPermission as the user,
                                    // with a permission name held as a string.
                                    foreach(var userPermission in filterPacket.UserPermissionsStr)
                                    {
 // Check for enumeration.
                                        foreach (Enum permissionValue in Enum.GetValues(typeof(CentralDatabase.Types.Site.PermissionsEnum)))
                                        {
                                            // Is this the Enum to which a string has been passed.
                                            if (permissionValue.ToString() == userPermission.Value)
                                            {
                                                // The string has already matched the enum member's
                                                // name exactly, so this cast is to the matching
                                                // PermissionsEnum value.
                                                CentralDatabase.Types.Site.PermissionsEnum permission = (CentralDatabase.Types.Site.PermissionsEnum)permissionValue;
                                                // The permission is checked for the user named in
                                                // the filter entry, not for AuthenticatedUser.
                                                if (VaultServer.HasPermission(userPermission.Key, site, permission))
                                                {
                                                    addThisSite = true;
                                                }
                                            }
                                        }
                                        
                                    }
                                }
                            }
                        }

                        // The four checks short-circuit, so the first permission found ends the
                        // test.
                        if (VaultServer.HasPermission(AuthenticatedUser, site, CentralDatabase.Types.Site.PermissionsEnum.Edit) ||
                            VaultServer.HasPermission(AuthenticatedUser, site, CentralDatabase.Types.Site.PermissionsEnum.ViewDetails) ||
                            VaultServer.HasPermission(AuthenticatedUser, site, CentralDatabase.Types.Site.PermissionsEnum.EditCameras) ||
                            VaultServer.HasPermission(AuthenticatedUser, site, CentralDatabase.Types.Site.PermissionsEnum.EditVOIDatabase)
                        )
                        {
                            // RequestingUserPermissions is only set in this branch; a site added
                            // through the filter alone keeps whatever value it already had.
                            if (IsOwner(AuthenticatedUser, site))
                            {
                                // Owner so show all permissions.
                                site.RequestingUserPermissions = site.GetAllPermissionsAsString();
                            }
                            else
                            {
                                // For non-owners the string is built from the groups found at the
                                // start, so it reflects group membership.
                                site.RequestingUserPermissions = site.GetGroupsPermissionsAsString(usersGroupIDs);
                            }
                            addThisSite = true;
                        }

                        // A site reaches the result through the filter, through the user's own
                        // permissions, or both; each site is added once because the flag is tested
                        // once per site.
                        if (addThisSite == true)
                        {
                            clSiteList.Sites.Add(site);
                        }
                    }

                    // Build list of sites.
                    WSSiteListResult wsSiteResult = new WSSiteListResult();

                    // The status is "OK" even when no site matched and the list is empty.
                    wsSiteResult.Status = "OK";

                    foreach (CentralDatabase.Types.Site site in clSiteList.Sites)
                    {
                        // Each database Site is converted to the client-facing WSSite type before
                        // serialization, so only what that conversion carries reaches the client.
                        WSSite wsSite = ClassConversionTool.Convert<WSSite>(site);

                        // Send the current status of the site.
                        wsSiteResult.Sites.Add(wsSite);
                    }

                    // The whole result, with every site, goes into one JSON string in the packet's
                    // JSONData.
                    string strJSonDetails = JsonConvert.SerializeObject(wsSiteResult).ToString();
                    // Built from the request's Parameters, so any values the client sent come back
                    // with the result.
                    retPacket = new WSPacket(packet.Parameters);
                    retPacket.Action = "site list result";
                    retPacket.JSONData = strJSonDetails;
                    // The key here is lower-case "status", while the data-server replies in this
                    // file use "Status".
                    retPacket.Parameters.Add("status", "ok");

                    // One text message, flagged as the end of the message, carries the whole
                    // reply.
                    Send(retPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception innerException)
                {
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "WebsocketClient.ProcessSiteListRequest:" + innerException.Message, innerException);
                }
            })
            { Name = "WebsocketClient.ProcessSiteListRequest: " + WebConnection.CurrentSession.SessionName }.Start();
        }

        /// <summary>
        /// Handles "add site", "update site" and "delete site", matched without regard to case. Add
        /// and update share one path, and whether the site already exists in the database decides
        /// between create and update. For example, "add site" with the DatabaseID of a stored site
        /// runs as an update. Exactly one reply packet is sent at the end, whichever branch ran.
        /// </summary>
        protected void ProcessSiteRequest(WSPacket packet)
        {
            new Utility.SystemTools.TrackedThread(() =>
            {
                try
                {
                    // Every branch below replaces this packet, so it is only a starting value.
                    WSPacket sendPkt = new WSPacket(packet.Parameters);
                    // Both actions run the same code; the action name does not force a create or
                    // an update.
                    if (packet.Action.ToLower() == "update site" || packet.Action.ToLower() == "add site")
                    {
                        // Site data is embedded in the JSON section.
                        if (packet.JSONData != null)
                        {
                            WSSite wsSite = null;

                            try
                            {
                                // A decoding failure is handled twice: the catch builds and logs
                                // one error, then wsSite is still null, so the else branch below
                                // replaces that packet and logs again without the exception.
                                wsSite = JsonConvert_DeserializeObject<WSSite>(packet.JSONData);
                            }
                            catch (JsonException jsonException)
                            {
                                string strMessage = "Error during decoding JSON data." + jsonException.Message;
                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error in recording site.", strMessage, packet);
                                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "ProcessSiteRequest: " + strMessage, jsonException, packet.JSONData);
                            }

                            if (wsSite != null)
                            {
                                CentralDatabase.Types.Site clSite = null;
                                // A null result from the conversion is reported to the client as
                                // invalid site data.
                                clSite = ClassConversionTool.Convert<CentralDatabase.Types.Site>(wsSite);
                                if (clSite != null)
                                {
                                    // The DatabaseID comes from the client; when no stored site
                                    // has that ID, the request is handled as a new site.
                                    CentralDatabase.Types.Site originalSite = VaultServer.Database.GetObject<CentralDatabase.Types.Site>(WebConnection.CurrentSession, clSite.DatabaseID);
                                    if (originalSite == null)
                                    {
                                        // Doesn't exist so it's a new site, it needs an owner.
                                        clSite.OwnerID = AuthenticatedUser.DatabaseID;
                                        // Creating a site needs the server-wide CreateSite
                                        // permission, checked against VaultServer.Configuration
                                        // rather than against any site.
                                        if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, CentralDatabase.Types.ServerConfiguration.PermissionsEnum.CreateSite))
                                        {
                                            // A non-null return from StoreObject counts as
                                            // success.
                                            if (VaultServer.Database.StoreObject(WebConnection.CurrentSession, clSite) != null)
                                            {
                                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The site has been created.", "The site '" + clSite.Name + "' has been stored on the server.", packet);
                                                
                                                // The new site's GUID comes from the client data,
                                                // and the active-site manager is told to reload that
                                                // site after the store succeeds.
                                                VaultServer.ActiveSitesManager.ReloadSite(clSite.GUID);
                                            }
                                            else
                                            {
                                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error wrting to databse.", "There was an error writing the site '" + clSite.Name + "' to the database.", packet);
                                            }
                                        }
                                        else
                                        {
                                            sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The logged in user does not have permission to create the site '" + clSite.Name + "'.", packet);
                                        }
                                    }
                                    else
                                    {
                                        // Edit is checked on the stored copy, not on the client's
                                        // copy, so permissions sent in the payload cannot grant
                                        // the right to edit.
                                        if (VaultServer.HasPermission(AuthenticatedUser, originalSite, CentralDatabase.Types.Site.PermissionsEnum.Edit))
                                        {
                                            // Non-owners cannot change the owner, and without
                                            // EditPermissions they cannot change the permission
                                            // table either. For example, an editor without
                                            // EditPermissions who sends a changed table has the
                                            // stored table written back instead, while the rest of
                                            // their changes are kept. An owner can change both.
                                            if (!IsOwner(AuthenticatedUser, originalSite))
                                            {
                                                clSite.OwnerID = originalSite.OwnerID;
                                                if (!VaultServer.HasPermission(AuthenticatedUser, originalSite, CentralDatabase.Types.Site.PermissionsEnum.EditPermissions))
                                                    clSite.Permissions = originalSite.Permissions;
                                            }
                                            // The whole converted object is stored, so fields the
                                            // client left out are saved in whatever state the
                                            // conversion produced.
                                            if (VaultServer.Database.StoreObject(WebConnection.CurrentSession, clSite) != null)
                                            {
                                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The site has been update.", "The site '" + clSite.Name + "' has been stored on the server.", packet);

                                                // Reloads by the stored site's GUID, not by the GUID
                                                // in the client data.
                                                VaultServer.ActiveSitesManager.ReloadSite(originalSite.GUID);
                                            }
                                            else
                                            {
                                                // The same packet shape as a failed create, with the
                                                // site name taken from the client data.
                                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error writing to databse.", "There was an error writing the site '" + clSite.Name + "' to the database.", packet);
                                            }
                                        }
                                        else
                                        {
                                            // No database write happens on a permission failure.
                                            sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The logged in user does not have permission to update the site '" + clSite.Name + "'.", packet);
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the JSON decoded but could not be converted to
                                    // a database Site.
                                    sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to save site details.", "The site data passed to the server to save was not valid.", packet);
                                }
                            }
                            else
                            {
                                string strMessage = "Error during decoding JSON data.";
                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error in recording site.", strMessage, packet);
                                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "ProcessSiteRequest: " + strMessage, null, packet.JSONData);
                            }
                        }
                        else
                        {
                            // Reached when the packet carries no JSONData at all.
                            string strMessage = "The JSON data passed was not found or incorrectly formatted.";
                            sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error in recording site.", strMessage, packet);
                            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "ProcessSiteRequest: " + strMessage);
                        }
                    }
                    else if (packet.Action.ToLower() == "delete site")
                    {
                        // Site data is embedded in the JSON section.
                        if (packet.JSONData != null)
                        {
                            // Only the site identity is needed here, but the whole WSSite is
                            // decoded and converted to find the DatabaseID.
                            WSSite wsSite = null;

                            try
                            {
                                wsSite = JsonConvert_DeserializeObject<WSSite>(packet.JSONData);
                            }
                            catch (JsonException jsonException)
                            {
                                string strMessage = "Error during decoding JSON data." + jsonException.Message;
                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error in deleting site.", strMessage, packet);
                                // As in the update path, the else branch below replaces this
                                // packet when wsSite is still null.
                                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "ProcessSiteRequest: " + strMessage, jsonException, packet.JSONData);
                            }

                            if (wsSite != null)
                            {
                                CentralDatabase.Types.Site clSite = null;
                                clSite = ClassConversionTool.Convert<CentralDatabase.Types.Site>(wsSite);
                                if (clSite != null)
                                {
                                    // The stored site is looked up so that permissions are checked
                                    // on it and a missing site is reported instead of deleted.
                                    CentralDatabase.Types.Site originalSite = VaultServer.Database.GetObject<CentralDatabase.Types.Site>(WebConnection.CurrentSession, clSite.DatabaseID);
                                    if (originalSite != null)
                                    {
                                        // Deletion needs both the server-wide CreateSite
                                        // permission and Edit on the stored site; either one alone
                                        // is refused.
                                        if (VaultServer.HasPermission(AuthenticatedUser, VaultServer.Configuration, CentralDatabase.Types.ServerConfiguration.PermissionsEnum.CreateSite) && VaultServer.HasPermission(AuthenticatedUser, originalSite, CentralDatabase.Types.Site.PermissionsEnum.Edit))
                                        {
                                            // Exists so allow the deletion.
                                            if (VaultServer.Database.DeleteFromObjectTable(WebConnection.CurrentSession, clSite.DatabaseID, clSite.GetType().ToString()))
                                            {
                                                // The type name of the converted object is passed to
                                                // DeleteFromObjectTable, and a true return counts as
                                                // success.
                                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_OK, "The site has been deleted.", "The site '" + clSite.Name + "' has been deleted from the server.", packet);

                                                // ReloadSite is called after a delete as it is after
                                                // a store, with the stored site's GUID.
                                                VaultServer.ActiveSitesManager.ReloadSite(originalSite.GUID);
                                            }
                                            else
                                            {
                                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error writing to databse.", "There was an error deleting the site '" + clSite.Name + "' from the server.", packet);
                                            }
                                        }
                                        else
                                        {
                                            sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The logged in user does not have permission to delete the site '" + clSite.Name + "'.", packet);
                                        }
                                    }
                                    else
                                    {
                                        // A DatabaseID that matches no stored site is reported
                                        // instead of being treated as a successful delete.
                                        sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Not in the database.", "The site '" + clSite.Name + "' could not be found in the database.", packet);
                                    }
                                }
                                else
                                {
                                    // Reached when the decoded JSON could not be converted to a
                                    // database Site.
                                    sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to delete site.", "The site data passed to the server to save was not valid.", packet);
                                }
                            }
                            else
                            {
                                string strMessage = "Error during decoding JSON data.";
                                sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error in deleting site.", strMessage, packet);
                                Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "ProcessSiteRequest: " + strMessage, null, packet.JSONData);
                            }
                        }
                        else
                        {
                            string strMessage = "The JSON data passed was not found or incorrectly formatted.";
                            sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Error in deleting site.", strMessage, packet);
                            Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "ProcessSiteRequest: " + strMessage);
                        }
                    }
                    else
                    {
                        // Any other action gets an error reply naming the action, so the client is
                        // not left without an answer.
                        sendPkt = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                    }
                    // A single send covers every branch above; only an exception skips it.
                    Send(sendPkt, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception innerException)
                {
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "WebsocketClient.ProcessSiteRequest:" + innerException.Message, innerException);
                }
            })
            { Name = "WebsocketClient.ProcessSiteRequest: " + WebConnection.CurrentSession.SessionName }.Start();
        }

        /// <summary>
        /// Handles "get dataserver configuration" and "update dataserver configuration". Unlike
        /// ProcessSiteRequest, the action names are compared exactly, case included. Both need
        /// EditDataServerConfig on a site found through ActiveSitesManager, so a site that is
        /// stored but not active is reported as not found. Reading takes the site GUID from the
        /// "SiteGUID" parameter, while updating takes it from the configuration in the JSON body.
        /// </summary>
        protected void DataServerConfigRequests(WSPacket packet)
        {
            new Utility.SystemTools.TrackedThread(() =>
            {
                try
                {
                    if (packet.Action == "get dataserver configuration")
                    {
                        // Every branch below replaces this default before the send.
                        WSPacket retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unknown error occurred.", "An unexpected error occurred.", packet);
                        // A missing parameter comes back as null here and gets its own error
                        // reply.
                        string strSiteGUID = packet.GetParameter("SiteGUID");
                        if (strSiteGUID != null)
                        {
                            // Look up site.
                            SiteManagement.ActiveSiteClass site = VaultServer.ActiveSitesManager.GetSite(strSiteGUID);
                            if (site != null)
                            {
                                // Reading the configuration needs the same permission as changing
                                // it.
                                if (VaultServer.HasPermission(AuthenticatedUser, site.SiteDetails, CentralDatabase.Types.Site.PermissionsEnum.EditDataServerConfig))
                                {
                                    // Found site. Send the configuration
                                    CentralDatabase.Types.DataServerConfiguration dsConfig = site.GetConfiguration(strSiteGUID);
                                    // A null configuration is reported with a message saying the
                                    // site may not be connected.
                                    if (dsConfig != null)
                                    {
                                        retPacket = new WSPacket(packet.Parameters);
                                        // Uses SetParameter with "Status", unlike the site list
                                        // reply's Parameters.Add with "status".
                                        retPacket.SetParameter("Status", "ok");
                                        retPacket.Action = "dataserver configuration";
                                        // The database configuration is converted to the WS type
                                        // before serialization, so only what that conversion
                                        // carries is sent.
                                        string strJSonDetails = JsonConvert.SerializeObject(ClassConversionTool.Convert<WSDataServerConfiguration>(dsConfig)).ToString();
                                        retPacket.JSONData = strJSonDetails;
                                    }
                                    else
                                    {
                                        // The client is told the retrieval failed, with the site
                                        // possibly not being connected given as a likely cause.
                                        retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to get data server configuration.", "The configuration could not be retrieved, this could be because the site is not currently connected.", packet);
                                    }
                                }
                                else
                                {
                                    // No configuration is read when the user lacks the permission.
                                    retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The user does not have permission to update the DataServer configuration on this site.", packet);
                                }
                            }
                            else
                            {
                                // The message tells the user the GUID may be unknown or not
                                // permitted, without saying which.
                                retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to get data server configuration.", "The site GUID provided does not refer to an existing site, or one to which the user has permission.", packet);
                            }
                        }
                        else
                        {
                            // Sent when the request has no SiteGUID parameter.
                            retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Invlaid parameter passed to the server.", "The configuration passed to the server must contain the GUID of the site to be queried.", packet);
                        }

                        Send(retPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    else if (packet.Action == "update dataserver configuration")
                    {
                        // Every branch below replaces this default before the send.
                        WSPacket retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unknown error occurred.", "An unexpected error occurred.", packet);
                        CentralDatabase.Types.DataServerConfiguration dsConfig = null;
                        if (packet.JSONData != null)
                        {
                            // This decode is not wrapped in a JsonException catch, so malformed
                            // JSON reaches the outer catch and is only logged, with no reply sent.
                            WSDataServerConfiguration wsDSConfig = JsonConvert_DeserializeObject<WSDataServerConfiguration>(packet.JSONData);
                            if (wsDSConfig != null)
                            {
                                // The site GUID used below is read from the converted
                                // configuration, so the body alone decides which site is changed.
                                dsConfig = ClassConversionTool.Convert<CentralDatabase.Types.DataServerConfiguration>(wsDSConfig);
                                if (dsConfig != null)
                                {
                                    // Look up site.
                                    SiteManagement.ActiveSiteClass site = VaultServer.ActiveSitesManager.GetSite(dsConfig.SiteGUID);
                                    if (site != null)
                                    {
                                        // The permission is checked on the active site's
                                        // SiteDetails, as in the get branch.
                                        if (VaultServer.HasPermission(AuthenticatedUser, site.SiteDetails, CentralDatabase.Types.Site.PermissionsEnum.EditDataServerConfig))
                                        {
                                            // UpdateConfiguration returns the resulting
                                            // configuration, or null on failure; the reply carries
                                            // that returned value rather than the one the client
                                            // sent.
                                            CentralDatabase.Types.DataServerConfiguration newDSConfig = site.UpdateConfiguration(dsConfig);
                                            if (newDSConfig != null)
                                            {
                                                retPacket = new WSPacket(packet.Parameters);
                                                retPacket.SetParameter("Status", "ok");
                                                // The reply uses the same action name as the get
                                                // branch, so the client can handle both replies
                                                // alike.
                                                retPacket.Action = "dataserver configuration";
                                                string strJSonDetails = JsonConvert.SerializeObject(ClassConversionTool.Convert<WSDataServerConfiguration>(newDSConfig)).ToString();
                                                retPacket.JSONData = strJSonDetails;

                                                // Success and failure of the update are both audited
                                                // with the session, the source IP and the site name;
                                                // a permission or lookup failure records no audit
                                                // entry.
                                                Database.AuditNetworkAction audit = new Database.AuditNetworkAction(WebConnection.CurrentSession);
                                                audit.Action = CentralDatabase.Database.AuditBase.AuditActionEnum.UpdateDataServerConfiguration;
                                                audit.SourceIP = SourceIP;
                                                audit.Details = "Update of the DataServer configuration for '" + site.SiteDetails.Name + "' has succeeded.";
                                                VaultServer.Database.RecordAuditDetails(0, "", audit);
                                            }
                                            else
                                            {
                                                // The message states the site may not be connected
                                                // as a likely reason for the failed update.
                                                retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to get data server configuration.", "The configuration could not be updated, this could be because the site is not currently connected.", packet);
                                                Database.AuditNetworkAction audit = new Database.AuditNetworkAction(WebConnection.CurrentSession);
                                                audit.Action = CentralDatabase.Database.AuditBase.AuditActionEnum.UpdateDataServerConfiguration;
                                                audit.SourceIP = SourceIP;
                                                audit.Details = "Update of the DataServer configuration for '" + site.SiteDetails.Name + "' has failed.";
                                                // The failure is recorded with the same audit action
                                                // as a success; only the Details text says it
                                                // failed.
                                                VaultServer.Database.RecordAuditDetails(0, "", audit);
                                            }
                                        }
                                        else
                                        {
                                            // No update is attempted and no audit is recorded
                                            // without the permission.
                                            retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Permission denied.", "The user does not have permission to update the DataServer configuration on this site.", packet);
                                        }
                                    }
                                    else
                                    {
                                        // Sent when the GUID in the configuration matches no
                                        // active site.
                                        retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Unable to get data server configuration.", "The site GUID provided does not refer to an existing site, or one to which the user has permission.", packet);
                                    }
                                }
                                else
                                {
                                    // Sent when the decoded JSON could not be converted to a
                                    // database configuration.
                                    retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Invalid parameter passed to the server.", "The configuration passed to the server must contain the GUID of the site to be queried.", packet);
                                }
                            }
                            else
                            {
                                // Reached when the JSON decoded to null.
                                retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "Invalid JSON provided.", "The JSON data was not in the correct format.", packet);
                            }
                        }
                        else
                        {
                            // Sent when the packet carries no JSONData at all.
                            retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "No JSON Data provided.", "The JSON data was not present, a data server confiuration structure must be provided.", packet);
                        }

                        Send(retPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    else
                    {
                        // Any other action gets an error reply naming it.
                        WSPacket retPacket = retPacket = CreateStatusPacket(WSStatusMessage.STATUS_ERROR, "This functionality has not been implemented.", "The functionality for handling '" + packet.Action + "' has not been implemented.", packet);
                        Send(retPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                }
                catch (Exception innerException)
                {
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "WebsocketClient.DataServerConfigRequests:" + innerException.Message, innerException);
                }
            })
            { Name = "WebsocketClient.DataServerConfigRequests: " + WebConnection.CurrentSession.SessionName }.Start();
        }

       /// <summary>
       /// Replies with the active sites on which the user holds the Search permission, each with
       /// its GUID, name and non-deleted cameras. Only sites known to ActiveSitesManager are
       /// considered, not every stored site. An empty list is still sent, and the reply carries no
       /// status parameter.
       /// </summary>
       protected void ProcessGetSearchableSites(WSPacket packet)
        {
            new Utility.SystemTools.TrackedThread(() =>
            {
                try
                {
                    WSSearchableSites wsSites = new WSSearchableSites();

                    // The dictionary entries are read once for each request.
                    foreach (KeyValuePair<string, SiteManagement.ActiveSiteClass> item in VaultServer.ActiveSitesManager.ActiveSites)
                    {
                        SiteManagement.ActiveSiteClass site = item.Value;
                        // Search is the only permission tested; a user who can edit a site but not
                        // search it gets no entry for that site.
                        if (VaultServer.HasPermission(AuthenticatedUser, site.SiteDetails, CentralDatabase.Types.Site.PermissionsEnum.Search)) 
                        {
                            WSSearchableSiteDetails wsSiteDetails = new WSSearchableSiteDetails();
                            // Only GUID, name and cameras are copied into the reply, so other site
                            // details stay on the server.
                            wsSiteDetails.GUID = site.SiteDetails.GUID;
                            wsSiteDetails.Name = site.SiteDetails.Name;

                            foreach (CentralDatabase.Types.Camera camera in site.SiteDetails.Cameras)
                            {
                                // Cameras flagged as deleted remain in the site details but are
                                // left out of the reply.
                                if (camera.Deleted == false)
                                {
                                    // Each camera is sent as its ID and name only.
                                    wsSiteDetails.Cameras.Add(new WSSearchableSiteDetails.Camera(camera.ID, camera.Name));
                                }
                            }
                            wsSites.Sites.Add(wsSiteDetails);
                        }
                    }

                    // Built from the request's Parameters so the client can match the reply to its
                    // request.
                    WSPacket retPacket = new WSPacket(packet.Parameters);
                    retPacket.Action = "searchable site details";
                    // The whole list goes into one JSON string in the packet's JSONData.
                    string strJSonDetails = JsonConvert.SerializeObject(wsSites).ToString();
                    retPacket.JSONData = strJSonDetails;

                    // One text message, flagged as the end of the message, carries the whole
                    // reply.
                    Send(retPacket, WebSocketMessageType.Text, true, CancellationToken.None);
                }
                catch (Exception innerException)
                {
                    // A failure while reading the sites or sending is only logged, and the client
                    // gets no reply.
                    Utility.ErrorHandler.GlobalErrorHandler.LogMessage(Utility.ErrorHandler.LogLevelEnum.Error, "WebsocketClient.ProcessGetSearchableSites:" + innerException.Message, innerException);
                }
            })
            { Name = "WebsocketClient.ProcessGetSearchableSites: " + WebConnection.CurrentSession.SessionName }.Start();
        }
    }
}
