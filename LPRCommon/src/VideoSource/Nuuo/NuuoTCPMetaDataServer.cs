/*
 * Serves plate detections over TCP to any number of clients on ListeningPort on all interfaces.
 * Start runs two threads: one accepts sockets and adds them to Clients, and one repeatedly walks
 * Clients, sending each queued detection as an XML fragment. AddNewNotification copies a detection
 * once and adds the same notification object to every connected client's queue. ClientListMutex
 * guards both the client list and every queue, so the sending pass, new connections and new
 * notifications never overlap. RequestStop closes the listener and sets the stop flag that both
 * loops check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using LPRCommon.Alerts;
using LPRCommon.Utility.SystemTools;
using System.Threading;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Config;

namespace LPRCommon.VideoSource.Nuuo
{
    public class NuuoTCPMetaDataServer
    {
        /// <summary>
        /// Volatile so both worker threads see the stop request without locking.
        /// </summary>
        private volatile bool _shouldStop;
        private TrackedThread ConnectionThread;
        private TrackedThread DataThread;
        private TcpListener AcceptConnectionListener;
        private int ListeningPort;
        private Mutex ClientListMutex;
        private Mutex PendingNotificationsMutex;
        private List<ServerClientInformation> Clients;

        class ServerClientInformation
        {
            public ServerClientInformation()
            {
                ClientName = "<unknown client>";
                Notifications = new List<NetworkClientNotification>(); 
            }

            /// <summary>
            /// Each client holds at most 100 pending notifications. Further ones are dropped until
            /// sending frees space.
            /// </summary>
            public void AddNewNotifications(NetworkClientNotification notification)
            {
                if (Notifications.Count < 100)
                    Notifications.Add(notification);
            }

            public string ClientName;
            public Socket ClientSocket;
            public NetworkStream ClientStream;
            public List<NetworkClientNotification> Notifications;
        }

        public NuuoTCPMetaDataServer(int port)
        {
            ClientListMutex = new Mutex();
            PendingNotificationsMutex = new Mutex();
            Clients = new List<ServerClientInformation>();
            ListeningPort = port;
            _shouldStop = false;
        }

        public void RequestStop()
        {
            // Stopping the listener makes the blocked AcceptSocket call throw, so the accept loop
            // can wake up and check the stop flag.
            AcceptConnectionListener.Stop();
            _shouldStop = true;
        }

        public void Start()
        {
            ConnectionThread = new TrackedThread(AcceptConnections);
            ConnectionThread.Name = "Nuuo TCP Meta Data Accept Connection";
            ConnectionThread.Start();
            DataThread = new TrackedThread(ProcessData);
            DataThread.Name = "Nuuo TCP Meta Data Process Data";
            DataThread.Start();
        }

        public void ProcessData()
        {
            while (!_shouldStop)
            {
                // The mutex is held for the whole pass over all clients, so accepting and queuing
                // wait until the pass ends.
                if (ClientListMutex.WaitOne())
                {
                    foreach (ServerClientInformation client in Clients)
                    {
                        try
                        {
                            // is the socket still connected?
                            if (!client.ClientSocket.Connected)
                            {
                                client.ClientSocket.Close();
                                // The loop breaks right after removing the client, because
                                // changing the list during foreach would make the enumerator
                                // throw. Other clients are served on the next pass.
                                Clients.Remove(client);
                                break;
                            }

                            // are there new notifications we need to send?
                            if (client.Notifications.Count() > 0)
                            {
                                // Only the oldest notification is sent per client per pass, so a
                                // client with 5 queued needs 5 passes.
                                NetworkClientNotification notification = client.Notifications[0];

                                // construct message
                                String strData;
                                strData = "";

                                strData += "<detection>";
                                // Each value is XML-escaped, and null becomes empty. A plate of
                                // A<B is sent as A&lt;B.
                                strData += "<plate>" + XmlText(notification.Detection.NumberPlate) + "</plate>";
                                strData += "<cameraname>" + XmlText(notification.Detection.CameraName) + "</cameraname>";
                                strData += "<servername>" + XmlText(notification.Detection.LPRServerName) + "</servername>";
                                strData += "</detection>";

                                // write it out to client
                                Byte[] byteData = GetBytes(strData);
                                client.ClientStream.Write(byteData, 0, byteData.Length);

                                // remove notification
                                client.Notifications.RemoveAt(0);
                            }

                            // there are new pieces of information from the client
                            if (client.ClientStream.DataAvailable)
                            {
                                NetworkClientConfiguration receivedConfiguration = new NetworkClientConfiguration();
                            }
                        }
                        catch (Exception err)
                        {
                            // A failure with one client is logged and the loop moves on to the
                            // next client.
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, err.Message, err);
                        }
                    }
                    ClientListMutex.ReleaseMutex();
                }

                // The 1 ms pause releases the CPU, and the mutex is released before it, so the
                // other threads can take it between passes.
                Thread.Sleep(1);
            }
        }

        public void AcceptConnections()
        {
            try
            {
                AcceptConnectionListener = new TcpListener(IPAddress.Any, ListeningPort);
                AcceptConnectionListener.Start();
            }
            catch (Exception err)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, err.Message, err);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to open the socket for accepting connection for the Nuuo clients.");
                // If the port cannot be opened, the accept thread ends and no client can ever
                // connect.
                return;
            }

            while (!_shouldStop)
            {
                try
                {
                    // Blocks until a client connects or the listener is stopped.
                    Socket newConnectedSocket = AcceptConnectionListener.AcceptSocket();

                    ServerClientInformation newClient = new ServerClientInformation();
                    newClient.ClientSocket = newConnectedSocket;
                    // One stream per socket is kept and reused for every write to that client.
                    newClient.ClientStream = new NetworkStream(newConnectedSocket);

                    if (ClientListMutex.WaitOne())
                    {
                        Clients.Add(newClient);

                        ClientListMutex.ReleaseMutex();
                    }
                }
                catch (Exception err)
                {
                    // Errors that arrive after a stop request are not logged.
                    if (!_shouldStop)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, err.Message, err);
                    }
                }
            }

            AcceptConnectionListener.Stop();
        }

        public void AddNewNotification(VehicleOfInterest voi, DetectionResult dr, NuuoNotificationConfig conf)
        {
            if (ClientListMutex.WaitOne())
            {
                NetworkClientNotification newNotification = new NetworkClientNotification();
                // The detection and vehicle are cloned, so later changes by the caller do not
                // alter queued messages.
                newNotification.Detection = ObjectCopier.Clone(dr);
                newNotification.VOI = ObjectCopier.Clone(voi);

                if (newNotification.VerificationRequired)
                {
                    newNotification.VerificationStatus = "unknown";
                }

                // add to each clients pending notifications
                foreach (ServerClientInformation client in Clients)
                {
                    // Only clients connected at this moment receive the notification. All of them
                    // share the same cloned object.
                    client.AddNewNotifications(newNotification);
                }

                ClientListMutex.ReleaseMutex();
            }
        }

        private static string XmlText(object value)
        {
            if (value == null)
            {
                return String.Empty;
            }

            return System.Security.SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// Copies the string's UTF-16 code units in memory order with no byte-order mark, two bytes
        /// per character, so "&lt;plate&gt;" becomes 14 bytes.
        /// </summary>
        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
