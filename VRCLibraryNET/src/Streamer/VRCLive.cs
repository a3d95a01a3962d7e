/*
 * Runs a live image stream for a connected VRCLibraryNET client. Start packs an optional JPEG
 * quality and rescale size into an argument buffer and asks the VRCClientStreamer to begin. On
 * success it starts a thread that polls GetStream every 50 ms and raises LiveEvent with each
 * frame. When polling returns anything but NoError or TimeOut, the thread ends and raises
 * LiveStopped.
 */
using System;
using System.Linq;
using System.Threading;
using ntcpsdk.NET;
using System.Drawing;
using VRCLibrary.NET.Internal;

namespace VRCLibrary.NET.Streamer
{
    public class VRCLive
    {
        private VRCLibraryNET _vrc_client;

        private VRCClientStreamer _vrc_streamer;
        #region EVENTS
        public class LiveEventArgs : EventArgs
        {
            private DateTime _timestamp;
            public DateTime Timestamp
            {
                get { return _timestamp; }
            }
            private Bitmap _image;
            public Bitmap Image
            {
                get { return _image; }
            }

            /// <summary>
            /// Timestamp falls back to the local time of parsing when the buffer has no date-time
            /// field; Image stays null when no image field is found.
            /// </summary>
            public LiveEventArgs(byte[] streamBuffer)
            {
                _timestamp = DateTime.Now;
                DateTime tmpdate = DateTime.Now;
                Bitmap bitmap = null;

                if (BufferInterface.Interpreter_GetDateTime(ref tmpdate, 2001, streamBuffer) == 0)
                {
                    _timestamp = tmpdate;
                }

                if (BufferInterface.Interpreter_GetImage(ref bitmap, 2000, streamBuffer) == 0)
                {
                    _image = bitmap;
                }


            }
        }
        public delegate void LiveEventHandler(object sender, LiveEventArgs e);
        private event LiveEventHandler LiveEvent;
        protected virtual void OnLiveEvent(LiveEventArgs e)
        {
            if (LiveEvent != null) LiveEvent(this, e);
        }

        public delegate void LiveStoppedEventHandler(object sender, EventArgs e);
        private event LiveStoppedEventHandler LiveStopped;
        protected virtual void OnLiveStopped(EventArgs e)
        {
            if (LiveStopped != null) LiveStopped(this, e);
        }
        #endregion

        /// <summary>
        /// Only builds the streamer from the client's connection handle and channel; nothing is
        /// sent until Start.
        /// </summary>
        public VRCLive(VRCLibraryNET vrc_client, int channel, VRCLive.LiveEventHandler LiveEvent, VRCLive.LiveStoppedEventHandler LiveStopped)
        {
            _vrc_client = vrc_client;
            this.LiveEvent += LiveEvent;
            this.LiveStopped += LiveStopped;
            this._vrc_streamer = new VRCClientStreamer(_vrc_client.ConnectionHandle, 25120, 25131, 25145, channel);
        }

        /// <summary>
        /// Start stream
        /// </summary>
        public int Start()
        {
            // 0 lies outside [5, 100], so no quality argument is sent.
            return Start(0);
        }
        /// <summary>
        /// Start stream
        /// </summary>
        public int Start(int JpegQuality)
        {
            // A width and height of 0 mean no rescale argument is sent.
            return Start(JpegQuality, 0, 0);
        }
        /// <summary>
        /// Start stream
        /// </summary>
        /// <param name="JpegQuality">  in [5, 100]</param>
        /// <param name="LiveWidth">    from 0 to image width, multiple of 4</param>
        /// <param name="LiveHeight">   from 0 to image height, multiple of 4</param>
        public int Start(int JpegQuality, int LiveWidth, int LiveHeight)
        {
            // A quality outside [5, 100] or a non-positive size is left out of the arguments, not
            // rejected. Example: Start(80, 640, 480) sends both, while Start(80, 642, 480) returns
            // StreamerInvalidLiveRescaledSize because 642 % 4 = 2.
            int ret = (int)errorCode.NoError;
            int tmplengh = 0;
            int argslengh = 0;
            byte[] argsbuffer = null;
            //Format ARGS Buffer

            if (JpegQuality >= 5 && JpegQuality <= 100)
            {
                ret = BufferInterface.Interpreter_SetInt32(ref argsbuffer, ref argslengh, JpegQuality, 10015);
                if (ret != (int)errorCode.NoError)
                    return ret;
            }

            if (LiveWidth > 0 && LiveHeight > 0)
            {
                byte[] tmpimgsize = null;
                if (LiveWidth % 4 != 0 || LiveHeight % 4 != 0)
                {
                    return (int)errorCode.StreamerInvalidLiveRescaledSize;
                }
                if (!Utils.StructParser.GetBytesFromStruct<Type_Image_Size>(ref tmpimgsize, new Type_Image_Size() { width = LiveWidth, height = LiveHeight }))
                    return (int)errorCode.InternalError;
                ret = BufferInterface.Interpreter_SetBuffer(ref argsbuffer, ref argslengh, tmpimgsize, 10069);
                if (ret != (int)errorCode.NoError)
                    return ret;
            }

            //Initiate Sractor
            ret = _vrc_streamer.Start(argsbuffer, argslengh, 0, ref tmplengh);
            // On a server-side error, the value delivered through tmplengh is returned in place of
            // the error code.
            if ((errorCode)ret == errorCode.ServerResponseWithError)
            {
                return tmplengh;
            }
            else if ((errorCode)ret == errorCode.NoError)
            {
                //Start thread
                this._receiver_thread = new Thread(this.StreamerThread);
                // Started only on NoError and not a background thread, so it keeps the process
                // alive until polling ends. Each successful Start creates a new thread.
                this._receiver_thread.Start(this._vrc_streamer);
            }

            return ret;
        }

        /// <summary>
        /// Returns the streamer's stop code; the polling thread ends only once GetStream returns
        /// something other than NoError or TimeOut.
        /// </summary>
        public int Stop()
        {
            return this._vrc_streamer.Stop();
        }

        private Thread _receiver_thread;
        private void StreamerThread(Object state)
        {
            VRCClientStreamer _vrc_streamer = (VRCClientStreamer)state;
            int ret = 0;
            byte[] StreamBuffer = null;
            Console.WriteLine("StreamerThread Live STARTED");
            // TimeOut keeps the loop alive, so a quiet stream does not stop it; any other code
            // ends it.
            while (ret == (int)errorCode.TimeOut || ret == (int)errorCode.NoError)
            {
                Thread.Sleep(50);
                ret = _vrc_streamer.GetStream(ref StreamBuffer, true);
                if (ret == (int)errorCode.NoError)
                    OnLiveEvent(new LiveEventArgs(StreamBuffer));
            }
            OnLiveStopped(new EventArgs());
        }

    }
}
