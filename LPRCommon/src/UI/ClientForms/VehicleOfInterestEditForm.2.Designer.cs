namespace LPRCommon.UI.ClientForms {
    using LPRCommon.Alerts;
    using LPRCommon.Database;
    using System;
    using System.Windows.Forms;
    
    
    public partial class VehicleOfInterestEditForm : Form {
        
        #region  Windows Form Designer generated code 
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if ((components != null)) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.tbNumberPlate = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbMake = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbModel = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbVehicleFeatures = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbPlateStatus = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbDataSource = new System.Windows.Forms.TextBox();
            this.tbCapturedBy = new System.Windows.Forms.TextBox();
            this.tbFullEmailAlerts = new System.Windows.Forms.TextBox();
            this.tbShortEmailAlerts = new System.Windows.Forms.TextBox();
            this.tbReportedBy = new System.Windows.Forms.TextBox();
            this.tbStatusCode = new System.Windows.Forms.TextBox();
            this.tbCaseNumber = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tbNotes = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.gbIncident = new System.Windows.Forms.GroupBox();
            this.tbIOContact = new System.Windows.Forms.TextBox();
            this.tbDateOfOffence = new System.Windows.Forms.TextBox();
            this.tbCrimeType = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.gbVehicleDetails = new System.Windows.Forms.GroupBox();
            this.tbLevels = new System.Windows.Forms.TextBox();
            this.btSelectLevels = new System.Windows.Forms.Button();
            this.tbVehicleType = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tbColour = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.gbNotifications = new System.Windows.Forms.GroupBox();
            this.lblSMSLength = new System.Windows.Forms.Label();
            this.tbSMSAlert = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.btCancel = new System.Windows.Forms.Button();
            this.btSave = new System.Windows.Forms.Button();
            this.gbNotes = new System.Windows.Forms.GroupBox();
            this.gbResident = new System.Windows.Forms.GroupBox();
            this.tbResidentTelephone = new System.Windows.Forms.TextBox();
            this.tbResidentCellphone = new System.Windows.Forms.TextBox();
            this.tbResidentSurname = new System.Windows.Forms.TextBox();
            this.tbResidentFirstName = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.tbResidentAddress = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.gbIncident.SuspendLayout();
            this.gbVehicleDetails.SuspendLayout();
            this.gbNotifications.SuspendLayout();
            this.gbNotes.SuspendLayout();
            this.gbResident.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Number Plate";
            // 
            // tbNumberPlate
            // 
            this.tbNumberPlate.Location = new System.Drawing.Point(101, 19);
            this.tbNumberPlate.Name = "tbNumberPlate";
            this.tbNumberPlate.Size = new System.Drawing.Size(80, 20);
            this.tbNumberPlate.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Make";
            // 
            // tbMake
            // 
            this.tbMake.AutoCompleteCustomSource.AddRange(new string[] {
            "Audi",
            "VW",
            "Renault"});
            this.tbMake.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.tbMake.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.tbMake.Location = new System.Drawing.Point(101, 45);
            this.tbMake.Name = "tbMake";
            this.tbMake.Size = new System.Drawing.Size(100, 20);
            this.tbMake.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(213, 49);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Model";
            // 
            // tbModel
            // 
            this.tbModel.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.tbModel.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.tbModel.Location = new System.Drawing.Point(290, 46);
            this.tbModel.Name = "tbModel";
            this.tbModel.Size = new System.Drawing.Size(100, 20);
            this.tbModel.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 100);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Features";
            // 
            // tbVehicleFeatures
            // 
            this.tbVehicleFeatures.Location = new System.Drawing.Point(101, 97);
            this.tbVehicleFeatures.Multiline = true;
            this.tbVehicleFeatures.Name = "tbVehicleFeatures";
            this.tbVehicleFeatures.Size = new System.Drawing.Size(440, 42);
            this.tbVehicleFeatures.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(201, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Plate Status";
            // 
            // cbPlateStatus
            // 
            this.cbPlateStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPlateStatus.FormattingEnabled = true;
            this.cbPlateStatus.Items.AddRange(new object[] {
            "Original",
            "False",
            "Cloned",
            "Rental",
            "Stolen Vehicle",
            "Not Registered"});
            this.cbPlateStatus.Location = new System.Drawing.Point(271, 19);
            this.cbPlateStatus.Name = "cbPlateStatus";
            this.cbPlateStatus.Size = new System.Drawing.Size(91, 21);
            this.cbPlateStatus.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(430, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(33, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Level";
            // 
            // tbDataSource
            // 
            this.tbDataSource.Location = new System.Drawing.Point(411, 48);
            this.tbDataSource.Name = "tbDataSource";
            this.tbDataSource.Size = new System.Drawing.Size(128, 20);
            this.tbDataSource.TabIndex = 5;
            // 
            // tbCapturedBy
            // 
            this.tbCapturedBy.Location = new System.Drawing.Point(411, 100);
            this.tbCapturedBy.Name = "tbCapturedBy";
            this.tbCapturedBy.ReadOnly = true;
            this.tbCapturedBy.Size = new System.Drawing.Size(128, 20);
            this.tbCapturedBy.TabIndex = 7;
            // 
            // tbFullEmailAlerts
            // 
            this.tbFullEmailAlerts.Location = new System.Drawing.Point(152, 45);
            this.tbFullEmailAlerts.Name = "tbFullEmailAlerts";
            this.tbFullEmailAlerts.Size = new System.Drawing.Size(332, 20);
            this.tbFullEmailAlerts.TabIndex = 1;
            // 
            // tbShortEmailAlerts
            // 
            this.tbShortEmailAlerts.Location = new System.Drawing.Point(152, 71);
            this.tbShortEmailAlerts.Name = "tbShortEmailAlerts";
            this.tbShortEmailAlerts.Size = new System.Drawing.Size(332, 20);
            this.tbShortEmailAlerts.TabIndex = 2;
            // 
            // tbReportedBy
            // 
            this.tbReportedBy.Location = new System.Drawing.Point(411, 74);
            this.tbReportedBy.Name = "tbReportedBy";
            this.tbReportedBy.Size = new System.Drawing.Size(128, 20);
            this.tbReportedBy.TabIndex = 6;
            // 
            // tbStatusCode
            // 
            this.tbStatusCode.Location = new System.Drawing.Point(411, 22);
            this.tbStatusCode.Name = "tbStatusCode";
            this.tbStatusCode.Size = new System.Drawing.Size(128, 20);
            this.tbStatusCode.TabIndex = 4;
            // 
            // tbCaseNumber
            // 
            this.tbCaseNumber.Location = new System.Drawing.Point(99, 22);
            this.tbCaseNumber.Name = "tbCaseNumber";
            this.tbCaseNumber.Size = new System.Drawing.Size(128, 20);
            this.tbCaseNumber.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(322, 103);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Captured By";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 48);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(116, 13);
            this.label8.TabIndex = 12;
            this.label8.Text = "Primary Contact Details";
            // 
            // tbNotes
            // 
            this.tbNotes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbNotes.Location = new System.Drawing.Point(5, 18);
            this.tbNotes.Multiline = true;
            this.tbNotes.Name = "tbNotes";
            this.tbNotes.Size = new System.Drawing.Size(554, 118);
            this.tbNotes.TabIndex = 0;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 74);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(133, 13);
            this.label9.TabIndex = 9;
            this.label9.Text = "Secondary Contact Details";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(322, 51);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(67, 13);
            this.label11.TabIndex = 7;
            this.label11.Text = "Data Source";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(322, 77);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(66, 13);
            this.label12.TabIndex = 6;
            this.label12.Text = "Reported By";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(322, 25);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(65, 13);
            this.label13.TabIndex = 5;
            this.label13.Text = "Status Code";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(10, 77);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(83, 13);
            this.label14.TabIndex = 4;
            this.label14.Text = "Date of Offence";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(10, 25);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(71, 13);
            this.label15.TabIndex = 11;
            this.label15.Text = "Case Number";
            // 
            // gbIncident
            // 
            this.gbIncident.Controls.Add(this.tbDataSource);
            this.gbIncident.Controls.Add(this.tbCapturedBy);
            this.gbIncident.Controls.Add(this.tbIOContact);
            this.gbIncident.Controls.Add(this.tbDateOfOffence);
            this.gbIncident.Controls.Add(this.tbReportedBy);
            this.gbIncident.Controls.Add(this.tbStatusCode);
            this.gbIncident.Controls.Add(this.tbCaseNumber);
            this.gbIncident.Controls.Add(this.label7);
            this.gbIncident.Controls.Add(this.label11);
            this.gbIncident.Controls.Add(this.label12);
            this.gbIncident.Controls.Add(this.tbCrimeType);
            this.gbIncident.Controls.Add(this.label13);
            this.gbIncident.Controls.Add(this.label20);
            this.gbIncident.Controls.Add(this.label18);
            this.gbIncident.Controls.Add(this.label14);
            this.gbIncident.Controls.Add(this.label15);
            this.gbIncident.Location = new System.Drawing.Point(12, 176);
            this.gbIncident.Name = "gbIncident";
            this.gbIncident.Size = new System.Drawing.Size(562, 130);
            this.gbIncident.TabIndex = 1;
            this.gbIncident.TabStop = false;
            this.gbIncident.Text = "Incident";
            // 
            // tbIOContact
            // 
            this.tbIOContact.Location = new System.Drawing.Point(99, 100);
            this.tbIOContact.Name = "tbIOContact";
            this.tbIOContact.Size = new System.Drawing.Size(192, 20);
            this.tbIOContact.TabIndex = 3;
            // 
            // tbDateOfOffence
            // 
            this.tbDateOfOffence.Location = new System.Drawing.Point(99, 74);
            this.tbDateOfOffence.Name = "tbDateOfOffence";
            this.tbDateOfOffence.Size = new System.Drawing.Size(128, 20);
            this.tbDateOfOffence.TabIndex = 2;
            // 
            // tbCrimeType
            // 
            this.tbCrimeType.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.tbCrimeType.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.tbCrimeType.Location = new System.Drawing.Point(99, 48);
            this.tbCrimeType.Name = "tbCrimeType";
            this.tbCrimeType.Size = new System.Drawing.Size(128, 20);
            this.tbCrimeType.TabIndex = 1;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(10, 103);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(67, 13);
            this.label20.TabIndex = 4;
            this.label20.Text = "IO && Contact";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(10, 51);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(60, 13);
            this.label18.TabIndex = 0;
            this.label18.Text = "Crime Type";
            // 
            // gbVehicleDetails
            // 
            this.gbVehicleDetails.Controls.Add(this.tbLevels);
            this.gbVehicleDetails.Controls.Add(this.btSelectLevels);
            this.gbVehicleDetails.Controls.Add(this.cbPlateStatus);
            this.gbVehicleDetails.Controls.Add(this.tbVehicleFeatures);
            this.gbVehicleDetails.Controls.Add(this.label4);
            this.gbVehicleDetails.Controls.Add(this.tbVehicleType);
            this.gbVehicleDetails.Controls.Add(this.label17);
            this.gbVehicleDetails.Controls.Add(this.tbColour);
            this.gbVehicleDetails.Controls.Add(this.label10);
            this.gbVehicleDetails.Controls.Add(this.tbModel);
            this.gbVehicleDetails.Controls.Add(this.label3);
            this.gbVehicleDetails.Controls.Add(this.tbMake);
            this.gbVehicleDetails.Controls.Add(this.label2);
            this.gbVehicleDetails.Controls.Add(this.tbNumberPlate);
            this.gbVehicleDetails.Controls.Add(this.label5);
            this.gbVehicleDetails.Controls.Add(this.label1);
            this.gbVehicleDetails.Controls.Add(this.label6);
            this.gbVehicleDetails.Location = new System.Drawing.Point(10, 19);
            this.gbVehicleDetails.Name = "gbVehicleDetails";
            this.gbVehicleDetails.Size = new System.Drawing.Size(564, 151);
            this.gbVehicleDetails.TabIndex = 0;
            this.gbVehicleDetails.TabStop = false;
            this.gbVehicleDetails.Text = "Vehicle Details";
            // 
            // tbLevels
            // 
            this.tbLevels.Enabled = false;
            this.tbLevels.Location = new System.Drawing.Point(424, 44);
            this.tbLevels.Multiline = true;
            this.tbLevels.Name = "tbLevels";
            this.tbLevels.ReadOnly = true;
            this.tbLevels.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLevels.Size = new System.Drawing.Size(116, 46);
            this.tbLevels.TabIndex = 9;
            // 
            // btSelectLevels
            // 
            this.btSelectLevels.Location = new System.Drawing.Point(479, 17);
            this.btSelectLevels.Name = "btSelectLevels";
            this.btSelectLevels.Size = new System.Drawing.Size(41, 22);
            this.btSelectLevels.TabIndex = 2;
            this.btSelectLevels.Text = "...";
            this.btSelectLevels.UseVisualStyleBackColor = true;
            this.btSelectLevels.Click += new System.EventHandler(this.btSelectLevels_Click);
            // 
            // tbVehicleType
            // 
            this.tbVehicleType.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.tbVehicleType.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.tbVehicleType.Location = new System.Drawing.Point(290, 71);
            this.tbVehicleType.Name = "tbVehicleType";
            this.tbVehicleType.Size = new System.Drawing.Size(100, 20);
            this.tbVehicleType.TabIndex = 6;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(213, 74);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(69, 13);
            this.label17.TabIndex = 0;
            this.label17.Text = "Vehicle Type";
            // 
            // tbColour
            // 
            this.tbColour.AutoCompleteCustomSource.AddRange(new string[] {
            "White",
            "Red",
            "Blue",
            "Light Blue",
            "Green",
            "Yellow",
            "Brown"});
            this.tbColour.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.tbColour.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.tbColour.Location = new System.Drawing.Point(101, 71);
            this.tbColour.Name = "tbColour";
            this.tbColour.Size = new System.Drawing.Size(100, 20);
            this.tbColour.TabIndex = 5;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(18, 74);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(37, 13);
            this.label10.TabIndex = 0;
            this.label10.Text = "Colour";
            // 
            // gbNotifications
            // 
            this.gbNotifications.Controls.Add(this.lblSMSLength);
            this.gbNotifications.Controls.Add(this.tbFullEmailAlerts);
            this.gbNotifications.Controls.Add(this.tbSMSAlert);
            this.gbNotifications.Controls.Add(this.tbShortEmailAlerts);
            this.gbNotifications.Controls.Add(this.label19);
            this.gbNotifications.Controls.Add(this.label8);
            this.gbNotifications.Controls.Add(this.label9);
            this.gbNotifications.Location = new System.Drawing.Point(12, 468);
            this.gbNotifications.Name = "gbNotifications";
            this.gbNotifications.Size = new System.Drawing.Size(562, 103);
            this.gbNotifications.TabIndex = 3;
            this.gbNotifications.TabStop = false;
            this.gbNotifications.Text = "Notifications";
            // 
            // lblSMSLength
            // 
            this.lblSMSLength.Location = new System.Drawing.Point(485, 22);
            this.lblSMSLength.Name = "lblSMSLength";
            this.lblSMSLength.Size = new System.Drawing.Size(66, 17);
            this.lblSMSLength.TabIndex = 13;
            this.lblSMSLength.Text = "Length: 0";
            // 
            // tbSMSAlert
            // 
            this.tbSMSAlert.Location = new System.Drawing.Point(99, 19);
            this.tbSMSAlert.Name = "tbSMSAlert";
            this.tbSMSAlert.Size = new System.Drawing.Size(385, 20);
            this.tbSMSAlert.TabIndex = 0;
            this.tbSMSAlert.TextChanged += new System.EventHandler(this.tbSMSAlert_TextChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(8, 22);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(54, 13);
            this.label19.TabIndex = 9;
            this.label19.Text = "SMS Alert";
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(499, 581);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btSave
            // 
            this.btSave.Location = new System.Drawing.Point(418, 581);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(75, 23);
            this.btSave.TabIndex = 4;
            this.btSave.Text = "Save";
            this.btSave.UseVisualStyleBackColor = true;
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // gbNotes
            // 
            this.gbNotes.Controls.Add(this.tbNotes);
            this.gbNotes.Location = new System.Drawing.Point(10, 319);
            this.gbNotes.Name = "gbNotes";
            this.gbNotes.Padding = new System.Windows.Forms.Padding(5);
            this.gbNotes.Size = new System.Drawing.Size(564, 141);
            this.gbNotes.TabIndex = 2;
            this.gbNotes.TabStop = false;
            this.gbNotes.Text = "Notes";
            // 
            // gbResident
            // 
            this.gbResident.Controls.Add(this.tbResidentTelephone);
            this.gbResident.Controls.Add(this.tbResidentCellphone);
            this.gbResident.Controls.Add(this.tbResidentSurname);
            this.gbResident.Controls.Add(this.tbResidentFirstName);
            this.gbResident.Controls.Add(this.label22);
            this.gbResident.Controls.Add(this.tbResidentAddress);
            this.gbResident.Controls.Add(this.label23);
            this.gbResident.Controls.Add(this.label25);
            this.gbResident.Controls.Add(this.label26);
            this.gbResident.Controls.Add(this.label27);
            this.gbResident.Location = new System.Drawing.Point(590, 176);
            this.gbResident.Name = "gbResident";
            this.gbResident.Size = new System.Drawing.Size(562, 130);
            this.gbResident.TabIndex = 1;
            this.gbResident.TabStop = false;
            this.gbResident.Text = "Resident";
            // 
            // tbResidentTelephone
            // 
            this.tbResidentTelephone.Location = new System.Drawing.Point(99, 74);
            this.tbResidentTelephone.Name = "tbResidentTelephone";
            this.tbResidentTelephone.Size = new System.Drawing.Size(128, 20);
            this.tbResidentTelephone.TabIndex = 2;
            // 
            // tbResidentCellphone
            // 
            this.tbResidentCellphone.Location = new System.Drawing.Point(411, 74);
            this.tbResidentCellphone.Name = "tbResidentCellphone";
            this.tbResidentCellphone.Size = new System.Drawing.Size(128, 20);
            this.tbResidentCellphone.TabIndex = 6;
            // 
            // tbResidentSurname
            // 
            this.tbResidentSurname.Location = new System.Drawing.Point(377, 22);
            this.tbResidentSurname.Name = "tbResidentSurname";
            this.tbResidentSurname.Size = new System.Drawing.Size(162, 20);
            this.tbResidentSurname.TabIndex = 4;
            // 
            // tbResidentFirstName
            // 
            this.tbResidentFirstName.Location = new System.Drawing.Point(99, 22);
            this.tbResidentFirstName.Name = "tbResidentFirstName";
            this.tbResidentFirstName.Size = new System.Drawing.Size(163, 20);
            this.tbResidentFirstName.TabIndex = 0;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(322, 77);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(74, 13);
            this.label22.TabIndex = 6;
            this.label22.Text = "Cellphone No.";
            // 
            // tbResidentAddress
            // 
            this.tbResidentAddress.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.tbResidentAddress.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.tbResidentAddress.Location = new System.Drawing.Point(99, 48);
            this.tbResidentAddress.Name = "tbResidentAddress";
            this.tbResidentAddress.Size = new System.Drawing.Size(440, 20);
            this.tbResidentAddress.TabIndex = 1;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(322, 25);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(49, 13);
            this.label23.TabIndex = 5;
            this.label23.Text = "Surname";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(10, 51);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(45, 13);
            this.label25.TabIndex = 0;
            this.label25.Text = "Address";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(10, 77);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(80, 13);
            this.label26.TabIndex = 4;
            this.label26.Text = "Telelphone No.";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(10, 25);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(57, 13);
            this.label27.TabIndex = 11;
            this.label27.Text = "First Name";
            // 
            // VehicleOfInterestEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(587, 616);
            this.Controls.Add(this.gbNotes);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.gbNotifications);
            this.Controls.Add(this.gbVehicleDetails);
            this.Controls.Add(this.gbResident);
            this.Controls.Add(this.gbIncident);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VehicleOfInterestEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Vehicle of Interest";
            this.gbIncident.ResumeLayout(false);
            this.gbIncident.PerformLayout();
            this.gbVehicleDetails.ResumeLayout(false);
            this.gbVehicleDetails.PerformLayout();
            this.gbNotifications.ResumeLayout(false);
            this.gbNotifications.PerformLayout();
            this.gbNotes.ResumeLayout(false);
            this.gbNotes.PerformLayout();
            this.gbResident.ResumeLayout(false);
            this.gbResident.PerformLayout();
            this.ResumeLayout(false);

        }
        
        #endregion
        
        private System.ComponentModel.IContainer components;
        
        private System.Windows.Forms.Label label1;
        
        private System.Windows.Forms.TextBox tbNumberPlate;
        
        private System.Windows.Forms.Label label2;
        
        private System.Windows.Forms.TextBox tbMake;
        
        private System.Windows.Forms.Label label3;
        
        private System.Windows.Forms.TextBox tbModel;
        
        private System.Windows.Forms.Label label4;
        
        private System.Windows.Forms.TextBox tbVehicleFeatures;
        
        private System.Windows.Forms.Label label5;
        
        private System.Windows.Forms.ComboBox cbPlateStatus;
        
        private System.Windows.Forms.Label label6;
        
        private System.Windows.Forms.TextBox tbDataSource;
        
        private System.Windows.Forms.TextBox tbCapturedBy;
        
        private System.Windows.Forms.TextBox tbFullEmailAlerts;
        
        private System.Windows.Forms.TextBox tbShortEmailAlerts;
        
        private System.Windows.Forms.TextBox tbReportedBy;
        
        private System.Windows.Forms.TextBox tbStatusCode;
        
        private System.Windows.Forms.TextBox tbCaseNumber;
        
        private System.Windows.Forms.Label label7;
        
        private System.Windows.Forms.Label label8;
        
        private System.Windows.Forms.TextBox tbNotes;
        
        private System.Windows.Forms.Label label9;
        
        private System.Windows.Forms.Label label11;
        
        private System.Windows.Forms.Label label12;
        
        private System.Windows.Forms.Label label13;
        
        private System.Windows.Forms.Label label14;
        
        private System.Windows.Forms.Label label15;
        
        private System.Windows.Forms.GroupBox gbIncident;
        
        private System.Windows.Forms.GroupBox gbVehicleDetails;
        
        private System.Windows.Forms.GroupBox gbNotifications;
        
        private System.Windows.Forms.Button btCancel;
        
        private System.Windows.Forms.Button btSave;

        private System.Windows.Forms.TextBox tbDateOfOffence;

        private System.Windows.Forms.TextBox tbColour;

        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tbVehicleType;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label lblSMSLength;
        private System.Windows.Forms.TextBox tbSMSAlert;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox tbIOContact;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.GroupBox gbNotes;
        private System.Windows.Forms.TextBox tbLevels;
        private System.Windows.Forms.Button btSelectLevels;
        private System.Windows.Forms.TextBox tbCrimeType;
        private System.Windows.Forms.GroupBox gbResident;
        private System.Windows.Forms.TextBox tbResidentTelephone;
        private System.Windows.Forms.TextBox tbResidentCellphone;
        private System.Windows.Forms.TextBox tbResidentSurname;
        private System.Windows.Forms.TextBox tbResidentFirstName;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox tbResidentAddress;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label27;
    }
}
