/*
 * Fills an alert-rule editing dialog from one notification config object. The constructor first
 * loads the fields every rule shares: name, description, detection timeout, the
 * active/automatic/stop flags, the watch-list and detection-field conditions and the time-of-day
 * window. It then picks a per-type initialiser by the config's exact runtime type. That
 * initialiser sets the window title, stores the typed config where needed, fills that type's
 * controls and selects its tab. Next, the substitution-field combo boxes are filled from the
 * shared template table, and editing is switched off for users without the edit permission.
 * bInSetupPhase stays true for the whole constructor and is cleared only at its very end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Timers;
using System.Windows.Forms;
using System.Drawing;
using System.Media;
using System.Net.Http;
using System.Net.Http.Headers;
using Emgu.CV;
using CsvHelper;


using LPRCommon;
using LPRCommon.Config;

namespace DataServerClient
{
	#region Notification GUI setups
	#region Form stuff that doesn't need changing
	#region Form header that doesn't need changing
	public partial class NotificationSetup : System.Windows.Forms.Form
	{
		/// <summary>
		/// The config object the dialog was opened with, stored in the constructor before any
		/// controls are filled from it.
		/// </summary>
		protected NotificationConfig							Config;
		/// <summary>
		/// Typed view of Config, assigned only when the rule is an email notification, in
		/// InitialiseEmailConfig.
		/// </summary>
		protected EmailNotificationConfig						EmailConfig;
		protected HttpPostNotificationConfig						HttpPostConfig;
		protected HttpGetNotificationConfig						HttpGetConfig;
		protected PopupNotificationConfig						PopupConfig;
		protected DataServerNotificationConfig					DataServerConfig;
        protected BulkSMSNotificationConfig                     BulkSMSConfig;
        protected ClickatellSMSNotificationConfig               ClickatellSMSConfig;
		/// <summary>
		/// Taken from the main form once per dialog in the constructor. The email initialiser walks
		/// this list, so it must be loaded before that initialiser runs.
		/// </summary>
		protected List<LPRCommon.Alerts.Email.EmailTemplate>	EmailTemplates;
		protected List<LPRCommon.Alerts.PhpBB.PhpBBTemplateClass> ForumTemplates;		
		/// <summary>
		/// Contact data passed in by the caller and kept for the dialog's lifetime.
		/// </summary>
		protected LPRCommon.Database.AllContactInformation       AllContacts;
		/// <summary>
		/// Every configured rule, passed in by the caller. It is forwarded to the popup
		/// initialiser, which is the only per-type initialiser shown that receives other rules.
		/// </summary>
		protected List<NotificationConfig>                      AllNotifications;
		protected LPRCommon.Alerts.PhpBB.PhpBBLogin				PhpBBConnection;
		protected List<LPRCommon.Config.PhpBBForumClass>		Forums;
		protected string                                        UnicodePositiveNotificationsGUIDS;
		protected string                                        PopupNextNotificationsGUIDS;
		/// <summary>
		/// Set at the end of the constructor. It is true when the data server reports version
		/// 1.3.18 or later; for example, 1.3.17 gives false and 1.4.0 gives true.
		/// </summary>
		protected bool                                          bUseGuidsForPopupNotifications;
		protected string                                        TestForumID;
        /// <summary>
        /// True from the start of the constructor until its last statement. Every control value set
        /// during loading is therefore assigned while this flag is on.
        /// </summary>
        protected bool                                          bInSetupPhase;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbNotificationName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbShortEmailListInVOI;
		private System.Windows.Forms.RadioButton rbLongEmailListInVOI;
		private System.Windows.Forms.RadioButton rbCustomAddressList;
		private System.Windows.Forms.TextBox tbAddressList;
		private System.Windows.Forms.Button btContactList;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.GroupBox gbVOIConditions;
		private System.Windows.Forms.CheckBox cbVOILevel;
		private System.Windows.Forms.GroupBox gbVehicleDetection;
		private System.Windows.Forms.ComboBox cbAfterTimeSelection;
		private System.Windows.Forms.ComboBox cbBetweenTimeEnd;
		private System.Windows.Forms.CheckBox cbBetweenTime;
		private System.Windows.Forms.CheckBox cbAfterTime;
		private System.Windows.Forms.ComboBox cbBetweenTimeStart;
		private System.Windows.Forms.CheckBox cbBeforeTime;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbBeforeTimeSelection;
		private System.Windows.Forms.TextBox tbVOIFieldValue;
		private System.Windows.Forms.ComboBox cbVOIFieldOperator;
		private System.Windows.Forms.ComboBox cbVOIFieldSelection;
		private System.Windows.Forms.CheckBox cbVOIField;
		private System.Windows.Forms.Button btSave;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbDescription;
		private System.Windows.Forms.TabControl NotificationTabPane;
		private System.Windows.Forms.TabPage tabEmailNotification;
		private System.Windows.Forms.TabPage tabDataserverNotification;
		private System.Windows.Forms.TabPage tabHttpPostNotification;
		private System.Windows.Forms.TabPage tabPopupNotification;
		private System.Windows.Forms.TabPage tabNuuoNotification;
		private System.Windows.Forms.CheckBox cbVehichleOfInterest;
		private System.Windows.Forms.TextBox tbDetectionFieldValue;
		private System.Windows.Forms.ComboBox cbDetectionFieldOperator;
		private System.Windows.Forms.ComboBox cbDetectionFieldSelection;
		private System.Windows.Forms.CheckBox cbDetectionField;
		private System.Windows.Forms.CheckBox cbFlashBackground;
		private System.Windows.Forms.CheckBox cbWindowToFront;
		private System.Windows.Forms.CheckBox cbPlaySound;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox cbActive;
		private System.Windows.Forms.CheckBox cbAutomatic;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox tbAutoVerificationTimeout;
		private System.Windows.Forms.CheckBox cbEnableAutoVerification;
		private System.Windows.Forms.CheckBox cbStopAfterRule;
		private System.Windows.Forms.TextBox tbDataServer_Port;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox tbDataServer_Server;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox tbDataServer_Password;
		private System.Windows.Forms.TextBox tbDataServer_Username;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button btnHTTPTest;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox tbHTTPPassword;
		private System.Windows.Forms.TextBox tbHTTPUsername;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.TabPage tabXMPPNotification;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbNuuoPort;
		private System.Windows.Forms.CheckBox cbNextFrame;
		private System.Windows.Forms.CheckBox cbPreviousFrame;
		private System.Windows.Forms.CheckBox cbDetectionFrame;
		private System.Windows.Forms.TextBox tbHTTPPort;
		private System.Windows.Forms.TextBox tbHTTPServer;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.TextBox tbHTTPPath;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox cbEmailTemplates;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox tbContactList;
		private System.Windows.Forms.RadioButton rbContactList;
		private System.Windows.Forms.TabPage tabBulkSMSNotifications;
		private System.Windows.Forms.ComboBox cbBulkSMSFields;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.TextBox tbBulkSMSMessage;
		private System.Windows.Forms.TabPage tabClickatellSMSNotification;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.Button btnBulkSMSContactSelect;
		private System.Windows.Forms.TextBox tbBulkSMSContactList;
		private System.Windows.Forms.RadioButton rbBulkSMSContactList;
		private System.Windows.Forms.TextBox tbBulkSMSCellNumbers;
		private System.Windows.Forms.RadioButton rbBulkSMSCellNumbers;
		private System.Windows.Forms.RadioButton rbBulkSMSPrimaryAddress;
		private System.Windows.Forms.RadioButton rbBulkSMSSecondaryAddress;
		private System.Windows.Forms.GroupBox gbClickatellSMS;
		private System.Windows.Forms.RadioButton rbClickatellSMSPrimaryAddress;
		private System.Windows.Forms.RadioButton rbClickatellSMSSecondaryAddress;
		private System.Windows.Forms.Button btnClickatellSMSContactSelect;
		private System.Windows.Forms.TextBox tbClickatellSMSContactList;
		private System.Windows.Forms.RadioButton rbClickatellSMSContactList;
		private System.Windows.Forms.TextBox tbClickatellSMSCellNumbers;
		private System.Windows.Forms.RadioButton rbClickatellSMSCellNumbers;
		private System.Windows.Forms.ComboBox cbClickatellSMSFields;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TextBox tbClickatellSMSMessage;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.TextBox tbAudioVisualTimeout;
		private System.Windows.Forms.GroupBox gbPopupVOIVerification;
		private System.Windows.Forms.TextBox tbNotificationsAfterVerification;
		private System.Windows.Forms.Button btVerificationSelect;
		private System.Windows.Forms.TabPage tabJustParkNotification;
		private System.Windows.Forms.GroupBox groupBox9;
		private System.Windows.Forms.TextBox tbJPPort;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.TextBox tbJPServer;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.TextBox tbJPPassword;
		private System.Windows.Forms.TextBox tbJPPath;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.TextBox tbJPUsername;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Button btnJP_Delete;
		private System.Windows.Forms.Button btnJP_Down;
		private System.Windows.Forms.Button btnJP_Add;
		private System.Windows.Forms.Button btnJP_Up;
		private System.Windows.Forms.ListView lvJPCameraTriggers;
		private System.Windows.Forms.ColumnHeader columnDelay;
		private System.Windows.Forms.ColumnHeader columnURL;
		private System.Windows.Forms.ComboBox cbJustParkFields;
		private System.Windows.Forms.TabPage tabHttpGetNotification;
		private System.Windows.Forms.Button btnHTTP_Delete;
		private System.Windows.Forms.Button btnHTTP_Down;
		private System.Windows.Forms.Button btnHTTP_Add;
		private System.Windows.Forms.Button btnHTTP_Up;
		private System.Windows.Forms.ListView lvHTTPGetURLs;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.TabPage tabCamera;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.Button btn_CamDel;
		private System.Windows.Forms.Button btn_CamDown;
		private System.Windows.Forms.Button btn_CamAdd;
		private System.Windows.Forms.Button btn_CamUp;
		private System.Windows.Forms.ListView lvCameraTriggers;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.TabPage tabBVMS;
		private System.Windows.Forms.ComboBox cbBVMSTextFields;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.ComboBox cbBVMSPortFields;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.TextBox tbBVMSPort;
		private System.Windows.Forms.TextBox tbBVMSText;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.TabPage tabUnicodeNotification;
		private System.Windows.Forms.TextBox tbUnicodeServer;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.GroupBox groupBox11;
		private System.Windows.Forms.TextBox tbUnicodePositiveNotifications;
		private System.Windows.Forms.Button btnUnicodeAlertForPositive;
		private System.Windows.Forms.ComboBox cbCameraIDFields;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.TextBox tbUnicodeCameraID;
		private System.Windows.Forms.CheckBox cbNumberPlateImageVerification;
		private System.Windows.Forms.TextBox tbUnicodePlateVerificationTimeOut;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.TextBox tbAPIKey;
		private System.Windows.Forms.TabPage tabTelegram;
		private System.Windows.Forms.ComboBox cbTelegramField;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.TextBox tbTelegramMessage;
		private System.Windows.Forms.CheckBox cbSendFullImage;
		private System.Windows.Forms.CheckBox cbSendPlateImage;
		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.Label label37;
		private System.Windows.Forms.TextBox tbTelegramAPIKey;
		private System.Windows.Forms.Button btnTelegramSendTestMessage;
		private System.Windows.Forms.Button btnGetChatID;
		private System.Windows.Forms.Label lblChatID;
		private System.Windows.Forms.Label lblGroupChannel;
		private System.Windows.Forms.TextBox tbChatID;
		private System.Windows.Forms.TextBox tbGroupName;
		private System.Windows.Forms.TabPage tabPhpBB;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.Label label43;
		private System.Windows.Forms.ComboBox cbPhpBB_Templates;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.TextBox tbPhpBB_Password;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.Label label41;
		private System.Windows.Forms.TextBox tbPhpBB_Username;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.ComboBox cbForums;
		private System.Windows.Forms.ComboBox cbForumNames;
		private System.Windows.Forms.Button btnUpdateForumNames;
		private System.Windows.Forms.TextBox tbLevels;
		private System.Windows.Forms.Button btnLevels;
		private System.Windows.Forms.TabPage tabMilestone;
		private System.Windows.Forms.TabPage tabUnicodeHTTP;
		private System.Windows.Forms.GroupBox groupBox12;
		private System.Windows.Forms.Label label44;
		private System.Windows.Forms.TextBox tbUnicodeHTTPAPI;
		private System.Windows.Forms.GroupBox groupBox13;
		private System.Windows.Forms.TextBox tbUnicodeHTTPNotifications;
		private System.Windows.Forms.Button btnUnicodeHTTPNotifications;
		private System.Windows.Forms.TextBox tbUnicodeHTTPPort;
		private System.Windows.Forms.TextBox tbUnicodeHTTPServer;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.TextBox tbUnicodeHTTPPath;
		private System.Windows.Forms.Label label46;
		private System.Windows.Forms.Label label47;
		private System.Windows.Forms.Label label48;
		private System.Windows.Forms.TextBox tbDetectionTimeout;
		private System.Windows.Forms.ToolTip ttFormToolTips;
		private System.Windows.Forms.Label label49;
		private System.Windows.Forms.CheckBox cbNotVehicleOfInterest;
		private System.Windows.Forms.TabPage tabGateKeeper;
		private System.Windows.Forms.Label label50;
		private System.Windows.Forms.TextBox tbGKSourceID;
		private System.Windows.Forms.TextBox tbGKPort;
		private System.Windows.Forms.TextBox tbGKServer;
		private System.Windows.Forms.Label label51;
		private System.Windows.Forms.TextBox tbGKPath;
		private System.Windows.Forms.Label label52;
		private System.Windows.Forms.Label label53;
		private System.Windows.Forms.Button btnGKSendTestMessage;
		private System.Windows.Forms.CheckBox cbGKSendFullImage;
		private System.Windows.Forms.CheckBox cbGKSendPlateImage;
		private System.Windows.Forms.Label label54;
		private System.Windows.Forms.ComboBox cbGKField;
		private System.Windows.Forms.Label label55;
		private System.Windows.Forms.TextBox tbGKMessage;
		private System.Windows.Forms.CheckBox cbUseSSL;
		private System.Windows.Forms.TextBox tbUnicodePort;
		private System.Windows.Forms.Label label56;
		private System.Windows.Forms.TabPage tabIndigoVision;
		private System.Windows.Forms.Label label57;
		private System.Windows.Forms.Label label58;
		private System.Windows.Forms.Label label59;
		private System.Windows.Forms.Label label60;
		private System.Windows.Forms.TextBox tbIVEventNum;
		private System.Windows.Forms.TextBox tbIVLocalIPAddress;
		private System.Windows.Forms.TextBox tbIVAlarmServerIPAddress;
		private System.Windows.Forms.ComboBox cbIVFields;
		private System.Windows.Forms.Label label61;
		private System.Windows.Forms.TextBox tbIVMessage;
		private System.Windows.Forms.ComboBox cbIVEventNumField;
		private System.Windows.Forms.Label label62;
		private System.Windows.Forms.RadioButton rbReject;
		private System.Windows.Forms.RadioButton rbAccept;
		private System.Windows.Forms.CheckBox cbHTTPPostUseSSL;

        /// <summary>
        /// Needs a non-null conf whose string condition fields are non-null, because their Length
        /// is read directly. The steps run in a fixed order: build the controls, fetch the shared
        /// lists, fill the common fields, fill the type-specific fields, then apply the permission
        /// lock.
        /// </summary>
        public NotificationSetup(NotificationConfig conf, List<NotificationConfig> allNotifications, LPRCommon.Database.AllContactInformation allcontacts)
		{
			// Must come first, because every control touched below is created here.
			InitializeComponent();

            // Set a tag so we can ignore unchecked events for NextFrame and PreviousFrame fields
            // which outside the setup we want to be tied together like radio button groups - ick!
            bInSetupPhase = true;

            AllNotifications = allNotifications;
            AllContacts = allcontacts;

			// Email templates, forum templates and forums are all pulled from Program.MainForm.
			// The dialog therefore expects the main form to exist when it is constructed.
			EmailTemplates    = Program.MainForm.GetEmailTemplates();
			ForumTemplates    = Program.MainForm.GetForumTemplates();
			Forums			  = Program.MainForm.GetForums();
            Config = conf;

            // First part is common across all types
			tbNotificationName.Text = conf.NotificationName;
			tbDescription.Text = conf.Description;
			// The age limit is shown as plain digits with no unit. For example, a value of 300
			// appears as "300".
			tbDetectionTimeout.Text = conf.AgeInSecondsAfterWhichDetectionsWillNotTriggerNotification.ToString();
			cbActive.Checked = conf.Active;
			cbAutomatic.Checked = conf.Automatic;
            cbStopAfterRule.Checked = conf.StopProcessingAfterThisRule;

            // A button-style tab strip with fixed-size tabs one pixel high leaves the tab headers
            // practically invisible. The user cannot switch tabs; the per-type initialiser picks
            // the one tab that is shown.
            NotificationTabPane.Appearance = TabAppearance.Buttons;
            NotificationTabPane.SizeMode = TabSizeMode.Fixed;
            NotificationTabPane.ItemSize = new Size(0, 1);

            cbVehichleOfInterest.Checked = conf.ConditionVehicleOfInterest;
            cbNotVehicleOfInterest.Checked = conf.ConditionNotVehicleOfInterest;

			// Level and field sub-conditions are loaded only when the watch-list condition is on.
			// Otherwise both checkboxes are cleared and disabled, so nothing from the config shows
			// there.
			if(true == conf.ConditionVehicleOfInterest)
			{
				// Converts the stored level list into the text shown in the levels box. The levels
				// checkbox is ticked only when that list has at least one entry.
				tbLevels.Text = LPRCommon.Database.DetectionDatabase.LevelString(conf.VOIConditionLevelList);
				if(conf.VOIConditionLevelList.Count > 0)
				{
					cbVOILevel.Checked = true;
				}
				// The field sub-condition counts as active exactly when a field name is stored. An
				// empty name leaves the checkbox clear, but the operator and value are still
				// loaded into their controls.
				cbVOIField.Checked = (conf.VOIConditionField.Length>0);
				// The operator and field are set through the combo's Text, so a stored value is
				// applied even if it does not match an item exactly.
				ComboBoxSelectionSet(cbVOIFieldOperator, conf.VOIConditionFieldOperator);
				ComboBoxSelectionSet(cbVOIFieldSelection, conf.VOIConditionField);
				tbVOIFieldValue.Text = conf.VOIConditionFieldValue;
			}
			else
			{
				cbVOILevel.Enabled = false;
				cbVOIField.Enabled = false;
				cbVOILevel.Checked = false;
				cbVOIField.Checked = false;
			}
            // The detection-field condition is loaded whatever the watch-list setting is. Like the
            // watch-list field, it counts as active when a field name is stored.
            cbDetectionField.Checked = (conf.DetectionConditionField.Length>0);
            ComboBoxSelectionSet(cbDetectionFieldOperator, conf.DetectionConditionFieldOperator);
            ComboBoxSelectionSet(cbDetectionFieldSelection, conf.DetectionConditionField);
            tbDetectionFieldValue.Text = conf.DetectionConditionFieldValue;
			// An hour of -1 means that bound is unset. Both set gives "between"; only the start
			// set gives "after"; only the end set gives "before"; neither set gives no time
			// condition. For example, start 22 and end 6 select "between" with "22:00" and "6:00".
			if((conf.DetectionConditionEndHour != -1) && (conf.DetectionConditionStartHour != -1))
			{
				cbBetweenTime.Checked = true;
				cbBeforeTime.Checked = false;
				cbAfterTime.Checked = false;
				// Hours are formatted without padding, so hour 6 becomes "6:00", not "06:00". The
				// combo must hold text in that form for the hour to match.
				ComboBoxSelectionSet(cbBetweenTimeStart, conf.DetectionConditionStartHour.ToString() + ":00");
				ComboBoxSelectionSet(cbBetweenTimeEnd, conf.DetectionConditionEndHour.ToString() + ":00");
				// The handler is called directly because CheckedChanged fires only when the value
				// changes. If the box was already ticked, no event would run and the dependent
				// controls would not update.
				cbBetweenTime_CheckedChanged(null, null);
			}
			else if((conf.DetectionConditionEndHour == -1) && (conf.DetectionConditionStartHour != -1))
			{
				cbBetweenTime.Checked = false;
				cbBeforeTime.Checked = false;
				cbAfterTime.Checked = true;
				// Only the start hour is used here. For example, start 18 and end -1 give "after
				// 18:00".
				ComboBoxSelectionSet(cbAfterTimeSelection, conf.DetectionConditionStartHour.ToString() + ":00");
				cbAfterTime_CheckedChanged(null, null);
			}
			else if((conf.DetectionConditionEndHour != -1) && (conf.DetectionConditionStartHour == -1))
			{
				cbBetweenTime.Checked = false;
				cbBeforeTime.Checked = true;
				cbAfterTime.Checked = false;
				// Unlike the other hour combos, this one is set by position rather than by text.
				// The item at index n must therefore stand for hour n; for example, end hour 8
				// selects item 8. An hour past the last item makes the assignment throw.
				cbBeforeTimeSelection.SelectedIndex = conf.DetectionConditionEndHour;
				// Forces the combo to repaint at once after its selection changes.
				cbBeforeTimeSelection.Update();
				cbBeforeTime_CheckedChanged(null, null);
			}
			else
			{
				cbBetweenTime.Checked = false;
				cbBeforeTime.Checked = false;
				cbAfterTime.Checked = false;
			}
			
			// The match uses exact type equality, not "is". A config whose type derives from one
			// of these classes matches no branch, and it keeps the designer's title and tab.
			if(conf.GetType() == typeof(EmailNotificationConfig))
			{
				InitialiseEmailConfig((EmailNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(DataServerNotificationConfig))
			{
				InitialiseDataServerConfig((DataServerNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(HttpPostNotificationConfig))
			{
				InitialiseHttpPostConfig((HttpPostNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(HttpGetNotificationConfig))
			{
				InitialiseHttpGetConfig((HttpGetNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(PopupNotificationConfig))
			{
				// The popup setup is the one initialiser that also receives the full rule list.
				InitialisePopupConfig((PopupNotificationConfig)conf, AllNotifications);
			}
			else if(conf.GetType() == typeof(NuuoNotificationConfig))
			{
				InitialiseNuuoConfig((NuuoNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(XMPPNotificationConfig))
			{
				InitialiseXMPPConfig((XMPPNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(BulkSMSNotificationConfig))
			{
				InitialiseBulkSMSConfig((BulkSMSNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(ClickatellSMSNotificationConfig))
			{
				InitialiseClickatellSMSConfig((ClickatellSMSNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(JustParkNotificationConfig))
			{
                InitialiseJustParkNotificationConfig((JustParkNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(CameraNotificationConfig))
			{
                InitialiseCameraNotificationConfig((CameraNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(BVMSNotificationConfig))
			{
                InitialiseBVMSNotificationConfig((BVMSNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(ZonkeUnicodeNotificationConfig))
			{
                InitialiseUnicodeNotificationConfig((ZonkeUnicodeNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(SeldelorHttpNotificationConfig))
			{
                InitialiseSeldelorHttpNotificationConfig((SeldelorHttpNotificationConfig)conf);
            }
			else if(conf.GetType() == typeof(TelegramNotificationConfig))
			{
                InitialiseTelegramNotificationConfig((TelegramNotificationConfig)conf);
            }
			else if(conf.GetType() == typeof(PhpBBNotificationConfig))
			{
                InitialisePhpBBNotificationConfig((PhpBBNotificationConfig)conf);
            }
			else if(conf.GetType() == typeof(MilestoneEventNotificationConfig))
			{
                InitialiseMilestoneEventNotificationConfig((MilestoneEventNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(GateKeeperNotificationConfig))
			{
				InitialiseGateKeeperNotificationConfig((GateKeeperNotificationConfig)conf);
			}
			else if(conf.GetType() == typeof(IndigoVisionNotificationConfig))
			{
				InitialiseIndigoVisionNotificationConfig((IndigoVisionNotificationConfig)conf);
			}

			// Load substitution template fields into combo boxes
			string[,] sf = LPRCommon.Alerts.SubstituteTemplateBaseClass.TemplateFields;
			// Length counts every element of the two-dimensional array, so dividing by 2 gives the
			// row count. For example, 12 rows make Length 24, giving 12 passes.
			for(int i=0; i<(sf.Length/2); i++)
			{
				// Rows whose first column contains "FRAME" are left out of every combo below.
				if(sf[i,0].Contains("FRAME"))
					continue;

				// Each combo gets its own FieldListItem instance, so no item object is shared
				// between two lists.
				cbBulkSMSFields.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
				cbClickatellSMSFields.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
				cbJustParkFields.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
                cbBVMSPortFields.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
                cbBVMSTextFields.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
				cbCameraIDFields.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
				cbTelegramField.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
				cbGKField.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
				cbIVFields.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
				cbIVEventNumField.Items.Add(new FieldListItem(sf[i, 0], sf[i, 1]));
			}

			//Disable items for read-only people
			if(Program.CurrentUser.GetPermission(LPRCommon.Database.DetectionDatabase.PermissionEnum.UpdateNotification) == false)
			{
				btSave.Visible = false;
				NotificationTabPane.Enabled = false;
				gbVehicleDetection.Enabled = false;
				gbVOIConditions.Enabled = false;
				cbActive.Enabled = false;
				cbAutomatic.Enabled = false;
				tbNotificationName.Enabled = false;
				tbDescription.Enabled = false;
				btCancel.Text = "Close";
			}

            // Unicode Notifications only work with DS >= 1.3.18
            bUseGuidsForPopupNotifications = !Program.DataServerFeatures.IsLessThanVersion(1, 3, 18);
            
            // From here on, control events raised by the user are no longer seen as part of
            // loading.
            bInSetupPhase = false;
        }

        /// <summary>
        /// Sets Text rather than SelectedIndex, leaving the ComboBox to match the value against its
        /// item text. Any string can be passed, including one that matches no item.
        /// </summary>
        protected void ComboBoxSelectionSet(ComboBox combo, string value)
		{
			combo.Text = value;
		}
    #endregion

		#region Form initialisation stuff from config
		/// <summary>
		/// Stores the typed config in EmailConfig, which the address-source switch below reads. It
		/// then fills the template list, selects the saved source radio and shows the email tab.
		/// </summary>
		private void InitialiseEmailConfig(EmailNotificationConfig conf)
		{
			this.Text				= "Email Notification Configuration";
			EmailConfig = conf;
			
			cbEmailTemplates.Items.Clear();
			// Templates are added in list order, and the one whose GUID equals the saved GUID is
			// selected. If two share that GUID, the later one stays selected, because each match
			// overwrites the index.
			foreach(LPRCommon.Alerts.Email.EmailTemplate template in EmailTemplates)
			{
				cbEmailTemplates.Items.Add(template);
				if(conf.EmailTemplateGuid == template.GUID)
				{
					cbEmailTemplates.SelectedIndex = cbEmailTemplates.Items.Count - 1;
				}
			}

			// If no template matched, the first one is selected. If the list is empty, the
			// selection stays at -1.
			if((cbEmailTemplates.SelectedIndex == -1) && (cbEmailTemplates.Items.Count > 0))
			{
				cbEmailTemplates.SelectedIndex = 0;
			}
			
			// Only the custom-address source enables the address box and contact button and loads
			// the stored address text. The other sources just tick their radio. An unlisted source
			// value ticks no radio at all.
			switch(EmailConfig.AddressListSource)
			{
			case LPRCommon.Config.EmailNotificationConfig.EmailAddressListSource.LocalEmailAddressList: // Custom address list
				rbCustomAddressList.Checked = true;
				tbAddressList.Enabled = true;
				btContactList.Enabled = true;
				tbAddressList.Text = EmailConfig.DestinationEmailAddresses;
				break;
			case LPRCommon.Config.EmailNotificationConfig.EmailAddressListSource.VOIFullEmailAddressList: // List from Detection Table
				rbLongEmailListInVOI.Checked = true;
				break;
			case LPRCommon.Config.EmailNotificationConfig.EmailAddressListSource.VOIShortEmailAddressList: // List from Detection Table
				rbShortEmailListInVOI.Checked = true;
				break;
			case LPRCommon.Config.EmailNotificationConfig.EmailAddressListSource.ContactList:
				rbContactList.Checked = true;
				break;
			}
			// Picks the only visible tab, since the headers were shrunk in the constructor.
			NotificationTabPane.SelectedTab = tabEmailNotification;

            // Runs last, after the address-source radio has been set from the config.
            UpdateContactListTextBox();
		}

		/// <summary>
		/// Fills the server name, port, username and password straight from the config. The port is
		/// shown as its decimal text, for example 8080 as "8080".
		/// </summary>
		private void InitialiseDataServerConfig(DataServerNotificationConfig conf)
		{
			this.Text				= "Data Server Notification Configuration";
			NotificationTabPane.SelectedTab = tabDataserverNotification;
			tbDataServer_Server.Text = conf.ServerName;
			tbDataServer_Port.Text = conf.Port.ToString();
			tbDataServer_Username.Text = conf.Username;
			tbDataServer_Password.Text = conf.Password;
		}

		/// <summary>
		/// Loads the server, port, path, credentials and SSL flag, then the three frame-inclusion
		/// flags.
		/// </summary>
		private void InitialiseHttpPostConfig(HttpPostNotificationConfig conf)
		{
			this.Text				= "HTTP Post Notification Configuration";
			NotificationTabPane.SelectedTab = tabHttpPostNotification;
			tbHTTPPath.Text = conf.Path;
			tbHTTPUsername.Text = conf.Username;
			tbHTTPPassword.Text = conf.Password;
			tbHTTPPort.Text = conf.Port.ToString();
            cbHTTPPostUseSSL.Checked = conf.UseSSL;
			tbHTTPServer.Text = conf.Server;

            // Frame properties
            cbDetectionFrame.Checked = conf.IncludeFrame;
            cbPreviousFrame.Checked = conf.IncludePreviousFrame;
            cbNextFrame.Checked = conf.IncludeNextFrame;
		}

		/// <summary>
		/// Adds one list-view row per stored URL entry, keeping the config's order. An empty URL
		/// list leaves the view empty. The list is not cleared first, so rows are added to whatever
		/// the designer placed there.
		/// </summary>
		private void InitialiseHttpGetConfig(HttpGetNotificationConfig conf)
		{
			this.Text				= "HTTP Get Notification Configuration";
			NotificationTabPane.SelectedTab = tabHttpGetNotification;
            foreach (HttpGetNotificationConfig.URLParameters pars in conf.URLs)
            {
                HttpGetURLListViewItem item = new HttpGetURLListViewItem(pars);
                lvHTTPGetURLs.Items.Add(item);
            }
		}
		#endregion
	}
    #endregion
    #endregion
}
