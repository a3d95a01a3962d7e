// Stand-in for the native result receiver (VRCReceiver) of Tattile's ntcpsdk.NET SDK (vendor assembly,
// not available here). It keeps only the members VRCLibraryNET calls. The vendor's framing of camera
// results is not known, so this receiver opens no socket and yields no results: Start succeeds and
// Stop reports the stop through the stopped handler.
using System;

namespace ntcpsdk.NET
{
    public class VRCReceiver
    {
        public delegate void ReceivedEventHandler(object sender, ReceivedEventArgs e);
        public delegate void ServerStoppedEventHandler(object sender, EventArgs e);

        /// <summary>One received result; ReceivedRuffer holds exactly the bytes received.</summary>
        public class ReceivedEventArgs : EventArgs
        {
            private readonly byte[] _receivedRuffer;
            public byte[] ReceivedRuffer { get { return _receivedRuffer; } }

            public ReceivedEventArgs(byte[] buffer, int length)
            {
                _receivedRuffer = new byte[Math.Max(0, Math.Min(length, buffer == null ? 0 : buffer.Length))];
                if (_receivedRuffer.Length > 0) Buffer.BlockCopy(buffer, 0, _receivedRuffer, 0, _receivedRuffer.Length);
            }
        }

        private readonly ServerStoppedEventHandler _stopped;
        private bool _running;

        public VRCReceiver(string localIP, ushort localPort, int timeoutMs, ReceivedEventHandler received, ServerStoppedEventHandler stopped)
        {
            _stopped = stopped;
        }

        /// <summary>Returns 0; no result ever arrives.</summary>
        public int Start()
        {
            _running = true;
            return 0;
        }

        /// <summary>Returns 0; raises the stopped handler when it was running.</summary>
        public int Stop()
        {
            if (_running)
            {
                _running = false;
                if (_stopped != null) _stopped(this, EventArgs.Empty);
            }
            return 0;
        }
    }
}
