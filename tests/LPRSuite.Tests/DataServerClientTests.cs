/*
 * Drives the data server client's own forms in-process against the shared running data server,
 * checking both what the windows show and what the server then stores. Most tests build a Client,
 * which puts a test config and config path into Program's static fields by reflection, shows the
 * main form and starts a UI timer that answers modal windows. A test queues its answers with On
 * before the menu click or button press that opens the windows, then asserts on private controls
 * read with Get and on Messages. Pump runs the message loop while searches, exports and queries
 * finish. Program's statics are shared by all tests and are reset on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using DataServerClient;
using LPRCommon;
using LPRCommon.Accounts.UI;
using LPRCommon.Alerts;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Licensing;
using LPRCommon.Networking;
using LPRCommon.Reporting.Forms;
using LPRCommon.UI;
using LPRCommon.UI.ClientForms;
using Xunit;
using Program = DataServerClient.Program;

namespace LPRSuite.Tests
{
    /// <summary>
    /// DataServerClient (004) and its report forms (003): the operator's jobs, done through the client's own forms against
    /// the data server the fixture starts. A user (a timer on the test's thread) answers the modal windows the client opens.
    /// </summary>
    public class DataServerClientTests : IClassFixture<DataServerTests.RunningServer>
    {
        /// <summary>
        /// The fixture is shared by every test in the class and its server stays up between them,
        /// so users, detections and rules added by one test stay visible to later ones; tests
        /// therefore use unique names or filter by plate, camera or rule name.
        /// </summary>
        private readonly DataServerTests.RunningServer ds;

        public DataServerClientTests(DataServerTests.RunningServer server)
        {
            ds = server;
            // Every test fails here at once if the fixture's server is not running, rather than
            // timing out on a connect.
            Assert.True(ds.Started, "the data server did not start");
        }

        /// <summary>A free port below 32768: the client keeps the remote control port in a short (its login form allows up to 32767).</summary>
        internal static int FreeShortPort()
        {
            // Random.Next's upper bound is exclusive, so 32767 is the highest port tried and it
            // fits in a short.
            Random random = new Random();
            for (int i = 0; ; i++)
            {
                // When binding fails, the exception filter swallows it for i from 0 to 199; the
                // 201st failure (i == 200) fails the filter and the SocketException reaches the
                // caller.
                TcpListener l = new TcpListener(IPAddress.Any, random.Next(20000, 32768));
                try
                {
                    l.Start();
                    int port = ((IPEndPoint)l.LocalEndpoint).Port;
                    // The listener is stopped before returning so the caller can bind the same
                    // port itself.
                    l.Stop();
                    return port;
                }
                catch (SocketException) when (i < 200)
                {
                }
            }
        }

        private static T Get<T>(object o, string field)
        {
            // GetField on a derived type does not return a base class's private fields, so each
            // type up the chain is searched with DeclaredOnly, starting at the runtime type. The
            // first, most derived match wins when a name is declared twice.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            // Reached only when no type in the chain declares the name; the message names the
            // runtime type.
            throw new MissingFieldException(o.GetType().Name, field);
        }

        private static object Call(object o, string method, params object[] args)
        {
            try
            {
                // Only the runtime type's instance methods are searched, by name alone, so the
                // name must not be overloaded.
                return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the called method throws; unwrapping it lets the test see
                // the client's own exception type and message.
                throw e.InnerException;
            }
        }

        /// <summary>Runs the UI thread's messages until done holds (or the time is up); returns done().</summary>
        private static bool Pump(Func<bool> done, int milliseconds = 30000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // done is checked before every wait and once more after the loop, so a condition that
            // becomes true on the last pass is still reported true.
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                // DoEvents also runs the user timer's ticks and the callbacks it queues with
                // BeginInvoke, so modal windows opened meanwhile are answered while the loop
                // waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        private static void SetConfig(ClientConfig config)
        {
            // Writes Program's private static config field directly, so Program.Config returns
            // this object without any file being read; passing null clears it.
            typeof(Program).GetField("config", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, config);
        }

        /// <summary>
        /// A one-profile config whose profile name is the only value the config file test reads
        /// back.
        /// </summary>
        private static ClientConfig Config(string profile)
        {
            ClientConfig config = new ClientConfig();
            config.DataServers.Add(new DataServerConnectionConfig { ProfileName = profile, Server = "127.0.0.1", Username = "admin" });
            return config;
        }

        /// <summary>
        /// Without a frame, the detection is recorded with DetectionFrameJPG left null.
        /// </summary>
        private static DetectionResult Detection(string plate, string camera, DateTime time, byte[] frame = null)
        {
            return new DetectionResult { NumberPlate = plate, CameraName = camera, LPRServerName = "LPR1", CountryCode = "ZA", DetectionTime = time, DetectionFrameJPG = frame };
        }

        /// <summary>
        /// The client as Program.Main sets it up (a config, the main form shown), for the test's data server, with a user
        /// who answers its modal windows: each window of a type given to On is handled by the answer given for it (once, in
        /// order); a message box is read into Messages and closed; any other window is noted in Messages and cancelled.
        /// </summary>
        private sealed class Client : IDisposable
        {
            /// <summary>
            /// The client's main form, shown by the constructor and closed by Dispose.
            /// </summary>
            public readonly ApplicationForm Main;
            public readonly DataServerConnectionConfig Profile;
            /// <summary>
            /// Holds every message box text, unanswered window title, timeout note and exception
            /// from an answer, so an empty list shows that no error window appeared.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// A WinForms timer ticks on the thread that created it, here the test's thread, while
            /// that thread runs a message loop: inside a window's ShowDialog or inside Pump.
            /// </summary>
            private readonly System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 50 };
            /// <summary>
            /// Kept in queue order. Answer uses and removes the first entry whose type fits, so two
            /// answers for NotificationSetup handle the first and second such window in turn, and
            /// an answer for Form takes whatever modal window comes next.
            /// </summary>
            private readonly List<KeyValuePair<Type, Action<Form>>> answers = new List<KeyValuePair<Type, Action<Form>>>();
            /// <summary>
            /// The time each modal window was first seen, so a window is answered once and not
            /// again on each tick. DateTime.MaxValue marks a window already cancelled for running
            /// too long, since Now minus MaxValue is never over 60 seconds.
            /// </summary>
            private readonly Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();
            /// <summary>
            /// A unique temporary file per client, so config saves made by the client go there and
            /// not to a real config; Dispose deletes it and its .bak.
            /// </summary>
            private readonly string configFile = Path.Combine(Path.GetTempPath(), "lprtest_client_" + Guid.NewGuid().ToString("N") + ".ecfg");

            public Client(DataServerTests.RunningServer ds, string username, string password, bool withProfile = true)
            {
                // Ports come from the fixture server's own configuration; the remote manager port
                // is cast to short because that is how the profile stores it.
                Profile = new DataServerConnectionConfig
                {
                    ProfileName = "Test profile", Server = "127.0.0.1", Port = ds.Server.Configuration.ListenPort, NotificationPort = ds.Server.Configuration.PopupListenPort,
                    RemoteManagerPort = (short)ds.Server.Configuration.RemoteManagerPort, Username = username, Password = password
                };
                ClientConfig config = new ClientConfig();
                // Without the profile the config has no data servers, which is the state where the
                // login form must create one.
                if (withProfile)
                    config.DataServers.Add(Profile);
                SetConfig(config);
                typeof(Program).GetField("ConfigFile", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, configFile);
                user.Tick += Answer;
                // The timer starts before the main form is shown, so a modal window opened while
                // showing it is answered too.
                user.Start();
                Main = new ApplicationForm();
                Program.MainForm = Main;
                Main.Show();
            }

            /// <summary>Logs in with the current profile as the main form does at start (automatic login).</summary>
            public bool Connect()
            {
                // The result is read from the form's IsConnected once the call returns, not from
                // the call's return value.
                Call(Main, "ConnectToServer", "");
                return Main.IsConnected;
            }

            public void On<T>(Action<T> answer) where T : Form
            {
                // The typed answer is wrapped in an Action<Form> with a cast; the type check is
                // done earlier in Answer with IsInstanceOfType, so the cast holds.
                answers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => answer((T)f)));
            }

            /// <summary>Clicks a menu item of the main form (by its field name) as the user does.</summary>
            public void Menu(string item)
            {
                // PerformClick raises Click on this thread. When the handler opens a modal window,
                // the call returns only after that window closes, so assertions after Menu see the
                // state the window left.
                Get<ToolStripMenuItem>(Main, item).PerformClick();
            }

            private void Answer(object sender, EventArgs e)
            {
                // The open forms are copied to a list first because answering can open or close
                // forms and change Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    if (seen.TryGetValue(f, out DateTime opened))
                    {
                        // A window still open 60 seconds after it was first seen is noted and
                        // cancelled, so a stuck dialog fails the test's Messages check instead of
                        // blocking it.
                        if (DateTime.Now - opened > TimeSpan.FromSeconds(60))
                        {
                            Messages.Add("left open: " + f.Text);
                            seen[f] = DateTime.MaxValue;
                            f.DialogResult = DialogResult.Cancel;
                        }
                        continue;
                    }
                    // The window is recorded before its answer is queued, so a later tick that
                    // fires before the answer runs does not answer it twice.
                    seen[f] = DateTime.Now;
                    // IsInstanceOfType lets an answer for a base type, such as Form, match any
                    // window derived from it.
                    int i = answers.FindIndex(a => a.Key.IsInstanceOfType(f));
                    Action<Form> answer = i >= 0 ? answers[i].Value : null;
                    if (i >= 0)
                        answers.RemoveAt(i);
                    // Answered from the window's own message loop, not inside the timer, so that the windows it opens are answered too.
                    f.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // With no queued answer, a message box is read from its private
                            // msgbox_text field and any other window is noted by its title. Both
                            // are cancelled so their ShowDialog returns.
                            if (answer != null)
                                answer(f);
                            else
                            {
                                Messages.Add(f.GetType().Name == "MessageBoxForm" ? Get<string>(f, "msgbox_text") : "window: " + f.Text);
                                f.DialogResult = DialogResult.Cancel;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception from an answer, such as a field that Get cannot find,
                            // is recorded and the window cancelled. The test then fails on
                            // Messages instead of waiting on an open window.
                            Messages.Add("failed in " + f.Text + ": " + ex);
                            f.DialogResult = DialogResult.Cancel;
                        }
                    }));
                }
            }

            public void Dispose()
            {
                // Closing the main form first, then disposing the timer and clearing Program's
                // user, main form and features, makes the next test's Client start from no login.
                Main.Close();
                Main.Dispose();
                user.Dispose();
                Program.MainForm = null;
                Program.CurrentUser = null;
                Program.DataServerFeatures = null;
                // File.Delete does not throw for a missing file, so the .bak is deleted whether or
                // not a second save made one.
                foreach (string f in new[] { configFile, configFile + ".bak" })
                    File.Delete(f);
            }
        }

        private static Button Button(Control parent, string text)
        {
            // Searches depth-first: the parent's own buttons are checked first, then each child
            // control in turn. It returns the first button whose text matches exactly, or null.
            return parent.Controls.OfType<Button>().FirstOrDefault(b => b.Text == text) ??
                   parent.Controls.Cast<Control>().Select(c => Button(c, text)).FirstOrDefault(b => b != null);
        }

        /// <summary>Types the file name into Mono's save dialog (the form of a FileDialog) and clicks Save.</summary>
        private static void SaveAs(Form dialog, string file)
        {
            // The dialog form keeps its FileDialog in a private owner field, and the file name is
            // typed into that dialog's private combo box.
            FileDialog owner = Get<FileDialog>(dialog, "owner");
            Get<ComboBox>(owner, "fileNameComboBox").Text = file;
            Button(dialog, "Save").PerformClick();
        }

        private static List<string> Rows(ListView list)
        {
            // Only the first column's text of each item is returned, in display order.
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
        }

        [Fact]
        public void TheConfigIsReadFromTheEncryptedFileElseThePlainXmlElseTheBackup()
        {
            // A unique folder, so the encrypted, XML and backup files of this test never meet
            // those of another run.
            string dir = Path.Combine(Path.GetTempPath(), "lprtest_clientconfig_" + Guid.NewGuid().ToString("N"));
            string ecfg = Path.Combine(dir, "ClientConfig.ecfg"), xml = Path.Combine(dir, "ClientConfig.xml");
            // Single also proves that loading replaced the whole profile list, since it throws
            // unless there is exactly one profile.
            Func<string> loaded = () => Program.Config.DataServers.Single().ProfileName;
            Directory.CreateDirectory(dir);
            try
            {
                SetConfig(Config("First"));
                Program.SaveConfig(ecfg);
                Assert.False(File.Exists(ecfg + ".bak"));
                // Read as UTF-16, the saved file does not contain the profile name, so it is not
                // the plain XML form of the config.
                Assert.DoesNotContain("First", File.ReadAllText(ecfg, Encoding.Unicode));
                SetConfig(Config("Second"));
                // The second save leaves a .bak holding the first save, "First", which the
                // damaged-file cases below fall back to.
                Program.SaveConfig(ecfg);

                // An empty config is put in place first, so the names asserted next can only come
                // from the file.
                SetConfig(new ClientConfig());
                Program.LoadConfig(ecfg);
                Assert.Equal("Second", loaded());
                // The encrypted file no longer reads, so loading falls back to its .bak and gets
                // "First" back rather than "Second".
                File.WriteAllText(ecfg, "damaged", Encoding.Unicode);
                Program.LoadConfig(ecfg);
                Assert.Equal("First", loaded());

                // no encrypted file: the plain XML of the same name, and the backup when that is damaged
                File.Delete(ecfg);
                // The plain XML is written with XmlSerializer beside the encrypted path, and
                // LoadConfig is still given the .ecfg name.
                using (StreamWriter w = new StreamWriter(xml))
                    new XmlSerializer(typeof(ClientConfig)).Serialize(w, Config("Plain"));
                Program.LoadConfig(ecfg);
                Assert.Equal("Plain", loaded());
                // Truncated XML fails to deserialize, so loading again falls back to the .bak of
                // the encrypted file, which still holds "First".
                File.WriteAllText(xml, "<ClientConfig><DataServers>");
                Program.LoadConfig(ecfg);
                Assert.Equal("First", loaded());

                // nothing readable: the config in hand stays
                File.Delete(xml);
                File.WriteAllText(ecfg, "damaged");
                File.WriteAllText(ecfg + ".bak", "damaged too");
                ClientConfig before = Program.Config;
                Program.LoadConfig(ecfg);
                // Assert.Same checks the reference itself: the failed load left the existing
                // object in place rather than installing a new or empty one.
                Assert.Same(before, Program.Config);
            }
            finally
            {
                // Program's static config is cleared so later tests do not start with this test's
                // profiles.
                SetConfig(null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ServerConnectWithANewProfileLogsInWhileAWrongPasswordOrAnUnlicensedServerShowsTheCodesMessage()
        {
            // Started with no profile, so the first login has to create one in the login form.
            using (Client client = new Client(ds, "admin", "admin_password", false))
            {
                // Each call queues a login answer and then clicks Server > Connect. The click
                // returns once the login window and any message box it opened have closed.
                Action<string> connect = password =>
                {
                    client.On<ServerLogin>(login =>
                    {
                        // Only on the first call does the list hold a single entry, so the "Site"
                        // profile is created once; the second and third calls see two entries and
                        // only type the password.
                        if (Get<ComboBox>(login, "cbProfiles").Items.Count == 1)
                        {
                            Get<Button>(login, "btnNew").PerformClick();
                            Get<TextBox>(login, "tbProfileName").Text = "Site";
                            Get<NumericUpDown>(login, "nudPort").Value = client.Profile.Port;
                            Get<NumericUpDown>(login, "nudRemotePort").Value = client.Profile.RemoteManagerPort;
                            Get<NumericUpDown>(login, "nudNotificationPort").Value = client.Profile.NotificationPort;
                            Get<TextBox>(login, "tbUsername").Text = "admin";
                        }
                        Get<TextBox>(login, "tbPassword").Text = password;
                        Get<Button>(login, "btnConnect").PerformClick();
                    });
                    client.Menu("connectToolStripMenuItem");
                };

                connect("wrong");
                // A wrong password produces exactly one message box, with this text, and leaves
                // the client disconnected.
                Assert.Equal(new[] { "Username/Password are incorrect." }, client.Messages);
                Assert.False(client.Main.IsConnected);
                Assert.Equal("Data Server Client - Not Connected", client.Main.Text);

                client.Messages.Clear();
                // The licence status belongs to the shared fixture, so the finally block restores
                // the full licence even when the connect throws.
                ds.Licence.CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.Unlicensed;
                try
                {
                    connect("admin_password");
                }
                finally
                {
                    ds.Licence.CurrentStatus.LicenceStatus = LicenceServerClass.LicenceEntry.LicenceStatusEnum.FullLicence;
                }
                Assert.Equal(new[] { "The Data Server is not licenced and is not accepting connections." }, client.Messages);
                Assert.False(client.Main.IsConnected);

                client.Messages.Clear();
                connect("admin_password");
                Assert.Empty(client.Messages);
                Assert.True(client.Main.IsConnected);
                Assert.Equal("admin", Program.CurrentUser.Username);
                // The title shows the server's site name, "Test site", not the profile name
                // "Site".
                Assert.Equal("Data Server Client - Test site", client.Main.Text);
                Assert.True(Get<Panel>(client.Main, "panelSearchCriteria").Enabled);
                Assert.Equal(new[] { "Default", "Site" }, Program.Config.DataServers.Select(p => p.ProfileName));
                // Index 1 in the profile list, "Default" then "Site", is the profile just created.
                Assert.Equal(1, Program.Config.CurrentDataserver);
            }
        }

        /// <summary>
        /// Order matters: OfferedMenus keeps this order, and the tests compare the whole sequence
        /// with Assert.Equal.
        /// </summary>
        private static readonly string[] GatedMenus =
        {
            "notificationsToolStripMenuItem", "mailTemplatesToolStripMenuItem", "contactsToolStripMenuItem", "displayPopupWindowToolStripMenuItem",
            "userManagementToolStripMenuItem", "localVehiclesOfInterestToolStripMenuItem", "remoteVehiclesOfInterestToolStripMenuItem1",
            "ignoreListToolStripMenuItem", "dataServerToolStripMenuItem", "reportsToolStripMenuItem"
        };

        private static List<string> OfferedMenus(Client client)
        {
            return GatedMenus.Where(m => Offered(Get<ToolStripItem>(client.Main, m))).ToList();
        }

        /// <summary>Whether the user can reach the menu item: it and the items it drops down from are shown.</summary>
        private static bool Offered(ToolStripItem item)
        {
            // Available is the item's own shown setting, while Visible is false whenever its
            // drop-down is closed; walking up through OwnerItem makes a hidden parent menu hide
            // the item too.
            return item.Available && (item.OwnerItem == null || Offered(item.OwnerItem));
        }

        [Fact]
        public void AUserAddedInUserManagementLogsInWithTheMenusOfItsPermissionsOnly()
        {
            // A fresh six-character suffix, so repeated runs against the shared server never add
            // the same username twice.
            string name = "op" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (Client client = new Client(ds, "admin", "admin_password"))
            {
                Assert.True(client.Connect());
                // The admin account is offered all ten gated menus.
                Assert.Equal(GatedMenus, OfferedMenus(client));

                List<string> listed = null;
                // Add opens the edit window modally; because each answer runs in its window's own
                // loop, the edit answer below runs inside this one. The list is read after the
                // save, so it shows the new user.
                client.On<UserListForm>(list =>
                {
                    Get<Button>(list, "btnAdd").PerformClick();
                    listed = Rows(Get<ListView>(list, "lvItems"));
                    list.Close();
                });
                client.On<UserDetailsEditForm>(edit =>
                {
                    Get<TextBox>(edit, "tbUsername").Text = name;
                    Get<TextBox>(edit, "tbPassword").Text = "op_password";
                    Get<TextBox>(edit, "tbFullname").Text = "Night Operator";
                    // The new user is given only these three permissions, and the assertions below
                    // check which menus and controls they unlock.
                    Get<CheckBox>(edit, "cbSearchDatabase").Checked = true;
                    Get<CheckBox>(edit, "cbGetNotificationList").Checked = true;
                    Get<CheckBox>(edit, "cbGetVOIList_L1").Checked = true;
                    Get<Button>(edit, "btnSave").PerformClick();
                });
                client.Menu("userManagementToolStripMenuItem");
                Assert.Empty(client.Messages);
                Assert.Contains(name, listed);

                // the new user logs in on the same window (Server > Connect)
                client.On<ServerLogin>(login =>
                {
                    Get<TextBox>(login, "tbUsername").Text = name;
                    Get<TextBox>(login, "tbPassword").Text = "op_password";
                    Get<Button>(login, "btnConnect").PerformClick();
                });
                client.Menu("connectToolStripMenuItem");
                Assert.Empty(client.Messages);
                Assert.Equal(name, Program.CurrentUser.Username);
                // Three of the ten gated menus remain for the new user, in GatedMenus order.
                Assert.Equal(new[] { "notificationsToolStripMenuItem", "localVehiclesOfInterestToolStripMenuItem", "remoteVehiclesOfInterestToolStripMenuItem1" }, OfferedMenus(client));
                Assert.True(Get<Panel>(client.Main, "panelSearchCriteria").Enabled);
                Assert.False(Get<CheckBox>(client.Main, "cbExcludeResidents").Enabled);
            }
        }

        [Fact]
        public void ASearchPagesAThousandResultsAtATimeAndShowsTheSelectedDetectionsFrame()
        {
            DateTime now = DateTime.Now;
            // One detection 30 minutes old with a 320x240 frame, then 1000 newer ones without
            // frames, makes 1001 results for the plate prefix "PG".
            ds.Server.RecordDetection(Detection("PG0000", "Paging lane", now.AddMinutes(-30), DataServerTests.Jpeg(320, 240)));
            for (int i = 1; i <= 1000; i++)
                ds.Server.RecordDetection(Detection("PG" + i.ToString("D4"), "Paging lane", now.AddMinutes(-10)));

            using (Client client = new Client(ds, "admin", "admin_password"))
            {
                Assert.True(client.Connect());
                DataGridView grid = Get<DataGridView>(client.Main, "gridDatabaseResults");
                Button search = Get<Button>(client.Main, "btSearch"), next = Get<Button>(client.Main, "btnNext"), previous = Get<Button>(client.Main, "btnPrev");
                Get<TextBox>(client.Main, "tbNumberPlate").Text = "PG";
                search.PerformClick();
                // The search button is enabled again once the search has finished, and the first
                // page holds 1000 of the 1001 rows, so Next is on and Prev is off.
                Assert.True(Pump(() => search.Enabled && grid.Rows.Count == 1000), "first page: " + grid.Rows.Count);
                Assert.True(next.Enabled);
                Assert.False(previous.Enabled);

                next.PerformClick();
                // The second page holds the one remaining row, the oldest detection, so Next turns
                // off and Prev turns on.
                Assert.True(Pump(() => grid.Rows.Count == 1 && previous.Enabled), "second page: " + grid.Rows.Count);
                Assert.False(next.Enabled);

                // the oldest, on the second page, has a frame: selecting it shows it at half size
                grid.ClearSelection();
                // Selecting the row makes the display control fetch that detection; the frame
                // arrives later, hence the Pump.
                grid.Rows[0].Selected = true;
                DetectionDisplayControl display = Get<DetectionDisplayControl>(client.Main, "detectionDisplayControl1");
                Assert.True(Pump(() => display.Detection?.DetectionFrame != null), "no frame shown");
                Assert.Equal("PG0000", display.Detection.NumberPlate);
                // The 320x240 frame recorded above is shown halved: 160x120.
                Assert.Equal(new Size(160, 120), display.Detection.DetectionFrame.Size);

                // CSV export: every result, into the file chosen in the save dialog
                string csv = Path.Combine(Path.GetTempPath(), "lprtest_export_" + Guid.NewGuid().ToString("N") + ".csv");
                Button export = Get<Button>(client.Main, "btnExport");
                // The answer is for Form, so it is taken by the next modal window, which is the
                // save dialog the export button opens.
                client.On<Form>(dialog => SaveAs(dialog, csv));
                export.PerformClick();
                try
                {
                    Assert.True(Pump(() => export.Enabled && File.Exists(csv)), "nothing exported");
                    string[] lines = File.ReadAllLines(csv);
                    Assert.StartsWith("Number Plate,Date,Server,Camera,", lines[0]);
                    // 1002 lines are one header plus all 1001 results, so the export covers both
                    // pages and not just the one on screen.
                    Assert.Equal(1002, lines.Length);
                    // The oldest detection comes last, in the same order as the pages.
                    Assert.StartsWith("PG0000,", lines.Last());
                }
                finally
                {
                    File.Delete(csv);
                }
                Assert.Empty(client.Messages);
            }
        }

        [Fact]
        public void AnHttpGetNotificationRuleIsAddedAndEditedInTheNotificationSetup()
        {
            // The URL carries a {NumberPlate} placeholder, and the test checks that it is stored
            // as typed.
            const string url = "http://127.0.0.1:9/open?plate={NumberPlate}";
            using (Client client = new Client(ds, "admin", "admin_password"))
            {
                Assert.True(client.Connect());
                List<string> listed = null;
                // Add opens the first NotificationSetup, whose save returns to the list. Edit on
                // the "Gate opener" row then opens the second one. Rows are read only after both
                // windows have closed.
                client.On<NotificationListDisplay>(list =>
                {
                    Get<ComboBox>(list, "cbNewNotificationType").SelectedItem = "HTTP Get Notification";
                    Get<Button>(list, "btAdd").PerformClick();
                    ListView rules = Get<ListView>(list, "lvNotificationQueue");
                    rules.Items.Cast<ListViewItem>().Single(i => i.Text.StartsWith("Gate opener")).Selected = true;
                    Get<Button>(list, "btEdit").PerformClick();
                    listed = Rows(rules);
                    list.Close();
                });
                client.On<NotificationSetup>(setup =>
                {
                    Get<TextBox>(setup, "tbNotificationName").Text = "Gate opener";
                    Get<CheckBox>(setup, "cbAutomatic").Checked = true;
                    Get<CheckBox>(setup, "cbActive").Checked = false;   // kept out of the other tests' detections
                    // This button opens the URL details window, answered below while the setup
                    // window is still open.
                    Get<Button>(setup, "btnHTTP_Add").PerformClick();
                    Get<Button>(setup, "btSave").PerformClick();
                });
                client.On<URLDetailsForm>(details =>
                {
                    Get<TextBox>(details, "tbURL").Text = url;
                    Button(details, "OK").PerformClick();
                });
                client.On<NotificationSetup>(setup =>
                {
                    Get<TextBox>(setup, "tbDescription").Text = "Opens the gate";
                    Get<Button>(setup, "btSave").PerformClick();
                });
                client.Menu("notificationsToolStripMenuItem");
                Assert.Empty(client.Messages);
                // The single row shows "(Disabled)" because the rule was saved inactive.
                Assert.Equal(new[] { "Gate opener (Disabled)" }, listed);

                // as the data server keeps it
                using (NotificationListDisplay reread = new NotificationListDisplay(client.Profile))
                {
                    NotificationConfig rule = Assert.Single(Get<List<NotificationConfig>>(reread, "AllNotifications"), n => n.NotificationName == "Gate opener");
                    Assert.Equal("Opens the gate", rule.Description);
                    // IsType checks the stored rule is the HTTP GET kind, and Single checks it
                    // holds exactly the one URL entered.
                    Assert.Equal(url, Assert.Single(Assert.IsType<HttpGetNotificationConfig>(rule).URLs).URL);
                }
            }
        }

        [Fact]
        public void AVehicleOfInterestAddedToTheLocalListIsKeptByTheServer()
        {
            using (Client client = new Client(ds, "admin", "admin_password"))
            {
                Assert.True(client.Connect());
                List<string> listed = null;
                client.On<VehiclesOfInterestDisplay>(list =>
                {
                    Get<Button>(list, "btnAdd").PerformClick();
                    listed = Rows(Get<ListView>(list, "lvItems"));
                    list.Close();
                });
                client.On<VehicleOfInterestEditForm>(edit =>
                {
                    // Typed with a space and listed as "VOI123", so the plate is stored without
                    // the space.
                    Get<TextBox>(edit, "tbNumberPlate").Text = "VOI 123";
                    Get<TextBox>(edit, "tbMake").Text = "Toyota";
                    // The level text "L1" comes back from the server as the level number 1.
                    Get<TextBox>(edit, "tbLevels").Text = "L1";
                    Get<Button>(edit, "btSave").PerformClick();
                });
                client.Menu("localVehiclesOfInterestToolStripMenuItem");
                Assert.Empty(client.Messages);
                Assert.Contains("VOI123", listed);

                // Read back from the server with the current user, so the record's creator is the
                // admin who added it.
                VehicleOfInterest kept = Assert.Single(DataServerQueryClass.RetrieveVOI(client.Profile, Program.CurrentUser, "locallist"), v => v.NumberPlate == "VOI123");
                Assert.Equal("Toyota", kept.Make);
                Assert.Equal(new[] { 1 }, kept.Levels);
                Assert.Equal("admin", kept.CapturedBy);
            }
        }

        [Fact]
        public void AVehicleOfInterestGivenAllTheLevelsOnOfferKeepsThemOnTheServer()
        {
            // The user is created directly in the database with only level-1 read and update
            // rights, so L1 is the only level the selector can offer.
            UserDetails user = new UserDetails { Username = "lv" + Guid.NewGuid().ToString("N").Substring(0, 6), Password = "lv_password" };
            user.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L1, true);
            user.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L1, true);
            Assert.True(ds.Server.Database.UpdateUser(user));
            using (Client client = new Client(ds, user.Username, "lv_password"))
            {
                Assert.True(client.Connect());
                client.On<VehiclesOfInterestDisplay>(list =>
                {
                    Get<Button>(list, "btnAdd").PerformClick();
                    list.Close();
                });
                client.On<VehicleOfInterestEditForm>(edit =>
                {
                    Get<TextBox>(edit, "tbNumberPlate").Text = "ALL 111";
                    // Opens the level selector modally; the MultipleSelectForm answer runs before
                    // Save is clicked.
                    Get<Button>(edit, "btSelectLevels").PerformClick();
                    Get<Button>(edit, "btSave").PerformClick();
                });
                // the only level offered (L1) is chosen with Select All
                client.On<MultipleSelectForm>(levels =>
                {
                    Get<Button>(levels, "btnSelectAll").PerformClick();
                    Get<Button>(levels, "btnOK").PerformClick();
                });
                client.Menu("localVehiclesOfInterestToolStripMenuItem");
                Assert.Empty(client.Messages);

                // Checked in the server's database rather than through the client.
                VehicleOfInterest kept = Assert.Single(ds.Server.Database.GetVehiclesOfInterest("locallist"), v => v.NumberPlate == "ALL111");
                Assert.Equal(new[] { 1 }, kept.Levels);
            }
        }

        [Fact]
        public void APlateAddedToTheIgnoreListIsListedAgainByTheServer()
        {
            using (Client client = new Client(ds, "admin", "admin_password"))
            {
                Assert.True(client.Connect());
                List<string> listed = null;
                client.On<VehicleIgnoreListForm>(list =>
                {
                    Get<Button>(list, "btnAdd").PerformClick();
                    // The list refreshes after the add, so the answer waits until the new plate
                    // appears before reading the rows.
                    Pump(() => Rows(Get<ListView>(list, "lvItems")).Contains("IGN123"));
                    listed = Rows(Get<ListView>(list, "lvItems"));
                    list.Close();
                });
                // The plate prompt is a plain form, so the answer for Form catches it and takes
                // its text boxes in control order: plate, then reason.
                client.On<Form>(ask =>
                {
                    TextBox[] fields = ask.Controls.OfType<TextBox>().ToArray();
                    fields[0].Text = "ign 123";
                    fields[1].Text = "Fleet vehicle";
                    Button(ask, "OK").PerformClick();
                });
                client.Menu("ignoreListToolStripMenuItem");
                Assert.Empty(client.Messages);
                // Typed as "ign 123", the plate is listed in capitals without the space, and it is
                // the only entry.
                Assert.Equal(new[] { "IGN123" }, listed);
            }
        }

        [Fact]
        public void TheCameraStatusReportShowsEachCamerasLastDetection()
        {
            // The recorded detection has a frame, so the report's picture for the camera is not
            // null.
            DetectionResult last = Detection("RP0001", "Report lane", DateTime.Now, DataServerTests.Jpeg(320, 240));
            ds.Server.RecordDetection(last);
            using (Client client = new Client(ds, "admin", "admin_password"))
            {
                Assert.True(client.Connect());
                List<CameraStatusClass> shown = null;
                string definition = null;
                client.On<CameraStatusReportForm>(report =>
                {
                    Button query = Get<Button>(report, "btnQuery");
                    query.PerformClick();
                    // The query button is enabled again once the query has finished, so the bound
                    // data is read only after that.
                    Pump(() => query.Enabled);
                    shown = Get<BindingSource>(report, "CameraStatusClassBindingSource").DataSource as List<CameraStatusClass>;
                    // The report definition is an embedded resource; only its name is taken here
                    // and checked below.
                    definition = Get<Microsoft.Reporting.WinForms.ReportViewer>(report, "reportViewer1").LocalReport.ReportEmbeddedResource;
                    report.Close();
                });
                client.Menu("cameraStatusToolStripMenuItem");
                Assert.Empty(client.Messages);
                CameraStatusClass camera = Assert.Single(shown, c => c.CameraName == "Report lane");
                // The report's row for the camera points at the detection just recorded, whose
                // database ID was set when it was recorded.
                Assert.Equal(last.DatabaseID, camera.DetectionID);
                Assert.NotNull(camera.DetectionJpg);
                // The resource name the report viewer uses must exist in the report forms'
                // assembly, or the report would have no layout to show.
                Assert.NotNull(typeof(CameraStatusReportForm).Assembly.GetManifestResourceStream(definition));
            }
        }
    }
}
