/*
 * User Management: the data server's users (getuserlist) with Add, Edit and Delete. Add and Edit
 * open UserDetailsEditForm on the user and send it back with updateuser; Delete sends the user
 * marked deleted, which drops it from the server's list. The list is read again after each change.
 * Talks to the data server of the current profile as the logged-in user.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Windows.Forms;
using DataServerClient;
using LPRCommon.Database;
using LPRCommon.UI.ClientForms;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Accounts.UI
{
    public class UserListForm : ItemListForm
    {
        public UserListForm()
        {
            Text = "User Management";
            SetColumns("Username", "Full Name", "Email", "Active");
            bool canUpdate = Program.CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateUser);
            btnAdd.Visible = canUpdate;
            btnDelete.Visible = canUpdate;
            btnEdit.Text = canUpdate ? "Edit" : "View";
            Load += (s, e) => RefreshUsers();
        }

        /// <summary>
        /// Reads the user list from the data server into the list view; false when it could not.
        /// </summary>
        public bool RefreshUsers()
        {
            lvItems.Items.Clear();
            try
            {
                HttpResponseMessage reply = DataServerRequest.Post(Program.Config.CurrentDataServerConfig, Program.CurrentUser, "getuserlist");
                string error = DataServerRequest.ErrorMessage(reply);
                if (error != null)
                {
                    MessageBox.Show(error);
                    return false;
                }
                foreach (UserDetails user in DataServerRequest.ReadXml<List<UserDetails>>(reply))
                {
                    AddRow(user, user.Username, user.Fullname, user.Email, user.Active ? "Yes" : "No");
                }
            }
            catch (System.Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to read the user list: " + ex.Message, ex);
                MessageBox.Show("Unable to connect to server.");
                return false;
            }
            UpdateButtons();
            return true;
        }

        /// <summary>
        /// Sends one user to the data server with updateuser; false when the server refused it.
        /// </summary>
        public bool SendUser(UserDetails user)
        {
            try
            {
                HttpResponseMessage reply = DataServerRequest.Post(Program.Config.CurrentDataServerConfig, Program.CurrentUser, "updateuser", null, "user", user);
                string error = DataServerRequest.ErrorMessage(reply);
                if (error != null)
                {
                    MessageBox.Show("Unable to save the user. " + error);
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to update the user: " + ex.Message, ex);
                MessageBox.Show("Unable to connect to server.");
                return false;
            }
        }

        protected override void AddItem()
        {
            UserDetails user = new UserDetails();
            if (new UserDetailsEditForm(user).ShowDialog() == DialogResult.OK && SendUser(user))
            {
                RefreshUsers();
            }
        }

        protected override void EditItem()
        {
            UserDetails user = SelectedTag as UserDetails;
            if (user != null && new UserDetailsEditForm(user).ShowDialog() == DialogResult.OK && SendUser(user))
            {
                RefreshUsers();
            }
        }

        protected override void DeleteItem()
        {
            UserDetails user = SelectedTag as UserDetails;
            if (user == null || MessageBox.Show("Delete the user '" + user.Username + "'?", "Delete User", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            user.Deleted = true;
            user.Active = false;
            if (SendUser(user))
            {
                RefreshUsers();
            }
        }
    }
}
