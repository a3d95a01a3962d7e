/*
 * Loads a CSV list of vehicles of interest into VOI objects, shows them in a list view, and then
 * sends the whole list from a background thread to whichever connection the form was built with.
 * The flow is Browse to pick a file, Preview to parse it into ImportedVehicles and fill the list,
 * then Import to start the worker thread. A 200 ms UI timer polls the shared flags and counters
 * that the worker leaves behind, and updates the progress bar and button text. Import stays
 * disabled until a preview has built the list.
 */
using CsvHelper;
using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;


namespace LPRCommon.CentralDatabase.VOIManagement {
    public class VOIImportForm : Form {
        /// <summary>
        /// Rebuilt from scratch by every preview and read by the import thread without copying, so
        /// it must not be replaced while an import is running.
        /// </summary>
        protected List<VOI> ImportedVehicles;
        protected ObvoBexWebSocketConnectionClass VaultConnection;
        protected CentralDatabaseAdminClientClass CDBConnection;
        protected object CDBConnectionLock;
        protected VOIDatabase VOIdb;
        /// <summary>
        /// Created anew on each import start.
        /// </summary>
        protected TrackedThread ImportThread;
        /// <summary>
        /// Written true by the worker thread when it finishes and read on the UI thread by the
        /// click handler and timer. True means idle, so the next Import click starts a new run
        /// rather than cancelling.
        /// </summary>
        protected bool bImportFinished;
        /// <summary>
        /// Cleared when an import starts and set when Import is clicked again during a run.
        /// </summary>
        protected bool bAbortImport;
        /// <summary>
        /// Reset to zero at import start and shown by the timer as the numerator of the progress.
        /// </summary>
        protected int ImportedVOIComplete;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader columnIOContact;
        private System.Windows.Forms.ColumnHeader columnAlertMessage;
        private System.Windows.Forms.ColumnHeader columnDataSource;
        private System.Windows.Forms.ColumnHeader columnResidentFirstname;
        private System.Windows.Forms.ColumnHeader columnResidentSurname;
        private System.Windows.Forms.ColumnHeader columnIODetails;
        private System.Windows.Forms.ColumnHeader columnResidentAddress;
        private System.Windows.Forms.ColumnHeader columnResidentCellphone;
        private System.Windows.Forms.ColumnHeader columnNotes;
        private System.Windows.Forms.ColumnHeader columnPrimaryEmail;
        private System.Windows.Forms.ColumnHeader columnSecondaryEmail;
        private System.Windows.Forms.ColumnHeader columnGUID;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox tbFilename;
        private System.Windows.Forms.Button btPreview;
        private System.Windows.Forms.Button btImport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btBrowse;
        private System.Windows.Forms.ColumnHeader columnResidentTelephone;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ListView lvImportList;
        private System.Windows.Forms.ColumnHeader columnNumberPlate;
        private System.Windows.Forms.ColumnHeader columnMake;
        private System.Windows.Forms.ColumnHeader columnModel;
        private System.Windows.Forms.ColumnHeader columnColour;
        private System.Windows.Forms.ColumnHeader columnVehicleType;
        private System.Windows.Forms.ColumnHeader columnFeatures;
        private System.Windows.Forms.ColumnHeader columnPlateStatus;
        private System.Windows.Forms.ColumnHeader columnLevel;
        private System.Windows.Forms.ColumnHeader columnCaseNumber;
        private System.Windows.Forms.ColumnHeader columnDateOfOffence;
        private System.Windows.Forms.ColumnHeader columnCrimeType;
        private System.Windows.Forms.ProgressBar pbImportProgress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Timer UpdateTimer;
        private System.Windows.Forms.ColumnHeader columnReportedBy;
        private System.Windows.Forms.Label lblRecordCount;
        /// <summary>
        /// Central-database variant: only CDBConnection is set, so the worker takes only the
        /// UpdateBulkVOI branch.
        /// </summary>
        public VOIImportForm(
            CentralDatabaseAdminClientClass connection,
            object lockobject,
            VOIDatabase voi_db
        ) {
            this.CDBConnection = connection;
            this.CDBConnectionLock = lockobject;
            this.VOIdb = voi_db;

            // InitializeComponent must run before btImport is touched, because it creates the
            // button.
            this.InitializeComponent();
            this.btImport.Enabled = false;

            // Starts in the idle state, so the first Import click starts a run.
            this.bImportFinished = true;
        }

