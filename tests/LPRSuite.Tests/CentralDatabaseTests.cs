/*
 * Runs one central database server for the whole class and drives it through each of its clients:
 * the admin socket client, a site's data server client logging in by token, the WebSocket client,
 * the admin program's forms and raw packets on the socket. The fixture creates the object store
 * and its account, picks the ports, and drops both afterwards. Tests also reach the same
 * CentralDatabaseServerClass directly to check server-side state such as active sites and
 * permissions. Answers arrive on client threads, so they are gathered through callbacks into
 * events or blocking collections and awaited with timeouts. Each test opens its own connections
 * and shuts them in finally, so no session carries over to the next test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using LPRCommon;
using LPRCommon.Alerts;
using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Database.DataStore;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Security;
using LPRCommon.Utility.ErrorHandler;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;
using Xunit;

namespace LPRSuite.Tests
{
    /// <summary>
    /// One central database server for the class, started as CentralDatabaseServer's Main starts it: its own
    /// object store (database cdbtest, account cdbtest) created by Program.EnsureDatabase with the MariaDB admin
    /// account, then CentralDatabaseServerClass.Start on free ports (socket; WebSocket https and ws on the next
    /// port). Stop, then the database and its account are dropped.
    /// </summary>
    public class CentralDatabaseFixture : IDisposable
    {
        /// <summary>
        /// Names both the database and the account the server logs in with, so Drop removes them
        /// together.
        /// </summary>
        public const string DatabaseName = "cdbtest";
        public CentralDatabaseServerClass Server { get; }

        public CentralDatabaseFixture()
        {
            // Clears any database or account left behind so that EnsureDatabase creates them
            // afresh.
            Drop();
            // The WebSocket listeners take WebSocketPort and the port after it, so candidates are
            // drawn until the next port up is also free; for example, 50123 is kept only if 50124
            // can be bound.
            int ws = ChannelTests.FreePort();
            while (!IsFree(ws + 1))
            {
                ws = ChannelTests.FreePort();
            }
            Server = new CentralDatabaseServerClass { DatabaseServer = "127.0.0.1", DatabaseName = DatabaseName, DatabaseUsername = DatabaseName, DatabasePassword = "cdbtest_pw", SocketPort = ChannelTests.FreePort(), WebSocketPort = ws };
            // Created with the admin account; a false result throws so that no test runs against a
            // store that is missing.
            if (!CentralDatabaseServer.Program.EnsureDatabase(Server, null, "lpradmin", "lpradmin_password"))
            {
                throw new InvalidOperationException("The object store could not be created.");
            }
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
            Drop();
        }

        /// <summary>
        /// Binds on all addresses and releases at once; a SocketException means something already
        /// holds the port.
        /// </summary>
        private static bool IsFree(int port)
        {
            try
            {
                TcpListener l = new TcpListener(System.Net.IPAddress.Any, port);
                l.Start();
                l.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static void Drop()
        {
            using (MySqlConnection c = new MySqlConnection("SERVER=127.0.0.1;UID=lpradmin;PASSWORD=lpradmin_password;"))
            {
                c.Open();
                // Two statements in one command; IF EXISTS lets it succeed when there is nothing
                // to drop.
                new MySqlCommand("DROP DATABASE IF EXISTS `" + DatabaseName + "`; DROP USER IF EXISTS `" + DatabaseName + "`;", c).ExecuteNonQuery();
            }
        }
    }

    /// <summary>The central database server: logins, sites, VOI lists and plate queries, audit, WebSocket, permissions.</summary>
    public class CentralDatabaseTests : IClassFixture<CentralDatabaseFixture>
    {
        private readonly CentralDatabaseServerClass Server;
        private int SocketPort => Server.SocketPort;
        /// <summary>
        /// The ws listener is on the port after WebSocketPort, the one the fixture made sure was
        /// free.
        /// </summary>
        private string WebSocketURL => "ws://127.0.0.1:" + (Server.WebSocketPort + 1) + "/";

        public CentralDatabaseTests(CentralDatabaseFixture fixture)
        {
            Server = fixture.Server;
        }

        /// <summary>Logs in as the admin start does: Start, then wait for the login status (UserDetails null when refused).</summary>
        private CentralDatabaseAdminClientClass Connect(string user, string password)
        {
            CentralDatabaseAdminClientClass client = new CentralDatabaseAdminClientClass(new ObvoBexConnectionConfig { ServerAddress = "127.0.0.1", Port = SocketPort, Enabled = true, Username = user }, user, password);
            ManualResetEventSlim answered = new ManualResetEventSlim();
            // Any first status releases the wait, a refusal included, so a wrong password returns
            // a client whose UserDetails is null rather than failing here.
            client.ConnectionStatusCallback += status => answered.Set();
            client.Start();
            if (!answered.Wait(20000))
            {
                // Shut down before failing so that the client's threads do not outlive the test.
                client.Shutdown();
                Assert.Fail("no login status from the server");
            }
            return client;
        }

        private static Site Find(CentralDatabaseAdminClientClass client, string guid)
        {
            // A null filter lists every site this user can see; Find gives null for an absent
            // GUID, which tests use to check deletions and listings that are refused.
            SiteList list = client.GetSiteList(null);
            Assert.NotNull(list);
            return list.Sites.Find(s => s.GUID == guid);
        }

        private static VOIDatabase FindVOIDatabase(CentralDatabaseAdminClientClass client, string guid)
        {
            // An empty filter lists every VOI list this user can see.
            VOIDatabaseList list = client.GetVOIDatabaseList(new VOIDatabaseFilter());
            Assert.NotNull(list);
            return list.DatabaseList.Find(d => d.GUID == guid);
        }

        /// <summary>Sends a read from camera 1 and waits for its own result, skipping any result for another read.</summary>
        private static PlateQueryResult Read(CentralDatabaseDataServerClientClass site, BlockingCollection<PlateQueryResult> results, string plate, long id)
        {
            Assert.True(site.NewLPRResult(new DetectionResult { NumberPlate = plate, CameraID = "1", DatabaseID = id }, false));
            PlateQueryResult result;
            // Answers to earlier reads can still be arriving, such as those from an earlier round
            // of the bulk loop, so any result whose DetectionID differs is discarded; each wait
            // lasts up to 20 s.
            do
            {
                Assert.True(results.TryTake(out result, 20000), "no result for read " + id);
            }
            while (result.DetectionID != id);
            return result;
        }

        [Fact]
        public void SeededAdministratorLogsInAndWrongPasswordIsRefused()
        {
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            // The same user with a wrong password still gets a status and returns, with no user
            // details.
            CentralDatabaseAdminClientClass wrong = Connect("administrator", "not-the-password");
            try
            {
                Assert.Equal("administrator", admin.UserDetails.UserName);
                Assert.True(admin.IsSuperAdmin);
                // The seeded administrator's record is the server's super administrator.
                Assert.Equal(Server.SuperAdminID, admin.UserDetails.DatabaseID);
                Assert.Null(wrong.UserDetails);
            }
            finally
            {
                admin.Shutdown();
                wrong.Shutdown();
            }
        }

        [Fact]
        public void SiteIsAddedListedUpdatedAndDeleted()
        {
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            try
            {
                // The GUID exists on the new object before it is stored, so Find can look it up;
                // the token is what the running server's active sites are looked up by.
                Site site = new Site { Name = "Depot", Token = Guid.NewGuid().ToString() };
                admin.UpdateAddSite(site);
                Site stored = Find(admin, site.GUID);
                Assert.Equal("Depot", stored.Name);
                Assert.True(stored.DatabaseID > 0);
                // The site is owned by the user who added it.
                Assert.Equal(Server.SuperAdminID, stored.OwnerID);
                Assert.NotNull(Server.ActiveSitesManager.GetSiteByToken(site.Token));

                stored.Name = "Depot North";
                // Sent back with its DatabaseID, so this updates the same site instead of adding
                // another.
                admin.UpdateAddSite(stored);
                Assert.Equal("Depot North", Find(admin, site.GUID).Name);

                admin.DeleteSite(stored);
                Assert.Null(Find(admin, site.GUID));
                // Deletion reaches the running server's active sites as well as the store.
                Assert.Null(Server.ActiveSitesManager.GetSiteByToken(site.Token));
            }
            finally
            {
                admin.Shutdown();
            }
        }

        [Fact]
        public void VOIAddedToASiteListIsFoundByTheSitesPlateQuery()
        {
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            CentralDatabaseDataServerClientClass siteclient = null;
            ObvoBexWebSocketConnectionClass ws = new ObvoBexWebSocketConnectionClass { URL = WebSocketURL };
            try
            {
                // The list and the site name each other, as the admin forms set them.
                VOIDatabase db = new VOIDatabase { Name = "Stolen", ListType = VOIDatabase.VOIListType.Internal };
                admin.UpdateAddVOIDatabase(db);
                // Read back because the server assigns DatabaseID, and VOIs name their list by it.
                db = FindVOIDatabase(admin, db.GUID);
                Assert.True(db.DatabaseID > 0);
                Site site = new Site { Name = "Gate", Token = Guid.NewGuid().ToString() };
                site.Cameras.Add(new Camera { ID = 1, Name = "Entrance" });
                site.VOIDatabaseGuids.Add(db.GUID);
                admin.UpdateAddSite(site);
                // Stored again once the site exists, so that the list names it as a valid site.
                db.ValidSiteGUIDs.Add(site.GUID);
                admin.UpdateAddVOIDatabase(db);

                // A VOI added to the running list.
                admin.UpdateAddVOI(new VOI { NumberPlate = "ABC123", Make = "Toyota", SubType = db.DatabaseID.ToString() });
                // A VOI is placed in a list by giving the list's DatabaseID as text in SubType,
                // and the list is fetched by the same text.
                VOIList vois = admin.GetVOIList(db.DatabaseID.ToString());
                Assert.Equal("ABC123", Assert.Single(vois.VehicleList).NumberPlate);

                // The site's data server connects with the site token and sends its reads.
                BlockingCollection<PlateQueryResult> results = new BlockingCollection<PlateQueryResult>();
                // Logs in by site token, not by user name; the second argument is null.
                siteclient = new CentralDatabaseDataServerClientClass(new ObvoBexConnectionConfig { ServerAddress = "127.0.0.1", Port = SocketPort, Enabled = true, UserToken = site.Token }, null);
                ManualResetEventSlim loggedin = new ManualResetEventSlim();
                // Only an OK status releases the wait; other statuses are ignored.
                siteclient.ConnectionStatusCallback += status => { if (status == CDBBaseClientClass.ConnectionStatusEnum.OK) loggedin.Set(); };
                siteclient.PlateQueryResult += r => results.Add(r);
                siteclient.Start();
                Assert.True(loggedin.Wait(20000), "the site was not logged in with its token");

                PlateQueryResult result;
                // The plate is sent in lower case and still matches ABC123, so matching ignores
                // case; DetectionID returns the read's DatabaseID, 41.
                Assert.True(siteclient.NewLPRResult(new DetectionResult { NumberPlate = "abc123", CameraID = "1", DatabaseID = 41 }, false));
                Assert.True(results.TryTake(out result, 20000));
                Assert.True(result.Result);
                Assert.Equal(41L, result.DetectionID);
                Assert.Equal("Toyota", Assert.Single(result.VOIList).Make);

                // A plate in no list still gets an answer, with Result false and an empty VOI
                // list.
                Assert.True(siteclient.NewLPRResult(new DetectionResult { NumberPlate = "XYZ999", CameraID = "1", DatabaseID = 42 }, false));
                Assert.True(results.TryTake(out result, 20000));
                Assert.False(result.Result);
                Assert.Empty(result.VOIList);

                // A read from a camera the site record does not have is refused.
                Assert.True(siteclient.NewLPRResult(new DetectionResult { NumberPlate = "ABC123", CameraID = "7", DatabaseID = 43 }, false));
                // The site's only camera has ID 1, so a read from camera 7 is answered with Error
                // as well as no match.
                Assert.True(results.TryTake(out result, 20000));
                Assert.False(result.Result);
                Assert.True(result.Error);

                // Deleting the VOI empties the list.
                admin.DeleteVOI(vois.VehicleList[0]);
                Assert.Empty(admin.GetVOIList(db.DatabaseID.ToString()).VehicleList);

                // A bulk import (VOIImportForm) is checked by the site once its worker has stored it.
                admin.UpdateBulkVOI(new List<VOI> { new VOI { NumberPlate = "BULK1", SubType = db.DatabaseID.ToString() } });
                bool found = false;
                // Up to 40 tries 250 ms apart, about 10 s, using read IDs 50 to 89 so that each
                // try's answer can be told apart.
                for (int i = 0; i < 40 && !found; i++, Thread.Sleep(250))
                {
                    found = Read(siteclient, results, "BULK1", 50 + i).Result;
                }
                Assert.True(found, "the site does not check the bulk-imported plate");

                // A list the web client makes for the site is checked by it at once, and no longer once taken from it.
                // (The web login closes the admin's socket session, so the site is given the list first.)
                WSVOIDatabase wslist = new WSVOIDatabase { Name = "Web stolen" };
                wslist.ValidSiteGUIDs.Add(site.GUID);
                Site stored = Find(admin, site.GUID);
                stored.VOIDatabaseGuids.Add(wslist.GUID);
                admin.UpdateAddSite(stored);
                Assert.NotNull(Find(admin, site.GUID));
                Assert.True(ws.Connect());
                Assert.Equal("ok", ws.Login("administrator", "p4ssw0rd").Status);
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.UpdateAddVOIDatabase(wslist).Status);
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.UpdateAddVOI(new WSVOI { NumberPlate = "WEB1" }, wslist.GUID).Status);
                // ID 91 is above the bulk loop's range, so no late bulk answer can be taken for
                // this read.
                Assert.True(Read(siteclient, results, "WEB1", 91).Result, "the site does not check the list made for it");
                // The list's DatabaseID is fetched so that the next UpdateAddVOIDatabase updates
                // this list instead of creating a new one.
                wslist.DatabaseID = ws.GetVOIDatabaseList(new WSVOIDatabaseFilter()).DatabaseList.Find(d => d.GUID == wslist.GUID).DatabaseID;
                // The site's VOIDatabaseGuids still names the list, yet with ValidSiteGUIDs empty
                // the read below expects no match.
                wslist.ValidSiteGUIDs.Clear();
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.UpdateAddVOIDatabase(wslist).Status);
                Assert.False(Read(siteclient, results, "WEB1", 92).Result, "the site still checks the list taken from it");
            }
            finally
            {
                // Every connection is closed even on failure; siteclient stays null if setup
                // failed before it was made.
                ws.Disconnect();
                siteclient?.Shutdown();
                admin.Shutdown();
            }
        }

        [Fact]
        public void AVerificationOutcomeWithNoPendingRequestReachesTheSiteUnderTheVerificationsID()
        {
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            Site site = new Site { Name = "Verifying gate", Token = Guid.NewGuid().ToString() };
            try
            {
                admin.UpdateAddSite(site);
            }
            finally
            {
                // The admin session closes once the site exists; from here only the site's token
                // is needed.
                admin.Shutdown();
            }
            // A separate data server with its own database, stopped when the block ends.
            using (DataServerTests.RunningServer ds = new DataServerTests.RunningServer())
            {
                Assert.True(ds.Started, "the data server did not start");
                // The data server's vault sync logs in with the site's token.
                ds.Server.Configuration.OutgoingDataSyncSettings.Servers.Add(new DataSync_UploadObvoBex
                {
                    Name = "Vault", Enabled = true, UniqueID = 1, Config = new ObvoBexConnectionConfig { ServerAddress = "127.0.0.1", Port = SocketPort, Enabled = true, UserToken = site.Token }
                });
                // Applies the changed configuration to the running sync manager so that the vault
                // sync begins logging in with the token.
                ds.Server.DataSyncManager.UpdateConfig(ds.Server.Configuration);

                // A stored verification, none pending for it (as after a restart), whose ID is not its vehicle's.
                DetectionResult dr = new DetectionResult { NumberPlate = "VER123", CameraName = "Gate", LPRServerName = "LPR1", DetectionFrameJPG = DataServerTests.Jpeg(320, 240) };
                ds.Server.RecordDetection(dr);
                // Another VOI is stored first, and the NotEqual below checks that the
                // verification's ID and its VOI's ID then differ, so the test can tell which of
                // the two reaches the site.
                Assert.True(ds.Server.Database.AddVehicleOfInterest(new VehicleOfInterest { NumberPlate = "VER000", Levels = new List<int> { 1 } }));
                VehicleOfInterest voi = new VehicleOfInterest { NumberPlate = "VER123", Levels = new List<int> { 1 } };
                Assert.True(ds.Server.Database.AddVehicleOfInterest(voi));
                // Records the detection against the VOI and returns the verification details,
                // which carry their own ID.
                Assert.True(ds.Server.Database.RecordVehicleOfInterestDetection(voi, dr, out VehicleVerificationDetails vvd));
                Assert.NotEqual(vvd.VehicleOfInterestID, vvd.ID);

                // An outcome still open stays in the site's list; it is sent again until the sync has logged in.
                vvd.VerificationStatus = "inprogress";
                ActiveSiteClass active = Server.ActiveSitesManager.GetSiteByToken(site.Token);
                VOIDetectionVerificationClass received = null;
                // Notifies again every 250 ms, up to 80 times (about 20 s), since the sync may not
                // be logged in yet; the loop stops once the central server's active site holds a
                // pending request with this GUID.
                for (int i = 0; i < 80 && received == null; i++, Thread.Sleep(250))
                {
                    ds.Server.AlertProcessor.NotifyClientsOfVehicleVerification(vvd);
                    received = active.GetAllPendingVOIRequests().Find(r => r.VOIDetectionGUID == vvd.VOIDetectionGUID);
                }
                Assert.NotNull(received);
                // The site receives the verification's ID, not the VOI's.
                Assert.Equal(vvd.ID, received.VOIDetectionDatabaseID);
            }
        }

        /// <summary>Answers the next VOIDatabaseDetailsForm shown on this thread as the user would: its fields by name, then OK.</summary>
        private static void OnDetailsForm(string field, string text)
        {
            // A WinForms timer ticks on this thread's message loop, so it fires while the modal
            // form opened by the next call is showing; it has to be set up before that call.
            System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 50 };
            user.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.OfType<VOIDatabaseDetailsForm>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Disposed at the first visible form, so it answers one form only.
                    user.Dispose();
                    // Find looks through all nested containers for the control with this name.
                    form.Controls.Find(field, true)[0].Text = text;
                    ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
                }
            };
            user.Start();
        }

        [Fact]
        public void VOIListMadeInTheAdminStartsDetailsFormIsStoredWithAVehicle()
        {
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            object connectionlock = new object();
            try
            {
                // Form=VOIList without VOIListName: a new list, named in the form and stored on OK.
                OnDetailsForm("tbName", "Watched");
                // An empty list name opens the form for a new list; the timer fills tbName and
                // clicks OK, and true means the list was stored.
                Assert.True(CentralDatabaseAdmin.Program.EditVOIList(admin, null, connectionlock, ""));
                VOIDatabase db = Assert.Single(admin.GetVOIDatabaseList(new VOIDatabaseFilter()).DatabaseList, d => d.Name == "Watched");

                // With VOIListName: the stored list, changed and stored again.
                OnDetailsForm("tbDescription", "Seen at the gate");
                // Given the stored list's name, the form opens on that list, and only its
                // description is changed.
                Assert.True(CentralDatabaseAdmin.Program.EditVOIList(admin, null, connectionlock, "Watched"));
                Assert.Equal("Seen at the gate", FindVOIDatabase(admin, db.GUID).Description);

                // A vehicle added as the list form adds it, listed again from the server.
                VOIListForm.StoreVOI(admin, null, connectionlock, db, new VOI { NumberPlate = "WAT123", Make = "Ford" });
                Assert.Equal("WAT123", Assert.Single(admin.GetVOIList(db.DatabaseID.ToString()).VehicleList).NumberPlate);
            }
            finally
            {
                admin.Shutdown();
            }
        }

        [Fact]
        public void SiteDetectionStoreSearchWithoutFiltersFindsTheDetection()
        {
            // The site's detection tables in the fixture's database, with its account.
            MySQLVehicleDetectionDataStoreClass store = new MySQLVehicleDetectionDataStoreClass(new VehicleDetectionDataStoreConfiguration { Name = "Detections" },
                new MySQLVehicleDetectionDataStoreConfiguration { ServerAddress = "127.0.0.1", DatabaseName = CentralDatabaseFixture.DatabaseName, Username = CentralDatabaseFixture.DatabaseName, Password = "cdbtest_pw" });
            // This Site is never sent to the server; the store is handed the object directly, and
            // 9001 is just its DatabaseID.
            Site site = new Site { Name = "Yard", DatabaseID = 9001 };
            // Prepares the site's tables before anything is stored in them.
            store.CheckDatabase(site);
            store.StoreVehicleDetection(new VehicleDetection { NumberPlate = "YRD123", CameraID = 1, DetectionID = 5, DetectionTime = DateTime.Now }, site);

            // No time range, no plate and no sites: every detection of the site.
            VehicleSearchResult found = store.FindVehicleDetections(new VehicleSearchParameters { NumberPlate = "" }, site);
            Assert.Equal("YRD123", Assert.Single(found.Records).NumberPlate);
        }

        [Fact]
        public void VOIDetailFormKeepsTheEmailAddressesOnOK()
        {
            VOI voi = new VOI { NumberPlate = "EML123", PrimaryEmail = "owner@example.com", SecondaryEmail = "fleet@example.com" };
            using (VOIDetailForm form = new VOIDetailForm(voi, null))
            {
                // Clicks OK as soon as the dialog appears, so ShowDialog returns with no one at
                // the keyboard; the form gets the VOI object itself.
                form.Shown += (s, e) => ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
                Assert.Equal(DialogResult.OK, form.ShowDialog());
            }
            Assert.Equal("owner@example.com", voi.PrimaryEmail);
            Assert.Equal("fleet@example.com", voi.SecondaryEmail);
        }

        [Fact]
        public void LoginsAreRecordedAsAuditedSessions()
        {
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            try
            {
                // One hour either side of now covers the login this test just made.
                AuditObjectRequest sessions = new AuditObjectRequest { QueryID = "sessions", QueryType = AuditObjectRequest.QueryTypeEnum.Session, Start = DateTime.Now.AddHours(-1), End = DateTime.Now.AddHours(1) };
                AuditObjectResults found = admin.GetAuditObjects(sessions);
                Assert.Equal("sessions", found.QueryID);
                // Only the super administrator's sessions, each of which must carry its user name.
                List<AuditRecord> mine = found.Records.FindAll(r => r.UserID == Server.SuperAdminID);
                Assert.NotEmpty(mine);
                Assert.All(mine, r => Assert.Equal("administrator", r.UserName));

                // The newest admin session holds this login and the query just made.
                long newest = mine.Max(r => r.SessionID);
                AuditObjectRequest actions = new AuditObjectRequest { QueryID = "actions", QueryType = AuditObjectRequest.QueryTypeEnum.AuditObject, QuerySessionID = newest };
                // Each record is turned back into its audit object so that its action can be read.
                List<AuditBase.AuditActionEnum> done = admin.GetAuditObjects(actions).Records.ConvertAll(r => r.GetAuditObject().Action);
                Assert.Contains(AuditBase.AuditActionEnum.UserLogin, done);
                Assert.Contains(AuditBase.AuditActionEnum.SessionListQuery, done);
            }
            finally
            {
                admin.Shutdown();
            }
        }

        [Fact]
        public void WebSocketLoginAndSiteList()
        {
            // Two separate connections, so that the failed login on one cannot affect the other.
            ObvoBexWebSocketConnectionClass refused = new ObvoBexWebSocketConnectionClass { URL = WebSocketURL };
            ObvoBexWebSocketConnectionClass ws = new ObvoBexWebSocketConnectionClass { URL = WebSocketURL };
            try
            {
                Assert.True(refused.Connect());
                Assert.Equal("authentication error", refused.Login("administrator", "wrong-password").Status);
                Assert.True(ws.Connect());
                WSSessionDetails session = ws.Login("administrator", "p4ssw0rd");
                Assert.Equal("ok", session.Status);
                Assert.True(session.IsSuperAdmin);

                // The GUID is set on the client, so the site can be found in the list after it is
                // added.
                WSSite site = new WSSite { Name = "Harbour" };
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.UpdateAddSite(site).Status);
                WSSite listed = ws.GetSiteList().Sites.Find(s => s.GUID == site.GUID);
                Assert.Equal("Harbour", listed.Name);
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.DeleteSite(listed).Status);
                Assert.DoesNotContain(ws.GetSiteList().Sites, s => s.GUID == site.GUID);

                // a VOI list created over the WebSocket takes vehicles at once
                WSVOIDatabase list = new WSVOIDatabase { Name = "WS list" };
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.UpdateAddVOIDatabase(list).Status);
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.UpdateAddVOI(new WSVOI { NumberPlate = "WS123" }, list.GUID).Status);
                // and the list form, asking for every status, lists it (it is stored Verified)
                using (VOIListForm form = new VOIListForm(ws, null, new VOIDatabase { Name = list.Name, GUID = list.GUID }))
                    Assert.Equal("WS123", Assert.Single(((ListView)form.Controls.Find("lvVOI", true)[0]).Items.Cast<ListViewItem>()).Text);
                // a plate filter that is not a valid pattern is answered with an error, not left to the client's 30 s wait
                DateTime asked = DateTime.Now;
                Assert.Null(ws.GetVOIList(new WSVOIFilter { NumberPlate = "CA(12" }, list.GUID));
                Assert.True(DateTime.Now - asked < TimeSpan.FromSeconds(10), "no answer to a VOI list request with the plate filter CA(12");
            }
            finally
            {
                refused.Disconnect();
                ws.Disconnect();
            }
        }

        [Fact]
        public void UsersWithoutTheRightAreRefused()
        {
            // Each refusal comes back as an error StatusMessage, which the client logs as "Status:<message>".
            BlockingCollection<string> refusals = new BlockingCollection<string>();
            // Sees every logged message but keeps only those at LogLevelEnum.Warning or below in
            // the enum's order that start with Status:.
            NewErrorHandlerEventHandler listener = (level, message, details, ex) => { if (level <= LogLevelEnum.Warning && message.StartsWith("Status:")) refusals.Add(message); };
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            CentralDatabaseAdminClientClass clerk = null;
            // Hooked after the admin's login and unhooked in finally, because the logger event is
            // process-wide and would otherwise collect other tests' messages.
            GlobalErrorHandler.NewLoggerEvent += listener;
            try
            {
                Site site = new Site { Name = "Admin's site", Token = Guid.NewGuid().ToString() };
                admin.UpdateAddSite(site);
                site = Find(admin, site.GUID);
                VOIDatabase db = new VOIDatabase { Name = "Admin's list" };
                admin.UpdateAddVOIDatabase(db);
                db = FindVOIDatabase(admin, db.GUID);
                // A plain user who is granted no rights.
                admin.UpdateAddUser(new User { UserName = "clerk", Password = "clerk-pw", FirstName = "A", Surname = "Clerk" });
                User clerkuser = admin.GetUserList().Users.Find(u => u.UserName == "clerk");
                clerk = Connect("clerk", "clerk-pw");
                Assert.False(clerk.IsSuperAdmin);

                // Sends one request and takes exactly one refusal within 15 s, so each refusal is
                // paired with the request that caused it.
                Action<Action> refused = send =>
                {
                    send();
                    string message;
                    Assert.True(refusals.TryTake(out message, 15000), "no refusal came back");
                    Assert.Equal("Status:Permission denied.", message);
                };
                // A site or list the clerk does not own, sent as stored.
                refused(() => clerk.UpdateAddSite(new Site { GUID = site.GUID, DatabaseID = site.DatabaseID, OwnerID = site.OwnerID, Name = "Taken" }));
                // Like the update above, it carries the stored GUID, DatabaseID and OwnerID, so
                // ownership is what refuses it, not IDs that fail to match.
                refused(() => clerk.DeleteSite(new Site { GUID = site.GUID, DatabaseID = site.DatabaseID, OwnerID = site.OwnerID }));
                refused(() => clerk.UpdateAddVOIDatabase(new VOIDatabase { GUID = db.GUID, DatabaseID = db.DatabaseID, OwnerID = db.OwnerID, Name = "Taken" }));
                // Creating a site needs the server's CreateSite right.
                refused(() => clerk.UpdateAddSite(new Site { Name = "Clerk's own" }));

                // The stored records are unchanged, and the clerk cannot even list the site.
                Assert.Equal("Admin's site", Find(admin, site.GUID).Name);
                Assert.Null(Find(clerk, site.GUID));
                Assert.Equal("Admin's list", FindVOIDatabase(admin, db.GUID).Name);
                Assert.Equal(Server.SuperAdminID, Find(admin, site.GUID).OwnerID);

                // The rule: the owner, the super administrator and groups granted the right; no one else.
                Assert.True(Server.HasPermission(Server.SuperAdminID, site, Site.PermissionsEnum.Edit));
                Assert.False(Server.HasPermission(clerkuser.DatabaseID, site, Site.PermissionsEnum.Edit));
                admin.UpdateAddUserGroup(new UserGroup { GroupName = "Clerks", MemberIDs = new List<long> { clerkuser.DatabaseID } });
                UserGroup clerks = admin.GetUserGroupList().UserGroups.Find(g => g.GroupName == "Clerks");
                // Granted on this local Site object, which is the object HasPermission is then
                // asked about.
                site.SetPermission(clerks.DatabaseID, Site.PermissionsEnum.Edit);
                Assert.True(Server.HasPermission(clerkuser.DatabaseID, site, Site.PermissionsEnum.Edit));
                // The grant covers Edit only, so Search stays refused.
                Assert.False(Server.HasPermission(clerkuser.DatabaseID, site, Site.PermissionsEnum.Search));
                // User ID 0 is refused as well.
                Assert.False(Server.HasPermission(0, site, Site.PermissionsEnum.Edit));
            }
            finally
            {
                GlobalErrorHandler.NewLoggerEvent -= listener;
                clerk?.Shutdown();
                admin.Shutdown();
            }
        }

        [Fact]
        public void AUserWithoutTheRightCannotChangeAnotherUser()
        {
            BlockingCollection<string> refusals = new BlockingCollection<string>();
            NewErrorHandlerEventHandler listener = (level, message, details, ex) => { if (level <= LogLevelEnum.Warning && message.StartsWith("Status:")) refusals.Add(message); };
            CentralDatabaseAdminClientClass admin = Connect("administrator", "p4ssw0rd");
            CentralDatabaseAdminClientClass typist = null;
            GlobalErrorHandler.NewLoggerEvent += listener;
            try
            {
                admin.UpdateAddUser(new User { UserName = "typist", Password = "typist-pw", FirstName = "A", Surname = "Typist" });
                // The administrator's own record, with its DatabaseID, so the update names an
                // existing user.
                User administrator = admin.GetUserList().Users.Find(u => u.DatabaseID == Server.SuperAdminID);
                typist = Connect("typist", "typist-pw");

                // The administrator's record as listed, with another surname.
                administrator.Surname = "Changed";
                typist.UpdateAddUser(administrator);
                string message;
                Assert.True(refusals.TryTake(out message, 15000), "no refusal came back");
                Assert.Equal("Status:Permission denied.", message);
                // Read again through the admin session to show the store kept the old surname.
                Assert.NotEqual("Changed", admin.GetUserList().Users.Find(u => u.DatabaseID == Server.SuperAdminID).Surname);
            }
            finally
            {
                GlobalErrorHandler.NewLoggerEvent -= listener;
                typist?.Shutdown();
                admin.Shutdown();
            }
        }

        [Fact]
        public void WebSocketKeepsTextOutsideAscii()
        {
            ObvoBexWebSocketConnectionClass ws = new ObvoBexWebSocketConnectionClass { URL = WebSocketURL };
            try
            {
                Assert.True(ws.Connect());
                Assert.Equal("ok", ws.Login("administrator", "p4ssw0rd").Status);
                // é and ü lie outside ASCII; the name must come back from the site list unchanged.
                WSSite site = new WSSite { Name = "Caf\u00e9 Z\u00fcrich" };
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.UpdateAddSite(site).Status);
                WSSite listed = ws.GetSiteList().Sites.Find(s => s.GUID == site.GUID);
                Assert.Equal("Caf\u00e9 Z\u00fcrich", listed.Name);
                Assert.Equal(WSStatusMessage.STATUS_OK, ws.DeleteSite(listed).Status);
            }
            finally
            {
                ws.Disconnect();
            }
        }

        /// <summary>A packet on the socket server's wire format (BinaryFormatter), as the clients send them.</summary>
        private static void Send(TcpClient tcp, string command, string payload)
        {
            // A new BinaryFormatter for each packet; packets follow one another on the stream with
            // no other framing.
            new BinaryFormatter().Serialize(tcp.GetStream(), new CDBCommunicationPacket { Command = command, Payload = payload });
        }

        /// <summary>The next packet from the server other than its heartbeat requests.</summary>
        private static CDBCommunicationPacket Receive(TcpClient tcp)
        {
            // A 20 s timeout makes a missing reply fail the test instead of blocking it.
            tcp.ReceiveTimeout = 20000;
            CDBCommunicationPacket p;
            // Heartbeats can arrive at any moment, so they are skipped until a real reply comes.
            do { p = (CDBCommunicationPacket)new BinaryFormatter().Deserialize(tcp.GetStream()); } while (p.Command == CDBBaseClass.HEARTBEAT);
            return p;
        }

        [Fact]
        public void EncryptedPayloadIsDecryptedAndRepliesStayEncrypted()
        {
            using (TcpClient tcp = new TcpClient("127.0.0.1", SocketPort))
            {
                // A payload that only looks encrypted is refused, in plain text.
                Send(tcp, CDBBaseClass.LOGINDETAILS, "EN:not-a-cipher");
                // The EN: prefix marks a payload as encrypted, but this one is not valid
                // ciphertext; the error comes back as plain JSON.
                CDBCommunicationPacket reply = Receive(tcp);
                Assert.Equal(CDBBaseClass.STATUSMESSAGE, reply.Command);
                Assert.Equal(StatusMessage.STATUS_ERROR, JsonConvert.DeserializeObject<StatusMessage>(reply.Payload).Status);

                // The password is encrypted on its own with the password key, then the whole login
                // JSON is encrypted again with the default encryptor.
                LoginDetails login = new LoginDetails { Username = "administrator", Password = new StringEncryptionClass(SocketServerClientClass.PasswordEncryptionKey).Encrypt("p4ssw0rd") };
                Send(tcp, CDBBaseClass.LOGINDETAILS, StringEncryptionClass.DefaultEncryptor.Encrypt(JsonConvert.SerializeObject(login)));
                reply = Receive(tcp);
                Assert.Equal(CDBBaseClass.LOGINSTATUS, reply.Command);
                // The reply to an encrypted request carries the EN: prefix and decrypts with the
                // same default encryptor.
                Assert.StartsWith("EN:", reply.Payload);
                Assert.True(JsonConvert.DeserializeObject<LoginStatus>(StringEncryptionClass.DefaultEncryptor.Decrypt(reply.Payload)).Success);

                // From then on even a plain request is answered encrypted.
                Send(tcp, CDBBaseClass.GETSITELIST_V2, "");
                // An empty payload without the prefix still gets an encrypted answer once this
                // connection has logged in encrypted.
                reply = Receive(tcp);
                Assert.Equal(CDBBaseClass.SITELIST, reply.Command);
                Assert.StartsWith("EN:", reply.Payload);
                Assert.NotNull(JsonConvert.DeserializeObject<SiteList>(StringEncryptionClass.DefaultEncryptor.Decrypt(reply.Payload)).Sites);
            }
        }
    }
}
