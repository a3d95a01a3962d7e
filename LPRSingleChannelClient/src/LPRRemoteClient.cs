using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon;
using LPRCommon.Config;
using LPRCommon.LPR;
using LPRCommon.Networking;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using static LPRCommon.LPR.ImageAquisitionAndProcessorClass;

namespace LPRSingleChannelClient
{
    /// <summary>
    /// Connects to one server over TCP, sends this client's ID, then forwards number plates, error
    /// messages, reduced camera frames and periodic status to the server. It also applies
    /// configuration and shutdown commands that arrive on the same connection. Event handlers run
    /// on the manager's threads, while MainProcessingLoop runs on its own thread, so state shared
    /// between them goes through locks.
    /// </summary>
    public class LPRRemoteClient
    {
        /// <summary>
        /// Target of ConnectToServer; ID is stamped on every outgoing packet so the server can tell
        /// clients apart.
        /// </summary>
        protected string ServerName;
        protected UInt16 Port;
        protected Int32 ID;

        /// <summary>
        /// Replaced in ConnectToServer and nulled after a send timeout; every use goes through
        /// ClientConnectionLockObject, so a read and a write never overlap on the stream.
        /// </summary>
        protected TcpClient ClientConnection;
        protected object ClientConnectionLockObject;
        /// <summary>
        /// Set by Shutdown, by a server Shutdown command and by send failures; MainProcessingLoop
        /// checks it once per pass and ends when it is true.
        /// </summary>
        protected bool _shutdown;

        protected TrackedThread ProcessingThread;

        public CameraConfig CameraSettings;
        public DataServerConnectionConfig DataServerSettings;

        /// <summary>
        /// When true, Manager_NewFrame returns at once, so LatestFrame is not refreshed and only
        /// status packets keep going to the server.
        /// </summary>
        public bool StopSendingFrameUpdates { get; set; } = false;

        /// <summary>
        /// Restarted after each status packet; a new status packet is built once more than 500 ms
        /// have passed.
        /// </summary>
        protected Stopwatch StatusUpdateTimer;

        public delegate void ConfiguUpdateEventHandler();
        public event ConfiguUpdateEventHandler ConfigUpdate;

        public delegate void RemoteClientThreadExitEventHandler();
        public event RemoteClientThreadExitEventHandler RemoteClientThreadExit;

        /// <summary>
        /// Restarted after every frame packet; Manager_NewFrame uses it to let through one frame
        /// about every 2 s while rendering is disabled.
        /// </summary>
        protected Stopwatch LastFrameSentTimer;
        protected object SendFrameLock;
        /// <summary>
        /// Single-slot handoff from the frame event to the processing thread, guarded by
        /// SendFrameLock; a newer frame overwrites one not yet sent, so the server only ever gets
        /// the latest.
        /// </summary>
        protected Image<Bgr, byte> LatestFrame = null;

        protected bool bMotionDetected;
        /// <summary>
        /// Motion levels gathered between sends; the next status or frame packet drains the list
        /// into its MotionDetectionLevels.
        /// </summary>
        protected System.Collections.Generic.List<float> MotionLevels;

        /// <summary>
        /// Only sets up state and starts both timers; nothing touches the network until
        /// ConnectToServer is called.
        /// </summary>
        public LPRRemoteClient(String server, UInt16 port, Int32 id)
        {
            ConsecutiveUpdateSendFailures = 0;
            ServerName = server;
            Port = port;
            ID = id;
            _shutdown = false;

            StatusUpdateTimer = new Stopwatch();
            StatusUpdateTimer.Start();

            SendFrameLock = new Object();

            LastFrameSentTimer = new Stopwatch();
            LastFrameSentTimer.Start();

            MotionLevels = new System.Collections.Generic.List<float>();

            ClientConnectionLockObject = new object();

            StopSendingFrameUpdates = false;
            LastFrameReceviedTime = DateTime.MinValue;
        }

