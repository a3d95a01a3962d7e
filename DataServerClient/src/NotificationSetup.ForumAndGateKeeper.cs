/*
 * Wires the notification setup form's controls to phpBB, gate-keeper and selection dialogs. Board
 * work is event-driven: a click builds a PhpBBLogin, attaches handlers, then calls Login, and the
 * login-finish handler fills cbForumNames or posts the test topic. The handlers share
 * PhpBBConnection, Config (read as a PhpBBNotificationConfig), AllNotifications,
 * UnicodePositiveNotificationsGUIDS and bInSetupPhase. btnTest is enabled only once a
 * ForumDropDownItem is selected, and selecting a different board clears that choice. Other
 * handlers edit message templates, check the timeout and build a throwaway
 * GateKeeperNotificationConfig for a test send.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon;
using LPRCommon.Alerts;
using LPRCommon.Alerts.GateKeeper;
using LPRCommon.Alerts.PhpBB;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.UI;
using LPRCommon.Utility.ErrorHandler;
using File = System.IO.File;

namespace DataServerClient
{
    public partial class NotificationSetup : Form
    {
        /// <summary>
        /// Posts the sample topic to TestForumID only if the login succeeded. It then detaches all
        /// three handlers in either case, so this connection makes at most one test post.
        /// </summary>
        private void Instance_OnLoginFinish(object sender, EventArgs e)
        {
            if (PhpBBConnection.IsLoggedIn)
            {
                var strSubject = "Test Subject";
                // In phpBB markup, [attachment=0] places the file at index 0 of the Attachments
                // array inline. Its name matches Filename below.
                var strMessage = "This is the message about a car. \n [attachment=0]logo.jpg[/attachment]";

                var Attachments = new PhpBBAttachments[1];
                Attachments[0] = new PhpBBAttachments();
                Attachments[0].Filename = "logo.jpg";
                Attachments[0].Name = "Logo";
                Attachments[0].MimeType = "image/jpeg";
                // The logo bitmap is encoded as JPEG into memory, so the attachment bytes agree
                // with the image/jpeg MIME type.
                var b = ApplicationConfig.GlobalApplicationConfig.GetLogo();
                var ms = new MemoryStream();
                b.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                ms.Position = 0;
                Attachments[0].FileContents = ms.ToArray();


                if (!PhpBBConnection.PostNewTopicToForum(TestForumID, strSubject, strMessage, Attachments))
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.ErrorLogLevelMax, "Unable to post test message.");
            }
            PhpBBConnection.OnError -= Instance_OnError;
            PhpBBConnection.OnLoginFinish -= Instance_OnLoginFinish;
            PhpBBConnection.OnLogoutFinish -= Instance_OnLogoutFinish;
        }

        /// <summary>
        /// Fills the forum list after the login started by btnUpdateForumNames_Click finishes. It
        /// does nothing when the login failed.
        /// </summary>
        private void Instance_OnLoginFinish_ForumsUpdate(object sender, EventArgs e)
        {
            if (PhpBBConnection.IsLoggedIn)
            {
                // Queues the update on the form's UI thread so the combo box and button are only
                // changed there.
                BeginInvoke(new Action(() =>
                {
                    var phpBBConfig = (PhpBBNotificationConfig) Config;
                    cbForumNames.Items.Clear();
                    foreach (var ver in PhpBBConnection.AvailableForums)
                    {
                        var thisOption = new ForumDropDownItem(ver.Key, ver.Value);
                        cbForumNames.Items.Add(thisOption);

                        // Reselects the forum saved in the config, matched by key. For example, a
                        // saved ForumID "4" selects the entry whose key is "4" and enables the
                        // test button.
                        if (ver.Key == phpBBConfig.ForumID)
                        {
                            cbForumNames.SelectedItem = thisOption;
                            btnTest.Enabled = true;
                        }
                    }
                    cbForumNames.Enabled = true;
                }));
            }
        }

        private void btnUpdateForumNames_Click(object sender, EventArgs e)
        {
            var selectedForum = cbForums.SelectedItem as PhpBBForumClass;

            if (selectedForum == null)
            {
                MessageBox.Show("Please select a forum first.");
                return;
            }
            // Each click makes a fresh connection for the chosen board. The handlers are attached
            // before Login so the finish event is not missed.
            PhpBBConnection = new PhpBBLogin(selectedForum);
            PhpBBConnection.OnError += Instance_OnError;
            PhpBBConnection.OnLoginFinish += Instance_OnLoginFinish_ForumsUpdate;
            PhpBBConnection.OnLogoutFinish += Instance_OnLogoutFinish;


            PhpBBConnection.Login(tbPhpBB_Username.Text, tbPhpBB_Password.Text);
        }

        private void cbForums_SelectedIndexChanged(object sender, EventArgs e)
        {
            var ConfigPhpBB = ((PhpBBNotificationConfig) Config);
            var selectedForum = cbForums.SelectedItem as PhpBBForumClass;

            // Choosing the board already saved in the config keeps the current forum list and
            // selection.
            if (ConfigPhpBB.ForumGUID == selectedForum.GUID)
                return;

            cbForumNames.Items.Clear();
            // The forum list belongs to the old board, so it is emptied and the test button is
            // disabled until forums are fetched again.
            cbForumNames.SelectedItem = null; // set this back to nothing as we have a new forum selected.
            btnTest.Enabled = false;
        }

        private void cbForumNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbForumNames.SelectedItem is ForumDropDownItem)
            {
                btnTest.Enabled = true;
            }
        }

        private void btnLevels_Click(object sender, EventArgs e)
        {
            var dlg = new MultipleSelectForm();
            dlg.Description = "Select the levels to check against.";
            dlg.Title = "Notification Levels";

            // These strings are what the dialog returns when every level or no level is ticked.
            // MinSelectionCount 0 allows choosing none.
            dlg.AllSelectedResult = DetectionDatabase.HumanReadable_AllLevels;
            dlg.NoneSelecteResult = DetectionDatabase.HumanReadable_NoLevels;

            dlg.MinSelectionCount = 0;

            var levelOptions = DetectionDatabase.LevelOptionsForMultipleSelectForm(true);

            dlg.SetAvailableOptions(levelOptions, MultipleSelectForm.SortOrder.value);
            dlg.SetSelectedOptions(tbLevels.Text);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                tbLevels.Text = dlg.SelectedOptions;
            }
        }

        private void btnUnicodeHTTPNotifications_Click(object sender, EventArgs e)
        {
            var dlg = new MultipleSelectForm();
            dlg.Description = "Select the notification to be executed if positive.";
            dlg.Title = "Notification Selection";

            dlg.AllSelectedResult = "[All Notifications]";
            dlg.NoneSelecteResult = "[None]";

            dlg.MinSelectionCount = 0;

            var selectNotificationOptions = new List<KeyValuePair<string, string>>();

            foreach (var n in AllNotifications)
            {
                // Each key is the notification GUID wrapped in braces, for example "{abc}", shown
                // under its name. The selection string keeps these keys.
                selectNotificationOptions.Add(new KeyValuePair<string, string>("{" + n.GuidID + "}", n.NotificationName));
            }

            dlg.SetAvailableOptions(selectNotificationOptions, MultipleSelectForm.SortOrder.value);
            dlg.SetSelectedOptions(UnicodePositiveNotificationsGUIDS);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The raw key string is kept for saving. The text box shows the matching names
                // through NamesFromGuids.
                UnicodePositiveNotificationsGUIDS = dlg.SelectedOptions;
                tbUnicodeHTTPNotifications.Text = NamesFromGuids(dlg.SelectedOptions);
            }
        }

        private void tbDetectionTimeout_Validating(object sender, CancelEventArgs e)
        {
            int temp;

            // Accepts whole seconds from 10 to 86400 inclusive. For example, "10" and "86400"
            // pass, while "9", "86401" and "abc" fail. Setting Cancel keeps focus in the box until
            // it is corrected.
            if (int.TryParse(tbDetectionTimeout.Text, out temp) && temp >= 10 && temp <= (60*60*24))
            {
                e.Cancel = false;
            }
            else
            {
                MessageBox.Show("The field needs to be a number between 10s and 86400s (1 day).", "Incorrect period",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                e.Cancel = true;
            }
        }

        private void cbNotVehicleOfInterest_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking needs no confirmation. The re-entrant event raised by unchecking below
            // also stops here.
            if (!cbNotVehicleOfInterest.Checked)
                return;

            // While bInSetupPhase is set, for example when saved settings are loaded, the box is
            // checked without a prompt.
            if (!bInSetupPhase)
            {
                if (MessageBox.Show("This can generate a large number of alerts! \nAre you sure you want to set this up?",
                    "Advanced Options Selected", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    cbNotVehicleOfInterest.Checked = true;
                    // Confirming makes the two vehicle-of-interest options mutually exclusive.
                    cbVehichleOfInterest.Checked = false;
                }
                else
                {
                    cbNotVehicleOfInterest.Checked = false;
                }
            }
        }

        private void cbGKField_SelectedIndexChanged(object sender, EventArgs e)
        {
            var field = (FieldListItem) cbGKField.SelectedItem;
            // Inserts the field placeholder at the caret. For example, Field "Plate" with the
            // caret at 5 in "Car: " gives "Car: {Plate}".
            tbGKMessage.Text = tbGKMessage.Text.Insert(tbGKMessage.SelectionStart, "{" + field.Field + "}");
        }

        private void btnGKSendTestMessage_Click(object sender, EventArgs e)
        {
            var ConfigGK = new GateKeeperNotificationConfig();

            ConfigGK.Server = tbGKServer.Text;
            ConfigGK.Path = tbGKPath.Text;
            try
            {
                ConfigGK.Port = int.Parse(tbGKPort.Text);
            }
            catch (FormatException fe)
            {
                MessageBox.Show("Error in Port entry:" + Environment.NewLine + fe.Message);
            }
            ConfigGK.SourceID = tbGKSourceID.Text;
            ConfigGK.Message = tbGKMessage.Text;

            // These flags tell the processor which images to include in the test message.
            ConfigGK.SendFrameImage = cbGKSendFullImage.Checked;
            ConfigGK.SendPlateImage = cbGKSendPlateImage.Checked;

            Image<Bgr, byte> fullImage = null;
            if (ConfigGK.SendFrameImage) // if we are sending the full image, then add the company logo to the message.
            {
                fullImage = new Image<Bgr, byte>(ApplicationConfig.GlobalApplicationConfig.GetLogo());
            }

            // The processor is built only around the test config, with the first two arguments
            // null. SendTestMessage receives the image, which is null when the full frame is not
            // requested.
            var gk = new GateKeeperNotificationProcessorClass(null, null, ConfigGK);
            gk.SendTestMessage(ConfigGK, fullImage);
        }

        private void cbUseSSL_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void cbIVFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            var field = (FieldListItem) cbIVFields.SelectedItem;
            tbIVMessage.Text = tbIVMessage.Text.Insert(tbIVMessage.SelectionStart, "{" + field.Field + "}");
        }

        private void label59_Click(object sender, EventArgs e)
        {
        }

        private void cbIVEventNumField_SelectedIndexChanged(object sender, EventArgs e)
        {
            var field = (FieldListItem) cbIVEventNumField.SelectedItem;
            // Unlike the other field lists, this one replaces the whole event-number text with a
            // single placeholder.
            tbIVEventNum.Text = "{" + field.Field + "}";
        }

        #region Dispose

        /// <summary>
        /// Releases the designer's component container when disposing explicitly, then lets the
        /// base form dispose itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
