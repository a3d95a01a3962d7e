/*
 * Accepts TCP connections on a polling thread and wraps each in a SocketServerClientClass with a
 * new session ID. Each new connection is audited, and the client is kept in a list that StopServer
 * and the close handler also change, always under ClientListLockObject. Every 30 seconds, clients
 * that no longer report a connection are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;
using System.Threading;

using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.CDBServer;


namespace LPRCommon.CentralDatabase.CDBServer
{
    public class SocketServerClass
    {
        protected TcpListener ServerListener;
        protected TrackedThread MainThread;
        protected bool bQuit;
        protected ObjectDatabaseBaseClass Database;
        protected CentralDatabaseServerClass CDBServer;
        protected long LastSessionID;
        protected object ClientListLockObject;
        protected List<SocketServerClientClass> ClientList;

        public IPAddress ListenAddress { get; set; }
        public int ListenPort { get; set; }
        /// <summary>
        /// Copies the server's Database now, so it must already be set; ListenPort starts at 6285
        /// until the caller assigns another.
        /// </summary>
        public SocketServerClass(CentralDatabaseServerClass server)
        {
            this.ClientListLockObject = new object();
            this.ClientList = new List<SocketServerClientClass>();
            this.ListenAddress = IPAddress.Any;
            ListenPort = 6285;

            this.CDBServer = server;
            this.Database = this.CDBServer.Database;

            this.LastSessionID = 0;
        }
        public void StartServer()
        {
            this.ServerListener = new TcpListener(ListenAddress, ListenPort);
            this.ServerListener.Start();
            this.bQuit = false;
            this.MainThread = new TrackedThread(new ThreadStart(() => { ServerProcessor(); }));
            this.MainThread.Name = "Socket Server Class";
            this.MainThread.Start();

        }
        /// <summary>
        /// Stops the listener, then shuts down and clears all clients under the lock. The thread
        /// gets four seconds to notice bQuit before it is aborted.
        /// </summary>
        public void StopServer()
        {
            this.bQuit = true;
            this.ServerListener.Stop();
            lock (this.ClientListLockObject)
            {
                foreach (SocketServerClientClass client in ClientList)
                {
                    client.Shutdown();
                }
                this.ClientList.Clear();
            }
            if (!this.MainThread.Join(4000))
            {
                this.MainThread.Abort();
            }
        }
        protected void ServerProcessor()
        {
            DateTime lastclientremovaltime = DateTime.Now;
            while (!this.bQuit)
            {
                try
                {
                    // Polling with Pending and a 100 ms sleep, instead of blocking in Accept, lets
                    // the loop see bQuit.
                    if (this.ServerListener.Pending())
                    {
                        TcpClient client = this.ServerListener.AcceptTcpClient();
                        if (client != null)
                        {
                            //Generate session id

                            DateTime date = DateTime.Now;
                            // The ID is the local time as digits followed by two zeros. A second
                            // connection in the same second formats to the same value and becomes
                            // the last ID plus 1, so IDs always increase; for example, X00 is
                            // followed by X01.
                            long sessionid = long.Parse(date.ToString("yyMMddHHmmss00"));
                            if (sessionid <= this.LastSessionID)
                            {
                                sessionid = this.LastSessionID + 1;
                            }
                            this.LastSessionID = sessionid;

                            SocketServerClientClass sssc = new SocketServerClientClass(client, this.CDBServer, sessionid);
                            sssc.ClientConnectionClosed += new SocketServerClientClass.ConnectionClosedlHandler(Client_ClientConnectionClosed);
                            lock (this.ClientListLockObject)
                            {
                                this.ClientList.Add(sssc);
                            }

                            AuditNetworkAction ana = new AuditNetworkAction(new SessionDetails()
                                {
                                    SessionID = sessionid
                                });
                            ana.Action = AuditBase.AuditActionEnum.NewConnection;
                            ana.SourceIP = client.Client.RemoteEndPoint.ToString();
                            this.CDBServer.Database.RecordAuditDetails(0, "", ana);
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                    // The list is rebuilt keeping only clients whose IsConnected is true.
                    if (lastclientremovaltime.AddSeconds(30) < DateTime.Now)
                    {
                        lastclientremovaltime = DateTime.Now;
                        lock (this.ClientListLockObject)
                        {
                            //Clear out stale connections
                            List<SocketServerClientClass> cl = new List<SocketServerClientClass>();
                            foreach (SocketServerClientClass client in this.ClientList)
                            {
                                if (client.IsConnected)
                                {
                                    cl.Add(client);
                                }
                            }
                            this.ClientList.Clear();
                            this.ClientList = cl;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one pass is logged, and the loop keeps running.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error accepting connection from client:", ex);
                }
            }
        }
        /// <summary>
        /// Raised by a client when its connection closes; it is removed under the same lock used by
        /// pruning and StopServer.
        /// </summary>
        private void Client_ClientConnectionClosed(SocketServerClientClass client)
        {
            lock (this.ClientListLockObject)
            {
                this.ClientList.Remove(client);
            }
        }
    }

}
