/*
 * Wraps a native camera SDK session in HikVisionDevice. The instance holds the login and live-view
 * handles, with -1 meaning none, and forwards pan, tilt, zoom, focus, alarm-output and reboot
 * requests to Module1's native calls. Native failures become ErrorEvent messages carrying the
 * SDK's own error text. MsgCallbackFunc routes each alarm command code to a plate, GPS or
 * general-alarm handler; the general-alarm handlers only report the alarm type as a verbose debug
 * message. PTZ moves need live view started first because they use the live-view handle, while
 * alarm outputs, autofocus and reboot use the login handle.
 */
using System;
using System.Collections.Generic;
using Emgu.CV;
using Emgu.CV.Structure;




namespace HikVisionSupport
{
    /// <summary>
    /// Frame callback type; NewFrameEvent is declared with this delegate, and its odd name is
    /// referenced by that event, so renaming it changes the public API.
    /// </summary>
    public delegate void NewFame(Image<Bgr, Byte> image);
    public delegate void NewGPSLocation(HikVisionGPSResult GPSResult);
    /// <summary>
    /// Every error and diagnostic message has this shape: a severity, a short message and an
    /// optional longer description, which FireErrorEvent's shorter overload leaves as an empty
    /// string.
    /// </summary>
    public delegate void ErrorEventHandler(ErrorLevel Level, String errmsg, String description);
    public delegate void NewLPRResult(HikVisionLPRResult LPRResult);


    /// <summary>
    /// Severity rises with the numeric value, so a subscriber can filter with a single comparison.
    /// In this file native call failures are sent as HIK_CRITICAL, alarm notices as
    /// HIK_VERBOSE_DEBUG and unrecognised callback commands as HIK_DEBUG.
    /// </summary>
    public enum ErrorLevel
    {
        HIK_VERY_VERBOSE_DEBUG = 0,
        HIK_VERBOSE_DEBUG = 1,
        HIK_DEBUG = 2,
        HIK_INFO = 3,
        HIK_WARNING = 4,
        HIK_ERROR = 5,
        HIK_CRITICAL = 6,
        // The names LPRCommon's callers use for the same levels.
        Debug = HIK_DEBUG, Info = HIK_INFO, Warning = HIK_WARNING, Error = HIK_ERROR, Critical = HIK_CRITICAL
    };


    /// <summary>
    /// Name stays null until something assigns it, so consumers of GetChannels should expect a
    /// channel without a name.
    /// </summary>
    public class HikVisionChannel
    {
        public String Name = null;
        public int ChannelNumber;
    }


    public class HikVisionLPRResult
    {
        public enum VehicleTravelDirectionEnum
        {
            Unknown = 0,
            Towards = 1,
            Away = 2
        }

        public enum DetectionResultTypeEnum
        {
            Uninitialised = 0,
            LPRPlateResult = 1,
            LineCrossing = 2,
            FaceDetected = 3,
            // The names LPRCommon's callers use: a plate read, and a vehicle without a readable plate.
            PlateDetected = LPRPlateResult,
            NoPlateDetected = 4,
        }

        /// <summary>
        /// A new result starts as Uninitialised, with an Unknown direction and not yet read, so a
        /// consumer can tell whether a handler has filled the detection type in.
        /// </summary>
        public HikVisionLPRResult()
        {
           DetectionResultype = DetectionResultTypeEnum.Uninitialised;
           VehicleTravelDirection = VehicleTravelDirectionEnum.Unknown;
           bHandled = false;
        }

        public float Latitude;
        public float Longitude ;
        public string NumberPlate;
        /// <summary>
        /// PlateRect and DetectionTime are typed as ValueType, so they hold boxed structs and
        /// readers must cast them back to the concrete type that was stored.
        /// </summary>
        public ValueType PlateRect;
        public ValueType DetectionTime ;
        public Image<Bgr, Byte> FrameImage = null;
        public Image<Bgr, Byte> NumberPlateImage = null;
        /// <summary>
        /// The JPEG byte arrays sit beside the decoded Emgu images; either pair may stay null
        /// depending on what the filling code supplies.
        /// </summary>
        public byte[] FrameImageJPG = null;
        public byte[] NumberPlateImageJPG = null;
        public DetectionResultTypeEnum DetectionResultype; // im abusing this variable to represent the plate, line crossing, 
        public VehicleTravelDirectionEnum VehicleTravelDirection;
        public bool bHandled; // has it been read
    }

