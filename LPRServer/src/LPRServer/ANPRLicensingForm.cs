/*
 * Dialog that shows the current ANPR engine licence and lets the user activate a typed key, or
 * request and activate a trial key online. Every action goes through the DTKANPRLib.LicManager
 * passed to the constructor. The constructor lists one row for the licence type and expiry date,
 * and locks the entry controls when the program's engine already reports a licence. Activation
 * errors come back in a string filled by reference, where an empty string means success, and are
 * shown in message boxes. Ctrl+C on the list copies the selected row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using LPRCommon.Utility.ErrorHandler;

namespace LPRServer
{
    public class ANPRLicensingForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplied by the constructor; all licence reads and activations on this form go through
        /// it.
        /// </summary>
        protected DTKANPRLib.LicManager licenseManager;

        System.ComponentModel.IContainer components = null;
        private ListView listKeys;
        private ColumnHeader columnKey;
        private ColumnHeader columnExpiryDate;
        private Button btnTrialKey;
        private TextBox tbNewLicenceKey;
        private Button btnActivate;
        private Label label1;
        private GroupBox gbEnterLicenceKey;
        private Button btnClose;
        private Panel panel1;
        private Panel panel2;

        /// <summary>
        /// Native entry points of DTKANPR.dll, declared with Unicode string marshalling.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DTKANPR.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int CreateANPREngine(ref DTKANPRLib.ANPREngine engine);

        [System.Runtime.InteropServices.DllImport("DTKANPR.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int DestroyANPREngine(DTKANPRLib.ANPREngine engine);

        #region Construction/Destruction
        /// <summary>
        /// Fills the list with a single row holding a display name for the licence type and the
        /// runtime expiry date. Any exception is logged as critical, and the form still opens with
        /// whatever had been added.
        /// </summary>
        public ANPRLicensingForm(DTKANPRLib.LicManager lm)
        {
            this.licenseManager = lm;
            InitializeComponent();

            try
            {
                DateTime expDate = licenseManager.GetRuntimeLicenseExpDate();

                ListViewItem lv = new ListViewItem();
                switch (licenseManager.LicenseType)
                {
                    case DTKANPRLib.LicenseTypeEnum.LT_Developer:
                        lv.Text = "Developer SDK Key";
                        break;
                    case DTKANPRLib.LicenseTypeEnum.LT_DeveloperSIM:
                        lv.Text = "<LT_DeveloperSIM>";
                        break;
                    case DTKANPRLib.LicenseTypeEnum.LT_Runtime:
                        lv.Text = "Runtime Key";
                        break;
                    case DTKANPRLib.LicenseTypeEnum.LT_Runtime2:
                        lv.Text = "Runtime Key 2";
                        break;
                    case DTKANPRLib.LicenseTypeEnum.LT_RuntimeSIM:
                        lv.Text = "<LT_RuntimeSIM>";
                        break;
                    case DTKANPRLib.LicenseTypeEnum.LT_Undefined:
                        lv.Text = "<LT_Undefined>";
                        break;
                    case DTKANPRLib.LicenseTypeEnum.LT_URuntime:
                        lv.Text = "<LT_URuntime>";
                        break;
                    case DTKANPRLib.LicenseTypeEnum.LT_URuntimeSIM:
                        lv.Text = "<LT_URuntimeSIM>";
                        break;
                    default:
                        lv.Text = "<unknown>";
                        break;
                }

                lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, expDate.ToString()));

                this.listKeys.Items.Add(lv);

                // The locked state is read from Program.DTKLPREngine.LicenseManager, not from the
                // manager passed in; when that reports a licence, key entry and the trial button
                // are disabled.
                if (Program.DTKLPREngine.LicenseManager.IsLicensed)
                {
                    this.gbEnterLicenceKey.Enabled = false;
                    this.btnTrialKey.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception in licensing module.", ex);
            }
        }
        #endregion

        /// <summary>
        /// Requests a trial key, activates it online at once and reports the result; a non-empty
        /// error string means activation failed.
        /// </summary>
        private void btnTrialKey_Click(object sender, EventArgs e)
        {
            try
            {
                string error = "";
                string licenseKey = this.licenseManager.RequestTrialLicenseKey();

                licenseManager.ActivateLicenseOnline(licenseKey, ref error);

                if (error.Length > 0)
                {
                    MessageBox.Show(error, "License Activation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    DateTime expDate = Program.DTKLPREngine.LicenseManager.GetRuntimeLicenseExpDate();
                    // An expiry date in the past counts as expired unless its year is 1899; an
                    // expired trial is reported and logged as a warning but still counts as
                    // activated.
                    if (expDate < DateTime.Now && expDate.Year != 1899)
                    {
                        MessageBox.Show("The license was activated successfully, however the licence has expired.", "License Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Trial licence has expired: " + error.ToString(), null);

                    }
                    else
                    {
                        MessageBox.Show("The license was activated successfully.\nPlease restart the application in order for the changes to take effect.", "License Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }

                // The list is replaced by the requested key marked "Pending..." whether activation
                // succeeded or returned an error. Only an exception skips this, and exceptions are
                // logged without a message box.
                this.listKeys.Items.Clear();
                ListViewItem lv = new ListViewItem();
                lv.Text = licenseKey;
                lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, "Pending..."));
                this.listKeys.Items.Add(lv);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Requested Trial Licence:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Activates the typed key online. The text box is cleared only on success, so after a
        /// rejection the key stays there for editing. Exceptions are shown to the user rather than
        /// logged.
        /// </summary>
        private void btnActivate_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.licenseManager == null)
                {
                    MessageBox.Show("The license manager is not initialized.", "License Activation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string error = "";
                this.licenseManager.ActivateLicenseOnline(this.tbNewLicenceKey.Text, ref error);
                if (error.Length > 0)
                {
                    MessageBox.Show(error, "License Activation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("The license was activated successfully.\nPlease restart the application in order for the changes to take effect.", "License Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.tbNewLicenceKey.Text = "";
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "License Activation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads a value with GetXValue(8), splits it on '|' into entries and each entry on ':',
        /// and keeps the leading integer of every entry that has exactly three parts. Example:
        /// "12:a:b|7:c" yields [12]. Any exception, including a non-numeric first part, ends
        /// parsing silently and returns the integers collected so far.
        /// </summary>
        private List<int> GetModulesLicenseID()
        {
            List<int> result = new List<int>();

            try
            {
                string license = "";
                licenseManager.GetXValue(8, ref license);

                string[] features = license.Split(new char[] { '|' });
                foreach (string feature in features)
                {
                    string[] values = feature.Split(new char[] { ':' });
                    if (values.Length != 3)
                        continue;

                    int featureToken = int.Parse(values[0]);
                    result.Add(featureToken);
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Trims the input and then accepts: a local part of letters, digits, '_', '-' and '.';
        /// then '@'; then either dotted domain labels or a bracketed dotted numeric prefix; ending
        /// in 2 to 4 letters or 1 to 3 digits, with an optional closing bracket. A null input
        /// throws at Trim.
        /// </summary>
        public static bool isEmail(string inputEmail)
        {
            inputEmail = inputEmail.Trim();
            Regex re = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                  @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                  @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            return re.IsMatch(inputEmail);
        }

        /// <summary>
        /// Ctrl+C copies each selected row as its key text, then "  Expiry Date: " with the second
        /// column, then a newline; with MultiSelect off that is at most one row. Every row this
        /// form adds has a second column. Nothing is copied when no row is selected, which keeps an
        /// empty string away from Clipboard.SetText.
        /// </summary>
        private void listKeys_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Control == true && e.KeyCode == Keys.C)
            {
                string cliptext = "";
                foreach (ListViewItem s in this.listKeys.SelectedItems)
                {
                    cliptext += s.Text;
                    cliptext += "  Expiry Date: " + s.SubItems[1].Text;
                    cliptext += "\n";
                }
                if (cliptext.Length > 0)
                    Clipboard.SetText(cliptext);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listKeys = new System.Windows.Forms.ListView();
            this.columnKey = new System.Windows.Forms.ColumnHeader();
            this.columnExpiryDate = new System.Windows.Forms.ColumnHeader();
            this.btnTrialKey = new System.Windows.Forms.Button();
            this.tbNewLicenceKey = new System.Windows.Forms.TextBox();
            this.btnActivate = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.gbEnterLicenceKey = new System.Windows.Forms.GroupBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.gbEnterLicenceKey.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // listKeys
            // 
            this.listKeys.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnKey,
            this.columnExpiryDate});
            this.listKeys.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listKeys.FullRowSelect = true;
            this.listKeys.GridLines = true;
            this.listKeys.Location = new System.Drawing.Point(10, 10);
            this.listKeys.MultiSelect = false;
            this.listKeys.Name = "listKeys";
            this.listKeys.Size = new System.Drawing.Size(409, 113);
            this.listKeys.TabIndex = 0;
            this.listKeys.UseCompatibleStateImageBehavior = false;
            this.listKeys.View = System.Windows.Forms.View.Details;
            this.listKeys.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listKeys_KeyUp);
            // 
            // columnKey
            // 
            this.columnKey.Text = "Key";
            this.columnKey.Width = 242;
            // 
            // columnExpiryDate
            // 
            this.columnExpiryDate.Text = "Expiry Date";
            this.columnExpiryDate.Width = 152;
            // 
            // btnTrialKey
            // 
            this.btnTrialKey.Location = new System.Drawing.Point(20, 69);
            this.btnTrialKey.Name = "btnTrialKey";
            this.btnTrialKey.Size = new System.Drawing.Size(114, 23);
            this.btnTrialKey.TabIndex = 1;
            this.btnTrialKey.Text = "Request Trial Key";
            this.btnTrialKey.UseVisualStyleBackColor = true;
            this.btnTrialKey.Click += new System.EventHandler(this.btnTrialKey_Click);
            // 
            // tbNewLicenceKey
            // 
            this.tbNewLicenceKey.Location = new System.Drawing.Point(95, 19);
            this.tbNewLicenceKey.Name = "tbNewLicenceKey";
            this.tbNewLicenceKey.Size = new System.Drawing.Size(200, 20);
            this.tbNewLicenceKey.TabIndex = 2;
            // 
            // btnActivate
            // 
            this.btnActivate.Location = new System.Drawing.Point(315, 17);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(75, 23);
            this.btnActivate.TabIndex = 3;
            this.btnActivate.Text = "Activate Online";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Licence Key";
            // 
            // gbEnterLicenceKey
            // 
            this.gbEnterLicenceKey.Controls.Add(this.tbNewLicenceKey);
            this.gbEnterLicenceKey.Controls.Add(this.btnActivate);
            this.gbEnterLicenceKey.Controls.Add(this.label1);
            this.gbEnterLicenceKey.Location = new System.Drawing.Point(21, 8);
            this.gbEnterLicenceKey.Name = "gbEnterLicenceKey";
            this.gbEnterLicenceKey.Size = new System.Drawing.Size(396, 55);
            this.gbEnterLicenceKey.TabIndex = 5;
            this.gbEnterLicenceKey.TabStop = false;
            this.gbEnterLicenceKey.Text = "Enter Licence";
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(342, 69);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnTrialKey);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.gbEnterLicenceKey);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 133);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(429, 110);
            this.panel1.TabIndex = 7;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.listKeys);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(10);
            this.panel2.Size = new System.Drawing.Size(429, 133);
            this.panel2.TabIndex = 8;
            // 
            // ANPRLicensingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(429, 243);
            this.ControlBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "ANPRLicensingForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Licensing Details";
            this.gbEnterLicenceKey.ResumeLayout(false);
            this.gbEnterLicenceKey.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