        /// <summary>
        /// Called from outside and from the processing thread after an exception. The lock makes
        /// the close wait for any send or receive in progress. The closed socket then makes later
        /// sends fail, and the flag ends the loop.
        /// </summary>
        public void Shutdown()
        {
            _shutdown = true;
            lock (ClientConnectionLockObject)
            {
                if (ClientConnection != null)
                {
                    ClientConnection.Close();
                }
            }

            Program.MainForm.Shutdown();
        }

        /// <summary>
        /// Returns true once a processing thread exists. Event subscriptions and the thread start
        /// only after the ID packet was written. A failed connect or handshake is logged by the
        /// inner handler, leaves the thread unset and yields false.
        /// </summary>
        public bool ConnectToServer()
        {
            try
            {
                lock (ClientConnectionLockObject)
                {
                    // A fresh TcpClient is created on each call, under the same lock SendPacket
                    // and GetPacket use.
                    ClientConnection = new TcpClient();
                    // Disables Nagle buffering so small command and status packets leave at once
                    // instead of waiting to be combined.
                    ClientConnection.NoDelay = true;

                    try
                    {
                        ClientConnection.Connect(ServerName, Port);

                        //Send ID to server
                        LPRNetworkPacket packet = new LPRNetworkPacket();
                        packet.ID = ID;
                        // The first packet carries only the ID; SendPacket takes
                        // ClientConnectionLockObject again, which is allowed because Monitor locks
                        // are re-entrant on the same thread.
                        if (SendPacket(packet) == true)
                        {
                            // Subscribing only after the handshake keeps the handlers from sending
                            // before the server knows the ID; MainProcessingLoop removes these
                            // four handlers when it ends.
                            Program.Manager.ErrorMessageHandler += Manager_ErrorMessageHandler;
                            Program.Manager.NewFrame += Manager_NewFrame;
                            Program.Manager.NewLPRDetection += Manager_NewLPRDetection;
                            Program.Manager.NewLPRMotionDetection += Manager_NewLPRMotionDetection;

                            GlobalErrorHandler.LogMessage(LogLevelEnum.Event, "LPRRemoteClient: Starting main processing thread.");
                            //Start the thread to handle processing in this instance
                            ProcessingThread = new TrackedThread(() => MainProcessingLoop());
                            ProcessingThread.Name = "Main processing thread";
                            ProcessingThread.Start();
                        }
                    }
                    catch (Exception e)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + e.Message, e);
                    }
                }

                return ProcessingThread != null;
            }
            catch (SocketException e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Client connection failed.", e);
                return false;
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Client connection failed.", e);
            }

