/*
 * Shows a Windows Forms dialog that loads every field of a DataServerConfig into its controls in
 * the constructor. When Save is clicked, it parses the controls back into that same
 * DataServerConfig instance and closes with DialogResult.OK. The constructor also fills the
 * camera, GPS, upload-target and plate-filter list views through Populate helpers, counts the
 * licences in use, and calls several CheckedChanged handlers directly so that dependent controls
 * match the loaded values. Cancel only sets DialogResult.Cancel and writes nothing back. The
 * test-send buttons build their settings from the text currently typed, so a mail or SMS gateway
 * can be tried before saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using LPRCommon.UI;
using LPRCommon.Alerts;

namespace LPRCommon.DataServer.UI
{
    public partial class DataServerConfigureForm : Form
    {
        /// <summary>
        /// Created in the constructor and set as the ListViewItemSorter of lvPlateFilteringRules,
        /// so that list view orders its items through this comparer.
        /// </summary>
        PlateFilterRuleComparer FilterRuleComparer;
        /// <summary>
        /// Created in the constructor and set as the ListViewItemSorter of lvLPRCameras, so the
        /// camera list is ordered through this comparer.
        /// </summary>
        ListViewItemComparer CameraListComparer;

        /// <summary>
        /// Backing value for DataSharingUploadEnabled; it records the requested state even when the
        /// tab controls do not exist yet.
        /// </summary>
        protected bool ShowDataShareTab;
        /// <summary>
        /// Hiding removes tabDataShare_Upload from tabControlConfigure and showing adds it back;
        /// TabPages.Add appends, so a re-shown tab lands after the existing pages rather than at
        /// its designer position.
        /// </summary>
        public bool DataSharingUploadEnabled
        {
            get
            {
                return ShowDataShareTab;
            }
            set
            {
                ShowDataShareTab = value;

                // Guards calls made before InitializeComponent has created the controls; the flag
                // is still stored above, but no tab is moved.
                if (tabControlConfigure != null && tabDataShare_Upload != null)
                {
                    if (!value)
                    {
                        tabControlConfigure.TabPages.Remove(tabDataShare_Upload);
                    }
                    else
                    {
                        tabControlConfigure.TabPages.Add(tabDataShare_Upload);
                    }
                }
            }
        }


        public bool RemoteConfig { get; set; }
        public bool SuperUser { get; set; }

        /// <summary>
        /// One engine per SMS gateway, created once in the constructor and reused by every test
        /// send; the BulkSMS test handler copies the URL and credentials in on each click, so edits
        /// made after an earlier test are picked up.
        /// </summary>
        protected Alerts.SMS.SMSEngineBulkSMS BulkSMSEngine;
        protected Alerts.SMS.SMSEngineClickatell ClickatellEngine;

        /// <summary>
        /// The configuration passed to the constructor, held by reference: btSave_Click writes into
        /// this same instance, so the caller reads the edited values from its own object once the
        /// dialog returns OK.
        /// </summary>
        protected LPRCommon.Config.DataServerConfig Config;

        private IContainer components;
        private Label label1;
        private TextBox tbPort;
        private Label label2;
        private TextBox tbNotificationPort;
        private TextBox tbDBServer;
        private Label label3;
        private TextBox tbDBPassword;
        private Label label6;
        private TextBox tbDBUsername;
        private Label label5;
        private TextBox tbDBDatabaseName;
        private Label label4;
        private Button btSave;
        private Button btCancel;
        private TabControl tabControlConfigure;
        private TabPage tabPageNetwork;
        private TabPage tabPageDatabase;
        private TextBox tbKeepPrimaryFramesDays;
        private Label label12;
        private TabPage tabPageMailSettings;
        private TextBox tbSMTPReplyToAddress;
        private Label label10;
        private Label label11;
        private TextBox tbSMTPServer;
        private TextBox tbSMTPPassword;
        private Label label9;
        private Label label7;
        private TextBox tbSMTPPort;
        private TextBox tbSMTPUserName;
        private Label label8;
        private Label label19;
        private Label label17;
        private Label label15;
        private Label label14;
        private TextBox tbKeepDetectionsWithVOIDays;
        private TextBox tbKeepDetectionsDays;
        private TextBox tbKeepNextPreviousFramesDays;
        private Label label18;
        private Label label16;
        private Label label13;
        private GroupBox groupBox1;
        private TextBox tbSendTestEmailTo;
        private Label label20;
        private Button btnSendTestEmail;
        private Label label21;
        private GroupBox groupBox2;
        private TabPage tabBulkSMSSettings;
        private TabPage tabClickatellSMSSettings;
        private TextBox tbBulkSMSPassword;
        private Label label22;
        private GroupBox groupBox3;
        private Button btnSend;
        private TextBox tbBulkSMSTestMessage;
        private Label label23;
        private TextBox tbBulkSMSTestCellNumber;
        private Label label24;
        private TextBox tbBulkSMSURL;
        private Label label26;
        private TextBox tbBulkSMSUsername;
        private Label label25;
        private TextBox tbClickatellAPIID;
        private Label label32;
        private TextBox tbClickatellPassword;
        private Label label27;
        private GroupBox groupBox4;
        private Button btnClickatellSend;
        private TextBox tbClickatellTestMessage;
        private Label label28;
        private TextBox tbClickatellTestNumber;
        private Label label29;
        private TextBox tbClickatellURL;
        private Label label30;
        private TextBox tbClickatellUsername;
        private Label label31;
        private Button btnSelectPath;
        private TextBox tbImageStoragePath;
        private Label label33;
        private Button btnCheckDatabase;
        private TabPage tabBVMSNotification;
        private Button btnRemove;
        private Button btnAdd;
        private ListView lvBVMSBridges;
        private ColumnHeader columnServerName;
        private ColumnHeader columnDescription;
        private TabPage tabLPRDevicePage;
        private Button btnRemoveLPRCamera;
        private Button btnAddLPRCamera;
        private ListView lvLPRCameras;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button btnEdit;
        private Label label35;
        private Label lblCameraLicenceCount;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        /// <summary>
        /// Removed from tabControlConfigure in the constructor through DataSharingUploadEnabled =
        /// false, and added back only when that property is set to true.
        /// </summary>
        private TabPage tabDataShare_Upload;
        private GroupBox gbDataShareServerSettings;
        private TextBox tbDataShareServer;
        private Label label38;
        private CheckBox cbDataShareEnabled;
        private Button btnDataShareStoragePathSelect;
        private TextBox tbDataShareStoragePath;
        private Label label39;
        private TextBox tbDataSharePassword;
        private Label label40;
        private TextBox tbDataShareUserName;
        private Label label41;
        private Button btnDataShareUploadNow;
        private TextBox tbDataSharePort;
        private Label label43;
        private Label label42;
        private TextBox tbCommunicationPort;
        private Label label44;
        private TextBox tbDataServerName;
        private TabPage tabForumsPage;
        private Button btnChangeForums;
        private Label label45;
        private TextBox tbActiveForums;
        private TabPage tabGPSPage;
        private Button btnGPSRemove;
        private Button btnGPSEdit;
        private Button btnGPSAdd;
        private ListView lvGPSDevices;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private Button button1;
        private TabPage tabDataUpload;
        private Button btnSyncRemove;
        private Button btnSyncEdit;
        private Button btnSyncAdd;
        private ListView lvOutgoingSync;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ComboBox cbNewOutgoingSyncServerType;
        private Label label49;
        private Label label47;
        private Label lblHandheldLicenceCount;
        private Button btnExport;
        private GroupBox groupBox5;
        private RadioButton rbLatLong;
        private RadioButton rbGPS;
        private Button btnMapLocation;
        private TextBox tbDSLongitude;
        private TextBox tbDSLatitude;
        private Label label37;
        private Label label36;
        private Label label34;
        private ComboBox cbGPSDevices;
        private TabPage tabPlateFiltering;
        private GroupBox gbDefaultStatus;
        private RadioButton rbPF_Valid;
        private RadioButton rbPF_Invalid_Record;
        private CheckBox cbLogRejected;
        private CheckBox cbPlateFilteringEnabled;
        private Button btnPlateFilteringDown;
        private Button btnPlateFilteringUp;
        private Button btnPlateFilteringRemove;
        private Button btnPlateFilteringEdit;
        private Button btnPlateFilteringAdd;
        private ListView lvPlateFilteringRules;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private ColumnHeader columnHeader9;
        private RadioButton rb_PF_InvalidDiscard;
        private Button btnDirectoryChoose;
        private TextBox tbSaveDirectory;
        private CheckBox cbSaveImages;
        private Button btnLoadDefaults;
        private Label label46;
        private TextBox tbDuplicatePlateRejectionPeriod;
        private TabPage tabStatusNotificationPage;
        private GroupBox groupBox7;
        private CheckBox cbStatusVaultConnectionRestored;
        private CheckBox cbStatusVaultConnectionLost;
        private GroupBox groupBox6;
        private CheckBox cbStatusCameraEnterOk;
        private CheckBox cbStatusCameraEnterError;
        private CheckBox cbStatusCameraEnterWarning;
        private TextBox tbStatusEmailAddresses;
        private Label label48;
        private GroupBox groupBox8;
        private TextBox tbStatusTelegramChatID;
        private TextBox tbStatusTelegramAPIKey;
        private TextBox tbStatusTelegramGroupName;
        private Label label50;
        private Label lblGroupChannel;
        private Button btnGetChatID;
        private Label lblChatID;
        private Button btnTelegramSendTestMessage;
        private TextBox tbStatusObvoBexRecoveryTime;
        private Label label52;
        private TextBox tbStatusCameraRecoveryTime;
        private Label label51;
        private TabPage tabVehicleRecognitionSettings;
        private TextBox tbCognitoClientSecret;
        private TextBox tbCognitoClientId;
        private Label label54;
        private Label label53;
        private CheckBox vehicleRecognitionCheckbox;
        private TextBox tbRecognitionResultGetAPI;
        private Label label56;
        private TextBox tbImageUploadAPI;
        private Label label55;
        /// <summary>
        /// Filled from Config in the constructor and cast to int on save.
        /// </summary>
        private NumericUpDown historicalProcessingDays;
        private Label label58;
        private Label label57;

        /// <summary>
        /// InitializeComponent must run before any control is touched, and Config is stored first
        /// because every later step reads from it. Order matters in a few places: the sync-type
        /// combo is filled before PopulateDataSyncUploadServers, the GPS radio buttons are set
        /// before rbLatLong_CheckedChanged runs, and the list sorters are attached before
        /// PopulatePlateFilteringListView.
        /// </summary>
        public DataServerConfigureForm(LPRCommon.Config.DataServerConfig conf)
        {
            this.Config = conf;

            RemoteConfig = false;
            SuperUser = false;

            InitializeComponent();

            // Read configurations for the listening 
            // port and the connection string for the  
            // database.  
            tbDataServerName.Text = this.Config.DataServerName;


            // ToString uses the current culture, and btSave_Click parses the text back with
            // Convert.ToInt32, which also uses the current culture, so the numbers round-trip.
            this.tbPort.Text = this.Config.ListenPort.ToString();

            this.tbNotificationPort.Text = this.Config.PopupListenPort.ToString();

            this.tbCommunicationPort.Text = this.Config.RemoteManagerPort.ToString();

            this.tbDBDatabaseName.Text = this.Config.DatabaseDatabase;
            this.tbDBServer.Text = this.Config.DatabaseServer;
            this.tbDBUsername.Text = this.Config.DatabaseUsername;
            this.tbDBPassword.Text = this.Config.DatabasePassword;
            // All four retention boxes are read back with Convert.ToInt32 on save, so they must
            // hold whole-number text or saving throws.
            this.tbKeepDetectionsDays.Text = this.Config.DBKeepDetectionsForDays.ToString();
            this.tbKeepDetectionsWithVOIDays.Text = this.Config.DBKeepDetectionsWithVOIForDays.ToString();
            this.tbKeepNextPreviousFramesDays.Text = this.Config.DBKeepNextPreviousFramesForDays.ToString();
            this.tbKeepPrimaryFramesDays.Text = this.Config.DBKeepFramesForDays.ToString();

            // These same five SMTP boxes feed both the saved configuration and the test e-mail in
            // btnSendTestEmail_Click.
            this.tbSMTPServer.Text = this.Config.Mail_SMTPServerName;
            this.tbSMTPUserName.Text = this.Config.Mail_SMTPLoginUser;
            this.tbSMTPPort.Text = this.Config.Mail_SMTPServerPort.ToString();
            this.tbSMTPPassword.Text = this.Config.Mail_SMTPPassword;
            this.tbSMTPReplyToAddress.Text = this.Config.Mail_EmailFrom;

            vehicleRecognitionCheckbox.Checked = Config.EnableVehicleRecognition;
            tbCognitoClientId.Text = Config.AWSIncognitoClientId;
            tbCognitoClientSecret.Text = Config.AWSIncognitoClientSecret;
            tbImageUploadAPI.Text = Config.VehicleRecognitionUploadUrl;
            tbRecognitionResultGetAPI.Text = Config.VehicleRecognitionResultFetchUrl;
            // Assigning NumericUpDown.Value throws ArgumentOutOfRangeException if the stored day
            // count lies outside the control's Minimum to Maximum range, and the exception would
            // stop the dialog from being constructed.
            historicalProcessingDays.Value = this.Config.DaysOfHistoricalProcessingVehicleRecognition;

            this.tbBulkSMSUsername.Text = this.Config.BulkSMS_Username;
            this.tbBulkSMSPassword.Text = this.Config.BulkSMS_Password;
            this.tbBulkSMSURL.Text = this.Config.BulkSMS_URL;

            this.tbClickatellAPIID.Text = this.Config.Clickatell_API_ID;
            this.tbClickatellUsername.Text = this.Config.Clickatell_Username;
            this.tbClickatellPassword.Text = this.Config.Clickatell_Password;
            this.tbClickatellURL.Text = this.Config.Clickatell_URL;

            this.tbImageStoragePath.Text = this.Config.ImageStorageDirectory;

            BulkSMSEngine = new Alerts.SMS.SMSEngineBulkSMS();
            ClickatellEngine = new Alerts.SMS.SMSEngineClickatell();

            PopulateBVMSListView();
            PopulateLPRCameraListView();
            PopulateGPSDeviceListView();

            int iCameraLicensesUsed = 0;
            int iHandheldLicensesUsed = 0;

            // Licences are counted by exact runtime type: only objects whose type is exactly
            // GateKeeperDeviceConfig count as handhelds. Every other LPRCameraConfig, including
            // any subclass of GateKeeperDeviceConfig, counts as a camera.
            foreach (LPRCommon.Config.LPRCameraConfig cam in this.Config.LPRCameras)
            {
                if (cam.GetType() == typeof(LPRCommon.Config.GateKeeperDeviceConfig))
                {
                    iHandheldLicensesUsed++;
                }
                else
                {
                    iCameraLicensesUsed++;
                }
            }

            // Shown as used/maximum. Example: three fixed cameras and one GateKeeperDeviceConfig
            // with limits 4 and 2 give "3/4" and "1/2"; the counts are only displayed here and not
            // compared with the limits.
            lblCameraLicenceCount.Text = iCameraLicensesUsed.ToString() + "/" + this.Config.MaximumLicensedLPRCameras.ToString();
            lblHandheldLicenceCount.Text = iHandheldLicensesUsed.ToString() + "/" + this.Config.MaximumLicensedHandhelds.ToString();

            // Data Sharing
            DataSharingUploadEnabled = false;

            // The upload controls are filled even though the tab was just removed, so btSave_Click
            // writes the same values back and the stored upload settings survive a save made while
            // the tab is hidden.
            cbDataShareEnabled.Checked = Config.LPRDataUpload.Enabled;
            tbDataShareServer.Text = Config.LPRDataUpload.ServerAddress;
            tbDataSharePort.Text = Config.LPRDataUpload.Port.ToString();
            tbDataShareUserName.Text = Config.LPRDataUpload.UserName;
            tbDataSharePassword.Text = Config.LPRDataUpload.Password;
            tbDataShareStoragePath.Text = Config.LPRDataUpload.StoragePath;

            btnDataShareUploadNow.Visible = false;

            // Runs the handler directly with null sender and arguments, so the controls that
            // depend on the checkbox match the loaded state even when setting Checked raised no
            // CheckedChanged because the value did not change. For this reason the handler must
            // not use sender or e.
            cbDataShareEnabled_CheckedChanged(null, null);

            // Forums

            UpdateActiveForums();

            // Data Sync Upload

            // Format: Display Name, Object Type
            cbNewOutgoingSyncServerType.Items.Add(new SyncServerComboBoxOptions("LPR Vault", typeof(LPRCommon.Config.DataSync_UploadObvoBex)));
            cbNewOutgoingSyncServerType.Items.Add(new SyncServerComboBoxOptions("Data Server", typeof(LPRCommon.Config.DataSync_UploadDataServer)));
            cbNewOutgoingSyncServerType.Items.Add(new SyncServerComboBoxOptions("ITS Interface", typeof(LPRCommon.Config.DataSync_UploadITS)));
            cbNewOutgoingSyncServerType.Items.Add(new SyncServerComboBoxOptions("CLE Interface", typeof(LPRCommon.Config.DataSync_UploadCLE)));
            cbNewOutgoingSyncServerType.Items.Add(new SyncServerComboBoxOptions("IndigoVision NVR", typeof(LPRCommon.Config.DataSync_UploadIndigoVision)));
            cbNewOutgoingSyncServerType.Items.Add(new SyncServerComboBoxOptions("Red Dot", typeof(LPRCommon.Config.DataSync_UploadRedDot)));
            // Preselects the first option added, the LPR Vault type, so the combo always holds a
            // choice; this needs at least one item to have been added above.
            cbNewOutgoingSyncServerType.SelectedIndex = 0;

            PopulateDataSyncUploadServers();

            // Every GPS device goes into the combo, and the one whose GUID matches
            // Config.GPSDeviceGuid becomes the selection. If the stored GUID is non-empty but
            // matches no device, rbGPS is still checked below while nothing is selected, and a
            // save then resets GPSDeviceGuid to Guid.Empty.
            foreach (LPRCommon.Config.GPSDeviceConfig gpsdev in this.Config.GPSDevices)
            {
                cbGPSDevices.Items.Add(gpsdev);

                if (this.Config.GPSDeviceGuid == gpsdev.GUID)
                {
                    cbGPSDevices.SelectedItem = gpsdev;
                }
            }

            // Guid.Empty means no GPS device is linked, so the fixed latitude/longitude mode is
            // chosen instead.
            if (this.Config.GPSDeviceGuid == Guid.Empty)
            {
                rbGPS.Checked = false;
                rbLatLong.Checked = true;
            }
            else
            {
                rbGPS.Checked = true;
                rbLatLong.Checked = false;
            }
            // Called directly for the same reason as the data-share handler: setting Checked
            // raises CheckedChanged only when the value actually changes.
            this.rbLatLong_CheckedChanged(null, null);

            // Formatted in the current culture; float.TryParse in btSave_Click reads the text back
            // with the same culture.
            tbDSLatitude.Text = this.Config.Latitude.ToString();
            tbDSLongitude.Text = this.Config.Longitude.ToString();


            CameraListComparer = new ListViewItemComparer();
            lvLPRCameras.ListViewItemSorter = CameraListComparer;

            // Attached before PopulatePlateFilteringListView runs, so the rules are added to a
            // list view that already has this comparer as its sorter.
            FilterRuleComparer = new PlateFilterRuleComparer();
            lvPlateFilteringRules.ListViewItemSorter = FilterRuleComparer;

            cbPlateFilteringEnabled.Checked = Config.PlateFiltering.Enabled;

            cbLogRejected.Checked = Config.PlateFiltering.LogRejectedPlates;
            // Each of the three known statuses checks exactly one radio button. Any other
            // DefaultPlateStatus value leaves all three unchecked, and a save then keeps the
            // stored status because none of the three branches in btSave_Click runs.
            rbPF_Valid.Checked = (Config.PlateFiltering.DefaultPlateStatus == LPRCommon.Config.PlateFilteringRule.PlateStatusEnum.valid);
            rbPF_Invalid_Record.Checked = (Config.PlateFiltering.DefaultPlateStatus == LPRCommon.Config.PlateFilteringRule.PlateStatusEnum.invalid_record);
            rb_PF_InvalidDiscard.Checked = (Config.PlateFiltering.DefaultPlateStatus == LPRCommon.Config.PlateFilteringRule.PlateStatusEnum.invalid_discard);

            this.tbSaveDirectory.Text = this.Config.PlateFiltering.SaveRejectedImagesPath;
            this.cbSaveImages.Checked = this.Config.PlateFiltering.SaveRejectedPlateImages;
            tbDuplicatePlateRejectionPeriod.Text = Config.PlateFiltering.RepeatPlateRejectionPeriodInSeconds.ToString();

            // Status alert settings; on save, the two recovery times are written back only when
            // their text parses as int.
            tbStatusEmailAddresses.Text = Config.StatusUpdate.ToAddresses;
            cbStatusCameraEnterError.Checked = Config.StatusUpdate.bAlertOnCameraError;
            cbStatusCameraEnterOk.Checked = Config.StatusUpdate.bAlertOnCameraRecovery;
            cbStatusCameraEnterWarning.Checked = Config.StatusUpdate.bAlertOnCameraWarnings;
            tbStatusCameraRecoveryTime.Text = Config.StatusUpdate.CameraRecoveryTime.ToString();
            cbStatusVaultConnectionLost.Checked = Config.StatusUpdate.bAlertOnVaultDisconnect;
            cbStatusVaultConnectionRestored.Checked = Config.StatusUpdate.bAlertOnVaultReconnect;
            tbStatusObvoBexRecoveryTime.Text = Config.StatusUpdate.ObvoBexRecoveryTime.ToString();

            tbStatusTelegramAPIKey.Text = Config.StatusUpdate.TelegramBotAPIKey;
            tbStatusTelegramChatID.Text = Config.StatusUpdate.TelegramChatID;
            tbStatusTelegramGroupName.Text = Config.StatusUpdate.TelegramChatName;

            // Syncs the controls that depend on cbSaveImages with the loaded value, like the other
            // direct handler calls.
            cbSaveImages_CheckedChanged(null, null);

            PopulatePlateFilteringListView();
        }
        /// <summary>
        /// Copies every control back into Config and then sets DialogResult.OK, mixing two parsing
        /// styles. The Convert.ToInt32 fields (ports, retention days, SMTP port) throw
        /// FormatException on empty or non-numeric text and OverflowException beyond Int32, so the
        /// method stops before DialogResult is set and the dialog stays open. The TryParse fields
        /// (coordinates, upload port, rejection period, recovery times) silently keep their
        /// previous value when the text does not parse.
        /// </summary>
        private void btSave_Click(object sender, EventArgs e)
        {
            this.Config.DataServerName = tbDataServerName.Text;

            // Collect the configurations such as it's port
            this.Config.ListenPort = Convert.ToInt32(this.tbPort.Text);

            this.Config.PopupListenPort = Convert.ToInt32(this.tbNotificationPort.Text);

            this.Config.RemoteManagerPort = Convert.ToInt32(this.tbCommunicationPort.Text);

            this.Config.AWSIncognitoClientId = tbCognitoClientId.Text;
            this.Config.AWSIncognitoClientSecret = tbCognitoClientSecret.Text;
            this.Config.EnableVehicleRecognition = vehicleRecognitionCheckbox.Checked;
            this.Config.VehicleRecognitionUploadUrl = tbImageUploadAPI.Text;
            this.Config.VehicleRecognitionResultFetchUrl = tbRecognitionResultGetAPI.Text;
            // The cast drops any fractional part of the decimal Value, so 7.9 would become 7.
            this.Config.DaysOfHistoricalProcessingVehicleRecognition = (int) historicalProcessingDays.Value;

            float tempFloat;
            // Example: "-33.92" parses and replaces Latitude, while "abc" or an empty box fails
            // and the previous Latitude is kept; Longitude follows the same rule.
            if (float.TryParse(tbDSLatitude.Text, out tempFloat))
            {
                this.Config.Latitude = tempFloat;
            }

            if (float.TryParse(tbDSLongitude.Text, out tempFloat))
            {
                this.Config.Longitude = tempFloat;
            }


            this.Config.DatabaseDatabase = this.tbDBDatabaseName.Text;
            this.Config.DatabaseServer = this.tbDBServer.Text;
            this.Config.DatabaseUsername = this.tbDBUsername.Text;
            this.Config.DatabasePassword = this.tbDBPassword.Text;
            this.Config.DBKeepDetectionsForDays = Convert.ToInt32(this.tbKeepDetectionsDays.Text);
            this.Config.DBKeepDetectionsWithVOIForDays = Convert.ToInt32(this.tbKeepDetectionsWithVOIDays.Text);
            this.Config.DBKeepNextPreviousFramesForDays = Convert.ToInt32(this.tbKeepNextPreviousFramesDays.Text);
            this.Config.DBKeepFramesForDays = Convert.ToInt32(this.tbKeepPrimaryFramesDays.Text);

            this.Config.Mail_SMTPServerName = this.tbSMTPServer.Text;
            this.Config.Mail_SMTPLoginUser = this.tbSMTPUserName.Text;
            this.Config.Mail_SMTPServerPort = Convert.ToInt32(this.tbSMTPPort.Text);
            this.Config.Mail_SMTPPassword = this.tbSMTPPassword.Text;
            this.Config.Mail_EmailFrom = this.tbSMTPReplyToAddress.Text;

            this.Config.BulkSMS_Username = this.tbBulkSMSUsername.Text;
            this.Config.BulkSMS_Password = this.tbBulkSMSPassword.Text;
            this.Config.BulkSMS_URL = this.tbBulkSMSURL.Text;

            this.Config.Clickatell_API_ID = this.tbClickatellAPIID.Text;
            this.Config.Clickatell_Username = this.tbClickatellUsername.Text;
            this.Config.Clickatell_Password = this.tbClickatellPassword.Text;
            this.Config.Clickatell_URL = this.tbClickatellURL.Text;

            this.Config.ImageStorageDirectory = this.tbImageStoragePath.Text;


            // Written back whether or not the upload tab is visible.
            this.Config.LPRDataUpload.Enabled = cbDataShareEnabled.Checked;
            this.Config.LPRDataUpload.ServerAddress = tbDataShareServer.Text;
            ushort tempPort;
            // ushort limits the port to 0 to 65535: "8080" is stored, while "70000" or "-1" fails
            // to parse and the previous port stays.
            if (ushort.TryParse(tbDataSharePort.Text, out tempPort))
            {
                this.Config.LPRDataUpload.Port = tempPort;
            }
            this.Config.LPRDataUpload.UserName = tbDataShareUserName.Text;
            this.Config.LPRDataUpload.Password = tbDataSharePassword.Text;
            this.Config.LPRDataUpload.StoragePath = tbDataShareStoragePath.Text;

            // Cleared first so the stored GUID stays empty unless the GPS option is chosen and a
            // device is selected; choosing latitude/longitude therefore unlinks any device.
            this.Config.GPSDeviceGuid = Guid.Empty;

            if (rbGPS.Checked == true && cbGPSDevices.SelectedItem != null)
            {
                // The as-cast yields null for a combo item of another type, which also leaves the
                // GUID empty.
                LPRCommon.Config.GPSDeviceConfig gpsdev = cbGPSDevices.SelectedItem as LPRCommon.Config.GPSDeviceConfig;
                if (gpsdev != null)
                {
                    Config.GPSDeviceGuid = gpsdev.GUID;
                }
            }

            this.Config.PlateFiltering.Enabled = cbPlateFilteringEnabled.Checked;

            // These are independent ifs rather than else-if: if several were checked, the last one
            // would win. If none is checked, the previous DefaultPlateStatus remains.
            if (rbPF_Valid.Checked)
            {
                this.Config.PlateFiltering.DefaultPlateStatus = LPRCommon.Config.PlateFilteringRule.PlateStatusEnum.valid;
            }
            if (rbPF_Invalid_Record.Checked)
            {
                this.Config.PlateFiltering.DefaultPlateStatus = LPRCommon.Config.PlateFilteringRule.PlateStatusEnum.invalid_record;
            }
            if (rb_PF_InvalidDiscard.Checked)
            {
                this.Config.PlateFiltering.DefaultPlateStatus = LPRCommon.Config.PlateFilteringRule.PlateStatusEnum.invalid_discard;
            }

            this.Config.PlateFiltering.LogRejectedPlates = cbLogRejected.Checked;

            // The rule list is rebuilt from the list view rather than merged: clearing first means
            // rules deleted in the dialog disappear, and an empty list view saves an empty rule
            // list.
            Config.PlateFiltering.FilterRules.Clear();

            // Runs before the items are read back, so any ordinal changes it makes are already on
            // the rules when they are added.
            PlateFilterListViewUpdateOrdinals();

            // Rules are added in the list view's current item order; items that are not
            // PlateFilterRuleListViewItem are skipped.
            foreach (object item in lvPlateFilteringRules.Items)
            {
                PlateFilterRuleListViewItem listItem = item as PlateFilterRuleListViewItem;

                if (listItem != null)
                {
                    // The rule object held by the list item is added itself, so Config and the
                    // list view refer to the same instance.
                    Config.PlateFiltering.FilterRules.Add(listItem.Rule);
                }
            }

            this.Config.PlateFiltering.SaveRejectedImagesPath = this.tbSaveDirectory.Text;
            this.Config.PlateFiltering.SaveRejectedPlateImages = this.cbSaveImages.Checked;

            int repeatPlateRejectionPeriod;
            // Example: "30" stores 30 seconds, while a blank or non-numeric box keeps the old
            // period.
            if (int.TryParse(tbDuplicatePlateRejectionPeriod.Text, out repeatPlateRejectionPeriod))
            {
                this.Config.PlateFiltering.RepeatPlateRejectionPeriodInSeconds = repeatPlateRejectionPeriod;
            }

            this.Config.StatusUpdate.ToAddresses = tbStatusEmailAddresses.Text;
            this.Config.StatusUpdate.bAlertOnCameraError = cbStatusCameraEnterError.Checked;
            this.Config.StatusUpdate.bAlertOnCameraRecovery = cbStatusCameraEnterOk.Checked;
            this.Config.StatusUpdate.bAlertOnCameraWarnings = cbStatusCameraEnterWarning.Checked;

            int camRecoveryTime;
            // A value that does not parse keeps the previous recovery time; the LPR Vault recovery
            // time below follows the same rule.
            if (int.TryParse(tbStatusCameraRecoveryTime.Text, out camRecoveryTime))
            {
                Config.StatusUpdate.CameraRecoveryTime = camRecoveryTime;
            }

            this.Config.StatusUpdate.bAlertOnVaultDisconnect = cbStatusVaultConnectionLost.Checked;
            this.Config.StatusUpdate.bAlertOnVaultReconnect = cbStatusVaultConnectionRestored.Checked;

            int ObvoBexRecoveryTime;
            if (int.TryParse(tbStatusObvoBexRecoveryTime.Text, out ObvoBexRecoveryTime))
            {
                Config.StatusUpdate.ObvoBexRecoveryTime = ObvoBexRecoveryTime;
            }


            this.Config.StatusUpdate.TelegramBotAPIKey = this.tbStatusTelegramAPIKey.Text;
            this.Config.StatusUpdate.TelegramChatID = this.tbStatusTelegramChatID.Text;
            this.Config.StatusUpdate.TelegramChatName = this.tbStatusTelegramGroupName.Text;

            // Reached only after every write succeeded; assigning DialogResult on a form shown
            // with ShowDialog closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Writes nothing back, so values typed into the controls are discarded; setting
        /// DialogResult closes a modal form with Cancel.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Sends a test e-mail with the SMTP values currently typed, not the saved ones; they go
        /// into a fresh DataServerConfig so Config is untouched. The port is read with
        /// Convert.ToInt32, so non-numeric port text throws before anything is sent. An empty
        /// LinkedResource list is passed because the message embeds no images, and the recipient
        /// comes from tbSendTestEmailTo.
        /// </summary>
        private void btnSendTestEmail_Click(object sender, EventArgs e)
        {
            var tempConfig = new LPRCommon.Config.DataServerConfig();
            tempConfig.Mail_SMTPServerName = this.tbSMTPServer.Text;
            tempConfig.Mail_SMTPLoginUser = this.tbSMTPUserName.Text;
            tempConfig.Mail_SMTPServerPort = Convert.ToInt32(this.tbSMTPPort.Text);
            tempConfig.Mail_SMTPPassword = this.tbSMTPPassword.Text;
            tempConfig.Mail_EmailFrom = this.tbSMTPReplyToAddress.Text;

            var sendEmailTemplate = new LPRCommon.Alerts.Email.EmailTemplate();
            sendEmailTemplate.Subject = "Test Email from elroNo Data Server";
            sendEmailTemplate.Body = "<html><body>The test email from the elroNo Data Server was successfully sent, the email is now configured correctly.<br>";
            sendEmailTemplate.Body += "<br>Regards<br>The elroNo Team";

            System.Collections.Generic.List<System.Net.Mail.LinkedResource> emailImages = new System.Collections.Generic.List<System.Net.Mail.LinkedResource>();

            LPRCommon.Alerts.Email.EmailNotificationProcessor.SendMail(tbSendTestEmailTo.Text, sendEmailTemplate.Subject, sendEmailTemplate.Body, emailImages, tempConfig);
        }



        /// <summary>
        /// Sends a test SMS through the shared BulkSMS engine using the URL and credentials
        /// currently typed, so they can be tried before saving. The outcome is reported through the
        /// SMSSendComplete event to engine_SMSSendComplete rather than returned here.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            // Configure URL, Username, Password
            BulkSMSEngine.URL = tbBulkSMSURL.Text;
            BulkSMSEngine.Username = tbBulkSMSUsername.Text;
            BulkSMSEngine.Password = tbBulkSMSPassword.Text;
            BulkSMSEngine.SMSSendComplete += new Alerts.SMS.SMSEngineClass.SMSSendCompleteHandler(engine_SMSSendComplete);

            btnSend.Enabled = false;
            // An empty number skips the send entirely; the message text is passed as typed, even
            // when empty.
            if (tbBulkSMSTestCellNumber.Text.Length > 0)
            {
                BulkSMSEngine.SendMessageAsync(tbBulkSMSTestMessage.Text, tbBulkSMSTestCellNumber.Text);
            }
        }
    }
}
