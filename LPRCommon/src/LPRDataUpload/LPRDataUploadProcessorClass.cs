/*
 * Saves reduced vehicle-frame and plate images for each detection under StoragePath in year,
 * month, day, hour and minute folders, and uploads one whole day to an FTPS server on a background
 * thread. The upload renames the day folder to <dd>_Upload, writes a zipped CSV of that day's
 * database detections into it, then walks the folder tree breadth-first and mirrors every file to
 * the same relative remote path without the _Upload marker. State is shared through
 * bQuitUploadThread: UploadDataToDataShare lowers it before starting the thread, Shutdown raises
 * it, and the upload loop polls it between files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using AlexPilotti.FTPS.Client;
using System.Net;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Drawing;
using Emgu.CV.CvEnum;
using LPRCommon.Config;
using LPRCommon.Database;
using CsvHelper;
using System.IO.Compression;
using System.Drawing.Imaging;
using Renci.SshNet;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPRDataUpload
{
    public class LPRDataUploadProcessorClass
    {
        /// <summary>
        /// Starts with no upload thread and the quit flag raised; UploadDataToDataShare lowers the
        /// flag just before starting a run.
        /// </summary>
        public LPRDataUploadProcessorClass(LPRDataUploadConfig conf)
        {
            this.Config = conf;
            this.UploadDataThread = null;
            this.bQuitUploadThread = true;
        }

        /// <summary>
        /// Later reads of Config, including those made by an upload already running, see the new
        /// object.
        /// </summary>
        public void UpdateConfig(LPRDataUploadConfig conf)
        {
            this.Config = conf;
        }

        /// <summary>
        /// Raises the quit flag, which the upload loop checks between directories and after each
        /// file, then waits up to 5000 ms for the thread to end before aborting it. If no upload
        /// was ever started, only the flag is set.
        /// </summary>
        public void Shutdown()
        {
            this.bQuitUploadThread = true;

            if (this.UploadDataThread != null && this.UploadDataThread.Join(5000) == false)
                this.UploadDataThread.Abort();
        }

        /// <summary>
        /// Returns the installed codec whose FormatID equals the format's GUID, or null when none
        /// matches; RecordNewLPRDetections uses it for JPEG.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes nothing when the feature is disabled, when the storage root is missing, or when
        /// either image is null; the frame is only saved together with a plate image. Errors are
        /// logged, not thrown.
        /// </summary>
        public void RecordNewLPRDetections(DetectionResult dr)
        {
            if (this.Config.Enabled == false)
                return;

            try
            {
                if (Directory.Exists(this.Config.StoragePath) == false)
                    return;

                Image<Bgr, Byte> VF = dr.VehicleInFrame;

                if (VF == null)
                    return;

                // Scales both sides to 30 %, e.g. 1920x1080 becomes 576x324.
                Image<Bgr, Byte> VF2 = VF.Resize(0.3, INTER.CV_INTER_LINEAR);

                // Also creates the year, month, day, hour and minute folders under StoragePath.
                String Filename = this.CreateImageFileName(dr);

                // Both names share one base; the _Frm and _Plate suffixes added at save time keep
                // the two files apart.
                String VehFilename = this.Config.StoragePath + Filename;
                String PlateFilename = this.Config.StoragePath + Filename;

                // The frame is saved at JPEG quality 40; the plate crop is saved at 60 below.
                long Quality = 40;

                ImageCodecInfo jgpEncoder   = GetEncoder(ImageFormat.Jpeg);

                System.Drawing.Imaging.Encoder myEncoder  = System.Drawing.Imaging.Encoder.Quality;

                EncoderParameters myEncoderParameters   = new EncoderParameters(1);

                EncoderParameter myEncoderParameter     = new EncoderParameter(myEncoder, Quality);

                myEncoderParameters.Param[0] = myEncoderParameter;

                Image<Bgr, Byte> PI = dr.NumberPlateImage;

                if (PI != null)
                {
                    using (FileStream fs = File.Create(VehFilename + "_Frm.jpg")) VF2.ToBitmap().Save(fs, jgpEncoder, myEncoderParameters);

                    Quality = 60;

                    myEncoderParameters = new EncoderParameters(1);
                    myEncoderParameter = new EncoderParameter(myEncoder, Quality);
                    myEncoderParameters.Param[0] = myEncoderParameter;

                    using (FileStream fs = File.Create(PlateFilename + "_Plate.jpg")) PI.ToBitmap().Save(fs, jgpEncoder, myEncoderParameters);
                }
            }
            catch (Exception E)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, E.ToString(), E);
            }
        }

        /// <summary>
        /// Builds \year\MM\dd\HH\mm\Img&lt;DatabaseID&gt;, creating each folder level under
        /// StoragePath before going one level deeper. For hour 9, minute 5 and DatabaseID 123 the
        /// tail is \09\05\Img123. The year is not zero-padded, while the upload path uses d4; the
        /// two agree for four-digit years.
        /// </summary>
        protected String CreateImageFileName(DetectionResult dr)
        {
            String sFilename = "\\" + dr.DetectionTime.Year.ToString();

            if (this.CheckAndCreateDirectory(this.Config.StoragePath + sFilename) == false)
                return (null);

            sFilename += "\\" + dr.DetectionTime.Month.ToString("d2");

            if (this.CheckAndCreateDirectory(this.Config.StoragePath + sFilename) == false)
                return (null);

            sFilename += "\\" + dr.DetectionTime.Day.ToString("d2");

            if (this.CheckAndCreateDirectory(this.Config.StoragePath + sFilename) == false)
                return (null);

            sFilename += "\\" + dr.DetectionTime.Hour.ToString("d2");

            if (this.CheckAndCreateDirectory(this.Config.StoragePath + sFilename) == false)
                return (null);

            sFilename += "\\" + dr.DetectionTime.Minute.ToString("d2");

            if (this.CheckAndCreateDirectory(this.Config.StoragePath + sFilename) == false)
                return (null);

            sFilename += "\\Img" + dr.DatabaseID.ToString();

            return (sFilename);
        }

        /// <summary>
        /// Returns true whenever CreateDirectory does not throw; a thrown exception reaches the
        /// caller, where RecordNewLPRDetections logs it.
        /// </summary>
        protected bool CheckAndCreateDirectory(String path)
        {
            if (Directory.Exists(path) == false)
                Directory.CreateDirectory(path);

            return (true);
        }

        /// <summary>
        /// Starts one background upload of the given day and returns at once. Each call replaces
        /// UploadDataThread and lowers the quit flag, so Shutdown only waits for the most recent
        /// run.
        /// </summary>
        public void UploadDataToDataShare(DetectionDatabase database, DateTime day)
        {
            this.UploadDataThread = new TrackedThread(() =>
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Uploading LPR Data to Data Sharing Server started.");

                    this.UploadProcessorFunction(database, day);

                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Uploading LPR Data to Data Sharing Server completed.");
                }
            );

            this.UploadDataThread.Name = "Upload data to share";

            this.bQuitUploadThread = false;

            this.UploadDataThread.Start();
        }

        /// <summary>
        /// Runs on the upload thread. The local folder is deleted at the end unless a stop was
        /// requested; if the database search fails, the renamed folder is left in place.
        /// </summary>
        protected void UploadProcessorFunction(DetectionDatabase database, DateTime uploaddate)
        {
            int y = uploaddate.Year;
            int m = uploaddate.Month;
            int d = uploaddate.Day;

            String srcpath = "_Upload";

            // Both paths end at the day level; the upload one appends _Upload to the day folder's
            // name, so it sits beside the original folder rather than inside it.
            String path_date = this.Config.StoragePath + "\\" + y.ToString("d4") + "\\" + m.ToString ("d2") + "\\" + d.ToString ("d2") + "\\";
            String path_date_upload = this.Config.StoragePath + "\\" + y.ToString("d4") + "\\" + m.ToString("d2") + "\\" + d.ToString("d2") + srcpath + "\\";

            try
            {
                NetworkCredential credential = new NetworkCredential(this.Config.UserName, this.Config.Password);

                FTPSClient client = new FTPSClient();
                // Both the control channel and the data channel must use TLS. A connection failure
                // falls through to the outer catch before anything local has been touched.
                client.Connect(Config.ServerAddress, credential, ESSLSupportMode.ControlAndDataChannelsRequired);

                String rootdir = client.GetCurrentDirectory();

                // Lets first create the upload directory, so that If any exception occurs during upload,
                //  we can safely assume that some unknown error has occured and this directory has to be deleted.

                try
                {
                    if (Directory.Exists(path_date_upload))
                        Directory.Delete(path_date_upload, true);

                    // With the day moved aside, detections still arriving for this date get a
                    // freshly created day folder from CreateImageFileName and do not mix with the
                    // files being uploaded. A leftover _Upload folder is deleted first because
                    // Move fails when the target already exists.
                    Directory.Move(path_date, path_date_upload);
                }
                catch (Exception E)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, E.ToString(), E);
                    return;
                }

                if (Directory.Exists(path_date_upload) == false)
                    return;

                DBSearchQueryParameters sp = new DBSearchQueryParameters();

                // Covers the whole calendar day, up to its last whole second.
                sp.Start = new DateTime(y, m, d, 0, 0, 0);
                sp.End = new DateTime(y, m, d, 23, 59, 59);
                sp.MaximumResults = -1;

                // First get a list of all the results of the above day
                if (database.GetSearchResults(sp) == false)
                    return;

                // Lets create the CSV file
                using (var memoryStream = new MemoryStream())
                {
                    // leaveOpen is true so the MemoryStream survives disposal of the archive,
                    // which is when the zip's central directory is written; only after that is the
                    // buffer complete and ready to copy to disk.
                    using (var zip = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                    {
                        var entry = zip.CreateEntry("results.csv");

                        using (var entryStream = entry.Open())
                        using (var streamWriter = new StreamWriter(entryStream))
                        using (var csvWriter = new CsvWriter(streamWriter))
                        {
                            csvWriter.Configuration.Delimiter = ",";
                            csvWriter.Configuration.Quote = '"';

                            csvWriter.WriteField("Number Plate");
                            csvWriter.WriteField("Date");
                            csvWriter.WriteField("Latitude");
                            csvWriter.WriteField("Longitude");
                            csvWriter.WriteField("CameraName");
                            csvWriter.WriteField("Frame Image");
                            csvWriter.WriteField("Plate Image");

                            csvWriter.NextRecord();

                            // Image columns are relative to the day folder: hour 9, minute 5 and
                            // ID 123 give 09\05\Img123_Frm.jpg, matching the names
                            // RecordNewLPRDetections created. The '/' in the date format is the
                            // culture's date separator.
                            foreach (DetectionResult dr in sp.SearchResults.Results)
                            {
                                csvWriter.WriteField(dr.NumberPlate);
                                csvWriter.WriteField(dr.DetectionTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                csvWriter.WriteField(dr.Latitude);
                                csvWriter.WriteField(dr.Longitude);
                                csvWriter.WriteField(dr.CameraName);
                                csvWriter.WriteField(dr.DetectionTime.Hour.ToString("d2") + "\\" +
                                                      dr.DetectionTime.Minute.ToString("d2") + "\\Img" + dr.DatabaseID + "_Frm.jpg");
                                csvWriter.WriteField(dr.DetectionTime.Hour.ToString("d2") + "\\" +
                                                      dr.DetectionTime.Minute.ToString("d2") + "\\Img" + dr.DatabaseID + "_Plate.jpg");

                                csvWriter.NextRecord();
                            }
                        }
                    }

                    // The zip is written inside the _Upload folder, so the directory walk below
                    // uploads it along with the images.
                    using (var fileStream = new FileStream(path_date_upload + "results.zip", FileMode.Create))
                    {
                        // Rewinds because writing the archive left the position at the end of the
                        // stream.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        memoryStream.CopyTo(fileStream);
                    }
                }

                // Then, lets get a list of all the images

                List<String> dirlist = new List<String>();

                // Breadth-first queue of local folders; the subfolders of each folder are appended
                // as that folder is taken from the front.
                dirlist.Add(path_date_upload);

                // Remote paths are built from the server directory captured here, because
                // DoesRemoteDirectoryExist changes the current directory as it probes.
                String cwdir = client.GetCurrentDirectory();

                bool bAllFoldersCreated = true;

                while ((dirlist.Count > 0) && (this.bQuitUploadThread == false))
                {
                    // Get the first directory from the selection

                    String cd = dirlist[0];
                    dirlist.RemoveAt(0);

                    // lets add all the subdirs of this item to the original list, if any

                    foreach (String SD in Directory.GetDirectories(cd))
                        dirlist.Add(SD);

                    // Now lets upload the content in this directory

                    String subpath = cd.Substring(this.Config.StoragePath.Length);

                    // Takes the local path relative to StoragePath, turns its backslashes into
                    // forward slashes and prefixes it with the remote start directory.
                    subpath = cwdir + subpath.Replace("\\", "/");

                    // Removes every _Upload occurrence, so the server sees the plain day folder
                    // name: a local ...\07_Upload\09 becomes .../07/09.
                    subpath = subpath.Replace(srcpath, "");

                    if (subpath.EndsWith("/") == false)
                        subpath += "/";

                    // A remote folder that cannot be created ends the whole walk.
                    if (this.CheckAndCreateRemoteDirectory(client, subpath) == false)
                    {
                        bAllFoldersCreated = false;
                        break;
                    }

                    foreach (String FN in Directory.GetFiles(cd))
                    {
                        // The remote name is the last segment (split on \ or /) of the local
                        // path, appended to the remote folder.
                        String[] spl = FN.Split('\\', '/');

                        String Fn = subpath + spl[spl.Length - 1];

                        client.PutFile(FN, Fn);

                        // Checked after each file so that Shutdown can stop a run partway through
                        // a folder.
                        if (this.bQuitUploadThread)
                            break;
                    }
                }

                client.Close();

                if (this.bQuitUploadThread == false && bAllFoldersCreated) // Lets delete the directory only if all items uploaded successfully
                    Directory.Delete(path_date_upload, true);
            }
            catch (Exception E)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, E.ToString(), E);
            }
        }

        /// <summary>
        /// SFTP variant. Returns true at once if the full path exists; otherwise it rebuilds the
        /// path one segment at a time from the root and creates each missing level. Any error is
        /// logged and reported as false.
        /// </summary>
        protected bool CheckAndCreateRemoteDirectory(SftpClient client, String path)
        {
            try
            {
                if (this.GetRemoteDirectoryFileInformation(client, path) != null)
                    return (true);

                String[] items = path.Split('/');

                path = "";

                foreach (String SI in items)
                {
                    path = path + "/" + SI;

                    if (this.GetRemoteDirectoryFileInformation(client, path) == null)
                        client.CreateDirectory(path);
                }

                return (true);
            }
            catch (Exception E)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error checking remote directory information.", E);
            }

            return (false);
        }

        /// <summary>
        /// Returns the path's status, or null when the server reports the path as not found; any
        /// other exception reaches the caller.
        /// </summary>
        protected Renci.SshNet.Sftp.SftpFileSytemInformation GetRemoteDirectoryFileInformation(SftpClient client, String path)
        {
            Renci.SshNet.Sftp.SftpFileSytemInformation FI = null;

            try
            {
                FI = client.GetStatus(path);
            }
            catch (Renci.SshNet.Common.SftpPathNotFoundException E)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Error getting remote directory information.", E);

                return (null);
            }

            return (FI);
        }

        /// <summary>
        /// FTPS variant used by the upload, with the same segment-by-segment walk as the SFTP one.
        /// Segments come from splitting on '/', so a leading or trailing slash produces empty
        /// segments, and these are appended as they are.
        /// </summary>
        protected bool CheckAndCreateRemoteDirectory(FTPSClient client, String path)
        {
            try
            {
                if (this.DoesRemoteDirectoryExist(client, path) == true)
                    return (true);

                String[] items = path.Split('/');

                path = "";

                foreach (String SI in items)
                {
                    path = path + "/" + SI;

                    if (this.DoesRemoteDirectoryExist(client, path) == false)
                        client.MakeDir(path);
                }

                return (true);
            }
            catch (Exception E)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error checking remote directory information.", E);
            }

            return (false);
        }

        /// <summary>
        /// Probes by changing into the path, and any exception counts as absent. On success the
        /// server's current directory is left at that path.
        /// </summary>
        protected bool DoesRemoteDirectoryExist(FTPSClient client, String path)
        {
            try
            {
                client.SetCurrentDirectory(path);
            }
            catch (Exception)
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Read on every call; UpdateConfig replaces it.
        /// </summary>
        protected LPRDataUploadConfig Config;

        protected TrackedThread UploadDataThread;
        /// <summary>
        /// Set false by UploadDataToDataShare and true by the constructor and by Shutdown. The
        /// upload loop polls it and keeps the local folder when it is true.
        /// </summary>
        protected bool bQuitUploadThread;
    }
}
