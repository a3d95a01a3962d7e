using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.Config;
using LPRCommon.Security;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;

namespace LPRCommon.CentralDatabase.CDBClient
{
    /// <summary>
    /// ClientClass to connect to the VTrackLPR Server. This Class will invoke events when requests are received from the LPR Vault.
    /// </summary>
    public class CDBBaseClientClass : CDBBaseClass
    {
        public delegate void ConnectionStatusHandler(ConnectionStatusEnum status);

        public enum ConnectionStatusEnum
        {
            OK,
            Failed_UnableToConnect,
            Failed_Authorisation,
            Failed_ConnectionLost
        }

        /// <summary>
        /// Callback to the Connection status 
        /// </summary>
        public event ConnectionStatusHandler ConnectionStatusCallback;

        /// <summary>
        /// Trackedthread for processing messages sent to the LPR Vault Server
        /// </summary>
        protected TrackedThread ProcessorThread;

        /// <summary>
        /// Locking Object for the ProcessorThread. 
        /// </summary>
        protected object ProcessorThreadLockObject;

        /// <summary>
        /// Used to kill the client thread
        /// </summary>
        protected bool bQuit;

        /// <summary>
        /// Locking object for the TcpClient 
        /// </summary>
        protected object ClientConnectionLockObject = new object();

        /// <summary>
        /// Class that creates a TCP connection to the LPR Server. 
        /// </summary>
        protected TcpClient ClientConnection;

        /// <summary>
        /// User information for the current Client. Will be null until the client has authenticated with the LPR Vault.
        /// </summary>
        public User UserDetails { get; protected set; }

        /// <summary>
        /// Last time the Client received a heartbeat message. 
        /// </summary>
        public DateTime LastHeartBeatTime { get; set; }

        /// <summary>
        /// If the current client is connected or not. Will be false if the client cannot connect to the server
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Last time the client tried to connect to the LPR server
        /// </summary>
        protected DateTime LastObvoBexConnectionTime;


        /// <summary>
        /// List of the permissions the current client has. Will be blank until the Client has been authenticated with the LPR Vault.
        /// </summary>
        protected List<string> UserPermissions;

        /// <summary>
        /// Configuration for the LPR Vault connection. 
        /// </summary>
        protected ObvoBexConnectionConfig Config;

        /// <summary>
        /// Client Password. Used for authentication with the LPR Vault
        /// </summary>
        protected string Password;

        /// <summary>
        /// Client Username. Used for authentication with the LPR Vault
        /// </summary>
        protected string Username;

        /// <summary>
        /// Version of the LPR Vault the current client is connected to.
        /// This is set when the client is authenticated with the LPR Vault.
        /// </summary>
        public string ObvoBexVersion { get; set; }

        /// <summary>
        /// The Download URL of the LPR Vault. This is a HTTP base address that is served by the LPR Vault itself. 
        /// </summary>
        public string ObvoBexDownloadURL { get; set; }

        /// <summary>
        /// Whether or not the current user is the site SuperAdmin. 
        /// </summary>
        public bool IsSuperAdmin { get; protected set; }

        /// <summary>
        /// Class to connect to the VTrackLPR Server. 
        /// </summary>
        /// <param name="conf">Configuration information that contains the server IP address and Port number</param>
        /// <param name="username">Username of the process connecting to the VTrackLPR Server.</param>
        /// <param name="password">Password of the process connecting to the VTrackLPR Server.</param>
        public CDBBaseClientClass(ObvoBexConnectionConfig conf, string username, string password)
        {
            //
            // setup protocol handlers
            //
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(LOGINSTATUS, new CommandCallbackHandler(LoginStatusCallback)));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(STATUSMESSAGE, new CommandCallbackHandler(StatusMessageReceived)));
            CommandHandlers.Add(new KeyValuePair<string, CommandCallbackHandler>(HEARTBEAT, new CommandCallbackHandler(ProcessHeartBeatCallback)));

            Username = username;
            Password = password;

            Config = conf;
            UserDetails = null;

            LastObvoBexConnectionTime = DateTime.MinValue;
            LastHeartBeatTime = DateTime.Now;

            ProcessorThreadLockObject = new object();

            IsSuperAdmin = false;

