/*
 * Serves as the base that each camera brand's reader derives from, with abstract Start, Shutdown,
 * Reboot, Autofocus and connection checks and shared handling around them. A derived reader passes
 * each plate read to NewResult. NewResult stamps LastPlateDetectTime, clones the result and, on a
 * new thread, draws the configured annotation labels onto the clone before raising
 * NewDetectionResultCallback. PerformHealthCheck reads that same timestamp to grade the camera as
 * Ok, Warning or Error. DetectionSubstitute fills label placeholders from a result, and a sorted
 * list maps index strings to status message GUIDs for lookups that do not wait on LPR Vault.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Config;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading;

namespace LPRCommon.LPR.CameraLPR
{
    /// <summary>
    /// This abstract class should be the parent class of all LP Camera manufacturer's code to detect
    /// license plates within supplied images.
    /// </summary>
    public abstract class LPRCameraClass
    {
        private static int count = 0;

        /// <summary>
        /// Status Message Guids.
        /// Firmware will periodically request specific JSON from this vault restfully.
        /// This is how we tell it to turn on/off red light for example.
        /// </summary>
        protected SortedList<string, string> StatusMessageGUIDs;

        /// <summary>
        /// Most recent time that an image was recieved from the camera and stored
        /// </summary>
        protected DateTime RecentCameraImageTime;

        /// <summary>
        /// Most recent time an image was stored in the LastPlateDetectionImage property.
        /// </summary>
        protected DateTime LastPlateDetectionImageUpdateTime;

        /// <summary>
        /// Most Recent time a plate had been detected by this specific camera
        /// </summary>
        protected DateTime LastPlateDetectTime;

        /// <summary>
        /// Latest / Most recent ping time to camera in milliseconds
        /// </summary>
        public int LatestPingTime { get; set; }

        /// <summary>
        /// Average ping time to camera in milliseconds as calculated since application started monitoring.
        /// </summary>
        public int AveragePingTime { get; set; }

        /// <summary>
        /// Firmware Version of THIS camera previously successfully read via network.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Serial number of THIS camera as read from camera previously.
        /// </summary>
        public string SerialNumber { get; set; }


        /// <summary>
        /// Enum of the different health statii that a camera can have.
        /// </summary>             
        public enum HealthStatusEnum
        {
            /// <summary>
            /// Not even requested by LPR Vault yet.
            /// </summary>
            Indeterminate,

            /// <summary>
            /// Health check has not been performed yet.
            /// </summary>
            Unknown,

            /// <summary>
            /// All OK
            /// </summary>
            Ok,

            /// <summary>
            /// Warning - Such as plate detection errors.
            /// </summary>
            Warning,

            /// <summary>
            /// Error happened.
            /// </summary>
            Error
        }

        /// <summary>
        /// Health status of this LPR Camera
        /// </summary>
        public HealthStatusEnum Health { get; set; }

        /// <summary>
        /// OK if no problems, human readable string of reason for warning or error health status.
        /// </summary>
        public string HealthStatus { get; set; }

        /// <summary>
        /// Most recent image that THIS camera has detected a plate in.
        /// Used by the LPR Web user interface.
        /// </summary>
        public byte[] LastPlateDetectionImage { get; set; }

        /// <summary>
        /// Event signature for event class for New Alarm Data / Detection Result
        /// </summary>
        /// <param name="dr">Detection result object that contains alarm details and data </param>
        public delegate void LPRCameraClassNewDetectionResultHandler(DetectionResult dr);

        /// <summary>
        /// Event that fires when an LPRCameraClass instance reports new alarm result data.
        /// </summary>
        public event LPRCameraClassNewDetectionResultHandler NewDetectionResultCallback;

        /// <summary>
        /// Camera configuration property
        /// Most of the configuration details are self explanatory.
        /// However you should note that for the label fields, the following placeholders will be replaced:
        /// %lat  = Latitude
        /// %lng  = Longitude
        /// %spd  = Speed
        /// %hdg  = Heading
        /// %alt  = Heading
        /// %p1   = User Field 1
        /// %p2   = User Field 2
        /// %id   = Unique ID of camera.
        /// %vid  = GUID assigned to the event by the ObvoBex.
        /// %name = Camera Name as per ObvoBex
        /// %plt  = Number Plate
        /// %dat  = Time and Date in yyyy-MM-dd HH:mm:ss
        /// </summary>
        public LPRCameraConfig CameraConfiguration { get; protected set; }

        /// <summary>
        /// Constructor takes configuration data.
        /// </summary>
        public LPRCameraClass(LPRCameraConfig config)
            : base()
        {
            // The config is kept as given, and NewResult reads its ImageAnnotation settings on
            // every read.
            this.CameraConfiguration = config;
            // initialize defaults
            this.FirmwareVersion = "Unknown";
            this.AveragePingTime = -2;
            this.LatestPingTime = -2;
            this.Health = HealthStatusEnum.Unknown;
            this.HealthStatus = "Unknown";
            this.RecentCameraImageTime = DateTime.MinValue;
            this.LastPlateDetectionImageUpdateTime = DateTime.MinValue;
            // Starts at the current time rather than MinValue, so PerformHealthCheck treats a new
            // camera as Ok for its first 10 minutes instead of reporting an error at once.
            this.LastPlateDetectTime = DateTime.Now;
            // Starts empty and is filled only through StoreStatusMesageGUID.
            this.StatusMessageGUIDs = new SortedList<string, string>();
        }

        /// <summary>
        /// Start LP Detection manager.
        /// </summary>
        /// <returns>bool indicating success / failure.</returns>
        public abstract bool Start();

        /// <summary>
        /// Shutdown LP Detection.
        /// </summary>
        /// <returns>bool indicating success / failure.</returns>
        public abstract bool Shutdown();

        /// <summary>
        /// Check to see if camera is connected.
        /// Camera may connect and disconnect at will.
        /// Only used for VCA type cameras.
        /// </summary>
        /// <returns>
        /// True if the camera is connected,
        /// False otherwise.
        /// </returns>
        public abstract bool IsCameraConnected();

        /// <summary>
        /// Autofocus the camera - Done for cameras which support it via an SDK.
        /// </summary>
        /// <returns></returns>
        public abstract bool Autofocus();

        /// <summary>
        /// Reboot the camera manually.
        /// </summary>
        /// <returns></returns>
        public abstract bool Reboot();

        /// <summary>
        /// Throw event for new detection (or error) data from camera.
        /// </summary>
        /// <param name="dr">Structure containing detection data.</param>
        public void NewResult(DetectionResult dr)
        {
            // Stamped before the subscriber check, so a read counts toward health even when no
            // handler is attached and no thread is started.
            this.LastPlateDetectTime = DateTime.Now;
            // Cloning, annotation and the event happen only when a handler is attached. The clone
            // is what gets drawn on and delivered, so the caller's dr keeps its unmarked frame.
            if (NewDetectionResultCallback != null)
            {
                // first make a new copy of the image to avoid "drawing over" the original, which we cannot do.
                DetectionResult new_dr = ObjectCopier.Clone<DetectionResult>(dr);

                // nonblocking thread, one per plate.
                TrackedThread t2 = new TrackedThread(new ThreadStart(() =>
                {
                    // Runs on its own TrackedThread, so the camera thread returns at once. Any
                    // exception from drawing, substitution or a handler is caught below and
                    // logged, and the event is not raised for that read.
                    try
                    {
                        // Receives the original result, not the clone, and currently does nothing.
                        this.DetectCarWithinFrame(dr);
                        Image<Bgr, byte> improved_image = new_dr.DetectionFrame;
                        // If image annotation enabled, add in the overlay as per the configuration
                        if (CameraConfiguration.ImageAnnotation.Enabled)
                            if (improved_image != null)
                            {
                                // Draws straight onto the clone's bitmap, which is why the clone
                                // has to be made first.
                                Graphics g = Graphics.FromImage(improved_image.Bitmap);
                                // add text to image
                                foreach (ImageAnnotationField field in CameraConfiguration.ImageAnnotation.Fields)
                                {
                                    // where shall we draw? centered on X,Y
                                    float h = field.PositionX * improved_image.Width;
                                    // Positions scale the frame size: PositionX 0.5 and PositionY
                                    // 0.9 on a 1920x1080 frame give h = 960 and v = 972.
                                    float v = field.PositionY * improved_image.Height;
                                    // retrieve font from the image annotation field - cached.
                                    Font f = field.GetFont();
                                    // get a brush to draw with.
                                    SolidBrush brush = new SolidBrush(field.BorderColor);
                                    // brush draws the outline in BorderColor and brush2 draws the
                                    // text itself in LabelColor.
                                    SolidBrush brush2 = new SolidBrush(field.LabelColor);
                                    // we'll need this, just use default settings.
                                    StringFormat p = new StringFormat();
                                    p.Alignment = StringAlignment.Center;
                                    p.LineAlignment = StringAlignment.Center;
                                    // we need to perform substitution for the label as we did for the barrier camera.
                                    string label = DetectionSubstitute(field.Label, new_dr);
                                    // first draw the border, 8 times with offsets
                                    g.DrawString(label, f, brush, (float)h + 2, (float)v + 2);
                                    // The label is drawn eight times, shifted 2 pixels in every
                                    // direction including the diagonals, which forms a BorderColor
                                    // halo around the text. The plain LabelColor draw must come
                                    // after these so it sits on top.
                                    g.DrawString(label, f, brush, (float)h + 2, (float)v - 2);
                                    g.DrawString(label, f, brush, (float)h - 2, (float)v + 2);
                                    g.DrawString(label, f, brush, (float)h - 2, (float)v - 2);
                                    g.DrawString(label, f, brush, (float)h + 0, (float)v + 2);
                                    g.DrawString(label, f, brush, (float)h + 0, (float)v - 2);
                                    g.DrawString(label, f, brush, (float)h + 2, (float)v + 0);
                                    g.DrawString(label, f, brush, (float)h - 2, (float)v + 0);
                                    // then draw the label, on top of that.
                                    g.DrawString(label, f, brush2, (float)h + 0, (float)v + 0);
                                }
                                // store new improved image
                                new_dr.DetectionFrame = improved_image;
                            }
                        // Handlers get the annotated clone on this worker thread, not on a UI
                        // thread, so Windows Forms work inside a handler has to be marshalled to
                        // its control's thread.
                        NewDetectionResultCallback(new_dr);
                    }
                    catch (Exception ex)
                    {
                        // Only logged: the failed read is dropped and not retried.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                    }
                }))
                {
                    Name = "New LPR Result Notification Thread"
                };
                // One thread per plate read, so reads arriving close together run at the same time
                // and may raise the event in a different order from their arrival.
                t2.Start();
            }
        }

        /// <summary>
        /// Perform health check of this LPRCameraClass instance.
        /// </summary>
        public virtual void PerformHealthCheck()
        {
            // Resets to Ok on every call, so a camera recovers on the next check after it reads a
            // plate. Example: a last read 15 minutes ago passes the 30 minute test, fails the 10
            // minute test and ends as Warning; one 45 minutes ago ends as Error.
            this.Health = HealthStatusEnum.Ok;
            this.HealthStatus = "OK.";
            if (this.LastPlateDetectTime.AddMinutes(30) < DateTime.Now)
            {
                this.HealthStatus = "No plate reads in more than 30 minutes." + Environment.NewLine;
                this.Health = HealthStatusEnum.Error;
                // Returning here keeps the 10 minute branch from turning Error back into Warning.
                return;
            }
            if (this.LastPlateDetectTime.AddMinutes(10) < DateTime.Now)
            {
                this.HealthStatus = "No plate reads in more than 10 minutes." + Environment.NewLine;
                this.Health = HealthStatusEnum.Warning;
            }
        }

        /// <summary>
        /// Simple method to run the label through a String.Replace function.
        /// </summary>
        /// <param name="label">text label to perform substitution within.</param>
        /// <param name="dr">Detection result loaded with camera latitude and longitude, speed, heading, and other parameters.</param>
        /// <returns>string with substitute characters and details from camera applied to label.</returns>
        protected string DetectionSubstitute(string label, DetectionResult dr)
        {
            // Each placeholder is replaced in turn across the whole string. Example: "%plt at
            // %spd" with plate AB12CDE and speed 40 becomes "AB12CDE at 40". A null text value,
            // such as an empty CameraP1, removes its placeholder. A null label throws, which the
            // thread in NewResult catches. Numbers are formatted with the current culture.
            return label.Replace("%lat", dr.Latitude.ToString())
              .Replace("%lng", dr.Longitude.ToString())
              .Replace("%spd", dr.Speed.ToString())
              .Replace("%hdg", dr.Heading.ToString())
              .Replace("%alt", dr.Heading.ToString())
              .Replace("%name", dr.CameraName)
              .Replace("%p1", dr.CameraP1)
              .Replace("%p2", dr.CameraP2)
              .Replace("%id", dr.CameraID)
              .Replace("%vid", dr.ObvoBexID)
              .Replace("%plt", dr.NumberPlate)
              .Replace("%dat", dr.DetectionTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Hook for detecting a car within the frame; currently performs no processing.
        /// </summary>
        /// <param name="dr">Detection result containing the image and the date and time</param>
        protected void DetectCarWithinFrame(DetectionResult dr)
        {
        }

        /// <summary>
        /// Lookup and return the status message GUID for the specified index from the local SortedList *without* blocking the camera thread,
        /// and without querying LPR Vault to do so. This is used by the camera LPR code.
        /// </summary>
        /// <param name="index">index string to the sorted list</param>
        /// <returns>status message guid for that index.</returns>
        public string GetStatusMessageGUID(string index)
        {
            // Returns null for an index that was never stored, so callers must check before use. A
            // null index throws from the list and does not return null.
            string returnvalue;
            if (this.StatusMessageGUIDs.TryGetValue(index, out returnvalue))
                return returnvalue;
            else
                return null;
        }

        /// <summary>
        /// Store a status message guid for the specified index.
        /// </summary>
        /// <param name="index">index string on lpr vault</param>
        /// <param name="value">status message guid</param>
        public void StoreStatusMesageGUID(string index, string value)
        {
            try
            {
                string oldvalue;
                // Removing first makes Add work as an overwrite, since Add on an existing key
                // would throw.
                if (this.StatusMessageGUIDs.TryGetValue(index, out oldvalue))
                    this.StatusMessageGUIDs.Remove(index);
                this.StatusMessageGUIDs.Add(index, value);
            }
            catch (Exception ex)
            {
                // A null index fails at the lookup and ends up here, leaving the list unchanged.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPRCameraClass: Error storing status message GUID:" + ex.Message, ex);
            }
        }
    }
}
