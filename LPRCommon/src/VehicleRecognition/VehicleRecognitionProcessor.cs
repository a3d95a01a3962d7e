/*
 * Runs a pipeline of background threads that moves plate reads through four stages. Entries with
 * images are read from the database into LPREntryQueue, each image is uploaded, and its returned
 * ID is queued in LPREntryImageQueue. Results are polled by that ID; unready ones wait in
 * LPREntryImageIncompleteQueue until a timer sends them back, and finished ones pass through
 * VehicleRecognitionResultQueue into the database. ProcessedLPREntryIDs tracks entries in flight
 * so repeated database polls do not queue them twice. A bearer token and a failure counter are
 * shared under reader-writer locks; reaching the failure limit pauses database polling for thirty
 * minutes.
 */
using LPRCommon.Config;
using LPRCommon.DataServer;
using LPRCommon.Database;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using RestSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Timers;

namespace LPRCommon.VehicleRecognition
{
    public partial class VehicleRecognitionProcessor
    {
        #region VehicleRecognition Configuration data
        /// <summary>
        /// NumberOfRetries counts fetch attempts since the item last left the incomplete queue and
        /// is reset to zero on every requeue, while NumberOfRequeues only grows, so the requeue
        /// limit is what ends polling for an image.
        /// </summary>
        private const int MAX_RESULT_FETCH_RETRIES = 10;
        private const int MAX_REQUEUES_FOR_PROCESSING = 5;
        /// <summary>
        /// Non-OK responses from both the upload and the result calls count toward this limit;
        /// reaching it pauses database polling (see UploadLPRImagesForRecognition).
        /// </summary>
        private const int MAX_API_CALL_FAILURES = 10;
        #endregion VehicleRecognition Configuration data

        protected DataServerConfig Config;
        protected DataServerClass DataServer;
        protected DetectionDatabase Database;
        /// <summary>
        /// Stage one: entries from the database waiting for their image to be uploaded.
        /// </summary>
        protected ConcurrentQueue<LPREntryDTO> LPREntryQueue;
        /// <summary>
        /// Stage two: uploaded images waiting for a result fetch.
        /// </summary>
        protected ConcurrentQueue<LPREntryImageDTO> LPREntryImageQueue;
        /// <summary>
        /// Holding area for images whose result was not ready; ReprocessLPRImages drains it back
        /// into LPREntryImageQueue once a minute.
        /// </summary>
        protected ConcurrentQueue<LPREntryImageDTO> LPREntryImageIncompleteQueue;
        /// <summary>
        /// Stage three: finished results waiting to be written to the database.
        /// </summary>
        protected ConcurrentQueue<VehicleRecognitionResult> VehicleRecognitionResultQueue;
        /// <summary>
        /// Used as a set of LPREntry IDs currently in the pipeline; the byte value is always 0.
        /// AddLPREntriesToQueue skips IDs found here, and removing an ID stops it being filtered
        /// out of later polls.
        /// </summary>
        protected ConcurrentDictionary<int, byte> ProcessedLPREntryIDs;
        /// <summary>
        /// Read and written only through the lock-guarded helpers below, because both the upload
        /// and the result threads change it.
        /// </summary>
        protected int FailedVehicleRecognitionAPICalls;
        private readonly ReaderWriterLockSlim _failedApiCallsLock;
        /// <summary>
        /// Null until the first UpdateBearerToken run completes; replaced every four minutes under
        /// _bearerTokenLock.
        /// </summary>
        protected AWSCognitoResponse BearerToken;
        private readonly ReaderWriterLockSlim _bearerTokenLock;

        #region Timers

        /// <summary>
        /// Lower bound on entry dates passed to the database query; set once in the constructor, so
        /// the window does not move forward while the service runs.
        /// </summary>
        private readonly DateTime _startProcessingDateTime;

