/*
 * Shows a camera status report for the chosen cameras and fills it from responses that the shared
 * data server connection delivers by event. The constructor subscribes to camera list and report
 * data events, binds the main dataset and asks for the camera list. The Query button sends a
 * request and disables itself. The matching response is marshalled to the UI thread, has any
 * missing images replaced and is bound to the report. Each embedded chart subreport then pulls its
 * rows from that stored response by camera name, and closing the form removes both event
 * subscriptions.
 */
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace LPRCommon.Reporting.Forms
{
    public partial class CameraStatusReportForm : Form
    {
        protected DataServer.RemoteCommunication.DataServerRemoteControlClientClass DataServerControlConnection;
        /// <summary>
        /// Latest request sent; only a response carrying its GUID is shown, so replies to older
        /// requests are ignored.
        /// </summary>
        protected DataServer.RemoteCommunication.ReportDataRequestClass ReportRequest;
        /// <summary>
        /// Kept after binding because subreport processing looks up per-camera reads here on every
        /// chart render.
        /// </summary>
        protected DataServer.RemoteCommunication.CameraStatusReport_ReportDataClass CurrentReportData;

        /// <summary>
        /// Stays null until the server's camera list arrives; the camera picker waits on this.
        /// </summary>
        protected List<DataServer.RemoteCommunication.CameraListClass.Camera> Cameras;

        /// <summary>
        /// Placeholder image bytes substituted for missing snapshots; stays null if the resource is
        /// absent.
        /// </summary>
        protected Byte[] NoImageJpg;

        public CameraStatusReportForm(DataServer.RemoteCommunication.DataServerRemoteControlClientClass ds)
        {
            Cameras = null;
            DataServerControlConnection = ds;
            InitializeComponent();

            DataServerControlConnection.ReportDataReceived += DataServerControlConnection_ReportDataReceived;
            DataServerControlConnection.CameraList += DataServerControlConnection_CameraList;

            // Report Viewer binds data sources by name, so this name has to match the dataset in
            // the embedded report definition.
            ReportDataSource r1d1 = new ReportDataSource();
            r1d1.Name = "CameraStatusDataSet";
            r1d1.Value = CameraStatusClassBindingSource;
            reportViewer1.LocalReport.DataSources.Add(r1d1);

            reportViewer1.LocalReport.SetParameters(new ReportParameter("ReportTitle", "Camera Status"));
            reportViewer1.LocalReport.SubreportProcessing += LocalReport_SubreportProcessing;
            reportViewer1.RefreshReport();
            reportViewer1.Visible = true;

            // Asked for up front so the list is usually ready before the operator opens the camera
            // picker.
            DataServerControlConnection.SendCameraListRequest();

            tbCameras.Text = "[All Cameras]";

            object obj = Properties.Resource.ResourceManager.GetObject("NoImage");
            if (obj != null)
            {
                System.Drawing.Bitmap BackgroundBmp = (System.Drawing.Bitmap)obj;
                Utility.JpgConversion ImageConversion = new Utility.JpgConversion();
                NoImageJpg = ImageConversion.ConvertImageToJpg(BackgroundBmp, 95);
            }

        }


        /// <summary>
        /// Runs once per chart subreport instance and rebinds the chart dataset to that camera's
        /// historical reads.
        /// </summary>
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {

            _ = CameraStatusClassBindingSource.Current;
            e.DataSources.Clear();

            ReportDataSource r1d2 = new ReportDataSource();
            r1d2.Name = "CameraReadsDataSet";
            r1d2.Value = ChartDataSetBindingSource;

            List<Database.CameraReads> CameraReads = new List<Database.CameraReads>();
            // The subreport's CameraName parameter picks the record; if several records share the
            // name the last one wins, and with no match the chart gets an empty list.
            string camera_name = e.Parameters["CameraName"].Values[0];
            foreach (Database.CameraStatusClass csc in CurrentReportData.Records)
            {
                if (csc.CameraName == camera_name)
                {
                    CameraReads = csc.HistoricalReads;
                }
            }
            ChartDataSetBindingSource.DataSource = CameraReads;
            e.DataSources.Add(r1d2);
        }

        private void DataServerControlConnection_CameraList(DataServer.RemoteCommunication.CameraListClass cameralist)
        {
            Cameras = cameralist.Cameras;
        }

        private void DataServerControlConnection_ConnectionStatusEvent(DataServer.RemoteCommunication.DataServerRemoteControlClientClass.ConnectionStatusEnum status)
        {

        }

        private void DataServerControlConnection_PermissionDenied(DataServer.RemoteCommunication.PermissionDeniedResponseClass report_data)
        {

        }
        private void DataServerControlConnection_ReportDataReceived(DataServer.RemoteCommunication.ReportDataResponseClass report_data)
        {
            // Responses may arrive off the UI thread, so the handler re-queues itself with
            // BeginInvoke and does all control work on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    DataServerControlConnection_ReportDataReceived(report_data);
                }));
            }
            else
            {
                if (ReportRequest != null && ReportRequest.GUID == report_data.GUID)
                {
                    CurrentReportData = report_data.GetReportData<DataServer.RemoteCommunication.CameraStatusReport_ReportDataClass>();

                    // When the payload can't be read as camera status data, the report keeps its
                    // previous content, but the Query button is still re-enabled below.
                    if (CurrentReportData != null)
                    {
                        foreach (var r in CurrentReportData.Records)
                        {
                            // Both image fields are filled so the report's image boxes always
                            // receive a value.
                            if (r.DetectionJpg == null)
                            {
                                r.DetectionJpg = NoImageJpg;
                            }
                            if (r.CameraJpg == null)
                            {
                                r.CameraJpg = NoImageJpg;
                            }
                        }

                        // The main data source is rebuilt before the binding source gets the new
                        // records and the report is refreshed.
                        reportViewer1.LocalReport.DataSources.Clear();
                        ReportDataSource r1d1 = new ReportDataSource();
                        r1d1.Name = "CameraStatusDataSet";
                        r1d1.Value = CameraStatusClassBindingSource;
                        reportViewer1.LocalReport.DataSources.Add(r1d1);

                        CameraStatusClassBindingSource.DataSource = CurrentReportData.Records;

                        reportViewer1.LocalReport.SetParameters(new ReportParameter("ReportTitle", "Camera Status"));
                        reportViewer1.RefreshReport();
                        reportViewer1.Visible = true;
                    }
                    // Re-enabled only for the matching response, so a reply that never comes
                    // leaves the button disabled.
                    btnQuery.Enabled = true;
                }
            }
        }

        private void CameraStatusReportForm_Load(object sender, EventArgs e)
        {
            reportViewer1.RefreshReport();
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            reportViewer1.Visible = false;
            ReportRequest = new DataServer.RemoteCommunication.ReportDataRequestClass();
            ReportRequest.ReportType = DataServer.RemoteCommunication.ReportDataRequestClass.ReportTypeEnum.CameraStatusReport;
            ReportRequest.ImageSize = DataServer.RemoteCommunication.ReportDataRequestClass.ImageSizeEnum.eighth;
            // The comparison ignores case, and for the all-cameras text no Cameras list is set on
            // the request.
            if (tbCameras.Text.ToLower() != "[all cameras]")
            {
                ReportRequest.Cameras = new List<string>();
                // Names are split on commas without trimming, so "A,B" becomes "A" and "B", while
                // "A, B" keeps the leading space on " B".
                string[] Cameras = tbCameras.Text.Split(',');
                foreach (string c in Cameras)
                {
                    ReportRequest.Cameras.Add(c);
                }
            }
            DataServerControlConnection.RequestReport(ReportRequest);
            btnQuery.Enabled = false;
        }

        private void btnCameraSelect_Click(object sender, EventArgs e)
        {
            UI.MultipleSelectForm frm = new UI.MultipleSelectForm();

            frm.Description = "Select the cameras to be used for the search.";
            frm.Title = "Camera Select";
            frm.AllSelectedResult = "[All Cameras]";
            frm.NoneSelecteResult = "[None]";
            frm.MinSelectionCount = 1;

            // With no list yet, it asks again and polls up to 10 times at 500 ms, which blocks
            // this handler for at most 5 seconds.
            if (Cameras == null)
            {
                DataServerControlConnection.SendCameraListRequest();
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

            List<KeyValuePair<string, string>> AvailableCameras = new List<KeyValuePair<string, string>>();
            foreach (DataServer.RemoteCommunication.CameraListClass.Camera c in Cameras)
            {
                // The camera name serves as both key and display text, so the selection result is
                // a list of names.
                AvailableCameras.Add(new KeyValuePair<string, string>(c.Name, c.Name));
            }
            frm.SetAvailableOptions(AvailableCameras, UI.MultipleSelectForm.SortOrder.key);
            // Pre-selects from the current text so reopening the picker shows the earlier choice.
            frm.SetSelectedOptions(tbCameras.Text);

            if (frm.ShowDialog() == DialogResult.OK)
            {
                tbCameras.Text = frm.SelectedOptions;
            }
        }

        private void CameraStatusClassBindingSource_CurrentChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Detaches from the shared connection so later responses no longer reach this closed form.
        /// </summary>
        private void CameraStatusReportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            DataServerControlConnection.ReportDataReceived -= DataServerControlConnection_ReportDataReceived;
            DataServerControlConnection.CameraList -= DataServerControlConnection_CameraList;
        }
    }
}
