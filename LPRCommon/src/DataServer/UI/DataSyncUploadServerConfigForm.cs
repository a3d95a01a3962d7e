/*
 * Shows one upload target's settings in a modal dialog and edits that same object in place. The
 * constructor copies the shared fields into the base panel. It then picks the one panel that
 * matches the object's exact runtime type, moves it under the base panel and sizes the form. The
 * OK handler writes the controls back into the object through the same type checks. Cancel writes
 * nothing back. The history-days box is checked on every text change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Config;

namespace LPRCommon.DataServer.UI
{
    /// <summary>
    /// All panels sit side by side at their designer positions, and the constructor moves only the
    /// chosen one into view. InitializeComponent must run before any control is read or written.
    /// </summary>
    public class DataSyncUploadServerConfigForm : Form
    {
        /// <summary>
        ///     parameter passed is the foreign configuration
        /// </summary>
        /// <param name="cnfg">configuration object edited in place</param>
        public DataSyncUploadServerConfigForm(DataSync_UploadServerBase cnfg)
        {
            InitializeComponent();
            // The reference is kept rather than copied, and the OK handler writes through it. A
            // null cnfg throws NullReferenceException on the next line, where Name is read.
            Config = cnfg;
            tbName.Text = Config.Name;
            // pnlIndigoVisionServer and pnlRedDot are not hidden here because the designer already
            // sets them to Visible = false.
            pnlCLE.Visible = false;
            // With the designer defaults for the other two panels, every type panel starts hidden,
            // so at most one is visible once the chain below runs.
            pnlITS.Visible = false;
            pnlDataServer.Visible = false;
            pnlObvoBex.Visible = false;
            // The shared fields are loaded before any branch. A subclass that matches no branch
            // therefore still shows Enabled, Name and the history period.
            cbEnabled.Checked = Config.Enabled;
            tbName.Text = Config.Name;
            // TextChanged is already wired at this point, so a stored period outside 0..14 shows
            // the error box during construction and the text becomes "0".
            tbHistorySynchronise.Text = Config.HistoricalSyncPeriod.ToString();
            // Only an exact type match is accepted, so a subclass of any of these types matches no
            // branch and only the base panel is shown.
            if (Config.GetType() == typeof(DataSync_UploadDataServer))
            {
                // The suffix is appended to the designer title, giving "Data Sync Upload Configure
                // - Data Server".
                Text += " - Data Server";
                // The exact-type test above means this cast cannot yield null inside this branch.
                var dsConfg = Config as DataSync_UploadDataServer;
                pnlDataServer.Visible = true;
                // The panel goes directly under pnlBase. With pnlBase at Top 9 and Height 102, the
                // panel top is 111. The form height is then 111 + 110 (pnlObvoBex's height) + 45
                // = 266.
                pnlDataServer.Left = pnlBase.Left;
                pnlDataServer.Top = pnlBase.Top + pnlBase.Height;
                Height = pnlDataServer.Top + pnlObvoBex.Height + 45;
                // Every branch sets the same width of 440; only the panel and Height vary by type.
                Width = 440;
                // These four boxes are read back by the matching branch of the OK handler, so
                // their values round-trip unless edited.
                tbDSAddress.Text = dsConfg.ServerAddress;
                tbDSPort.Text = dsConfg.Port.ToString();
                tbDSUsername.Text = dsConfg.UserName;
                // The box has PasswordChar '*', so the password is masked on screen while Text
                // still holds all of it.
                tbDSPassword.Text = dsConfg.Password;
            }
            else if (Config.GetType() == typeof(DataSync_UploadCLE))
            {
                Text += " - CLE";
                var cleCfg = Config as DataSync_UploadCLE;
                pnlCLE.Visible = true;
                // Left becomes 17 and Top becomes 111, the same slot that every type panel is
                // moved into.
                pnlCLE.Left = pnlBase.Left;
                pnlCLE.Top = pnlBase.Top + pnlBase.Height;
                // Height comes to 111 + 110 + 45 = 266, the same as in the Data Server branch.
                Height = pnlCLE.Top + pnlObvoBex.Height + 45;
                Width = 440;
                tbCLEAPI1.Text = cleCfg.APIKey1;
                tbCLEAPI2.Text = cleCfg.APIKey2;
                tbCLESharedAccessKey.Text = cleCfg.SharedAccessKey;
                // The combo is a DropDownList holding only the three designer endpoints, so a
                // stored value that is not in that list selects no item.
                cbCLEServiceBusEndPoint.Text = cleCfg.ServiceBusEndPoint;
                // Site ID is shown through ToString, and the OK handler later writes it back as
                // the raw text.
                tbCLESiteID.Text = cleCfg.SiteID.ToString();
            }
            else if (Config.GetType() == typeof(DataSync_UploadITS))
            {
                Text += " - ITS";
                var itsCfg = Config as DataSync_UploadITS;
                pnlITS.Visible = true;
                pnlITS.Left = pnlBase.Left;
                pnlITS.Top = pnlBase.Top + pnlBase.Height;
                // The sum is again 111 + 110 + 45 = 266.
                Height = pnlITS.Top + pnlObvoBex.Height + 45;
                Width = 440;
                // The port is shown in decimal and parsed again as a ushort on OK. A bad edit
                // keeps the old port.
                tbITSPort.Text = itsCfg.Port.ToString();
                tbITSServer.Text = itsCfg.ServerAddress;
                tbITSPath.Text = itsCfg.Path;
                tbITSApiKey.Text = itsCfg.ApiKey;
                itsCfg.Path = tbITSPath.Text;
            }
            else if (Config.GetType() == typeof(DataSync_UploadObvoBex))
            {
                Text += " - LPR Vault";
                var lprCfg = Config as DataSync_UploadObvoBex;
                pnlObvoBex.Visible = true;
                pnlObvoBex.Left = pnlBase.Left;
                pnlObvoBex.Top = pnlBase.Top + pnlBase.Height;
                // This branch uses the panel's own height of 110, so the result is again 266.
                Height = pnlObvoBex.Top + pnlObvoBex.Height + 45;
                Width = 440;
                // LPR Vault keeps its connection details in a nested Config object rather than on
                // the upload target itself.
                tbVaultAddress.Text = lprCfg.Config.ServerAddress;
                // The OK handler writes the port and token back into the same nested object they
                // are read from here.
                tbVaultPort.Text = lprCfg.Config.Port.ToString();
                tbVaultToken.Text = lprCfg.Config.UserToken;
            }
            else if (Config.GetType() == typeof(DataSync_UploadIndigoVision))
            {
                Text += " - IndigoVision NVR";
                var ivsCfg = Config as DataSync_UploadIndigoVision;
                pnlIndigoVisionServer.Visible = true;
                pnlIndigoVisionServer.Left = pnlBase.Left;
                pnlIndigoVisionServer.Top = pnlBase.Top + pnlBase.Height;
                // pnlIndigoVisionServer is also 110 tall, so Height is again 111 + 110 + 45 = 266.
                Height = pnlIndigoVisionServer.Top + pnlIndigoVisionServer.Height + 45;
                Width = 440;
                tbIVSAlarmServerAddress.Text = ivsCfg.AlarmServerAddress;
                tbIVSExtSysIPAddress.Text = ivsCfg.ExtSystemAddress;
                // If the stored value is not one of the three items, it is shown as typed text. The
                // combo is editable, and the OK handler reads its Text, so typed values are still
                // saved.
                cbIVSSourceIDField.Text = ivsCfg.SourceFieldParameter;
            }
            else if (Config.GetType() == typeof(DataSync_UploadRedDot))
            {
                Text += " - Red Dot";
                var redCfg = Config as DataSync_UploadRedDot;
                pnlRedDot.Visible = true;
                pnlRedDot.Left = pnlBase.Left;
                pnlRedDot.Top = pnlBase.Top + pnlBase.Height;
                // With pnlObvoBex's height of 110, the Red Dot form height is 266 as well.
                Height = pnlRedDot.Top + pnlObvoBex.Height + 45;
                Width = 440;
                tbRedDotURL.Text = redCfg.URL;
                tbRedDotAuthenticationToken.Text = redCfg.AuthenticationToken;
            }
        }

        /// <summary>
        ///     Local variable that takes referece to passed in variable and so changes
        ///     from calling object happen to this object automatically
        /// </summary>
        protected DataSync_UploadServerBase Config;

        private IContainer components;
        /// <summary>
        /// Holds the fields that every target type shares. Its Top + Height is the point where the
        /// chosen type panel is placed.
        /// </summary>
        private Panel pnlBase;
        private Label label1;
        private TextBox tbName;
        private Button btnOk;
        private Button btnCancel;
        private CheckBox cbEnabled;
        /// <summary>
        /// Its height of 110 is the height term in the form-height sum for every branch except
        /// IndigoVision, which uses its own panel's height.
        /// </summary>
        private Panel pnlObvoBex;
        private TextBox tbVaultAddress;
        private Label label4;
        private Panel pnlDataServer;
        private TextBox tbDSPort;
        private Label label5;
        private TextBox tbDSAddress;
        private Label label6;
        private Panel pnlITS;
        private TextBox tbITSServer;
        private Label label8;
        private Panel pnlCLE;
        private TextBox tbCLEAPI1;
        private Label label9;
        private TextBox tbCLESharedAccessKey;
        private Label label10;
        private TextBox tbDSPassword;
        private Label label12;
        private TextBox tbDSUsername;
        private Label label11;
        private TextBox tbVaultToken;
        private Label label14;
        private TextBox tbVaultPort;
        private Label label13;
        private TextBox tbITSPort;
        private Label label3;
        private TextBox tbCLEAPI2;
        private Label label15;
        private TextBox tbCLESiteID;
        private Label label7;
        private Label label2;
        private Label label16;
        private Label label17;
        private Label label18;
        /// <summary>
        /// Its text is checked on every change by tbHistorySynchronise_TextChanged and parsed again
        /// as a ushort in btnOk_Click.
        /// </summary>
        private TextBox tbHistorySynchronise;
        private Label label19;
        private ToolTip toolTipForm;
        /// <summary>
        /// The DropDownList style means only the three listed endpoints can be chosen; free text
        /// cannot be typed.
        /// </summary>
        private ComboBox cbCLEServiceBusEndPoint;
        private Label label20;
        private TextBox tbITSPath;
        private Label label21;
        private Label label22;
        private Panel pnlIndigoVisionServer;
        private Label label24;
        private TextBox tbIVSAlarmServerAddress;
        private Label label25;
        /// <summary>
        /// The combo has no DropDownList style, so values outside its three items can be typed and
        /// are saved.
        /// </summary>
        private ComboBox cbIVSSourceIDField;
        private TextBox tbIVSExtSysIPAddress;
        private Label label23;
        private Label label26;
        private Panel pnlRedDot;
        private TextBox tbRedDotAuthenticationToken;
        private Label label28;
        private TextBox tbRedDotURL;
        private Label label29;
        private Label label27;
        private TextBox tbITSApiKey;

        /// <summary>
        /// Returns Cancel without touching Config.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Closing a ShowDialog form with the title-bar button also returns Cancel, so both
            // paths skip the write-back in btnOk_Click.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Reads back through the same exact-type chain as the constructor, so only the fields of
        /// the shown panel are read. Text in hidden panels is ignored.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // This variable is reused for the history period and then for whichever port field the
            // target type has.
            ushort tmpUshort = 0;

            // Text that does not parse leaves the stored period unchanged. That covers empty text,
            // a negative number, or anything over 65535. A value such as 20 is capped at 14.
            if (ushort.TryParse(tbHistorySynchronise.Text, out tmpUshort))
            {
                // The TextChanged handler already resets any value above 14 to "0", so this clamp
                // is a second bound on the same 0..14 range.
                if (tmpUshort > 14)
                {
                    tmpUshort = 14;
                }
                if (tmpUshort < 0)
                {
                    tmpUshort = 0;
                }
                Config.HistoricalSyncPeriod = tmpUshort;
            }

            // Enabled and Name are written for every target type, before the type-specific fields.
            Config.Enabled = cbEnabled.Checked;
            // The name is stored as typed, with no trimming and no empty check.
            Config.Name = tbName.Text;
            // A subclass of these types falls through every branch here as well, so only the
            // period, Enabled and Name are saved for it.
            if (Config.GetType() == typeof(DataSync_UploadDataServer))
            {
                var cfg = Config as DataSync_UploadDataServer;
                cfg.ServerAddress = tbDSAddress.Text;
                // A port that fails to parse keeps the old port. For example, "8080x" or "70000"
                // leaves the previous value, because 70000 exceeds ushort's 65535.
                if (ushort.TryParse(tbDSPort.Text, out tmpUshort))
                {
                    cfg.Port = tmpUshort;
                }
                // The user name and password are written even when the port above failed to parse.
                cfg.UserName = tbDSUsername.Text;
                cfg.Password = tbDSPassword.Text;
            }
            else if (Config.GetType() == typeof(DataSync_UploadCLE))
            {
                var cfg = Config as DataSync_UploadCLE;
                cfg.APIKey1 = tbCLEAPI1.Text;
                cfg.APIKey2 = tbCLEAPI2.Text;
                cfg.SharedAccessKey = tbCLESharedAccessKey.Text;
                // With the DropDownList style, this text is a listed endpoint when an item is
                // selected. A stored endpoint that matched no item is overwritten here.
                cfg.ServiceBusEndPoint = cbCLEServiceBusEndPoint.Text;
                // SiteID is written straight from the text with no numeric check.
                cfg.SiteID = tbCLESiteID.Text;
            }
            else if (Config.GetType() == typeof(DataSync_UploadITS))
            {
                var cfg = Config as DataSync_UploadITS;
                // The port is parsed first. A failed parse keeps the old ITS port, but the server,
                // path and key below are still written.
                if (ushort.TryParse(tbITSPort.Text, out tmpUshort))
                {
                    cfg.Port = tmpUshort;
                }
                cfg.ServerAddress = tbITSServer.Text;
                cfg.Path = tbITSPath.Text;
                cfg.ApiKey = tbITSApiKey.Text;
            }
            else if (Config.GetType() == typeof(DataSync_UploadObvoBex))
            {
                var cfg = Config as DataSync_UploadObvoBex;
                // These writes go into the nested Config object, the same place the constructor
                // read them from.
                cfg.Config.ServerAddress = tbVaultAddress.Text;
                if (ushort.TryParse(tbVaultPort.Text, out tmpUshort))
                {
                    cfg.Config.Port = tmpUshort;
                }
                cfg.Config.UserToken = tbVaultToken.Text;
                // The enabled flag is copied into the nested vault config as well, so the outer
                // and nested objects agree.
                cfg.Config.Enabled = cbEnabled.Checked;
            }
            else if (Config.GetType() == typeof(DataSync_UploadIndigoVision))
            {
                var cfg = Config as DataSync_UploadIndigoVision;
                cfg.AlarmServerAddress = tbIVSAlarmServerAddress.Text;
                // Both addresses are stored as typed, with no check on their format.
                cfg.ExtSystemAddress = tbIVSExtSysIPAddress.Text;
                // Text is used rather than SelectedItem, so a value typed into the editable combo
                // is saved.
                cfg.SourceFieldParameter = cbIVSSourceIDField.Text;
            }
            else if (Config.GetType() == typeof(DataSync_UploadRedDot))
            {
                var cfg = Config as DataSync_UploadRedDot;
                cfg.URL = tbRedDotURL.Text;
                // Red Dot needs no parsing, so both fields are copied as text.
                cfg.AuthenticationToken = tbRedDotAuthenticationToken.Text;
            }

            // The DialogResult is set only after every write, so a caller that sees OK finds
            // Config fully updated.
            DialogResult = DialogResult.OK;
            // Close on a form shown with ShowDialog hides it instead of disposing it. The caller
            // can still read DialogResult and is responsible for disposing the form.
            Close();
        }

        /// <summary>
        /// This runs on every keystroke. "15" or "-3" parse as integers but fall outside 0..14, and
        /// empty or non-numeric text fails to parse; each case shows the error and resets the box.
        /// Setting the text to "0" raises this event again, which passes and returns at once.
        /// </summary>
        private void tbHistorySynchronise_TextChanged(object sender, EventArgs e)
        {
            var tmpStr = tbHistorySynchronise.Text;
            var tmpInt = 0;
            // int.TryParse accepts surrounding spaces and a leading sign, so " 7" and "+7" pass,
            // and "-0" parses as 0.
            if (int.TryParse(tmpStr, out tmpInt))
            {
                // Typing "12" passes at both keystrokes, first "1" and then "12". Typing "15"
                // fails only at the second keystroke, and the box becomes "0".
                if ((tmpInt >= 0) && (tmpInt <= 14))
                    return;
            }
            // While the message box is open, the text box still holds the rejected text.
            MessageBox.Show("The period must be a number representing \nthe number of days between 0 and 14.", "Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            // After this reset, pressing OK stores a period of 0.
            tbHistorySynchronise.Text = "0";
        }

        private void label23_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The components container owns the ToolTip, so disposing it releases the tooltip along
        /// with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call disposes the form's child controls, including the type panels that
            // were never shown.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every panel at its designer position inside a 1129x654 client area and wires the
        /// TextChanged and Click handlers. Layout is suspended until all the controls are added, so
        /// the constructor later only needs to hide, show and move panels.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            pnlBase = new Panel();
            cbEnabled = new CheckBox();
            tbName = new TextBox();
            tbHistorySynchronise = new TextBox();
            label1 = new Label();
            label19 = new Label();
            btnCancel = new Button();
            btnOk = new Button();
            pnlObvoBex = new Panel();
            tbVaultToken = new TextBox();
            label14 = new Label();
            tbVaultAddress = new TextBox();
            tbVaultPort = new TextBox();
            label13 = new Label();
            label4 = new Label();
            pnlDataServer = new Panel();
            tbDSPassword = new TextBox();
            label12 = new Label();
            tbDSUsername = new TextBox();
            label11 = new Label();
            tbDSPort = new TextBox();
            label5 = new Label();
            tbDSAddress = new TextBox();
            label6 = new Label();
            pnlITS = new Panel();
            tbITSPort = new TextBox();
            label3 = new Label();
            tbITSPath = new TextBox();
            label21 = new Label();
            tbITSServer = new TextBox();
            label8 = new Label();
            pnlCLE = new Panel();
            cbCLEServiceBusEndPoint = new ComboBox();
            tbCLESiteID = new TextBox();
            label7 = new Label();
            tbCLEAPI2 = new TextBox();
            label15 = new Label();
            tbCLEAPI1 = new TextBox();
            label9 = new Label();
            tbCLESharedAccessKey = new TextBox();
            label20 = new Label();
            label10 = new Label();
            label2 = new Label();
            label16 = new Label();
            label17 = new Label();
            label18 = new Label();
            toolTipForm = new ToolTip(components);
            label22 = new Label();
            pnlIndigoVisionServer = new Panel();
            cbIVSSourceIDField = new ComboBox();
            label24 = new Label();
            tbIVSExtSysIPAddress = new TextBox();
            label23 = new Label();
            tbIVSAlarmServerAddress = new TextBox();
            label25 = new Label();
            label26 = new Label();
            pnlRedDot = new Panel();
            tbRedDotAuthenticationToken = new TextBox();
            label28 = new Label();
            tbRedDotURL = new TextBox();
            label29 = new Label();
            tbITSApiKey = new TextBox();
            label27 = new Label();
            pnlBase.SuspendLayout();
            pnlObvoBex.SuspendLayout();
            pnlDataServer.SuspendLayout();
            pnlITS.SuspendLayout();
            pnlCLE.SuspendLayout();
            pnlIndigoVisionServer.SuspendLayout();
            pnlRedDot.SuspendLayout();
            SuspendLayout();
            // 
            // pnlBase
            // 
            pnlBase.Controls.Add(cbEnabled);
            pnlBase.Controls.Add(tbName);
            pnlBase.Controls.Add(tbHistorySynchronise);
            pnlBase.Controls.Add(label1);
            pnlBase.Controls.Add(label19);
            pnlBase.Location = new Point(17, 9);
            pnlBase.Margin = new Padding(4, 4, 4, 4);
            pnlBase.Name = "pnlBase";
            pnlBase.Size = new Size(411, 102);
            pnlBase.TabIndex = 0;
            // 
            // cbEnabled
            // 
            cbEnabled.AutoSize = true;
            cbEnabled.Location = new Point(8, 12);
            cbEnabled.Margin = new Padding(4, 4, 4, 4);
            cbEnabled.Name = "cbEnabled";
            cbEnabled.Size = new Size(80, 20);
            cbEnabled.TabIndex = 0;
            cbEnabled.Text = "Enabled";
            cbEnabled.UseVisualStyleBackColor = true;
            // 
            // tbName
            // 
            tbName.Location = new Point(131, 33);
            tbName.Margin = new Padding(4, 4, 4, 4);
            tbName.Name = "tbName";
            tbName.Size = new Size(249, 22);
            tbName.TabIndex = 0;
            // 
            // tbHistorySynchronise
            // 
            tbHistorySynchronise.Location = new Point(325, 65);
            tbHistorySynchronise.Margin = new Padding(4, 4, 4, 4);
            tbHistorySynchronise.Name = "tbHistorySynchronise";
            tbHistorySynchronise.Size = new Size(55, 22);
            tbHistorySynchronise.TabIndex = 1;
            toolTipForm.SetToolTip(tbHistorySynchronise, "This is the number of days in the past that the system will look at synchronising with the data server, if this value is 0 the historical synchronisation will not take place.");
            tbHistorySynchronise.TextChanged += tbHistorySynchronise_TextChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(4, 37);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(44, 16);
            label1.TabIndex = 1;
            label1.Text = "Name";
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new Point(4, 69);
            label19.Margin = new Padding(4, 0, 4, 0);
            label19.Name = "label19";
            label19.Size = new Size(299, 16);
            label19.TabIndex = 1;
            label19.Text = "How many days of history must be synchronised?";
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(429, 52);
            btnCancel.Margin = new Padding(4, 4, 4, 4);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 28);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.Location = new Point(429, 16);
            btnOk.Margin = new Padding(4, 4, 4, 4);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 28);
            btnOk.TabIndex = 6;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // pnlObvoBex
            // 
            pnlObvoBex.Controls.Add(tbVaultToken);
            pnlObvoBex.Controls.Add(label14);
            pnlObvoBex.Controls.Add(tbVaultAddress);
            pnlObvoBex.Controls.Add(tbVaultPort);
            pnlObvoBex.Controls.Add(label13);
            pnlObvoBex.Controls.Add(label4);
            pnlObvoBex.Location = new Point(16, 166);
            pnlObvoBex.Margin = new Padding(4, 4, 4, 4);
            pnlObvoBex.Name = "pnlObvoBex";
            pnlObvoBex.Size = new Size(536, 110);
            pnlObvoBex.TabIndex = 1;
            pnlObvoBex.Visible = false;
            // 
            // tbVaultToken
            // 
            tbVaultToken.Location = new Point(148, 68);
            tbVaultToken.Margin = new Padding(4, 4, 4, 4);
            tbVaultToken.Name = "tbVaultToken";
            tbVaultToken.Size = new Size(364, 22);
            tbVaultToken.TabIndex = 2;
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new Point(4, 71);
            label14.Margin = new Padding(4, 0, 4, 0);
            label14.Name = "label14";
            label14.Size = new Size(46, 16);
            label14.TabIndex = 1;
            label14.Text = "Token";
            // 
            // tbVaultAddress
            // 
            tbVaultAddress.Location = new Point(148, 4);
            tbVaultAddress.Margin = new Padding(4, 4, 4, 4);
            tbVaultAddress.Name = "tbVaultAddress";
            tbVaultAddress.Size = new Size(364, 22);
            tbVaultAddress.TabIndex = 0;
            // 
            // tbVaultPort
            // 
            tbVaultPort.Location = new Point(148, 36);
            tbVaultPort.Margin = new Padding(4, 4, 4, 4);
            tbVaultPort.Name = "tbVaultPort";
            tbVaultPort.Size = new Size(69, 22);
            tbVaultPort.TabIndex = 1;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new Point(4, 39);
            label13.Margin = new Padding(4, 0, 4, 0);
            label13.Name = "label13";
            label13.Size = new Size(31, 16);
            label13.TabIndex = 1;
            label13.Text = "Port";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(4, 7);
            label4.Margin = new Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new Size(58, 16);
            label4.TabIndex = 1;
            label4.Text = "Address";
            // 
            // pnlDataServer
            // 
            pnlDataServer.Controls.Add(tbDSPassword);
            pnlDataServer.Controls.Add(label12);
            pnlDataServer.Controls.Add(tbDSUsername);
            pnlDataServer.Controls.Add(label11);
            pnlDataServer.Controls.Add(tbDSPort);
            pnlDataServer.Controls.Add(label5);
            pnlDataServer.Controls.Add(tbDSAddress);
            pnlDataServer.Controls.Add(label6);
            pnlDataServer.Location = new Point(568, 345);
            pnlDataServer.Margin = new Padding(4, 4, 4, 4);
            pnlDataServer.Name = "pnlDataServer";
            pnlDataServer.Size = new Size(536, 142);
            pnlDataServer.TabIndex = 4;
            pnlDataServer.Visible = false;
            // 
            // tbDSPassword
            // 
            tbDSPassword.Location = new Point(360, 69);
            tbDSPassword.Margin = new Padding(4, 4, 4, 4);
            tbDSPassword.Name = "tbDSPassword";
            tbDSPassword.PasswordChar = '*';
            tbDSPassword.Size = new Size(137, 22);
            tbDSPassword.TabIndex = 3;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new Point(265, 73);
            label12.Margin = new Padding(4, 0, 4, 0);
            label12.Name = "label12";
            label12.Size = new Size(67, 16);
            label12.TabIndex = 1;
            label12.Text = "Password";
            // 
            // tbDSUsername
            // 
            tbDSUsername.Location = new Point(99, 69);
            tbDSUsername.Margin = new Padding(4, 4, 4, 4);
            tbDSUsername.Name = "tbDSUsername";
            tbDSUsername.Size = new Size(137, 22);
            tbDSUsername.TabIndex = 2;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(4, 73);
            label11.Margin = new Padding(4, 0, 4, 0);
            label11.Name = "label11";
            label11.Size = new Size(70, 16);
            label11.TabIndex = 1;
            label11.Text = "Username";
            // 
            // tbDSPort
            // 
            tbDSPort.Location = new Point(99, 37);
            tbDSPort.Margin = new Padding(4, 4, 4, 4);
            tbDSPort.Name = "tbDSPort";
            tbDSPort.Size = new Size(69, 22);
            tbDSPort.TabIndex = 1;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(4, 41);
            label5.Margin = new Padding(4, 0, 4, 0);
            label5.Name = "label5";
            label5.Size = new Size(31, 16);
            label5.TabIndex = 1;
            label5.Text = "Port";
            // 
            // tbDSAddress
            // 
            tbDSAddress.Location = new Point(99, 4);
            tbDSAddress.Margin = new Padding(4, 4, 4, 4);
            tbDSAddress.Name = "tbDSAddress";
            tbDSAddress.Size = new Size(232, 22);
            tbDSAddress.TabIndex = 0;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(4, 7);
            label6.Margin = new Padding(4, 0, 4, 0);
            label6.Name = "label6";
            label6.Size = new Size(54, 16);
            label6.TabIndex = 1;
            label6.Text = "Addess";
            // 
            // pnlITS
            // 
            pnlITS.Controls.Add(label27);
            pnlITS.Controls.Add(tbITSApiKey);
            pnlITS.Controls.Add(tbITSPort);
            pnlITS.Controls.Add(label3);
            pnlITS.Controls.Add(tbITSPath);
            pnlITS.Controls.Add(label21);
            pnlITS.Controls.Add(tbITSServer);
            pnlITS.Controls.Add(label8);
            pnlITS.Location = new Point(568, 166);
            pnlITS.Margin = new Padding(4, 4, 4, 4);
            pnlITS.Name = "pnlITS";
            pnlITS.Size = new Size(536, 129);
            pnlITS.TabIndex = 3;
            pnlITS.Visible = false;
            // 
            // tbITSPort
            // 
            tbITSPort.Location = new Point(131, 36);
            tbITSPort.Margin = new Padding(4, 4, 4, 4);
            tbITSPort.Name = "tbITSPort";
            tbITSPort.Size = new Size(69, 22);
            tbITSPort.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(4, 39);
            label3.Margin = new Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new Size(31, 16);
            label3.TabIndex = 1;
            label3.Text = "Port";
            // 
            // tbITSPath
            // 
            tbITSPath.Location = new Point(131, 66);
            tbITSPath.Margin = new Padding(4, 4, 4, 4);
            tbITSPath.Name = "tbITSPath";
            tbITSPath.Size = new Size(381, 22);
            tbITSPath.TabIndex = 2;
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new Point(4, 70);
            label21.Margin = new Padding(4, 0, 4, 0);
            label21.Name = "label21";
            label21.Size = new Size(34, 16);
            label21.TabIndex = 1;
            label21.Text = "Path";
            // 
            // tbITSServer
            // 
            tbITSServer.Location = new Point(131, 4);
            tbITSServer.Margin = new Padding(4, 4, 4, 4);
            tbITSServer.Name = "tbITSServer";
            tbITSServer.Size = new Size(381, 22);
            tbITSServer.TabIndex = 0;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(4, 7);
            label8.Margin = new Padding(4, 0, 4, 0);
            label8.Name = "label8";
            label8.Size = new Size(58, 16);
            label8.TabIndex = 1;
            label8.Text = "Address";
            // 
            // pnlCLE
            // 
            pnlCLE.Controls.Add(cbCLEServiceBusEndPoint);
            pnlCLE.Controls.Add(tbCLESiteID);
            pnlCLE.Controls.Add(label7);
            pnlCLE.Controls.Add(tbCLEAPI2);
            pnlCLE.Controls.Add(label15);
            pnlCLE.Controls.Add(tbCLEAPI1);
            pnlCLE.Controls.Add(label9);
            pnlCLE.Controls.Add(tbCLESharedAccessKey);
            pnlCLE.Controls.Add(label20);
            pnlCLE.Controls.Add(label10);
            pnlCLE.Location = new Point(16, 320);
            pnlCLE.Margin = new Padding(4, 4, 4, 4);
            pnlCLE.Name = "pnlCLE";
            pnlCLE.Size = new Size(536, 167);
            pnlCLE.TabIndex = 2;
            pnlCLE.Visible = false;
            // 
            // cbCLEServiceBusEndPoint
            // 
            cbCLEServiceBusEndPoint.DropDownStyle = ComboBoxStyle.DropDownList;
            cbCLEServiceBusEndPoint.FormattingEnabled = true;
            cbCLEServiceBusEndPoint.Items.AddRange(new object[]
            {
                "sb-violations-dev.servicebus.example",
                "sb-violations-staging.servicebus.example",
                "sb-violations-prod.servicebus.example"
            });
            cbCLEServiceBusEndPoint.Location = new Point(253, 132);
            cbCLEServiceBusEndPoint.Margin = new Padding(4, 4, 4, 4);
            cbCLEServiceBusEndPoint.Name = "cbCLEServiceBusEndPoint";
            cbCLEServiceBusEndPoint.Size = new Size(259, 24);
            cbCLEServiceBusEndPoint.TabIndex = 4;
            // 
            // tbCLESiteID
            // 
            tbCLESiteID.Location = new Point(131, 100);
            tbCLESiteID.Margin = new Padding(4, 4, 4, 4);
            tbCLESiteID.Name = "tbCLESiteID";
            tbCLESiteID.Size = new Size(381, 22);
            tbCLESiteID.TabIndex = 3;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(4, 103);
            label7.Margin = new Padding(4, 0, 4, 0);
            label7.Name = "label7";
            label7.Size = new Size(46, 16);
            label7.TabIndex = 1;
            label7.Text = "Site ID";
            // 
            // tbCLEAPI2
            // 
            tbCLEAPI2.Location = new Point(131, 68);
            tbCLEAPI2.Margin = new Padding(4, 4, 4, 4);
            tbCLEAPI2.Name = "tbCLEAPI2";
            tbCLEAPI2.Size = new Size(381, 22);
            tbCLEAPI2.TabIndex = 2;
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new Point(4, 71);
            label15.Margin = new Padding(4, 0, 4, 0);
            label15.Name = "label15";
            label15.Size = new Size(64, 16);
            label15.TabIndex = 1;
            label15.Text = "API Key 2";
            // 
            // tbCLEAPI1
            // 
            tbCLEAPI1.Location = new Point(131, 36);
            tbCLEAPI1.Margin = new Padding(4, 4, 4, 4);
            tbCLEAPI1.Name = "tbCLEAPI1";
            tbCLEAPI1.Size = new Size(381, 22);
            tbCLEAPI1.TabIndex = 1;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(4, 39);
            label9.Margin = new Padding(4, 0, 4, 0);
            label9.Name = "label9";
            label9.Size = new Size(64, 16);
            label9.TabIndex = 1;
            label9.Text = "API Key 1";
            // 
            // tbCLESharedAccessKey
            // 
            tbCLESharedAccessKey.Location = new Point(163, 4);
            tbCLESharedAccessKey.Margin = new Padding(4, 4, 4, 4);
            tbCLESharedAccessKey.Name = "tbCLESharedAccessKey";
            tbCLESharedAccessKey.Size = new Size(349, 22);
            tbCLESharedAccessKey.TabIndex = 0;
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new Point(4, 135);
            label20.Margin = new Padding(4, 0, 4, 0);
            label20.Name = "label20";
            label20.Size = new Size(139, 16);
            label20.TabIndex = 1;
            label20.Text = "Service Bus End Point";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new Point(4, 7);
            label10.Margin = new Padding(4, 0, 4, 0);
            label10.Name = "label10";
            label10.Size = new Size(125, 16);
            label10.TabIndex = 1;
            label10.Text = "Shared Access Key";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label2.Location = new Point(203, 289);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(164, 31);
            label2.TabIndex = 3;
            label2.Text = "CLE Server";
            label2.Visible = false;
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label16.Location = new Point(743, 310);
            label16.Margin = new Padding(4, 0, 4, 0);
            label16.Name = "label16";
            label16.Size = new Size(170, 31);
            label16.TabIndex = 4;
            label16.Text = "Data Server";
            label16.Visible = false;
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label17.Location = new Point(743, 135);
            label17.Margin = new Padding(4, 0, 4, 0);
            label17.Name = "label17";
            label17.Size = new Size(154, 31);
            label17.TabIndex = 2;
            label17.Text = "ITS Server";
            label17.Visible = false;
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label18.Location = new Point(203, 132);
            label18.Margin = new Padding(4, 0, 4, 0);
            label18.Name = "label18";
            label18.Size = new Size(145, 31);
            label18.TabIndex = 1;
            label18.Text = "LPR Vault";
            label18.Visible = false;
            // 
            // toolTipForm
            // 
            toolTipForm.IsBalloon = true;
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label22.Location = new Point(191, 498);
            label22.Margin = new Padding(4, 0, 4, 0);
            label22.Name = "label22";
            label22.Size = new Size(268, 31);
            label22.TabIndex = 5;
            label22.Text = "IndigoVision Server";
            label22.Visible = false;
            // 
            // pnlIndigoVisionServer
            // 
            pnlIndigoVisionServer.Controls.Add(cbIVSSourceIDField);
            pnlIndigoVisionServer.Controls.Add(label24);
            pnlIndigoVisionServer.Controls.Add(tbIVSExtSysIPAddress);
            pnlIndigoVisionServer.Controls.Add(label23);
            pnlIndigoVisionServer.Controls.Add(tbIVSAlarmServerAddress);
            pnlIndigoVisionServer.Controls.Add(label25);
            pnlIndigoVisionServer.Location = new Point(16, 529);
            pnlIndigoVisionServer.Margin = new Padding(4, 4, 4, 4);
            pnlIndigoVisionServer.Name = "pnlIndigoVisionServer";
            pnlIndigoVisionServer.Size = new Size(536, 110);
            pnlIndigoVisionServer.TabIndex = 7;
            pnlIndigoVisionServer.Visible = false;
            // 
            // cbIVSSourceIDField
            // 
            cbIVSSourceIDField.FormattingEnabled = true;
            cbIVSSourceIDField.Items.AddRange(new object[]
            {
                "CAMERA_ID",
                "CAMERA_P1",
                "CAMERA_P2"
            });
            cbIVSSourceIDField.Location = new Point(169, 68);
            cbIVSSourceIDField.Margin = new Padding(4, 4, 4, 4);
            cbIVSSourceIDField.Name = "cbIVSSourceIDField";
            cbIVSSourceIDField.Size = new Size(212, 24);
            cbIVSSourceIDField.TabIndex = 2;
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Location = new Point(5, 71);
            label24.Margin = new Padding(4, 0, 4, 0);
            label24.Name = "label24";
            label24.Size = new Size(132, 16);
            label24.TabIndex = 1;
            label24.Text = "Source ID Parameter";
            // 
            // tbIVSExtSysIPAddress
            // 
            tbIVSExtSysIPAddress.Location = new Point(169, 36);
            tbIVSExtSysIPAddress.Margin = new Padding(4, 4, 4, 4);
            tbIVSExtSysIPAddress.Name = "tbIVSExtSysIPAddress";
            tbIVSExtSysIPAddress.Size = new Size(343, 22);
            tbIVSExtSysIPAddress.TabIndex = 1;
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new Point(5, 39);
            label23.Margin = new Padding(4, 0, 4, 0);
            label23.Name = "label23";
            label23.Size = new Size(88, 16);
            label23.TabIndex = 1;
            label23.Text = "Ext System IP";
            label23.Click += label23_Click;
            // 
            // tbIVSAlarmServerAddress
            // 
            tbIVSAlarmServerAddress.Location = new Point(169, 4);
            tbIVSAlarmServerAddress.Margin = new Padding(4, 4, 4, 4);
            tbIVSAlarmServerAddress.Name = "tbIVSAlarmServerAddress";
            tbIVSAlarmServerAddress.Size = new Size(343, 22);
            tbIVSAlarmServerAddress.TabIndex = 0;
            // 
            // label25
            // 
            label25.AutoSize = true;
            label25.Location = new Point(4, 7);
            label25.Margin = new Padding(4, 0, 4, 0);
            label25.Name = "label25";
            label25.Size = new Size(100, 16);
            label25.TabIndex = 1;
            label25.Text = "Alarm Server IP";
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label26.Location = new Point(743, 498);
            label26.Margin = new Padding(4, 0, 4, 0);
            label26.Name = "label26";
            label26.Size = new Size(199, 31);
            label26.TabIndex = 8;
            label26.Text = "RedDotServer";
            label26.Visible = false;
            // 
            // pnlRedDot
            // 
            pnlRedDot.Controls.Add(tbRedDotAuthenticationToken);
            pnlRedDot.Controls.Add(label28);
            pnlRedDot.Controls.Add(tbRedDotURL);
            pnlRedDot.Controls.Add(label29);
            pnlRedDot.Location = new Point(568, 529);
            pnlRedDot.Margin = new Padding(4, 4, 4, 4);
            pnlRedDot.Name = "pnlRedDot";
            pnlRedDot.Size = new Size(536, 110);
            pnlRedDot.TabIndex = 9;
            pnlRedDot.Visible = false;
            // 
            // tbRedDotAuthenticationToken
            // 
            tbRedDotAuthenticationToken.Location = new Point(131, 36);
            tbRedDotAuthenticationToken.Margin = new Padding(4, 4, 4, 4);
            tbRedDotAuthenticationToken.Name = "tbRedDotAuthenticationToken";
            tbRedDotAuthenticationToken.Size = new Size(381, 22);
            tbRedDotAuthenticationToken.TabIndex = 2;
            // 
            // label28
            // 
            label28.AutoSize = true;
            label28.Location = new Point(4, 39);
            label28.Margin = new Padding(4, 0, 4, 0);
            label28.Name = "label28";
            label28.Size = new Size(75, 16);
            label28.TabIndex = 1;
            label28.Text = "Auth Token";
            // 
            // tbRedDotURL
            // 
            tbRedDotURL.Location = new Point(131, 4);
            tbRedDotURL.Margin = new Padding(4, 4, 4, 4);
            tbRedDotURL.Name = "tbRedDotURL";
            tbRedDotURL.Size = new Size(381, 22);
            tbRedDotURL.TabIndex = 0;
            // 
            // label29
            // 
            label29.AutoSize = true;
            label29.Location = new Point(4, 7);
            label29.Margin = new Padding(4, 0, 4, 0);
            label29.Name = "label29";
            label29.Size = new Size(34, 16);
            label29.TabIndex = 1;
            label29.Text = "URL";
            // 
            // tbITSApiKey
            // 
            tbITSApiKey.Location = new Point(131, 95);
            tbITSApiKey.Name = "tbITSApiKey";
            tbITSApiKey.Size = new Size(237, 22);
            tbITSApiKey.TabIndex = 3;
            // 
            // label27
            // 
            label27.AutoSize = true;
            label27.Location = new Point(7, 100);
            label27.Name = "label27";
            label27.Size = new Size(53, 16);
            label27.TabIndex = 4;
            label27.Text = "API key";
            // 
            // DataSyncUploadServerConfigForm
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(1129, 654);
            Controls.Add(label26);
            Controls.Add(pnlRedDot);
            Controls.Add(label22);
            Controls.Add(pnlIndigoVisionServer);
            Controls.Add(btnCancel);
            Controls.Add(label18);
            Controls.Add(label17);
            Controls.Add(btnOk);
            Controls.Add(label16);
            Controls.Add(label2);
            Controls.Add(pnlCLE);
            Controls.Add(pnlITS);
            Controls.Add(pnlDataServer);
            Controls.Add(pnlObvoBex);
            Controls.Add(pnlBase);
            Margin = new Padding(4, 4, 4, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DataSyncUploadServerConfigForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Data Sync Upload Configure";
            pnlBase.ResumeLayout(false);
            pnlBase.PerformLayout();
            pnlObvoBex.ResumeLayout(false);
            pnlObvoBex.PerformLayout();
            pnlDataServer.ResumeLayout(false);
            pnlDataServer.PerformLayout();
            pnlITS.ResumeLayout(false);
            pnlITS.PerformLayout();
            pnlCLE.ResumeLayout(false);
            pnlCLE.PerformLayout();
            pnlIndigoVisionServer.ResumeLayout(false);
            pnlIndigoVisionServer.PerformLayout();
            pnlRedDot.ResumeLayout(false);
            pnlRedDot.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
