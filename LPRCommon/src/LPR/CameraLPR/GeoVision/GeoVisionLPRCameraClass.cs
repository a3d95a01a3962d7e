/*
 * Polls a GeoVision LPR camera over plain HTTP for plate reads and turns each new read into a
 * DetectionResult handed to NewResult. Start launches a tracked thread running
 * ProcessCameraPolling. Every PollPeriod seconds that thread asks /LiveLog.cgi for results since
 * the last seen UTC time and fetches each new plate's picture through GetImage and /Picture.cgi.
 * Both requests go through QueryCamera, which sends a raw GET over a TcpClient and returns the
 * body. RepeatPlateList suppresses a plate seen again within PlateRepeatTimeout seconds, and
 * bConnected is shared state set by QueryCamera and cleared on failures. Shutdown stops the thread
 * by flag, then by Abort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.GPS;
using LPRCommon.Config;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using RestSharp;
using Newtonsoft.Json;
using System.Web;

namespace LPRCommon.LPR.CameraLPR.GeoVision
{
	

	public class GeoVisionLPRCameraClass: LPRCameraClass
	{
		/// <summary>
		/// Reported by IsCameraConnected; set true after any QueryCamera exchange that completes,
		/// false after a socket error, an unsuccessful LiveLog reply or an exception in the polling
		/// loop.
		/// </summary>
		protected bool bConnected;
		protected LPRCommon.Config.GeoVisionLPRCameraConfig Config;
        /// <summary>
        /// Lets Start and Shutdown run one at a time; each waits at most 2 seconds for it, then
        /// logs an error and gives up.
        /// </summary>
        protected object StartUpShutdownSyncObject;
        /// <summary>
        /// Checked at the top of each polling pass; Shutdown sets it to end the loop, and Start
        /// clears it before launching a new thread.
        /// </summary>
        protected bool bQuitProcessingThread;
        protected TrackedThread ProcessorThread;
        /// <summary>
        /// Plate text mapped to the local time it was first reported, so a plate read again before
        /// PlateRepeatTimeout seconds pass is not reported twice.
        /// </summary>
        protected SortedList<string, DateTime> RepeatPlateList;
        protected GPSDeviceManagerClass GPSDeviceManager;
        protected GPSDeviceClass GPSDevice;

        public GeoVisionLPRCameraClass(GeoVisionLPRCameraConfig config, GPSDeviceManagerClass gpsdm ) : base(config)
		{
			this.Config=config;
            StartUpShutdownSyncObject = new object();
            bConnected = false;
            RepeatPlateList = new SortedList<string, DateTime>();
            GPSDeviceManager = gpsdm;
            GPSDevice = null;
            // The GPS device is looked up only when the config names one; with an empty Guid it
            // stays null.
            if (this.Config.GPSDeviceGuid != Guid.Empty)
            {
                GPSDevice = GPSDeviceManager.GetDevice(this.Config.GPSDeviceGuid);
            }

        }

		public override bool IsCameraConnected()
		{
			return bConnected;
        }

        public override bool Shutdown()
        {
            // The flag is set before the lock is taken, so the polling loop starts winding down
            // even if the lock can't be had.
            bQuitProcessingThread = true;
            if (Monitor.TryEnter(StartUpShutdownSyncObject, 2000))
            {
                try
                {
                    if (ProcessorThread != null)
                    {
                        // Waits in 250 ms steps for up to PollPeriod * 40 steps, i.e. PollPeriod *
                        // 10 seconds; with PollPeriod 5 that is 200 steps or 50 seconds before the
                        // thread is aborted.
                        for (int i = Config.PollPeriod * 40; ProcessorThread.IsAlive && i > 0; --i)
                            Thread.Sleep(250);
                        if (ProcessorThread.IsAlive)
                            ProcessorThread.Abort();
                    }
                }
                catch (Exception x)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in shutting down camera. ", x);
                }
                Monitor.Exit(StartUpShutdownSyncObject);
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": unable to enter critical section.");
                return false;
            }
            return true;
        }

        public override bool Start()
        {
            bool res = false;
            if (Monitor.TryEnter(StartUpShutdownSyncObject, 2000))
            {
                try
                {
                    // Cleared first, or a thread started after a Shutdown would see the old flag
                    // and exit at once.
                    bQuitProcessingThread = false;
                    ProcessorThread = new TrackedThread(() => ProcessCameraPolling());
                    ProcessorThread.Name = "GeoVisionCamera: " + Config.CameraName;
                    ProcessorThread.Start();
                    res = true;
                }
                catch (Exception x)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in starting camera. ", x);
                }
                Monitor.Exit(StartUpShutdownSyncObject);
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, Config.CameraName + ": unable to enter critical section.");
            }
            return res;
        }

        public void ProcessCameraPolling()
        {
            // The UTC cursor starts at the thread's start time, so only results from then on are
            // asked for; its format ends in a literal ":000".
            string start_utc = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss:000");
            // Set an hour back so the first pass polls at once instead of waiting a full
            // PollPeriod.
            DateTime last_scan = DateTime.Now.AddHours(-1);

            

            while ( !bQuitProcessingThread)
            {
                // Checks twice a second whether PollPeriod seconds have passed since the last
                // poll; with PollPeriod 3, polls come at most every 3 s and up to 0.5 s late.
                if (last_scan.AddSeconds(Config.PollPeriod) > DateTime.Now )
                {
                    Thread.Sleep(500);
                    continue;
                }
                last_scan = DateTime.Now;

                // Credentials and the cursor are URL-encoded into the query string; TimeOut=2 is
                // passed to the camera as given.
                byte[] camera_response = QueryCamera("/LiveLog.cgi?Username=" + HttpUtility.UrlEncode(Config.Username) + "&Password=" + HttpUtility.UrlEncode(Config.Password) 
                                                    + "&UTC=" + HttpUtility.UrlEncode(start_utc) + "&TimeOut=2");
                if ( camera_response != null )
                {
                    try
                    {
                        // The body is decoded as ASCII and parsed as JSON; any parse error falls
                        // to the catch below.
                        GeoVisionLogResponse gl_response = JsonConvert.DeserializeObject<GeoVisionLogResponse>(Encoding.ASCII.GetString(camera_response, 0, camera_response.Length));
                        if ( gl_response != null )
                        {
                            if (gl_response.Success)
                            {
                                foreach (GeoVisionLPRResult result in gl_response.data)
                                {
                                    // The cursor moves to each result's UTC, repeats included, so
                                    // the next poll carries the time of the last result in this
                                    // batch.
                                    start_utc = result.UTC;
                                    if ( RepeatPlateList.IndexOfKey(result.PlateID)< 0 )
                                    {
                                        DetectionResult dr = new DetectionResult();
                                        // The local time must match yyyy-MM-dd HH:mm:ss.fff
                                        // exactly or ParseExact throws; the catch then logs it and
                                        // the rest of this batch is not processed.
                                        dr.DetectionTime = DateTime.ParseExact(result.Local, "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                                        dr.NumberPlate = result.PlateID;
                                        dr.Longitude = Config.Longitude;
                                        dr.Latitude = Config.Latitude;
                                        dr.CameraID = Config.CameraID;
                                        dr.ObvoBexID = Config.CentralDBID;
                                        dr.CameraName = Config.CameraName;
                                        dr.CameraP1 = Config.Param1;
                                        dr.CameraP2 = Config.Param2;
                                        dr.LPRServerName = Config.CameraName;
                                        dr.LPRServerType = Config.CameraType;
                                        // GetImage makes a second request to the camera for each
                                        // new plate and may return null.
                                        dr.DetectionFrame = GetImage(result);
                                        // Plate coordinates are divided by 100; for example, left
                                        // 20, top 40, right 60, bottom 50 give x 0.2, y 0.4, width
                                        // 0.4 and height 0.1.
                                        if ( result.PlateRect != null && dr.DetectionFrameJPG != null )
                                            dr.NumberPlateBoundingBox = new RectangleF((float)result.PlateRect.left / 100.0f, (float)result.PlateRect.top / 100.0f,
                                                (float)(result.PlateRect.right - result.PlateRect.left) / 100.0f, (float)(result.PlateRect.bottom - result.PlateRect.top) / 100.0f);
                                        // The IndexOfKey check above keeps this Add from meeting a
                                        // duplicate key, even when one batch holds the same plate
                                        // twice.
                                        RepeatPlateList.Add(dr.NumberPlate, DateTime.Now);
                                        NewResult(dr);
                                    }
                                }
                            }
                            else
                                bConnected = false;
                        }

                        // Clear old plates
                        bool bDone = false;
                        // Removing from a SortedList inside foreach breaks the enumerator, so each
                        // removal leaves the loop and the scan restarts until a full pass removes
                        // nothing. With PlateRepeatTimeout 60, a plate added at 10:00:00 is
                        // removed on the first poll after 10:01:00 that gets a reply.
                        while ( !bDone )
                        {
                            bDone = true;
                            foreach( KeyValuePair<string, DateTime> kvp in RepeatPlateList )
                            {
                                if ( kvp.Value.AddSeconds(Config.PlateRepeatTimeout) < DateTime.Now )
                                {
                                    RepeatPlateList.Remove(kvp.Key);
                                    bDone = false;
                                    break;
                                }
                            }
                        }
                    }
                    catch ( Exception x )
                    {
                        // Any failure in parsing, date conversion or image loading lands here and
                        // marks the camera disconnected until the next good exchange.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, x.Message, x);
                        bConnected = false;
                    }
                }
            }
        }

        protected Emgu.CV.Image<Bgr, byte> GetImage(GeoVisionLPRResult result)
        {
            Image<Bgr, Byte> plate_image = null;

            byte[] camera_response = QueryCamera("/Picture.cgi?Username=" + HttpUtility.UrlEncode(Config.Username) + "&Password=" + HttpUtility.UrlEncode(Config.Password)
                                                    + "&UTC=" + HttpUtility.UrlEncode(result.UTC) + "&PhotoName=" + HttpUtility.UrlEncode(result.PhotoName));
            // Replies of 1024 bytes or fewer are taken as carrying no picture, and the method
            // returns null.
            if (camera_response != null && camera_response.Length > 1024)
            {
                // Image.FromStream throws on bytes that aren't an image; that exception reaches
                // the catch in the polling loop.
                System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(new MemoryStream(camera_response) { Position = 0 });
                if (bmp != null)
                {
                    plate_image = new Image<Bgr, byte>(bmp);
                }
            }
            return plate_image;
        }

        public byte[] QueryCamera(string URL)
        {
            byte[] response=null;

            try
            {
                // Only the path before '?' is logged, which keeps the username and password in the
                // query string out of the log.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "URL:" + (URL ?? string.Empty).Split('?')[0]);
                // Connection: close makes the camera end the connection after its reply, and that
                // close is what ends the read loop below.
                string request = "GET " + URL + " HTTP/1.1\r\n"
                            + "Host: " + Config.Address + "\r\n"
                            + "Connection: close\r\n\r\n";


                TcpClient client = new TcpClient();
                client.Connect(Config.Address, Config.Port);
                Byte[] send_bytes = Encoding.ASCII.GetBytes(request);

                NetworkStream stream = client.GetStream();
                stream.Write(send_bytes, 0, send_bytes.Length);
                MemoryStream ms = new MemoryStream();

                byte[] bytes = new byte[2048];
                bool done = false;
                MicroStopwatch msw = new MicroStopwatch();
                msw.Start();
                while (!done)
                {
                    // Read blocks until data arrives and returns 0 once the camera closes the
                    // connection, so the whole reply is buffered before parsing.
                    int read = stream.Read(bytes, 0, bytes.Length);
                    ms.Write(bytes, 0, read);
                    if (read == 0)
                        done = true;
                }
                Console.WriteLine("GeoVisionLPRCamera: Time to read from socket:" + msw.ElapsedMilliseconds.ToString());
                byte[] response_body = ms.GetBuffer();

                // The header ends at the first blank line; everything after those four bytes is
                // copied out as the body, with no further HTTP decoding.
                int n = Encoding.ASCII.GetString(response_body, 0, response_body.Length).IndexOf("\r\n\r\n");
                {
                    MemoryStream ms_body = new MemoryStream();
                    ms.Seek(n + 4, SeekOrigin.Begin);
                    ms.CopyTo(ms_body);
                    response = ms_body.GetBuffer();
                }

                client.Close();
                // Any completed exchange marks the camera connected, whatever HTTP status it
                // returned.
                bConnected = true;
            }
            catch (Exception x)
            {
                // On any socket or parsing error the method returns null, which the callers treat
                // as no data.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error querying camera:" + x.Message, x);
                bConnected = false;
            }
            return response;

        }
        /// <summary>
        /// Returns success without sending anything to the camera.
        /// </summary>
        public override bool Autofocus() 
        {
            return true;
        }

        /// <summary>
        /// Returns success without sending anything to the camera.
        /// </summary>
        public override bool Reboot()
        {
            return true;
        }

        public override void PerformHealthCheck()
        {
            base.PerformHealthCheck();
        }

        /// <summary>
        /// With OptIn, only properties that carry JsonProperty are mapped; Required.Default lets
        /// any of them be absent, leaving its default value.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        protected class GVRect
        {
            [JsonProperty(PropertyName = "left", Required = Required.Default)]
            public int left { get; set; }
            [JsonProperty(PropertyName = "top", Required = Required.Default)]
            public int top { get; set; }
            [JsonProperty(PropertyName = "right", Required = Required.Default)]
            public int right { get; set; }
            [JsonProperty(PropertyName = "bottom", Required = Required.Default)]
            public int bottom { get; set; }
        }

        /// <summary>
        /// One LiveLog entry; the polling loop reads PlateID, Local, UTC, PhotoName and PlateRect
        /// from it.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        protected class GeoVisionLPRResult
        {
            [JsonProperty(PropertyName = "CamID", Required = Required.Default)]
            public int CamID { get; set; }
            [JsonProperty(PropertyName = "PlateID", Required = Required.Default)]
            public string PlateID { get; set; }
            [JsonProperty(PropertyName = "RecognizedPlateID", Required = Required.Default)]
            public string RecognizedPlateID { get; set; }
            [JsonProperty(PropertyName = "Operator", Required = Required.Default)]
            public string Operator { get; set; }
            [JsonProperty(PropertyName = "OriPlate", Required = Required.Default)]
            public string OriPlate { get; set; }
            [JsonProperty(PropertyName = "Local", Required = Required.Default)]
            public string Local { get; set; }
            [JsonProperty(PropertyName = "UTC", Required = Required.Default)]
            public string UTC { get; set; }
            [JsonProperty(PropertyName = "PhotoName", Required = Required.Default)]
            public string PhotoName { get; set; }
            [JsonProperty(PropertyName = "PlateRect", Required = Required.Default)]
            public GVRect PlateRect { get; set; }
            [JsonProperty(PropertyName = "ExtraInfo", Required = Required.Default)]
            public string ExtraInfo { get; set; }
            [JsonProperty(PropertyName = "GpsInfo", Required = Required.Default)]
            public string GpsInfo { get; set; }
            [JsonProperty(PropertyName = "MsgID", Required = Required.Default)]
            public int MsgID { get; set; }
            [JsonProperty(PropertyName = "Live", Required = Required.Default)]
            public int Live { get; set; }
        }

        /// <summary>
        /// Top-level LiveLog reply; when Success is false, the loop marks the camera disconnected,
        /// and data holds the results it walks in order.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        protected class GeoVisionLogResponse
        {
            [JsonProperty(PropertyName = "Success", Required = Required.Default)]
            public bool Success { get; set; }
            [JsonProperty(PropertyName = "Recycle", Required = Required.Default)]
            public bool Recycle { get; set; }
            [JsonProperty(PropertyName = "DataNum", Required = Required.Default)]
            public int DataNum { get; set; }
            [JsonProperty(PropertyName = "data", Required = Required.Default)]
            public List<GeoVisionLPRResult> data { get; set; }
        }

}
}
