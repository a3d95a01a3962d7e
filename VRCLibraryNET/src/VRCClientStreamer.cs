/*
 * One data stream over a camera connection (live images, diagnostics or archive video). Start sends
 * the request command with its argument buffer; GetStream then reads the stream's data buffers one
 * at a time; Stop sends the stop command. Codes are VRC.DeviceControllerReturnType values: 0 with a
 * buffer, DSTATUS_OPERATION_COMPLETED (= errorCode.TimeOut) when a poll brought nothing, and any other
 * code once the stream has ended.
 */
using System;
using ntcpsdk.NET;

namespace VRCLibrary.NET
{
    public class VRCClientStreamer
    {
        private const int DefaultTimeoutMs = 5000;
        private const int PollTimeoutMs = 1000;

        private readonly IntPtr _handle;
        private readonly uint _requestCommand;
        private readonly uint _dataCommand;
        private readonly uint _stopCommand;
        private readonly int _channel;
        private int _timeoutMs = DefaultTimeoutMs;
        private volatile bool _running;

        public VRCClientStreamer(IntPtr connectionHandle, uint requestCommand, uint dataCommand, uint stopCommand)
            : this(connectionHandle, requestCommand, dataCommand, stopCommand, 0)
        {
        }

        public VRCClientStreamer(IntPtr connectionHandle, uint requestCommand, uint dataCommand, uint stopCommand, int channel)
        {
            _handle = connectionHandle;
            _requestCommand = requestCommand;
            _dataCommand = dataCommand;
            _stopCommand = stopCommand;
            _channel = channel;
        }

        /// <summary>
        /// Sends the first argsLength bytes of args with the request command; timeoutMs 0 takes the
        /// default. deviceResult receives the device's own answer (its error code with
        /// SERVER_ERROR, the time to wait with DSTATUS_OPERATION_IN_PROGRESS).
        /// </summary>
        public int Start(byte[] args, int argsLength, int timeoutMs, ref int deviceResult)
        {
            if (_handle == IntPtr.Zero)
                return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_NOT_CONNECTED;
            if (argsLength < 0 || argsLength > (args == null ? 0 : args.Length))
                return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_INVALID_BUFFER_FORMAT;

            _timeoutMs = timeoutMs > 0 ? timeoutMs : DefaultTimeoutMs;
            byte[] reply = null;
            int ret = DeviceController.SendCommand(_handle, _requestCommand, _channel, args, argsLength, ref reply, ref deviceResult, _timeoutMs);
            _running = ret == (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK;
            return ret;
        }

        /// <summary>With wait, blocks up to a second for the next buffer; without, only takes one already there.</summary>
        public int GetStream(ref byte[] buffer, bool wait)
        {
            if (!_running)
                return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_STREAM_STOPPED;

            byte[] data = null;
            int ret = DeviceController.ReadData(_handle, _dataCommand, _channel, ref data, wait ? PollTimeoutMs : 0);
            if (ret == (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK)
                buffer = data;
            else if (ret != (int)VRC.DeviceControllerReturnType.DSTATUS_OPERATION_COMPLETED)
                _running = false;
            return ret;
        }

        /// <summary>Ends the stream; the next GetStream answers STREAM_STOPPED. Returns 0 if not running.</summary>
        public int Stop()
        {
            if (!_running)
                return (int)VRC.DeviceControllerReturnType.DCONTROLLER_RETURN_TYPE_OK;
            _running = false;
            byte[] reply = null;
            int deviceResult = 0;
            return DeviceController.SendCommand(_handle, _stopCommand, _channel, null, 0, ref reply, ref deviceResult, _timeoutMs);
        }
    }
}
