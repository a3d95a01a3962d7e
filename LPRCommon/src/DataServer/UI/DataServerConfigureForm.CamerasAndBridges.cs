/*
 * Builds the settings screen's behaviour around one shared Config object, which every handler
 * reads or changes in place. Camera, GPS source and bridge lists are edited by opening a dialog on
 * a config object; new objects join Config only when that dialog returns OK. After each change the
 * matching list view is cleared and rebuilt from Config, so the views only ever mirror Config.
 * Database settings are tested from the text boxes, while the camera CSV export reads the
 * connection settings from Config. Test text messages are sent asynchronously, and their
 * completion callbacks are marshalled back onto the UI thread before any control is touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.Alerts;
using LPRCommon.Alerts.SMS;
using LPRCommon.Alerts.Bosch;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Database;
using LPRCommon.LPR.CameraLPR;
using LPRCommon.LPR.CameraLPR.HikVision;
using LPRCommon.LPR.CameraLPR.TMT;
using LPRCommon.LPR.CameraLPR.Tattile;
using LPRCommon.LPR.CameraLPR.GeoVision;
using AForge;
using LPRCommon.GPS;

namespace LPRCommon.DataServer.UI
{
    public partial class DataServerConfigureForm : Form
    {
        /// <summary>
        /// Completion callback for BulkSMSEngine. It removes itself first, so one subscription
        /// answers exactly one send. Control updates go through BeginInvoke so they run on the
        /// form's UI thread whatever thread raised the event. Re-enabling btnSend ends the busy
        /// state for that send, and a failure is both shown and logged with the engine's message.
        /// </summary>
        private void engine_SMSSendComplete(bool success, string Message)
        {
            this.BulkSMSEngine.SMSSendComplete -= engine_SMSSendComplete;
            this.BeginInvoke(new Action(() =>
            {
                this.btnSend.Enabled = true;
                if (!success)
                {
                    MessageBox.Show(Message);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending SMS.", null, Message);
                }
            }));
        }

        /// <summary>
        /// Copies the Clickatell URL, credentials and API ID from the text boxes into
        /// ClickatellEngine, then sends the test message to the test number. The handler is
        /// attached before SendMessageAsync so that a completion raised at once is not missed. The
        /// button stays disabled until ClickatellEngine_SMSSendComplete runs, which limits each
        /// pending send to one attached handler.
        /// </summary>
        private void btnClickatellSend_Click(object sender, EventArgs e)
        {
            ClickatellEngine.URL = tbClickatellURL.Text;
            ClickatellEngine.Username = tbClickatellUsername.Text;
            ClickatellEngine.Password = tbClickatellPassword.Text;
            ClickatellEngine.ApiID = tbClickatellAPIID.Text;
            ClickatellEngine.SMSSendComplete += ClickatellEngine_SMSSendComplete;
            btnClickatellSend.Enabled = false;
            ClickatellEngine.SendMessageAsync(tbClickatellTestMessage.Text, tbClickatellTestNumber.Text);
        }

        /// <summary>
        /// Detaches itself so the next click attaches a fresh handler, then switches to the UI
        /// thread to re-enable btnClickatellSend. Only a failed send shows the engine's message and
        /// writes an error log entry; a success produces no visible output.
        /// </summary>
        void ClickatellEngine_SMSSendComplete(bool success, string Message)
        {
            ClickatellEngine.SMSSendComplete -= ClickatellEngine_SMSSendComplete;
            this.BeginInvoke(new Action(() =>
            {
                this.btnClickatellSend.Enabled = true;
                if (!success)
                {
                    MessageBox.Show(Message);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending SMS.", null, Message);
                }
            }));
        }

        /// <summary>
        /// The folder dialog opens at the path already typed. Only OK replaces the text box, so
        /// Cancel keeps the earlier path even if the user browsed elsewhere.
        /// </summary>
        private void btnSelectPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fileDialog = new FolderBrowserDialog();
            fileDialog.SelectedPath = tbImageStoragePath.Text;
            DialogResult result = fileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.tbImageStoragePath.Text = fileDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Tests the database settings currently in the text boxes, not the values stored in
        /// Config. They are copied into a throwaway DataServerConfig, so a test never changes the
        /// form's Config. CheckDatabase returning false leads to an error box and a log entry; true
        /// only shows a success box.
        /// </summary>
        private void btnCheckDatabase_Click(object sender, EventArgs e)
        {
            DataServerConfig dataServerConfig = new DataServerConfig();
            dataServerConfig.DatabaseDatabase = tbDBDatabaseName.Text;
            dataServerConfig.DatabaseServer = tbDBServer.Text;
            dataServerConfig.DatabaseUsername = tbDBUsername.Text;
            dataServerConfig.DatabasePassword = tbDBPassword.Text;

            MySQLDetectionDatabaseUpdate detectionDatabase = new MySQLDetectionDatabaseUpdate();
            if (detectionDatabase.CheckDatabase(dataServerConfig, true))
            {
                MessageBox.Show("Database is accessible.", "Database Success");
            }
            else
            {
                MessageBox.Show("Unable to access the database.", "Database Error");
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to access the database.");
            }
        }

        /// <summary>
        /// Rebuilds the bridge list from scratch, so callers can change Config.BoschPOSBridges in
        /// any way and then call this to resync. A null list leaves the view empty. Each row wraps
        /// its config object, which is how the remove and edit handlers get back to the entry in
        /// Config.
        /// </summary>
        protected void PopulateBVMSListView()
        {
            this.lvBVMSBridges.Items.Clear();
            if (Config.BoschPOSBridges != null)
            {
                foreach (BoschPOSBridgeConfig config in Config.BoschPOSBridges)
                {
                    BVMSListViewItem listItem = new BVMSListViewItem(config);
                    this.lvBVMSBridges.Items.Add(listItem);
                }
            }
        }

        /// <summary>
        /// Enables Remove for any non-empty selection. btnRemove_Click still acts only when exactly
        /// one row is selected.
        /// </summary>
        private void lvBVMSBridges_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvBVMSBridges.SelectedIndices.Count > 0)
            {
                this.btnRemove.Enabled = true;
            }
            else
            {
                this.btnRemove.Enabled = false;
            }
        }

        /// <summary>
        /// The new bridge config is edited by the dialog before it is stored. Only OK adds it to
        /// Config.BoschPOSBridges and refreshes the view; on Cancel the object is simply dropped.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            BoschPOSBridgeConfig config = new BoschPOSBridgeConfig();
            BoschPOSBridgeConfigForm newBridgeConfigForm = new BoschPOSBridgeConfigForm(config);
            if (newBridgeConfigForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Config.BoschPOSBridges.Add(config);
                PopulateBVMSListView();
            }
        }

        /// <summary>
        /// Removes the selected row's own config object from Config, then rebuilds the view so the
        /// removed row disappears. With zero or several rows selected, nothing happens.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (lvBVMSBridges.SelectedIndices.Count == 1)
            {
                BVMSListViewItem listItem = (BVMSListViewItem)lvBVMSBridges.Items[lvBVMSBridges.SelectedIndices[0]];
                Config.BoschPOSBridges.Remove(listItem.Config);
                PopulateBVMSListView();
            }
        }

        /// <summary>
        /// Opens the bridge dialog on the config object the row already holds. No object is swapped
        /// into Config, so on OK the rebuilt view shows whatever the dialog wrote into that object.
        /// </summary>
        private void lvBVMSBridges_DoubleClick(object sender, EventArgs e)
        {
            if (lvBVMSBridges.SelectedIndices.Count == 1)
            {
                BVMSListViewItem listItem = (BVMSListViewItem)lvBVMSBridges.Items[lvBVMSBridges.SelectedIndices[0]];

                BoschPOSBridgeConfigForm newBridgeConfigForm = new BoschPOSBridgeConfigForm(listItem.Config);
                if (newBridgeConfigForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    PopulateBVMSListView();
                }
            }
        }

        /// <summary>
        /// Same rebuild pattern as the bridge list, applied to Config.LPRCameras. A null list gives
        /// an empty view, and each row keeps a reference to its camera config.
        /// </summary>
        protected void PopulateLPRCameraListView()
        {
            this.lvLPRCameras.Items.Clear();
            if (Config.LPRCameras != null)
            {
                foreach (LPRCameraConfig config in Config.LPRCameras)
                {
                    LPRCameraListViewItem listItem = new LPRCameraListViewItem(config);
                    this.lvLPRCameras.Items.Add(listItem);
                }
            }
        }

        /// <summary>
        /// Remove and Edit both require exactly one selected camera. That matches the guards in
        /// btnRemoveLPRCamera_Click and lvLPRCameras_DoubleClick.
        /// </summary>
        private void lvLPRCameras_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvLPRCameras.SelectedIndices.Count == 1)
            {
                this.btnRemoveLPRCamera.Enabled = true;
                this.btnEdit.Enabled = true;
            }
            else
            {
                this.btnRemoveLPRCamera.Enabled = false;
                this.btnEdit.Enabled = false;
            }
        }

        /// <summary>
        /// Picks the configuration dialog by the exact runtime type of the selected camera config.
        /// A subclass of a listed type, or any other type, matches no branch, and nothing opens.
        /// Every dialog edits the existing object, and on OK the view is rebuilt.
        /// </summary>
        private void lvLPRCameras_DoubleClick(object sender, EventArgs e)
        {
            if (lvLPRCameras.SelectedIndices.Count == 1)
            {
                LPRCameraListViewItem listItem = (LPRCameraListViewItem)lvLPRCameras.Items[lvLPRCameras.SelectedIndices[0]];

                // Each camera dialog gets the GPS device list so the camera can be tied to a GPS
                // source. RemoteConfig and SuperUser are passed through unchanged from this form.
                if (listItem.Config.GetType() == typeof(HikVisionLPRCameraConfig))
                {
                    HikVisionCameraConfigurationForm newCameraForm = new HikVisionCameraConfigurationForm((HikVisionLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(TMTLPRCameraConfig))
                {
                    TMTCameraConfigurationForm newCameraForm = new TMTCameraConfigurationForm((TMTLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(TattileLPRCameraConfig))
                {
                    TattileCameraConfigurationForm newCameraForm = new TattileCameraConfigurationForm((TattileLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(GeoVisionLPRCameraConfig))
                {
                    GeoVisionCameraConfigurationForm newCameraForm = new GeoVisionCameraConfigurationForm((GeoVisionLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(DahuaLPRCameraConfig))
                {
                    LPRCommon.LPR.CameraLPR.Dahua.DahuaCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Dahua.DahuaCameraConfigurationForm((DahuaLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(GateKeeperDeviceConfig))
                {
                    // The GateKeeper handheld dialog is the only camera dialog built without the
                    // GPS device list.
                    LPRCommon.LPR.CameraLPR.GateKeeper.GateKeeperHandheldConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.GateKeeper.GateKeeperHandheldConfigurationForm((GateKeeperDeviceConfig)listItem.Config) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(LPRServerCameraDeviceConfig))
                {
                    LPRCommon.LPR.CameraLPR.LPRServer.LPRServerCameraConfiguationForm newCameraForm = new LPRCommon.LPR.CameraLPR.LPRServer.LPRServerCameraConfiguationForm((LPRServerCameraDeviceConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(WisenetLPRCameraConfig))
                {
                    LPRCommon.LPR.CameraLPR.Wisenet.WisenetCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Wisenet.WisenetCameraConfigurationForm((WisenetLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(AxisLPRCameraConfig))
                {
                    LPRCommon.LPR.CameraLPR.Axis.AxisCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Axis.AxisCameraConfigurationForm((AxisLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(MileSightLPRCameraConfig))
                {
                    LPRCommon.LPR.CameraLPR.MileSight.MileSightCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.MileSight.MileSightCameraConfigurationForm((MileSightLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(ProvisionLPRCameraConfig))
                {
                    LPRCommon.LPR.CameraLPR.Provision.ProvisionCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Provision.ProvisionCameraConfigurationForm((ProvisionLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
                else if (listItem.Config.GetType() == typeof(UnvLPRCameraConfig))
                {
                    LPRCommon.LPR.CameraLPR.Unv.UnvCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Unv.UnvCameraConfigurationForm((UnvLPRCameraConfig)listItem.Config, Config.GPSDevices) { RemoteConfig = this.RemoteConfig, SuperUser = this.SuperUser };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PopulateLPRCameraListView();
                    }
                }
            }
        }

        /// <summary>
        /// Adding a camera is a two-step flow. First the manufacturer selection form supplies a new
        /// config object of a concrete type. That object's exact type then chooses the matching
        /// configuration dialog. Only OK in that second dialog adds the object to
        /// Config.LPRCameras, so cancelling either step leaves Config unchanged.
        /// </summary>
        private void btnAddLPRCamera_Click(object sender, EventArgs e)
        {
            LPRCameraManufacturerSelectionForm manufactureSelectionForm = new LPRCameraManufacturerSelectionForm();
            if (manufactureSelectionForm.ShowDialog() == DialogResult.OK)
            {
                LPRCameraConfig config = manufactureSelectionForm.Config;

                // The type checks mirror those in lvLPRCameras_DoubleClick. A new camera type
                // needs a branch here and one there, or it can be neither added nor edited.
                if (typeof(HikVisionLPRCameraConfig) == config.GetType())
                {
                    HikVisionLPRCameraConfig configHK = (HikVisionLPRCameraConfig)config;

                    // Add dialogs get RemoteConfig but not SuperUser, unlike the edit dialogs
                    // opened by lvLPRCameras_DoubleClick.
                    HikVisionCameraConfigurationForm newCameraForm = new HikVisionCameraConfigurationForm(configHK, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The typed variable configHK is the same object the selection form
                        // returned. Adding it puts that very instance into the list.
                        Config.LPRCameras.Add(configHK);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(TMTLPRCameraConfig) == config.GetType())
                {
                    TMTLPRCameraConfig configTMT = (TMTLPRCameraConfig)config;

                    TMTCameraConfigurationForm newCameraForm = new TMTCameraConfigurationForm(configTMT, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configTMT);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(TattileLPRCameraConfig) == config.GetType())
                {
                    TattileLPRCameraConfig configT = (TattileLPRCameraConfig)config;

                    TattileCameraConfigurationForm newCameraForm = new TattileCameraConfigurationForm(configT, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configT);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(GeoVisionLPRCameraConfig) == config.GetType())
                {
                    GeoVisionLPRCameraConfig configGV = (GeoVisionLPRCameraConfig)config;

                    GeoVisionCameraConfigurationForm newCameraForm = new GeoVisionCameraConfigurationForm(configGV, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configGV);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(DahuaLPRCameraConfig) == config.GetType())
                {
                    DahuaLPRCameraConfig configDAH = (DahuaLPRCameraConfig)config;

                    LPRCommon.LPR.CameraLPR.Dahua.DahuaCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Dahua.DahuaCameraConfigurationForm(configDAH, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configDAH);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(GateKeeperDeviceConfig) == config.GetType())
                {
                    GateKeeperDeviceConfig configGK = (GateKeeperDeviceConfig)config;

                    // As in edit mode, the GateKeeper dialog is built without the GPS device list.
                    LPRCommon.LPR.CameraLPR.GateKeeper.GateKeeperHandheldConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.GateKeeper.GateKeeperHandheldConfigurationForm(configGK) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configGK);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(LPRServerCameraDeviceConfig) == config.GetType())
                {
                    LPRServerCameraDeviceConfig configLPRServer = (LPRServerCameraDeviceConfig)config;

                    LPRCommon.LPR.CameraLPR.LPRServer.LPRServerCameraConfiguationForm newCameraForm = new LPRCommon.LPR.CameraLPR.LPRServer.LPRServerCameraConfiguationForm(configLPRServer, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configLPRServer);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(WisenetLPRCameraConfig) == config.GetType())
                {
                    WisenetLPRCameraConfig configWisenet = (WisenetLPRCameraConfig)config;

                    LPRCommon.LPR.CameraLPR.Wisenet.WisenetCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Wisenet.WisenetCameraConfigurationForm(configWisenet, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configWisenet);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(AxisLPRCameraConfig) == config.GetType())
                {
                    AxisLPRCameraConfig configAxis = (AxisLPRCameraConfig)config;

                    LPRCommon.LPR.CameraLPR.Axis.AxisCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Axis.AxisCameraConfigurationForm(configAxis, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configAxis);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(MileSightLPRCameraConfig) == config.GetType())
                {
                    MileSightLPRCameraConfig configMileSight = (MileSightLPRCameraConfig)config;

                    LPRCommon.LPR.CameraLPR.MileSight.MileSightCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.MileSight.MileSightCameraConfigurationForm(configMileSight, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configMileSight);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(ProvisionLPRCameraConfig) == config.GetType())
                {
                    ProvisionLPRCameraConfig configProvision = (ProvisionLPRCameraConfig)config;

                    LPRCommon.LPR.CameraLPR.Provision.ProvisionCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Provision.ProvisionCameraConfigurationForm(configProvision, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configProvision);
                        PopulateLPRCameraListView();
                    }
                }
                else if (typeof(UnvLPRCameraConfig) == config.GetType())
                {
                    UnvLPRCameraConfig configUnv = (UnvLPRCameraConfig)config;

                    LPRCommon.LPR.CameraLPR.Unv.UnvCameraConfigurationForm newCameraForm = new LPRCommon.LPR.CameraLPR.Unv.UnvCameraConfigurationForm(configUnv, Config.GPSDevices) { RemoteConfig = this.RemoteConfig };
                    if (newCameraForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Config.LPRCameras.Add(configUnv);
                        PopulateLPRCameraListView();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected camera's own config object from Config.LPRCameras and rebuilds the
        /// view. A single selected row is required.
        /// </summary>
        private void btnRemoveLPRCamera_Click(object sender, EventArgs e)
        {
            if (lvLPRCameras.SelectedIndices.Count == 1)
            {
                LPRCameraListViewItem listItem = (LPRCameraListViewItem)lvLPRCameras.Items[lvLPRCameras.SelectedIndices[0]];
                Config.LPRCameras.Remove(listItem.Config);
                PopulateLPRCameraListView();
            }
        }

        /// <summary>
        /// Edit shares the double-click path, so both routes apply the same single-selection check
        /// and the same type dispatch.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            lvLPRCameras_DoubleClick(sender, e);
        }

        private void btnDataShareUploadNow_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Function not available");
        }

        /// <summary>
        /// Disabling the group box disables every control inside it. Unticking data sharing
        /// therefore locks all of its server settings at once without changing their values.
        /// </summary>
        private void cbDataShareEnabled_CheckedChanged(object sender, EventArgs e)
        {
            gbDataShareServerSettings.Enabled = this.cbDataShareEnabled.Checked;
        }

        /// <summary>
        /// Same pattern as btnSelectPath_Click, for the data share folder. Only OK changes the
        /// text.
        /// </summary>
        private void btnDataShareStoragePathSelect_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fileDialog = new FolderBrowserDialog();
            fileDialog.SelectedPath = tbDataShareStoragePath.Text;
            DialogResult result = fileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.tbDataShareStoragePath.Text = fileDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Exports the central camera list using the connection settings stored in Config, not the
        /// database text boxes. An empty list ends the method silently, before any save dialog
        /// appears.
        /// </summary>
        private void btnExportCameras_Click(object sender, EventArgs e)
        {
            MySQLDetectionDatabase db = new MySQLDetectionDatabase();
            db.Database = this.Config.DatabaseDatabase;
            db.Username = this.Config.DatabaseUsername;
            db.Password = this.Config.DatabasePassword;
            db.Server = this.Config.DatabaseServer;

            List<List<string>> camList = db.GetCentralDBCameraList();
            if (camList.Count > 0)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // File.CreateText creates the chosen file, or overwrites an existing one.
                        // Disposing the writer at the end of the using block closes the file.
                        using (System.IO.TextWriter textWriter = System.IO.File.CreateText(saveFileDialog.FileName))
                        {
                            CsvHelper.CsvWriter writer = new CsvHelper.CsvWriter(textWriter);
                            // Comma and double quote are set explicitly, so the output format does
                            // not depend on the library's default CsvHelper configuration.
                            writer.Configuration.Delimiter = ",";
                            writer.Configuration.Quote = '"';
                            foreach (var record in camList)
                            {
                                foreach (var b in record)
                                {
                                    writer.WriteField(b);
                                }
                                // NextRecord ends the current row. Without it, all fields would
                                // run together on a single line.
                                writer.NextRecord();
                            }
                        }
                    }
                    catch (System.IO.IOException ioex)
                    {
                        MessageBox.Show("Error: " + ioex.Message);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Writing CSV" + ioex.Message);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error: " + ex.Message);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Writing CSV" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the names of active forums, one per line, in Config order. Each name is followed
        /// by a newline, including the last. With no active forums the box is cleared to an empty
        /// string.
        /// </summary>
        private void UpdateActiveForums()
        {
            string activeForums = "";
            foreach (var a in this.Config.PhpBBForums)
            {
                if (a.Active)
                {
                    activeForums = activeForums + a.Name + Environment.NewLine;
                }
            }
            tbActiveForums.Text = activeForums;
        }

        /// <summary>
        /// Lets the user choose which forums clients may use. Options are shown with the forum Name
        /// and keyed by Domain, and the currently active forums start out selected. After OK, each
        /// forum's Active flag is recomputed from the dialog's result. Cancel keeps the old flags.
        /// Either way, the text box is refreshed at the end.
        /// </summary>
        private void btnChangeForums_Click(object sender, EventArgs e)
        {
            LPRCommon.UI.MultipleSelectForm forumSelect = new LPRCommon.UI.MultipleSelectForm();
            forumSelect.Description = "Select the forums to which clients should have access.";
            forumSelect.Title = "Forum Select";
            forumSelect.AllSelectedResult = "[All Forums]";
            forumSelect.NoneSelecteResult = "[None]";
            // MinSelectionCount of zero allows clearing every forum, which the dialog reports with
            // NoneSelecteResult.
            forumSelect.MinSelectionCount = 0;

            List<KeyValuePair<string, string>> opts = new List<KeyValuePair<string, string>>();
            // Active domains are joined with commas and no trailing separator. For example, active
            // domains a.org and c.org give "a.org,c.org".
            string sopts = "";
            foreach (var o in this.Config.PhpBBForums)
            {
                opts.Add(new KeyValuePair<string, string>(o.Domain, o.Name));
                if (o.Active)
                {
                    if(sopts.Length > 0)
                    {
                        sopts = sopts + ",";
                    }
                    sopts = sopts + o.Domain;
                }
            }
            // Options keep Config's order because the sort order is set to none.
            forumSelect.SetAvailableOptions(opts, LPRCommon.UI.MultipleSelectForm.SortOrder.none);
            forumSelect.SetSelectedOptions(sopts);
            DialogResult res = forumSelect.ShowDialog();
            if(res == DialogResult.OK)
            {
                // This first pass resets every forum to the "all selected" outcome. If the result
                // equals AllSelectedResult, every forum becomes active; otherwise every forum
                // becomes inactive.
                foreach(var o in this.Config.PhpBBForums)
                {
                    o.Active = forumSelect.SelectedOptions == forumSelect.AllSelectedResult;
                }

                // This second pass turns a forum back on when its Domain text appears anywhere in
                // the result string. With a result of "a.org", forum a.org ends active and b.org
                // inactive. The None marker contains no domain, so it leaves every forum inactive.
                foreach (var o in this.Config.PhpBBForums)
                {
                    if (forumSelect.SelectedOptions.Contains(o.Domain))
                    {
                        o.Active = true;
                    }
                }

            }
            UpdateActiveForums();
        }

        /// <summary>
        /// Same rebuild pattern as the other lists, applied to Config.GPSDevices. A null list gives
        /// an empty view, and each row wraps its GPS config.
        /// </summary>
        protected void PopulateGPSDeviceListView()
        {
            this.lvGPSDevices.Items.Clear();
            if (Config.GPSDevices != null)
            {
                foreach (GPSDeviceConfig config in Config.GPSDevices)
                {
                    GPSDeviceListViewItem listItem = new GPSDeviceListViewItem(config);
                    this.lvGPSDevices.Items.Add(listItem);
                }
            }
        }

        /// <summary>
        /// Adds a GPS source in two steps. The source selection form supplies a new config of a
        /// concrete type, and that exact type chooses the dialog to open. The config is added to
        /// Config.GPSDevices and the view rebuilt only when that dialog returns OK. A type that
        /// matches no branch is dropped without any message.
        /// </summary>
        private void btnGPSAdd_Click(object sender, EventArgs e)
        {
            GPSSourceSelectionForm manufactureSelectionForm = new GPSSourceSelectionForm();
            if (manufactureSelectionForm.ShowDialog() == DialogResult.OK)
            {
                GPSDeviceConfig config = manufactureSelectionForm.Config;
                if (typeof(HikVisionGPSDeviceConfig) == config.GetType())
                {
                    HikVisionGPSDeviceConfig configHK = (HikVisionGPSDeviceConfig)config;
                    // The Hikvision GPS dialog gets RemoteConfig only. Unlike the camera dialogs,
                    // GPS dialogs receive no device list.
                    HikvisionGPSDeviceConfigurationForm manufacturerForm = new HikvisionGPSDeviceConfigurationForm(configHK){RemoteConfig = this.RemoteConfig };
                    if (manufacturerForm.ShowDialog() == DialogResult.OK)
                    {
                        Config.GPSDevices.Add(configHK);
                        PopulateGPSDeviceListView();
                    }
                }
                else if (typeof(WindowsGPSDeviceConfig) == config.GetType())
                {
                    // Windows GPS source: added only on OK, after its dialog has filled in the new
                    // config.
                    WindowsGPSDeviceConfig configWin = (WindowsGPSDeviceConfig)config;
                    GPS.WindowsGPSDeviceConfigForm manufacturerForm = new GPS.WindowsGPSDeviceConfigForm(configWin){ RemoteConfig = this.RemoteConfig };
                    if (manufacturerForm.ShowDialog() == DialogResult.OK)
                    {
                        Config.GPSDevices.Add(configWin);
                        PopulateGPSDeviceListView();
                    }
                }
                else if (typeof(StaticGPSDeviceConfig) == config.GetType())
                {
                    // Static GPS source: same flow, with the config added only if its dialog
                    // returns OK.
                    StaticGPSDeviceConfig configStatic = (StaticGPSDeviceConfig)config;
                    GPS.StaticGPSDeviceConfigForm manufacturerForm = new GPS.StaticGPSDeviceConfigForm(configStatic){ RemoteConfig = this.RemoteConfig };
                    if (manufacturerForm.ShowDialog() == DialogResult.OK)
                    {
                        Config.GPSDevices.Add(configStatic);
                        PopulateGPSDeviceListView();
                    }
                }
                else if(typeof(MikrotikGPSDeviceConfig) == config.GetType())
                {
                    // Mikrotik GPS source: same flow as the other GPS branches.
                    MikrotikGPSDeviceConfig configMikrotik = (MikrotikGPSDeviceConfig)config;
                    GPS.MikrotikGPSConfigurationForm manufacturerForm = new GPS.MikrotikGPSConfigurationForm(configMikrotik){RemoteConfig = this.RemoteConfig };
                    if (manufacturerForm.ShowDialog() == DialogResult.OK)
                    {
                        Config.GPSDevices.Add(configMikrotik);
                        PopulateGPSDeviceListView();
                    }
                }
                else if(typeof(TeltonikaGPSDeviceConfig) == config.GetType())
                {
                    // Teltonika GPS source. Every GPS branch follows the same select, edit,
                    // add-on-OK and refresh order.
                    TeltonikaGPSDeviceConfig configTeltonika = (TeltonikaGPSDeviceConfig)config;
                    GPS.TeltonikaGPSDeviceConfigForm manufacturerForm = new GPS.TeltonikaGPSDeviceConfigForm(configTeltonika) { RemoteConfig = this.RemoteConfig };
                    if (manufacturerForm.ShowDialog() == DialogResult.OK)
                    {
                        Config.GPSDevices.Add(configTeltonika);
                        PopulateGPSDeviceListView();
                    }
                }
            }
        }
    }
}
