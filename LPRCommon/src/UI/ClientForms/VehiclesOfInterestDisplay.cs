/*
 * Vehicles of Interest: one VOI list of the data server (getvoilist), filtered by plate as the user
 * types. Add and Edit open VehicleOfInterestEditForm and send the vehicle with updatevoi; Delete
 * sends it marked for deletion; Import opens VehicleOfInterestImportForm. The list is read again
 * after each change. With viewonly, or for a copy of a remote site's list, or for a user without
 * VOI update rights, the list is read-only and vehicles open for viewing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Alerts;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Networking;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.UI.ClientForms
{
    /// <summary>
    /// Keeps a local copy of one VOI list in Vehicles. The list view shows only the vehicles that
    /// match the filter box, so typing filters again without asking the server.
    /// </summary>
    public class VehiclesOfInterestDisplay : ItemListForm
    {
        protected DataServerConnectionConfig Config;
        protected UserDetails CurrentUser;
        /// <summary>
        /// The list that is read and written; a new vehicle gets this name before it is sent.
        /// </summary>
        protected string ListName;
        /// <summary>
        /// Fixed in the constructor. It hides Add, Delete and Import and opens the edit form
        /// read-only.
        /// </summary>
        protected bool ViewOnly;
        /// <summary>
        /// Filled on the first Add or Edit and then kept for the form's lifetime; see
        /// GetAutoComplete.
        /// </summary>
        protected DBAutocompleteSuggestions AutoComplete;
        /// <summary>
        /// Never null: a null reply becomes an empty list, and a failed read keeps the previous
        /// contents.
        /// </summary>
        protected List<VehicleOfInterest> Vehicles;

        private TextBox tbFilter;
        private Button btnImport;
        private Button btnRefresh;

        public VehiclesOfInterestDisplay(DataServerConnectionConfig conf, UserDetails user, bool viewonly, string listname, bool remotelist)
        {
            Config = conf;
            CurrentUser = user;
            ListName = listname;
            // If viewonly and remotelist are both false, user must not be null, because its
            // CanUpdateVOIList right is checked.
            ViewOnly = viewonly || remotelist || !user.CanUpdateVOIList();
            Vehicles = new List<VehicleOfInterest>();

            Text = remotelist ? "Remote Vehicles of Interest" : "Vehicles of Interest";
            SetColumns("Number Plate", "Levels", "Make", "Model", "Colour", "Case No", "Captured By", "Notes");
            // The list view is moved down to 40 and made 28 shorter so the filter row fits above
            // it.
            lvItems.Top = 40;
            lvItems.Height -= 28;
            Controls.Add(new Label { Text = "Number plate", Location = new Point(12, 15), AutoSize = true });
            tbFilter = new TextBox { Location = new Point(100, 12), Size = new Size(150, 20) };
            tbFilter.TextChanged += (s, e) => FillList();
            Controls.Add(tbFilter);

            // Refresh is visible in every mode; only Import follows ViewOnly.
            btnRefresh = AddButton("Refresh", (s, e) => RefreshVehicles());
            btnImport = AddButton("Import...", (s, e) => ImportVehicles());
            btnAdd.Visible = !ViewOnly;
            btnDelete.Visible = !ViewOnly;
            btnImport.Visible = !ViewOnly;
            btnEdit.Text = ViewOnly ? "View" : "Edit";
            ClientSize = new Size(900, 500);
            Load += (s, e) => RefreshVehicles();
        }

        /// <summary>
        /// Reads the list from the data server; false when it could not.
        /// </summary>
        public bool RefreshVehicles()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // If an exception is thrown, Vehicles is not assigned. The old contents stay, the
                // error is logged and shown, and the finally block still redraws the rows from
                // them.
                Vehicles = DataServerQueryClass.RetrieveVOI(Config, CurrentUser, ListName) ?? new List<VehicleOfInterest>();
                return true;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to read the vehicles of interest: " + ex.Message, ex);
                // When the inner exception is a DataServerQueryException, its message, the
                // server's own, is shown instead of the outer one.
                MessageBox.Show(ex.InnerException is DataServerQueryClass.DataServerQueryException ? ex.InnerException.Message : ex.Message);
                return false;
            }
            finally
            {
                Cursor = Cursors.Default;
                FillList();
            }
        }

        private void FillList()
        {
            // Spaces and case in the filter are ignored: typing "ab 1" filters on "AB1", which
            // matches "XAB123". An empty filter shows every vehicle, including vehicles with no
            // plate.
            string filter = tbFilter.Text.Replace(" ", "").ToUpper();
            // BeginUpdate and EndUpdate stop redrawing while all the rows are replaced.
            lvItems.BeginUpdate();
            lvItems.Items.Clear();
            foreach (VehicleOfInterest v in Vehicles)
            {
                if (filter.Length > 0 && (v.NumberPlate == null || !v.NumberPlate.ToUpper().Contains(filter)))
                {
                    continue;
                }
                AddRow(v, v.NumberPlate, v.LevelString(), v.Make, v.Model, v.Colour, v.CaseNo, v.CapturedBy, v.Notes);
            }
            lvItems.EndUpdate();
            UpdateButtons();
        }

        /// <summary>
        /// Loaded on first use. A failed read is logged as a warning and replaced by an empty
        /// suggestions object, which is kept, so the server is not asked again from this form.
        /// </summary>
        private DBAutocompleteSuggestions GetAutoComplete()
        {
            if (AutoComplete == null)
            {
                try
                {
                    AutoComplete = DataServerQueryClass.RetrieveAutocompleteSuggestions(Config, CurrentUser);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to read the autocomplete suggestions: " + ex.Message, ex);
                }
                if (AutoComplete == null)
                {
                    AutoComplete = new DBAutocompleteSuggestions();
                }
            }
            return AutoComplete;
        }

        /// <summary>
        /// Sends one vehicle with updatevoi (or its deletion); false when the server refused it.
        /// </summary>
        public bool SendVehicle(VehicleOfInterest v, bool delete)
        {
            try
            {
                // An exception is logged and shown and returns false, like a refusal, so callers
                // reread the list only after a confirmed save.
                return DataServerQueryClass.UpdateVOI(Config, CurrentUser, v, delete);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to update the vehicle of interest: " + ex.Message, ex);
                MessageBox.Show("Unable to save the vehicle to the server.");
                return false;
            }
        }

        protected override void AddItem()
        {
            VehicleOfInterest v = new VehicleOfInterest();
            v.ListName = ListName;
            // The edit form fills the new vehicle in place. It is sent only after OK, and the list
            // is reread only if the server accepts it.
            if (new VehicleOfInterestEditForm(v, CurrentUser, GetAutoComplete()).ShowDialog() == DialogResult.OK && SendVehicle(v, false))
            {
                RefreshVehicles();
            }
        }

        protected override void EditItem()
        {
            VehicleOfInterest v = SelectedTag as VehicleOfInterest;
            // In view-only mode the edit form opens read-only, and even OK sends nothing, because
            // !ViewOnly is checked before SendVehicle.
            if (v != null && new VehicleOfInterestEditForm(v, CurrentUser, GetAutoComplete(), ViewOnly).ShowDialog() == DialogResult.OK
                && !ViewOnly && SendVehicle(v, false))
            {
                RefreshVehicles();
            }
        }

        protected override void DeleteItem()
        {
            VehicleOfInterest v = SelectedTag as VehicleOfInterest;
            // The vehicle is sent with delete set; its row disappears only when the list is
            // reread.
            if (v != null && MessageBox.Show("Delete the vehicle '" + v.NumberPlate + "'?", "Delete Vehicle", MessageBoxButtons.YesNo) == DialogResult.Yes
                && SendVehicle(v, true))
            {
                RefreshVehicles();
            }
        }

        private void ImportVehicles()
        {
            // The import form does its own sending; here the list is just reread when it returns
            // OK.
            if (new VehicleOfInterestImportForm(Config, CurrentUser).ShowDialog() == DialogResult.OK)
            {
                RefreshVehicles();
            }
        }
    }
}
