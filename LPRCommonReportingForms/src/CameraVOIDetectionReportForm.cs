/*
 * Lets the user choose a time range and a set of cameras, sends a report request to the data
 * server and shows the per-camera detection report in the viewer. A daily breakdown is drawn for
 * each camera as a subreport. Results come back through connection events rather than return
 * values. Each query stores a fresh request, and only the reply carrying that request's GUID is
 * rendered; older replies are ignored. The camera list arrives the same way and is cached for the
 * camera picker. Between a query and its reply or permission refusal, the query button stays
 * disabled.
 */
using LPRCommon.DataServer.RemoteCommunication;
using Microsoft.Reporting.WinForms;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LPRCommon.Reporting.Forms
{
    public partial class CameraVOIDetectionReportForm : Form
    {
        /// <summary>
        /// Shared server connection whose events drive this form; the constructor subscribes to
        /// them and the FormClosed handler detaches the report and permission handlers.
        /// </summary>
        protected DataServerRemoteControlClientClass DataServerControlConnection;
        /// <summary>
        /// The latest request sent. Its GUID is what incoming report replies are matched against,
        /// so each new query makes replies to the previous one ignored.
        /// </summary>
        protected ReportDataRequestClass ReportRequest;
        /// <summary>
        /// The last accepted reply, which the subreport handler searches for daily rows; it stays
        /// null until a matching reply arrives.
        /// </summary>
        protected CameraVOIDetections_ReportDataClass CurrentReportData;
        /// <summary>
        /// Null until the server's camera list reply is handled, which is why the camera picker
        /// checks it and waits.
        /// </summary>
        protected List<CameraListClass.Camera> Cameras;

        public CameraVOIDetectionReportForm(DataServerRemoteControlClientClass ds)
        {
            DataServerControlConnection = ds;
            InitializeComponent();
            DataServerControlConnection.ReportDataReceived += DataServerControlConnection_ReportDataReceived;
            DataServerControlConnection.PermissionDenied += DataServerControlConnection_PermissionDenied;
            // Index 3 is "Last 7 days" in the designer's item list. Setting it raises
            // SelectedIndexChanged, which fills the start and end pickers before the interval
            // string below reads them.
            cbTimePeriods.SelectedIndex = 3;
            reportViewer1.Visible = false;
            // Subscribed before the list request at the end of the constructor so the reply is not
            // missed.
            DataServerControlConnection.CameraList += DataServerControlConnection_CameraList;

            string interval = StartDateTime.Value.ToString("yyyy/MM/dd HH:mm") + " - " + EndDateTime.Value.ToString("yyyy/MM/dd HH:mm");
            // Title and period are set up front so the viewer can render the empty report before
            // any data arrives.
            reportViewer1.LocalReport.SetParameters(new ReportParameter("ReportTitle", "VOI Detections per Camera"));
            reportViewer1.LocalReport.SetParameters(new ReportParameter("Period", interval));

            reportViewer1.LocalReport.SubreportProcessing += LocalReport_SubreportProcessing;
            reportViewer1.RefreshReport();
            reportViewer1.Visible = true;
            DataServerControlConnection.SendCameraListRequest();
            // Matches the case-insensitive check in btnQuery_Click, so a new form requests every
            // camera.
            tbCameras.Text = "[All Cameras]";
        }

        private void DataServerControlConnection_PermissionDenied(PermissionDeniedResponseClass report_data)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new System.Action(() => DataServerControlConnection_PermissionDenied(report_data)));
                return;
            }

            // Only refusals of report requests are handled here; re-enabling the button lets the
            // user retry after the message.
            if (report_data.Command == DataServerControlMessage.CommandEnum.reportrequest)
            {
                MessageBox.Show(report_data.Message, "Error Opening Report");
                btnQuery.Enabled = true;
            }
        }

        private void VOIDetectionReportForm_Load(object sender, System.EventArgs e)
        {
            reportViewer1.RefreshReport();
        }

        private void btnQuery_Click(object sender, System.EventArgs e)
        {
            ReportRequest = new ReportDataRequestClass();
            ReportRequest.ReportType = ReportDataRequestClass.ReportTypeEnum.CameraVOIDetectionReport;
            ReportRequest.StartTime = StartDateTime.Value;
            ReportRequest.EndTime = EndDateTime.Value;
            // Any text other than the all-cameras marker is split on commas with no trimming, so
            // "Gate A, Gate B" yields "Gate A" and " Gate B". Under the marker, Cameras is left
            // unset on the request.
            if (tbCameras.Text.ToLower() != "[all cameras]")
            {
                string[] cams = tbCameras.Text.Split(',');
                ReportRequest.Cameras = new List<string>(cams);
            }
            DataServerControlConnection.RequestReport(ReportRequest);
            // The viewer is hidden and the button disabled until the reply handler or the
            // permission handler runs.
            reportViewer1.Visible = false;
            btnQuery.Enabled = false;
        }

        private void DataServerControlConnection_CameraList(CameraListClass cameralist)
        {
            Cameras = cameralist.Cameras;
        }

        //for each subreport being displayed, check what camera it is and negotiate the right data points to get displayed
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {
            var camerarecord = this.CameraRecordBindingSource.Current; //current camera record being processed
            e.DataSources.Clear();
            var datasource = new ReportDataSource();
            datasource.Name = "CameraVOIDailyDataSet";
            datasource.Value = this.ChartDataSetBindingSource;
            List<CameraVOIDetections_ReportDataClass.DailyCameraRecord> DailyRecordList = new List<CameraVOIDetections_ReportDataClass.DailyCameraRecord>();
            // The subreport receives the camera name as a parameter, and that name is matched
            // against CurrentReportData. If the name or the data is null, or no record matches,
            // the empty list is bound and the chart shows no rows. When two records share a name,
            // the last one wins.
            string cameramame = e.Parameters["CameraName"].Values[0];
            if (cameramame != null && CurrentReportData != null)
            {
                foreach (CameraVOIDetections_ReportDataClass.CameraRecord cr in CurrentReportData.Records)
                {
                    if (cr.CameraName == cameramame)
                    {
                        DailyRecordList = cr.DailyRecords;
                    }
                }
            }

            // The data source added below points at this shared binding source rather than at the
            // list, so rebinding it here sets the rows each subreport instance reads.
            // "CameraVOIDailyDataSet" has to match the dataset name in the subreport definition.
            ChartDataSetBindingSource.DataSource = DailyRecordList;
            e.DataSources.Add(datasource);
        }

        private void DataServerControlConnection_ReportDataReceived(ReportDataResponseClass report_data)
        {
            // The reply can be raised off the UI thread. This re-posts the same call onto it, so
            // the control updates below always run on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new System.Action(() => DataServerControlConnection_ReportDataReceived(report_data)));
                return;
            }

            // Rejects replies whose GUID differs from the latest request, including replies that
            // arrive before any query has been made.
            if (ReportRequest != null && ReportRequest.GUID == report_data.GUID)
            {
                CameraVOIDetections_ReportDataClass cameraresult = report_data.GetReportData<CameraVOIDetections_ReportDataClass>();
                
                // When the payload is not this report type, the viewer stays hidden, but the
                // button is still re-enabled below.
                if (cameraresult != null)
                {
                    CurrentReportData = cameraresult;
                    
                    string interval = StartDateTime.Value.ToString("yyyy/MM/dd HH:mm") + " - " + EndDateTime.Value.ToString("yyyy/MM/dd HH:mm");
                    ReportDataSource rs = new ReportDataSource();
                    reportViewer1.LocalReport.SetParameters(new ReportParameter("ReportTitle", "VOI Detections per Camera"));
                    reportViewer1.LocalReport.SetParameters(new ReportParameter("Period", interval));

                    // A source named "DataSet2" is added on every accepted reply; it shares the
                    // binding source that the designer registers as "CameraVOIDataset".
                    rs.Name = "DataSet2";  //name in the RDLC
                    rs.Value = CameraRecordBindingSource;
                    ((System.ComponentModel.ISupportInitialize)(this.CameraRecordBindingSource)).BeginInit();
                    CameraRecordBindingSource.DataSource = typeof(CameraVOIDetections_ReportDataClass.CameraRecord);
                    reportViewer1.LocalReport.DataSources.Add(rs);
                    ((System.ComponentModel.ISupportInitialize)(this.CameraRecordBindingSource)).EndInit();
                    // Swapping the binding source from the row type to the actual record list
                    // makes the refreshed report read the new rows. That list's current item is
                    // also what the subreport handler sees.
                    CameraRecordBindingSource.DataSource = cameraresult.Records;

                    reportViewer1.RefreshReport();
                    reportViewer1.Visible = true;
                }
                btnQuery.Enabled = true;
            }
        }

        private void cbTimePeriods_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string selection = cbTimePeriods.SelectedItem.ToString().ToLower();
            bool enablecustom = false;
            System.DateTime now;
            System.DateTime startdate = StartDateTime.Value;
            System.DateTime enddate = EndDateTime.Value;
            switch (selection)
            {
                case "past 6 hours":
                    startdate = System.DateTime.Now.AddHours(-6);
                    enddate = System.DateTime.Now;
                    break;
                case "past 24 hours":
                    startdate = System.DateTime.Now.AddHours(-24);
                    enddate = System.DateTime.Now;
                    break;
                // Any selection text not listed, including "today", falls through to the whole
                // current day, from 00:00:00 to 23:59:59.
                case "today":
                default:
                    now = System.DateTime.Now;
                    startdate = new System.DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    enddate = new System.DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    break;
                case "yesterday":
                    // Takes the calendar day of 24 hours ago and spans it from 00:00:00 to
                    // 23:59:59.
                    now = System.DateTime.Now.AddHours(-24);
                    startdate = new System.DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    enddate = new System.DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    break;
                case "last 7 days":
                    startdate = System.DateTime.Now.AddDays(-7);
                    enddate = System.DateTime.Now;
                    break;
                case "last 30 days":
                    startdate = System.DateTime.Now.AddDays(-30);
                    enddate = System.DateTime.Now;
                    break;
                case "last week":
                    // DayOfWeek counts from Sunday as 0. Run on Wednesday the 15th, days is 3, so
                    // start is the 5th at 00:00, a Sunday, and end is the 11th at 23:59:59, the
                    // Saturday after it.
                    int days = (int)System.DateTime.Now.DayOfWeek;
                    now = System.DateTime.Now.AddDays(0 - 7 - days);
                    startdate = new System.DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    now = System.DateTime.Now.AddDays(0 - 1 - days);
                    enddate = new System.DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    break;
                case "last month":
                    now = System.DateTime.Now.AddMonths(-1);
                    startdate = new System.DateTime(now.Year, now.Month, 1, 0, 0, 0);
                    now = System.DateTime.Now;
                    // 23:59:59 on day 1 of the current month, moved back one day, is the last
                    // second of the previous month, whatever that month's length. Start is day 1
                    // of the previous month at 00:00.
                    enddate = new System.DateTime(now.Year, now.Month, 1, 23, 59, 59).AddDays(-1);
                    break;
                case "custom":
                    enablecustom = true;
                    break;
            }
            // The pickers are editable only for "Custom". In that case startdate and enddate keep
            // the pickers' current values, so the range does not change.
            StartDateTime.Enabled = enablecustom;
            EndDateTime.Enabled = enablecustom;
            StartDateTime.Value = startdate;
            EndDateTime.Value = enddate;
        }

        private void VOIDetectionReportForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Removes the report and permission handlers so the shared connection stops calling
            // into this closed form.
            DataServerControlConnection.ReportDataReceived -= DataServerControlConnection_ReportDataReceived;
            DataServerControlConnection.PermissionDenied -= DataServerControlConnection_PermissionDenied;
        }

        private void label3_Click(object sender, System.EventArgs e)
        {

        }

        private void btnCameraSelect_Click(object sender, System.EventArgs e)
        {
            UI.MultipleSelectForm f = new UI.MultipleSelectForm();
            f.Description = "Select the cameras to be used for the search.";
            f.Title = "Camera Select";
            f.AllSelectedResult = "[All Cameras]";
            f.NoneSelecteResult = "[None]";
            f.MinSelectionCount = 1;
            if (Cameras == null)
            {
                //check if the camera list has been received from the server yet, if not request it.
                DataServerControlConnection.SendCameraListRequest();
                // Polls up to 10 times at 500 ms, so at most 5 seconds, for the CameraList handler
                // to set Cameras. The click handler's thread is blocked while it sleeps.
                for (int i = 0; Cameras == null && i < 10; i++) //maxtime to wait is 5 seconds
                {
                    System.Threading.Thread.Sleep(500);
                }
            }

            if (Cameras == null)
            {
                MessageBox.Show("Unable to get a list of cameras from server");
            }
            else
            {
                List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>();
                foreach (var camera in Cameras)
                {
                    // Camera names serve as both key and display text, so the comma-separated
                    // selection written to tbCameras holds names that btnQuery_Click sends as they
                    // are.
                    options.Add(new KeyValuePair<string, string>(camera.Name, camera.Name));
                }
                f.SetAvailableOptions(options);
                f.SetSelectedOptions(tbCameras.Text);

                if (f.ShowDialog() == DialogResult.OK)
                {
                    tbCameras.Text = f.SelectedOptions;
                }
            }
        }
    }
}
