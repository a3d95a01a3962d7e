/*
 * Lists the cameras of one site and edits them in place on the Site object handed in: the
 * selected camera's fields are shown in a property grid, Add appends a camera with the next free
 * ID, and Delete only marks the camera deleted, as Site keeps every camera it ever had. The caller
 * saves the site afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LPRCommon.CentralDatabase.Types;

namespace LPRCommon.CentralDatabase.SiteManagement
{
    /// <summary>
    /// The form never saves anything itself; every change goes straight into the Site passed to the
    /// constructor, including when the dialog is closed with Cancel or Escape, because both buttons
    /// are the same Close button.
    /// </summary>
    public class CameraListForm : Form
    {
        protected Site SiteDetails;

        private ListBox lbCameras;
        private PropertyGrid pgCamera;
        private CheckBox cbShowDeleted;

        public CameraListForm(Site site)
        {
            SiteDetails = site;
            InitializeComponent();
            Text = "Cameras - " + site.Name;
            PopulateCameraList(null);
        }

        /// <summary>
        /// Rebuilds the list from SiteDetails.Cameras and then selects the row whose camera is the
        /// same object as select. If select is null, or is now hidden because it is deleted and
        /// Show deleted is unchecked, no row is selected and the property grid is cleared.
        /// </summary>
        protected void PopulateCameraList(Camera select)
        {
            lbCameras.Items.Clear();
            foreach (Camera camera in SiteDetails.Cameras)
            {
                if (!camera.Deleted || cbShowDeleted.Checked)
                {
                    lbCameras.Items.Add(new CameraItem(camera));
                }
            }
            for (int i = 0; i < lbCameras.Items.Count; i++)
            {
                if (((CameraItem)lbCameras.Items[i]).Camera == select)
                {
                    lbCameras.SelectedIndex = i;
                }
            }
            // Without this, the grid could go on showing a camera whose row is no longer in the
            // list.
            if (lbCameras.SelectedIndex < 0)
            {
                pgCamera.SelectedObject = null;
            }
        }

        private void lbCameras_SelectedIndexChanged(object sender, EventArgs e)
        {
            CameraItem item = lbCameras.SelectedItem as CameraItem;
            pgCamera.SelectedObject = item == null ? null : item.Camera;
        }

        /// <summary>
        /// Rebuilding after each edit updates the row text, for example after a rename, and keeps
        /// the edited camera selected.
        /// </summary>
        private void pgCamera_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            PopulateCameraList(pgCamera.SelectedObject as Camera);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            Camera camera = new Camera();
            camera.ID = SiteDetails.GetNextCameraID();
            // For example, if GetNextCameraID returns 4, the new camera is named "Camera 4".
            camera.Name = "Camera " + camera.ID.ToString();
            camera.SiteDatabaseID = SiteDetails.DatabaseID;
            SiteDetails.Cameras.Add(camera);
            PopulateCameraList(camera);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            CameraItem item = lbCameras.SelectedItem as CameraItem;
            if (item != null && MessageBox.Show("Are you sure you want to delete camera '" + item.Camera.Name + "'?", "Delete Camera", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                SiteDetails.SetCameraDeleted(item.Camera.ID);
                // Passing null clears the selection, so the grid no longer shows the camera that
                // was just deleted.
                PopulateCameraList(null);
            }
        }

        private void InitializeComponent()
        {
            // The size comes first, so the anchored controls keep the distances laid out here.
            ClientSize = new Size(544, 347);
            lbCameras = new ListBox { Name = "lbCameras", Location = new Point(8, 8), Size = new Size(200, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left };
            pgCamera = new PropertyGrid { Name = "pgCamera", Location = new Point(216, 8), Size = new Size(320, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, ToolbarVisible = false };
            cbShowDeleted = new CheckBox { Name = "cbShowDeleted", Text = "Show deleted", Location = new Point(8, 316), Size = new Size(110, 20), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            Button btnAdd = new Button { Name = "btnAdd", Text = "Add", Location = new Point(216, 316), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            Button btnDelete = new Button { Name = "btnDelete", Text = "Delete", Location = new Point(297, 316), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            Button btnClose = new Button { Name = "btnClose", Text = "Close", Location = new Point(461, 316), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.OK };
            lbCameras.SelectedIndexChanged += lbCameras_SelectedIndexChanged;
            pgCamera.PropertyValueChanged += pgCamera_PropertyValueChanged;
            cbShowDeleted.CheckedChanged += (s, e) => PopulateCameraList(pgCamera.SelectedObject as Camera);
            btnAdd.Click += btnAdd_Click;
            btnDelete.Click += btnDelete_Click;
            Controls.AddRange(new Control[] { lbCameras, pgCamera, cbShowDeleted, btnAdd, btnDelete, btnClose });
            AcceptButton = btnClose;
            CancelButton = btnClose;
            StartPosition = FormStartPosition.CenterParent;
            Name = "CameraListForm";
        }

        /// <summary>
        /// Wraps a camera so the list box shows its ToString text. For example, a deleted camera
        /// with ID 3 named Gate shows as "3: Gate (deleted)".
        /// </summary>
        protected class CameraItem
        {
            public Camera Camera;
            public CameraItem(Camera camera) { Camera = camera; }
            public override string ToString()
            {
                return Camera.ID.ToString() + ": " + Camera.Name + (Camera.Deleted ? " (deleted)" : "");
            }
        }
    }
}
