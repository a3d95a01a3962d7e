/*
 * A Windows Forms dialog that lists notification configurations fetched from a data server and
 * splits them into an automatic list, ordered by priority, and a manual list. The constructor
 * builds the controls, downloads notifications and contacts over HTTP POST with the current user's
 * credentials, and sets up sorting and the choice of new notification types. Each change (add,
 * edit, delete, reorder, enable or disable, move between lists) posts one serialized config back
 * through UpdateDataserver and then reloads the whole list, rebuilding the view instead of
 * patching it. Both lists drive one shared set of buttons, so their selection and Enter handlers
 * recompute every button's state from the list in focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using LPRCommon;
using LPRCommon.Config;
using LPRCommon.Database;
using Emgu.CV;
using System.Threading.Tasks;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.UI;

namespace DataServerClient
{
    /// <summary>
    /// Modal form that holds the fetched configs in memory and edits them by sending single objects
    /// to the server and re-reading the full list.
    /// </summary>
    public class NotificationListDisplay : Form
    {
        /// <summary>
        /// Connection settings; every request URL is built from its Server and Port.
        /// </summary>
        protected DataServerConnectionConfig DataServer;
        /// <summary>
        /// Full list from the last successful reload, in the order set by NotificationComparer;
        /// handed to the setup dialog together with the contacts.
        /// </summary>
        protected List<NotificationConfig> AllNotifications;
        /// <summary>
        /// Null after a contact request throws; left as an empty new instance when the server
        /// answers with a status other than OK.
        /// </summary>
        protected AllContactInformation AllContacts;
        /// <summary>
        /// Each list view has its own comparer, so clicking a column header in one list leaves the
        /// other list's sort order unchanged.
        /// </summary>
        protected ListViewItemComparer AutoNotificationComparer;
        protected ListViewItemComparer ManualNotificationComparer;

        /// <summary>
        /// Set to true only while SetNotifications rebuilds both list views.
        /// </summary>
        protected bool UpdatingNotifications;
        private System.ComponentModel.IContainer components;
        private ListView lvNotificationQueue;
        private Button btEdit;
        private Button btClose;
        private Button btAdd;
        private Button btDelete;
        private ColumnHeader NotificationName;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private ColumnHeader Description;
        private GroupBox groupBox1;
        private ColumnHeader NotificationType;
        private ComboBox cbNewNotificationType;
        private Panel panel6;
        private Button btDown;
        private Button btUp;
        private SplitContainer splitContainer1;
        private Label label1;
        private Panel panel7;
        private Label label2;
        private ListView lvManualNotifications;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Panel panel9;
        private Button btnRemoveFromQueue;
        private Panel panel8;
        private Button btnAddToQueue;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private Button btManualDelete;
        private Button btManualEdit;
        private Button btAutoEnableDisable;
        private Button btManualEnableDisable;

        public NotificationListDisplay(DataServerConnectionConfig conf)
        {
            // Must run first, because the reload calls below write into the list views and buttons
            // that this creates.
            this.InitializeComponent();

            this.DataServer = conf;
            // The notification reload also resets button state through both selection handlers, so
            // the controls are already in a consistent state here.
            this.RetrieveNotificationsFromDataserver();
            this.RetrieveContactInformationFromDataserver();

            // Users without the update permission keep a read-only view: Edit becomes View, and
            // the controls that add, delete or reorder are hidden.
            if (!Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateNotification))
            {
                this.btAdd.Enabled = false;
                this.cbNewNotificationType.Enabled = false;
                this.btEdit.Text = "View";
                this.btDelete.Visible = false;
                this.btUp.Visible = false;
                this.btDown.Visible = false;
                this.btAdd.Visible = false;
                this.cbNewNotificationType.Visible = false;
            }

            // Automatic list: primary column 3 (priority / 10) and column 0 (name) for ties. For
            // example, priorities 15 and 19 both show "1", so the name decides.
            this.AutoNotificationComparer = new ListViewItemComparer();
            this.AutoNotificationComparer.PrimaryComparisonField = 3;
            this.AutoNotificationComparer.SecondaryComparisonField = 0;
            this.lvNotificationQueue.ListViewItemSorter = this.AutoNotificationComparer;
            // Column 3 is the zero-width "#" column that holds the priority text; its Tag is set
            // to "Numeric".
            this.lvNotificationQueue.Columns[3].Tag = "Numeric";

            this.ManualNotificationComparer = new ListViewItemComparer();
            this.ManualNotificationComparer.PrimaryComparisonField = 0;
            this.ManualNotificationComparer.SecondaryComparisonField = 2;
            this.lvManualNotifications.ListViewItemSorter = this.ManualNotificationComparer;
            // The manual list also tags column 3, but its comparer starts on name (0) and then
            // description (2).
            this.lvManualNotifications.Columns[3].Tag = "Numeric";


            // Replaces the items that the designer put in the combo box. Each text here must match
            // a case label in btAdd_Click after ToLower, or Add does nothing.
            this.cbNewNotificationType.Items.Clear();
            this.cbNewNotificationType.Items.Add("BulkSMS Notification");
            this.cbNewNotificationType.Items.Add("Camera Notification");            
            this.cbNewNotificationType.Items.Add("Clickatell SMS Notification");
            this.cbNewNotificationType.Items.Add("Data Server Notification");
            this.cbNewNotificationType.Items.Add("Email Notification");
            this.cbNewNotificationType.Items.Add("Forum Notification");
            this.cbNewNotificationType.Items.Add("GateKeeper Notification");
            this.cbNewNotificationType.Items.Add("HTTP Post Notification");
            this.cbNewNotificationType.Items.Add("HTTP Get Notification");
            this.cbNewNotificationType.Items.Add("IndigoVision Notification");
            this.cbNewNotificationType.Items.Add("Seldelor Notification");
            this.cbNewNotificationType.Items.Add("Seldelor HTTP Notification");            
            this.cbNewNotificationType.Items.Add("Nuuo Notification");            
            this.cbNewNotificationType.Items.Add("Popup Notification");
            this.cbNewNotificationType.Items.Add("Telegram Notification");

            // Each bridge configuration gets its own combo entry as an object, not a string;
            // btAdd_Click detects the entry by its type.
            if (Program.DataServerFeatures.BVMSBridgeConfig != null)
            {
                foreach (BoschPOSBridgeConfig conf2 in Program.DataServerFeatures.BVMSBridgeConfig)
                {
                    cbNewNotificationType.Items.Add(new BVMSNotificationDropDownItem(conf2));
                }
            }
        }

        /// <summary>
        /// Combo box entry that carries a bridge configuration; the GUID of that configuration goes
        /// into the config created for it.
        /// </summary>
        class BVMSNotificationDropDownItem
        {
            public BoschPOSBridgeConfig Config = null;

            public BVMSNotificationDropDownItem(BoschPOSBridgeConfig cnf)
            {
                this.Config = cnf;
                return;
            }

            /// <summary>
            /// Supplies the text that the combo box shows for this entry.
            /// </summary>
            public override string ToString()
            {
                return "BVMS Notification - " + this.Config.ServerDescription;
            }
        }

        /// <summary>
        /// Sorts the list in place, rebuilds both list views from it, and stores the same sorted
        /// list as AllNotifications.
        /// </summary>
        protected void SetNotifications(List<NotificationConfig> notifications)
        {
            UpdatingNotifications = true;

            // Sorting first means items are added to each view in comparer order, and
            // AllNotifications keeps that order.
            NotificationComparer comparer = new NotificationComparer();
            notifications.Sort(comparer);

            this.lvNotificationQueue.Items.Clear();
            this.lvManualNotifications.Items.Clear();
            // Each config goes to exactly one view, chosen by its Automatic flag; moving between
            // the lists only flips this flag and reloads.
            foreach (NotificationConfig config in notifications)
            {
                NotificationListViewItem item = new NotificationListViewItem(config);

                if (config.Automatic)
                {
                    this.lvNotificationQueue.Items.Add(item);
                }
                else
                {
                    this.lvManualNotifications.Items.Add(item);
                }
            }
            // Stored after the views are filled, so AllNotifications and the views always come
            // from the same list.
            AllNotifications = notifications;

            UpdatingNotifications = false;
        }

        /// <summary>
        /// Blocks the UI thread on a POST to /client/getnotificationlist and deserializes the XML
        /// reply into a list of NotificationConfig. On a non-OK status, the empty list created here
        /// is applied and both views are cleared. When an exception occurs, the views are left as
        /// they are.
        /// </summary>
        public void RetrieveNotificationsFromDataserver()
        {
            string strClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            List<NotificationConfig> notifications = new List<NotificationConfig>();
            MultipartFormDataContent frm = new MultipartFormDataContent();
            // Credentials and the client's assembly version are sent as multipart form fields.
            frm.Add(new StringContent(Program.CurrentUser.Username), "Username");
            frm.Add(new StringContent(Program.CurrentUser.Password), "Password");
            frm.Add(new StringContent(strClientVersion), "ClientVersion");

            String strURI = "http://" + DataServer.Server;
            if ((DataServer.Port != 80) && (DataServer.Port != 0))
                strURI += ":" + DataServer.Port.ToString();
            strURI += "/client/getnotificationlist";

            HttpClient client = new HttpClient();
            try
            {
               
                // Wait() blocks the caller until the response arrives, so the form stops
                // responding for the duration of the request.
                Task<HttpResponseMessage> postTask = client.PostAsync(strURI, frm);
                postTask.Wait();
                HttpResponseMessage msg = postTask.Result;
                if (msg.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Task<System.IO.Stream> strmTask = msg.Content.ReadAsStreamAsync();
                    strmTask.Wait();
                    System.Xml.XmlReader xmlReader = new System.Xml.XmlTextReader(strmTask.Result);

                    // The serializer is built from the runtime type of the list,
                    // List<NotificationConfig>, which has to match the XML root the server
                    // returns.
                    XmlSerializer xsRequest = new XmlSerializer(notifications.GetType());
                    notifications = (List<NotificationConfig>)xsRequest.Deserialize(xmlReader);
                    xmlReader.Close();

                    // A null result shows the message and skips SetNotifications, so the views
                    // keep their previous content.
                    if (notifications == null)
                    {
                        MessageBox.Show("Unable to retrieve list of notifications.");
                    }
                }
                else if (msg.StatusCode == System.Net.HttpStatusCode.UpgradeRequired)
                {
                    // The server signals with HTTP 426 that this client version is too old to edit
                    // notifications.
                    MessageBox.Show("Unable to retrieve list of notifications, you will need to upgrade your client to edit the notifications.");
                }
                else
                {
                    MessageBox.Show("Unable to retrieve list of notifications.");
                }
            }
            catch (System.Exception conEx)
            {
                // A network or XML failure is only logged; setting the list to null makes the code
                // below keep the current views.
                GlobalErrorHandler.LogMessage(LogLevelEnum.LogLevelError, conEx.Message, conEx, null, "RetrieveNotificationsFromDataserver");

                notifications = null;
            }

            // Reached with an empty list after a non-OK status, which clears both views.
            if (notifications != null)
            {
                SetNotifications(notifications);
            }
            // Passing null arguments recomputes button state after the rebuild. The manual-list
            // handler runs last, so its settings win wherever the two overlap.
            this.NotificationList_SelectedIndexChanged(null, null);
            this.lvManualNotifications_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Fetches every contact with a blocking POST to /client/getallcontactinformation and
        /// replaces AllContacts with the deserialized result.
        /// </summary>
        public void RetrieveContactInformationFromDataserver()
        {
            // Provides a fallback value for non-OK replies and the type that the serializer is
            // built from below.
            AllContacts = new AllContactInformation();

            MultipartFormDataContent frm = new MultipartFormDataContent();
            frm.Add(new StringContent(Program.CurrentUser.Username), "Username");
            frm.Add(new StringContent(Program.CurrentUser.Password), "Password");


            String strURI = "http://" + DataServer.Server;
            if ((DataServer.Port != 80) && (DataServer.Port != 0))
                strURI += ":" + DataServer.Port.ToString();
            strURI += "/client/getallcontactinformation";

            HttpClient client = new HttpClient(new HttpClientHandler());
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, strURI);
                // Turns off the Expect: 100-continue header, so the form body is sent right away
                // without waiting for an interim reply from the server.
                request.Headers.ExpectContinue = false;
                request.Content = frm;
                Task<System.Net.Http.HttpResponseMessage> response = client.SendAsync(request);
                response.Wait();

                System.Net.Http.HttpResponseMessage result = response.Result;

                string str = result.Content.ToString();

                // The body stream is read before the status check, but it is parsed only when the
                // status is OK.
                System.IO.Stream st = result.Content.ReadAsStreamAsync().Result;

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {                 
                        System.Xml.XmlReader reader = new System.Xml.XmlTextReader(st);
                        XmlSerializer ser = new XmlSerializer(AllContacts.GetType());
                        AllContacts = (AllContactInformation)ser.Deserialize(reader);
                        reader.Close();
                }
            }
            catch (System.Exception conEx)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.LogLevelError, conEx.Message, conEx, null, "RetrieveContactInformationFromDataserver");

                // Callers get null, not an empty object, after an exception.
                AllContacts = null;
            }
        }

        /// <summary>
        /// List row that keeps a reference to its config, so button handlers edit and send the same
        /// object that the row displays.
        /// </summary>
        class NotificationListViewItem : ListViewItem
        {
            public NotificationConfig Config;

            public NotificationListViewItem(NotificationConfig conf)
            {
                this.Config = conf;
                // The check box mirrors Active; the ItemChecked handler does nothing, so toggling
                // the box changes nothing on the server.
                this.Checked = conf.Active;

                // Inactive configs are shown in dark red on grey, with " (Disabled)" added to the
                // displayed name.
                if (conf.Active == false)
                {
                    this.ForeColor = Color.DarkRed;
                    this.BackColor = Color.LightGray;
                    this.Text = conf.NotificationName + " (Disabled)";
                }
                else
                {
                    this.Text = conf.NotificationName;
                }

                // Sub-items must follow the column order: name (item text), type, description,
                // then priority.
                this.SubItems.Add(conf.NotificationType);
                this.SubItems.Add(conf.Description);
                // Integer division. For example, priority 25 shows as "2" and priority 30 shows as
                // "3".
                this.SubItems.Add((conf.Priority / 10).ToString());
            }

            /// <summary>
            /// Returns the bare name, without the " (Disabled)" suffix that the row text may carry.
            /// </summary>
            public override string ToString()
            {
                return this.Config.NotificationName;
            }
        }

        /// <summary>
        /// Creates an empty config of the type chosen in the combo box, lets NotificationSetup fill
        /// it, and sends it to the server. With nothing selected the key stays empty, no case
        /// matches, and nothing happens.
        /// </summary>
        private void btAdd_Click(object sender, EventArgs e)
        {
            String strNewNotificationType = "";
            if (cbNewNotificationType.SelectedItem != null)
            {
                // A bridge entry's text includes a server description, so the entry is matched by
                // its type and given the fixed key "bvms".
                if (cbNewNotificationType.SelectedItem.GetType() == typeof(BVMSNotificationDropDownItem))
                {
                    strNewNotificationType = "bvms";
                }
                else
                    strNewNotificationType = cbNewNotificationType.SelectedItem.ToString();
            }
             NotificationConfig notification = null;

            // The key is matched in lower case. For example, "Email Notification" becomes "email
            // notification" and creates an EmailNotificationConfig.
            switch (strNewNotificationType.ToLower())
            {
                case "email notification":
                    notification = new EmailNotificationConfig();
                    break;
                case "popup notification":
                    notification = new PopupNotificationConfig();
                    break;
                case "data server notification":
                    notification = new DataServerNotificationConfig();
                    break;
                case "http post notification":
                    notification = new HttpPostNotificationConfig();
                    break;
                case "http get notification":
                    notification = new HttpGetNotificationConfig();
                    break;
                case "indigovision notification":
                    notification = new IndigoVisionNotificationConfig();
                    break;
                case "nuuo notification":
                    notification = new NuuoNotificationConfig();
                    break;
                case "xmpp notification":
                    notification = new XMPPNotificationConfig();
                    break;
                case "bulksms notification":
                    notification = new BulkSMSNotificationConfig();
                    break;
                case "clickatell sms notification":
                    notification = new ClickatellSMSNotificationConfig();
                    break;
                case "camera notification":
                    notification = new CameraNotificationConfig();
                    break;
                case "justpark notification":
                    notification = new JustParkNotificationConfig();
                    break;
                case "bvms":
                    // The cast is valid because the "bvms" key is produced only when the selected
                    // item is of this entry type.
                    BoschPOSBridgeConfig conf = ((BVMSNotificationDropDownItem)cbNewNotificationType.SelectedItem).Config;
                    notification = new BVMSNotificationConfig(conf.GUID);
                    break;
                case "seldelor notification":
                    notification = new ZonkeUnicodeNotificationConfig();
                    break;
                case "seldelor http notification":
                    notification = new SeldelorHttpNotificationConfig();
                    break;
                case "telegram notification":
                    notification = new TelegramNotificationConfig();
                    break;
                case "forum notification":
                    notification = new PhpBBNotificationConfig();
                    break;
                case "milestone notification":
                    notification = new MilestoneEventNotificationConfig();
                    break;
                case "gatekeeper notification":
                    notification = new GateKeeperNotificationConfig();
                    break;
            }

            if (notification != null)
            {
                // The dialog edits this object in place, and the same instance is what
                // UpdateDataserver serializes.
                NotificationSetup ns = new NotificationSetup(notification, AllNotifications, AllContacts);
                DialogResult result = ns.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // The list is reloaded only when the server accepts the update; on failure the
                    // new config is simply dropped.
                    if (UpdateDataserver(notification))
                    {
                        RetrieveNotificationsFromDataserver();
                    }
                }
            }
        }

        /// <summary>
        /// Edits the selected automatic config in place and reloads only if the server reports
        /// success. Without the update permission the button reads View but still opens the same
        /// dialog.
        /// </summary>
        private void btEdit_Click(object sender, EventArgs e)
        {
            if (lvNotificationQueue.SelectedItems.Count == 1)
            {
                // MultiSelect is false, so the count check above guarantees exactly this one item.
                NotificationConfig notification = ((NotificationListViewItem)lvNotificationQueue.SelectedItems[0]).Config;

                NotificationSetup ns = new NotificationSetup(notification, AllNotifications, AllContacts);
                DialogResult result = ns.ShowDialog();

                if (result == DialogResult.OK)
                {
                    if (UpdateDataserver(notification))
                    {
                        RetrieveNotificationsFromDataserver();
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then sends the config with the delete flag set. The list is
        /// reloaded whatever the server answered.
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            if (lvNotificationQueue.SelectedItems.Count == 1)
            {
                NotificationConfig notification = ((NotificationListViewItem)lvNotificationQueue.SelectedItems[0]).Config;

                DialogResult result = MessageBox.Show("Are you sure you want to delete this notification?", "Delete Notification", MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    this.UpdateDataserver(notification, true);
                    this.RetrieveNotificationsFromDataserver();
                }
            }
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Posts one config to /client/updatenotification and returns true only for a 2xx status.
        /// Exceptions are logged and give false.
        /// </summary>
        private bool UpdateDataserver(NotificationConfig notification, bool delete=false)
        {
            bool returnVal = false;

            // The server receives credentials, a yes/no Delete field, the type name and the
            // serialized config, all in one multipart form.
            MultipartFormDataContent frm = new MultipartFormDataContent();
            frm.Add(new StringContent(Program.CurrentUser.Username), "Username");
            frm.Add(new StringContent(Program.CurrentUser.Password), "Password");
            if (delete)
                frm.Add(new StringContent("yes"), "Delete");
            else
                frm.Add(new StringContent("no"), "Delete");
            string type = notification.GetType().ToString();
            // The "type" field is the namespace-qualified runtime type name, so the server can
            // tell which config class is in the attachment.
            frm.Add(new StringContent(notification.GetType().ToString()), "type");

            // Now serialize the request and add it as an attachment
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // XML is written as UTF-16 (Encoding.Unicode) with indentation.
            XmlWriter writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
            ((XmlTextWriter)writer).Formatting = Formatting.Indented;

            Type notificationType = notification.GetType();
            // Using the runtime type instead of NotificationConfig makes the fields of the
            // subclass part of the XML.
            XmlSerializer xsDetection = new XmlSerializer(notificationType);
            xsDetection.Serialize(writer, notification);

            // GetBuffer returns the stream's internal array without copying it.
            ByteArrayContent contentStreamContent = new ByteArrayContent(stream.GetBuffer());
            contentStreamContent.Headers.ContentType = new MediaTypeHeaderValue("app/xml");
            contentStreamContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            contentStreamContent.Headers.ContentDisposition.Name = "notification";
            contentStreamContent.Headers.ContentDisposition.FileName = "notification.xml";
            // The XML goes as a file part named "notification" with file name notification.xml.
            frm.Add(contentStreamContent);

            String strURI = "http://" + DataServer.Server;
            if ((DataServer.Port != 80) && (DataServer.Port != 0))
                strURI += ":" + DataServer.Port.ToString();
            strURI += "/client/updatenotification";

            HttpClient client = new HttpClient();
            try
            {
               
                Task<HttpResponseMessage> task = client.PostAsync(strURI, frm);
                task.Wait();
                HttpResponseMessage msg = task.Result;
                Task<System.IO.Stream> strmTask = msg.Content.ReadAsStreamAsync();
                strmTask.Wait();
                // Only the status code decides the result; the response body is read but not
                // inspected.
                if (msg.IsSuccessStatusCode == true)
                {
                    returnVal = true;
                }
                    
            }
            catch (System.Exception conEx)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.LogLevelError, conEx.Message, conEx, null, "UpdateDataserver");
            }

            return returnVal;
        }

        /// <summary>
        /// Moves the selected automatic config up by lowering its priority by 15 and reloading,
        /// then selects the row above the old position.
        /// </summary>
        private void btUp_Click(object sender, EventArgs e)
        {
            if (lvNotificationQueue.SelectedItems.Count == 1)
            {
                // The target index is taken before the reload clears the list.
                System.Int32 index = this.lvNotificationQueue.SelectedIndices[0] - 1;

                NotificationConfig notification = ((NotificationListViewItem)lvNotificationQueue.SelectedItems[0]).Config;
                // For example, with neighbours at priorities 10 and 20, an item at 30 becomes 15
                // and sorts between them after the reload.
                notification.Priority -= 15;
                UpdateDataserver(notification);
                // The reload runs even when the update fails, and either way it clears the current
                // selection.
                RetrieveNotificationsFromDataserver();

                // Re-selects the position where the moved item is expected after the reload, then
                // refreshes the button state for that selection.
                lvNotificationQueue.SelectedIndices.Add(index);
                NotificationList_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Mirror of btUp_Click: raises priority by 15 and selects the row below the old position.
        /// </summary>
        private void btDown_Click(object sender, EventArgs e)
        {
            if (lvNotificationQueue.SelectedItems.Count == 1)
            {
                System.Int32 index = this.lvNotificationQueue.SelectedIndices[0] + 1;

                NotificationConfig notification = ((NotificationListViewItem)lvNotificationQueue.SelectedItems[0]).Config;
                // For example, an item at 10 with neighbours at 20 and 30 becomes 25 and lands
                // between them.
                notification.Priority += 15;
                UpdateDataserver(notification);
                RetrieveNotificationsFromDataserver();

                lvNotificationQueue.SelectedIndices.Add(index);
                NotificationList_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Sets the shared buttons for a selection in the automatic list. Up and Down are limited
        /// at the list ends, and the buttons of the manual panel are disabled.
        /// </summary>
        private void NotificationList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Permission is checked on every call, so a user without it keeps every editing button
            // disabled whatever is selected.
            if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateNotification))
            {
                if (lvNotificationQueue.SelectedIndices.Count == 1)
                {
                    // Index 0 is checked before the last index. For example, in a list of 5, index
                    // 0 disables Up, index 4 disables Down, and index 2 enables both.
                    if (this.lvNotificationQueue.SelectedIndices[0] == 0)
                    {
                        this.btUp.Enabled = false;
                        this.btDown.Enabled = true;
                    }
                    else if (this.lvNotificationQueue.SelectedIndices[0] == (this.lvNotificationQueue.Items.Count - 1))
                    {
                        this.btUp.Enabled = true;
                        this.btDown.Enabled = false;
                    }
                    else
                    {
                        this.btUp.Enabled = true;
                        this.btDown.Enabled = true;
                    }

                    this.btEdit.Enabled = true;
                    this.btDelete.Enabled = true;
                    btAutoEnableDisable.Enabled = true;
                    // The label changes to match the action: an active config offers Disable and
                    // an inactive one offers Enable.
                    NotificationConfig notification = ((NotificationListViewItem)lvNotificationQueue.SelectedItems[0]).Config;
                    if (notification.Active)
                    {
                        this.btAutoEnableDisable.Text = "Disable";
                    }
                    else
                    {
                        this.btAutoEnableDisable.Text = "Enable";
                    }
                    // Only the remove-from-queue arrow (">>>") is enabled among the cross-list
                    // buttons, because the selection is in the automatic list.
                    this.btManualDelete.Enabled = false;
                    this.btManualEdit.Enabled = false;
                    this.btManualEnableDisable.Enabled = false;
                    this.btnRemoveFromQueue.Enabled = true;
                    this.btnAddToQueue.Enabled = false;
                }
                else
                {
                    this.btEdit.Enabled = false;
                    this.btDelete.Enabled = false;
                    btAutoEnableDisable.Enabled = false;
                    this.btUp.Enabled = false;
                    this.btDown.Enabled = false;
                    this.btManualDelete.Enabled = false;
                    this.btManualEdit.Enabled = false;
                    this.btManualEnableDisable.Enabled = false;
                    this.btnRemoveFromQueue.Enabled = false;
                    this.btnAddToQueue.Enabled = false;
                }
            }
            else
            {
                // A read-only user can still open the selected automatic config through the Edit
                // button, which reads View.
                this.btEdit.Enabled = lvNotificationQueue.SelectedIndices.Count == 1;
                this.btDelete.Enabled = false;
                btAutoEnableDisable.Enabled = false;
                this.btUp.Enabled = false;
                this.btDown.Enabled = false;
                this.btManualDelete.Enabled = false;
                this.btManualEdit.Enabled = false;
                this.btManualEnableDisable.Enabled = false;
                this.btnRemoveFromQueue.Enabled = false;
                this.btnAddToQueue.Enabled = false;
            }
        }

        private void NotificationList_DoubleClick(object sender, EventArgs e)
        {
            btEdit_Click(null, null);
        }

        /// <summary>
        /// Clicking the current primary column reverses the order. Clicking another column makes it
        /// primary, demotes the old primary to secondary, and sorts ascending.
        /// </summary>
        private void NotificationList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (AutoNotificationComparer.PrimaryComparisonField == e.Column)
            {
                AutoNotificationComparer.PrimaryComparisonField = e.Column;
                if (AutoNotificationComparer.Sorting == SortOrder.Ascending)
                    AutoNotificationComparer.Sorting = SortOrder.Descending;
                else
                    AutoNotificationComparer.Sorting = SortOrder.Ascending;
            }
            else
            {
                // For example, with primary 3 and secondary 0, clicking column 1 gives primary 1,
                // secondary 3, ascending.
                AutoNotificationComparer.SecondaryComparisonField = AutoNotificationComparer.PrimaryComparisonField;
                AutoNotificationComparer.PrimaryComparisonField = e.Column;
                AutoNotificationComparer.Sorting = SortOrder.Ascending;
            }

            lvNotificationQueue.Sort();
        }

        /// <summary>
        /// Add is disabled at design time and becomes enabled as soon as a type is chosen.
        /// </summary>
        private void cbNewNotificationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btAdd.Enabled = true;
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Counterpart to the automatic list's handler: with one manual item selected, only the
        /// manual panel's buttons and the add-to-queue arrow ("&lt;&lt;&lt;") are enabled.
        /// </summary>
        private void lvManualNotifications_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateNotification))
            {
                if (lvManualNotifications.SelectedIndices.Count == 1)
                {
                    // The automatic panel's buttons are turned off, because they act on the
                    // automatic list's selection and not on this one.
                    this.btUp.Enabled = false;
                    this.btDown.Enabled = false;
                    this.btEdit.Enabled = false;
                    this.btDelete.Enabled = false;
                    this.btAutoEnableDisable.Enabled = false;
                    this.btManualDelete.Enabled = true;
                    this.btManualEdit.Enabled = true;
                    this.btManualEnableDisable.Enabled = true;
                    // As in the automatic handler, the label shows the action that a click would
                    // apply to the selected config.
                    NotificationConfig notification = ((NotificationListViewItem)lvManualNotifications.SelectedItems[0]).Config;
                    if (notification.Active)
                    {
                        this.btManualEnableDisable.Text = "Disable";
                    }
                    else
                    {
                        this.btManualEnableDisable.Text = "Enable";
                    }
                    this.btnRemoveFromQueue.Enabled = false;
                    this.btnAddToQueue.Enabled = true;
                }
                else
                {
                    this.btUp.Enabled = false;
                    this.btDown.Enabled = false;
                    this.btEdit.Enabled = false;
                    this.btDelete.Enabled = false;
                    this.btAutoEnableDisable.Enabled = false;
                    this.btManualDelete.Enabled = false;
                    this.btManualEdit.Enabled = false;
                    this.btManualEnableDisable.Enabled = false;
                    this.btnRemoveFromQueue.Enabled = false;
                    this.btnAddToQueue.Enabled = false;
                }

            }
            else
            {
                // Unlike the automatic list, a read-only user gets no button for a manual config.
                this.btEdit.Enabled = false;
                this.btDelete.Enabled = false;
                this.btAutoEnableDisable.Enabled = false;
                this.btUp.Enabled = false;
                this.btDown.Enabled = false;
                this.btManualDelete.Enabled = false;
                this.btManualEdit.Enabled = false;
                this.btManualEnableDisable.Enabled = false;
                this.btnRemoveFromQueue.Enabled = false;
                this.btnAddToQueue.Enabled = false;
            }
        }

        /// <summary>
        /// Same column-click rules as NotificationList_ColumnClick, applied to the comparer of the
        /// manual list.
        /// </summary>
        private void lvManualNotifications_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (ManualNotificationComparer.PrimaryComparisonField == e.Column)
            {
                ManualNotificationComparer.PrimaryComparisonField = e.Column;
                if (ManualNotificationComparer.Sorting == SortOrder.Ascending)
                    ManualNotificationComparer.Sorting = SortOrder.Descending;
                else
                    ManualNotificationComparer.Sorting = SortOrder.Ascending;
            }
            else
            {
                ManualNotificationComparer.SecondaryComparisonField = ManualNotificationComparer.PrimaryComparisonField;
                ManualNotificationComparer.PrimaryComparisonField = e.Column;
                ManualNotificationComparer.Sorting = SortOrder.Ascending;
            }

            lvManualNotifications.Sort();
        }

        /// <summary>
        /// Double-click goes through the edit handler, which checks the selection itself.
        /// </summary>
        private void lvManualNotifications_DoubleClick(object sender, EventArgs e)
        {
            btManualEdit_Click(null, null);
        }

        /// <summary>
        /// Confirms, then deletes the selected manual config the same way btDelete_Click does.
        /// </summary>
        private void btManualDelete_Click(object sender, EventArgs e)
        {
            if (lvManualNotifications.SelectedItems.Count == 1)
            {
                NotificationConfig notification = ((NotificationListViewItem)lvManualNotifications.SelectedItems[0]).Config;

                DialogResult result = MessageBox.Show("Are you sure you want to delete this notification?", "Delete Notification", MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    this.UpdateDataserver(notification, true);
                    this.RetrieveNotificationsFromDataserver();
                }
            }
        }

        /// <summary>
        /// Opens the setup dialog for the selected manual config and reloads only after the server
        /// accepts the change.
        /// </summary>
        private void btManualEdit_Click(object sender, EventArgs e)
        {
            if (lvManualNotifications.SelectedItems.Count == 1)
            {
                NotificationConfig notification = ((NotificationListViewItem)lvManualNotifications.SelectedItems[0]).Config;

                NotificationSetup ns = new NotificationSetup(notification, AllNotifications, AllContacts);
                DialogResult result = ns.ShowDialog();

                if (result == DialogResult.OK)
                {
                    if (UpdateDataserver(notification))
                    {
                        RetrieveNotificationsFromDataserver();
                    }
                }
            }
        }

        /// <summary>
        /// Both lists stay highlighted (HideSelection is false), so entering a list recomputes the
        /// buttons for that list's selection.
        /// </summary>
        private void lvNotificationQueue_Enter(object sender, EventArgs e)
        {
            NotificationList_SelectedIndexChanged(null, null);
        }

        private void lvManualNotifications_Enter(object sender, EventArgs e)
        {
            this.lvManualNotifications_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Moves a manual config into the automatic list by setting Automatic and reloading; the
        /// reload places it by priority.
        /// </summary>
        private void btnAddToQueue_Click(object sender, EventArgs e)
        {
            if (lvManualNotifications.SelectedItems.Count == 1)
            {
                NotificationConfig notification = ((NotificationListViewItem)lvManualNotifications.SelectedItems[0]).Config;
                notification.Automatic = true;

                UpdateDataserver(notification);
                RetrieveNotificationsFromDataserver();
            }
        }

        /// <summary>
        /// Moves an automatic config into the manual list by clearing Automatic and reloading.
        /// </summary>
        private void btnRemoveFromQueue_Click(object sender, EventArgs e)
        {
            if (lvNotificationQueue.SelectedItems.Count == 1)
            {
                NotificationConfig notification = ((NotificationListViewItem)lvNotificationQueue.SelectedItems[0]).Config;
                notification.Automatic = false;

                UpdateDataserver(notification);
                RetrieveNotificationsFromDataserver();
            }
        }

        private void lvNotificationQueue_ItemChecked(object sender, ItemCheckedEventArgs e)
        {

      
        }

        /// <summary>
        /// Toggles Active on the selected automatic config, sends it to the server, and reloads;
        /// the button is enabled only while exactly one item is selected.
        /// </summary>
        private void btAutoEnableDisable_Click(object sender, EventArgs e)
        {
            NotificationListViewItem item = (NotificationListViewItem)lvNotificationQueue.SelectedItems[0];

            if (item != null)
            {
                NotificationConfig notification = item.Config;
                notification.Active = !notification.Active;
                // HTTP Post and HTTP Get configs are forced inactive after the toggle. Enabling a
                // disabled one therefore sends it still disabled and shows the message.
                if (notification.GetType() == typeof(HttpPostNotificationConfig)
                    || notification.GetType() == typeof(HttpGetNotificationConfig))
                {
                    notification.Active = false;
                    MessageBox.Show("HTTP notifications are no longer available.");
                }
                UpdateDataserver(notification);
                RetrieveNotificationsFromDataserver();

            }
        }

        /// <summary>
        /// Toggles Active on the selected manual config, sends it, and reloads; no type is forced
        /// inactive here.
        /// </summary>
        private void btManualEnableDisable_Click(object sender, EventArgs e)
        {
            NotificationListViewItem item = (NotificationListViewItem)lvManualNotifications.SelectedItems[0];

            if (item != null)
            {
                NotificationConfig notification = item.Config;
                notification.Active = !notification.Active;

                UpdateDataserver(notification);
                RetrieveNotificationsFromDataserver();
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-created components only when called through Dispose(); the base
            // class disposes the form's controls.
            if (disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationListDisplay));
            this.lvNotificationQueue = new System.Windows.Forms.ListView();
            this.NotificationName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.NotificationType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.Description = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.btEdit = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.btAdd = new System.Windows.Forms.Button();
            this.btDelete = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cbNewNotificationType = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel9 = new System.Windows.Forms.Panel();
            this.btAutoEnableDisable = new System.Windows.Forms.Button();
            this.btnRemoveFromQueue = new System.Windows.Forms.Button();
            this.btUp = new System.Windows.Forms.Button();
            this.btDown = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.panel7 = new System.Windows.Forms.Panel();
            this.lvManualNotifications = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader5 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.panel8 = new System.Windows.Forms.Panel();
            this.btManualEnableDisable = new System.Windows.Forms.Button();
            this.btnAddToQueue = new System.Windows.Forms.Button();
            this.btManualDelete = new System.Windows.Forms.Button();
            this.btManualEdit = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel9.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel8.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvNotificationQueue
            // 
            this.lvNotificationQueue.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NotificationName,
            this.NotificationType,
            this.Description,
            this.columnHeader4});
            this.lvNotificationQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvNotificationQueue.FullRowSelect = true;
            this.lvNotificationQueue.GridLines = true;
            this.lvNotificationQueue.HideSelection = false;
            this.lvNotificationQueue.Location = new System.Drawing.Point(2, 33);
            this.lvNotificationQueue.MultiSelect = false;
            this.lvNotificationQueue.Name = "lvNotificationQueue";
            this.lvNotificationQueue.Size = new System.Drawing.Size(433, 345);
            this.lvNotificationQueue.TabIndex = 0;
            this.lvNotificationQueue.UseCompatibleStateImageBehavior = false;
            this.lvNotificationQueue.View = System.Windows.Forms.View.Details;
            this.lvNotificationQueue.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.NotificationList_ColumnClick);
            this.lvNotificationQueue.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvNotificationQueue_ItemChecked);
            this.lvNotificationQueue.SelectedIndexChanged += new System.EventHandler(this.NotificationList_SelectedIndexChanged);
            this.lvNotificationQueue.DoubleClick += new System.EventHandler(this.NotificationList_DoubleClick);
            this.lvNotificationQueue.Enter += new System.EventHandler(this.lvNotificationQueue_Enter);
            // 
            // NotificationName
            // 
            this.NotificationName.Text = "Name";
            this.NotificationName.Width = 120;
            // 
            // NotificationType
            // 
            this.NotificationType.Text = "Type";
            this.NotificationType.Width = 73;
            // 
            // Description
            // 
            this.Description.Text = "Description";
            this.Description.Width = 231;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "#";
            this.columnHeader4.Width = 0;
            // 
            // btEdit
            // 
            this.btEdit.Enabled = false;
            this.btEdit.Location = new System.Drawing.Point(7, 31);
            this.btEdit.Name = "btEdit";
            this.btEdit.Size = new System.Drawing.Size(51, 23);
            this.btEdit.TabIndex = 1;
            this.btEdit.Text = "Edit";
            this.btEdit.UseVisualStyleBackColor = true;
            this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(3, 13);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(75, 23);
            this.btClose.TabIndex = 0;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // btAdd
            // 
            this.btAdd.Enabled = false;
            this.btAdd.Location = new System.Drawing.Point(224, 13);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(75, 23);
            this.btAdd.TabIndex = 1;
            this.btAdd.Text = "Add";
            this.btAdd.UseVisualStyleBackColor = true;
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btDelete
            // 
            this.btDelete.Enabled = false;
            this.btDelete.Location = new System.Drawing.Point(7, 59);
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new System.Drawing.Size(51, 23);
            this.btDelete.TabIndex = 0;
            this.btDelete.Text = "Delete";
            this.btDelete.UseVisualStyleBackColor = true;
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cbNewNotificationType);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.btAdd);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 435);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1059, 47);
            this.panel1.TabIndex = 3;
            // 
            // cbNewNotificationType
            // 
            this.cbNewNotificationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNewNotificationType.FormattingEnabled = true;
            this.cbNewNotificationType.Items.AddRange(new object[] {
            "Email Notification",
            "Popup Notification",
            "Data Server Notification",
            "HTTP Post Notification",
            "HTTP Get Notification",
            "Nuuo Notification",
            "XMPP Notification",
            "BulkSMS Notification",
            "Clickatell SMS Notification",
            "JustPark Notification"});
            this.cbNewNotificationType.Location = new System.Drawing.Point(20, 13);
            this.cbNewNotificationType.Name = "cbNewNotificationType";
            this.cbNewNotificationType.Size = new System.Drawing.Size(182, 21);
            this.cbNewNotificationType.TabIndex = 0;
            this.cbNewNotificationType.SelectedIndexChanged += new System.EventHandler(this.cbNewNotificationType_SelectedIndexChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btClose);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(973, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(86, 47);
            this.panel2.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.groupBox1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(10);
            this.panel3.Size = new System.Drawing.Size(1059, 435);
            this.panel3.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.splitContainer1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(10);
            this.groupBox1.Size = new System.Drawing.Size(1039, 415);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Current Notifications";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(10, 23);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel6);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel7);
            this.splitContainer1.Size = new System.Drawing.Size(1019, 382);
            this.splitContainer1.SplitterDistance = 504;
            this.splitContainer1.TabIndex = 3;
            // 
            // panel6
            // 
            this.panel6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel6.Controls.Add(this.lvNotificationQueue);
            this.panel6.Controls.Add(this.panel9);
            this.panel6.Controls.Add(this.label1);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Padding = new System.Windows.Forms.Padding(2);
            this.panel6.Size = new System.Drawing.Size(504, 382);
            this.panel6.TabIndex = 2;
            // 
            // panel9
            // 
            this.panel9.Controls.Add(this.btAutoEnableDisable);
            this.panel9.Controls.Add(this.btDelete);
            this.panel9.Controls.Add(this.btEdit);
            this.panel9.Controls.Add(this.btnRemoveFromQueue);
            this.panel9.Controls.Add(this.btUp);
            this.panel9.Controls.Add(this.btDown);
            this.panel9.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel9.Location = new System.Drawing.Point(435, 33);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(65, 345);
            this.panel9.TabIndex = 3;
            // 
            // btAutoEnableDisable
            // 
            this.btAutoEnableDisable.Enabled = false;
            this.btAutoEnableDisable.Location = new System.Drawing.Point(7, 87);
            this.btAutoEnableDisable.Name = "btAutoEnableDisable";
            this.btAutoEnableDisable.Size = new System.Drawing.Size(51, 23);
            this.btAutoEnableDisable.TabIndex = 0;
            this.btAutoEnableDisable.Text = "Enable";
            this.btAutoEnableDisable.UseVisualStyleBackColor = true;
            this.btAutoEnableDisable.Click += new System.EventHandler(this.btAutoEnableDisable_Click);
            // 
            // btnRemoveFromQueue
            // 
            this.btnRemoveFromQueue.Location = new System.Drawing.Point(7, 3);
            this.btnRemoveFromQueue.Name = "btnRemoveFromQueue";
            this.btnRemoveFromQueue.Size = new System.Drawing.Size(51, 23);
            this.btnRemoveFromQueue.TabIndex = 2;
            this.btnRemoveFromQueue.Text = ">>>";
            this.btnRemoveFromQueue.UseVisualStyleBackColor = true;
            this.btnRemoveFromQueue.Click += new System.EventHandler(this.btnRemoveFromQueue_Click);
            // 
            // btUp
            // 
            this.btUp.Enabled = false;
            this.btUp.Location = new System.Drawing.Point(7, 146);
            this.btUp.Name = "btUp";
            this.btUp.Size = new System.Drawing.Size(51, 23);
            this.btUp.TabIndex = 0;
            this.btUp.Text = "Up";
            this.btUp.UseVisualStyleBackColor = true;
            this.btUp.Click += new System.EventHandler(this.btUp_Click);
            // 
            // btDown
            // 
            this.btDown.Enabled = false;
            this.btDown.Location = new System.Drawing.Point(7, 175);
            this.btDown.Name = "btDown";
            this.btDown.Size = new System.Drawing.Size(51, 23);
            this.btDown.TabIndex = 1;
            this.btDown.Text = "Down";
            this.btDown.UseVisualStyleBackColor = true;
            this.btDown.Click += new System.EventHandler(this.btDown_Click);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(2, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(498, 31);
            this.label1.TabIndex = 2;
            this.label1.Text = "Automatic Notifications";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel7
            // 
            this.panel7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel7.Controls.Add(this.lvManualNotifications);
            this.panel7.Controls.Add(this.panel8);
            this.panel7.Controls.Add(this.label2);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel7.Location = new System.Drawing.Point(0, 0);
            this.panel7.Name = "panel7";
            this.panel7.Padding = new System.Windows.Forms.Padding(2);
            this.panel7.Size = new System.Drawing.Size(511, 382);
            this.panel7.TabIndex = 2;
            // 
            // lvManualNotifications
            // 
            this.lvManualNotifications.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader5});
            this.lvManualNotifications.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvManualNotifications.FullRowSelect = true;
            this.lvManualNotifications.GridLines = true;
            this.lvManualNotifications.HideSelection = false;
            this.lvManualNotifications.Location = new System.Drawing.Point(67, 33);
            this.lvManualNotifications.MultiSelect = false;
            this.lvManualNotifications.Name = "lvManualNotifications";
            this.lvManualNotifications.Size = new System.Drawing.Size(440, 345);
            this.lvManualNotifications.TabIndex = 0;
            this.lvManualNotifications.UseCompatibleStateImageBehavior = false;
            this.lvManualNotifications.View = System.Windows.Forms.View.Details;
            this.lvManualNotifications.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvManualNotifications_ColumnClick);
            this.lvManualNotifications.SelectedIndexChanged += new System.EventHandler(this.lvManualNotifications_SelectedIndexChanged);
            this.lvManualNotifications.DoubleClick += new System.EventHandler(this.lvManualNotifications_DoubleClick);
            this.lvManualNotifications.Enter += new System.EventHandler(this.lvManualNotifications_Enter);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 120;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Type";
            this.columnHeader2.Width = 100;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Description";
            this.columnHeader3.Width = 212;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "#";
            this.columnHeader5.Width = 0;
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.btManualEnableDisable);
            this.panel8.Controls.Add(this.btnAddToQueue);
            this.panel8.Controls.Add(this.btManualDelete);
            this.panel8.Controls.Add(this.btManualEdit);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel8.Location = new System.Drawing.Point(2, 33);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(65, 345);
            this.panel8.TabIndex = 4;
            // 
            // btManualEnableDisable
            // 
            this.btManualEnableDisable.Enabled = false;
            this.btManualEnableDisable.Location = new System.Drawing.Point(6, 87);
            this.btManualEnableDisable.Name = "btManualEnableDisable";
            this.btManualEnableDisable.Size = new System.Drawing.Size(52, 23);
            this.btManualEnableDisable.TabIndex = 0;
            this.btManualEnableDisable.Text = "Enable";
            this.btManualEnableDisable.UseVisualStyleBackColor = true;
            this.btManualEnableDisable.Click += new System.EventHandler(this.btManualEnableDisable_Click);
            // 
            // btnAddToQueue
            // 
            this.btnAddToQueue.Location = new System.Drawing.Point(6, 3);
            this.btnAddToQueue.Name = "btnAddToQueue";
            this.btnAddToQueue.Size = new System.Drawing.Size(52, 23);
            this.btnAddToQueue.TabIndex = 3;
            this.btnAddToQueue.Text = "<<<";
            this.btnAddToQueue.UseVisualStyleBackColor = true;
            this.btnAddToQueue.Click += new System.EventHandler(this.btnAddToQueue_Click);
            // 
            // btManualDelete
            // 
            this.btManualDelete.Enabled = false;
            this.btManualDelete.Location = new System.Drawing.Point(6, 59);
            this.btManualDelete.Name = "btManualDelete";
            this.btManualDelete.Size = new System.Drawing.Size(52, 23);
            this.btManualDelete.TabIndex = 0;
            this.btManualDelete.Text = "Delete";
            this.btManualDelete.UseVisualStyleBackColor = true;
            this.btManualDelete.Click += new System.EventHandler(this.btManualDelete_Click);
            // 
            // btManualEdit
            // 
            this.btManualEdit.Enabled = false;
            this.btManualEdit.Location = new System.Drawing.Point(6, 31);
            this.btManualEdit.Name = "btManualEdit";
            this.btManualEdit.Size = new System.Drawing.Size(52, 23);
            this.btManualEdit.TabIndex = 0;
            this.btManualEdit.Text = "Edit";
            this.btManualEdit.UseVisualStyleBackColor = true;
            this.btManualEdit.Click += new System.EventHandler(this.btManualEdit_Click);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(2, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(505, 31);
            this.label2.TabIndex = 3;
            this.label2.Text = "Manual Notifications";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // NotificationListDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1059, 482);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NotificationListDisplay";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "List of Notifications";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel9.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
