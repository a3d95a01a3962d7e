/*
 * Describes one camera feed: its video source and connection details, recording and rendering
 * options, map coordinates, recognition settings, and a connection block for each video-management
 * vendor. The constructor builds every nested config, so none is null after construction.
 * XmlSerializer also runs that constructor, so the nested configs survive loading a stored
 * document that lacks their elements.
 */
using System;
using System.Xml.Serialization;
using LPRCommon.Utility;

namespace LPRCommon.Config
{
	[Serializable]
	public class CameraConfig
	{
        public bool OutOfProcessCamera1;
		public string VideoSource;
		public string CameraName;
		public string ServerName;
		public string CameraSource;
		public string IPCameraURL;
		public string IPCameraUsername;
		public string IPCameraPassword;
		public string LocalSource;
		public string VideoPlaybackFile;
		public string HTTPURL;
		public string HTTPUsername;
		public string HTTPPassword;
        public string HTTPPort;
		public int HTTPRefreshPeriod;
		public string RecordFile;
		public bool RecordEnabled;
		public string RecordVideoCodec;
		public int RecordBreakFilesSizeMB;
		public int RenderFrameRate;
		public bool RenderDisabled;
        public bool CaptureVideo;

        public float Latitude;
        public float Longitude;
        public LPRConfig LPRConfig;
        public NuuoServerConfig NuuoConfig;
        public MilestoneServerConfig MilestoneConfig;
        /// <summary>
        /// OptionalField lets a binary-formatted stream saved without this member still
        /// deserialize. That formatter skips the constructor, so the member then holds its type
        /// default (null or false) rather than the value set below.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public CathexisServerConfig CathexisConfig;
        [System.Runtime.Serialization.OptionalField]
        public HikVisionConfig HikConfig;
        [System.Runtime.Serialization.OptionalField]
        public DahauConnectorConfigClass DahuaConfig;

        [System.Runtime.Serialization.OptionalField]
        public bool ShowMotionDetection;
        [System.Runtime.Serialization.OptionalField]
        public bool ShowLPRRegion;
        [System.Runtime.Serialization.OptionalField]
        public bool ShowLPRQueue;

        [System.Runtime.Serialization.OptionalField]
        public string CameraID;

        [System.Runtime.Serialization.OptionalField]
        public string CentralDBID;

        [System.Runtime.Serialization.OptionalField]
        public string ObvoBexID;

        [System.Runtime.Serialization.OptionalField]
        public string CameraP1;

        [System.Runtime.Serialization.OptionalField]
        public string CameraP2;

        [System.Runtime.Serialization.OptionalField]
        public bool UseGPS;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CameraConfig()
		{
            LPRConfig = new LPRConfig();
            NuuoConfig = new NuuoServerConfig();
            MilestoneConfig = new MilestoneServerConfig();
            HikConfig = new HikVisionConfig();
            CathexisConfig = new CathexisServerConfig();
            DahuaConfig = new DahauConnectorConfigClass();
            // Out-of-process mode and video capture default on, while the overlay flags default
            // off. String fields not listed here, such as VideoSource and ObvoBexID, start null.
            OutOfProcessCamera1 = true;
            CaptureVideo = true;
            ShowMotionDetection = false;
            ShowLPRRegion = false;
            ShowLPRQueue = false;
            CameraID = "";
            CentralDBID = "";
            CameraP1 = "";
            CameraP2 = "";
            UseGPS = false;
        }
    }
}
