/*
 * Shows one watch-listed vehicle record in a tabbed dialog and, on OK, writes the edited values
 * back into the same VOI object the caller passed in, so the caller sees the changes through its
 * own reference and reads DialogResult to learn whether to keep them. The constructor fills every
 * control from the record, then uses the record's levels to decide whether the crime tab, the
 * resident tab or both stay visible. The level picker later switches between those tabs while the
 * dialog is open. Cancel leaves the record untouched, because only the OK handler assigns to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.UI;
using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.VOIManagement
{
    public class VOIDetailForm : Form
    {
        /// <summary>
        /// Set only while the constructor reads the levels: true when any level other than 49 is
        /// present, which keeps the crime tab.
        /// </summary>
        private bool bIsCriminal;
        /// <summary>
        /// Set only while the constructor reads the levels: true when level 49 is present, which
        /// keeps the resident tab.
        /// </summary>
        private bool bIsResident;
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null unless set elsewhere,
        /// and Dispose checks for that.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Edited in place by btnOK_Click rather than copied, so the caller's object changes as
        /// soon as OK is pressed.
        /// </summary>
        protected VOI CurrentVOI;
        private Button btnCancel;
        private Button btnOK;
        private GroupBox gbNotes;
        private TextBox tbNotes;
        /// <summary>
        /// Holds the comma-separated level tokens that the constructor writes, the picker replaces
        /// and btnOK_Click parses.
        /// </summary>
        private TextBox tbLevels;
        private Button btSelectLevels;
        private ComboBox cbPlateStatus;
        private TextBox tbDescription;
        private Label label5;
        private TextBox tbVehicleType;
        private Label label17;
        private TextBox tbColour;
        private Label label10;
        private TextBox tbModel;
        private Label label7;
        private TextBox tbMake;
        private Label label8;
        private TextBox tbNumberPlate;
        private Label label9;
        private Label label11;
        private Label label12;
        private TextBox tbResidentTelephone;
        private TextBox tbResidentCellphone;
        private TextBox tbResidentSurname;
        private TextBox tbResidentFirstName;
        private Label label22;
        private TextBox tbResidentAddress;
        private Label label23;
        private Label label25;
        private Label label26;
        private Label label27;
        private TextBox tbIOContact;
        private TextBox tbIODetails;
        private TextBox tbCaseNumber;
        private TextBox tbCrimeType;
        private Label label20;
        private Label label18;
        private Label label19;
        private Label label21;
        private DateTimePicker dtpOffenceDate;
        private TextBox tbCrimeDescription;
        private Label label1;
        private Label label2;
        private DateTimePicker dtpExpiryDate;
        /// <summary>
        /// Its Checked state alone decides, in btnOK_Click, whether an expiry date or the unset
        /// value is saved.
        /// </summary>
        private CheckBox cbExpiryDate;
        private TextBox tbAlertMessage;
        private Label label3;
        /// <summary>
        /// Pages are removed from and added to this control while the form runs, so its tab indexes
        /// change with the levels.
        /// </summary>
        private TabControl tabControlMain;
        private TabPage tabVehicle;
        /// <summary>
        /// Held in a field even while detached from tabControlMain, so the page can be added back
        /// and its controls still read on OK.
        /// </summary>
        private TabPage tabCrime;
        /// <summary>
        /// Kept alive by this field while removed, in the same way as tabCrime.
        /// </summary>
        private TabPage tabResident;
        private TabPage tabNotes;
        private Label label4;
        private TextBox tbReportedBy;
        private Label label13;
        private Label label6;
        private TextBox tbSecondaryEmail;
        private TextBox tbPrimaryEmail;

        /// <summary>
        /// AutoComplete may be null, which leaves the make box without suggestions. Verify only
        /// relabels the OK button and does not change what OK saves.
        /// </summary>
        public VOIDetailForm(VOI voi, VOIAutoComplete AutoComplete, bool Verify = false)
        {
            // Both flags start false and only the levels loop below raises them, so a record with
            // an empty Levels list ends up with both the crime and resident tabs removed.
            bIsCriminal = false;
            bIsResident = false;
            // Stored before InitializeComponent runs; btnOK_Click later writes through this same
            // reference, not through a copy.
            CurrentVOI = voi;
            InitializeComponent();
            // The designer already filled this list, so it is cleared to make the five VOI
            // constants the only choices. SelectedItem is set afterwards so it can match one of
            // them.
            cbPlateStatus.Items.Clear();
            // cbPlateStatus is a DropDownList, so nothing can be typed into it, and the saved
            // status is either one of these constants or the record's earlier value.
            cbPlateStatus.Items.Add(VOI.PS_ORIGINAL);
            cbPlateStatus.Items.Add(VOI.PS_FALSE);
            cbPlateStatus.Items.Add(VOI.PS_CLONED);
            cbPlateStatus.Items.Add(VOI.PS_UNREGISTERED);
            cbPlateStatus.Items.Add(VOI.PS_UNKNOWN);
            // A null string property here just leaves its box empty, and btnOK_Click then saves an
            // empty string in its place.
            tbNumberPlate.Text = CurrentVOI.NumberPlate;
            tbDescription.Text = CurrentVOI.VehicleFeatures;
            tbMake.Text = CurrentVOI.Make;
            tbModel.Text = CurrentVOI.Model;
            tbColour.Text = CurrentVOI.Color;
            tbVehicleType.Text = CurrentVOI.VehicleType;
            tbPrimaryEmail.Text = CurrentVOI.PrimaryEmail;
            tbSecondaryEmail.Text = CurrentVOI.SecondaryEmail;
            tbNotes.Text = CurrentVOI.Notes;
            // The match uses the item's equality, so a stored status that differs from every
            // constant, even only in letter case, leaves no item selected.
            cbPlateStatus.SelectedItem = CurrentVOI.PlateStatus;
            // Any of these three dates means the record has no expiry. In that case the checkbox
            // is left off and the picker hidden. Otherwise the picker shows the stored date.
            if (CurrentVOI.ExpiryDate == DateTime.MaxValue || CurrentVOI.ExpiryDate == DateTime.MinValue ||
                CurrentVOI.ExpiryDate == WSDefaults.UNSET_DATETIME)
            {
                // Setting Checked to false on a checkbox that is already unchecked raises no
                // CheckedChanged event, so the picker has to be hidden directly here.
                cbExpiryDate.Checked = false;
                dtpExpiryDate.Visible = false;
            }
            else
            {
                // Setting Checked to true raises CheckedChanged, whose handler makes the picker
                // visible, so no separate Visible assignment is needed on this branch.
                cbExpiryDate.Checked = true;
                // A DateTimePicker throws ArgumentOutOfRangeException for a value outside its
                // MinDate to MaxDate range, so the stored date must fall inside that range.
                dtpExpiryDate.Value = CurrentVOI.ExpiryDate;
            }
            // Builds the comma-separated text that btnOK_Click parses back. For example, levels
            // {2, 5} become "L2,L5" and mark the record as criminal, while {49} becomes
            // "Resident".
            foreach (int i in CurrentVOI.Levels)
            {
                // The comma goes in only once text already exists, so the result has no leading
                // comma; for example {3} yields "L3" and not ",L3".
                if (tbLevels.Text.Length > 0)
                {
                    tbLevels.Text += ",";
                }
                // A mixed record such as {49, 3} becomes "Resident,L3" and sets both flags, so
                // both tabs are kept.
                if (i == 49)
                {
                    tbLevels.Text += "Resident";
                    bIsResident = true;
                }
                else
                {
                    tbLevels.Text += "L" + i;
                    bIsCriminal = true;
                }
            }
            // The details objects may be null, in which case their text boxes stay empty.
            // btnOK_Click creates them anyway when saving.
            if (CurrentVOI.CrimeDetails != null)
            {
                // The crime boxes are filled even when the crime tab is about to be removed, so
                // btnOK_Click writes these same values back unchanged.
                tbCaseNumber.Text = CurrentVOI.CrimeDetails.CaseNo;
                // DateTimePicker cannot hold DateTime.MinValue, so an unset offence date is shown
                // as now. Pressing OK then saves that current time.
                if (CurrentVOI.CrimeDetails.DateOfOffence == DateTime.MinValue)
                {
                    dtpOffenceDate.Value = DateTime.Now;
                }
                else
                {
                    dtpOffenceDate.Value = CurrentVOI.CrimeDetails.DateOfOffence;
                }
                tbCrimeType.Text = CurrentVOI.CrimeDetails.Offence;
                tbCrimeDescription.Text = CurrentVOI.CrimeDetails.ShortDescription;
                tbIOContact.Text = CurrentVOI.CrimeDetails.IOContact;
                tbIODetails.Text = CurrentVOI.CrimeDetails.IODetails;
                tbAlertMessage.Text = CurrentVOI.CrimeDetails.AlertMessage;
                tbReportedBy.Text = CurrentVOI.CrimeDetails.ReportedBy;
            }
            // As with the crime details, these boxes keep their loaded values while the tab is
            // hidden and are saved from there on OK.
            if (CurrentVOI.ResidentDetails != null)
            {
                tbResidentAddress.Text = CurrentVOI.ResidentDetails.Address;
                tbResidentCellphone.Text = CurrentVOI.ResidentDetails.Cellphone;
                tbResidentFirstName.Text = CurrentVOI.ResidentDetails.FirstName;
                tbResidentSurname.Text = CurrentVOI.ResidentDetails.Surname;
                tbResidentTelephone.Text = CurrentVOI.ResidentDetails.Telephone;
            }
            // All four tabs are added in InitializeComponent, so removal is what hides them. The
            // removed pages keep their controls, and btSelectLevels_Click can add them back.
            if (!bIsCriminal)
            {
                // With no levels at all, this removal and the next both run, and only the vehicle
                // and additional-info tabs remain.
                tabControlMain.TabPages.Remove(tabCrime);
            }
            // A record loaded with both resident and other levels keeps both tabs, which
            // btSelectLevels_Click cannot produce, because it always shows exactly one of them.
            if (!bIsResident)
            {
                tabControlMain.TabPages.Remove(tabResident);
            }
            // Only the make box is cleared before the null check. With no AutoComplete, the colour
            // box keeps the suggestions set by the designer.
            tbMake.AutoCompleteCustomSource.Clear();
            if (AutoComplete != null)
            {
                // foreach throws on a null list, so each of the five lists on a non-null
                // AutoComplete must itself be non-null.
                foreach (var s in AutoComplete.VehicleMake)
                {
                    tbMake.AutoCompleteCustomSource.Add(s);
                }
                tbModel.AutoCompleteCustomSource.Clear();
                foreach (var s in AutoComplete.VehicleModel)
                {
                    tbModel.AutoCompleteCustomSource.Add(s);
                }
                tbColour.AutoCompleteCustomSource.Clear();
                foreach (var s in AutoComplete.VehicleColour)
                {
                    tbColour.AutoCompleteCustomSource.Add(s);
                }
                tbVehicleType.AutoCompleteCustomSource.Clear();
                foreach (var s in AutoComplete.VehicleType)
                {
                    tbVehicleType.AutoCompleteCustomSource.Add(s);
                }
                // The crime type suggestions are loaded even when the crime tab has been removed,
                // because the picker can add that tab back later.
                tbCrimeType.AutoCompleteCustomSource.Clear();
                foreach (var s in AutoComplete.CrimeType)
                {
                    tbCrimeType.AutoCompleteCustomSource.Add(s);
                }
            }
            if (Verify)
            {
                btnOK.Text = "Verify";
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The record is not touched on this path; the caller sees Cancel and should ignore the
            // object it passed in.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Copies every control back into CurrentVOI, including those on hidden tabs. Those
        /// controls still hold whatever the constructor loaded, so crime and resident details are
        /// always written and never left null.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Removes all whitespace and upper-cases the plate, so "ab 12 cd" is saved as
            // "AB12CD".
            CurrentVOI.NumberPlate = System.Text.RegularExpressions.Regex.Replace(tbNumberPlate.Text, @"\s+", "")
                .ToUpper();
            // Apart from the number plate, the text fields are saved exactly as typed, with no
            // trimming or case change.
            CurrentVOI.VehicleFeatures = tbDescription.Text;
            CurrentVOI.Make = tbMake.Text;
            CurrentVOI.Model = tbModel.Text;
            CurrentVOI.Color = tbColour.Text;
            // Unchecked expiry is saved as WSDefaults.UNSET_DATETIME, one of the three values the
            // constructor reads as "no expiry".
            if (cbExpiryDate.Checked == false)
            {
                CurrentVOI.ExpiryDate = WSDefaults.UNSET_DATETIME;
            }
            else
            {
                // Value keeps a time of day as well as the date, and that time is saved with it
                // even though the picker shows only the date.
                CurrentVOI.ExpiryDate = dtpExpiryDate.Value;
            }
            CurrentVOI.VehicleType = tbVehicleType.Text;
            // If nothing is selected, the record's existing plate status is kept.
            if (cbPlateStatus.SelectedItem != null)
            {
                // The items are the VOI constants, so ToString gives back the same string that was
                // added to the list.
                CurrentVOI.PlateStatus = cbPlateStatus.SelectedItem.ToString();
            }
            CurrentVOI.Notes = tbNotes.Text;
            CurrentVOI.PrimaryEmail = tbPrimaryEmail.Text;
            CurrentVOI.SecondaryEmail = tbSecondaryEmail.Text;
            if (CurrentVOI.CrimeDetails == null)
            {
                // A details object is created here even for a resident-only record, so after OK
                // CrimeDetails is never null.
                CurrentVOI.CrimeDetails = new VOICrimeDetails();
            }
            CurrentVOI.CrimeDetails.CaseNo = tbCaseNumber.Text;
            // This is the picker's value, which is the current time when the constructor found an
            // unset offence date.
            CurrentVOI.CrimeDetails.DateOfOffence = dtpOffenceDate.Value;
            CurrentVOI.CrimeDetails.Offence = tbCrimeType.Text;
            CurrentVOI.CrimeDetails.ShortDescription = tbCrimeDescription.Text;
            CurrentVOI.CrimeDetails.IOContact = tbIOContact.Text;
            CurrentVOI.CrimeDetails.IODetails = tbIODetails.Text;
            CurrentVOI.CrimeDetails.AlertMessage = tbAlertMessage.Text;
            CurrentVOI.CrimeDetails.ReportedBy = tbReportedBy.Text;
            if (CurrentVOI.ResidentDetails == null)
            {
                CurrentVOI.ResidentDetails = new VOIResidentDetails();
            }
            CurrentVOI.ResidentDetails.Address = tbResidentAddress.Text;
            CurrentVOI.ResidentDetails.Cellphone = tbResidentCellphone.Text;
            CurrentVOI.ResidentDetails.FirstName = tbResidentFirstName.Text;
            CurrentVOI.ResidentDetails.Surname = tbResidentSurname.Text;
            CurrentVOI.ResidentDetails.Telephone = tbResidentTelephone.Text;
            // Parses the format written by the constructor and the picker. "L2,L5" yields 2 and 5,
            // and "Resident" yields 49. Empty text splits to a single "" that matches neither
            // branch, which leaves Levels empty.
            var levels = tbLevels.Text.Split(',');
            // The same Levels collection is emptied and refilled in place, so any other holder of
            // that list also sees the new levels.
            CurrentVOI.Levels.Clear();
            foreach (var levela in levels)
            {
                // The match is exact and case-sensitive; this is safe because tbLevels is
                // read-only and only ever holds tokens written by this form.
                if (levela == "Resident")
                {
                    CurrentVOI.Levels.Add(49);
                }
                else if (levela.StartsWith("L"))
                {
                    // Everything after the leading "L" must be an integer within short range, or
                    // short.Parse throws before DialogResult is set.
                    int level = short.Parse(levela.Substring(1));
                    // The parsed short is widened to int before it is added, so a token like "L7"
                    // is stored as the int 7.
                    CurrentVOI.Levels.Add(level);
                }
            }
            // DialogResult is set only after every assignment has succeeded, so the caller sees OK
            // only when the record is fully written.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
        }

        private void label18_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the level picker seeded with the current text. tbLevels is disabled and read-only,
        /// so this picker is the only way its text changes after construction.
        /// </summary>
        private void btSelectLevels_Click(object sender, EventArgs e)
        {
            var form = new MultipleSelectForm();
            form.Description = "Select the levels that apply to this vehicle.";
            form.Title = "Level Selection";
            // The check below treats this string as all options chosen, which includes Resident;
            // the result is rejected with the same message as a mixed choice.
            form.AllSelectedResult = "[All Levels]";
            form.NoneSelecteResult = "[None]";
            // At least one level must be chosen in the picker.
            form.MinSelectionCount = 1;
            var options = new List<KeyValuePair<string, string>>();
            options.Add(new KeyValuePair<string, string>("L0", "Level 0"));
            options.Add(new KeyValuePair<string, string>("L1", "Level 1"));
            options.Add(new KeyValuePair<string, string>("L2", "Level 2"));
            options.Add(new KeyValuePair<string, string>("L3", "Level 3"));
            options.Add(new KeyValuePair<string, string>("L4", "Level 4"));
            options.Add(new KeyValuePair<string, string>("L5", "Level 5"));
            options.Add(new KeyValuePair<string, string>("L6", "Level 6"));
            options.Add(new KeyValuePair<string, string>("L7", "Level 7"));
            options.Add(new KeyValuePair<string, string>("L8", "Level 8"));
            options.Add(new KeyValuePair<string, string>("L9", "Level 9"));
            options.Add(new KeyValuePair<string, string>("L10", "Level 10"));
            options.Add(new KeyValuePair<string, string>("Resident", "Resident"));
            // The keys ("L0" to "L10", "Resident") are the same tokens that btnOK_Click parses, so
            // the two must stay in step.
            form.SetAvailableOptions(options, MultipleSelectForm.SortOrder.none);
            form.SetSelectedOptions(tbLevels.Text);
            // Cancelling the picker leaves tbLevels and the visible tabs exactly as they were.
            if (form.ShowDialog() == DialogResult.OK)
            {
                var results = form.SelectedOptions;
                // Contains tests for a substring of the joined result string. Comparing the result
                // with "Resident" then shows whether any other level was chosen with it.
                if (results.Contains("Resident") || results == form.AllSelectedResult)
                {
                    if (results != "Resident")
                    {
                        // The mixed choice is rejected with a message, and the previous levels and
                        // tabs are kept.
                        MessageBox.Show("You cannot select 'Resident' and any other levels at the same time.");
                    }
                    else
                    {
                        // A resident-only selection shows the resident tab and hides the crime
                        // tab. Checking Contains first avoids adding the same page twice.
                        tbLevels.Text = form.SelectedOptions;
                        if (!tabControlMain.TabPages.Contains(tabResident))
                        {
                            // TabPages.Add appends, so a tab added back appears after "Additional
                            // Info" rather than in its original position.
                            tabControlMain.TabPages.Add(tabResident);
                        }
                        if (tabControlMain.TabPages.Contains(tabCrime))
                        {
                            tabControlMain.TabPages.Remove(tabCrime);
                        }
                    }
                }
                else
                {
                    // Any non-resident selection shows the crime tab instead and hides the
                    // resident tab.
                    tbLevels.Text = form.SelectedOptions;
                    if (tabControlMain.TabPages.Contains(tabResident))
                    {
                        tabControlMain.TabPages.Remove(tabResident);
                    }
                    if (!tabControlMain.TabPages.Contains(tabCrime))
                    {
                        // This is also appended at the end, so the tab order can differ from the
                        // order set in InitializeComponent.
                        tabControlMain.TabPages.Add(tabCrime);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the picker visible only while expiry is enabled. btnOK_Click reads the checkbox,
        /// not the picker's visibility, to decide what to save.
        /// </summary>
        private void cbExpiryDate_CheckedChanged(object sender, EventArgs e)
        {
            dtpExpiryDate.Visible = cbExpiryDate.Checked;
        }

        private void label14_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the designer's component container along with the form's controls when
        /// disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check means disposing still works when no component container was ever
            // created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates and lays out every control and adds all four tabs, which the constructor then
        /// prunes. The constructor calls this method before any control is touched.
        /// </summary>
        private void InitializeComponent()
        {
            btnCancel = new Button();
            btnOK = new Button();
            gbNotes = new GroupBox();
            tbNotes = new TextBox();
            cbExpiryDate = new CheckBox();
            dtpExpiryDate = new DateTimePicker();
            tbLevels = new TextBox();
            btSelectLevels = new Button();
            cbPlateStatus = new ComboBox();
            tbDescription = new TextBox();
            label5 = new Label();
            tbVehicleType = new TextBox();
            label17 = new Label();
            tbColour = new TextBox();
            label10 = new Label();
            tbModel = new TextBox();
            label7 = new Label();
            tbMake = new TextBox();
            label8 = new Label();
            tbNumberPlate = new TextBox();
            label9 = new Label();
            label11 = new Label();
            label12 = new Label();
            tbResidentTelephone = new TextBox();
            tbResidentCellphone = new TextBox();
            tbResidentSurname = new TextBox();
            tbResidentFirstName = new TextBox();
            label22 = new Label();
            tbResidentAddress = new TextBox();
            label23 = new Label();
            label25 = new Label();
            label26 = new Label();
            label27 = new Label();
            dtpOffenceDate = new DateTimePicker();
            tbCrimeDescription = new TextBox();
            tbIOContact = new TextBox();
            tbIODetails = new TextBox();
            tbCaseNumber = new TextBox();
            tbCrimeType = new TextBox();
            label20 = new Label();
            label18 = new Label();
            label1 = new Label();
            tbAlertMessage = new TextBox();
            label3 = new Label();
            label2 = new Label();
            label19 = new Label();
            label21 = new Label();
            tabControlMain = new TabControl();
            tabVehicle = new TabPage();
            tabCrime = new TabPage();
            label4 = new Label();
            tbReportedBy = new TextBox();
            tabResident = new TabPage();
            tabNotes = new TabPage();
            label13 = new Label();
            label6 = new Label();
            tbSecondaryEmail = new TextBox();
            tbPrimaryEmail = new TextBox();
            gbNotes.SuspendLayout();
            tabControlMain.SuspendLayout();
            tabVehicle.SuspendLayout();
            tabCrime.SuspendLayout();
            tabResident.SuspendLayout();
            tabNotes.SuspendLayout();
            SuspendLayout();
            //
            // btnCancel
            //
            btnCancel.Location = new Point(519, 334);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            //
            // btnOK
            //
            btnOK.Location = new Point(438, 334);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // gbNotes
            //
            gbNotes.Controls.Add(tbNotes);
            gbNotes.Location = new Point(13, 12);
            gbNotes.Name = "gbNotes";
            gbNotes.Padding = new Padding(5);
            gbNotes.Size = new Size(551, 112);
            gbNotes.TabIndex = 37;
            gbNotes.TabStop = false;
            gbNotes.Text = "Notes";
            //
            // tbNotes
            //
            tbNotes.Location = new Point(5, 18);
            tbNotes.Multiline = true;
            tbNotes.Name = "tbNotes";
            tbNotes.Size = new Size(538, 86);
            tbNotes.TabIndex = 0;
            //
            // cbExpiryDate
            //
            cbExpiryDate.AutoSize = true;
            cbExpiryDate.Location = new Point(18, 139);
            cbExpiryDate.Name = "cbExpiryDate";
            cbExpiryDate.RightToLeft = RightToLeft.Yes;
            cbExpiryDate.Size = new Size(90, 17);
            cbExpiryDate.TabIndex = 8;
            cbExpiryDate.Text = "Enable Expiry";
            cbExpiryDate.UseVisualStyleBackColor = true;
            cbExpiryDate.CheckedChanged += cbExpiryDate_CheckedChanged;
            //
            // dtpExpiryDate
            //
            dtpExpiryDate.Location = new Point(118, 137);
            dtpExpiryDate.Name = "dtpExpiryDate";
            dtpExpiryDate.Size = new Size(188, 20);
            dtpExpiryDate.TabIndex = 9;
            //
            // tbLevels
            //
            tbLevels.Enabled = false;
            tbLevels.Location = new Point(428, 36);
            tbLevels.Multiline = true;
            tbLevels.Name = "tbLevels";
            tbLevels.ReadOnly = true;
            tbLevels.ScrollBars = ScrollBars.Vertical;
            tbLevels.Size = new Size(116, 46);
            tbLevels.TabIndex = 9;
            //
            // btSelectLevels
            //
            btSelectLevels.Location = new Point(483, 9);
            btSelectLevels.Name = "btSelectLevels";
            btSelectLevels.Size = new Size(41, 22);
            btSelectLevels.TabIndex = 2;
            btSelectLevels.Text = "...";
            btSelectLevels.UseVisualStyleBackColor = true;
            btSelectLevels.Click += btSelectLevels_Click;
            //
            // cbPlateStatus
            //
            cbPlateStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPlateStatus.FormattingEnabled = true;
            cbPlateStatus.Items.AddRange(new object[] {"Original", "False", "Cloned", "Not Registered"});
            cbPlateStatus.Location = new Point(294, 11);
            cbPlateStatus.Name = "cbPlateStatus";
            cbPlateStatus.Size = new Size(117, 21);
            cbPlateStatus.TabIndex = 1;
            //
            // tbDescription
            //
            tbDescription.Location = new Point(105, 89);
            tbDescription.Multiline = true;
            tbDescription.Name = "tbDescription";
            tbDescription.Size = new Size(440, 42);
            tbDescription.TabIndex = 7;
            //
            // label5
            //
            label5.AutoSize = true;
            label5.Location = new Point(15, 92);
            label5.Name = "label5";
            label5.Size = new Size(48, 13);
            label5.TabIndex = 0;
            label5.Text = "Features";
            //
            // tbVehicleType
            //
            tbVehicleType.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            tbVehicleType.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tbVehicleType.Location = new Point(294, 63);
            tbVehicleType.Name = "tbVehicleType";
            tbVehicleType.Size = new Size(117, 20);
            tbVehicleType.TabIndex = 6;
            //
            // label17
            //
            label17.AutoSize = true;
            label17.Location = new Point(217, 66);
            label17.Name = "label17";
            label17.Size = new Size(69, 13);
            label17.TabIndex = 0;
            label17.Text = "Vehicle Type";
            //
            // tbColour
            //
            tbColour.AutoCompleteCustomSource.AddRange(new[]
                {"White", "Red", "Blue", "Light Blue", "Green", "Yellow", "Brown"});
            tbColour.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            tbColour.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tbColour.Location = new Point(105, 63);
            tbColour.Name = "tbColour";
            tbColour.Size = new Size(100, 20);
            tbColour.TabIndex = 5;
            //
            // label10
            //
            label10.AutoSize = true;
            label10.Location = new Point(15, 66);
            label10.Name = "label10";
            label10.Size = new Size(37, 13);
            label10.TabIndex = 0;
            label10.Text = "Colour";
            //
            // tbModel
            //
            tbModel.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            tbModel.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tbModel.Location = new Point(294, 38);
            tbModel.Name = "tbModel";
            tbModel.Size = new Size(117, 20);
            tbModel.TabIndex = 4;
            //
            // label7
            //
            label7.AutoSize = true;
            label7.Location = new Point(217, 41);
            label7.Name = "label7";
            label7.Size = new Size(36, 13);
            label7.TabIndex = 0;
            label7.Text = "Model";
            //
            // tbMake
            //
            tbMake.AutoCompleteCustomSource.AddRange(new[] {"Audi", "VW", "Renault"});
            tbMake.AutoCompleteMode = AutoCompleteMode.Suggest;
            tbMake.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tbMake.Location = new Point(105, 37);
            tbMake.Name = "tbMake";
            tbMake.Size = new Size(100, 20);
            tbMake.TabIndex = 3;
            //
            // label8
            //
            label8.AutoSize = true;
            label8.Location = new Point(15, 40);
            label8.Name = "label8";
            label8.Size = new Size(34, 13);
            label8.TabIndex = 0;
            label8.Text = "Make";
            //
            // tbNumberPlate
            //
            tbNumberPlate.Location = new Point(105, 11);
            tbNumberPlate.Name = "tbNumberPlate";
            tbNumberPlate.Size = new Size(100, 20);
            tbNumberPlate.TabIndex = 0;
            //
            // label9
            //
            label9.AutoSize = true;
            label9.Location = new Point(217, 14);
            label9.Name = "label9";
            label9.Size = new Size(64, 13);
            label9.TabIndex = 0;
            label9.Text = "Plate Status";
            //
            // label11
            //
            label11.AutoSize = true;
            label11.Location = new Point(15, 14);
            label11.Name = "label11";
            label11.Size = new Size(71, 13);
            label11.TabIndex = 0;
            label11.Text = "Number Plate";
            //
            // label12
            //
            label12.AutoSize = true;
            label12.Location = new Point(434, 14);
            label12.Name = "label12";
            label12.Size = new Size(33, 13);
            label12.TabIndex = 0;
            label12.Text = "Level";
            //
            // tbResidentTelephone
            //
            tbResidentTelephone.Location = new Point(106, 68);
            tbResidentTelephone.Name = "tbResidentTelephone";
            tbResidentTelephone.Size = new Size(128, 20);
            tbResidentTelephone.TabIndex = 3;
            //
            // tbResidentCellphone
            //
            tbResidentCellphone.Location = new Point(418, 68);
            tbResidentCellphone.Name = "tbResidentCellphone";
            tbResidentCellphone.Size = new Size(128, 20);
            tbResidentCellphone.TabIndex = 4;
            //
            // tbResidentSurname
            //
            tbResidentSurname.Location = new Point(384, 16);
            tbResidentSurname.Name = "tbResidentSurname";
            tbResidentSurname.Size = new Size(162, 20);
            tbResidentSurname.TabIndex = 1;
            //
            // tbResidentFirstName
            //
            tbResidentFirstName.Location = new Point(106, 16);
            tbResidentFirstName.Name = "tbResidentFirstName";
            tbResidentFirstName.Size = new Size(163, 20);
            tbResidentFirstName.TabIndex = 0;
            //
            // label22
            //
            label22.AutoSize = true;
            label22.Location = new Point(329, 71);
            label22.Name = "label22";
            label22.Size = new Size(74, 13);
            label22.TabIndex = 6;
            label22.Text = "Cellphone No.";
            //
            // tbResidentAddress
            //
            tbResidentAddress.AutoCompleteMode = AutoCompleteMode.Suggest;
            tbResidentAddress.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tbResidentAddress.Location = new Point(106, 42);
            tbResidentAddress.Name = "tbResidentAddress";
            tbResidentAddress.Size = new Size(440, 20);
            tbResidentAddress.TabIndex = 2;
            //
            // label23
            //
            label23.AutoSize = true;
            label23.Location = new Point(329, 19);
            label23.Name = "label23";
            label23.Size = new Size(49, 13);
            label23.TabIndex = 5;
            label23.Text = "Surname";
            //
            // label25
            //
            label25.AutoSize = true;
            label25.Location = new Point(17, 45);
            label25.Name = "label25";
            label25.Size = new Size(45, 13);
            label25.TabIndex = 0;
            label25.Text = "Address";
            //
            // label26
            //
            label26.AutoSize = true;
            label26.Location = new Point(17, 71);
            label26.Name = "label26";
            label26.Size = new Size(80, 13);
            label26.TabIndex = 4;
            label26.Text = "Telelphone No.";
            //
            // label27
            //
            label27.AutoSize = true;
            label27.Location = new Point(17, 19);
            label27.Name = "label27";
            label27.Size = new Size(57, 13);
            label27.TabIndex = 11;
            label27.Text = "First Name";
            //
            // dtpOffenceDate
            //
            dtpOffenceDate.Location = new Point(103, 65);
            dtpOffenceDate.Name = "dtpOffenceDate";
            dtpOffenceDate.Size = new Size(219, 20);
            dtpOffenceDate.TabIndex = 4;
            //
            // tbCrimeDescription
            //
            tbCrimeDescription.Location = new Point(103, 121);
            tbCrimeDescription.Multiline = true;
            tbCrimeDescription.Name = "tbCrimeDescription";
            tbCrimeDescription.Size = new Size(471, 38);
            tbCrimeDescription.TabIndex = 6;
            tbCrimeDescription.TextChanged += textBox1_TextChanged;
            //
            // tbIOContact
            //
            tbIOContact.Location = new Point(394, 39);
            tbIOContact.Name = "tbIOContact";
            tbIOContact.Size = new Size(148, 20);
            tbIOContact.TabIndex = 3;
            //
            // tbIODetails
            //
            tbIODetails.Location = new Point(103, 39);
            tbIODetails.Name = "tbIODetails";
            tbIODetails.Size = new Size(219, 20);
            tbIODetails.TabIndex = 2;
            //
            // tbCaseNumber
            //
            tbCaseNumber.Location = new Point(103, 13);
            tbCaseNumber.Name = "tbCaseNumber";
            tbCaseNumber.Size = new Size(219, 20);
            tbCaseNumber.TabIndex = 0;
            //
            // tbCrimeType
            //
            tbCrimeType.AutoCompleteMode = AutoCompleteMode.Suggest;
            tbCrimeType.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tbCrimeType.Location = new Point(394, 13);
            tbCrimeType.Name = "tbCrimeType";
            tbCrimeType.Size = new Size(148, 20);
            tbCrimeType.TabIndex = 1;
            //
            // label20
            //
            label20.AutoSize = true;
            label20.Location = new Point(330, 42);
            label20.Name = "label20";
            label20.Size = new Size(58, 13);
            label20.TabIndex = 4;
            label20.Text = "IO Contact";
            //
            // label18
            //
            label18.AutoSize = true;
            label18.Location = new Point(328, 16);
            label18.Name = "label18";
            label18.Size = new Size(60, 13);
            label18.TabIndex = 0;
            label18.Text = "Crime Type";
            label18.Click += label18_Click;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(15, 121);
            label1.Name = "label1";
            label1.Size = new Size(60, 13);
            label1.TabIndex = 4;
            label1.Text = "Description";
            //
            // tbAlertMessage
            //
            tbAlertMessage.AutoCompleteCustomSource.AddRange(new[]
                {"White", "Red", "Blue", "Light Blue", "Green", "Yellow", "Brown"});
            tbAlertMessage.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            tbAlertMessage.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tbAlertMessage.Location = new Point(103, 165);
            tbAlertMessage.Name = "tbAlertMessage";
            tbAlertMessage.Size = new Size(471, 20);
            tbAlertMessage.TabIndex = 7;
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Location = new Point(14, 168);
            label3.Name = "label3";
            label3.Size = new Size(74, 13);
            label3.TabIndex = 0;
            label3.Text = "Alert Message";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(15, 69);
            label2.Name = "label2";
            label2.Size = new Size(83, 13);
            label2.TabIndex = 4;
            label2.Text = "Date of Offence";
            //
            // label19
            //
            label19.AutoSize = true;
            label19.Location = new Point(15, 42);
            label19.Name = "label19";
            label19.Size = new Size(18, 13);
            label19.TabIndex = 4;
            label19.Text = "IO";
            //
            // label21
            //
            label21.AutoSize = true;
            label21.Location = new Point(15, 16);
            label21.Name = "label21";
            label21.Size = new Size(71, 13);
            label21.TabIndex = 11;
            label21.Text = "Case Number";
            //
            // tabControlMain
            //
            tabControlMain.Controls.Add(tabVehicle);
            tabControlMain.Controls.Add(tabCrime);
            tabControlMain.Controls.Add(tabResident);
            tabControlMain.Controls.Add(tabNotes);
            tabControlMain.Location = new Point(12, 12);
            tabControlMain.Name = "tabControlMain";
            tabControlMain.SelectedIndex = 0;
            tabControlMain.Size = new Size(586, 316);
            tabControlMain.TabIndex = 0;
            //
            // tabVehicle
            //
            tabVehicle.Controls.Add(cbExpiryDate);
            tabVehicle.Controls.Add(label11);
            tabVehicle.Controls.Add(dtpExpiryDate);
            tabVehicle.Controls.Add(label12);
            tabVehicle.Controls.Add(tbLevels);
            tabVehicle.Controls.Add(label9);
            tabVehicle.Controls.Add(btSelectLevels);
            tabVehicle.Controls.Add(tbNumberPlate);
            tabVehicle.Controls.Add(cbPlateStatus);
            tabVehicle.Controls.Add(label8);
            tabVehicle.Controls.Add(tbDescription);
            tabVehicle.Controls.Add(tbMake);
            tabVehicle.Controls.Add(label5);
            tabVehicle.Controls.Add(label7);
            tabVehicle.Controls.Add(tbVehicleType);
            tabVehicle.Controls.Add(tbModel);
            tabVehicle.Controls.Add(label17);
            tabVehicle.Controls.Add(label10);
            tabVehicle.Controls.Add(tbColour);
            tabVehicle.Location = new Point(4, 22);
            tabVehicle.Name = "tabVehicle";
            tabVehicle.Padding = new Padding(3);
            tabVehicle.Size = new Size(578, 290);
            tabVehicle.TabIndex = 0;
            tabVehicle.Text = "Vehicle Details";
            tabVehicle.UseVisualStyleBackColor = true;
            //
            // tabCrime
            //
            tabCrime.Controls.Add(dtpOffenceDate);
            tabCrime.Controls.Add(label4);
            tabCrime.Controls.Add(label21);
            tabCrime.Controls.Add(tbCrimeDescription);
            tabCrime.Controls.Add(label19);
            tabCrime.Controls.Add(tbIOContact);
            tabCrime.Controls.Add(label2);
            tabCrime.Controls.Add(tbIODetails);
            tabCrime.Controls.Add(label3);
            tabCrime.Controls.Add(tbReportedBy);
            tabCrime.Controls.Add(tbCaseNumber);
            tabCrime.Controls.Add(tbAlertMessage);
            tabCrime.Controls.Add(tbCrimeType);
            tabCrime.Controls.Add(label1);
            tabCrime.Controls.Add(label20);
            tabCrime.Controls.Add(label18);
            tabCrime.Location = new Point(4, 22);
            tabCrime.Name = "tabCrime";
            tabCrime.Padding = new Padding(3);
            tabCrime.Size = new Size(578, 290);
            tabCrime.TabIndex = 1;
            tabCrime.Text = "Crime";
            tabCrime.UseVisualStyleBackColor = true;
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new Point(14, 94);
            label4.Name = "label4";
            label4.Size = new Size(66, 13);
            label4.TabIndex = 11;
            label4.Text = "Reported By";
            //
            // tbReportedBy
            //
            tbReportedBy.Location = new Point(103, 91);
            tbReportedBy.Name = "tbReportedBy";
            tbReportedBy.Size = new Size(219, 20);
            tbReportedBy.TabIndex = 5;
            //
            // tabResident
            //
            tabResident.Controls.Add(tbResidentTelephone);
            tabResident.Controls.Add(label27);
            tabResident.Controls.Add(tbResidentCellphone);
            tabResident.Controls.Add(label26);
            tabResident.Controls.Add(tbResidentSurname);
            tabResident.Controls.Add(label25);
            tabResident.Controls.Add(tbResidentFirstName);
            tabResident.Controls.Add(label23);
            tabResident.Controls.Add(label22);
            tabResident.Controls.Add(tbResidentAddress);
            tabResident.Location = new Point(4, 22);
            tabResident.Name = "tabResident";
            tabResident.Size = new Size(578, 290);
            tabResident.TabIndex = 2;
            tabResident.Text = "Resident";
            tabResident.UseVisualStyleBackColor = true;
            //
            // tabNotes
            //
            tabNotes.Controls.Add(label13);
            tabNotes.Controls.Add(label6);
            tabNotes.Controls.Add(tbSecondaryEmail);
            tabNotes.Controls.Add(tbPrimaryEmail);
            tabNotes.Controls.Add(gbNotes);
            tabNotes.Location = new Point(4, 22);
            tabNotes.Name = "tabNotes";
            tabNotes.Size = new Size(578, 290);
            tabNotes.TabIndex = 3;
            tabNotes.Text = "Additional Info";
            tabNotes.UseVisualStyleBackColor = true;
            //
            // label13
            //
            label13.AutoSize = true;
            label13.Location = new Point(19, 167);
            label13.Name = "label13";
            label13.Size = new Size(144, 13);
            label13.TabIndex = 39;
            label13.Text = "Secondary Email Address(es)";
            //
            // label6
            //
            label6.AutoSize = true;
            label6.Location = new Point(19, 141);
            label6.Name = "label6";
            label6.Size = new Size(127, 13);
            label6.TabIndex = 39;
            label6.Text = "Primary Email Address(es)";
            //
            // tbSecondaryEmail
            //
            tbSecondaryEmail.Location = new Point(173, 164);
            tbSecondaryEmail.Name = "tbSecondaryEmail";
            tbSecondaryEmail.Size = new Size(383, 20);
            tbSecondaryEmail.TabIndex = 1;
            //
            // tbPrimaryEmail
            //
            tbPrimaryEmail.Location = new Point(173, 138);
            tbPrimaryEmail.Name = "tbPrimaryEmail";
            tbPrimaryEmail.Size = new Size(383, 20);
            tbPrimaryEmail.TabIndex = 0;
            //
            // VOIDetailForm
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(609, 367);
            ControlBox = false;
            Controls.Add(tabControlMain);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "VOIDetailForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "VOI Details";
            gbNotes.ResumeLayout(false);
            gbNotes.PerformLayout();
            tabControlMain.ResumeLayout(false);
            tabVehicle.ResumeLayout(false);
            tabVehicle.PerformLayout();
            tabCrime.ResumeLayout(false);
            tabCrime.PerformLayout();
            tabResident.ResumeLayout(false);
            tabResident.PerformLayout();
            tabNotes.ResumeLayout(false);
            tabNotes.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
