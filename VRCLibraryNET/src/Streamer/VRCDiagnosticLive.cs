/*
 * Streams live health snapshots from the device over an existing client connection. The
 * constructor binds a VRCClientStreamer to the client's connection handle and the diagnostic
 * command codes, and attaches the caller's handlers. Those handlers are the only subscribers,
 * because both events are private. Start encodes a timeout into a request, starts the streamer
 * and, on success, launches a receiver thread. That thread polls the streamer, decodes each buffer
 * into DiagnosticEventArgs and raises DiagnosticEvent, then raises DiagnosticStopped when polling
 * ends; Stop only forwards to the streamer.
 */
using System;
using ntcpsdk.NET;
using System.Threading;

namespace VRCLibrary.NET.Streamer
{
    public class VRCDiagnosticLive
    {
        //PUBLIC EVENTS

        //Declares the event arguments.
        public class DiagnosticEventArgs : EventArgs
        {
            private VRC.C_GetDiagnostic _diagnosticInfo;

            public VRC.C_GetDiagnostic DiagnosticInfo
            {
                get { return _diagnosticInfo; }
            }

            /// <summary>
            /// Fields are read in a fixed order by numeric data code, and the first read that
            /// returns nonzero ends the constructor, so later fields keep the defaults of a new
            /// C_GetDiagnostic. For example, if code 15303 fails, the global status, temperature
            /// and humidity are filled and everything from DiagSecureDigital on keeps its default.
            /// The event is still raised with this partial result.
            /// </summary>
            public DiagnosticEventArgs(byte[] streamBuffer)
            {
                int status = 0;
                _diagnosticInfo = new VRC.C_GetDiagnostic();

                if (BufferInterface.Interpreter_GetInt32(ref status, 15300, streamBuffer) != 0) { return; }
                _diagnosticInfo.DiaGlobal = (VRC.statusDiagnosticEnum)status;

                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagTemperature, streamBuffer, 15301) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagHumidity, streamBuffer, 15302) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagSecureDigital, streamBuffer, 15303) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagCurrMamp, streamBuffer, 15304) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagInclinometer, streamBuffer, 15305) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagMemoryStatus, streamBuffer, 15306) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagProcessStatus, streamBuffer, 15307) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagTimeSyncro, streamBuffer, 15308) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagCameraOCR, streamBuffer, 15309) != 0) { return; }
                // Code 15310 is not read; the sequence jumps from 15309 to 15311.
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagCameraCTX, streamBuffer, 15311) != 0) { return; }
                if (Internal.diagSubBuffer(ref _diagnosticInfo.DiagPlateRead, streamBuffer, 15312) != 0) { return; }

            }
        }

        //Declares the delegate (if using non-generic pattern).
        public delegate void DiagnosticEventHandler(object sender, DiagnosticEventArgs e);
        /// <summary>
        /// Private, so handlers can be attached only through the constructor.
        /// </summary>
        private event DiagnosticEventHandler DiagnosticEvent;

        public delegate void DiagnosticStoppedEventHandler(object sender, EventArgs e);
        private event DiagnosticStoppedEventHandler DiagnosticStopped;

        //Wrap event invocations inside a protected virtual method
        // to allow derived classes to override the event invocation behavior
        protected virtual void OnDiagnosticEvent(DiagnosticEventArgs e)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            DiagnosticEventHandler handler = DiagnosticEvent;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }

        protected virtual void OnDiagnosticStopped(EventArgs e)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            DiagnosticStoppedEventHandler handler = DiagnosticStopped;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }

        //PRIVATE

        private enum DiagnosticCommand
        {
            SC_CMD_DIAGNOSTIC_REQUEST = 25228,
            SC_CMD_DIAGNOSTIC_UPDATE = 25229,
            SC_CMD_DIAGNOSTIC_STOP = 25230,
        };

        //VCDiagnosticLive fields
        VRCLibraryNET _vrc_client = null;
        /// <summary>
        /// Created once in the constructor and reused by every Start and Stop call.
        /// </summary>
        VRCClientStreamer _vrc_streamer = null;
        Thread _receiver_thread = null;


        public VRCDiagnosticLive(VRCLibraryNET vrc_client, DiagnosticEventHandler DiagnosticEvent, DiagnosticStoppedEventHandler DiagnosticStopped)
        {
            _vrc_client = vrc_client;
            this.DiagnosticEvent += DiagnosticEvent;
            this.DiagnosticStopped += DiagnosticStopped;
            // The connection handle is read once here, so the streamer stays bound to the handle
            // the client held at construction.
            this._vrc_streamer = new VRCClientStreamer(_vrc_client.ConnectionHandle, (UInt32)DiagnosticCommand.SC_CMD_DIAGNOSTIC_REQUEST,
                (UInt32)DiagnosticCommand.SC_CMD_DIAGNOSTIC_UPDATE, (UInt32)DiagnosticCommand.SC_CMD_DIAGNOSTIC_STOP, 0);
        }

        /// <summary>
        /// Returns a device status code, except when the streamer reports an operation in progress;
        /// then it returns the timeout value the streamer wrote, so callers must tell the two
        /// apart. Only a status of 0 starts a receiver thread.
        /// </summary>
        public int Start(int TimeoutMs)
        {
            int status = 0;
            int timeout = 0;
            int lastDataCode = 0;
            Byte[] requestBuffer = null;

            // A negative timeout is rejected before anything is encoded; zero is accepted.
            if (TimeoutMs < 0) { return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_INVALID_BUFFER_FORMAT; }

            // Builds requestBuffer from null with the timeout under the trigger-timeout code and
            // sets lastDataCode, and the streamer needs both.
            status = BufferInterface.Interpreter_SetInt32(ref requestBuffer, ref lastDataCode, TimeoutMs, (int)VRC.triggerSampleEnum.TRIGGER_TIMEOUT);
            if (status != 0) { return status; }

            status = this._vrc_streamer.Start(requestBuffer, lastDataCode, 0, ref timeout);

            if (status == (int)VRC.DeviceControllerReturnType.DSTATUS_OPERATION_IN_PROGRESS) { return timeout; }

            if (status == 0)
            {
                // A new Thread is a foreground thread by default, so the process stays alive until
                // this polling loop ends.
                _receiver_thread = new Thread(StreamerThread);
                _receiver_thread.Start(this._vrc_streamer);
            }

            return status;
        }

        public int Stop()
        {
            // The receiver thread keeps running until GetStream returns a status other than OK or
            // completed; only then is DiagnosticStopped raised.
            return _vrc_streamer.Stop();
        }

        //PRIVATE
        private void StreamerThread(object state)
        {
            VRCClientStreamer streamer = (VRCClientStreamer)state;
            int status = 0;
            Byte[] streamBuffer = null;

            Console.WriteLine("StreamerThread Diagnostic STARTED");

            // Polling continues while the last status is completed or OK, but only a status of 0
            // raises an event; any other status ends the loop.
            while ((status == (int)VRC.DeviceControllerReturnType.DSTATUS_OPERATION_COMPLETED)
                || (status == (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK))
            {
                // The 50 ms pause limits polling to about 20 reads per second.
                Thread.Sleep(50);
                status = streamer.GetStream(ref streamBuffer, true);

                if (status == 0)
                {
                    // Handlers run synchronously on this thread, so a slow handler delays the next
                    // poll.
                    OnDiagnosticEvent(new DiagnosticEventArgs(streamBuffer));
                }
            }

            // Raised once per receiver thread, whatever status ended the loop.
            OnDiagnosticStopped(new EventArgs());
        }

    }
}
