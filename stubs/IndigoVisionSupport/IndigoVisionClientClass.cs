// Stand-in for the IndigoVision alarm-server client (IndigoVisionSupport): a vendor library not in the repo.
// Holds what the IndigoVision notification and data upload (011) call. No alarm server can be reached from
// this build: every send answers false and GetLastErrorMessage says why.
using System;

namespace IndigoVisionSupport
{
    public class IndigoVisionClientClass
    {
        string lastError = "";

        /// <summary>Raises an alarm event on the server; always fails here.</summary>
        public bool SendEvent(string alarmServerAddress, int eventNumber, string localIpAddress, DateTime time, string message)
        {
            return Fail(alarmServerAddress);
        }

        /// <summary>Sends a plate read for a camera to the server; always fails here.</summary>
        public bool SendData(string alarmServerAddress, string extSystemAddress, int cameraId, DateTime time, string plate)
        {
            return Fail(alarmServerAddress);
        }

        public string GetLastErrorMessage() { return lastError; }

        bool Fail(string server)
        {
            lastError = "IndigoVision alarm server '" + server + "' cannot be reached (stand-in client).";
            return false;
        }
    }
}
