// Stand-in for the VALMENO video-capture SDK's frame and format types: the licensed SDK is not in
// the repo. Members are those ImageAquisitionAndProcessorClass (011) reads.
using System;

namespace VALMENOVideoCapLib
{
    public enum PixelFormatEnum
    {
        vcpfUnknown,
        vcpfGrayScale,
        vcpfRGB24bit,
        vcpfRGB32bit,
        vcpfYUV
    }

    public enum VideoCaptureStateEnum
    {
        vcsNoCapture,
        vcsCapturing
    }

    /// <summary>One captured frame: Height * Stride bytes at DataPtr, laid out as PixelFormat says.</summary>
    public class FrameImage
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Stride { get; set; }
        public IntPtr DataPtr { get; set; }
        public PixelFormatEnum PixelFormat { get; set; }
    }
}