        /// <summary>
        /// Repeating interval of the database poll.
        /// </summary>
        private const int QUEUE_CHECK_INTERVAL_MS = 15000;
        /// <summary>
        /// Repeating interval at which parked images are sent back, which also sets the spacing
        /// between result fetches for one image.
        /// </summary>
        private const int IMAGE_REPROCESS_INTERVAL_MS = 60000;
        /// <summary>
        /// The upload, result and metadata delays are one-shot waits before each long-running
        /// worker thread starts.
        /// </summary>
        private const int IMAGE_UPLOAD_DELAY_MS = 15000;
        private const int IMAGE_RESULT_FETCH_DELAY_MS = 15000;
        private const int META_DATA_DB_SAVE_DELAY_MS = 15000;
        /// <summary>
        /// 4 * 60 * 1000 = 240000 ms, so the token is renewed every four minutes.
        /// </summary>
        private const int BEARER_TOKEN_FETCH_DELAY_MS = 4 * 60 * 1000;
        /// <summary>
        /// 30 * 60 * 1000 = 1800000 ms: how long database polling stays paused after too many API
        /// failures.
        /// </summary>
        private const int QUEUE_CHECK_SHUTDOWN_TIME_MS = 30 * 60 * 1000;
        /// <summary>
        /// The database poll is skipped while more than this many entries wait in LPREntryQueue.
        /// </summary>
        private const int MIN_QUEUE_COUNT = 50;

        private System.Timers.Timer queueCheckTimer;
        private System.Timers.Timer imageReprocessTimer;
        private System.Timers.Timer imageUploadTimer;
        private System.Timers.Timer bearerTokenFetchTimer;
        private System.Timers.Timer imageResultFetchTimer;
        private System.Timers.Timer metaDataSaveToDBTimer;
        /// <summary>
        /// Created only when polling is paused; it fires once to resume it.
        /// </summary>
        private System.Timers.Timer lprQueueRefreshTimer;

        /// <summary>
        /// Loop flags for the three worker threads; each thread checks its flag only when its queue
        /// is empty, so a stop takes effect after the current drain finishes.
        /// </summary>
        private bool ImageUploadThreadShouldRun;
        private bool ImageResultGetThreadShouldRun;
        private bool VehicleMetadataDBInsertShouldRun;

        #endregion Timers

        /// <summary>
        /// Construction starts all work: Startup runs at the end, so the dependencies, queues and
        /// locks must all be set before it.
        /// </summary>
        public VehicleRecognitionProcessor(DataServerClass dataServer)
        {
            DataServer = dataServer;
            Config = DataServer.Configuration;
            Database = DataServer.Database;
            LPREntryQueue = new ConcurrentQueue<LPREntryDTO>();
            LPREntryImageIncompleteQueue = new ConcurrentQueue<LPREntryImageDTO>();
            LPREntryImageQueue = new ConcurrentQueue<LPREntryImageDTO>();
            VehicleRecognitionResultQueue = new ConcurrentQueue<VehicleRecognitionResult>();
            ProcessedLPREntryIDs = new ConcurrentDictionary<int, byte>();
            // Midnight today minus DaysOfHistoricalProcessingVehicleRecognition days; with 2
            // configured, a service started at any hour uses midnight two days earlier.
            _startProcessingDateTime = DateTime.Today.AddDays(-Config.DaysOfHistoricalProcessingVehicleRecognition);
            _bearerTokenLock = new ReaderWriterLockSlim();
            _failedApiCallsLock = new ReaderWriterLockSlim();
            Startup();
        }

        /// <summary>
        /// Runs the first database poll and the first token fetch at once on their own threads,
        /// then starts the timers; the three workers begin only after their 15-second delays.
        /// </summary>
        public void Startup()
        {
            RefreshLPREntryQueue();
            UpdateBearerToken();
            StartBearerTokenFetch();
            StartLPREntryQueueCheck();
            StartImageReprocessing();
            StartLPRImageUpload();
            StartImageResultFetch();
            StartMetaDataDBSave();
        }

        /// <summary>
        /// Stops every timer and clears the worker flags; the worker threads end on their own after
        /// emptying their current queues.
        /// </summary>
        public void Shutdown()
        {
            StopBearerTokenFetch();
            StopLPREntryQueueCheck();
            StopImageReprocessing();
            StopLPRImageUpload();
            StopImageResultFetch();
            StopMetaDataDBSave();
        }