            ObvoBexVersion = "";
        }

        /// <summary>
        /// Connect to the VTrackLPR Server, this starts a thread to listen for messages from the LPR Server and send heartbeats.
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            try
            {
                lock (ProcessorThreadLockObject)
                {
                    if (ProcessorThread != null)
                        Shutdown();

                    bQuit = false;

                    ProcessorThread = new TrackedThread(delegate ()
                    {
                        ProcessIncomingData();
                    });

                    if (Config.Username != "")
                        ProcessorThread.Name = Config.Username;
                    else
                        if (Config.UserToken != null)
                        ProcessorThread.Name = Config.UserToken;
                    else
                        ProcessorThread.Name = "LPR Vault Client Thread";

                    ProcessorThread.Start();
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to server:", ex);
            }
            return false;
        }

        /// <summary>
        /// Close the connection with the LPR server, and terminate the thread that was processing LPR Vault messages. 
        /// </summary>
        public void Shutdown()
        {
            bQuit = true;

            lock (ProcessorThreadLockObject)
            {
                if (ProcessorThread != null)
                {
                    if (!ProcessorThread.Join(4000))
                        ProcessorThread.Abort();
                    ProcessorThread = null;
                }
            }

            lock (ClientConnectionLockObject)
            {
                if (ClientConnection != null)
                {
                    ClientConnection.Close();

                    if (ClientConnection.Client != null)
                        ClientConnection.Client.Close();

                    ClientConnection = null;
                }
            }
        }

        /// <summary>
        /// Validate that the current connection to the LPR Vault is still connected. 
        /// </summary>
        /// <returns>true if connected, otherwise false. </returns>
        protected bool ConnectedStatus()
        {
            lock (ClientConnectionLockObject)
            {
                try
                {
                    //
                    // Check if the connection exists first. 
                    //
                    if (ClientConnection == null)
                        return false;

                    if (!ClientConnection.Connected)
                        return false;

                    //
                    // Check the client exists, if not then die
                    //
                    if (ClientConnection.Client == null)
                        return false;

                    //
                    // If we have not had a heart beat, assume dead
                    //
                    if (LastHeartBeatTime.AddSeconds(300) < DateTime.Now)
                        return false;


                    // Detect if client disconnected
                    //
                    // Setup a poll and check if the socket has data available. If there isnt, it could mean the other end disconnected. 
                    //
                    if (ClientConnection.Client.Poll(1, SelectMode.SelectRead))
                    {
                        if (ClientConnection.Client.Available == 0)
                        {
                            return false;
                        }
                    }
                }
                catch (SocketException )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Breaks the received MemoryStream into complete packets and adds them to the list. Any incomplete packets will be left in the buffer. 
        /// </summary>
        /// <param name="ms">memorystream received from the recv call</param>
        /// <param name="packets">List of complete packets</param>
        protected void GetPackets(MemoryStream ms, List<string> packets)
        {
            int getcount = 0;
            bool insidequotes = false;

            byte[] buffer = ms.GetBuffer();
            int pos = 0;
            int length = (int)ms.Length;

            string data = Encoding.ASCII.GetString(buffer, 0, length);

            //
            // valid messages must start with '{'
            //
            if (length == 0 || buffer[0] != '{')
                return;

            while (pos < length)
            {
                string tmp = "";

                while (true)
                {
                    char c = (char)buffer[pos];

                    tmp += c;

                    // if we have a slash, skip this char. 
                    if (c == '\\')
                    {
                        pos++;
                        c = (char)buffer[pos];
                        tmp += c;
                    }
                    else
                        // if we have quotes, toggle quotes. 
                        if (c == '"')
                    {
                        insidequotes = !insidequotes;
                    }
                    else
                        // if we are not in the quotes, find the closing bracket. 
                        if (!insidequotes)
                    {
                        if (c == '{')
                            getcount++;
                        else
                        if (c == '}')
                            getcount--;
                    }

                    pos++;

                    if (getcount <= 0)
                        break;

                    if (pos >= length)
                        break;
                }

                if (getcount == 0)
                    packets.Add(tmp);
            }
        }

        /// <summary>
        /// Main thread. Process data from the LPR Server. Handle the connection and disconnection as well. 
        /// </summary>
        protected void ProcessIncomingData()
        {
            //
            // Temporary buffer used for recv's
            //
            byte[] buff = new byte[256];

            //
            // loop while we are active. 
            //
            while (!bQuit)
            {
                CDBCommunicationPacket p = null;

                try
                {
                    //
                    // Check if the connection has been established.
                    // If not, attempt to connect to the LPR Vault Server. (only once every 30 seconds).
                    //
                    if (ClientConnection == null)
                    {
                        if (Config.Enabled && LastObvoBexConnectionTime.AddSeconds(30) < DateTime.Now)
                        {
                            LastObvoBexConnectionTime = DateTime.Now;
                            LastHeartBeatTime = DateTime.Now;

                            try
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Connecting to LPR Vault: " + Config.ServerAddress);
                                TcpClient tmpconnection = new TcpClient(Config.ServerAddress, Config.Port);
                                if (tmpconnection.Connected)
                                {
                                    lock (ClientConnectionLockObject)
                                    {
                                        ClientConnection = tmpconnection;
                                    }

                                    ClientConnection.SendTimeout = 10000;
                                    ClientConnection.ReceiveTimeout = 10000;
                                    // authenticate and login to the VTrackLPR server. 
                                    SendLoginDetails(Username, Password);
                                }
                                else
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to LPR Vault.");
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to LPR Vault:" + ex.Message, ex);
                                ConnectionStatusCallback?.Invoke(ConnectionStatusEnum.Failed_UnableToConnect);
                            }
                        }
                    }

                    //
                    // Check if the client is connected to the LPR Vault 
                    //
                    IsConnected = ConnectedStatus();

                    if (IsConnected)
                    {
                        //
                        // connection is established, then retrieve any data received. 
                        //
                        lock (ClientConnectionLockObject)
                        {
                            if (ClientConnection != null && ClientConnection.Client.Available > 0)
                            {
                                BinaryFormatter bf = new BinaryFormatter() { Binder = new LPRCommon.Networking.NetworkTypeBinder() };
                                NetworkStream ns = ClientConnection.GetStream();
                                p = bf.Deserialize(ns) as CDBCommunicationPacket;
                            }
                        }
                    }
                    else
                    {
                        //
                        // See if we need to reset the connection.
                        //
                        if (LastObvoBexConnectionTime.AddSeconds(30) < DateTime.Now)
                        {
                            //
                            // Reset the connection 
                            //
                            bool cb = false;
                            lock (ClientConnectionLockObject)
                            {
                                if (ClientConnection != null)
                                {
                                    if (ClientConnection.Client != null)
                                    {
                                        ClientConnection.Client.Close();
                                        cb = true;
                                    }
                                    ClientConnection = null;
                                }
                            }
                            if (cb)
                                ConnectionStatusCallback?.Invoke(ConnectionStatusEnum.Failed_ConnectionLost);
                        }
                    }

                    if (p != null)
                    {
                        CDBCommunicationPacket msgout = ProcessPacket(p);
                        if (msgout != null)
                            SendData(msgout);

                        LastHeartBeatTime = DateTime.Now;
                    }
                    else
                    {   // if we didnt get any messages, sleep to save CPU. 
                        Thread.Sleep(5);
                    }
                }
                catch (Exception ex)
                {   // error occured, log and lose the connection. 
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Connection to server lost:", ex);
                    lock (ClientConnectionLockObject)
                    {
                        ClientConnection = null;
                    }
                    ConnectionStatusCallback?.Invoke(ConnectionStatusEnum.Failed_ConnectionLost);
                }
            }
        }

        /// <summary>
        /// Send a packet to the LPR Vault Server. The packet is serialised with a BinaryFormatter.
        /// </summary>
        /// <param name="msg">packet to send</param>
        /// <returns>If the connection was lost, or problems occured during the Send, false will be returned, otherwise true. </returns>
        public bool SendData(CDBCommunicationPacket msg)
        {
            if (msg == null)
                return false;

            bool disconnect = false;

            lock (ClientConnectionLockObject)
            {
                try
                {
                    if (ClientConnection != null)
                    {
                        if (ClientConnection.Client.Connected)
                        {
                            lock (ClientConnectionLockObject)
                            {
                                NetworkStream ns = ClientConnection.GetStream();
                                MemoryStream ms = new MemoryStream();

                                BinaryFormatter bf = new BinaryFormatter();

                                bf.Serialize(ms, msg);

                                //
                                // if the memory stream is 0 length, dont send.
                                //
                                if (ms.Length > 0)
                                {
                                    if (ns.CanWrite)
                                    {
                                        IAsyncResult result = ns.BeginWrite(ms.GetBuffer(), 0, (int)ms.Length, null, null);
                                        if (result.AsyncWaitHandle.WaitOne(60000))
                                        {
                                            // flush the network buffer.
                                            ns.Flush();
                                            return true;
                                        }
                                        else
                                        {   // timeout writing data, close the stream and try again
                                            ns.Close();
                                            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Time out writing data to socket.");
                                            disconnect = true;
                                        }
                                    }
                                    else
                                    {   // with client - client communication, can track the problem. 
                                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unable to write data to socket");
                                        disconnect = true;
                                    }
                                }
                                else
                                {   // empty MemoryStream. 
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "No data serialised to the memory stream.");
                                    disconnect = true;
                                }
                            }
                        }
                        else
                            disconnect = true;
                    }
                    else
                    {   // with the client - client method, cannot track the error, so no point sending a message otherwise it just dirties the error log. 
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Try to send message to LPR Vault with no connection.");
                    }
                }
                catch (Exception ex)
                {   // otherwise log the error and disconnect the client. 
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send data to LPR Vault:", ex);
                    disconnect = true;
                }

                //
                // if we encounter an error, disconnect the client. 
                //
                if (disconnect == true)
                {
                    try
                    {
                        if (ClientConnection != null)
                            ClientConnection.Close();
                        ClientConnection = null;
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error closing connection.", ex);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Send login details to the LPR Vault server. 
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public void SendLoginDetails(string username, string password)
        {
            LoginDetails lgd = new LoginDetails();
            lgd.Username = username;
            lgd.Token = Config.UserToken;

            // 
            // encrypt the password. use the same key as what we decrypt with. 
            //
            StringEncryptionClass sec = new StringEncryptionClass(SocketServerClientClass.PasswordEncryptionKey);
            lgd.Password = sec.Encrypt(password);

            CDBCommunicationPacket msg = CreateResponseStringWithHeader(LOGINDETAILS, lgd, 0);
            SendData(msg);
        }


        protected CDBCommunicationPacket LoginStatusCallback(string command, object obj, int messageid)
        {
            LoginStatus sts = (LoginStatus)obj;

            //
            // Indicate if we had success or failure. 
            //
            if (sts.Success)
            {   // authentication was successful.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Succesfully connected to LPR Vault. ");
                UserDetails = sts.UserDetails;
                UserPermissions = sts.Permissions;
                IsSuperAdmin = sts.IsSuperAdmin;
                ObvoBexVersion = sts.ObvoBexVersion;
                ObvoBexDownloadURL = sts.ObvoBexDownloadURL; 

                ConnectionStatusCallback?.Invoke(ConnectionStatusEnum.OK);
            }
            else
            {   // authentication failed - return.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to LPR Vault:" + sts.Message);
                ConnectionStatusCallback?.Invoke(ConnectionStatusEnum.Failed_Authorisation);
            }

            return null;
        }


        /// <summary>
        /// Status message received callback.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="obj"></param>
        /// <param name="messageid"></param>
        /// <returns></returns>
        private CDBCommunicationPacket StatusMessageReceived(string command, object obj, int messageid)
        {
            StatusMessage sm = (StatusMessage)obj;

            if (sm.Status == StatusMessage.STATUS_ERROR)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Status:" + sm.Message, null, sm.Description);
            }
            else
                if (sm.Status == StatusMessage.STATUS_WARNING)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Status:" + sm.Message, null, sm.Description);
            }
            else
                    if (sm.Status == StatusMessage.STATUS_OK)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Status:" + sm.Message, null, sm.Description);
            }

            return null;
        }

        /// <summary>
        /// Callback to handle heartbeat messages. 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected CDBCommunicationPacket ProcessHeartBeatCallback(string command, object obj, int messageid)
        {
            LastHeartBeatTime = DateTime.Now;

            return CreateResponseStringWithHeader(CDBServer.CDBBaseClass.HEARTBEATRESPONSE, null, 0);
        }


        /// <summary>
        /// Check if the current user has permission to perform said action. 
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public bool CheckUserPermission(string permission)
        {
            if (IsSuperAdmin)
                return true;

            if (UserPermissions == null)
                return false;

            //
            // check if the permission is parent
            //
            bool x = UserPermissions.Exists(p => p == permission);

            if (!x)
                // check if the permission is a group
                x = UserPermissions.Exists(p => p.StartsWith(permission));

            return x;

        }
    }
}
