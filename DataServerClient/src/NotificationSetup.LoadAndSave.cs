/*
 * Fills a tabbed dialog from one alert rule's configuration object and writes the edited values
 * back when Save is pressed. Each Initialise method copies one channel config into its tab's
 * controls, sets the window title and selects that tab. btSave_Click first writes the settings
 * every rule shares (name, flags, age limit, vehicle-of-interest and detection conditions) into
 * Config, then dispatches on Config's exact runtime type to the matching Save method. Some fields
 * carry state from load to save: PopupNextNotificationsGUIDS and UnicodePositiveNotificationsGUIDS
 * hold comma-separated GUID lists that NamesFromGuids turns into names, and BulkSMSConfig and
 * ClickatellSMSConfig hold the SMS config being edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

using Emgu.CV;
using Emgu.CV.Structure;


using LPRCommon;
using LPRCommon.Config;
using LPRCommon.Alerts.Email;
using LPRCommon.Database;
using LPRCommon.Alerts.PhpBB;

namespace DataServerClient
{
    public partial class NotificationSetup : Form
    {

        #region Forum/Notification config dialog creators
        /// <summary>
        /// Loads the popup tab. The verification state and the "[None]" text set here are what
        /// SavePopupConfig reads back later.
        /// </summary>
        private void InitialisePopupConfig(PopupNotificationConfig conf, List<NotificationConfig> AllNotifications)
        {
            // The accept/reject radio buttons start hidden, and the lines below only set their
            // Checked state.
            rbAccept.Visible = false;
            rbReject.Visible = false;

            this.Text = "Popup Notification Configuration";


            cbFlashBackground.Checked = conf.FlashBackground;
            cbWindowToFront.Checked = conf.BringWindowToFront;
            cbPlaySound.Checked = conf.PlaySound;
            cbNumberPlateImageVerification.Checked = conf.CheckPlateImageFirst;
            tbAudioVisualTimeout.Text = conf.AudioVisualTimeout.ToString();
            // ReturnVerified shows as Accept. Any other timeout action shows as Reject, which
            // SavePopupConfig stores back as Reject.
            if (conf.VerificationTimeOutAction == PopupNotificationConfig.TimeOutActionEnum.accept)
            {
                rbAccept.Checked = true;
                rbReject.Checked = false;
            }
            else
            {
                rbAccept.Checked = false;
                rbReject.Checked = true;
            }
            if (conf.VerificationRequired)
            {
                cbEnableAutoVerification.Enabled = true;
                // The field assigned next is what SavePopupConfig writes back, so the text box is
                // only a display of it.
                tbNotificationsAfterVerification.Text = NamesFromGuids(conf.VerificationNotification);
                PopupNextNotificationsGUIDS = conf.VerificationNotification;
                // "[None]" is a marker: SavePopupConfig sets VerificationRequired to false exactly
                // when the box holds this text. An empty name list must therefore become "[None]"
                // for the rule to reload and save the same way.
                if (tbNotificationsAfterVerification.Text.Length == 0) tbNotificationsAfterVerification.Text = "[None]";
                // A timeout of zero means automatic verification is off. For example, 30 ticks the
                // box, shows "30" and enables the text box, while 0 leaves the box unticked and
                // the text box disabled.
                if (conf.AutomaticVerificationTimeout != 0)
                {
                    cbEnableAutoVerification.Checked = true;
                    tbAutoVerificationTimeout.Text = conf.AutomaticVerificationTimeout.ToString();
                    tbAutoVerificationTimeout.Enabled = true;
                }
                else
                {
                    tbAutoVerificationTimeout.Enabled = false;
                }
            }
            else
            {
                // PopupNextNotificationsGUIDS is not assigned on this path, so saving stores
                // whatever that field already holds.
                cbEnableAutoVerification.Enabled = false;
                tbAutoVerificationTimeout.Enabled = false;
                tbNotificationsAfterVerification.Text = "[None]";
            }
            NotificationTabPane.SelectedTab = tabPopupNotification;
        }

        /// <summary>
        /// The port is shown as text, and SaveNuuoConfig parses it back with Convert.ToInt32.
        /// </summary>
        private void InitialiseNuuoConfig(NuuoNotificationConfig conf)
        {
            this.Text = "Nuuo Notification Configuration";
            NotificationTabPane.SelectedTab = tabNuuoNotification;
            tbNuuoPort.Text = conf.Port.ToString();
        }

        /// <summary>
        /// Only sets the title and tab. No fields are copied, and SaveXMPPConfig writes nothing
        /// back.
        /// </summary>
        private void InitialiseXMPPConfig(XMPPNotificationConfig conf)
        {
            this.Text = "XMPP Notification Configuration";
            NotificationTabPane.SelectedTab = tabXMPPNotification;
        }

        /// <summary>
        /// The config is kept in BulkSMSConfig before the switch, which reads through that field.
        /// </summary>
        private void InitialiseBulkSMSConfig(BulkSMSNotificationConfig conf)
        {
            this.Text = "BulkSMS Notification Configuration";
            BulkSMSConfig = conf;

            tbBulkSMSMessage.Text = conf.Message;
            // Only SpecifiedList fills the cell-number box; the other sources just tick their
            // radio button. If a source matches no case, all four stay unticked, and
            // SaveBulkSMSConfig then stores ContactList.
            switch (BulkSMSConfig.AddressListSource)
            {
                case BulkSMSNotificationConfig.BulkSMSListSource.LocalCellAddressList:
                    rbBulkSMSCellNumbers.Checked = true;
                    tbBulkSMSCellNumbers.Text = BulkSMSConfig.DestinationCellNumbers;
                    break;
                case BulkSMSNotificationConfig.BulkSMSListSource.VOIPrimaryEmailAddressList:
                    rbBulkSMSPrimaryAddress.Checked = true;
                    break;
                case BulkSMSNotificationConfig.BulkSMSListSource.VOISecondaryEmailAddressList:
                    rbBulkSMSSecondaryAddress.Checked = true;
                    break;
                case BulkSMSNotificationConfig.BulkSMSListSource.ContactList:
                    rbBulkSMSContactList.Checked = true;
                    break;
            }
            NotificationTabPane.SelectedTab = tabBulkSMSNotifications;
            // The contact-list box is refreshed last, after the radio buttons and BulkSMSConfig
            // are set.
            BulkSMSUpdateContactListTextBox();
        }

        /// <summary>
        /// Follows the same pattern as InitialiseBulkSMSConfig, using ClickatellSMSConfig and the
        /// Clickatell controls.
        /// </summary>
        private void InitialiseClickatellSMSConfig(ClickatellSMSNotificationConfig conf)
        {
            this.Text = "Clicatell Notification Configuration";
            ClickatellSMSConfig = conf;

            tbClickatellSMSMessage.Text = conf.Message;
            switch (ClickatellSMSConfig.AddressListSource)
            {
                case ClickatellSMSNotificationConfig.ClickatellListSource.LocalCellAddressList:
                    rbClickatellSMSCellNumbers.Checked = true;
                    tbClickatellSMSCellNumbers.Text = ClickatellSMSConfig.DestinationCellNumbers;
                    break;
                case ClickatellSMSNotificationConfig.ClickatellListSource.VOIPrimaryEmailAddressList:
                    rbClickatellSMSPrimaryAddress.Checked = true;
                    break;
                case ClickatellSMSNotificationConfig.ClickatellListSource.VOISecondaryEmailAddressList:
                    rbClickatellSMSSecondaryAddress.Checked = true;
                    break;
                case ClickatellSMSNotificationConfig.ClickatellListSource.ContactList:
                    rbClickatellSMSContactList.Checked = true;
                    break;
            }
            NotificationTabPane.SelectedTab = tabClickatellSMSNotification;
            // The contact-list refresh runs after the radio state and ClickatellSMSConfig are set.
            ClickatellSMSUpdateContactListTextBox();
        }

        private void InitialiseJustParkNotificationConfig(JustParkNotificationConfig conf)
        {
            this.Text = "JustPark Notification Configuration";
            NotificationTabPane.SelectedTab = tabJustParkNotification;

            // The port is shown as text, and SaveJustParkNotificationConfig reads it back with
            // int.Parse, so non-numeric text there throws on save.
            tbJPServer.Text = conf.JP_Server;
            tbJPPort.Text = conf.JP_Port.ToString();
            tbJPPath.Text = conf.JP_Path;
            tbJPUsername.Text = conf.JP_Username;
            tbJPPassword.Text = conf.JP_Password;

            // Each trigger is wrapped in a list-view item. SaveJustParkNotificationConfig rebuilds
            // JP_CameraTriggers from these items in list order, so the list view is the working
            // copy. Items are appended without clearing, so this should run once per dialog.
            foreach (JustParkNotificationConfig.JP_CameraTrigger Trigger in conf.JP_CameraTriggers)
            {
                JustParkTriggerListViewItem lvItem = new JustParkTriggerListViewItem(Trigger);
                lvJPCameraTriggers.Items.Add(lvItem);
            }
        }

        private void InitialiseCameraNotificationConfig(CameraNotificationConfig conf)
        {
            this.Text = "Camera Notification Configuration";
            NotificationTabPane.SelectedTab = tabCamera;

            // The camera triggers are held the same way. SaveCameraNotificationConfig clears
            // CameraTriggers and refills it from the list-view items.
            foreach (CameraNotificationConfig.CameraTrigger Trigger in conf.CameraTriggers)
            {
                CameraTriggerListViewItem lvItem = new CameraTriggerListViewItem(Trigger);
                lvCameraTriggers.Items.Add(lvItem);
            }
        }

        private void InitialiseBVMSNotificationConfig(BVMSNotificationConfig conf)
        {
            this.Text = "BVMS Notification Configuration";
            NotificationTabPane.SelectedTab = tabBVMS;

            // The port is stored as a string and copied both ways without parsing.
            tbBVMSPort.Text = conf.Port;
            tbBVMSText.Text = conf.Text;
        }

        private void InitialiseUnicodeNotificationConfig(ZonkeUnicodeNotificationConfig conf)
        {
            this.Text = "Seldelor Notification Configuration";
            NotificationTabPane.SelectedTab = tabUnicodeNotification;

            tbUnicodeServer.Text = conf.ServerName;
            tbUnicodeCameraID.Text = conf.CameraID;
            tbUnicodePlateVerificationTimeOut.Text = conf.VerificationTimeOut.ToString();
            tbAPIKey.Text = conf.APIKey;

            // This field is shared with the HTTP variant below. SaveZonkeUnicodeNotificationConfig
            // writes it back as the positive-notification list.
            UnicodePositiveNotificationsGUIDS = conf.NotificationsIfPositive;
            tbUnicodePositiveNotifications.Text = NamesFromGuids(UnicodePositiveNotificationsGUIDS);

            cbUseSSL.Checked = conf.UseSSL; 

            // A port of zero or less leaves the box blank. On save, a blank box becomes port 0, so
            // the value round-trips.
            if (conf.Port > 0) tbUnicodePort.Text = conf.Port.ToString();
            
        }

        private void InitialiseSeldelorHttpNotificationConfig(SeldelorHttpNotificationConfig conf)
        {
            this.Text = "Seldelor Http Notification Configuration";
            NotificationTabPane.SelectedTab = tabUnicodeHTTP;
            tbUnicodeHTTPPath.Text = conf.Path;
            tbUnicodeHTTPPort.Text = conf.Port.ToString();
            tbUnicodeHTTPServer.Text = conf.Server;
            tbUnicodeHTTPAPI.Text = conf.APIKey;

            // This reuses UnicodePositiveNotificationsGUIDS, which
            // SaveSeldelorHttpNotificationConfig writes back to NotificationsIfPositive.
            UnicodePositiveNotificationsGUIDS = conf.NotificationsIfPositive;
            tbUnicodeHTTPNotifications.Text = NamesFromGuids(UnicodePositiveNotificationsGUIDS);
        }

        private void InitialiseTelegramNotificationConfig(TelegramNotificationConfig conf)
        {
            this.Text = "Telegram Notification Configuration";
            NotificationTabPane.SelectedTab = tabTelegram;
            tbTelegramMessage.Text = conf.Message;
            tbTelegramAPIKey.Text = conf.BotAPIKey;
            tbGroupName.Text = conf.GroupChannelName;
            tbChatID.Text = conf.ChatID;
            cbSendPlateImage.Checked = conf.SendPlateImage;
            cbSendFullImage.Checked = conf.SendFrameImage;
        }

        private void InitialisePhpBBNotificationConfig(PhpBBNotificationConfig conf)
        {
            this.Text = "Php BB Notification Configuration";
            NotificationTabPane.SelectedTab = tabPhpBB;

            tbPhpBB_Password.Text = conf.Password;
            tbPhpBB_Username.Text = conf.UserName;

            // Only active forums are listed. The one whose GUID equals conf.ForumGUID is selected.
            // If the stored forum is inactive, nothing is selected, and
            // SavePhpBBNotificationConfig then keeps the old ForumGUID.
            foreach( PhpBBForumClass F in Forums )
            {
                if( F.Active )
                {
                    cbForums.Items.Add(F);
                    if( conf.ForumGUID == F.GUID )
                    {
                        cbForums.SelectedItem = F;
                    }
                    
                }
            }

            // The template list is cleared before filling, so reloading does not duplicate
            // entries.
            cbPhpBB_Templates.Items.Clear();
            foreach (PhpBBTemplateClass T in ForumTemplates)
            {
                cbPhpBB_Templates.Items.Add(T);
                if (conf.MessageTemplateGUID == T.GUID)
                {
                    // Count - 1 is the index of the template just added, so this selects the
                    // matching template.
                    cbPhpBB_Templates.SelectedIndex = cbPhpBB_Templates.Items.Count - 1;
                }
            }

            // If no template GUID matched, the first template is chosen, so a template is always
            // selected whenever any exist.
            if (cbPhpBB_Templates.SelectedIndex == -1 && cbPhpBB_Templates.Items.Count > 0) cbPhpBB_Templates.SelectedIndex = 0;

            // The Test button is enabled only when a forum ID is already stored.
            btnTest.Enabled = false;
            if (conf.ForumID != null && conf.ForumID.Length > 0 )
            {
                // The forum-name combo holds just this one item, built from the stored ID and
                // name. It is disabled below, so SavePhpBBNotificationConfig writes these same
                // values back.
                ForumDropDownItem FDDI = new ForumDropDownItem(conf.ForumID, conf.ForumName);
                cbForumNames.Items.Add(FDDI);
                cbForumNames.SelectedItem = FDDI;

                btnTest.Enabled = true;
            }
            cbForumNames.Enabled = false;
        }

        private void InitialiseMilestoneEventNotificationConfig(MilestoneEventNotificationConfig conf)
        {
            this.Text = "Milestone Notification Configuration";
            NotificationTabPane.SelectedTab = tabMilestone;
        }

        private void InitialiseGateKeeperNotificationConfig(GateKeeperNotificationConfig conf)
        {
            this.Text = "GateKeeper Notification Configuration";
            NotificationTabPane.SelectedTab = tabGateKeeper;
            tbGKServer.Text = conf.Server;
            tbGKPath.Text = conf.Path;
            tbGKPort.Text = conf.Port.ToString();
            tbGKSourceID.Text = conf.SourceID;
            tbGKMessage.Text = conf.Message;
            cbGKSendFullImage.Checked = conf.SendFrameImage;
            cbGKSendPlateImage.Checked = conf.SendPlateImage;

        }

        private void InitialiseIndigoVisionNotificationConfig(IndigoVisionNotificationConfig conf)
        {
            this.Text = "IndigoVision Notification Configuration";
            NotificationTabPane.SelectedTab = tabIndigoVision;
            tbIVAlarmServerIPAddress.Text = conf.AlarmServerAddres;
            tbIVLocalIPAddress.Text = conf.LocalIpAddress;
            tbIVMessage.Text = conf.Message;
            tbIVEventNum.Text = conf.EventNumber;
        }

        /// <summary>
        /// Turns a comma-separated list of braced GUIDs into a comma-separated list of notification
        /// names, looked up in AllNotifications. If nothing matches, it returns the input
        /// unchanged. guidlist must not be null, since Split is called on it directly.
        /// </summary>
        protected string NamesFromGuids(string guidlist)
        {
            string s = "";
            // Entries are taken exactly as split with no trimming. For example, in "{a}, {b}" the
            // second entry " {b}" does not start with "{" and is skipped.
            foreach (string G in guidlist.Split(','))
            {
                if (G.StartsWith("{") && G.EndsWith("}"))
                {
                    // Strips the braces: "{abc}" becomes "abc", which is then compared as a
                    // string.
                    string g = G.Substring(1, G.Length - 2);
                    foreach (NotificationConfig NC in AllNotifications)
                    {
                        // The match is an exact, case-sensitive string comparison against
                        // GuidID.ToString(). An entry matching several notifications adds each
                        // name, and a repeated entry adds its name again.
                        if (g == NC.GuidID.ToString())
                        {
                            if (s.Length > 0) s += ",";
                            s += NC.NotificationName;
                        }
                    }
                }
            }
            // If nothing matched, the raw list is returned. For example, "{unknown}" is shown as
            // is, and an empty list gives an empty string, which InitialisePopupConfig then
            // replaces with "[None]".
            if (s.Length == 0)
            {
                s = guidlist;
            }
            return s;
        }
        #endregion


        #region Form Management

        /// <summary>
        /// Only sets DialogResult, which closes the modal dialog. Config is not written on this
        /// path.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Writes the shared settings and conditions into Config first, then the channel-specific
        /// ones. If a channel Save method throws, the shared fields are already updated but
        /// DialogResult is never set, so the dialog stays open.
        /// </summary>
        private void btSave_Click(object sender, EventArgs e)
        {
            Config.NotificationName = tbNotificationName.Text;
            Config.Description = tbDescription.Text;
            Config.Active = cbActive.Checked;
            Config.Automatic = cbAutomatic.Checked;
            Config.StopProcessingAfterThisRule = cbStopAfterRule.Checked;

            // TryParse overwrites Age, so the 300 is never stored. Unparsable text, or values
            // outside 10 to 86400 seconds, leave the stored age unchanged. For example, "5" keeps
            // the old value and "600" stores 600.
            int Age = 300;
            if (int.TryParse(tbDetectionTimeout.Text, out Age))
            {
                if (Age >= 10 && Age <= (24 * 60 * 60))
                { //Between 10s and 24 hours
                    Config.AgeInSecondsAfterWhichDetectionsWillNotTriggerNotification = Age;
                }
            }

            #region Conditions

            Config.ConditionVehicleOfInterest = cbVehichleOfInterest.Checked;
            Config.ConditionNotVehicleOfInterest = cbNotVehicleOfInterest.Checked;

            // The human-readable level text is first converted to a level string, then parsed into
            // the list. When the option is off, the existing list is emptied in place.
            if (cbVOILevel.Checked)
            {
                string cstring = DetectionDatabase.ConvertHumanReadableLevelsToLevelString(tbLevels.Text);
                Config.VOIConditionLevelList = DetectionDatabase.CreateLevelsList(cstring);
            }
            else
            {
                Config.VOIConditionLevelList.Clear();
            }

            // When a field condition is off, all three parts are set to empty strings, so the
            // condition is stored as absent.
            if (cbVOIField.Checked)
            {
                Config.VOIConditionField = cbVOIFieldSelection.Text;
                Config.VOIConditionFieldOperator = cbVOIFieldOperator.Text;
                Config.VOIConditionFieldValue = tbVOIFieldValue.Text;

            }
            else
            {
                Config.VOIConditionField = "";
                Config.VOIConditionFieldOperator = "";
                Config.VOIConditionFieldValue = "";
            }


            // The time options are checked in priority order Between, After, Before. A value of -1
            // marks a missing bound. For example, "After" with index 18 stores start 18 and end
            // -1. A combo with no selection gives SelectedIndex -1, which also counts as no bound.
            if (cbBetweenTime.Checked)
            {
                Config.DetectionConditionEndHour = cbBetweenTimeEnd.SelectedIndex;
                Config.DetectionConditionStartHour = cbBetweenTimeStart.SelectedIndex;
            }
            else if (cbAfterTime.Checked)
            {
                Config.DetectionConditionEndHour = -1;
                Config.DetectionConditionStartHour = cbAfterTimeSelection.SelectedIndex;
            }
            else if (cbBeforeTime.Checked)
            {
                Config.DetectionConditionEndHour = cbBeforeTimeSelection.SelectedIndex;
                Config.DetectionConditionStartHour = -1;

            }
            else
            {
                Config.DetectionConditionEndHour = -1;
                Config.DetectionConditionStartHour = -1;
            }

            // This works the same way as the vehicle-of-interest field condition: unticked means
            // all three parts become empty strings.
            if (cbDetectionField.Checked)
            {
                Config.DetectionConditionField = cbDetectionFieldSelection.Text;
                Config.DetectionConditionFieldOperator = cbDetectionFieldOperator.Text;
                Config.DetectionConditionFieldValue = tbDetectionFieldValue.Text;

            }
            else
            {
                Config.DetectionConditionField = "";
                Config.DetectionConditionFieldOperator = "";
                Config.DetectionConditionFieldValue = "";
            }


            #endregion Conditions

            // Dispatch compares exact types, so a subclass of any of these configs matches no
            // branch, and only the shared settings above are saved for it.
            if (Config.GetType() == typeof(EmailNotificationConfig))
            {
                SaveEmailConfig((EmailNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(DataServerNotificationConfig))
            {
                SaveDataServerConfig((DataServerNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(HttpPostNotificationConfig))
            {
                SaveHttpPostConfig((HttpPostNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(HttpGetNotificationConfig))
            {
                SaveHttpGetConfig((HttpGetNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(PopupNotificationConfig))
            {
                SavePopupConfig((PopupNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(NuuoNotificationConfig))
            {
                SaveNuuoConfig((NuuoNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(XMPPNotificationConfig))
            {
                SaveXMPPConfig((XMPPNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(BulkSMSNotificationConfig))
            {
                SaveBulkSMSConfig((BulkSMSNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(ClickatellSMSNotificationConfig))
            {
                SaveClickatellSMSConfig((ClickatellSMSNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(JustParkNotificationConfig))
            {
                SaveJustParkNotificationConfig((JustParkNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(CameraNotificationConfig))
            {
                SaveCameraNotificationConfig((CameraNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(BVMSNotificationConfig))
            {
                SaveBVMSNotificationConfig((BVMSNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(ZonkeUnicodeNotificationConfig))
            {
                SaveZonkeUnicodeNotificationConfig((ZonkeUnicodeNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(SeldelorHttpNotificationConfig))
            {
                SaveSeldelorHttpNotificationConfig((SeldelorHttpNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(TelegramNotificationConfig))
            {
                // A warning is shown only when the chat ID is empty and the group name does not
                // start with "@". The config is saved either way.
                if (tbChatID.Text.Length == 0)
                {
                    if (!tbGroupName.Text.StartsWith("@"))
                    {

                        MessageBox.Show("The chat ID is not correct, without a chat ID no messages will be sent.");
                    }
                }
                SaveTelegrameNotificationConfig((TelegramNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(PhpBBNotificationConfig))
            {
                SavePhpBBNotificationConfig((PhpBBNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(MilestoneEventNotificationConfig))
            {
                SaveMilestoneEventNotificationConfig((MilestoneEventNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(GateKeeperNotificationConfig))
            {
                SaveGateKeeperNotificationConfig((GateKeeperNotificationConfig)Config);
            }
            else if (Config.GetType() == typeof(IndigoVisionNotificationConfig))
            {
                SaveIndigoVisionNotificationConfig((IndigoVisionNotificationConfig)Config);
            }

            // Setting OK closes the modal dialog. This is reached only if no step above threw.
            this.DialogResult = DialogResult.OK;
        }

        private void SaveEmailConfig(EmailNotificationConfig conf)
        {

            // The radio buttons are checked in priority order. Only the custom option writes the
            // address text, and if none is ticked the source becomes ContactList.
            if (this.rbCustomAddressList.Checked)
            {
                conf.DestinationEmailAddresses = tbAddressList.Text;
                conf.AddressListSource = EmailNotificationConfig.EmailAddressListSource.LocalEmailAddressList;

            }
            else if (this.rbLongEmailListInVOI.Checked)
            {
                conf.AddressListSource = EmailNotificationConfig.EmailAddressListSource.VOIFullEmailAddressList;
            }
            else if (this.rbShortEmailListInVOI.Checked)
            {
                conf.AddressListSource = EmailNotificationConfig.EmailAddressListSource.VOIShortEmailAddressList;

            }
            else
            {
                conf.AddressListSource = EmailNotificationConfig.EmailAddressListSource.ContactList;
            }


            // The selected combo item is cast to EmailTemplate, and its GUID is stored as the
            // rule's template.
            EmailTemplate ET = (EmailTemplate)cbEmailTemplates.SelectedItem;
            conf.EmailTemplateGuid = ET.GUID;
        }

        private void SaveDataServerConfig(DataServerNotificationConfig conf)
        {
            conf.ServerName = tbDataServer_Server.Text;
            // Convert.ToInt32 throws on non-numeric or out-of-range text. That exception leaves
            // the dialog open with Config partly updated.
            conf.Port = Convert.ToInt32(tbDataServer_Port.Text);
            conf.Username = tbDataServer_Username.Text;
            conf.Password = tbDataServer_Password.Text;
        }

        private void SaveHttpPostConfig(HttpPostNotificationConfig conf)
        {
            conf.Path = tbHTTPPath.Text;
            conf.Username = tbHTTPUsername.Text;
            conf.Password = tbHTTPPassword.Text;
            conf.Port = Convert.ToInt32(tbHTTPPort.Text);
            conf.UseSSL = cbHTTPPostUseSSL.Checked;
            conf.Server = tbHTTPServer.Text;
            conf.IncludeFrame = this.cbDetectionFrame.Checked;
            conf.IncludePreviousFrame = this.cbPreviousFrame.Checked;
            conf.IncludeNextFrame = this.cbNextFrame.Checked;
        }

        /// <summary>
        /// Rebuilds the URL list from the list-view items in display order, replacing whatever
        /// conf.URLs held.
        /// </summary>
        private void SaveHttpGetConfig(HttpGetNotificationConfig conf)
        {
            conf.URLs.Clear();
            foreach (HttpGetURLListViewItem item in lvHTTPGetURLs.Items)
            {
                conf.URLs.Add(item.URL);
            }
        }

        private void SavePopupConfig(PopupNotificationConfig conf)
        {
            conf.BringWindowToFront = this.cbWindowToFront.Checked;
            conf.PlaySound = this.cbPlaySound.Checked;
            conf.FlashBackground = this.cbFlashBackground.Checked;
            // VerificationRequired is derived from the "[None]" marker set by
            // InitialisePopupConfig, not from a checkbox.
            conf.VerificationRequired = tbNotificationsAfterVerification.Text != "[None]";
            conf.VerificationNotification = PopupNextNotificationsGUIDS;
            // Parsed with Convert.ToInt32, so non-numeric text throws and leaves the dialog open.
            conf.AudioVisualTimeout = Convert.ToInt32(tbAudioVisualTimeout.Text);
            conf.CheckPlateImageFirst = this.cbNumberPlateImageVerification.Checked;
            if (rbReject.Checked) conf.VerificationTimeOutAction = PopupNotificationConfig.TimeOutActionEnum.reject;
            else conf.VerificationTimeOutAction = PopupNotificationConfig.TimeOutActionEnum.accept;
            // An unticked auto-verify box stores 0, which InitialisePopupConfig reads as
            // "automatic verification off".
            if (cbEnableAutoVerification.Checked)
            {
                conf.AutomaticVerificationTimeout = Convert.ToInt32(tbAutoVerificationTimeout.Text);
            }
            else
            {
                conf.AutomaticVerificationTimeout = 0;

            }
        }

        private void SaveNuuoConfig(NuuoNotificationConfig conf)
        {
            conf.Port = Convert.ToInt32(tbNuuoPort.Text);
        }
        private void SaveXMPPConfig(XMPPNotificationConfig conf)
        {

        }

        /// <summary>
        /// Uses the same radio priority as the email sources. Cell numbers are written only for the
        /// specified-list source, and no ticked option falls back to ContactList.
        /// </summary>
        private void SaveBulkSMSConfig(BulkSMSNotificationConfig conf)
        {
            conf.Message = tbBulkSMSMessage.Text;
            if (rbBulkSMSCellNumbers.Checked)
            {
                conf.DestinationCellNumbers = tbBulkSMSCellNumbers.Text;
                conf.AddressListSource = BulkSMSNotificationConfig.BulkSMSListSource.LocalCellAddressList;
            }
            else if (rbBulkSMSPrimaryAddress.Checked)
            {
                conf.AddressListSource = BulkSMSNotificationConfig.BulkSMSListSource.VOIPrimaryEmailAddressList;
            }
            else if (rbBulkSMSSecondaryAddress.Checked)
            {
                conf.AddressListSource = BulkSMSNotificationConfig.BulkSMSListSource.VOISecondaryEmailAddressList;
            }
            else
            {
                conf.AddressListSource = BulkSMSNotificationConfig.BulkSMSListSource.ContactList;
            }
        }

        /// <summary>
        /// This mirrors SaveBulkSMSConfig for the Clickatell controls and enum.
        /// </summary>
        private void SaveClickatellSMSConfig(ClickatellSMSNotificationConfig conf)
        {
            conf.Message = tbClickatellSMSMessage.Text;
            if (rbClickatellSMSCellNumbers.Checked)
            {
                conf.DestinationCellNumbers = tbClickatellSMSCellNumbers.Text;
                conf.AddressListSource = ClickatellSMSNotificationConfig.ClickatellListSource.LocalCellAddressList;
            }
            else if (rbClickatellSMSPrimaryAddress.Checked)
            {
                conf.AddressListSource = ClickatellSMSNotificationConfig.ClickatellListSource.VOIPrimaryEmailAddressList;
            }
            else if (rbClickatellSMSSecondaryAddress.Checked)
            {
                conf.AddressListSource = ClickatellSMSNotificationConfig.ClickatellListSource.VOISecondaryEmailAddressList;
            }
            else
            {
                conf.AddressListSource = ClickatellSMSNotificationConfig.ClickatellListSource.ContactList;
            }
        }

        private void SaveJustParkNotificationConfig(JustParkNotificationConfig conf)
        {
            conf.JP_Server = tbJPServer.Text;
            // int.Parse throws on empty or non-numeric port text before the triggers are rebuilt.
            conf.JP_Port = int.Parse(tbJPPort.Text);
            conf.JP_Path = tbJPPath.Text;
            conf.JP_Username = tbJPUsername.Text;
            conf.JP_Password = tbJPPassword.Text;

            // The trigger list is cleared and refilled from the list view, so triggers removed
            // from the list view are dropped from conf.
            conf.JP_CameraTriggers.Clear();
            foreach (JustParkTriggerListViewItem lvit in lvJPCameraTriggers.Items)
            {
                conf.JP_CameraTriggers.Add(lvit.Trigger);
            }
        }

        private void SaveCameraNotificationConfig(CameraNotificationConfig conf)
        {

            // As in the JustPark save, the list view's items replace conf.CameraTriggers entirely.
            conf.CameraTriggers.Clear();
            foreach (CameraTriggerListViewItem lvit in lvCameraTriggers.Items)
            {
                conf.CameraTriggers.Add(lvit.Trigger);
            }

        }

        private void SaveBVMSNotificationConfig(BVMSNotificationConfig conf)
        {
            conf.Port = tbBVMSPort.Text;
            conf.Text = tbBVMSText.Text;
        }

        private void SaveZonkeUnicodeNotificationConfig(ZonkeUnicodeNotificationConfig conf)
        {
            conf.ServerName = tbUnicodeServer.Text;
            conf.VerificationTimeOut = int.Parse(tbUnicodePlateVerificationTimeOut.Text);
            conf.CameraID = tbUnicodeCameraID.Text;
            conf.NotificationsIfPositive = UnicodePositiveNotificationsGUIDS;
            conf.APIKey = tbAPIKey.Text;
            conf.UseSSL = this.cbUseSSL.Checked;
            // A blank box leaves port 0. Unparsable text, or text outside the short range, also
            // gives 0 because TryParse sets its out value to 0 on failure.
            // InitialiseUnicodeNotificationConfig then shows 0 as a blank box.
            short port = 0;
            if (tbUnicodePort.Text.Length > 0)
            {
                short.TryParse(tbUnicodePort.Text, out port);
            }
            conf.Port = port;

        }

        private void SaveSeldelorHttpNotificationConfig(SeldelorHttpNotificationConfig conf)
        {
            conf.Path = tbUnicodeHTTPPath.Text;
            // int.Parse throws on empty or non-numeric port text.
            conf.Port = int.Parse(tbUnicodeHTTPPort.Text);
            conf.Server = tbUnicodeHTTPServer.Text;
            conf.APIKey = this.tbUnicodeHTTPAPI.Text;
            conf.NotificationsIfPositive = UnicodePositiveNotificationsGUIDS;

        }

        private void SaveTelegrameNotificationConfig(TelegramNotificationConfig conf)
        {
            conf.Message = tbTelegramMessage.Text;
            conf.BotAPIKey = tbTelegramAPIKey.Text;
            conf.GroupChannelName = tbGroupName.Text;
            conf.ChatID = tbChatID.Text;
            conf.SendPlateImage = cbSendPlateImage.Checked;
            conf.SendFrameImage = cbSendFullImage.Checked;
        }


        /// <summary>
        /// Forum, template and forum-name values are overwritten only when their combo has a
        /// selection, so an empty selection keeps the previously stored values.
        /// </summary>
        private void SavePhpBBNotificationConfig(PhpBBNotificationConfig conf)
        {
            PhpBBForumClass F = cbForums.SelectedItem as PhpBBForumClass;
            if (F != null) conf.ForumGUID = F.GUID;
            conf.Password = tbPhpBB_Password.Text;
            conf.UserName = tbPhpBB_Username.Text;
            PhpBBTemplateClass T = cbPhpBB_Templates.SelectedItem as PhpBBTemplateClass;
            if (T != null) conf.MessageTemplateGUID = T.GUID;

            ForumDropDownItem FDDI = cbForumNames.SelectedItem as ForumDropDownItem;
            if (FDDI != null)
            {
                conf.ForumID = FDDI.ID;
                conf.ForumName = FDDI.Name;
            }
        }

        private void SaveMilestoneEventNotificationConfig(MilestoneEventNotificationConfig conf)
        {
        }

        private void SaveGateKeeperNotificationConfig(GateKeeperNotificationConfig conf)
        {
            conf.Server = tbGKServer.Text;
            conf.Path = tbGKPath.Text;
            // Only FormatException is caught. Bad port text shows a message, conf.Port keeps its
            // old value, and saving continues, so the dialog still closes with OK.
            try
            {
                conf.Port = int.Parse(tbGKPort.Text);
            }
            catch (System.FormatException fe)
            {
                MessageBox.Show("Error in Port entry:" +Environment.NewLine +fe.Message);
            }
            conf.SourceID = tbGKSourceID.Text;
            conf.Message = tbGKMessage.Text;
            conf.SendFrameImage = this.cbGKSendFullImage.Checked;
            conf.SendPlateImage = this.cbGKSendPlateImage.Checked;

        }

        private void SaveIndigoVisionNotificationConfig(IndigoVisionNotificationConfig conf)
        {
            conf.AlarmServerAddres = tbIVAlarmServerIPAddress.Text;
            conf.LocalIpAddress = tbIVLocalIPAddress.Text;
            conf.Message = tbIVMessage.Text;
            try
            {
                conf.EventNumber = tbIVEventNum.Text;
            }
            catch (System.FormatException fe)
            {
                MessageBox.Show("Error in Eventnumber:" + Environment.NewLine + fe.Message);
            }
        }

        /// <summary>
        /// The levels button is enabled only while the level condition is ticked.
        /// </summary>
        private void cbLevel_CheckedChanged(object sender, EventArgs e)
        {
            if (cbVOILevel.Checked)
            {
                btnLevels.Enabled = true;
            }
            else
            {
                btnLevels.Enabled = false;
            }

        }

        /// <summary>
        /// The three field-condition controls are enabled only while the condition is ticked.
        /// btSave_Click ignores their contents when it is not.
        /// </summary>
        private void cbField_CheckedChanged(object sender, EventArgs e)
        {
            if (cbVOIField.Checked)
            {
                cbVOIFieldSelection.Enabled = true;
                cbVOIFieldOperator.Enabled = true;
                tbVOIFieldValue.Enabled = true;
            }
            else
            {
                cbVOIFieldSelection.Enabled = false;
                cbVOIFieldOperator.Enabled = false;
                tbVOIFieldValue.Enabled = false;
            }
        }
        #endregion Form Management
    }
}
