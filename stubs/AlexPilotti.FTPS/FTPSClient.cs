// Stand-in for AlexPilotti's FTPS client (AlexPilotti.FTPS.Client): not served by NuGet in this shape. Holds what
// the LPR data upload (011) calls, carried out by FluentFTP: Connect opens an explicit FTPS session (AUTH TLS) on
// port 21 with TLS on both the control and the data channel, and checks the server certificate the usual way
// (an untrusted certificate fails the connection). Failures throw, as the original client does.
using System;
using System.Net;
using FluentFTP;

namespace AlexPilotti.FTPS.Client
{
    public enum ESSLSupportMode { ControlAndDataChannelsRequired }

    public class FTPSClient
    {
        FtpClient client;

        public void Connect(string hostname, NetworkCredential credential, ESSLSupportMode sslSupportMode)
        {
            client = new FtpClient(hostname, credential);
            client.Config.EncryptionMode = FtpEncryptionMode.Explicit;
            client.Config.DataConnectionEncryption = true;
            client.Connect();
        }

        public string GetCurrentDirectory() { return Connected().GetWorkingDirectory(); }
        public void SetCurrentDirectory(string remoteDirName) { Connected().SetWorkingDirectory(remoteDirName); }
        public void MakeDir(string remoteDirName) { Connected().CreateDirectory(remoteDirName, false); }

        public void PutFile(string localFileName, string remoteFileName)
        {
            FtpStatus status = Connected().UploadFile(localFileName, remoteFileName, FtpRemoteExists.Overwrite, false);
            if (status == FtpStatus.Failed)
                throw new InvalidOperationException("Upload of " + localFileName + " to " + remoteFileName + " failed.");
        }

        public void Close()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        FtpClient Connected()
        {
            if (client == null || !client.IsConnected)
                throw new InvalidOperationException("The FTPS client is not connected.");
            return client;
        }
    }
}
