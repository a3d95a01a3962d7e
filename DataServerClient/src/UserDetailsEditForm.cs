/*
 * A Windows Forms dialog that shows one UserDetails record, lets the operator edit its profile
 * fields and permission flags, and writes them back into that same object on Save. The constructor
 * copies the stored values into the text boxes and check boxes. Because the CheckedChanged
 * handlers are wired by then, each assignment already applies the form's permission rules. The
 * handlers keep the boxes consistent: an "All" box ticks and locks its level boxes, an update
 * level also ticks the matching view level, and VOI encryption clears and locks every update box.
 * The caller reads DialogResult to learn whether the record was saved, and the form turns
 * read-only when the logged-in user lacks the UpdateUser permission.
 */
using LPRCommon.Database;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataServerClient
{
	public class UserDetailsEditForm : Form
	{
		/// <summary>
		/// The record being edited. It may be null, in which case the form opens with blank fields
		/// and Save writes nothing. Save assigns the edited values into it, and Cancel never
		/// touches it.
		/// </summary>
		private UserDetails User;
		private System.ComponentModel.IContainer components;
		private Label label1;
		private TextBox tbUsername;
		private Label label2;
		private TextBox tbFullname;
		private Button btnSave;
		private Button btnCancel;
		private CheckBox cbActive;
		private Label label3;
		private TextBox tbEmail;
		private Label label4;
		private TextBox tbPassword;
		/// <summary>
		/// Outer permissions box. Disabling it in read-only mode also disables every nested check
		/// box, including both VOI group boxes, because a container's Enabled state applies to its
		/// child controls.
		/// </summary>
		private GroupBox gbPermissions;
		private CheckBox cbSearchDatabase;
		private CheckBox cbUpdateUser;
		private CheckBox cbUserList;
		private CheckBox cbUpdateExternalVOIList;
		private CheckBox cbVerifyVehicle;
		private CheckBox cbUpdateNotification;
		private CheckBox cbGetNotificationList;
		private CheckBox cbGetVOIList_L1;
		private CheckBox cbGetDetectionFrame;
		private CheckBox cbRecordDetections;
		private CheckBox cbReceiveNotifications;
		/// <summary>
		/// "View Vehicles of Interest" group, holding cbGetAllVOIList and the twelve view boxes for
		/// levels 0 to 10 and Residents.
		/// </summary>
		private GroupBox groupBox1;
		private CheckBox cbGetVOIList_L2;
		private CheckBox cbGetVOIList_L3;
		private CheckBox cbGetVOIList_L4;
		private CheckBox cbGetVOIList_Residents;
		/// <summary>
		/// Loaded from the GetVOIList permission, but on Save it is recomputed from the twelve view
		/// level boxes rather than taken as the user left it.
		/// </summary>
		private CheckBox cbGetAllVOIList;
		private CheckBox cbViewExternalVOIList;
		/// <summary>
		/// "Update Vehicles of Interest" group, holding cbUpdateAllVOIList and the twelve update
		/// level boxes.
		/// </summary>
		private GroupBox groupBox2;
		private CheckBox cbUpdateVOIList_L1;
		private CheckBox cbUpdateVOIList_L2;
		private CheckBox cbUpdateVOIList_L3;
		private CheckBox cbUpdateVOIList_L4;
		private CheckBox cbUpdateVOIList_Residents;
		private CheckBox cbUpdateAllVOIList;
		private CheckBox cbUpdateEmailTemplates;
		private CheckBox cbUpdateContacts;
		private CheckBox cbUpdateVOIList_L10;
		private CheckBox cbUpdateVOIList_L9;
		private CheckBox cbUpdateVOIList_L8;
		private CheckBox cbUpdateVOIList_L7;
		private CheckBox cbUpdateVOIList_L6;
		private CheckBox cbUpdateVOIList_L5;
		private CheckBox cbGetVOIList_L10;
		private CheckBox cbGetVOIList_L9;
		private CheckBox cbGetVOIList_L8;
		private CheckBox cbGetVOIList_L7;
		private CheckBox cbGetVOIList_L6;
		private CheckBox cbGetVOIList_L5;
		private CheckBox cbUpdateVOIList_L0;
		private CheckBox cbGetVOIList_L0;
		private CheckBox cbViewResidentsInSearch;
		/// <summary>
		/// Ticking this box clears and disables every update-VOI box (see
		/// cbEncryptVOI_CheckedChanged).
		/// </summary>
		private CheckBox cbEncryptVOI;
		private CheckBox cbVOIExport;
		private Label label5;
		private TextBox tbPhoneNumber;
		private CheckBox cbSeldelorRegistered;
		private CheckBox cbRemoteDataserverMonitor;
		private Label label6;
		/// <summary>
		/// Only digits and control keys are accepted by tbPin_KeyPress. On Save it must be empty or
		/// at least six characters long.
		/// </summary>
		private TextBox tbPin;
		private CheckBox cbReporting;
		/// <summary>
		/// Hidden in the constructor, yet still loaded and saved. Its stored permission therefore
		/// passes through the form unchanged.
		/// </summary>
		private CheckBox cbDataServerConfiguration;
		private CheckBox cbUpdateIgnoreList;

		/// <summary>
		/// Fills the controls from user, then applies the read-only lock if the current user cannot
		/// update users.
		/// </summary>
		public UserDetailsEditForm(UserDetails user)
		{
			// Must run first: it creates the controls and attaches the CheckedChanged handlers, so
			// the loads below trigger those handlers.
			InitializeComponent();
			User = user;
      cbDataServerConfiguration.Visible = false;
      if (User != null)
			{
				cbActive.Checked = User.Active;
				tbUsername.Text = User.Username;
				tbFullname.Text = User.Fullname;
				tbPassword.Text = User.Password;
				tbEmail.Text = User.Email;
				tbPhoneNumber.Text = User.TelephoneNumber;
				cbSeldelorRegistered.Checked = User.IsSeldelorRegistered;
				tbPin.Text = User.Pin;
				// An ID other than -1 locks the username field. With -1 it stays editable.
				if (user.ID != -1)

				{
					tbUsername.Enabled = false;
				}
				// Order matters here. View levels are loaded before update levels, so a stored
				// update level that is true ticks its view level through its handler, even if the
				// view flag was stored false. For example, UpdateVOIList_L3 true with
				// GetVOIList_L3 false shows both boxes ticked, and Save then stores both as true.
				cbSearchDatabase.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetSearchResults);
				cbUpdateUser.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateUser);
				cbUserList.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetUserList);
				cbUpdateExternalVOIList.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateExternalVOIListEntries);
				cbViewExternalVOIList.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetExternalVOIListEntries);
				cbVerifyVehicle.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.VerifyDetection);
				cbUpdateNotification.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateNotification);
				cbGetNotificationList.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetNotificationList);
				cbGetAllVOIList.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList);
				cbGetVOIList_L0.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L0);
				cbGetVOIList_L1.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L1);
				cbGetVOIList_L2.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L2);
				cbGetVOIList_L3.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L3);
				cbGetVOIList_L4.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L4);
				cbGetVOIList_L5.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L5);
				cbGetVOIList_L6.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L6);
				cbGetVOIList_L7.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L7);
				cbGetVOIList_L8.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L8);
				cbGetVOIList_L9.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L9);
				cbGetVOIList_L10.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L10);
				cbGetVOIList_Residents.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetVOIList_Resident);
				cbGetDetectionFrame.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.GetFrameImage);
				cbRecordDetections.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.RecordDetections);
				cbReceiveNotifications.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.ReceiveAlerts);
				cbUpdateAllVOIList.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList);
				cbUpdateVOIList_L0.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L0);
				cbUpdateVOIList_L1.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L1);
				cbUpdateVOIList_L2.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L2);
				cbUpdateVOIList_L3.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L3);
				cbUpdateVOIList_L4.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L4);
				cbUpdateVOIList_L5.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L5);
				cbUpdateVOIList_L6.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L6);
				cbUpdateVOIList_L7.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L7);
				cbUpdateVOIList_L8.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L8);
				cbUpdateVOIList_L9.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L9);
				cbUpdateVOIList_L10.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L10);
				cbUpdateVOIList_Residents.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_Resident);
				cbUpdateEmailTemplates.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateMailTemplates);
				cbUpdateContacts.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateContacts);
				cbViewResidentsInSearch.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.ViewResidentsInSearch);
				// Loaded after the update levels. If this flag is true, its handler clears every
				// update box that was just loaded.
				cbEncryptVOI.Checked = user.GetPermission(DetectionDatabase.PermissionEnum.EncryptVehiclesOfInterest);
				cbVOIExport.Checked = user.GetPermission(DetectionDatabase.PermissionEnum.ExportVehiclesOfInterest);
				cbRemoteDataserverMonitor.Checked = user.GetPermission(DetectionDatabase.PermissionEnum.DataServerMonitor);
				 cbReporting.Checked = user.GetPermission(DetectionDatabase.PermissionEnum.ReportRequest);
				cbDataServerConfiguration.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.DataServerConfigure);
        cbUpdateIgnoreList.Checked = User.GetPermission(DetectionDatabase.PermissionEnum.UpdateIgnoreList);

				// Called directly because assigning a value a box already holds raises no
				// CheckedChanged. This applies the "All" enable and tick rules to whatever state
				// was loaded.
				checkBox1_CheckedChanged(null, null);
				cbUpdateVOIList_CheckedChanged(null, null);
			}
			// Without UpdateUser the dialog becomes a viewer: Save is hidden so the record can't
			// be written back, and Cancel is relabelled Close.
			if (!Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateUser))
			{
				btnSave.Visible = false;
				btnCancel.Text = "Close";
				gbPermissions.Enabled = false;
				cbActive.Enabled = false;
				tbUsername.Enabled = false;
				tbFullname.Enabled = false;
				tbPassword.Enabled = false;
				tbEmail.Enabled = false;
			}
		}

		/// <summary>
		/// Closes with DialogResult.Cancel and leaves User untouched.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}


		/// <summary>
		/// Validates the input, copies every field and permission box into User, and closes with
		/// OK. A failed check shows a message and keeps the dialog open with nothing written.
		/// </summary>
		private void btnSave_Click(object sender, EventArgs e)
		{
			// Ticking "Seldelor Verifier" requires a non-empty telephone text. The content is not
			// checked further.
			if (cbSeldelorRegistered.Checked && tbPhoneNumber.Text.Length == 0)
			{
				MessageBox.Show("A 'Seldelor Verifier' user requires a valid telephone number.");
				return;
			}
			// The PIN may be left empty. Otherwise it must be at least six characters: "12345" is
			// rejected, while "" and "123456" pass.
			if (tbPin.Text.Length > 0 && tbPin.Text.Length < 6)
			{
				MessageBox.Show("The PIN number has to be 6 numbers or more.");
				return;
			}
			if (User != null)
			{
				User.Active = cbActive.Checked;
				User.Username = tbUsername.Text;
				User.Fullname = tbFullname.Text;
				User.TelephoneNumber = tbPhoneNumber.Text;
				User.IsSeldelorRegistered = cbSeldelorRegistered.Checked;
				User.Pin = tbPin.Text;
				User.Password = tbPassword.Text;
				User.Email = tbEmail.Text;
				// The two "All" flags are derived, not taken as shown. Each becomes true only when
				// all twelve of its level boxes are ticked. If Levels 0 to 10 are ticked but
				// Residents is not, the flag saves false. Unticking "All" while leaving all twelve
				// levels ticked saves it as true again. These assignments raise the "All"
				// handlers, and they must come before the SetPermission calls so the saved
				// GetVOIList and UpdateVOIList flags match the level boxes.
				cbGetAllVOIList.Checked = (cbGetVOIList_L0.Checked && cbGetVOIList_L1.Checked && cbGetVOIList_L2.Checked && cbGetVOIList_L3.Checked && cbGetVOIList_L4.Checked && cbGetVOIList_L5.Checked && cbGetVOIList_L6.Checked && cbGetVOIList_L7.Checked && cbGetVOIList_L8.Checked && cbGetVOIList_L9.Checked && cbGetVOIList_L10.Checked && cbGetVOIList_Residents.Checked);
				cbUpdateAllVOIList.Checked = (cbUpdateVOIList_L0.Checked && cbUpdateVOIList_L1.Checked && cbUpdateVOIList_L2.Checked && cbUpdateVOIList_L3.Checked && cbUpdateVOIList_L4.Checked && cbUpdateVOIList_L5.Checked && cbUpdateVOIList_L6.Checked && cbUpdateVOIList_L7.Checked && cbUpdateVOIList_L8.Checked && cbUpdateVOIList_L9.Checked && cbUpdateVOIList_L10.Checked && cbUpdateVOIList_Residents.Checked);
				// Each box maps to exactly one PermissionEnum value. Adding a permission needs a
				// matching line here and one in the constructor, or it will not round-trip.
				User.SetPermission(DetectionDatabase.PermissionEnum.GetSearchResults, cbSearchDatabase.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateUser, cbUpdateUser.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetUserList, cbUserList.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateExternalVOIListEntries, cbUpdateExternalVOIList.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.VerifyDetection, cbVerifyVehicle.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateNotification, cbUpdateNotification.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetNotificationList, cbGetNotificationList.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList, cbGetAllVOIList.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L0, cbGetVOIList_L0.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L1, cbGetVOIList_L1.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L2, cbGetVOIList_L2.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L3, cbGetVOIList_L3.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L4, cbGetVOIList_L4.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L5, cbGetVOIList_L5.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L6, cbGetVOIList_L6.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L7, cbGetVOIList_L7.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L8, cbGetVOIList_L8.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L9, cbGetVOIList_L9.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_L10, cbGetVOIList_L10.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetVOIList_Resident, cbGetVOIList_Residents.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetFrameImage, cbGetDetectionFrame.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.RecordDetections, cbRecordDetections.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.ReceiveAlerts, cbReceiveNotifications.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.GetExternalVOIListEntries, cbViewExternalVOIList.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList, cbUpdateAllVOIList.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L0, cbUpdateVOIList_L0.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L1, cbUpdateVOIList_L1.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L2, cbUpdateVOIList_L2.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L3, cbUpdateVOIList_L3.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L4, cbUpdateVOIList_L4.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L5, cbUpdateVOIList_L5.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L6, cbUpdateVOIList_L6.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L7, cbUpdateVOIList_L7.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L8, cbUpdateVOIList_L8.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L9, cbUpdateVOIList_L9.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L10, cbUpdateVOIList_L10.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_Resident, cbUpdateVOIList_Residents.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateMailTemplates, cbUpdateEmailTemplates.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.UpdateContacts, cbUpdateContacts.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.ViewResidentsInSearch, cbViewResidentsInSearch.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.EncryptVehiclesOfInterest, cbEncryptVOI.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.ExportVehiclesOfInterest, cbVOIExport.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.DataServerMonitor, cbRemoteDataserverMonitor.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.ReportRequest, cbReporting.Checked);
				User.SetPermission(DetectionDatabase.PermissionEnum.DataServerConfigure, cbDataServerConfiguration.Checked);
        User.SetPermission(DetectionDatabase.PermissionEnum.UpdateIgnoreList, cbUpdateIgnoreList.Checked);
			}
			// Returns OK even when User is null and nothing was written.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Handler for the view "All" box, also called directly from the constructor. While "All"
		/// is ticked, all twelve view level boxes are ticked and disabled. Unticking it only
		/// re-enables them and leaves their ticks as they were.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L0.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L1.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L2.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L3.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L4.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L5.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L6.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L7.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L8.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L9.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_L10.Enabled = !cbGetAllVOIList.Checked;
			cbGetVOIList_Residents.Enabled = !cbGetAllVOIList.Checked;
			if (cbGetAllVOIList.Checked)
			{
				cbGetVOIList_L0.Checked = true;
				cbGetVOIList_L1.Checked = true;
				cbGetVOIList_L2.Checked = true;
				cbGetVOIList_L3.Checked = true;
				cbGetVOIList_L4.Checked = true;
				cbGetVOIList_L5.Checked = true;
				cbGetVOIList_L6.Checked = true;
				cbGetVOIList_L7.Checked = true;
				cbGetVOIList_L8.Checked = true;
				cbGetVOIList_L9.Checked = true;
				cbGetVOIList_L10.Checked = true;
				cbGetVOIList_Residents.Checked = true;
			}
		}

		/// <summary>
		/// Handler for the update "All" box. Ticking it also ticks view "All" through the OR below,
		/// and that assignment raises the view handler in turn. Unticking it never unticks view
		/// "All".
		/// </summary>
		private void cbUpdateVOIList_CheckedChanged(object sender, EventArgs e)
		{
			cbGetAllVOIList.Checked = cbUpdateAllVOIList.Checked || cbGetAllVOIList.Checked;


			cbUpdateVOIList_L0.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L1.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L2.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L3.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L4.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L5.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L6.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L7.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L8.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L9.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_L10.Enabled = !cbUpdateAllVOIList.Checked;
			cbUpdateVOIList_Residents.Enabled = !cbUpdateAllVOIList.Checked;
			// Each of these assignments that changes a box raises that level's handler, which also
			// ticks the matching view level.
			if (cbUpdateAllVOIList.Checked)
			{
				cbUpdateVOIList_L0.Checked = true;
				cbUpdateVOIList_L1.Checked = true;
				cbUpdateVOIList_L2.Checked = true;
				cbUpdateVOIList_L3.Checked = true;
				cbUpdateVOIList_L4.Checked = true;
				cbUpdateVOIList_L5.Checked = true;
				cbUpdateVOIList_L6.Checked = true;
				cbUpdateVOIList_L7.Checked = true;
				cbUpdateVOIList_L8.Checked = true;
				cbUpdateVOIList_L9.Checked = true;
				cbUpdateVOIList_L10.Checked = true;
				cbUpdateVOIList_Residents.Checked = true;
			}
		}

		/// <summary>
		/// Enforces that update access to a level implies view access. The OR can only turn the
		/// view box on. Unticking the update box leaves the view box as it is, and if the view box
		/// is already ticked the assignment changes nothing and raises no event. The handlers for
		/// levels 1 to 10 and Residents below follow the same rule.
		/// </summary>
		private void cbUpdateVOIList_L0_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L0.Checked = cbUpdateVOIList_L0.Checked || cbGetVOIList_L0.Checked;

		}

		private void cbUpdateVOIList_L1_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L1.Checked = cbUpdateVOIList_L1.Checked || cbGetVOIList_L1.Checked;
		}

		private void cbUpdateVOIList_L2_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L2.Checked = cbUpdateVOIList_L2.Checked || cbGetVOIList_L2.Checked;

		}

		private void cbUpdateVOIList_L3_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L3.Checked = cbUpdateVOIList_L3.Checked || cbGetVOIList_L3.Checked;

		}

		private void cbUpdateVOIList_L4_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L4.Checked = cbUpdateVOIList_L4.Checked || cbGetVOIList_L4.Checked;

		}



		private void cbUpdateVOIList_L5_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L5.Checked = cbUpdateVOIList_L5.Checked || cbGetVOIList_L5.Checked;
		}

		private void cbUpdateVOIList_L6_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L6.Checked = cbUpdateVOIList_L6.Checked || cbGetVOIList_L6.Checked;

		}

		private void cbUpdateVOIList_L7_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L7.Checked = cbUpdateVOIList_L7.Checked || cbGetVOIList_L7.Checked;

		}

		private void cbUpdateVOIList_L8_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L8.Checked = cbUpdateVOIList_L8.Checked || cbGetVOIList_L8.Checked;

		}

		private void cbUpdateVOIList_L9_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L9.Checked = cbUpdateVOIList_L9.Checked || cbGetVOIList_L9.Checked;
		}

		private void cbUpdateVOIList_L10_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_L10.Checked = cbUpdateVOIList_L10.Checked || cbGetVOIList_L10.Checked;

		}

		private void cbUpdateVOIList_Residents_CheckedChanged(object sender, EventArgs e)
		{
			cbGetVOIList_Residents.Checked = cbUpdateVOIList_Residents.Checked || cbGetVOIList_Residents.Checked;
		}

		private void cbGetVOIList_L4_CheckedChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Ticking encryption clears every update box, "All" first, and then disables them all. The
		/// Enabled lines must come after the unchecks: clearing "All" runs
		/// cbUpdateVOIList_CheckedChanged, which re-enables the level boxes. View boxes stay
		/// ticked, since the level handlers only ever add view access. Unticking encryption
		/// re-enables the update boxes but does not restore their earlier ticks.
		/// </summary>
		private void cbEncryptVOI_CheckedChanged(object sender, EventArgs e)
		{
			if (cbEncryptVOI.Checked)
			{
				cbUpdateAllVOIList.Checked = false;
				cbUpdateVOIList_L0.Checked = false;
				cbUpdateVOIList_L1.Checked = false;
				cbUpdateVOIList_L2.Checked = false;
				cbUpdateVOIList_L3.Checked = false;
				cbUpdateVOIList_L4.Checked = false;
				cbUpdateVOIList_L5.Checked = false;
				cbUpdateVOIList_L6.Checked = false;
				cbUpdateVOIList_L7.Checked = false;
				cbUpdateVOIList_L8.Checked = false;
				cbUpdateVOIList_L9.Checked = false;
				cbUpdateVOIList_L10.Checked = false;
				cbUpdateVOIList_Residents.Checked = false;
				cbUpdateAllVOIList.Checked = false;
			}

			cbUpdateAllVOIList.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L0.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L1.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L2.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L3.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L4.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L5.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L6.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L7.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L8.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L9.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_L10.Enabled = !cbEncryptVOI.Checked;
			cbUpdateVOIList_Residents.Enabled = !cbEncryptVOI.Checked;

		}

		/// <summary>
		/// Swallows any key that is neither a digit nor a control character, so typing is limited
		/// to digits while Backspace and other editing keys still work.
		/// </summary>
		private void tbPin_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		private void label4_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Disposes the component container when disposing is true, then lets the base Form release
		/// the controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and attaches the handlers. Only cbGetAllVOIList, cbUpdateAllVOIList,
		/// the update level boxes, cbEncryptVOI, the view boxes for levels 4 to 10, tbPin, label4
		/// and both buttons get handlers. The password box masks its input with '*'. Layout is
		/// suspended on the form and its group boxes while the controls are added, then resumed at
		/// the end.
		/// </summary>
		private void InitializeComponent()
		{
			label1 = new Label();
			tbUsername = new TextBox();
			label2 = new Label();
			tbFullname = new TextBox();
			btnSave = new Button();
			btnCancel = new Button();
			cbActive = new CheckBox();
			label3 = new Label();
			tbEmail = new TextBox();
			label4 = new Label();
			tbPassword = new TextBox();
			gbPermissions = new GroupBox();
			cbReporting = new CheckBox();
			cbDataServerConfiguration = new CheckBox();
			cbUpdateIgnoreList = new CheckBox();
			cbRemoteDataserverMonitor = new CheckBox();
			cbEncryptVOI = new CheckBox();
			cbVOIExport = new CheckBox();
			groupBox2 = new GroupBox();
			cbUpdateVOIList_L0 = new CheckBox();
			cbUpdateVOIList_L1 = new CheckBox();
			cbUpdateVOIList_L2 = new CheckBox();
			cbUpdateVOIList_L3 = new CheckBox();
			cbUpdateVOIList_L10 = new CheckBox();
			cbUpdateVOIList_L9 = new CheckBox();
			cbUpdateVOIList_L8 = new CheckBox();
			cbUpdateVOIList_L7 = new CheckBox();
			cbUpdateVOIList_L6 = new CheckBox();
			cbUpdateVOIList_L5 = new CheckBox();
			cbUpdateVOIList_L4 = new CheckBox();
			cbUpdateVOIList_Residents = new CheckBox();
			cbUpdateAllVOIList = new CheckBox();
			groupBox1 = new GroupBox();
			cbGetVOIList_L0 = new CheckBox();
			cbGetVOIList_L1 = new CheckBox();
			cbGetVOIList_L2 = new CheckBox();
			cbGetVOIList_L3 = new CheckBox();
			cbGetVOIList_L10 = new CheckBox();
			cbGetVOIList_L9 = new CheckBox();
			cbGetVOIList_L8 = new CheckBox();
			cbGetVOIList_L7 = new CheckBox();
			cbGetVOIList_L6 = new CheckBox();
			cbGetVOIList_L5 = new CheckBox();
			cbGetVOIList_L4 = new CheckBox();
			cbGetVOIList_Residents = new CheckBox();
			cbGetAllVOIList = new CheckBox();
			cbReceiveNotifications = new CheckBox();
			cbRecordDetections = new CheckBox();
			cbUpdateUser = new CheckBox();
			cbUserList = new CheckBox();
			cbUpdateEmailTemplates = new CheckBox();
			cbUpdateContacts = new CheckBox();
			cbViewExternalVOIList = new CheckBox();
			cbUpdateExternalVOIList = new CheckBox();
			cbVerifyVehicle = new CheckBox();
			cbUpdateNotification = new CheckBox();
			cbGetNotificationList = new CheckBox();
			cbViewResidentsInSearch = new CheckBox();
			cbGetDetectionFrame = new CheckBox();
			cbSearchDatabase = new CheckBox();
			label5 = new Label();
			tbPhoneNumber = new TextBox();
			cbSeldelorRegistered = new CheckBox();
			label6 = new Label();
			tbPin = new TextBox();
			gbPermissions.SuspendLayout();
			groupBox2.SuspendLayout();
			groupBox1.SuspendLayout();
			SuspendLayout();
			// label1
			label1.AutoSize = true;
			label1.Location = new Point(9, 14);
			label1.Name = "label1";
			label1.Size = new Size(55, 13);
			label1.TabIndex = 0;
			label1.Text = "Username";
			// tbUsername
			tbUsername.Location = new Point(73, 11);
			tbUsername.Name = "tbUsername";
			tbUsername.Size = new Size(115, 20);
			tbUsername.TabIndex = 0;
			// label2
			label2.AutoSize = true;
			label2.Location = new Point(9, 40);
			label2.Name = "label2";
			label2.Size = new Size(49, 13);
			label2.TabIndex = 0;
			label2.Text = "Fullname";
			// tbFullname
			tbFullname.Location = new Point(73, 37);
			tbFullname.Name = "tbFullname";
			tbFullname.Size = new Size(115, 20);
			tbFullname.TabIndex = 3;
			// btnSave
			btnSave.Location = new Point(399, 60);
			btnSave.Name = "btnSave";
			btnSave.Size = new Size(75, 23);
			btnSave.TabIndex = 9;
			btnSave.Text = "Save";
			btnSave.UseVisualStyleBackColor = true;
			btnSave.Click += new EventHandler(btnSave_Click);
			// btnCancel
			btnCancel.Location = new Point(480, 61);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 6;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new EventHandler(btnCancel_Click);
			// cbActive
			cbActive.AutoSize = true;
			cbActive.Location = new Point(329, 65);
			cbActive.Name = "cbActive";
			cbActive.Size = new Size(56, 17);
			cbActive.TabIndex = 7;
			cbActive.Text = "Active";
			cbActive.UseVisualStyleBackColor = true;
			// label3
			label3.AutoSize = true;
			label3.Location = new Point(206, 43);
			label3.Name = "label3";
			label3.Size = new Size(32, 13);
			label3.TabIndex = 0;
			label3.Text = "Email";
			// tbEmail
			tbEmail.Location = new Point(270, 40);
			tbEmail.Name = "tbEmail";
			tbEmail.Size = new Size(115, 20);
			tbEmail.TabIndex = 4;
			// label4
			label4.AutoSize = true;
			label4.Location = new Point(206, 14);
			label4.Name = "label4";
			label4.Size = new Size(53, 13);
			label4.TabIndex = 0;
			label4.Text = "Password";
			label4.Click += new EventHandler(label4_Click);
			// tbPassword
			tbPassword.Location = new Point(270, 11);
			tbPassword.Name = "tbPassword";
			tbPassword.PasswordChar = '*';
			tbPassword.Size = new Size(115, 20);
			tbPassword.TabIndex = 1;
			// gbPermissions
			gbPermissions.Controls.Add(cbReporting);
			gbPermissions.Controls.Add(cbDataServerConfiguration);
			gbPermissions.Controls.Add(cbUpdateIgnoreList);
			gbPermissions.Controls.Add(cbRemoteDataserverMonitor);
			gbPermissions.Controls.Add(cbEncryptVOI);
			gbPermissions.Controls.Add(cbVOIExport);
			gbPermissions.Controls.Add(groupBox2);
			gbPermissions.Controls.Add(groupBox1);
			gbPermissions.Controls.Add(cbReceiveNotifications);
			gbPermissions.Controls.Add(cbRecordDetections);
			gbPermissions.Controls.Add(cbUpdateUser);
			gbPermissions.Controls.Add(cbUserList);
			gbPermissions.Controls.Add(cbUpdateEmailTemplates);
			gbPermissions.Controls.Add(cbUpdateContacts);
			gbPermissions.Controls.Add(cbViewExternalVOIList);
			gbPermissions.Controls.Add(cbUpdateExternalVOIList);
			gbPermissions.Controls.Add(cbVerifyVehicle);
			gbPermissions.Controls.Add(cbUpdateNotification);
			gbPermissions.Controls.Add(cbGetNotificationList);
			gbPermissions.Controls.Add(cbViewResidentsInSearch);
			gbPermissions.Controls.Add(cbGetDetectionFrame);
			gbPermissions.Controls.Add(cbSearchDatabase);
			gbPermissions.Location = new Point(12, 97);
			gbPermissions.Name = "gbPermissions";
			gbPermissions.Size = new Size(590, 415);
			gbPermissions.TabIndex = 4;
			gbPermissions.TabStop = false;
			gbPermissions.Text = "Permissions";
			// cbReporting
			cbReporting.AutoSize = true;
			cbReporting.Location = new Point(16, 381);
			cbReporting.Name = "cbReporting";
			cbReporting.Size = new Size(72, 17);
			cbReporting.TabIndex = 15;
			cbReporting.Text = "Reporting";
			cbReporting.UseVisualStyleBackColor = true;
			// cbDataServerConfiguration
			cbDataServerConfiguration.AutoSize = true;
			cbDataServerConfiguration.Location = new Point(251, 381);
			cbDataServerConfiguration.Name = "cbDataServerConfiguration";
			cbDataServerConfiguration.Size = new Size(143, 17);
			cbDataServerConfiguration.TabIndex = 15;
			cbDataServerConfiguration.Text = "Dataserver Configuration";
			cbDataServerConfiguration.UseVisualStyleBackColor = true;
			// cbUpdateIgnoreList
			cbUpdateIgnoreList.AutoSize = true;
			cbUpdateIgnoreList.Location = new Point(413, 358);
			cbUpdateIgnoreList.Name = "cbUpdateIgnoreList";
			cbUpdateIgnoreList.Size = new Size(113, 17);
			cbUpdateIgnoreList.TabIndex = 15;
			cbUpdateIgnoreList.Text = "Update Ignore List";
			cbUpdateIgnoreList.UseVisualStyleBackColor = true;
			// cbRemoteDataserverMonitor
			cbRemoteDataserverMonitor.AutoSize = true;
			cbRemoteDataserverMonitor.Location = new Point(251, 358);
			cbRemoteDataserverMonitor.Name = "cbRemoteDataserverMonitor";
			cbRemoteDataserverMonitor.Size = new Size(116, 17);
			cbRemoteDataserverMonitor.TabIndex = 15;
			cbRemoteDataserverMonitor.Text = "Dataserver Monitor";
			cbRemoteDataserverMonitor.UseVisualStyleBackColor = true;
			// cbEncryptVOI
			cbEncryptVOI.AutoSize = true;
			cbEncryptVOI.Location = new Point(16, 358);
			cbEncryptVOI.Name = "cbEncryptVOI";
			cbEncryptVOI.Size = new Size(179, 17);
			cbEncryptVOI.TabIndex = 15;
			cbEncryptVOI.Text = "Number Plate Encryption on VOI";
			cbEncryptVOI.UseVisualStyleBackColor = true;
			cbEncryptVOI.CheckedChanged += new EventHandler(cbEncryptVOI_CheckedChanged);
			// cbVOIExport
			cbVOIExport.AutoSize = true;
			cbVOIExport.Location = new Point(16, 335);
			cbVOIExport.Name = "cbVOIExport";
			cbVOIExport.Size = new Size(113, 17);
			cbVOIExport.TabIndex = 14;
			cbVOIExport.Text = "Enable VOI Export";
			cbVOIExport.UseVisualStyleBackColor = true;
			// groupBox2
			groupBox2.Controls.Add(cbUpdateVOIList_L0);
			groupBox2.Controls.Add(cbUpdateVOIList_L1);
			groupBox2.Controls.Add(cbUpdateVOIList_L2);
			groupBox2.Controls.Add(cbUpdateVOIList_L3);
			groupBox2.Controls.Add(cbUpdateVOIList_L10);
			groupBox2.Controls.Add(cbUpdateVOIList_L9);
			groupBox2.Controls.Add(cbUpdateVOIList_L8);
			groupBox2.Controls.Add(cbUpdateVOIList_L7);
			groupBox2.Controls.Add(cbUpdateVOIList_L6);
			groupBox2.Controls.Add(cbUpdateVOIList_L5);
			groupBox2.Controls.Add(cbUpdateVOIList_L4);
			groupBox2.Controls.Add(cbUpdateVOIList_Residents);
			groupBox2.Controls.Add(cbUpdateAllVOIList);
			groupBox2.Location = new Point(413, 19);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new Size(164, 313);
			groupBox2.TabIndex = 17;
			groupBox2.TabStop = false;
			groupBox2.Text = "Update Vehicles of Interest";
			// cbUpdateVOIList_L0
			cbUpdateVOIList_L0.AutoSize = true;
			cbUpdateVOIList_L0.Location = new Point(17, 43);
			cbUpdateVOIList_L0.Name = "cbUpdateVOIList_L0";
			cbUpdateVOIList_L0.Size = new Size(61, 17);
			cbUpdateVOIList_L0.TabIndex = 1;
			cbUpdateVOIList_L0.Text = "Level 0";
			cbUpdateVOIList_L0.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L0.CheckedChanged += new EventHandler(cbUpdateVOIList_L0_CheckedChanged);
			// cbUpdateVOIList_L1
			cbUpdateVOIList_L1.AutoSize = true;
			cbUpdateVOIList_L1.Location = new Point(17, 65);
			cbUpdateVOIList_L1.Name = "cbUpdateVOIList_L1";
			cbUpdateVOIList_L1.Size = new Size(61, 17);
			cbUpdateVOIList_L1.TabIndex = 2;
			cbUpdateVOIList_L1.Text = "Level 1";
			cbUpdateVOIList_L1.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L1.CheckedChanged += new EventHandler(cbUpdateVOIList_L1_CheckedChanged);
			// cbUpdateVOIList_L2
			cbUpdateVOIList_L2.AutoSize = true;
			cbUpdateVOIList_L2.Location = new Point(17, 87);
			cbUpdateVOIList_L2.Name = "cbUpdateVOIList_L2";
			cbUpdateVOIList_L2.Size = new Size(61, 17);
			cbUpdateVOIList_L2.TabIndex = 3;
			cbUpdateVOIList_L2.Text = "Level 2";
			cbUpdateVOIList_L2.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L2.CheckedChanged += new EventHandler(cbUpdateVOIList_L2_CheckedChanged);
			// cbUpdateVOIList_L3
			cbUpdateVOIList_L3.AutoSize = true;
			cbUpdateVOIList_L3.Location = new Point(17, 109);
			cbUpdateVOIList_L3.Name = "cbUpdateVOIList_L3";
			cbUpdateVOIList_L3.Size = new Size(61, 17);
			cbUpdateVOIList_L3.TabIndex = 4;
			cbUpdateVOIList_L3.Text = "Level 3";
			cbUpdateVOIList_L3.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L3.CheckedChanged += new EventHandler(cbUpdateVOIList_L3_CheckedChanged);
			// cbUpdateVOIList_L10
			cbUpdateVOIList_L10.AutoSize = true;
			cbUpdateVOIList_L10.Location = new Point(17, 263);
			cbUpdateVOIList_L10.Name = "cbUpdateVOIList_L10";
			cbUpdateVOIList_L10.Size = new Size(67, 17);
			cbUpdateVOIList_L10.TabIndex = 11;
			cbUpdateVOIList_L10.Text = "Level 10";
			cbUpdateVOIList_L10.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L10.CheckedChanged += new EventHandler(cbUpdateVOIList_L10_CheckedChanged);
			// cbUpdateVOIList_L9
			cbUpdateVOIList_L9.AutoSize = true;
			cbUpdateVOIList_L9.Location = new Point(17, 241);
			cbUpdateVOIList_L9.Name = "cbUpdateVOIList_L9";
			cbUpdateVOIList_L9.Size = new Size(61, 17);
			cbUpdateVOIList_L9.TabIndex = 10;
			cbUpdateVOIList_L9.Text = "Level 9";
			cbUpdateVOIList_L9.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L9.CheckedChanged += new EventHandler(cbUpdateVOIList_L9_CheckedChanged);
			// cbUpdateVOIList_L8
			cbUpdateVOIList_L8.AutoSize = true;
			cbUpdateVOIList_L8.Location = new Point(17, 219);
			cbUpdateVOIList_L8.Name = "cbUpdateVOIList_L8";
			cbUpdateVOIList_L8.Size = new Size(61, 17);
			cbUpdateVOIList_L8.TabIndex = 9;
			cbUpdateVOIList_L8.Text = "Level 8";
			cbUpdateVOIList_L8.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L8.CheckedChanged += new EventHandler(cbUpdateVOIList_L8_CheckedChanged);
			// cbUpdateVOIList_L7
			cbUpdateVOIList_L7.AutoSize = true;
			cbUpdateVOIList_L7.Location = new Point(17, 197);
			cbUpdateVOIList_L7.Name = "cbUpdateVOIList_L7";
			cbUpdateVOIList_L7.Size = new Size(61, 17);
			cbUpdateVOIList_L7.TabIndex = 8;
			cbUpdateVOIList_L7.Text = "Level 7";
			cbUpdateVOIList_L7.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L7.CheckedChanged += new EventHandler(cbUpdateVOIList_L7_CheckedChanged);
			// cbUpdateVOIList_L6
			cbUpdateVOIList_L6.AutoSize = true;
			cbUpdateVOIList_L6.Location = new Point(17, 175);
			cbUpdateVOIList_L6.Name = "cbUpdateVOIList_L6";
			cbUpdateVOIList_L6.Size = new Size(61, 17);
			cbUpdateVOIList_L6.TabIndex = 7;
			cbUpdateVOIList_L6.Text = "Level 6";
			cbUpdateVOIList_L6.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L6.CheckedChanged += new EventHandler(cbUpdateVOIList_L6_CheckedChanged);
			// cbUpdateVOIList_L5
			cbUpdateVOIList_L5.AutoSize = true;
			cbUpdateVOIList_L5.Location = new Point(17, 153);
			cbUpdateVOIList_L5.Name = "cbUpdateVOIList_L5";
			cbUpdateVOIList_L5.Size = new Size(61, 17);
			cbUpdateVOIList_L5.TabIndex = 6;
			cbUpdateVOIList_L5.Text = "Level 5";
			cbUpdateVOIList_L5.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L5.CheckedChanged += new EventHandler(cbUpdateVOIList_L5_CheckedChanged);
			// cbUpdateVOIList_L4
			cbUpdateVOIList_L4.AutoSize = true;
			cbUpdateVOIList_L4.Location = new Point(17, 131);
			cbUpdateVOIList_L4.Name = "cbUpdateVOIList_L4";
			cbUpdateVOIList_L4.Size = new Size(61, 17);
			cbUpdateVOIList_L4.TabIndex = 5;
			cbUpdateVOIList_L4.Text = "Level 4";
			cbUpdateVOIList_L4.UseVisualStyleBackColor = true;
			cbUpdateVOIList_L4.CheckedChanged += new EventHandler(cbUpdateVOIList_L4_CheckedChanged);
			// cbUpdateVOIList_Residents
			cbUpdateVOIList_Residents.AutoSize = true;
			cbUpdateVOIList_Residents.Location = new Point(17, 285);
			cbUpdateVOIList_Residents.Name = "cbUpdateVOIList_Residents";
			cbUpdateVOIList_Residents.Size = new Size(73, 17);
			cbUpdateVOIList_Residents.TabIndex = 12;
			cbUpdateVOIList_Residents.Text = "Residents";
			cbUpdateVOIList_Residents.UseVisualStyleBackColor = true;
			cbUpdateVOIList_Residents.CheckedChanged += new EventHandler(cbUpdateVOIList_Residents_CheckedChanged);
			// cbUpdateAllVOIList
			cbUpdateAllVOIList.AutoSize = true;
			cbUpdateAllVOIList.Location = new Point(17, 20);
			cbUpdateAllVOIList.Name = "cbUpdateAllVOIList";
			cbUpdateAllVOIList.Size = new Size(37, 17);
			cbUpdateAllVOIList.TabIndex = 0;
			cbUpdateAllVOIList.Text = "All";
			cbUpdateAllVOIList.UseVisualStyleBackColor = true;
			cbUpdateAllVOIList.CheckedChanged += new EventHandler(cbUpdateVOIList_CheckedChanged);
			// groupBox1
			groupBox1.Controls.Add(cbGetVOIList_L0);
			groupBox1.Controls.Add(cbGetVOIList_L1);
			groupBox1.Controls.Add(cbGetVOIList_L2);
			groupBox1.Controls.Add(cbGetVOIList_L3);
			groupBox1.Controls.Add(cbGetVOIList_L10);
			groupBox1.Controls.Add(cbGetVOIList_L9);
			groupBox1.Controls.Add(cbGetVOIList_L8);
			groupBox1.Controls.Add(cbGetVOIList_L7);
			groupBox1.Controls.Add(cbGetVOIList_L6);
			groupBox1.Controls.Add(cbGetVOIList_L5);
			groupBox1.Controls.Add(cbGetVOIList_L4);
			groupBox1.Controls.Add(cbGetVOIList_Residents);
			groupBox1.Controls.Add(cbGetAllVOIList);
			groupBox1.Location = new Point(251, 20);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(146, 312);
			groupBox1.TabIndex = 16;
			groupBox1.TabStop = false;
			groupBox1.Text = "View Vehicles of Interest";
			// cbGetVOIList_L0
			cbGetVOIList_L0.AutoSize = true;
			cbGetVOIList_L0.Location = new Point(17, 42);
			cbGetVOIList_L0.Name = "cbGetVOIList_L0";
			cbGetVOIList_L0.Size = new Size(61, 17);
			cbGetVOIList_L0.TabIndex = 1;
			cbGetVOIList_L0.Text = "Level 0";
			cbGetVOIList_L0.UseVisualStyleBackColor = true;
			// cbGetVOIList_L1
			cbGetVOIList_L1.AutoSize = true;
			cbGetVOIList_L1.Location = new Point(17, 64);
			cbGetVOIList_L1.Name = "cbGetVOIList_L1";
			cbGetVOIList_L1.Size = new Size(61, 17);
			cbGetVOIList_L1.TabIndex = 2;
			cbGetVOIList_L1.Text = "Level 1";
			cbGetVOIList_L1.UseVisualStyleBackColor = true;
			// cbGetVOIList_L2
			cbGetVOIList_L2.AutoSize = true;
			cbGetVOIList_L2.Location = new Point(17, 86);
			cbGetVOIList_L2.Name = "cbGetVOIList_L2";
			cbGetVOIList_L2.Size = new Size(61, 17);
			cbGetVOIList_L2.TabIndex = 3;
			cbGetVOIList_L2.Text = "Level 2";
			cbGetVOIList_L2.UseVisualStyleBackColor = true;
			// cbGetVOIList_L3
			cbGetVOIList_L3.AutoSize = true;
			cbGetVOIList_L3.Location = new Point(17, 108);
			cbGetVOIList_L3.Name = "cbGetVOIList_L3";
			cbGetVOIList_L3.Size = new Size(61, 17);
			cbGetVOIList_L3.TabIndex = 4;
			cbGetVOIList_L3.Text = "Level 3";
			cbGetVOIList_L3.UseVisualStyleBackColor = true;
			// cbGetVOIList_L10
			cbGetVOIList_L10.AutoSize = true;
			cbGetVOIList_L10.Location = new Point(17, 262);
			cbGetVOIList_L10.Name = "cbGetVOIList_L10";
			cbGetVOIList_L10.Size = new Size(67, 17);
			cbGetVOIList_L10.TabIndex = 11;
			cbGetVOIList_L10.Text = "Level 10";
			cbGetVOIList_L10.UseVisualStyleBackColor = true;
			cbGetVOIList_L10.CheckedChanged += new EventHandler(cbGetVOIList_L4_CheckedChanged);
			// cbGetVOIList_L9
			cbGetVOIList_L9.AutoSize = true;
			cbGetVOIList_L9.Location = new Point(17, 240);
			cbGetVOIList_L9.Name = "cbGetVOIList_L9";
			cbGetVOIList_L9.Size = new Size(61, 17);
			cbGetVOIList_L9.TabIndex = 10;
			cbGetVOIList_L9.Text = "Level 9";
			cbGetVOIList_L9.UseVisualStyleBackColor = true;
			cbGetVOIList_L9.CheckedChanged += new EventHandler(cbGetVOIList_L4_CheckedChanged);
			// cbGetVOIList_L8
			cbGetVOIList_L8.AutoSize = true;
			cbGetVOIList_L8.Location = new Point(17, 218);
			cbGetVOIList_L8.Name = "cbGetVOIList_L8";
			cbGetVOIList_L8.Size = new Size(61, 17);
			cbGetVOIList_L8.TabIndex = 9;
			cbGetVOIList_L8.Text = "Level 8";
			cbGetVOIList_L8.UseVisualStyleBackColor = true;
			cbGetVOIList_L8.CheckedChanged += new EventHandler(cbGetVOIList_L4_CheckedChanged);
			// cbGetVOIList_L7
			cbGetVOIList_L7.AutoSize = true;
			cbGetVOIList_L7.Location = new Point(17, 196);
			cbGetVOIList_L7.Name = "cbGetVOIList_L7";
			cbGetVOIList_L7.Size = new Size(61, 17);
			cbGetVOIList_L7.TabIndex = 8;
			cbGetVOIList_L7.Text = "Level 7";
			cbGetVOIList_L7.UseVisualStyleBackColor = true;
			cbGetVOIList_L7.CheckedChanged += new EventHandler(cbGetVOIList_L4_CheckedChanged);
			// cbGetVOIList_L6
			cbGetVOIList_L6.AutoSize = true;
			cbGetVOIList_L6.Location = new Point(17, 174);
			cbGetVOIList_L6.Name = "cbGetVOIList_L6";
			cbGetVOIList_L6.Size = new Size(61, 17);
			cbGetVOIList_L6.TabIndex = 7;
			cbGetVOIList_L6.Text = "Level 6";
			cbGetVOIList_L6.UseVisualStyleBackColor = true;
			cbGetVOIList_L6.CheckedChanged += new EventHandler(cbGetVOIList_L4_CheckedChanged);
			// cbGetVOIList_L5
			cbGetVOIList_L5.AutoSize = true;
			cbGetVOIList_L5.Location = new Point(17, 152);
			cbGetVOIList_L5.Name = "cbGetVOIList_L5";
			cbGetVOIList_L5.Size = new Size(61, 17);
			cbGetVOIList_L5.TabIndex = 6;
			cbGetVOIList_L5.Text = "Level 5";
			cbGetVOIList_L5.UseVisualStyleBackColor = true;
			cbGetVOIList_L5.CheckedChanged += new EventHandler(cbGetVOIList_L4_CheckedChanged);
			// cbGetVOIList_L4
			cbGetVOIList_L4.AutoSize = true;
			cbGetVOIList_L4.Location = new Point(17, 130);
			cbGetVOIList_L4.Name = "cbGetVOIList_L4";
			cbGetVOIList_L4.Size = new Size(61, 17);
			cbGetVOIList_L4.TabIndex = 5;
			cbGetVOIList_L4.Text = "Level 4";
			cbGetVOIList_L4.UseVisualStyleBackColor = true;
			cbGetVOIList_L4.CheckedChanged += new EventHandler(cbGetVOIList_L4_CheckedChanged);
			// cbGetVOIList_Residents
			cbGetVOIList_Residents.AutoSize = true;
			cbGetVOIList_Residents.Location = new Point(17, 284);
			cbGetVOIList_Residents.Name = "cbGetVOIList_Residents";
			cbGetVOIList_Residents.Size = new Size(73, 17);
			cbGetVOIList_Residents.TabIndex = 12;
			cbGetVOIList_Residents.Text = "Residents";
			cbGetVOIList_Residents.UseVisualStyleBackColor = true;
			// cbGetAllVOIList
			cbGetAllVOIList.AutoSize = true;
			cbGetAllVOIList.Location = new Point(17, 20);
			cbGetAllVOIList.Name = "cbGetAllVOIList";
			cbGetAllVOIList.Size = new Size(37, 17);
			cbGetAllVOIList.TabIndex = 0;
			cbGetAllVOIList.Text = "All";
			cbGetAllVOIList.UseVisualStyleBackColor = true;
			cbGetAllVOIList.CheckedChanged += new EventHandler(checkBox1_CheckedChanged);
			// cbReceiveNotifications
			cbReceiveNotifications.AutoSize = true;
			cbReceiveNotifications.Location = new Point(16, 92);
			cbReceiveNotifications.Name = "cbReceiveNotifications";
			cbReceiveNotifications.Size = new Size(148, 17);
			cbReceiveNotifications.TabIndex = 3;
			cbReceiveNotifications.Text = "Receive alert notifications";
			cbReceiveNotifications.UseVisualStyleBackColor = true;
			// cbRecordDetections
			cbRecordDetections.AutoSize = true;
			cbRecordDetections.Location = new Point(16, 224);
			cbRecordDetections.Name = "cbRecordDetections";
			cbRecordDetections.Size = new Size(225, 17);
			cbRecordDetections.TabIndex = 9;
			cbRecordDetections.Text = "Record vehicle number plates in database";
			cbRecordDetections.UseVisualStyleBackColor = true;
			// cbUpdateUser
			cbUpdateUser.AutoSize = true;
			cbUpdateUser.Location = new Point(16, 202);
			cbUpdateUser.Name = "cbUpdateUser";
			cbUpdateUser.Size = new Size(117, 17);
			cbUpdateUser.TabIndex = 8;
			cbUpdateUser.Text = "Update user details";
			cbUpdateUser.UseVisualStyleBackColor = true;
			// cbUserList
			cbUserList.AutoSize = true;
			cbUserList.Location = new Point(16, 180);
			cbUserList.Name = "cbUserList";
			cbUserList.Size = new Size(104, 17);
			cbUserList.TabIndex = 7;
			cbUserList.Text = "View list of users";
			cbUserList.UseVisualStyleBackColor = true;
			// cbUpdateEmailTemplates
			cbUpdateEmailTemplates.AutoSize = true;
			cbUpdateEmailTemplates.Location = new Point(16, 290);
			cbUpdateEmailTemplates.Name = "cbUpdateEmailTemplates";
			cbUpdateEmailTemplates.Size = new Size(141, 17);
			cbUpdateEmailTemplates.TabIndex = 12;
			cbUpdateEmailTemplates.Text = "Update Email Templates";
			cbUpdateEmailTemplates.UseVisualStyleBackColor = true;
			// cbUpdateContacts
			cbUpdateContacts.AutoSize = true;
			cbUpdateContacts.Location = new Point(16, 312);
			cbUpdateContacts.Name = "cbUpdateContacts";
			cbUpdateContacts.Size = new Size(106, 17);
			cbUpdateContacts.TabIndex = 13;
			cbUpdateContacts.Text = "Update Contacts";
			cbUpdateContacts.UseVisualStyleBackColor = true;
			// cbViewExternalVOIList
			cbViewExternalVOIList.AutoSize = true;
			cbViewExternalVOIList.Location = new Point(16, 246);
			cbViewExternalVOIList.Name = "cbViewExternalVOIList";
			cbViewExternalVOIList.Size = new Size(195, 17);
			cbViewExternalVOIList.TabIndex = 10;
			cbViewExternalVOIList.Text = "View external vehicles of interest list";
			cbViewExternalVOIList.UseVisualStyleBackColor = true;
			// cbUpdateExternalVOIList
			cbUpdateExternalVOIList.AutoSize = true;
			cbUpdateExternalVOIList.Location = new Point(16, 268);
			cbUpdateExternalVOIList.Name = "cbUpdateExternalVOIList";
			cbUpdateExternalVOIList.Size = new Size(200, 17);
			cbUpdateExternalVOIList.TabIndex = 11;
			cbUpdateExternalVOIList.Text = "Setup external vehicles of interest list";
			cbUpdateExternalVOIList.UseVisualStyleBackColor = true;
			// cbVerifyVehicle
			cbVerifyVehicle.AutoSize = true;
			cbVerifyVehicle.Location = new Point(16, 158);
			cbVerifyVehicle.Name = "cbVerifyVehicle";
			cbVerifyVehicle.Size = new Size(139, 17);
			cbVerifyVehicle.TabIndex = 6;
			cbVerifyVehicle.Text = "Verify detected vehicles";
			cbVerifyVehicle.UseVisualStyleBackColor = true;
			// cbUpdateNotification
			cbUpdateNotification.AutoSize = true;
			cbUpdateNotification.Location = new Point(16, 136);
			cbUpdateNotification.Name = "cbUpdateNotification";
			cbUpdateNotification.Size = new Size(116, 17);
			cbUpdateNotification.TabIndex = 5;
			cbUpdateNotification.Text = "Modify notifications";
			cbUpdateNotification.UseVisualStyleBackColor = true;
			// cbGetNotificationList
			cbGetNotificationList.AutoSize = true;
			cbGetNotificationList.Location = new Point(16, 114);
			cbGetNotificationList.Name = "cbGetNotificationList";
			cbGetNotificationList.Size = new Size(135, 17);
			cbGetNotificationList.TabIndex = 4;
			cbGetNotificationList.Text = "View list of notifications";
			cbGetNotificationList.UseVisualStyleBackColor = true;
			// cbViewResidentsInSearch
			cbViewResidentsInSearch.AutoSize = true;
			cbViewResidentsInSearch.Location = new Point(16, 48);
			cbViewResidentsInSearch.Name = "cbViewResidentsInSearch";
			cbViewResidentsInSearch.Size = new Size(147, 17);
			cbViewResidentsInSearch.TabIndex = 1;
			cbViewResidentsInSearch.Text = "View Residents in Search";
			cbViewResidentsInSearch.UseVisualStyleBackColor = true;
			// cbGetDetectionFrame
			cbGetDetectionFrame.AutoSize = true;
			cbGetDetectionFrame.Location = new Point(16, 70);
			cbGetDetectionFrame.Name = "cbGetDetectionFrame";
			cbGetDetectionFrame.Size = new Size(117, 17);
			cbGetDetectionFrame.TabIndex = 2;
			cbGetDetectionFrame.Text = "View vehicle image";
			cbGetDetectionFrame.UseVisualStyleBackColor = true;
			// cbSearchDatabase
			cbSearchDatabase.AutoSize = true;
			cbSearchDatabase.Location = new Point(16, 26);
			cbSearchDatabase.Name = "cbSearchDatabase";
			cbSearchDatabase.Size = new Size(107, 17);
			cbSearchDatabase.TabIndex = 0;
			cbSearchDatabase.Text = "Search database";
			cbSearchDatabase.UseVisualStyleBackColor = true;
			// label5
			label5.AutoSize = true;
			label5.Location = new Point(9, 66);
			label5.Name = "label5";
			label5.Size = new Size(58, 13);
			label5.TabIndex = 0;
			label5.Text = "Telephone";
			// tbPhoneNumber
			tbPhoneNumber.Location = new Point(73, 63);
			tbPhoneNumber.Name = "tbPhoneNumber";
			tbPhoneNumber.Size = new Size(115, 20);
			tbPhoneNumber.TabIndex = 5;
			// cbSeldelorRegistered
			cbSeldelorRegistered.AutoSize = true;
			cbSeldelorRegistered.Location = new Point(209, 65);
			cbSeldelorRegistered.Name = "cbSeldelorRegistered";
			cbSeldelorRegistered.Size = new Size(115, 17);
			cbSeldelorRegistered.TabIndex = 6;
			cbSeldelorRegistered.Text = "Seldelor Verifier";
			cbSeldelorRegistered.UseVisualStyleBackColor = true;
			// label6
			label6.AutoSize = true;
			label6.Location = new Point(396, 14);
			label6.Name = "label6";
			label6.Size = new Size(22, 13);
			label6.TabIndex = 0;
			label6.Text = "Pin";
			// tbPin
			tbPin.Location = new Point(460, 11);
			tbPin.Name = "tbPin";
			tbPin.Size = new Size(95, 20);
			tbPin.TabIndex = 2;
			tbPin.KeyPress += new KeyPressEventHandler(tbPin_KeyPress);
			// UserDetailsEditForm
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(611, 524);
			Controls.Add(gbPermissions);
			Controls.Add(cbSeldelorRegistered);
			Controls.Add(cbActive);
			Controls.Add(btnCancel);
			Controls.Add(btnSave);
			Controls.Add(tbPin);
			Controls.Add(tbPassword);
			Controls.Add(tbPhoneNumber);
			Controls.Add(label6);
			Controls.Add(tbEmail);
			Controls.Add(label4);
			Controls.Add(label5);
			Controls.Add(tbFullname);
			Controls.Add(label3);
			Controls.Add(tbUsername);
			Controls.Add(label2);
			Controls.Add(label1);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "UserDetailsEditForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Edit User Details";
			gbPermissions.ResumeLayout(false);
			gbPermissions.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
