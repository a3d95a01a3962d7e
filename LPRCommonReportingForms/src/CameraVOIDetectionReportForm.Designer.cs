namespace LPRCommon.Reporting.Forms
{
    partial class CameraVOIDetectionReportForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.CameraRecordBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.cbTimePeriods = new System.Windows.Forms.ComboBox();
            this.EndDateTime = new System.Windows.Forms.DateTimePicker();
            this.StartDateTime = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbCameras = new System.Windows.Forms.TextBox();
            this.btnCameraSelect = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.btnQuery = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.ChartDataSetBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.CameraRecordBindingSource)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ChartDataSetBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // CameraRecordBindingSource
            // 
            this.CameraRecordBindingSource.DataSource = typeof(LPRCommon.DataServer.RemoteCommunication.CameraVOIDetections_ReportDataClass.CameraRecord);
            // 
            // cbTimePeriods
            // 
            this.cbTimePeriods.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTimePeriods.FormattingEnabled = true;
            this.cbTimePeriods.Items.AddRange(new object[] {
            "Past 6 hours",
            "Past 24 hours",
            "Yesterday",
            "Last 7 days",
            "Last 30 days",
            "Last Week",
            "Last Month",
            "Custom"});
            this.cbTimePeriods.Location = new System.Drawing.Point(98, 38);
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
            this.EndDateTime.Location = new System.Drawing.Point(459, 38);
            this.EndDateTime.Name = "EndDateTime";
            this.EndDateTime.Size = new System.Drawing.Size(133, 20);
            this.EndDateTime.TabIndex = 12;
            // 
            // StartDateTime
            // 
            this.StartDateTime.CustomFormat = "dd/MM/yyyy HH:mm";
            this.StartDateTime.Enabled = false;
            this.StartDateTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.StartDateTime.Location = new System.Drawing.Point(275, 39);
            this.StartDateTime.Name = "StartDateTime";
            this.StartDateTime.Size = new System.Drawing.Size(133, 20);
            this.StartDateTime.TabIndex = 11;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(427, 42);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(26, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "End";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(240, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Start";
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Time Period";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbCameras);
            this.panel1.Controls.Add(this.btnCameraSelect);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.btnQuery);
            this.panel1.Controls.Add(this.cbTimePeriods);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.EndDateTime);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.StartDateTime);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(898, 74);
            this.panel1.TabIndex = 13;
            // 
            // tbCameras
            // 
            this.tbCameras.Location = new System.Drawing.Point(59, 12);
            this.tbCameras.Name = "tbCameras";
            this.tbCameras.ReadOnly = true;
            this.tbCameras.Size = new System.Drawing.Size(505, 20);
            this.tbCameras.TabIndex = 25;
            // 
            // btnCameraSelect
            // 
            this.btnCameraSelect.Location = new System.Drawing.Point(581, 11);
            this.btnCameraSelect.Name = "btnCameraSelect";
            this.btnCameraSelect.Size = new System.Drawing.Size(31, 20);
            this.btnCameraSelect.TabIndex = 26;
            this.btnCameraSelect.Text = "...";
            this.btnCameraSelect.UseVisualStyleBackColor = true;
            this.btnCameraSelect.Click += new System.EventHandler(this.btnCameraSelect_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 13);
            this.label5.TabIndex = 24;
            this.label5.Text = "Cameras";
            // 
            // btnQuery
            // 
            this.btnQuery.Location = new System.Drawing.Point(644, 10);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(117, 22);
            this.btnQuery.TabIndex = 16;
            this.btnQuery.Text = "Generate Report";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.reportViewer1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 74);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(898, 332);
            this.panel2.TabIndex = 14;
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            reportDataSource1.Name = "CameraVOIDataset";
            reportDataSource1.Value = this.CameraRecordBindingSource;
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource1);
            this.reportViewer1.LocalReport.ReportEmbeddedResource = "LPRCommon.Reporting.Reports.CameraVOIDetectionReport.rdlc";
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ServerReport.BearerToken = null;
            this.reportViewer1.Size = new System.Drawing.Size(898, 332);
            this.reportViewer1.TabIndex = 0;
            // 
            // ChartDataSetBindingSource
            // 
            this.ChartDataSetBindingSource.DataSource = typeof(LPRCommon.DataServer.RemoteCommunication.CameraVOIDetections_ReportDataClass.DailyCameraRecord);
            // 
            // CameraVOIDetectionReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(898, 406);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "CameraVOIDetectionReportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "VOI Detection Report";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VOIDetectionReportForm_FormClosed);
            this.Load += new System.EventHandler(this.VOIDetectionReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.CameraRecordBindingSource)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ChartDataSetBindingSource)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ComboBox cbTimePeriods;
        private System.Windows.Forms.DateTimePicker EndDateTime;
        private System.Windows.Forms.DateTimePicker StartDateTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnQuery;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox tbCameras;
        private System.Windows.Forms.Button btnCameraSelect;
        private System.Windows.Forms.Label label5;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.BindingSource ChartDataSetBindingSource;
        private System.Windows.Forms.BindingSource CameraRecordBindingSource;
    }
}
