/*
 * Event handlers for a settings dialog that edits an in-memory configuration object, Config,
 * through list views and child dialogs. The GPS device, outgoing sync server and plate filtering
 * rule lists all work the same way: a button or double-click opens an editor form for that item's
 * type, and on OK the list view is rebuilt or renumbered from the underlying collection.
 * Selection-change handlers enable the edit, remove and move buttons only when the selection makes
 * them usable. Other handlers export the camera list to CSV, pick a map position or save folder,
 * and build a temporary chat task config from the text boxes to fetch a chat ID or send a test
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using CsvHelper;
using CsvHelper.Configuration;
using LPRCommon;
using LPRCommon.Config;
using LPRCommon.GPS;
using LPRCommon.Mapping;
using LPRCommon.Scheduler.Tasks;
using LPRCommon.Scheduler.Tasks.TelegramTask;
using LPRCommon.UI;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.DataServer.UI
{
    public partial class DataServerConfigureForm : Form
    {
        /// <summary>
        /// Removes the single selected GPS device from Config.GPSDevices, then rebuilds the list
        /// view from that collection so the rows match it again. With zero or several rows
        /// selected, nothing happens.
        /// </summary>
        private void btnGPSRemove_Click(object sender, EventArgs e)
        {
            if (lvGPSDevices.SelectedIndices.Count == 1)
            {
                GPSDeviceListViewItem item = (GPSDeviceListViewItem) lvGPSDevices.Items[lvGPSDevices.SelectedIndices[0]];
                Config.GPSDevices.Remove(item.Config);
                PopulateGPSDeviceListView();
            }
        }

        /// <summary>
        /// The edit button shares the double-click path, so both open the same per-type editor.
        /// </summary>
        private void btnGPSEdit_Click(object sender, EventArgs e)
        {
            lvGPSDevices_DoubleClick(sender, e);
        }

        /// <summary>
        /// Opens the editor form that matches the exact runtime type of the selected device config.
        /// Because the test is GetType equality, a subclass of one of these types matches no branch
        /// and nothing opens. Each form gets the existing config object and RemoteConfig, and the
        /// list is rebuilt only when the form returns OK.
        /// </summary>
        private void lvGPSDevices_DoubleClick(object sender, EventArgs e)
        {
            if (lvGPSDevices.SelectedIndices.Count == 1)
            {
                GPSDeviceListViewItem item = (GPSDeviceListViewItem) lvGPSDevices.Items[lvGPSDevices.SelectedIndices[0]];
                if (item.Config.GetType() == typeof(HikVisionGPSDeviceConfig))
                {
                    HikvisionGPSDeviceConfigurationForm editForm = new HikvisionGPSDeviceConfigurationForm((HikVisionGPSDeviceConfig) item.Config);
                    editForm.RemoteConfig = RemoteConfig;
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        PopulateGPSDeviceListView();
                    }
                }
                else if (item.Config.GetType() == typeof(WindowsGPSDeviceConfig))
                {
                    WindowsGPSDeviceConfigForm editForm = new WindowsGPSDeviceConfigForm((WindowsGPSDeviceConfig)item.Config);
                    editForm.RemoteConfig = RemoteConfig;
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        PopulateGPSDeviceListView();
                    }
                }
                else if (item.Config.GetType() == typeof(StaticGPSDeviceConfig))
                {
                    StaticGPSDeviceConfigForm editForm = new StaticGPSDeviceConfigForm((StaticGPSDeviceConfig)item.Config);
                    editForm.RemoteConfig = RemoteConfig;
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        PopulateGPSDeviceListView();
                    }
                }
                else if (item.Config.GetType() == typeof(MikrotikGPSDeviceConfig))
                {
                    MikrotikGPSConfigurationForm editForm = new MikrotikGPSConfigurationForm((MikrotikGPSDeviceConfig)item.Config);
                    editForm.RemoteConfig = RemoteConfig;
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        PopulateGPSDeviceListView();
                    }
                }
                else if (item.Config.GetType() == typeof(TeltonikaGPSDeviceConfig))
                {
                    TeltonikaGPSDeviceConfigForm editForm = new TeltonikaGPSDeviceConfigForm((TeltonikaGPSDeviceConfig) item.Config);
                    editForm.RemoteConfig = RemoteConfig;
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        PopulateGPSDeviceListView();
                    }
                }
            }
        }

        /// <summary>
        /// Edit and remove act on exactly one row, so they are enabled only when one row is
        /// selected. Zero or multiple selections disable both.
        /// </summary>
        private void lvGPSDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvGPSDevices.SelectedIndices.Count == 1)
            {
                btnGPSRemove.Enabled = true;
                btnGPSEdit.Enabled = true;
            }
            else
            {
                btnGPSRemove.Enabled = false;
                btnGPSEdit.Enabled = false;
            }
        }

        /// <summary>
        /// Creates a new outgoing sync server of the type chosen in the combo box. With nothing
        /// selected, the as-cast yields null and nothing happens. A DataType that matches none of
        /// the branches leaves outServer null, which also does nothing.
        /// </summary>
        private void btnSyncAdd_Click(object sender, EventArgs e)
        {
            SyncServerComboBoxOptions selectedItem = cbNewOutgoingSyncServerType.SelectedItem as SyncServerComboBoxOptions;
            if (selectedItem != null)
            {
                DataSync_UploadServerBase outServer = null;
                if (selectedItem.DataType == typeof(DataSync_UploadDataServer))
                {
                    outServer = new DataSync_UploadDataServer();
                }
                else if (selectedItem.DataType == typeof(DataSync_UploadCLE))
                {
                    outServer = new DataSync_UploadCLE();
                }
                else if (selectedItem.DataType == typeof(DataSync_UploadITS))
                {
                    outServer = new DataSync_UploadITS();
                }
                else if (selectedItem.DataType == typeof(DataSync_UploadObvoBex))
                {
                    outServer = new DataSync_UploadObvoBex();
                }
                else if (selectedItem.DataType == typeof(DataSync_UploadIndigoVision))
                {
                    outServer = new DataSync_UploadIndigoVision();
                }
                else if (selectedItem.DataType == typeof(DataSync_UploadRedDot))
                {
                    outServer = new DataSync_UploadRedDot();
                }
                if (outServer != null)
                {
                    // IDs come from a running counter: with MaxServerIDUsed at 5, the new server
                    // gets 5 and the counter moves to 6. The counter advances before the dialog
                    // opens, so a cancelled add still uses up that number.
                    outServer.UniqueID = Config.OutgoingDataSyncSettings.MaxServerIDUsed;
                    Config.OutgoingDataSyncSettings.MaxServerIDUsed++;
                    DataSyncUploadServerConfigForm editForm = new DataSyncUploadServerConfigForm(outServer);
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        // The server joins the settings list only after the editor returns OK; a
                        // cancelled server is simply dropped.
                        Config.OutgoingDataSyncSettings.Servers.Add(outServer);
                        PopulateDataSyncUploadServers();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected server config from the outgoing sync list and rebuilds the view. It
        /// needs exactly one selected row.
        /// </summary>
        private void btnSyncRemove_Click(object sender, EventArgs e)
        {
            if (lvOutgoingSync.SelectedIndices.Count == 1)
            {
                DataSyncUploadViewItem item = (DataSyncUploadViewItem) lvOutgoingSync.Items[lvOutgoingSync.SelectedIndices[0]];
                Config.OutgoingDataSyncSettings.Servers.Remove(item.Config);
                PopulateDataSyncUploadServers();
            }
        }

        /// <summary>
        /// Shares the double-click path, so both open the upload server editor.
        /// </summary>
        private void btnSyncEdit_Click(object sender, EventArgs e)
        {
            lvOutgoingSync_DoubleClick(sender, e);
        }

        /// <summary>
        /// Opens the upload server editor for any of the listed sync server types, compared by
        /// exact runtime type. Any other type opens nothing.
        /// </summary>
        private void lvOutgoingSync_DoubleClick(object sender, EventArgs e)
        {
            if (lvOutgoingSync.SelectedIndices.Count == 1)
            {
                DataSyncUploadViewItem item = (DataSyncUploadViewItem) lvOutgoingSync.Items[lvOutgoingSync.SelectedIndices[0]];
                if (item.Config.GetType() == typeof(DataSync_UploadDataServer) ||
                    item.Config.GetType() == typeof(DataSync_UploadCLE) ||
                    item.Config.GetType() == typeof(DataSync_UploadITS) ||
                    item.Config.GetType() == typeof(DataSync_UploadObvoBex) ||
                    item.Config.GetType() == typeof(DataSync_UploadIndigoVision) ||
                    item.Config.GetType() == typeof(DataSync_UploadRedDot))
                {
                    // A UniqueID of 0 is taken as never assigned, so the server gets the next
                    // counter value before editing. For example, a counter of 7 gives ID 7 and
                    // leaves the counter at 8, even if the edit is then cancelled.
                    if (item.Config.UniqueID == 0)
                    {
                        item.Config.UniqueID = Config.OutgoingDataSyncSettings.MaxServerIDUsed;
                        Config.OutgoingDataSyncSettings.MaxServerIDUsed++;
                    }
                    DataSyncUploadServerConfigForm editForm = new DataSyncUploadServerConfigForm(item.Config);
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        PopulateDataSyncUploadServers();
                    }
                }

            }
        }

        /// <summary>
        /// Edit and remove need exactly one row, so any other selection count disables both.
        /// </summary>
        private void lvOutgoingSync_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvOutgoingSync.SelectedIndices.Count == 1)
            {
                btnSyncEdit.Enabled = true;
                btnSyncRemove.Enabled = true;
            }
            else
            {
                btnSyncEdit.Enabled = false;
                btnSyncRemove.Enabled = false;
            }
        }

        /// <summary>
        /// Clears and refills the outgoing sync list view with one DataSyncUploadViewItem per
        /// configured server, in collection order. A null Servers list leaves the view empty
        /// instead of throwing.
        /// </summary>
        protected void PopulateDataSyncUploadServers()
        {
            lvOutgoingSync.Items.Clear();
            if (Config.OutgoingDataSyncSettings.Servers != null)
            {
                foreach (DataSync_UploadServerBase server in Config.OutgoingDataSyncSettings.Servers)
                {
                    DataSyncUploadViewItem item = new DataSyncUploadViewItem(server);
                    lvOutgoingSync.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Clicking the column already being sorted flips its direction; clicking a different
        /// column makes it the sort column in ascending order. For example, clicking a new column
        /// gives ascending, a second click gives descending and a third returns to ascending.
        /// </summary>
        private void lvLPRCameras_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (this.CameraListComparer.PrimaryComparisonField == e.Column)
            {
                // Reverse the current sort direction for this column.
                this.CameraListComparer.PrimaryComparisonField = e.Column;
                if (this.CameraListComparer.Sorting == SortOrder.Ascending)
                {
                    this.CameraListComparer.Sorting = SortOrder.Descending;
                }
                else
                {
                    this.CameraListComparer.Sorting = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                this.CameraListComparer.PrimaryComparisonField = e.Column;
                this.CameraListComparer.Sorting = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lvLPRCameras.Sort();
        }


        /// <summary>
        /// Writes the camera list view to a CSV file the user picks: a header row of six columns,
        /// then one row per camera. Rows follow the list view's current item order, so a column
        /// sort applied above carries into the file.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // File.CreateText overwrites an existing file of that name, and the using
                    // block closes the file even when writing throws.
                    using (TextWriter writer = File.CreateText(saveFileDialog.FileName))
                    {

                        // The comma delimiter and double-quote character are set explicitly, so a
                        // camera name containing a comma or quote is written as a quoted field and
                        // does not split the row.
                        CsvWriter csv = new CsvWriter(writer);
                        csv.Configuration.Delimiter = ",";
                        csv.Configuration.Quote = '"';
                        csv.WriteField("ID");
                        csv.WriteField("Name");
                        csv.WriteField("Description");
                        csv.WriteField("Address");
                        csv.WriteField("Latitude");
                        csv.WriteField("Longitude");
                        csv.NextRecord();

                        foreach (object item in lvLPRCameras.Items)
                        {
                            // Items that are not LPRCameraListViewItem are skipped rather than
                            // written as blank rows.
                            LPRCameraListViewItem listItem = item as LPRCameraListViewItem;
                            if (listItem != null)
                            {
                                csv.WriteField(listItem.Config.CentralDBID.ToString());
                                csv.WriteField(listItem.Config.CameraName);
                                // Description and Address are written as empty fields, so every
                                // row keeps the six columns of the header.
                                csv.WriteField("");
                                csv.WriteField("");
                                csv.WriteField(listItem.Config.Latitude.ToString());
                                csv.WriteField(listItem.Config.Longitude.ToString());
                                csv.NextRecord();
                            }
                        }
                    }
                }
                catch (IOException ex)
                {
                    // I/O failures, such as a locked or read-only file, are shown to the user and
                    // logged. Any other exception is handled the same way below, so an export
                    // error never leaves this handler.
                    MessageBox.Show("Error: " + ex.Message);
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Writing CSV" + ex.Message);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Writing CSV" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens the map picker centred on the typed coordinates and copies the chosen position
        /// back only on OK. Both text boxes must hold numbers that Double.TryParse accepts under the
        /// current culture, otherwise a message is shown and the map does not open.
        /// </summary>
        private void btnMapLocation_Click(object sender, EventArgs e)
        {
            double lat, lng;
            if (!Double.TryParse(tbDSLatitude.Text, out lat) || !Double.TryParse(tbDSLongitude.Text, out lng))
            {
                MessageBox.Show("Please enter a valid latitude and longitude.");
                return;
            }
            MappingGeoCoding mappingForm = new MappingGeoCoding(lat, lng);
            if (mappingForm.ShowDialog() == DialogResult.OK)
            {
                tbDSLatitude.Text = mappingForm.Latitude.ToString();
                tbDSLongitude.Text = mappingForm.Longitude.ToString();
            }
        }

        /// <summary>
        /// Both radio buttons route to one handler, so the enabled state is recomputed whichever of
        /// them changes.
        /// </summary>
        private void rbLatLong_CheckedChanged(object sender, EventArgs e)
        {
            rbGPS_CheckedChanged(sender, e);
        }

        /// <summary>
        /// GPS mode enables only the device picker. Lat/long mode enables the coordinate boxes and
        /// the map button instead.
        /// </summary>
        private void rbGPS_CheckedChanged(object sender, EventArgs e)
        {
            cbGPSDevices.Enabled = rbGPS.Checked;
            tbDSLatitude.Enabled = rbLatLong.Checked;
            tbDSLongitude.Enabled = rbLatLong.Checked;
            btnMapLocation.Enabled = rbLatLong.Checked;
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Moves the selected rule one place up by swapping its Ordinal with the rule above; for
        /// example, ordinals 2 and 3 become 3 and 2. The rows themselves are not moved here: Sort
        /// is called afterwards so the list view reapplies its sorter to the changed ordinals.
        /// </summary>
        private void btnPlateFilteringUp_Click(object sender, EventArgs e)
        {
            // Plate Filter Up
            if (lvPlateFilteringRules.SelectedIndices.Count == 1)
            {
                int firstIndex = lvPlateFilteringRules.SelectedIndices[0];
                // Row 0 has nothing above it, so the swap is skipped.
                if (firstIndex > 0)
                {
                    int secondIndex = firstIndex - 1;
                    PlateFilterRuleListViewItem firstItem = lvPlateFilteringRules.Items[firstIndex] as PlateFilterRuleListViewItem;
                    PlateFilterRuleListViewItem secondItem = lvPlateFilteringRules.Items[secondIndex] as PlateFilterRuleListViewItem;
                    if ((firstItem != null) && (secondItem != null))
                    {
                        int tempOrdinal = firstItem.Rule.Ordinal;
                        firstItem.Rule.Ordinal = secondItem.Rule.Ordinal;
                        secondItem.Rule.Ordinal = tempOrdinal;                        
                    }
                }
            }
            lvPlateFilteringRules.Sort();
        }

        /// <summary>
        /// Mirrors the up handler: it swaps Ordinal with the rule below and re-sorts. The guard
        /// stops the last row from moving down, since no row follows it.
        /// </summary>
        private void btnPlateFilteringDown_Click(object sender, EventArgs e)
        {
            // Plate Filter Down
            if (lvPlateFilteringRules.SelectedIndices.Count == 1)
            {
                int firstIndex = lvPlateFilteringRules.SelectedIndices[0];
                if (firstIndex < (lvPlateFilteringRules.Items.Count - 1))
                {
                    int secondIndex = firstIndex + 1;
                    PlateFilterRuleListViewItem firstItem = lvPlateFilteringRules.Items[firstIndex] as PlateFilterRuleListViewItem;
                    PlateFilterRuleListViewItem secondItem = lvPlateFilteringRules.Items[secondIndex] as PlateFilterRuleListViewItem;
                    if ((firstItem != null) && (secondItem != null))
                    {
                        int tempOrdinal = firstItem.Rule.Ordinal;
                        firstItem.Rule.Ordinal = secondItem.Rule.Ordinal;
                        secondItem.Rule.Ordinal = tempOrdinal;
                    }
                }
            }
            lvPlateFilteringRules.Sort();

        }

        /// <summary>
        /// Builds a new rule, sets its status from the radio buttons and a starting Ordinal, and
        /// lets the rule editor fill in the rest. The starting Ordinal is the selected row's index,
        /// or the row count when there is not exactly one selection; for example, with four rows
        /// and none selected it is 4.
        /// </summary>
        private void btnPlateFilteringAdd_Click(object sender, EventArgs e)
        {
            PlateFilteringRule rule = new PlateFilteringRule();
            if (rbPF_Valid.Checked)
            {
                rule.PlateStatus = PlateFilteringRule.PlateStatusEnum.invalid_discard;
            }
            else
            {
                rule.PlateStatus = PlateFilteringRule.PlateStatusEnum.valid;
            }
            if (lvPlateFilteringRules.SelectedIndices.Count == 1)
            {
                rule.Ordinal = lvPlateFilteringRules.SelectedIndices[0];
            }
            else
            {
                rule.Ordinal = lvPlateFilteringRules.Items.Count;
            }
            PlateFilteringRuleConfigForm configForm = new PlateFilteringRuleConfigForm(rule);
            if (configForm.ShowDialog() == DialogResult.OK)
            {
                // After OK the new row is appended and every rule is renumbered by row position,
                // so the stored Ordinal ends up matching where the row sits.
                PlateFilterRuleListViewItem newListViewItem = new PlateFilterRuleListViewItem(rule);
                lvPlateFilteringRules.Items.Add(newListViewItem);
                PlateFilterListViewUpdateOrdinals();
            }
        }

        /// <summary>
        /// Removes the selected rule row and renumbers the rest, so the ordinals stay contiguous
        /// from 0.
        /// </summary>
        private void btnPlateFilteringRemove_Click(object sender, EventArgs e)
        {
            // Plate Filter Remove
            if (lvPlateFilteringRules.SelectedItems.Count == 1)
            {
                int removeIndex = lvPlateFilteringRules.SelectedIndices[0];
                lvPlateFilteringRules.Items.RemoveAt(removeIndex);
                PlateFilterListViewUpdateOrdinals();
            }
        }

        /// <summary>
        /// Opens the rule editor on the selected row's own rule object. On OK, the row text is
        /// refreshed and the ordinals are renumbered.
        /// </summary>
        private void btnPlateFilteringEdit_Click(object sender, EventArgs e)
        {
            if (lvPlateFilteringRules.SelectedItems.Count == 1)
            {
                int removeIndex = lvPlateFilteringRules.SelectedIndices[0];
                PlateFilterRuleListViewItem item = lvPlateFilteringRules.Items[removeIndex] as PlateFilterRuleListViewItem;
                PlateFilteringRuleConfigForm configForm = new PlateFilteringRuleConfigForm(item.Rule);
                if (configForm.ShowDialog() == DialogResult.OK)
                {
                    item.UpdateComment();
                    PlateFilterListViewUpdateOrdinals();
                }
            }
        }

        private void cbPlateFilteringEnabled_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The buttons follow the selection. No selection disables everything. One selected row
        /// enables edit and remove, with up off on the first row and down off on the last; for
        /// example, selecting index 4 of five rows disables down and enables up. Several selected
        /// rows leave only remove enabled.
        /// </summary>
        private void lvPlateFilteringRules_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvPlateFilteringRules.SelectedItems.Count == 0)
            {
                btnPlateFilteringDown.Enabled = false;
                btnPlateFilteringUp.Enabled = false;
                btnPlateFilteringEdit.Enabled = false;
                btnPlateFilteringRemove.Enabled = false;
            }
            else if (lvPlateFilteringRules.SelectedItems.Count == 1)
            {
                btnPlateFilteringDown.Enabled = (lvPlateFilteringRules.SelectedIndices[0] != (lvPlateFilteringRules.Items.Count - 1));
                btnPlateFilteringUp.Enabled = (lvPlateFilteringRules.SelectedIndices[0] != 0);
                btnPlateFilteringEdit.Enabled = true;
                btnPlateFilteringRemove.Enabled = true;
            }
            else
            {
                btnPlateFilteringDown.Enabled = false;
                btnPlateFilteringUp.Enabled = false;
                btnPlateFilteringEdit.Enabled = false;
                btnPlateFilteringRemove.Enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the rule list from Config.PlateFiltering.FilterRules in collection order. It
        /// then calls the selection handler with null arguments to reset the buttons, since
        /// clearing the items empties the selection.
        /// </summary>
        private void PopulatePlateFilteringListView()
        {
            lvPlateFilteringRules.Items.Clear();
            foreach (PlateFilteringRule rule in Config.PlateFiltering.FilterRules)
            {
                PlateFilterRuleListViewItem newItem = new PlateFilterRuleListViewItem(rule);
                lvPlateFilteringRules.Items.Add(newItem);
            }
            lvPlateFilteringRules_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Sets each rule's Ordinal to its row index, counting from 0, and refreshes the row text.
        /// For example, after the middle row of three is removed, the former row 2 becomes ordinal
        /// 1. A row that is not a PlateFilterRuleListViewItem still takes up its index but is not
        /// updated.
        /// </summary>
        private void PlateFilterListViewUpdateOrdinals()
        {
            for (int count = 0; count < lvPlateFilteringRules.Items.Count; count++)
            {
                PlateFilterRuleListViewItem item = lvPlateFilteringRules.Items[count] as PlateFilterRuleListViewItem;
                if (item != null)
                {
                    item.Rule.Ordinal = count;
                    item.UpdateComment();
                }
            }
        }

        /// <summary>
        /// Double-click reuses the edit handler, which checks the selection itself and never reads
        /// its sender or event arguments, so passing nulls is harmless.
        /// </summary>
        private void lvPlateFilteringRules_DoubleClick(object sender, EventArgs e)
        {
            btnPlateFilteringEdit_Click(null, null);
        }

        /// <summary>
        /// The folder box and browse button can be used only while image saving is ticked.
        /// </summary>
        private void cbSaveImages_CheckedChanged(object sender, EventArgs e)
        {
            tbSaveDirectory.Enabled = cbSaveImages.Checked;
            btnDirectoryChoose.Enabled = cbSaveImages.Checked;
        }

        /// <summary>
        /// Starts the folder browser at the current text and writes the path back only on OK, so
        /// cancelling keeps the old path.
        /// </summary>
        private void btnDirectoryChoose_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
            folderDlg.SelectedPath = tbSaveDirectory.Text;
            DialogResult result = folderDlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                tbSaveDirectory.Text = folderDlg.SelectedPath;
            }
        }

        /// <summary>
        /// Asks for confirmation, then replaces all rules with the defaults and rebuilds the list.
        /// Answering No leaves the rules untouched.
        /// </summary>
        private void btnLoadDefaults_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to delete all rules and replace them with the defaults?", "Load Defaults", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Config.PlateFiltering.LoadDefaults();
                PopulatePlateFilteringListView();
            }
        }

        /// <summary>
        /// Builds a temporary chat task config from the notification text boxes and asks the task
        /// for the chat ID. An empty result is treated as a failure and leaves the chat ID box
        /// unchanged; otherwise the box receives the returned ID.
        /// </summary>
        private void btnGetChatID_Click(object sender, EventArgs e)
        {

            TelegramTaskConfigClass taskConfig = new TelegramTaskConfigClass();
            taskConfig.Message = "Test Message";
            taskConfig.BotAPIKey = tbStatusTelegramAPIKey.Text;
            taskConfig.GroupChannelName = tbStatusTelegramGroupName.Text;
            taskConfig.ChatID = tbStatusTelegramChatID.Text;

            TelegramTaskClass telegramTask = new TelegramTaskClass(taskConfig);
            string chatID = telegramTask.GetChatID(taskConfig);
            if (chatID.Length == 0)
            {
                MessageBox.Show("Unable to get the chat id, try remove the bot from the group, add it back to the group and then query for the chat id.");
            }
            else
            {
                tbStatusTelegramChatID.Text = chatID;
            }
        }

        /// <summary>
        /// Sends a test notification using the bot key, group name and chat ID currently typed,
        /// before they are saved. The message includes tbDataServerName so the recipient can tell
        /// which server sent it.
        /// </summary>
        private void btnTelegramSendTestMessage_Click(object sender, EventArgs e)
        {

            TelegramTaskConfigClass taskConfig = new TelegramTaskConfigClass();
            taskConfig.Message = "Test Message for DataServer notification from '" + tbDataServerName.Text + "'";
            taskConfig.BotAPIKey = tbStatusTelegramAPIKey.Text;
            taskConfig.GroupChannelName = tbStatusTelegramGroupName.Text;
            taskConfig.ChatID = tbStatusTelegramChatID.Text;

            TelegramTaskClass telegramTask = new TelegramTaskClass(taskConfig);
            telegramTask.SendTestMessage(taskConfig.Message, taskConfig);

        }

        /// <summary>
        /// The components container is disposed only on an explicit dispose and only when it is not
        /// null. The base form then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


    }
}
