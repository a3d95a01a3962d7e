/*
 * The "ipcamera" source of ImageAquisitionAndProcessorClass: a VALMENO VideoCapture session on the
 * camera's URL and credentials. Raw frames arrive in videocapture_FrameReceived (throttled and
 * queued for ProcessImageFrame), state changes in VALMENOVideoCapture_StateChanged and errors in
 * VALMENOVideoCapture_Error, which schedules a reconnect. StopVideoCapture ends the session.
 */
using System;
using System.Threading;
using VALMENOVideoCapLib;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR
{
    public partial class ImageAquisitionAndProcessorClass
    {
        /// <summary>
        /// Replaces any running session, under the same 500 ms lock as StopVideoCapture. A failed
        /// start is logged and schedules a reconnect.
        /// </summary>
        protected void ConnectToIPCamera()
        {
            if (Monitor.TryEnter(VALMENOVideoCaptureLock, 500))
            {
                try
                {
                    if (VALMENOVideoCapture != null)
                    {
                        VALMENOVideoCapture.StopCapture();
                        VALMENOVideoCapture = null;
                        lock (ImageQueue) ImageQueue.Clear();
                    }

                    VALMENOVideoCaptureCamera = new IPCameraClass();
                    VALMENOVideoCaptureCamera.URL = LPRProcessor.Config.IPCameraURL;
                    VALMENOVideoCaptureCamera.UserName = LPRProcessor.Config.IPCameraUsername;
                    VALMENOVideoCaptureCamera.Password = LPRProcessor.Config.IPCameraPassword;

                    VALMENOVideoCapture = new VideoCapture();
                    VALMENOVideoCapture.StateChanged += VALMENOVideoCapture_StateChanged;
                    VALMENOVideoCapture.Error += VALMENOVideoCapture_Error;
                    VALMENOVideoCapture.FrameReceived += videocapture_FrameReceived;
                    VALMENOVideoCapture.StartCapture(VALMENOVideoCaptureCamera);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + ex.Message, ex);
                    VALMENOVideoCapture = null;
                    ReconnectCamera();
                }
                finally
                {
                    Monitor.Exit(VALMENOVideoCaptureLock);
                }
            }
        }
    }
}
