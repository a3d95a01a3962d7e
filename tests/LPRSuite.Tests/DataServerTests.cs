/*
 * xUnit tests that start a data server against a local MySQL server and drive it the way its
 * clients do: multipart HTTP posts, a detection-posting worker, remote-control clients and the
 * REST user list. They also check schema creation, licence gating and vehicle-of-interest rules.
 * One RunningServer fixture is shared by every test in the class, with its own database, MySQL
 * user and temporary image directory. Any test that changes the fixture's licence status or
 * remote-site list restores it in a finally block so later tests see the server as started. The
 * Sql helper reads the database directly as lpradmin, beside the server, to confirm what the
 * server stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using LPRCommon;
using LPRCommon.Alerts;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.DataServer;
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.Licensing;
using LPRCommon.Networking;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using MySql.Data.MySqlClient;
using Xunit;

namespace LPRSuite.Tests
{
    /// <summary>The data server: detections posted and found again, users and permissions, remote control, schema, licence.</summary>
    public class DataServerTests : IClassFixture<DataServerTests.RunningServer>
    {
        /// <summary>
        /// Sql connects with these lpradmin credentials and appends a Database clause only when it
        /// is given one.
        /// </summary>
        private const string Admin = "Server=127.0.0.1;Uid=lpradmin;Pwd=lpradmin_password;";

        /// <summary>One data server for the class, started as DataServer.exe starts it, on a database of its own that Start creates.</summary>
        public class RunningServer : IDisposable
        {
            /// <summary>
            /// The "N" format gives 32 hex digits without hyphens, so the name is the prefix plus 8
            /// of them. That gives each fixture, including the extra servers some tests start, a
            /// database of its own.
            /// </summary>
            public readonly string Database = "lprtest_ds_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            /// <summary>
            /// The image directory uses the full GUID and is deleted with everything in it when the
            /// fixture is disposed.
            /// </summary>
            public readonly string Images = Path.Combine(Path.GetTempPath(), "lprtest_ds_" + Guid.NewGuid().ToString("N"));
            public readonly LicenceManagerClass Licence;
            public readonly DataServerClass Server;
            /// <summary>
            /// Holds Start's result instead of letting the fixture throw, so a failed start
            /// surfaces as a failed assertion in the test class constructor.
            /// </summary>
            public readonly bool Started;
            /// <summary>
            /// The MySQL account the server logs in as. Dispose drops it together with the
            /// database.
            /// </summary>
            readonly string user;

            /// <summary>
            /// xUnit builds class fixtures through this parameterless constructor. Null makes the
            /// database user the same as the database name.
            /// </summary>
            public RunningServer() : this(null)
            {
            }

            /// <summary>
            /// Lets a test start a further server whose MySQL user name it chooses.
            /// </summary>
            internal RunningServer(string databaseUser)
            {
                user = databaseUser ?? Database;
                Directory.CreateDirectory(Images);
                DataServerConfig config = new DataServerConfig
                {
                    DatabaseDatabase = Database, DatabaseUsername = user, DatabasePassword = "ds_password", ImageStorageDirectory = Images, DataServerName = "Test site"
                };
                // The licence is set to full before Start, so the server starts licensed.
                Licence = Licensed();
                Server = StartServer(config, Licence, out Started);
                // Joins each thread named "MySQL Check database" for up to 30 s, so that work is
                // done, or has timed out, before the first test uses the server.
                WaitForThreads("MySQL Check database");
            }

            public void Dispose()
            {
                // The server stops first. Its database and MySQL user are then dropped through the
                // admin account, and IF EXISTS keeps this harmless if Start never created them.
                Server.Stop();
                Sql("DROP DATABASE IF EXISTS `" + Database + "`; DROP USER IF EXISTS `" + user + "`;");
                Directory.Delete(Images, true);
            }
        }

        /// <summary>A licence manager whose licence the test sets: a full licence.</summary>
        internal static LicenceManagerClass Licensed()
        {
            LicenceManagerClass licence = new LicenceManagerClass(LicenceServerClass.LicenceEntry.DATASERVER_APPLICATION, "1.5.0", null,
                LicenceServerClass.LicenceEntry.ValidApplicationEnum.DataServer);
            // The status is set directly. The unlicensed test flips this same field on the
            // fixture's instance and sets it back afterwards.
            licence.CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.FullLicence;
            return licence;
        }

        /// <summary>
        /// Starts a data server as DataServer.exe starts it: on loopback and free ports, its database (named in the
        /// config) created through the lpradmin account.
        /// </summary>
        internal static DataServerClass StartServer(DataServerConfig config, LicenceManagerClass licence, out bool started)
        {
            // Everything listens on loopback. Four separate free ports are taken: HTTP listen,
            // popup, remote manager and REST. The remote-manager port comes from a different
            // helper than the other three.
            config.ListenInterface = "127.0.0.1";
            config.ListenPort = ChannelTests.FreePort();
            config.PopupListenPort = ChannelTests.FreePort();
            config.RemoteManagerPort = DataServerClientTests.FreeShortPort();
            config.DatabaseServer = "127.0.0.1";
            // The administrator account is set on the server object, not in the config. The config
            // carries the application's own database user and password.
            DataServerClass server = new DataServerClass(config, licence)
            {
                DatabaseAdministratorUsername = "lpradmin", DatabaseAdministratorPassword = "lpradmin_password", RESTPort = ChannelTests.FreePort()
            };
            // Start reports failure as false, which is passed back through the out parameter
            // rather than thrown.
            started = server.Start();
            return server;
        }

        /// <summary>
        /// Shared by all tests in the class, so state a test leaves behind, such as rows, users or
        /// vehicles of interest, is seen by the tests after it.
        /// </summary>
        private readonly RunningServer ds;

        public DataServerTests(RunningServer server)
        {
            ds = server;
            Assert.True(ds.Started, "the data server did not start");
        }

        /// <summary>Waits for the server's threads of that name to end.</summary>
        internal static void WaitForThreads(string name)
        {
            // Filters by exact name. Each match is joined for at most 30 s, so the total wait
            // grows with the number of matching threads, and a thread not yet in the list is not
            // waited for.
            foreach (TrackedThread t in TrackedThread.ThreadListClone.Where(t => t.Name == name))
                t.Join(30000);
        }

        /// <summary>
        /// Waits for the server's remote-control connections to end: each notices its client has gone at its next ping
        /// and logs that at Critical, which a later test that watches the log must not see.
        /// </summary>
        private static void WaitForRemoteClientsToEnd()
        {
            // Unnamed threads can be in the list, and the null check keeps StartsWith from being
            // called on a null name.
            foreach (TrackedThread t in TrackedThread.ThreadListClone.Where(t => t.Name != null && t.Name.StartsWith("Remote client: ")))
                t.Join(30000);
        }

        /// <summary>
        /// Returns the first column of every row as a string. Statements with no result set, such
        /// as CREATE or DROP, give an empty list.
        /// </summary>
        private static List<string> Sql(string sql, string database = null, string schema = null)
        {
            List<string> rows = new List<string>();
            // Without a database, a query must name its schema itself, as the INFORMATION_SCHEMA
            // queries do through @schema.
            using (MySqlConnection c = new MySqlConnection(Admin + (database != null ? "Database=" + database + ";" : "")))
            {
                c.Open();
                using (MySqlCommand cmd = new MySqlCommand(sql, c))
                {
                    // @schema is bound on every command, even when null. Queries that do not use
                    // it are unaffected, and those that do get the schema name as a parameter
                    // instead of spliced into the SQL text.
                    cmd.Parameters.AddWithValue("@schema", schema);
                    using (MySqlDataReader r = cmd.ExecuteReader())
                        while (r.Read())
                            rows.Add(r.GetValue(0).ToString());
                }
            }
            return rows;
        }

        private DataServerConnectionConfig Connection(string user = "admin", string password = "admin_password")
        {
            // The port is the one StartServer chose for the fixture's HTTP listener.
            return new DataServerConnectionConfig { Server = "127.0.0.1", Port = ds.Server.Configuration.ListenPort, Username = user, Password = password };
        }

        /// <summary>A multipart POST as the suite's clients send them, its answer read in full.</summary>
        private HttpResponseMessage Post(string path, params string[] fields)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            // Fields alternate name and value. ("Username","admin","Password","x") gives two
            // parts, Username=admin and Password=x. An odd count would index past the end and
            // throw.
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new StringContent(fields[i + 1]), fields[i]);
            return Post(path, form);
        }

        private HttpResponseMessage Post(string path, MultipartFormDataContent form)
        {
            // A new client is made for each call and disposed when the block ends, which is why
            // the body is buffered before returning.
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                // Result blocks until the answer arrives. Error statuses do not throw here, so
                // tests read StatusCode themselves.
                HttpResponseMessage response = client.PostAsync("http://127.0.0.1:" + ds.Server.Configuration.ListenPort + path, form).Result;
                // The whole body is read into memory while the client is still alive, so Body can
                // read it after the client is disposed.
                response.Content.LoadIntoBufferAsync().Wait();
                return response;
            }
        }

        private static byte[] Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        /// <summary>
        /// A single-colour image with nothing to read. Its size lets tests check the stored frame
        /// width and the size of returned frames. It is internal static so other test classes can
        /// use it too.
        /// </summary>
        internal static byte[] Jpeg(int width, int height)
        {
            using (Bitmap b = new Bitmap(width, height))
            using (MemoryStream m = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(Color.SteelBlue);
                b.Save(m, ImageFormat.Jpeg);
                return m.ToArray();
            }
        }

        private static DetectionResult Detection(string plate, string camera)
        {
            // Every frame is 320 by 240, the size the tests later compare against.
            return new DetectionResult { NumberPlate = plate, CameraName = camera, LPRServerName = "LPR1", CountryCode = "ZA", DetectionFrameJPG = Jpeg(320, 240) };
        }

        [Fact]
        public void ADetectionPostedByTheChannelIsStoredAndFoundBySearchAndItsFrameByGetFrame()
        {
            // connected is set when the worker reports "Connected". recorded is set by the
            // server's NewDetection event for this plate only, so detections made by other tests
            // cannot set it.
            ManualResetEvent recorded = new ManualResetEvent(false), connected = new ManualResetEvent(false);
            DetectionResult.ConfidenceLevelEnum confidence = DetectionResult.ConfidenceLevelEnum.Unknown;
            // The handler runs on a server thread. It captures the confidence so the test can
            // check that Moderate survives the trip through the channel.
            WhileWatchingDetections(dr => { if (dr.NumberPlate == "CA123456") { confidence = dr.ConfidenceLevel; recorded.Set(); } }, () =>
            {
                // The worker posts as the LPR server user, which may record detections but, as the
                // next test shows, not search them.
                DataServerWorkerThread poster = new DataServerWorkerThread { Config = Connection("lprserver", "lprserver_password") };
                poster.UpdateStatus += status => { if (status == "Connected") connected.Set(); };
                poster.Start();
                try
                {
                    DetectionResult posted = Detection("CA123456", "Gate");
                    posted.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Moderate;
                    poster.AddResult(posted);
                    Assert.True(connected.WaitOne(20000), "the post was not accepted");
                    Assert.True(recorded.WaitOne(20000), "the detection was not recorded");
                    Assert.Equal(DetectionResult.ConfidenceLevelEnum.Moderate, confidence);
                }
                finally
                {
                    // In finally, so the worker is asked to stop, waiting up to 5 s, even when an
                    // assertion above fails.
                    poster.RequestStop(5000);
                }
            });

            // GetSearchResults takes the UserDetails returned here as well as the connection.
            UserDetails user = DataServerQueryClass.GetUserDetails(Connection(), "admin", "admin_password");
            Assert.Equal("admin", user.Username);
            // The time window runs from an hour before to an hour after now, so it covers the
            // detection just posted.
            DBSearchResults found = DataServerQueryClass.GetSearchResults(Connection(), user, new DBSearchQueryParameters
            {
                Start = DateTime.Now.AddHours(-1), End = DateTime.Now.AddHours(1), NumberPlate = "CA123*", UseRegularExpressions = true, Color = "[all]", Make = "[all]"
            });
            // Exactly one hit is expected, since no other test in this class records a plate
            // beginning "CA123".
            DetectionResult hit = Assert.Single(found.Results);
            Assert.Equal("CA123456", hit.NumberPlate);
            Assert.Equal("Gate", hit.CameraName);
            // 320 matches the width of the frame Detection attached.
            Assert.Equal(320, hit.FrameWidth);

            // The frame is fetched by the DatabaseID the search returned, and the body must decode
            // as a 320 by 240 image.
            HttpResponseMessage frame = Post("/client/getframe", "Username", "admin", "Password", "admin_password", "DetectionID", hit.DatabaseID.ToString());
            Assert.Equal(HttpStatusCode.OK, frame.StatusCode);
            using (Image image = Image.FromStream(new MemoryStream(Body(frame))))
                Assert.Equal(new Size(320, 240), image.Size);
        }

        /// <summary>Runs body with handler attached to the server's NewDetection event.</summary>
        private void WhileWatchingDetections(Action<DetectionResult> handler, Action body)
        {
            // The Action is wrapped in the server's delegate type and kept in h. Removing the same
            // instance in finally is what detaches it, because a new lambda would not match.
            LPRCommon.LPR.VALMENOEngine.DataServerImageProcessor.NewDetectionResultHandler h = dr => handler(dr);
            ds.Server.NewDetection += h;
            try
            {
                body();
            }
            finally
            {
                ds.Server.NewDetection -= h;
            }
        }

        [Fact]
        public void UsersAreCheckedForPasswordAndPermissionOnEveryEntry()
        {
            int recorded = 0;
            // Counts any detection at all, through Interlocked because the event is raised on a
            // server thread. It must stay zero.
            WhileWatchingDetections(dr => Interlocked.Increment(ref recorded), () =>
            {
                // a wrong password is refused by each entry point
                Assert.Equal(HttpStatusCode.Unauthorized, Post("/client/getuserdetails", "Username", "admin", "Password", "wrong").StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, Post("/status/getcamerastatus", "Username", "admin", "Password", "wrong").StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, Post("/lpr/rentetra", "Username", "lprserver", "Password", "wrong", "NumberPlate", "XX999").StatusCode);
                // An unknown user gets 401, the same as a wrong password.
                Assert.Equal(HttpStatusCode.Unauthorized, Post("/client/getsearchresults", "Username", "nobody", "Password", "x").StatusCode);
                // the LPR server user may record detections but not search them or fetch their frames
                Assert.Equal(HttpStatusCode.Forbidden, Post("/client/getsearchresults", "Username", "lprserver", "Password", "lprserver_password").StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, Post("/client/getframe", "Username", "lprserver", "Password", "lprserver_password", "DetectionID", "1").StatusCode);
                // Gives any detection the refused rentetra post might have caused time to be
                // raised before the handler is detached.
                Thread.Sleep(500);
            });
            Assert.Equal(0, recorded);

            HttpResponseMessage status = Post("/status/getcamerastatus", "Username", "admin", "Password", "admin_password");
            Assert.Equal(HttpStatusCode.OK, status.StatusCode);
            // The status body is read as UTF-16 and must contain the config's DataServerName.
            Assert.Contains("Test site", System.Text.Encoding.Unicode.GetString(Body(status)));

            // the REST server's user list goes only to a user allowed to list users
            using (HttpClient rest = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                string url = "http://127.0.0.1:" + ds.Server.RESTPort + "/user/getlist";
                // A GET with no credentials at all is refused with 401.
                Assert.Equal(HttpStatusCode.Unauthorized, rest.GetAsync(url).Result.StatusCode);
                MultipartFormDataContent server = new MultipartFormDataContent { { new StringContent("lprserver"), "Username" }, { new StringContent("lprserver_password"), "Password" } };
                // The LPR server user is known but not allowed to list users, so the answer is
                // 403.
                Assert.Equal(HttpStatusCode.Forbidden, rest.PostAsync(url, server).Result.StatusCode);
                MultipartFormDataContent admin = new MultipartFormDataContent { { new StringContent("admin"), "Username" }, { new StringContent("admin_password"), "Password" } };
                HttpResponseMessage users = rest.PostAsync(url, admin).Result;
                Assert.Equal(HttpStatusCode.OK, users.StatusCode);
                // The list must name the lprserver user in quotes.
                Assert.Contains("\"lprserver\"", users.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void RemoteControlLogsInUsersAndAnswersACameraStatusReportToThoseAllowed()
        {
            DetectionResult dr = Detection("ND55555", "Remote lane");
            // Recording directly gives "Remote lane" a latest detection. The request asks only for
            // that camera.
            ds.Server.RecordDetection(dr);
            int port = ds.Server.Configuration.RemoteManagerPort;
            ReportDataRequestClass request = new ReportDataRequestClass
            {
                ReportType = ReportDataRequestClass.ReportTypeEnum.CameraStatusReport, Cameras = new List<string> { "Remote lane" }
            };

            // Four clients: wrong password, empty PIN, a user without the permission, and the
            // admin who is allowed.
            DataServerRemoteControlClientClass intruder = new DataServerRemoteControlClientClass(), lpr = new DataServerRemoteControlClientClass(), admin = new DataServerRemoteControlClientClass();
            DataServerRemoteControlClientClass noPin = new DataServerRemoteControlClientClass();
            // Counts any answer, report or refusal, to the wrong-password or empty-PIN client. The
            // server is expected to send them nothing at all.
            int intruderAnswers = 0;
            intruder.ReportDataReceived += r => intruderAnswers++;
            intruder.PermissionDenied += r => intruderAnswers++;
            noPin.ReportDataReceived += r => intruderAnswers++;
            noPin.PermissionDenied += r => intruderAnswers++;
            // a user saved without a PIN
            Assert.True(ds.Server.Database.UpdateUser(new UserDetails { Username = "np" + Guid.NewGuid().ToString("N").Substring(0, 6), Password = "np_password" }));
            PermissionDeniedResponseClass denied = null;
            ManualResetEvent deniedEvent = new ManualResetEvent(false), reportEvent = new ManualResetEvent(false);
            lpr.PermissionDenied += r => { denied = r; deniedEvent.Set(); };
            ReportDataResponseClass report = null;
            admin.ReportDataReceived += r => { report = r; reportEvent.Set(); };
            try
            {
                // Connect succeeds even with a wrong password. Refusal shows only as silence after
                // the request.
                Assert.True(intruder.Connect("127.0.0.1", port, "admin", "wrong"));
                intruder.RequestReport(request);
                Assert.True(noPin.Connect("127.0.0.1", port, ""));
                noPin.RequestReport(request);
                Assert.True(lpr.Connect("127.0.0.1", port, "lprserver", "lprserver_password"));
                lpr.RequestReport(request);
                Assert.True(admin.Connect("127.0.0.1", port, "admin", "admin_password"));
                admin.RequestReport(request);

                Assert.True(deniedEvent.WaitOne(20000), "the LPR server user was not refused");
                // The refusal names the command it refused, here the report request.
                Assert.Equal(DataServerControlMessage.CommandEnum.reportrequest, denied.Command);
                Assert.True(reportEvent.WaitOne(20000), "no report came back");
                // The report carries the request's GUID, which pairs each answer with its request.
                Assert.Equal(request.GUID, report.GUID);
                CameraStatusClass camera = Assert.Single(report.GetReportData<CameraStatusReport_ReportDataClass>().Records);
                Assert.Equal("Remote lane", camera.CameraName);
                // RecordDetection set dr.DatabaseID, and the camera status record must point to
                // that detection.
                Assert.Equal(dr.DatabaseID, camera.DetectionID);
                using (Image image = Image.FromStream(new MemoryStream(camera.DetectionJpg)))
                    Assert.Equal(new Size(320, 240), image.Size);
                // Checked once the admin's report has arrived. The admin's request was sent after
                // the other three.
                Assert.Equal(0, intruderAnswers);
            }
            finally
            {
                intruder.Disconnect();
                noPin.Disconnect();
                lpr.Disconnect();
                admin.Disconnect();
                WaitForRemoteClientsToEnd();
            }
        }

        [Fact]
        public void UnlicensedTheServerAnswers503AndRecordsNothing()
        {
            int recorded = 0;
            // The fixture's shared licence is changed, and finally restores FullLicence so later
            // tests see a licensed server.
            ds.Licence.CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.Unlicensed;
            try
            {
                Assert.False(ds.Licence.IsLicensed);
                WhileWatchingDetections(dr => Interlocked.Increment(ref recorded), () =>
                {
                    // Correct credentials still get 503 on every entry point while unlicensed.
                    Assert.Equal(HttpStatusCode.ServiceUnavailable, Post("/status/getcamerastatus", "Username", "admin", "Password", "admin_password").StatusCode);
                    Assert.Equal(HttpStatusCode.ServiceUnavailable, Post("/client/getuserdetails", "Username", "admin", "Password", "admin_password").StatusCode);
                    Assert.Equal(HttpStatusCode.ServiceUnavailable, Post("/lpr/rentetra", "Username", "lprserver", "Password", "lprserver_password", "NumberPlate", "UN503").StatusCode);
                    Thread.Sleep(500);
                });
            }
            finally
            {
                ds.Licence.CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.FullLicence;
            }
            Assert.Equal(0, recorded);
            // The database is read directly to confirm that no UN503 row was written.
            Assert.Empty(Sql("SELECT ID FROM lprentry WHERE NumberPlate = 'UN503'", ds.Database));
        }

        [Fact]
        public void CheckDatabaseBuildsTheWholeSchemaInAnEmptyDatabaseWithoutErrors()
        {
            string database = "lprtest_dsempty_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            List<string> errors = new List<string>();
            // Collects messages logged at Error or below on the enum, under a lock because log
            // events can come from other threads.
            NewErrorHandlerEventHandler listener = (level, message, details, ex) => { if (level <= LogLevelEnum.Error) lock (errors) errors.Add(message); };
            // Starts from a database that exists but has no tables.
            Sql("CREATE DATABASE `" + database + "`;");
            GlobalErrorHandler.NewLoggerEvent += listener;
            try
            {
                DataServerConfig config = new DataServerConfig
                {
                    DatabaseServer = "127.0.0.1", DatabaseDatabase = database, DatabaseUsername = "lpradmin", DatabasePassword = "lpradmin_password"
                };
                // The database user here is the admin account itself, and CheckDatabase must
                // report success.
                Assert.True(new MySQLDetectionDatabaseUpdate().CheckDatabase(config, true));
                // Schema work may continue on threads of this name, and it must finish before the
                // schema is inspected.
                WaitForThreads("MySQL Check database");

                // Lists the new database's tables through INFORMATION_SCHEMA, with the name bound
                // as @schema.
                List<string> tables = Sql("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @schema", schema: database);
                foreach (string table in new[] { "lprentry", "lprentry_metadata", "lprframe", "users", "systemconfig", "vehicleofinterest", "vehicleofinterest_archive",
                    "voi_detection", "voi_annotation", "ignore_vehicles", "contact", "contactgroup", "contactgroupmembership", "daily_camera_reads" })
                    Assert.Contains(table, tables);
                // Exactly one dbversion row with value "1.1" is expected.
                Assert.Equal(new[] { "1.1" }, Sql("SELECT Value FROM systemconfig WHERE Parameter = 'dbversion'", database));
                Assert.Contains("NumberPlateINDEX", Sql("SELECT INDEX_NAME FROM INFORMATION_SCHEMA.STATISTICS WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = 'lprentry'", schema: database));
                Assert.Contains("Levels", Sql("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = 'voi_detection'", schema: database));
                // Any error logged while the schema was built fails the test.
                Assert.Empty(errors);
            }
            finally
            {
                GlobalErrorHandler.NewLoggerEvent -= listener;
                Sql("DROP DATABASE IF EXISTS `" + database + "`;");
            }
        }

        [Fact]
        public void ANewDatabaseIsCreatedForAnApplicationUserWhoseNameHasAHyphen()
        {
            // Only the MySQL user name has a hyphen, since the database name is still the default.
            // Dispose drops both when the block ends.
            using (RunningServer hyphenated = new RunningServer("lpr-" + Guid.NewGuid().ToString("N").Substring(0, 8)))
                Assert.True(hyphenated.Started);
        }

        [Fact]
        public void ARemoteSitesLocalListIsDownloadedIntoTheListNamedByTheSitesGuid()
        {
            // A second server, with its own database, plays the remote site.
            using (RunningServer remote = new RunningServer())
            {
                Assert.True(remote.Started, "the remote site did not start");
                Assert.True(remote.Server.Database.AddVehicleOfInterest(new VehicleOfInterest { NumberPlate = "RS123", Levels = new List<int> { 1 } }));
                RemoteVOIListSiteConfig site = new RemoteVOIListSiteConfig
                {
                    Name = "Remote site", Server = "127.0.0.1", Port = remote.Server.Configuration.ListenPort, Username = "admin", Password = "admin_password", L1 = true
                };
                // The site is added to the main server's live config and removed in finally so
                // other tests do not see it.
                ds.Server.Configuration.RemoteSites.Add(site);
                try
                {
                    // The request names the site by its GuidID.
                    Assert.Equal(HttpStatusCode.OK, Post("/client/downloadremotelist", "Username", "admin", "Password", "admin_password", "Guid", site.GuidID.ToString()).StatusCode);
                    // One entry is expected, the single VOI added to the remote site.
                    Assert.Equal("Updated 1 entries", site.LastUpdateStatus);
                    // The downloaded list is read back under the site's GUID string as its list
                    // name.
                    Assert.Equal("RS123", Assert.Single(ds.Server.Database.GetVehiclesOfInterest(site.GuidID.ToString())).NumberPlate);
                }
                finally
                {
                    ds.Server.Configuration.RemoteSites.Remove(site);
                }
            }
        }

        [Fact]
        public void AUserAllowedToUpdateOnlyLevel8AddsALevel8VehicleOfInterest()
        {
            UserDetails user = new UserDetails { Username = "l8_" + Guid.NewGuid().ToString("N").Substring(0, 6), Password = "l8_password" };
            // This user is granted only UpdateVOIList_L8.
            user.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L8, true);
            Assert.True(ds.Server.Database.UpdateUser(user));

            Assert.True(DataServerQueryClass.UpdateVOI(Connection(), user, new VehicleOfInterest { NumberPlate = "L8777", Levels = new List<int> { 8 } }));
            // Level 9 is outside the user's permission, and the query client reports that by
            // throwing.
            Assert.Throws<DataServerQueryClass.DataServerQueryException>(() => DataServerQueryClass.UpdateVOI(Connection(), user, new VehicleOfInterest { NumberPlate = "L9777", Levels = new List<int> { 9 } }));
        }

        [Fact]
        public void AnUpdateOfAVehicleOfInterestFromAnOlderVersionIsRefused()
        {
            VehicleOfInterest voi = new VehicleOfInterest { NumberPlate = "OV123", Levels = new List<int> { 1 } };
            // Adding sets voi.DatabaseID, which both updates use.
            Assert.True(ds.Server.Database.AddVehicleOfInterest(voi));
            Assert.True(ds.Server.Database.UpdateVehicleOfInterest(voi, voi.DatabaseID));
            // The same object sent a second time is expected to be refused, and the update returns
            // false.
            Assert.False(ds.Server.Database.UpdateVehicleOfInterest(voi, voi.DatabaseID));
        }

        [Fact]
        public void TheRemoteControlClientIsAnsweredAgainAfterItDisconnectsAndConnectsAgain()
        {
            DataServerRemoteControlClientClass admin = new DataServerRemoteControlClientClass();
            ManualResetEvent reportEvent = new ManualResetEvent(false);
            admin.ReportDataReceived += r => reportEvent.Set();
            int port = ds.Server.Configuration.RemoteManagerPort;
            try
            {
                Assert.True(admin.Connect("127.0.0.1", port, "admin", "admin_password"));
                // The same client object disconnects and connects again, and the report is
                // requested only after the second connect.
                admin.Disconnect();
                Assert.True(admin.Connect("127.0.0.1", port, "admin", "admin_password"));
                admin.RequestReport(new ReportDataRequestClass
                {
                    ReportType = ReportDataRequestClass.ReportTypeEnum.VOIDetectionReport, StartTime = DateTime.Now.AddHours(-1), EndTime = DateTime.Now.AddHours(1)
                });
                Assert.True(reportEvent.WaitOne(20000), "no report came back after the reconnect");
            }
            finally
            {
                admin.Disconnect();
                WaitForRemoteClientsToEnd();
            }
        }

        [Fact]
        public void AStaticImageTheEngineCannotReadIsAnsweredWithTheUnknownPlate()
        {
            // A plain image with no plate, posted as a file part named "image". Synchronous "true"
            // asks for the answer in the response.
            MultipartFormDataContent form = new MultipartFormDataContent
            {
                { new StringContent("lprserver"), "Username" }, { new StringContent("lprserver_password"), "Password" },
                { new StringContent("true"), "Synchronous" }, { new ByteArrayContent(Jpeg(320, 240)), "image", "frame.jpg" }
            };
            HttpResponseMessage response = Post("/lpr/staticimage", form);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The body is read as UTF-8 and must hold the unknown-plate status.
            Assert.Contains("<status><UNKNOWN></status>", System.Text.Encoding.UTF8.GetString(Body(response)));
        }

        [Fact]
        public void TheVOIDetectionsReportListsAVehicleOfInterestDetected()
        {
            DetectionResult dr = Detection("VD777", "VOI lane");
            ds.Server.RecordDetection(dr);
            VehicleOfInterest voi = new VehicleOfInterest { NumberPlate = "VD777", Levels = new List<int> { 1 } };
            Assert.True(ds.Server.Database.AddVehicleOfInterest(voi));
            // Links the recorded detection to the vehicle of interest, so it appears in the VOI
            // detections report.
            Assert.True(ds.Server.Database.RecordVehicleOfInterestDetection(voi, dr, out VehicleVerificationDetails vvd));

            DataServerRemoteControlClientClass admin = new DataServerRemoteControlClientClass();
            ReportDataResponseClass report = null;
            ManualResetEvent reportEvent = new ManualResetEvent(false);
            admin.ReportDataReceived += r => { report = r; reportEvent.Set(); };
            try
            {
                Assert.True(admin.Connect("127.0.0.1", ds.Server.Configuration.RemoteManagerPort, "admin", "admin_password"));
                // The window runs from an hour before to an hour after now, so it covers the
                // detection just linked.
                admin.RequestReport(new ReportDataRequestClass
                {
                    ReportType = ReportDataRequestClass.ReportTypeEnum.VOIDetectionReport, StartTime = DateTime.Now.AddHours(-1), EndTime = DateTime.Now.AddHours(1)
                });
                Assert.True(reportEvent.WaitOne(20000), "no report came back");
                // One record is expected, since this is the only test in the class that links a
                // detection to a vehicle of interest.
                VOIDetection found = Assert.Single(report.GetReportData<VOIDetectionReport_ReportDataClass>().Records);
                Assert.Equal("VD777", found.NumberPlate);
                Assert.Equal("VOI lane", found.CameraName);
            }
            finally
            {
                admin.Disconnect();
            }
        }
    }
}
