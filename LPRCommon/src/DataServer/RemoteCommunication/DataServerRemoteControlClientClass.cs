/*
 * Keeps a TCP link to the data server for one client: it logs in with a PIN or with a user name
 * and password, then runs one background thread that sends queued control messages, pings the
 * server about every ten seconds, and reads and dispatches replies. Public request methods only
 * build a DataServerControlMessage, usually with a JSON payload plus its full type name, and
 * append it to a shared list. The thread sends the head of that list and removes it under a lock
 * on the list itself. Each reply's command picks a handler, which checks the payload type name,
 * deserializes it and raises the matching event on that same thread. Connect has to succeed before
 * queued requests go anywhere, and Disconnect asks the thread to stop.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using LPRCommon.Alerts;
using LPRCommon.Config;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using Newtonsoft.Json;

namespace LPRCommon.DataServer.RemoteCommunication
{
    /// <summary>
    /// Messages cross the socket through SendNetworkPacket and GetNetworkPacket; this class adds
    /// the login, the outgoing queue, the keep-alive timing and the dispatch of replies to events.
    /// </summary>
    public class DataServerRemoteControlClientClass : DataServerCommunicationBaseClass
    {
		// Events that can be subscribed to
		public delegate void NewDetectionResultCallback(NewDetectionClass dr);
		public delegate void LogMessageCallback(LogMessageDetailsClass logmessage);
        public delegate void SystemStatusCallback(SystemStatusClass status);
        public delegate void ConnectionStatusCallback(ConnectionStatusEnum status);
        public delegate void SystemStatisticsCallback(SystemStatisticsClass systemstats);
        public delegate void DataserverClientSetupInformationCallback(DataServerClientSetupInformationClass setup_info);
        public delegate void DataserverConfigurationCallback(DataServerConfig config);
        public delegate void NewVehicleAlertCallback(NetworkClientNotification notification);
        public delegate void VehicleAlertUpdateCallback(LPRCommon.Database.VehicleVerificationDetails vvd);
        public delegate void ReportDataReceivedCallback(ReportDataResponseClass report_data);
        public delegate void PermissionDeniedCallback(PermissionDeniedResponseClass report_data);
        public delegate void ClientConfigurationCallback(ClientStartupInformationClass clientconfig);
        public delegate void CameraListCallback(CameraListClass cameralist);
        public delegate void VehicleIgnoreListCallback(VehicleIgnoreListClass cameralist);
        public delegate void UpdateIgnoreVehicleCallback(VehicleIgnoreListClass.IgnoreVehicle vehicle);
        /// <summary>
        /// Apart from ConnectionStatusEvent, which Connect and Disconnect also raise on the
        /// caller's thread, every event here is raised on the data thread from inside ProcessData.
        /// A subscriber therefore runs on that thread, and while it runs no queued message is sent
        /// and no reply is read.
        /// </summary>
        public event NewDetectionResultCallback NewDetection;
        public event LogMessageCallback NewLogMessage;
        public event SystemStatusCallback SystemStatusUpdate;
        public event ConnectionStatusCallback ConnectionStatusEvent;
        public event SystemStatisticsCallback SystemStatistics;
        public event DataserverClientSetupInformationCallback DataserverClientSetupInformation;
        public event DataserverConfigurationCallback DataServerConfiguration;
        public event NewVehicleAlertCallback NewVehicleAlert;
        public event VehicleAlertUpdateCallback NewVehicleAlertUpdate;
        public event ReportDataReceivedCallback ReportDataReceived;
        public event PermissionDeniedCallback PermissionDenied;
        public event ClientConfigurationCallback ClientConfigurationInformation;
        public event CameraListCallback CameraList;
        public event VehicleIgnoreListCallback VehicleIgnoreListReceived;
        public event UpdateIgnoreVehicleCallback UpdateIgnoreVehicleReceived;

        /// <summary>
        /// Connect replaces this with a new TcpClient on every call. The data thread reads and
        /// writes it, and closes it on each path where it decides the link is lost.
        /// </summary>
        protected System.Net.Sockets.TcpClient TcpClientConnection;
        /// <summary>
        /// ProcessData checks this at the top of every pass. Disconnect sets it to ask the thread
        /// to stop, and the thread sets it itself before leaving on a lost link.
        /// </summary>
        protected bool EndThread;
        /// <summary>
        /// Outgoing messages in first-in, first-out order. The list object is also the Monitor
        /// lock: SendDataServerMessage holds it while appending, and ProcessData holds it while reading
        /// and while removing the head.
        /// </summary>
        protected List<DataServerControlMessage> DataServerMessages;
        protected object DataServerMessagesLock;
        protected TrackedThread DataThread;
        /// <summary>
        /// Time the data thread last queued its own ping. A new ping is queued once more than 10
        /// seconds have passed since this value.
        /// </summary>
        protected DateTime LastPingTime;
        /// <summary>
        /// Refreshed by every reply the thread reads, whatever its command, and by ProcessPing. If
        /// more than 30 seconds pass without any reply at a ping check, the thread closes the link.
        /// </summary>
        protected DateTime LastPingResponseTime;
        /// <summary>
        /// These four values are copied into RealtimeMonitoringParameters each time
        /// StartRealtimeMonitoring runs, so a change only reaches the server with the next start
        /// request.
        /// </summary>
        public int MonitoringImageScalePercentage { get; set; }
        public int MonitoringImageQualityPercentage { get; set; }
        public int MonitoringImageWidth { get; set; }
        public int MonitoringImageHeight { get; set; }

        /// <summary>
        /// Connect, Disconnect and the data thread raise ConnectionStatusEvent after each change
        /// they make. A direct assignment through this public setter raises nothing.
        /// </summary>
        public ConnectionStatusEnum ConnectionStatus { get; set; }

        /// <summary>
        /// In this class, connecting is set at the start of Connect, and connected once the login
        /// details have been written. Disconnect and a failed login write both set disconnected,
        /// and connectionlost is set when the data thread gives up the link. This class never sets
        /// unknown or not_available.
        /// </summary>
        public enum ConnectionStatusEnum
        {
            unknown,
            connecting,
            connected,
            disconnected,
            connectionlost,
            not_available,
        };
        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor, set default values.
        /// </summary>
        public DataServerRemoteControlClientClass()
        {
            // Defaults are 50 percent quality, 25 percent scale, and a width and height of 0. All
            // four are sent as they stand with the next StartRealtimeMonitoring.
            this.MonitoringImageQualityPercentage = 50;
            this.MonitoringImageScalePercentage = 25;
            this.MonitoringImageWidth = 0;
            this.MonitoringImageHeight = 0;
            // The list is created here, so requests can be queued before Connect. Anything queued
            // that early is written only after the login, once the data thread starts draining the
            // list.
            this.DataServerMessages = new List<DataServerControlMessage>();
            // Both ping clocks start at construction. ProcessData sets LastPingTime again when it
            // starts, and LastPingResponseTime stays as set here until the first reply or server
            // ping arrives.
            this.LastPingTime = DateTime.Now;
            this.LastPingResponseTime = DateTime.Now;
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Try to connect to data server.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool Connect(string server, int port, string pin)
        {
            // Subscribers see connecting before the socket is opened. If the TCP connect then
            // throws a SocketException, the method logs it and returns false.
            ConnectionStatus = ConnectionStatusEnum.connecting;
            ConnectionStatusEvent?.Invoke(ConnectionStatus);
            // Create new TCP connection
            this.TcpClientConnection = new System.Net.Sockets.TcpClient();
            try
            {
                // TcpClient.Connect blocks the caller until the TCP handshake completes or fails.
                // Only SocketException is caught here, so any other exception from this call
                // reaches the caller.
                this.TcpClientConnection.Connect(server, port);
            }
            catch (System.Net.Sockets.SocketException se)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to Data Server:" + se.Message);
                return false;
            }
            // The login message and the data thread are only set up when the socket reports itself
            // connected after Connect returns.
            if (this.TcpClientConnection.Connected)
            {
                try
                {
                    // Send message with the pin
                    DataServerControlMessage scMessage = new DataServerControlMessage();
                    // The login is written straight to the socket with SendNetworkPacket instead
                    // of through the queue. The data thread that drains the queue has not started
                    // yet, so this message is always the first one the server receives.
                    scMessage.Command = DataServerControlMessage.CommandEnum.clientdetails;
                    scMessage.JsonType = typeof(ClientDetailsClass).ToString();
                    ClientDetailsClass clientdetails = new ClientDetailsClass();
                    // A PIN login always uses the fixed client name "Pin User" and carries only
                    // the PIN. Username and Password are not assigned.
                    clientdetails.ClientName = "Pin User";
                    clientdetails.Pin = pin;
                    string JsonData = JsonConvert.SerializeObject(clientdetails);
                    scMessage.JsonData = JsonData.ToString();
                    SendNetworkPacket(scMessage, TcpClientConnection);
                }
                catch (Exception ex)
                {
                    // If the login write fails, subscribers see disconnected and the method
                    // returns false before any thread has been created.
                    ConnectionStatus = ConnectionStatusEnum.disconnected;
                    ConnectionStatusEvent?.Invoke(ConnectionStatus);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                    return false;
                }
                // Start the data server tread 
                this.EndThread = false;
                DataThread = new TrackedThread(new ThreadStart(ProcessData));
                DataThread.Name = "Data Server control thread";
                DataThread.Start();
                // In this overload connected is raised after the thread starts. Neither overload
                // waits for the server to accept the login before it reports connected.
                ConnectionStatus = ConnectionStatusEnum.connected;
                ConnectionStatusEvent?.Invoke(ConnectionStatus);
            }
            return true;
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Connect using credentials
        /// </summary>
        /// <param name="server"></param>
        /// <param name="port"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool Connect(string server, int port, string username, string password)
        {
            ConnectionStatus = ConnectionStatusEnum.connecting;
            ConnectionStatusEvent?.Invoke(ConnectionStatus);
            // Create new TCP connection
            this.TcpClientConnection = new System.Net.Sockets.TcpClient();
            try
            {
                // This overload runs the same steps as the PIN overload: raise connecting, open
                // the socket, write the login directly, then report connected and start the
                // thread.
                this.TcpClientConnection.Connect(server, port);
            }
            catch (System.Net.Sockets.SocketException se)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to connect to Data Server:" + se.Message);
                return false;
            }
            if (this.TcpClientConnection.Connected)
            {
                try
                {
                    // Now inform the data server and send the username and password
                    DataServerControlMessage scMessage = new DataServerControlMessage();
                    scMessage.Command = DataServerControlMessage.CommandEnum.clientdetails;
                    scMessage.JsonType = typeof(ClientDetailsClass).ToString();
                    ClientDetailsClass clientdetails = new ClientDetailsClass();
                    // The user name fills both ClientName and Username, the password is sent as
                    // given inside the JSON payload, and SoftwareVersion is always an empty
                    // string.
                    clientdetails.ClientName = username;
                    clientdetails.Username = username;
                    clientdetails.Password = password;
                    clientdetails.SoftwareVersion = "";
                    string JsonData = JsonConvert.SerializeObject(clientdetails);
                    scMessage.JsonData = JsonData.ToString();
                    SendNetworkPacket(scMessage, TcpClientConnection);
                }
                catch (Exception ex)
                {
                    ConnectionStatus = ConnectionStatusEnum.disconnected;
                    ConnectionStatusEvent?.Invoke(ConnectionStatus);
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                    return false;
                }
                this.EndThread = false;
                // Unlike the PIN overload, connected is raised here before the data thread starts.
                ConnectionStatus = ConnectionStatusEnum.connected;
                ConnectionStatusEvent?.Invoke(ConnectionStatus);
                // Start the data server tread 
                DataThread = new TrackedThread(new ThreadStart(ProcessData));
                DataThread.Name = "Data Server control thread";
                DataThread.Start();
            }
            return true;
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Order the data server to disconnect also
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            // Stopping is cooperative. ProcessData checks EndThread only at the top of each pass,
            // so the thread first finishes its current send, read and event handlers.
            this.EndThread = true;
            if (DataThread != null)
            {
                // Waits up to 5000 ms for the thread to leave its loop and calls Abort on it if it
                // has not.
                if (!DataThread.Join(5000))
                    DataThread.Abort();
            }
            TcpClientConnection?.Close();
            // disconnected is raised in every case, including when the thread had already ended on
            // its own and reported connectionlost.
            ConnectionStatus = ConnectionStatusEnum.disconnected;
            ConnectionStatusEvent?.Invoke(ConnectionStatus);
            return true;
        }


        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Command the data server to start sending key status parameters.
        /// </summary>
        public void StartRealtimeMonitoring()
        {
            // The four current monitoring values go out as RealtimeMonitoringParameters JSON. The
            // type name is put in JsonType so the receiver can choose the matching deserializer.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.startrealtimemonitoring;
            try
            {
                RealtimeMonitoringParameters rmp = new RealtimeMonitoringParameters();
                rmp.ImageScalingPercentage = this.MonitoringImageScalePercentage;
                rmp.ImageQualityPercentage = this.MonitoringImageQualityPercentage;
                rmp.ImageWidth = this.MonitoringImageWidth;
                rmp.ImageHeight = this.MonitoringImageHeight;
                scMessage.JsonType = typeof(RealtimeMonitoringParameters).ToString();
                var JsonData = JsonConvert.SerializeObject(rmp);
                scMessage.JsonData = JsonData.ToString();
            }
            catch (Exception ex)
            {
                // If building the payload throws, the error is logged as critical. The command is
                // still queued, with whatever JsonType and JsonData had already been set.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error in setting parameters.", ex);
            }
            SendDataServerMessage(scMessage);
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Stop receiving status information
        /// </summary>
        public void StopRealtimeMonitoring()
        {
            // Stop monitoring, start alerts and stop alerts each send only a command, with no
            // JsonType or JSON payload.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.stoprealtimemonitoring;
            SendDataServerMessage(scMessage);
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Start receiving LPR alerts from the data server
        /// </summary>
        public void StartReceivingAlerts()
        {
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.startreceivingalerts;
            SendDataServerMessage(scMessage);
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Stop receiving LPR alerts from the data server
        /// </summary>
        public void StopReceivingAlerts()
        {
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.stopreceivingalerts;
            SendDataServerMessage(scMessage);
        }


        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Check if client is connected.
        /// </summary>
        /// <returns></returns>
        protected bool IsConnected()
        {
            // Three checks, in order: a TcpClient exists, it reported connected on its last
            // operation, and a 1 microsecond Poll does not show the socket as readable with
            // nothing to read.
            if (TcpClientConnection == null)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "TcpClientConnect is null.");
                return false;
            }
            if (TcpClientConnection.Connected == false)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "TcpClientConnection.Connected is false.");
                return false;
            }
            try
            {
                // Poll with SelectRead is true when data is waiting or when the peer has closed.
                // Data waiting gives Available above 0, so the result is true. A closed peer gives
                // Available == 0, so the result is false. Nothing pending makes Poll false, so the
                // result is true.
                return !((TcpClientConnection.Client.Poll(1, System.Net.Sockets.SelectMode.SelectRead) && (TcpClientConnection.Client.Available == 0)));
            }
            catch (System.Net.Sockets.SocketException)
            {
                // A socket error raised during the check counts as not connected.
                return false;
            }
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Thread that runs and handles data server messages.
        /// </summary>
        public void ProcessData()
        {
            // Resetting the clock when the thread starts means the first ping goes out roughly ten
            // seconds after the thread begins.
            LastPingTime = DateTime.Now;
            try
            {
                // Each pass can ping, then sends at most one queued message, tries to read one
                // reply and dispatch it, and sleeps 1 ms. A backlog of N queued messages therefore
                // takes at least N passes to clear.
                while (this.EndThread == false)
                {
                    // Send ping if needed
                    if ((DateTime.Now.Subtract(LastPingTime)).TotalSeconds > 10)
                    {
                        // TcpClient.Connected reflects the most recent socket operation, so this
                        // check only notices a failure that an earlier send or read has already
                        // hit.
                        if (this.TcpClientConnection.Connected == false)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Connection closed.");
                            TcpClientConnection.Close();
                            EndThread = true;
                            ConnectionStatus = ConnectionStatusEnum.connectionlost;
                            ConnectionStatusEvent?.Invoke(ConnectionStatus);
                            break;
                        }
                        // With no replies after time 0, pings are queued near t=10 and t=20. The
                        // check just after t=30 finds more than 30 seconds since the last reply,
                        // so it closes the socket, ends the thread and raises connectionlost.
                        if ((DateTime.Now.Subtract(LastPingResponseTime)).TotalSeconds > 30)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "No ping response and connection closed.");
                            TcpClientConnection.Close();
                            EndThread = true;
                            ConnectionStatus = ConnectionStatusEnum.connectionlost;
                            ConnectionStatusEvent?.Invoke(ConnectionStatus);
                            break;
                        }
                        // The ping is queued, not written directly, so it goes out in order after
                        // anything already waiting. It is written later in this same pass if the
                        // queue was empty.
                        try
                        {
                            DataServerControlMessage scMessage = new DataServerControlMessage();
                            scMessage.Command = DataServerControlMessage.CommandEnum.ping;
                            SendDataServerMessage(scMessage);
                            this.LastPingTime = DateTime.Now;
                        }
                        catch (Exception e)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Failed in sending ping to data server, connection aborted.", e);
                            TcpClientConnection.Close();
                            EndThread = true;
                            ConnectionStatus = ConnectionStatusEnum.connectionlost;
                            ConnectionStatusEvent?.Invoke(ConnectionStatus);
                            break;
                        }
                    }
                    try
                    {
                        DataServerResponseMessage dsResponseMessage;
                        // Check if any messages need to be send to server
                        DataServerControlMessage message = null;
                        if (DataServerMessages.Count() > 0 && System.Threading.Monitor.TryEnter(DataServerMessages, 250))
                        {
                            message = DataServerMessages[0];
                            System.Threading.Monitor.Exit(DataServerMessages);
                        }
                        if (message != null)
                        {
                            try
                            {
                                // If the stream reports that it cannot write, the message stays at
                                // the head and is tried again on the next pass.
                                if (TcpClientConnection.GetStream().CanWrite)
                                {
                                    SendNetworkPacket(message, TcpClientConnection);
                                    // only remove the message when the list is not locked
                                    if (System.Threading.Monitor.TryEnter(DataServerMessages, 500))
                                    {
                                        DataServerMessages.RemoveAt(0);
                                        System.Threading.Monitor.Exit(DataServerMessages);
                                    }
                                }
                                else
                                {
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unable to write data to socket");
                                }
                            }
                            catch (Exception e)
                            {
                                // Any failure while writing a queued message is treated as a lost
                                // link: the socket is closed, the loop ends and connectionlost is
                                // raised.
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Failed in sending control message", e);
                                TcpClientConnection.Close();
                                EndThread = true;
                                ConnectionStatus = ConnectionStatusEnum.connectionlost;
                                ConnectionStatusEvent?.Invoke(ConnectionStatus);
                                break;
                            }
                        }
                        // Check for received message from data server
                        dsResponseMessage = GetNetworkPacket<DataServerResponseMessage>(TcpClientConnection);

                        // The stopwatch is only used for vehicle alerts. It measures
                        // ProcessCameraVehicleAlert together with every NewVehicleAlert subscriber
                        // and logs the result at debug level.
                        MicroStopwatch stopwatch = new MicroStopwatch();
                        // A null result means no reply was read on this pass, and dispatch is
                        // skipped. Any reply that is not null, whatever its command, restarts the
                        // 30 second no-response clock.
                        if (dsResponseMessage != null)
                        {
                            LastPingResponseTime = DateTime.Now;
                            // Commands without a case here fall through and are ignored. Each
                            // handler runs to completion on this thread before the loop starts its
                            // next pass.
                            switch (dsResponseMessage.Command)
                            {
                                case DataServerResponseMessage.CommandEnum.ping:
                                    // A ping from the server is answered by queueing a ping back,
                                    // separately from the client's own ten-second pings.
                                    ProcessPing(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.logmessage:
                                    ProcessLogMessage(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.newdetection:
                                    ProcessNewDetection(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.systemstatus:
                                    ProcessSystemStatus(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.camerastatistics:
                                    ProcessCameraStatistics(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.dataserverclientinformation:
                                    ProcessCameraDataserverClientInformation(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.vehiclealert:
                                    stopwatch.Reset();
                                    stopwatch.Start();
                                    ProcessCameraVehicleAlert(dsResponseMessage);
                                    stopwatch.Stop();
                                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Alert process time:" + stopwatch.ElapsedMilliseconds.ToString());
                                    break;
                                case DataServerResponseMessage.CommandEnum.vehiclealertupdate:
                                    ProcessVehicleAlertUpdate(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.searchresult:
                                    ProcessSearchResult(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.dataserverconfiguration:
                                    ProcessDataServerConfiguration(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.reportdata:
                                    ProcessReportData(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.permissiondenied:
                                    ProcessPermissionDenied(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.clientstartupinformation:
                                    ProcessClientStartupInformation(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.cameralist:
                                    ProcessCameraList(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.ignorevehiclelist:
                                    ProcessVehicleIgnoreList(dsResponseMessage);
                                    break;
                                case DataServerResponseMessage.CommandEnum.updateignorevehiclestatus:
                                    ProcessUpdateIgnoreVehicleStatus(dsResponseMessage);
                                    break;
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        // An exception from reading or from a handler is logged here and the loop
                        // goes on to the next pass. One failed packet does not end the thread or
                        // change ConnectionStatus.
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, e.Message, e);
                    }
                    // Give up some resources
                    Thread.Sleep(1); 
                } // End of thread
            }
            catch (Exception e)
            {
                // An exception that reaches this outer catch ends the thread. Only the three
                // lost-link paths above raise connectionlost.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in process data thread:" + e.Message, e);
            }
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// This function adds the message to the list of messages that are sent to the data server when possible.
        /// </summary>
        /// <param name="msg"></param>
        protected void SendDataServerMessage(DataServerControlMessage msg)
        {
            // Waits at most 250 ms for the list lock that ProcessData takes while removing the
            // head. On a timeout the message is not queued, nothing is logged, and the caller is
            // not told.
            if (System.Threading.Monitor.TryEnter(DataServerMessages, 250))
            {
                try
                {
                    // Messages are appended at the end and ProcessData always takes index 0, so
                    // requests reach the server in the order they were queued.
                    DataServerMessages.Add(msg);
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable add data server message to list to be sent.", ex);
                }
                System.Threading.Monitor.Exit(DataServerMessages);
            }
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Get a copy of the dataserver configuration
        /// </summary>
        public void GetDataServerConfiguration()
        {
            // Nothing is returned here. The reply comes back later as a dataserverconfiguration
            // message and is delivered through the DataServerConfiguration event.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.getconfiguration;
            SendDataServerMessage(scMessage);
        }
        
        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Update the data server configuration.
        /// </summary>
        public void UpdateDataServerConfiguration(DataServerConfig config)
        {
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.updateconfiguration;
            scMessage.JsonType = typeof(DataServerConfigurationClass).ToString();
            DataServerConfigurationClass cfg = new DataServerConfigurationClass();

            // The config travels as XML inside JSON. XmlSerializer writes indented XML into a
            // string, that string becomes XMLData of a DataServerConfigurationClass, and that
            // object is then serialized to JSON. ProcessDataServerConfiguration unwraps the same
            // two layers in reverse.
            string xmlstring;
            using (StringWriter writer = new StringWriter())
            {
                using (XmlTextWriter xmlwrite = new XmlTextWriter(writer))
                {
                    xmlwrite.Formatting = System.Xml.Formatting.Indented;
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(DataServerConfig));
                    xmlSerializer.Serialize(xmlwrite, config);
                    // Closing the XmlTextWriter flushes it, so the StringWriter holds the complete
                    // document before ToString is read below.
                    xmlwrite.Close();
                }
                cfg.XMLData = writer.ToString();
            }
            string JsonData = JsonConvert.SerializeObject(cfg);
            scMessage.JsonData = JsonData.ToString();
            SendDataServerMessage(scMessage);
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Request data server to shutdown
        /// </summary>
        public void ShutdownDataServer()
        {
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.shutdown;
            SendDataServerMessage(scMessage);
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Order the server to update their verification list
        /// </summary>
        /// <param name="config"></param>
        public void SendVehicleVerificationUpdate(DataServerConfig config)
        {
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.updateconfiguration;
            scMessage.JsonType = typeof(DataServerConfigurationClass).ToString();
            DataServerConfigurationClass cfg = new DataServerConfigurationClass();
            string JsonData = JsonConvert.SerializeObject(cfg);
            scMessage.JsonData = JsonData.ToString();
            SendDataServerMessage(scMessage);
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Send alert verification and notification from the client user
        /// </summary>
        /// <param name="VerificationID"></param>
        /// <param name="VerificationNotification"></param>
        /// <param name="Accept"></param>
        public void SendAlertUpdate(long VerificationID, string VerificationNotification, bool Accept)
        {
            // Accept becomes Confirmed, while VerificationID and VerificationNotification are
            // passed on unchanged. Nothing here checks that the ID matches an alert this client
            // received.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.vehiclealertverification;
            scMessage.JsonType = typeof(VehicleAlertVerificationClass).ToString();
            VehicleAlertVerificationClass cfg = new VehicleAlertVerificationClass();
            cfg.Confirmed = Accept;
            cfg.VerificationID = VerificationID;
            cfg.VerificationNotification = VerificationNotification;
            string JsonData = JsonConvert.SerializeObject(cfg);
            scMessage.JsonData = JsonData.ToString();
            SendDataServerMessage(scMessage);
        }

        // -----------------------------------------------------------------------------------------
        /// <summary>
        /// Request report from the Dataserver
        /// </summary>
        /// <param name="req"></param>
        public void RequestReport(ReportDataRequestClass req)
        {
            // The caller's request object is serialized as it is. Results come back as a
            // reportdata reply and are raised through ReportDataReceived.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.reportrequest;
            scMessage.JsonType = typeof(ReportDataRequestClass).ToString();
            string JsonData = JsonConvert.SerializeObject(req);
            scMessage.JsonData = JsonData.ToString();
            SendDataServerMessage(scMessage);
        }

        // ---------------------------------------------------------------------------------------------
        /// <summary>
        /// Tell the data server that a new detection has been made.
        /// </summary>
        /// <param name="newdet"></param>
        public void SendDetectionResultToDataServer(NewDetectionClass newdet)
        {
            // Sends a detection from this side using the same newdetection command and type name
            // that ProcessNewDetection accepts on the way in.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.newdetection;
            scMessage.JsonType = typeof(NewDetectionClass).ToString();
            var JsonData = JsonConvert.SerializeObject(newdet);
            scMessage.JsonData = JsonData.ToString();
            SendDataServerMessage(scMessage);
        }

        // ---------------------------------------------------------------------------------------------
        /// <summary>
        /// Instruct the camera system to auto focus all its camera cameras.
        /// </summary>
        public void SendAutofocusRequest()
        {
            // Tell the data server to autofocus all cameras.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            // This uses the general cameraconfiguration command. The action requested is selected
            // by the UpdateCommand field inside the payload, not by the command itself.
            scMessage.Command = DataServerControlMessage.CommandEnum.cameraconfiguration;
            scMessage.JsonType = typeof(CameraUpdateRequestClass).ToString();
            CameraUpdateRequestClass cur = new CameraUpdateRequestClass();
            cur.UpdateCommand = CameraUpdateRequestClass.CameraUpdateCommandEnum.AutofocusAllCameras;
            string JsonData = JsonConvert.SerializeObject(cur);
            scMessage.JsonData = JsonData.ToString();
            SendDataServerMessage(scMessage);
        }

        /// <summary>
        /// The list comes back as a cameralist reply, which ProcessCameraList raises through
        /// CameraList.
        /// </summary>
        public void SendCameraListRequest()
        {
            // Tell the data server to send a camera list to the client
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.cameralist;
            SendDataServerMessage(scMessage);
        }

        /// <summary>
        /// The server answers with an ignorevehiclelist reply, which ProcessVehicleIgnoreList
        /// raises as VehicleIgnoreListReceived.
        /// </summary>
        public void RequestIgnoreVehicleList()
        {
            // Tell the data server to send the ignore vehicle list
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.ignorevehiclelistrequest;
            SendDataServerMessage(scMessage);
        }

        /// <summary>
        /// Sends one changed entry. The answer arrives as updateignorevehiclestatus and carries
        /// either the updated entry or a ReplyStatusMessageClass, whose message is logged as an
        /// error.
        /// </summary>
        public void UpdateIgnoreVehicle(VehicleIgnoreListClass.IgnoreVehicle vehicle)
        {
            // Send update to system
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.updateignorevehicle;
            scMessage.JsonType = typeof(VehicleIgnoreListClass.IgnoreVehicle).ToString();
            string jsonConfig = JsonConvert.SerializeObject(vehicle);
            scMessage.JsonData = jsonConfig.ToString();
            SendDataServerMessage(scMessage);
        }
        // ---------------------------------------------------------------------------------------------
        // Private methods
        // ---------------------------------------------------------------------------------------------
        
        // Process a vehicle ignore if received from the system
        // This is used for color coding detections on this client
        private void ProcessVehicleIgnoreList(DataServerResponseMessage msg)
        {
            // Data server is sending the list of vehicles to ignore
            if (msg.JsonType == typeof(VehicleIgnoreListClass).ToString())
            {
                // Like every handler below, this drops a payload silently when its JsonType is not
                // exactly the expected full type name. Deserialization errors, and exceptions
                // thrown by subscribers, are caught and logged here.
                try
                {
                    // De serialize the json string into object.
                    VehicleIgnoreListClass ignore_vehicle_list = null;
                    ignore_vehicle_list = JsonConvert.DeserializeObject<VehicleIgnoreListClass>(msg.JsonData);
                    //Invoke the callbacks.
                    if (ignore_vehicle_list != null)
                    {
                        VehicleIgnoreListReceived?.Invoke(ignore_vehicle_list);
                    }
                }

                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process ignore vehicle list received.", ex);
                }
            }
        }

        // Process a update to the vehicle ignore list
        private void ProcessUpdateIgnoreVehicleStatus(DataServerResponseMessage msg)
        {
            // Data server is sending an updated vehicle to ignore
            if (msg.JsonType == typeof(VehicleIgnoreListClass.IgnoreVehicle).ToString())
            {
                // Here the payload type decides the outcome. An IgnoreVehicle payload is raised to
                // subscribers, and a ReplyStatusMessageClass payload is treated as a refusal.
                try
                {
                    // De serialize the json string into object.
                    VehicleIgnoreListClass.IgnoreVehicle ignore_vehicle_update = null;
                    ignore_vehicle_update = JsonConvert.DeserializeObject<VehicleIgnoreListClass.IgnoreVehicle>(msg.JsonData);
                    //Invoke the callbacks.
                    if (ignore_vehicle_update != null)
                    {
                        UpdateIgnoreVehicleReceived?.Invoke(ignore_vehicle_update);
                    }
                }

                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process update ignore vehicle status.", ex);
                }
            }
            else if (msg.JsonType == typeof(ReplyStatusMessageClass).ToString())
            {
                // This branch has no try of its own. A payload that fails to deserialize here is
                // caught and logged by the per-pass catch in ProcessData.
                ReplyStatusMessageClass rsm = JsonConvert.DeserializeObject<ReplyStatusMessageClass>(msg.JsonData);
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error updating vehicle: " + rsm.Message);
            }
        }

        // Process a ping response from the Data server
        protected void ProcessPing(DataServerResponseMessage msg)
        {
            // The data server expects a ping back as well
            DataServerControlMessage scMessage = new DataServerControlMessage();
            // The answering ping is queued, so it waits behind any earlier messages before it
            // reaches the server.
            scMessage.Command = DataServerControlMessage.CommandEnum.ping;
            SendDataServerMessage(scMessage);
            // just note the time we got a response
            LastPingResponseTime = DateTime.Now;
        }

        // Process a data serverer response that contains a new detection
        protected void ProcessNewDetection(DataServerResponseMessage msg)
        {
            // Now check the type of packet, right now only supports new detections
            if (msg.JsonType == typeof(NewDetectionClass).ToString())
            {
                // NewDetection subscribers run inside this try. An exception one of them throws is
                // logged as a failed detection and does not reach the loop.
                try
                {
                    // De serialize the json string into object.
                    NewDetectionClass det = null;
                    det = JsonConvert.DeserializeObject<NewDetectionClass>(msg.JsonData);
                    //Invoke the callbacks.
                    if (det != null)
                    {
                        NewDetection?.Invoke(det);
                    }
                }

                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process new detection.", ex);
                }
            }
        }

        // Process a log message response from the data server
        protected void ProcessLogMessage(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(LogMessageDetailsClass).ToString())
            {
                // Server log entries are only passed on to NewLogMessage subscribers. They are not
                // written through the local GlobalErrorHandler.
                try
                {
                    // De serialize the json string into object,
                    LogMessageDetailsClass lmd = null;
                    lmd = JsonConvert.DeserializeObject<LogMessageDetailsClass>(msg.JsonData);
                    //Invoke the callbacks.
                    if (lmd != null)
                    {
                        NewLogMessage?.Invoke(lmd);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process log message.", ex);
                }
            }
        }

        // Process a system status message from the server
        protected void ProcessSystemStatus(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(SystemStatusClass).ToString())
            {
                // A status reply that deserializes to null is ignored, and SystemStatusUpdate is
                // not raised for it.
                try
                {
                    // De serialize the json string into object,
                    SystemStatusClass status = JsonConvert.DeserializeObject<SystemStatusClass>(msg.JsonData);
                    //Invoke the callbacks.
                    if (status != null)
                    {
                        SystemStatusUpdate?.Invoke(status);
                    }
                }

                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process system status message.", ex);
                }
            }
        }

        // Process a search result from the server
        private void ProcessSearchResult(DataServerResponseMessage msg)
        {
        }

        // Process a vehicle alert update
        private void ProcessVehicleAlertUpdate(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(LPRCommon.Database.VehicleVerificationDetails).ToString())
            {
                // On failure the raw JSON is logged along with the exception, so the payload that
                // failed to decode can be inspected.
                try
                {
                    // De serialize the json string into object,
                    LPRCommon.Database.VehicleVerificationDetails vvd = JsonConvert.DeserializeObject<LPRCommon.Database.VehicleVerificationDetails>(msg.JsonData);
                    //Invoke the callbacks.
                    if (vvd != null)
                    {
                        NewVehicleAlertUpdate?.Invoke(vvd);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process system statistics message.", ex, msg.JsonData);
                }
            }

        }
        // Process a Camera vehicle alert
        private void ProcessCameraVehicleAlert(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(LPRCommon.Alerts.NetworkClientNotification).ToString())
            {
                // NewVehicleAlert subscribers count toward the alert process time that ProcessData
                // logs for this command.
                try
                {
                    // De serialize the json string into object,
                    LPRCommon.Alerts.NetworkClientNotification notification = JsonConvert.DeserializeObject<LPRCommon.Alerts.NetworkClientNotification>(msg.JsonData);
                    //Invoke the callbacks.
                    if (notification != null)
                    {
                        NewVehicleAlert?.Invoke(notification);
                    }

                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process system statistics message.", ex, msg.JsonData);
                }
            }
        }
        // Received by the client every time this client connects, used by clients for configuration settings
        private void ProcessCameraDataserverClientInformation(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(DataServerClientSetupInformationClass).ToString())
            {
                // The setup information is passed to DataserverClientSetupInformation subscribers
                // without change. A payload that deserializes to null raises nothing.
                try
                {
                    // De serialize the json string into object,
                    DataServerClientSetupInformationClass dsc_info = JsonConvert.DeserializeObject<DataServerClientSetupInformationClass>(msg.JsonData);
                    //Invoke the callbacks.
                    if (dsc_info != null)
                    {
                        DataserverClientSetupInformation?.Invoke(dsc_info);
                    }

                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process system statistics message.", ex, msg.JsonData);
                }
            }
        }
        // Process system statistics packet
        private void ProcessCameraStatistics(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(SystemStatisticsClass).ToString())
            {
                // Statistics that deserialize to null are skipped. Decoding and subscriber errors
                // are logged together with the raw JSON.
                try
                {
                    // De serialize the json string into object,
                    SystemStatisticsClass stats = JsonConvert.DeserializeObject<SystemStatisticsClass>(msg.JsonData);
                    //Invoke the callbacks.
                    if (stats != null)
                    {
                        SystemStatistics?.Invoke(stats);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to process system statistics message.", ex, msg.JsonData);
                }
            }
        }
        
        // Process a data server configuration response
        private void ProcessDataServerConfiguration(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(DataServerConfigurationClass).ToString())
            {
                // Unwraps the two layers that UpdateDataServerConfiguration builds: the JSON
                // becomes a DataServerConfigurationClass, and its XMLData then goes through
                // XmlSerializer into a DataServerConfig.
                try
                {
                    // De serialize the json string into object.
                    DataServerConfigurationClass cfg = null;
                    cfg = JsonConvert.DeserializeObject<DataServerConfigurationClass>(msg.JsonData);
                    if (cfg != null)
                    {
                        // Get the XML from the configuration class and decode it into a DataSeverConfig class
                        using (StringReader reader = new StringReader(cfg.XMLData))
                        {
                            // DTD processing is prohibited, so XML that carries a DOCTYPE makes
                            // the reader throw. The error is logged by the catch below and no
                            // event is raised.
                            using (XmlReader xmlRead = new XmlTextReader(reader) { DtdProcessing = DtdProcessing.Prohibit })
                            {
                                XmlSerializer deserializer = new XmlSerializer(typeof(DataServerConfig));
                                // A null XMLData makes the StringReader constructor throw
                                // ArgumentNullException, which the same catch logs.
                                DataServerConfig newconfig = (DataServerConfig)deserializer.Deserialize(xmlRead);
                                //Invoke the callbacks.
                                DataServerConfiguration?.Invoke(newconfig);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting data server configuration.", ex);
                }
            }
        }
        // Decode the report data response from the data server
        private void ProcessReportData(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(ReportDataResponseClass).ToString())
            {
                // Report data is raised through ReportDataReceived exactly as deserialized, and a
                // null result raises nothing.
                try
                {
                    // De serialize the json string into object.
                    ReportDataResponseClass report_data = null;
                    report_data = JsonConvert.DeserializeObject<ReportDataResponseClass>(msg.JsonData);
                    if (report_data != null)
                    {
                        //broadcast the data event
                        ReportDataReceived?.Invoke(report_data);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error getting report data.", ex);
                }
            }
        }

        // Process permission denied message
        private void ProcessPermissionDenied(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(PermissionDeniedResponseClass).ToString())
            {
                // The refusal notice is only passed on to PermissionDenied subscribers. This class
                // does not change ConnectionStatus or stop the thread because of it.
                try
                {
                    // De serialize the json string into object.
                    PermissionDeniedResponseClass permission_denied = null;
                    permission_denied = JsonConvert.DeserializeObject<PermissionDeniedResponseClass>(msg.JsonData);
                    if (permission_denied != null)
                    {
                        //broadcast the data event
                        PermissionDenied?.Invoke(permission_denied);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error decoding permission denied message.", ex);
                }
            }

        }

        // Process client configuration message
        private void ProcessClientStartupInformation(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(ClientStartupInformationClass).ToString())
            {
                // Startup information is raised through ClientConfigurationInformation. A payload
                // that deserializes to null raises nothing.
                try
                {
                    // De serialize the json string into object.
                    ClientStartupInformationClass client_config = null;
                    client_config = JsonConvert.DeserializeObject<ClientStartupInformationClass>(msg.JsonData);
                    if (client_config != null)
                    {
                        //broadcast the data event
                        ClientConfigurationInformation?.Invoke(client_config);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error decoding client startup information.", ex);
                }
            }
        }

        // Request dat from data server
        public void GetClientConfiguration()
        {
            // Sends a default-constructed ClientStartupRequestClass. The answer comes back as a
            // clientstartupinformation reply and is raised through ClientConfigurationInformation.
            DataServerControlMessage scMessage = new DataServerControlMessage();
            scMessage.Command = DataServerControlMessage.CommandEnum.getclientinformation;
            scMessage.JsonType = typeof(ClientStartupRequestClass).ToString();
            string JsonData = JsonConvert.SerializeObject(new ClientStartupRequestClass());
            scMessage.JsonData = JsonData.ToString();
            SendDataServerMessage(scMessage);
        }

        // Get camera list
        private void ProcessCameraList(DataServerResponseMessage msg)
        {
            // Ensure type is as expected.
            if (msg.JsonType == typeof(CameraListClass).ToString())
            {
                // A camera list that deserializes to null raises nothing. Decoding and subscriber
                // errors are logged without the raw JSON.
                try
                {
                    // De serialize the json string into object.
                    CameraListClass camera_list = null;
                    camera_list = JsonConvert.DeserializeObject<CameraListClass>(msg.JsonData);
                    if (camera_list != null)
                    {
                        //broadcast the data event
                        CameraList?.Invoke(camera_list);
                    }
                }
                catch (Exception ex)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error decoding camera list.", ex);
                }
            }

        }


    }
}
