/*
 * Event handlers for the alert settings dialog keep its controls consistent with each other and
 * with the config objects the form holds. Check and radio handlers enable dependent inputs, field
 * combo boxes insert a braced placeholder at the caret of a message box, and contact buttons open
 * a picker and then rebuild a summary from the config's guid lists. Three trigger list views share
 * one add, move, delete and edit pattern built on URLDetailsForm. Follow-up pickers store the
 * chosen keys in string fields and show names via NamesFromGuids, and test buttons build a
 * throwaway messenger config or start a forum login whose events release the connection.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Net.Mail;


using Emgu.CV;
using Emgu.CV.Structure;


using LPRCommon;
using LPRCommon.Config;
using LPRCommon.Alerts.SMS;
using LPRCommon.UI;
using LPRCommon.UI.Contacts;
using LPRCommon.Database;
using LPRCommon.Alerts;

using System.Net.Http;
using LPRCommon.Alerts.JustPark;
using LPRCommon.Alerts.TelegramNotification;
using LPRCommon.Alerts.PhpBB;

namespace DataServerClient
{
    public partial class NotificationSetup : Form
    {
        /// <summary>
        /// Makes the three time-window check boxes mutually exclusive. Checking this one disables
        /// the after and between boxes and enables only its own time selector. Unchecking it
        /// re-enables all three boxes and disables every selector, so no window is editable until a
        /// box is ticked again. The two sibling handlers below follow the same pattern for their
        /// own box.
        /// </summary>
        private void cbBeforeTime_CheckedChanged(object sender, EventArgs e)
        {
            if (cbBeforeTime.Checked)
            {
                cbBeforeTime.Enabled = true;
                cbAfterTime.Enabled = false;
                cbBetweenTime.Enabled = false;

                cbBeforeTimeSelection.Enabled = true;
                cbAfterTimeSelection.Enabled = false;
                cbBetweenTimeStart.Enabled = false;
                cbBetweenTimeEnd.Enabled = false;
            }
            else
            {
                // With no window chosen, any of the three may be picked, but none of the selectors
                // stays active.
                cbBeforeTime.Enabled = true;
                cbAfterTime.Enabled = true;
                cbBetweenTime.Enabled = true;

                cbBeforeTimeSelection.Enabled = false;
                cbAfterTimeSelection.Enabled = false;
                cbBetweenTimeStart.Enabled = false;
                cbBetweenTimeEnd.Enabled = false;
            }
        }

        /// <summary>
        /// Mirror of the before-time handler: a checked after box locks out the other two windows
        /// and leaves only cbAfterTimeSelection usable.
        /// </summary>
        private void cbAfterTime_CheckedChanged(object sender, EventArgs e)
        {
            if (cbAfterTime.Checked)
            {
                cbBeforeTime.Enabled = false;
                cbAfterTime.Enabled = true;
                cbBetweenTime.Enabled = false;

                cbBeforeTimeSelection.Enabled = false;
                cbAfterTimeSelection.Enabled = true;
                cbBetweenTimeStart.Enabled = false;
                cbBetweenTimeEnd.Enabled = false;
            }
            else
            {
                cbBeforeTime.Enabled = true;
                cbAfterTime.Enabled = true;
                cbBetweenTime.Enabled = true;

                cbBeforeTimeSelection.Enabled = false;
                cbAfterTimeSelection.Enabled = false;
                cbBetweenTimeStart.Enabled = false;
                cbBetweenTimeEnd.Enabled = false;
            }
        }

        /// <summary>
        /// The between window is the only one that needs two inputs, so its start and end selectors
        /// are enabled together and disabled together.
        /// </summary>
        private void cbBetweenTime_CheckedChanged(object sender, EventArgs e)
        {
            if (cbBetweenTime.Checked)
            {
                cbBeforeTime.Enabled = false;
                cbAfterTime.Enabled = false;
                cbBetweenTime.Enabled = true;

                cbBeforeTimeSelection.Enabled = false;
                cbAfterTimeSelection.Enabled = false;
                cbBetweenTimeStart.Enabled = true;
                cbBetweenTimeEnd.Enabled = true;
            }
            else
            {
                cbBeforeTime.Enabled = true;
                cbAfterTime.Enabled = true;
                cbBetweenTime.Enabled = true;

                cbBeforeTimeSelection.Enabled = false;
                cbAfterTimeSelection.Enabled = false;
                cbBetweenTimeStart.Enabled = false;
                cbBetweenTimeEnd.Enabled = false;
            }
        }
        /// <summary>
        /// The free-text address box is editable only while the custom list option is selected; its
        /// text is not cleared when it is disabled.
        /// </summary>
        private void rbCustomAddressList_CheckedChanged(object sender, EventArgs e)
        {
            if (rbCustomAddressList.Checked)
            {
                tbAddressList.Enabled = true;
            }
            else
            {
                tbAddressList.Enabled = false;
            }
        }

        /// <summary>
        /// The vehicle-of-interest and not-vehicle-of-interest filters exclude each other, so
        /// ticking this box clears the other one. Unticking it leaves the other box as it is.
        /// </summary>
        private void cbVehichleOfInterest_CheckedChanged(object sender, EventArgs e)
        {
            if (cbVehichleOfInterest.Checked)
            {
                cbNotVehicleOfInterest.Checked = false;
            }

            // Dependent controls need both of their parent boxes. The field operator, selection
            // and value follow cbVOIField only while this box is checked, and the levels button
            // follows cbVOILevel in the same way. For example, with this box checked and
            // cbVOIField unchecked, cbVOIField is enabled but its operator, selection and value
            // stay disabled.
            bool bChecked = cbVehichleOfInterest.Checked;
            cbVOIField.Enabled = bChecked;
            cbVOIFieldOperator.Enabled = (bChecked && cbVOIField.Checked);
            cbVOIFieldSelection.Enabled = (bChecked && cbVOIField.Checked);
            tbVOIFieldValue.Enabled = (bChecked && cbVOIField.Checked);

            cbVOILevel.Enabled = bChecked;
            btnLevels.Enabled = (bChecked && cbVOILevel.Checked);
        }

        /// <summary>
        /// The detection-field selection, operator and value are usable together only while the
        /// detection field filter is ticked.
        /// </summary>
        private void cbDetectionField_CheckedChanged(object sender, EventArgs e)
        {
            cbDetectionFieldSelection.Enabled = cbDetectionField.Checked;
            cbDetectionFieldOperator.Enabled = cbDetectionField.Checked;
            tbDetectionFieldValue.Enabled = cbDetectionField.Checked;
        }
        /// <summary>
        /// The timeout box follows the auto-verification box; the verification picker below may
        /// also switch both off.
        /// </summary>
        private void cbEnableAutoVerification_CheckedChanged(object sender, EventArgs e)
        {
            tbAutoVerificationTimeout.Enabled = cbEnableAutoVerification.Checked;
        }

        /// <summary>
        /// Opens the contact picker over the email config's contact and group id lists together
        /// with the full contact store. The summary is refreshed only when the picker returns OK.
        /// </summary>
        private void btContactList_Click(object sender, EventArgs e)
        {
            ContactSelectionForm contactSelectionForm = new ContactSelectionForm(EmailConfig.ContactList, EmailConfig.ContactGroupList, AllContacts);
            if (contactSelectionForm.ShowDialog() == DialogResult.OK)
            {
                UpdateContactListTextBox();
            }
        }
        /// <summary>
        /// Builds the recipient summary from EmailConfig's guid lists. Contacts come first as first
        /// name and surname, then groups by name, all joined with a semicolon and a space. For
        /// example, two contacts and one group give 'A B; C D; Group1'. Each id is resolved through
        /// AllContacts, and an id with no record contributes no name.
        /// </summary>
        private void UpdateContactListTextBox()
        {
            string sDisplayString = "";
            foreach (Guid contactGuid in EmailConfig.ContactList)
            {
                // The separator is placed in front of each entry after the first, so the summary
                // never starts with one.
                if (sDisplayString.Length > 0)
                {
                    sDisplayString += "; ";
                }
                Contact contactRecord = AllContacts.GetContact(contactGuid);
                if (contactRecord != null)
                {
                    sDisplayString += (contactRecord.FirstName + " " + contactRecord.Surname);
                }
            }
            // Groups are appended after all contacts, so the same length check also joins the two
            // lists.
            foreach (Guid contactGroupGuid in EmailConfig.ContactGroupList)
            {
                if (sDisplayString.Length > 0)
                {
                    sDisplayString += "; ";
                }
                ContactGroup contactGroupRecord = AllContacts.GetContactGroup(contactGroupGuid);
                if (contactGroupRecord != null)
                {
                    sDisplayString += (contactGroupRecord.Name);
                }
            }
            tbContactList.Text = sDisplayString;
        }

        /// <summary>
        /// The contact picker button is usable only while the contact list option is selected.
        /// </summary>
        private void rbContactList_CheckedChanged(object sender, EventArgs e)
        {
            if (rbContactList.Checked)
            {
                btContactList.Enabled = true;
            }
            else
            {
                btContactList.Enabled = false;
            }
        }
        /// <summary>
        /// Uses the same summary logic as the email recipients, but reads BulkSMSConfig's contact
        /// and group lists and writes to tbBulkSMSContactList.
        /// </summary>
        private void BulkSMSUpdateContactListTextBox()
        {
            string sDisplayString = "";
            foreach (Guid contactGuid in BulkSMSConfig.ContactList)
            {
                if (sDisplayString.Length > 0)
                {
                    sDisplayString += "; ";
                }
                Contact contactRecord = AllContacts.GetContact(contactGuid);
                if (contactRecord != null)
                {
                    sDisplayString += (contactRecord.FirstName + " " + contactRecord.Surname);
                }
            }
            foreach (Guid contactGroupGuid in BulkSMSConfig.ContactGroupList)
            {
                if (sDisplayString.Length > 0)
                {
                    sDisplayString += "; ";
                }
                ContactGroup contactGroupRecord = AllContacts.GetContactGroup(contactGroupGuid);
                if (contactGroupRecord != null)
                {
                    sDisplayString += (contactGroupRecord.Name);
                }
            }
            tbBulkSMSContactList.Text = sDisplayString;
        }

        /// <summary>
        /// Inserts the chosen field as a braced placeholder at the caret of the message box. For
        /// example, with the text 'Plate  seen' and the caret at 6, choosing a field named Plate
        /// gives 'Plate {Plate} seen'.
        /// </summary>
        private void cbBulkSMSFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            FieldListItem fieldListItem = (FieldListItem)cbBulkSMSFields.SelectedItem;
            tbBulkSMSMessage.Text = tbBulkSMSMessage.Text.Insert(tbBulkSMSMessage.SelectionStart, "{" + fieldListItem.Field + "}");
            return;
        }
        /// <summary>
        /// Edits the BulkSMS recipient lists through the shared contact picker and rebuilds their
        /// summary on OK.
        /// </summary>
        private void btnBulkSMSContactSelect_Click(object sender, EventArgs e)
        {
            ContactSelectionForm contactSelectionForm = new ContactSelectionForm(BulkSMSConfig.ContactList, BulkSMSConfig.ContactGroupList, AllContacts);
            if (contactSelectionForm.ShowDialog() == DialogResult.OK)
            {
                BulkSMSUpdateContactListTextBox();
            }
        }

        /// <summary>
        /// Recomputes both recipient inputs from the current state of both radio buttons, so the
        /// result is the same whichever button raised the event. Typed cell numbers are editable
        /// only with the numbers option, and the picker button works only with the contact list
        /// option.
        /// </summary>
        private void rbBulkSMSContactList_CheckedChanged(object sender, EventArgs e)
        {
            if (rbBulkSMSCellNumbers.Checked)
            {
                tbBulkSMSCellNumbers.Enabled = true;
            }
            else
            {
                tbBulkSMSCellNumbers.Enabled = false;
            }

            if (rbBulkSMSContactList.Checked)
            {
                btnBulkSMSContactSelect.Enabled = true;
            }
            else
            {
                btnBulkSMSContactSelect.Enabled = false;
            }
        }
        /// <summary>
        /// Summary builder for ClickatellSMSConfig's recipient lists, identical in form to the
        /// email and BulkSMS versions.
        /// </summary>
        private void ClickatellSMSUpdateContactListTextBox()
        {
            string sDisplayString = "";
            foreach (Guid contactGuid in ClickatellSMSConfig.ContactList)
            {
                if (sDisplayString.Length > 0)
                {
                    sDisplayString += "; ";
                }
                Contact contactRecord = AllContacts.GetContact(contactGuid);
                if (contactRecord != null)
                {
                    sDisplayString += (contactRecord.FirstName + " " + contactRecord.Surname);
                }
            }
            foreach (Guid contactGroupGuid in ClickatellSMSConfig.ContactGroupList)
            {
                if (sDisplayString.Length > 0)
                {
                    sDisplayString += "; ";
                }
                ContactGroup contactGroupRecord = AllContacts.GetContactGroup(contactGroupGuid);
                if (contactGroupRecord != null)
                {
                    sDisplayString += (contactGroupRecord.Name);
                }
            }
            tbClickatellSMSContactList.Text = sDisplayString;
        }
        /// <summary>
        /// Opens the picker over ClickatellSMSConfig's lists; the summary is rebuilt only on OK.
        /// </summary>
        private void btnClickatellSMSContactSelect_Click(object sender, EventArgs e)
        {
            ContactSelectionForm contactSelectionForm = new ContactSelectionForm(ClickatellSMSConfig.ContactList, ClickatellSMSConfig.ContactGroupList, AllContacts);
            if (contactSelectionForm.ShowDialog() == DialogResult.OK)
            {
                ClickatellSMSUpdateContactListTextBox();
            }
        }

        /// <summary>
        /// Like the BulkSMS radio handler, it derives both the numbers box and the picker button
        /// from both radio buttons.
        /// </summary>
        private void rbClickatellSMSContactList_CheckedChanged(object sender, EventArgs e)
        {
            if (rbClickatellSMSCellNumbers.Checked)
            {
                tbClickatellSMSCellNumbers.Enabled = true;
            }
            else
            {
                tbClickatellSMSCellNumbers.Enabled = false;
            }

            if (rbClickatellSMSContactList.Checked)
            {
                btnClickatellSMSContactSelect.Enabled = true;
            }
            else
            {
                btnClickatellSMSContactSelect.Enabled = false;
            }
        }

        /// <summary>
        /// Inserts the selected field placeholder at the caret of tbClickatellSMSMessage, as the
        /// BulkSMS field handler does.
        /// </summary>
        private void cbClickatellSMSFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            FieldListItem fieldListItem = (FieldListItem)cbClickatellSMSFields.SelectedItem;
            tbClickatellSMSMessage.Text = tbClickatellSMSMessage.Text.Insert(tbClickatellSMSMessage.SelectionStart, "{" + fieldListItem.Field + "}");
            return;
        }
        /// <summary>
        /// Comparison for List.Sort that orders pairs by Value, the notification name shown to the
        /// user, using string.CompareTo, which is culture-sensitive. For example, 'Gate B' sorts
        /// before 'Gate C' whatever their keys are.
        /// </summary>
        private int KeyValuePairCompare(KeyValuePair<string,string> first, KeyValuePair<string,string> second)
        {
            return first.Value.CompareTo(second.Value);
        }
        /// <summary>
        /// Chooses which notifications run after a verification. Each option's key is either the
        /// braced guid of the notification or, when bUseGuidsForPopupNotifications is false, its
        /// name; the value is always the name. The list is sorted by name here and passed with
        /// SortOrder.none so the form keeps that order. On OK the selected keys are stored in
        /// PopupNextNotificationsGUIDS and shown through NamesFromGuids.
        /// </summary>
        private void btVerificationSelect_Click(object sender, EventArgs e)
        {
            MultipleSelectForm multipleSelectForm = new MultipleSelectForm();
            multipleSelectForm.Description = "Select the notification to be executed after verification.";
            multipleSelectForm.Title = "Notification Selection";

            // The none text set here is the same literal that the check after the dialog compares
            // SelectedOptions against, so the two must change together.
            multipleSelectForm.AllSelectedResult = "[All Notifications]";
            multipleSelectForm.NoneSelecteResult = "[None]";
            // A minimum of zero lets the user clear every follow-up notification.
            multipleSelectForm.MinSelectionCount = 0;

            List<KeyValuePair<string,string>> notificationList = new List<KeyValuePair<string,string>>();
            
            foreach(NotificationConfig notificationConfig in AllNotifications)
            {
                if(bUseGuidsForPopupNotifications)
                {
                    // The braces around the guid match the key form used by the positive-result
                    // picker below.
                    notificationList.Add(new KeyValuePair<string,string>("{" + notificationConfig.GuidID.ToString() + "}", notificationConfig.NotificationName));
                }
                else
                {
                    notificationList.Add(new KeyValuePair<string,string>(notificationConfig.NotificationName, notificationConfig.NotificationName));
                }
            }
            notificationList.Sort(KeyValuePairCompare);
            multipleSelectForm.SetAvailableOptions(notificationList, MultipleSelectForm.SortOrder.none);
            multipleSelectForm.SetSelectedOptions(PopupNextNotificationsGUIDS);
            if (multipleSelectForm.ShowDialog() == DialogResult.OK)
            {
                PopupNextNotificationsGUIDS = multipleSelectForm.SelectedOptions;
                tbNotificationsAfterVerification.Text =  NamesFromGuids(PopupNextNotificationsGUIDS);
            }

            // Runs after the dialog whether or not it was confirmed. When SelectedOptions is
            // '[None]', the auto-verification box and timeout are disabled; otherwise both are
            // enabled.
            if (multipleSelectForm.SelectedOptions == "[None]")
            {
                cbEnableAutoVerification.Enabled = false;
                tbAutoVerificationTimeout.Enabled = false;
            }
            else
            {
                cbEnableAutoVerification.Enabled = true;
                tbAutoVerificationTimeout.Enabled = true;
            }
        }

        /// <summary>
        /// Adds a camera trigger to the JP list. The trigger starts with a one-second delay and
        /// empty parameters, so the details form opens with those defaults, and the form's URL
        /// becomes the trigger's parameters. Nothing is added if the form is cancelled, and a new
        /// row always goes to the end of the list.
        /// </summary>
        private void btnJP_Add_Click(object sender, EventArgs e)
        {
            JustParkNotificationConfig.JP_CameraTrigger trigger = new JustParkNotificationConfig.JP_CameraTrigger();
            trigger.DelayInSeconds = 1;
            trigger.Parameters = "";
            URLDetailsForm urlDetailsForm = new URLDetailsForm(trigger.Parameters, trigger.DelayInSeconds);
            if (urlDetailsForm.ShowDialog() == DialogResult.OK)
            {
                trigger.Parameters = urlDetailsForm.URL;
                trigger.DelayInSeconds = urlDetailsForm.DelayInSeconds;
                JustParkTriggerListViewItem listViewItem = new JustParkTriggerListViewItem(trigger);
                lvJPCameraTriggers.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Moves the single selected row up one place by removing it and inserting it at index - 1.
        /// For example, with rows A, B, C and C selected at index 2, removing gives A, B, and
        /// inserting at 1 gives A, C, B. The selection handler enables this button only when index
        /// &gt; 0.
        /// </summary>
        private void btnJP_Up_Click(object sender, EventArgs e)
        {
            if (lvJPCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvJPCameraTriggers.SelectedIndices[0];
                JustParkTriggerListViewItem currentItem = (JustParkTriggerListViewItem)lvJPCameraTriggers.Items[index];
                lvJPCameraTriggers.Items.RemoveAt(index);
                lvJPCameraTriggers.Items.Insert(index - 1, currentItem);
            }
        }

        /// <summary>
        /// Moves the row down one place. Removal shortens the list by one, so inserting at index +
        /// 1 lands the row just past its old neighbour. With A, B, C and B selected at index 1,
        /// removing gives A, C, and inserting at 2 gives A, C, B.
        /// </summary>
        private void btnJP_Down_Click(object sender, EventArgs e)
        {
            if (lvJPCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvJPCameraTriggers.SelectedIndices[0];
                JustParkTriggerListViewItem currentItem = (JustParkTriggerListViewItem)lvJPCameraTriggers.Items[index];
                lvJPCameraTriggers.Items.RemoveAt(index);
                lvJPCameraTriggers.Items.Insert(index + 1, currentItem);
            }
        }

        /// <summary>
        /// Deletes a row only when exactly one is selected; a selection of several rows does
        /// nothing.
        /// </summary>
        private void btnJP_Delete_Click(object sender, EventArgs e)
        {
            if (lvJPCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvJPCameraTriggers.SelectedIndices[0];
                lvJPCameraTriggers.Items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Gates the row buttons on a single selection: Up needs a row above and Down needs a row
        /// below. With three rows, index 0 enables Down only, index 2 enables Up only, and index 1
        /// enables both. No selection, or several selected rows, disables all three buttons.
        /// </summary>
        private void lvJPCameraTriggers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvJPCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvJPCameraTriggers.SelectedIndices[0];
                btnJP_Delete.Enabled = true;
                btnJP_Up.Enabled = index > 0;
                btnJP_Down.Enabled = (index < (lvJPCameraTriggers.Items.Count - 1));
            }
            else
            {
                btnJP_Delete.Enabled = false;
                btnJP_Up.Enabled = false;
                btnJP_Down.Enabled = false;
            }
        }

        /// <summary>
        /// Edits the selected trigger in place through the details form. It then replaces the row
        /// with a new item built from the same trigger at the same index, so the row shows the new
        /// values. On cancel, the trigger and the row are left untouched.
        /// </summary>
        private void lvJPCameraTriggers_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lvJPCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvJPCameraTriggers.SelectedIndices[0];
                JustParkNotificationConfig.JP_CameraTrigger trigger = ((JustParkTriggerListViewItem)lvJPCameraTriggers.Items[index]).Trigger;
                URLDetailsForm urlDetailsForm = new URLDetailsForm(trigger.Parameters, trigger.DelayInSeconds);
                if (urlDetailsForm.ShowDialog() == DialogResult.OK)
                {
                    trigger.Parameters = urlDetailsForm.URL;
                    trigger.DelayInSeconds = urlDetailsForm.DelayInSeconds;

                    JustParkTriggerListViewItem newItem = new JustParkTriggerListViewItem(trigger);
                    // Removing and then inserting at the same index keeps the row's position in
                    // the trigger order.
                    lvJPCameraTriggers.Items.RemoveAt(index);
                    lvJPCameraTriggers.Items.Insert(index, newItem);
                }
            }
        }

        private void btnHTTPTest_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Inserts the chosen field placeholder at the caret of tbJPPath.
        /// </summary>
        private void cbJustParkFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            FieldListItem fieldListItem = (FieldListItem)cbJustParkFields.SelectedItem;
            tbJPPath.Text = tbJPPath.Text.Insert(tbJPPath.SelectionStart, "{" + fieldListItem.Field + "}");
            return;
        }

        /// <summary>
        /// Same add pattern for the HTTP GET list: a one-second default delay and an empty URL seed
        /// the details form, and the row is appended only on OK.
        /// </summary>
        private void btnHTTP_Add_Click(object sender, EventArgs e)
        {
            HttpGetNotificationConfig.URLParameters trigger = new HttpGetNotificationConfig.URLParameters();
            trigger.DelayInSeconds = 1;
            trigger.URL = "";
            URLDetailsForm urlDetailsForm = new URLDetailsForm(trigger.URL, trigger.DelayInSeconds);
            if(urlDetailsForm.ShowDialog() == DialogResult.OK)
            {
                trigger.URL = urlDetailsForm.URL;
                trigger.DelayInSeconds = urlDetailsForm.DelayInSeconds;
                HttpGetURLListViewItem listViewItem = new HttpGetURLListViewItem(trigger);
                lvHTTPGetURLs.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Same remove-and-insert move as the other lists, one place up.
        /// </summary>
        private void btnHTTP_Up_Click(object sender, EventArgs e)
        {
            if (lvHTTPGetURLs.SelectedIndices.Count == 1)
            {
                int index = lvHTTPGetURLs.SelectedIndices[0];
                HttpGetURLListViewItem currentItem = (HttpGetURLListViewItem)lvHTTPGetURLs.Items[index];
                lvHTTPGetURLs.Items.RemoveAt(index);
                lvHTTPGetURLs.Items.Insert(index - 1, currentItem);
            }
        }

        /// <summary>
        /// One place down, by the same remove-and-insert step.
        /// </summary>
        private void btnHTTP_Down_Click(object sender, EventArgs e)
        {
            if (lvHTTPGetURLs.SelectedIndices.Count == 1)
            {
                int index = lvHTTPGetURLs.SelectedIndices[0];
                HttpGetURLListViewItem currentItem = (HttpGetURLListViewItem)lvHTTPGetURLs.Items[index];
                lvHTTPGetURLs.Items.RemoveAt(index);
                lvHTTPGetURLs.Items.Insert(index + 1, currentItem);
            }
        }

        /// <summary>
        /// Removes the single selected URL row.
        /// </summary>
        private void btnHTTP_Delete_Click(object sender, EventArgs e)
        {
            if (lvHTTPGetURLs.SelectedIndices.Count == 1)
            {
                int index = lvHTTPGetURLs.SelectedIndices[0];
                lvHTTPGetURLs.Items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Edits the URLParameters object held by the row, then swaps in a fresh row built from it
        /// at the same index.
        /// </summary>
        private void lvHTTPGetURLs_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lvHTTPGetURLs.SelectedIndices.Count == 1)
            {
                int index = lvHTTPGetURLs.SelectedIndices[0];
                HttpGetNotificationConfig.URLParameters trigger = ((HttpGetURLListViewItem)lvHTTPGetURLs.Items[index]).URL;
                URLDetailsForm urlDetailsForm = new URLDetailsForm(trigger.URL, trigger.DelayInSeconds);
                if (urlDetailsForm.ShowDialog() == DialogResult.OK)
                {
                    trigger.URL = urlDetailsForm.URL;
                    trigger.DelayInSeconds = urlDetailsForm.DelayInSeconds;
                    HttpGetURLListViewItem newItem = new HttpGetURLListViewItem(trigger);
                    lvHTTPGetURLs.Items.RemoveAt(index);
                    lvHTTPGetURLs.Items.Insert(index, newItem);
                }
            }
        }

        /// <summary>
        /// Gates Delete, Up and Down for the URL list with the same single-selection and neighbour
        /// rules as the other trigger lists.
        /// </summary>
        private void lvHTTPGetURLs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(lvHTTPGetURLs.SelectedIndices.Count == 1)
            {
                int index = lvHTTPGetURLs.SelectedIndices[0];
                btnHTTP_Delete.Enabled = true;
                btnHTTP_Up.Enabled = index > 0;
                btnHTTP_Down.Enabled = (index < (lvHTTPGetURLs.Items.Count - 1));
            }
            else
            {
                btnHTTP_Delete.Enabled = false;
                btnHTTP_Up.Enabled = false;
                btnHTTP_Down.Enabled = false;
            }
        }

        /// <summary>
        /// Adds a camera trigger with a one-second default delay; the details form's URL text is
        /// stored as the trigger's parameters. Nothing is added on cancel.
        /// </summary>
        private void btn_CamAdd_Click(object sender, EventArgs e)
        {
            CameraNotificationConfig.CameraTrigger trigger = new CameraNotificationConfig.CameraTrigger();
            trigger.DelayInSeconds = 1;
            trigger.Parameters = "";
            URLDetailsForm urlDetailsForm = new URLDetailsForm(trigger.Parameters, trigger.DelayInSeconds);
            if (urlDetailsForm.ShowDialog() == DialogResult.OK)
            {
                trigger.Parameters = urlDetailsForm.URL;
                trigger.DelayInSeconds = urlDetailsForm.DelayInSeconds;
                CameraTriggerListViewItem listViewItem = new CameraTriggerListViewItem(trigger);
                lvCameraTriggers.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Moves the selected camera trigger up one place; it is enabled only when a row sits above
        /// it.
        /// </summary>
        private void btn_CamUp_Click(object sender, EventArgs e)
        {
            if (lvCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvCameraTriggers.SelectedIndices[0];
                CameraTriggerListViewItem currentItem = (CameraTriggerListViewItem)lvCameraTriggers.Items[index];
                lvCameraTriggers.Items.RemoveAt(index);
                lvCameraTriggers.Items.Insert(index - 1, currentItem);
            }
        }

        /// <summary>
        /// Moves the selected camera trigger down one place; it is enabled only when a row sits
        /// below it.
        /// </summary>
        private void btn_CamDown_Click(object sender, EventArgs e)
        {
            if (lvCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvCameraTriggers.SelectedIndices[0];
                CameraTriggerListViewItem currentItem = (CameraTriggerListViewItem)lvCameraTriggers.Items[index];
                lvCameraTriggers.Items.RemoveAt(index);
                lvCameraTriggers.Items.Insert(index + 1, currentItem);
            }
        }

        /// <summary>
        /// Removes the camera trigger only when exactly one row is selected.
        /// </summary>
        private void btn_CamDel_Click(object sender, EventArgs e)
        {
            if (lvCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvCameraTriggers.SelectedIndices[0];
                lvCameraTriggers.Items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Uses the same button gating as the other lists: with four rows, index 3 enables Delete
        /// and Up but not Down.
        /// </summary>
        private void lvCameraTriggers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvCameraTriggers.SelectedIndices[0];
                btn_CamDel.Enabled = true;
                btn_CamUp.Enabled = index > 0;
                btn_CamDown.Enabled = (index < (lvCameraTriggers.Items.Count - 1));
            }
            else
            {
                btn_CamDel.Enabled = false;
                btn_CamUp.Enabled = false;
                btn_CamDown.Enabled = false;
            }
        }

        /// <summary>
        /// Edits the camera trigger in place, then rebuilds its row at the same index so the order
        /// is kept.
        /// </summary>
        private void lvCameraTriggers_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lvCameraTriggers.SelectedIndices.Count == 1)
            {
                int index = lvCameraTriggers.SelectedIndices[0];
                CameraNotificationConfig.CameraTrigger trigger = ((CameraTriggerListViewItem)lvCameraTriggers.Items[index]).Trigger;
                URLDetailsForm urlDetailsForm = new URLDetailsForm(trigger.Parameters, trigger.DelayInSeconds);
                if (urlDetailsForm.ShowDialog() == DialogResult.OK)
                {
                    trigger.Parameters = urlDetailsForm.URL;
                    trigger.DelayInSeconds = urlDetailsForm.DelayInSeconds;

                    CameraTriggerListViewItem newItem = new CameraTriggerListViewItem(trigger);
                    lvCameraTriggers.Items.RemoveAt(index);
                    lvCameraTriggers.Items.Insert(index, newItem);
                }
            }
        }

        /// <summary>
        /// Inserts a braced field placeholder at the caret of tbBVMSPort, so the port text can
        /// carry a field reference.
        /// </summary>
        private void cbBVMSPortFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            FieldListItem fieldListItem = (FieldListItem)cbBVMSPortFields.SelectedItem;
            tbBVMSPort.Text = tbBVMSPort.Text.Insert(tbBVMSPort.SelectionStart, "{" + fieldListItem.Field + "}");
            return;
        }

        /// <summary>
        /// Inserts the chosen placeholder at the caret of tbBVMSText.
        /// </summary>
        private void cbBVMSTextFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            FieldListItem fieldListItem = (FieldListItem)cbBVMSTextFields.SelectedItem;
            tbBVMSText.Text = tbBVMSText.Text.Insert(tbBVMSText.SelectionStart, "{" + fieldListItem.Field + "}");
            return;
        }

        /// <summary>
        /// Takes the field from cbCameraIDFields and inserts its placeholder at the caret of
        /// tbUnicodeCameraID.
        /// </summary>
        private void cbUnicodeOrgFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            FieldListItem fieldListItem = (FieldListItem)cbCameraIDFields.SelectedItem;
            tbUnicodeCameraID.Text = tbUnicodeCameraID.Text.Insert(tbUnicodeCameraID.SelectionStart, "{" + fieldListItem.Field + "}");
            return;
        }

        /// <summary>
        /// Chooses the notifications to run on a positive result. Keys are always the braced guid,
        /// whatever bUseGuidsForPopupNotifications says, and the list is not sorted, so options
        /// appear in AllNotifications order. On OK the keys go to UnicodePositiveNotificationsGUIDS
        /// and the names to tbUnicodePositiveNotifications; on cancel both stay as they were.
        /// </summary>
        private void btnUnicodeAlertForPositive_Click(object sender, EventArgs e)
        {
            MultipleSelectForm multipleSelectForm = new MultipleSelectForm();
            multipleSelectForm.Description = "Select the notification to be executed if positive.";
            multipleSelectForm.Title = "Notification Selection";

            multipleSelectForm.AllSelectedResult = "[All Notifications]";
            multipleSelectForm.NoneSelecteResult = "[None]";
            multipleSelectForm.MinSelectionCount = 0;

            List<KeyValuePair<string, string>> notificationList = new List<KeyValuePair<string, string>>();

            foreach (NotificationConfig notificationConfig in AllNotifications)
            {
                notificationList.Add(new KeyValuePair<string, string>("{" + notificationConfig.GuidID.ToString() + "}", notificationConfig.NotificationName));
            }
            multipleSelectForm.SetAvailableOptions(notificationList, MultipleSelectForm.SortOrder.none);
            multipleSelectForm.SetSelectedOptions(UnicodePositiveNotificationsGUIDS);
            if (multipleSelectForm.ShowDialog() == DialogResult.OK)
            {
                UnicodePositiveNotificationsGUIDS = multipleSelectForm.SelectedOptions;
                tbUnicodePositiveNotifications.Text = NamesFromGuids(multipleSelectForm.SelectedOptions);
            }
        }

        /// <summary>
        /// Inserts the chosen field placeholder at the caret of the messenger message box.
        /// </summary>
        private void cbTelegramField_SelectedIndexChanged(object sender, EventArgs e)
        {
            FieldListItem fieldListItem = (FieldListItem)cbTelegramField.SelectedItem;
            tbTelegramMessage.Text = tbTelegramMessage.Text.Insert(tbTelegramMessage.SelectionStart, "{" + fieldListItem.Field + "}");
        }

        /// <summary>
        /// Sends a test message using a throwaway config built from the current form values, so
        /// nothing is saved. The processor is built with null for every argument except the config.
        /// Any failure shows the processor's ErrorMessage in a warning box.
        /// </summary>
        private void btnTelegramSendTestMessage_Click(object sender, EventArgs e)
        {
            TelegramNotificationConfig telegramNotificationConfig = new TelegramNotificationConfig();
            telegramNotificationConfig.Message = tbTelegramMessage.Text;
            telegramNotificationConfig.BotAPIKey = tbTelegramAPIKey.Text;
            telegramNotificationConfig.GroupChannelName = tbGroupName.Text;
            telegramNotificationConfig.ChatID = tbChatID.Text;
            telegramNotificationConfig.SendPlateImage = cbSendPlateImage.Checked;
            telegramNotificationConfig.SendFrameImage = cbSendFullImage.Checked;

            // Stays null unless the full-frame option is ticked, so the plate-image option alone
            // sends no image here; when ticked, the application logo is used.
            Image<Bgr, Byte> image = null;
            if(telegramNotificationConfig.SendFrameImage)
            {
                image = new Image<Bgr, byte>(ApplicationConfig.GlobalApplicationConfig.GetLogo());
            }

            TelegramNotificationProcessorClass telegramNotification = new TelegramNotificationProcessorClass(null, null, telegramNotificationConfig, null);
            bool bResult = telegramNotification.SendTestMessage(telegramNotificationConfig.Message, telegramNotificationConfig, image);
            if (!bResult)
            {
                MessageBox.Show("Error Sending Message:" + System.Environment.NewLine + telegramNotification.ErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Asks the processor for the chat id using the current form values. An empty result shows
        /// advice and leaves tbChatID unchanged; otherwise the id is written into tbChatID.
        /// </summary>
        private void btnGetChatID_Click(object sender, EventArgs e)
        {
            TelegramNotificationConfig telegramNotificationConfig = new TelegramNotificationConfig();
            telegramNotificationConfig.Message = tbTelegramMessage.Text;
            telegramNotificationConfig.BotAPIKey = tbTelegramAPIKey.Text;
            telegramNotificationConfig.GroupChannelName = tbGroupName.Text;
            telegramNotificationConfig.ChatID = tbChatID.Text;
            telegramNotificationConfig.SendPlateImage = cbSendPlateImage.Checked;
            telegramNotificationConfig.SendFrameImage = cbSendFullImage.Checked;

            TelegramNotificationProcessorClass telegramNotification = new TelegramNotificationProcessorClass(null, null, telegramNotificationConfig, null);
            string chatID = telegramNotification.GetChatID(telegramNotificationConfig);
            if(chatID.Length <= 0)
            {
                MessageBox.Show("Unable to get the chat id, try remove the bot from the group, add it back to the group and then query for the chat id.");
                return;
            }
            tbChatID.Text = chatID;
        }

        /// <summary>
        /// A name starting with '@' is labelled as a channel, and the chat id label, box and fetch
        /// button are hidden. Any other name is labelled as a group, and those controls are shown.
        /// </summary>
        private void tbGroupName_TextChanged(object sender, EventArgs e)
        {
            if (tbGroupName.Text.StartsWith("@"))
            {
                lblGroupChannel.Text = "Channel";
                lblChatID.Visible = false;
                tbChatID.Visible = false;
                btnGetChatID.Visible = false;
            }
            else
            {
                lblGroupChannel.Text = "Group";
                lblChatID.Visible = true;
                tbChatID.Visible = true;
                btnGetChatID.Visible = true;
            }
        }

        /// <summary>
        /// Starts a forum test by logging in. A site and a forum on it must both be chosen first.
        /// The forum's ID is kept in TestForumID, and a new PhpBBLogin is stored in PhpBBConnection
        /// with its error, login and logout events wired to this form.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            // The as-casts turn a missing selection, or one of another type, into null for the
            // checks below.
            PhpBBForumClass testObject = cbForums.SelectedItem as PhpBBForumClass;
            if(testObject == null)
            {
                MessageBox.Show("Please select a forum site first.");
                return;
            }
            ForumDropDownItem item = cbForumNames.SelectedItem as ForumDropDownItem;
            if(item == null)
            {
                MessageBox.Show("Please select a forum site on the selected site.");
                return;
            }
            TestForumID = item.ID;
            PhpBBConnection = new PhpBBLogin(testObject);
            this.PhpBBConnection.OnError += new EventHandler(this.Instance_OnError);
            this.PhpBBConnection.OnLoginFinish += new EventHandler(this.Instance_OnLoginFinish);
            this.PhpBBConnection.OnLogoutFinish += new EventHandler(this.Instance_OnLogoutFinish);

            // Login is called only after all three handlers are attached, so an error or finish
            // event raised during the call still reaches them.
            PhpBBConnection.Login(tbPhpBB_Username.Text, tbPhpBB_Password.Text);
        }

        /// <summary>
        /// Releases the connection after logout. Unsubscribing with new delegates works because
        /// delegate equality compares target and method. Dropping the reference means the next test
        /// starts from a fresh PhpBBLogin.
        /// </summary>
        private void Instance_OnLogoutFinish(object sender, EventArgs e)
        {
            this.PhpBBConnection.OnError -= new EventHandler(this.Instance_OnError);
            this.PhpBBConnection.OnLoginFinish -= new EventHandler(this.Instance_OnLoginFinish);
            this.PhpBBConnection.OnLogoutFinish -= new EventHandler(this.Instance_OnLogoutFinish);

            PhpBBConnection = null;
        }

        /// <summary>
        /// An error ends the attempt the same way a logout does, detaching all three handlers and
        /// clearing PhpBBConnection.
        /// </summary>
        private void Instance_OnError(object sender, EventArgs e)
        {
            this.PhpBBConnection.OnError -= new EventHandler(this.Instance_OnError);
            this.PhpBBConnection.OnLoginFinish -= new EventHandler(this.Instance_OnLoginFinish);
            this.PhpBBConnection.OnLogoutFinish -= new EventHandler(this.Instance_OnLogoutFinish);

            PhpBBConnection = null;
        }
    }
}
