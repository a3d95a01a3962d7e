// Stand-in for AlexPilotti's FTPS client (AlexPilotti.FTPS.Client): not served by NuGet in this shape. Holds what
// the LPR data upload (011) calls. No FTPS session can be opened: Connect throws IOException, and every other
// call throws InvalidOperationException because the client is not connected.
using System;
using System.IO;
using System.Net;

namespace AlexPilotti.FTPS.Client
{
    public enum ESSLSupportMode { ControlAndDataChannelsRequired }

    public class FTPSClient
    {
        public void Connect(string hostname, NetworkCredential credential, ESSLSupportMode sslSupportMode)
        {
            throw new IOException("Unable to connect to FTPS server " + hostname + " (stand-in client).");
        }

        public string GetCurrentDirectory() { throw NotConnected(); }
        public void SetCurrentDirectory(string remoteDirName) { throw NotConnected(); }
        public void MakeDir(string remoteDirName) { throw NotConnected(); }
        public void PutFile(string localFileName, string remoteFileName) { throw NotConnected(); }
        public void Close() { }

        static Exception NotConnected() { return new InvalidOperationException("The FTPS client is not connected."); }
    }
}
