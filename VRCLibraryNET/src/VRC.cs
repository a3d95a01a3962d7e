/*
 * Types shared by the VRC library: the status codes every call returns, the request codes and types
 * the streamers send, and the result structures the device queries fill.
 */
using System;

namespace VRCLibrary.NET
{
    public static class VRC
    {
        /// <summary>
        /// Codes returned by the library, the streamers and the SDK calls beneath them; 0 is success.
        /// An empty stream poll answers DSTATUS_OPERATION_COMPLETED (Internal.errorCode.TimeOut has the
        /// same value), so every streamer keeps polling on it.
        /// </summary>
        public enum DeviceControllerReturnType
        {
            DCONTROLLER_RETURN_TYPE_OK = 0,
            DCONTROLLER_RETURN_TYPE_NOT_CONNECTED = 1,
            DCONTROLLER_RETURN_TYPE_INVALID_BUFFER_FORMAT = 2,
            DCONTROLLER_RETURN_TYPE_SERVER_ERROR = 3,
            DSTATUS_OPERATION_IN_PROGRESS = 4,
            DSTATUS_OPERATION_COMPLETED = 5,
            DCONTROLLER_RETURN_TYPE_STREAM_STOPPED = 6,
            DCONTROLLER_RETURN_TYPE_CODE_NOT_FOUND = 7,
        }

        /// <summary>Data codes of trigger/sampling requests. The value is this library's choice: no
        /// device documentation is at hand.</summary>
        public enum triggerSampleEnum
        {
            TRIGGER_TIMEOUT = 10070,
        }

        /// <summary>Request types of archive video. The value is this library's choice.</summary>
        public enum ImageType
        {
            VRC_VIDEO_TYPE_H264 = 1,
        }

        /// <summary>Overall diagnostic status; the device's number is kept as sent.</summary>
        public enum statusDiagnosticEnum
        {
        }

        /// <summary>Position from the camera's GPS receiver, in millionths of a degree.</summary>
        public struct C_GpsStatus
        {
            public bool DataValid;
            public int Latitude_udeg;
            public int Longitude_udeg;
        }

        /// <summary>
        /// One diagnostic snapshot. Each Diag* field holds the raw sub-buffer the device sent for that
        /// item (readable with ntcpsdk's BufferInterface), or null when it was not received.
        /// </summary>
        public struct C_GetDiagnostic
        {
            public statusDiagnosticEnum DiaGlobal;
            public byte[] DiagTemperature;
            public byte[] DiagHumidity;
            public byte[] DiagSecureDigital;
            public byte[] DiagCurrMamp;
            public byte[] DiagInclinometer;
            public byte[] DiagMemoryStatus;
            public byte[] DiagProcessStatus;
            public byte[] DiagTimeSyncro;
            public byte[] DiagCameraOCR;
            public byte[] DiagCameraCTX;
            public byte[] DiagPlateRead;
        }
    }
}
