/*
 * Exercises the multi-channel camera server end to end and several of its parts: one client
 * process per camera channel that streams frames, is restarted when killed and exits on shutdown;
 * a channel client that stops once its server connection drops; config saving with a backup used
 * when the main file is corrupt; a video server config control keeping a large port; the UI
 * watchdog; and the camera settings dialog keeping values its empty lists can't show. Tests that
 * change static state, such as the Program config field or the client Manager, restore it in
 * finally blocks, where temp folders are also deleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.LPR;
using LPRCommon.Networking;
using LPRCommon.VideoSource.Nuuo;
using LPRServer;
using Xunit;

namespace LPRSuite.Tests
{
    /// <summary>The camera server: its channel processes, its configuration file and its watchdog.</summary>
    public class LPRServerTests
    {
        /// <summary>
        /// Makes a fresh, uniquely named temp folder holding five 320×240 JPEGs, 000.jpg to
        /// 004.jpg, each filled with one colour, for a file video source to play back.
        /// </summary>
        private static string FramesFolder(Color colour)
        {
            string folder = Path.Combine(Path.GetTempPath(), "lprserver" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            for (int i = 0; i < 5; i++)
                using (Bitmap b = new Bitmap(320, 240))
                {
                    using (Graphics g = Graphics.FromImage(b))
                        g.Clear(colour);
                    b.Save(Path.Combine(folder, i.ToString("D3") + ".jpg"), ImageFormat.Jpeg);
                }
            return folder;
        }

        [Fact]
        public void EachChannelRunsItsOwnClientProcessThatSendsFramesIsRestartedWhenKilledAndStopsOnShutdown()
        {
            string red = FramesFolder(Color.Red), blue = FramesFolder(Color.Blue);
            MultiChannelServer server = new MultiChannelServer(0);
            List<Process> started = new List<Process>();
            try
            {
                // The per-channel client program must exist before any channel can start; its path
                // is the failure message.
                Assert.True(File.Exists(server.ClientExecutable), server.ClientExecutable);
                server.StartListening();
                // The server is built with 0, and the non-zero ListenPort shows a real port was
                // bound once listening began.
                Assert.NotEqual(0, server.ListenPort);
                int id1 = server.GenerateUniqueChannelID(), id2 = server.GenerateUniqueChannelID();
                // Channel IDs start at 1 and go up by one per call.
                Assert.Equal(new[] { 1, 2 }, new[] { id1, id2 });
                DataServerConnectionConfig ds = new DataServerConnectionConfig { Server = "127.0.0.1", Port = 1 };
                foreach (int id in new[] { id1, id2 })
                {
                    // As LPRControl hands a camera over: an empty detection region becomes the whole frame.
                    CameraConfig cam = new CameraConfig { CameraName = "Camera" + id, VideoSource = "file", VideoPlaybackFile = id == id1 ? red : blue };
                    // Corners are fractions of the frame, so (0,0) to (1,1) covers the whole
                    // image.
                    cam.LPRConfig.DetectionPolygon.AddRange(new[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1), new PointF(0, 1) });
                    server.CreateNewChannel(id, cam, ds);
                }
                // Each channel's frames are told apart by colour: a client bound to the wrong channel shows up.
                Color[] last = new Color[3];
                // Indexed by channel ID, so slot 0 is unused and the arrays are sized for IDs 1
                // and 2.
                AutoResetEvent[] frame = { null, new AutoResetEvent(false), new AutoResetEvent(false) };
                foreach (int id in new[] { id1, id2 })
                {
                    int n = id;
                    server.GetClientConnection(n).NewFrameEvent += (bmp, levels, motion, trigger) =>
                    {
                        // Samples the centre pixel, away from any edge effects of compression.
                        last[n] = bmp.GetPixel(bmp.Width / 2, bmp.Height / 2);
                        frame[n].Set();
                    };
                }
                // The long waits leave time for each client process to start and send its first
                // frame.
                Assert.True(frame[id1].WaitOne(30000), "no frame from channel 1");
                Assert.True(frame[id2].WaitOne(30000), "no frame from channel 2");
                // Thresholds, not exact values, because JPEG compression shifts pure red and blue
                // slightly.
                Assert.True(last[id1].R > 200 && last[id1].B < 60, last[id1].ToString());
                Assert.True(last[id2].B > 200 && last[id2].R < 60, last[id2].ToString());
                LPRNetworkClientConnection c1 = server.GetClientConnection(id1);
                Process first = c1.ProcessInfo, other = server.GetClientConnection(id2).ProcessInfo;
                started.Add(first);
                started.Add(other);

                // Killing the process should make the server start a new one and replace
                // ProcessInfo; the loop polls every 100 ms for up to 30 s for that swap.
                first.Kill();
                Stopwatch wait = Stopwatch.StartNew();
                while (c1.ProcessInfo == first && wait.ElapsedMilliseconds < 30000)
                    Thread.Sleep(100);
                Process second = c1.ProcessInfo;
                Assert.NotSame(first, second);
                started.Add(second);
                // Clears any signal left by the old process, so the wait below needs a frame from
                // the new one.
                frame[id1].Reset();
                Assert.True(frame[id1].WaitOne(30000), "no frame from the restarted channel 1");
                // The other channel keeps its original process.
                Assert.Same(other, server.GetClientConnection(id2).ProcessInfo);

                server.Shutdown();
                Assert.True(second.WaitForExit(10000), "channel 1 did not stop");
                Assert.True(other.WaitForExit(10000), "channel 2 did not stop");
                // Ended by the Shutdown packet, not killed after the grace time.
                Assert.Equal(0, second.ExitCode);
                Assert.Equal(0, other.ExitCode);
            }
            finally
            {
                // Called again here so a failure part-way still stops the server; the test relies
                // on a second Shutdown being harmless.
                server.Shutdown();
                foreach (Process p in started)
                    try { if (!p.HasExited) p.Kill(); } catch (Exception) { }
                Directory.Delete(red, true);
                Directory.Delete(blue, true);
            }
        }

        [Fact]
        public void AChannelClientWhoseServerHasGoneStops()
        {
            // A server that crashed (or was killed by its watchdog) leaves no client behind to run on its own.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // The client side keeps its processor in the static Program.Manager; one is set up
            // here, then shut down and cleared in finally.
            LPRSingleChannelClient.Program.Manager = new ImageAquisitionAndProcessorClass(null, null);
            try
            {
                LPRSingleChannelClient.LPRRemoteClient client = new LPRSingleChannelClient.LPRRemoteClient("127.0.0.1", (ushort)((IPEndPoint)server.LocalEndpoint).Port, 1);
                ManualResetEvent exited = new ManualResetEvent(false);
                client.RemoteClientThreadExit += () => exited.Set();
                Assert.True(client.ConnectToServer());
                // Accepting and at once closing stands for the server going away; the client must
                // notice and raise RemoteClientThreadExit within 15 s.
                server.AcceptTcpClient().Close();
                Assert.True(exited.WaitOne(15000), "the client went on without its server");
            }
            finally
            {
                LPRSingleChannelClient.Program.Manager.Shutdown();
                LPRSingleChannelClient.Program.Manager = null;
                server.Stop();
            }
        }

        [Fact]
        public void SavingKeepsThePreviousFileAsBackupAndACorruptConfigLoadsFromIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lprconfig" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "SystemConfig.xml");
            // The config is a private static field, reached by reflection so the test can set it
            // and put the old value back.
            FieldInfo config = typeof(Program).GetField("config", BindingFlags.NonPublic | BindingFlags.Static);
            object before = config.GetValue(null);
            try
            {
                SystemConfig saved = new SystemConfig();
                saved.Cameras.Add(new CameraConfig { CameraName = "Gate" });
                config.SetValue(null, saved);
                // Saving twice: only the second save has a previous file to keep as the .bak.
                Program.SaveConfig(file);
                Program.SaveConfig(file);
                Assert.True(File.Exists(file + ".bak"));
                // Truncated XML that can't be loaded, replacing the main file.
                File.WriteAllText(file, "<SystemConfig><Cameras>broken");
                // An empty config here means the single Gate camera can only come from the backup.
                config.SetValue(null, new SystemConfig());
                Program.LoadConfig(file);
                Assert.Single(Program.Config.Cameras);
                Assert.Equal("Gate", Program.Config.Cameras[0].CameraName);
            }
            finally
            {
                // Restores the config the process had before the test.
                config.SetValue(null, before);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ANuuoLiveViewPortAbove32767IsKeptWhenTheSettingsAreApplied()
        {
            NuuoVideoServerConfigControl control = new NuuoVideoServerConfigControl();
            // 40000 is above 32767, the largest signed 16-bit value; SetConfig takes it in and
            // UpdateConfig writes it into a fresh config, where it must arrive unchanged.
            control.SetConfig(new NuuoServerConfig { LiveViewPort = 40000 });
            NuuoServerConfig applied = new NuuoServerConfig();
            control.UpdateConfig(applied);
            Assert.Equal(40000, applied.LiveViewPort);
        }

        [Fact]
        public void TheWatchdogReportsAHungUserInterfaceButNotAResponsiveOne()
        {
            Form form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            // The form runs its own message loop on a separate STA thread, as Windows Forms needs,
            // leaving the test thread free to watch it.
            Thread ui = new Thread(() =>
            {
                form = new Form { ShowInTaskbar = false };
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(10000));
            // The short wait and check interval let a UI blocked for 4.5 s be reported within the
            // 4 s wait below, while 3 s of normal running is not.
            LPRServerWatchdogClass watchdog = new LPRServerWatchdogClass { WatchedForm = form, FailureWaitTime = 2, CheckInterval = 200 };
            ManualResetEvent hung = new ManualResetEvent(false);
            watchdog.UIHung += (s, e) => { e.Handled = true; hung.Set(); };
            try
            {
                watchdog.StartWatching();
                Assert.False(hung.WaitOne(3000), "a responsive UI was reported hung");
                // Queues a 4.5 s sleep onto the form's thread, blocking its message loop for
                // longer than the watchdog's wait.
                form.BeginInvoke(new MethodInvoker(() => Thread.Sleep(4500)));
                Assert.True(hung.WaitOne(4000), "a hung UI was not reported");
            }
            finally
            {
                watchdog.StopWatching();
                // Close must run on the form's own thread, so it is queued there; closing the form
                // ends Application.Run and lets the thread finish.
                form.BeginInvoke(new MethodInvoker(form.Close));
                ui.Join(10000);
            }
        }

        [Fact]
        public void ApplyingACamerasSettingsKeepsItsLocalSourceAndRecordingCodec()
        {
            // The dialog's device and codec lists are not filled, so nothing is chosen in them.
            CameraConfig cam = new CameraConfig { CameraName = "Gate", VideoSource = "local", LocalSource = "USB Camera", RecordVideoCodec = "MJPG" };
            using (LPRControl control = new LPRControl(null, cam, new DataServerConnectionConfig()))
            using (LPRControlConfig dialog = new LPRControlConfig(control, cam))
            {
                // ApplySettings is private, so it is invoked by reflection.
                typeof(LPRControlConfig).GetMethod("ApplySettings", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, null);
                // Both values must survive although the empty lists have no selection to copy
                // from.
                Assert.Equal("USB Camera", cam.LocalSource);
                Assert.Equal("MJPG", cam.RecordVideoCodec);
            }
        }
    }
}
