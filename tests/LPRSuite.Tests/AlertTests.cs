/*
 * Runs the data server's alert path end to end against local sinks. The fixture starts a loopback
 * HTTP listener and a minimal SMTP sink on background threads, and hooks the global logger. Each
 * of these writes into a list it locks and pulses, and WaitFor and Received block on those lists.
 * The fixture also recreates a test database and starts a licensed data server whose mail, SMS and
 * rule targets point at these sinks, with one vehicle of interest listed. One fixture instance
 * serves every test in AlertTests, so each test first calls SetRules to replace the live rules and
 * clear recordings, then records a detection and waits for what its rules should send. Popup tests
 * wait until the server drops their client before returning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LPRCommon;
using LPRCommon.Alerts;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.DataServer;
using LPRCommon.Licensing;
using LPRCommon.Networking;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LPRSuite.Tests
{
    /// <summary>
    /// A licensed data server on MariaDB, with a vehicle of interest on its list, and local servers (HTTP, SMTP) that
    /// record what the notification rules send. Shared by the alert tests; each test sets its own rules.
    /// </summary>
    public class AlertServerFixture : IDisposable
    {
        /// <summary>
        /// The listed vehicle's plate; Detection() uses it unless a test overrides it, so a plain
        /// detection matches the list at level 1.
        /// </summary>
        public const string Plate = "CA123456";
        /// <summary>
        /// Url is the raw URL with its query string still percent-encoded, which is why the tests
        /// compare against forms such as "Gate%201".
        /// </summary>
        public class Request { public string Method, Url; public byte[] Body; }

        public readonly DataServerClass Server;
        /// <summary>
        /// Each list is guarded by locking the list itself, and writers pulse that same object, so
        /// a waiting WaitFor wakes early instead of only at its 200 ms poll.
        /// </summary>
        public readonly List<Request> Requests = new List<Request>();
        public readonly List<string> Mails = new List<string>();
        public readonly List<string> Errors = new List<string>();
        public readonly int HttpPort, SmtpPort;
        public string Http => "http://127.0.0.1:" + HttpPort;
        readonly HttpListener http = new HttpListener();
        readonly TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Kept so Dispose can unsubscribe the same delegate instance; a new lambda with the same
        /// body would not remove this one.
        /// </summary>
        readonly NewErrorHandlerEventHandler logged;
        readonly string database = "lpralerts_test", images;

        public AlertServerFixture()
        {
            // The prefix needs a concrete port, so a free one is found first; the SMTP listener
            // instead binds port 0 and reads its port after starting.
            HttpPort = ChannelTests.FreePort();
            http.Prefixes.Add(Http + "/");
            // The listener is started before the thread so its first GetContext call has a running
            // listener to wait on.
            http.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
            smtp.Start();
            // The port the system chose for port 0 is known only once the listener has started.
            SmtpPort = ((IPEndPoint)smtp.LocalEndpoint).Port;
            new Thread(ServeSmtp) { IsBackground = true }.Start();
            // Only messages whose level compares at or below Error are kept; message and exception
            // text are joined so tests can search either for a class name or phrase.
            logged = (level, message, details, ex) => { if (level <= LogLevelEnum.Error) lock (Errors) Errors.Add(message + " " + ex); };
            GlobalErrorHandler.NewLoggerEvent += logged;

            // The server starts against no leftover database of this name.
            DropDatabase();
            // The "N" format gives 32 hex digits without dashes, so each fixture gets its own
            // image directory.
            images = Path.Combine(Path.GetTempPath(), "lpralerts" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(images);
            // Mail goes to the SMTP sink with an empty login user, and both SMS gateway URLs point
            // at the HTTP listener, whose canned replies stand for the gateways' success answers.
            DataServerConfig config = new DataServerConfig
            {
                DataServerName = "AlertsDS", DatabaseDatabase = database, ImageStorageDirectory = images,
                Mail_SMTPServerName = "127.0.0.1", Mail_SMTPServerPort = SmtpPort, Mail_SMTPLoginUser = "", Mail_EmailFrom = "alerts@test.local",
                BulkSMS_URL = Http + "/bulksms", BulkSMS_Username = "bu", BulkSMS_Password = "bp",
                Clickatell_URL = Http + "/clickatell", Clickatell_Username = "cu", Clickatell_Password = "cp", Clickatell_API_ID = "42",
            };
            bool started;
            Server = DataServerTests.StartServer(config, DataServerTests.Licensed(), out started);
            Assert.True(started, "the data server did not start");
            // Seeded at level 1: rules filtering on level 1 match it, while a rule asking for
            // level 5 does not.
            Assert.True(Server.Database.AddVehicleOfInterest(new VehicleOfInterest { NumberPlate = Plate, Make = "Toyota", Model = "Corolla", Colour = "Red", Notes = "stolen", Levels = new List<int> { 1 } }));
            // The list is reloaded on a worker thread, so the wait on that thread's name makes it
            // current before any test records a detection.
            Server.AlertProcessor.UpdateVehiclesOfInterest();
            DataServerTests.WaitForThreads("Update vehicle of interest");
        }

        /// <summary>
        /// GetContext blocks until a request arrives and throws once Dispose closes the listener,
        /// which ends this thread.
        /// </summary>
        void ServeHttp()
        {
            while (true)
            {
                HttpListenerContext c;
                try
                {
                    c = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // A failure while handling one request is swallowed so the loop keeps serving
                // later requests.
                try
                {
                    MemoryStream body = new MemoryStream();
                    // The whole body is read before recording, so Body holds every byte the rule
                    // sent.
                    c.Request.InputStream.CopyTo(body);
                    lock (Requests)
                    {
                        Requests.Add(new Request { Method = c.Request.HttpMethod, Url = c.Request.RawUrl, Body = body.ToArray() });
                        // Recording and pulsing under one lock means a waiter either sees the new
                        // request on its check or is woken by this pulse.
                        Monitor.PulseAll(Requests);
                    }
                    // The SMS gateways' success replies; anything else gets an empty 200.
                    string reply = c.Request.RawUrl.StartsWith("/bulksms") ? "0|IN_PROGRESS|1001" : c.Request.RawUrl.StartsWith("/clickatell") ? "ID: 1002" : "";
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    c.Response.StatusCode = 200;
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the response completes the exchange; the sender would otherwise wait
                    // for the reply.
                    c.Response.Close();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Serves one client at a time and answers 250 to every command except DATA and QUIT, so
        /// any greeting, sender or recipient is accepted.
        /// </summary>
        void ServeSmtp()
        {
            while (true)
            {
                // smtp.Stop in Dispose makes AcceptTcpClient throw, and the catch below then ends
                // the thread.
                try
                {
                    using (TcpClient client = smtp.AcceptTcpClient())
                    {
                        StreamReader r = new StreamReader(client.GetStream());
                        // SMTP replies end in CRLF, and AutoFlush sends each reply before the next
                        // read so the client is not left waiting.
                        StreamWriter w = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                        w.WriteLine("220 sink");
                        // Null means command mode; non-null means message lines after DATA are
                        // being collected.
                        StringBuilder mail = null;
                        for (string line; (line = r.ReadLine()) != null;)
                        {
                            if (mail != null)
                            {
                                // A line holding only a dot ends the message; each line before it
                                // is stored as received.
                                if (line != ".") { mail.AppendLine(line); continue; }
                                // The recorded mail is the raw headers and body the server sent,
                                // so tests search it for addresses, content types and encoded
                                // text.
                                lock (Mails) { Mails.Add(mail.ToString()); Monitor.PulseAll(Mails); }
                                mail = null;
                                w.WriteLine("250 ok");
                            }
                            else if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase)) { mail = new StringBuilder(); w.WriteLine("354 go on"); }
                            else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase)) { w.WriteLine("221 bye"); break; }
                            else w.WriteLine("250 ok");
                        }
                    }
                }
                catch (Exception) { return; }
            }
        }

        /// <summary>Waits until a recorded item matches, and returns it (null after the timeout).</summary>
        public static T WaitFor<T>(List<T> list, Func<T, bool> match, int ms = 15000) where T : class
        {
            // The deadline is fixed once; each wake-up compares the clock against it.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // Monitor.Wait releases this lock while waiting, which lets the serving threads add
            // items and pulse.
            lock (list)
            {
                while (true)
                {
                    T found = list.FirstOrDefault(match);
                    // The match is tried once more after the deadline has passed, so an item that
                    // arrived just in time still counts. With ms = 500 the waits fall at about 0,
                    // 200 and 400 ms, and the check near 600 ms returns null.
                    if (found != null || DateTime.Now > end)
                        return found;
                    // The 200 ms bound rechecks the deadline even when no pulse comes.
                    Monitor.Wait(list, 200);
                }
            }
        }

        /// <summary>
        /// A prefix match on the raw URL lets callers ignore the query string; "/get" would also
        /// match any longer path starting with it.
        /// </summary>
        public Request WaitForRequest(string path, int ms = 15000) => WaitFor(Requests, q => q.Url.StartsWith(path), ms);

        /// <summary>The request to a path, failing with what did arrive when it does not come.</summary>
        public Request Received(string path)
        {
            // Holding the lock while building the message keeps the list of arrivals consistent
            // with what was checked.
            Request request = WaitForRequest(path);
            lock (Requests)
                Assert.True(request != null, "no request to " + path + "; received: " + string.Join(", ", Requests.Select(q => q.Method + " " + q.Url)) + "; errors: " + string.Join(" | ", Errors));
            return request;
        }

        /// <summary>A popup client logged in as admin (who may receive alerts), adding what it receives to received.</summary>
        public PopupNotificationClient ConnectPopupClient(List<NetworkClientNotification> received)
        {
            PopupNotificationClient client = new PopupNotificationClient();
            // The handler is attached before Connect so no notification can arrive unobserved.
            client.NewNotification += (c, n) => { lock (received) { received.Add(n); Monitor.PulseAll(received); } };
            client.Connect(new DataServerConnectionConfig { Server = "127.0.0.1", Port = Server.Configuration.ListenPort, NotificationPort = Server.Configuration.PopupListenPort, Username = "admin", Password = "admin_password", ProfileName = "ops" });
            return client;
        }

        /// <summary>Waits until the server lists a popup client (wanted) or none.</summary>
        public void WaitForPopupClients(bool wanted)
        {
            // Up to 150 polls of 100 ms, about 15 seconds; `Count > 0 != wanted` groups as (Count
            // > 0) != wanted. A timeout returns silently and the callers assert afterwards.
            for (int i = 0; i < 150 && Server.AlertProcessor.GetNotificationClients().Count > 0 != wanted; i++)
                Thread.Sleep(100);
        }

        /// <summary>Posts a client's form to the data server and answers its status.</summary>
        public HttpStatusCode Post(string path, MultipartFormDataContent form)
        {
            // The call blocks on Result and returns only the status code, discarding the body.
            using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                return http.PostAsync("http://127.0.0.1:" + Server.Configuration.ListenPort + path, form).Result.StatusCode;
        }

        /// <summary>Sets the rules and clears what earlier tests recorded.</summary>
        public void SetRules(params NotificationConfig[] rules)
        {
            // Clearing the recordings stops WaitFor from matching what earlier tests caused.
            lock (Requests) Requests.Clear();
            lock (Mails) Mails.Clear();
            lock (Errors) Errors.Clear();
            // The server's own rule list is changed in place, so the next detection uses these
            // rules without a restart.
            Server.Configuration.Notifications.Clear();
            Server.Configuration.Notifications.AddRange(rules);
        }

        /// <summary>
        /// A fresh detection of the listed plate at the current time, with a 320 by 240 JPEG frame;
        /// tests change the plate or add frames as needed.
        /// </summary>
        public static DetectionResult Detection()
        {
            DetectionResult dr = new DetectionResult
            {
                NumberPlate = Plate, CameraName = "Gate 1", LPRServerName = "lpr1", CameraID = "c1", CountryCode = "ZA",
                DetectionTime = DateTime.Now, ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Good,
                DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult,
            };
            // 320 by 240 is the size the email test expects halved to 160 by 120.
            using (Bitmap frame = new Bitmap(320, 240))
            {
                using (Graphics g = Graphics.FromImage(frame))
                    g.Clear(Color.SteelBlue);
                dr.DetectionFrameJPG = new JpgConversion().ConvertImageToJpg(frame, 75);
            }
            return dr;
        }

        /// <summary>
        /// The server is stopped first; closing the listeners then makes both serving threads exit.
        /// </summary>
        public void Dispose()
        {
            Server.Stop();
            GlobalErrorHandler.NewLoggerEvent -= logged;
            http.Close();
            smtp.Stop();
            // Pooled connections to the test database are closed before it is dropped.
            MySqlConnection.ClearAllPools();
            DropDatabase();
            Directory.Delete(images, true);
        }

        void DropDatabase()
        {
            // Connects without a default database because the one named in database is about to be
            // dropped.
            using (MySqlConnection c = new MySqlConnection("server=127.0.0.1;user=lpradmin;password=lpradmin_password"))
            {
                c.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS " + database, c).ExecuteNonQuery();
            }
        }
    }

    /// <summary>Alerts: a detection recorded by the data server, checked against the vehicles of interest and the notification rules.</summary>
    public class AlertTests : IClassFixture<AlertServerFixture>
    {
        readonly AlertServerFixture f;

        public AlertTests(AlertServerFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Builds a GET rule with a single URL; each test sets any conditions it needs.
        /// </summary>
        static HttpGetNotificationConfig Get(string name, string url)
        {
            HttpGetNotificationConfig rule = new HttpGetNotificationConfig { NotificationName = name };
            rule.URLs.Add(new HttpGetNotificationConfig.URLParameters { URL = url });
            return rule;
        }

        [Fact]
        public void ARecordedVehicleOfInterestFiresItsHttpGetHttpPostAndEmailRules()
        {
            // The placeholders are filled from the detection and the listed vehicle, and the
            // values are URL-encoded, so "Gate 1" arrives as "Gate%201".
            HttpGetNotificationConfig get = Get("get", f.Http + "/get?plate={NUMBERPLATE}&cam={CAMERANAME}&make={VOI_MAKE}");
            get.ConditionVehicleOfInterest = true;
            // Level 1 matches the vehicle seeded by the fixture.
            get.VOIConditionLevelList.Add(1);
            f.SetRules(get,
                new HttpPostNotificationConfig { NotificationName = "post", Server = "127.0.0.1", Port = f.HttpPort, Path = "post", IncludeFrame = true },
                new EmailNotificationConfig { NotificationName = "mail", DestinationEmailAddresses = "ops@test.local" });

            f.Server.RecordDetection(AlertServerFixture.Detection());

            AlertServerFixture.Request request = f.Received("/get");
            Assert.Equal("GET", request.Method);
            Assert.Equal("/get?plate=CA123456&cam=Gate%201&make=Toyota", request.Url);

            request = f.Received("/post");
            Assert.Equal("POST", request.Method);
            MultipartFormDataParser form = new MultipartFormDataParser(new MemoryStream(request.Body));
            Assert.Equal("CA123456", form.GetParameter("Detection_NumberPlate"));
            Assert.Equal("Gate 1", form.GetParameter("Detection_CameraName"));
            Assert.Equal("Toyota", form.GetParameter("VOI_Make"));
            // The vehicle's level list [1] is sent as "L1".
            Assert.Equal("L1", form.GetParameter("VOI_Level"));
            // IncludeFrame adds exactly one file part, named FRAME.
            Assert.Equal("FRAME", Assert.Single(form.Files).Name);

            string mail = AlertServerFixture.WaitFor(f.Mails, m => true);
            Assert.NotNull(mail);
            Assert.Contains("ops@test.local", mail);
            Assert.Contains("text/html", mail);
            Assert.Contains("image/jpeg", mail);
            // "=3D" is quoted-printable for '=', so this finds an src="cid:..." reference to an
            // inline image in the HTML.
            Assert.Contains("=3D\"cid:", mail);
            // The inline image is the detection's frame at half size (the template's FRAME_HALF).
            string jpeg = mail.Substring(mail.IndexOf("content-type: image/jpeg", StringComparison.OrdinalIgnoreCase));
            // Skips past the blank line that ends the image part's headers; base64 has no '-'
            // characters, so the first "--" marks the next boundary, and FromBase64String ignores
            // the line breaks inside.
            jpeg = jpeg.Substring(jpeg.IndexOf("\n\n") + 2);
            // The 320 by 240 frame halved gives 160 by 120.
            using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(jpeg.Substring(0, jpeg.IndexOf("--"))))))
                Assert.Equal(new Size(160, 120), image.Size);
            Assert.Contains("CA123456", mail);
            Assert.Contains("Toyota", mail);
            // No rule logged an error while sending.
            Assert.Empty(f.Errors);
        }

        [Fact]
        public void AVehicleImportedIntoTheListIsAlertedWithoutARestart()
        {
            HttpGetNotificationConfig get = Get("imported", f.Http + "/imported?plate={NUMBERPLATE}");
            get.ConditionVehicleOfInterest = true;
            f.SetRules(get);

            // the list as the import form posts it to /client/updatevoilist
            List<VehicleOfInterest> vois = new List<VehicleOfInterest> { new VehicleOfInterest { NumberPlate = "IMP4567", Make = "Ford", Levels = new List<int> { 1 }, VehicleGUID = Guid.NewGuid().ToString() } };
            MemoryStream xml = new MemoryStream();
            // The list is serialised as UTF-16 XML, the form the import posts.
            new System.Xml.Serialization.XmlSerializer(vois.GetType()).Serialize(new System.Xml.XmlTextWriter(xml, Encoding.Unicode), vois);
            MultipartFormDataContent form = new MultipartFormDataContent
            {
                { new StringContent("admin"), "Username" }, { new StringContent("admin_password"), "Password" },
                { new StringContent("locallist"), "ListName" }, { new StringContent("no"), "DeleteMissing" },
                { new ByteArrayContent(xml.ToArray()), "voilist", "voilist.xml" }
            };
            Assert.Equal(HttpStatusCode.OK, f.Post("/client/updatevoilist", form));
            // The import reloads the list on a worker thread, so the test waits for it before
            // reading the new plate.
            DataServerTests.WaitForThreads("Update vehicle of interest");

            DetectionResult dr = AlertServerFixture.Detection();
            dr.NumberPlate = "IMP4567";
            f.Server.RecordDetection(dr);
            Assert.Equal("/imported?plate=IMP4567", f.Received("/imported").Url);
        }

        [Fact]
        public void APostRuleSendsThePreviousAndNextFramesEachUnderItsOwnName()
        {
            // Only the previous and next frames are asked for, each as its own file part.
            f.SetRules(new HttpPostNotificationConfig { NotificationName = "frames", Server = "127.0.0.1", Port = f.HttpPort, Path = "frames", IncludePreviousFrame = true, IncludeNextFrame = true });
            DetectionResult dr = AlertServerFixture.Detection();
            // The two sizes differ, so decoding each named part shows it carries the right frame.
            using (Bitmap previous = new Bitmap(100, 50))
            using (Bitmap next = new Bitmap(200, 100))
            {
                dr.PreviousFrameJPG = new JpgConversion().ConvertImageToJpg(previous, 75);
                dr.NextFrameJPG = new JpgConversion().ConvertImageToJpg(next, 75);
            }

            f.Server.RecordDetection(dr);

            MultipartFormDataParser form = new MultipartFormDataParser(new MemoryStream(f.Received("/frames").Body));
            using (Image image = Image.FromStream(form.Files.Single(p => p.Name == "PREVIOUSFRAME").Data))
                Assert.Equal(new Size(100, 50), image.Size);
            using (Image image = Image.FromStream(form.Files.Single(p => p.Name == "NEXTFRAME").Data))
                Assert.Equal(new Size(200, 100), image.Size);
        }

        [Fact]
        public void SmsCameraGateKeeperAndDataServerForwardRulesEachReachTheirAddress()
        {
            CameraNotificationConfig camera = new CameraNotificationConfig { NotificationName = "camera" };
            camera.CameraTriggers.Add(new CameraNotificationConfig.CameraTrigger { Parameters = f.Http + "/camera?plate={NUMBERPLATE}" });
            // Every external target here is the HTTP listener, under a separate path per rule
            // type.
            f.SetRules(
                new BulkSMSNotificationConfig { NotificationName = "bulksms", DestinationCellNumbers = "0820000001", Message = "Alert {NUMBERPLATE} at {CAMERANAME}" },
                new ClickatellSMSNotificationConfig { NotificationName = "clickatell", DestinationCellNumbers = "0820000002", Message = "Alert {NUMBERPLATE}" },
                camera,
                new GateKeeperNotificationConfig { NotificationName = "gatekeeper", Server = "http://127.0.0.1", Port = f.HttpPort, Path = "gatekeeper", SourceID = "gate1", Message = "Stop {NUMBERPLATE}" },
                new DataServerNotificationConfig { NotificationName = "forward", ServerName = "127.0.0.1", Port = f.HttpPort, Username = "lprserver", Password = "lprserver_password" });

            f.Server.RecordDetection(AlertServerFixture.Detection());

            AlertServerFixture.Request request = f.Received("/bulksms");
            Assert.Equal("POST", request.Method);
            // The SMS bodies are form-encoded, so spaces arrive as '+': "Alert CA123456 at Gate 1"
            // becomes "Alert+CA123456+at+Gate+1".
            Assert.Contains("msisdn=0820000001", Encoding.UTF8.GetString(request.Body));
            Assert.Contains("message=Alert+CA123456+at+Gate+1", Encoding.UTF8.GetString(request.Body));
            request = f.Received("/clickatell");
            Assert.Equal("POST", request.Method);
            Assert.Contains("to=0820000002", Encoding.UTF8.GetString(request.Body));
            Assert.Contains("api_id=42", Encoding.UTF8.GetString(request.Body));
            // The camera trigger's placeholder URL is requested with GET.
            Assert.Equal("GET", f.Received("/camera?plate=CA123456").Method);
            request = f.Received("/gatekeeper");
            Assert.Equal("POST", request.Method);
            // The GateKeeper rule posts JSON carrying the plate, the filled message and the source
            // ID.
            JObject alert = JObject.Parse(Encoding.UTF8.GetString(request.Body));
            Assert.Equal("CA123456", (string)alert["VehicleLicenseNumber"]);
            Assert.Equal("Stop CA123456", (string)alert["Message"]);
            Assert.Equal("gate1", (string)alert["SourceIDValue"]);
            // The forward rule posts to /lpr/rentetra on the listener, which plays the other data
            // server.
            request = f.Received("/lpr/rentetra");
            Assert.Equal("POST", request.Method);
            MultipartFormDataParser form = new MultipartFormDataParser(new MemoryStream(request.Body));
            Assert.Equal("CA123456", form.GetParameter("NumberPlate"));
            Assert.Equal("lprserver", form.GetParameter("Username"));
            Assert.Equal("FRAME", Assert.Single(form.Files).Name);
            // Gives a late error from the last rule time to be logged before Errors is checked.
            Thread.Sleep(500);
            Assert.Empty(f.Errors);
        }

        [Fact]
        public void APopupReachesOnlyUsersAllowedToReceiveAlertsAndItsAcceptanceFiresTheVerificationRule()
        {
            HttpGetNotificationConfig confirmed = Get("confirmed", f.Http + "/confirmed?plate={NUMBERPLATE}");
            // The confirmed rule is not automatic; the test expects it only after the operator
            // verifies the popup.
            confirmed.Automatic = false;
            f.SetRules(new PopupNotificationConfig { NotificationName = "popup", ConditionVehicleOfInterest = true, VerificationRequired = true, VerificationNotification = "confirmed" }, confirmed);
            List<NetworkClientNotification> received = new List<NetworkClientNotification>(), strangerReceived = new List<NetworkClientNotification>();
            PopupNotificationClient stranger = new PopupNotificationClient();
            stranger.NewNotification += (c, n) => { lock (strangerReceived) strangerReceived.Add(n); };
            PopupNotificationClient operatorClient = f.ConnectPopupClient(received);
            // The stranger has the wrong password, and the server must not list it as a client.
            stranger.Connect(new DataServerConnectionConfig { Server = "127.0.0.1", NotificationPort = f.Server.Configuration.PopupListenPort, Username = "admin", Password = "wrong", ProfileName = "x" });
            try
            {
                f.WaitForPopupClients(true);
                // After the first client is listed, the pause gives a stranger that is wrongly
                // accepted time to appear too, so Single can catch it.
                Thread.Sleep(500);
                Assert.Single(f.Server.AlertProcessor.GetNotificationClients());

                f.Server.RecordDetection(AlertServerFixture.Detection());

                NetworkClientNotification popup = AlertServerFixture.WaitFor(received, n => n.NotificationStatus == NetworkClientNotification.NEW);
                Assert.NotNull(popup);
                Assert.Equal("CA123456", popup.Detection.NumberPlate);
                Assert.Equal("Toyota", popup.VOI.Make);
                Assert.True(popup.VerificationRequired);
                // The verification rule must not fire before the popup is verified; 500 ms is the
                // window checked.
                Assert.Null(f.WaitForRequest("/confirmed", 500));

                // A positive verification fires the confirmed rule and sends the client a
                // VERIFYUPDATE notification.
                operatorClient.VerifyVehicle(popup, true);
                Assert.Equal("GET", f.Received("/confirmed?plate=CA123456").Method);
                NetworkClientNotification update = AlertServerFixture.WaitFor(received, n => n.NotificationStatus == NetworkClientNotification.VERIFYUPDATE);
                // The null-conditional makes a missing update fail this assertion instead of
                // throwing.
                Assert.Equal("positive", update?.VVD.VerificationStatus);
                Assert.Empty(strangerReceived);
            }
            finally
            {
                operatorClient.RequestStop();
                stranger.RequestStop();
            }
            // The server drops a client that has gone at its next keep-alive.
            f.WaitForPopupClients(false);
            Assert.Empty(f.Server.AlertProcessor.GetNotificationClients());
        }

        [Fact]
        public void APlateImageMarkedIncorrectIsNotVerifiedAutomaticallyWhenItsTimeoutEnds()
        {
            HttpGetNotificationConfig confirmed = Get("confirmed", f.Http + "/confirmed?plate={NUMBERPLATE}");
            confirmed.Automatic = false;
            // CheckPlateImageFirst makes the client get a CHECKPLATE notification first, and the
            // one-second timeout would otherwise verify the read on its own.
            f.SetRules(new PopupNotificationConfig { NotificationName = "popup", ConditionVehicleOfInterest = true, VerificationRequired = true, VerificationNotification = "confirmed", CheckPlateImageFirst = true, AutomaticVerificationTimeout = 1 }, confirmed);
            List<NetworkClientNotification> received = new List<NetworkClientNotification>();
            PopupNotificationClient client = f.ConnectPopupClient(received);
            try
            {
                f.WaitForPopupClients(true);
                f.Server.RecordDetection(AlertServerFixture.Detection());
                NetworkClientNotification check = AlertServerFixture.WaitFor(received, n => n.NotificationStatus == NetworkClientNotification.CHECKPLATE);
                Assert.NotNull(check);

                // Marked incorrect as the client's ApplicationForm posts it.
                MultipartFormDataContent form = new MultipartFormDataContent { { new StringContent("admin"), "Username" }, { new StringContent("admin_password"), "Password" },
                    { new StringContent(check.Detection.VerificationID.ToString()), "VerificationID" }, { new StringContent(check.VerificationNotification), "VerificationNotification" }, { new StringContent("incorrect"), "ImageVerificationStatus" } };
                Assert.Equal(HttpStatusCode.OK, f.Post("/client/verifynumberplate", form));

                // The 1-second timeout, then the processor's auto check every 3 seconds, with a margin.
                Assert.Null(f.WaitForRequest("/confirmed", 6000));
            }
            finally
            {
                client.RequestStop();
            }
            f.WaitForPopupClients(false);
        }

        [Fact]
        public void APopupRuleForReadsOnNoListReachesAUserAllowedToReceiveAlerts()
        {
            // This rule targets reads that match no list; its popup is expected to carry no
            // vehicle of interest.
            f.SetRules(new PopupNotificationConfig { NotificationName = "not listed", ConditionNotVehicleOfInterest = true });
            List<NetworkClientNotification> received = new List<NetworkClientNotification>();
            PopupNotificationClient client = f.ConnectPopupClient(received);
            try
            {
                f.WaitForPopupClients(true);
                DetectionResult dr = AlertServerFixture.Detection();
                // A plate not on any list.
                dr.NumberPlate = "ND000001";

                f.Server.RecordDetection(dr);

                NetworkClientNotification popup = AlertServerFixture.WaitFor(received, n => n.NotificationStatus == NetworkClientNotification.NEW);
                Assert.True(popup != null, "no popup; errors: " + string.Join(" | ", f.Errors));
                Assert.Equal("ND000001", popup.Detection.NumberPlate);
                Assert.Null(popup.VOI);
            }
            finally
            {
                client.RequestStop();
            }
            // The other popup test expects its own client alone: wait until the server drops this one.
            f.WaitForPopupClients(false);
        }

        [Fact]
        public void AVehicleOfInterestAddedAsTheHashOfItsPlateRaisesItsRuleForAReadOfThatPlate()
        {
            HttpGetNotificationConfig get = Get("hashed", f.Http + "/hashed?plate={NUMBERPLATE}");
            get.ConditionVehicleOfInterest = true;
            get.VOIConditionLevelList.Add(2);
            f.SetRules(get);
            // The vehicle is listed under the hash EncryptePlate gives for "HS123456", and the
            // read below uses the plain plate.
            VehicleOfInterest voi = new VehicleOfInterest { NumberPlate = VehicleOfInterest.EncryptePlate("HS123456"), Make = "Ford", Model = "Fiesta", Colour = "Blue", Notes = "hashed", Levels = new List<int> { 2 } };
            // Added through the client query call with admin credentials; level 2 matches the
            // rule's level list.
            Assert.True(DataServerQueryClass.UpdateVOI(new DataServerConnectionConfig { Server = "127.0.0.1", Port = f.Server.Configuration.ListenPort },
                new UserDetails { Username = "admin", Password = "admin_password" }, voi));
            // The server reloads its list on a thread of its own.
            DataServerTests.WaitForThreads("Update vehicle of interest");
            DetectionResult dr = AlertServerFixture.Detection();
            dr.NumberPlate = "HS123456";

            f.Server.RecordDetection(dr);

            Assert.Equal("GET", f.Received("/hashed?plate=HS123456").Method);
        }

        [Fact]
        public void RulesAreSkippedOnALevelMismatchOrOutsideTheirHoursAndNoneRunsAfterAStopRule()
        {
            DetectionResult dr = AlertServerFixture.Detection();
            // The hour rules are built relative to the detection's own hour. For h = 10, outside
            // covers 11 to 12 and is skipped, while overnight runs from 12 round to 11 and so
            // covers 10.
            int h = dr.DetectionTime.Hour;
            HttpGetNotificationConfig level = Get("level", f.Http + "/level"), outside = Get("outside", f.Http + "/outside"),
                overnight = Get("overnight", f.Http + "/overnight"), stop = Get("stop", f.Http + "/stop"), after = Get("after", f.Http + "/after");
            level.ConditionVehicleOfInterest = true;
            // The seeded vehicle is at level 1, so this level-5 rule is skipped.
            level.VOIConditionLevelList.Add(5);
            outside.DetectionConditionStartHour = (h + 1) % 24;
            outside.DetectionConditionEndHour = (h + 2) % 24;
            // Every hour but the next one: a range across midnight (start after end) except when the next hour is 23.
            overnight.DetectionConditionStartHour = (h + 2) % 24;
            overnight.DetectionConditionEndHour = (h + 1) % 24;
            // The stop rule runs, and after, listed behind it, must not.
            stop.StopProcessingAfterThisRule = true;
            f.SetRules(level, outside, overnight, stop, after);

            f.Server.RecordDetection(dr);

            f.Received("/overnight");
            f.Received("/stop");
            // Gives any request that should not come time to arrive before the final check.
            Thread.Sleep(1000);
            // The URLs are sorted so the check does not depend on the order the requests arrived
            // in.
            lock (f.Requests)
                Assert.Equal(new[] { "/overnight", "/stop" }, f.Requests.Select(q => q.Url).OrderBy(u => u));
        }

        [Fact]
        public void AFailingEndpointIsLoggedAsAnErrorAndTheNextRuleStillRuns()
        {
            // A port bound but not listening: connections are refused, and no other program can take it meanwhile.
            Socket reserved = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Bound to a port the system chose but never listened on, so connections to it are
            // refused.
            reserved.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            int closed = ((IPEndPoint)reserved.LocalEndPoint).Port;
            // Saved so the finally block restores the fixture's SMTP sink for the tests that
            // follow.
            int smtpPort = f.Server.Configuration.Mail_SMTPServerPort;
            f.SetRules(Get("bad get", "http://127.0.0.1:" + closed + "/get"),
                new HttpPostNotificationConfig { NotificationName = "bad post", Server = "127.0.0.1", Port = closed, Path = "/post" },
                new EmailNotificationConfig { NotificationName = "bad mail", DestinationEmailAddresses = "ops@test.local" },
                Get("after", f.Http + "/after"));
            // Points the email rule at the refused port, so sending fails.
            f.Server.Configuration.Mail_SMTPServerPort = closed;
            try
            {
                // Checks the detection directly against the rules instead of recording it.
                f.Server.AlertProcessor.CheckNumberPlate(AlertServerFixture.Detection());

                // The last rule still runs after the three failures.
                f.Received("/after");
                // The first two fragments are expected in the logged message or exception text,
                // the third in the email error message.
                foreach (string failed in new[] { "HTTPGetProcessorClass", "HTTPPostProcessorClass", "Error sending email" })
                    Assert.True(AlertServerFixture.WaitFor(f.Errors, e => e.Contains(failed)) != null, failed + " logged no error");
            }
            finally
            {
                // Restored even when an assertion fails, so later tests still send mail to the
                // sink.
                f.Server.Configuration.Mail_SMTPServerPort = smtpPort;
                reserved.Close();
            }
        }
    }
}