    /// <summary>
    /// Valid tells whether the fix can be used; when it is false, ErrorMessage is the field meant
    /// to explain why, and the coordinates keep their zero defaults.
    /// </summary>
    public class HikVisionGPSResult
    {
        public bool Valid;
        public string ErrorMessage = null;
        public float Latitude = 0.0f;
        public float Longitude = 0.0f;
        public DateTime GMTTime;
        public int Heading = 0;
        public int Height = 0;
        public int Speed = 0;
    }


    public partial class HikVisionDevice : IDisposable
    {
        /// <summary>
        /// Login handle from the SDK; -1 means not logged in, and TriggerEvent refuses to act while
        /// it is -1.
        /// </summary>
        protected int m_lUserID;
        /// <summary>
        /// Live-view handle; -1 means no live view, which makes Stop skip the native call and
        /// PTZControl fail.
        /// </summary>
        protected int m_lPlayHandle;
        protected int m_lPort;
        /// <summary>
        /// Alarm-channel handle, set to -1 by the constructor.
        /// </summary>
        protected int m_AlarmHandle;
        protected int m_SoftwareVersion;
        protected int m_SoftwareVersionV1;
        protected int m_SoftwareVersionV2;
        protected int m_SoftwareVersionV3;


        protected List<HikVisionChannel> m_Channels;
        protected String m_DeviceName;
        protected String m_DeviceType;
        protected String m_DeviceSerialNumber;
        protected String m_FirmwareVersion;
        /// <summary>
        /// Position values start at zero, while Heading, Height and Speed start at -1 to mark them
        /// as not yet known.
        /// </summary>
        protected float Latitude;
        protected float Longitude;
        protected int Heading;
        protected int Height;
        protected int Speed;
        /// <summary>
        /// Counter reported by GetUnhandledLPRResultsCount; it starts at zero.
        /// </summary>
        protected int UnhandledLPRResults;
        /// <summary>
        /// -1 means no frame-rate limit; any other value sets m_TicksPerFrame through SetFrameRate.
        /// </summary>
        protected int m_FPS; // framerate

        protected int m_LastFrameTickCount;
        /// <summary>
        /// Interval between frames, computed as 1000 / fps, so ticks are treated as milliseconds.
        /// </summary>
        protected int m_TicksPerFrame;
        protected int m_LastLPRResultTickCount;

        public event NewFame NewFrameEvent;
        public event NewGPSLocation NewGPSEvent;
        public event ErrorEventHandler ErrorEvent;
        public event NewLPRResult NewLPRResultEvent;

        /// <summary>
        /// Checks for subscribers first, because raising an event with no handlers would throw a
        /// NullReferenceException.
        /// </summary>
        protected void FireErrorEvent(ErrorLevel Level, String errmsg, String description)
        {
            if (ErrorEvent != null)
                ErrorEvent(Level, errmsg, description);
        }

        protected void FireErrorEvent(ErrorLevel Level, String errmsg)
        {
            if (ErrorEvent != null)
                ErrorEvent(Level, errmsg, "");
        }

        /// <summary>
        /// Turns degrees, minutes and seconds into decimal degrees. For example, 51°30'36" gives
        /// (30*60 + 36) / 3600 = 1836 / 3600 = 0.51, and adding 51 degrees yields 51.51.
        /// </summary>
        protected float ConvertToDecimalDegrees(int degree, int minute, int second)
        {
            return ((float)((minute * 60) + second) / (float)(3600.0)) + (float)degree;
        }


        /// <summary>
        /// Puts every handle at -1 and every text field except the serial number at "", so the
        /// getters return empty strings and not null before connection.
        /// </summary>
        public HikVisionDevice()
        {
           
            m_lUserID = -1;
            m_lPlayHandle = -1;
            m_lPort = -1;
            m_Channels = new List<HikVisionChannel>();
            m_FPS = -1; // infinite
            // Both timestamps start at construction time, so the first interval is measured from
            // when the object was created.
            m_LastFrameTickCount = (int)Module1.GetTickCount();
            m_LastLPRResultTickCount = (int)Module1.GetTickCount();
            m_TicksPerFrame = 0;
            m_AlarmHandle = -1;
            m_SoftwareVersion = 0;
            m_FirmwareVersion = "";
            m_DeviceName = "";
            m_DeviceType = "";
            Latitude = 0.0f;
            Longitude = 0.0f;
            Heading = -1;
            Height = -1;
            Speed = -1;
            UnhandledLPRResults = 0;
            // GC.KeepAlive keeps the instance reachable up to this point; the methods below repeat
            // it after their native calls for the same reason.
            GC.KeepAlive(this);
        }

  
        /// <summary>
        /// Disconnect runs only on an explicit Dispose call (disposing is true), not on a finalizer
        /// path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Disconnect();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int GetUserID()
        {
            return m_lUserID;
        }

