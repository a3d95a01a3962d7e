/*
 * Queues detection results and posts them one at a time, on a background thread, as multipart HTTP
 * forms to a data server. Producers call AddResult, which raises NewDetection and then appends to
 * a bounded list under a shared lock. Start runs DoWork on a TrackedThread, and DoWork takes the
 * head of that list and hands it to PostPlateToDataServer. The post reads the server address and
 * credentials from the stored configuration, so Config should be set before results arrive.
 * RequestStop sets a volatile flag that ends the loop after the current post.
 */
using System;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using System.Net.Http;
using System.Net;
using LPRCommon.Utility.SystemTools;
using System.Collections.Generic;

namespace LPRCommon
{
    public class DataServerWorkerThread
    {
        /// <summary>
        /// Raised from AddResult on the caller's thread, before the result is queued, so handlers
        /// run even when the queue later drops the result.
        /// </summary>
        public delegate void NewDetectionEventHandler(DetectionResult dr);
        public event NewDetectionEventHandler NewDetection;
        /// <summary>
        /// Raised from the worker thread with "Connected" only when a post gets HTTP 200; failures
        /// are logged instead and raise nothing.
        /// </summary>
        public delegate void UpdateStatusEventHandler(string status);
        public event UpdateStatusEventHandler UpdateStatus;

        private LPRCommon.Config.DataServerConnectionConfig DSConnectionConfig;
        /// <summary>
        /// The setter stores whatever ObjectCopier.Clone returns for the given value, and the
        /// getter hands back that stored object; PostPlateToDataServer reads it on the worker
        /// thread.
        /// </summary>
        public LPRCommon.Config.DataServerConnectionConfig Config
        {
            get {
                return DSConnectionConfig;
            }
            set {
                DSConnectionConfig = LPRCommon.ObjectCopier.Clone<LPRCommon.Config.DataServerConnectionConfig>(value);
            }
        }
        /// <summary>
        /// Pending results in arrival order; the class's own methods touch it only while holding
        /// DetectionResultListLock.
        /// </summary>
        public List<DetectionResult> detectionResults;
        private TrackedThread InternalThread;
        private object DetectionResultListLock;
        /// <summary>
        /// Volatile so the worker loop sees a stop request written by another thread without
        /// needing the lock.
        /// </summary>
        private volatile bool _shouldStop;

        public DataServerWorkerThread()
        {
            DetectionResultListLock = new object();
            detectionResults = new List<DetectionResult>();
        }

        public void AddResult(DetectionResult dr)
        {
            if (NewDetection != null) { NewDetection(dr); }
            // Waits up to 15 seconds for the lock; if it is not gained the result is silently
            // discarded.
            if (System.Threading.Monitor.TryEnter(DetectionResultListLock, 15000)) {
                // Caps the backlog at 50 items: while the worker is stuck on a slow server,
                // further results are dropped rather than queued.
                if (detectionResults.Count < 50) { 
                    detectionResults.Add(dr); 
                }
                System.Threading.Monitor.Exit(DetectionResultListLock);
            }
        }

        /// <summary>
        /// Returns the number of queued results, or -1 when the lock is not gained within 5
        /// seconds, which DoWork treats the same as an empty queue.
        /// </summary>
        public int GetQueueSize()
        {
            int ret = -1;
            if (System.Threading.Monitor.TryEnter(DetectionResultListLock, 5000)) {
                ret = detectionResults.Count;
                System.Threading.Monitor.Exit(DetectionResultListLock);
            }
            return ret;
        }

