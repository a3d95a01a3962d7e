/*
 * Asks for the login of a database administrator account, used once to create a missing database
 * (MySQLDetectionDatabaseUpdate.CheckDatabase and the central database start-up). The values are
 * returned through UserName and Password and are not stored.
 */
using System;
using System.Windows.Forms;

namespace LPRCommon.UI.Database
{
    public class DatabaseLoginDetailsForm : Form
    {
        protected TextBox tbUserName;
        protected TextBox tbPassword;

        public string UserName { get; set; }
        public string Password { get; set; }

        public DatabaseLoginDetailsForm()
        {
            UserName = "root";
            Password = "";
            SimpleFormLayout.SetupDialog(this, "Database Administrator Login", 400, 130);
            SimpleFormLayout.AddLabel(this, 0, "Enter an account that may create databases:", 10, 380);
            tbUserName = SimpleFormLayout.AddTextRow(this, 1, "User Name", UserName);
            tbPassword = SimpleFormLayout.AddTextRow(this, 2, "Password", Password, true);
            SimpleFormLayout.AddOkCancel(this, btnOK_Click);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            UserName = tbUserName.Text;
            Password = tbPassword.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
