/*
 * The other half of HikVisionDevice, written from its callers: login and logout, live view with the frame-rate
 * throttle, alarm registration, the GPS reading and the alarm handlers that MsgCallbackFunc routes to. Failures
 * are sent as ErrorEvent messages with the SDK's own error text. With the Module1 stand-in (stubs/HCNetSDK) no
 * device is reached, so Connect fails and the live-view and alarm paths never run.
 */
using System;
using Emgu.CV;
using Emgu.CV.Structure;

namespace HikVisionSupport
{
    public partial class HikVisionDevice
    {
        /// <summary>
        /// Callbacks handed to the SDK are kept in fields, so the garbage collector cannot free a delegate the
        /// SDK still calls.
        /// </summary>
        protected Module1.MSGCallBack m_AlarmCallback;
        protected Module1.DecodedFrameCallBack m_FrameCallback;
        /// <summary>
        /// When the last GPS alarm was received (UTC); GetGPSData reports it as the fix time.
        /// </summary>
        protected DateTime m_GPSTime;

        protected unsafe String GetLastErrorMessage()
        {
            return new String(Module1.NET_DVR_GetErrorMsg(null));
        }

        /// <summary>
        /// Logs in, dropping any earlier login first. On success the name, type, serial number, firmware version
        /// and channel list are filled in from the device; on failure the SDK's error text is reported at
        /// critical level and false is returned.
        /// </summary>
        public bool Connect(String address, int port, String username, String password)
        {
            if (m_lUserID != -1)
                Disconnect();

            Module1.DeviceInfo info;
            int userID = Module1.NET_DVR_Login(address, port, username, password, out info);
            if (userID < 0)
            {
                FireErrorEvent(ErrorLevel.HIK_CRITICAL, "NET_DVR_Login Error: " + GetLastErrorMessage(), address + ":" + port);
                GC.KeepAlive(this);
                return false;
            }

            m_lUserID = userID;
            m_DeviceName = info.DeviceName;
            m_DeviceType = info.DeviceType;
            m_DeviceSerialNumber = info.SerialNumber;
            m_FirmwareVersion = info.FirmwareVersion;
            m_Channels.Clear();
            for (int i = 0; i < info.ChannelCount; i++)
                m_Channels.Add(new HikVisionChannel { ChannelNumber = info.StartChannel + i });

            FireErrorEvent(ErrorLevel.HIK_INFO, "Connected to " + address + ":" + port);
            GC.KeepAlive(this);
            return true;
        }

        public bool IsConnected()
        {
            return m_lUserID != -1;
        }

