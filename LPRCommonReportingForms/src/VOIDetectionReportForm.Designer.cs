namespace LPRCommon.Reporting.Forms
{
    partial class VOIDetectionReportForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.VOIDetectionBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.cbTimePeriods = new System.Windows.Forms.ComboBox();
            this.EndDateTime = new System.Windows.Forms.DateTimePicker();
            this.StartDateTime = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnQuery = new System.Windows.Forms.Button();
            this.tbLevels = new System.Windows.Forms.TextBox();
            this.btSelectLevels = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.VOIDetectionBindingSource)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // VOIDetectionBindingSource
            // 
            this.VOIDetectionBindingSource.DataSource = typeof(LPRCommon.Database.VOIDetection);
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.LocalReport.ReportEmbeddedResource = "LPRCommon.Reporting.Reports.VOIDetectionReport.rdlc";
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ServerReport.BearerToken = null;
            this.reportViewer1.Size = new System.Drawing.Size(898, 288);
            this.reportViewer1.TabIndex = 0;
            // 
            // cbTimePeriods
            // 
            this.cbTimePeriods.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTimePeriods.FormattingEnabled = true;
            this.cbTimePeriods.Items.AddRange(new object[] {
            "Past 6 hours",
            "Past 24 hours",
            "Yesterday",
            "Last Week",
            "Last Month",
            "Custom"});
            this.cbTimePeriods.Location = new System.Drawing.Point(90, 21);
            this.cbTimePeriods.Name = "cbTimePeriods";
            this.cbTimePeriods.Size = new System.Drawing.Size(133, 21);
            this.cbTimePeriods.TabIndex = 10;
            this.cbTimePeriods.SelectedIndexChanged += new System.EventHandler(this.cbTimePeriods_SelectedIndexChanged);
            // 
            // EndDateTime
            // 
            this.EndDateTime.CustomFormat = "dd/MM/yyyy HH:mm";
            this.EndDateTime.Enabled = false;
            this.EndDateTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.EndDateTime.Location = new System.Drawing.Point(90, 76);
            this.EndDateTime.Name = "EndDateTime";
            this.EndDateTime.Size = new System.Drawing.Size(133, 20);
            this.EndDateTime.TabIndex = 12;
            // 
            // StartDateTime
            // 
            this.StartDateTime.CustomFormat = "dd/MM/yyyy HH:mm";
            this.StartDateTime.Enabled = false;
            this.StartDateTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.StartDateTime.Location = new System.Drawing.Point(90, 48);
            this.StartDateTime.Name = "StartDateTime";
            this.StartDateTime.Size = new System.Drawing.Size(133, 20);
            this.StartDateTime.TabIndex = 11;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 78);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(26, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "End";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 51);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Start";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Time Period";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnQuery);
            this.panel1.Controls.Add(this.tbLevels);
            this.panel1.Controls.Add(this.btSelectLevels);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.cbTimePeriods);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.EndDateTime);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.StartDateTime);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(898, 118);
            this.panel1.TabIndex = 13;
            // 
            // btnQuery
            // 
            this.btnQuery.Location = new System.Drawing.Point(460, 49);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(117, 22);
            this.btnQuery.TabIndex = 16;
            this.btnQuery.Text = "Generate Report";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // tbLevels
            // 
            this.tbLevels.Enabled = false;
            this.tbLevels.Location = new System.Drawing.Point(290, 21);
            this.tbLevels.Multiline = true;
            this.tbLevels.Name = "tbLevels";
            this.tbLevels.ReadOnly = true;
            this.tbLevels.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLevels.Size = new System.Drawing.Size(240, 20);
            this.tbLevels.TabIndex = 15;
            // 
            // btSelectLevels
            // 
            this.btSelectLevels.Location = new System.Drawing.Point(536, 19);
            this.btSelectLevels.Name = "btSelectLevels";
            this.btSelectLevels.Size = new System.Drawing.Size(41, 22);
            this.btSelectLevels.TabIndex = 14;
            this.btSelectLevels.Text = "...";
            this.btSelectLevels.UseVisualStyleBackColor = true;
            this.btSelectLevels.Click += new System.EventHandler(this.btSelectLevels_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(246, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(38, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "Levels";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.reportViewer1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 118);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(898, 288);
            this.panel2.TabIndex = 14;
            // 
            // VOIDetectionReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(898, 406);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "VOIDetectionReportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "VOI Detection Report";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VOIDetectionReportForm_FormClosed);
            this.Load += new System.EventHandler(this.VOIDetectionReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.VOIDetectionBindingSource)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

         }

         #endregion

        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.ComboBox cbTimePeriods;
        private System.Windows.Forms.DateTimePicker EndDateTime;
        private System.Windows.Forms.DateTimePicker StartDateTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnQuery;
        private System.Windows.Forms.TextBox tbLevels;
        private System.Windows.Forms.Button btSelectLevels;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.BindingSource VOIDetectionBindingSource;
    }
}
