/*
 * Runs the main window of the data server client. It logs a user in over HTTP, and every later
 * request is a blocking multipart POST to a /client/ path on the current profile's host, with the
 * user's name and password in each form. ConnectToServer performs the set-up steps in a fixed
 * order. A request that fails calls DisconnectFromServer, which undoes that set-up. Searches,
 * frame downloads and verifications run on TrackedThread workers and return to the UI thread
 * through BeginInvoke, while a housekeeping timer reopens the remote control socket after it is
 * lost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Reflection;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.Structure;
using CsvHelper;

using LPRCommon;
using LPRCommon.Config;
using LPRCommon.Alerts;
using LPRCommon.Alerts.Email;
using LPRCommon.Alerts.PhpBB;
using LPRCommon.UI;
using LPRCommon.UI.Contacts;
using LPRCommon.UI.ClientForms;
using LPRCommon.Database;
using LPRCommon.Communication;
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.DataServer.UI;
using LPRCommon.Accounts.UI;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Reporting.Forms;

namespace DataServerClient
{
    public class ApplicationForm : Form
    {
        /// <summary>
        /// Suggestions loaded from /client/getautocomplete after login; created empty in the
        /// constructor so the field has a value before any connection exists.
        /// </summary>
        public DBAutocompleteSuggestions AutocompleteSuggestions;

        /// <summary>
        /// Set true by a successful user-details login in ConnectToServer and cleared by
        /// InternalDisconnectFromServer; the search worker reads it to decide whether the criteria
        /// panel may be unlocked again.
        /// </summary>
        public bool IsConnected { get; set; }
        /// <summary>
        /// Search options sent by the server; this form reads its camera list for the camera
        /// picker. It stays null until PopulateSearchCriteria gets an OK reply.
        /// </summary>
        protected DBSearchParameters CurrentSearchParameters;
        protected DBSearchResults CurrentSearchResults;
        /// <summary>
        /// A clone of the chosen profile, not the entry in Program.Config, so a password typed at
        /// login replaces the stored one for this session only. Every request URL and the remote
        /// control login take their host, ports and credentials from here.
        /// </summary>
        protected DataServerConnectionConfig CurrentDataServerConf;
        /// <summary>
        /// Lower-cased text of the colour combo, "[all]" when no colour is chosen; copied into each
        /// query by Search and refreshed by cbVehicleColor_SelectedIndexChanged.
        /// </summary>
        protected string ColorSearch
        {
            get;set;
        }
        /// <summary>
        /// Lower-cased text of the make combo, "[all]" when no make is chosen; copied into each
        /// query by Search and refreshed by cbVehicleMake_SelectedIndexChanged.
        /// </summary>
        protected string MakeSearch
        {
            get; set;
        }

        /// <summary>
        /// The row whose frames are shown or being downloaded. It is volatile because the image
        /// loader thread compares its own row with this field to find out whether the user has
        /// moved to another row.
        /// </summary>
        protected volatile DetectionDataGridViewRow PreviousRow;
        /// <summary>
        /// Popup alert window; created only when the alert client connects, and closed and cleared
        /// on disconnect and when the form closes.
        /// </summary>
        protected PopupNotificationForm NotificationForm;
        /// <summary>
        /// Client for alerts pushed by the server; opened only for users with the ReceiveAlerts
        /// permission.
        /// </summary>
        protected PopupNotificationClient NotificationClient;

        /// <summary>
        /// The open monitor window, or null; its FormClosed handler resets it, so a later Monitor
        /// click builds a fresh window.
        /// </summary>
        protected DataServerMonitorForm DSMonitorForm;

        /// <summary>
        /// Socket link to the data server's remote manager port, used for monitoring, reports,
        /// server configuration and startup information. It is null when not connected, after a
        /// failed connect, or after a too-old server was found by CheckVersions.
        /// </summary>
        protected DataServerRemoteControlClientClass DataServerControlConnection;
        /// <summary>
        /// Startup data pushed by the server, including the forum list; null until the first
        /// ClientConfigurationInformation event arrives.
        /// </summary>
        protected ClientStartupInformationClass ClientStartupInformation;

        /// <summary>
        /// Time of the last remote control connect attempt. DateTime.MinValue means no attempt is
        /// recorded, so the housekeeping timer retries on its next tick once the status is
        /// connectionlost.
        /// </summary>
        protected DateTime DataServerRemoteControlLastConnectTime;
        /// <summary>
        /// Last known remote control status. Only connectionlost makes the housekeeping timer try
        /// to reconnect; disconnected and not_available do not.
        /// </summary>
        protected DataServerRemoteControlClientClass.ConnectionStatusEnum DataServerConnectionStatus;

        /// <summary>
        /// Zero-based page of search results, each page 1000 rows; page n makes the query skip
        /// n*1000 rows.
        /// </summary>
        protected int ResultsPageNumber;

        /// <summary>
        /// Placeholder put into all three frame slots of a newly selected row while its frames
        /// download.
        /// </summary>
        protected Emgu.CV.Image<Emgu.CV.Structure.Bgr,byte> LoadingImage = null;

        /// <summary>
        /// Open forum windows keyed by forum GUID, so a forum has one window at a time;
        /// ForumWindow_FormClosing removes the entry when a window closes.
        /// </summary>
        protected List<KeyValuePair<Guid, LPRCommon.UI.ClientForms.ForumForm>> ForumWindows = new List<KeyValuePair<Guid, ForumForm>>();

        /// <summary>
        /// Builds the window, makes sure Program.Config holds at least one profile, and connects
        /// right away for profiles marked for automatic login, before the window is first shown.
        /// </summary>
        public ApplicationForm()
        {
            IsConnected = false;
            LoadingImage = null;
            PreviousRow = null;
            DataServerRemoteControlLastConnectTime = DateTime.MinValue;
            DataServerConnectionStatus = default(LPRCommon.DataServer.RemoteCommunication.DataServerRemoteControlClientClass.ConnectionStatusEnum);

            AutocompleteSuggestions = new DBAutocompleteSuggestions();
            InitializeComponent();
            // The search criteria stay locked until a login has loaded the autocomplete data;
            // PopulateAutocompleteSuggestions unlocks them.
            panelSearchCriteria.Enabled = false;

            // With no saved profiles, a default profile for the local machine on port 6280 is
            // created and added to the configuration, so the login dialog has an entry to offer.
            if (Program.Config.DataServers.Count == 0)
            {
                CurrentDataServerConf = new DataServerConnectionConfig();
                CurrentDataServerConf.ProfileName = "Default";
                CurrentDataServerConf.Username = "admin";
                CurrentDataServerConf.Password = "admin_password";
                CurrentDataServerConf.Server = "127.0.0.1";
                CurrentDataServerConf.Port = 6280;
                Program.Config.DataServers.Add(CurrentDataServerConf);
            }
            else
            {
                // Precondition: Program.Config.CurrentDataserver must index an existing profile,
                // or this line throws and the window is not built.
                CurrentDataServerConf = Program.Config.DataServers[Program.Config.CurrentDataserver];
            }

            detectionDisplayControl1.DataServerConnection = null;
            this.Text = "Data Server Client - Not Connected";

            tbCameras.Text = "[All Cameras]";
            gridDatabaseResults.Columns[0].DefaultCellStyle.Format = "dd-MM-yyyy HH:mm";

            ResultsPageNumber = 0;

            // The counter tracks each profile's index because CurrentDataserver is an index. Each
            // profile with AutomaticaLogin set becomes current in turn and is connected with its
            // stored password, so when several profiles have it set the last of them stays
            // current.
            int count = 0;
            foreach ( DataServerConnectionConfig dconfig in Program.Config.DataServers)
            {
                if (dconfig.AutomaticaLogin)
                {
                    Program.Config.CurrentDataserver = count;
                    this.ConnectToServer("");
                }
                count++;
            }

            // No monitor window exists yet; monitorToolStripMenuItem_Click creates it on demand.
            DSMonitorForm = null;

            // Same values the lower-cased "[ALL]" combo entries produce, so a query built before
            // either combo changes still means "any colour" and "any make".
            ColorSearch = "[all]";
            MakeSearch = "[all]";

            this.configureToolStripMenuItem.Visible = false;
        }

        /// <summary>
        /// Returns the forums from the last startup information, or a new empty list before any has
        /// arrived, so callers can iterate the result before the server has sent its startup data.
        /// </summary>
        public List<LPRCommon.Config.PhpBBForumClass> GetForums()
        {
            if (ClientStartupInformation == null)
            {
                return new List<LPRCommon.Config.PhpBBForumClass>();
            }
            return ClientStartupInformation.Forums;
        }

        /// <summary>
        /// Downloads one frame of a detection and stores it in the matching slot of ddr. It runs on
        /// the image loader thread and blocks that thread until the reply arrives.
        /// </summary>
        private void PopulateDetectionFrame(DetectionResult ddr, DetectionDatabase.DetectionFrameEnum frame)
        {
            // The user may have logged out while the loader thread was starting, so a missing user
            // ends the download quietly instead of sending empty credentials.
            if (Program.CurrentUser == null)
            {
                return;
            }
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            formData.Add(new StringContent(ddr.DatabaseID.ToString()), "DetectionID");
            // The detection frame is requested at half size and its neighbours at quarter size,
            // all at quality 50. Each case also names the frame type the server should return.
            switch (frame)
            {
                case DetectionDatabase.DetectionFrameEnum.DetectionFrame:
                    formData.Add(new StringContent("half"), "framesize");
                    formData.Add(new StringContent("50"), "quality");
                    formData.Add(new StringContent("frame"), "frametype");
                    break;
                case DetectionDatabase.DetectionFrameEnum.NextFrame:
                    formData.Add(new StringContent("quarter"), "framesize");
                    formData.Add(new StringContent("50"), "quality");
                    formData.Add(new StringContent("nextframe"), "frametype");
                    break;
                case DetectionDatabase.DetectionFrameEnum.PreviousFrame:
                    formData.Add(new StringContent("quarter"), "framesize");
                    formData.Add(new StringContent("50"), "quality");
                    formData.Add(new StringContent("previousframe"), "frametype");
                    break;
            }
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getframe";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                // Turning off Expect: 100-continue makes the client send the form body at once
                // instead of waiting for the server's interim reply first.
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                // Wait blocks the loader thread. A failed send surfaces here as an exception and
                // takes the catch path below.
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                HttpResponseMessage ip = ipResult.Result;
                // Any status other than OK leaves the slot as it was, so a placeholder or an
                // earlier frame stays in place.
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Task<Stream> postData2 = ip.Content.ReadAsStreamAsync();
                    postData2.Wait();
                    Stream inputstream = postData2.Result;
                    // The reply body must decode as an image; Image.FromStream throws on anything
                    // else, which lands in the catch and ends the session.
                    Bitmap resultImg = (Bitmap)System.Drawing.Image.FromStream(inputstream);
                    Emgu.CV.Image<Bgr, byte> emgufinalImage = null;
                    if (resultImg != null)
                    {
                        // Converted to an Emgu image because the detection's frame slots hold that
                        // type.
                        emgufinalImage = new Emgu.CV.Image<Bgr, byte>(resultImg);
                    }
                    // Stores the image in the slot for the requested frame, so the three calls
                    // from LoadDectectionResultImages fill three different slots.
                    switch (frame)
                    {
                        case DetectionDatabase.DetectionFrameEnum.DetectionFrame:
                            ddr.DetectionFrame = emgufinalImage;
                            break;
                        case DetectionDatabase.DetectionFrameEnum.PreviousFrame:
                            ddr.PreviousFrame = emgufinalImage;
                            break;
                        case DetectionDatabase.DetectionFrameEnum.NextFrame:
                            ddr.NextFrame = emgufinalImage;
                            break;
                    }
                }
            }
            catch (Exception ipe)
            {
                // A failure on any frame ends the whole session through DisconnectFromServer, not
                // just this image; the teardown is queued on the UI thread because this runs on a
                // worker.
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, ipe.Message, ipe);
                DisconnectFromServer();
            }
        }

        /// <summary>
        /// Fetches the VOI list named "locallist" as XML. It returns the list, or null after a
        /// failure, and a failure also disconnects.
        /// </summary>
        private List<VehicleOfInterest> PopulateVehiclesOfInterestList()
        {
            List<VehicleOfInterest> vois = new List<VehicleOfInterest>();

            MultipartFormDataContent formData = new MultipartFormDataContent();

            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            // The list name is fixed here, so this method reads only the "locallist" list.
            formData.Add(new StringContent("locallist"), "ListName");
            string urlstring = "http://" + this.CurrentDataServerConf.Server;
            if (this.CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + this.CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getvoilist";

            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait(); HttpResponseMessage ip = ipResult.Result;
                string res = ip.Content.ToString(); 
                Task<Stream> postData2 = ip.Content.ReadAsStreamAsync();
                postData2.Wait();
                Stream inputstream = postData2.Result;
                // The status code is not checked here: a body that is not a serialized list makes
                // Deserialize throw, which leads to the null result and the disconnect below.
                XmlReader xmlreader = new XmlTextReader(inputstream);
                XmlSerializer xmlser = new XmlSerializer(vois.GetType());
                vois =
                    (List<VehicleOfInterest>)xmlser.Deserialize(xmlreader);
                xmlreader.Close();
            }
            catch (Exception fe)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                vois = null;
                DisconnectFromServer();
            }

            return vois;
        }

        /// <summary>
        /// Ends the session from any thread. Off the UI thread the teardown is queued with
        /// BeginInvoke and runs later, so the caller carries on before the state is cleared; on the
        /// UI thread it runs at once.
        /// </summary>
        private void DisconnectFromServer()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => {
                    this.InternalDisconnectFromServer();
                }));
            }
            else
            {
                this.InternalDisconnectFromServer();
            }
        }

        /// <summary>
        /// Resets everything a login set up: the remote control link, branding, current user, shown
        /// results, permission menus, the alert client and the popup and monitor windows. It
        /// touches controls, so it must run on the UI thread.
        /// </summary>
        private void InternalDisconnectFromServer()
        {
            if (DataServerControlConnection != null)
            {
                // The handlers are detached before Disconnect, so status or detection events
                // raised while the link closes do not call back into a form that is being reset.
                DataServerControlConnection.NewDetection -= DataServerControlConnection_NewDetection;
                DataServerControlConnection.NewLogMessage -= DataServerControlConnection_NewLogMessage;
                DataServerControlConnection.ConnectionStatusEvent -= DataServerControlConnection_ConnectionStatus;
                DataServerControlConnection.DataServerConfiguration -= DataServerControlConnection_DataServerConfiguration;
                DataServerControlConnection.Disconnect();
                DataServerControlConnection = null;
                // Clearing the attempt time and setting the status to disconnected keeps the
                // housekeeping timer from reconnecting, because it acts only on connectionlost.
                DataServerRemoteControlLastConnectTime = DateTime.MinValue;
                DataServerConnectionStatus = LPRCommon.DataServer.RemoteCommunication.DataServerRemoteControlClientClass.ConnectionStatusEnum.disconnected;
            }

            lblServerName.Text = "Not Connected";
            // Back to the default logo, dropping any custom logo that the last server supplied.
            ApplicationConfig.GlobalApplicationConfig.ApplicationBranding = ApplicationConfig.ApplicationBrandingEnum.Default;
            detectionDisplayControl1.SetLogo(ApplicationConfig.GlobalApplicationConfig.GetLogo());

            // With no user, later background work such as a pending frame download sees the
            // session as gone and stops early.
            Program.CurrentUser = null;
            this.IsConnected = false;
            this.panelSearchCriteria.Enabled = false;

            // Old results are removed so nothing from the previous server stays visible or
            // selectable.
            gridDatabaseResults.Rows.Clear();
            alertsToolStripMenuItem.Visible = false;
            mailTemplatesToolStripMenuItem.Visible = false;
            mailTemplatesToolStripMenuItem.Enabled = false;
            this.vehiclesOfInterestToolStripMenuItem1.Visible = false;
            this.remoteVehiclesOfInterestToolStripMenuItem1.Visible = false;
            this.remoteVehiclesOfInterestToolStripMenuItem1.Enabled = false;
            localVehiclesOfInterestToolStripMenuItem.Visible = false;
            localVehiclesOfInterestToolStripMenuItem.Enabled = false;
            ignoreListToolStripMenuItem.Visible = false;
            userManagementToolStripMenuItem.Visible = false;
            userManagementToolStripMenuItem.Enabled = false;
            displayPopupWindowToolStripMenuItem.Enabled = false;
            displayPopupWindowToolStripMenuItem.Visible = false;
            notificationsToolStripMenuItem.Visible = false;
            notificationsToolStripMenuItem.Enabled = false;
            mailTemplatesToolStripMenuItem.Visible = false;
            mailTemplatesToolStripMenuItem.Enabled = false;
            contactsToolStripMenuItem.Visible = false;
            contactsToolStripMenuItem.Enabled = false;
            dataServerToolStripMenuItem.Visible = false;
            // Also hides the Reports, Data Server, Monitor, Configure and Forum menus through the
            // shared helper.
            DataServerConnectionMenuOptionVisibility(false);

            // The alert client is disconnected and dropped; ConnectToServer creates a new one on
            // the next login with ReceiveAlerts.
            if (NotificationClient != null)
            {
                NotificationClient.Disconnect();
                NotificationClient = null;
            }

            if (NotificationForm != null)
            {
                this.NotificationForm.Close();
                this.NotificationForm = null;
            }

            if (DSMonitorForm != null)
            {
                this.DSMonitorForm.Close();
                this.DSMonitorForm = null;
            }
        }

        /// <summary>
        /// Ends any current session, lets the user pick a profile and password, saves that choice,
        /// then connects. Cancel leaves the client disconnected and resets the title.
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Text = "Data Server Client - Connecting.....";

            // The click handler runs on the UI thread, so this teardown completes before the login
            // dialog opens.
            this.DisconnectFromServer();

            ServerLogin frm = new ServerLogin(Program.Config,false);
            
            if (frm.ShowDialog() == DialogResult.Cancel)
            {
                this.Text = "Data Server Client";
                return;
            }

            // The configuration is saved before connecting, so the chosen profile is kept even
            // when the connection fails.
            Program.SaveConfig(null);

            // The password typed in the dialog is passed on; when it is empty, ConnectToServer
            // keeps the stored one.
            this.ConnectToServer(frm.Password);
        }

        /// <summary>
        /// Logs in and sets up the session in this order: user details, remote control link, server
        /// features, version check, autocomplete data, search parameters, branding, and then the
        /// menus each permission allows. A step that fails disconnects and returns, and the later
        /// steps are skipped. An empty password keeps the profile's stored password.
        /// </summary>
        private void ConnectToServer(string password)
        {
            // The profile is cloned so that the password override below changes only this
            // session's copy and not Program.Config, which connectToolStripMenuItem_Click saves.
            CurrentDataServerConf = ObjectCopier.Clone(Program.Config.DataServers[Program.Config.CurrentDataserver]);

            if (password.Length != 0)
            {
                CurrentDataServerConf.Password = password;
            }

            // A remote control link from an earlier session is closed before a new one takes its
            // place.
            if (DataServerControlConnection != null)
            {
                DataServerControlConnection.Disconnect();
            }

            // Handlers are attached before Connect so the status events from this attempt reach
            // the form.
            DataServerControlConnection = new DataServerRemoteControlClientClass();
            DataServerControlConnection.NewDetection += DataServerControlConnection_NewDetection;
            DataServerControlConnection.NewLogMessage += DataServerControlConnection_NewLogMessage;
            DataServerControlConnection.ConnectionStatusEvent += DataServerControlConnection_ConnectionStatus;
            DataServerControlConnection.DataServerConfiguration += DataServerControlConnection_DataServerConfiguration;
            DataServerControlConnection.ClientConfigurationInformation += DataServerControlConnection_ClientConfigurationInformation;

            //Startup everything
            UserDetails ud = this.GetUserDetails(CurrentDataServerConf.Username, CurrentDataServerConf.Password);
            // A null user means the login failed, and GetUserDetails has already told the user
            // why; the else branch at the end resets the title and display.
            if (ud != null)
            {
                Program.CurrentUser = ud;
                this.IsConnected = true;
                // The remote control link uses its own port from the profile, separate from the
                // HTTP port. On success the client configuration is requested, and the answer
                // arrives later through the ClientConfigurationInformation event.
                if (DataServerControlConnection.Connect(CurrentDataServerConf.Server, (int)CurrentDataServerConf.RemoteManagerPort, CurrentDataServerConf.Username, CurrentDataServerConf.Password))
                {
                    DataServerControlConnection.GetClientConfiguration();
                }
                else
                {
                    // When Connect fails, the attempt time is recorded and the status set to
                    // connectionlost, so the housekeeping timer retries 30 seconds later. The HTTP
                    // session continues without the socket.
                    DataServerRemoteControlLastConnectTime = DateTime.Now;
                    DataServerConnectionStatus = DataServerRemoteControlClientClass.ConnectionStatusEnum.connectionlost;
                    DataServerControlConnection = null;
                }
                // Features must be loaded before CheckVersions, which reads the version entry from
                // them.
                if (!GetDataServerCapabilities())
                {
                    return;
                }
                CheckVersions();
                // CheckVersions can disconnect a server older than its minimum, and that clears
                // IsConnected; this check stops the set-up at that point.
                if (!this.IsConnected)
                {
                    return;
                }
                // This call also enables the search panel and resets the combos, which fires their
                // change handlers and sets the dates and filters.
                if (!this.PopulateAutocompleteSuggestions())
                {
                    return;
                }
                // Users without GetSearchResults skip loading search parameters; the panel is
                // locked for them further down.
                if (!Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.GetSearchResults))
                {
                }
                else
                {
                    if (!this.PopulateSearchCriteria())
                    {
                        return;
                    }
                }

                // A server that sends custom logo bytes switches the branding to Custom with that
                // image; otherwise the default branding that CheckVersions set stays in place.
                if (Program.DataServerFeatures != null)
                {
                    if (Program.DataServerFeatures.CustomLogoJPG != null)
                    {
                        Bitmap mybmp = new Bitmap(new MemoryStream(Program.DataServerFeatures.CustomLogoJPG));
                        ApplicationConfig.GlobalApplicationConfig.ApplicationBranding = ApplicationConfig.ApplicationBrandingEnum.Custom;
                        ApplicationConfig.GlobalApplicationConfig.CustomLogo = mybmp;
                    }
                }

                // Runs with or without a custom logo, so the display always shows the logo of the
                // current branding.
                detectionDisplayControl1.SetLogo(ApplicationConfig.GlobalApplicationConfig.GetLogo());

                // Each permission reveals its own menus. Menus that InternalDisconnectFromServer
                // hid stay hidden for permissions the user lacks.
                if (Program.CurrentUser.CanUpdateVOIList() || Program.CurrentUser.CanViewVOIList())
                {
                    this.alertsToolStripMenuItem.Visible = true;
                    this.vehiclesOfInterestToolStripMenuItem1.Visible = true;
                    this.remoteVehiclesOfInterestToolStripMenuItem1.Visible = true;
                    this.remoteVehiclesOfInterestToolStripMenuItem1.Enabled = true;
                    localVehiclesOfInterestToolStripMenuItem.Visible = true;
                    localVehiclesOfInterestToolStripMenuItem.Enabled = true;
                }
                if (Program.CurrentUser.CanUpdateIgnoreList())
                {
                    this.ignoreListToolStripMenuItem.Visible = true;
                    this.ignoreListToolStripMenuItem.Enabled = true;
                }
                if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.GetNotificationList))
                {
                    alertsToolStripMenuItem.Visible = true;
                    notificationsToolStripMenuItem.Visible = true;
                    notificationsToolStripMenuItem.Enabled = true;
                }
                if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateMailTemplates))
                {
                    mailTemplatesToolStripMenuItem.Visible = true;
                    mailTemplatesToolStripMenuItem.Enabled = true;
                }
                if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateContacts))
                {
                    contactsToolStripMenuItem.Enabled = true;
                    contactsToolStripMenuItem.Visible = true;
                }
                // ReceiveAlerts starts a new alert client. The popup window is created only when
                // that client connects, and its menu entry is enabled to match.
                if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.ReceiveAlerts))
                {
                    alertsToolStripMenuItem.Visible = true;
                    this.displayPopupWindowToolStripMenuItem.Enabled = true;
                    this.displayPopupWindowToolStripMenuItem.Visible = true;
                    // An alert client left from earlier is asked to stop before it is replaced.
                    if (NotificationClient != null)
                    {
                        NotificationClient.RequestStop();
                        NotificationClient = null;
                    }

                    NotificationClient = new PopupNotificationClient();
                    if (NotificationClient.Connect(CurrentDataServerConf))
                    {
                        NotificationForm = new PopupNotificationForm(NotificationClient);
                        displayPopupWindowToolStripMenuItem.Enabled = true;
                    }
                    else
                    {
                        displayPopupWindowToolStripMenuItem.Enabled = false;
                    }
                }
                if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.GetUserList))
                {
                    userManagementToolStripMenuItem.Visible = true;
                    userManagementToolStripMenuItem.Enabled = true;
                }
                // Locks again the panel that PopulateAutocompleteSuggestions enabled, for users
                // who may not search.
                if (!Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.GetSearchResults))
                {
                    panelSearchCriteria.Enabled = false;
                }
                // Users who may not see residents get the exclusion forced on and the box locked;
                // others start with it cleared and may change it.
                if (!Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.ViewResidentsInSearch))
                {
                    this.cbExcludeResidents.Checked = true;
                    this.cbExcludeResidents.Enabled = false;
                }
                else
                {
                    this.cbExcludeResidents.Checked = false;
                    this.cbExcludeResidents.Enabled = true;
                }

                // The title prefers the server's own name over the profile name when the server
                // sends a non-empty one. For example, profile "Default" and server name "North"
                // give "Data Server Client - North" in the title and "North" on the label.
                this.lblServerName.Text = CurrentDataServerConf.ProfileName;
                string title = "Data Server Client - " + CurrentDataServerConf.ProfileName;
                // Program.DataServerFeatures must be set at this point, which happens when
                // /client/getfeatures has answered OK.
                if (Program.DataServerFeatures.DataServerName != null)
                {
                    if (Program.DataServerFeatures.DataServerName.Length > 0)
                    {
                        title = "Data Server Client - " + Program.DataServerFeatures.DataServerName;
                        this.lblServerName.Text = Program.DataServerFeatures.DataServerName;
                    }
                }
                this.Text = title;
                // Gives the display control the session profile, which it uses for its own
                // requests.
                this.detectionDisplayControl1.DataServerConnection = CurrentDataServerConf;
                // The popup opens on its own only when the profile asks for it, the user may
                // receive alerts, and the alert client connected.
                if (CurrentDataServerConf.OpenPopupWindow && Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.ReceiveAlerts))
                {
                    if (NotificationForm != null)
                    {
                        NotificationForm.Show();
                    }
                }
            }
            else
            {
                // Failed login: the title shows the disconnected state, no user is kept, and the
                // display control loses its connection.
                this.Text = "Data Server Client - Not Connected";
                Program.CurrentUser = null;
                this.detectionDisplayControl1.DataServerConnection = null;
            }
        }

        /// <summary>
        /// Stores the server's startup information and rebuilds the Forum menu on the UI thread
        /// with one entry per active forum. The menu stays hidden when no forum is active.
        /// </summary>
        private void DataServerControlConnection_ClientConfigurationInformation(ClientStartupInformationClass clientconfig)
        {
            ClientStartupInformation = clientconfig;
            this.BeginInvoke(new Action( ()=> 
            {
                this.forumToolStripMenuItem.Visible = false;
                // Old entries are cleared first, so a reconnect that sends the startup information
                // again does not add duplicate entries.
                this.forumToolStripMenuItem.DropDownItems.Clear();
                foreach (LPRCommon.Config.PhpBBForumClass forum in this.ClientStartupInformation.Forums)
                {
                    if (forum.Active)
                    {
                        this.forumToolStripMenuItem.Visible = true;

                        var openForumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                        // The entry name carries the forum GUID; openForumToolStripMenuItem_Click
                        // matches against it to find the forum behind a click.
                        openForumToolStripMenuItem.Name = "openForumToolStripMenuItem_" + forum.GUID;
                        openForumToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
                        openForumToolStripMenuItem.Text = "Open: " + forum.Name;
                        openForumToolStripMenuItem.Click += new System.EventHandler(this.openForumToolStripMenuItem_Click);
                        this.forumToolStripMenuItem.DropDownItems.Add(openForumToolStripMenuItem);
                    }                    
                }
            }));
        }

        /// <summary>
        /// Shows the configuration sent by the server in the configure dialog on the UI thread. On
        /// OK the same config object is sent back to the server; nothing is sent when the remote
        /// link has gone in the meantime.
        /// </summary>
        private void DataServerControlConnection_DataServerConfiguration(DataServerConfig config)
        {
            this.BeginInvoke(new Action(() =>
            {
                var frm = new DataServerConfigureForm(config);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    if (this.DataServerControlConnection != null)
                    {
                        this.DataServerControlConnection.UpdateDataServerConfiguration(config);
                    }
                }
            }));
        }

        /// <summary>
        /// Shows or hides the menus that need the remote control link, from any thread; off the UI
        /// thread it queues itself again with the same argument and returns.
        /// </summary>
        private void DataServerConnectionMenuOptionVisibility(bool visible)
        {
            if (this.InvokeRequired )
            {
                BeginInvoke(new Action(() =>
                {
                    this.DataServerConnectionMenuOptionVisibility(visible);
                }));
                return;
            }
            // Hiding happens when visible is false or nobody is logged in and covers five menus at
            // once.
            if (!visible || Program.CurrentUser == null)
            {
                this.reportsToolStripMenuItem.Visible = false;
                this.dataServerToolStripMenuItem.Visible = false;
                this.configureToolStripMenuItem.Visible = false;
                this.monitorToolStripMenuItem.Visible = false;
                this.forumToolStripMenuItem.Visible = false;
            }
            // Showing needs a logged-in user: DataServerMonitor reveals the Data Server and
            // Monitor entries, and ReportRequest reveals Reports.
            if (Program.CurrentUser != null && visible)
            {
                if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.DataServerMonitor))
                {
                    this.dataServerToolStripMenuItem.Visible = true;
                    this.monitorToolStripMenuItem.Visible = true;
                }
                if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.ReportRequest))
                {
                    this.reportsToolStripMenuItem.Visible = true;
                }
            }
        }

        /// <summary>
        /// Reacts to remote control status events. Only connectionlost and connected are stored, so
        /// only a lost link triggers the housekeeping timer's reconnect.
        /// </summary>
        private void DataServerControlConnection_ConnectionStatus(DataServerRemoteControlClientClass.ConnectionStatusEnum status)
        {
            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Connection status message:" + status.ToString());
            switch (status)
            {
                case DataServerRemoteControlClientClass.ConnectionStatusEnum.connectionlost:
                    this.DataServerConnectionStatus = DataServerRemoteControlClientClass.ConnectionStatusEnum.connectionlost;
                    this.DataServerConnectionMenuOptionVisibility(false);
                    break;
                case DataServerRemoteControlClientClass.ConnectionStatusEnum.connected:
                    this.DataServerConnectionMenuOptionVisibility(true);
                    // After a reconnect this is the link the timer thread created, so the startup
                    // information and forum menu are refreshed from it.
                    DataServerControlConnection.GetClientConfiguration();
                    this.DataServerConnectionStatus = DataServerRemoteControlClientClass.ConnectionStatusEnum.connected;
                    // An open monitor window is handed the current link, and live monitoring
                    // restarts when that window is visible, because the old link's monitoring
                    // ended with it.
                    if (this.DSMonitorForm != null)
                    {
                        DSMonitorForm.SetDataserverControlConnection(DataServerControlConnection);
                        if (DSMonitorForm.Visible)
                        {
                            DataServerControlConnection.StartRealtimeMonitoring();
                        }
                    }
                    break;
                // not_available and disconnected only hide the menus; the stored status is left as
                // it was.
                case DataServerRemoteControlClientClass.ConnectionStatusEnum.not_available:
                    this.DataServerConnectionMenuOptionVisibility(false);
                    break;
                case DataServerRemoteControlClientClass.ConnectionStatusEnum.disconnected:
                    this.DataServerConnectionMenuOptionVisibility(false);
                    break;
            }
        }

        /// <summary>
        /// Log messages pushed by the server are only written to the console.
        /// </summary>
        private void DataServerControlConnection_NewLogMessage(LogMessageDetailsClass logmessage)
        {
            Console.WriteLine("Log message from Data Server:" + logmessage.Message);
        }

        /// <summary>
        /// Detections pushed over the remote link are only written to the console; the grid shows
        /// search results only.
        /// </summary>
        private void DataServerControlConnection_NewDetection(NewDetectionClass dr)
        {
            Console.WriteLine("Detection from Data Server:" + dr.NumberPlate);
        }

        /// <summary>
        /// Compares the client version with the server's "version:" feature on major.minor.build
        /// and warns when they differ. The remote control link is dropped for servers whose version
        /// number is below 1005000.
        /// </summary>
        private void CheckVersions()
        {
            string clientversion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string[] cver = clientversion.Split('.');
            if (cver.Length == 4)
            {
                clientversion = cver[0] + "." + cver[1] + "." + cver[2];
            }

            // Branding is reset to default here; ConnectToServer switches it to Custom afterwards
            // when the server sends a logo.
            ApplicationConfig.GlobalApplicationConfig.ApplicationBranding = ApplicationConfig.ApplicationBrandingEnum.Default;

            string dataserverversion = null;
            bool versionok;
            if (Program.DataServerFeatures != null)
            { 
                foreach (string v in Program.DataServerFeatures.Features)
                {
                    // The prefix test ignores case, but the value is cut after the length of
                    // "version:", so an entry "Version:1.5.2" yields "1.5.2".
                    if (v.ToLower().StartsWith("version"))
                    {
                        dataserverversion = v.Substring("version:".Length);
                    }
                    if (v.ToLower().StartsWith("lprcameras"))
                    {
                        int cameracount = int.Parse(v.Substring("lprcameras:".Length));
                    }
                }
            }
            versionok = false;
            if (dataserverversion != null)
            {
                // The server version is trimmed to three parts the same way as the client's before
                // the two strings are compared.
                string[] dver = dataserverversion.Split('.');
                if (dver.Length == 4)
                {
                    dataserverversion = dver[0] + "." + dver[1] + "." + dver[2];
                }
                versionok = (clientversion == dataserverversion);
                // Packs major, minor and build into one number, each part taking three digits:
                // "1.4.9" gives 1004009, which is below 1005000, while "1.5.0" gives exactly
                // 1005000 and passes. The version must have at least three numeric parts, or the
                // parsing throws.
                int dataserver = int.Parse(dver[0]) * 1000 * 1000 + int.Parse(dver[1]) * 1000 + int.Parse(dver[2]);
                int minversion = 1005000;
                if (dataserver < minversion)
                {
                    // With a live link this is a full disconnect, which also clears the user and
                    // IsConnected, so ConnectToServer stops after this call returns.
                    if (DataServerControlConnection != null)
                    {
                        this.InternalDisconnectFromServer();
                    }
                    DataServerControlConnection = null;
                    // not_available keeps the housekeeping timer from reconnecting to this server.
                    DataServerConnectionStatus = DataServerRemoteControlClientClass.ConnectionStatusEnum.not_available;
                    this.dataServerToolStripMenuItem.Visible = false;
                }
            }
            else
            {
                // An unknown server version leaves versionok false, so the warning always appears
                // in that case.
                dataserverversion = "'Unknown'";
            }
            // A version mismatch only warns; the session continues unless the minimum check above
            // disconnected it.
            if (!versionok)
            {
                MessageBox.Show("Data Server and Data Server Client have differing version\n" +
                                "This could cause compatibility problems, please upgrade your \n" +
                                "client to be running the same version as the Data Server.\n" +
                                "Data Server version: " + dataserverversion + "\n" +
                                "Data Server Client version: " + clientversion + "\n",
                                "Differing Versions", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Posts the credentials and client version to /client/getuserdetails. It returns the user
        /// read from the XML reply, or null after telling the user why: wrong credentials (401), an
        /// unlicensed server (503) or a connection failure. Any other status returns null without a
        /// message.
        /// </summary>
        private UserDetails GetUserDetails(string username, string password)
        {
            string clientversion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            MultipartFormDataContent formData = new MultipartFormDataContent();

            formData.Add(new StringContent(username), "Username");
            formData.Add(new StringContent(password), "Password");
            // The server receives the full four-part client version.
            formData.Add(new StringContent(clientversion), "ClientVersion");
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getuserdetails";
            UserDetails ud = null;
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                HttpResponseMessage ip = ipResult.Result;
                // The body stream is opened before the status is checked; it is parsed only for
                // OK.
                Task<Stream> postData2 = ip.Content.ReadAsStreamAsync();
                postData2.Wait();
                Stream inputstream = postData2.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ud = new UserDetails();
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(ud.GetType());
                    ud =
                        (UserDetails)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
                else if ( ip.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    MessageBox.Show("Username/Password are incorrect.");
                }
                else if (ip.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                {
                    MessageBox.Show("The Data Server is not licenced and is not accepting connections.");
                }
            }
            catch (Exception fe)
            {
                // Builds the message from the inner exceptions only, one line each. A send failure
                // wrapped as AggregateException, then HttpRequestException, then a socket error
                // gives the first line plus two detail lines.
                string err = "Unable to connect to server.";
                Exception ex = fe.InnerException;
                while (ex != null)
                {
                    err += "\n" + ex.Message;
                    ex = ex.InnerException;
                }
                MessageBox.Show(err);

                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to connect to server: "+fe.Message, fe);
                // The teardown is queued when off the UI thread; ConnectToServer then sees the
                // null user and resets the title.
                DisconnectFromServer();
            }

            return ud;
        }

        /// <summary>
        /// Loads the server's features into Program.DataServerFeatures. It returns false only after
        /// an exception, which also disconnects; a non-OK status returns true and keeps the
        /// features from before.
        /// </summary>
        private bool GetDataServerCapabilities()
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getfeatures";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                HttpResponseMessage ip = ipResult.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Task<Stream> postData2 = ip.Content.ReadAsStreamAsync();
                    postData2.Wait();
                    Stream inputstream = postData2.Result;
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(typeof(LPRCommon.Config.DataServerFeaturesClass));
                    Program.DataServerFeatures = (LPRCommon.Config.DataServerFeaturesClass)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
            }
            catch (Exception fe)
            {
                MessageBox.Show("Unable to connect to server.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to connect to server: " + fe.Message, fe);
                DisconnectFromServer();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the autocomplete suggestions with the server's, then resets the search controls
        /// and unlocks the panel. A non-OK reply keeps the old suggestions but still counts as
        /// success.
        /// </summary>
        private bool PopulateAutocompleteSuggestions()
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getautocomplete";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                HttpResponseMessage ip = ipResult.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Task<Stream> postData2 = ip.Content.ReadAsStreamAsync();
                    postData2.Wait();
                    Stream inputstream = postData2.Result;
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(typeof(DBAutocompleteSuggestions));
                    AutocompleteSuggestions = (DBAutocompleteSuggestions)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
            }
            catch (Exception fe)
            {
                MessageBox.Show("Unable to connect to server.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to connect to server: " + fe.Message, fe);
                DisconnectFromServer();
                return false;
            }

            // The camera choice goes back to all cameras when search parameters have already been
            // loaded.
            if (CurrentSearchParameters != null)
            {
                tbCameras.Text = "[All Cameras]";
            }

            // Index 0 is "Past 6 hours" and "[ALL]" for colour and make, so the change handlers
            // set the dates to the last six hours and both filters to "[all]".
            cbTimePeriods.SelectedIndex = 0;
            cbVehicleColor.SelectedIndex = 0;
            cbVehicleMake.SelectedIndex = 0;

            // The panel is unlocked for everyone here; ConnectToServer locks it again for users
            // without GetSearchResults.
            panelSearchCriteria.Enabled = true;
            return true;
        }

        /// <summary>
        /// Loads the server's search parameters, which supply the camera list for the picker, then
        /// applies the same control reset as PopulateAutocompleteSuggestions. It returns false only
        /// after an exception, which also disconnects.
        /// </summary>
        private bool PopulateSearchCriteria()
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getsearchparameters";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                HttpResponseMessage ip = ipResult.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Task<Stream> postData2 = ip.Content.ReadAsStreamAsync();
                    postData2.Wait();
                    Stream inputstream = postData2.Result;
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(typeof(DBSearchParameters));
                    CurrentSearchParameters =
                        (DBSearchParameters)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
            }
            catch (Exception fe)
            {
                MessageBox.Show("Unable to connect to server.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to connect to server: " + fe.Message, fe);
                DisconnectFromServer();
                return false;
            }

            if (CurrentSearchParameters != null)
            {
                tbCameras.Text = "[All Cameras]";
            }

            cbTimePeriods.SelectedIndex = 0;
            cbVehicleColor.SelectedIndex = 0;
            cbVehicleMake.SelectedIndex = 0;

            panelSearchCriteria.Enabled = true;

            return true;
        }

        /// <summary>
        /// Records an image verification without blocking the UI; the request runs on a named
        /// TrackedThread.
        /// </summary>
        public void NumberPlateImageVerification(NetworkClientNotification notification)
        {
            TrackedThread thr = new TrackedThread (new ThreadStart(() => 
            {
                this.ThreadedVerifyNumberPlate(notification);
            }));
            thr.Name = "Number plate verification";
            thr.Start();
        }

        /// <summary>
        /// Posts the verification ID, the notification text and the image status. Any value other
        /// than Correct is sent as "incorrect". 304 means the plate was already verified; other
        /// failures are only logged, and an exception shows a message and disconnects.
        /// </summary>
        protected void ThreadedVerifyNumberPlate(NetworkClientNotification notification)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            formData.Add(new StringContent(notification.Detection.VerificationID.ToString()), "VerificationID");
            formData.Add(new StringContent(notification.VerificationNotification), "VerificationNotification");
            if (notification.IsImageVerified == NetworkClientNotification.ImageVerification.Correct)
            {
                formData.Add(new StringContent("correct"), "ImageVerificationStatus");
            }
            else
            {
                formData.Add(new StringContent("incorrect"), "ImageVerificationStatus");
            }
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/verifynumberplate";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                HttpResponseMessage ip = ipResult.Result;
                if (ip.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    if (ip.StatusCode == System.Net.HttpStatusCode.NotModified)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Plate has already been verified.");
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Error recording plate verification.");
                    }
                }
            }
            catch (Exception fe)
            {
                MessageBox.Show("Unable to verify plate.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to verify plate: "+fe.Message, fe);
                DisconnectFromServer();
            }
        }

        /// <summary>
        /// Records a vehicle verification on a named worker thread so the caller returns at once.
        /// </summary>
        public void VerifyVehicle(NetworkClientNotification notification, bool accept)
        {
            TrackedThread thr = new TrackedThread(new ThreadStart(() =>
            {
                this.ThreadedVerifyVehicle(notification, accept);
            }));
            thr.Name = "Verify vehicle";
            thr.Start();
        }

        /// <summary>
        /// Posts "accept" or "reject" for the detection's verification ID. 304 reports an earlier
        /// verification, other failures show a message, and an exception also disconnects.
        /// </summary>
        protected void ThreadedVerifyVehicle(NetworkClientNotification notification,bool accept)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            formData.Add(new StringContent(notification.Detection.VerificationID.ToString()), "VerificationID");
            formData.Add(new StringContent(notification.VerificationNotification), "VerificationNotification");
            if (accept)
            {
                formData.Add(new StringContent("accept"), "VerificationStatus");
            }
            else
            {
                formData.Add(new StringContent("reject"), "VerificationStatus");

            }
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/verifyvehicle";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                HttpResponseMessage ip = ipResult.Result;
                if (ip.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    if (ip.StatusCode == System.Net.HttpStatusCode.NotModified)
                    {
                        MessageBox.Show("The vehicle has already been verified.");
                        GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "The vehicle has already been verified.");
                    }
                    else
                    {
                        MessageBox.Show("Error recording the verification.");
                        GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Error recording the verification.");
                    }
                }
            }
            catch (Exception fe)
            {
                MessageBox.Show("Unable to verify vehicle.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "Unable to verify vehicle: "+fe.Message, fe);
                DisconnectFromServer();
            }
        }

        /// <summary>
        /// Inflates a whole gzip buffer into a new array. Null or empty input throws
        /// ArgumentException instead of giving an empty result, and data that is not gzip makes
        /// GZipStream throw while copying.
        /// </summary>
        public byte[] Decompress(byte[] CompressedData)
        {
            if (CompressedData == null || CompressedData.Length == 0)
            {
                throw new ArgumentException("CompressedData parameter cannot be null or 0 length array.");
            }

            // Create the decompression stream.
            GZipStream gZip = new GZipStream(new MemoryStream(CompressedData), CompressionMode.Decompress);
            MemoryStream ms = new MemoryStream();
            gZip.CopyTo(ms);
            return ms.ToArray();
        }
        /// <summary>
        /// Reads a reply of type T in the encoding named by format: "none" is plain XML, "xml-gzip"
        /// is gzipped XML, and "binary" and "binary-gzip" go through BinaryFormatter with
        /// NetworkTypeBinder as its type binder. Any other format returns default(T) without error.
        /// A failure shows a message, disconnects and returns default(T).
        /// </summary>
        private T GetServerResponse<T>(Stream inputstream,string format)
        {
            T target = default(T);
            try
            {
                if (format == "none")
                {
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(typeof(T));
                    target = (T)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
                else if (format == "xml-gzip")
                {
                    // The gzip formats first copy the whole stream into memory because Decompress
                    // works on a byte array.
                    MemoryStream tempvmem = new MemoryStream();
                    inputstream.CopyTo(tempvmem);
                    XmlReader xmlreader = new XmlTextReader(new MemoryStream(this.Decompress(tempvmem.ToArray())));
                    XmlSerializer xmlser = new XmlSerializer(typeof(T));
                    target = (T)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
                else if ( format == "binary")
                {
                    BinaryFormatter bf = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
                    target = (T)bf.Deserialize(inputstream);
                }
                else if (format == "binary-gzip")
                {
                    MemoryStream tempdmem = new MemoryStream();
                    inputstream.CopyTo(tempdmem);
                    MemoryStream dms = new MemoryStream(this.Decompress(tempdmem.ToArray()));
                    BinaryFormatter bf = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
                    target = (T)bf.Deserialize(dms);
                }
            }
            catch (Exception se)
            {
                MessageBox.Show("Unable retrieve results from server.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, se.Message, se);
                this.DisconnectFromServer();
                return default(T);
            }
            return target;
        }

        /// <summary>
        /// Turns the chosen period into start and end values. Search and export call it directly,
        /// so relative periods are measured from the click rather than from when the item was
        /// picked; at 10:00, "Past 6 hours" gives 04:00 to 10:00. Only "Custom" enables the pickers
        /// and keeps their values.
        /// </summary>
        private void cbTimePeriods_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selected = cbTimePeriods.SelectedItem.ToString().ToLower();
            bool customPeriod = false;
            DateTime start = StartDateTime.Value, end = EndDateTime.Value;

            switch (selected)
            {
                case "past 6 hours":
                    start = DateTime.Now.AddHours(-6);
                    end = DateTime.Now;
                    break;
                case "past 24 hours":
                    start = DateTime.Now.AddHours(-24);
                    end = DateTime.Now;
                    break;
                // Yesterday is the calendar day of the moment 24 hours ago, from 00:00:00 to
                // 23:59:59; picked at 00:30 it still covers the whole previous day.
                case "yesterday":
                    DateTime sdt = DateTime.Now.AddHours(-24);
                    start = new DateTime(sdt.Year, sdt.Month, sdt.Day, 0, 0, 0);
                    end = new DateTime(sdt.Year, sdt.Month, sdt.Day, 23, 59, 59);
                    break;
                // From midnight seven days back to the end of today, which spans eight calendar
                // days.
                case "last week":
                    sdt = DateTime.Now.AddDays(-7);
                    start = new DateTime(sdt.Year, sdt.Month, sdt.Day, 0, 0, 0);
                    sdt = DateTime.Now;
                    end = new DateTime(sdt.Year, sdt.Month, sdt.Day, 23, 59, 59);
                    break;
                // AddMonths clamps to the end of shorter months: on the 31st, with a 30-day
                // previous month, the start is the 30th of that month.
                case "last month":
                    sdt = DateTime.Now.AddMonths(-1);
                    start = new DateTime(sdt.Year, sdt.Month, sdt.Day, 0, 0, 0);
                    sdt = DateTime.Now;
                    end = new DateTime(sdt.Year, sdt.Month, sdt.Day, 23, 59, 59);
                    break;
                case "custom":
                    customPeriod = true;
                    break;
                // Any other item text gives today, from midnight to 23:59:59.
                default:
                    DateTime dt = DateTime.Now;
                    start = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                    end = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
                    break;

            }
            // The values are written in every case; for Custom they are the picker values read at
            // the top, so nothing changes.
            StartDateTime.Enabled = customPeriod;
            EndDateTime.Enabled = customPeriod;
            StartDateTime.Value = start;
            EndDateTime.Value = end;
        }

        /// <summary>
        /// For a single selected row, frees the frames of the row shown before, shows the new row's
        /// detection at once and starts a thread to download its frames. With no selection the
        /// display is cleared; the grid allows one selected row at a time.
        /// </summary>
        private void gridDatabaseResults_SelectionChanged(object sender, EventArgs e)
        {
            if (gridDatabaseResults.SelectedRows.Count == 1)
            {
                if (PreviousRow != null)
                {
                    // The old row's images are dropped and a collection is forced, so frames do
                    // not pile up in memory as the user moves through the results.
                    DetectionResult cddr = PreviousRow.GetDetectionResult();
                    cddr.DetectionFrame = null;
                    cddr.NextFrame = null;
                    cddr.PreviousFrame = null;
                    GC.Collect();
                }
                PreviousRow = (DetectionDataGridViewRow)gridDatabaseResults.SelectedRows[0];
                ///We do this outside the thread to ensure it has the correct row
                DetectionResult ddr = PreviousRow.GetDetectionResult();

                // A row without a detection frame gets the placeholder in all three slots until
                // the loader fills them.
                if (ddr.DetectionFrame == null)
                {
                    ddr.NextFrame = LoadingImage;
                    ddr.PreviousFrame = LoadingImage;
                    ddr.DetectionFrame = LoadingImage;
                }
                TrackedThread thrLoadDetectionResultImages =
                    new TrackedThread(new ThreadStart(() =>
                    {
                        this.LoadDectectionResultImages(PreviousRow);
                    }));
                thrLoadDetectionResultImages.Name = "Load detection result images";
                thrLoadDetectionResultImages.Start();

                // The detection is shown before the download finishes; the loader calls
                // UpdateImages as frames arrive.
                this.detectionDisplayControl1.Detection = ddr;
            }
            else if (gridDatabaseResults.SelectedRows.Count == 0)
            {
                this.detectionDisplayControl1.Detection = null;
            }
        }

        /// <summary>
        /// Worker body. It fetches the detection frame first and redraws, so the main image appears
        /// before its neighbours, then it fetches the next and previous frames. When the user has
        /// picked another row in the meantime, the frames just downloaded are dropped.
        /// </summary>
        private void LoadDectectionResultImages(object obj)
        {
            /// In the thread we use the parameter as we need updated frames
            DetectionDataGridViewRow ddr = (DetectionDataGridViewRow)obj;
            DetectionResult resultObj = ddr.GetDetectionResult();

            if (resultObj.DetectionFrame == null)
            {
                this.PopulateDetectionFrame(resultObj, DetectionDatabase.DetectionFrameEnum.DetectionFrame);
                detectionDisplayControl1.UpdateImages();
                this.PopulateDetectionFrame(resultObj, DetectionDatabase.DetectionFrameEnum.NextFrame);
                this.PopulateDetectionFrame(resultObj, DetectionDatabase.DetectionFrameEnum.PreviousFrame);
            }
            /// Handle the case that the user clicked the current row when 
            /// the thread was already loading the detection frames
            if (PreviousRow != ddr)
            {
                resultObj.NextFrame = null;
                resultObj.DetectionFrame = null;
                resultObj.PreviousFrame = null;
            }
            detectionDisplayControl1.UpdateImages();
        }

        /// <summary>
        /// Opens the VOI dialog for the "locallist" list with this session's profile and user.
        /// </summary>
        private void vehiclesOfInterestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LPRCommon.UI.ClientForms.VehiclesOfInterestDisplay frm = new LPRCommon.UI.ClientForms.VehiclesOfInterestDisplay(CurrentDataServerConf, Program.CurrentUser, false,"locallist",false);
            frm.ShowDialog();
        }

        private void popupNotificationToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the notification list for the current profile; the dialog does its own requests.
        /// </summary>
        private void notificationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NotificationListDisplay frm = new NotificationListDisplay(CurrentDataServerConf);
            frm.ShowDialog();
        }

        /// <summary>
        /// Shows the popup alert window; nothing happens when the alert client failed to connect
        /// and no window was made.
        /// </summary>
        private void displayPopupWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotificationForm != null)
            {
                NotificationForm.Show();
            }
        }

        /// <summary>
        /// Runs the teardown directly, because this handler is already on the UI thread.
        /// </summary>
        private void ApplicationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Application closing.");
            this.InternalDisconnectFromServer();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClientApplicationAboutBox frm = new ClientApplicationAboutBox();
            frm.ShowDialog();
        }

        /// <summary>
        /// Opens the user list dialog; the menu entry is shown only to users with GetUserList.
        /// </summary>
        private void userManagementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LPRCommon.Accounts.UI.UserListForm frm = new LPRCommon.Accounts.UI.UserListForm();
            frm.ShowDialog();
        }

        private void remoteVehiclesOfInterestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LPRCommon.UI.ClientForms.RemoteVOIListForm frm = new LPRCommon.UI.ClientForms.RemoteVOIListForm(CurrentDataServerConf);
            frm.ShowDialog();
        }

        /// <summary>
        /// Stops the alert client as well as disconnecting it, and closes any popup or monitor
        /// window still open.
        /// </summary>
        private void ApplicationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (NotificationClient != null)
            {
                NotificationClient.Disconnect();
                NotificationClient.RequestStop();
                NotificationClient = null;
            }

            if (NotificationForm != null)
            {
                NotificationForm.Close();
                NotificationForm = null;
            }

            if (DSMonitorForm != null)
            {
                DSMonitorForm.Close();
                DSMonitorForm = null;
            }
        }

        /// <summary>
        /// Opens a multi-select of the server's cameras. The result text is "[All Cameras]",
        /// "[None]" or a comma-separated list, which Search splits on commas.
        /// CurrentSearchParameters must be loaded first, which PopulateSearchCriteria does.
        /// </summary>
        private void btnCameraSelect_Click(object sender, EventArgs e)
        {
            LPRCommon.UI.MultipleSelectForm frm = new LPRCommon.UI.MultipleSelectForm();
            frm.Description = "Select the cameras to be used for the search.";
            frm.Title = "Camera Select";
            frm.AllSelectedResult = "[All Cameras]";
            frm.NoneSelecteResult = "[None]";
            frm.MinSelectionCount = 1;
            List<KeyValuePair<string, string>> camOptions = new List<KeyValuePair<string, string>>();
            foreach (string camera in CurrentSearchParameters.Cameras)
            {
                camOptions.Add(new KeyValuePair<string, string>(camera, camera));
            }
            frm.SetAvailableOptions(camOptions);
            frm.SetSelectedOptions(tbCameras.Text);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                tbCameras.Text = frm.SelectedOptions;
            }
        }

        /// <summary>
        /// Same dialog and arguments as the Vehicles of Interest handler above.
        /// </summary>
        private void localVehiclesOfInterestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LPRCommon.UI.ClientForms.VehiclesOfInterestDisplay frm = new LPRCommon.UI.ClientForms.VehiclesOfInterestDisplay(CurrentDataServerConf, Program.CurrentUser, false, "locallist",false);
            frm.ShowDialog();
        }

        /// <summary>
        /// Opens the remote VOI list dialog for the current profile.
        /// </summary>
        private void remoteVehiclesOfInterestToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            LPRCommon.UI.ClientForms.RemoteVOIListForm frm = new LPRCommon.UI.ClientForms.RemoteVOIListForm(CurrentDataServerConf);
            frm.ShowDialog();
        }

        /// <summary>
        /// Returns the mail templates stored on the server. A non-OK reply gives an empty list, and
        /// an exception gives null and disconnects; the menu handler opens no dialog for null.
        /// </summary>
        public List<EmailTemplate> GetEmailTemplates()
        {
            List<EmailTemplate> lstEmails = new List<EmailTemplate>();

            MultipartFormDataContent formData = new MultipartFormDataContent();

            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getemailtemplates";

            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait(); HttpResponseMessage ip = ipResult.Result;
                // Result blocks in the same way as Wait, so this runs synchronously on the calling
                // thread.
                string res = ip.Content.ToString(); Task<Stream> sres = ip.Content.ReadAsStreamAsync(); Stream inputstream = sres.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(lstEmails.GetType());
                    lstEmails = (List<EmailTemplate>)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
            }
            catch (Exception fe)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                lstEmails = null;
                DisconnectFromServer();
            }

            return lstEmails;
        }

        /// <summary>
        /// Sends one mail template as an XML file part named "emailtemplate", with Delete set to
        /// "yes" or "no", so one endpoint both saves and deletes. A failure status shows a message;
        /// an exception is logged and disconnects without a message.
        /// </summary>
        public void UpdateTemplate(EmailTemplate template, bool delete)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            if (delete)
            {
                formData.Add(new StringContent("yes"), "Delete");
            }
            else
            {
                formData.Add(new StringContent("no"), "Delete");
            }
            MemoryStream mymem = new MemoryStream();
            // The template XML is written as UTF-16 (Encoding.Unicode) and indented.
            XmlTextWriter xmlwriter = new XmlTextWriter(mymem, Encoding.Unicode);
            xmlwriter.Formatting = Formatting.Indented;
            XmlSerializer xmlser = new XmlSerializer(template.GetType());
            xmlser.Serialize(xmlwriter, template);
            ByteArrayContent cont = new ByteArrayContent(mymem.GetBuffer());
            cont.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
            cont.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            cont.Headers.ContentDisposition.Name = "emailtemplate";
            cont.Headers.ContentDisposition.FileName = "emailtemplate.xml";
            formData.Add(cont);

            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/updateemailtemplate";
            // This client keeps the default timeout, and .Result blocks the UI thread, since the
            // call comes from the template dialog's events.
            HttpClient client = new HttpClient();
            try
            {
                HttpResponseMessage result = client.PostAsync(urlstring, formData).Result;
                result.Content.ReadAsStreamAsync().Wait();
                if (result.IsSuccessStatusCode == false)
                {
                    MessageBox.Show("Unable to save the changes to the server.");
                }
            }
            catch (Exception fe)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                DisconnectFromServer();
            }
        }

        /// <summary>
        /// Each change or deletion in the dialog goes to the server at once through the two
        /// handlers below; they are attached only while the dialog is open.
        /// </summary>
        private void mailTemplatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<EmailTemplate> lstTemplates = this.GetEmailTemplates();
            if (lstTemplates != null)
            {
                EmailTemplateListForm frm = new EmailTemplateListForm(lstTemplates);
                frm.EmailTemplateChanged += new EmailTemplateListForm.EmailTemplateChangedEventHandler(frm_EmailTemplateChanged);
                frm.EmailTemplateDeleted += new EmailTemplateListForm.EmailTemplateDeleteEventHandler(frm_EmailTemplateDeleted);
                frm.ShowDialog();
                frm.EmailTemplateChanged -= new EmailTemplateListForm.EmailTemplateChangedEventHandler(frm_EmailTemplateChanged);
                frm.EmailTemplateDeleted -= new EmailTemplateListForm.EmailTemplateDeleteEventHandler(frm_EmailTemplateDeleted);
            }
        }

        private void frm_EmailTemplateDeleted(EmailTemplate template)
        {
            this.UpdateTemplate(template, true);
        }

        private void frm_EmailTemplateChanged(EmailTemplate template)
        {
            this.UpdateTemplate(template, false);
        }

        /// <summary>
        /// Returns all contacts and contact groups from the server. A non-OK reply gives an empty
        /// object, and an exception gives null and disconnects; the menu handler opens no dialog
        /// for null.
        /// </summary>
        public AllContactInformation GetAllContactInformation()
        {
            AllContactInformation target = new AllContactInformation();

            MultipartFormDataContent formData = new MultipartFormDataContent();

            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getallcontactinformation";

            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait(); HttpResponseMessage ip = ipResult.Result;
                string res = ip.Content.ToString(); Task<Stream> sres = ip.Content.ReadAsStreamAsync(); Stream inputstream = sres.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(target.GetType());
                    target = (AllContactInformation)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
            }
            catch (Exception fe)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                target = null;
                DisconnectFromServer();
            }

            return target;
        }

        /// <summary>
        /// Each contact or group change in the dialog is sent to the server at once through the
        /// four handlers, which are detached when the dialog closes.
        /// </summary>
        private void contactsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AllContactInformation aci = this.GetAllContactInformation();
            if (aci != null)
            {
                ContactsListForm frm = new ContactsListForm(aci);
                frm.ContactChanged += new ContactsListForm.ContactChangedEventHandler(frm_ContactChanged);
                frm.ContactDeleted += new ContactsListForm.ContactDeletedEventHandler(frm_ContactDeleted);
                frm.ContactGroupChanged += new ContactsListForm.ContactGroupChangedEventHandler(frm_ContactGroupChanged);
                frm.ContactGroupDeleted += new ContactsListForm.ContactGroupDeletedEventHandler(frm_ContactGroupDeleted);
                frm.ShowDialog();
                frm.ContactChanged -= new ContactsListForm.ContactChangedEventHandler(frm_ContactChanged);
                frm.ContactDeleted -= new ContactsListForm.ContactDeletedEventHandler(frm_ContactDeleted);
                frm.ContactGroupChanged -= new ContactsListForm.ContactGroupChangedEventHandler(frm_ContactGroupChanged);
                frm.ContactGroupDeleted -= new ContactsListForm.ContactGroupDeletedEventHandler(frm_ContactGroupDeleted);
            }
        }

        private void frm_ContactGroupDeleted(ContactGroup c)
        {
            this.InternalUpdateContactGroupChanged(c, true);
        }

        private void frm_ContactGroupChanged(ContactGroup c)
        {
            this.InternalUpdateContactGroupChanged(c, false);
        }

        /// <summary>
        /// Saves or deletes one contact group as an XML part named "contactgroup". The "delete"
        /// field is sent only for deletions, so its absence means save. The request may take up to
        /// three minutes.
        /// </summary>
        private void InternalUpdateContactGroupChanged(ContactGroup c, bool delete)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();

            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            if (delete)
            {
                formData.Add(new StringContent("yes"), "delete");
            }

            MemoryStream mymem = new MemoryStream();
            XmlTextWriter xmlwriter = new XmlTextWriter(mymem, Encoding.Unicode);
            xmlwriter.Formatting = Formatting.Indented;
            XmlSerializer xmlser = new XmlSerializer(c.GetType());
            xmlser.Serialize(xmlwriter, c);
            ByteArrayContent cont = new ByteArrayContent(mymem.GetBuffer());
            cont.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
            cont.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            cont.Headers.ContentDisposition.Name = "contactgroup";
            cont.Headers.ContentDisposition.FileName = "contactgroup.xml";
            formData.Add(cont);

            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/updatecontactgroup";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            ipClient.Timeout = new TimeSpan(0, 3, 0);
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait(); HttpResponseMessage ip = ipResult.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // After a save the server returns the stored group. A local ID of -1 marks a
                    // new group, which takes the server's ID so that later edits reach the same
                    // record; existing IDs are kept.
                    if (delete == false)
                    {
                        /// We need to update the local copy with the ID have returned
                        Stream inputstream = ip.Content.ReadAsStreamAsync().Result;
                        XmlReader xmlreader = new XmlTextReader(inputstream);
                        xmlser = new XmlSerializer(typeof(ContactGroup));
                        ContactGroup rt = (ContactGroup)xmlser.Deserialize(xmlreader);
                        xmlreader.Close();
                        if (c.ID == -1)
                        {
                            c.ID = rt.ID;
                        }
                    }
                }
                else
                {
                    // Any non-OK status, for a save or a delete, shows this message; the session
                    // stays connected.
                    MessageBox.Show("Unable to update contact group on the server due to an internal server error.");
                }
            }
            catch (Exception fe)
            {
                MessageBox.Show("Error connecting to the server.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                DisconnectFromServer();
            }
        }

        private void frm_ContactDeleted(Contact c)
        {
            this.InternalContactChanged(c, true);
        }

        private void frm_ContactChanged(Contact c)
        {
            this.InternalContactChanged(c, false);
        }

        /// <summary>
        /// Saves or deletes one contact in the same way as the group method, as an XML part named
        /// "contact"; a new contact with ID -1 takes the ID the server returns.
        /// </summary>
        private void InternalContactChanged(Contact c, bool delete)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();

            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            if (delete)
            {
                formData.Add(new StringContent("yes"), "delete");
            }

            MemoryStream mymem = new MemoryStream();
            XmlTextWriter xmlwriter = new XmlTextWriter(mymem, Encoding.Unicode);
            xmlwriter.Formatting = Formatting.Indented;
            XmlSerializer xmlser = new XmlSerializer(c.GetType());
            xmlser.Serialize(xmlwriter, c);
            ByteArrayContent cont = new ByteArrayContent(mymem.GetBuffer());
            cont.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
            cont.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            cont.Headers.ContentDisposition.Name = "contact";
            cont.Headers.ContentDisposition.FileName = "contact.xml";
            formData.Add(cont);

            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/updatecontact";
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            ipClient.Timeout = new TimeSpan(0, 3, 0);
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait(); HttpResponseMessage ip = ipResult.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (delete == false)
                    {
                        Stream inputstream = ip.Content.ReadAsStreamAsync().Result;
                        /// We need to update the local copy with the ID have returned
                        XmlReader xmlreader = new XmlTextReader(inputstream);
                        xmlser = new XmlSerializer(typeof(Contact));
                        Contact rt = (Contact)xmlser.Deserialize(xmlreader);
                        xmlreader.Close();
                        if (c.ID == -1)
                        {
                            c.ID = rt.ID;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Unable to update contact group on the server due to an internal server error.");
                }
            }
            catch (Exception fe)
            {
                MessageBox.Show("Error connecting to the server.");
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                DisconnectFromServer();
            }
        }

        /// <summary>
        /// Enter ('\r') in the plate box runs the search; Handled stops the key from reaching the
        /// text box.
        /// </summary>
        private void tbNumberPlate_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                this.btSearch_Click(null, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds a query from the form, posts it to /client/getsearchresults and decodes the
        /// reply; it returns null after any failure. AllResults asks for every match (-1), as
        /// export does; otherwise it asks for one 1000-row page at ResultsPageNumber. It runs on
        /// worker threads.
        /// </summary>
        private DBSearchResults Search(bool AllResults)
        {
            DBSearchQueryParameters dbp = new DBSearchQueryParameters();
            //Cameras
            string cams = tbCameras.Text;
            // "[All Cameras]" leaves the camera list empty; a picked list such as "Gate 1,Gate 2"
            // becomes two entries.
            if (cams != "[All Cameras]")
            {
                char[] delims = new char[1];
                delims[0] = ',';
                string[] cams1 = cams.Split(delims);
                foreach (string cam in cams1)
                {
                    dbp.Cameras.Add(cam);
                }
            }
            //Dates and times
            dbp.Start = this.StartDateTime.Value;
            dbp.End = this.EndDateTime.Value;
            dbp.Color = this.ColorSearch;
            dbp.Make = this.MakeSearch;
            //Text
            dbp.UseRegularExpressions = true;
            if (AllResults)
            {
                dbp.MaximumResults = -1;
            }
            else
            {
                // One page is 1000 rows: page 2 skips 2000 rows and asks for the next 1000.
                dbp.ResultsToSkip = this.ResultsPageNumber * 1000;
                dbp.MaximumResults = 1000;
            }
            dbp.IncludeFrame = false;
            dbp.ExcludeResidents = this.cbExcludeResidents.Checked;
            string strtext = tbNumberPlate.Text;
            // Spaces are removed and "*" appended unless Exact Search is ticked or the text
            // already ends in "*": "CA 123" becomes "CA123*", and with Exact Search it becomes
            // "CA123".
            strtext = strtext.Replace(" ", "");
            if (!(strtext.EndsWith("*") || cbExactSearch.Checked))
            {
                strtext += "*";
            }
            dbp.NumberPlate = strtext;

            // The same format string is sent to the server as Compression and passed to the
            // decoder below, so both sides agree on gzipped binary.
            string format = "binary-gzip";

            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            formData.Add(new StringContent(format), "Compression");
            // The query goes as UTF-16 XML in a file part named "query".
            MemoryStream mymem = new MemoryStream();
            XmlTextWriter xmlwriter = new XmlTextWriter(mymem, Encoding.Unicode);
            xmlwriter.Formatting = Formatting.Indented;
            XmlSerializer xmlser = new XmlSerializer(dbp.GetType());
            xmlser.Serialize(xmlwriter, dbp);
            ByteArrayContent cont = new ByteArrayContent(mymem.GetBuffer());
            cont.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
            cont.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            cont.Headers.ContentDisposition.Name = "query";
            cont.Headers.ContentDisposition.FileName = "query.xml";
            formData.Add(cont);
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getsearchresults";

            DBSearchResults searchresults = null;
            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            // The search may take up to three minutes before the send fails.
            ipClient.Timeout = new TimeSpan(0, 3, 0);
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait();
                if (ipResult.Result != null)
                {
                    HttpResponseMessage ip = ipResult.Result;
                    if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        Task<Stream> postData2 = ip.Content.ReadAsStreamAsync();
                        postData2.Wait();
                        Stream inputstream = postData2.Result;
                        ip.Content.ToString();
                        searchresults = CompressedResultsHelperClass.GetServerResponse<DBSearchResults>(inputstream,
                                                     format);
                    }
                    else
                    {
                        MessageBox.Show("Unable to retrieve results from server due to a server error.");
                    }
                }
                else
                {
                    MessageBox.Show("Unable to retrieve results from server due to a server error.");
                }
            }
            catch (System.AggregateException ae)
            {
                // Wait and Result wrap failures, the timeout included, in AggregateException, so
                // send failures end here and leave the session connected; only other exceptions
                // take the branch below, which disconnects.
                MessageBox.Show("Query to the server timed out.");
                searchresults = null;
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, ae.Message, ae);
            }
            catch (Exception fe)
            {
                MessageBox.Show("Error connecting to server.");
                searchresults = null;
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                DisconnectFromServer();
            }
            return searchresults;
        }

        /// <summary>
        /// Replaces the grid with one DetectionDataGridViewRow per result. An empty page leaves the
        /// grid empty and shows "No results found." It must run on the UI thread.
        /// </summary>
        private void PopulateSearchResultsGrid(DBSearchResults searchresults)
        {
            gridDatabaseResults.Rows.Clear();

            if (searchresults.Results.Count == 0)
            {
                MessageBox.Show("No results found.");
                return;
            }

            //process each of the search strings in the query terms .
            foreach (DetectionResult ddr1 in searchresults.Results)
            {
                DetectionDataGridViewRow newrow = new DetectionDataGridViewRow();
                newrow.SetDetectionResult(ddr1);
                gridDatabaseResults.Rows.Add(newrow);
            }
        }

        /// <summary>
        /// Starts a new search from page 0. It refreshes time, make and colour from the controls,
        /// clears the grid, locks the controls and runs the query on a worker;
        /// QueryServerForSearchResults unlocks them afterwards.
        /// </summary>
        private void btSearch_Click(object sender, EventArgs e)
        {
            this.ResultsPageNumber = 0;
            // The handlers are called directly so that relative periods such as "Past 6 hours" are
            // measured from this click.
            this.cbTimePeriods_SelectedIndexChanged(null, null);
            this.cbVehicleMake_SelectedIndexChanged(null, null);
            this.cbVehicleColor_SelectedIndexChanged(null, null);
            gridDatabaseResults.Rows.Clear();
            this.panelSearchCriteria.Enabled = false;
            this.btSearch.Enabled = false;
            this.btnExport.Enabled = false;
            this.btnNext.Enabled = false;
            this.btnPrev.Enabled = false;
            TrackedThread thr = new TrackedThread(new ThreadStart(() =>
            {
                QueryServerForSearchResults(this);
            }));
            thr.Name = "Query search parameters";
            thr.Start();
        }

        /// <summary>
        /// Worker body for a search; it runs Search off the UI thread and shows the outcome through
        /// BeginInvoke.
        /// </summary>
        static public void QueryServerForSearchResults(object param)
        {
            ApplicationForm frm = (ApplicationForm)param;
            DBSearchResults searchresults = frm.Search(false);

            frm.BeginInvoke(new Action(() =>
            {
                if (searchresults != null)
                {
                    frm.PopulateSearchResultsGrid(searchresults);
                    // Next is enabled only for a full page: 1000 results turn it on, 999 turn it
                    // off. When the last page is exactly full, Next fetches an empty page, which
                    // shows "No results found."
                    frm.btnNext.Enabled = (searchresults.Results.Count >= 1000);
                    frm.btnPrev.Enabled = (frm.ResultsPageNumber > 0);
                }
                else
                {
                    frm.btnNext.Enabled = false;
                    frm.btnPrev.Enabled = false;
                }
                frm.btnExport.Enabled = true;
                frm.btSearch.Enabled = true;
                // The panel is unlocked only while still connected, so a disconnect during the
                // query leaves it locked.
                frm.panelSearchCriteria.Enabled = frm.IsConnected;
            }));
        }

        /// <summary>
        /// Locks the same controls and refreshes the same values as a search, but asks for every
        /// result and leaves the paging buttons alone.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            this.cbTimePeriods_SelectedIndexChanged(null, null);
            this.cbVehicleMake_SelectedIndexChanged(null, null);
            this.cbVehicleColor_SelectedIndexChanged(null, null);
            this.panelSearchCriteria.Enabled = false;
            this.btSearch.Enabled = false;
            this.btnExport.Enabled = false;
            TrackedThread thr = new TrackedThread(new ThreadStart(() =>
            {
                QueryServerForExportResults(this);
            }));
            thr.Name = "Query server for export";
            thr.Start();
        }
        /// <summary>
        /// Worker body for export. It fetches every result, then on the UI thread asks for a file
        /// name and writes the rows as CSV. Cancelling the dialog writes nothing, and the controls
        /// are unlocked in every case.
        /// </summary>
        static public void QueryServerForExportResults(object param)
        {
            ApplicationForm frm = (ApplicationForm)param;
            DBSearchResults searchresults = frm.Search(true);

            frm.BeginInvoke(new Action(() =>
            {
                if (searchresults != null)
                {
                    if (searchresults.Results.Count == 0)
                    {
                        MessageBox.Show("No results found.");
                    }
                    else
                    {
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            // The file is closed by the using block even when a write throws.
                            using (TextWriter tw = File.CreateText(sfd.FileName))
                            {
                                var csv = new CsvHelper.CsvWriter(tw);
                                csv.Configuration.Delimiter = ",";
                                csv.Configuration.Quote = '"';
                                csv.WriteField("Number Plate");
                                csv.WriteField("Date");
                                csv.WriteField("Server");
                                csv.WriteField("Camera");
                                csv.WriteField("Latitude");
                                csv.WriteField("Longitude");
                                csv.WriteField("Levels");
                                csv.WriteField("Verification Status");
                                csv.WriteField("Verification Time");
                                csv.WriteField("Verified By");
                                // Header row of ten column names; each result row follows it, one
                                // record per detection.
                                csv.NextRecord();

                                foreach (DetectionResult ddr1 in searchresults.Results)
                                {
                                    csv.WriteField(ddr1.NumberPlate);
                                    csv.WriteField(ddr1.DetectionTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                    csv.WriteField(ddr1.LPRServerName);
                                    csv.WriteField(ddr1.CameraName);
                                    csv.WriteField(ddr1.Latitude);
                                    csv.WriteField(ddr1.Longitude);
                                    List<int> llist = DetectionDatabase.CreateLevelsList(ddr1.Levels);
                                    csv.WriteField(DetectionDatabase.LevelString(llist));
                                    // Each of the three verification fields is written only when
                                    // it has a value: non-null status, a time other than
                                    // DateTime.MinValue, and a non-null verifier name.
                                    if (ddr1.VerificationStatus != null)
                                    {
                                        csv.WriteField(ddr1.VerificationStatus);
                                    }
                                    if (ddr1.VerificationTime != DateTime.MinValue)
                                    {
                                        csv.WriteField(ddr1.VerificationTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                    }
                                    if (ddr1.VerifierFullName != null)
                                    {
                                        csv.WriteField(ddr1.VerifierFullName);
                                    }
                                    csv.NextRecord();
                                }

                            }
                        }
                    }
                }
                frm.btnExport.Enabled = true;
                frm.btSearch.Enabled = true;
                frm.panelSearchCriteria.Enabled = true;
            }));
        }

        /// <summary>
        /// Moves back one page and runs the query again with the current form values; on page 0 it
        /// does nothing.
        /// </summary>
        private void btnPrev_Click(object sender, EventArgs e)
        {
            if (this.ResultsPageNumber >0)
            {
                this.panelSearchCriteria.Enabled = false;
                this.ResultsPageNumber--;
                TrackedThread thr = new TrackedThread(new ThreadStart(() =>
                {
                    QueryServerForPreviousResults(this);
                }));
                thr.Name = "Query for previous results";
                thr.Start();
            }
        }

        /// <summary>
        /// Worker body for the previous page; it shows the page and sets the paging buttons the
        /// same way as a new search.
        /// </summary>
        static public void QueryServerForPreviousResults(object param)
        {
            ApplicationForm frm = (ApplicationForm)param;
            DBSearchResults searchresults = frm.Search(false);

            frm.BeginInvoke(new Action(() =>
            {
                if (searchresults != null)
                {
                    frm.PopulateSearchResultsGrid(searchresults);
                    frm.btnNext.Enabled = (searchresults.Results.Count >= 1000);
                    frm.btnPrev.Enabled = (frm.ResultsPageNumber > 0);
                }
                else
                {
                    frm.btnNext.Enabled = false;
                    frm.btnPrev.Enabled = false;
                }
                frm.panelSearchCriteria.Enabled = true;
            }));
        }

        /// <summary>
        /// Moves forward one page before the query runs, so Search skips one more 1000-row block.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            this.panelSearchCriteria.Enabled = false;
            this.ResultsPageNumber++;
            TrackedThread thr = new TrackedThread(new ThreadStart(() =>
            {
                QueryServerForNextResults(this);
            }));
            thr.Name = "Query for next resulst";
            thr.Start();
        }

        /// <summary>
        /// Worker body for the next page; same handling as the previous page.
        /// </summary>
        public static void QueryServerForNextResults(object param)
        {
            ApplicationForm frm = (ApplicationForm)param;
            DBSearchResults searchresults = frm.Search(false);

            frm.BeginInvoke(new Action(() =>
            {
                if (searchresults != null)
                {
                    frm.PopulateSearchResultsGrid(searchresults);
                    frm.btnNext.Enabled = (searchresults.Results.Count >= 1000);
                    frm.btnPrev.Enabled = (frm.ResultsPageNumber > 0);
                }
                else
                {
                    frm.btnNext.Enabled = false;
                    frm.btnPrev.Enabled = false;
                }
                frm.panelSearchCriteria.Enabled = true;
            }));
        }

        /// <summary>
        /// One monitor window at a time: an open one is shown again, otherwise a new one is built
        /// with the current remote link, which may be null.
        /// </summary>
        private void monitorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DSMonitorForm != null)
            {
                DSMonitorForm.Show();
                return;
            }
            DSMonitorForm = new DataServerMonitorForm();
            DSMonitorForm.SetDataserverControlConnection(DataServerControlConnection);
            DSMonitorForm.FormClosed += DSMonitorForm_FormClosed;
            DSMonitorForm.Show();
        }

        /// <summary>
        /// Live monitoring stops when the window closes, and the field is cleared so the next
        /// Monitor click builds a new window.
        /// </summary>
        private void DSMonitorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (DataServerControlConnection != null)
            {
                DataServerControlConnection.StopRealtimeMonitoring();
            }
            DSMonitorForm = null;
        }

        /// <summary>
        /// Runs every 500 ms and reconnects the remote control socket after a lost link, at most
        /// once per 30 seconds. With the last attempt at 12:00:00 the next one starts on the first
        /// tick after 12:00:30; with DateTime.MinValue it starts on the next tick.
        /// </summary>
        private void HousekeepingTimer_Tick(object sender, EventArgs e)
        {
            if (DataServerConnectionStatus == DataServerRemoteControlClientClass.ConnectionStatusEnum.connectionlost)
            {
                if (DataServerRemoteControlLastConnectTime.AddSeconds(30) < DateTime.Now )
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.INFO, "Attempting to reconnect to dataserver remote port.");
                    // The time is stamped before the thread starts, so ticks during a slow connect
                    // do not start a second attempt.
                    DataServerRemoteControlLastConnectTime = DateTime.Now;
                    LPRCommon.Utility.SystemTools.TrackedThread thread = new LPRCommon.Utility.SystemTools.TrackedThread(new ThreadStart(() =>
                    {
                        // The new link is built and connected on a worker thread; success comes
                        // back as a connected status event, which restores the menus and the
                        // stored status.
                        DataServerControlConnection = new DataServerRemoteControlClientClass();
                        DataServerControlConnection.NewDetection += DataServerControlConnection_NewDetection;
                        DataServerControlConnection.NewLogMessage += DataServerControlConnection_NewLogMessage;
                        DataServerControlConnection.ConnectionStatusEvent += DataServerControlConnection_ConnectionStatus;
                        DataServerControlConnection.DataServerConfiguration += DataServerControlConnection_DataServerConfiguration;
                        DataServerControlConnection.ClientConfigurationInformation += DataServerControlConnection_ClientConfigurationInformation;
                        DataServerControlConnection.Connect(CurrentDataServerConf.Server, (int)(CurrentDataServerConf.RemoteManagerPort), CurrentDataServerConf.Username, CurrentDataServerConf.Password);
                    }));
                    thread.Name = "Data server connection";
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Asks the server for its configuration, and only over a connected remote link; the reply
        /// opens the dialog through DataServerControlConnection_DataServerConfiguration.
        /// </summary>
        private void configureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.DataServerControlConnection == null)
            {
                return;
            }
            if (DataServerControlConnection.ConnectionStatus != DataServerRemoteControlClientClass.ConnectionStatusEnum.connected)
            {
                return;
            }
            DataServerControlConnection.GetDataServerConfiguration();
        }

        /// <summary>
        /// The VOI detection report needs a connected remote link, which the report form uses to
        /// fetch its data.
        /// </summary>
        private void vOIDetectionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.DataServerControlConnection == null)
            {
                return;
            }
            if (DataServerControlConnection.ConnectionStatus != DataServerRemoteControlClientClass.ConnectionStatusEnum.connected)
            {
                return;
            }
            LPRCommon.Reporting.Forms.VOIDetectionReportForm reportform = new LPRCommon.Reporting.Forms.VOIDetectionReportForm(this.DataServerControlConnection);
            reportform.ShowDialog();

        }

        /// <summary>
        /// The camera reads report needs a connected remote link, which the report form uses to
        /// fetch its data.
        /// </summary>
        private void cameraReadsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.DataServerControlConnection == null)
            {
                return;
            }
            if (DataServerControlConnection.ConnectionStatus != DataServerRemoteControlClientClass.ConnectionStatusEnum.connected)
            {
                return;
            }
            LPRCommon.Reporting.Forms.CameraReadsReportForm reportform = new LPRCommon.Reporting.Forms.CameraReadsReportForm(this.DataServerControlConnection);
            reportform.ShowDialog();
        }

        /// <summary>
        /// Finds the forum whose GUID-based entry name matches the clicked item, then brings its
        /// existing window forward or opens a new one and records it in ForumWindows.
        /// </summary>
        private void openForumToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var toolClicked = sender as System.Windows.Forms.ToolStripMenuItem;

            if (toolClicked != null)
            {
                foreach (LPRCommon.Config.PhpBBForumClass forum in this.ClientStartupInformation.Forums)
                {
                    if (toolClicked.Name == ("openForumToolStripMenuItem_" + forum.GUID))
                    {
                        //Does a window for the forum exist yet?
                        var foundWindow = this.ForumWindows.FindIndex(entry => entry.Key == forum.GUID);
                        if (foundWindow == -1)
                        {
                            //create a new forum window
                            var newForumWindow = new LPRCommon.UI.ClientForms.ForumForm(forum);
                            newForumWindow.FormClosing += ForumWindow_FormClosing;
                            this.ForumWindows.Add(new KeyValuePair<Guid, ForumForm>(forum.GUID, newForumWindow));
                            newForumWindow.Show();
                        }
                        else
                        {
                            //forum page window exists so bring it to the front and show it
                            var foundForumWindow = this.ForumWindows[foundWindow].Value as Control;
                            foundForumWindow.BringToFront();
                            foundForumWindow.Show();
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the handler and removes the window's entry, so the next click on that forum
        /// opens a new window.
        /// </summary>
        private void ForumWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            var frm = sender as LPRCommon.UI.ClientForms.ForumForm;
            if (frm != null)
            {
                frm.FormClosing -= ForumWindow_FormClosing;
                //remove from the forum window list
                var foundWindow = this.ForumWindows.FindIndex(entry => entry.Key == frm.Forum.GUID);
                if (foundWindow != -1)
                {
                    this.ForumWindows.RemoveAt(foundWindow);
                }
                frm = null;
            }
        }

        /// <summary>
        /// Each forum template change or deletion in the dialog is sent to the server at once; the
        /// handlers are attached only while the dialog is open.
        /// </summary>
        private void forumTemplatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<PhpBBTemplateClass> lstTemplates = this.GetForumTemplates();
            if (lstTemplates != null)
            {
                PhpBBTemplateListForm frm = new PhpBBTemplateListForm(lstTemplates);
                frm.ForumTemplateChanged += Frm_ForumTemplateChanged;
                frm.ForumTemplateDeleted += Frm_ForumTemplateDeleted;
                frm.ShowDialog();
                frm.ForumTemplateChanged -= Frm_ForumTemplateChanged;
                frm.ForumTemplateDeleted -= Frm_ForumTemplateDeleted;
            }
        }

        private void Frm_ForumTemplateDeleted(PhpBBTemplateClass template)
        {
            this.UpdateForumTemplate(template, true);
        }

        private void Frm_ForumTemplateChanged(PhpBBTemplateClass template)
        {
            this.UpdateForumTemplate(template, false);
        }

        /// <summary>
        /// Returns the forum templates on the server. A non-OK reply gives an empty list, and an
        /// exception gives null and disconnects; the menu handler opens no dialog for null.
        /// </summary>
        public List<PhpBBTemplateClass> GetForumTemplates()
        {
            List<PhpBBTemplateClass> templates = new List<PhpBBTemplateClass>();

            MultipartFormDataContent formData = new MultipartFormDataContent();

            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/getforumtemplates";

            HttpClient ipClient = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, urlstring);
                msg.Headers.ExpectContinue = false;
                msg.Content = formData;
                Task<HttpResponseMessage> ipResult = ipClient.SendAsync(msg);
                ipResult.Wait(); HttpResponseMessage ip = ipResult.Result;
                string res = ip.Content.ToString(); Task<Stream> sres = ip.Content.ReadAsStreamAsync(); Stream inputstream = sres.Result;
                if (ip.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    XmlReader xmlreader = new XmlTextReader(inputstream);
                    XmlSerializer xmlser = new XmlSerializer(templates.GetType());
                    templates = (List<PhpBBTemplateClass>)xmlser.Deserialize(xmlreader);
                    xmlreader.Close();
                }
            }
            catch (Exception fe)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                templates = null;
                DisconnectFromServer();
            }

            return templates;
        }

        /// <summary>
        /// Sends one forum template as an XML part named "forumtemplate" with Delete "yes" or "no".
        /// A failure status shows a message; an exception logs and disconnects.
        /// </summary>
        public void UpdateForumTemplate(PhpBBTemplateClass template, bool delete)
        {
            MultipartFormDataContent formData = new MultipartFormDataContent();
            formData.Add(new StringContent(Program.CurrentUser.Username), "Username");
            formData.Add(new StringContent(Program.CurrentUser.Password), "Password");
            if (delete)
            {
                formData.Add(new StringContent("yes"), "Delete");
            }
            else
            {
                formData.Add(new StringContent("no"), "Delete");
            }
            MemoryStream mymem = new MemoryStream();
            XmlTextWriter xmlwriter = new XmlTextWriter(mymem, Encoding.Unicode);
            xmlwriter.Formatting = Formatting.Indented;
            XmlSerializer xmlser = new XmlSerializer(template.GetType());
            xmlser.Serialize(xmlwriter, template);
            ByteArrayContent cont = new ByteArrayContent(mymem.GetBuffer());
            cont.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("app/xml");
            cont.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            cont.Headers.ContentDisposition.Name = "forumtemplate";
            cont.Headers.ContentDisposition.FileName = "forumtemplate.xml";
            formData.Add(cont);

            string urlstring = "http://" + CurrentDataServerConf.Server;
            if (CurrentDataServerConf.Port != 80 && CurrentDataServerConf.Port != 0)
            {
                urlstring += ":" + CurrentDataServerConf.Port.ToString();
            }
            urlstring += "/client/updateforumtemplate";
            HttpClient client = new HttpClient();
            try
            {
                HttpResponseMessage result = client.PostAsync(urlstring, formData).Result;
                result.Content.ReadAsStreamAsync().Wait();
                if (result.IsSuccessStatusCode == false)
                {
                    MessageBox.Show("Unable to save the changes to the server.");
                }
            }
            catch (Exception fe)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, fe.Message, fe);
                DisconnectFromServer();
            }
        }

        /// <summary>
        /// The camera status report needs a connected remote link, which the report form uses to
        /// fetch its data.
        /// </summary>
        private void cameraStatusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.DataServerControlConnection == null)
            {
                return;
            }
            if (DataServerControlConnection.ConnectionStatus != DataServerRemoteControlClientClass.ConnectionStatusEnum.connected)
            {
                return;
            }
            LPRCommon.Reporting.Forms.CameraStatusReportForm reportform = new LPRCommon.Reporting.Forms.CameraStatusReportForm(this.DataServerControlConnection);
            reportform.ShowDialog();
        }

        /// <summary>
        /// The per-camera VOI detection report needs a connected remote link, which the report form
        /// uses to fetch its data.
        /// </summary>
        private void vOIDetectionsCameraToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.DataServerControlConnection == null)
            {
                return;
            }
            if (DataServerControlConnection.ConnectionStatus != DataServerRemoteControlClientClass.ConnectionStatusEnum.connected)
            {
                return;
            }
            LPRCommon.Reporting.Forms.CameraVOIDetectionReportForm reportform = new LPRCommon.Reporting.Forms.CameraVOIDetectionReportForm(DataServerControlConnection);
            reportform.ShowDialog();
        }

        /// <summary>
        /// Passes DataServerControlConnection as it stands, null included, together with the
        /// current user.
        /// </summary>
        private void ignoreListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LPRCommon.UI.ClientForms.VehicleIgnoreListForm frm = new LPRCommon.UI.ClientForms.VehicleIgnoreListForm(DataServerControlConnection, Program.CurrentUser);
            frm.ShowDialog();
        }

        /// <summary>
        /// Lower-cases the entry, so "[ALL]" becomes "[all]". An item must be selected; at login
        /// PopulateAutocompleteSuggestions selects index 0.
        /// </summary>
        private void cbVehicleColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ColorSearch = cbVehicleColor.SelectedItem.ToString().ToLower();
        }

        /// <summary>
        /// Lower-cases the entry, so "[ALL]" becomes "[all]"; like the colour handler, it needs a
        /// selected item.
        /// </summary>
        private void cbVehicleMake_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.MakeSearch = cbVehicleMake.SelectedItem.ToString().ToLower();
        }

        /// <summary>
        /// Disposes the component container that holds the housekeeping timer, then the form
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The order of the period items makes index 0 "Past 6 hours", and both
        /// filter combos start with "[ALL]". The housekeeping timer runs every 500 ms from
        /// construction, and the results grid selects one whole row at a time.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationForm));
            this.panelSearchCriteria = new System.Windows.Forms.Panel();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.cbExcludeResidents = new System.Windows.Forms.CheckBox();
            this.btnCameraSelect = new System.Windows.Forms.Button();
            this.tbCameras = new System.Windows.Forms.TextBox();
            this.cbExactSearch = new System.Windows.Forms.CheckBox();
            this.btSearch = new System.Windows.Forms.Button();
            this.cbTimePeriods = new System.Windows.Forms.ComboBox();
            this.EndDateTime = new System.Windows.Forms.DateTimePicker();
            this.StartDateTime = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbNumberPlate = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbVehicleColor = new System.Windows.Forms.ComboBox();
            this.cbVehicleMake = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gridDatabaseResults = new System.Windows.Forms.DataGridView();
            this.DetectionTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NumberPlate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Camera = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Levels = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.serverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userManagementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alertsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notificationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.displayPopupWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mailTemplatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forumTemplatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contactsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vehiclesOfInterestToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.localVehiclesOfInterestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteVehiclesOfInterestToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ignoreListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.monitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cameraReadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vOIDetectionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vOIDetectionsCameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cameraStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel3 = new System.Windows.Forms.Panel();
            this.detectionDisplayControl1 = new LPRCommon.UI.DetectionDisplayControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblServerName = new System.Windows.Forms.Label();
            this.HousekeepingTimer = new System.Windows.Forms.Timer(this.components);
            this.panelSearchCriteria.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridDatabaseResults)).BeginInit();
            this.panel1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelSearchCriteria
            // 
            this.panelSearchCriteria.BackColor = System.Drawing.SystemColors.Control;
            this.panelSearchCriteria.Controls.Add(this.cbVehicleMake);
            this.panelSearchCriteria.Controls.Add(this.btnNext);
            this.panelSearchCriteria.Controls.Add(this.label7);
            this.panelSearchCriteria.Controls.Add(this.btnPrev);
            this.panelSearchCriteria.Controls.Add(this.label6);
            this.panelSearchCriteria.Controls.Add(this.cbVehicleColor);
            this.panelSearchCriteria.Controls.Add(this.btnExport);
            this.panelSearchCriteria.Controls.Add(this.cbExcludeResidents);
            this.panelSearchCriteria.Controls.Add(this.btnCameraSelect);
            this.panelSearchCriteria.Controls.Add(this.tbCameras);
            this.panelSearchCriteria.Controls.Add(this.cbExactSearch);
            this.panelSearchCriteria.Controls.Add(this.btSearch);
            this.panelSearchCriteria.Controls.Add(this.cbTimePeriods);
            this.panelSearchCriteria.Controls.Add(this.EndDateTime);
            this.panelSearchCriteria.Controls.Add(this.StartDateTime);
            this.panelSearchCriteria.Controls.Add(this.label4);
            this.panelSearchCriteria.Controls.Add(this.label5);
            this.panelSearchCriteria.Controls.Add(this.label3);
            this.panelSearchCriteria.Controls.Add(this.label2);
            this.panelSearchCriteria.Controls.Add(this.tbNumberPlate);
            this.panelSearchCriteria.Controls.Add(this.label1);
            this.panelSearchCriteria.Location = new System.Drawing.Point(0, 34);
            this.panelSearchCriteria.Margin = new System.Windows.Forms.Padding(4);
            this.panelSearchCriteria.Name = "panelSearchCriteria";
            this.panelSearchCriteria.Size = new System.Drawing.Size(709, 209);
            this.panelSearchCriteria.TabIndex = 1;
            // 
            // btnNext
            // 
            this.btnNext.Enabled = false;
            this.btnNext.Location = new System.Drawing.Point(516, 106);
            this.btnNext.Margin = new System.Windows.Forms.Padding(4);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(72, 28);
            this.btnNext.TabIndex = 12;
            this.btnNext.Text = "Next >>";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPrev
            // 
            this.btnPrev.Enabled = false;
            this.btnPrev.Location = new System.Drawing.Point(436, 106);
            this.btnPrev.Margin = new System.Windows.Forms.Padding(4);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(72, 28);
            this.btnPrev.TabIndex = 12;
            this.btnPrev.Text = "<< Prev";
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(619, 106);
            this.btnExport.Margin = new System.Windows.Forms.Padding(4);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(88, 28);
            this.btnExport.TabIndex = 11;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // cbExcludeResidents
            // 
            this.cbExcludeResidents.AutoSize = true;
            this.cbExcludeResidents.Location = new System.Drawing.Point(495, 15);
            this.cbExcludeResidents.Margin = new System.Windows.Forms.Padding(4);
            this.cbExcludeResidents.Name = "cbExcludeResidents";
            this.cbExcludeResidents.Size = new System.Drawing.Size(146, 21);
            this.cbExcludeResidents.TabIndex = 10;
            this.cbExcludeResidents.Text = "Exclude Residents";
            this.cbExcludeResidents.UseVisualStyleBackColor = true;
            // 
            // btnCameraSelect
            // 
            this.btnCameraSelect.Location = new System.Drawing.Point(421, 43);
            this.btnCameraSelect.Margin = new System.Windows.Forms.Padding(4);
            this.btnCameraSelect.Name = "btnCameraSelect";
            this.btnCameraSelect.Size = new System.Drawing.Size(41, 25);
            this.btnCameraSelect.TabIndex = 9;
            this.btnCameraSelect.Text = "...";
            this.btnCameraSelect.UseVisualStyleBackColor = true;
            this.btnCameraSelect.Click += new System.EventHandler(this.btnCameraSelect_Click);
            // 
            // tbCameras
            // 
            this.tbCameras.Location = new System.Drawing.Point(325, 74);
            this.tbCameras.Margin = new System.Windows.Forms.Padding(4);
            this.tbCameras.Name = "tbCameras";
            this.tbCameras.ReadOnly = true;
            this.tbCameras.Size = new System.Drawing.Size(380, 22);
            this.tbCameras.TabIndex = 8;
            // 
            // cbExactSearch
            // 
            this.cbExactSearch.AutoSize = true;
            this.cbExactSearch.Location = new System.Drawing.Point(323, 15);
            this.cbExactSearch.Margin = new System.Windows.Forms.Padding(4);
            this.cbExactSearch.Name = "cbExactSearch";
            this.cbExactSearch.Size = new System.Drawing.Size(146, 21);
            this.cbExactSearch.TabIndex = 1;
            this.cbExactSearch.Text = "Exact Search Only";
            this.cbExactSearch.UseVisualStyleBackColor = true;
            // 
            // btSearch
            // 
            this.btSearch.Location = new System.Drawing.Point(325, 106);
            this.btSearch.Margin = new System.Windows.Forms.Padding(4);
            this.btSearch.Name = "btSearch";
            this.btSearch.Size = new System.Drawing.Size(103, 28);
            this.btSearch.TabIndex = 7;
            this.btSearch.Text = "Search";
            this.btSearch.UseVisualStyleBackColor = true;
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            // 
            // cbTimePeriods
            // 
            this.cbTimePeriods.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTimePeriods.FormattingEnabled = true;
            this.cbTimePeriods.Items.AddRange(new object[] {
            "Past 6 hours",
            "Past 24 hours",
            "Yesterday",
            "Last Week",
            "Last Month",
            "Custom"});
            this.cbTimePeriods.Location = new System.Drawing.Point(116, 43);
            this.cbTimePeriods.Margin = new System.Windows.Forms.Padding(4);
            this.cbTimePeriods.Name = "cbTimePeriods";
            this.cbTimePeriods.Size = new System.Drawing.Size(176, 24);
            this.cbTimePeriods.TabIndex = 2;
            this.cbTimePeriods.SelectedIndexChanged += new System.EventHandler(this.cbTimePeriods_SelectedIndexChanged);
            // 
            // EndDateTime
            // 
            this.EndDateTime.CustomFormat = "dd/MM/yyyy HH:mm";
            this.EndDateTime.Enabled = false;
            this.EndDateTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.EndDateTime.Location = new System.Drawing.Point(116, 113);
            this.EndDateTime.Margin = new System.Windows.Forms.Padding(4);
            this.EndDateTime.Name = "EndDateTime";
            this.EndDateTime.Size = new System.Drawing.Size(176, 22);
            this.EndDateTime.TabIndex = 6;
            // 
            // StartDateTime
            // 
            this.StartDateTime.CustomFormat = "dd/MM/yyyy HH:mm";
            this.StartDateTime.Enabled = false;
            this.StartDateTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.StartDateTime.Location = new System.Drawing.Point(116, 79);
            this.StartDateTime.Margin = new System.Windows.Forms.Padding(4);
            this.StartDateTime.Name = "StartDateTime";
            this.StartDateTime.Size = new System.Drawing.Size(176, 22);
            this.StartDateTime.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 116);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 17);
            this.label4.TabIndex = 0;
            this.label4.Text = "End";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(321, 48);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 17);
            this.label5.TabIndex = 0;
            this.label5.Text = "Cameras";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 82);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 17);
            this.label3.TabIndex = 0;
            this.label3.Text = "Start";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 48);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 17);
            this.label2.TabIndex = 0;
            this.label2.Text = "Time Period";
            // 
            // tbNumberPlate
            // 
            this.tbNumberPlate.Location = new System.Drawing.Point(116, 12);
            this.tbNumberPlate.Margin = new System.Windows.Forms.Padding(4);
            this.tbNumberPlate.Name = "tbNumberPlate";
            this.tbNumberPlate.Size = new System.Drawing.Size(176, 22);
            this.tbNumberPlate.TabIndex = 0;
            this.tbNumberPlate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbNumberPlate_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 16);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Number Plate";
            // 
            // cbVehicleColor
            // 
            this.cbVehicleColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVehicleColor.FormattingEnabled = true;
            this.cbVehicleColor.Items.AddRange(new object[] {
            "[ALL]",
            "beige",
            "black",
            "blue",
            "brown",
            "gold",
            "gray",
            "maroon",
            "navy",
            "olive",
            "orange",
            "purple",
            "red",
            "silver",
            "teal",
            "white"});
            this.cbVehicleColor.Location = new System.Drawing.Point(116, 144);
            this.cbVehicleColor.Name = "cbVehicleColor";
            this.cbVehicleColor.Size = new System.Drawing.Size(121, 24);
            this.cbVehicleColor.TabIndex = 8;
            this.cbVehicleColor.SelectedIndexChanged += new System.EventHandler(this.cbVehicleColor_SelectedIndexChanged);
            // 
            // cbVehicleMake
            // 
            this.cbVehicleMake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVehicleMake.FormattingEnabled = true;
            this.cbVehicleMake.Items.AddRange(new object[] {
            "[ALL]",
            "alpha romeo",
            "audi",
            "bmw",
            "chevrolet",
            "citroen",
            "fiat",
            "ford",
            "haval",
            "honda",
            "hyundai",
            "isuzu",
            "jaguar",
            "jeep",
            "kia",
            "land rover",
            "lexus",
            "mahindra",
            "maserati",
            "mazda",
            "mercedes",
            "mini",
            "mitsubishi",
            "nissan",
            "opel",
            "peugeot",
            "porsche",
            "range rover",
            "renault",
            "subaru",
            "suzuki",
            "tata",
            "toyota",
            "volkswagen",
            "volvo"});
            this.cbVehicleMake.Location = new System.Drawing.Point(116, 177);
            this.cbVehicleMake.Name = "cbVehicleMake";
            this.cbVehicleMake.Size = new System.Drawing.Size(121, 24);
            this.cbVehicleMake.TabIndex = 10;
            this.cbVehicleMake.SelectedIndexChanged += new System.EventHandler(this.cbVehicleMake_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 177);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(42, 17);
            this.label7.TabIndex = 9;
            this.label7.Text = "Make";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 149);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(41, 17);
            this.label6.TabIndex = 7;
            this.label6.Text = "Color";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gridDatabaseResults);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel3);
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.splitContainer1.Size = new System.Drawing.Size(1668, 778);
            this.splitContainer1.SplitterDistance = 559;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 2;
            // 
            // gridDatabaseResults
            // 
            this.gridDatabaseResults.AllowUserToAddRows = false;
            this.gridDatabaseResults.AllowUserToDeleteRows = false;
            this.gridDatabaseResults.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridDatabaseResults.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.gridDatabaseResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridDatabaseResults.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DetectionTime,
            this.NumberPlate,
            this.Camera,
            this.Levels});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridDatabaseResults.DefaultCellStyle = dataGridViewCellStyle2;
            this.gridDatabaseResults.Location = new System.Drawing.Point(0, 251);
            this.gridDatabaseResults.Margin = new System.Windows.Forms.Padding(4);
            this.gridDatabaseResults.MultiSelect = false;
            this.gridDatabaseResults.Name = "gridDatabaseResults";
            this.gridDatabaseResults.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridDatabaseResults.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.gridDatabaseResults.RowHeadersVisible = false;
            this.gridDatabaseResults.RowHeadersWidth = 51;
            this.gridDatabaseResults.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridDatabaseResults.Size = new System.Drawing.Size(740, 522);
            this.gridDatabaseResults.TabIndex = 0;
            this.gridDatabaseResults.SelectionChanged += new System.EventHandler(this.gridDatabaseResults_SelectionChanged);
            // 
            // DetectionTime
            // 
            this.DetectionTime.HeaderText = "Time";
            this.DetectionTime.MinimumWidth = 6;
            this.DetectionTime.Name = "DetectionTime";
            this.DetectionTime.ReadOnly = true;
            this.DetectionTime.Width = 120;
            // 
            // NumberPlate
            // 
            this.NumberPlate.HeaderText = "# Plate";
            this.NumberPlate.MinimumWidth = 6;
            this.NumberPlate.Name = "NumberPlate";
            this.NumberPlate.ReadOnly = true;
            this.NumberPlate.Width = 125;
            // 
            // Camera
            // 
            this.Camera.HeaderText = "Camera";
            this.Camera.MinimumWidth = 6;
            this.Camera.Name = "Camera";
            this.Camera.ReadOnly = true;
            this.Camera.Width = 230;
            // 
            // Levels
            // 
            this.Levels.HeaderText = "Levels";
            this.Levels.MinimumWidth = 6;
            this.Levels.Name = "Levels";
            this.Levels.ReadOnly = true;
            this.Levels.Width = 125;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panelSearchCriteria);
            this.panel1.Controls.Add(this.menuStrip1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(695, 1212);
            this.panel1.TabIndex = 6;
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.serverToolStripMenuItem,
            this.alertsToolStripMenuItem,
            this.vehiclesOfInterestToolStripMenuItem1,
            this.dataServerToolStripMenuItem,
            this.reportsToolStripMenuItem,
            this.forumToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.menuStrip1.Size = new System.Drawing.Size(695, 28);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // serverToolStripMenuItem
            // 
            this.serverToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.userManagementToolStripMenuItem});
            this.serverToolStripMenuItem.Name = "serverToolStripMenuItem";
            this.serverToolStripMenuItem.Size = new System.Drawing.Size(64, 24);
            this.serverToolStripMenuItem.Text = "Server";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(213, 26);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // userManagementToolStripMenuItem
            // 
            this.userManagementToolStripMenuItem.Enabled = false;
            this.userManagementToolStripMenuItem.Name = "userManagementToolStripMenuItem";
            this.userManagementToolStripMenuItem.Size = new System.Drawing.Size(213, 26);
            this.userManagementToolStripMenuItem.Text = "User Management";
            this.userManagementToolStripMenuItem.Visible = false;
            this.userManagementToolStripMenuItem.Click += new System.EventHandler(this.userManagementToolStripMenuItem_Click);
            // 
            // alertsToolStripMenuItem
            // 
            this.alertsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.notificationsToolStripMenuItem,
            this.displayPopupWindowToolStripMenuItem,
            this.mailTemplatesToolStripMenuItem,
            this.forumTemplatesToolStripMenuItem,
            this.contactsToolStripMenuItem});
            this.alertsToolStripMenuItem.Name = "alertsToolStripMenuItem";
            this.alertsToolStripMenuItem.Size = new System.Drawing.Size(108, 24);
            this.alertsToolStripMenuItem.Text = "Notifications";
            this.alertsToolStripMenuItem.Visible = false;
            // 
            // notificationsToolStripMenuItem
            // 
            this.notificationsToolStripMenuItem.Enabled = false;
            this.notificationsToolStripMenuItem.Name = "notificationsToolStripMenuItem";
            this.notificationsToolStripMenuItem.Size = new System.Drawing.Size(236, 26);
            this.notificationsToolStripMenuItem.Text = "Setup";
            this.notificationsToolStripMenuItem.Visible = false;
            this.notificationsToolStripMenuItem.Click += new System.EventHandler(this.notificationsToolStripMenuItem_Click);
            // 
            // displayPopupWindowToolStripMenuItem
            // 
            this.displayPopupWindowToolStripMenuItem.Enabled = false;
            this.displayPopupWindowToolStripMenuItem.Name = "displayPopupWindowToolStripMenuItem";
            this.displayPopupWindowToolStripMenuItem.Size = new System.Drawing.Size(236, 26);
            this.displayPopupWindowToolStripMenuItem.Text = "Display Alert Window";
            this.displayPopupWindowToolStripMenuItem.Visible = false;
            this.displayPopupWindowToolStripMenuItem.Click += new System.EventHandler(this.displayPopupWindowToolStripMenuItem_Click);
            // 
            // mailTemplatesToolStripMenuItem
            // 
            this.mailTemplatesToolStripMenuItem.Enabled = false;
            this.mailTemplatesToolStripMenuItem.Name = "mailTemplatesToolStripMenuItem";
            this.mailTemplatesToolStripMenuItem.Size = new System.Drawing.Size(236, 26);
            this.mailTemplatesToolStripMenuItem.Text = "Mail Templates";
            this.mailTemplatesToolStripMenuItem.Visible = false;
            this.mailTemplatesToolStripMenuItem.Click += new System.EventHandler(this.mailTemplatesToolStripMenuItem_Click);
            // 
            // forumTemplatesToolStripMenuItem
            // 
            this.forumTemplatesToolStripMenuItem.Name = "forumTemplatesToolStripMenuItem";
            this.forumTemplatesToolStripMenuItem.Size = new System.Drawing.Size(236, 26);
            this.forumTemplatesToolStripMenuItem.Text = "Forum Templates";
            this.forumTemplatesToolStripMenuItem.Click += new System.EventHandler(this.forumTemplatesToolStripMenuItem_Click);
            // 
            // contactsToolStripMenuItem
            // 
            this.contactsToolStripMenuItem.Enabled = false;
            this.contactsToolStripMenuItem.Name = "contactsToolStripMenuItem";
            this.contactsToolStripMenuItem.Size = new System.Drawing.Size(236, 26);
            this.contactsToolStripMenuItem.Text = "Contacts";
            this.contactsToolStripMenuItem.Visible = false;
            this.contactsToolStripMenuItem.Click += new System.EventHandler(this.contactsToolStripMenuItem_Click);
            // 
            // vehiclesOfInterestToolStripMenuItem1
            // 
            this.vehiclesOfInterestToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localVehiclesOfInterestToolStripMenuItem,
            this.remoteVehiclesOfInterestToolStripMenuItem1,
            this.ignoreListToolStripMenuItem});
            this.vehiclesOfInterestToolStripMenuItem1.Name = "vehiclesOfInterestToolStripMenuItem1";
            this.vehiclesOfInterestToolStripMenuItem1.Size = new System.Drawing.Size(147, 24);
            this.vehiclesOfInterestToolStripMenuItem1.Text = "Vehicles of Interest";
            this.vehiclesOfInterestToolStripMenuItem1.Visible = false;
            // 
            // localVehiclesOfInterestToolStripMenuItem
            // 
            this.localVehiclesOfInterestToolStripMenuItem.Enabled = false;
            this.localVehiclesOfInterestToolStripMenuItem.Name = "localVehiclesOfInterestToolStripMenuItem";
            this.localVehiclesOfInterestToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.localVehiclesOfInterestToolStripMenuItem.Text = "Local Vehicles of Interest";
            this.localVehiclesOfInterestToolStripMenuItem.Visible = false;
            this.localVehiclesOfInterestToolStripMenuItem.Click += new System.EventHandler(this.localVehiclesOfInterestToolStripMenuItem_Click);
            // 
            // remoteVehiclesOfInterestToolStripMenuItem1
            // 
            this.remoteVehiclesOfInterestToolStripMenuItem1.Enabled = false;
            this.remoteVehiclesOfInterestToolStripMenuItem1.Name = "remoteVehiclesOfInterestToolStripMenuItem1";
            this.remoteVehiclesOfInterestToolStripMenuItem1.Size = new System.Drawing.Size(272, 26);
            this.remoteVehiclesOfInterestToolStripMenuItem1.Text = "Remote Vehicles of Interest";
            this.remoteVehiclesOfInterestToolStripMenuItem1.Visible = false;
            this.remoteVehiclesOfInterestToolStripMenuItem1.Click += new System.EventHandler(this.remoteVehiclesOfInterestToolStripMenuItem1_Click);
            // 
            // ignoreListToolStripMenuItem
            // 
            this.ignoreListToolStripMenuItem.Enabled = false;
            this.ignoreListToolStripMenuItem.Name = "ignoreListToolStripMenuItem";
            this.ignoreListToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.ignoreListToolStripMenuItem.Text = "Ignore List";
            this.ignoreListToolStripMenuItem.Visible = false;
            this.ignoreListToolStripMenuItem.Click += new System.EventHandler(this.ignoreListToolStripMenuItem_Click);
            // 
            // dataServerToolStripMenuItem
            // 
            this.dataServerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.monitorToolStripMenuItem,
            this.configureToolStripMenuItem});
            this.dataServerToolStripMenuItem.Name = "dataServerToolStripMenuItem";
            this.dataServerToolStripMenuItem.Size = new System.Drawing.Size(100, 24);
            this.dataServerToolStripMenuItem.Text = "Data Server";
            this.dataServerToolStripMenuItem.Visible = false;
            // 
            // monitorToolStripMenuItem
            // 
            this.monitorToolStripMenuItem.Name = "monitorToolStripMenuItem";
            this.monitorToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            this.monitorToolStripMenuItem.Text = "Monitor";
            this.monitorToolStripMenuItem.Click += new System.EventHandler(this.monitorToolStripMenuItem_Click);
            // 
            // configureToolStripMenuItem
            // 
            this.configureToolStripMenuItem.Name = "configureToolStripMenuItem";
            this.configureToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            this.configureToolStripMenuItem.Text = "Configure";
            this.configureToolStripMenuItem.Click += new System.EventHandler(this.configureToolStripMenuItem_Click);
            // 
            // reportsToolStripMenuItem
            // 
            this.reportsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cameraReadsToolStripMenuItem,
            this.vOIDetectionsToolStripMenuItem,
            this.vOIDetectionsCameraToolStripMenuItem,
            this.cameraStatusToolStripMenuItem});
            this.reportsToolStripMenuItem.Name = "reportsToolStripMenuItem";
            this.reportsToolStripMenuItem.Size = new System.Drawing.Size(74, 24);
            this.reportsToolStripMenuItem.Text = "Reports";
            this.reportsToolStripMenuItem.Visible = false;
            // 
            // cameraReadsToolStripMenuItem
            // 
            this.cameraReadsToolStripMenuItem.Name = "cameraReadsToolStripMenuItem";
            this.cameraReadsToolStripMenuItem.Size = new System.Drawing.Size(248, 26);
            this.cameraReadsToolStripMenuItem.Text = "Camera Reads";
            this.cameraReadsToolStripMenuItem.Click += new System.EventHandler(this.cameraReadsToolStripMenuItem_Click);
            // 
            // vOIDetectionsToolStripMenuItem
            // 
            this.vOIDetectionsToolStripMenuItem.Name = "vOIDetectionsToolStripMenuItem";
            this.vOIDetectionsToolStripMenuItem.Size = new System.Drawing.Size(248, 26);
            this.vOIDetectionsToolStripMenuItem.Text = "VOI Detections";
            this.vOIDetectionsToolStripMenuItem.Click += new System.EventHandler(this.vOIDetectionsToolStripMenuItem_Click);
            // 
            // vOIDetectionsCameraToolStripMenuItem
            // 
            this.vOIDetectionsCameraToolStripMenuItem.Name = "vOIDetectionsCameraToolStripMenuItem";
            this.vOIDetectionsCameraToolStripMenuItem.Size = new System.Drawing.Size(248, 26);
            this.vOIDetectionsCameraToolStripMenuItem.Text = "VOI Detections/Camera";
            this.vOIDetectionsCameraToolStripMenuItem.Click += new System.EventHandler(this.vOIDetectionsCameraToolStripMenuItem_Click);
            // 
            // cameraStatusToolStripMenuItem
            // 
            this.cameraStatusToolStripMenuItem.Name = "cameraStatusToolStripMenuItem";
            this.cameraStatusToolStripMenuItem.Size = new System.Drawing.Size(248, 26);
            this.cameraStatusToolStripMenuItem.Text = "Camera Status";
            this.cameraStatusToolStripMenuItem.Click += new System.EventHandler(this.cameraStatusToolStripMenuItem_Click);
            // 
            // forumToolStripMenuItem
            // 
            this.forumToolStripMenuItem.Name = "forumToolStripMenuItem";
            this.forumToolStripMenuItem.Size = new System.Drawing.Size(65, 24);
            this.forumToolStripMenuItem.Text = "Forum";
            this.forumToolStripMenuItem.Visible = false;
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(55, 24);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(133, 26);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.detectionDisplayControl1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 163);
            this.panel3.Margin = new System.Windows.Forms.Padding(4);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1720, 1049);
            this.panel3.TabIndex = 2;
            // 
            // detectionDisplayControl1
            // 
            this.detectionDisplayControl1.DataServerConnection = null;
            this.detectionDisplayControl1.Detection = null;
            this.detectionDisplayControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detectionDisplayControl1.Location = new System.Drawing.Point(0, 0);
            this.detectionDisplayControl1.Margin = new System.Windows.Forms.Padding(5);
            this.detectionDisplayControl1.Name = "detectionDisplayControl1";
            this.detectionDisplayControl1.Size = new System.Drawing.Size(1720, 1049);
            this.detectionDisplayControl1.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblServerName);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1720, 130);
            this.panel2.TabIndex = 1;
            // 
            // lblServerName
            // 
            this.lblServerName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblServerName.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblServerName.Location = new System.Drawing.Point(0, 0);
            this.lblServerName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Size = new System.Drawing.Size(1720, 130);
            this.lblServerName.TabIndex = 0;
            this.lblServerName.Text = "Not Connected";
            this.lblServerName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // HousekeepingTimer
            // 
            this.HousekeepingTimer.Enabled = true;
            this.HousekeepingTimer.Interval = 500;
            this.HousekeepingTimer.Tick += new System.EventHandler(this.HousekeepingTimer_Tick);
            // 
            // ApplicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1668, 778);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ApplicationForm";
            this.Text = "renteTraLPR Client";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ApplicationForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ApplicationForm_FormClosed);
            this.panelSearchCriteria.ResumeLayout(false);
            this.panelSearchCriteria.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridDatabaseResults)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Container for components such as the housekeeping timer; Dispose releases them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private LPRCommon.UI.DetectionDisplayControl detectionDisplayControl1;
        private System.Windows.Forms.Panel panelSearchCriteria;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DateTimePicker StartDateTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbNumberPlate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker EndDateTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btSearch;
        private System.Windows.Forms.ComboBox cbTimePeriods;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.DataGridView gridDatabaseResults;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem serverToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.CheckBox cbExactSearch;
        private System.Windows.Forms.ToolStripMenuItem alertsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem notificationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem displayPopupWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userManagementToolStripMenuItem;
        private System.Windows.Forms.Button btnCameraSelect;
        private System.Windows.Forms.TextBox tbCameras;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblServerName;
        private System.Windows.Forms.ToolStripMenuItem vehiclesOfInterestToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem localVehiclesOfInterestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteVehiclesOfInterestToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mailTemplatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem contactsToolStripMenuItem;
        private System.Windows.Forms.CheckBox cbExcludeResidents;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnPrev;
        private System.Windows.Forms.Timer HousekeepingTimer;
        private System.Windows.Forms.ToolStripMenuItem dataServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem monitorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraReadsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem vOIDetectionsToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn DetectionTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn NumberPlate;
        private System.Windows.Forms.DataGridViewTextBoxColumn Camera;
        private System.Windows.Forms.DataGridViewTextBoxColumn Levels;
        private System.Windows.Forms.ToolStripMenuItem forumToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem forumTemplatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraStatusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem vOIDetectionsCameraToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ignoreListToolStripMenuItem;
        private System.Windows.Forms.ComboBox cbVehicleColor;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbVehicleMake;
        private System.Windows.Forms.Label label7;

        /// <summary>
        /// Grid row that carries its DetectionResult, so the selection handlers and the image
        /// loader can reach the detection and its frames through the row.
        /// </summary>
        protected class DetectionDataGridViewRow : DataGridViewRow
        {
            protected DetectionResult DetectionResultForRow;

            public DetectionResult GetDetectionResult()
            {
                return DetectionResultForRow;
            }

            /// <summary>
            /// Keeps the result and adds four text cells in the grid's column order: time as
            /// "HH:mm:ss dd/MM/yyyy", plate, camera and levels.
            /// </summary>
            public void SetDetectionResult(DetectionResult ddr)
            {
                DetectionResultForRow = ddr;
                DataGridViewCell cell = new DataGridViewTextBoxCell();
                cell.Value = ddr.DetectionTime.ToString("HH:mm:ss dd/MM/yyyy");
                this.Cells.Add(cell);
                cell = new DataGridViewTextBoxCell();
                cell.Value = ddr.NumberPlate;
                this.Cells.Add(cell);
                cell = new DataGridViewTextBoxCell();
                cell.Value = ddr.CameraName;
                this.Cells.Add(cell);
                cell = new DataGridViewTextBoxCell();
                string levels = "";
                // In Levels, a '1' at position n marks level n, and each marked level tints the
                // row aqua. A non-empty Levels must hold at least 50 characters because positions
                // 0 to 49 are all read. For example, '1' at 2, 5 and 49 gives "2,5,R".
                if (ddr.Levels != null && ddr.Levels.Length > 0)
                {
                    for (int level = 0; level < 50; level++)
                    {
                        if (ddr.Levels[level] == '1')
                        {
                            this.DefaultCellStyle.BackColor = Color.Aqua;
                            if (levels.Length > 0)
                            {
                                levels += ",";
                            }
                            // Position 49 is listed as "R" and position 48 as "SAPS"; the others
                            // appear as their number.
                            if (level == 49)
                            {
                                levels += "R";
                            }
                            else if (level == 48)
                            {
                                levels += "SAPS";
                            }
                            else
                            {
                                levels += level.ToString();
                            }
                        }
                    }
                }
                cell.Value = levels;
                this.Cells.Add(cell);
            }
        }
    }
}