        /// <summary>
        /// Called when the 30-minute pause timer fires; the failure count is cleared first so the
        /// next upload does not pause polling again at once, then the 15-second poll resumes.
        /// </summary>
        private void RestartRefreshQueueThread()
        {
            ResetFailedAPICalls();
            StartLPREntryQueueCheck();
        }

        /// <summary>
        /// Takes the write lock because the upload and result threads may increment concurrently;
        /// the lock is released in finally.
        /// </summary>
        private void IncrementFailedAPICalls()
        {
            _failedApiCallsLock.EnterWriteLock();
            try
            {
                FailedVehicleRecognitionAPICalls++;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Failed to increment API call failures count: ", ex);
            }
            finally
            {
                _failedApiCallsLock.ExitWriteLock();
            }
        }

        private void ResetFailedAPICalls()
        {
            _failedApiCallsLock.EnterWriteLock();
            try
            {
                FailedVehicleRecognitionAPICalls = 0;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Failed to reset API call failures count: ", ex);
            }
            finally
            {
                _failedApiCallsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Reads under the read lock so the value is never seen mid-write; returns 0, meaning no
        /// failures, if the read throws.
        /// </summary>
        private int GetFailedAPICalls()
        {
            _failedApiCallsLock.EnterReadLock();
            try
            {
                return FailedVehicleRecognitionAPICalls;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error accessing api call failures count: ", ex);
                return 0;
            }
            finally
            {
                _failedApiCallsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Fetches a new token on a separate thread and holds the write lock for the whole HTTP
        /// call, so any worker calling GetBearerToken waits until the fetch ends. If the fetch
        /// throws, the previous token stays in place.
        /// </summary>
        private void UpdateBearerToken()
        {
            new TrackedThread(() =>
            {
                _bearerTokenLock.EnterWriteLock();
                try
                {
                    BearerToken = GetAuthToken();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error fetching auth token: ", ex);
                }
                finally
                {
                    _bearerTokenLock.ExitWriteLock();
                }
            })
            { Name = "Update Bearer Token" }.Start();
        }

        /// <summary>
        /// Returns the current token under the read lock; a new empty AWSCognitoResponse is
        /// returned only if the read throws.
        /// </summary>
        private AWSCognitoResponse GetBearerToken()
        {
            _bearerTokenLock.EnterReadLock();
            try
            {
                return BearerToken;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error accessing Bearer token field: ", ex);
                return new AWSCognitoResponse();
            }
            finally
            {
                _bearerTokenLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Runs on its own thread so the timer callback does not wait on the database query. A
        /// whole batch is added once the count is 50 or less, so the queue can hold far more than
        /// 50 entries.
        /// </summary>
        private void RefreshLPREntryQueue()
        {
            new TrackedThread(() =>
            {
                if (LPREntryQueue.Count > MIN_QUEUE_COUNT)
                    return;

                AddLPREntriesToQueue();
            })
            { Name = "Refresh LPR Entry Queue" }.Start();
        }

        /// <summary>
        /// Moves every parked image back into the result queue. Each pass resets NumberOfRetries
        /// and adds one to NumberOfRequeues; an image parked five times reaches NumberOfRequeues 5,
        /// and its next incomplete result ends polling for it.
        /// </summary>
        private void ReprocessLPRImages()
        {
            new TrackedThread(() =>
            {
                while (LPREntryImageIncompleteQueue.TryDequeue(out LPREntryImageDTO item))
                {
                    try
                    {
                        item.NumberOfRetries = 0;
                        item.NumberOfRequeues += 1;

                        LPREntryImageQueue.Enqueue(item);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Sending image back for reprocessing: ", ex);
                    }
                }
            })
            { Name = "Reprocess LPR image results" }.Start();
        }

        /// <summary>
        /// Queues entries that have image files and are dated from _startProcessingDateTime on,
        /// skipping IDs already in flight.
        /// </summary>
        private void AddLPREntriesToQueue()
        {
            var lprEntries = Database.GetLPREntriesWithImageFile(_startProcessingDateTime);
            foreach (var lprEntry in lprEntries)
            {
                if (!ProcessedLPREntryIDs.ContainsKey(lprEntry.ID))
                {
                    // StartProcessingTime is stamped here and carried through each stage for the
                    // elapsed-time log lines.
                    lprEntry.StartProcessingTime = DateTime.Now;
                    LPREntryQueue.Enqueue(lprEntry);
                    // Marks the ID as in flight so the next 15-second poll skips it.
                    ProcessedLPREntryIDs.TryAdd(lprEntry.ID, 0);
                }
            }
        }

        /// <summary>
        /// Long-running upload worker: for each queued entry it loads the image, uploads it, and
        /// passes the returned ID to the result stage. An entry is dropped from the in-flight set
        /// when its image is missing or the upload returns no ID, so a later database poll can
        /// queue it again.
        /// </summary>
        private void UploadLPRImagesForRecognition()
        {
            new TrackedThread(() =>
            {
                while (ImageUploadThreadShouldRun)
                {
                    while (LPREntryQueue.TryDequeue(out LPREntryDTO entry))
                    {
                        try
                        {
                            // Pause check: once failures reach 10, pending entries are discarded
                            // by swapping in an empty queue, the 15-second poll is stopped, and a
                            // one-shot 30-minute timer is started to resume it. The entry already
                            // dequeued still goes on to the upload below.
                            if (GetFailedAPICalls() >= MAX_API_CALL_FAILURES)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, $"Stopping LPR Entry queue refresh for {QUEUE_CHECK_SHUTDOWN_TIME_MS} ms, Time Stopped ({DateTime.Now})");
                                var discardedEntries = LPREntryQueue;
                                LPREntryQueue = new ConcurrentQueue<LPREntryDTO>();
                                foreach (var discardedEntry in discardedEntries)
                                    ProcessedLPREntryIDs.TryRemove(discardedEntry.ID, out byte discardedRemoveResult);
                                StopLPREntryQueueCheck();
                                StartLPRQueueRefresh();
                            }

                            var bearerToken = GetBearerToken();
                            var imageData = GetLPREntryImage(entry.ID);

                            if (imageData == null)
                            {
                                Database.UpdateLPREntryImageMissingStatus(entry.ID);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, $"||ProcessingTime_image-missing-from-server||: LPREntryID ({entry.ID}), Time ({DateTime.Now - entry.StartProcessingTime})");
                                ProcessedLPREntryIDs.TryRemove(entry.ID, out byte tryRemoveResult);
                                continue;
                            }

                            LPREntryImageDTO lprEntryImageDTO = new LPREntryImageDTO
                            {
                                Image = imageData,
                                LPREntryID = entry.ID,
                                StartProcessingTime = entry.StartProcessingTime
                            };

                            // Sets VehicleRecognitionImageID on the DTO: the response body on
                            // success, or string.Empty on a non-OK response or a null image.
                            UploadImageToVehicleRecognition(lprEntryImageDTO, bearerToken.AccessToken);

                            if (String.IsNullOrEmpty(lprEntryImageDTO.VehicleRecognitionImageID))
                            {
                                ProcessedLPREntryIDs.TryRemove(entry.ID, out byte tryRemoveResult);
                                continue;
                            }

                            LPREntryImageQueue.Enqueue(lprEntryImageDTO);
                        }
                        catch (Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error Uploading image to VehicleRecognition API: ", ex);
                            ProcessedLPREntryIDs.TryRemove(entry.ID, out byte catchRemoveResult);
                        }
                    }
                }
            })
            { Name = "Upload Vehicle Images" }.Start();
        }

        /// <summary>
        /// Long-running result worker. Each dequeued image gets one fetch; a result that is not
        /// ready is parked in LPREntryImageIncompleteQueue after a 200 ms pause, and a finished one
        /// goes to VehicleRecognitionResultQueue. Parked items return only once a minute, so an
        /// image is polled about once per minute until its requeue count reaches 5.
        /// </summary>
        private void GetVehicleRecognitionResults()
        {
            new TrackedThread(() =>
            {
                while (ImageResultGetThreadShouldRun)
                {
                    while (LPREntryImageQueue.TryDequeue(out LPREntryImageDTO image))
                    {
                        try
                        {
                            var bearerToken = GetBearerToken();
                            var result = GetResultFromVehicleRecognitionAPI(image, bearerToken.AccessToken);

                            // Counted before the checks below, so the first attempt already reads
                            // 1.
                            image.NumberOfRetries += 1;

                            // A null Status means no usable result came back on this attempt.
                            if (result.Status == null)
                            {
                                if (image.NumberOfRetries < MAX_RESULT_FETCH_RETRIES && image.NumberOfRequeues < MAX_REQUEUES_FOR_PROCESSING)
                                {
                                    Thread.Sleep(200);
                                    LPREntryImageIncompleteQueue.Enqueue(image);
                                    continue;
                                }

                                // Out of requeues: the entry is marked as failed in the database
                                // and released from the in-flight set.
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, $"{image.LPREntryID} STATUS = NULL Number of requeues exceeded {image.NumberOfRequeues} {image.VehicleRecognitionImageID}");
                                Database.UpdateLPREntryVehicleRecognitionFailure(image.LPREntryID);

                                ProcessedLPREntryIDs.TryRemove(image.LPREntryID, out byte tryRemoveResult);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, $"||ProcessingTime_no-vehicle-recognition-api-response||: LPREntryID ({image.LPREntryID}), Time ({DateTime.Now - image.StartProcessingTime}), #Requeues ({image.NumberOfRequeues}), #Retries ({image.NumberOfRetries})");
                                continue;
                            }

                            // Only the statuses "1/1" and "4/4" are taken as finished results; any
                            // other non-null status is treated as not ready.
                            if (result.Status != "1/1" && result.Status != "4/4")
                            {
                                if (image.NumberOfRetries >= MAX_RESULT_FETCH_RETRIES && image.NumberOfRequeues >= MAX_REQUEUES_FOR_PROCESSING)
                                {
                                    VehicleRecognitionResultQueue.Enqueue(result);
                                    continue;
                                }

                                // With requeues left, the image is parked for the next reprocess
                                // pass; otherwise the entry is marked as failed in the database.
                                if (image.NumberOfRequeues < MAX_REQUEUES_FOR_PROCESSING)
                                {
                                    Thread.Sleep(200);
                                    LPREntryImageIncompleteQueue.Enqueue(image);
                                }
                                else
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, $"{image.LPREntryID} Number of requeues exceeded {image.NumberOfRequeues} {image.VehicleRecognitionImageID}");
                                    Database.UpdateLPREntryVehicleRecognitionFailure(image.LPREntryID);
                                }

                                continue;
                            }
                            // Timing and attempt counts are copied from the image DTO onto the
                            // result so the database stage can log them.
                            result.StartProcessingTime = image.StartProcessingTime;
                            result.NumberOfRetries = image.NumberOfRetries;
                            result.NumberOfRequeues = image.NumberOfRequeues;

                            VehicleRecognitionResultQueue.Enqueue(result);
                        }
                        catch (Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, $"Error fetching result for LPREntry: LPREntryID = {image.LPREntryID} ", ex);
                            ProcessedLPREntryIDs.TryRemove(image.LPREntryID, out byte catchRemoveResult);
                        }
                    }
                }
            })
            { Name = "Fetch vehicle recognition results" }.Start();
        }

        /// <summary>
        /// Long-running database worker: saves each finished result's metadata against its
        /// LPREntryID. When at least one row is inserted, it sets the entry's recognition status
        /// and releases its ID; when nothing is inserted, the ID stays in the in-flight set, so
        /// later polls keep skipping that entry.
        /// </summary>
        private void VehicleMetaDataDBInsert()
        {
            new TrackedThread(() =>
            {
                while (VehicleMetadataDBInsertShouldRun)
                {
                    while (VehicleRecognitionResultQueue.TryDequeue(out VehicleRecognitionResult result))
                    {
                        try
                        {
                            var insertCount = Database.InsertLPREntryMetadata(result, result.LPREntryID);

                            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, $"Saved vehicle recognition: Status = {result.Status}");
                            if (insertCount > 0)
                            {
                                Database.UpdateLPREntryVehicleRecognitionStatus(result.LPREntryID);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, $"||ProcessingTime_db-insert||: LPREntryID ({result.LPREntryID}), Time ({DateTime.Now - result.StartProcessingTime}), Requeues for incomplete result: ({result.NumberOfRequeues})");
                                ProcessedLPREntryIDs.TryRemove(result.LPREntryID, out byte tryRemoveResult);
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error saving metadata entry to DB: ", ex);
                        }
                    }
                }
            })
            { Name = "Vehicle Metadata DB insert" }.Start();
        }

        /// <summary>
        /// Wraps the service call so that an exception is only logged, leaving the DTO's ID
        /// unchanged; a null image sets the ID to string.Empty without calling the service.
        /// </summary>
        private void UploadImageToVehicleRecognition(LPREntryImageDTO imageDTO, string bearerToken)
        {
            if (imageDTO.Image == null)
            {
                imageDTO.VehicleRecognitionImageID = string.Empty;
                return;
            }

            try
            {
                imageDTO.VehicleRecognitionImageID = UploadImageToVehicleRecognitionService(imageDTO.Image, bearerToken);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, $"Error uploading image to VehicleRecognition API: LPREntryID = {imageDTO.LPREntryID}", ex);
            }
        }

        /// <summary>
        /// Returns a new empty result without calling the service when the image has no ID, and
        /// also when the call throws. On success, LPREntryID is copied onto the result, because
        /// later stages match the result back to its entry by this ID.
        /// </summary>
        private VehicleRecognitionResult GetResultFromVehicleRecognitionAPI(LPREntryImageDTO imageId, string bearerToken)
        {
            VehicleRecognitionResult result = new VehicleRecognitionResult();

            if (String.IsNullOrEmpty(imageId.VehicleRecognitionImageID))
                return result;

            try
            {
                result = GetVehicleRecognitionResult(imageId.VehicleRecognitionImageID, bearerToken);
                result.LPREntryID = imageId.LPREntryID;
                return result;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, $"Error fetching vehicle metadata from VehicleRecognition API: LPREntryID = {imageId.LPREntryID}", ex);
                return result;
            }
        }

        /// <summary>
        /// Builds a client-credentials token request as a form-encoded POST. If the configured
        /// client id or secret equals string.Empty, the request is never sent and an empty
        /// AWSCognitoResponse is returned. The response body is read as JSON with snake-case field
        /// names.
        /// </summary>
        protected AWSCognitoResponse GetAuthToken()
        {
            var request = new RestRequest();
            request.Method = Method.POST;
            request.Resource = @"https://auth.vehicle-images.example/oauth2/token";

            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            request.AddHeader("Cookie", "XSRF-TOKEN=<XSRF_TOKEN>");
            request.AddParameter("grant_type", "client_credentials");

            if (DataServer.Configuration.AWSIncognitoClientId == string.Empty || DataServer.Configuration.AWSIncognitoClientSecret == string.Empty)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "AWS ClientId or ClientSecret has not been configured");
                return new AWSCognitoResponse();
            }

            request.AddParameter("client_id", DataServer.Configuration.AWSIncognitoClientId);
            request.AddParameter("client_secret", DataServer.Configuration.AWSIncognitoClientSecret);

            var response = Execute(request);
            return response.Content.FromJson<AWSCognitoResponse>(JSONNamingConvention.SnakeCase);
        }

        /// <summary>
        /// Posts the JPEG bytes as the raw request body with the bearer token. On HTTP 200, the
        /// whole response body is returned and used as the image ID; any other status adds to the
        /// failure count and returns string.Empty. A null upload URL becomes an empty resource.
        /// </summary>
        private string UploadImageToVehicleRecognitionService(byte[] imageBytes, string bearerToken)
        {
            var request = new RestRequest();
            request.Method = Method.POST;
            request.Resource = Config.VehicleRecognitionUploadUrl ?? "";

            request.AddHeader("content-type", "image/jpeg");
            request.AddHeader("Authorization", "Bearer " + bearerToken);

            request.AddParameter("image/jpeg", imageBytes, ParameterType.RequestBody);
            var response = Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                IncrementFailedAPICalls();

                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, $"Bad response from Vehicle Recognition API, StatusCode: {response.StatusCode}, Content: {response.Content}");
                return string.Empty;
            }
            return response.Content;
        }

        /// <summary>
        /// Asks for the results of one image, passing its ID as the id query parameter; a null
        /// fetch URL becomes an empty resource.
        /// </summary>
        private VehicleRecognitionResult GetVehicleRecognitionResult(string imageId, string bearerToken)
        {
            var request = new RestRequest();
            request.Method = Method.GET;
            request.Resource = Config.VehicleRecognitionResultFetchUrl ?? "";

            request.AddHeader("Authorization", "Bearer " + bearerToken);
            request.AddQueryParameter("id", imageId);

            var response = Execute(request);
            string content = response.Content;

            // Checked before the status code, so a reply with an empty body returns an empty
            // result without adding to the failure count.
            if (response.Content == string.Empty)
            {
                return new VehicleRecognitionResult();
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IncrementFailedAPICalls();

                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, $"Bad response from Vehicle Recognition API, StatusCode: {response.StatusCode}, Content: {response.Content}");
                return new VehicleRecognitionResult();
            }

            // The body is a JSON list with kebab-case names; the entry with the highest Confidence
            // is kept, and an empty list yields a new empty result.
            var vehicleRecognitionResult = content.FromJson<List<VehicleRecognitionResult>>(JSONNamingConvention.KebabCase).OrderByDescending(r => r.Confidence).FirstOrDefault();
            if (vehicleRecognitionResult == null)
                return new VehicleRecognitionResult();

            return vehicleRecognitionResult;
        }

        /// <summary>
        /// Loads the full detection frame for the entry and re-encodes it as JPEG in memory,
        /// matching the image/jpeg content type used for the upload. Returns null when the database
        /// has no image, which the upload worker records as a missing image.
        /// </summary>
        public byte[] GetLPREntryImage(Int32 lprEntryId)
        {
            // Get full frame image
            Image image = DataServer.Database.GetImage(lprEntryId, DetectionDatabase.DetectionFrameEnum.DetectionFrame);

            if (image == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, $"No image found on the Server for LPREntry: LPREntryID = {lprEntryId}");
                return null;
            }

            byte[] imageData;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Jpeg);
                imageData = ms.ToArray();
            }
            return imageData;
        }

        /// <summary>
        /// Every 15 seconds, a new thread checks and refills LPREntryQueue. The field is
        /// overwritten on each call; the pause path stops the old timer before the resume path
        /// starts a new one.
        /// </summary>
        public void StartLPREntryQueueCheck()
        {
            queueCheckTimer = new System.Timers.Timer(QUEUE_CHECK_INTERVAL_MS);
            queueCheckTimer.AutoReset = true;
            queueCheckTimer.Elapsed += (sender, e) =>
            {
                RefreshLPREntryQueue();
            };
            queueCheckTimer.Start();
        }

        /// <summary>
        /// Does nothing when no timer exists, and clears the field so a later start creates a fresh
        /// one.
        /// </summary>
        public void StopLPREntryQueueCheck()
        {
            queueCheckTimer?.Stop();
            queueCheckTimer?.Dispose();
            queueCheckTimer = default;
        }

        /// <summary>
        /// Sets the run flag before the timer fires, then starts the upload worker once after 15
        /// seconds; AutoReset false keeps it to a single thread.
        /// </summary>
        public void StartLPRImageUpload()
        {
            ImageUploadThreadShouldRun = true;
            imageUploadTimer = new System.Timers.Timer(IMAGE_UPLOAD_DELAY_MS);
            imageUploadTimer.AutoReset = false;
            imageUploadTimer.Elapsed += (sender, e) =>
            {
                UploadLPRImagesForRecognition();
            };
            imageUploadTimer.Start();
        }

        /// <summary>
        /// Disposing the timer prevents a start that has not yet fired; clearing the flag ends a
        /// running worker after its current drain.
        /// </summary>
        public void StopLPRImageUpload()
        {
            imageUploadTimer?.Dispose();
            imageUploadTimer = default;
            ImageUploadThreadShouldRun = false;
        }

        /// <summary>
        /// Same one-shot pattern as the upload worker, used for the result fetcher.
        /// </summary>
        public void StartImageResultFetch()
        {
            ImageResultGetThreadShouldRun = true;
            imageResultFetchTimer = new System.Timers.Timer(IMAGE_RESULT_FETCH_DELAY_MS);
            imageResultFetchTimer.AutoReset = false;
            imageResultFetchTimer.Elapsed += (sender, e) =>
            {
                GetVehicleRecognitionResults();
            };
            imageResultFetchTimer.Start();
        }

        public void StopImageResultFetch()
        {
            imageResultFetchTimer?.Dispose();
            imageResultFetchTimer = default;
            ImageResultGetThreadShouldRun = false;
        }

        /// <summary>
        /// Renews the token every four minutes, on a fresh thread each time.
        /// </summary>
        public void StartBearerTokenFetch()
        {
            bearerTokenFetchTimer = new System.Timers.Timer(BEARER_TOKEN_FETCH_DELAY_MS);
            bearerTokenFetchTimer.AutoReset = true;
            bearerTokenFetchTimer.Elapsed += (sender, e) =>
            {
                UpdateBearerToken();
            };
            bearerTokenFetchTimer.Start();
        }

        public void StopBearerTokenFetch()
        {
            bearerTokenFetchTimer?.Stop();
            bearerTokenFetchTimer?.Dispose();
            bearerTokenFetchTimer = default;
        }

        /// <summary>
        /// Once a minute, sends parked images back for another fetch.
        /// </summary>
        public void StartImageReprocessing()
        {
            imageReprocessTimer = new System.Timers.Timer(IMAGE_REPROCESS_INTERVAL_MS);
            imageReprocessTimer.AutoReset = true;
            imageReprocessTimer.Elapsed += (sender, e) =>
            {
                ReprocessLPRImages();
            };
            imageReprocessTimer.Start();
        }

        public void StopImageReprocessing()
        {
            imageReprocessTimer?.Stop();
            imageReprocessTimer?.Dispose();
            imageReprocessTimer = default;
        }

        /// <summary>
        /// Same one-shot pattern, used for the database worker.
        /// </summary>
        public void StartMetaDataDBSave()
        {
            VehicleMetadataDBInsertShouldRun = true;
            metaDataSaveToDBTimer = new System.Timers.Timer(META_DATA_DB_SAVE_DELAY_MS);
            metaDataSaveToDBTimer.AutoReset = false;
            metaDataSaveToDBTimer.Elapsed += (sender, e) =>
            {
                VehicleMetaDataDBInsert();
            };
            metaDataSaveToDBTimer.Start();
        }

        public void StopMetaDataDBSave()
        {
            metaDataSaveToDBTimer?.Dispose();
            metaDataSaveToDBTimer = default;
            VehicleMetadataDBInsertShouldRun = false;
        }

        /// <summary>
        /// One-shot 30-minute timer that resumes database polling through
        /// RestartRefreshQueueThread.
        /// </summary>
        public void StartLPRQueueRefresh()
        {
            lprQueueRefreshTimer = new System.Timers.Timer(QUEUE_CHECK_SHUTDOWN_TIME_MS);
            lprQueueRefreshTimer.AutoReset = false;
            lprQueueRefreshTimer.Elapsed += (sender, e) =>
            {
                RestartRefreshQueueThread();
            };
            lprQueueRefreshTimer.Start();
        }
    }
}
