/*
 * Remote Vehicles of Interest: the other data servers this data server copies VOI lists from
 * (getremotevoilist). Add and Edit open RemoteVOIListSiteForm and send the site with
 * updateremotevoilist; Delete sends it with Delete=yes, which also drops its copied list. View
 * Vehicles shows the copied list, which the data server keeps under the site's GUID; Download Now
 * asks the data server to fetch that list again (downloadremotelist). The list is read again after
 * each change.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.UI.ClientForms
{
    /// <summary>
    /// Every data server call goes through DataServerRequest.Post and ErrorMessage. A refusal or an
    /// exception is shown in a message box and the method reports false.
    /// </summary>
    public class RemoteVOIListForm : ItemListForm
    {
        protected DataServerConnectionConfig Config;
        /// <summary>
        /// The account that signs every request. It may be null until Load runs, and it stays null
        /// if the login lookup fails; RefreshSites then leaves the list empty.
        /// </summary>
        protected UserDetails CurrentUser;

        /// <summary>
        /// With no user given, Load looks one up from the connection profile's own username and
        /// password.
        /// </summary>
        public RemoteVOIListForm(DataServerConnectionConfig conf) : this(conf, null) { }

        public RemoteVOIListForm(DataServerConnectionConfig conf, UserDetails user)
        {
            Config = conf;
            CurrentUser = user;
            Text = "Remote Vehicles of Interest";
            SetColumns("Name", "Server", "Port", "Levels", "Last Update", "Status");
            AddButton("View Vehicles", (s, e) => ViewVehicles());
            AddButton("Download Now", (s, e) => DownloadNow());
            // The login lookup and the first read wait for Load, which runs before the window is
            // first shown.
            Load += (s, e) =>
            {
                if (CurrentUser == null)
                {
                    CurrentUser = LoginUser();
                }
                // For users without the UpdateExternalVOIListEntries permission, or when no user
                // was found, Add, Edit and Delete are hidden rather than disabled. View Vehicles
                // and Download Now stay visible.
                bool canUpdate = CurrentUser != null && CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateExternalVOIListEntries);
                btnAdd.Visible = canUpdate;
                btnEdit.Visible = canUpdate;
                btnDelete.Visible = canUpdate;
                RefreshSites();
            };
        }

        /// <summary>
        /// The user the profile logs in as, read from the data server (getuserdetails).
        /// </summary>
        private UserDetails LoginUser()
        {
            try
            {
                return LPRCommon.Networking.DataServerQueryClass.GetUserDetails(Config, Config.Username, Config.Password);
            }
            catch (Exception ex)
            {
                // Shows the inner exception's message when there is one, otherwise the exception's
                // own message.
                MessageBox.Show(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Clears the rows first, so after any failure the list is empty. Returns true only when
        /// the reply was parsed.
        /// </summary>
        public bool RefreshSites()
        {
            lvItems.Items.Clear();
            if (CurrentUser == null)
            {
                return false;
            }
            try
            {
                HttpResponseMessage reply = DataServerRequest.Post(Config, CurrentUser, "getremotevoilist");
                string error = DataServerRequest.ErrorMessage(reply);
                // A refusal code (wrong login, no permission, unlicensed) stops here, before the
                // reply body is parsed.
                if (error != null)
                {
                    MessageBox.Show(error);
                    return false;
                }
                foreach (RemoteVOIListSiteConfig site in DataServerRequest.ReadXml<List<RemoteVOIListSiteConfig>>(reply))
                {
                    // The Levels cell comes from LevelText, for example "L1,L3,Resident". A
                    // LastUpdate of DateTime.MinValue is shown as a blank cell.
                    AddRow(site, site.Name, site.Server, site.Port.ToString(), RemoteVOIListSiteForm.LevelText(site),
                        site.LastUpdate == DateTime.MinValue ? "" : site.LastUpdate.ToString("yyyy/MM/dd HH:mm"), site.LastUpdateStatus);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to read the remote VOI lists: " + ex.Message, ex);
                MessageBox.Show("Unable to connect to server.");
                return false;
            }
            // Clearing the rows dropped the selection, so the Edit and Delete state is recomputed.
            UpdateButtons();
            return true;
        }

        public bool SendSite(RemoteVOIListSiteConfig site, bool delete)
        {
            try
            {
                // The Delete field tells updateremotevoilist whether to save or remove the site.
                // The site itself travels as the XML file part named remotevoilistentry.
                Dictionary<string, string> fields = new Dictionary<string, string> { { "Delete", delete ? "yes" : "no" } };
                HttpResponseMessage reply = DataServerRequest.Post(Config, CurrentUser, "updateremotevoilist", fields, "remotevoilistentry", site);
                string error = DataServerRequest.ErrorMessage(reply);
                if (error != null)
                {
                    MessageBox.Show("Unable to save the remote list. " + error);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to update the remote VOI list: " + ex.Message, ex);
                MessageBox.Show("Unable to connect to server.");
                return false;
            }
        }

        protected override void AddItem()
        {
            RemoteVOIListSiteConfig site = new RemoteVOIListSiteConfig();
            // A new site gets its GUID before editing. The data server keeps the copied list under
            // this GUID, and Download Now and View Vehicles use it.
            site.GuidID = Guid.NewGuid();
            // Nothing is sent if the dialog is cancelled, and the list is read again only after a
            // successful send.
            if (RemoteVOIListSiteForm.Edit(site) && SendSite(site, false))
            {
                RefreshSites();
            }
        }

        protected override void EditItem()
        {
            RemoteVOIListSiteConfig site = SelectedTag as RemoteVOIListSiteConfig;
            // On OK, the dialog writes into the selected site object itself before it is sent.
            if (site != null && RemoteVOIListSiteForm.Edit(site) && SendSite(site, false))
            {
                RefreshSites();
            }
        }

        protected override void DeleteItem()
        {
            RemoteVOIListSiteConfig site = SelectedTag as RemoteVOIListSiteConfig;
            if (site != null && MessageBox.Show("Delete the remote list '" + site.Name + "'?", "Delete Remote List", MessageBoxButtons.YesNo) == DialogResult.Yes
                && SendSite(site, true))
            {
                RefreshSites();
            }
        }

        private void DownloadNow()
        {
            RemoteVOIListSiteConfig site = SelectedTag as RemoteVOIListSiteConfig;
            // Does nothing without a selected site or a user.
            if (site == null || CurrentUser == null)
            {
                return;
            }
            try
            {
                Dictionary<string, string> fields = new Dictionary<string, string> { { "GUID", site.GuidID.ToString() } };
                // Only the status code of the reply is checked; its body is not read.
                string error = DataServerRequest.ErrorMessage(DataServerRequest.Post(Config, CurrentUser, "downloadremotelist", fields));
                if (error != null)
                {
                    MessageBox.Show(error);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to request the remote VOI list download: " + ex.Message, ex);
                MessageBox.Show("Unable to connect to server.");
            }
            // The list is read again even after a failure, so the row's Last Update and Status
            // show what the data server now holds.
            RefreshSites();
        }

        private void ViewVehicles()
        {
            RemoteVOIListSiteConfig site = SelectedTag as RemoteVOIListSiteConfig;
            if (site != null && CurrentUser != null)
            {
                // The copied list to show is named by the site's GUID as a string.
                new VehiclesOfInterestDisplay(Config, CurrentUser, true, site.GuidID.ToString(), true).ShowDialog();
            }
        }
    }
}