        /// <summary>
        /// Vault variant: only VaultConnection is set, so the worker takes only the AddVOI branch,
        /// keyed by voi_db.GUID.
        /// </summary>
        public VOIImportForm(
            ObvoBexWebSocketConnectionClass connection,
            object lockobject,
            VOIDatabase voi_db
        ) {
            this.VaultConnection = connection;
            this.CDBConnectionLock = lockobject;
            this.VOIdb = voi_db;

            this.InitializeComponent();
            this.btImport.Enabled = false;

            this.bImportFinished = true;
        }

        /// <summary>
        /// Normalises both the file's headers and the names passed to GetField by removing all
        /// whitespace and lowercasing, so "Number Plate", "numberplate" and "NUMBER PLATE" all
        /// match. The index argument is ignored.
        /// </summary>
        protected static string HeaderMatch(string header, int index) {
            return Regex.Replace(header, @"\s", string.Empty).ToLower();
        }

        /// <summary>
        /// Parses the file into ImportedVehicles row by row, and only after the whole file has been
        /// read fills the list view from it. A parse error is logged and shown, and the list view
        /// is left empty.
        /// </summary>
        private void btPreview_Click(object sender, EventArgs e) {
            this.lvImportList.Items.Clear();
            // Replaced before the file check, so a bad file name also discards the previous
            // preview's rows.
            this.ImportedVehicles = new List<VOI>();

            if (!File.Exists(this.tbFilename.Text)) {
                MessageBox.Show("Please enter a valid file name.");
                return;
            }

            try {
                using (TextReader fileReader = File.OpenText(this.tbFilename.Text)) {
                    CsvReader csvData = new CsvReader(fileReader);
                    csvData.Configuration.Delimiter = ",";
                    csvData.Configuration.Quote = '"';
                    csvData.Configuration.HasHeaderRecord = true;
                    csvData.Configuration.PrepareHeaderForMatch = HeaderMatch;
                    // A null callback means CsvHelper does not raise its missing-field handler
                    // when a named column is absent.
                    csvData.Configuration.MissingFieldFound = null;

                    // The first Read loads the header row and ReadHeader registers it. Without
                    // this pair, the name-based GetField calls below would have no header to match
                    // against.
                    csvData.Read();
                    csvData.ReadHeader();

                    while (csvData.Read()) {
                        VOI vehicle = new VOI();
                        // Every row is tagged with the target database's ID, whatever the file
                        // contains.
                        vehicle.SubType = this.VOIdb.DatabaseID.ToString();
                        vehicle.NumberPlate = csvData.GetField<string>("Number Plate");
                        vehicle.Make = csvData.GetField<string>("Make");
                        vehicle.Model = csvData.GetField<string>("Model");
                        vehicle.Color = csvData.GetField<string>("Colour");
                        vehicle.VehicleType = csvData.GetField<string>("Vehicle Type");
                        vehicle.VehicleFeatures = csvData.GetField<string>("Vehicle Features");

                        // The value is lowercased before the switch, so "Cloned" and "CLONED" both
                        // match. Both "not registered" and "unregistered" map to the unregistered
                        // status, and any other text, including an empty cell, becomes unknown.
                        string plateStatus = (csvData.GetField<string>("Plate Status") ?? string.Empty).ToLower();
                        switch (plateStatus) {
                            case "original":
                                vehicle.PlateStatus = VOI.PS_ORIGINAL;
                                break;
                            case "false":
                                vehicle.PlateStatus = VOI.PS_FALSE;
                                break;
                            case "not registered":
                            case "unregistered":
                                vehicle.PlateStatus = VOI.PS_UNREGISTERED;
                                break;
                            case "cloned":
                                vehicle.PlateStatus = VOI.PS_CLONED;
                                break;
                            case "unknown":
                                vehicle.PlateStatus = VOI.PS_UNKNOWN;
                                break;
                            default:
                                vehicle.PlateStatus = VOI.PS_UNKNOWN;
                                break;
                        }

                        // The cell is split on commas, so a quoted cell "L1,L3,Resident" yields
                        // levels 1, 3 and 49. Matching is case-sensitive and nothing is trimmed,
                        // so " L2" with a leading space or "l2" is skipped silently. "Lx" is
                        // reported on the console and skipped.
                        string[] levelsStr = (csvData.GetField<string>("Levels") ?? string.Empty).Split(',');
                        // Cleared so that only the file's levels remain, not any the VOI
                        // constructor may have added.
                        vehicle.Levels.Clear();
                        foreach (string levelStr in levelsStr) {
                            if (levelStr == "Resident") {
                                vehicle.Levels.Add(49);
                            } else if (levelStr.StartsWith("L")) {
                                string levelnum = levelStr.Substring(1);
                                Int32 level = -1;
                                if (Int32.TryParse(levelnum, out level)) {
                                    vehicle.Levels.Add(level);
                                } else {
                                    Console.WriteLine("Invalid level for " + vehicle.NumberPlate + ", Levels are:'" + levelnum + "'");
                                }
                            }
                        }

                        // Parsed with the current culture's rules. An empty or unparsable value
                        // leaves ExpiryDate unassigned.
                        string expDate = csvData.GetField<string>("Expiry Date") ?? string.Empty;
                        if (expDate.Length > 0) {
                            DateTime dDate;
                            if (DateTime.TryParse(expDate, out dDate)) {
                                vehicle.ExpiryDate = dDate;
                            }
                        }

                        VOICrimeDetails details = new VOICrimeDetails();
                        details.CaseNo = csvData.GetField<string>("Case Number");

                        // The header text has to match the file exactly apart from spaces and
                        // case. The value is parsed strictly as day-month-four-digit-year, so
                        // "05-03-2021" is the 5th of March. A month-first value such as
                        // "03-25-2021" fails and DateOfOffence is not assigned.
                        string dt = csvData.GetField<string>("Date of Offense (dd-mm-yyyy)") ?? string.Empty;
                        if (dt.Length > 0) {
                            string dateFormat = "dd-MM-yyyy";

                            DateTime date;
                            if (DateTime.TryParseExact(dt, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) {
                                details.DateOfOffence = date;
                            }
                        }

                        details.Offence = csvData.GetField<string>("Offence");

                        details.IOContact = csvData.GetField<string>("IO Contact");
                        details.IODetails = csvData.GetField<string>("IO Details");
                        details.AlertMessage = csvData.GetField<string>("Alert Message");
                        details.ReportedBy = csvData.GetField<string>("Reported By");
                        vehicle.CrimeDetails = details;

                        VOIResidentDetails resident = new VOIResidentDetails();
                        resident.FirstName = csvData.GetField<string>("Resident Firstname");
                        resident.Surname = csvData.GetField<string>("Resident Surname");
                        resident.Address = csvData.GetField<string>("Resident Address");
                        resident.Telephone = csvData.GetField<string>("Resident Telephone");
                        resident.Cellphone = csvData.GetField<string>("Resident Cellphone");
                        vehicle.ResidentDetails = resident;

                        vehicle.Notes = csvData.GetField<string>("Notes");
                        vehicle.DataSource = csvData.GetField<string>("Data Source");
                        vehicle.PrimaryEmail = csvData.GetField<string>("Primary Email");
                        vehicle.SecondaryEmail = csvData.GetField<string>("Secondary Email");

                        // The GUID is assigned only when the cell is non-empty, so a blank cell
                        // keeps whatever VehicleGUID the VOI constructor gave the vehicle.
                        if ((csvData.GetField<string>("GUID") ?? string.Empty).Length > 0) {
                            vehicle.VehicleGUID = csvData.GetField<string>("GUID");
                        }
                        this.ImportedVehicles.Add(vehicle);
                    }
                }

                // Layout is suspended while the items are added, so the list is laid out once at
                // the end rather than once per row.
                lvImportList.SuspendLayout();
                foreach (VOI vehicle in this.ImportedVehicles) {
                    VOIImportListViewItem item = new VOIImportListViewItem();
                    item.SetVehicle(vehicle);
                    this.lvImportList.Items.Add(item);
                }
                lvImportList.ResumeLayout(true);
                this.lblRecordCount.Text = "Records: " + this.ImportedVehicles.Count;
            } catch (Exception ex) {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Importing file.", ex);
                MessageBox.Show("Unable to import file:\n" + ex.ToString());
            }

            // This is outside the try block, so Import is also enabled after a caught error.
            // ImportedVehicles then holds only the rows parsed before the failure.
            this.btImport.Enabled = true;
        }

        /// <summary>
        /// Acts as a toggle. When idle, it resets the counters, sizes the progress bar to the row
        /// count, starts the poll timer and launches the worker. During a run, it only sets
        /// bAbortImport.
        /// </summary>
        private void btImport_Click(object sender, EventArgs e) {
            if (this.bImportFinished) {
                this.bImportFinished = false;
                this.bAbortImport = false;
                this.ImportedVOIComplete = 0;
                this.btImport.Text = "Cancel";

                this.pbImportProgress.Minimum = 0;
                // The maximum equals the number of parsed rows. For 250 rows the bar runs from 0
                // to 250, and the timer shows "Imported: n/250".
                this.pbImportProgress.Maximum = this.ImportedVehicles.Count;
                this.pbImportProgress.Value = 0;
                // The timer is started before the worker, so a worker that finishes at once is
                // still seen by the next tick.
                this.UpdateTimer.Start();

                // The worker runs off the UI thread and so must not touch controls. It only calls
                // the connection and then sets bImportFinished, which the timer then reacts to.
                this.ImportThread = new TrackedThread(
                    (ThreadStart)(() => {
                        try {
                            if (this.CDBConnection != null) {
                                lock (this.CDBConnectionLock) {
                                    this.CDBConnection.UpdateBulkVOI(this.ImportedVehicles);
                                }
                            }
                            if (this.VaultConnection != null) {
                                // The VOI list is converted to the vault's WSVOI type before it is
                                // sent under this database's GUID.
                                List<WSVOI> wsvois = LPRCommon.CentralDatabase.CDBServer.WSocketServer.ClassConversionTool.Convert<List<WSVOI>>(this.ImportedVehicles);
                                lock (this.CDBConnectionLock) {
                                    this.VaultConnection.AddVOI(this.VOIdb.GUID, wsvois);
                                }
                            }
                        } catch (Exception ex) {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error importing VOI list.", ex);
                        } finally {
                            this.bImportFinished = true;
                        }
                    })
                );
                this.ImportThread.Name = "VOI Import";
                this.ImportThread.Start();
            } else {
                this.bAbortImport = true;
            }
        }

        /// <summary>
        /// Only fills the file name box. Nothing is parsed until Preview is clicked.
        /// </summary>
        private void btBrowse_Click(object sender, EventArgs e) {
            OpenFileDialog opendlg = new OpenFileDialog();
            opendlg.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            if (opendlg.ShowDialog() == DialogResult.OK) {
                this.tbFilename.Text = opendlg.FileName;
            }
        }

        /// <summary>
        /// Runs on the UI thread every 200 ms while an import is active. When the worker has
        /// flagged completion, it restores the button label, stops polling and fills the bar. Until
        /// then, it mirrors ImportedVOIComplete into the bar and the label.
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs e) {
            if (this.bImportFinished) {
                this.btImport.Text = "Import";
                this.UpdateTimer.Stop();
                this.pbImportProgress.Value = this.pbImportProgress.Maximum;
            } else {
                this.pbImportProgress.Value = this.ImportedVOIComplete;
                this.lblRecordCount.Text = "Imported: " + this.ImportedVOIComplete.ToString() + "/" + this.pbImportProgress.Maximum.ToString();
            }
        }

