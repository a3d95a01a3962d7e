/*
 * The data server's HTTP listener and housekeeping. The listener answers on ListenPort (and on
 * LPRCameraHTTPPort when that is set to another port) and passes each request, on its own thread,
 * to the handler its URL names:
 *   /client/<command>   HTTPProcessClientQuery (the operator clients)
 *   /status/<command>   HTTPProcessStatusQuery (getcamerastatus)
 *   /lpr/rentetra       HTTPProcessLPRQueryRenteTra (LPR servers, plugins, other data servers)
 *   /lpr/visec          HTTPProcessLPRQueryVisec
 *   /lpr/staticimage    HTTPProcessLPRQueryStaticImage (images to read on this server)
 *   /lpr/handheld       HTTPProcessLPRQueryHandheld (GateKeeper handhelds)
 *   /lpr/axis, /lpr/wisenet   the camera-specific posts
 *   anything else       HTTPProcessQuery (the "server is running" page)
 * Every handler answers 503 while the software is not licensed.
 * Housekeeping updates the camera statistics every hour, applies the retention settings once a
 * day, downloads remote VOI lists when due and starts the daily LPR data upload.
 */
using System;
using System.Net;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Database;
using LPRCommon.DataServer.HTTP;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.DataServer
{
    public partial class DataServerClass
    {
        protected HttpListener Listener;
        protected TrackedThread ListenerThread;
        protected TrackedThread HousekeepingThread;
        /// <summary>
        /// Set by StopHousekeeping on the stopping thread and read by the housekeeping loop on its
        /// own thread; volatile makes the loop see the change without further locking.
        /// </summary>
        protected volatile bool EndHousekeeping;

        /// <summary>The URL prefixes the listener answers, e.g. http://*:6280/.</summary>
        protected string[] GetListenerPrefixes()
        {
            string host = string.IsNullOrEmpty(Configuration.ListenInterface) ? "*" : Configuration.ListenInterface;
            // A camera port of 0, or one equal to ListenPort, adds no second prefix, since the
            // same prefix cannot be registered twice.
            if (Configuration.LPRCameraHTTPPort > 0 && Configuration.LPRCameraHTTPPort != Configuration.ListenPort)
                return new[] { "http://" + host + ":" + Configuration.ListenPort + "/", "http://" + host + ":" + Configuration.LPRCameraHTTPPort + "/" };
            return new[] { "http://" + host + ":" + Configuration.ListenPort + "/" };
        }

        protected bool StartHTTPListener()
        {
            try
            {
                Listener = new HttpListener();
                foreach (string prefix in GetListenerPrefixes())
                    Listener.Prefixes.Add(prefix);
                Listener.Start();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Unable to listen on port " + Configuration.ListenPort + ": " + ex.Message, ex);
                // Clearing the field on failure makes a later StopHTTPListener return at once.
                Listener = null;
                return false;
            }
            // The thread gets this exact instance, so its loop can tell when Listener has been
            // cleared or replaced and end.
            HttpListener listener = Listener;
            ListenerThread = new TrackedThread(() => ListenForRequests(listener));
            ListenerThread.Name = "Data server HTTP listener";
            ListenerThread.Start();
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Listening for HTTP requests on port " + Configuration.ListenPort + ".");
            return true;
        }

        protected void StopHTTPListener()
        {
            HttpListener listener = Listener;
            // The field is cleared before Stop so that the GetContext exception Stop causes fails
            // the Listener == listener test in ListenForRequests and is not logged as an error.
            Listener = null;
            if (listener == null)
                return;
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Error stopping the HTTP listener.", ex);
            }
            // Gives the listener thread five seconds to leave its loop, then aborts it.
            if (ListenerThread != null && !ListenerThread.Join(5000))
                ListenerThread.Abort();
        }

        protected void ListenForRequests(HttpListener listener)
        {
            // Runs until StopHTTPListener clears the field or the listener stops listening.
            while (Listener == listener && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Blocks until a request arrives. Stop or Close on another thread makes it
                    // throw.
                    context = listener.GetContext();
                }
                catch (Exception ex)
                {
                    if (Listener == listener)
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HTTP listener: " + ex.Message, ex);
                    // Goes back to the loop condition, which ends the loop after a shutdown; other
                    // errors just wait for the next request.
                    continue;
                }
                // Each request runs on a pool thread so a slow handler never blocks the accept
                // loop. The context variable is declared inside the loop, so each work item
                // captures its own request.
                ThreadPool.QueueUserWorkItem(o => ProcessRequest(context));
            }
        }

        /// <summary>Passes one request to the handler its URL names.</summary>
        public void ProcessRequest(HttpListenerContext context)
        {
            try
            {
                // Lower-casing makes the prefix match case-insensitive: "/LPR/Axis/event" becomes
                // "/lpr/axis/event" and goes to the Axis handler. The first matching prefix wins.
                string url = context.Request.Url.AbsolutePath.ToLower();
                if (url.StartsWith("/client/"))
                    new HTTPProcessClientQuery(context, this).ProcessQuery();
                else if (url.StartsWith("/status/"))
                    new HTTPProcessStatusQuery(context, this).ProcessQuery();
                else if (url.StartsWith("/lpr/rentetra"))
                    new HTTPProcessLPRQueryRenteTra(context, this).ProcessQuery();
                else if (url.StartsWith("/lpr/visec"))
                    new HTTPProcessLPRQueryVisec(context, this).ProcessQuery();
                else if (url.StartsWith("/lpr/staticimage"))
                    new HTTPProcessLPRQueryStaticImage(context, this).ProcessQuery();
                else if (url.StartsWith("/lpr/handheld"))
                    new HTTPProcessLPRQueryHandheld(context, this).ProcessQuery();
                else if (url.StartsWith("/lpr/axis"))
                    new HTTPProcessLPRAxisQuery(context, this).ProcessQuery();
                else if (url.StartsWith("/lpr/wisenet"))
                    new HTTPProcessLPRWisenetQuery(context, this).ProcessQuery();
                else
                    new HTTPProcessQuery(this) { ListenerContext = context }.ProcessQuery();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error processing " + context.Request.RawUrl + ": " + ex.Message, ex);
                try
                {
                    // Setting the status can throw when the handler has already sent headers; that
                    // failure is ignored so the pool thread never sees an exception.
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        protected void StartHousekeeping()
        {
            // Reset so the thread can be started again after StopHousekeeping.
            EndHousekeeping = false;
            HousekeepingThread = new TrackedThread(Housekeeping);
            HousekeepingThread.Name = "Data server housekeeping";
            HousekeepingThread.Start();
        }

        protected void StopHousekeeping()
        {
            EndHousekeeping = true;
            // The loop checks the flag every 100 ms, so the five-second join normally suffices
            // before Abort.
            if (HousekeepingThread != null && !HousekeepingThread.Join(5000))
                HousekeepingThread.Abort();
            HousekeepingThread = null;
        }

        protected void Housekeeping()
        {
            // MinValue makes the statistics and retention steps both run on the first pass after
            // start.
            DateTime lastStatistics = DateTime.MinValue, lastRetention = DateTime.MinValue;
            while (!EndHousekeeping)
            {
                // Sleeps 5 s (50 × 100 ms) between passes but notices a stop within 100 ms.
                for (int i = 0; i < 50 && !EndHousekeeping; i++)
                    Thread.Sleep(100);
                if (EndHousekeeping || Database == null)
                    break;

                DateTime now = DateTime.Now;
                // Runs when the clock hour changes or over an hour has passed. For example, last
                // 10:59 and now 11:00 differ in hour, so it runs.
                if (now.Hour != lastStatistics.Hour || now - lastStatistics > TimeSpan.FromHours(1))
                {
                    lastStatistics = now;
                    // StartPart runs the work synchronously on this thread and only logs a
                    // failure, so one failing step does not end housekeeping.
                    StartPart("camera statistics update", () => Database.UpdateCameraStatistics(now));
                }
                // Runs on the first pass of each calendar day.
                if (now.Date != lastRetention.Date)
                {
                    lastRetention = now;
                    StartPart("old detection removal", ApplyRetention);
                }
                foreach (RemoteVOIListSiteConfig remote in Configuration.RemoteSites.ToArray())
                {
                    // A frequency of 0 disables the download. With 60 minutes and a LastUpdate 61
                    // minutes ago, it downloads. UpdateRemoteVOIList sets LastUpdate and saves the
                    // configuration, success or not.
                    if (remote.UpdateFrequencyInMinutes > 0 && now - remote.LastUpdate > TimeSpan.FromMinutes(remote.UpdateFrequencyInMinutes))
                        UpdateRemoteVOIList(remote);
                }
                if (LPRDataUploadProcessor != null && Configuration.LPRDataUpload.Enabled && Configuration.LPRDataUpload.LastUploadTime.Date < now.Date)
                {
                    // The upload time is stored and saved before the upload starts, so a failed
                    // upload is not retried until the next day.
                    Configuration.LPRDataUpload.LastUploadTime = now;
                    SaveConfig();
                    // Uploads the data of the day before the current date.
                    StartPart("LPR data upload", () => LPRDataUploadProcessor.UploadDataToDataShare(Database, now.Date.AddDays(-1)));
                }
            }
        }

        /// <summary>Deletes the frames and detections older than the configured number of days (0 keeps them).</summary>
        protected void ApplyRetention()
        {
            // Retention periods of 0 or less leave that kind of data alone. Next/previous frames,
            // detection frames, and detections with and without a VOI match each have their own
            // period.
            if (Configuration.DBKeepNextPreviousFramesForDays > 0)
            {
                Database.DeleteOldImages(Configuration.DBKeepNextPreviousFramesForDays, DetectionDatabase.DetectionFrameEnum.NextFrame);
                Database.DeleteOldImages(Configuration.DBKeepNextPreviousFramesForDays, DetectionDatabase.DetectionFrameEnum.PreviousFrame);
            }
            if (Configuration.DBKeepFramesForDays > 0)
                Database.DeleteOldImages(Configuration.DBKeepFramesForDays, DetectionDatabase.DetectionFrameEnum.DetectionFrame);
            // Separate calls mean detections matching a vehicle of interest can be kept longer
            // than the others.
            if (Configuration.DBKeepDetectionsForDays > 0)
                Database.DeleteOldDetectionsWithNoVOIDetection(Configuration.DBKeepDetectionsForDays);
            if (Configuration.DBKeepDetectionsWithVOIForDays > 0)
                Database.DeleteOldDetectionsWithVOIDetection(Configuration.DBKeepDetectionsWithVOIForDays);
        }
    }
}
