// Stand-in for the MIP SDK's live bitmap source (VideoOS.Platform.Live): the vendor SDK is not in the repo.
// A source can be set up and closed, but no camera stream exists, so LiveContentEvent never fires.
using System;

namespace VideoOS.Platform.Live
{
    public enum BitmapFormat { RGB }

    public class LiveContentEventArgs : EventArgs
    {
        public object LiveContent { get; private set; }
    }

    public class MediaLiveSourceBitmapContent : IDisposable
    {
        public void Dispose() { }
    }

    public class BitmapLiveSource
    {
        public BitmapLiveSource(Item item, BitmapFormat format) { }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool LiveModeStart { get; set; }
        public bool KeyFramesOnly { get; set; }
        public event EventHandler LiveContentEvent;
        public event EventHandler LiveStatusEvent;
        public void SetWidthHeight() { }
        public void SetKeepAspectRatio(bool keepAspectRatio, bool fillArea) { }
        public void Init() { }
        public void ReleaseObject(object content) { }
        public void Close() { }
    }
}
