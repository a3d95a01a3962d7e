/*
 * Drives one running data server from outside and checks where its detections come out. A class
 * fixture builds a configuration with five camera entries, two outgoing sync targets aimed at a
 * local HTTP listener and the frame upload, then starts the server against a freshly dropped
 * database. Each test feeds detections in, by posting over HTTP, by letting a camera poll the
 * listener or by recording them directly. It then looks for them in the database search, in the
 * listener's recorded requests or in files under the upload folder. The listeners are shared by
 * every test through the fixture, so requests are matched by path and plate, not by order. Stored
 * and WaitFor poll with timeouts because results appear on the server's own threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.DataServer;
using LPRCommon.DataServer.UI;
using LPRCommon.Licensing;
using LPRCommon.LPR.CameraLPR.Axis;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LPRSuite.Tests
{
    /// <summary>
    /// The data server's camera side and outgoing data: cameras by make within the licence, detections stored, the
    /// ITS and RedDot sync targets, the LPR data upload's frames, and the configuration form.
    /// One data server (its own database) is started for the class, as the DataServer program starts it.
    /// </summary>
    public class CameraSyncTests : IClassFixture<CameraSyncTests.Server>
    {
        /// <summary>A local HTTP fake on a free port: records every request and answers each through Answer, then closes.</summary>
        public class FakeHttp : IDisposable
        {
            /// <summary>
            /// Each entry is the path without its query, the request headers and the body decoded
            /// as UTF-8; the list is also the lock that Serve, WaitFor and the tests take before
            /// touching it.
            /// </summary>
            public readonly List<Tuple<string, NameValueCollection, string>> Requests = new List<Tuple<string, NameValueCollection, string>>();
            /// <summary>
            /// Called once per request with its path; the default body starts with '{' and so goes
            /// out as JSON, and Server replaces it for the camera listener so that /Picture.cgi
            /// returns image bytes.
            /// </summary>
            public Func<string, byte[]> Answer = path => Encoding.UTF8.GetBytes("{\"id\":\"1\"}");
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, which Port reads back once Start
            /// has run.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            readonly Thread thread;
            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            /// <summary>
            /// Listening starts before the thread so that Port is usable as soon as the constructor
            /// returns.
            /// </summary>
            public FakeHttp()
            {
                listener.Start();
                thread = new Thread(Serve);
                thread.Start();
            }

            /// <summary>
            /// Serves one connection at a time to its end: reads the header block byte by byte up
            /// to the blank line, answers Expect: 100-continue so the client sends its body, reads
            /// exactly Content-Length bytes, records the request, then writes a 200 with
            /// Connection: close and lets the using close the socket. Any exception inside a
            /// connection, including the 10 s read timeout, drops only that connection.
            /// </summary>
            void Serve()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        // Stop in Dispose makes this blocked accept throw, which is the only way
                        // the loop ends.
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    using (client)
                    {
                        try
                        {
                            NetworkStream s = client.GetStream();
                            s.ReadTimeout = 10000;
                            StringBuilder head = new StringBuilder();
                            while (!head.ToString().EndsWith("\r\n\r\n"))
                                head.Append((char)s.ReadByte());
                            string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            NameValueCollection headers = new NameValueCollection();
                            foreach (string line in lines.Skip(1))
                                headers.Add(line.Substring(0, line.IndexOf(':')).Trim(), line.Substring(line.IndexOf(':') + 1).Trim());
                            if ((headers["Expect"] ?? "").ToLower() == "100-continue")
                                s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"), 0, 25);
                            // A request without Content-Length is read with an empty body.
                            byte[] body = new byte[int.Parse(headers["Content-Length"] ?? "0")];
                            for (int n = 0; n < body.Length; )
                                n += s.Read(body, n, body.Length - n);
                            // From a request line such as "POST /its/plateread?x=1 HTTP/1.1" the
                            // path kept is "/its/plateread".
                            string path = lines[0].Split(' ')[1].Split('?')[0];
                            lock (Requests)
                                Requests.Add(Tuple.Create(path, headers, Encoding.UTF8.GetString(body)));
                            byte[] answer = Answer(path);
                            // The content type follows the first answer byte: '{' gives
                            // application/json, anything else, such as the 0xFF that starts a
                            // JPEG, gives image/jpeg.
                            byte[] status = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: " + (answer[0] == '{' ? "application/json" : "image/jpeg") +
                                "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
                            s.Write(status, 0, status.Length);
                            s.Write(answer, 0, answer.Length);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Rescans every recorded request in arrival order for up to 300 rounds 100 ms apart,
            /// about 30 s, and returns the first match, or null when none arrives, so callers
            /// assert NotNull.
            /// </summary>
            public Tuple<string, NameValueCollection, string> WaitFor(Func<Tuple<string, NameValueCollection, string>, bool> match)
            {
                for (int i = 0; i < 300; i++)
                {
                    lock (Requests)
                        foreach (var r in Requests)
                            if (match(r))
                                return r;
                    Thread.Sleep(100);
                }
                return null;
            }

            /// <summary>
            /// Stopping the listener ends Serve; the join is capped at 5 s so that a connection
            /// still being served does not hold up teardown.
            /// </summary>
            public void Dispose()
            {
                listener.Stop();
                thread.Join(5000);
            }
        }

        /// <summary>
        /// The data server with an Axis, a GeoVision (polling a fake) and a Unv camera, a fourth camera beyond the
        /// licence's three and a handheld beyond its none; ITS and RedDot sync targets at a fake; the LPR data upload on.
        /// </summary>
        public class Server : IDisposable
        {
            public const string Database = "lprtest_cams";
            public readonly FakeHttp GeoVision = new FakeHttp();
            public readonly FakeHttp Sync = new FakeHttp();
            /// <summary>
            /// A temp folder unique to this fixture holds the image store and the upload's
            /// StoragePath; Dispose deletes it with everything in it.
            /// </summary>
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "lprcams" + Guid.NewGuid().ToString("N"));
            public readonly DataServerConfig Config = new DataServerConfig();
            public readonly DataServerClass DS;

            public Server()
            {
                // Clears any database left behind so that searches see only detections from this
                // fixture.
                DropDatabase();
                Directory.CreateDirectory(Path.Combine(Folder, "upload"));
                // The camera's log answers the same read on every poll, as a GeoVision log does within its time window.
                string read = "{\"Success\":true,\"DataNum\":1,\"data\":[{\"CamID\":1,\"PlateID\":\"GV123\",\"Local\":\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") +
                    "\",\"UTC\":\"" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss:000") + "\",\"PhotoName\":\"p1.jpg\",\"PlateRect\":{\"left\":10,\"top\":50,\"right\":30,\"bottom\":60}}]}";
                // Every path except /Picture.cgi gets the same read, so the camera sees plate
                // GV123 on each poll; the test that expects it stored once depends on this.
                GeoVision.Answer = path => path == "/Picture.cgi" ? Jpeg(640, 480) : Encoding.ASCII.GetBytes(read);
                Config.DataServerName = "CamsTest";
                Config.DatabaseDatabase = Database;
                Config.ImageStorageDirectory = Path.Combine(Folder, "images");
                // The share address is loopback; each upload test decides whether anything answers
                // there.
                Config.LPRDataUpload = new LPRDataUploadConfig { Enabled = true, ServerAddress = "127.0.0.1", UserName = "lpr", Password = "lpr", StoragePath = Path.Combine(Folder, "upload"), LastUploadTime = DateTime.Now };
                Config.LPRCameras.Add(new AxisLPRCameraConfig { CameraName = "Axis gate", SensorID = "AXIS-1", Latitude = -33.9f, Longitude = 18.4f });
                Config.LPRCameras.Add(new GeoVisionLPRCameraConfig { CameraName = "GeoVision gate", Address = "127.0.0.1", Port = GeoVision.Port, PollPeriod = 1, Latitude = -33.9f, Longitude = 18.4f });
                // A free port with nothing listening on it is given to this camera.
                Config.LPRCameras.Add(new UnvLPRCameraConfig { CameraName = "Unv gate", CameraAddress = "127.0.0.1", CameraPort = ChannelTests.FreePort(), Password = "" });
                // Entries four and five go beyond the licence set below, which allows three
                // cameras and no handhelds; the licence test expects neither of them to be
                // started.
                Config.LPRCameras.Add(new AxisLPRCameraConfig { CameraName = "Axis over the licence", SensorID = "AXIS-2" });
                Config.LPRCameras.Add(new GateKeeperDeviceConfig { CameraName = "Handheld", DeviceID = "GK-1" });
                // Both targets point at the one Sync listener; this target posts to ServerAddress
                // plus Path, which gives /its/plateread, the path the ITS test matches.
                Config.OutgoingDataSyncSettings.Servers.Add(new DataSync_UploadITS { Name = "ITS", Enabled = true, UniqueID = 2, ServerAddress = "http://127.0.0.1:" + Sync.Port, Port = (ushort)Sync.Port, Path = "its/plateread", ApiKey = "its-key" });
                Config.OutgoingDataSyncSettings.Servers.Add(new DataSync_UploadRedDot { Name = "RedDot", Enabled = true, UniqueID = 3, URL = "http://127.0.0.1:" + Sync.Port + "/", AuthenticationToken = "reddot-token" });

                // The licence counts are lowered before StartServer so that the server starts
                // under these limits.
                LicenceManagerClass licence = DataServerTests.Licensed();
                licence.CurrentStatus.LPRCameras = 3;
                licence.CurrentStatus.Handhelds = 0;
                bool started;
                DS = DataServerTests.StartServer(Config, licence, out started);
                Assert.True(started, "the data server did not start");
            }

            /// <summary>
            /// Searches two hours either side of now for the exact plate every 200 ms, up to 150
            /// times (about 30 s), because detections are stored on the server's threads; a failed
            /// search and an empty result both retry. Returning an empty list on timeout lets
            /// Assert.Single report a count of zero.
            /// </summary>
            public List<DetectionResult> Stored(string plate)
            {
                for (int i = 0; i < 150; i++)
                {
                    DBSearchQueryParameters q = new DBSearchQueryParameters { Start = DateTime.Now.AddHours(-2), End = DateTime.Now.AddHours(2), NumberPlate = plate, Color = "[all]", Make = "[all]" };
                    if (DS.Database.GetSearchResults(q))
                    {
                        if (q.SearchResults.Results.Count > 0)
                            return q.SearchResults.Results;
                    }
                    Thread.Sleep(200);
                }
                return new List<DetectionResult>();
            }

            /// <summary>
            /// The server stops before the listeners it polls and posts to are closed, and the
            /// folder holding its images and upload files is removed last.
            /// </summary>
            public void Dispose()
            {
                DS.Stop();
                GeoVision.Dispose();
                Sync.Dispose();
                DropDatabase();
                Directory.Delete(Folder, true);
            }

            static void DropDatabase()
            {
                // Connects with the admin account and no database, since the test database may not
                // exist yet.
                using (MySqlConnection c = new MySqlConnection("Server=127.0.0.1;Uid=lpradmin;Pwd=lpradmin_password"))
                {
                    c.Open();
                    new MySqlCommand("DROP DATABASE IF EXISTS " + Database, c).ExecuteNonQuery();
                }
            }
        }

        readonly Server server;

        public CameraSyncTests(Server server)
        {
            this.server = server;
        }

        /// <summary>
        /// Draws a grey frame with a white box at (width/3, height/2), sized width/4 by height/10,
        /// holding plate text. For 640×480 that is x 213, y 240, 160×48: the plateCoordinates the
        /// Axis event sends and, as about 0.33, 0.5, 0.25 and 0.1 of the frame, the box that
        /// Detection sets.
        /// </summary>
        static byte[] Jpeg(int width, int height)
        {
            using (Bitmap b = new Bitmap(width, height))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.DimGray);
                    g.FillRectangle(Brushes.White, width / 3, height / 2, width / 4, height / 10);
                    g.DrawString("CA 123", new Font(FontFamily.GenericSansSerif, 20), Brushes.Black, width / 3, height / 2);
                }
                b.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Each tuple is (field and file name, content type, bytes); each part ends in CRLF and the
        /// body closes with the final boundary, then it is posted with a 20 s timeout. A
        /// non-success status comes out as a WebException from GetResponse, not as a returned code.
        /// </summary>
        static HttpStatusCode PostMultipart(string url, params Tuple<string, string, byte[]>[] files)
        {
            string boundary = "----lpr" + Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            foreach (var f in files)
            {
                byte[] head = Encoding.ASCII.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item1 +
                    "\"\r\nContent-Type: " + f.Item2 + "\r\n\r\n");
                body.Write(head, 0, head.Length);
                body.Write(f.Item3, 0, f.Item3.Length);
                body.Write(new byte[] { 13, 10 }, 0, 2);
            }
            byte[] end = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
            body.Write(end, 0, end.Length);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Timeout = 20000;
            using (Stream s = request.GetRequestStream())
                body.WriteTo(s);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                return response.StatusCode;
        }

        /// <summary>
        /// A plate read carrying a decoded 640×480 frame and a fractional plate box, camera name
        /// Gate and camera ID cam-7; the sync tests look for these values in what reaches each
        /// target.
        /// </summary>
        static DetectionResult Detection(string plate)
        {
            return new DetectionResult
            {
                NumberPlate = plate, CameraName = "Gate", CameraID = "cam-7", DetectionTime = DateTime.Now, Latitude = -33.9f, Longitude = 18.4f,
                DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult, VehicleTravelDirection = DetectionResult.VehicleTravelDirectionEnum.Towards,
                DetectionFrame = new Image<Bgr, byte>(new Bitmap(new MemoryStream(Jpeg(640, 480)))),
                NumberPlateBoundingBox = new RectangleF(0.33f, 0.5f, 0.25f, 0.1f),
            };
        }

        [Fact]
        public void AnAxisEventPostedToTheDataServerIsStored()
        {
            // sensorProviderID is lower case while the configured SensorID is AXIS-1, yet the read
            // is expected under Axis gate; timeDetection is yyyyMMdd HHmmss followed by three
            // millisecond digits.
            string axisEvent = "{\"sensorProviderID\":\"axis-1\",\"plateASCII\":\"AX123\",\"plateCoordinates\":[213,240,160,48],\"carVerticalDirection\":\"up\"," +
                "\"timeDetection\":\"" + DateTime.Now.ToString("yyyyMMdd HHmmss") + "000\"}";
            // Posted to the server's listen port at /lpr/axis as two parts, the JSON event and the
            // JPEG.
            HttpStatusCode status = PostMultipart("http://127.0.0.1:" + server.Config.ListenPort + "/lpr/axis",
                Tuple.Create("event", "application/json", Encoding.UTF8.GetBytes(axisEvent)), Tuple.Create("image", "image/jpeg", Jpeg(640, 480)));
            Assert.Equal(HttpStatusCode.OK, status);
            DetectionResult stored = Assert.Single(server.Stored("AX123"));
            Assert.Equal("Axis gate", stored.CameraName);
            Assert.Equal("Axis", stored.LPRServerType);
        }

        [Fact]
        public void AnAxisEventWithoutAGeotagIsPublishedWhenTheCameraGPSIsChosen()
        {
            // Built on its own, outside the running server, with UseCameraGPS set and no
            // coordinates in the event; the null second argument here and the null image below are
            // all the test supplies.
            AxisLPRCameraClass camera = new AxisLPRCameraClass(new AxisLPRCameraConfig { CameraName = "Axis GPS", SensorID = "AXIS-3", UseCameraGPS = true }, null);
            DetectionResult published = null;
            ManualResetEvent received = new ManualResetEvent(false);
            camera.NewDetectionResultCallback += dr => { published = dr; received.Set(); };
            camera.NewDetectionResult(JsonConvert.DeserializeObject<AxisLPRCameraClass.AxisResponse>("{\"sensorProviderID\":\"axis-3\",\"plateASCII\":\"AX456\",\"carVerticalDirection\":\"up\"," +
                "\"timeDetection\":\"" + DateTime.Now.ToString("yyyyMMdd HHmmss") + "000\"}"), null);
            // Waits up to 5 s because the callback may run on another thread.
            Assert.True(received.WaitOne(5000), "the detection was not published");
            Assert.Equal("AX456", published.NumberPlate);
        }

        [Fact]
        public void APlatePolledFromAGeoVisionCameraIsStoredOnce()
        {
            // Nothing is sent here: the fixture's camera has polled the listener since start, so
            // Stored only waits for its read.
            DetectionResult stored = Assert.Single(server.Stored("GV123"));
            Assert.Equal("GeoVision gate", stored.CameraName);
            lock (server.GeoVision.Requests)
                Assert.Contains(server.GeoVision.Requests, r => r.Item1 == "/Picture.cgi");
            // The camera keeps seeing the same read; after 2.5 s more of polling a single row must
            // still exist, so repeats of one log entry are not stored again.
            Thread.Sleep(2500);
            Assert.Single(server.Stored("GV123"));
        }

        [Fact]
        public void ATattileReadingKeepsTheStatusOfEachDigitalInput()
        {
            byte[] reading = null;
            int length = 0;
            // Buffer and length start as null and 0 and are passed by ref, so each call adds one
            // Int32 for an input, 1 for input 2 and 0 for the others, with 14062 plus the input as
            // its last argument.
            for (int input = 0; input < 4; input++)
                ntcpsdk.NET.BufferInterface.Interpreter_SetInt32(ref reading, ref length, input == 2 ? 1 : 0, 14062 + input);
            // Decoded with protocol V1 and ASCII text; the four ID statuses must come back in
            // input order.
            var result = new VRCLibrary.NET.VRCReceiverNET.DecodedEventArgs(reading, VRCLibrary.NET.VRCReceiverNET.ReceiverProtocol.V1, Encoding.ASCII).StandardResult;
            Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { result.ID0Status, result.ID1Status, result.ID2Status, result.ID3Status });
        }

        [Fact]
        public void CamerasAndHandheldsBeyondTheLicenceAreNotStarted()
        {
            // Five entries are configured, but only the three gates within the licence run; the
            // over-licence Axis and the handheld are looked up by name and must be absent.
            Assert.Equal(3, server.DS.LPRCameraManager.CameraCount);
            Assert.Equal(0, server.DS.LPRCameraManager.HandheldCount);
            Assert.Null(server.DS.LPRCameraManager.GetCamera("Axis over the licence"));
            Assert.Null(server.DS.LPRCameraManager.GetCamera("Handheld"));
            Assert.NotNull(server.DS.LPRCameraManager.GetCamera("Axis gate"));
        }

        [Fact]
        public void ADetectionIsPostedToTheITSTarget()
        {
            // Both sync targets share the Sync listener and other tests' reads also arrive there,
            // so the match filters on the ITS path and on this plate.
            server.DS.RecordDetection(Detection("ITS001"));
            var post = server.Sync.WaitFor(r => r.Item1 == "/its/plateread" && r.Item3.Contains("ITS001"));
            Assert.NotNull(post);
            Assert.Equal("its-key", post.Item2["x-api-key"]);
            JObject read = JObject.Parse(post.Item3);
            // LocationID carries the data server's GUID, and DeviceID carries the detection's
            // CameraID rather than its name.
            Assert.Equal(server.Config.DataServerGUID, (string)read["LocationID"]);
            Assert.Equal("cam-7", (string)read["DeviceID"]);
        }

        [Fact]
        public void ADetectionIsPostedToTheRedDotTarget()
        {
            server.DS.RecordDetection(Detection("RD001"));
            // The RedDot URL ends in a slash, so the match is on the path's ending and on the
            // plate.
            var post = server.Sync.WaitFor(r => r.Item1.EndsWith("/objects/sighting.json") && r.Item3.Contains("RD001"));
            Assert.NotNull(post);
            // The token goes in Authorization after a "Token " prefix; camera_id holds the camera
            // name, and direction holds the travel direction in lower case.
            Assert.Equal("Token reddot-token", post.Item2["Authorization"]);
            JObject sighting = (JObject)JObject.Parse(post.Item3)["sighting"];
            Assert.Equal("Gate", (string)sighting["camera_id"]);
            Assert.Equal("towards", (string)sighting["direction"]);
        }

        [Fact]
        public void TheUploadKeepsReducedFramesByDateAndKeepsThemWhenTheShareIsUnreachable()
        {
            DetectionResult dr = Detection("UP001");
            server.DS.RecordDetection(dr);
            // The reduced frame is expected on disk right after RecordDetection, with no waiting,
            // and its plate crop beside it with _Plate in place of _Frm.
            string frame = Frame(dr);
            Assert.True(File.Exists(frame), frame + " was not written");
            Assert.True(File.Exists(frame.Replace("_Frm", "_Plate")));
            // The source frame is 640 wide, so the stored one must be under 320.
            using (Bitmap b = new Bitmap(frame))
                Assert.True(b.Width < 640 / 2);

            // No share is opened in this test, so the upload cannot complete; after Shutdown the
            // day's frame must still be on disk.
            server.DS.LPRDataUploadProcessor.UploadDataToDataShare(server.DS.Database, dr.DetectionTime.Date);
            server.DS.LPRDataUploadProcessor.Shutdown();
            Assert.True(File.Exists(frame));
        }

        [Fact]
        public void TheUploadMirrorsTheDaysFramesAndZippedCsvToTheFtpsShare()
        {
            DetectionResult dr = Detection("UP002");
            // Drops the sub-second ticks, so 10:15:42.730 becomes 10:15:42, matching the whole
            // seconds of the CSV's yyyy/MM/dd HH:mm:ss field.
            dr.DetectionTime = dr.DetectionTime.AddTicks(-(dr.DetectionTime.Ticks % TimeSpan.TicksPerSecond));
            // Both values are exact in a float, so the CSV text is -33.5 and 18.25 with no
            // rounding digits.
            dr.Latitude = -33.5f;
            dr.Longitude = 18.25f;
            server.DS.RecordDetection(dr);
            // Three levels up from StoragePath\yyyy\MM\dd\HH\mm\Img<id>_Frm.jpg is the day folder
            // StoragePath\yyyy\MM\dd.
            string frame = Frame(dr), day = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(frame)));
            Assert.True(File.Exists(frame), frame + " was not written");
            // The share sits on the fixture folder with the upload's user name and password; the
            // remote day folder repeats the local yyyy\MM\dd layout under its Root.
            using (FtpsShare share = new FtpsShare(server.Folder, "lpr", "lpr"))
            {
                string remote = Path.Combine(share.Root, dr.DetectionTime.ToString("yyyy"), dr.DetectionTime.ToString("MM"), dr.DetectionTime.ToString("dd"));
                server.DS.LPRDataUploadProcessor.UploadDataToDataShare(server.DS.Database, dr.DetectionTime.Date);
                // Waits up to 30 s for both signs that the day went up: results.zip present
                // remotely and no local day folder with the _Upload suffix left.
                for (int i = 0; i < 300 && (!File.Exists(Path.Combine(remote, "results.zip")) || Directory.Exists(day + "_Upload")); i++)
                    Thread.Sleep(100);
                Assert.False(Directory.Exists(day + "_Upload"), "the uploaded day was not removed");
                // The CSV names images relative to the day folder as HH\mm\Img<DatabaseID>
                // followed by _Frm.jpg or _Plate.jpg.
                string sub = dr.DetectionTime.ToString("HH") + "\\" + dr.DetectionTime.ToString("mm") + "\\Img" + dr.DatabaseID;
                // The plate image must sit at the same path relative to the day remotely as it did
                // locally.
                Assert.True(File.Exists(Path.Combine(remote, frame.Substring(day.Length + 1).Replace("_Frm", "_Plate"))));
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(remote, "results.zip")))
                using (StreamReader csv = new StreamReader(zip.GetEntry("results.csv").Open()))
                {
                    string[] lines = csv.ReadToEnd().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    Assert.Equal("Number Plate,Date,Latitude,Longitude,CameraName,Frame Image,Plate Image", lines[0]);
                    Assert.Contains("UP002," + dr.DetectionTime.ToString("yyyy/MM/dd HH:mm:ss") + ",-33.5,18.25,Gate," + sub + "_Frm.jpg," + sub + "_Plate.jpg", lines);
                }
            }
        }

        /// <summary>Where the upload keeps a detection's reduced frame: StoragePath\yyyy\MM\dd\HH\mm\Img&lt;id&gt;_Frm.jpg.</summary>
        string Frame(DetectionResult dr)
        {
            return Path.Combine(server.Config.LPRDataUpload.StoragePath, dr.DetectionTime.ToString("yyyy"), dr.DetectionTime.ToString("MM"), dr.DetectionTime.ToString("dd"),
                dr.DetectionTime.ToString("HH"), dr.DetectionTime.ToString("mm"), "Img" + dr.DatabaseID + "_Frm.jpg");
        }

        [Fact]
        public void TheConfigureFormSavesAConfigurationBackUnchanged()
        {
            // Comparing serialized XML checks every persisted field, camera and sync lists
            // included, without naming properties one by one.
            XmlSerializer xml = new XmlSerializer(typeof(DataServerConfig));
            DataServerConfig config = new DataServerConfig { DataServerName = "Site A", ListenPort = 7280, Latitude = -33.9f, Longitude = 18.4f };
            config.LPRCameras.Add(new AxisLPRCameraConfig { CameraName = "Axis gate", SensorID = "AXIS-1" });
            config.LPRCameras.Add(new GeoVisionLPRCameraConfig { CameraName = "GeoVision gate", Address = "127.0.0.1" });
            config.OutgoingDataSyncSettings.Servers.Add(new DataSync_UploadRedDot { Name = "RedDot", Enabled = true, UniqueID = 2 });
            config.LPRDataUpload = new LPRDataUploadConfig { Enabled = true, ServerAddress = "share.example", UserName = "lpr", StoragePath = "/srv/lpr" };
            config.Mail_SMTPServerName = "mail.example";
            config.DBKeepFramesForDays = 90;
            StringWriter before = new StringWriter(), after = new StringWriter();
            xml.Serialize(before, config);
            // Show and DoEvents let the form create and load its controls before Save is clicked,
            // as a user would find them.
            using (DataServerConfigureForm form = new DataServerConfigureForm(config))
            {
                form.Show();
                Application.DoEvents();
                // Searched through nested containers because Save need not be a direct child of
                // the form; Single fails if there is no such button or more than one.
                Button save = AllControls(form).OfType<Button>().Single(b => b.Text == "Save");
                save.PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            xml.Serialize(after, config);
            Assert.Equal(before.ToString(), after.ToString());
        }

        /// <summary>
        /// Depth first, yielding each control before its descendants, since Controls holds direct
        /// children only.
        /// </summary>
        static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c))
                    yield return child;
            }
        }
    }
}
