/*
 * Keeps one client per configured BVMS POS bridge (DataServerConfig.BoschPOSBridges). Each client
 * owns a queue and a thread that holds a TCP connection to the bridge (ServerName:ServerPort),
 * reconnecting after a failure, and writes every queued text as one line "<port>|<text>" (CRLF
 * terminated, UTF-8). A message that cannot be sent is logged and dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Alerts.Bosch
{
    /// <summary>
    /// Sends text lines to each configured bridge, with one BridgeClient and one background thread
    /// per bridge. Start must run before SendText, which returns false for any bridge GUID not yet
    /// in Clients. SendText only queues a line, and the bridge's thread takes it from the queue and
    /// writes it on its own TCP connection. Clients is shared by all callers and always read or
    /// changed under its lock. RequestStop sets _shouldStop, ends every queue and closes the
    /// connections, which lets each thread leave its loop.
    /// </summary>
    public class BRDBridgeClientManagementClass
    {
        protected class BridgeClient
        {
            public BoschPOSBridgeConfig Config;
            public BlockingCollection<string> Queue = new BlockingCollection<string>();
            /// <summary>
            /// Opened and replaced only by the bridge's own thread; RequestStop may close it from
            /// another thread.
            /// </summary>
            public TcpClient Connection;
            public TrackedThread Thread;
        }

        protected List<BoschPOSBridgeConfig> Bridges;
        protected Dictionary<Guid, BridgeClient> Clients;
        /// <summary>
        /// Volatile so the bridge threads see RequestStop's flag without taking the lock.
        /// </summary>
        private volatile bool _shouldStop;

        public BRDBridgeClientManagementClass(List<BoschPOSBridgeConfig> bridges)
        {
            Bridges = bridges ?? new List<BoschPOSBridgeConfig>();
            Clients = new Dictionary<Guid, BridgeClient>();
        }

        public void Start()
        {
            lock (Clients)
            {
                foreach (BoschPOSBridgeConfig conf in Bridges)
                {
                    // Bridges that already have a client are skipped, so calling Start again only
                    // adds bridges that are new; a GUID listed twice gets one client.
                    if (Clients.ContainsKey(conf.GUID))
                        continue;
                    BridgeClient client = new BridgeClient { Config = conf };
                    client.Thread = new TrackedThread(() => ProcessBridge(client)) { Name = "BVMS Bridge " + conf.ServerName };
                    Clients.Add(conf.GUID, client);
                    client.Thread.Start();
                }
            }
        }

        public void RequestStop()
        {
            _shouldStop = true;
            lock (Clients)
            {
                foreach (BridgeClient client in Clients.Values)
                {
                    // Once the queue is emptied, GetConsumingEnumerable ends, so the bridge thread
                    // leaves its loop instead of waiting for more lines.
                    client.Queue.CompleteAdding();
                    try { client.Connection?.Close(); } catch (Exception) { }
                }
            }
        }

        public BoschPOSBridgeConfig GetBridgeConfig(Guid bridge)
        {
            lock (Clients)
            {
                BridgeClient client;
                return Clients.TryGetValue(bridge, out client) ? client.Config : null;
            }
        }

        /// <summary>
        /// Queues the text for the bridge's port; returns false when the bridge is not configured.
        /// </summary>
        public bool SendText(Guid bridge, int port, string text)
        {
            BridgeClient client;
            lock (Clients)
            {
                if (!Clients.TryGetValue(bridge, out client) || client.Queue.IsAddingCompleted)
                    return false;
            }
            // CR and LF become spaces so each message stays one protocol line; port 3 with "A\nB"
            // is queued as "3|A B".
            client.Queue.Add(port.ToString() + "|" + (text ?? "").Replace("\r", " ").Replace("\n", " "));
            return true;
        }

        private void ProcessBridge(BridgeClient client)
        {
            foreach (string line in client.Queue.GetConsumingEnumerable())
            {
                // Lines still queued when stopping are skipped here rather than sent.
                if (_shouldStop)
                    break;
                try
                {
                    // Connected only reflects the last operation, so a broken link is usually
                    // found when a write throws; the catch then clears it and the next line
                    // reconnects.
                    if (client.Connection == null || !client.Connection.Connected)
                    {
                        client.Connection?.Close();
                        client.Connection = new TcpClient();
                        client.Connection.Connect(client.Config.ServerName, client.Config.ServerPort);
                    }
                    byte[] data = Encoding.UTF8.GetBytes(line + "\r\n");
                    client.Connection.GetStream().Write(data, 0, data.Length);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "BVMS bridge " + client.Config.ServerName + " sent: " + line);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send to BVMS bridge " + client.Config.ServerName + ":" + client.Config.ServerPort + ": " + ex.Message, ex);
                    try { client.Connection?.Close(); } catch (Exception) { }
                    // Null forces a fresh connect for the next queued line.
                    client.Connection = null;
                }
            }
            try { client.Connection?.Close(); } catch (Exception) { }
        }
    }
}
