/*
 * These xUnit tests drive the per-camera channel and its parts. One test writes a folder of JPEG
 * frames showing a moving white square. It plays them through ImageAquisitionAndProcessorClass
 * with a stub plate queued in the ANPR engine, then catches the multipart post on a local
 * HttpListener. The other tests feed frames straight into MotionDetectionProcessorClass, exercise
 * the plate repeat filter through a small LPRDetectorClass subclass, and exchange BinaryFormatter
 * packets with LPRRemoteClient over a loopback socket. Process-wide state the tests change
 * (licence flag, default thread culture, Program.Manager) is put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using DTKANPRLib;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon;
using LPRCommon.Config;
using LPRCommon.LPR;
using LPRCommon.Networking;
using LPRCommon.Networking.HttpMultipartParser;
using LPRSingleChannelClient;
using Xunit;

namespace LPRSuite.Tests
{
    /// <summary>The per-camera channel: video source, motion, plate reading, posting and the link to LPRServer.</summary>
    public class ChannelTests
    {
        /// <summary>
        /// A fixed plate whose box spans x 100 to 180 and y 90 to 130, inside the 320x240 scene,
        /// with corners listed clockwise from top-left. Only Text is set per test.
        /// </summary>
        private class TestPlate : IPlate
        {
            public string Text { get; set; }
            public int Bitmap => 0;
            public int left => 100;
            public int top => 90;
            public int right => 180;
            public int bottom => 130;
            public int Corner1X => 100;
            public int Corner1Y => 90;
            public int Corner2X => 180;
            public int Corner2Y => 90;
            public int Corner3X => 180;
            public int Corner3Y => 130;
            public int Corner4X => 100;
            public int Corner4Y => 130;
            public string countryCode => "ZA";
            public int TrendX => 1;
            public int TrendY => 0;
            public ConfidenceLevelEnum ConfidenceLevel => ConfidenceLevelEnum.CL_Good;
            public long customData => 0;
        }

        /// <summary>
        /// Makes the protected IsValidPlate callable through Check. InternalDoWork is left empty,
        /// so this subclass does no frame processing of its own.
        /// </summary>
        private class RepeatFilter : LPRDetectorClass
        {
            public bool Check(string plate, DetectionResult.ConfidenceLevelEnum confidence)
            {
                return IsValidPlate(new PlateResult { NumberPlate = plate, ConfidenceLevel = confidence });
            }

            protected override void InternalDoWork(LPRFrame Frame)
            {
            }
        }

        /// <summary>
        /// Builds a 320x240 grey frame with a 40x40 white square at the given x and y 90. Shifting
        /// boxX from one frame to the next is what produces motion.
        /// </summary>
        private static Bitmap Scene(int boxX)
        {
            Bitmap b = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.DimGray);
                g.FillRectangle(Brushes.White, boxX, 90, 40, 40);
            }
            return b;
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused port. The listener is stopped and only
        /// the number is returned.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void AFilePlayedThroughThePipelineIsReadAndPostedToTheDataServer()
        {
            // The Guid suffix gives each run its own temporary folder.
            string folder = Path.Combine(Path.GetTempPath(), "lprvideo" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Thirty frames move the square 8 pixels per step, from x 10 to x 242 (10 + 29 * 8).
            // The D3 names 000 to 029 sort in the same order as the frames.
            for (int i = 0; i < 30; i++)
                using (Bitmap b = Scene(10 + i * 8))
                    b.Save(Path.Combine(folder, i.ToString("D3") + ".jpg"), ImageFormat.Jpeg);
            int port = FreePort();
            HttpListener listener = new HttpListener();
            // The detection post is expected under this path on the chosen port.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/lpr/rentetra/");
            listener.Start();
            CameraConfig cam = new CameraConfig { VideoSource = "file", CameraName = "Gate", VideoPlaybackFile = folder };
            // Coordinates are fractions of the frame, so these four points cover the whole image.
            foreach (PointF p in new[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1), new PointF(0, 1) })
                cam.LPRConfig.DetectionPolygon.Add(p);
            DataServerConnectionConfig ds = new DataServerConnectionConfig { Server = "127.0.0.1", Port = (ushort)port, Username = "u", Password = "p" };
            // Forces the licence check on so the engine performs reads. It is reset in finally.
            LicManagerClass.SetLicensedForTests(true);
            // a machine whose regional format counts years in another calendar
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("th-TH");
            // Starts as null so the finally block skips Shutdown if the constructor throws.
            ImageAquisitionAndProcessorClass channel = null;
            try
            {
                channel = new ImageAquisitionAndProcessorClass(cam, ds);
                int moving = 0;
                string detected = null;
                channel.NewLPRMotionDetection += (level, motion, trigger) => { if (motion) moving++; };
                channel.NewLPRDetection += plate => detected = plate;
                // The stub plate is queued before UpdateSettings, so the engine's next read
                // returns CA123456.
                ANPREngineClass.SupplyPlatesForNextRead(new TestPlate { Text = "CA123456" });
                channel.UpdateSettings(cam, ds);
                // Waits up to 20 seconds for the first request to reach the listener.
                IAsyncResult pending = listener.BeginGetContext(null, null);
                Assert.True(pending.AsyncWaitHandle.WaitOne(20000), "no detection was posted");
                HttpListenerContext context = listener.EndGetContext(pending);
                MultipartFormDataParser post = new MultipartFormDataParser(context.Request.InputStream);
                context.Response.Close();
                Assert.Equal("CA123456", post.GetParameter("NumberPlate"));
                Assert.Equal("Gate", post.GetParameter("CameraName"));
                // Under th-TH the default calendar is Thai Buddhist, 543 years ahead.
                // DetectionTime must still parse as a Gregorian yyyy.MM.dd HH.mm.ss stamp for the
                // current year.
                Assert.Equal(DateTime.Now.Year, DateTime.ParseExact(post.GetParameter("DetectionTime"), "yyyy.MM.dd HH.mm.ss", System.Globalization.CultureInfo.InvariantCulture).Year);
                // Exactly one file part, the snapshot, must accompany the form fields.
                Assert.Single(post.Files);
                Assert.True(moving > 0);
                Assert.Equal("CA123456", detected);
            }
            finally
            {
                // Clears the default culture so later tests run under their normal culture.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
                LicManagerClass.SetLicensedForTests(false);
                channel?.Shutdown();
                listener.Close();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void MotionCountsOnlyInsideTheDetectionPolygon()
        {
            // Runs once with the square inside the polygon and once with it outside.
            foreach (bool inside in new[] { true, false })
            {
                CameraConfig cam = new CameraConfig();
                // The polygon covers the left half of the frame, x below 160.
                foreach (PointF p in new[] { new PointF(0, 0), new PointF(0.5f, 0), new PointF(0.5f, 1), new PointF(0, 1) })
                    cam.LPRConfig.DetectionPolygon.Add(p);
                MotionDetectionProcessorClass motion = new MotionDetectionProcessorClass();
                motion.Config = cam;
                int framesWithMotion = 0;
                motion.MotionDetectionLevel += (level, detected, trigger) => { if (detected) framesWithMotion++; };
                // Inside runs place the square from x 10 to x 105, so its right edge reaches at
                // most 145. Outside runs place it from x 170 to x 265, entirely right of 160.
                for (int i = 0; i < 20; i++)
                    using (Bitmap b = Scene((inside ? 10 : 170) + i * 5))
                        motion.AddFrame(new VideoFrameClass { FrameNumber = i, TimeStamp = DateTime.Now, Bitmap = new Image<Bgr, byte>(b) });
                if (inside)
                    Assert.True(framesWithMotion > 0);
                else
                    Assert.Equal(0, framesWithMotion);
            }
        }

        [Fact]
        public void MotionIsMeasuredOnAFrameWhoseSizeIsNotAMultipleOfFour()
        {
            CameraConfig cam = new CameraConfig();
            foreach (PointF p in new[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1), new PointF(0, 1) })
                cam.LPRConfig.DetectionPolygon.Add(p);
            MotionDetectionProcessorClass motion = new MotionDetectionProcessorClass();
            motion.Config = cam;
            int levels = 0;
            motion.MotionDetectionLevel += (level, detected, trigger) => levels++;
            // A blank frame is used, since only the level event is counted and not whether motion
            // is found.
            using (Bitmap b = new Bitmap(854, 480))
                motion.AddFrame(new VideoFrameClass { FrameNumber = 0, TimeStamp = DateTime.Now, Bitmap = new Image<Bgr, byte>(b) });
            Assert.Equal(1, levels);
        }

        [Fact]
        public void APlateIsReportedAgainOnlyAfterItsRepeatTimeOut()
        {
            RepeatFilter filter = new RepeatFilter();
            filter.Config = new CameraConfig();
            // The 1200 ms sleep below is expected to outlast this timeout.
            filter.Config.LPRConfig.PlateRepeatTimeOut = 1;
            Assert.True(filter.Check("CA123", DetectionResult.ConfidenceLevelEnum.Good));
            // The same plate read again straight away is suppressed.
            Assert.False(filter.Check("CA123", DetectionResult.ConfidenceLevelEnum.Good));
            Thread.Sleep(1200);
            // After the timeout the same plate passes again.
            Assert.True(filter.Check("CA123", DetectionResult.ConfidenceLevelEnum.Good));
            // Poor confidence is rejected even for a new plate.
            Assert.False(filter.Check("CB777", DetectionResult.ConfidenceLevelEnum.Poor));
            // A plate containing '?' is rejected.
            Assert.False(filter.Check("CB?77", DetectionResult.ConfidenceLevelEnum.Good));
            // A digits-only plate is rejected.
            Assert.False(filter.Check("123456", DetectionResult.ConfidenceLevelEnum.Good));
            // A two-character plate is rejected.
            Assert.False(filter.Check("CA", DetectionResult.ConfidenceLevelEnum.Good));
        }

        [Fact]
        public void TheRemoteClientIntroducesItselfSendsStatusTakesAConfigAndStopsOnShutdown()
        {
            // The test plays the LPRServer side on an OS-chosen loopback port.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            // The client is given a manager with null configs. It is shut down and cleared in
            // finally.
            Program.Manager = new ImageAquisitionAndProcessorClass(null, null);
            try
            {
                // The ID 7 given here must come back in the first packet the client sends.
                LPRRemoteClient client = new LPRRemoteClient("127.0.0.1", (ushort)port, 7);
                ManualResetEvent configured = new ManualResetEvent(false), exited = new ManualResetEvent(false);
                client.ConfigUpdate += () => configured.Set();
                client.RemoteClientThreadExit += () => exited.Set();
                Assert.True(client.ConnectToServer());
                using (TcpClient connection = server.AcceptTcpClient())
                {
                    NetworkStream stream = connection.GetStream();
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The client's first packet identifies it. The second must be a status update.
                    LPRNetworkPacket first = (LPRNetworkPacket)formatter.Deserialize(stream);
                    Assert.Equal(7, first.ID);
                    LPRNetworkPacket status = (LPRNetworkPacket)formatter.Deserialize(stream);
                    Assert.Equal(LPRNetworkPacket.CommandEnum.UpdateStatus, status.Command);
                    // An UpdateConfig packet must raise ConfigUpdate and set the client's
                    // CameraSettings from the packet's Config.
                    formatter.Serialize(stream, new LPRNetworkPacket { Command = LPRNetworkPacket.CommandEnum.UpdateConfig, ID = 7, Config = new CameraConfig { CameraName = "Gate" }, DataServerConnection = new DataServerConnectionConfig() });
                    Assert.True(configured.WaitOne(5000));
                    Assert.Equal("Gate", client.CameraSettings.CameraName);
                    // A Shutdown packet must end the client thread, raising RemoteClientThreadExit
                    // within 5 seconds.
                    formatter.Serialize(stream, new LPRNetworkPacket { Command = LPRNetworkPacket.CommandEnum.Shutdown, ID = 7 });
                    Assert.True(exited.WaitOne(5000));
                }
            }
            finally
            {
                Program.Manager.Shutdown();
                Program.Manager = null;
                server.Stop();
            }
        }

        [Fact]
        public void TheRemoteClientReportsFailureWhenNoServerListens()
        {
            // FreePort returns a released port, so nothing is listening there and ConnectToServer
            // must return false.
            Assert.False(new LPRRemoteClient("127.0.0.1", (ushort)FreePort(), 7).ConnectToServer());
        }
    }
}
