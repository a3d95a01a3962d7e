/*
 * Runs plate recognition on uploaded still images one at a time on a dedicated worker thread.
 * Callers enqueue a StaticImageFrame through ProcessImage, and the loop launched by Start dequeues
 * it under the same lock. The loop hands a GDI bitmap of the image to the engine and waits for
 * plates. It turns each plate, or a single unknown-plate placeholder when none appears, into a
 * DetectionResult. Each result goes first to the processor's NewDetectionResult subscribers and
 * then to the frame's own callback. The engine is created and tuned in the constructor, and
 * RequestStop stops the worker before it releases the engine, and empties the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Threading;
using System.Runtime.InteropServices;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR.VALMENOEngine
{
    public class DataServerImageProcessor
    {
        /// <summary>
        /// Holds one uploaded image together with the location, camera, server and credential
        /// values that are copied onto every result it produces, plus a per-frame callback so the
        /// uploader hears only about its own image.
        /// </summary>
        public class StaticImageFrame
        {
            public Image<Bgr, byte> Image;

            public delegate void ImageFrameNewDetectionResultHandler(DetectionResult dr);

            public event ImageFrameNewDetectionResultHandler NewDetectionResultCallback;

            public double Latitude;
            public double Longitude;

            public string Username;
            public string Password;

            public string CameraName;
            public string LPRServerName;

            /// <summary>
            /// Runs on the worker thread; the null check lets a frame with no subscriber be
            /// processed without error.
            /// </summary>
            public void NewResult(DetectionResult dr)
            {
                if (NewDetectionResultCallback != null)
                {
                    NewDetectionResultCallback(dr);
                }
            }
        }

        /// <summary>
        /// Shared between callers of ProcessImage and the worker thread; both paths lock on the
        /// queue object itself before touching it.
        /// </summary>
        protected Queue<StaticImageFrame> UploadedPendingFrames;

        /// <summary>
        /// Created in the constructor and set to null either when licensing fails or after
        /// RequestStop releases it.
        /// </summary>
        private DTKANPRLib.ANPREngine StaticLPREngine;

        private Thread InternalThread;
        /// <summary>
        /// Read at the top of every loop pass; Start sets it false and RequestStop sets it true.
        /// </summary>
        private bool Quit;

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public delegate void NewDetectionResultHandler(DetectionResult dr);

        public event NewDetectionResultHandler NewDetectionResult;

        public DataServerImageProcessor()
        {
            try
            {
                // A nonzero return means creation failed, and the constructor then returns before
                // the queue is created.
                if (VALMENOEngineClass.CreateEngine(ref StaticLPREngine) != 0)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to create ANPR Engine.");
                    return;
                }

                #region LPR Engine Intialisation
                StaticLPREngine.Init(false);

                StaticLPREngine.LicenseManager.AddLicenseKey("YOUR-VALMENO-LICENSE-KEY");

                DateTime LicenceExpDate = StaticLPREngine.LicenseManager.GetRuntimeLicenseExpDate();
                // When unlicensed, the engine is destroyed only if the runtime expiry date and the
                // date from VALMENOEngineClass.GetLicenceExpiryDate are both already past; otherwise
                // it is kept, but without the tuning in the else branch.
                if (!StaticLPREngine.LicenseManager.IsLicensed)
                {
                    if (LicenceExpDate < DateTime.Now)
                    {
                        LicenceExpDate = VALMENOEngineClass.GetLicenceExpiryDate(StaticLPREngine.LicenseManager);
                        if (LicenceExpDate < DateTime.Now)
                        {
                            VALMENOEngineClass.DestroyEngine(StaticLPREngine);
                            StaticLPREngine = null;

                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPRWorkerThread: LPR Engine is not licenced, no LPR will be available.");
                        }
                    }
                }
                else
                {
                    // Precision mode, the 15 to 250 character-height limits and the country code
                    // are applied only on the licensed path, before any image is read.
                    StaticLPREngine.PreciseMode = DTKANPRLib.PreciseModeEnum.PM_Mode3;
                    StaticLPREngine.MinCharHeight = 15;
                    StaticLPREngine.MaxCharHeight = 250;

                    StaticLPREngine.SetCountryCode("ZA");
                }
                #endregion
                #region Video source setup

                UploadedPendingFrames = new Queue<StaticImageFrame>();

                #endregion // Video source setup
            }
            catch (System.Runtime.InteropServices.COMException cex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, cex.Message, cex);
            }
        }

        /// <summary>
        /// Clearing Quit first lets a processor that was stopped run again; every call creates a
        /// new thread.
        /// </summary>
        public void Start()
        {
            Quit = false;
            InternalThread = new Thread(MainProcessingFunction);
            InternalThread.Name = "LPRImageProcessorThread";
            InternalThread.Start();
        }

        /// <summary>
        /// Signals the loop to end and then releases the engine. With a positive WaitForMS it joins
        /// for up to that many milliseconds, aborts the thread if it is still alive and then pauses
        /// two seconds, before the release. With zero or less it does not wait. Frames still
        /// queued are discarded either way.
        /// </summary>
        public void RequestStop(int WaitForMS = 1000)
        {
            Quit = true;
            if (WaitForMS > 0)
            {
                InternalThread.Join(WaitForMS);
                if (InternalThread.IsAlive == true)
                {
                    InternalThread.Abort();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPR Worker Thread aborted.");
                    Thread.Sleep(2000);
                }
            }
            if (StaticLPREngine != null)
            {
                VALMENOEngineClass.DestroyEngine(StaticLPREngine);
                StaticLPREngine = null;
            }
            UploadedPendingFrames.Clear();
        }

        /// <summary>
        /// Frames without an image are logged and dropped, so the worker can rely on Image being
        /// set. Enqueuing returns at once, and results arrive later through the events.
        /// </summary>
        public void ProcessImage(StaticImageFrame frame)
        {
            if (frame.Image == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "LPR Static image connection with no image uploaded.");
                return;
            }

            lock (UploadedPendingFrames)
            {
                UploadedPendingFrames.Enqueue(frame);
            }
        }

        protected void MainProcessingFunction()
        {
            while (Quit == false)
            {
                StaticImageFrame InputFrame = null;
                // The lock covers only the dequeue, so recognition runs unlocked and uploads are
                // not held up by a slow read.
                lock (UploadedPendingFrames)
                {
                    if (UploadedPendingFrames.Count > 0)
                    {
                        InputFrame = UploadedPendingFrames.Dequeue();
                    }
                }
                if (InputFrame != null)
                {
                    // An engine left out for want of a licence reads nothing, so the frame gets the
                    // unknown-plate result below.
                    if (StaticLPREngine != null)
                    {
                        // GetHbitmap creates a new GDI object owned by the caller, so it is deleted
                        // right after the engine has been given it.
                        IntPtr hBitmap = InputFrame.Image.Bitmap.GetHbitmap();
                        StaticLPREngine.ReadFromBitmap(hBitmap.ToInt32(), 0);
                        DeleteObject(hBitmap);

                        int TimeOut = 0;
                        // Polls for plates every 10 ms, giving up after 300 polls, about three
                        // seconds. An image with no plate therefore always waits the full time before
                        // its unknown result is raised.
                        while (StaticLPREngine.Plates.Count == 0 && TimeOut < 300)
                        {
                            TimeOut++;
                            Thread.Sleep(10);
                        }
                    }

                    if (StaticLPREngine != null && StaticLPREngine.Plates.Count > 0)
                    {
                        #region Process LPR result
                        // Each plate found yields its own result, so one image can raise several
                        // events in a row.
                        for (int i = 0; i < StaticLPREngine.Plates.Count; i++)
                        {
                            DTKANPRLib.IPlate LPRResult = StaticLPREngine.Plates[i];

                            DetectionResult NewDetectionResult = new DetectionResult();

                            // Assigns the frame's image reference, so every result from this frame
                            // shares the same image object.
                            NewDetectionResult.DetectionFrame = InputFrame.Image;
                            NewDetectionResult.Latitude = (float)InputFrame.Latitude;
                            NewDetectionResult.Longitude = (float)InputFrame.Longitude;
                            NewDetectionResult.NumberPlate = LPRResult.Text;
                            NewDetectionResult.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;

                            NewDetectionResult.Username = InputFrame.Username;
                            NewDetectionResult.Password = InputFrame.Password;
                            NewDetectionResult.LPRServerName = InputFrame.LPRServerName;
                            NewDetectionResult.CameraName = InputFrame.CameraName;

                            NewDetectionResult.FrameWidth = NewDetectionResult.DetectionFrame.Width;
                            NewDetectionResult.FrameHeight = NewDetectionResult.DetectionFrame.Height;

                            // Coordinates are scaled to fractions of the frame size, and the zero
                            // check prevents division by zero; when it fails, the box and polygon
                            // are not assigned. Example: in a 1000×500 frame, left 200, top 100,
                            // right 400, bottom 150 gives a box of (0.2, 0.2, 0.2, 0.1).
                            if (NewDetectionResult.FrameWidth != 0 && NewDetectionResult.FrameHeight != 0)
                            {
                                NewDetectionResult.NumberPlateBoundingBox = new RectangleF((float)LPRResult.left / (float)NewDetectionResult.FrameWidth,
                                    (float)LPRResult.top / (float)NewDetectionResult.FrameHeight,
                                    ((float)LPRResult.right - (float)LPRResult.left) / (float)NewDetectionResult.FrameWidth,
                                    ((float)LPRResult.bottom - (float)LPRResult.top) / (float)NewDetectionResult.FrameHeight);

                                // The four corners are scaled the same way and added in engine
                                // order, Corner1 to Corner4.
                                NewDetectionResult.NumberPlatePolygon = new List<PointF>();
                                NewDetectionResult.NumberPlatePolygon.Add(new PointF((float)LPRResult.Corner1X / (float)NewDetectionResult.FrameWidth, (float)LPRResult.Corner1Y / (float)NewDetectionResult.FrameHeight));
                                NewDetectionResult.NumberPlatePolygon.Add(new PointF((float)LPRResult.Corner2X / (float)NewDetectionResult.FrameWidth, (float)LPRResult.Corner2Y / (float)NewDetectionResult.FrameHeight));
                                NewDetectionResult.NumberPlatePolygon.Add(new PointF((float)LPRResult.Corner3X / (float)NewDetectionResult.FrameWidth, (float)LPRResult.Corner3Y / (float)NewDetectionResult.FrameHeight));
                                NewDetectionResult.NumberPlatePolygon.Add(new PointF((float)LPRResult.Corner4X / (float)NewDetectionResult.FrameWidth, (float)LPRResult.Corner4Y / (float)NewDetectionResult.FrameHeight));
                            }

                            NewDetectionResult.CountryCode = LPRResult.countryCode;

                            // An engine value not listed here leaves ConfidenceLevel unassigned.
                            switch (LPRResult.ConfidenceLevel)
                            {
                                case DTKANPRLib.ConfidenceLevelEnum.CL_Unknown:
                                    NewDetectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Unknown;
                                    break;
                                case DTKANPRLib.ConfidenceLevelEnum.CL_Poor:
                                    NewDetectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Poor;
                                    break;
                                case DTKANPRLib.ConfidenceLevelEnum.CL_Fair:
                                    NewDetectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Fair;
                                    break;
                                case DTKANPRLib.ConfidenceLevelEnum.CL_Moderate:
                                    NewDetectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Moderate;
                                    break;
                                case DTKANPRLib.ConfidenceLevelEnum.CL_Good:
                                    NewDetectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Good;
                                    break;
                                case DTKANPRLib.ConfidenceLevelEnum.CL_Excellent:
                                    NewDetectionResult.ConfidenceLevel = DetectionResult.ConfidenceLevelEnum.Excellent;
                                    break;
                            }
                            NewDetectionResult.DetectionTime = DateTime.Now;

                            // Every value needed from the plate has been read by this point, and
                            // the COM object is released before events are raised, so handlers
                            // never reach it.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(LPRResult);
                            LPRResult = null;

                            // Processor-wide subscribers are notified before the frame's own
                            // callback.
                            if (this.NewDetectionResult != null)
                            {
                                this.NewDetectionResult(NewDetectionResult);
                            }

                            InputFrame.NewResult(NewDetectionResult);
                        }
                        #endregion // Process LPR result
                    }
                    else
                    {
                        #region Process No LPR result

                        // The placeholder carries location, camera, server and credentials only.
                        // Frame size, box, polygon, confidence, country code and detection time
                        // are not set.
                        DetectionResult NewDetectionResult = new DetectionResult();
                        NewDetectionResult.DetectionFrame = InputFrame.Image;
                        NewDetectionResult.Latitude = (float)InputFrame.Latitude;
                        NewDetectionResult.Longitude = (float)InputFrame.Longitude;
                        NewDetectionResult.NumberPlate = "<UNKNOWN>";
                        NewDetectionResult.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRUnknownPlate;

                        NewDetectionResult.Username = InputFrame.Username;
                        NewDetectionResult.Password = InputFrame.Password;
                        NewDetectionResult.LPRServerName = InputFrame.LPRServerName;
                        NewDetectionResult.CameraName = InputFrame.CameraName;

                        if (this.NewDetectionResult != null)
                        {
                            this.NewDetectionResult(NewDetectionResult);
                        }

                        InputFrame.NewResult(NewDetectionResult);

                        #endregion // Process No LPR result
                    }

                }
                else
                {
                    // The short sleep keeps an empty queue from spinning the thread at full speed.
                    Thread.Sleep(10);
                }
            }
        }
    }
}
