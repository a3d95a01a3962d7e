// Stand-in for the VALMENO video-capture SDK's capture objects: the licensed SDK is not in the
// repo. There is no camera behind it: StartCapture never connects, it reports an error through
// Error (code ConnectionFailed) and no frame ever arrives; the licence key setter does nothing.
using System;

namespace VALMENOVideoCapLib
{
    public delegate void VideoCaptureStateChangedHandler(VideoCapture vidCap, VideoCaptureStateEnum State);
    public delegate void VideoCaptureErrorHandler(VideoCapture vidCap, int errorCode);
    public delegate void VideoCaptureFrameReceivedHandler(VideoCapture vidCap, FrameImage frame);

    /// <summary>Address and credentials of a network camera.</summary>
    public class IPCameraClass
    {
        public string URL { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class VideoCapture
    {
        /// <summary>Error code reported when the camera cannot be reached.</summary>
        public const int ConnectionFailed = -1;

        public event VideoCaptureStateChangedHandler StateChanged;
        public event VideoCaptureErrorHandler Error;
        public event VideoCaptureFrameReceivedHandler FrameReceived;

        public VideoCaptureStateEnum State
        {
            get { return VideoCaptureStateEnum.vcsNoCapture; }
        }

        /// <summary>The stand-in cannot connect: it raises Error and stays without capture.</summary>
        public void StartCapture(IPCameraClass camera)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
            if (Error != null)
                Error(this, ConnectionFailed);
        }

        public void StopCapture()
        {
        }
    }

    public interface VideoCaptureUtils
    {
        void SetDeveloperLicenseKey(string key);
    }

    public class VideoCaptureUtilsClass : VideoCaptureUtils
    {
        /// <summary>The stand-in has no licensing, so the key is ignored.</summary>
        public void SetDeveloperLicenseKey(string key)
        {
        }
    }
}
