/*
 * Creates and lays out the alert-rule dialog: condition groups at the top and one tab per delivery
 * channel below, each wired to event handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using LPRCommon;
using System.Text.RegularExpressions;
using DataServerClient;

namespace DataServerClient
{
    public partial class NotificationSetup : Form
    {
        /// <summary>
        /// Layout is suspended on every container before children are added and resumed afterwards,
        /// so positions are computed once; dependent inputs start disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationSetup));
            this.label3 = new System.Windows.Forms.Label();
            this.tbNotificationName = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cbEmailTemplates = new System.Windows.Forms.ComboBox();
            this.rbShortEmailListInVOI = new System.Windows.Forms.RadioButton();
            this.rbLongEmailListInVOI = new System.Windows.Forms.RadioButton();
            this.rbCustomAddressList = new System.Windows.Forms.RadioButton();
            this.tbAddressList = new System.Windows.Forms.TextBox();
            this.btContactList = new System.Windows.Forms.Button();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.tbContactList = new System.Windows.Forms.TextBox();
            this.rbContactList = new System.Windows.Forms.RadioButton();
            this.gbVOIConditions = new System.Windows.Forms.GroupBox();
            this.btnLevels = new System.Windows.Forms.Button();
            this.tbLevels = new System.Windows.Forms.TextBox();
            this.cbNotVehicleOfInterest = new System.Windows.Forms.CheckBox();
            this.cbVehichleOfInterest = new System.Windows.Forms.CheckBox();
            this.tbVOIFieldValue = new System.Windows.Forms.TextBox();
            this.cbVOIFieldOperator = new System.Windows.Forms.ComboBox();
            this.cbVOIFieldSelection = new System.Windows.Forms.ComboBox();
            this.cbVOIField = new System.Windows.Forms.CheckBox();
            this.cbVOILevel = new System.Windows.Forms.CheckBox();
            this.gbVehicleDetection = new System.Windows.Forms.GroupBox();
            this.tbDetectionFieldValue = new System.Windows.Forms.TextBox();
            this.cbAfterTimeSelection = new System.Windows.Forms.ComboBox();
            this.cbDetectionFieldOperator = new System.Windows.Forms.ComboBox();
            this.cbBetweenTimeEnd = new System.Windows.Forms.ComboBox();
            this.cbDetectionFieldSelection = new System.Windows.Forms.ComboBox();
            this.cbBetweenTime = new System.Windows.Forms.CheckBox();
            this.cbAfterTime = new System.Windows.Forms.CheckBox();
            this.cbDetectionField = new System.Windows.Forms.CheckBox();
            this.cbBeforeTime = new System.Windows.Forms.CheckBox();
            this.cbBetweenTimeStart = new System.Windows.Forms.ComboBox();
            this.cbBeforeTimeSelection = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btSave = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.NotificationTabPane = new System.Windows.Forms.TabControl();
            this.tabEmailNotification = new System.Windows.Forms.TabPage();
            this.tabPopupNotification = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbNumberPlateImageVerification = new System.Windows.Forms.CheckBox();
            this.gbPopupVOIVerification = new System.Windows.Forms.GroupBox();
            this.rbReject = new System.Windows.Forms.RadioButton();
            this.rbAccept = new System.Windows.Forms.RadioButton();
            this.tbNotificationsAfterVerification = new System.Windows.Forms.TextBox();
            this.btVerificationSelect = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.tbAutoVerificationTimeout = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbEnableAutoVerification = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label21 = new System.Windows.Forms.Label();
            this.tbAudioVisualTimeout = new System.Windows.Forms.TextBox();
            this.cbFlashBackground = new System.Windows.Forms.CheckBox();
            this.cbPlaySound = new System.Windows.Forms.CheckBox();
            this.cbWindowToFront = new System.Windows.Forms.CheckBox();
            this.tabDataserverNotification = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.tbDataServer_Port = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbDataServer_Server = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.tbDataServer_Password = new System.Windows.Forms.TextBox();
            this.tbDataServer_Username = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tabHttpPostNotification = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cbNextFrame = new System.Windows.Forms.CheckBox();
            this.cbPreviousFrame = new System.Windows.Forms.CheckBox();
            this.cbDetectionFrame = new System.Windows.Forms.CheckBox();
            this.tbHTTPPort = new System.Windows.Forms.TextBox();
            this.btnHTTPTest = new System.Windows.Forms.Button();
            this.label15 = new System.Windows.Forms.Label();
            this.tbHTTPServer = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.tbHTTPPassword = new System.Windows.Forms.TextBox();
            this.tbHTTPPath = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tbHTTPUsername = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.tabHttpGetNotification = new System.Windows.Forms.TabPage();
            this.btnHTTP_Delete = new System.Windows.Forms.Button();
            this.btnHTTP_Down = new System.Windows.Forms.Button();
            this.btnHTTP_Add = new System.Windows.Forms.Button();
            this.btnHTTP_Up = new System.Windows.Forms.Button();
            this.lvHTTPGetURLs = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.tabCamera = new System.Windows.Forms.TabPage();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.btn_CamDel = new System.Windows.Forms.Button();
            this.btn_CamDown = new System.Windows.Forms.Button();
            this.btn_CamAdd = new System.Windows.Forms.Button();
            this.btn_CamUp = new System.Windows.Forms.Button();
            this.lvCameraTriggers = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.tabUnicodeNotification = new System.Windows.Forms.TabPage();
            this.tbUnicodePort = new System.Windows.Forms.TextBox();
            this.label56 = new System.Windows.Forms.Label();
            this.cbUseSSL = new System.Windows.Forms.CheckBox();
            this.cbCameraIDFields = new System.Windows.Forms.ComboBox();
            this.label34 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.tbUnicodePlateVerificationTimeOut = new System.Windows.Forms.TextBox();
            this.label33 = new System.Windows.Forms.Label();
            this.tbUnicodeServer = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.tbAPIKey = new System.Windows.Forms.TextBox();
            this.tbUnicodeCameraID = new System.Windows.Forms.TextBox();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.tbUnicodePositiveNotifications = new System.Windows.Forms.TextBox();
            this.btnUnicodeAlertForPositive = new System.Windows.Forms.Button();
            this.tabTelegram = new System.Windows.Forms.TabPage();
            this.btnGetChatID = new System.Windows.Forms.Button();
            this.btnTelegramSendTestMessage = new System.Windows.Forms.Button();
            this.cbSendFullImage = new System.Windows.Forms.CheckBox();
            this.cbSendPlateImage = new System.Windows.Forms.CheckBox();
            this.label38 = new System.Windows.Forms.Label();
            this.lblChatID = new System.Windows.Forms.Label();
            this.lblGroupChannel = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.tbChatID = new System.Windows.Forms.TextBox();
            this.tbGroupName = new System.Windows.Forms.TextBox();
            this.tbTelegramAPIKey = new System.Windows.Forms.TextBox();
            this.cbTelegramField = new System.Windows.Forms.ComboBox();
            this.label35 = new System.Windows.Forms.Label();
            this.tbTelegramMessage = new System.Windows.Forms.TextBox();
            this.tabPhpBB = new System.Windows.Forms.TabPage();
            this.cbForumNames = new System.Windows.Forms.ComboBox();
            this.cbForums = new System.Windows.Forms.ComboBox();
            this.btnUpdateForumNames = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.label43 = new System.Windows.Forms.Label();
            this.cbPhpBB_Templates = new System.Windows.Forms.ComboBox();
            this.label39 = new System.Windows.Forms.Label();
            this.tbPhpBB_Password = new System.Windows.Forms.TextBox();
            this.label40 = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.tbPhpBB_Username = new System.Windows.Forms.TextBox();
            this.label42 = new System.Windows.Forms.Label();
            this.tabMilestone = new System.Windows.Forms.TabPage();
            this.tabClickatellSMSNotification = new System.Windows.Forms.TabPage();
            this.gbClickatellSMS = new System.Windows.Forms.GroupBox();
            this.rbClickatellSMSPrimaryAddress = new System.Windows.Forms.RadioButton();
            this.rbClickatellSMSSecondaryAddress = new System.Windows.Forms.RadioButton();
            this.btnClickatellSMSContactSelect = new System.Windows.Forms.Button();
            this.tbClickatellSMSContactList = new System.Windows.Forms.TextBox();
            this.rbClickatellSMSContactList = new System.Windows.Forms.RadioButton();
            this.tbClickatellSMSCellNumbers = new System.Windows.Forms.TextBox();
            this.rbClickatellSMSCellNumbers = new System.Windows.Forms.RadioButton();
            this.cbClickatellSMSFields = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.tbClickatellSMSMessage = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.tabBulkSMSNotifications = new System.Windows.Forms.TabPage();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.rbBulkSMSPrimaryAddress = new System.Windows.Forms.RadioButton();
            this.rbBulkSMSSecondaryAddress = new System.Windows.Forms.RadioButton();
            this.btnBulkSMSContactSelect = new System.Windows.Forms.Button();
            this.tbBulkSMSContactList = new System.Windows.Forms.TextBox();
            this.rbBulkSMSContactList = new System.Windows.Forms.RadioButton();
            this.tbBulkSMSCellNumbers = new System.Windows.Forms.TextBox();
            this.rbBulkSMSCellNumbers = new System.Windows.Forms.RadioButton();
            this.cbBulkSMSFields = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.tbBulkSMSMessage = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.tabXMPPNotification = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tabNuuoNotification = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbNuuoPort = new System.Windows.Forms.TextBox();
            this.tabJustParkNotification = new System.Windows.Forms.TabPage();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.cbJustParkFields = new System.Windows.Forms.ComboBox();
            this.btnJP_Delete = new System.Windows.Forms.Button();
            this.btnJP_Down = new System.Windows.Forms.Button();
            this.btnJP_Add = new System.Windows.Forms.Button();
            this.btnJP_Up = new System.Windows.Forms.Button();
            this.lvJPCameraTriggers = new System.Windows.Forms.ListView();
            this.columnDelay = new System.Windows.Forms.ColumnHeader();
            this.columnURL = new System.Windows.Forms.ColumnHeader();
            this.tbJPPort = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.tbJPServer = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.tbJPPassword = new System.Windows.Forms.TextBox();
            this.tbJPPath = new System.Windows.Forms.TextBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.tbJPUsername = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.tabBVMS = new System.Windows.Forms.TabPage();
            this.cbBVMSTextFields = new System.Windows.Forms.ComboBox();
            this.label31 = new System.Windows.Forms.Label();
            this.cbBVMSPortFields = new System.Windows.Forms.ComboBox();
            this.label30 = new System.Windows.Forms.Label();
            this.tbBVMSPort = new System.Windows.Forms.TextBox();
            this.tbBVMSText = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.tabUnicodeHTTP = new System.Windows.Forms.TabPage();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.label44 = new System.Windows.Forms.Label();
            this.tbUnicodeHTTPAPI = new System.Windows.Forms.TextBox();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.tbUnicodeHTTPNotifications = new System.Windows.Forms.TextBox();
            this.btnUnicodeHTTPNotifications = new System.Windows.Forms.Button();
            this.tbUnicodeHTTPPort = new System.Windows.Forms.TextBox();
            this.tbUnicodeHTTPServer = new System.Windows.Forms.TextBox();
            this.label45 = new System.Windows.Forms.Label();
            this.tbUnicodeHTTPPath = new System.Windows.Forms.TextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.tabGateKeeper = new System.Windows.Forms.TabPage();
            this.btnGKSendTestMessage = new System.Windows.Forms.Button();
            this.cbGKSendFullImage = new System.Windows.Forms.CheckBox();
            this.cbGKSendPlateImage = new System.Windows.Forms.CheckBox();
            this.label54 = new System.Windows.Forms.Label();
            this.cbGKField = new System.Windows.Forms.ComboBox();
            this.label55 = new System.Windows.Forms.Label();
            this.tbGKMessage = new System.Windows.Forms.TextBox();
            this.label50 = new System.Windows.Forms.Label();
            this.tbGKSourceID = new System.Windows.Forms.TextBox();
            this.tbGKPort = new System.Windows.Forms.TextBox();
            this.tbGKServer = new System.Windows.Forms.TextBox();
            this.label51 = new System.Windows.Forms.Label();
            this.tbGKPath = new System.Windows.Forms.TextBox();
            this.label52 = new System.Windows.Forms.Label();
            this.label53 = new System.Windows.Forms.Label();
            this.tabIndigoVision = new System.Windows.Forms.TabPage();
            this.cbIVEventNumField = new System.Windows.Forms.ComboBox();
            this.label57 = new System.Windows.Forms.Label();
            this.label62 = new System.Windows.Forms.Label();
            this.label58 = new System.Windows.Forms.Label();
            this.label59 = new System.Windows.Forms.Label();
            this.label60 = new System.Windows.Forms.Label();
            this.tbIVEventNum = new System.Windows.Forms.TextBox();
            this.tbIVLocalIPAddress = new System.Windows.Forms.TextBox();
            this.tbIVAlarmServerIPAddress = new System.Windows.Forms.TextBox();
            this.cbIVFields = new System.Windows.Forms.ComboBox();
            this.label61 = new System.Windows.Forms.Label();
            this.tbIVMessage = new System.Windows.Forms.TextBox();
            this.cbActive = new System.Windows.Forms.CheckBox();
            this.cbAutomatic = new System.Windows.Forms.CheckBox();
            this.cbStopAfterRule = new System.Windows.Forms.CheckBox();
            this.label48 = new System.Windows.Forms.Label();
            this.tbDetectionTimeout = new System.Windows.Forms.TextBox();
            this.ttFormToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.label49 = new System.Windows.Forms.Label();
            this.cbHTTPPostUseSSL = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.gbVOIConditions.SuspendLayout();
            this.gbVehicleDetection.SuspendLayout();
            this.NotificationTabPane.SuspendLayout();
            this.tabEmailNotification.SuspendLayout();
            this.tabPopupNotification.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.gbPopupVOIVerification.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabDataserverNotification.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabHttpPostNotification.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabHttpGetNotification.SuspendLayout();
            this.tabCamera.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.tabUnicodeNotification.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.tabTelegram.SuspendLayout();
            this.tabPhpBB.SuspendLayout();
            this.tabClickatellSMSNotification.SuspendLayout();
            this.gbClickatellSMS.SuspendLayout();
            this.tabBulkSMSNotifications.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.tabXMPPNotification.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.tabNuuoNotification.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tabJustParkNotification.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.tabBVMS.SuspendLayout();
            this.tabUnicodeHTTP.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.tabGateKeeper.SuspendLayout();
            this.tabIndigoVision.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 14);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Notification Name";
            // 
            // tbNotificationName
            // 
            this.tbNotificationName.Location = new System.Drawing.Point(116, 11);
            this.tbNotificationName.Name = "tbNotificationName";
            this.tbNotificationName.Size = new System.Drawing.Size(177, 20);
            this.tbNotificationName.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.cbEmailTemplates);
            this.groupBox1.Location = new System.Drawing.Point(6, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(528, 70);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Email Template";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(12, 32);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(84, 13);
            this.label13.TabIndex = 4;
            this.label13.Text = "Select Template";
            // 
            // cbEmailTemplates
            // 
            this.cbEmailTemplates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEmailTemplates.FormattingEnabled = true;
            this.cbEmailTemplates.Location = new System.Drawing.Point(111, 29);
            this.cbEmailTemplates.Name = "cbEmailTemplates";
            this.cbEmailTemplates.Size = new System.Drawing.Size(328, 21);
            this.cbEmailTemplates.TabIndex = 3;
            // 
            // rbShortEmailListInVOI
            // 
            this.rbShortEmailListInVOI.AutoSize = true;
            this.rbShortEmailListInVOI.Location = new System.Drawing.Point(15, 45);
            this.rbShortEmailListInVOI.Name = "rbShortEmailListInVOI";
            this.rbShortEmailListInVOI.Size = new System.Drawing.Size(250, 17);
            this.rbShortEmailListInVOI.TabIndex = 0;
            this.rbShortEmailListInVOI.TabStop = true;
            this.rbShortEmailListInVOI.Text = "Secondary Contact Details in Vehicle of Interest";
            this.rbShortEmailListInVOI.UseVisualStyleBackColor = true;
            this.rbShortEmailListInVOI.CheckedChanged += new System.EventHandler(this.rbCustomAddressList_CheckedChanged);
            // 
            // rbLongEmailListInVOI
            // 
            this.rbLongEmailListInVOI.AutoSize = true;
            this.rbLongEmailListInVOI.Location = new System.Drawing.Point(16, 21);
            this.rbLongEmailListInVOI.Name = "rbLongEmailListInVOI";
            this.rbLongEmailListInVOI.Size = new System.Drawing.Size(233, 17);
            this.rbLongEmailListInVOI.TabIndex = 1;
            this.rbLongEmailListInVOI.TabStop = true;
            this.rbLongEmailListInVOI.Text = "Primary Contact Details in Vehicle of Interest";
            this.rbLongEmailListInVOI.UseVisualStyleBackColor = true;
            this.rbLongEmailListInVOI.CheckedChanged += new System.EventHandler(this.rbCustomAddressList_CheckedChanged);
            // 
            // rbCustomAddressList
            // 
            this.rbCustomAddressList.AutoSize = true;
            this.rbCustomAddressList.Location = new System.Drawing.Point(15, 69);
            this.rbCustomAddressList.Name = "rbCustomAddressList";
            this.rbCustomAddressList.Size = new System.Drawing.Size(120, 17);
            this.rbCustomAddressList.TabIndex = 2;
            this.rbCustomAddressList.TabStop = true;
            this.rbCustomAddressList.Text = "Custom Address List";
            this.rbCustomAddressList.UseVisualStyleBackColor = true;
            this.rbCustomAddressList.CheckedChanged += new System.EventHandler(this.rbCustomAddressList_CheckedChanged);
            // 
            // tbAddressList
            // 
            this.tbAddressList.Enabled = false;
            this.tbAddressList.Location = new System.Drawing.Point(168, 68);
            this.tbAddressList.Name = "tbAddressList";
            this.tbAddressList.Size = new System.Drawing.Size(273, 20);
            this.tbAddressList.TabIndex = 3;
            // 
            // btContactList
            // 
            this.btContactList.Enabled = false;
            this.btContactList.Location = new System.Drawing.Point(451, 90);
            this.btContactList.Name = "btContactList";
            this.btContactList.Size = new System.Drawing.Size(28, 23);
            this.btContactList.TabIndex = 4;
            this.btContactList.Text = "...";
            this.btContactList.UseVisualStyleBackColor = true;
            this.btContactList.Click += new System.EventHandler(this.btContactList_Click);
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.btContactList);
            this.groupBox.Controls.Add(this.tbContactList);
            this.groupBox.Controls.Add(this.rbContactList);
            this.groupBox.Controls.Add(this.tbAddressList);
            this.groupBox.Controls.Add(this.rbCustomAddressList);
            this.groupBox.Controls.Add(this.rbLongEmailListInVOI);
            this.groupBox.Controls.Add(this.rbShortEmailListInVOI);
            this.groupBox.Location = new System.Drawing.Point(6, 79);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(528, 126);
            this.groupBox.TabIndex = 3;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "Destination Address";
            // 
            // tbContactList
            // 
            this.tbContactList.Enabled = false;
            this.tbContactList.Location = new System.Drawing.Point(168, 92);
            this.tbContactList.Name = "tbContactList";
            this.tbContactList.ReadOnly = true;
            this.tbContactList.Size = new System.Drawing.Size(273, 20);
            this.tbContactList.TabIndex = 3;
            // 
            // rbContactList
            // 
            this.rbContactList.AutoSize = true;
            this.rbContactList.Location = new System.Drawing.Point(15, 93);
            this.rbContactList.Name = "rbContactList";
            this.rbContactList.Size = new System.Drawing.Size(81, 17);
            this.rbContactList.TabIndex = 2;
            this.rbContactList.TabStop = true;
            this.rbContactList.Text = "Contact List";
            this.rbContactList.UseVisualStyleBackColor = true;
            this.rbContactList.CheckedChanged += new System.EventHandler(this.rbContactList_CheckedChanged);
            // 
            // gbVOIConditions
            // 
            this.gbVOIConditions.Controls.Add(this.btnLevels);
            this.gbVOIConditions.Controls.Add(this.tbLevels);
            this.gbVOIConditions.Controls.Add(this.cbNotVehicleOfInterest);
            this.gbVOIConditions.Controls.Add(this.cbVehichleOfInterest);
            this.gbVOIConditions.Controls.Add(this.tbVOIFieldValue);
            this.gbVOIConditions.Controls.Add(this.cbVOIFieldOperator);
            this.gbVOIConditions.Controls.Add(this.cbVOIFieldSelection);
            this.gbVOIConditions.Controls.Add(this.cbVOIField);
            this.gbVOIConditions.Controls.Add(this.cbVOILevel);
            this.gbVOIConditions.Location = new System.Drawing.Point(22, 85);
            this.gbVOIConditions.Name = "gbVOIConditions";
            this.gbVOIConditions.Size = new System.Drawing.Size(528, 110);
            this.gbVOIConditions.TabIndex = 3;
            this.gbVOIConditions.TabStop = false;
            this.gbVOIConditions.Text = "Vehicle of Interest Conditions";
            // 
            // btnLevels
            // 
            this.btnLevels.Location = new System.Drawing.Point(478, 41);
            this.btnLevels.Name = "btnLevels";
            this.btnLevels.Size = new System.Drawing.Size(32, 23);
            this.btnLevels.TabIndex = 3;
            this.btnLevels.Text = "...";
            this.btnLevels.UseVisualStyleBackColor = true;
            this.btnLevels.Click += new System.EventHandler(this.btnLevels_Click);
            // 
            // tbLevels
            // 
            this.tbLevels.Location = new System.Drawing.Point(230, 43);
            this.tbLevels.Name = "tbLevels";
            this.tbLevels.ReadOnly = true;
            this.tbLevels.Size = new System.Drawing.Size(242, 20);
            this.tbLevels.TabIndex = 2;
            this.tbLevels.Text = "[None]";
            // 
            // cbNotVehicleOfInterest
            // 
            this.cbNotVehicleOfInterest.AutoSize = true;
            this.cbNotVehicleOfInterest.Location = new System.Drawing.Point(18, 19);
            this.cbNotVehicleOfInterest.Name = "cbNotVehicleOfInterest";
            this.cbNotVehicleOfInterest.Size = new System.Drawing.Size(146, 17);
            this.cbNotVehicleOfInterest.TabIndex = 0;
            this.cbNotVehicleOfInterest.Text = "NOT a Vehicle of Interest";
            this.cbNotVehicleOfInterest.UseVisualStyleBackColor = true;
            this.cbNotVehicleOfInterest.CheckedChanged += new System.EventHandler(this.cbNotVehicleOfInterest_CheckedChanged);
            // 
            // cbVehichleOfInterest
            // 
            this.cbVehichleOfInterest.AutoSize = true;
            this.cbVehichleOfInterest.Location = new System.Drawing.Point(18, 45);
            this.cbVehichleOfInterest.Name = "cbVehichleOfInterest";
            this.cbVehichleOfInterest.Size = new System.Drawing.Size(111, 17);
            this.cbVehichleOfInterest.TabIndex = 0;
            this.cbVehichleOfInterest.Text = "Vehicle of Interest";
            this.cbVehichleOfInterest.UseVisualStyleBackColor = true;
            this.cbVehichleOfInterest.CheckedChanged += new System.EventHandler(this.cbVehichleOfInterest_CheckedChanged);
            // 
            // tbVOIFieldValue
            // 
            this.tbVOIFieldValue.Enabled = false;
            this.tbVOIFieldValue.Location = new System.Drawing.Point(317, 68);
            this.tbVOIFieldValue.Name = "tbVOIFieldValue";
            this.tbVOIFieldValue.Size = new System.Drawing.Size(193, 20);
            this.tbVOIFieldValue.TabIndex = 6;
            // 
            // cbVOIFieldOperator
            // 
            this.cbVOIFieldOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVOIFieldOperator.Enabled = false;
            this.cbVOIFieldOperator.FormattingEnabled = true;
            this.cbVOIFieldOperator.Items.AddRange(new object[] {
            "contains",
            "does not contain",
            "equals",
            "does not equal",
            "is empty",
            "is not empty"});
            this.cbVOIFieldOperator.Location = new System.Drawing.Point(202, 68);
            this.cbVOIFieldOperator.Name = "cbVOIFieldOperator";
            this.cbVOIFieldOperator.Size = new System.Drawing.Size(105, 21);
            this.cbVOIFieldOperator.TabIndex = 5;
            // 
            // cbVOIFieldSelection
            // 
            this.cbVOIFieldSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVOIFieldSelection.Enabled = false;
            this.cbVOIFieldSelection.FormattingEnabled = true;
            this.cbVOIFieldSelection.Items.AddRange(new object[] {
            "Make",
            "Model",
            "Colour",
            "Vehicle Features",
            "Notes",
            "Database Name"});
            this.cbVOIFieldSelection.Location = new System.Drawing.Point(78, 69);
            this.cbVOIFieldSelection.Name = "cbVOIFieldSelection";
            this.cbVOIFieldSelection.Size = new System.Drawing.Size(105, 21);
            this.cbVOIFieldSelection.TabIndex = 4;
            // 
            // cbVOIField
            // 
            this.cbVOIField.AutoSize = true;
            this.cbVOIField.Location = new System.Drawing.Point(18, 71);
            this.cbVOIField.Name = "cbVOIField";
            this.cbVOIField.Size = new System.Drawing.Size(48, 17);
            this.cbVOIField.TabIndex = 0;
            this.cbVOIField.Text = "Field";
            this.cbVOIField.UseVisualStyleBackColor = true;
            this.cbVOIField.CheckedChanged += new System.EventHandler(this.cbField_CheckedChanged);
            // 
            // cbVOILevel
            // 
            this.cbVOILevel.AutoSize = true;
            this.cbVOILevel.Location = new System.Drawing.Point(135, 45);
            this.cbVOILevel.Name = "cbVOILevel";
            this.cbVOILevel.Size = new System.Drawing.Size(52, 17);
            this.cbVOILevel.TabIndex = 1;
            this.cbVOILevel.Text = "Level";
            this.cbVOILevel.UseVisualStyleBackColor = true;
            this.cbVOILevel.CheckedChanged += new System.EventHandler(this.cbLevel_CheckedChanged);
            // 
            // gbVehicleDetection
            // 
            this.gbVehicleDetection.Controls.Add(this.tbDetectionFieldValue);
            this.gbVehicleDetection.Controls.Add(this.cbAfterTimeSelection);
            this.gbVehicleDetection.Controls.Add(this.cbDetectionFieldOperator);
            this.gbVehicleDetection.Controls.Add(this.cbBetweenTimeEnd);
            this.gbVehicleDetection.Controls.Add(this.cbDetectionFieldSelection);
            this.gbVehicleDetection.Controls.Add(this.cbBetweenTime);
            this.gbVehicleDetection.Controls.Add(this.cbAfterTime);
            this.gbVehicleDetection.Controls.Add(this.cbDetectionField);
            this.gbVehicleDetection.Controls.Add(this.cbBeforeTime);
            this.gbVehicleDetection.Controls.Add(this.cbBetweenTimeStart);
            this.gbVehicleDetection.Controls.Add(this.cbBeforeTimeSelection);
            this.gbVehicleDetection.Controls.Add(this.label1);
            this.gbVehicleDetection.Location = new System.Drawing.Point(22, 201);
            this.gbVehicleDetection.Name = "gbVehicleDetection";
            this.gbVehicleDetection.Size = new System.Drawing.Size(528, 84);
            this.gbVehicleDetection.TabIndex = 4;
            this.gbVehicleDetection.TabStop = false;
            this.gbVehicleDetection.Text = "Vehicle Detection Conditions";
            // 
            // tbDetectionFieldValue
            // 
            this.tbDetectionFieldValue.Enabled = false;
            this.tbDetectionFieldValue.Location = new System.Drawing.Point(317, 52);
            this.tbDetectionFieldValue.Name = "tbDetectionFieldValue";
            this.tbDetectionFieldValue.Size = new System.Drawing.Size(193, 20);
            this.tbDetectionFieldValue.TabIndex = 10;
            // 
            // cbAfterTimeSelection
            // 
            this.cbAfterTimeSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAfterTimeSelection.Enabled = false;
            this.cbAfterTimeSelection.FormattingEnabled = true;
            this.cbAfterTimeSelection.Items.AddRange(new object[] {
            "0:00",
            "1:00",
            "2:00",
            "3:00",
            "4:00",
            "5:00",
            "6:00",
            "7:00",
            "8:00",
            "9:00",
            "10:00",
            "11:00",
            "12:00",
            "13:00",
            "14:00",
            "15:00",
            "16:00",
            "17:00",
            "18:00",
            "19:00",
            "20:00",
            "21:00",
            "22:00",
            "23:00",
            "24:00"});
            this.cbAfterTimeSelection.Location = new System.Drawing.Point(208, 18);
            this.cbAfterTimeSelection.Name = "cbAfterTimeSelection";
            this.cbAfterTimeSelection.Size = new System.Drawing.Size(60, 21);
            this.cbAfterTimeSelection.TabIndex = 3;
            // 
            // cbDetectionFieldOperator
            // 
            this.cbDetectionFieldOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDetectionFieldOperator.Enabled = false;
            this.cbDetectionFieldOperator.FormattingEnabled = true;
            this.cbDetectionFieldOperator.Items.AddRange(new object[] {
            "contains",
            "does not contain",
            "equals",
            "does not equal",
            "is empty",
            "is not empty"});
            this.cbDetectionFieldOperator.Location = new System.Drawing.Point(202, 52);
            this.cbDetectionFieldOperator.Name = "cbDetectionFieldOperator";
            this.cbDetectionFieldOperator.Size = new System.Drawing.Size(105, 21);
            this.cbDetectionFieldOperator.TabIndex = 9;
            // 
            // cbBetweenTimeEnd
            // 
            this.cbBetweenTimeEnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBetweenTimeEnd.Enabled = false;
            this.cbBetweenTimeEnd.FormattingEnabled = true;
            this.cbBetweenTimeEnd.Items.AddRange(new object[] {
            "0:00",
            "1:00",
            "2:00",
            "3:00",
            "4:00",
            "5:00",
            "6:00",
            "7:00",
            "8:00",
            "9:00",
            "10:00",
            "11:00",
            "12:00",
            "13:00",
            "14:00",
            "15:00",
            "16:00",
            "17:00",
            "18:00",
            "19:00",
            "20:00",
            "21:00",
            "22:00",
            "23:00",
            "24:00"});
            this.cbBetweenTimeEnd.Location = new System.Drawing.Point(450, 18);
            this.cbBetweenTimeEnd.Name = "cbBetweenTimeEnd";
            this.cbBetweenTimeEnd.Size = new System.Drawing.Size(60, 21);
            this.cbBetweenTimeEnd.TabIndex = 7;
            // 
            // cbDetectionFieldSelection
            // 
            this.cbDetectionFieldSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDetectionFieldSelection.Enabled = false;
            this.cbDetectionFieldSelection.FormattingEnabled = true;
            this.cbDetectionFieldSelection.Items.AddRange(new object[] {
            "Camera Name",
            "LPR Server Name",
            "Data Server Name",
            "Number Plate",
            "Camera ID",
            "Camera P1",
            "Camera P2"});
            this.cbDetectionFieldSelection.Location = new System.Drawing.Point(78, 52);
            this.cbDetectionFieldSelection.Name = "cbDetectionFieldSelection";
            this.cbDetectionFieldSelection.Size = new System.Drawing.Size(105, 21);
            this.cbDetectionFieldSelection.TabIndex = 8;
            // 
            // cbBetweenTime
            // 
            this.cbBetweenTime.AutoSize = true;
            this.cbBetweenTime.Location = new System.Drawing.Point(286, 20);
            this.cbBetweenTime.Name = "cbBetweenTime";
            this.cbBetweenTime.Size = new System.Drawing.Size(68, 17);
            this.cbBetweenTime.TabIndex = 4;
            this.cbBetweenTime.Text = "Between";
            this.cbBetweenTime.UseVisualStyleBackColor = true;
            this.cbBetweenTime.CheckedChanged += new System.EventHandler(this.cbBetweenTime_CheckedChanged);
            // 
            // cbAfterTime
            // 
            this.cbAfterTime.AutoSize = true;
            this.cbAfterTime.Location = new System.Drawing.Point(154, 20);
            this.cbAfterTime.Name = "cbAfterTime";
            this.cbAfterTime.Size = new System.Drawing.Size(48, 17);
            this.cbAfterTime.TabIndex = 2;
            this.cbAfterTime.Text = "After";
            this.cbAfterTime.UseVisualStyleBackColor = true;
            this.cbAfterTime.CheckedChanged += new System.EventHandler(this.cbAfterTime_CheckedChanged);
            // 
            // cbDetectionField
            // 
            this.cbDetectionField.AutoSize = true;
            this.cbDetectionField.Location = new System.Drawing.Point(18, 54);
            this.cbDetectionField.Name = "cbDetectionField";
            this.cbDetectionField.Size = new System.Drawing.Size(48, 17);
            this.cbDetectionField.TabIndex = 0;
            this.cbDetectionField.Text = "Field";
            this.cbDetectionField.UseVisualStyleBackColor = true;
            this.cbDetectionField.CheckedChanged += new System.EventHandler(this.cbDetectionField_CheckedChanged);
            // 
            // cbBeforeTime
            // 
            this.cbBeforeTime.AutoSize = true;
            this.cbBeforeTime.Location = new System.Drawing.Point(18, 20);
            this.cbBeforeTime.Name = "cbBeforeTime";
            this.cbBeforeTime.Size = new System.Drawing.Size(57, 17);
            this.cbBeforeTime.TabIndex = 0;
            this.cbBeforeTime.Text = "Before";
            this.cbBeforeTime.UseVisualStyleBackColor = true;
            this.cbBeforeTime.CheckedChanged += new System.EventHandler(this.cbBeforeTime_CheckedChanged);
            // 
            // cbBetweenTimeStart
            // 
            this.cbBetweenTimeStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBetweenTimeStart.Enabled = false;
            this.cbBetweenTimeStart.FormattingEnabled = true;
            this.cbBetweenTimeStart.Items.AddRange(new object[] {
            "0:00",
            "1:00",
            "2:00",
            "3:00",
            "4:00",
            "5:00",
            "6:00",
            "7:00",
            "8:00",
            "9:00",
            "10:00",
            "11:00",
            "12:00",
            "13:00",
            "14:00",
            "15:00",
            "16:00",
            "17:00",
            "18:00",
            "19:00",
            "20:00",
            "21:00",
            "22:00",
            "23:00",
            "24:00"});
            this.cbBetweenTimeStart.Location = new System.Drawing.Point(354, 18);
            this.cbBetweenTimeStart.Name = "cbBetweenTimeStart";
            this.cbBetweenTimeStart.Size = new System.Drawing.Size(60, 21);
            this.cbBetweenTimeStart.TabIndex = 5;
            // 
            // cbBeforeTimeSelection
            // 
            this.cbBeforeTimeSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBeforeTimeSelection.Enabled = false;
            this.cbBeforeTimeSelection.FormattingEnabled = true;
            this.cbBeforeTimeSelection.Items.AddRange(new object[] {
            "0:00",
            "1:00",
            "2:00",
            "3:00",
            "4:00",
            "5:00",
            "6:00",
            "7:00",
            "8:00",
            "9:00",
            "10:00",
            "11:00",
            "12:00",
            "13:00",
            "14:00",
            "15:00",
            "16:00",
            "17:00",
            "18:00",
            "19:00",
            "20:00",
            "21:00",
            "22:00",
            "23:00",
            "24:00"});
            this.cbBeforeTimeSelection.Location = new System.Drawing.Point(78, 18);
            this.cbBeforeTimeSelection.Name = "cbBeforeTimeSelection";
            this.cbBeforeTimeSelection.Size = new System.Drawing.Size(60, 21);
            this.cbBeforeTimeSelection.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(416, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "and ";
            // 
            // btSave
            // 
            this.btSave.Location = new System.Drawing.Point(479, 38);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(75, 23);
            this.btSave.TabIndex = 7;
            this.btSave.Text = "Save";
            this.btSave.UseVisualStyleBackColor = true;
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(479, 9);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Description";
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new System.Drawing.Point(116, 33);
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.Size = new System.Drawing.Size(347, 20);
            this.tbDescription.TabIndex = 1;
            // 
            // NotificationTabPane
            // 
            this.NotificationTabPane.Controls.Add(this.tabEmailNotification);
            this.NotificationTabPane.Controls.Add(this.tabPopupNotification);
            this.NotificationTabPane.Controls.Add(this.tabDataserverNotification);
            this.NotificationTabPane.Controls.Add(this.tabHttpPostNotification);
            this.NotificationTabPane.Controls.Add(this.tabHttpGetNotification);
            this.NotificationTabPane.Controls.Add(this.tabCamera);
            this.NotificationTabPane.Controls.Add(this.tabUnicodeNotification);
            this.NotificationTabPane.Controls.Add(this.tabTelegram);
            this.NotificationTabPane.Controls.Add(this.tabPhpBB);
            this.NotificationTabPane.Controls.Add(this.tabMilestone);
            this.NotificationTabPane.Controls.Add(this.tabClickatellSMSNotification);
            this.NotificationTabPane.Controls.Add(this.tabBulkSMSNotifications);
            this.NotificationTabPane.Controls.Add(this.tabXMPPNotification);
            this.NotificationTabPane.Controls.Add(this.tabNuuoNotification);
            this.NotificationTabPane.Controls.Add(this.tabJustParkNotification);
            this.NotificationTabPane.Controls.Add(this.tabBVMS);
            this.NotificationTabPane.Controls.Add(this.tabUnicodeHTTP);
            this.NotificationTabPane.Controls.Add(this.tabGateKeeper);
            this.NotificationTabPane.Controls.Add(this.tabIndigoVision);
            this.NotificationTabPane.Location = new System.Drawing.Point(12, 286);
            this.NotificationTabPane.Name = "NotificationTabPane";
            this.NotificationTabPane.SelectedIndex = 0;
            this.NotificationTabPane.Size = new System.Drawing.Size(552, 238);
            this.NotificationTabPane.TabIndex = 5;
            // 
            // tabEmailNotification
            // 
            this.tabEmailNotification.Controls.Add(this.groupBox);
            this.tabEmailNotification.Controls.Add(this.groupBox1);
            this.tabEmailNotification.Location = new System.Drawing.Point(4, 22);
            this.tabEmailNotification.Name = "tabEmailNotification";
            this.tabEmailNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabEmailNotification.Size = new System.Drawing.Size(544, 212);
            this.tabEmailNotification.TabIndex = 0;
            this.tabEmailNotification.Text = "Email";
            this.tabEmailNotification.UseVisualStyleBackColor = true;
            // 
            // tabPopupNotification
            // 
            this.tabPopupNotification.Controls.Add(this.groupBox3);
            this.tabPopupNotification.Location = new System.Drawing.Point(4, 22);
            this.tabPopupNotification.Name = "tabPopupNotification";
            this.tabPopupNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabPopupNotification.Size = new System.Drawing.Size(544, 212);
            this.tabPopupNotification.TabIndex = 3;
            this.tabPopupNotification.Text = "Popup";
            this.tabPopupNotification.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbNumberPlateImageVerification);
            this.groupBox3.Controls.Add(this.gbPopupVOIVerification);
            this.groupBox3.Controls.Add(this.groupBox2);
            this.groupBox3.Controls.Add(this.cbWindowToFront);
            this.groupBox3.Location = new System.Drawing.Point(6, 11);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(528, 190);
            this.groupBox3.TabIndex = 13;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Popup Notification Parameters";
            // 
            // cbNumberPlateImageVerification
            // 
            this.cbNumberPlateImageVerification.AutoSize = true;
            this.cbNumberPlateImageVerification.Location = new System.Drawing.Point(168, 19);
            this.cbNumberPlateImageVerification.Name = "cbNumberPlateImageVerification";
            this.cbNumberPlateImageVerification.Size = new System.Drawing.Size(173, 17);
            this.cbNumberPlateImageVerification.TabIndex = 15;
            this.cbNumberPlateImageVerification.Text = "Verify Number Plate Image First";
            this.cbNumberPlateImageVerification.UseVisualStyleBackColor = true;
            // 
            // gbPopupVOIVerification
            // 
            this.gbPopupVOIVerification.Controls.Add(this.rbReject);
            this.gbPopupVOIVerification.Controls.Add(this.rbAccept);
            this.gbPopupVOIVerification.Controls.Add(this.tbNotificationsAfterVerification);
            this.gbPopupVOIVerification.Controls.Add(this.btVerificationSelect);
            this.gbPopupVOIVerification.Controls.Add(this.label8);
            this.gbPopupVOIVerification.Controls.Add(this.tbAutoVerificationTimeout);
            this.gbPopupVOIVerification.Controls.Add(this.label6);
            this.gbPopupVOIVerification.Controls.Add(this.cbEnableAutoVerification);
            this.gbPopupVOIVerification.Location = new System.Drawing.Point(10, 99);
            this.gbPopupVOIVerification.Name = "gbPopupVOIVerification";
            this.gbPopupVOIVerification.Size = new System.Drawing.Size(512, 85);
            this.gbPopupVOIVerification.TabIndex = 14;
            this.gbPopupVOIVerification.TabStop = false;
            this.gbPopupVOIVerification.Text = "Vehicle of Interest Verification";
            // 
            // rbReject
            // 
            this.rbReject.AutoSize = true;
            this.rbReject.Location = new System.Drawing.Point(357, 51);
            this.rbReject.Name = "rbReject";
            this.rbReject.Size = new System.Drawing.Size(56, 17);
            this.rbReject.TabIndex = 15;
            this.rbReject.TabStop = true;
            this.rbReject.Text = "Reject";
            this.rbReject.UseVisualStyleBackColor = true;
            // 
            // rbAccept
            // 
            this.rbAccept.AutoSize = true;
            this.rbAccept.Location = new System.Drawing.Point(278, 51);
            this.rbAccept.Name = "rbAccept";
            this.rbAccept.Size = new System.Drawing.Size(59, 17);
            this.rbAccept.TabIndex = 15;
            this.rbAccept.TabStop = true;
            this.rbAccept.Text = "Accept";
            this.rbAccept.UseVisualStyleBackColor = true;
            // 
            // tbNotificationsAfterVerification
            // 
            this.tbNotificationsAfterVerification.Location = new System.Drawing.Point(156, 19);
            this.tbNotificationsAfterVerification.Multiline = true;
            this.tbNotificationsAfterVerification.Name = "tbNotificationsAfterVerification";
            this.tbNotificationsAfterVerification.ReadOnly = true;
            this.tbNotificationsAfterVerification.Size = new System.Drawing.Size(289, 20);
            this.tbNotificationsAfterVerification.TabIndex = 14;
            // 
            // btVerificationSelect
            // 
            this.btVerificationSelect.Location = new System.Drawing.Point(460, 17);
            this.btVerificationSelect.Name = "btVerificationSelect";
            this.btVerificationSelect.Size = new System.Drawing.Size(31, 23);
            this.btVerificationSelect.TabIndex = 13;
            this.btVerificationSelect.Text = "...";
            this.btVerificationSelect.UseVisualStyleBackColor = true;
            this.btVerificationSelect.Click += new System.EventHandler(this.btVerificationSelect_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(151, 53);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(45, 13);
            this.label8.TabIndex = 12;
            this.label8.Text = "Timeout";
            // 
            // tbAutoVerificationTimeout
            // 
            this.tbAutoVerificationTimeout.Location = new System.Drawing.Point(201, 50);
            this.tbAutoVerificationTimeout.Name = "tbAutoVerificationTimeout";
            this.tbAutoVerificationTimeout.Size = new System.Drawing.Size(40, 20);
            this.tbAutoVerificationTimeout.TabIndex = 11;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(143, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Notifications after verification";
            // 
            // cbEnableAutoVerification
            // 
            this.cbEnableAutoVerification.AutoSize = true;
            this.cbEnableAutoVerification.Location = new System.Drawing.Point(16, 52);
            this.cbEnableAutoVerification.Name = "cbEnableAutoVerification";
            this.cbEnableAutoVerification.Size = new System.Drawing.Size(127, 17);
            this.cbEnableAutoVerification.TabIndex = 10;
            this.cbEnableAutoVerification.Text = "Automatic verification";
            this.cbEnableAutoVerification.UseVisualStyleBackColor = true;
            this.cbEnableAutoVerification.CheckedChanged += new System.EventHandler(this.cbEnableAutoVerification_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label21);
            this.groupBox2.Controls.Add(this.tbAudioVisualTimeout);
            this.groupBox2.Controls.Add(this.cbFlashBackground);
            this.groupBox2.Controls.Add(this.cbPlaySound);
            this.groupBox2.Location = new System.Drawing.Point(12, 43);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(467, 50);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Audio/Visual Alert";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(287, 23);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(105, 13);
            this.label21.TabIndex = 4;
            this.label21.Text = "Timeout (in seconds)";
            // 
            // tbAudioVisualTimeout
            // 
            this.tbAudioVisualTimeout.Location = new System.Drawing.Point(401, 20);
            this.tbAudioVisualTimeout.Name = "tbAudioVisualTimeout";
            this.tbAudioVisualTimeout.Size = new System.Drawing.Size(40, 20);
            this.tbAudioVisualTimeout.TabIndex = 3;
            // 
            // cbFlashBackground
            // 
            this.cbFlashBackground.AutoSize = true;
            this.cbFlashBackground.Location = new System.Drawing.Point(137, 22);
            this.cbFlashBackground.Name = "cbFlashBackground";
            this.cbFlashBackground.Size = new System.Drawing.Size(112, 17);
            this.cbFlashBackground.TabIndex = 2;
            this.cbFlashBackground.Text = "Flash Background";
            this.cbFlashBackground.UseVisualStyleBackColor = true;
            // 
            // cbPlaySound
            // 
            this.cbPlaySound.AutoSize = true;
            this.cbPlaySound.Location = new System.Drawing.Point(17, 22);
            this.cbPlaySound.Name = "cbPlaySound";
            this.cbPlaySound.Size = new System.Drawing.Size(80, 17);
            this.cbPlaySound.TabIndex = 2;
            this.cbPlaySound.Text = "Play Sound";
            this.cbPlaySound.UseVisualStyleBackColor = true;
            // 
            // cbWindowToFront
            // 
            this.cbWindowToFront.AutoSize = true;
            this.cbWindowToFront.Location = new System.Drawing.Point(11, 19);
            this.cbWindowToFront.Name = "cbWindowToFront";
            this.cbWindowToFront.Size = new System.Drawing.Size(125, 17);
            this.cbWindowToFront.TabIndex = 2;
            this.cbWindowToFront.Text = "Bring window to front";
            this.cbWindowToFront.UseVisualStyleBackColor = true;
            // 
            // tabDataserverNotification
            // 
            this.tabDataserverNotification.Controls.Add(this.groupBox5);
            this.tabDataserverNotification.Location = new System.Drawing.Point(4, 22);
            this.tabDataserverNotification.Name = "tabDataserverNotification";
            this.tabDataserverNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabDataserverNotification.Size = new System.Drawing.Size(544, 212);
            this.tabDataserverNotification.TabIndex = 1;
            this.tabDataserverNotification.Text = "Data Server";
            this.tabDataserverNotification.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.tbDataServer_Port);
            this.groupBox5.Controls.Add(this.label9);
            this.groupBox5.Controls.Add(this.tbDataServer_Server);
            this.groupBox5.Controls.Add(this.label10);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.tbDataServer_Password);
            this.groupBox5.Controls.Add(this.tbDataServer_Username);
            this.groupBox5.Controls.Add(this.label12);
            this.groupBox5.Location = new System.Drawing.Point(6, 6);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(528, 197);
            this.groupBox5.TabIndex = 0;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Data Server Notification Parameters";
            // 
            // tbDataServer_Port
            // 
            this.tbDataServer_Port.Location = new System.Drawing.Point(90, 46);
            this.tbDataServer_Port.Name = "tbDataServer_Port";
            this.tbDataServer_Port.Size = new System.Drawing.Size(49, 20);
            this.tbDataServer_Port.TabIndex = 1;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(13, 23);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(38, 13);
            this.label9.TabIndex = 4;
            this.label9.Text = "Server";
            // 
            // tbDataServer_Server
            // 
            this.tbDataServer_Server.Location = new System.Drawing.Point(90, 20);
            this.tbDataServer_Server.Name = "tbDataServer_Server";
            this.tbDataServer_Server.Size = new System.Drawing.Size(236, 20);
            this.tbDataServer_Server.TabIndex = 0;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(13, 49);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(26, 13);
            this.label10.TabIndex = 6;
            this.label10.Text = "Port";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(13, 75);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(55, 13);
            this.label11.TabIndex = 7;
            this.label11.Text = "Username";
            // 
            // tbDataServer_Password
            // 
            this.tbDataServer_Password.Location = new System.Drawing.Point(90, 98);
            this.tbDataServer_Password.Name = "tbDataServer_Password";
            this.tbDataServer_Password.PasswordChar = '*';
            this.tbDataServer_Password.Size = new System.Drawing.Size(139, 20);
            this.tbDataServer_Password.TabIndex = 4;
            // 
            // tbDataServer_Username
            // 
            this.tbDataServer_Username.Location = new System.Drawing.Point(90, 72);
            this.tbDataServer_Username.Name = "tbDataServer_Username";
            this.tbDataServer_Username.Size = new System.Drawing.Size(139, 20);
            this.tbDataServer_Username.TabIndex = 3;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(13, 101);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 13);
            this.label12.TabIndex = 8;
            this.label12.Text = "Password";
            // 
            // tabHttpPostNotification
            // 
            this.tabHttpPostNotification.Controls.Add(this.groupBox4);
            this.tabHttpPostNotification.Location = new System.Drawing.Point(4, 22);
            this.tabHttpPostNotification.Name = "tabHttpPostNotification";
            this.tabHttpPostNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabHttpPostNotification.Size = new System.Drawing.Size(544, 212);
            this.tabHttpPostNotification.TabIndex = 2;
            this.tabHttpPostNotification.Text = "HTTP Post";
            this.tabHttpPostNotification.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cbHTTPPostUseSSL);
            this.groupBox4.Controls.Add(this.cbNextFrame);
            this.groupBox4.Controls.Add(this.cbPreviousFrame);
            this.groupBox4.Controls.Add(this.cbDetectionFrame);
            this.groupBox4.Controls.Add(this.tbHTTPPort);
            this.groupBox4.Controls.Add(this.btnHTTPTest);
            this.groupBox4.Controls.Add(this.label15);
            this.groupBox4.Controls.Add(this.tbHTTPServer);
            this.groupBox4.Controls.Add(this.label18);
            this.groupBox4.Controls.Add(this.tbHTTPPassword);
            this.groupBox4.Controls.Add(this.tbHTTPPath);
            this.groupBox4.Controls.Add(this.label5);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.tbHTTPUsername);
            this.groupBox4.Controls.Add(this.label16);
            this.groupBox4.Location = new System.Drawing.Point(6, 9);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(527, 197);
            this.groupBox4.TabIndex = 13;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "HTTP Notification Parameters";
            // 
            // cbNextFrame
            // 
            this.cbNextFrame.AutoSize = true;
            this.cbNextFrame.Location = new System.Drawing.Point(363, 67);
            this.cbNextFrame.Name = "cbNextFrame";
            this.cbNextFrame.Size = new System.Drawing.Size(118, 17);
            this.cbNextFrame.TabIndex = 17;
            this.cbNextFrame.Text = "Include Next Frame";
            this.cbNextFrame.UseVisualStyleBackColor = true;
            // 
            // cbPreviousFrame
            // 
            this.cbPreviousFrame.AutoSize = true;
            this.cbPreviousFrame.Location = new System.Drawing.Point(363, 44);
            this.cbPreviousFrame.Name = "cbPreviousFrame";
            this.cbPreviousFrame.Size = new System.Drawing.Size(137, 17);
            this.cbPreviousFrame.TabIndex = 16;
            this.cbPreviousFrame.Text = "Include Previous Frame";
            this.cbPreviousFrame.UseVisualStyleBackColor = true;
            // 
            // cbDetectionFrame
            // 
            this.cbDetectionFrame.AutoSize = true;
            this.cbDetectionFrame.Location = new System.Drawing.Point(363, 21);
            this.cbDetectionFrame.Name = "cbDetectionFrame";
            this.cbDetectionFrame.Size = new System.Drawing.Size(93, 17);
            this.cbDetectionFrame.TabIndex = 15;
            this.cbDetectionFrame.Text = "Include Image";
            this.cbDetectionFrame.UseVisualStyleBackColor = true;
            // 
            // tbHTTPPort
            // 
            this.tbHTTPPort.Location = new System.Drawing.Point(94, 45);
            this.tbHTTPPort.Name = "tbHTTPPort";
            this.tbHTTPPort.Size = new System.Drawing.Size(49, 20);
            this.tbHTTPPort.TabIndex = 10;
            // 
            // btnHTTPTest
            // 
            this.btnHTTPTest.Location = new System.Drawing.Point(20, 158);
            this.btnHTTPTest.Name = "btnHTTPTest";
            this.btnHTTPTest.Size = new System.Drawing.Size(75, 23);
            this.btnHTTPTest.TabIndex = 1;
            this.btnHTTPTest.Text = "Test";
            this.btnHTTPTest.UseVisualStyleBackColor = true;
            this.btnHTTPTest.Visible = false;
            this.btnHTTPTest.Click += new System.EventHandler(this.btnHTTPTest_Click);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(17, 99);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(55, 13);
            this.label15.TabIndex = 7;
            this.label15.Text = "Username";
            // 
            // tbHTTPServer
            // 
            this.tbHTTPServer.Location = new System.Drawing.Point(94, 19);
            this.tbHTTPServer.Name = "tbHTTPServer";
            this.tbHTTPServer.Size = new System.Drawing.Size(236, 20);
            this.tbHTTPServer.TabIndex = 9;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(17, 48);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(26, 13);
            this.label18.TabIndex = 14;
            this.label18.Text = "Port";
            // 
            // tbHTTPPassword
            // 
            this.tbHTTPPassword.Location = new System.Drawing.Point(94, 122);
            this.tbHTTPPassword.Name = "tbHTTPPassword";
            this.tbHTTPPassword.PasswordChar = '*';
            this.tbHTTPPassword.Size = new System.Drawing.Size(139, 20);
            this.tbHTTPPassword.TabIndex = 3;
            // 
            // tbHTTPPath
            // 
            this.tbHTTPPath.Location = new System.Drawing.Point(94, 71);
            this.tbHTTPPath.Name = "tbHTTPPath";
            this.tbHTTPPath.Size = new System.Drawing.Size(236, 20);
            this.tbHTTPPath.TabIndex = 11;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 74);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(29, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Path";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(17, 22);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(38, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Server";
            // 
            // tbHTTPUsername
            // 
            this.tbHTTPUsername.Location = new System.Drawing.Point(94, 96);
            this.tbHTTPUsername.Name = "tbHTTPUsername";
            this.tbHTTPUsername.Size = new System.Drawing.Size(139, 20);
            this.tbHTTPUsername.TabIndex = 2;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(17, 125);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(53, 13);
            this.label16.TabIndex = 8;
            this.label16.Text = "Password";
            // 
            // tabHttpGetNotification
            // 
            this.tabHttpGetNotification.Controls.Add(this.btnHTTP_Delete);
            this.tabHttpGetNotification.Controls.Add(this.btnHTTP_Down);
            this.tabHttpGetNotification.Controls.Add(this.btnHTTP_Add);
            this.tabHttpGetNotification.Controls.Add(this.btnHTTP_Up);
            this.tabHttpGetNotification.Controls.Add(this.lvHTTPGetURLs);
            this.tabHttpGetNotification.Location = new System.Drawing.Point(4, 22);
            this.tabHttpGetNotification.Name = "tabHttpGetNotification";
            this.tabHttpGetNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabHttpGetNotification.Size = new System.Drawing.Size(544, 212);
            this.tabHttpGetNotification.TabIndex = 9;
            this.tabHttpGetNotification.Text = "HTTP Get";
            this.tabHttpGetNotification.UseVisualStyleBackColor = true;
            // 
            // btnHTTP_Delete
            // 
            this.btnHTTP_Delete.Enabled = false;
            this.btnHTTP_Delete.Location = new System.Drawing.Point(485, 90);
            this.btnHTTP_Delete.Name = "btnHTTP_Delete";
            this.btnHTTP_Delete.Size = new System.Drawing.Size(45, 23);
            this.btnHTTP_Delete.TabIndex = 14;
            this.btnHTTP_Delete.Text = "Del";
            this.btnHTTP_Delete.UseVisualStyleBackColor = true;
            this.btnHTTP_Delete.Click += new System.EventHandler(this.btnHTTP_Delete_Click);
            // 
            // btnHTTP_Down
            // 
            this.btnHTTP_Down.Enabled = false;
            this.btnHTTP_Down.Location = new System.Drawing.Point(485, 61);
            this.btnHTTP_Down.Name = "btnHTTP_Down";
            this.btnHTTP_Down.Size = new System.Drawing.Size(45, 23);
            this.btnHTTP_Down.TabIndex = 13;
            this.btnHTTP_Down.Text = "Down";
            this.btnHTTP_Down.UseVisualStyleBackColor = true;
            this.btnHTTP_Down.Click += new System.EventHandler(this.btnHTTP_Down_Click);
            // 
            // btnHTTP_Add
            // 
            this.btnHTTP_Add.Location = new System.Drawing.Point(485, 6);
            this.btnHTTP_Add.Name = "btnHTTP_Add";
            this.btnHTTP_Add.Size = new System.Drawing.Size(45, 23);
            this.btnHTTP_Add.TabIndex = 11;
            this.btnHTTP_Add.Text = "Add";
            this.btnHTTP_Add.UseVisualStyleBackColor = true;
            this.btnHTTP_Add.Click += new System.EventHandler(this.btnHTTP_Add_Click);
            // 
            // btnHTTP_Up
            // 
            this.btnHTTP_Up.Enabled = false;
            this.btnHTTP_Up.Location = new System.Drawing.Point(485, 33);
            this.btnHTTP_Up.Name = "btnHTTP_Up";
            this.btnHTTP_Up.Size = new System.Drawing.Size(45, 23);
            this.btnHTTP_Up.TabIndex = 12;
            this.btnHTTP_Up.Text = "Up";
            this.btnHTTP_Up.UseVisualStyleBackColor = true;
            this.btnHTTP_Up.Click += new System.EventHandler(this.btnHTTP_Up_Click);
            // 
            // lvHTTPGetURLs
            // 
            this.lvHTTPGetURLs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lvHTTPGetURLs.FullRowSelect = true;
            this.lvHTTPGetURLs.GridLines = true;
            this.lvHTTPGetURLs.Location = new System.Drawing.Point(6, 6);
            this.lvHTTPGetURLs.MultiSelect = false;
            this.lvHTTPGetURLs.Name = "lvHTTPGetURLs";
            this.lvHTTPGetURLs.Size = new System.Drawing.Size(473, 200);
            this.lvHTTPGetURLs.TabIndex = 10;
            this.lvHTTPGetURLs.UseCompatibleStateImageBehavior = false;
            this.lvHTTPGetURLs.View = System.Windows.Forms.View.Details;
            this.lvHTTPGetURLs.SelectedIndexChanged += new System.EventHandler(this.lvHTTPGetURLs_SelectedIndexChanged);
            this.lvHTTPGetURLs.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvHTTPGetURLs_MouseDoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Delay";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Trigger URL";
            this.columnHeader2.Width = 400;
            // 
            // tabCamera
            // 
            this.tabCamera.Controls.Add(this.groupBox10);
            this.tabCamera.Location = new System.Drawing.Point(4, 22);
            this.tabCamera.Name = "tabCamera";
            this.tabCamera.Size = new System.Drawing.Size(544, 212);
            this.tabCamera.TabIndex = 10;
            this.tabCamera.Text = "Camera";
            this.tabCamera.UseVisualStyleBackColor = true;
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.btn_CamDel);
            this.groupBox10.Controls.Add(this.btn_CamDown);
            this.groupBox10.Controls.Add(this.btn_CamAdd);
            this.groupBox10.Controls.Add(this.btn_CamUp);
            this.groupBox10.Controls.Add(this.lvCameraTriggers);
            this.groupBox10.Location = new System.Drawing.Point(9, 8);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(527, 197);
            this.groupBox10.TabIndex = 1;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "Camera Trigger Parameters";
            // 
            // btn_CamDel
            // 
            this.btn_CamDel.Enabled = false;
            this.btn_CamDel.Location = new System.Drawing.Point(476, 103);
            this.btn_CamDel.Name = "btn_CamDel";
            this.btn_CamDel.Size = new System.Drawing.Size(45, 23);
            this.btn_CamDel.TabIndex = 9;
            this.btn_CamDel.Text = "Del";
            this.btn_CamDel.UseVisualStyleBackColor = true;
            this.btn_CamDel.Click += new System.EventHandler(this.btn_CamDel_Click);
            // 
            // btn_CamDown
            // 
            this.btn_CamDown.Enabled = false;
            this.btn_CamDown.Location = new System.Drawing.Point(476, 74);
            this.btn_CamDown.Name = "btn_CamDown";
            this.btn_CamDown.Size = new System.Drawing.Size(45, 23);
            this.btn_CamDown.TabIndex = 8;
            this.btn_CamDown.Text = "Down";
            this.btn_CamDown.UseVisualStyleBackColor = true;
            this.btn_CamDown.Click += new System.EventHandler(this.btn_CamDown_Click);
            // 
            // btn_CamAdd
            // 
            this.btn_CamAdd.Location = new System.Drawing.Point(476, 19);
            this.btn_CamAdd.Name = "btn_CamAdd";
            this.btn_CamAdd.Size = new System.Drawing.Size(45, 23);
            this.btn_CamAdd.TabIndex = 6;
            this.btn_CamAdd.Text = "Add";
            this.btn_CamAdd.UseVisualStyleBackColor = true;
            this.btn_CamAdd.Click += new System.EventHandler(this.btn_CamAdd_Click);
            // 
            // btn_CamUp
            // 
            this.btn_CamUp.Enabled = false;
            this.btn_CamUp.Location = new System.Drawing.Point(476, 46);
            this.btn_CamUp.Name = "btn_CamUp";
            this.btn_CamUp.Size = new System.Drawing.Size(45, 23);
            this.btn_CamUp.TabIndex = 7;
            this.btn_CamUp.Text = "Up";
            this.btn_CamUp.UseVisualStyleBackColor = true;
            this.btn_CamUp.Click += new System.EventHandler(this.btn_CamUp_Click);
            // 
            // lvCameraTriggers
            // 
            this.lvCameraTriggers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.lvCameraTriggers.FullRowSelect = true;
            this.lvCameraTriggers.GridLines = true;
            this.lvCameraTriggers.Location = new System.Drawing.Point(6, 19);
            this.lvCameraTriggers.MultiSelect = false;
            this.lvCameraTriggers.Name = "lvCameraTriggers";
            this.lvCameraTriggers.Size = new System.Drawing.Size(464, 172);
            this.lvCameraTriggers.TabIndex = 5;
            this.lvCameraTriggers.UseCompatibleStateImageBehavior = false;
            this.lvCameraTriggers.View = System.Windows.Forms.View.Details;
            this.lvCameraTriggers.SelectedIndexChanged += new System.EventHandler(this.lvCameraTriggers_SelectedIndexChanged);
            this.lvCameraTriggers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvCameraTriggers_MouseDoubleClick);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Delay";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Trigger URL";
            this.columnHeader4.Width = 400;
            // 
            // tabUnicodeNotification
            // 
            this.tabUnicodeNotification.Controls.Add(this.tbUnicodePort);
            this.tabUnicodeNotification.Controls.Add(this.label56);
            this.tabUnicodeNotification.Controls.Add(this.cbUseSSL);
            this.tabUnicodeNotification.Controls.Add(this.cbCameraIDFields);
            this.tabUnicodeNotification.Controls.Add(this.label34);
            this.tabUnicodeNotification.Controls.Add(this.label32);
            this.tabUnicodeNotification.Controls.Add(this.tbUnicodePlateVerificationTimeOut);
            this.tabUnicodeNotification.Controls.Add(this.label33);
            this.tabUnicodeNotification.Controls.Add(this.tbUnicodeServer);
            this.tabUnicodeNotification.Controls.Add(this.label36);
            this.tabUnicodeNotification.Controls.Add(this.tbAPIKey);
            this.tabUnicodeNotification.Controls.Add(this.tbUnicodeCameraID);
            this.tabUnicodeNotification.Controls.Add(this.groupBox11);
            this.tabUnicodeNotification.Location = new System.Drawing.Point(4, 22);
            this.tabUnicodeNotification.Name = "tabUnicodeNotification";
            this.tabUnicodeNotification.Size = new System.Drawing.Size(544, 212);
            this.tabUnicodeNotification.TabIndex = 12;
            this.tabUnicodeNotification.Text = "Unicode";
            this.tabUnicodeNotification.UseVisualStyleBackColor = true;
            // 
            // tbUnicodePort
            // 
            this.tbUnicodePort.Location = new System.Drawing.Point(96, 41);
            this.tbUnicodePort.Name = "tbUnicodePort";
            this.tbUnicodePort.Size = new System.Drawing.Size(100, 20);
            this.tbUnicodePort.TabIndex = 24;
            // 
            // label56
            // 
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(21, 44);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(26, 13);
            this.label56.TabIndex = 23;
            this.label56.Text = "Port";
            // 
            // cbUseSSL
            // 
            this.cbUseSSL.AutoSize = true;
            this.cbUseSSL.Location = new System.Drawing.Point(214, 43);
            this.cbUseSSL.Name = "cbUseSSL";
            this.cbUseSSL.Size = new System.Drawing.Size(68, 17);
            this.cbUseSSL.TabIndex = 1;
            this.cbUseSSL.Text = "Use SSL";
            this.cbUseSSL.UseVisualStyleBackColor = true;
            this.cbUseSSL.CheckedChanged += new System.EventHandler(this.cbUseSSL_CheckedChanged);
            // 
            // cbCameraIDFields
            // 
            this.cbCameraIDFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCameraIDFields.FormattingEnabled = true;
            this.cbCameraIDFields.Location = new System.Drawing.Point(342, 67);
            this.cbCameraIDFields.Name = "cbCameraIDFields";
            this.cbCameraIDFields.Size = new System.Drawing.Size(134, 21);
            this.cbCameraIDFields.TabIndex = 3;
            this.cbCameraIDFields.SelectedIndexChanged += new System.EventHandler(this.cbUnicodeOrgFields_SelectedIndexChanged);
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(19, 96);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(45, 13);
            this.label34.TabIndex = 18;
            this.label34.Text = "API Key";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(19, 70);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(57, 13);
            this.label32.TabIndex = 18;
            this.label32.Text = "Camera ID";
            // 
            // tbUnicodePlateVerificationTimeOut
            // 
            this.tbUnicodePlateVerificationTimeOut.Location = new System.Drawing.Point(208, 119);
            this.tbUnicodePlateVerificationTimeOut.Name = "tbUnicodePlateVerificationTimeOut";
            this.tbUnicodePlateVerificationTimeOut.Size = new System.Drawing.Size(51, 20);
            this.tbUnicodePlateVerificationTimeOut.TabIndex = 5;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(19, 122);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(181, 13);
            this.label33.TabIndex = 22;
            this.label33.Text = "Plate Verification Time Out (seconds)";
            // 
            // tbUnicodeServer
            // 
            this.tbUnicodeServer.Location = new System.Drawing.Point(96, 14);
            this.tbUnicodeServer.Name = "tbUnicodeServer";
            this.tbUnicodeServer.Size = new System.Drawing.Size(382, 20);
            this.tbUnicodeServer.TabIndex = 0;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(19, 17);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(38, 13);
            this.label36.TabIndex = 22;
            this.label36.Text = "Server";
            // 
            // tbAPIKey
            // 
            this.tbAPIKey.Location = new System.Drawing.Point(96, 93);
            this.tbAPIKey.Name = "tbAPIKey";
            this.tbAPIKey.Size = new System.Drawing.Size(380, 20);
            this.tbAPIKey.TabIndex = 4;
            // 
            // tbUnicodeCameraID
            // 
            this.tbUnicodeCameraID.Location = new System.Drawing.Point(96, 67);
            this.tbUnicodeCameraID.Name = "tbUnicodeCameraID";
            this.tbUnicodeCameraID.Size = new System.Drawing.Size(240, 20);
            this.tbUnicodeCameraID.TabIndex = 2;
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.tbUnicodePositiveNotifications);
            this.groupBox11.Controls.Add(this.btnUnicodeAlertForPositive);
            this.groupBox11.Location = new System.Drawing.Point(11, 151);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.Size = new System.Drawing.Size(512, 53);
            this.groupBox11.TabIndex = 6;
            this.groupBox11.TabStop = false;
            this.groupBox11.Text = "Notifications for positives";
            // 
            // tbUnicodePositiveNotifications
            // 
            this.tbUnicodePositiveNotifications.Location = new System.Drawing.Point(13, 20);
            this.tbUnicodePositiveNotifications.Multiline = true;
            this.tbUnicodePositiveNotifications.Name = "tbUnicodePositiveNotifications";
            this.tbUnicodePositiveNotifications.ReadOnly = true;
            this.tbUnicodePositiveNotifications.Size = new System.Drawing.Size(426, 20);
            this.tbUnicodePositiveNotifications.TabIndex = 0;
            // 
            // btnUnicodeAlertForPositive
            // 
            this.btnUnicodeAlertForPositive.Location = new System.Drawing.Point(460, 17);
            this.btnUnicodeAlertForPositive.Name = "btnUnicodeAlertForPositive";
            this.btnUnicodeAlertForPositive.Size = new System.Drawing.Size(31, 23);
            this.btnUnicodeAlertForPositive.TabIndex = 1;
            this.btnUnicodeAlertForPositive.Text = "...";
            this.btnUnicodeAlertForPositive.UseVisualStyleBackColor = true;
            this.btnUnicodeAlertForPositive.Click += new System.EventHandler(this.btnUnicodeAlertForPositive_Click);
            // 
            // tabTelegram
            // 
            this.tabTelegram.Controls.Add(this.btnGetChatID);
            this.tabTelegram.Controls.Add(this.btnTelegramSendTestMessage);
            this.tabTelegram.Controls.Add(this.cbSendFullImage);
            this.tabTelegram.Controls.Add(this.cbSendPlateImage);
            this.tabTelegram.Controls.Add(this.label38);
            this.tabTelegram.Controls.Add(this.lblChatID);
            this.tabTelegram.Controls.Add(this.lblGroupChannel);
            this.tabTelegram.Controls.Add(this.label37);
            this.tabTelegram.Controls.Add(this.tbChatID);
            this.tabTelegram.Controls.Add(this.tbGroupName);
            this.tabTelegram.Controls.Add(this.tbTelegramAPIKey);
            this.tabTelegram.Controls.Add(this.cbTelegramField);
            this.tabTelegram.Controls.Add(this.label35);
            this.tabTelegram.Controls.Add(this.tbTelegramMessage);
            this.tabTelegram.Location = new System.Drawing.Point(4, 22);
            this.tabTelegram.Name = "tabTelegram";
            this.tabTelegram.Size = new System.Drawing.Size(544, 212);
            this.tabTelegram.TabIndex = 13;
            this.tabTelegram.Text = "Telegram";
            this.tabTelegram.UseVisualStyleBackColor = true;
            // 
            // btnGetChatID
            // 
            this.btnGetChatID.Location = new System.Drawing.Point(425, 39);
            this.btnGetChatID.Name = "btnGetChatID";
            this.btnGetChatID.Size = new System.Drawing.Size(75, 23);
            this.btnGetChatID.TabIndex = 24;
            this.btnGetChatID.Text = "Get Chat ID";
            this.btnGetChatID.UseVisualStyleBackColor = true;
            this.btnGetChatID.Click += new System.EventHandler(this.btnGetChatID_Click);
            // 
            // btnTelegramSendTestMessage
            // 
            this.btnTelegramSendTestMessage.Location = new System.Drawing.Point(376, 174);
            this.btnTelegramSendTestMessage.Name = "btnTelegramSendTestMessage";
            this.btnTelegramSendTestMessage.Size = new System.Drawing.Size(140, 23);
            this.btnTelegramSendTestMessage.TabIndex = 23;
            this.btnTelegramSendTestMessage.Text = "Send Test Message";
            this.btnTelegramSendTestMessage.UseVisualStyleBackColor = true;
            this.btnTelegramSendTestMessage.Click += new System.EventHandler(this.btnTelegramSendTestMessage_Click);
            // 
            // cbSendFullImage
            // 
            this.cbSendFullImage.AutoSize = true;
            this.cbSendFullImage.Location = new System.Drawing.Point(376, 133);
            this.cbSendFullImage.Name = "cbSendFullImage";
            this.cbSendFullImage.Size = new System.Drawing.Size(125, 17);
            this.cbSendFullImage.TabIndex = 22;
            this.cbSendFullImage.Text = "Send Full Size Image";
            this.cbSendFullImage.UseVisualStyleBackColor = true;
            // 
            // cbSendPlateImage
            // 
            this.cbSendPlateImage.AutoSize = true;
            this.cbSendPlateImage.Location = new System.Drawing.Point(376, 112);
            this.cbSendPlateImage.Name = "cbSendPlateImage";
            this.cbSendPlateImage.Size = new System.Drawing.Size(110, 17);
            this.cbSendPlateImage.TabIndex = 22;
            this.cbSendPlateImage.Text = "Send Plate Image";
            this.cbSendPlateImage.UseVisualStyleBackColor = true;
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(7, 70);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(50, 13);
            this.label38.TabIndex = 21;
            this.label38.Text = "Message";
            // 
            // lblChatID
            // 
            this.lblChatID.AutoSize = true;
            this.lblChatID.Location = new System.Drawing.Point(260, 44);
            this.lblChatID.Name = "lblChatID";
            this.lblChatID.Size = new System.Drawing.Size(43, 13);
            this.lblChatID.TabIndex = 20;
            this.lblChatID.Text = "Chat ID";
            // 
            // lblGroupChannel
            // 
            this.lblGroupChannel.AutoSize = true;
            this.lblGroupChannel.Location = new System.Drawing.Point(6, 44);
            this.lblGroupChannel.Name = "lblGroupChannel";
            this.lblGroupChannel.Size = new System.Drawing.Size(36, 13);
            this.lblGroupChannel.TabIndex = 20;
            this.lblGroupChannel.Text = "Group";
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(7, 16);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(57, 13);
            this.label37.TabIndex = 20;
            this.label37.Text = "Bot Token";
            // 
            // tbChatID
            // 
            this.tbChatID.Location = new System.Drawing.Point(308, 41);
            this.tbChatID.Name = "tbChatID";
            this.tbChatID.Size = new System.Drawing.Size(111, 20);
            this.tbChatID.TabIndex = 19;
            // 
            // tbGroupName
            // 
            this.tbGroupName.Location = new System.Drawing.Point(70, 41);
            this.tbGroupName.Name = "tbGroupName";
            this.tbGroupName.Size = new System.Drawing.Size(177, 20);
            this.tbGroupName.TabIndex = 19;
            this.tbGroupName.TextChanged += new System.EventHandler(this.tbGroupName_TextChanged);
            // 
            // tbTelegramAPIKey
            // 
            this.tbTelegramAPIKey.Location = new System.Drawing.Point(70, 13);
            this.tbTelegramAPIKey.Name = "tbTelegramAPIKey";
            this.tbTelegramAPIKey.Size = new System.Drawing.Size(446, 20);
            this.tbTelegramAPIKey.TabIndex = 19;
            // 
            // cbTelegramField
            // 
            this.cbTelegramField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTelegramField.FormattingEnabled = true;
            this.cbTelegramField.Location = new System.Drawing.Point(376, 85);
            this.cbTelegramField.Name = "cbTelegramField";
            this.cbTelegramField.Size = new System.Drawing.Size(140, 21);
            this.cbTelegramField.TabIndex = 12;
            this.cbTelegramField.SelectedIndexChanged += new System.EventHandler(this.cbTelegramField_SelectedIndexChanged);
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(373, 69);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(58, 13);
            this.label35.TabIndex = 13;
            this.label35.Text = "Insert Field";
            // 
            // tbTelegramMessage
            // 
            this.tbTelegramMessage.Location = new System.Drawing.Point(70, 67);
            this.tbTelegramMessage.Multiline = true;
            this.tbTelegramMessage.Name = "tbTelegramMessage";
            this.tbTelegramMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbTelegramMessage.Size = new System.Drawing.Size(290, 130);
            this.tbTelegramMessage.TabIndex = 0;
            // 
            // tabPhpBB
            // 
            this.tabPhpBB.Controls.Add(this.cbForumNames);
            this.tabPhpBB.Controls.Add(this.cbForums);
            this.tabPhpBB.Controls.Add(this.btnUpdateForumNames);
            this.tabPhpBB.Controls.Add(this.btnTest);
            this.tabPhpBB.Controls.Add(this.label43);
            this.tabPhpBB.Controls.Add(this.cbPhpBB_Templates);
            this.tabPhpBB.Controls.Add(this.label39);
            this.tabPhpBB.Controls.Add(this.tbPhpBB_Password);
            this.tabPhpBB.Controls.Add(this.label40);
            this.tabPhpBB.Controls.Add(this.label41);
            this.tabPhpBB.Controls.Add(this.tbPhpBB_Username);
            this.tabPhpBB.Controls.Add(this.label42);
            this.tabPhpBB.Location = new System.Drawing.Point(4, 22);
            this.tabPhpBB.Name = "tabPhpBB";
            this.tabPhpBB.Padding = new System.Windows.Forms.Padding(3);
            this.tabPhpBB.Size = new System.Drawing.Size(544, 212);
            this.tabPhpBB.TabIndex = 14;
            this.tabPhpBB.Text = "phpBB";
            this.tabPhpBB.UseVisualStyleBackColor = true;
            // 
            // cbForumNames
            // 
            this.cbForumNames.FormattingEnabled = true;
            this.cbForumNames.Location = new System.Drawing.Point(84, 66);
            this.cbForumNames.Name = "cbForumNames";
            this.cbForumNames.Size = new System.Drawing.Size(282, 21);
            this.cbForumNames.TabIndex = 25;
            this.cbForumNames.SelectedIndexChanged += new System.EventHandler(this.cbForumNames_SelectedIndexChanged);
            // 
            // cbForums
            // 
            this.cbForums.FormattingEnabled = true;
            this.cbForums.Location = new System.Drawing.Point(84, 15);
            this.cbForums.Name = "cbForums";
            this.cbForums.Size = new System.Drawing.Size(233, 21);
            this.cbForums.TabIndex = 25;
            this.cbForums.SelectedIndexChanged += new System.EventHandler(this.cbForums_SelectedIndexChanged);
            // 
            // btnUpdateForumNames
            // 
            this.btnUpdateForumNames.Location = new System.Drawing.Point(372, 64);
            this.btnUpdateForumNames.Name = "btnUpdateForumNames";
            this.btnUpdateForumNames.Size = new System.Drawing.Size(75, 23);
            this.btnUpdateForumNames.TabIndex = 24;
            this.btnUpdateForumNames.Text = "Update";
            this.btnUpdateForumNames.UseVisualStyleBackColor = true;
            this.btnUpdateForumNames.Click += new System.EventHandler(this.btnUpdateForumNames_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(372, 120);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 24;
            this.btnTest.Text = "Test";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(13, 96);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(84, 13);
            this.label43.TabIndex = 23;
            this.label43.Text = "Select Template";
            // 
            // cbPhpBB_Templates
            // 
            this.cbPhpBB_Templates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPhpBB_Templates.FormattingEnabled = true;
            this.cbPhpBB_Templates.Location = new System.Drawing.Point(119, 93);
            this.cbPhpBB_Templates.Name = "cbPhpBB_Templates";
            this.cbPhpBB_Templates.Size = new System.Drawing.Size(328, 21);
            this.cbPhpBB_Templates.TabIndex = 22;
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(13, 45);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(55, 13);
            this.label39.TabIndex = 18;
            this.label39.Text = "Username";
            // 
            // tbPhpBB_Password
            // 
            this.tbPhpBB_Password.Location = new System.Drawing.Point(308, 42);
            this.tbPhpBB_Password.Name = "tbPhpBB_Password";
            this.tbPhpBB_Password.PasswordChar = '*';
            this.tbPhpBB_Password.Size = new System.Drawing.Size(139, 20);
            this.tbPhpBB_Password.TabIndex = 17;
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(13, 70);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(50, 13);
            this.label40.TabIndex = 20;
            this.label40.Text = "Forum ID";
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(13, 18);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(36, 13);
            this.label41.TabIndex = 21;
            this.label41.Text = "Forum";
            // 
            // tbPhpBB_Username
            // 
            this.tbPhpBB_Username.Location = new System.Drawing.Point(84, 42);
            this.tbPhpBB_Username.Name = "tbPhpBB_Username";
            this.tbPhpBB_Username.Size = new System.Drawing.Size(139, 20);
            this.tbPhpBB_Username.TabIndex = 16;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(233, 45);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(53, 13);
            this.label42.TabIndex = 19;
            this.label42.Text = "Password";
            // 
            // tabMilestone
            // 
            this.tabMilestone.Location = new System.Drawing.Point(4, 22);
            this.tabMilestone.Name = "tabMilestone";
            this.tabMilestone.Size = new System.Drawing.Size(544, 212);
            this.tabMilestone.TabIndex = 15;
            this.tabMilestone.Text = "Milestone";
            this.tabMilestone.UseVisualStyleBackColor = true;
            // 
            // tabClickatellSMSNotification
            // 
            this.tabClickatellSMSNotification.Controls.Add(this.gbClickatellSMS);
            this.tabClickatellSMSNotification.Location = new System.Drawing.Point(4, 22);
            this.tabClickatellSMSNotification.Name = "tabClickatellSMSNotification";
            this.tabClickatellSMSNotification.Size = new System.Drawing.Size(544, 212);
            this.tabClickatellSMSNotification.TabIndex = 7;
            this.tabClickatellSMSNotification.Text = "Clickatell";
            this.tabClickatellSMSNotification.UseVisualStyleBackColor = true;
            // 
            // gbClickatellSMS
            // 
            this.gbClickatellSMS.Controls.Add(this.rbClickatellSMSPrimaryAddress);
            this.gbClickatellSMS.Controls.Add(this.rbClickatellSMSSecondaryAddress);
            this.gbClickatellSMS.Controls.Add(this.btnClickatellSMSContactSelect);
            this.gbClickatellSMS.Controls.Add(this.tbClickatellSMSContactList);
            this.gbClickatellSMS.Controls.Add(this.rbClickatellSMSContactList);
            this.gbClickatellSMS.Controls.Add(this.tbClickatellSMSCellNumbers);
            this.gbClickatellSMS.Controls.Add(this.rbClickatellSMSCellNumbers);
            this.gbClickatellSMS.Controls.Add(this.cbClickatellSMSFields);
            this.gbClickatellSMS.Controls.Add(this.label14);
            this.gbClickatellSMS.Controls.Add(this.tbClickatellSMSMessage);
            this.gbClickatellSMS.Controls.Add(this.label19);
            this.gbClickatellSMS.Location = new System.Drawing.Point(6, 7);
            this.gbClickatellSMS.Name = "gbClickatellSMS";
            this.gbClickatellSMS.Size = new System.Drawing.Size(527, 194);
            this.gbClickatellSMS.TabIndex = 1;
            this.gbClickatellSMS.TabStop = false;
            this.gbClickatellSMS.Text = "Clickatell SMS Message";
            // 
            // rbClickatellSMSPrimaryAddress
            // 
            this.rbClickatellSMSPrimaryAddress.AutoSize = true;
            this.rbClickatellSMSPrimaryAddress.Location = new System.Drawing.Point(13, 92);
            this.rbClickatellSMSPrimaryAddress.Name = "rbClickatellSMSPrimaryAddress";
            this.rbClickatellSMSPrimaryAddress.Size = new System.Drawing.Size(233, 17);
            this.rbClickatellSMSPrimaryAddress.TabIndex = 18;
            this.rbClickatellSMSPrimaryAddress.TabStop = true;
            this.rbClickatellSMSPrimaryAddress.Text = "Primary Contact Details in Vehicle of Interest";
            this.rbClickatellSMSPrimaryAddress.UseVisualStyleBackColor = true;
            this.rbClickatellSMSPrimaryAddress.CheckedChanged += new System.EventHandler(this.rbClickatellSMSContactList_CheckedChanged);
            // 
            // rbClickatellSMSSecondaryAddress
            // 
            this.rbClickatellSMSSecondaryAddress.AutoSize = true;
            this.rbClickatellSMSSecondaryAddress.Location = new System.Drawing.Point(13, 115);
            this.rbClickatellSMSSecondaryAddress.Name = "rbClickatellSMSSecondaryAddress";
            this.rbClickatellSMSSecondaryAddress.Size = new System.Drawing.Size(250, 17);
            this.rbClickatellSMSSecondaryAddress.TabIndex = 17;
            this.rbClickatellSMSSecondaryAddress.TabStop = true;
            this.rbClickatellSMSSecondaryAddress.Text = "Secondary Contact Details in Vehicle of Interest";
            this.rbClickatellSMSSecondaryAddress.UseVisualStyleBackColor = true;
            this.rbClickatellSMSSecondaryAddress.CheckedChanged += new System.EventHandler(this.rbClickatellSMSContactList_CheckedChanged);
            // 
            // btnClickatellSMSContactSelect
            // 
            this.btnClickatellSMSContactSelect.Enabled = false;
            this.btnClickatellSMSContactSelect.Location = new System.Drawing.Point(449, 160);
            this.btnClickatellSMSContactSelect.Name = "btnClickatellSMSContactSelect";
            this.btnClickatellSMSContactSelect.Size = new System.Drawing.Size(28, 23);
            this.btnClickatellSMSContactSelect.TabIndex = 16;
            this.btnClickatellSMSContactSelect.Text = "...";
            this.btnClickatellSMSContactSelect.UseVisualStyleBackColor = true;
            this.btnClickatellSMSContactSelect.Click += new System.EventHandler(this.btnClickatellSMSContactSelect_Click);
            // 
            // tbClickatellSMSContactList
            // 
            this.tbClickatellSMSContactList.Enabled = false;
            this.tbClickatellSMSContactList.Location = new System.Drawing.Point(166, 162);
            this.tbClickatellSMSContactList.Name = "tbClickatellSMSContactList";
            this.tbClickatellSMSContactList.ReadOnly = true;
            this.tbClickatellSMSContactList.Size = new System.Drawing.Size(273, 20);
            this.tbClickatellSMSContactList.TabIndex = 14;
            // 
            // rbClickatellSMSContactList
            // 
            this.rbClickatellSMSContactList.AutoSize = true;
            this.rbClickatellSMSContactList.Location = new System.Drawing.Point(13, 163);
            this.rbClickatellSMSContactList.Name = "rbClickatellSMSContactList";
            this.rbClickatellSMSContactList.Size = new System.Drawing.Size(81, 17);
            this.rbClickatellSMSContactList.TabIndex = 12;
            this.rbClickatellSMSContactList.TabStop = true;
            this.rbClickatellSMSContactList.Text = "Contact List";
            this.rbClickatellSMSContactList.UseVisualStyleBackColor = true;
            this.rbClickatellSMSContactList.CheckedChanged += new System.EventHandler(this.rbClickatellSMSContactList_CheckedChanged);
            // 
            // tbClickatellSMSCellNumbers
            // 
            this.tbClickatellSMSCellNumbers.Enabled = false;
            this.tbClickatellSMSCellNumbers.Location = new System.Drawing.Point(166, 138);
            this.tbClickatellSMSCellNumbers.Name = "tbClickatellSMSCellNumbers";
            this.tbClickatellSMSCellNumbers.Size = new System.Drawing.Size(273, 20);
            this.tbClickatellSMSCellNumbers.TabIndex = 15;
            // 
            // rbClickatellSMSCellNumbers
            // 
            this.rbClickatellSMSCellNumbers.AutoSize = true;
            this.rbClickatellSMSCellNumbers.Location = new System.Drawing.Point(13, 139);
            this.rbClickatellSMSCellNumbers.Name = "rbClickatellSMSCellNumbers";
            this.rbClickatellSMSCellNumbers.Size = new System.Drawing.Size(120, 17);
            this.rbClickatellSMSCellNumbers.TabIndex = 13;
            this.rbClickatellSMSCellNumbers.TabStop = true;
            this.rbClickatellSMSCellNumbers.Text = "Custom Address List";
            this.rbClickatellSMSCellNumbers.UseVisualStyleBackColor = true;
            this.rbClickatellSMSCellNumbers.CheckedChanged += new System.EventHandler(this.rbClickatellSMSContactList_CheckedChanged);
            // 
            // cbClickatellSMSFields
            // 
            this.cbClickatellSMSFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbClickatellSMSFields.FormattingEnabled = true;
            this.cbClickatellSMSFields.Location = new System.Drawing.Point(334, 45);
            this.cbClickatellSMSFields.Name = "cbClickatellSMSFields";
            this.cbClickatellSMSFields.Size = new System.Drawing.Size(187, 21);
            this.cbClickatellSMSFields.TabIndex = 4;
            this.cbClickatellSMSFields.SelectedIndexChanged += new System.EventHandler(this.cbClickatellSMSFields_SelectedIndexChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(249, 48);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(58, 13);
            this.label14.TabIndex = 11;
            this.label14.Text = "Insert Field";
            // 
            // tbClickatellSMSMessage
            // 
            this.tbClickatellSMSMessage.Location = new System.Drawing.Point(81, 19);
            this.tbClickatellSMSMessage.Name = "tbClickatellSMSMessage";
            this.tbClickatellSMSMessage.Size = new System.Drawing.Size(440, 20);
            this.tbClickatellSMSMessage.TabIndex = 3;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(8, 22);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(50, 13);
            this.label19.TabIndex = 11;
            this.label19.Text = "Message";
            // 
            // tabBulkSMSNotifications
            // 
            this.tabBulkSMSNotifications.Controls.Add(this.groupBox8);
            this.tabBulkSMSNotifications.Location = new System.Drawing.Point(4, 22);
            this.tabBulkSMSNotifications.Name = "tabBulkSMSNotifications";
            this.tabBulkSMSNotifications.Size = new System.Drawing.Size(544, 212);
            this.tabBulkSMSNotifications.TabIndex = 6;
            this.tabBulkSMSNotifications.Text = "BulkSMS";
            this.tabBulkSMSNotifications.UseVisualStyleBackColor = true;
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.rbBulkSMSPrimaryAddress);
            this.groupBox8.Controls.Add(this.rbBulkSMSSecondaryAddress);
            this.groupBox8.Controls.Add(this.btnBulkSMSContactSelect);
            this.groupBox8.Controls.Add(this.tbBulkSMSContactList);
            this.groupBox8.Controls.Add(this.rbBulkSMSContactList);
            this.groupBox8.Controls.Add(this.tbBulkSMSCellNumbers);
            this.groupBox8.Controls.Add(this.rbBulkSMSCellNumbers);
            this.groupBox8.Controls.Add(this.cbBulkSMSFields);
            this.groupBox8.Controls.Add(this.label22);
            this.groupBox8.Controls.Add(this.tbBulkSMSMessage);
            this.groupBox8.Controls.Add(this.label20);
            this.groupBox8.Location = new System.Drawing.Point(6, 7);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(527, 194);
            this.groupBox8.TabIndex = 0;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Bulk SMS Message";
            // 
            // rbBulkSMSPrimaryAddress
            // 
            this.rbBulkSMSPrimaryAddress.AutoSize = true;
            this.rbBulkSMSPrimaryAddress.Location = new System.Drawing.Point(13, 92);
            this.rbBulkSMSPrimaryAddress.Name = "rbBulkSMSPrimaryAddress";
            this.rbBulkSMSPrimaryAddress.Size = new System.Drawing.Size(233, 17);
            this.rbBulkSMSPrimaryAddress.TabIndex = 18;
            this.rbBulkSMSPrimaryAddress.TabStop = true;
            this.rbBulkSMSPrimaryAddress.Text = "Primary Contact Details in Vehicle of Interest";
            this.rbBulkSMSPrimaryAddress.UseVisualStyleBackColor = true;
            this.rbBulkSMSPrimaryAddress.CheckedChanged += new System.EventHandler(this.rbBulkSMSContactList_CheckedChanged);
            // 
            // rbBulkSMSSecondaryAddress
            // 
            this.rbBulkSMSSecondaryAddress.AutoSize = true;
            this.rbBulkSMSSecondaryAddress.Location = new System.Drawing.Point(13, 115);
            this.rbBulkSMSSecondaryAddress.Name = "rbBulkSMSSecondaryAddress";
            this.rbBulkSMSSecondaryAddress.Size = new System.Drawing.Size(250, 17);
            this.rbBulkSMSSecondaryAddress.TabIndex = 17;
            this.rbBulkSMSSecondaryAddress.TabStop = true;
            this.rbBulkSMSSecondaryAddress.Text = "Secondary Contact Details in Vehicle of Interest";
            this.rbBulkSMSSecondaryAddress.UseVisualStyleBackColor = true;
            this.rbBulkSMSSecondaryAddress.CheckedChanged += new System.EventHandler(this.rbBulkSMSContactList_CheckedChanged);
            // 
            // btnBulkSMSContactSelect
            // 
            this.btnBulkSMSContactSelect.Enabled = false;
            this.btnBulkSMSContactSelect.Location = new System.Drawing.Point(449, 160);
            this.btnBulkSMSContactSelect.Name = "btnBulkSMSContactSelect";
            this.btnBulkSMSContactSelect.Size = new System.Drawing.Size(28, 23);
            this.btnBulkSMSContactSelect.TabIndex = 16;
            this.btnBulkSMSContactSelect.Text = "...";
            this.btnBulkSMSContactSelect.UseVisualStyleBackColor = true;
            this.btnBulkSMSContactSelect.Click += new System.EventHandler(this.btnBulkSMSContactSelect_Click);
            // 
            // tbBulkSMSContactList
            // 
            this.tbBulkSMSContactList.Enabled = false;
            this.tbBulkSMSContactList.Location = new System.Drawing.Point(166, 162);
            this.tbBulkSMSContactList.Name = "tbBulkSMSContactList";
            this.tbBulkSMSContactList.ReadOnly = true;
            this.tbBulkSMSContactList.Size = new System.Drawing.Size(273, 20);
            this.tbBulkSMSContactList.TabIndex = 14;
            // 
            // rbBulkSMSContactList
            // 
            this.rbBulkSMSContactList.AutoSize = true;
            this.rbBulkSMSContactList.Location = new System.Drawing.Point(13, 163);
            this.rbBulkSMSContactList.Name = "rbBulkSMSContactList";
            this.rbBulkSMSContactList.Size = new System.Drawing.Size(81, 17);
            this.rbBulkSMSContactList.TabIndex = 12;
            this.rbBulkSMSContactList.TabStop = true;
            this.rbBulkSMSContactList.Text = "Contact List";
            this.rbBulkSMSContactList.UseVisualStyleBackColor = true;
            this.rbBulkSMSContactList.CheckedChanged += new System.EventHandler(this.rbBulkSMSContactList_CheckedChanged);
            // 
            // tbBulkSMSCellNumbers
            // 
            this.tbBulkSMSCellNumbers.Enabled = false;
            this.tbBulkSMSCellNumbers.Location = new System.Drawing.Point(166, 138);
            this.tbBulkSMSCellNumbers.Name = "tbBulkSMSCellNumbers";
            this.tbBulkSMSCellNumbers.Size = new System.Drawing.Size(273, 20);
            this.tbBulkSMSCellNumbers.TabIndex = 15;
            // 
            // rbBulkSMSCellNumbers
            // 
            this.rbBulkSMSCellNumbers.AutoSize = true;
            this.rbBulkSMSCellNumbers.Location = new System.Drawing.Point(13, 139);
            this.rbBulkSMSCellNumbers.Name = "rbBulkSMSCellNumbers";
            this.rbBulkSMSCellNumbers.Size = new System.Drawing.Size(120, 17);
            this.rbBulkSMSCellNumbers.TabIndex = 13;
            this.rbBulkSMSCellNumbers.TabStop = true;
            this.rbBulkSMSCellNumbers.Text = "Custom Address List";
            this.rbBulkSMSCellNumbers.UseVisualStyleBackColor = true;
            this.rbBulkSMSCellNumbers.CheckedChanged += new System.EventHandler(this.rbBulkSMSContactList_CheckedChanged);
            // 
            // cbBulkSMSFields
            // 
            this.cbBulkSMSFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBulkSMSFields.FormattingEnabled = true;
            this.cbBulkSMSFields.Location = new System.Drawing.Point(334, 45);
            this.cbBulkSMSFields.Name = "cbBulkSMSFields";
            this.cbBulkSMSFields.Size = new System.Drawing.Size(187, 21);
            this.cbBulkSMSFields.TabIndex = 4;
            this.cbBulkSMSFields.SelectedIndexChanged += new System.EventHandler(this.cbBulkSMSFields_SelectedIndexChanged);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(249, 48);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(58, 13);
            this.label22.TabIndex = 11;
            this.label22.Text = "Insert Field";
            // 
            // tbBulkSMSMessage
            // 
            this.tbBulkSMSMessage.Location = new System.Drawing.Point(81, 19);
            this.tbBulkSMSMessage.Name = "tbBulkSMSMessage";
            this.tbBulkSMSMessage.Size = new System.Drawing.Size(440, 20);
            this.tbBulkSMSMessage.TabIndex = 3;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(8, 22);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(50, 13);
            this.label20.TabIndex = 11;
            this.label20.Text = "Message";
            // 
            // tabXMPPNotification
            // 
            this.tabXMPPNotification.Controls.Add(this.groupBox7);
            this.tabXMPPNotification.Location = new System.Drawing.Point(4, 22);
            this.tabXMPPNotification.Name = "tabXMPPNotification";
            this.tabXMPPNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabXMPPNotification.Size = new System.Drawing.Size(544, 212);
            this.tabXMPPNotification.TabIndex = 5;
            this.tabXMPPNotification.Text = "XMPP";
            this.tabXMPPNotification.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.label17);
            this.groupBox7.Location = new System.Drawing.Point(6, 6);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(527, 194);
            this.groupBox7.TabIndex = 3;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "XMPP Notification Parameters";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(108, 75);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(323, 31);
            this.label17.TabIndex = 2;
            this.label17.Text = "XMPP Not Implemented";
            // 
            // tabNuuoNotification
            // 
            this.tabNuuoNotification.Controls.Add(this.groupBox6);
            this.tabNuuoNotification.Location = new System.Drawing.Point(4, 22);
            this.tabNuuoNotification.Name = "tabNuuoNotification";
            this.tabNuuoNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabNuuoNotification.Size = new System.Drawing.Size(544, 212);
            this.tabNuuoNotification.TabIndex = 4;
            this.tabNuuoNotification.Text = "Nuuo";
            this.tabNuuoNotification.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label4);
            this.groupBox6.Controls.Add(this.tbNuuoPort);
            this.groupBox6.Location = new System.Drawing.Point(6, 6);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(527, 192);
            this.groupBox6.TabIndex = 2;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Nuuo Notification Parameters";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(19, 41);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(120, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Listening Port for Server";
            // 
            // tbNuuoPort
            // 
            this.tbNuuoPort.Location = new System.Drawing.Point(171, 38);
            this.tbNuuoPort.Name = "tbNuuoPort";
            this.tbNuuoPort.Size = new System.Drawing.Size(57, 20);
            this.tbNuuoPort.TabIndex = 2;
            // 
            // tabJustParkNotification
            // 
            this.tabJustParkNotification.Controls.Add(this.groupBox9);
            this.tabJustParkNotification.Location = new System.Drawing.Point(4, 22);
            this.tabJustParkNotification.Name = "tabJustParkNotification";
            this.tabJustParkNotification.Size = new System.Drawing.Size(544, 212);
            this.tabJustParkNotification.TabIndex = 8;
            this.tabJustParkNotification.Text = "JustPark";
            this.tabJustParkNotification.UseVisualStyleBackColor = true;
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.cbJustParkFields);
            this.groupBox9.Controls.Add(this.btnJP_Delete);
            this.groupBox9.Controls.Add(this.btnJP_Down);
            this.groupBox9.Controls.Add(this.btnJP_Add);
            this.groupBox9.Controls.Add(this.btnJP_Up);
            this.groupBox9.Controls.Add(this.lvJPCameraTriggers);
            this.groupBox9.Controls.Add(this.tbJPPort);
            this.groupBox9.Controls.Add(this.label23);
            this.groupBox9.Controls.Add(this.tbJPServer);
            this.groupBox9.Controls.Add(this.label24);
            this.groupBox9.Controls.Add(this.tbJPPassword);
            this.groupBox9.Controls.Add(this.tbJPPath);
            this.groupBox9.Controls.Add(this.label25);
            this.groupBox9.Controls.Add(this.label26);
            this.groupBox9.Controls.Add(this.tbJPUsername);
            this.groupBox9.Controls.Add(this.label27);
            this.groupBox9.Location = new System.Drawing.Point(9, 8);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(527, 197);
            this.groupBox9.TabIndex = 0;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Server Parameters";
            // 
            // cbJustParkFields
            // 
            this.cbJustParkFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbJustParkFields.FormattingEnabled = true;
            this.cbJustParkFields.Location = new System.Drawing.Point(387, 45);
            this.cbJustParkFields.Name = "cbJustParkFields";
            this.cbJustParkFields.Size = new System.Drawing.Size(134, 21);
            this.cbJustParkFields.TabIndex = 15;
            this.cbJustParkFields.SelectedIndexChanged += new System.EventHandler(this.cbJustParkFields_SelectedIndexChanged);
            // 
            // btnJP_Delete
            // 
            this.btnJP_Delete.Enabled = false;
            this.btnJP_Delete.Location = new System.Drawing.Point(476, 168);
            this.btnJP_Delete.Name = "btnJP_Delete";
            this.btnJP_Delete.Size = new System.Drawing.Size(45, 23);
            this.btnJP_Delete.TabIndex = 9;
            this.btnJP_Delete.Text = "Del";
            this.btnJP_Delete.UseVisualStyleBackColor = true;
            this.btnJP_Delete.Click += new System.EventHandler(this.btnJP_Delete_Click);
            // 
            // btnJP_Down
            // 
            this.btnJP_Down.Enabled = false;
            this.btnJP_Down.Location = new System.Drawing.Point(476, 139);
            this.btnJP_Down.Name = "btnJP_Down";
            this.btnJP_Down.Size = new System.Drawing.Size(45, 23);
            this.btnJP_Down.TabIndex = 8;
            this.btnJP_Down.Text = "Down";
            this.btnJP_Down.UseVisualStyleBackColor = true;
            this.btnJP_Down.Click += new System.EventHandler(this.btnJP_Down_Click);
            // 
            // btnJP_Add
            // 
            this.btnJP_Add.Location = new System.Drawing.Point(476, 84);
            this.btnJP_Add.Name = "btnJP_Add";
            this.btnJP_Add.Size = new System.Drawing.Size(45, 23);
            this.btnJP_Add.TabIndex = 6;
            this.btnJP_Add.Text = "Add";
            this.btnJP_Add.UseVisualStyleBackColor = true;
            this.btnJP_Add.Click += new System.EventHandler(this.btnJP_Add_Click);
            // 
            // btnJP_Up
            // 
            this.btnJP_Up.Enabled = false;
            this.btnJP_Up.Location = new System.Drawing.Point(476, 111);
            this.btnJP_Up.Name = "btnJP_Up";
            this.btnJP_Up.Size = new System.Drawing.Size(45, 23);
            this.btnJP_Up.TabIndex = 7;
            this.btnJP_Up.Text = "Up";
            this.btnJP_Up.UseVisualStyleBackColor = true;
            this.btnJP_Up.Click += new System.EventHandler(this.btnJP_Up_Click);
            // 
            // lvJPCameraTriggers
            // 
            this.lvJPCameraTriggers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnDelay,
            this.columnURL});
            this.lvJPCameraTriggers.FullRowSelect = true;
            this.lvJPCameraTriggers.GridLines = true;
            this.lvJPCameraTriggers.Location = new System.Drawing.Point(6, 100);
            this.lvJPCameraTriggers.MultiSelect = false;
            this.lvJPCameraTriggers.Name = "lvJPCameraTriggers";
            this.lvJPCameraTriggers.Size = new System.Drawing.Size(464, 91);
            this.lvJPCameraTriggers.TabIndex = 5;
            this.lvJPCameraTriggers.UseCompatibleStateImageBehavior = false;
            this.lvJPCameraTriggers.View = System.Windows.Forms.View.Details;
            this.lvJPCameraTriggers.SelectedIndexChanged += new System.EventHandler(this.lvJPCameraTriggers_SelectedIndexChanged);
            this.lvJPCameraTriggers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvJPCameraTriggers_MouseDoubleClick);
            // 
            // columnDelay
            // 
            this.columnDelay.Text = "Delay";
            // 
            // columnURL
            // 
            this.columnURL.Text = "Trigger URL";
            this.columnURL.Width = 400;
            // 
            // tbJPPort
            // 
            this.tbJPPort.Location = new System.Drawing.Point(253, 19);
            this.tbJPPort.Name = "tbJPPort";
            this.tbJPPort.Size = new System.Drawing.Size(49, 20);
            this.tbJPPort.TabIndex = 1;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(8, 74);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(55, 13);
            this.label23.TabIndex = 7;
            this.label23.Text = "Username";
            // 
            // tbJPServer
            // 
            this.tbJPServer.Location = new System.Drawing.Point(52, 19);
            this.tbJPServer.Name = "tbJPServer";
            this.tbJPServer.Size = new System.Drawing.Size(151, 20);
            this.tbJPServer.TabIndex = 0;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(221, 22);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(26, 13);
            this.label24.TabIndex = 14;
            this.label24.Text = "Port";
            // 
            // tbJPPassword
            // 
            this.tbJPPassword.Location = new System.Drawing.Point(305, 71);
            this.tbJPPassword.Name = "tbJPPassword";
            this.tbJPPassword.PasswordChar = '*';
            this.tbJPPassword.Size = new System.Drawing.Size(139, 20);
            this.tbJPPassword.TabIndex = 4;
            // 
            // tbJPPath
            // 
            this.tbJPPath.Location = new System.Drawing.Point(52, 45);
            this.tbJPPath.Name = "tbJPPath";
            this.tbJPPath.Size = new System.Drawing.Size(329, 20);
            this.tbJPPath.TabIndex = 2;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(8, 48);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(29, 13);
            this.label25.TabIndex = 12;
            this.label25.Text = "Path";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(8, 22);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(38, 13);
            this.label26.TabIndex = 13;
            this.label26.Text = "Server";
            // 
            // tbJPUsername
            // 
            this.tbJPUsername.Location = new System.Drawing.Point(69, 71);
            this.tbJPUsername.Name = "tbJPUsername";
            this.tbJPUsername.Size = new System.Drawing.Size(139, 20);
            this.tbJPUsername.TabIndex = 3;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(228, 74);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(53, 13);
            this.label27.TabIndex = 8;
            this.label27.Text = "Password";
            // 
            // tabBVMS
            // 
            this.tabBVMS.Controls.Add(this.cbBVMSTextFields);
            this.tabBVMS.Controls.Add(this.label31);
            this.tabBVMS.Controls.Add(this.cbBVMSPortFields);
            this.tabBVMS.Controls.Add(this.label30);
            this.tabBVMS.Controls.Add(this.tbBVMSPort);
            this.tabBVMS.Controls.Add(this.tbBVMSText);
            this.tabBVMS.Controls.Add(this.label28);
            this.tabBVMS.Controls.Add(this.label29);
            this.tabBVMS.Location = new System.Drawing.Point(4, 22);
            this.tabBVMS.Name = "tabBVMS";
            this.tabBVMS.Size = new System.Drawing.Size(544, 212);
            this.tabBVMS.TabIndex = 11;
            this.tabBVMS.Text = "BVMS";
            this.tabBVMS.UseVisualStyleBackColor = true;
            // 
            // cbBVMSTextFields
            // 
            this.cbBVMSTextFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBVMSTextFields.FormattingEnabled = true;
            this.cbBVMSTextFields.Location = new System.Drawing.Point(393, 103);
            this.cbBVMSTextFields.Name = "cbBVMSTextFields";
            this.cbBVMSTextFields.Size = new System.Drawing.Size(112, 21);
            this.cbBVMSTextFields.TabIndex = 19;
            this.cbBVMSTextFields.SelectedIndexChanged += new System.EventHandler(this.cbBVMSTextFields_SelectedIndexChanged);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(311, 105);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(58, 13);
            this.label31.TabIndex = 20;
            this.label31.Text = "Insert Field";
            // 
            // cbBVMSPortFields
            // 
            this.cbBVMSPortFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBVMSPortFields.FormattingEnabled = true;
            this.cbBVMSPortFields.Location = new System.Drawing.Point(393, 18);
            this.cbBVMSPortFields.Name = "cbBVMSPortFields";
            this.cbBVMSPortFields.Size = new System.Drawing.Size(112, 21);
            this.cbBVMSPortFields.TabIndex = 19;
            this.cbBVMSPortFields.SelectedIndexChanged += new System.EventHandler(this.cbBVMSPortFields_SelectedIndexChanged);
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(311, 20);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(58, 13);
            this.label30.TabIndex = 20;
            this.label30.Text = "Insert Field";
            // 
            // tbBVMSPort
            // 
            this.tbBVMSPort.Location = new System.Drawing.Point(57, 19);
            this.tbBVMSPort.Name = "tbBVMSPort";
            this.tbBVMSPort.Size = new System.Drawing.Size(151, 20);
            this.tbBVMSPort.TabIndex = 16;
            // 
            // tbBVMSText
            // 
            this.tbBVMSText.Location = new System.Drawing.Point(57, 45);
            this.tbBVMSText.Multiline = true;
            this.tbBVMSText.Name = "tbBVMSText";
            this.tbBVMSText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbBVMSText.Size = new System.Drawing.Size(243, 132);
            this.tbBVMSText.TabIndex = 15;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(15, 22);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(26, 13);
            this.label28.TabIndex = 18;
            this.label28.Text = "Port";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(13, 48);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(28, 13);
            this.label29.TabIndex = 17;
            this.label29.Text = "Text";
            // 
            // tabUnicodeHTTP
            // 
            this.tabUnicodeHTTP.Controls.Add(this.groupBox12);
            this.tabUnicodeHTTP.Location = new System.Drawing.Point(4, 22);
            this.tabUnicodeHTTP.Name = "tabUnicodeHTTP";
            this.tabUnicodeHTTP.Padding = new System.Windows.Forms.Padding(3);
            this.tabUnicodeHTTP.Size = new System.Drawing.Size(544, 212);
            this.tabUnicodeHTTP.TabIndex = 16;
            this.tabUnicodeHTTP.Text = "Unicode HTTP";
            this.tabUnicodeHTTP.UseVisualStyleBackColor = true;
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.label44);
            this.groupBox12.Controls.Add(this.tbUnicodeHTTPAPI);
            this.groupBox12.Controls.Add(this.groupBox13);
            this.groupBox12.Controls.Add(this.tbUnicodeHTTPPort);
            this.groupBox12.Controls.Add(this.tbUnicodeHTTPServer);
            this.groupBox12.Controls.Add(this.label45);
            this.groupBox12.Controls.Add(this.tbUnicodeHTTPPath);
            this.groupBox12.Controls.Add(this.label46);
            this.groupBox12.Controls.Add(this.label47);
            this.groupBox12.Location = new System.Drawing.Point(9, 8);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new System.Drawing.Size(527, 197);
            this.groupBox12.TabIndex = 14;
            this.groupBox12.TabStop = false;
            this.groupBox12.Text = "HTTP Notification Parameters";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(17, 74);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(45, 13);
            this.label44.TabIndex = 21;
            this.label44.Text = "API Key";
            // 
            // tbUnicodeHTTPAPI
            // 
            this.tbUnicodeHTTPAPI.Location = new System.Drawing.Point(94, 71);
            this.tbUnicodeHTTPAPI.Name = "tbUnicodeHTTPAPI";
            this.tbUnicodeHTTPAPI.Size = new System.Drawing.Size(178, 20);
            this.tbUnicodeHTTPAPI.TabIndex = 20;
            // 
            // groupBox13
            // 
            this.groupBox13.Controls.Add(this.tbUnicodeHTTPNotifications);
            this.groupBox13.Controls.Add(this.btnUnicodeHTTPNotifications);
            this.groupBox13.Location = new System.Drawing.Point(9, 107);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.Size = new System.Drawing.Size(512, 63);
            this.groupBox13.TabIndex = 19;
            this.groupBox13.TabStop = false;
            this.groupBox13.Text = "Notifications for positives";
            // 
            // tbUnicodeHTTPNotifications
            // 
            this.tbUnicodeHTTPNotifications.Location = new System.Drawing.Point(13, 20);
            this.tbUnicodeHTTPNotifications.Multiline = true;
            this.tbUnicodeHTTPNotifications.Name = "tbUnicodeHTTPNotifications";
            this.tbUnicodeHTTPNotifications.ReadOnly = true;
            this.tbUnicodeHTTPNotifications.Size = new System.Drawing.Size(426, 20);
            this.tbUnicodeHTTPNotifications.TabIndex = 14;
            // 
            // btnUnicodeHTTPNotifications
            // 
            this.btnUnicodeHTTPNotifications.Location = new System.Drawing.Point(460, 17);
            this.btnUnicodeHTTPNotifications.Name = "btnUnicodeHTTPNotifications";
            this.btnUnicodeHTTPNotifications.Size = new System.Drawing.Size(31, 23);
            this.btnUnicodeHTTPNotifications.TabIndex = 13;
            this.btnUnicodeHTTPNotifications.Text = "...";
            this.btnUnicodeHTTPNotifications.UseVisualStyleBackColor = true;
            this.btnUnicodeHTTPNotifications.Click += new System.EventHandler(this.btnUnicodeHTTPNotifications_Click);
            // 
            // tbUnicodeHTTPPort
            // 
            this.tbUnicodeHTTPPort.Location = new System.Drawing.Point(434, 19);
            this.tbUnicodeHTTPPort.Name = "tbUnicodeHTTPPort";
            this.tbUnicodeHTTPPort.Size = new System.Drawing.Size(49, 20);
            this.tbUnicodeHTTPPort.TabIndex = 10;
            // 
            // tbUnicodeHTTPServer
            // 
            this.tbUnicodeHTTPServer.Location = new System.Drawing.Point(94, 19);
            this.tbUnicodeHTTPServer.Name = "tbUnicodeHTTPServer";
            this.tbUnicodeHTTPServer.Size = new System.Drawing.Size(236, 20);
            this.tbUnicodeHTTPServer.TabIndex = 9;
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(357, 22);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(26, 13);
            this.label45.TabIndex = 14;
            this.label45.Text = "Port";
            // 
            // tbUnicodeHTTPPath
            // 
            this.tbUnicodeHTTPPath.Location = new System.Drawing.Point(94, 45);
            this.tbUnicodeHTTPPath.Name = "tbUnicodeHTTPPath";
            this.tbUnicodeHTTPPath.Size = new System.Drawing.Size(236, 20);
            this.tbUnicodeHTTPPath.TabIndex = 11;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(17, 48);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(29, 13);
            this.label46.TabIndex = 12;
            this.label46.Text = "Path";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(17, 22);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(38, 13);
            this.label47.TabIndex = 13;
            this.label47.Text = "Server";
            // 
            // tabGateKeeper
            // 
            this.tabGateKeeper.Controls.Add(this.btnGKSendTestMessage);
            this.tabGateKeeper.Controls.Add(this.cbGKSendFullImage);
            this.tabGateKeeper.Controls.Add(this.cbGKSendPlateImage);
            this.tabGateKeeper.Controls.Add(this.label54);
            this.tabGateKeeper.Controls.Add(this.cbGKField);
            this.tabGateKeeper.Controls.Add(this.label55);
            this.tabGateKeeper.Controls.Add(this.tbGKMessage);
            this.tabGateKeeper.Controls.Add(this.label50);
            this.tabGateKeeper.Controls.Add(this.tbGKSourceID);
            this.tabGateKeeper.Controls.Add(this.tbGKPort);
            this.tabGateKeeper.Controls.Add(this.tbGKServer);
            this.tabGateKeeper.Controls.Add(this.label51);
            this.tabGateKeeper.Controls.Add(this.tbGKPath);
            this.tabGateKeeper.Controls.Add(this.label52);
            this.tabGateKeeper.Controls.Add(this.label53);
            this.tabGateKeeper.Location = new System.Drawing.Point(4, 22);
            this.tabGateKeeper.Name = "tabGateKeeper";
            this.tabGateKeeper.Size = new System.Drawing.Size(544, 212);
            this.tabGateKeeper.TabIndex = 17;
            this.tabGateKeeper.Text = "GateKeeper";
            this.tabGateKeeper.UseVisualStyleBackColor = true;
            // 
            // btnGKSendTestMessage
            // 
            this.btnGKSendTestMessage.Location = new System.Drawing.Point(370, 178);
            this.btnGKSendTestMessage.Name = "btnGKSendTestMessage";
            this.btnGKSendTestMessage.Size = new System.Drawing.Size(140, 23);
            this.btnGKSendTestMessage.TabIndex = 8;
            this.btnGKSendTestMessage.Text = "Send Test Message";
            this.btnGKSendTestMessage.UseVisualStyleBackColor = true;
            this.btnGKSendTestMessage.Click += new System.EventHandler(this.btnGKSendTestMessage_Click);
            // 
            // cbGKSendFullImage
            // 
            this.cbGKSendFullImage.AutoSize = true;
            this.cbGKSendFullImage.Location = new System.Drawing.Point(370, 137);
            this.cbGKSendFullImage.Name = "cbGKSendFullImage";
            this.cbGKSendFullImage.Size = new System.Drawing.Size(125, 17);
            this.cbGKSendFullImage.TabIndex = 7;
            this.cbGKSendFullImage.Text = "Send Full Size Image";
            this.cbGKSendFullImage.UseVisualStyleBackColor = true;
            // 
            // cbGKSendPlateImage
            // 
            this.cbGKSendPlateImage.AutoSize = true;
            this.cbGKSendPlateImage.Location = new System.Drawing.Point(370, 116);
            this.cbGKSendPlateImage.Name = "cbGKSendPlateImage";
            this.cbGKSendPlateImage.Size = new System.Drawing.Size(110, 17);
            this.cbGKSendPlateImage.TabIndex = 6;
            this.cbGKSendPlateImage.Text = "Send Plate Image";
            this.cbGKSendPlateImage.UseVisualStyleBackColor = true;
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(1, 74);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(50, 13);
            this.label54.TabIndex = 33;
            this.label54.Text = "Message";
            // 
            // cbGKField
            // 
            this.cbGKField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGKField.FormattingEnabled = true;
            this.cbGKField.Location = new System.Drawing.Point(370, 89);
            this.cbGKField.Name = "cbGKField";
            this.cbGKField.Size = new System.Drawing.Size(140, 21);
            this.cbGKField.TabIndex = 5;
            this.cbGKField.SelectedIndexChanged += new System.EventHandler(this.cbGKField_SelectedIndexChanged);
            // 
            // label55
            // 
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(367, 73);
            this.label55.Name = "label55";
            this.label55.Size = new System.Drawing.Size(58, 13);
            this.label55.TabIndex = 32;
            this.label55.Text = "Insert Field";
            // 
            // tbGKMessage
            // 
            this.tbGKMessage.Location = new System.Drawing.Point(64, 71);
            this.tbGKMessage.Multiline = true;
            this.tbGKMessage.Name = "tbGKMessage";
            this.tbGKMessage.Size = new System.Drawing.Size(290, 130);
            this.tbGKMessage.TabIndex = 4;
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(279, 42);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(55, 13);
            this.label50.TabIndex = 29;
            this.label50.Text = "Source ID";
            // 
            // tbGKSourceID
            // 
            this.tbGKSourceID.Location = new System.Drawing.Point(356, 39);
            this.tbGKSourceID.Name = "tbGKSourceID";
            this.tbGKSourceID.Size = new System.Drawing.Size(178, 20);
            this.tbGKSourceID.TabIndex = 3;
            // 
            // tbGKPort
            // 
            this.tbGKPort.Location = new System.Drawing.Point(356, 13);
            this.tbGKPort.Name = "tbGKPort";
            this.tbGKPort.Size = new System.Drawing.Size(49, 20);
            this.tbGKPort.TabIndex = 1;
            // 
            // tbGKServer
            // 
            this.tbGKServer.Location = new System.Drawing.Point(64, 13);
            this.tbGKServer.Name = "tbGKServer";
            this.tbGKServer.Size = new System.Drawing.Size(198, 20);
            this.tbGKServer.TabIndex = 0;
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(287, 16);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(26, 13);
            this.label51.TabIndex = 27;
            this.label51.Text = "Port";
            // 
            // tbGKPath
            // 
            this.tbGKPath.Location = new System.Drawing.Point(64, 39);
            this.tbGKPath.Name = "tbGKPath";
            this.tbGKPath.Size = new System.Drawing.Size(198, 20);
            this.tbGKPath.TabIndex = 2;
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(7, 42);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(29, 13);
            this.label52.TabIndex = 25;
            this.label52.Text = "Path";
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(7, 16);
            this.label53.Name = "label53";
            this.label53.Size = new System.Drawing.Size(38, 13);
            this.label53.TabIndex = 26;
            this.label53.Text = "Server";
            // 
            // tabIndigoVision
            // 
            this.tabIndigoVision.Controls.Add(this.cbIVEventNumField);
            this.tabIndigoVision.Controls.Add(this.label57);
            this.tabIndigoVision.Controls.Add(this.label62);
            this.tabIndigoVision.Controls.Add(this.label58);
            this.tabIndigoVision.Controls.Add(this.label59);
            this.tabIndigoVision.Controls.Add(this.label60);
            this.tabIndigoVision.Controls.Add(this.tbIVEventNum);
            this.tabIndigoVision.Controls.Add(this.tbIVLocalIPAddress);
            this.tabIndigoVision.Controls.Add(this.tbIVAlarmServerIPAddress);
            this.tabIndigoVision.Controls.Add(this.cbIVFields);
            this.tabIndigoVision.Controls.Add(this.label61);
            this.tabIndigoVision.Controls.Add(this.tbIVMessage);
            this.tabIndigoVision.Location = new System.Drawing.Point(4, 22);
            this.tabIndigoVision.Name = "tabIndigoVision";
            this.tabIndigoVision.Padding = new System.Windows.Forms.Padding(3);
            this.tabIndigoVision.Size = new System.Drawing.Size(544, 212);
            this.tabIndigoVision.TabIndex = 18;
            this.tabIndigoVision.Text = "IndigoVision";
            this.tabIndigoVision.UseVisualStyleBackColor = true;
            // 
            // cbIVEventNumField
            // 
            this.cbIVEventNumField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbIVEventNumField.FormattingEnabled = true;
            this.cbIVEventNumField.Location = new System.Drawing.Point(307, 40);
            this.cbIVEventNumField.Name = "cbIVEventNumField";
            this.cbIVEventNumField.Size = new System.Drawing.Size(140, 21);
            this.cbIVEventNumField.TabIndex = 34;
            this.cbIVEventNumField.SelectedIndexChanged += new System.EventHandler(this.cbIVEventNumField_SelectedIndexChanged);
            // 
            // label57
            // 
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(6, 71);
            this.label57.Name = "label57";
            this.label57.Size = new System.Drawing.Size(58, 13);
            this.label57.TabIndex = 33;
            this.label57.Text = "Annotation";
            // 
            // label62
            // 
            this.label62.AutoSize = true;
            this.label62.Location = new System.Drawing.Point(226, 43);
            this.label62.Name = "label62";
            this.label62.Size = new System.Drawing.Size(54, 13);
            this.label62.TabIndex = 30;
            this.label62.Text = "User Field";
            // 
            // label58
            // 
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(6, 43);
            this.label58.Name = "label58";
            this.label58.Size = new System.Drawing.Size(75, 13);
            this.label58.TabIndex = 30;
            this.label58.Text = "Event Number";
            // 
            // label59
            // 
            this.label59.AutoSize = true;
            this.label59.Location = new System.Drawing.Point(323, 17);
            this.label59.Name = "label59";
            this.label59.Size = new System.Drawing.Size(46, 13);
            this.label59.TabIndex = 31;
            this.label59.Text = "Local IP";
            this.label59.Click += new System.EventHandler(this.label59_Click);
            // 
            // label60
            // 
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(6, 17);
            this.label60.Name = "label60";
            this.label60.Size = new System.Drawing.Size(80, 13);
            this.label60.TabIndex = 32;
            this.label60.Text = "Alarm Server IP";
            // 
            // tbIVEventNum
            // 
            this.tbIVEventNum.Location = new System.Drawing.Point(92, 40);
            this.tbIVEventNum.Name = "tbIVEventNum";
            this.tbIVEventNum.Size = new System.Drawing.Size(111, 20);
            this.tbIVEventNum.TabIndex = 27;
            // 
            // tbIVLocalIPAddress
            // 
            this.tbIVLocalIPAddress.Location = new System.Drawing.Point(388, 14);
            this.tbIVLocalIPAddress.Name = "tbIVLocalIPAddress";
            this.tbIVLocalIPAddress.Size = new System.Drawing.Size(148, 20);
            this.tbIVLocalIPAddress.TabIndex = 28;
            // 
            // tbIVAlarmServerIPAddress
            // 
            this.tbIVAlarmServerIPAddress.Location = new System.Drawing.Point(92, 14);
            this.tbIVAlarmServerIPAddress.Name = "tbIVAlarmServerIPAddress";
            this.tbIVAlarmServerIPAddress.Size = new System.Drawing.Size(177, 20);
            this.tbIVAlarmServerIPAddress.TabIndex = 29;
            // 
            // cbIVFields
            // 
            this.cbIVFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbIVFields.FormattingEnabled = true;
            this.cbIVFields.Location = new System.Drawing.Point(396, 86);
            this.cbIVFields.Name = "cbIVFields";
            this.cbIVFields.Size = new System.Drawing.Size(140, 21);
            this.cbIVFields.TabIndex = 25;
            this.cbIVFields.SelectedIndexChanged += new System.EventHandler(this.cbIVFields_SelectedIndexChanged);
            // 
            // label61
            // 
            this.label61.AutoSize = true;
            this.label61.Location = new System.Drawing.Point(393, 70);
            this.label61.Name = "label61";
            this.label61.Size = new System.Drawing.Size(58, 13);
            this.label61.TabIndex = 26;
            this.label61.Text = "Insert Field";
            // 
            // tbIVMessage
            // 
            this.tbIVMessage.Location = new System.Drawing.Point(91, 68);
            this.tbIVMessage.Multiline = true;
            this.tbIVMessage.Name = "tbIVMessage";
            this.tbIVMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbIVMessage.Size = new System.Drawing.Size(290, 130);
            this.tbIVMessage.TabIndex = 24;
            // 
            // cbActive
            // 
            this.cbActive.AutoSize = true;
            this.cbActive.Location = new System.Drawing.Point(8, 531);
            this.cbActive.Name = "cbActive";
            this.cbActive.Size = new System.Drawing.Size(65, 17);
            this.cbActive.TabIndex = 8;
            this.cbActive.Text = "Enabled";
            this.cbActive.UseVisualStyleBackColor = true;
            // 
            // cbAutomatic
            // 
            this.cbAutomatic.AutoSize = true;
            this.cbAutomatic.Location = new System.Drawing.Point(102, 531);
            this.cbAutomatic.Name = "cbAutomatic";
            this.cbAutomatic.Size = new System.Drawing.Size(126, 17);
            this.cbAutomatic.TabIndex = 8;
            this.cbAutomatic.Text = "Include in processing";
            this.cbAutomatic.UseVisualStyleBackColor = true;
            // 
            // cbStopAfterRule
            // 
            this.cbStopAfterRule.AutoSize = true;
            this.cbStopAfterRule.Location = new System.Drawing.Point(248, 531);
            this.cbStopAfterRule.Name = "cbStopAfterRule";
            this.cbStopAfterRule.Size = new System.Drawing.Size(199, 17);
            this.cbStopAfterRule.TabIndex = 9;
            this.cbStopAfterRule.Text = "Stop after processing this notification";
            this.cbStopAfterRule.UseVisualStyleBackColor = true;
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(19, 62);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(351, 13);
            this.label48.TabIndex = 10;
            this.label48.Text = "Plate read must not be older than this many seconds to trigger notification";
            // 
            // tbDetectionTimeout
            // 
            this.tbDetectionTimeout.Location = new System.Drawing.Point(377, 59);
            this.tbDetectionTimeout.Name = "tbDetectionTimeout";
            this.tbDetectionTimeout.Size = new System.Drawing.Size(50, 20);
            this.tbDetectionTimeout.TabIndex = 2;
            this.ttFormToolTips.SetToolTip(this.tbDetectionTimeout, resources.GetString("tbDetectionTimeout.ToolTip"));
            this.tbDetectionTimeout.Validating += new System.ComponentModel.CancelEventHandler(this.tbDetectionTimeout_Validating);
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(433, 62);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(47, 13);
            this.label49.TabIndex = 12;
            this.label49.Text = "seconds";
            // 
            // cbHTTPPostUseSSL
            // 
            this.cbHTTPPostUseSSL.AutoSize = true;
            this.cbHTTPPostUseSSL.Location = new System.Drawing.Point(170, 48);
            this.cbHTTPPostUseSSL.Name = "cbHTTPPostUseSSL";
            this.cbHTTPPostUseSSL.Size = new System.Drawing.Size(68, 17);
            this.cbHTTPPostUseSSL.TabIndex = 18;
            this.cbHTTPPostUseSSL.Text = "Use SSL";
            this.cbHTTPPostUseSSL.UseVisualStyleBackColor = true;
            // 
            // NotificationSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(567, 555);
            this.Controls.Add(this.label49);
            this.Controls.Add(this.tbDetectionTimeout);
            this.Controls.Add(this.label48);
            this.Controls.Add(this.cbStopAfterRule);
            this.Controls.Add(this.cbAutomatic);
            this.Controls.Add(this.cbActive);
            this.Controls.Add(this.gbVehicleDetection);
            this.Controls.Add(this.NotificationTabPane);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.gbVOIConditions);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbNotificationName);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NotificationSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Notification Configuration";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.gbVOIConditions.ResumeLayout(false);
            this.gbVOIConditions.PerformLayout();
            this.gbVehicleDetection.ResumeLayout(false);
            this.gbVehicleDetection.PerformLayout();
            this.NotificationTabPane.ResumeLayout(false);
            this.tabEmailNotification.ResumeLayout(false);
            this.tabPopupNotification.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.gbPopupVOIVerification.ResumeLayout(false);
            this.gbPopupVOIVerification.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabDataserverNotification.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tabHttpPostNotification.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabHttpGetNotification.ResumeLayout(false);
            this.tabCamera.ResumeLayout(false);
            this.groupBox10.ResumeLayout(false);
            this.tabUnicodeNotification.ResumeLayout(false);
            this.tabUnicodeNotification.PerformLayout();
            this.groupBox11.ResumeLayout(false);
            this.groupBox11.PerformLayout();
            this.tabTelegram.ResumeLayout(false);
            this.tabTelegram.PerformLayout();
            this.tabPhpBB.ResumeLayout(false);
            this.tabPhpBB.PerformLayout();
            this.tabClickatellSMSNotification.ResumeLayout(false);
            this.gbClickatellSMS.ResumeLayout(false);
            this.gbClickatellSMS.PerformLayout();
            this.tabBulkSMSNotifications.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.tabXMPPNotification.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.tabNuuoNotification.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.tabJustParkNotification.ResumeLayout(false);
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.tabBVMS.ResumeLayout(false);
            this.tabBVMS.PerformLayout();
            this.tabUnicodeHTTP.ResumeLayout(false);
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            this.groupBox13.ResumeLayout(false);
            this.groupBox13.PerformLayout();
            this.tabGateKeeper.ResumeLayout(false);
            this.tabGateKeeper.PerformLayout();
            this.tabIndigoVision.ResumeLayout(false);
            this.tabIndigoVision.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