        public int GetUnhandledLPRResultsCount()
        {
            return UnhandledLPRResults;
        }

        public String GetDeviceName()
        {
            return m_DeviceName;
        }

        public String GetDeviceType()
        {
            return m_DeviceType;
        }

        /// <summary>
        /// Returns null until the serial number is assigned, because the constructor leaves this
        /// one string unset.
        /// </summary>
        public String GetSerialNumber()
        {
            return m_DeviceSerialNumber;
        }

        public String GetFirmwareVersion()
        {
            return m_FirmwareVersion;
        }

        /// <summary>
        /// Returns the device's own list, not a copy, so changes made by a caller change the
        /// device's channel list.
        /// </summary>
        public List<HikVisionChannel> GetChannels()
        {
            return m_Channels;
        }


        /// <summary>
        /// Does nothing when live view is not running; when the native stop fails, the SDK's error
        /// text is reported at critical level.
        /// </summary>
        public unsafe bool Stop()
        {
              if(m_lPlayHandle!=-1)
                if (Module1.NET_DVR_StopRealPlay(m_lPlayHandle) == 0)
                {
                    String errmsg = "NET_DVR_StopRealPlay Error: " + new String(Module1.NET_DVR_GetErrorMsg(null));
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_CRITICAL, errmsg, "");
                    GC.KeepAlive(this);
                    return false;
                }
                m_lPlayHandle = -1;
                GC.KeepAlive(this);
                return true;
        }