        /// <summary>
        /// Disposes the designer's component container, which holds UpdateTimer, and then the form
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: panel2 is docked at the top and holds the file controls and progress,
        /// and panel3 fills the rest with the details list view. The order of the list view's
        /// columns must match the order of the sub-items added in SetVehicle.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.columnIOContact = new System.Windows.Forms.ColumnHeader();
            this.columnAlertMessage = new System.Windows.Forms.ColumnHeader();
            this.columnDataSource = new System.Windows.Forms.ColumnHeader();
            this.columnResidentFirstname = new System.Windows.Forms.ColumnHeader();
            this.columnResidentSurname = new System.Windows.Forms.ColumnHeader();
            this.columnIODetails = new System.Windows.Forms.ColumnHeader();
            this.columnResidentAddress = new System.Windows.Forms.ColumnHeader();
            this.columnResidentCellphone = new System.Windows.Forms.ColumnHeader();
            this.columnNotes = new System.Windows.Forms.ColumnHeader();
            this.columnPrimaryEmail = new System.Windows.Forms.ColumnHeader();
            this.columnSecondaryEmail = new System.Windows.Forms.ColumnHeader();
            this.columnGUID = new System.Windows.Forms.ColumnHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pbImportProgress = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.tbFilename = new System.Windows.Forms.TextBox();
            this.btPreview = new System.Windows.Forms.Button();
            this.btImport = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btBrowse = new System.Windows.Forms.Button();
            this.columnResidentTelephone = new System.Windows.Forms.ColumnHeader();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lvImportList = new System.Windows.Forms.ListView();
            this.columnNumberPlate = new System.Windows.Forms.ColumnHeader();
            this.columnMake = new System.Windows.Forms.ColumnHeader();
            this.columnModel = new System.Windows.Forms.ColumnHeader();
            this.columnColour = new System.Windows.Forms.ColumnHeader();
            this.columnVehicleType = new System.Windows.Forms.ColumnHeader();
            this.columnFeatures = new System.Windows.Forms.ColumnHeader();
            this.columnPlateStatus = new System.Windows.Forms.ColumnHeader();
            this.columnLevel = new System.Windows.Forms.ColumnHeader();
            this.columnCaseNumber = new System.Windows.Forms.ColumnHeader();
            this.columnDateOfOffence = new System.Windows.Forms.ColumnHeader();
            this.columnCrimeType = new System.Windows.Forms.ColumnHeader();
            this.columnReportedBy = new System.Windows.Forms.ColumnHeader();
            this.UpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.lblRecordCount = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // columnIOContact
            // 
            this.columnIOContact.Text = "IO & Contact";
            this.columnIOContact.Width = 103;
            // 
            // columnAlertMessage
            // 
            this.columnAlertMessage.Text = "Alert Message";
            this.columnAlertMessage.Width = 78;
            // 
            // columnDataSource
            // 
            this.columnDataSource.Text = "Data Source";
            this.columnDataSource.Width = 80;
            // 
            // columnResidentFirstname
            // 
            this.columnResidentFirstname.Text = "Resident Firstname";
            // 
            // columnResidentSurname
            // 
            this.columnResidentSurname.Text = "Resident Surname";
            // 
            // columnIODetails
            // 
            this.columnIODetails.Text = "IO Details";
            this.columnIODetails.Width = 74;
            // 
            // columnResidentAddress
            // 
            this.columnResidentAddress.Text = "Resident Address";
            // 
            // columnResidentCellphone
            // 
            this.columnResidentCellphone.Text = "Resident Cellphone";
            // 
            // columnNotes
            // 
            this.columnNotes.Text = "Notes";
            this.columnNotes.Width = 232;
            // 
            // columnPrimaryEmail
            // 
            this.columnPrimaryEmail.Text = "Primary Email Address";
            this.columnPrimaryEmail.Width = 129;
            // 
            // columnSecondaryEmail
            // 
            this.columnSecondaryEmail.Text = "Secondary Email Address";
            this.columnSecondaryEmail.Width = 100;
            // 
            // columnGUID
            // 
            this.columnGUID.Text = "GUID";
            this.columnGUID.Width = 151;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblRecordCount);
            this.panel2.Controls.Add(this.pbImportProgress);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.tbFilename);
            this.panel2.Controls.Add(this.btPreview);
            this.panel2.Controls.Add(this.btImport);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.btBrowse);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(776, 83);
            this.panel2.TabIndex = 9;
            // 
            // pbImportProgress
            // 
            this.pbImportProgress.Location = new System.Drawing.Point(65, 53);
            this.pbImportProgress.Name = "pbImportProgress";
            this.pbImportProgress.Size = new System.Drawing.Size(381, 13);
            this.pbImportProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbImportProgress.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Progress";
            // 
            // tbFilename
            // 
            this.tbFilename.Location = new System.Drawing.Point(65, 16);
            this.tbFilename.Name = "tbFilename";
            this.tbFilename.Size = new System.Drawing.Size(300, 20);
            this.tbFilename.TabIndex = 0;
            // 
            // btPreview
            // 
            this.btPreview.Location = new System.Drawing.Point(691, 14);
            this.btPreview.Name = "btPreview";
            this.btPreview.Size = new System.Drawing.Size(75, 23);
            this.btPreview.TabIndex = 2;
            this.btPreview.Text = "Preview";
            this.btPreview.UseVisualStyleBackColor = true;
            this.btPreview.Click += new System.EventHandler(this.btPreview_Click);
            // 
            // btImport
            // 
            this.btImport.Enabled = false;
            this.btImport.Location = new System.Drawing.Point(691, 43);
            this.btImport.Name = "btImport";
            this.btImport.Size = new System.Drawing.Size(75, 23);
            this.btImport.TabIndex = 3;
            this.btImport.Text = "Import";
            this.btImport.UseVisualStyleBackColor = true;
            this.btImport.Click += new System.EventHandler(this.btImport_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Filename";
            // 
            // btBrowse
            // 
            this.btBrowse.Location = new System.Drawing.Point(371, 14);
            this.btBrowse.Name = "btBrowse";
            this.btBrowse.Size = new System.Drawing.Size(75, 23);
            this.btBrowse.TabIndex = 1;
            this.btBrowse.Text = "Browse";
            this.btBrowse.UseVisualStyleBackColor = true;
            this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
            // 
            // columnResidentTelephone
            // 
            this.columnResidentTelephone.Text = "Resident Telphone";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lvImportList);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 83);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(10);
            this.panel3.Size = new System.Drawing.Size(776, 433);
            this.panel3.TabIndex = 10;
            // 
            // lvImportList
            // 
            this.lvImportList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnNumberPlate,
            this.columnMake,
            this.columnModel,
            this.columnColour,
            this.columnVehicleType,
            this.columnFeatures,
            this.columnPlateStatus,
            this.columnLevel,
            this.columnCaseNumber,
            this.columnDateOfOffence,
            this.columnCrimeType,
            this.columnIOContact,
            this.columnIODetails,
            this.columnAlertMessage,
            this.columnReportedBy,
            this.columnResidentFirstname,
            this.columnResidentSurname,
            this.columnResidentAddress,
            this.columnResidentTelephone,
            this.columnResidentCellphone,
            this.columnDataSource,
            this.columnNotes,
            this.columnPrimaryEmail,
            this.columnSecondaryEmail,
            this.columnGUID});
            this.lvImportList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvImportList.Location = new System.Drawing.Point(10, 10);
            this.lvImportList.Name = "lvImportList";
            this.lvImportList.Size = new System.Drawing.Size(756, 413);
            this.lvImportList.TabIndex = 0;
            this.lvImportList.UseCompatibleStateImageBehavior = false;
            this.lvImportList.View = System.Windows.Forms.View.Details;
            // 
            // columnNumberPlate
            // 
            this.columnNumberPlate.Text = "Number Plate";
            this.columnNumberPlate.Width = 78;
            // 
            // columnMake
            // 
            this.columnMake.Text = "Make";
            this.columnMake.Width = 89;
            // 
            // columnModel
            // 
            this.columnModel.Text = "Model";
            this.columnModel.Width = 91;
            // 
            // columnColour
            // 
            this.columnColour.Text = "Colour";
            this.columnColour.Width = 87;
            // 
            // columnVehicleType
            // 
            this.columnVehicleType.Text = "Vehicle Type";
            // 
            // columnFeatures
            // 
            this.columnFeatures.Text = "Vehicle Features";
            this.columnFeatures.Width = 182;
            // 
            // columnPlateStatus
            // 
            this.columnPlateStatus.Text = "Plate Status";
            // 
            // columnLevel
            // 
            this.columnLevel.Text = "Level";
            this.columnLevel.Width = 42;
            // 
            // columnCaseNumber
            // 
            this.columnCaseNumber.Text = "Case No";
            this.columnCaseNumber.Width = 67;
            // 
            // columnDateOfOffence
            // 
            this.columnDateOfOffence.Text = "Date of Offence";
            this.columnDateOfOffence.Width = 100;
            // 
            // columnCrimeType
            // 
            this.columnCrimeType.Text = "Crime Type";
            // 
            // columnReportedBy
            // 
            this.columnReportedBy.Text = "Reported By";
            // 
            // UpdateTimer
            // 
            this.UpdateTimer.Interval = 200;
            this.UpdateTimer.Tick += new System.EventHandler(this.UpdateTimer_Tick);
            // 
            // lblRecordCount
            // 
            this.lblRecordCount.AutoSize = true;
            this.lblRecordCount.Location = new System.Drawing.Point(476, 53);
            this.lblRecordCount.Name = "lblRecordCount";
            this.lblRecordCount.Size = new System.Drawing.Size(59, 13);
            this.lblRecordCount.TabIndex = 7;
            this.lblRecordCount.Text = "Records: 0";
            // 
            // VOIImportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(776, 516);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Name = "VOIImportForm";
            this.Text = "VOIImportForm";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Holds one preview row, with a column for every VOI field, in the same order as the list
        /// view's columns.
        /// </summary>
        private class VOIImportListViewItem : ListViewItem {
            public VOIImportListViewItem() : base() { }

            public void SetVehicle(VOI v) {
                // Clearing first lets SetVehicle be called again on the same item without the
                // columns building up. Setting Text afterwards fills the first column, the number
                // plate.
                this.SubItems.Clear();

                this.Text = v.NumberPlate;

                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.Make));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.Model));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.Color));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.VehicleType));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.VehicleFeatures));
                // Shows the stored status constant, not the text from the file. For example, "not
                // registered" and "unregistered" display the same.
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.PlateStatus));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.LevelString()));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.CrimeDetails.CaseNo));
                // Rendered as a long date in the current culture. A row whose offence date did not
                // parse shows whatever default DateOfOffence holds.
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.CrimeDetails.DateOfOffence.ToLongDateString()));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.CrimeDetails.Offence));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.CrimeDetails.IOContact));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.CrimeDetails.IODetails));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.CrimeDetails.AlertMessage));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.CrimeDetails.ReportedBy));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.ResidentDetails.FirstName));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.ResidentDetails.Surname));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.ResidentDetails.Address));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.ResidentDetails.Telephone));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.ResidentDetails.Cellphone));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.DataSource));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.Notes));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.PrimaryEmail));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.SecondaryEmail));
                this.SubItems.Add(new ListViewItem.ListViewSubItem(this, v.VehicleGUID));
            }
        }
    }
}
