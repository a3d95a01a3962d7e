/*
 * Fetches recorded H.264 video for a time range from the device. Start encodes the request type
 * and the from and to times into one request buffer, then starts a VRCClientStreamer bound to the
 * client's connection handle and the recording command codes. On success it launches a receiver
 * thread, which polls the streamer every 10 ms, decodes each buffer into
 * VideoArchiveFrameEventArgs and raises ArchiveEvent, then raises ArchiveStopped when polling
 * ends. Both events are private, so handlers come only through the constructor, and Stop only
 * forwards to the streamer.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using ntcpsdk.NET;

namespace VRCLibrary.NET.Streamer
{
    public class VRCVideoArchive
    {
        //PUBLIC EVENTS

        //Declares the event arguments.
        public class VideoArchiveFrameEventArgs : EventArgs
        {
            /// <summary>
            /// Values read from the buffer are cast without checking, so FrameType may hold a
            /// number that matches neither member.
            /// </summary>
            public enum VideoFrameType
            {
                SC_REC_CODE_VIDEO_H264_I = 0xA,
                SC_REC_CODE_VIDEO_H264_P = 0xB,
            }

            /// <summary>
            /// Holds the local time of decoding unless the buffer carries its own timestamp.
            /// </summary>
            private DateTime _timestamp;
            private Byte[] _frame;
            private VideoFrameType _frametype;
            private Int32 _width;
            private Int32 _height;


            public DateTime Timestamp
            {
                get { return _timestamp; }
            }

            public Byte[] FrameStream
            {
                get { return _frame; }
            }

            public VideoFrameType FrameType
            {
                get { return _frametype; }
            }

            public Int32 Width
            {
                get { return _width; }
            }

            public Int32 Height
            {
                get { return _height; }
            }

            /// <summary>
            /// Each field is read on its own, and a failed read is skipped rather than fatal: the
            /// frame stays null, the frame type stays 0 (not a named member) and the timestamp
            /// keeps the local time. Unlike the diagnostic decoder, a missing image does not stop
            /// the time or the type from being read.
            /// </summary>
            public VideoArchiveFrameEventArgs(byte[] streamBuffer)
            {
                _timestamp = DateTime.Now;

                DateTime data_time = DateTime.Now;
                Byte[] data_buffer = null;

                Int32 intFrameType = 0;

                // Code 2000 carries the image together with its width and height, which are
                // written straight into the fields.
                if (BufferInterface.Interpreter_GetImageBuffer(ref data_buffer, ref _width, ref _height, 2000, streamBuffer) == (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK)
                {
                    _frame = data_buffer;
                }

                // Code 2001 carries the frame time; code 2002 is not read.
                if (BufferInterface.Interpreter_GetDateTime(ref data_time, 2001, streamBuffer) == (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK)
                {
                    _timestamp = data_time;
                }

                if (BufferInterface.Interpreter_GetInt32(ref intFrameType, 2003, streamBuffer) == (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK)
                {
                    _frametype = (VideoFrameType)intFrameType;
                }

            }
        }

        //Declares the delegate (if using non-generic pattern).
        public delegate void VideoArchiveEventHandler(object sender, VideoArchiveFrameEventArgs e);
        private event VideoArchiveEventHandler ArchiveEvent;


        public delegate void VideoArchiveStoppedEventHandler(object sender, EventArgs e);
        private event VideoArchiveStoppedEventHandler ArchiveStopped;

        //Wrap event invocations inside a protected virtual method
        // to allow derived classes to override the event invocation behavior
        protected virtual void OnArchiveEvent(VideoArchiveFrameEventArgs e)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            VideoArchiveEventHandler handler = ArchiveEvent;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }

        protected virtual void OnArchiveStopped(EventArgs e)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            VideoArchiveStoppedEventHandler handler = ArchiveStopped;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }

        private enum ArchiveCommand
        {
            SC_CMD_RECORDING_REQUEST = 25135,
            SC_CMD_RECORDING_STOP = 25136,
            SC_CMD_RECORDING_DATA = 25137,
        };

        /// <summary>
        /// Keys under which Start encodes the request fields.
        /// </summary>
        private enum ArchiveDataCode
        {
            SC_DATA_CODE_TIME_FROM = 10023,
            SC_DATA_CODE_TIME_TO = 10024,
            SC_DATA_CODE_REQUEST_TYPE = 10025,
        }

        //VRCVideoArchive fields
        VRCLibraryNET _vrc_client = null;
        VRCClientStreamer _vrc_streamer = null;
        Thread _receiver_thread = null;


        public VRCVideoArchive(VRCLibraryNET vrc_client, VideoArchiveEventHandler ArchiveEvent, VideoArchiveStoppedEventHandler ArchiveStopped)
        {
            _vrc_client = vrc_client;
            this.ArchiveEvent += ArchiveEvent;
            this.ArchiveStopped += ArchiveStopped;
            // Command codes go in the order request, stop, data, with no fourth argument as the
            // diagnostic streamer has.
            this._vrc_streamer = new VRCClientStreamer(_vrc_client.ConnectionHandle, (UInt32)ArchiveCommand.SC_CMD_RECORDING_REQUEST, (UInt32)ArchiveCommand.SC_CMD_RECORDING_STOP, (UInt32)ArchiveCommand.SC_CMD_RECORDING_DATA);
        }

        //Request VideoStream from to to
        public int Start(DateTime from, DateTime to)
        {
            // Returns a status code, or the streamer's timeout value when the operation is still
            // in progress. The range is not checked, so a from later than to is sent as given.
            int status = 0;
            int timeout = 0;
            int lastDataCode = 0;
            Byte[] requestBuffer = null;

            // Fields are chained in the order type, from, to. Each call extends requestBuffer and
            // advances lastDataCode, and the first nonzero status returns before the streamer is
            // contacted.
            status = BufferInterface.Interpreter_SetInt32(ref requestBuffer, ref lastDataCode, (int)VRC.ImageType.VRC_VIDEO_TYPE_H264, (int)ArchiveDataCode.SC_DATA_CODE_REQUEST_TYPE);
            if (status != 0) { return status; }

            status = BufferInterface.Interpreter_SetDateTime(ref requestBuffer, ref lastDataCode, from, (int)ArchiveDataCode.SC_DATA_CODE_TIME_FROM);
            if (status != 0) { return status; }

            status = BufferInterface.Interpreter_SetDateTime(ref requestBuffer, ref lastDataCode, to, (int)ArchiveDataCode.SC_DATA_CODE_TIME_TO);
            if (status != 0) { return status; }

            status = this._vrc_streamer.Start(requestBuffer, lastDataCode, 0, ref timeout);

            // Here the return value is a timeout, not a status code.
            if (status == (int)VRC.DeviceControllerReturnType.DSTATUS_OPERATION_IN_PROGRESS) { return timeout; }

            if (status == 0)
            {
                // Only a status of 0 starts a receiver thread; being a foreground thread, it keeps
                // the process alive until polling ends.
                _receiver_thread = new Thread(StreamerThread);
                _receiver_thread.Start(this._vrc_streamer);
            }

            return status;
        }

        public int Stop()
        {
            // ArchiveStopped follows only once the receiver thread sees a status other than OK or
            // completed.
            return _vrc_streamer.Stop();
        }

        //PRIVATE
        private void StreamerThread(object state)
        {
            VRCClientStreamer streamer = (VRCClientStreamer)state;
            int status = 0;
            Byte[] streamBuffer = null;

            Console.WriteLine("StreamerThread Archive STARTED");

            // Polling continues on completed or OK, but only a status of 0 yields a frame event.
            while ((status == (int)VRC.DeviceControllerReturnType.DSTATUS_OPERATION_COMPLETED)
                || (status == (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK))
            {
                // The 10 ms pause allows up to about 100 reads per second, five times the
                // diagnostic rate.
                Thread.Sleep(10);
                status = streamer.GetStream(ref streamBuffer, false);

                if (status == 0)
                {
                    // Handlers run synchronously on this thread, so slow frame handling delays the
                    // next read.
                    OnArchiveEvent(new VRCVideoArchive.VideoArchiveFrameEventArgs(streamBuffer));
                }
            }

            // Raised once per receiver thread, whatever status ended the loop.
            OnArchiveStopped(new EventArgs());
        }
    }
}
