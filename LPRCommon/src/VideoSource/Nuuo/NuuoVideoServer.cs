/*
 * Wraps one login session on a network video recorder through the NUUO SDK client calls. Connect
 * creates a server handle and, if that succeeds, reads the recorder's device tree into a list of
 * physical cameras. It then raises ServerConnectionComplete with the SDK result.
 * ConnectVideoStream opens a NuuoVideoStream on the shared handle and blocks until the stream
 * reports back through vs_StreamConnectionStatus; open streams are kept in VideoStreams under an
 * integer key the caller chooses. Disconnect and Dispose close every tracked stream before they
 * destroy the handle, so no stream should outlive the server session. Static helpers turn
 * configuration strings into SDK enums and event types back into strings, with a fixed fallback
 * for unknown text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;
using NUUO_SDK;

namespace LPRCommon.VideoSource.Nuuo
{
    /// <summary>
    /// Holds the server handle, the camera list and the open streams. Callers set the four
    /// connection properties before Connect, because Create_HandleWChar reads them only at that
    /// moment.
    /// </summary>
    public class NuuoVideoServer : IDisposable
    {
        #region Delegates/Events

        /// <summary>
        /// The connection callback's signature; res carries the SDK result of handle creation,
        /// which is Np_Result_OK when login succeeded.
        /// </summary>
        public delegate void ConnectionCompleteEventHandler(object sender, Np_Result res);
        /// <summary>
        /// Raised on the thread that called Connect, after the camera list refresh, for both
        /// success and failure. It is not raised when Connect catches an exception.
        /// </summary>
        public event ConnectionCompleteEventHandler ServerConnectionComplete;

        #endregion

        #region Server Configuration

        protected string _ServerName;

        /// <summary>
        /// Host passed to Create_HandleWChar. Changing it while connected has no effect on the open
        /// handle until Disconnect and a new Connect.
        /// </summary>
        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName = value; }
        }
        protected string _Password;

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        protected string _UserName;

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }
        protected ushort _Port;

        public ushort Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Only Disconnect takes this lock, so it serialises teardown only; Connect and the stream
        /// methods read and write ServerHandle without it.
        /// </summary>
        protected object ServerHandleLock;
        /// <summary>
        /// Zero means there is no session, and Dispose and Disconnect test for that. Each
        /// NuuoVideoStream is built with the value held at that moment, so a stream created before
        /// Connect gets a zero handle.
        /// </summary>
        protected IntPtr ServerHandle;
        /// <summary>
        /// Set to live view by the constructor, and nothing in this class changes it;
        /// checkServerType produces values of this type for callers.
        /// </summary>
        protected Np_ServerType ServerType;

        protected Bitmap m_currentFrame;
        protected object m_frameLock;


        /// <summary>
        /// Filled by Info_GetDeviceList_CS and handed to Info_ReleaseDeviceList_CS at the start of
        /// the next refresh. Its group lists are unmanaged arrays that are read with
        /// Marshal.PtrToStructure.
        /// </summary>
        protected Np_DeviceList_CS DeviceList; //Struct containing struct for Device Group and also Struct for Device

        /// <summary>
        /// Physical cameras from the last successful refresh; GetCameraList returns this same list
        /// object.
        /// </summary>
        protected List<CameraDetails> Cameras;

        /// <summary>
        /// Open streams keyed by the caller's id. SortedList keeps the keys ascending, so
        /// Disconnect closes streams in key order, and Add throws on a key that is already present.
        /// </summary>
        protected SortedList<int, NuuoVideoStream> VideoStreams;

        /// <summary>
        /// Written by vs_StreamConnectionStatus and read by ConnectVideoStream once
        /// StreamConnectionComplete is true. All connects share this pair, so only one
        /// ConnectVideoStream call can be waiting at a time without results mixing.
        /// </summary>
        protected Np_Result StreamConnectionResult;
        protected Boolean StreamConnectionComplete;

        #endregion

        #region Constructor

        /// <summary>
        /// Sets a default host, credentials, port and the live-view server type; callers normally
        /// overwrite the four properties before Connect.
        /// </summary>
        public NuuoVideoServer()
        {
            ServerName = "10.1.1.4";
            UserName = "admin";
            Password = "admin";
            Port = 5150;
            ServerType = Np_ServerType.kMainConsoleLiveview;

            Cameras = new List<CameraDetails>();
            VideoStreams = new SortedList<int, NuuoVideoStream>();

            // Starts disconnected, so calling Dispose before Connect destroys nothing.
            ServerHandle = IntPtr.Zero;
            ServerHandleLock = new Object();
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Closes the session if one is open, then empties both lists. The lists stay allocated, so
        /// the object can be connected again afterwards.
        /// </summary>
        public void Dispose()
        {
            if (ServerHandle != IntPtr.Zero)
                this.Disconnect();

            Cameras.Clear();
            VideoStreams.Clear();
        }

        #endregion

        #region Configuration

        public void SetConfig(NuuoServerConfig conf)
        {
        }

        #endregion

        #region Connection Handling

        public void Connect()
        {
            try
            {
                // Writes the new handle into ServerHandle through ref, using ServerType and the
                // four properties as they stand now.
                Np_Result NuuoResult = NpClient.Create_HandleWChar(ref ServerHandle, ServerType, UserName, Password, ServerName, Port);

                // The camera list is refreshed only on success; after a failed login, Cameras
                // keeps whatever an earlier session left in it.
                if (NuuoResult == Np_Result.Np_Result_OK)
                    GetAvailableVideoStreams();


                // Subscribers get the raw result, so they must check for Np_Result_OK themselves.
                if (ServerConnectionComplete != null)
                    ServerConnectionComplete(this, NuuoResult);
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; a caller can tell one happened only because
                // the event never arrives.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error:", e);
            }
        }

        /// <summary>
        /// Returns true only when a handle existed and Destroy_Handle returned Np_Result_OK. It
        /// returns false when no session is open or after an exception.
        /// </summary>
        public Boolean Disconnect()
        {
            Boolean result = false;
            try
            {
                if (ServerHandle != IntPtr.Zero)
                {
                    // Streams are disconnected before the handle is destroyed, because each of
                    // them was built on this handle.
                    lock (ServerHandleLock)
                    {
                        foreach (KeyValuePair<int, NuuoVideoStream> vs in VideoStreams)
                        {
                            vs.Value.Disconnect();
                        }
                        // Clearing after the loop rather than inside it avoids changing the
                        // SortedList while it is being enumerated.
                        VideoStreams.Clear();

                        Np_Result NuuoResult = NpClient.Destroy_Handle(ServerHandle);

                        // Zeroed whatever result Destroy_Handle returned, so a failed destroy
                        // still marks the session as closed.
                        ServerHandle = (IntPtr)0;

                        result = (NuuoResult == Np_Result.Np_Result_OK);
                    }
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error:", e);
            }

            return result;
        }

        #endregion

        #region Video Stream Handling

        /// <summary>
        /// Rebuilds Cameras from the recorder's device tree; callers read the outcome through
        /// GetCameraList.
        /// </summary>
        public List<String> GetAvailableVideoStreams()
        {
            List<String> res = new List<String>();

            try
            {

                // Releases the previously fetched list before fetching a new one, so repeated
                // refreshes hand each older SDK list back.
                NpClient.Info_ReleaseDeviceList_CS(ServerHandle, ref DeviceList);
                // On failure nothing below runs, and Cameras keeps its previous contents.
                if (NpClient.Info_GetDeviceList_CS(ServerHandle, ref DeviceList) == Np_Result.Np_Result_OK)
                {
                    /* Enumerate through the logical groups */
                    Np_DeviceGroup_CS_List LogicalGroup = DeviceList.LogicalGroup;
                    // items points at a packed array of size group structs. Each struct is read
                    // with Marshal.PtrToStructure, and the pointer is then stepped forward by the
                    // marshalled struct size.
                    IntPtr ListItem = LogicalGroup.items;
                    for (int i = 0; i < LogicalGroup.size; i++)
                    {
                        /* Enumerate through each member entry in each group */
                        Np_Device_CS_List logicalCamera = ((Np_DeviceGroup_CS)Marshal.PtrToStructure(ListItem, typeof(Np_DeviceGroup_CS))).Camera;
                        IntPtr Item = logicalCamera.items;
                        for (int j = 0; j < logicalCamera.size; j++)
                        {
                            Np_Device_CS device = (Np_Device_CS)Marshal.PtrToStructure(Item, typeof(Np_Device_CS));

                            Item = (IntPtr)((long)Item + Marshal.SizeOf(typeof(Np_Device_CS)));
                        }

                        /* Goto the next logical group */
                        ListItem = (IntPtr)((long)ListItem + Marshal.SizeOf(typeof(Np_DeviceGroup_CS)));
                    }

                    // Cleared only here, after the fetch has succeeded, so the list is rebuilt
                    // from the physical groups alone.
                    Cameras.Clear();

                    /* Enumerate thru the physical groups */
                    Np_DeviceGroup_CS_List PhysicalGroup = DeviceList.PhysicalGroup;
                    // Same walk as above: the outer pointer steps one Np_DeviceGroup_CS and the
                    // inner pointer steps one Np_Device_CS. Example: two groups holding 3 and 1
                    // cameras give 4 entries, ordered by group and then by member.
                    ListItem = PhysicalGroup.items;
                    for (int i = 0; i < PhysicalGroup.size; i++)
                    {
                        /* Enumerate through each member entry in each group */
                        Np_Device_CS_List devCamera = ((Np_DeviceGroup_CS)Marshal.PtrToStructure(ListItem, typeof(Np_DeviceGroup_CS))).Camera;
                        IntPtr Item = devCamera.items;
                        for (int j = 0; j < devCamera.size; j++)
                        {
                            Np_Device_CS device = (Np_Device_CS)Marshal.PtrToStructure(Item, typeof(Np_Device_CS));

                            // There is no duplicate check, so a device listed in two physical
                            // groups appears twice.
                            CameraDetails cam = new CameraDetails();
                            cam.Name = device.name;
                            // Only localID is kept from the device's ID struct.
                            cam.ID = device.ID.localID;

                            Cameras.Add(cam);

                            // Stepping by Marshal.SizeOf follows the unmanaged element layout, not
                            // the managed size of the struct.
                            Item = (IntPtr)((long)Item + Marshal.SizeOf(typeof(Np_Device_CS)));
                        }

                        /* Goto the next group */
                        ListItem = (IntPtr)((long)ListItem + Marshal.SizeOf(typeof(Np_DeviceGroup_CS)));
                    }
                }
            }
            catch (Exception e)
            {
                // If marshalling throws partway through, Cameras holds only the cameras read
                // before the throw.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error:", e);
            }

            return res;
        }

        /// <summary>
        /// Opens a live stream for conf.CameraID and, once it connects, stores it under id. Returns
        /// null on failure. The calling thread is blocked until the stream reports a result.
        /// </summary>
        public NuuoVideoStream ConnectVideoStream(NuuoServerConfig conf, int id)
        {
            // Built on the current ServerHandle, so Connect must have succeeded first.
            NuuoVideoStream vs = new NuuoVideoStream(this.ServerHandle);
            // The stream's device comes from conf, while id is only the lookup key; the two need
            // not be equal.
            vs.DeviceID = conf.CameraID;
            // The handler stays attached after this method returns, so any later status report
            // from this stream also overwrites the shared result fields.
            vs.StreamConnectionStatus += new NuuoVideoStream.NuuoVideoStreamConnectionStatus(vs_StreamConnectionStatus);

            StreamConnectionComplete = false;
            vs.Connect();

            // Polls every 10 ms until vs_StreamConnectionStatus sets the flag. There is no time
            // limit, so a stream that never reports holds this thread indefinitely.
            while (!this.StreamConnectionComplete)
            {
                Thread.Sleep(10);
            }

            // Only Np_Result_OK counts as success; any other result discards the stream.
            if (StreamConnectionResult == Np_Result.Np_Result_OK)
            {
                // Add throws ArgumentException if id is already tracked, and this happens after
                // the stream has connected.
                VideoStreams.Add(id, vs);
                return vs;
            }

            // Failed streams are not tracked, so CloseVideoStream and Disconnect never reach them.
            vs = null;

            return null;
        }

        /// <summary>
        /// Records a stream's connection outcome in the shared fields that ConnectVideoStream
        /// polls.
        /// </summary>
        void vs_StreamConnectionStatus(object sender, Np_Result status)
        {
            StreamConnectionComplete = true;
            StreamConnectionResult = status;

        }

        /// <summary>
        /// Returns the tracked stream for id, or else creates, stores and returns a new one on the
        /// current handle. A newly created stream has no DeviceID set and is not connected, so the
        /// caller has to configure and connect it.
        /// </summary>
        public NuuoVideoStream GetVideoStream(int id)
        {
            NuuoVideoStream vs = null;

            // IndexOfKey returns -1 when the key is absent, so each id maps to exactly one stream.
            if (VideoStreams.IndexOfKey(id) == -1)
            {
                vs = new NuuoVideoStream(this.ServerHandle);
                VideoStreams.Add(id, vs);
            }
            else
            {
                vs = VideoStreams[id];
            }

            return vs;
        }

        /// <summary>
        /// Does nothing for an id that is not tracked.
        /// </summary>
        public void CloseVideoStream(int id)
        {
            if (VideoStreams.IndexOfKey(id) != -1)
            {
                NuuoVideoStream vs = VideoStreams[id];
                // Removed before Disconnect, so the stream is no longer tracked even if its
                // Disconnect throws.
                VideoStreams.Remove(id);
                vs.Disconnect();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; a later refresh or Dispose clears and refills the
        /// list the caller holds.
        /// </summary>
        public List<CameraDetails> GetCameraList()
        {
            return Cameras;
        }

        #endregion

        /// <summary>
        /// Name and local ID of one physical camera, as read during the refresh.
        /// </summary>
        public class CameraDetails
        {
            public String Name;
            public Int32 ID;

            /// <summary>
            /// Returning Name makes list controls show the camera name; a null Name gives null.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        public void NuuoErrorHandler(Np_Error error, IntPtr ctx)
        {
        }

        /// <summary>
        /// Maps a configuration string to a server type by exact, case-sensitive match. Null, empty
        /// or unknown text yields kCorporate, not the kMainConsoleLiveview that the constructor
        /// uses.
        /// </summary>
        public static Np_ServerType checkServerType(String type)
        {
            if (type == "MainConsole_LiveView")
                return Np_ServerType.kMainConsoleLiveview;
            else if (type == "MainConsole_Playback")
                return Np_ServerType.kMainConsolePlayback;
            else if (type == "Corporate")
                return Np_ServerType.kCorporate;
            else if (type == "Titan")
                return Np_ServerType.kTitan;
            else
                return Np_ServerType.kCorporate;
        }

        /// <summary>
        /// Maps configuration text to an event type by exact, case-sensitive match. "ALL" and any
        /// unrecognised text, null included, both return Np_EVENT_USER_DEFINED_CODE_BASE, so a
        /// caller cannot tell them apart. "Np_EVENT_RESOURCE_DEPLETED" maps to Np_EVENT_CODE_BASE,
        /// and the MOTION_n texts map to GENERAL_MOTION_n; getEventIDText reverses these pairings.
        /// </summary>
        public static Np_Event_Type checkEventID(String id)
        {
            //MainConsoleEvents
            if (id == "ALL")
                return Np_Event_Type.Np_EVENT_USER_DEFINED_CODE_BASE;

            //EventID=Np_EVENT_MOTION_1
            if (id == "Np_EVENT_MOTION_1")
                return Np_Event_Type.Np_EVENT_GENERAL_MOTION_1;

            //EventID=Np_EVENT_MOTION_2
            if (id == "Np_EVENT_MOTION_2")
                return Np_Event_Type.Np_EVENT_GENERAL_MOTION_2;

            //EventID=Np_EVENT_MOTION_3
            if (id == "Np_EVENT_MOTION_3")
                return Np_Event_Type.Np_EVENT_GENERAL_MOTION_3;

            //EventID=Np_EVENT_MOTION_4
            if (id == "Np_EVENT_MOTION_4")
                return Np_Event_Type.Np_EVENT_GENERAL_MOTION_4;

            //EventID=Np_EVENT_MOTION_5
            if (id == "Np_EVENT_MOTION_5")
                return Np_Event_Type.Np_EVENT_GENERAL_MOTION_5;

            //EventID=Np_EVENT_FOREIGN_OBJECT
            if (id == "Np_EVENT_FOREIGN_OBJECT")
                return Np_Event_Type.Np_EVENT_FOREIGN_OBJECT;

            //EventID=Np_EVENT_MISSING_OBJECT
            if (id == "Np_EVENT_MISSING_OBJECT")
                return Np_Event_Type.Np_EVENT_MISSING_OBJECT;

            //EventID=Np_EVENT_FOCUS_LOST
            if (id == "Np_EVENT_FOCUS_LOST")
                return Np_Event_Type.Np_EVENT_FOCUS_LOST;

            //EventID=Np_EVENT_CAMERA_OCCLUSION
            if (id == "Np_EVENT_CAMERA_OCCLUSION")
                return Np_Event_Type.Np_EVENT_CAMERA_OCCLUSION;

            //EventID=Np_EVENT_GENERAL_MOTION_DEVICE
            if (id == "Np_EVENT_GENERAL_MOTION_DEVICE")
                return Np_Event_Type.Np_EVENT_GENERAL_MOTION_DEVICE;

            //EventID=Np_EVENT_SIGNAL_LOST
            if (id == "Np_EVENT_SIGNAL_LOST")
                return Np_Event_Type.Np_EVENT_SIGNAL_LOST;

            //EventID=Np_EVENT_MOTION_START
            if (id == "Np_EVENT_MOTION_START")
                return Np_Event_Type.Np_EVENT_MOTION_START;

            //EventID=Np_EVENT_MOTION_STOP
            if (id == "Np_EVENT_MOTION_STOP")
                return Np_Event_Type.Np_EVENT_MOTION_STOP;

            //EventID=Np_EVENT_MANUAL_RECORD_MODE_START
            if (id == "Np_EVENT_MANUAL_RECORD_MODE_START")
                return Np_Event_Type.Np_EVENT_MANUAL_RECORD_MODE_START;

            //EventID=Np_EVENT_MANUAL_RECORD_MODE_STOP
            if (id == "Np_EVENT_MANUAL_RECORD_MODE_STOP")
                return Np_Event_Type.Np_EVENT_MANUAL_RECORD_MODE_STOP;

            //EventID=Np_EVENT_CONNECTION_LOST
            if (id == "Np_EVENT_CONNECTION_LOST")
                return Np_Event_Type.Np_EVENT_CONNECTION_LOST;

            //EventID=Np_EVENT_SERVER_AUTO_BACKUP_START
            if (id == "Np_EVENT_SERVER_AUTO_BACKUP_START")
                return Np_Event_Type.Np_EVENT_SERVER_AUTO_BACKUP_START;

            //EventID=Np_EVENT_SERVER_AUTO_BACKUP_FAIL
            if (id == "Np_EVENT_SERVER_AUTO_BACKUP_FAIL")
                return Np_Event_Type.Np_EVENT_SERVER_AUTO_BACKUP_FAIL;

            //EventID=Np_EVENT_SERVER_AUTO_BACKUP_STOP
            if (id == "Np_EVENT_SERVER_AUTO_BACKUP_STOP")
                return Np_Event_Type.Np_EVENT_SERVER_AUTO_BACKUP_STOP;

            //EventID=Np_EVENT_RECORD_SETTING_CHANGE_TO_NONE
            if (id == "Np_EVENT_RECORD_SETTING_CHANGE_TO_NONE")
                return Np_Event_Type.Np_EVENT_RECORD_SETTING_CHANGE_TO_NONE;

            //EventID=Np_EVENT_RECORD_SETTING_CHANGE_TO_SCHEDULE
            if (id == "Np_EVENT_RECORD_SETTING_CHANGE_TO_SCHEDULE")
                return Np_Event_Type.Np_EVENT_RECORD_SETTING_CHANGE_TO_SCHEDULE;

            //EventID=Np_EVENT_RECORD_SETTING_CHANGE_TO_ALWAYS
            if (id == "Np_EVENT_RECORD_SETTING_CHANGE_TO_ALWAYS")
                return Np_Event_Type.Np_EVENT_RECORD_SETTING_CHANGE_TO_ALWAYS;

            //EventID=Np_EVENT_SERVER_CONNECTION_LOST
            if (id == "Np_EVENT_SERVER_CONNECTION_LOST")
                return Np_Event_Type.Np_EVENT_SERVER_CONNECTION_LOST;

            //EventID=Np_EVENT_INPUT_OPENED
            if (id == "Np_EVENT_INPUT_OPENED")
                return Np_Event_Type.Np_EVENT_INPUT_OPENED;

            //EventID=Np_EVENT_INPUT_CLOSED
            if (id == "Np_EVENT_INPUT_CLOSED")
                return Np_Event_Type.Np_EVENT_INPUT_CLOSED;

            //MainConsoleOneTimeEvents

            //EventID=Np_EVENT_RESOURCE_DEPLETED
            if (id == "Np_EVENT_RESOURCE_DEPLETED")
                return Np_Event_Type.Np_EVENT_CODE_BASE;

            //EventID=Np_EVENT_NETWORK_CONGESTION
            if (id == "Np_EVENT_NETWORK_CONGESTION")
                return Np_Event_Type.Np_EVENT_NETWORK_CONGESTION;

            //EventID=Np_EVENT_SYSTEM_HEALTH_UNUSUAL
            if (id == "Np_EVENT_SYSTEM_HEALTH_UNUSUAL")
                return Np_Event_Type.Np_EVENT_SYSTEM_HEALTH_UNUSUAL;

            //EventID=Np_EVENT_DISK_SPACE_EXHAUSTED
            if (id == "Np_EVENT_DISK_SPACE_EXHAUSTED")
                return Np_Event_Type.Np_EVENT_DISK_SPACE_EXHAUSTED;

            //EventID=Np_EVENT_DISK_ABNORMAL
            if (id == "Np_EVENT_DISK_ABNORMAL")
                return Np_Event_Type.Np_EVENT_DISK_ABNORMAL;

            //EventID=Np_EVENT_DAILY_REPORT
            if (id == "Np_EVENT_DAILY_REPORT")
                return Np_Event_Type.Np_EVENT_DAILY_REPORT;

            //EventID=Np_UNABLE_ACCESS_FTP
            if (id == "Np_UNABLE_ACCESS_FTP")
                return Np_Event_Type.Np_UNABLE_ACCESS_FTP;

            //EventID=Np_UNFINISHED_BACKUP
            if (id == "Np_UNFINISHED_BACKUP")
                return Np_Event_Type.Np_UNFINISHED_BACKUP;


            // This fallback is shared with "ALL"; getEventIDText lists no case under this name.
            return Np_Event_Type.Np_EVENT_USER_DEFINED_CODE_BASE;
        }

        /// <summary>
        /// Maps configuration text to a source device type by exact, case-sensitive match. "ALL",
        /// unknown text and null all give Np_SOURCE_DEVICE_EMPTY.
        /// </summary>
        public static Np_Source_Device_Type checkDeviceTypeID(String id)
        {
            if (id == "ALL")
                return Np_Source_Device_Type.Np_SOURCE_DEVICE_EMPTY;

            //SourceDevice=REMOTE
            if (id == "Np_SOURCE_DEVICE_SENSOR")
                return Np_Source_Device_Type.Np_SOURCE_DEVICE_SENSOR;

            //SourceDevice=LOCAL
            if (id == "Np_SOURCE_DEVICE_DIGITAL_INPUT")
                return Np_Source_Device_Type.Np_SOURCE_DEVICE_DIGITAL_INPUT;

            //SourceDevice=WEB
            if (id == "Np_SOURCE_DEVICE_SERVER")
                return Np_Source_Device_Type.Np_SOURCE_DEVICE_SERVER;

            return Np_Source_Device_Type.Np_SOURCE_DEVICE_EMPTY;
        }

        /// <summary>
        /// Turns an event type back into the text checkEventID accepts. It also names types that
        /// checkEventID never produces, such as counting, smart-guard, signal-restore,
        /// record-status, tree-list and talk events. Example: checkEventID("Np_EVENT_MOTION_3")
        /// gives GENERAL_MOTION_3, and that value comes back here as "Np_EVENT_MOTION_3".
        /// </summary>
        public static String getEventIDText(Np_Event_Type ID)
        {
            //EventID=Np_EVENT_MOTION_1
            switch (ID)
            {
                case Np_Event_Type.Np_EVENT_GENERAL_MOTION_1:
                    return "Np_EVENT_MOTION_1";
                //EventID=Np_EVENT_MOTION_2
                case Np_Event_Type.Np_EVENT_GENERAL_MOTION_2:
                    return "Np_EVENT_MOTION_2";
                //EventID=Np_EVENT_MOTION_3
                case Np_Event_Type.Np_EVENT_GENERAL_MOTION_3:
                    return "Np_EVENT_MOTION_3";
                //EventID=Np_EVENT_MOTION_4
                case Np_Event_Type.Np_EVENT_GENERAL_MOTION_4:
                    return "Np_EVENT_MOTION_4";
                //EventID=Np_EVENT_MOTION_5
                case Np_Event_Type.Np_EVENT_GENERAL_MOTION_5:
                    return "Np_EVENT_MOTION_5";
                //EventID=Np_EVENT_FOREIGN_OBJECT
                case Np_Event_Type.Np_EVENT_FOREIGN_OBJECT:
                    return "Np_EVENT_FOREIGN_OBJECT";
                //EventID=Np_EVENT_MISSING_OBJECT
                case Np_Event_Type.Np_EVENT_MISSING_OBJECT:
                    return "Np_EVENT_MISSING_OBJECT";
                //EventID=Np_EVENT_FOCUS_LOST
                case Np_Event_Type.Np_EVENT_FOCUS_LOST:
                    return "Np_EVENT_FOCUS_LOST";
                //EventID=Np_EVENT_CAMERA_OCCLUSION
                case Np_Event_Type.Np_EVENT_CAMERA_OCCLUSION:
                    return "Np_EVENT_CAMERA_OCCLUSION";
                //EventID=Np_EVENT_GENERAL_MOTION_DEVICE
                case Np_Event_Type.Np_EVENT_GENERAL_MOTION_DEVICE:
                    return "Np_EVENT_GENERAL_MOTION_DEVICE";
                //EventID=Np_EVENT_COUNTING
                case Np_Event_Type.Np_EVENT_COUNTING:
                    return "Np_EVENT_COUNTING";
                //EventID=Np_EVENT_COUNTING_STOP
                case Np_Event_Type.Np_EVENT_COUNTING_STOP:
                    return "Np_EVENT_COUNTING_STOP";
                //EventID=Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_START
                case Np_Event_Type.Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_START:
                    return "Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_START";
                //EventID=Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_STOP
                case Np_Event_Type.Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_STOP:
                    return "Np_EVENT_SMART_GUARD_ON_SCREEN_DISPLAY_STOP";
                //EventID=Np_EVENT_SMART_GUARD_SOUND_ALERT_START
                case Np_Event_Type.Np_EVENT_SMART_GUARD_SOUND_ALERT_START:
                    return "Np_EVENT_SMART_GUARD_SOUND_ALERT_START";
                //EventID=Np_EVENT_SMART_GUARD_SOUND_ALERT_STOP
                case Np_Event_Type.Np_EVENT_SMART_GUARD_SOUND_ALERT_STOP:
                    return "Np_EVENT_SMART_GUARD_SOUND_ALERT_STOP";
                //EventID=Np_EVENT_RECORD_STATUS_UPDATE
                case Np_Event_Type.Np_EVENT_RECORD_STATUS_UPDATE:
                    return "Np_EVENT_RECORD_STATUS_UPDATE";
                //EventID=Np_EVENT_SIGNAL_LOST
                case Np_Event_Type.Np_EVENT_SIGNAL_LOST:
                    return "Np_EVENT_SIGNAL_LOST";
                //EventID=Np_EVENT_SIGNAL_RESTORE
                case Np_Event_Type.Np_EVENT_SIGNAL_RESTORE:
                    return "Np_EVENT_SIGNAL_RESTORE";
                //EventID=Np_EVENT_MOTION_START
                case Np_Event_Type.Np_EVENT_MOTION_START:
                    return "Np_EVENT_MOTION_START";
                //EventID=Np_EVENT_MOTION_STOP
                case Np_Event_Type.Np_EVENT_MOTION_STOP:
                    return "Np_EVENT_MOTION_STOP";
                //EventID=Np_EVENT_SERVER_CONNECTION_LOST
                case Np_Event_Type.Np_EVENT_SERVER_CONNECTION_LOST:
                    return "Np_EVENT_SERVER_CONNECTION_LOST";
                //EventID=Np_EVENT_SERVER_AUTO_BACKUP_START
                case Np_Event_Type.Np_EVENT_SERVER_AUTO_BACKUP_START:
                    return "Np_EVENT_SERVER_AUTO_BACKUP_START";
                //EventID=Np_EVENT_SERVER_AUTO_BACKUP_STOP
                case Np_Event_Type.Np_EVENT_SERVER_AUTO_BACKUP_STOP:
                    return "Np_EVENT_SERVER_AUTO_BACKUP_STOP";
                //EventID=Np_EVENT_SERVER_AUTO_BACKUP_FAIL
                case Np_Event_Type.Np_EVENT_SERVER_AUTO_BACKUP_FAIL:
                    return "Np_EVENT_SERVER_AUTO_BACKUP_FAIL";
                //EventID=Np_EVENT_MANUAL_RECORD_MODE_START
                case Np_Event_Type.Np_EVENT_MANUAL_RECORD_MODE_START:
                    return "Np_EVENT_MANUAL_RECORD_MODE_START";
                //EventID=Np_EVENT_MANUAL_RECORD_MODE_STOP
                case Np_Event_Type.Np_EVENT_MANUAL_RECORD_MODE_STOP:
                    return "Np_EVENT_MANUAL_RECORD_MODE_STOP";
                //EventID=Np_EVENT_INPUT_OPENED
                case Np_Event_Type.Np_EVENT_INPUT_OPENED:
                    return "Np_EVENT_INPUT_OPENED";
                //EventID=Np_EVENT_INPUT_CLOSED
                case Np_Event_Type.Np_EVENT_INPUT_CLOSED:
                    return "Np_EVENT_INPUT_CLOSED";
                //EventID=Np_EVENT_RECORD_SETTING_CHANGE_TO_NONE
                case Np_Event_Type.Np_EVENT_RECORD_SETTING_CHANGE_TO_NONE:
                    return "Np_EVENT_RECORD_SETTING_CHANGE_TO_NONE";
                //EventID=Np_EVENT_RECORD_SETTING_CHANGE_TO_SCHEDULE
                case Np_Event_Type.Np_EVENT_RECORD_SETTING_CHANGE_TO_SCHEDULE:
                    return "Np_EVENT_RECORD_SETTING_CHANGE_TO_SCHEDULE";
                //EventID=Np_EVENT_RECORD_SETTING_CHANGE_TO_ALWAYS
                case Np_Event_Type.Np_EVENT_RECORD_SETTING_CHANGE_TO_ALWAYS:
                    return "Np_EVENT_RECORD_SETTING_CHANGE_TO_ALWAYS";
                //EventID=Np_EVENT_CONNECTION_LOST
                case Np_Event_Type.Np_EVENT_CONNECTION_LOST:
                    return "Np_EVENT_CONNECTION_LOST";
                //EventID=Np_EVENT_DEVICE_TREELIST_UPDATED
                case Np_Event_Type.Np_EVENT_DEVICE_TREELIST_UPDATED:
                    return "Np_EVENT_DEVICE_TREELIST_UPDATED";

                //MainConsoleOneTimeEvents
                //EventID=Np_EVENT_RESOURCE_DEPLETED
                case Np_Event_Type.Np_EVENT_CODE_BASE:
                    // The code-base value is reported as the resource-depleted text, matching how
                    // checkEventID parses that text.
                    return "Np_EVENT_RESOURCE_DEPLETED";
                //EventID=Np_EVENT_NETWORK_CONGESTION
                case Np_Event_Type.Np_EVENT_NETWORK_CONGESTION:
                    return "Np_EVENT_NETWORK_CONGESTION";
                //EventID=Np_EVENT_SYSTEM_HEALTH_UNUSUAL
                case Np_Event_Type.Np_EVENT_SYSTEM_HEALTH_UNUSUAL:
                    return "Np_EVENT_SYSTEM_HEALTH_UNUSUAL";
                //EventID=Np_EVENT_DISK_SPACE_EXHAUSTED
                case Np_Event_Type.Np_EVENT_DISK_SPACE_EXHAUSTED:
                    return "Np_EVENT_DISK_SPACE_EXHAUSTED";
                //EventID=Np_EVENT_DISK_ABNORMAL
                case Np_Event_Type.Np_EVENT_DISK_ABNORMAL:
                    return "Np_EVENT_DISK_ABNORMAL";
                //EventID=Np_EVENT_DAILY_REPORT
                case Np_Event_Type.Np_EVENT_DAILY_REPORT:
                    return "Np_EVENT_DAILY_REPORT";
                //EventID=Np_UNABLE_ACCESS_FTP
                case Np_Event_Type.Np_UNABLE_ACCESS_FTP:
                    return "Np_UNABLE_ACCESS_FTP";
                //EventID=Np_UNFINISHED_BACKUP
                case Np_Event_Type.Np_UNFINISHED_BACKUP:
                    return "Np_UNFINISHED_BACKUP";
                case Np_Event_Type.Np_EVENT_TALK_BE_RESERVED:
                    return "Np_EVENT_TALK_BE_RESERVED";
                // Unlisted values give an empty string rather than throwing, so callers must test
                // for empty text.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Maps a profile name to a stream profile by exact, case-sensitive match. Unknown, empty
        /// or null text falls back to kProfileNormal, the same result as "Normal".
        /// </summary>
        public static Np_StreamProfile checkStreamProfile(String profile)
        {
            if (profile == "Normal")
                return Np_StreamProfile.kProfileNormal;
            else if (profile == "Original")
                return Np_StreamProfile.kProfileOriginal;
            else if (profile == "Low")
                return Np_StreamProfile.kProfileLow;
            else if (profile == "Minimum")
                return Np_StreamProfile.kProfileMinimum;
            else
                return Np_StreamProfile.kProfileNormal;
        }
    }
}
