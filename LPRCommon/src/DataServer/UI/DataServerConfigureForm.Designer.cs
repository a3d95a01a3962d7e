/*
 * Builds the controls that DataServerConfigureForm declares, one tab page per settings area, and wires
 * them to the handlers in DataServerConfigureForm.CamerasAndBridges, .SyncAndFiltering and .ListItems.
 * Controls sit on numbered rows (label on the left, editor on the right); list pages have their list on
 * the left and their buttons on the right.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LPRCommon.DataServer.UI
{
    public partial class DataServerConfigureForm : Form
    {
        private const int EditX = 200;

        private static int Y(int row)
        {
            return 12 + row * 27;
        }

        private static T Put<T>(Control parent, T c, int x, int y, int width, string text = null) where T : Control
        {
            c.Location = new Point(x, y);
            c.Width = width;
            if (text != null)
            {
                c.Text = text;
            }
            parent.Controls.Add(c);
            return c;
        }

        /// <summary>
        /// A caption label and its editor on one row.
        /// </summary>
        private static void Row(Control parent, int row, Label label, string caption, Control editor, int width = 250)
        {
            Put(parent, label, 10, Y(row) + 3, EditX - 15, caption);
            Put(parent, editor, EditX, Y(row), width);
        }

        private static Button Btn(Control parent, Button b, string text, int x, int y, int width = 100)
        {
            Put(parent, b, x, y, width, text);
            b.UseVisualStyleBackColor = true;
            return b;
        }

        private TabPage Page(TabPage page, string text)
        {
            page.Text = text;
            page.UseVisualStyleBackColor = true;
            tabControlConfigure.TabPages.Add(page);
            return page;
        }

        private static ListView List(Control parent, ListView lv, Rectangle bounds, params ColumnHeader[] columns)
        {
            lv.Bounds = bounds;
            lv.View = View.Details;
            lv.FullRowSelect = true;
            lv.HideSelection = false;
            lv.Columns.AddRange(columns);
            parent.Controls.Add(lv);
            return lv;
        }

        private static ColumnHeader Col(ColumnHeader c, string text, int width)
        {
            c.Text = text;
            c.Width = width;
            return c;
        }

        private void InitializeComponent()
        {
            components = new Container();
            label1 = new Label(); label2 = new Label(); label3 = new Label(); label4 = new Label(); label5 = new Label();
            label6 = new Label(); label7 = new Label(); label8 = new Label(); label9 = new Label(); label10 = new Label();
            label11 = new Label(); label12 = new Label(); label13 = new Label(); label14 = new Label(); label15 = new Label();
            label16 = new Label(); label17 = new Label(); label18 = new Label(); label19 = new Label(); label20 = new Label();
            label21 = new Label(); label22 = new Label(); label23 = new Label(); label24 = new Label(); label25 = new Label();
            label26 = new Label(); label27 = new Label(); label28 = new Label(); label29 = new Label(); label30 = new Label();
            label31 = new Label(); label32 = new Label(); label33 = new Label(); label34 = new Label(); label35 = new Label();
            label36 = new Label(); label37 = new Label(); label38 = new Label(); label39 = new Label(); label40 = new Label();
            label41 = new Label(); label42 = new Label(); label43 = new Label(); label44 = new Label(); label45 = new Label();
            label46 = new Label(); label47 = new Label(); label48 = new Label(); label49 = new Label(); label50 = new Label();
            label51 = new Label(); label52 = new Label(); label53 = new Label(); label54 = new Label(); label55 = new Label();
            label56 = new Label(); label57 = new Label(); label58 = new Label();
            lblCameraLicenceCount = new Label(); lblHandheldLicenceCount = new Label(); lblGroupChannel = new Label(); lblChatID = new Label();

            tbPort = new TextBox(); tbNotificationPort = new TextBox(); tbDBServer = new TextBox(); tbDBPassword = new TextBox();
            tbDBUsername = new TextBox(); tbDBDatabaseName = new TextBox(); tbKeepPrimaryFramesDays = new TextBox();
            tbSMTPReplyToAddress = new TextBox(); tbSMTPServer = new TextBox(); tbSMTPPassword = new TextBox(); tbSMTPPort = new TextBox();
            tbSMTPUserName = new TextBox(); tbKeepDetectionsWithVOIDays = new TextBox(); tbKeepDetectionsDays = new TextBox();
            tbKeepNextPreviousFramesDays = new TextBox(); tbSendTestEmailTo = new TextBox(); tbBulkSMSPassword = new TextBox();
            tbBulkSMSTestMessage = new TextBox(); tbBulkSMSTestCellNumber = new TextBox(); tbBulkSMSURL = new TextBox();
            tbBulkSMSUsername = new TextBox(); tbClickatellAPIID = new TextBox(); tbClickatellPassword = new TextBox();
            tbClickatellTestMessage = new TextBox(); tbClickatellTestNumber = new TextBox(); tbClickatellURL = new TextBox();
            tbClickatellUsername = new TextBox(); tbImageStoragePath = new TextBox(); tbDataShareServer = new TextBox();
            tbDataShareStoragePath = new TextBox(); tbDataSharePassword = new TextBox(); tbDataShareUserName = new TextBox();
            tbDataSharePort = new TextBox(); tbCommunicationPort = new TextBox(); tbDataServerName = new TextBox();
            tbActiveForums = new TextBox(); tbDSLongitude = new TextBox(); tbDSLatitude = new TextBox(); tbSaveDirectory = new TextBox();
            tbDuplicatePlateRejectionPeriod = new TextBox(); tbStatusEmailAddresses = new TextBox(); tbStatusTelegramChatID = new TextBox();
            tbStatusTelegramAPIKey = new TextBox(); tbStatusTelegramGroupName = new TextBox(); tbStatusObvoBexRecoveryTime = new TextBox();
            tbStatusCameraRecoveryTime = new TextBox(); tbCognitoClientSecret = new TextBox(); tbCognitoClientId = new TextBox();
            tbRecognitionResultGetAPI = new TextBox(); tbImageUploadAPI = new TextBox();

            btSave = new Button(); btCancel = new Button(); btnSendTestEmail = new Button(); btnSend = new Button();
            btnClickatellSend = new Button(); btnSelectPath = new Button(); btnCheckDatabase = new Button(); btnRemove = new Button();
            btnAdd = new Button(); btnRemoveLPRCamera = new Button(); btnAddLPRCamera = new Button(); btnEdit = new Button();
            btnDataShareStoragePathSelect = new Button(); btnDataShareUploadNow = new Button(); btnChangeForums = new Button();
            btnGPSRemove = new Button(); btnGPSEdit = new Button(); btnGPSAdd = new Button(); button1 = new Button();
            btnSyncRemove = new Button(); btnSyncEdit = new Button(); btnSyncAdd = new Button(); btnExport = new Button();
            btnMapLocation = new Button(); btnPlateFilteringDown = new Button(); btnPlateFilteringUp = new Button();
            btnPlateFilteringRemove = new Button(); btnPlateFilteringEdit = new Button(); btnPlateFilteringAdd = new Button();
            btnDirectoryChoose = new Button(); btnLoadDefaults = new Button(); btnGetChatID = new Button(); btnTelegramSendTestMessage = new Button();

            tabControlConfigure = new TabControl(); tabPageNetwork = new TabPage(); tabPageDatabase = new TabPage();
            tabPageMailSettings = new TabPage(); tabBulkSMSSettings = new TabPage(); tabClickatellSMSSettings = new TabPage();
            tabBVMSNotification = new TabPage(); tabLPRDevicePage = new TabPage(); tabDataShare_Upload = new TabPage();
            tabForumsPage = new TabPage(); tabGPSPage = new TabPage(); tabDataUpload = new TabPage(); tabPlateFiltering = new TabPage();
            tabStatusNotificationPage = new TabPage(); tabVehicleRecognitionSettings = new TabPage();

            groupBox1 = new GroupBox(); groupBox2 = new GroupBox(); groupBox3 = new GroupBox(); groupBox4 = new GroupBox();
            groupBox5 = new GroupBox(); groupBox6 = new GroupBox(); groupBox7 = new GroupBox(); groupBox8 = new GroupBox();
            gbDataShareServerSettings = new GroupBox(); gbDefaultStatus = new GroupBox();
            panel1 = new Panel(); panel2 = new Panel(); panel3 = new Panel();

            lvBVMSBridges = new ListView(); lvLPRCameras = new ListView(); lvGPSDevices = new ListView(); lvOutgoingSync = new ListView();
            lvPlateFilteringRules = new ListView();
            columnServerName = new ColumnHeader(); columnDescription = new ColumnHeader(); columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader(); columnHeader3 = new ColumnHeader(); columnHeader4 = new ColumnHeader();
            columnHeader5 = new ColumnHeader(); columnHeader6 = new ColumnHeader(); columnHeader7 = new ColumnHeader();
            columnHeader8 = new ColumnHeader(); columnHeader9 = new ColumnHeader();

            cbDataShareEnabled = new CheckBox(); cbLogRejected = new CheckBox(); cbPlateFilteringEnabled = new CheckBox();
            cbSaveImages = new CheckBox(); cbStatusVaultConnectionRestored = new CheckBox(); cbStatusVaultConnectionLost = new CheckBox();
            cbStatusCameraEnterOk = new CheckBox(); cbStatusCameraEnterError = new CheckBox(); cbStatusCameraEnterWarning = new CheckBox();
            vehicleRecognitionCheckbox = new CheckBox();
            rbLatLong = new RadioButton(); rbGPS = new RadioButton(); rbPF_Valid = new RadioButton(); rbPF_Invalid_Record = new RadioButton();
            rb_PF_InvalidDiscard = new RadioButton();
            cbNewOutgoingSyncServerType = new ComboBox(); cbGPSDevices = new ComboBox();
            historicalProcessingDays = new NumericUpDown();

            SuspendLayout();
            tabControlConfigure.SuspendLayout();

            // Form
            Text = "Data Server Configuration";
            ClientSize = new Size(700, 520);
            StartPosition = FormStartPosition.CenterParent;
            tabControlConfigure.Bounds = new Rectangle(4, 4, 692, 474);
            tabControlConfigure.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(tabControlConfigure);
            Btn(this, btSave, "Save", 520, 486, 80).Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Btn(this, btCancel, "Cancel", 610, 486, 80).Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelButton = btCancel;

            // Network
            Page(tabPageNetwork, "Network");
            Row(tabPageNetwork, 0, label44, "Data Server Name", tbDataServerName);
            Row(tabPageNetwork, 1, label1, "Listening Port", tbPort, 80);
            Row(tabPageNetwork, 2, label2, "Notification Port", tbNotificationPort, 80);
            Row(tabPageNetwork, 3, label42, "Remote Manager Port", tbCommunicationPort, 80);

            // Database
            Page(tabPageDatabase, "Database");
            Row(tabPageDatabase, 0, label3, "Database Server", tbDBServer);
            Row(tabPageDatabase, 1, label4, "Database Name", tbDBDatabaseName);
            Row(tabPageDatabase, 2, label5, "Username", tbDBUsername);
            Row(tabPageDatabase, 3, label6, "Password", tbDBPassword);
            tbDBPassword.UseSystemPasswordChar = true;
            Btn(tabPageDatabase, btnCheckDatabase, "Check Database", EditX, Y(4), 120);
            Row(tabPageDatabase, 5, label33, "Image Storage Path", tbImageStoragePath, 300);
            Btn(tabPageDatabase, btnSelectPath, "...", 510, Y(5), 30);
            Put(tabPageDatabase, groupBox2, 10, Y(6) + 10, 560, "Data Retention").Height = 135;
            Row(groupBox2, 0, label13, "Keep detections", tbKeepDetectionsDays, 60);
            Put(groupBox2, label14, 270, Y(0) + 3, 40, "days");
            Row(groupBox2, 1, label15, "Keep detections with VOI", tbKeepDetectionsWithVOIDays, 60);
            Put(groupBox2, label16, 270, Y(1) + 3, 40, "days");
            Row(groupBox2, 2, label17, "Keep detection frames", tbKeepPrimaryFramesDays, 60);
            Put(groupBox2, label18, 270, Y(2) + 3, 40, "days");
            Row(groupBox2, 3, label12, "Keep next/previous frames", tbKeepNextPreviousFramesDays, 60);
            Put(groupBox2, label19, 270, Y(3) + 3, 40, "days");

            // Mail
            Page(tabPageMailSettings, "Email");
            Row(tabPageMailSettings, 0, label11, "SMTP Server", tbSMTPServer);
            Row(tabPageMailSettings, 1, label7, "SMTP Port", tbSMTPPort, 80);
            Row(tabPageMailSettings, 2, label8, "Login User", tbSMTPUserName);
            Row(tabPageMailSettings, 3, label9, "Password", tbSMTPPassword);
            tbSMTPPassword.UseSystemPasswordChar = true;
            Row(tabPageMailSettings, 4, label10, "Reply To Address", tbSMTPReplyToAddress);
            Put(tabPageMailSettings, groupBox1, 10, Y(6), 560, "Test Email").Height = 90;
            Row(groupBox1, 0, label20, "Send To", tbSendTestEmailTo);
            Btn(groupBox1, btnSendTestEmail, "Send", 460, Y(0), 80);
            Put(groupBox1, label21, 10, Y(1) + 5, 530, "The test email uses the settings above, before they are saved.");

            // BulkSMS
            Page(tabBulkSMSSettings, "BulkSMS");
            Row(tabBulkSMSSettings, 0, label25, "Username", tbBulkSMSUsername);
            Row(tabBulkSMSSettings, 1, label22, "Password", tbBulkSMSPassword);
            tbBulkSMSPassword.UseSystemPasswordChar = true;
            Row(tabBulkSMSSettings, 2, label26, "URL", tbBulkSMSURL, 350);
            Put(tabBulkSMSSettings, groupBox3, 10, Y(4), 560, "Test Message").Height = 110;
            Row(groupBox3, 0, label24, "Cell Number", tbBulkSMSTestCellNumber);
            Row(groupBox3, 1, label23, "Message", tbBulkSMSTestMessage);
            Btn(groupBox3, btnSend, "Send", EditX, Y(2), 80);

            // Clickatell
            Page(tabClickatellSMSSettings, "Clickatell");
            Row(tabClickatellSMSSettings, 0, label32, "API ID", tbClickatellAPIID);
            Row(tabClickatellSMSSettings, 1, label31, "Username", tbClickatellUsername);
            Row(tabClickatellSMSSettings, 2, label27, "Password", tbClickatellPassword);
            tbClickatellPassword.UseSystemPasswordChar = true;
            Row(tabClickatellSMSSettings, 3, label30, "URL", tbClickatellURL, 350);
            Put(tabClickatellSMSSettings, groupBox4, 10, Y(5), 560, "Test Message").Height = 110;
            Row(groupBox4, 0, label29, "Cell Number", tbClickatellTestNumber);
            Row(groupBox4, 1, label28, "Message", tbClickatellTestMessage);
            Btn(groupBox4, btnClickatellSend, "Send", EditX, Y(2), 80);

            // BVMS bridges
            Page(tabBVMSNotification, "BVMS");
            List(tabBVMSNotification, lvBVMSBridges, new Rectangle(10, 10, 540, 400),
                Col(columnServerName, "Server", 200), Col(columnDescription, "Description", 320));
            Btn(tabBVMSNotification, btnAdd, "Add", 560, 10);
            Btn(tabBVMSNotification, btnRemove, "Remove", 560, 40).Enabled = false;

            // LPR cameras
            Page(tabLPRDevicePage, "LPR Cameras");
            List(tabLPRDevicePage, lvLPRCameras, new Rectangle(10, 10, 540, 370),
                Col(columnHeader1, "Camera", 220), Col(columnHeader2, "Details", 300));
            Btn(tabLPRDevicePage, btnAddLPRCamera, "Add", 560, 10);
            Btn(tabLPRDevicePage, btnEdit, "Edit", 560, 40).Enabled = false;
            Btn(tabLPRDevicePage, btnRemoveLPRCamera, "Remove", 560, 70).Enabled = false;
            Btn(tabLPRDevicePage, btnExport, "Export List", 560, 110);
            Btn(tabLPRDevicePage, button1, "Export Vault List", 560, 140);
            panel1.Bounds = new Rectangle(10, 385, 540, 50);
            tabLPRDevicePage.Controls.Add(panel1);
            Put(panel1, label35, 0, 5, 130, "Camera licences:");
            Put(panel1, lblCameraLicenceCount, 135, 5, 80, "0/0");
            Put(panel1, label47, 0, 27, 130, "Handheld licences:");
            Put(panel1, lblHandheldLicenceCount, 135, 27, 80, "0/0");

            // LPR data share upload
            Page(tabDataShare_Upload, "Data Share");
            Put(tabDataShare_Upload, cbDataShareEnabled, 10, Y(0), 300, "Upload LPR data to a data sharing server");
            Put(tabDataShare_Upload, gbDataShareServerSettings, 10, Y(1), 560, "Server").Height = 165;
            Row(gbDataShareServerSettings, 0, label38, "Server Address", tbDataShareServer);
            Row(gbDataShareServerSettings, 1, label43, "Port", tbDataSharePort, 80);
            Row(gbDataShareServerSettings, 2, label41, "User Name", tbDataShareUserName);
            Row(gbDataShareServerSettings, 3, label40, "Password", tbDataSharePassword);
            tbDataSharePassword.UseSystemPasswordChar = true;
            Row(gbDataShareServerSettings, 4, label39, "Storage Path", tbDataShareStoragePath, 300);
            Btn(gbDataShareServerSettings, btnDataShareStoragePathSelect, "...", 510, Y(4), 30);
            Btn(tabDataShare_Upload, btnDataShareUploadNow, "Upload Now", 10, Y(8));

            // Forums
            Page(tabForumsPage, "Forums");
            Put(tabForumsPage, label45, 10, Y(0) + 3, EditX - 15, "Active Forums");
            Put(tabForumsPage, tbActiveForums, EditX, Y(0), 300);
            tbActiveForums.Multiline = true;
            tbActiveForums.ReadOnly = true;
            tbActiveForums.ScrollBars = ScrollBars.Vertical;
            tbActiveForums.Height = 160;
            Btn(tabForumsPage, btnChangeForums, "Change...", 510, Y(0), 90);

            // GPS devices and the data server's own location
            Page(tabGPSPage, "GPS");
            List(tabGPSPage, lvGPSDevices, new Rectangle(10, 10, 540, 200),
                Col(columnHeader3, "Device", 260), Col(columnHeader4, "Type", 220));
            panel2.Bounds = new Rectangle(555, 10, 110, 100);
            tabGPSPage.Controls.Add(panel2);
            Btn(panel2, btnGPSAdd, "Add", 5, 0);
            Btn(panel2, btnGPSEdit, "Edit", 5, 30).Enabled = false;
            Btn(panel2, btnGPSRemove, "Remove", 5, 60).Enabled = false;
            Put(tabGPSPage, groupBox5, 10, 220, 540, "Data Server Location").Height = 160;
            Put(groupBox5, label34, 10, Y(0) + 3, 300, "The data server's position comes from:");
            Put(groupBox5, rbLatLong, 10, Y(1), 180, "Latitude / Longitude");
            Row(groupBox5, 2, label36, "Latitude", tbDSLatitude, 120);
            Row(groupBox5, 3, label37, "Longitude", tbDSLongitude, 120);
            Btn(groupBox5, btnMapLocation, "Map...", 340, Y(2), 80);
            Put(groupBox5, rbGPS, 10, Y(4), 180, "GPS Device");
            Put(groupBox5, cbGPSDevices, EditX, Y(4), 250);
            cbGPSDevices.DropDownStyle = ComboBoxStyle.DropDownList;

            // Outgoing data sync
            Page(tabDataUpload, "Data Sync");
            List(tabDataUpload, lvOutgoingSync, new Rectangle(10, 10, 540, 340),
                Col(columnHeader5, "Name", 260), Col(columnHeader6, "Type", 220));
            panel3.Bounds = new Rectangle(555, 10, 110, 100);
            tabDataUpload.Controls.Add(panel3);
            Btn(panel3, btnSyncAdd, "Add", 5, 0);
            Btn(panel3, btnSyncEdit, "Edit", 5, 30).Enabled = false;
            Btn(panel3, btnSyncRemove, "Remove", 5, 60).Enabled = false;
            Put(tabDataUpload, label49, 10, 363, 150, "New server type");
            Put(tabDataUpload, cbNewOutgoingSyncServerType, 165, 360, 200);
            cbNewOutgoingSyncServerType.DropDownStyle = ComboBoxStyle.DropDownList;

            // Plate filtering
            Page(tabPlateFiltering, "Plate Filtering");
            Put(tabPlateFiltering, cbPlateFilteringEnabled, 10, Y(0), 220, "Enable plate filtering");
            Put(tabPlateFiltering, cbLogRejected, 250, Y(0), 220, "Log rejected plates");
            Put(tabPlateFiltering, gbDefaultStatus, 10, 40, 540, "Status when no rule matches").Height = 50;
            Put(gbDefaultStatus, rbPF_Valid, 10, 20, 120, "Valid");
            Put(gbDefaultStatus, rbPF_Invalid_Record, 150, 20, 160, "Invalid, record");
            Put(gbDefaultStatus, rb_PF_InvalidDiscard, 320, 20, 160, "Invalid, discard");
            List(tabPlateFiltering, lvPlateFilteringRules, new Rectangle(10, 95, 540, 230),
                Col(columnHeader7, "#", 40), Col(columnHeader8, "Description", 340), Col(columnHeader9, "Status", 140));
            Btn(tabPlateFiltering, btnPlateFilteringAdd, "Add", 560, 95);
            Btn(tabPlateFiltering, btnPlateFilteringEdit, "Edit", 560, 125);
            Btn(tabPlateFiltering, btnPlateFilteringRemove, "Remove", 560, 155);
            Btn(tabPlateFiltering, btnPlateFilteringUp, "Up", 560, 195);
            Btn(tabPlateFiltering, btnPlateFilteringDown, "Down", 560, 225);
            Btn(tabPlateFiltering, btnLoadDefaults, "Load Defaults", 560, 295);
            Put(tabPlateFiltering, cbSaveImages, 10, 335, 185, "Save rejected images to");
            Put(tabPlateFiltering, tbSaveDirectory, EditX, 335, 300);
            Btn(tabPlateFiltering, btnDirectoryChoose, "...", 510, 334, 30);
            Put(tabPlateFiltering, label46, 10, 368, 185, "Repeat plate rejection (s)");
            Put(tabPlateFiltering, tbDuplicatePlateRejectionPeriod, EditX, 365, 60);

            // Status notifications
            Page(tabStatusNotificationPage, "Status Alerts");
            Row(tabStatusNotificationPage, 0, label48, "Email Addresses", tbStatusEmailAddresses, 350);
            Put(tabStatusNotificationPage, groupBox6, 10, 45, 320, "Camera Status").Height = 135;
            Put(groupBox6, cbStatusCameraEnterError, 10, 20, 250, "Alert when a camera enters error");
            Put(groupBox6, cbStatusCameraEnterWarning, 10, 45, 250, "Alert when a camera enters warning");
            Put(groupBox6, cbStatusCameraEnterOk, 10, 70, 250, "Alert when a camera recovers");
            Put(groupBox6, label51, 10, 103, 170, "Alert delay (minutes)");
            Put(groupBox6, tbStatusCameraRecoveryTime, 185, 100, 60);
            Put(tabStatusNotificationPage, groupBox7, 340, 45, 320, "LPR Vault Connection").Height = 135;
            Put(groupBox7, cbStatusVaultConnectionLost, 10, 20, 250, "Alert when the connection is lost");
            Put(groupBox7, cbStatusVaultConnectionRestored, 10, 45, 250, "Alert when the connection is restored");
            Put(groupBox7, label52, 10, 103, 170, "Alert delay (minutes)");
            Put(groupBox7, tbStatusObvoBexRecoveryTime, 185, 100, 60);
            Put(tabStatusNotificationPage, groupBox8, 10, 190, 650, "Telegram").Height = 120;
            Row(groupBox8, 0, label50, "Bot API Key", tbStatusTelegramAPIKey, 350);
            Row(groupBox8, 1, lblGroupChannel, "Group / Channel Name", tbStatusTelegramGroupName, 250);
            Row(groupBox8, 2, lblChatID, "Chat ID", tbStatusTelegramChatID, 150);
            Btn(groupBox8, btnGetChatID, "Get Chat ID", 360, Y(2), 100);
            Btn(groupBox8, btnTelegramSendTestMessage, "Send Test", 470, Y(2), 100);

            // Vehicle recognition
            Page(tabVehicleRecognitionSettings, "Vehicle Recognition");
            Put(tabVehicleRecognitionSettings, vehicleRecognitionCheckbox, 10, Y(0), 300, "Enable vehicle recognition");
            Row(tabVehicleRecognitionSettings, 1, label53, "Cognito Client ID", tbCognitoClientId, 350);
            Row(tabVehicleRecognitionSettings, 2, label54, "Cognito Client Secret", tbCognitoClientSecret, 350);
            tbCognitoClientSecret.UseSystemPasswordChar = true;
            Row(tabVehicleRecognitionSettings, 3, label55, "Image Upload API", tbImageUploadAPI, 350);
            Row(tabVehicleRecognitionSettings, 4, label56, "Result API", tbRecognitionResultGetAPI, 350);
            historicalProcessingDays.Minimum = 0;
            historicalProcessingDays.Maximum = 3650;
            Row(tabVehicleRecognitionSettings, 5, label57, "Historical Processing", historicalProcessingDays, 70);
            Put(tabVehicleRecognitionSettings, label58, EditX + 80, Y(5) + 3, 60, "days");

            // Handlers (DataServerConfigureForm.cs, .2, .3)
            btSave.Click += btSave_Click;
            btCancel.Click += btCancel_Click;
            btnSendTestEmail.Click += btnSendTestEmail_Click;
            btnSend.Click += btnSend_Click;
            btnClickatellSend.Click += btnClickatellSend_Click;
            btnSelectPath.Click += btnSelectPath_Click;
            btnCheckDatabase.Click += btnCheckDatabase_Click;
            btnAdd.Click += btnAdd_Click;
            btnRemove.Click += btnRemove_Click;
            lvBVMSBridges.DoubleClick += lvBVMSBridges_DoubleClick;
            lvBVMSBridges.SelectedIndexChanged += lvBVMSBridges_SelectedIndexChanged;
            btnAddLPRCamera.Click += btnAddLPRCamera_Click;
            btnEdit.Click += btnEdit_Click;
            btnRemoveLPRCamera.Click += btnRemoveLPRCamera_Click;
            btnExport.Click += btnExport_Click;
            button1.Click += btnExportCameras_Click;
            lvLPRCameras.ColumnClick += lvLPRCameras_ColumnClick;
            lvLPRCameras.DoubleClick += lvLPRCameras_DoubleClick;
            lvLPRCameras.SelectedIndexChanged += lvLPRCameras_SelectedIndexChanged;
            cbDataShareEnabled.CheckedChanged += cbDataShareEnabled_CheckedChanged;
            btnDataShareStoragePathSelect.Click += btnDataShareStoragePathSelect_Click;
            btnDataShareUploadNow.Click += btnDataShareUploadNow_Click;
            btnChangeForums.Click += btnChangeForums_Click;
            btnGPSAdd.Click += btnGPSAdd_Click;
            btnGPSEdit.Click += btnGPSEdit_Click;
            btnGPSRemove.Click += btnGPSRemove_Click;
            lvGPSDevices.DoubleClick += lvGPSDevices_DoubleClick;
            lvGPSDevices.SelectedIndexChanged += lvGPSDevices_SelectedIndexChanged;
            rbLatLong.CheckedChanged += rbLatLong_CheckedChanged;
            rbGPS.CheckedChanged += rbGPS_CheckedChanged;
            btnMapLocation.Click += btnMapLocation_Click;
            btnSyncAdd.Click += btnSyncAdd_Click;
            btnSyncEdit.Click += btnSyncEdit_Click;
            btnSyncRemove.Click += btnSyncRemove_Click;
            lvOutgoingSync.DoubleClick += lvOutgoingSync_DoubleClick;
            lvOutgoingSync.SelectedIndexChanged += lvOutgoingSync_SelectedIndexChanged;
            cbPlateFilteringEnabled.CheckedChanged += cbPlateFilteringEnabled_CheckedChanged;
            rbPF_Invalid_Record.CheckedChanged += radioButton2_CheckedChanged;
            btnPlateFilteringAdd.Click += btnPlateFilteringAdd_Click;
            btnPlateFilteringEdit.Click += btnPlateFilteringEdit_Click;
            btnPlateFilteringRemove.Click += btnPlateFilteringRemove_Click;
            btnPlateFilteringUp.Click += btnPlateFilteringUp_Click;
            btnPlateFilteringDown.Click += btnPlateFilteringDown_Click;
            btnLoadDefaults.Click += btnLoadDefaults_Click;
            lvPlateFilteringRules.DoubleClick += lvPlateFilteringRules_DoubleClick;
            lvPlateFilteringRules.SelectedIndexChanged += lvPlateFilteringRules_SelectedIndexChanged;
            cbSaveImages.CheckedChanged += cbSaveImages_CheckedChanged;
            btnDirectoryChoose.Click += btnDirectoryChoose_Click;
            btnGetChatID.Click += btnGetChatID_Click;
            btnTelegramSendTestMessage.Click += btnTelegramSendTestMessage_Click;

            tabControlConfigure.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
