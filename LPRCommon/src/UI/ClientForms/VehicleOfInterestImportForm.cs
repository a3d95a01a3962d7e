/*
 * Lets a user pick a CSV file of vehicles of interest, preview its rows in a list view, and upload
 * them to the data server as XML. Preview must run first: it rebuilds ImportedVehicles from the
 * file, fills the list with one VOIImportListViewItem per vehicle, and enables the Import button
 * only when reading the file did not fail outright. Import serializes that shared list and posts
 * it as a multipart form, together with the user's credentials and the delete-missing choice. It
 * sets DialogResult to OK only when the server answers with a success status; any other outcome
 * leaves the Cancel value the constructor sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using CsvHelper;
using CsvHelper.Configuration;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.Alerts;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.UI.ClientForms
{
    public class VehicleOfInterestImportForm : Form
    {
        /// <summary>
        /// Vehicles parsed by the last Preview; replaced with a fresh list on every Preview and
        /// serialized whole by Import.
        /// </summary>
        protected List<VehicleOfInterest> ImportedVehicles;

        /// <summary>
        /// Supplies the server host and port used to build the upload URL.
        /// </summary>
        protected DataServerConnectionConfig Config;

        /// <summary>
        /// Its username and password are sent as plain form fields with every upload.
        /// </summary>
        protected UserDetails CurrentUser;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btImport;
        private System.Windows.Forms.CheckBox cbDeleteMissingRecords;
        private System.Windows.Forms.Button btBrowse;
        private System.Windows.Forms.TextBox tbFilename;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView lvImportList;
        private System.Windows.Forms.ColumnHeader columnNumberPlate;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ColumnHeader columnMake;
        private System.Windows.Forms.ColumnHeader columnModel;
        private System.Windows.Forms.ColumnHeader columnColour;
        private System.Windows.Forms.ColumnHeader columnFeatures;
        private System.Windows.Forms.ColumnHeader columnLevel;
        private System.Windows.Forms.ColumnHeader columnCaseNumber;
        private System.Windows.Forms.ColumnHeader columnSiteName;
        private System.Windows.Forms.ColumnHeader columnSMSAlert;
        private System.Windows.Forms.ColumnHeader columnCapturedBy;
        private System.Windows.Forms.ColumnHeader columnReportedBy;
        private System.Windows.Forms.ColumnHeader columnDataSource;
        private System.Windows.Forms.ColumnHeader columnNotes;
        private System.Windows.Forms.ColumnHeader columnPrimaryEmail;
        private System.Windows.Forms.ColumnHeader columnSecondaryEmail;
        private System.Windows.Forms.ColumnHeader columnGUID;
        private System.Windows.Forms.Button btPreview;
        private System.Windows.Forms.ColumnHeader columnIOContact;
        private System.Windows.Forms.ColumnHeader columnPlateStatus;
        private System.Windows.Forms.ColumnHeader columnCrimeType;
        private System.Windows.Forms.ColumnHeader columnVehicleType;
        private System.Windows.Forms.ColumnHeader columnStatus;
        private System.Windows.Forms.ColumnHeader columnDateOfOffence;
        private System.Windows.Forms.ColumnHeader columnResidentFirstname;
        private System.Windows.Forms.ColumnHeader columnResidentSurname;
        private System.Windows.Forms.ColumnHeader columnResidentAddress;
        private System.Windows.Forms.ColumnHeader columnResidentTelephone;
        private System.Windows.Forms.ColumnHeader columnResidentCellphone;



        public VehicleOfInterestImportForm(DataServerConnectionConfig conf, UserDetails user)
        {
            Config = conf;
            CurrentUser = user;
            InitializeComponent();
            // Defaults the result to Cancel so that closing the form any way other than a
            // successful import reports Cancel to the caller.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Only fills the filename box; nothing is read until Preview is clicked, so a user may
        /// also type a path directly.
        /// </summary>
        private void btBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                tbFilename.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Import starts disabled and is enabled only by a Preview that got through the file, so
        /// ImportedVehicles is normally set by the time this runs.
        /// </summary>
        private void btImport_Click(object sender, EventArgs e)
        {
            bool success = false;

            // prepare the form content
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent(CurrentUser.Username), "Username");
            form.Add(new StringContent(CurrentUser.Password), "Password");
            form.Add(new StringContent("locallist"), "ListName");
            // The server receives the checkbox state as the literal strings yes or no in the
            // DeleteMissing field.
            if (cbDeleteMissingRecords.Checked)
            {
                form.Add(new StringContent("yes"), "DeleteMissing");
            }
            else
            {
                form.Add(new StringContent("no"), "DeleteMissing");
            }

            MemoryStream str = new MemoryStream();
            // Encoding.Unicode writes UTF-16, so the XML declaration and the bytes sent both use
            // UTF-16.
            XmlTextWriter xr = new XmlTextWriter(str, Encoding.Unicode);
            xr.Formatting = Formatting.Indented;

            System.Xml.Serialization.XmlSerializer xs;
            xs = new System.Xml.Serialization.XmlSerializer(ImportedVehicles.GetType());
            xs.Serialize(xr, ImportedVehicles);
            // Flush pushes the writer's buffered XML into the MemoryStream; without it ToArray
            // below could return a truncated document.
            xr.Flush();

            ByteArrayContent fileContent = new ByteArrayContent(str.ToArray());
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("app/xml");
            // The XML goes up as a file attachment whose form part is named voilist, with file
            // name voilist.xml.
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            fileContent.Headers.ContentDisposition.Name = "voilist";
            fileContent.Headers.ContentDisposition.FileName = "voilist.xml";
            form.Add(fileContent);

            string url = "http://" + this.Config.Server;
            if (this.Config.Port != 80 && this.Config.Port != 0)
            {
                url += ":" + this.Config.Port.ToString();
            }
            url += "/client/updatevoilist";

            HttpClient cl = new HttpClient();
            try
            {
                Task<HttpResponseMessage> tresp = cl.PostAsync(url, form);
                // Blocks the UI thread until the post finishes; a network failure surfaces here as
                // an exception and lands in the catch below.
                tresp.Wait();

                HttpResponseMessage resp = tresp.Result;
                Task<Stream> tst = resp.Content.ReadAsStreamAsync();
                tst.Wait();

                if (resp.IsSuccessStatusCode)
                {
                    success = true;
                }
                else if (resp.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    MessageBox.Show("You do not have permissions to import vehicles of interest.\n\nTo import VOI you need permission to update all VOI levels, \nplease ensure you have the required permissions.");
                }
                else
                {
                    MessageBox.Show("Unable to import file.");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, with no message box; success stays false, so the
                // form stays open with DialogResult still Cancel.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
            }

            if (success)
            {
                // Setting DialogResult on a form shown with ShowDialog closes it and returns OK to
                // the caller.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Used by CsvHelper to normalize header names before matching: it removes every whitespace
        /// character and lowercases the rest. For example, "Date Of Offense (dd-mm-yyyy)" becomes
        /// "dateofoffense(dd-mm-yyyy)", and "Case Number" becomes "casenumber". The index argument
        /// is not used.
        /// </summary>
        protected static string HeaderMatch(string header, int index)
        {
            string s = Regex.Replace(header, @"\s", String.Empty);
            return s.ToLower();
        }

        private void btPreview_Click(object sender, EventArgs e)
        {
            // Clears the previous preview and list first, so a file that fails part way never
            // mixes its rows with older ones.
            lvImportList.Items.Clear();
            ImportedVehicles = new List<VehicleOfInterest>();

            // Returns before any parsing when the path is empty or does not exist.
            if (!System.IO.File.Exists(tbFilename.Text))
            {
                MessageBox.Show("Please enter a valid file name.");
                return;
            }

            try
            {
                using (var reader = File.OpenText(tbFilename.Text))
                {
                    CsvReader csv = new CsvReader(reader);
                    csv.Configuration.Delimiter = ",";
                    csv.Configuration.Quote = '\"';
                    csv.Configuration.HasHeaderRecord = true;
                    csv.Configuration.PrepareHeaderForMatch = HeaderMatch;
                    // With MissingFieldFound cleared, an absent column is not reported as an error
                    // and its field can come back null; the null checks on levels and version
                    // below rely on that.
                    csv.Configuration.MissingFieldFound = null;

                    // The first Read loads the header row and ReadHeader registers it, so later
                    // GetField calls can look columns up by name.
                    csv.Read();
                    csv.ReadHeader();

                    int line = 0;
                    bool abort = false;
                    while (csv.Read() && !abort)
                    {
                        line++;
                        // Each row has its own try, so one bad row can be skipped without losing
                        // the rows already read.
                        try
                        {
                            VehicleOfInterest voi = new VehicleOfInterest();
                            string levels;

                            voi.NumberPlate = csv.GetField("Number Plate");
                            voi.Make = csv.GetField("make");
                            voi.Model = csv.GetField("model");
                            voi.Colour = csv.GetField("colour");
                            voi.VehicleFeatures = csv.GetField("vehiclefeatures");
                            voi.VehicleType = csv.GetField("vehicletype");

                            // Levels is a comma list inside one CSV field. "Resident" maps to 49,
                            // and tokens starting with L give the number after the L; any other
                            // token is ignored. For example, "L1,L3,Resident" yields 1, 3, 49.
                            levels = csv.GetField("levels");
                            if (levels != null)
                            {
                                string[] l = levels.Split(',');
                                // Clears whatever the constructor placed in Levels, so only the
                                // file's levels remain.
                                voi.Levels.Clear();
                                foreach (string ll in l)
                                {
                                    if (ll == "Resident")
                                    {
                                        voi.Levels.Add(49);
                                    }
                                    else if (ll.StartsWith("L"))
                                    {
                                        // A token such as "LX" throws here; the row is then
                                        // dropped through the per-row catch.
                                        int lx = Int16.Parse(ll.Substring(1));
                                        voi.Levels.Add(lx);
                                    }
                                }
                            }

                            voi.CaseNo = csv.GetField("casenumber");

                            voi.StatusCode = csv.GetField("statuscode");
                            voi.DateOfOffence = csv.GetField("dateofoffense(dd-mm-yyyy)");

                            voi.CrimeType = csv.GetField("crimetype");
                            voi.PlateStatus = csv.GetField("platestatus");

                            voi.SiteName = csv.GetField("sitename");
                            voi.SMSAlert = csv.GetField("smsalert");
                            voi.CapturedBy = csv.GetField("capturedby");
                            voi.ReportedBy = csv.GetField("reportedby");
                            voi.DataSource = csv.GetField("datasource");

                            voi.Notes = csv.GetField("notes");
                            voi.PrimaryEmail = csv.GetField("primaryemail");
                            voi.SecondaryEmail = csv.GetField("secondaryemail");

                            voi.ResidentFirstName = csv.GetField("residentfirstname");
                            voi.ResidentSurname = csv.GetField("residentsurname");
                            voi.ResidentAddress = csv.GetField("residentaddress");
                            voi.ResidentTelephone = csv.GetField("residenttelephone");
                            voi.ResidentCellphone = csv.GetField("residentcellphone");

                            voi.IOContact = csv.GetField("io&contact");

                            // Reuses the levels variable for the version text. Empty text gives
                            // version 1 and "3" gives 3, while a null field leaves the default
                            // from VehicleOfInterest. Non-numeric text throws and drops the row.
                            levels = csv.GetField("version");
                            if (levels != null)
                            {
                                if (levels.Length > 0)
                                {
                                    voi.Version = Convert.ToInt32(levels);
                                }
                                else
                                {
                                    voi.Version = 1;
                                }
                            }

                            levels = csv.GetField("guid");
                            // VehicleGUID is only assigned when the file supplies a non-empty
                            // value; otherwise the object's default stays.
                            if (levels != null && levels.Length > 0)
                            {
                                voi.VehicleGUID = csv.GetField("guid");
                            }
                            // The capture time is the moment of preview, not of upload.
                            voi.DateCaptured = DateTime.Now;

                            ImportedVehicles.Add(voi);
                        }
                        catch (Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Importing file:" + ex.Message, ex);
                            // Answering Yes stops the loop; rows read before the error stay in
                            // ImportedVehicles and are still shown and importable.
                            if (MessageBox.Show("Error importing file (on line " + line.ToString() + "):\n" + ex.Message + "\nAbort the import process?", "Abort import?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                abort = true;
                            }
                        }
                    }
                }

                // The list view is filled only after the whole file is read, in file order.
                foreach (VehicleOfInterest v in ImportedVehicles)
                {
                    VehicleOfInterestImportForm.VOIImportListViewItem vv;
                    vv = new VOIImportListViewItem();
                    vv.SetVehicle(v);
                    lvImportList.Items.Add(vv);
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Importing file.", ex);
                MessageBox.Show("Unable to import file:\n" + ex.ToString());
                // A failure outside the per-row handling, such as an unreadable file or header,
                // disables Import so this partial result cannot be sent.
                btImport.Enabled = false;
                return;
            }
            btImport.Enabled = true;
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btImport = new System.Windows.Forms.Button();
            this.cbDeleteMissingRecords = new System.Windows.Forms.CheckBox();
            this.btBrowse = new System.Windows.Forms.Button();
            this.tbFilename = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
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
            this.columnStatus = new System.Windows.Forms.ColumnHeader();
            this.columnDateOfOffence = new System.Windows.Forms.ColumnHeader();
            this.columnCrimeType = new System.Windows.Forms.ColumnHeader();
            this.columnIOContact = new System.Windows.Forms.ColumnHeader();
            this.columnSiteName = new System.Windows.Forms.ColumnHeader();
            this.columnSMSAlert = new System.Windows.Forms.ColumnHeader();
            this.columnCapturedBy = new System.Windows.Forms.ColumnHeader();
            this.columnReportedBy = new System.Windows.Forms.ColumnHeader();
            this.columnDataSource = new System.Windows.Forms.ColumnHeader();
            this.columnResidentFirstname = new System.Windows.Forms.ColumnHeader();
            this.columnResidentSurname = new System.Windows.Forms.ColumnHeader();
            this.columnResidentAddress = new System.Windows.Forms.ColumnHeader();
            this.columnResidentTelephone = new System.Windows.Forms.ColumnHeader();
            this.columnResidentCellphone = new System.Windows.Forms.ColumnHeader();
            this.columnNotes = new System.Windows.Forms.ColumnHeader();
            this.columnPrimaryEmail = new System.Windows.Forms.ColumnHeader();
            this.columnSecondaryEmail = new System.Windows.Forms.ColumnHeader();
            this.columnGUID = new System.Windows.Forms.ColumnHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btPreview = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btImport
            // 
            this.btImport.Enabled = false;
            this.btImport.Location = new System.Drawing.Point(520, 43);
            this.btImport.Name = "btImport";
            this.btImport.Size = new System.Drawing.Size(75, 23);
            this.btImport.TabIndex = 4;
            this.btImport.Text = "Import";
            this.btImport.UseVisualStyleBackColor = true;
            this.btImport.Click += new System.EventHandler(this.btImport_Click);
            // 
            // cbDeleteMissingRecords
            // 
            this.cbDeleteMissingRecords.AutoSize = true;
            this.cbDeleteMissingRecords.Location = new System.Drawing.Point(16, 47);
            this.cbDeleteMissingRecords.Name = "cbDeleteMissingRecords";
            this.cbDeleteMissingRecords.Size = new System.Drawing.Size(277, 17);
            this.cbDeleteMissingRecords.TabIndex = 2;
            this.cbDeleteMissingRecords.Text = "Delete records from database which are not in the file";
            this.cbDeleteMissingRecords.UseVisualStyleBackColor = true;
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
            // tbFilename
            // 
            this.tbFilename.Location = new System.Drawing.Point(65, 16);
            this.tbFilename.Name = "tbFilename";
            this.tbFilename.Size = new System.Drawing.Size(300, 20);
            this.tbFilename.TabIndex = 0;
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
            this.columnStatus,
            this.columnDateOfOffence,
            this.columnCrimeType,
            this.columnIOContact,
            this.columnSiteName,
            this.columnSMSAlert,
            this.columnCapturedBy,
            this.columnReportedBy,
            this.columnDataSource,
            this.columnResidentFirstname,
            this.columnResidentSurname,
            this.columnResidentAddress,
            this.columnResidentTelephone,
            this.columnResidentCellphone,
            this.columnNotes,
            this.columnPrimaryEmail,
            this.columnSecondaryEmail,
            this.columnGUID});
            this.lvImportList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvImportList.Location = new System.Drawing.Point(10, 10);
            this.lvImportList.Name = "lvImportList";
            this.lvImportList.Size = new System.Drawing.Size(631, 401);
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
            // columnStatus
            // 
            this.columnStatus.Text = "Status Code";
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
            // columnIOContact
            // 
            this.columnIOContact.Text = "IO & Contact";
            this.columnIOContact.Width = 103;
            // 
            // columnSiteName
            // 
            this.columnSiteName.Text = "Site Name";
            this.columnSiteName.Width = 74;
            // 
            // columnSMSAlert
            // 
            this.columnSMSAlert.Text = "SMS Alert";
            this.columnSMSAlert.Width = 78;
            // 
            // columnCapturedBy
            // 
            this.columnCapturedBy.Text = "Captured By";
            this.columnCapturedBy.Width = 81;
            // 
            // columnReportedBy
            // 
            this.columnReportedBy.Text = "Reported By";
            this.columnReportedBy.Width = 82;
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
            // columnResidentAddress
            // 
            this.columnResidentAddress.Text = "Resident Address";
            // 
            // columnResidentTelephone
            // 
            this.columnResidentTelephone.Text = "Resident Telphone";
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
            this.panel2.Controls.Add(this.tbFilename);
            this.panel2.Controls.Add(this.btPreview);
            this.panel2.Controls.Add(this.btImport);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.cbDeleteMissingRecords);
            this.panel2.Controls.Add(this.btBrowse);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(651, 83);
            this.panel2.TabIndex = 0;
            // 
            // btPreview
            // 
            this.btPreview.Location = new System.Drawing.Point(520, 14);
            this.btPreview.Name = "btPreview";
            this.btPreview.Size = new System.Drawing.Size(75, 23);
            this.btPreview.TabIndex = 3;
            this.btPreview.Text = "Preview";
            this.btPreview.UseVisualStyleBackColor = true;
            this.btPreview.Click += new System.EventHandler(this.btPreview_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lvImportList);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 83);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(10);
            this.panel3.Size = new System.Drawing.Size(651, 421);
            this.panel3.TabIndex = 8;
            // 
            // VehicleOfInterestImportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(651, 504);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Name = "VehicleOfInterestImportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Import Vehicles of Interest";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        /// <summary>
        /// List row that shows one VehicleOfInterest across all the import list's columns.
        /// </summary>
        private class VOIImportListViewItem : ListViewItem
        {
            public VOIImportListViewItem()
                : base()
            { }

            /// <summary>
            /// Subitems are added in the same order as the columns added to lvImportList, so adding
            /// or moving a column there means changing this order too. Clearing first keeps a
            /// repeated call from appending a second set, and Text fills the first, Number Plate,
            /// column.
            /// </summary>
            public void SetVehicle(VehicleOfInterest v)
            {
                this.SubItems.Clear();
                this.Text = v.NumberPlate;
                this.SubItems.Add(new ListViewSubItem(this, v.Make));
                this.SubItems.Add(new ListViewSubItem(this, v.Model));
                this.SubItems.Add(new ListViewSubItem(this, v.Colour));
                this.SubItems.Add(new ListViewSubItem(this, v.VehicleType));
                this.SubItems.Add(new ListViewSubItem(this, v.VehicleFeatures));
                this.SubItems.Add(new ListViewSubItem(this, v.PlateStatus));
                this.SubItems.Add(new ListViewSubItem(this, v.LevelString()));
                this.SubItems.Add(new ListViewSubItem(this, v.CaseNo));
                this.SubItems.Add(new ListViewSubItem(this, v.StatusCode));
                this.SubItems.Add(new ListViewSubItem(this, v.DateOfOffence));
                this.SubItems.Add(new ListViewSubItem(this, v.CrimeType));
                this.SubItems.Add(new ListViewSubItem(this, v.IOContact));
                this.SubItems.Add(new ListViewSubItem(this, v.SiteName));
                this.SubItems.Add(new ListViewSubItem(this, v.SMSAlert));
                this.SubItems.Add(new ListViewSubItem(this, v.CapturedBy));
                this.SubItems.Add(new ListViewSubItem(this, v.ReportedBy));
                this.SubItems.Add(new ListViewSubItem(this, v.DataSource));
                this.SubItems.Add(new ListViewSubItem(this, v.ResidentFirstName));
                this.SubItems.Add(new ListViewSubItem(this, v.ResidentSurname));
                this.SubItems.Add(new ListViewSubItem(this, v.ResidentAddress));
                this.SubItems.Add(new ListViewSubItem(this, v.ResidentTelephone));
                this.SubItems.Add(new ListViewSubItem(this, v.ResidentCellphone));
                this.SubItems.Add(new ListViewSubItem(this, v.Notes));
                this.SubItems.Add(new ListViewSubItem(this, v.PrimaryEmail));
                this.SubItems.Add(new ListViewSubItem(this, v.SecondaryEmail));
                this.SubItems.Add(new ListViewSubItem(this, v.VehicleGUID));
            }
        }
    }
}
