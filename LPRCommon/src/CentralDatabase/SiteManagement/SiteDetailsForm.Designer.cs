namespace LPRCommon.CentralDatabase.SiteManagement
{
    partial class SiteDetailsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tbSiteName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbDatabaseType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbSiteToken = new System.Windows.Forms.TextBox();
            this.btnGenerateToken = new System.Windows.Forms.Button();
            this.btnDBConfigure = new System.Windows.Forms.Button();
            this.btnSecurity = new System.Windows.Forms.Button();
            this.btnVOIDatabases = new System.Windows.Forms.Button();
            this.btnEditCameras = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbContactPersonCell = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbContactPersonTelephone = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tbContactPersonName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbContactPersonEmail = new System.Windows.Forms.TextBox();
            this.tbNotes = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tbOwnerAdress = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbOwner = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.tbSeldelorAPI = new System.Windows.Forms.TextBox();
            this.btnDataServerConfiguration = new System.Windows.Forms.Button();
            this.cbDataStore = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.lblDatabaseID = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pnlDBSettings = new System.Windows.Forms.Panel();
            this.btnNotifications = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnlDBSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(383, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(65, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(312, 6);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(65, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tbSiteName
            // 
            this.tbSiteName.Location = new System.Drawing.Point(116, 6);
            this.tbSiteName.Name = "tbSiteName";
            this.tbSiteName.Size = new System.Drawing.Size(192, 20);
            this.tbSiteName.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 9);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Name";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Description";
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new System.Drawing.Point(116, 32);
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.Size = new System.Drawing.Size(343, 20);
            this.tbDescription.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 390);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Database Type";
            this.label2.Visible = false;
            // 
            // cbDatabaseType
            // 
            this.cbDatabaseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDatabaseType.FormattingEnabled = true;
            this.cbDatabaseType.Items.AddRange(new object[] {
            "DataStore",
            "MySQL"});
            this.cbDatabaseType.Location = new System.Drawing.Point(96, 386);
            this.cbDatabaseType.Name = "cbDatabaseType";
            this.cbDatabaseType.Size = new System.Drawing.Size(271, 21);
            this.cbDatabaseType.TabIndex = 10;
            this.cbDatabaseType.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 310);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Site Token";
            // 
            // tbSiteToken
            // 
            this.tbSiteToken.Location = new System.Drawing.Point(96, 307);
            this.tbSiteToken.Name = "tbSiteToken";
            this.tbSiteToken.Size = new System.Drawing.Size(275, 20);
            this.tbSiteToken.TabIndex = 6;
            // 
            // btnGenerateToken
            // 
            this.btnGenerateToken.Location = new System.Drawing.Point(377, 305);
            this.btnGenerateToken.Name = "btnGenerateToken";
            this.btnGenerateToken.Size = new System.Drawing.Size(75, 23);
            this.btnGenerateToken.TabIndex = 7;
            this.btnGenerateToken.Text = "Generate";
            this.btnGenerateToken.UseVisualStyleBackColor = true;
            this.btnGenerateToken.Click += new System.EventHandler(this.btnGenerateToken_Click);
            // 
            // btnDBConfigure
            // 
            this.btnDBConfigure.Location = new System.Drawing.Point(373, 385);
            this.btnDBConfigure.Name = "btnDBConfigure";
            this.btnDBConfigure.Size = new System.Drawing.Size(75, 23);
            this.btnDBConfigure.TabIndex = 11;
            this.btnDBConfigure.Text = "Configure";
            this.btnDBConfigure.UseVisualStyleBackColor = true;
            this.btnDBConfigure.Visible = false;
            this.btnDBConfigure.Click += new System.EventHandler(this.btnDBConfigure_Click);
            // 
            // btnSecurity
            // 
            this.btnSecurity.Location = new System.Drawing.Point(128, 6);
            this.btnSecurity.Name = "btnSecurity";
            this.btnSecurity.Size = new System.Drawing.Size(55, 23);
            this.btnSecurity.TabIndex = 2;
            this.btnSecurity.Text = "Security";
            this.btnSecurity.UseVisualStyleBackColor = true;
            this.btnSecurity.Click += new System.EventHandler(this.btnSecurity_Click);
            // 
            // btnVOIDatabases
            // 
            this.btnVOIDatabases.Location = new System.Drawing.Point(67, 6);
            this.btnVOIDatabases.Name = "btnVOIDatabases";
            this.btnVOIDatabases.Size = new System.Drawing.Size(55, 23);
            this.btnVOIDatabases.TabIndex = 1;
            this.btnVOIDatabases.Text = "VOI Lists";
            this.btnVOIDatabases.UseVisualStyleBackColor = true;
            this.btnVOIDatabases.Click += new System.EventHandler(this.btnVOIDatabases_Click);
            // 
            // btnEditCameras
            // 
            this.btnEditCameras.Location = new System.Drawing.Point(6, 6);
            this.btnEditCameras.Name = "btnEditCameras";
            this.btnEditCameras.Size = new System.Drawing.Size(55, 23);
            this.btnEditCameras.TabIndex = 0;
            this.btnEditCameras.Text = "Cameras";
            this.btnEditCameras.UseVisualStyleBackColor = true;
            this.btnEditCameras.Click += new System.EventHandler(this.btnEditCameras_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbContactPersonCell);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.tbContactPersonTelephone);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.tbContactPersonName);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.tbContactPersonEmail);
            this.groupBox1.Location = new System.Drawing.Point(6, 114);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(453, 86);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Contact Person";
            // 
            // tbContactPersonCell
            // 
            this.tbContactPersonCell.Location = new System.Drawing.Point(280, 49);
            this.tbContactPersonCell.Name = "tbContactPersonCell";
            this.tbContactPersonCell.Size = new System.Drawing.Size(162, 20);
            this.tbContactPersonCell.TabIndex = 3;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(220, 52);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(54, 13);
            this.label9.TabIndex = 25;
            this.label9.Text = "Cellphone";
            // 
            // tbContactPersonTelephone
            // 
            this.tbContactPersonTelephone.Location = new System.Drawing.Point(71, 49);
            this.tbContactPersonTelephone.Name = "tbContactPersonTelephone";
            this.tbContactPersonTelephone.Size = new System.Drawing.Size(137, 20);
            this.tbContactPersonTelephone.TabIndex = 2;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(7, 52);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(58, 13);
            this.label8.TabIndex = 25;
            this.label8.Text = "Telephone";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(220, 26);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(31, 13);
            this.label7.TabIndex = 25;
            this.label7.Text = "email";
            // 
            // tbContactPersonName
            // 
            this.tbContactPersonName.Location = new System.Drawing.Point(71, 23);
            this.tbContactPersonName.Name = "tbContactPersonName";
            this.tbContactPersonName.Size = new System.Drawing.Size(137, 20);
            this.tbContactPersonName.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 13);
            this.label5.TabIndex = 25;
            this.label5.Text = "Name";
            // 
            // tbContactPersonEmail
            // 
            this.tbContactPersonEmail.Location = new System.Drawing.Point(280, 23);
            this.tbContactPersonEmail.Name = "tbContactPersonEmail";
            this.tbContactPersonEmail.Size = new System.Drawing.Size(162, 20);
            this.tbContactPersonEmail.TabIndex = 1;
            // 
            // tbNotes
            // 
            this.tbNotes.Location = new System.Drawing.Point(44, 212);
            this.tbNotes.Multiline = true;
            this.tbNotes.Name = "tbNotes";
            this.tbNotes.Size = new System.Drawing.Size(327, 78);
            this.tbNotes.TabIndex = 5;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 215);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(35, 13);
            this.label10.TabIndex = 30;
            this.label10.Text = "Notes";
            // 
            // tbOwnerAdress
            // 
            this.tbOwnerAdress.Location = new System.Drawing.Point(116, 87);
            this.tbOwnerAdress.Name = "tbOwnerAdress";
            this.tbOwnerAdress.Size = new System.Drawing.Size(226, 20);
            this.tbOwnerAdress.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 13);
            this.label3.TabIndex = 31;
            this.label3.Text = "Owner Address";
            // 
            // tbOwner
            // 
            this.tbOwner.Location = new System.Drawing.Point(116, 61);
            this.tbOwner.Name = "tbOwner";
            this.tbOwner.Size = new System.Drawing.Size(226, 20);
            this.tbOwner.TabIndex = 2;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 61);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(38, 13);
            this.label11.TabIndex = 32;
            this.label11.Text = "Owner";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 336);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(81, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "Seldelor API";
            // 
            // tbSeldelorAPI
            // 
            this.tbSeldelorAPI.Location = new System.Drawing.Point(96, 333);
            this.tbSeldelorAPI.Name = "tbSeldelorAPI";
            this.tbSeldelorAPI.Size = new System.Drawing.Size(275, 20);
            this.tbSeldelorAPI.TabIndex = 8;
            // 
            // btnDataServerConfiguration
            // 
            this.btnDataServerConfiguration.Location = new System.Drawing.Point(189, 6);
            this.btnDataServerConfiguration.Name = "btnDataServerConfiguration";
            this.btnDataServerConfiguration.Size = new System.Drawing.Size(55, 23);
            this.btnDataServerConfiguration.TabIndex = 3;
            this.btnDataServerConfiguration.Text = "Config";
            this.btnDataServerConfiguration.UseVisualStyleBackColor = true;
            this.btnDataServerConfiguration.Click += new System.EventHandler(this.btnDataServerConfiguration_Click);
            // 
            // cbDataStore
            // 
            this.cbDataStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDataStore.FormattingEnabled = true;
            this.cbDataStore.Location = new System.Drawing.Point(96, 359);
            this.cbDataStore.Name = "cbDataStore";
            this.cbDataStore.Size = new System.Drawing.Size(184, 21);
            this.cbDataStore.TabIndex = 9;
            this.cbDataStore.Visible = false;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 362);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(58, 13);
            this.label13.TabIndex = 12;
            this.label13.Text = "Data Store";
            this.label13.Visible = false;
            // 
            // lblDatabaseID
            // 
            this.lblDatabaseID.AutoSize = true;
            this.lblDatabaseID.Location = new System.Drawing.Point(297, 362);
            this.lblDatabaseID.Name = "lblDatabaseID";
            this.lblDatabaseID.Size = new System.Drawing.Size(70, 13);
            this.lblDatabaseID.TabIndex = 35;
            this.lblDatabaseID.Text = "Database ID:";
            this.lblDatabaseID.Visible = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnDataServerConfiguration);
            this.panel2.Controls.Add(this.btnSecurity);
            this.panel2.Controls.Add(this.btnVOIDatabases);
            this.panel2.Controls.Add(this.btnEditCameras);
            this.panel2.Controls.Add(this.btnCancel);
            this.panel2.Controls.Add(this.btnOK);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 382);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(472, 36);
            this.panel2.TabIndex = 1;
            // 
            // pnlDBSettings
            // 
            this.pnlDBSettings.Controls.Add(this.tbSiteName);
            this.pnlDBSettings.Controls.Add(this.cbDataStore);
            this.pnlDBSettings.Controls.Add(this.lblDatabaseID);
            this.pnlDBSettings.Controls.Add(this.cbDatabaseType);
            this.pnlDBSettings.Controls.Add(this.label6);
            this.pnlDBSettings.Controls.Add(this.btnDBConfigure);
            this.pnlDBSettings.Controls.Add(this.label1);
            this.pnlDBSettings.Controls.Add(this.label13);
            this.pnlDBSettings.Controls.Add(this.tbDescription);
            this.pnlDBSettings.Controls.Add(this.label2);
            this.pnlDBSettings.Controls.Add(this.tbOwnerAdress);
            this.pnlDBSettings.Controls.Add(this.groupBox1);
            this.pnlDBSettings.Controls.Add(this.label3);
            this.pnlDBSettings.Controls.Add(this.tbSiteToken);
            this.pnlDBSettings.Controls.Add(this.tbOwner);
            this.pnlDBSettings.Controls.Add(this.label11);
            this.pnlDBSettings.Controls.Add(this.tbNotes);
            this.pnlDBSettings.Controls.Add(this.label10);
            this.pnlDBSettings.Controls.Add(this.label4);
            this.pnlDBSettings.Controls.Add(this.btnNotifications);
            this.pnlDBSettings.Controls.Add(this.btnGenerateToken);
            this.pnlDBSettings.Controls.Add(this.tbSeldelorAPI);
            this.pnlDBSettings.Controls.Add(this.label12);
            this.pnlDBSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDBSettings.Location = new System.Drawing.Point(0, 0);
            this.pnlDBSettings.Name = "pnlDBSettings";
            this.pnlDBSettings.Size = new System.Drawing.Size(472, 382);
            this.pnlDBSettings.TabIndex = 0;
            // 
            // btnNotifications
            // 
            this.btnNotifications.Location = new System.Drawing.Point(377, 212);
            this.btnNotifications.Name = "btnNotifications";
            this.btnNotifications.Size = new System.Drawing.Size(75, 23);
            this.btnNotifications.TabIndex = 7;
            this.btnNotifications.Text = "Notifications";
            this.btnNotifications.UseVisualStyleBackColor = true;
            this.btnNotifications.Click += new System.EventHandler(this.btnNotifications_Click);
            // 
            // SiteDetailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 418);
            this.ControlBox = false;
            this.Controls.Add(this.pnlDBSettings);
            this.Controls.Add(this.panel2);
            this.MinimumSize = new System.Drawing.Size(488, 434);
            this.Name = "SiteDetailsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Site Details";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.pnlDBSettings.ResumeLayout(false);
            this.pnlDBSettings.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox tbSiteName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbDatabaseType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbSiteToken;
        private System.Windows.Forms.Button btnGenerateToken;
        private System.Windows.Forms.Button btnDBConfigure;
        private System.Windows.Forms.Button btnSecurity;
        private System.Windows.Forms.Button btnVOIDatabases;
        private System.Windows.Forms.Button btnEditCameras;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tbContactPersonCell;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tbContactPersonTelephone;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbContactPersonName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbContactPersonEmail;
        private System.Windows.Forms.TextBox tbNotes;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tbOwnerAdress;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbOwner;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox tbSeldelorAPI;
        private System.Windows.Forms.Button btnDataServerConfiguration;
        private System.Windows.Forms.ComboBox cbDataStore;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label lblDatabaseID;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel pnlDBSettings;
        private System.Windows.Forms.Button btnNotifications;
    }
}
