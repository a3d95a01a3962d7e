namespace LPRCommon.UI.ClientForms
{
    using LPRCommon.Alerts;
    using LPRCommon.Database;
    using System;
    using System.Linq;
    using System.Windows.Forms;

    public partial class VehicleOfInterestEditForm : Form
    {
        protected UserDetails CurrentUser;
        protected VehicleOfInterest Vehicle;
        protected DBAutocompleteSuggestions AutoComplete;
        protected bool ViewOnly;
        protected bool EncryptedNumberPlate;

        public VehicleOfInterestEditForm(VehicleOfInterest VOI, UserDetails user, DBAutocompleteSuggestions auto, bool viewonly = false)
        {
            CurrentUser = user;
            AutoComplete = auto;
            InitializeComponent();
            Vehicle = VOI;
            EncryptedNumberPlate = false;
            if (VOI.NumberPlate != null)
            {
                EncryptedNumberPlate = VOI.NumberPlate.Length > 30;
            }
            ViewOnly = viewonly || EncryptedNumberPlate;

            gbResident.Visible = false;
            gbResident.Left = gbNotifications.Left;
            if (VOI.IsLevel(49))
            {
                gbIncident.Visible = false;
                gbResident.Visible = true;
            }
            else
            {
                gbResident.Visible = false;
                gbIncident.Visible = true;
            }

            //if user has no permission set for this level, set view only property
            if (CurrentUser.CanUpdateVOIList()) foreach (int level in Vehicle.Levels)
                {
                    switch (level)
                    {
                        case 0:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L0)) ViewOnly = true;
                            break;
                        case 1:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L1)) ViewOnly = true;
                            break;
                        case 2:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L2)) ViewOnly = true;
                            break;
                        case 3:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L3)) ViewOnly = true;
                            break;
                        case 4:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L4)) ViewOnly = true;
                            break;
                        case 5:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L5)) ViewOnly = true;
                            break;
                        case 6:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L6)) ViewOnly = true;
                            break;
                        case 7:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L7)) ViewOnly = true;
                            break;
                        case 8:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L8)) ViewOnly = true;
                            break;
                        case 9:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L9)) ViewOnly = true;
                            break;
                        case 10:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L10)) ViewOnly = true;
                            break;
                        case 11:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L11)) ViewOnly = true;
                            break;
                        case 12:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L12)) ViewOnly = true;
                            break;
                        case 13:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L13)) ViewOnly = true;
                            break;
                        case 14:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L14)) ViewOnly = true;
                            break;
                        case 15:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L15)) ViewOnly = true;
                            break;
                        case 49:
                            if (!CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_Resident)) ViewOnly = true;
                            break;
                    }
                }

            //if user doesn't have global permission to change, set view only property
            if (!CurrentUser.CanUpdateVOIList() || ViewOnly)
            {
                gbIncident.Enabled = false;
                gbNotifications.Enabled = false;
                gbVehicleDetails.Enabled = false;
                gbNotes.Enabled = false;
                btSave.Visible = false;
                btCancel.Text = "Close";
            }

            //setup textbox autocomplete values
            tbMake.AutoCompleteCustomSource.Clear();
            foreach (string al in AutoComplete.VehicleMake) tbMake.AutoCompleteCustomSource.Add(al);
            tbModel.AutoCompleteCustomSource.Clear();
            foreach (string al in AutoComplete.VehicleModel) tbModel.AutoCompleteCustomSource.Add(al);
            tbColour.AutoCompleteCustomSource.Clear();
            foreach (string al in AutoComplete.VehicleColour) tbColour.AutoCompleteCustomSource.Add(al);
            tbVehicleType.AutoCompleteCustomSource.Clear();
            foreach (string al in AutoComplete.VehicleType) tbVehicleType.AutoCompleteCustomSource.Add(al);
            tbCrimeType.AutoCompleteCustomSource.Clear();
            foreach (string al in AutoComplete.CrimeType) tbCrimeType.AutoCompleteCustomSource.Add(al);
            tbStatusCode.AutoCompleteCustomSource.Clear();
            foreach (string al in AutoComplete.StatusType) tbStatusCode.AutoCompleteCustomSource.Add(al);


            Populate();

        }

        /// <summary>
        /// Populate the form with VOI values passed in constructor
        /// </summary>
        public void Populate()
        {

            if (EncryptedNumberPlate) tbNumberPlate.Text = "<HIDDEN>";
            else tbNumberPlate.Text = Vehicle.NumberPlate;
            tbMake.Text = Vehicle.Make;
            tbModel.Text = Vehicle.Model;
            tbColour.Text = Vehicle.Colour;
            tbCaseNumber.Text = Vehicle.CaseNo;
            tbStatusCode.Text = Vehicle.StatusCode;
            tbDateOfOffence.Text = Vehicle.DateOfOffence;
            tbDataSource.Text = Vehicle.DataSource;
            tbReportedBy.Text = Vehicle.ReportedBy;
            tbVehicleFeatures.Text = Vehicle.VehicleFeatures;
            tbShortEmailAlerts.Text = Vehicle.SecondaryEmail;
            tbFullEmailAlerts.Text = Vehicle.PrimaryEmail;
            tbNotes.Text = Vehicle.Notes;
            cbPlateStatus.Text = Vehicle.PlateStatus;
            tbCrimeType.Text = Vehicle.CrimeType;
            tbVehicleType.Text = Vehicle.VehicleType;
            tbSMSAlert.Text = Vehicle.SMSAlert;
            tbIOContact.Text = Vehicle.IOContact;
            tbResidentAddress.Text = Vehicle.ResidentAddress;
            tbResidentCellphone.Text = Vehicle.ResidentCellphone;
            tbResidentFirstName.Text = Vehicle.ResidentFirstName;
            tbResidentSurname.Text = Vehicle.ResidentSurname;
            tbResidentTelephone.Text = Vehicle.ResidentTelephone;

            if (ViewOnly) tbCapturedBy.Text = Vehicle.CapturedBy;
            else tbCapturedBy.Text = CurrentUser.Username;

            foreach (int l in Vehicle.Levels)
            {
                if (tbLevels.Text.Length > 0) tbLevels.Text += ",";
                if (l == 49) tbLevels.Text += "Resident";
                else tbLevels.Text += "L" + l;
            }

        }

        /// <summary>
        /// Save the changes into the VOI
        /// </summary>
        public void Save()
        {
            if (!EncryptedNumberPlate) Vehicle.NumberPlate = tbNumberPlate.Text;
            Vehicle.NumberPlate = Vehicle.NumberPlate.Replace(" ", "");
            Vehicle.Make = tbMake.Text;
            Vehicle.Model = tbModel.Text;
            Vehicle.Colour = tbColour.Text;
            Vehicle.CaseNo = tbCaseNumber.Text;
            Vehicle.StatusCode = tbStatusCode.Text;
            Vehicle.DateOfOffence = tbDateOfOffence.Text;
            Vehicle.DataSource = tbDataSource.Text;
            Vehicle.ReportedBy = tbReportedBy.Text;
            Vehicle.CapturedBy = tbCapturedBy.Text;
            Vehicle.VehicleFeatures = tbVehicleFeatures.Text;
            Vehicle.SecondaryEmail = tbShortEmailAlerts.Text;
            Vehicle.PrimaryEmail = tbFullEmailAlerts.Text;
            Vehicle.Notes = tbNotes.Text;
            Vehicle.PlateStatus = cbPlateStatus.Text;
            Vehicle.CrimeType = tbCrimeType.Text;
            Vehicle.VehicleType = tbVehicleType.Text;
            Vehicle.SMSAlert = tbSMSAlert.Text;
            Vehicle.IOContact = tbIOContact.Text;
            Vehicle.ResidentAddress = tbResidentAddress.Text;
            Vehicle.ResidentCellphone = tbResidentCellphone.Text;
            Vehicle.ResidentFirstName = tbResidentFirstName.Text;
            Vehicle.ResidentSurname = tbResidentSurname.Text;
            Vehicle.ResidentTelephone = tbResidentTelephone.Text;

            string[] splitreslut = tbLevels.Text.Split(',');
            Vehicle.Levels.Clear();
            foreach (string s in splitreslut)
            {
                if (s == "Resident")
                    Vehicle.Levels.Add(49);
                else if (s.StartsWith("L"))
                {
                    int l = (int)short.Parse(s.Substring(1));
                    Vehicle.Levels.Add(l);
                }
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            if (tbNumberPlate.Text.Contains('*') || tbNumberPlate.Text.Contains('?'))
            {
                var result = MessageBox.Show("The number plate contains a wildcard and will match against multiple plates. Are you sure you want to do this?", "Use wildcards?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No) return;
            }
            DialogResult = DialogResult.OK;
            Save();
            Close();

        }

        private void tbSMSAlert_TextChanged(object sender, EventArgs e)
        {
            lblSMSLength.Text = "Length: " + tbSMSAlert.Text.Length.ToString();
        }

        private void btSelectLevels_Click(object sender, EventArgs e)
        {
            MultipleSelectForm f = new MultipleSelectForm();
            f.Description = "Select the levels that apply to this vehicle.";
            f.Title = "Level Selection";
            f.AllSelectedResult = "[All Levels]";
            f.NoneSelecteResult = "[None]";
            f.MinSelectionCount = 1;

            var options = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            if (!ViewOnly) if (CurrentUser.CanUpdateVOIList())
                {
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L0)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L0", "Level 0"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L1)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L1", "Level 1"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L2)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L2", "Level 2"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L3)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L3", "Level 3"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L4)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L4", "Level 4"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L5)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L5", "Level 5"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L6)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L6", "Level 6"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L7)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L7", "Level 7"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L8)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L8", "Level 8"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L9)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L9", "Level 9"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L10)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L10", "Level 10"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L11)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L11", "Level 11"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L12)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L12", "Level 12"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L13)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L13", "Level 13"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L14)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L14", "Level 14"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_L15)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("L15", "Level 15"));
                    if (CurrentUser.GetPermission(DetectionDatabase.PermissionEnum.UpdateVOIList_Resident)) options.Add(new System.Collections.Generic.KeyValuePair<string, string>("Resident", "Resident"));

                }

            f.SetAvailableOptions(options, MultipleSelectForm.SortOrder.none);
            f.SetSelectedOptions(tbLevels.Text);

            if (f.ShowDialog() == DialogResult.OK)
            {
                var result = f.SelectedOptions;
                if (result == "[All Levels]") result = string.Join(",", options.Select(o => o.Key));
                if (result.Contains("Resident"))
                {
                    if (result != "Resident")
                    {
                        MessageBox.Show("You cannot select 'Resident' and any other levels at the same time.");
                        return;
                    }
                    tbLevels.Text = result;
                    gbIncident.Visible = false;
                    gbResident.Visible = true;
                }
                else
                {
                    tbLevels.Text = result;
                    gbResident.Visible = false;
                    gbIncident.Visible = true;
                }
            }

        }
    }
}
