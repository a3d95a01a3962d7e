/*
 * Data Server > Monitor: a live view of the data server over the remote control connection. While
 * it is shown it asks for real-time monitoring and lists the connected clients, the central
 * database link, each camera's detection counts, the latest detection with its picture, and the
 * data server's log messages. The main form gives it the connection again after a reconnect and
 * stops the monitoring when it closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LPRCommon.DataServer.RemoteCommunication;

namespace LPRCommon.DataServer.UI
{
    /// <summary>
    /// Holds at most one connection at a time in Connection; the four connection events below reach
    /// the controls only through OnUI, which posts each update onto the form's own thread.
    /// </summary>
    public class DataServerMonitorForm : Form
    {
        protected DataServerRemoteControlClientClass Connection;

        private ListBox lbClients;
        private Label lblCDB;
        private ListView lvCameras;
        private Label lblDetection;
        private PictureBox pbDetection;
        private ListBox lbLog;

        public DataServerMonitorForm()
        {
            InitializeComponent();
            // Monitoring starts only if a connection was set before the form was shown; a
            // connection set later is subscribed to but not started here.
            Shown += (s, e) => { if (Connection != null) Connection.StartRealtimeMonitoring(); };
            // Passing null unsubscribes every handler, so a closed form no longer receives events
            // from the connection.
            FormClosed += (s, e) => SetDataserverControlConnection(null);
        }

        /// <summary>
        /// Moves the form's event handlers to the given connection (null detaches them).
        /// </summary>
        public void SetDataserverControlConnection(DataServerRemoteControlClientClass connection)
        {
            // The old connection is unsubscribed before being replaced, so switching never leaves
            // handlers on two connections; passing the same connection again removes and re-adds
            // them, keeping one subscription.
            if (Connection != null)
            {
                Connection.SystemStatusUpdate -= Connection_SystemStatusUpdate;
                Connection.SystemStatistics -= Connection_SystemStatistics;
                Connection.NewLogMessage -= Connection_NewLogMessage;
                Connection.NewDetection -= Connection_NewDetection;
            }
            Connection = connection;
            if (Connection != null)
            {
                Connection.SystemStatusUpdate += Connection_SystemStatusUpdate;
                Connection.SystemStatistics += Connection_SystemStatistics;
                Connection.NewLogMessage += Connection_NewLogMessage;
                Connection.NewDetection += Connection_NewDetection;
            }
        }

        /// <summary>
        /// BeginInvoke needs a window handle, so updates that arrive before the handle exists or
        /// after disposal are dropped, not queued; BeginInvoke returns without waiting for the
        /// action to run.
        /// </summary>
        private void OnUI(Action a)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            BeginInvoke(a);
        }

        private void Connection_SystemStatusUpdate(SystemStatusClass status)
        {
            OnUI(() =>
            {
                // The list is rebuilt from each status message, so it shows only the latest set of
                // clients.
                lbClients.Items.Clear();
                foreach (string c in status.Clients)
                {
                    lbClients.Items.Add(c);
                }
                lblCDB.Text = "Central database: " + status.CDBConnection;
            });
        }

        private void Connection_SystemStatistics(SystemStatisticsClass stats)
        {
            OnUI(() =>
            {
                // BeginUpdate and EndUpdate hold back redrawing while every row is cleared and
                // added again.
                lvCameras.BeginUpdate();
                lvCameras.Items.Clear();
                foreach (SingleCamerastatisticsClass c in stats.CameraStatistics)
                {
                    // A null CameraStatus and a null HealthStatus both give an empty Status
                    // column.
                    string status = c.CameraStatus != null ? c.CameraStatus.HealthStatus ?? "" : "";
                    lvCameras.Items.Add(new ListViewItem(new[] { c.CameraName, c.DetectionsForLastHour.ToString(), c.DetectionsForLast24Hours.ToString(),
                        c.DetectionsForLast7Days.ToString(), c.DetectionsForLastMonth.ToString(), c.DetectionsInDatabase.ToString(), status }));
                }
                lvCameras.EndUpdate();
            });
        }

        private void Connection_NewLogMessage(LogMessageDetailsClass msg)
        {
            OnUI(() =>
            {
                // The newest message goes on top, so trimming from the end drops the oldest; the
                // 501st message removes the bottom item, keeping 500.
                lbLog.Items.Insert(0, msg.MSGDateTime.ToString("HH:mm:ss") + " [" + msg.Level + "] " + msg.Message);
                while (lbLog.Items.Count > 500)
                {
                    lbLog.Items.RemoveAt(lbLog.Items.Count - 1);
                }
            });
        }

        private void Connection_NewDetection(NewDetectionClass dr)
        {
            OnUI(() =>
            {
                lblDetection.Text = dr.DetectionTime.ToString("yyyy/MM/dd HH:mm:ss") + "  " + dr.NumberPlate + "  " + dr.CameraName;
                // With no image data only the text changes, and the previous picture stays shown.
                if (dr.JPGImageData != null && dr.JPGImageData.Length > 0)
                {
                    try
                    {
                        // The old image is disposed only after the new one is assigned, and is
                        // kept if FromStream throws; the stream stays open because an Image from
                        // FromStream may read from it for its lifetime.
                        Image old = pbDetection.Image;
                        pbDetection.Image = Image.FromStream(new MemoryStream(dr.JPGImageData));
                        if (old != null) old.Dispose();
                    }
                    catch (ArgumentException)
                    {
                        // Not a picture; the text line still shows the detection.
                    }
                }
            });
        }

        /// <summary>
        /// Builds the layout in code: the camera list widens with the form, and the log grows in
        /// both directions.
        /// </summary>
        private void InitializeComponent()
        {
            ClientSize = new Size(876, 556);
            Controls.Add(new Label { Text = "Connected clients", Location = new Point(12, 9), AutoSize = true });
            lbClients = new ListBox { Location = new Point(12, 28), Size = new Size(220, 160) };
            lblCDB = new Label { Text = "Central database: Unknown", Location = new Point(12, 194), Size = new Size(220, 20) };
            lvCameras = new ListView { View = View.Details, FullRowSelect = true, Location = new Point(244, 28), Size = new Size(620, 186) };
            lvCameras.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            foreach (string c in new[] { "Camera", "Last Hour", "Last 24 Hours", "Last 7 Days", "Last Month", "In Database", "Status" })
            {
                lvCameras.Columns.Add(c, 85);
            }
            Controls.Add(new Label { Text = "Cameras", Location = new Point(244, 9), AutoSize = true });
            lblDetection = new Label { Text = "", Location = new Point(12, 222), Size = new Size(400, 20) };
            pbDetection = new PictureBox { Location = new Point(12, 244), Size = new Size(400, 300), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
            lbLog = new ListBox { Location = new Point(424, 244), Size = new Size(440, 300), HorizontalScrollbar = true };
            lbLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.AddRange(new Control[] { lbClients, lblCDB, lvCameras, lblDetection, pbDetection, lbLog });
            ShowIcon = false;
            Text = "Data Server Monitor";
        }
    }
}