        /// <summary>
        /// Worker loop: polls the queue, removes the oldest result under the lock, and posts it
        /// after the lock is released so AddResult is not blocked during the HTTP call.
        /// </summary>
        public void DoWork()
        {
            bool SkipSleep = true;
            while (!_shouldStop)
            {
                // Pauses 1 ms only when the previous pass posted nothing; the first pass and the
                // pass right after a post run without sleeping, so a backlog drains quickly.
                if (SkipSleep == false) { System.Threading.Thread.Sleep(1); }
                SkipSleep = false;

                if (GetQueueSize() > 0)
                {
                    // A short 10 ms wait; if the lock is busy the loop simply tries again on the
                    // next pass.
                    if (System.Threading.Monitor.TryEnter(DetectionResultListLock, 10))
                    {
                        DetectionResult dr = null;
                        try
                        {
                            // Removing index 0 gives first-in, first-out order; any exception is
                            // logged and leaves dr null, so nothing is posted on that pass.
                            dr = detectionResults[0];
                            detectionResults.RemoveAt(0);
                        }
                        catch (Exception ex) 
                        {
                            LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
                        }
                        finally 
                        {
                            System.Threading.Monitor.Exit(DetectionResultListLock);
                        }
                        if (dr != null)
                        {
                            // A failed post is only logged inside PostPlateToDataServer; the
                            // result is not put back on the queue.
                            PostPlateToDataServer(dr);
                            dr = null;
                            SkipSleep = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new TrackedThread running DoWork each time it is called.
        /// </summary>
        public void Start()
        {
            //Start the worker thread
            InternalThread = new TrackedThread(new ThreadStart(DoWork));
            InternalThread.Name = "Data server worker thread";
            InternalThread.Start();
        }

        /// <summary>
        /// With the default of 0 this only sets the flag and returns at once; a positive value
        /// waits that many milliseconds for the thread to finish and aborts it if it is still
        /// alive.
        /// </summary>
        public void RequestStop(int WaitForMS=0)
        {
            _shouldStop = true;
            if (WaitForMS > 0)
            {
                this.InternalThread.Join(WaitForMS);
                if (this.InternalThread.IsAlive)
                {
                    //Thread didnt terminare within time so abort it.
                    this.InternalThread.Abort();
                }
            }
        }

        protected void PostPlateToDataServer(DetectionResult dr)
        {
            // Without a configured server name the result is discarded without any log entry.
            if (DSConnectionConfig == null) { return; }
            if (DSConnectionConfig.Server == null) { return; }
            if (DSConnectionConfig.Server.Length == 0) { return; }
            string Url = "http://" + DSConnectionConfig.Server;
            if (DSConnectionConfig.Port != 80 && DSConnectionConfig.Port != 0) { 
                Url += ":" + DSConnectionConfig.Port.ToString(); 
            }
            if (!DSConnectionConfig.Path.StartsWith("/")) { Url += "/"; }
            Url += DSConnectionConfig.Path;
            string NumberPlatePolygon = "";
            // Serialises the polygon as "x,y|x,y|..." with seven decimals and the invariant
            // culture, so the decimal separator is always a dot.
            for (int i=0; i<dr.NumberPlatePolygon.Count; i++) {
                if (i > 0) { NumberPlatePolygon += "|"; }
                float x = dr.NumberPlatePolygon[i].X;
                float y = dr.NumberPlatePolygon[i].Y;
                NumberPlatePolygon += x.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture) + "," + y.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture);
            }
            float left = dr.NumberPlateBoundingBox.Left;
            float right = dr.NumberPlateBoundingBox.Right;
            float top = dr.NumberPlateBoundingBox.Top;
            float bottom = dr.NumberPlateBoundingBox.Bottom;
            // Bounding box is sent as four space-separated numbers in the order left, top, right,
            // bottom.
            string NumberPlateBoundingBox = left.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture) + " " + top.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture) + " " + right.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture) + " " + bottom.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture);
            MultipartFormDataContent multiPartContent = new MultipartFormDataContent();
            multiPartContent.Add(new StringContent(DSConnectionConfig.Username), "Username");
            multiPartContent.Add(new StringContent(DSConnectionConfig.Password), "Password");
            multiPartContent.Add(new StringContent(dr.NumberPlate), "NumberPlate");
            multiPartContent.Add(new StringContent(dr.CountryCode), "CountryCode");
            // These values use the current culture's ToString; ConfidenceLevel is sent as the enum
            // member name, e.g. "Good".
            multiPartContent.Add(new StringContent(dr.TrendX.ToString()), "TrendX");
            multiPartContent.Add(new StringContent(dr.TrendY.ToString()), "TrendY");
            multiPartContent.Add(new StringContent(dr.LPRServerName), "LPRServerName");
            multiPartContent.Add(new StringContent(dr.CameraName), "CameraName");
            multiPartContent.Add(new StringContent(dr.CameraID), "CameraID");
            multiPartContent.Add(new StringContent(dr.ObvoBexID), "ObvoBexID");
            multiPartContent.Add(new StringContent(dr.CameraP1), "CameraP1");
            multiPartContent.Add(new StringContent(dr.CameraP2), "CameraP2");
            multiPartContent.Add(new StringContent(dr.Latitude.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture)), "Latitude");
            multiPartContent.Add(new StringContent(dr.Longitude.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture)), "Longitude");
            multiPartContent.Add(new StringContent(dr.ConfidenceLevel.ToString()), "ConfidenceLevel");
            // Time is sent as text such as "2020.01.31 14.05.09", with dots in the time part
            // instead of colons.
            multiPartContent.Add(new StringContent(dr.DetectionTime.ToString("yyyy.MM.dd HH.mm.ss", System.Globalization.CultureInfo.InvariantCulture)), "DetectionTime");
            multiPartContent.Add(new StringContent(NumberPlatePolygon), "NumberPlatePolygon");
            multiPartContent.Add(new StringContent(NumberPlateBoundingBox), "NumberPlateBoundingBox");
            multiPartContent.Add(new StringContent(dr.XMLExtra), "XMLExtra");
            byte[] DetectionFrameJPG = dr.DetectionFrameJPG;
            // The frame is attached as a form part named FRAME with file name frame.jpg, and only
            // when a JPG exists.
            if (DetectionFrameJPG != null)
            {
                ByteArrayContent imageContent = new ByteArrayContent(DetectionFrameJPG);
                imageContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");
                imageContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                imageContent.Headers.ContentDisposition.Name = "FRAME";
                imageContent.Headers.ContentDisposition.FileName = "frame.jpg";
                multiPartContent.Add(imageContent);
            }
            DetectionFrameJPG = null;
            HttpClient client = new HttpClient();
		    try {
                // Blocks the worker thread until the server answers, so posts go out strictly one
                // after another.
                HttpResponseMessage response = client.PostAsync(Url, multiPartContent).Result;
                if (response.StatusCode == HttpStatusCode.OK) 
                {
                    if (UpdateStatus != null) { UpdateStatus("Connected"); }
                } 
                else
                {
                    LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to post to the dataserver.", null, response.StatusCode.ToString());
                }
                response.Dispose();
		    } catch (Exception ex) {
                LPRCommon.Utility.ErrorHandler.GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.ToString(), ex);
		    } finally {
                client.Dispose();
                multiPartContent.Dispose();
		    }
        }
    }
}