        /// <summary>
        /// Passing -1 turns throttling off and leaves m_TicksPerFrame as it was. For example, fps
        /// 25 gives 1000 / 25.0 = 40 ticks per frame and restarts the frame timer.
        /// </summary>
        public void SetFrameRate(int fps)
        {
            m_FPS = fps;
            if (fps != -1)
            {
                m_LastFrameTickCount = (int)Module1.GetTickCount();
                m_TicksPerFrame = (int)(1000.0 / (float)fps);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the login handle, not the live-view handle, and returns true only if the native
        /// call returns exactly 1.
        /// </summary>
        public bool AutoFocus(int channel)
        {
            bool ret = Module1.NET_DVR_FocusOnePush(m_lUserID, channel) == 1 ? true : false;
            GC.KeepAlive(this);
            return ret;
        }

   
        /// <summary>
        /// Stop is passed through to PTZControl, which sends it to the SDK as 1 or 0. A move is
        /// therefore normally one call with Stop false, then a second call with Stop true.
        /// </summary>
        public bool Zoom(bool ZoomIn,bool Stop)
        {
            if (ZoomIn)
                return PTZControl((uint)Module1.PTZCommand.ZOOM_IN, Stop);
            else
                return PTZControl((uint)Module1.PTZCommand.ZOOM_OUT, Stop);
        }

  
        public bool Focus(bool FocusNear, bool Stop)
        {
            if (FocusNear)
                return PTZControl((uint)Module1.PTZCommand.FOCUS_NEAR, Stop);
            else
                return PTZControl((uint)Module1.PTZCommand.FOCUS_FAR, Stop);
        }


        /// <summary>
        /// The names say Pan, but Up and Down map to tilt commands and the diagonals combine both
        /// axes.
        /// </summary>
        public enum PanDirection
        {
            Up          = 0,
            Down        = 1,
            Left        = 2,
            Right       = 3,
            UpLeft      = 4,
            UpRight     = 5,
            DownLeft    = 6,
            DownRight   = 7
        }


        public bool Pan(PanDirection direction, bool Stop)
        {
            switch (direction)
            {
                case PanDirection.Up:
                    return PTZControl((uint)Module1.PTZCommand.TILT_UP, Stop);
                case PanDirection.Down:
                    return PTZControl((uint)Module1.PTZCommand.TILT_DOWN, Stop);
                case PanDirection.Left:
                    return PTZControl((uint)Module1.PTZCommand.PAN_LEFT, Stop);
                case PanDirection.Right:
                    return PTZControl((uint)Module1.PTZCommand.PAN_RIGHT, Stop);
                case PanDirection.UpLeft:
                    return PTZControl((uint)Module1.PTZCommand.UP_LEFT, Stop);
                case PanDirection.UpRight:
                    return PTZControl((uint)Module1.PTZCommand.UP_RIGHT, Stop);
                case PanDirection.DownLeft:
                    return PTZControl((uint)Module1.PTZCommand.DOWN_LEFT, Stop);
                case PanDirection.DownRight:
                    return PTZControl((uint)Module1.PTZCommand.DOWN_RIGHT, Stop);
            }
            // Reached only for a value outside the enum, for example a cast integer; it returns
            // false without raising an error event.
            return false;
        }

        /// <summary>
        /// Reboot the device.
        /// </summary>
        public void Reboot()
        {
            Module1.NET_DVR_RebootDVR(m_lUserID);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Returns false at once, with no error event, when not logged in. Otherwise it drives
        /// alarm output AlarmNo high or low and reports a native failure at critical level.
        /// </summary>
        public unsafe bool TriggerEvent(int AlarmNo, bool active)
        {
            if (m_lUserID == -1)
                return false;
            String errmsg;
            // The native call signals success with 1; any other return is treated as failure.
            bool ret = Module1.NET_DVR_SetAlarmOut(m_lUserID, AlarmNo, (active) ? 1 : 0) == 1 ? true : false;
            if (!ret)
            {
                errmsg = "Trigger Event Fail:" + new String(Module1.NET_DVR_GetErrorMsg(null));
                if (ErrorEvent != null)
                    ErrorEvent(ErrorLevel.HIK_CRITICAL, errmsg, "");
            }
            GC.KeepAlive(this);
            return ret;
        }


        public Image<Bgr,Byte> GetCameraImage()
        {
            return null;
        }


        /// <summary>
        /// Entry point for native alarm notifications. lCommand picks the handler, and the other
        /// arguments are passed on unchanged, so each handler must interpret pAlarmInfo according
        /// to the command that routed to it.
        /// </summary>
        public unsafe void MsgCallbackFunc(int lCommand, NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser)
        {
            switch (lCommand)
            {
                case 0x3050:
                    ProcessPlateResult(pAlarmer, pAlarmInfo, dwBufLen, pUser);
                break;

                case 0x2800:
                    ProcessPlateResult_New(pAlarmer, pAlarmInfo, dwBufLen, pUser);
                break;

                case 0x1202:
                   ProcessGPSResult(pAlarmer, pAlarmInfo,dwBufLen, pUser);
                break;

                case 0x1100:
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:" + lCommand, "");
                    ProcessCommAlarm(pAlarmer, pAlarmInfo, dwBufLen, pUser);
                break;

                case 0x1102:
                    ProcessCommAlarm_Rule(pAlarmer, pAlarmInfo, dwBufLen, pUser);
                break;

                // channel and scene detecect alarm
                case 0x4000:
                    ProcessCommAlarm_V30(pAlarmer, pAlarmInfo, dwBufLen, pUser);
                break;

                // These command codes are received on purpose and dropped without any message.
                case 0x1103:
                case 0x1500:
                case 0x3063:
                case 0x4001:
                case 0x4002:
                    break;

                        
                 // Unrecognised codes are reported at HIK_DEBUG; concatenating lCommand prints it
                 // in decimal, not in the hex form used by the case labels.
                 default:
                    String errmsg = "New unknown alarm:" + lCommand;
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_DEBUG, errmsg, "");
                break;
            }
           
        }

        /// <summary>
        /// Reads the first four bytes of pAlarmInfo as the alarm type and sends a verbose debug
        /// message naming it; types not listed are ignored silently. The buffer must hold at least
        /// an int.
        /// </summary>
        protected unsafe void ProcessCommAlarm(NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser)
        {
            switch (*(int*)pAlarmInfo)
            {
                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SEM_ALARM: //0 semaphore alarm
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:semaphore alarm", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_DISK_FULL: //1 hard disk full
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:hard disk full", "");
                    break;


                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_VIDEO_LOST: //2 video lost
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:video lost", "");
                    break;


                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_MOTION_DETECT: //3 motion detection
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:motion detection", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_DISK_UNFORMAT: //4 hard disk unformatted
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:hard disk unformatted", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_DISK_ERROR: //5 hard disk error
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:hard disk error", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_TAMPER_PROOF: //6 tampering detection
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:tampering detection", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_VIDEO_TYPE: //7 unmatched video format (PAL or NTSC)
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:unmatched video format (PAL or NTSC)", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_ILLEGAL_ACCESS: //8 illegal access
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:illegal access", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_VIDEO_SIGNAL_ABNORMAL: //9 video signal is abnormal
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:video signal is abnormal", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_RECORD_SIGNAL_EXECPTION: //10 recording / capture is abnormal
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:recording / capture is abnormal", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_INTELLIGENT_SCENE_CHANGE: //11 intelligent scene changed
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:intelligent scene changed", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_RAID_EXECPTION: //12 RAID is abnormal
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:RAID is abnormal", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_REC_RESOLVING_NOT_MATCH: //13 recording resolution does not match with which of front-end camera
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:recording resolution does not match with which of front-end camera", "");
                    break;
            }
        }


        /// <summary>
        /// Mirrors ProcessCommAlarm for the command routed here; the "V30" in each message is the
        /// only way a subscriber can tell which path produced it.
        /// </summary>
        protected unsafe void ProcessCommAlarm_V30(NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser)
        {
            switch (*(int*)pAlarmInfo)
            {
                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SEM_ALARM: //0 semaphore alarm
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:semaphore alarm", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_DISK_FULL: //1 hard disk full
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:hard disk full", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_VIDEO_LOST: //2 video lost
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:video lost", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_MOTION_DETECT: //3 motion detection
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:motion detection", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_DISK_UNFORMAT: //4 hard disk unformatted
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:hard disk unformatted", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_DISK_ERROR: //5 hard disk error
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:hard disk error", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_TAMPER_PROOF: //6 tampering detection
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:tampering detection", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_VIDEO_TYPE: //7 unmatched video format (PAL or NTSC)
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:unmatched video format (PAL or NTSC)", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_ILLEGAL_ACCESS: //8 illegal access
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:illegal access", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_VIDEO_SIGNAL_ABNORMAL: //9 video signal is abnormal
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:video signal is abnormal", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_RECORD_SIGNAL_EXECPTION: //10 recording / capture is abnormal
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:recording / capture is abnormal", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_INTELLIGENT_SCENE_CHANGE: //11 intelligent scene changed
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:intelligent scene changed", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_RAID_EXECPTION: //12 RAID is abnormal
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:RAID is abnormal", "");
                    break;

                case (int)Module1.NET_DVR_SMART_ALARM_TYPE.ALARM_TYPE_SMART_REC_RESOLVING_NOT_MATCH: //13 recording resolution does not match with which of front-end camera
                    if (ErrorEvent != null)
                        ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm V30:recording resolution does not match with which of front-end camera", "");
                    break;
            }
        }


        /// <summary>
        /// Works only while live view is running, because the native PTZ call takes the play
        /// handle. The stop flag is sent as 1 or 0.
        /// </summary>
        protected unsafe bool PTZControl(uint command, bool stop)
        {
            if (m_lPlayHandle != -1)
            {
                if (Module1.NET_DVR_PTZControl(m_lPlayHandle, command, (uint)((stop) ? 1 : 0)) == 0)
                {
                    // A zero return is reported only when the SDK also holds a nonzero last error,
                    // but the method returns false either way.
                    if (Module1.NET_DVR_GetLastError() > 0)
                    {
                        String errmsg = "PTZ control failed: " + new String(Module1.NET_DVR_GetErrorMsg(null));
                        if (ErrorEvent != null)
                            ErrorEvent(ErrorLevel.HIK_CRITICAL, errmsg, "");
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                GC.KeepAlive(this);
                return true;
            }

            new String(Module1.NET_DVR_GetErrorMsg(null));
            // Without a play handle, the method reports a fixed message telling the caller to
            // start video first and returns false.
            if (ErrorEvent != null)
                ErrorEvent(ErrorLevel.HIK_CRITICAL, "PTZ control failed: Video play must be started first.", "");
            GC.KeepAlive(this);
            return false;
        }

    }
}