        /// <summary>
        /// Stops live view, closes the alarm channel and logs out. Safe to call when not connected, when it
        /// does nothing and returns true; false means the logout itself failed.
        /// </summary>
        public bool Disconnect()
        {
            Stop();
            m_lPlayHandle = -1;
            UnregisterForAlarms(0);

            bool ret = true;
            if (m_lUserID != -1)
            {
                if (Module1.NET_DVR_Logout(m_lUserID) == 0)
                {
                    FireErrorEvent(ErrorLevel.HIK_ERROR, "NET_DVR_Logout Error: " + GetLastErrorMessage());
                    ret = false;
                }
                m_lUserID = -1;
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Starts live view of a channel; its frames arrive through NewFrameEvent. Needs a login.
        /// </summary>
        public bool Start(int channel)
        {
            if (m_lUserID == -1)
            {
                FireErrorEvent(ErrorLevel.HIK_CRITICAL, "Start failed: not connected to the device.");
                return false;
            }

            if (m_lPlayHandle != -1)
            {
                Stop();
                m_lPlayHandle = -1;
            }

            m_FrameCallback = new Module1.DecodedFrameCallBack(FrameCallbackFunc);
            m_lPlayHandle = Module1.NET_DVR_RealPlay(m_lUserID, channel, m_FrameCallback);
            if (m_lPlayHandle < 0)
            {
                m_lPlayHandle = -1;
                FireErrorEvent(ErrorLevel.HIK_CRITICAL, "NET_DVR_RealPlay Error: " + GetLastErrorMessage());
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Each decoded YV12 frame. With a frame rate set (SetFrameRate), a frame arriving sooner than
        /// m_TicksPerFrame after the last one passed on is dropped before it is converted.
        /// </summary>
        protected void FrameCallbackFunc(IntPtr pBuf, int width, int height)
        {
            if (m_FPS != -1)
            {
                int now = (int)Module1.GetTickCount();
                if (now - m_LastFrameTickCount < m_TicksPerFrame)
                    return;
                m_LastFrameTickCount = now;
            }

            NewFame handler = NewFrameEvent;
            if (handler == null)
                return;
            try
            {
                handler(HikVisionUtility.ConvertYV12toBGR(pBuf, width, height));
            }
            catch (Exception e)
            {
                FireErrorEvent(ErrorLevel.HIK_ERROR, "Frame error: " + e.Message);
            }
        }

        /// <summary>
        /// Opens the device's alarm channel, so plate, GPS and other alarms reach MsgCallbackFunc. Alarms are
        /// per device, so the channel number does not narrow them. Needs a login; true if already open.
        /// </summary>
        public unsafe bool RegisterForAlarms(int channel)
        {
            if (m_lUserID == -1)
            {
                FireErrorEvent(ErrorLevel.HIK_CRITICAL, "Register for alarms failed: not connected to the device.");
                return false;
            }
            if (m_AlarmHandle != -1)
                return true;

            m_AlarmCallback = new Module1.MSGCallBack(MsgCallbackFunc);
            m_AlarmHandle = Module1.NET_DVR_SetupAlarmChan(m_lUserID, m_AlarmCallback, null);
            if (m_AlarmHandle < 0)
            {
                m_AlarmHandle = -1;
                FireErrorEvent(ErrorLevel.HIK_CRITICAL, "NET_DVR_SetupAlarmChan Error: " + GetLastErrorMessage());
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Closes the alarm channel; true when none is open. The handle is dropped even if closing fails.
        /// </summary>
        public bool UnregisterForAlarms(int channel)
        {
            if (m_AlarmHandle == -1)
                return true;

            bool ret = Module1.NET_DVR_CloseAlarmChan(m_AlarmHandle) != 0;
            if (!ret)
                FireErrorEvent(ErrorLevel.HIK_CRITICAL, "NET_DVR_CloseAlarmChan Error: " + GetLastErrorMessage());
            m_AlarmHandle = -1;
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// The last position the device reported through a GPS alarm. Not valid while not connected or before
        /// any GPS alarm has arrived (Heading is still -1 then).
        /// </summary>
        public HikVisionGPSResult GetGPSData()
        {
            HikVisionGPSResult result = new HikVisionGPSResult();
            if (m_lUserID == -1)
            {
                result.Valid = false;
                result.ErrorMessage = "Not connected to the device.";
            }
            else if (Heading == -1)
            {
                result.Valid = false;
                result.ErrorMessage = "No GPS data received from the device.";
            }
            else
            {
                result.Valid = true;
                result.Latitude = Latitude;
                result.Longitude = Longitude;
                result.Heading = Heading;
                result.Height = Height;
                result.Speed = Speed;
                result.GMTTime = m_GPSTime;
            }
            return result;
        }

        /// <summary>
        /// Reports an alarm whose buffer this build cannot read: the Module1 stand-in defines no alarm
        /// structures, so nothing is decoded from pAlarmInfo.
        /// </summary>
        protected void ReportUndecodedAlarm(String kind, uint dwBufLen)
        {
            FireErrorEvent(ErrorLevel.HIK_WARNING, "New " + kind + " alarm (" + dwBufLen + " bytes) not decoded: no SDK alarm structures in this build.");
        }

        /// <summary>
        /// Plate result alarms (the older and the newer command). Undecoded, each one counts as an LPR result
        /// nothing could handle, which GetUnhandledLPRResultsCount reports.
        /// </summary>
        protected unsafe void ProcessPlateResult(NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser)
        {
            UnhandledLPRResults++;
            m_LastLPRResultTickCount = (int)Module1.GetTickCount();
            ReportUndecodedAlarm("plate result", dwBufLen);
        }

        protected unsafe void ProcessPlateResult_New(NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser)
        {
            UnhandledLPRResults++;
            m_LastLPRResultTickCount = (int)Module1.GetTickCount();
            ReportUndecodedAlarm("plate result (new)", dwBufLen);
        }

        protected unsafe void ProcessGPSResult(NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser)
        {
            ReportUndecodedAlarm("GPS", dwBufLen);
        }

        /// <summary>
        /// Rule (behaviour analysis) alarms are only reported, like the other general alarms.
        /// </summary>
        protected unsafe void ProcessCommAlarm_Rule(NET_DVR_ALARMER* pAlarmer, sbyte* pAlarmInfo, uint dwBufLen, void* pUser)
        {
            if (ErrorEvent != null)
                ErrorEvent(ErrorLevel.HIK_VERBOSE_DEBUG, "New process alarm:rule alarm", "");
        }
    }
}
