/*
 * Sends a vehicle-of-interest report request over a data server connection supplied by the caller,
 * then waits for the reply events that the connection raises. The constructor subscribes to the
 * report-data and permission-denied events, and FormClosed removes both handlers. The Generate
 * Report button stays disabled while a request is outstanding. It is re-enabled by the matching
 * data reply or by a denial of a report command. A matching reply has its level strings
 * normalised, and its records are bound to the embedded local report, which is then shown. The
 * time period list fills the two date pickers, and the levels button fills the levels text box
 * that the request is built from.
 */
using LPRCommon.DataServer.RemoteCommunication;
using LPRCommon.Database;
using LPRCommon.UI;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace LPRCommon.Reporting.Forms
{
   public partial class VOIDetectionReportForm : Form
   {
      /// <summary>
      /// Shared connection owned by the caller; this form only adds and removes its own event
      /// handlers.
      /// </summary>
      protected DataServerRemoteControlClientClass DataServerControlConnection;
      /// <summary>
      /// Most recent request sent; replies whose GUID differs from it are ignored, so only the
      /// newest query is displayed.
      /// </summary>
      protected ReportDataRequestClass ReportRequest;

      public VOIDetectionReportForm(DataServerRemoteControlClientClass ds)
      {
         DataServerControlConnection = ds;
         InitializeComponent();
         DataServerControlConnection.ReportDataReceived += DataServerControlConnection_ReportDataReceived;
         DataServerControlConnection.PermissionDenied += DataServerControlConnection_PermissionDenied;
         // Must follow InitializeComponent; setting index 3 ("Last Week" in the designer list)
         // raises SelectedIndexChanged, which fills both pickers before the first query.
         cbTimePeriods.SelectedIndex = 3;
         // This text is converted into the request's level string in btnQuery_Click, so it must be
         // a form that ConvertHumanReadableLevelsToLevelString accepts.
         tbLevels.Text = "[All Levels]";
         reportViewer1.Visible = false;
      }

      private void DataServerControlConnection_PermissionDenied(PermissionDeniedResponseClass report_data)
      {
         if (this.InvokeRequired)
         {
            this.BeginInvoke(new Action(() =>
            {
               DataServerControlConnection_PermissionDenied(report_data);
            }));
            return;
         }

         // Denials for other commands are ignored; for a report request this re-enables the button
         // that btnQuery_Click disabled.
         if (report_data.Command == DataServerControlMessage.CommandEnum.reportrequest)
         {
            MessageBox.Show(report_data.Message, "Error Opening Report");
            btnQuery.Enabled = true;
         }
      }

      private void VOIDetectionReportForm_Load(object sender, EventArgs e)
      {
         this.reportViewer1.RefreshReport();
      }

      private void btnQuery_Click(object sender, EventArgs e)
      {
         // A fresh request object per click, so an earlier query's reply no longer matches
         // ReportRequest.GUID.
         ReportRequest = new ReportDataRequestClass();
         ReportRequest.ReportType = ReportDataRequestClass.ReportTypeEnum.VOIDetectionReport;
         ReportRequest.StartTime = StartDateTime.Value;
         ReportRequest.EndTime = EndDateTime.Value;
         ReportRequest.Levels = DetectionDatabase.ConvertHumanReadableLevelsToLevelString(tbLevels.Text);
         DataServerControlConnection.RequestReport(ReportRequest);
         reportViewer1.Visible = false;
         // Stays disabled until a matching reply or a report permission denial arrives, which
         // blocks overlapping queries.
         btnQuery.Enabled = false;
      }

      private void DataServerControlConnection_ReportDataReceived(ReportDataResponseClass report_data)
      {
         // The event can arrive off the UI thread; BeginInvoke re-enters this method on the UI
         // thread, and the return stops the body running twice.
         if (this.InvokeRequired)
         {
            // Not on the UI thread, marshal the call
            this.BeginInvoke(new Action(() =>
            {
               DataServerControlConnection_ReportDataReceived(report_data);
            }));
            return;
         }

         // Replies for older or foreign requests fall through, and they leave the button disabled.
         if (ReportRequest != null && ReportRequest.GUID == report_data.GUID)
         {
            VOIDetectionReport_ReportDataClass data = report_data.GetReportData<VOIDetectionReport_ReportDataClass>();
            // When no data can be extracted, the viewer stays hidden but the button is still
            // re-enabled below.
            if (data != null)
            {
               // Before we pass this off to the report we have to convert the level strings in the database to what we want
               foreach (VOIDetection record in data.Records)
               {
                  // The stored level string is parsed into a list and rebuilt, so the report shows
                  // it in the form CreateLevelsString produces.
                  List<int> levels = DetectionDatabase.CreateLevelsList(record.Levels);
                  record.Levels = DetectionDatabase.CreateLevelsString(levels);
               }
               
               // The heading uses the pickers' current values, so changing the period after
               // querying changes the printed heading.
               string period = StartDateTime.Value.ToString("yyyy/MM/dd HH:mm") + " - " + EndDateTime.Value.ToString("yyyy/MM/dd HH:mm");

               var reportParameter_ReportTitle = new ReportParameter("ReportTitle", "VOI Detections");
               var reportParameter_Period = new ReportParameter("Period", period);
               ReportParameter reportParameter_Levels = new ReportParameter("Levels", tbLevels.Text);
               ReportDataSource reportDataSource = new ReportDataSource();

               this.reportViewer1.LocalReport.SetParameters(reportParameter_ReportTitle);
               this.reportViewer1.LocalReport.SetParameters(reportParameter_Period);
               this.reportViewer1.LocalReport.SetParameters(reportParameter_Levels);

               // The name must match the dataset name inside the embedded VOIDetectionReport.rdlc,
               // or the report cannot bind the records.
               reportDataSource.Name = "DataSet2";
               reportDataSource.Value = this.VOIDetectionBindingSource;
               ((System.ComponentModel.ISupportInitialize)(this.VOIDetectionBindingSource)).BeginInit();
               this.VOIDetectionBindingSource.DataSource = typeof(LPRCommon.Database.VOIDetection);

               this.reportViewer1.LocalReport.DataSources.Add(reportDataSource);
               ((System.ComponentModel.ISupportInitialize)(this.VOIDetectionBindingSource)).EndInit();
               // Records are bound after EndInit; RefreshReport then renders them before the
               // viewer is made visible.
               this.VOIDetectionBindingSource.DataSource = data.Records;
               this.reportViewer1.RefreshReport();
               reportViewer1.Visible = true;
            }
               
            btnQuery.Enabled = true;
         }
      }

      private void cbTimePeriods_SelectedIndexChanged(object sender, EventArgs e)
      {
         // Lowercased so the cases below match the designer item texts regardless of
         // capitalisation.
         string selection = cbTimePeriods.SelectedItem.ToString().ToLower();

         bool custom = false;
         DateTime start = StartDateTime.Value;
         DateTime end = EndDateTime.Value;

         switch (selection)
         {
            case "past 6 hours":
               start = DateTime.Now.AddHours(-6);
               end = DateTime.Now;
               break;
            case "past 24 hours":
               start = DateTime.Now.AddHours(-24);
               end = DateTime.Now;
               break;
            case "yesterday":
               // For example, at 02:00 today, minus 24 hours lands on yesterday, giving 00:00:00
               // to 23:59:59 of that calendar day.
               var yesterday = DateTime.Now.AddHours(-24);
               start = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 0, 0, 0);
               end = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 23, 59, 59);
               break;
            case "last week":
               // Start is midnight seven days back, and end is the last second of today, so eight
               // calendar days are covered.
               var lastWeek = DateTime.Now.AddDays(-7);
               start = new DateTime(lastWeek.Year, lastWeek.Month, lastWeek.Day, 0, 0, 0);
               lastWeek = DateTime.Now;
               end = new DateTime(lastWeek.Year, lastWeek.Month, lastWeek.Day, 23, 59, 59);
               break;
            case "last month":
               // AddMonths clamps the day, so running on the 31st when the previous month has 30
               // days starts at the 30th.
               var lastMonth = DateTime.Now.AddMonths(-1);
               start = new DateTime(lastMonth.Year, lastMonth.Month, lastMonth.Day, 0, 0, 0);
               lastMonth = DateTime.Now;
               end = new DateTime(lastMonth.Year, lastMonth.Month, lastMonth.Day, 23, 59, 59);
               break;
            case "custom":
               custom = true;
               break;
            default:
               // Any other item text falls back to today, from midnight to 23:59:59.
               var now = DateTime.Now;
               start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
               end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
               break;
         }

         // The pickers are editable only for Custom, which keeps their current values because
         // start and end were preset from them.
         StartDateTime.Enabled = custom;
         EndDateTime.Enabled = custom;

         StartDateTime.Value = start;
         EndDateTime.Value = end;
      }

      private void btSelectLevels_Click(object sender, EventArgs e)
      {
         MultipleSelectForm multipleSelectForm = new MultipleSelectForm();
         multipleSelectForm.Description = "Select the levels that apply to this vehicle.";
         multipleSelectForm.Title = "Level Selection";
         multipleSelectForm.AllSelectedResult = DetectionDatabase.HumanReadable_AllLevels;
         multipleSelectForm.NoneSelecteResult = DetectionDatabase.HumanReadable_NoLevels;
         // At least one option must be chosen, so the levels text is never left empty by this
         // dialog.
         multipleSelectForm.MinSelectionCount = 1;

         List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
         items.Add(new KeyValuePair<string, string>("L0", "Level 0"));
         items.Add(new KeyValuePair<string, string>("L1", "Level 1"));
         items.Add(new KeyValuePair<string, string>("L2", "Level 2"));
         items.Add(new KeyValuePair<string, string>("L3", "Level 3"));
         items.Add(new KeyValuePair<string, string>("L4", "Level 4"));
         items.Add(new KeyValuePair<string, string>("L5", "Level 5"));
         items.Add(new KeyValuePair<string, string>("L6", "Level 6"));
         items.Add(new KeyValuePair<string, string>("L7", "Level 7"));
         items.Add(new KeyValuePair<string, string>("L8", "Level 8"));
         items.Add(new KeyValuePair<string, string>("L9", "Level 9"));
         items.Add(new KeyValuePair<string, string>("L10", "Level 10"));
         items.Add(new KeyValuePair<string, string>("L11", "Level 11"));
         items.Add(new KeyValuePair<string, string>("L12", "Level 12"));
         items.Add(new KeyValuePair<string, string>("L13", "Level 13"));
         items.Add(new KeyValuePair<string, string>("L14", "Level 14"));
         items.Add(new KeyValuePair<string, string>("L15", "Level 15"));
         items.Add(new KeyValuePair<string, string>("Resident", "Resident"));

         multipleSelectForm.SetAvailableOptions(items, LPRCommon.UI.MultipleSelectForm.SortOrder.none);
         // Preselects whatever the text box currently shows, so reopening the dialog keeps the
         // previous choice.
         multipleSelectForm.SetSelectedOptions(tbLevels.Text);

         if (multipleSelectForm.ShowDialog() == DialogResult.OK)
         {
            // Only OK updates the text; Cancel leaves the earlier selection in place.
            tbLevels.Text = multipleSelectForm.SelectedOptions;
         }
      }

      private void VOIDetectionReportForm_FormClosed(object sender, FormClosedEventArgs e)
      {
         // Removing the handlers stops the shared connection from calling into this closed form
         // and keeping it referenced.
         DataServerControlConnection.ReportDataReceived -= DataServerControlConnection_ReportDataReceived;
         DataServerControlConnection.PermissionDenied -= DataServerControlConnection_PermissionDenied;
      }
   }
}
