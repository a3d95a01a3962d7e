/*
 * Shows the plate reads per camera and time slot for a chosen period and set of cameras. It works
 * like the other report forms: the Query button sends a CameraReadsReport request over the shared
 * data server connection and disables itself; the reply carrying the request's GUID is bound to
 * the embedded CameraReadsReport.rdlc ("CameraReadsDataSet") and the button is enabled again. A
 * refusal of a report request shows the server's message. Closing the form removes its handlers.
 */
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.Database;
using LPRCommon.UI;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LPRCommon.Reporting.Forms
{
    public class CameraReadsReportForm : Form
    {
        /// <summary>
        /// Shared with other forms and outliving this one. Its events may arrive on another thread,
        /// hence the InvokeRequired checks.
        /// </summary>
        protected DataServerRemoteControlClientClass DataServerControlConnection;
        /// <summary>
        /// Latest request sent; replies with another GUID are ignored.
        /// </summary>
        protected ReportDataRequestClass ReportRequest;
        /// <summary>
        /// Null until the server's camera list arrives.
        /// </summary>
        protected List<CameraListClass.Camera> Cameras;

        private ReportViewer reportViewer1;
        private BindingSource CameraReadsBindingSource;
        private DateTimePicker StartDateTime;
        private DateTimePicker EndDateTime;
        private TextBox tbCameras;
        private Button btnCameraSelect;
        private Button btnQuery;

        public CameraReadsReportForm(DataServerRemoteControlClientClass ds)
        {
            Cameras = null;
            DataServerControlConnection = ds;
            InitializeComponent();

            // The handlers are attached before the camera list is requested, so the reply cannot
            // arrive unhandled.
            DataServerControlConnection.ReportDataReceived += DataServerControlConnection_ReportDataReceived;
            DataServerControlConnection.PermissionDenied += DataServerControlConnection_PermissionDenied;
            DataServerControlConnection.CameraList += DataServerControlConnection_CameraList;
            DataServerControlConnection.SendCameraListRequest();

            // The past week, from midnight seven days back to the end of today.
            DateTime weekAgo = DateTime.Now.AddDays(-7);
            StartDateTime.Value = new DateTime(weekAgo.Year, weekAgo.Month, weekAgo.Day, 0, 0, 0);
            // The pickers show minutes only, so the end reads 23:59 while its value keeps 59
            // seconds.
            EndDateTime.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
            tbCameras.Text = "[All Cameras]";
            // Hidden until a reply has been bound to it.
            reportViewer1.Visible = false;
        }

        private void InitializeComponent()
        {
            reportViewer1 = new ReportViewer();
            CameraReadsBindingSource = new BindingSource();
            StartDateTime = new DateTimePicker();
            EndDateTime = new DateTimePicker();
            tbCameras = new TextBox();
            btnCameraSelect = new Button();
            btnQuery = new Button();
            Panel top = new Panel();

            StartDateTime.Format = DateTimePickerFormat.Custom;
            StartDateTime.CustomFormat = "yyyy/MM/dd HH:mm";
            StartDateTime.SetBounds(8, 10, 130, 20);
            EndDateTime.Format = DateTimePickerFormat.Custom;
            EndDateTime.CustomFormat = "yyyy/MM/dd HH:mm";
            EndDateTime.SetBounds(144, 10, 130, 20);
            tbCameras.ReadOnly = true;
            tbCameras.SetBounds(280, 10, 300, 20);
            btnCameraSelect.Text = "...";
            btnCameraSelect.SetBounds(586, 10, 31, 20);
            btnCameraSelect.Click += btnCameraSelect_Click;
            btnQuery.Text = "Query";
            btnQuery.SetBounds(623, 8, 75, 23);
            btnQuery.Click += btnQuery_Click;
            top.Dock = DockStyle.Top;
            top.Height = 42;
            top.Controls.AddRange(new Control[] { StartDateTime, EndDateTime, tbCameras, btnCameraSelect, btnQuery });

            CameraReadsBindingSource.DataSource = typeof(CameraReads);
            reportViewer1.Dock = DockStyle.Fill;
            reportViewer1.LocalReport.ReportEmbeddedResource = "LPRCommon.Reporting.Reports.CameraReadsReport.rdlc";

            ClientSize = new System.Drawing.Size(960, 450);
            Controls.Add(reportViewer1);
            Controls.Add(top);
            ShowIcon = false;
            Text = "Camera Reads Report";
            FormClosed += CameraReadsReportForm_FormClosed;
        }

        private void DataServerControlConnection_CameraList(CameraListClass cameralist)
        {
            // Not marshalled to the form's thread: it only stores the list that
            // btnCameraSelect_Click polls.
            Cameras = cameralist.Cameras;
        }

        private void DataServerControlConnection_PermissionDenied(PermissionDeniedResponseClass report_data)
        {
            if (InvokeRequired)
            {
                // BeginInvoke re-runs the handler on the form's thread without blocking the
                // connection's thread.
                BeginInvoke(new Action(() => DataServerControlConnection_PermissionDenied(report_data)));
                return;
            }
            // Refusals of other commands are ignored. A report refusal carries no GUID check and
            // always re-enables Query.
            if (report_data.Command == DataServerControlMessage.CommandEnum.reportrequest)
            {
                MessageBox.Show(report_data.Message, "Error Opening Report");
                btnQuery.Enabled = true;
            }
        }

        private void DataServerControlConnection_ReportDataReceived(ReportDataResponseClass report_data)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => DataServerControlConnection_ReportDataReceived(report_data)));
                return;
            }
            if (ReportRequest == null || ReportRequest.GUID != report_data.GUID)
            {
                // Returns before re-enabling, so Query stays disabled until the current request is
                // answered or refused.
                return;
            }
            // When the reply cannot be read as this data, the viewer stays hidden but Query is
            // enabled again.
            CameraReadsReport_ReportDataClass data = report_data.GetReportData<CameraReadsReport_ReportDataClass>();
            if (data != null)
            {
                string period = StartDateTime.Value.ToString("yyyy/MM/dd HH:mm") + " - " + EndDateTime.Value.ToString("yyyy/MM/dd HH:mm");
                // Cleared before adding, so repeated queries do not pile up sources. The name must
                // match the data set in the rdlc.
                reportViewer1.LocalReport.DataSources.Clear();
                ReportDataSource rds = new ReportDataSource();
                rds.Name = "CameraReadsDataSet";
                rds.Value = CameraReadsBindingSource;
                reportViewer1.LocalReport.DataSources.Add(rds);
                CameraReadsBindingSource.DataSource = data.Records;
                // The title and period are set on every reply; the period uses the pickers'
                // current values in their display format.
                reportViewer1.LocalReport.SetParameters(new ReportParameter("ReportTitle", "Camera Reads"));
                reportViewer1.LocalReport.SetParameters(new ReportParameter("Period", period));
                reportViewer1.RefreshReport();
                reportViewer1.Visible = true;
            }
            btnQuery.Enabled = true;
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            reportViewer1.Visible = false;
            // Replacing the request makes any late reply to an earlier one fail the GUID check.
            ReportRequest = new ReportDataRequestClass();
            ReportRequest.ReportType = ReportDataRequestClass.ReportTypeEnum.CameraReadsReport;
            ReportRequest.StartTime = StartDateTime.Value;
            ReportRequest.EndTime = EndDateTime.Value;
            // No Cameras list means every camera.
            if (tbCameras.Text.ToLower() != "[all cameras]")
            {
                // Split on commas without trimming, so "Gate,Exit" gives two names, and a space
                // after a comma stays part of a name.
                ReportRequest.Cameras = new List<string>(tbCameras.Text.Split(','));
            }
            DataServerControlConnection.RequestReport(ReportRequest);
            // Only one request is outstanding from this button at a time.
            btnQuery.Enabled = false;
        }

        private void btnCameraSelect_Click(object sender, EventArgs e)
        {
            MultipleSelectForm frm = new MultipleSelectForm();
            frm.Description = "Select the cameras to be used for the search.";
            frm.Title = "Camera Select";
            frm.AllSelectedResult = "[All Cameras]";
            frm.NoneSelecteResult = "[None]";
            frm.MinSelectionCount = 1;

            if (Cameras == null)
            {
                DataServerControlConnection.SendCameraListRequest();
                // Waits at most 10 × 500 ms = 5 s. The form's thread sleeps meanwhile, so only a
                // CameraList handler running on another thread can fill the list in time.
                for (int i = 0; (Cameras == null) && (i < 10); i++)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
            if (Cameras == null)
            {
                MessageBox.Show("Unable to get a list of cameras from server");
                return;
            }

            List<KeyValuePair<string, string>> available = new List<KeyValuePair<string, string>>();
            foreach (CameraListClass.Camera c in Cameras)
            {
                // The name is both key and shown value, so SelectedOptions is a comma-separated
                // list of names, as btnQuery_Click expects.
                available.Add(new KeyValuePair<string, string>(c.Name, c.Name));
            }
            frm.SetAvailableOptions(available, MultipleSelectForm.SortOrder.key);
            // Preselects the current choice; "[All Cameras]" matches AllSelectedResult.
            frm.SetSelectedOptions(tbCameras.Text);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                tbCameras.Text = frm.SelectedOptions;
            }
        }

        private void CameraReadsReportForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The connection outlives the form, so without this it would keep calling into the
            // closed form.
            DataServerControlConnection.ReportDataReceived -= DataServerControlConnection_ReportDataReceived;
            DataServerControlConnection.PermissionDenied -= DataServerControlConnection_PermissionDenied;
            DataServerControlConnection.CameraList -= DataServerControlConnection_CameraList;
        }
    }
}
