namespace LPRCommon.Reporting.Forms
{
    partial class CameraStatusReportForm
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
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.btnQuery = new System.Windows.Forms.Button();
            this.btnCameraSelect = new System.Windows.Forms.Button();
            this.tbCameras = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.CameraStatusClassBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.ChartDataSetBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CameraStatusClassBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChartDataSetBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.LocalReport.ReportEmbeddedResource = "LPRCommon.Reporting.Reports.CameraStatusReport.rdlc";
            this.reportViewer1.Location = new System.Drawing.Point(4, 4);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ServerReport.BearerToken = null;
            this.reportViewer1.Size = new System.Drawing.Size(952, 400);
            this.reportViewer1.TabIndex = 0;
            // 
            // btnQuery
            // 
            this.btnQuery.Location = new System.Drawing.Point(457, 8);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(75, 23);
            this.btnQuery.TabIndex = 2;
            this.btnQuery.Text = "Query";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // btnCameraSelect
            // 
            this.btnCameraSelect.Location = new System.Drawing.Point(420, 10);
            this.btnCameraSelect.Name = "btnCameraSelect";
            this.btnCameraSelect.Size = new System.Drawing.Size(31, 20);
            this.btnCameraSelect.TabIndex = 1;
            this.btnCameraSelect.Text = "...";
            this.btnCameraSelect.UseVisualStyleBackColor = true;
            this.btnCameraSelect.Click += new System.EventHandler(this.btnCameraSelect_Click);
            // 
            // tbCameras
            // 
            this.tbCameras.Location = new System.Drawing.Point(61, 10);
            this.tbCameras.Name = "tbCameras";
            this.tbCameras.ReadOnly = true;
            this.tbCameras.Size = new System.Drawing.Size(353, 20);
            this.tbCameras.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 13);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 13);
            this.label5.TabIndex = 21;
            this.label5.Text = "Cameras";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbCameras);
            this.panel1.Controls.Add(this.btnCameraSelect);
            this.panel1.Controls.Add(this.btnQuery);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(960, 42);
            this.panel1.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.reportViewer1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 42);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(4);
            this.panel2.Size = new System.Drawing.Size(960, 408);
            this.panel2.TabIndex = 25;
            // 
            // CameraStatusClassBindingSource
            // 
            this.CameraStatusClassBindingSource.DataSource = typeof(LPRCommon.Database.CameraStatusClass);
            this.CameraStatusClassBindingSource.CurrentChanged += new System.EventHandler(this.CameraStatusClassBindingSource_CurrentChanged);
            // 
            // ChartDataSetBindingSource
            // 
            this.ChartDataSetBindingSource.DataSource = typeof(LPRCommon.Database.CameraReads);
            this.ChartDataSetBindingSource.CurrentChanged += new System.EventHandler(this.CameraStatusClassBindingSource_CurrentChanged);
            // 
            // CameraStatusReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(960, 450);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "CameraStatusReportForm";
            this.ShowIcon = false;
            this.Text = "Camera Status Report";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CameraStatusReportForm_FormClosing);
            this.Load += new System.EventHandler(this.CameraStatusReportForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CameraStatusClassBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChartDataSetBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.BindingSource CameraStatusClassBindingSource;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.Button btnQuery;
        private System.Windows.Forms.Button btnCameraSelect;
        private System.Windows.Forms.TextBox tbCameras;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.BindingSource ChartDataSetBindingSource;
    }
}
