/*
 * Runs every camera channel out of process. Each channel is one LPRSingleChannelClient process,
 * started with "--id N --port P --server 127.0.0.1", that connects back to the TCP port this
 * server listens on and sends a first packet carrying its ID. The listener binds that connection
 * to the channel's LPRNetworkClientConnection, which then sends the camera settings over it. One
 * processing thread pumps ProcessIncomingPackets on every channel, which raises the frame, plate,
 * status and error events, and restarts the client process of a channel whose connection has gone
 * dead or whose process has exited. Shutdown asks every client to stop, waits for them, kills
 * those that do not exit, and closes the listener.
 * The client executable is looked for beside this program (ClientExecutable).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Networking;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRServer
{
    public class MultiChannelServer
    {
        /// <summary>
        /// A client that has connected gets this long to send its ID packet.
        /// </summary>
        protected const int FirstPacketTimeoutMilliseconds = 10000;
        /// <summary>
        /// The shortest time between two launches of the same channel's client, so a client that
        /// cannot start is not relaunched in a tight loop.
        /// </summary>
        protected const int MinimumRestartIntervalSeconds = 10;

        protected int Port;
        protected TcpListener Listener;
        protected readonly Dictionary<int, LPRNetworkClientConnection> Channels = new Dictionary<int, LPRNetworkClientConnection>();
        /// <summary>
        /// IDs handed out by GenerateUniqueChannelID; an ID stays taken once issued, so two
        /// cameras starting at the same time never share one.
        /// </summary>
        protected readonly HashSet<int> IssuedIDs = new HashSet<int>();
        protected readonly Dictionary<int, DateTime> LastLaunch = new Dictionary<int, DateTime>();
        protected readonly object ChannelsLock = new object();
        protected TrackedThread ListenThread;
        protected TrackedThread ProcessingThread;
        protected volatile bool bShutdown;

        /// <summary>
        /// Full path of the client program started for each channel. Defaults to
        /// LPRSingleChannelClient.exe in this program's folder.
        /// </summary>
        public string ClientExecutable { get; set; }

        /// <summary>
        /// Address the clients are told to connect to.
        /// </summary>
        public string ServerAddress { get; set; }

        public int ListenPort
        {
            get { return Port; }
        }

        public MultiChannelServer(int port)
        {
            Port = port;
            ServerAddress = "127.0.0.1";
            ClientExecutable = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LPRSingleChannelClient.exe");
        }

        /// <summary>
        /// Binds the port (throws when it is taken, e.g. by another running server) and starts
        /// the listening and processing threads.
        /// </summary>
        public void StartListening()
        {
            bShutdown = false;
            Listener = new TcpListener(IPAddress.Any, Port);
            Listener.Start();
            // With port 0 the system picks a free port; report the real one.
            Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Multichannel server listening on port " + Port.ToString() + ".");

            ListenThread = new TrackedThread(new ThreadStart(ListenLoop));
            ListenThread.Name = "Multichannel server listener";
            ListenThread.Thread.IsBackground = true;
            ListenThread.Start();

            ProcessingThread = new TrackedThread(new ThreadStart(ProcessingLoop));
            ProcessingThread.Name = "Multichannel server processing";
            ProcessingThread.Thread.IsBackground = true;
            ProcessingThread.Start();
        }

        /// <summary>
        /// Returns the lowest ID, from 1, not yet issued.
        /// </summary>
        public int GenerateUniqueChannelID()
        {
            lock (ChannelsLock)
            {
                int id = 1;
                while (IssuedIDs.Contains(id) || Channels.ContainsKey(id))
                    id++;
                IssuedIDs.Add(id);
                return id;
            }
        }

        /// <summary>
        /// Creates the channel's connection object and starts its client process. A second call
        /// for an existing ID does nothing.
        /// </summary>
        public void CreateNewChannel(int id, CameraConfig conf, DataServerConnectionConfig dsconf)
        {
            LPRNetworkClientConnection connection;
            lock (ChannelsLock)
            {
                if (Channels.ContainsKey(id))
                    return;
                connection = new LPRNetworkClientConnection(id, conf, dsconf);
                Channels[id] = connection;
                IssuedIDs.Add(id);
                // Counts as a launch now, so the processing thread does not start a second client
                // before LaunchClient below has set ProcessInfo.
                LastLaunch[id] = DateTime.Now;
            }
            if (connection.StartClientProcess())
                LaunchClient(connection);
        }

        /// <summary>
        /// Returns null when no channel has this ID.
        /// </summary>
        public LPRNetworkClientConnection GetClientConnection(int id)
        {
            lock (ChannelsLock)
            {
                LPRNetworkClientConnection connection;
                return Channels.TryGetValue(id, out connection) ? connection : null;
            }
        }

        public void Shutdown()
        {
            bShutdown = true;
            List<LPRNetworkClientConnection> all;
            lock (ChannelsLock)
            {
                all = Channels.Values.ToList();
            }
            StopClients(all);

            try
            {
                if (Listener != null)
                    Listener.Stop();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Error stopping listener: " + ex.Message, ex);
            }
            if (ListenThread != null)
                ListenThread.Join(2000);
            if (ProcessingThread != null)
                ProcessingThread.Join(2000);
        }

        /// <summary>
        /// Sends Shutdown to each client, gives them five seconds to exit together, then kills
        /// what is left.
        /// </summary>
        protected void StopClients(List<LPRNetworkClientConnection> connections)
        {
            foreach (LPRNetworkClientConnection c in connections)
            {
                try
                {
                    c.Shutdown();
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to send shutdown to channel " + c.ID.ToString() + ": " + ex.Message, ex);
                }
            }
            DateTime deadline = DateTime.Now.AddSeconds(5);
            foreach (LPRNetworkClientConnection c in connections)
            {
                Process p = c.ProcessInfo;
                if (p == null)
                    continue;
                try
                {
                    int wait = Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds);
                    if (!p.WaitForExit(wait))
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Channel " + c.ID.ToString() + " did not exit, killing process " + p.Id.ToString() + ".");
                        p.Kill();
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to stop channel " + c.ID.ToString() + ": " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Starts (or restarts) a channel's client. Setting ProcessInfo gives the client a minute
        /// to connect before the connection counts as dead.
        /// </summary>
        protected void LaunchClient(LPRNetworkClientConnection connection)
        {
            lock (ChannelsLock)
            {
                LastLaunch[connection.ID] = DateTime.Now;
            }
            try
            {
                Process old = connection.ProcessInfo;
                if (old != null && !old.HasExited)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Killing unresponsive channel " + connection.ID.ToString() + " process " + old.Id.ToString() + ".");
                    old.Kill();
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Unable to kill channel " + connection.ID.ToString() + " process: " + ex.Message, ex);
            }

            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = ClientExecutable;
                psi.Arguments = "--id " + connection.ID.ToString() + " --port " + Port.ToString() + " --server " + ServerAddress;
                psi.WorkingDirectory = Path.GetDirectoryName(ClientExecutable);
                psi.UseShellExecute = false;
                connection.ProcessInfo = Process.Start(psi);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Started channel " + connection.ID.ToString() + ": " + psi.FileName + " " + psi.Arguments + " (process " + connection.ProcessInfo.Id.ToString() + ").");
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to start " + ClientExecutable + " for channel " + connection.ID.ToString() + ": " + ex.Message, ex);
            }
        }

        protected void ListenLoop()
        {
            while (!bShutdown)
            {
                TcpClient client;
                try
                {
                    client = Listener.AcceptTcpClient();
                }
                catch (Exception ex)
                {
                    if (!bShutdown)
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Multichannel server stopped accepting: " + ex.Message, ex);
                    return;
                }

                TrackedThread t = new TrackedThread(new ThreadStart(() => { BindClient(client); }));
                t.Name = "Multichannel server new client";
                t.Thread.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>
        /// Reads the client's first packet and hands the connection to the channel with the ID it
        /// names; connections with no packet in time, or an unknown ID, are closed.
        /// </summary>
        protected void BindClient(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = FirstPacketTimeoutMilliseconds;
                LPRNetworkPacket packet = (LPRNetworkPacket)new BinaryFormatter() { Binder = new NetworkTypeBinder() }.Deserialize(stream);
                stream.ReadTimeout = Timeout.Infinite;

                LPRNetworkClientConnection connection = GetClientConnection(packet.ID);
                if (connection == null)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Client connected with unknown channel ID " + packet.ID.ToString() + ", closing it.");
                    client.Close();
                    return;
                }
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Channel " + packet.ID.ToString() + " connected from " + client.Client.RemoteEndPoint.ToString() + ".");
                connection.SetNetworkConnection(client);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to accept client connection: " + ex.Message, ex);
                client.Close();
            }
        }

        protected void ProcessingLoop()
        {
            while (!bShutdown)
            {
                List<LPRNetworkClientConnection> all;
                lock (ChannelsLock)
                {
                    all = Channels.Values.ToList();
                }
                foreach (LPRNetworkClientConnection c in all)
                {
                    if (bShutdown)
                        break;
                    // Several packets may be waiting (frames, status); a few per pass keeps
                    // one busy channel from starving the others.
                    for (int i = 0; i < 8; i++)
                    {
                        c.ProcessIncomingPackets();
                        if (c.IsConnectionDead)
                            break;
                    }
                    CheckChannelAlive(c);
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Restarts a channel whose connection went dead or whose process ended, at most once
        /// every MinimumRestartIntervalSeconds.
        /// </summary>
        protected void CheckChannelAlive(LPRNetworkClientConnection c)
        {
            bool exited = false;
            try
            {
                exited = c.ProcessInfo == null || c.ProcessInfo.HasExited;
            }
            catch (Exception)
            {
                exited = true;
            }
            if (!c.IsConnectionDead && !exited)
                return;

            DateTime last;
            lock (ChannelsLock)
            {
                if (!Channels.ContainsKey(c.ID))
                    return;
                LastLaunch.TryGetValue(c.ID, out last);
            }
            if (DateTime.Now.Subtract(last).TotalSeconds < MinimumRestartIntervalSeconds)
                return;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Warning, "Channel " + c.ID.ToString() + (exited ? " process has exited" : " connection is dead") + ", restarting it.");
            LaunchClient(c);
        }
    }
}