            return false;
        }

        protected float MotionTriggerLevel = 0;
        /// <summary>
        /// Runs on the manager's thread. The level is appended under the list lock because the
        /// processing thread drains the list concurrently. The flag and trigger level are plain
        /// writes, so the last event wins.
        /// </summary>
        private void Manager_NewLPRMotionDetection(float level, bool MotionDetected, float TriggerLevel)
        {
            try
            {
                bMotionDetected = MotionDetected;
                lock (MotionLevels)
                {
                    MotionLevels.Add(level);
                }
                MotionTriggerLevel = TriggerLevel;
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + e.Message, e);
            }
        }

        /// <summary>
        /// Updated for every frame unless sending is stopped, even when the frame is then skipped;
        /// DateTime.MinValue means no frame has arrived yet.
        /// </summary>
        protected DateTime LastFrameReceviedTime;
        private void Manager_NewFrame(Image<Bgr, byte> bmp)
        {
            //If we are not allowed to send frames, then do nothing !
            if (StopSendingFrameUpdates == true)
            {
                return;
            }

            //Record the current time as the frame time.
            LastFrameReceviedTime = DateTime.Now;

            // Example with RenderDisabled true: a frame 1500 ms after the last send is skipped,
            // one at 2100 ms is stored, and sending it restarts the timer. With rendering enabled
            // every frame is stored.
            if ((CameraSettings.RenderDisabled == false) || (LastFrameSentTimer.ElapsedMilliseconds > 2000))
            {
                // Waits at most 10 ms so the camera event thread is never held up by the
                // processing thread; if the lock is busy this frame is simply dropped.
                if (System.Threading.Monitor.TryEnter(SendFrameLock, 10))  //Timeout after 10ms
                {
                    try
                    {
                        // Keeps a reference to the caller's image; SendLatestFrame later resizes
                        // from this same object.
                        LatestFrame = bmp;
                    }
                    catch (Exception e)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Send frame failed.", e);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(SendFrameLock);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the detection event's thread. It updates the local form and then sends the plate
        /// immediately instead of queueing it. The send lock orders it against the processing
        /// thread's packets.
        /// </summary>
        private void Manager_NewLPRDetection(string Numberplate)
        {
            try
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Event, "Number Plate:" + Numberplate);
                Program.MainForm.NewNumberPlate(Numberplate);

                LPRNetworkPacket packet = new LPRNetworkPacket();

                packet.ID = ID;
                packet.Command = LPRNetworkPacket.CommandEnum.NewNumberPlate;
                packet.NumberPlate = Numberplate;

                if (SendPacket(packet) == false)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending new LPR Detection packet.");
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Error in new LPR Detection: " + e.Message, e);
            }
        }

        /// <summary>
        /// Forwards each manager error message to the server as its own packet; a failed send is
        /// only logged locally.
        /// </summary>
        private void Manager_ErrorMessageHandler(string msg)
        {
            try
            {
                LPRNetworkPacket packet = new LPRNetworkPacket();

                packet.ID = ID;
                packet.Command = LPRNetworkPacket.CommandEnum.ErrorMessage;
                packet.ErrorMessage = msg;

                if (SendPacket(packet) == false)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending new Error message packet.");
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception sending error message: " + e.Message, e);
            }
        }

        /// <summary>
        /// This attribute lets the AccessViolationException handler below catch a corrupted-state
        /// exception, which the .NET Framework otherwise lets pass through to the process.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected bool SendLatestFrame()
        {
            Boolean SentFrame = false;

            Image<Bgr, byte> Frame = null;

            // The lock is held only to take the frame and empty the slot, so the same frame is
            // never sent twice. If the lock is busy, this pass sends nothing and returns false.
            if (System.Threading.Monitor.TryEnter(SendFrameLock, 10))  //Timeout after 10ms
            {
                if (LatestFrame != null)
                {
                    try
                    {
                        Frame = LatestFrame;
                        LatestFrame = null;
                    }
                    catch (Exception e)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Send frame failed.", e);
                    }
                }
                System.Threading.Monitor.Exit(SendFrameLock);
            }

            if (Frame != null)
            {
                try
                {
                    LPRNetworkPacket packet = new LPRNetworkPacket();

                    packet.ID = ID;
                    packet.Command = LPRNetworkPacket.CommandEnum.NewFrame;

                    //Resize the image to 25% Full Size
                    int W = Frame.Width / 4;
                    int H = Frame.Height / 4;
                    // Area interpolation averages source pixels, which suits shrinking; the last
                    // argument asks Emgu to preserve the aspect ratio.
                    Image<Bgr, byte> ResizedFrame = Frame.Resize(W, H, Emgu.CV.CvEnum.INTER.CV_INTER_AREA, true);    //Resize 25%

                    //Transmit the 25% frame.
                    packet.Frame = ResizedFrame.Bitmap;

                    //Send an update about the frame buffer
                    packet.LPRFrameQueueSize = Program.Manager.LPRFrameQueueSize;
                    packet.MaxLPRFrameQueueSize = Program.MaxFrameBufferSize;
                    packet.DroppedFrames = Program.Manager.DroppedFrames;

                    // Frame packets also carry the motion data, so levels reach the server with
                    // whichever packet goes first.
                    lock (MotionLevels)
                    {
                        foreach (var l in MotionLevels)
                        {
                            packet.MotionDetectionLevels.Add(l);
                        }
                        MotionLevels.Clear();
                    }

                    packet.MotionDetected = bMotionDetected;
                    packet.MotionTriggerLevel = MotionTriggerLevel;
                    if (SendPacket(packet) == false)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending new frame packet.");
                    }
                    // The timer restarts and true is returned even when SendPacket failed, so the
                    // loop does not sleep and the 2 s render-disabled window starts again.
                    LastFrameSentTimer.Restart();
                    SentFrame = true;
                }
                catch (System.AccessViolationException e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "AccessViolationException:" + e.Message, e);
                    Shutdown();
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Critical, "Exception:" + e.Message, e);
                }
            }

            return SentFrame;
        }

        /// <summary>
        /// Counts IOExceptions from SendPacket in a row; a completed write resets it to 0.
        /// </summary>
        protected int ConsecutiveUpdateSendFailures = 0;

        /// <summary>
        /// Runs on ProcessingThread until _shutdown is set. Each pass polls for one incoming
        /// packet, sends status when due and sends the latest frame. It sleeps 10 ms only when none
        /// of these had work.
        /// </summary>
        protected void MainProcessingLoop()
        {
            // Restarting here puts the first status packet about 500 ms after the thread starts
            // rather than counting from construction.
            StatusUpdateTimer.Restart();

            while (!_shutdown)
            {
                // Stays true unless a packet was received or a frame sent; busy passes repeat
                // without sleeping.
                var delay = true;

                try
                {
                    //Receive any new config packets
                    LPRNetworkPacket packet = GetPacket();

                    if (packet != null)
                    {
                        switch (packet.Command)
                        {
                            case LPRNetworkPacket.CommandEnum.UpdateConfig:
                                CameraSettings = ObjectCopier.Clone(packet.Config);
                                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Received camera settings for: " + CameraSettings.CameraName);

                                DataServerSettings = ObjectCopier.Clone(packet.DataServerConnection);

                                // Reads the event into a local before starting the thread, so the
                                // handlers subscribed at this moment are the ones invoked. Running
                                // them on a separate thread keeps polling and sending going while
                                // configuration is applied.
                                ConfiguUpdateEventHandler ConfigUpdateTS = ConfigUpdate;


                                TrackedThread ConfigUpdateThread = new TrackedThread(() =>
                                {
                                    ConfigUpdateTS.Invoke();
                                });
                                ConfigUpdateThread.Name = "Configuration update";
                                ConfigUpdateThread.Start();

                                break;
                            case LPRNetworkPacket.CommandEnum.Shutdown:
                                // The current pass still sends its status and frame; the loop
                                // stops at the next check.
                                _shutdown = true;
                                break;
                        }
                        // After a received packet the loop polls again at once, because further
                        // packets may already be waiting.
                        delay = false;
                    }

                    //Send an update back to the server
                    if (StatusUpdateTimer.ElapsedMilliseconds > 500)
                    {
                        packet = new LPRNetworkPacket();
                        packet.ID = ID;
                        packet.Command = LPRNetworkPacket.CommandEnum.UpdateStatus;
                        packet.LPRFrameQueueSize = Program.Manager.LPRFrameQueueSize;
                        packet.MaxLPRFrameQueueSize = Program.MaxFrameBufferSize;
                        packet.DroppedFrames = Program.Manager.DroppedFrames;

                        lock (MotionLevels)
                        {
                            foreach (var l in MotionLevels)
                            {
                                packet.MotionDetectionLevels.Add(l);
                            }
                            MotionLevels.Clear();
                        }
                        packet.MotionDetected = bMotionDetected;

                        if (SendPacket(packet) == false)
                        {
                            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending update packet.");
                        }
                        StatusUpdateTimer.Restart(); // one status packet per 500 ms
                    }

                    //Send the latest frame (if we have one to send)
                    if (SendLatestFrame())  //If so, then don't wait before iterating again
                    {
                        delay = false;
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Exception in MainProcessingLoop", e);
                    // Shutdown sets _shutdown and closes the connection and the main form, so any
                    // unexpected exception here ends the loop after this pass.
                    Shutdown();
                }

                if (delay == true)
                {
                    Thread.Sleep(10);
                }
            }

            // Unsubscribing stops the event handlers from sending on a connection this loop no
            // longer services.
            Program.Manager.ErrorMessageHandler -= Manager_ErrorMessageHandler;
            Program.Manager.NewFrame -= Manager_NewFrame;
            Program.Manager.NewLPRDetection -= Manager_NewLPRDetection;
            Program.Manager.NewLPRMotionDetection -= Manager_NewLPRMotionDetection;

            // Raised on the processing thread, after the handlers are removed.
            if (RemoteClientThreadExit != null)
            {
                RemoteClientThreadExit();
            }

            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "LPRRemoteClient Thread exited.");
        }

        /// <summary>
        /// Serializes the packet into memory, then writes it with a 5 s timeout while holding the
        /// connection lock. Other senders and GetPacket can therefore wait up to 5 s. It returns
        /// true only after EndWrite completes; a missing or disconnected client sets _shutdown and
        /// returns false.
        /// </summary>
        protected bool SendPacket(LPRNetworkPacket packet)
        {
            lock (ClientConnectionLockObject)
            {
                try
                {
                    if (ClientConnection != null)
                    {
                        if (ClientConnection.Connected)
                        {
                            NetworkStream Stream = ClientConnection.GetStream();

                            MemoryStream MemoryStream = new MemoryStream();
                            BinaryFormatter BinaryFormatter = new BinaryFormatter();
                            BinaryFormatter.Serialize(MemoryStream, packet);

                            if (MemoryStream.Length > 0)
                            {
                                if (Stream.CanWrite)
                                {
                                    // GetBuffer returns the underlying array, which can be longer
                                    // than the data, so the byte count comes from Length.
                                    IAsyncResult write = Stream.BeginWrite(MemoryStream.GetBuffer(), 0, (int)MemoryStream.Length, null, null);
                                    // A write still pending after 5000 ms closes the connection
                                    // and flags shutdown instead of blocking longer.
                                    if (write.AsyncWaitHandle.WaitOne(5000) == false)
                                    {
                                        ClientConnection.Close();
                                        // With the field null, later SendPacket calls flag
                                        // shutdown and GetPacket returns null.
                                        ClientConnection = null;
                                        _shutdown = true;
                                    }
                                    else
                                    {
                                        // Under Mono a write to a server that has gone fails only here (IOException).
                                        Stream.EndWrite(write);
                                        ConsecutiveUpdateSendFailures = 0;
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            _shutdown = true;
                        }
                    }
                    else
                    {
                        _shutdown = true;
                    }
                }
                catch (System.IO.IOException e)
                {
                    ConsecutiveUpdateSendFailures++;

                    // The counter is checked after incrementing, so failures one to five are only
                    // logged and the sixth in a row sets _shutdown.
                    if (ConsecutiveUpdateSendFailures > 5)
                    {
                        _shutdown = true;

                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending packet, shutting down: " + e.Message);
                    }
                    else
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending packet: " + e.Message);
                    }
                }
                catch (Exception e)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to send network packet: " + e.Message, e);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when no bytes are waiting or reading fails. Available &gt; 0 only means
        /// some data has arrived, and Deserialize then reads a whole packet from the stream while
        /// the lock is held.
        /// </summary>
        protected LPRNetworkPacket GetPacket()
        {
            LPRNetworkPacket packet = null;

            lock (ClientConnectionLockObject)
            {
                try
                {
                    if ((ClientConnection != null) && (ClientConnection.Available > 0))
                    {
                        // The binder is set before deserializing, so it is in place when the
                        // formatter resolves types from the stream.
                        BinaryFormatter binaryFormatter = new BinaryFormatter() { Binder = new NetworkTypeBinder() };
                        NetworkStream Stream = ClientConnection.GetStream();
                        packet = (LPRNetworkPacket)binaryFormatter.Deserialize(Stream);
                    }
                }
                catch (Exception e)
                {
                    // A failed read is logged and returns null, which the loop treats the same as
                    // having no packet.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error receiving packet: " + e.Message, e);
                }
            }

            return packet;
        }
    }

    /// <summary>
    /// Declares only an empty constructor; nothing in LPRRemoteClient refers to it.
    /// </summary>
    public class ProcessingManager
    {
        public ProcessingManager()
        {

        }
    }
}
