/*
 * Vehicles of Interest > Ignore List: the plates the data server leaves out of alerts, read over
 * the remote control connection (ignorevehiclelistrequest). Add asks for a plate and a reason and
 * sends the new entry; Delete sends the entry marked for deletion. After each change the list is
 * asked for again. Replies arrive on the connection's thread and are shown on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Database;
using LPRCommon.DataServer.RemoteCommunication;

namespace LPRCommon.UI.ClientForms
{
    /// <summary>
    /// Shows the ignore list in the ItemListForm list view. The rows come only from the
    /// connection's reply events, not from return values, so the view changes only when the data
    /// server answers.
    /// </summary>
    public class VehicleIgnoreListForm : ItemListForm
    {
        /// <summary>
        /// The remote control client shared with the rest of the client. It may be null: Add and
        /// Delete then send nothing, and RequestList tells the user.
        /// </summary>
        protected DataServerRemoteControlClientClass Connection;
        protected UserDetails CurrentUser;

        public VehicleIgnoreListForm(DataServerRemoteControlClientClass connection, UserDetails user)
        {
            Connection = connection;
            CurrentUser = user;
            Text = "Vehicle Ignore List";
            SetColumns("Number Plate", "Reason", "Updated");
            lvItems.Columns[1].Width = 250;
            btnEdit.Visible = false;
            // A null user gets no Add or Delete buttons; otherwise the user's CanUpdateIgnoreList
            // right decides. Edit is hidden for everyone, since an entry is only added or deleted.
            bool canUpdate = user != null && user.CanUpdateIgnoreList();
            btnAdd.Visible = canUpdate;
            btnDelete.Visible = canUpdate;
            if (Connection != null)
            {
                // The handlers stay attached while the form is open and are removed in FormClosed,
                // so a closed form stops reacting to replies on the shared connection.
                Connection.VehicleIgnoreListReceived += Connection_VehicleIgnoreListReceived;
                Connection.UpdateIgnoreVehicleReceived += Connection_UpdateIgnoreVehicleReceived;
            }
            Load += (s, e) => RequestList();
            FormClosed += (s, e) =>
            {
                if (Connection != null)
                {
                    Connection.VehicleIgnoreListReceived -= Connection_VehicleIgnoreListReceived;
                    Connection.UpdateIgnoreVehicleReceived -= Connection_UpdateIgnoreVehicleReceived;
                }
            };
        }

        private void RequestList()
        {
            // Only a connected client is asked. Any other status, or no client at all, shows a
            // message and leaves the rows as they are.
            if (Connection == null || Connection.ConnectionStatus != DataServerRemoteControlClientClass.ConnectionStatusEnum.connected)
            {
                MessageBox.Show("There is no remote control connection to the Data Server.");
                return;
            }
            Connection.RequestIgnoreVehicleList();
        }

        /// <summary>
        /// Runs on the connection's thread. The IsDisposed check stops a late reply from posting to
        /// a disposed form; the rows are rebuilt on the form's thread through BeginInvoke.
        /// </summary>
        private void Connection_VehicleIgnoreListReceived(VehicleIgnoreListClass list)
        {
            if (IsDisposed)
            {
                return;
            }
            BeginInvoke(new Action(() =>
            {
                lvItems.Items.Clear();
                // A reply with no Vehicles collection shows as an empty list instead of failing.
                // Each row's tag is the entry itself, which DeleteItem later reads back through
                // SelectedTag.
                foreach (VehicleIgnoreListClass.IgnoreVehicle v in list.Vehicles ?? new System.Collections.Generic.List<VehicleIgnoreListClass.IgnoreVehicle>())
                {
                    AddRow(v, v.NumberPlate, v.Reason, v.UpdateTime.ToString("yyyy/MM/dd HH:mm"));
                }
                UpdateButtons();
            }));
        }

        /// <summary>
        /// The reply carries one entry, but it is not used: the whole list is asked for again, and
        /// the request runs on the form's thread so RequestList can show its message box.
        /// </summary>
        private void Connection_UpdateIgnoreVehicleReceived(VehicleIgnoreListClass.IgnoreVehicle vehicle)
        {
            if (!IsDisposed)
            {
                BeginInvoke(new Action(RequestList));
            }
        }

        protected override void AddItem()
        {
            string plate, reason;
            // Nothing is sent if the dialog is cancelled, the plate is blank or there is no
            // connection. An empty reason is allowed.
            if (!AskPlate(out plate, out reason) || Connection == null)
            {
                return;
            }
            VehicleIgnoreListClass.IgnoreVehicle v = new VehicleIgnoreListClass.IgnoreVehicle();
            // Spaces are removed and letters upper-cased, so "ab 12 cde" is sent as "AB12CDE" and
            // the same plate typed two ways gives the same entry.
            v.NumberPlate = plate.Replace(" ", "").ToUpper();
            v.Reason = reason;
            v.UserID = CurrentUser.ID;
            v.UpdateTime = DateTime.Now;
            Connection.UpdateIgnoreVehicle(v);
        }

        protected override void DeleteItem()
        {
            // The tag is the entry object that came from the server. The deletion therefore
            // carries all of its fields, with Delete set and the current user's ID.
            VehicleIgnoreListClass.IgnoreVehicle v = SelectedTag as VehicleIgnoreListClass.IgnoreVehicle;
            if (v != null && Connection != null && MessageBox.Show("Remove '" + v.NumberPlate + "' from the ignore list?", "Ignore List", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                v.Delete = true;
                v.UserID = CurrentUser.ID;
                Connection.UpdateIgnoreVehicle(v);
            }
        }

        /// <summary>
        /// Builds a small modal dialog in code. Returns true only when OK was pressed and the
        /// trimmed plate is not empty. Both out values are filled in every case: the plate trimmed,
        /// the reason as typed.
        /// </summary>
        private bool AskPlate(out string plate, out string reason)
        {
            Form f = new Form { Text = "Ignore Vehicle", ClientSize = new Size(360, 100), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, ShowIcon = false, StartPosition = FormStartPosition.CenterParent };
            TextBox tbPlate = new TextBox { Location = new Point(100, 12), Size = new Size(248, 20) };
            TextBox tbReason = new TextBox { Location = new Point(100, 38), Size = new Size(248, 20) };
            Button ok = new Button { Text = "OK", Location = new Point(192, 68), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(273, 68), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            f.Controls.Add(new Label { Text = "Number plate", Location = new Point(12, 15), AutoSize = true });
            f.Controls.Add(new Label { Text = "Reason", Location = new Point(12, 41), AutoSize = true });
            f.Controls.AddRange(new Control[] { tbPlate, tbReason, ok, cancel });
            // Enter and Escape act as OK and Cancel, and each button's DialogResult closes the
            // dialog with that result.
            f.AcceptButton = ok;
            f.CancelButton = cancel;
            bool result = f.ShowDialog(this) == DialogResult.OK && tbPlate.Text.Trim().Length > 0;
            plate = tbPlate.Text.Trim();
            reason = tbReason.Text;
            return result;
        }
    }
}
