/*
 * Defines the XML-serializable settings classes: a server-wide DataServerConfig that owns cameras,
 * GPS devices, notification rules and sub-settings; a client connection profile; per-camera
 * recognition settings; and a NotificationConfig base with one subclass per delivery channel.
 * XmlSerializer builds each object through its parameterless constructor and then overwrites only
 * the members present in the XML, so constructor values act as defaults for anything absent.
 * Derived types held in base-typed fields and lists round-trip only because they are named in
 * XmlInclude attributes. Password properties pass through a shared string encryptor, and
 * notification rules are ordered by NotificationComparer on Priority.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;

using System.Runtime.Serialization;

using LPRCommon.Security;
using LPRCommon.Alerts.Email;
using LPRCommon.Alerts.PhpBB;
using LPRCommon.Alerts.GateKeeper;

namespace LPRCommon.Config
{
    /// <summary>
    /// DataServerConfig creates one of these in its constructor, so a loaded server config has a
    /// StatusUpdateConfig even when the XML has no StatusUpdate element.
    /// </summary>
    [Serializable()]
    public class StatusUpdateConfig
    {
        public string ToAddresses;

        public bool bAlertOnCameraWarnings;
        public bool bAlertOnCameraError;
        public bool bAlertOnCameraRecovery;

        public bool bAlertOnVaultDisconnect;
        public bool bAlertOnVaultReconnect;

        public string TelegramBotAPIKey;
        public string TelegramChatName;
        public string TelegramChatID;

        public int CameraRecoveryTime;
        public int ObvoBexRecoveryTime;

        /// <summary>
        /// Strings start empty rather than null, so a value absent from the XML reads back as an
        /// empty string and callers can use it without a null check.
        /// </summary>
        public StatusUpdateConfig()
        {
            ToAddresses = "";

            bAlertOnCameraWarnings = true;
            bAlertOnCameraError = true;
            bAlertOnCameraRecovery = true;

            bAlertOnVaultDisconnect = true;
            bAlertOnVaultReconnect = true;

            TelegramBotAPIKey = "";
            TelegramChatID = "";
            TelegramChatName = "";

            ObvoBexRecoveryTime = 5;
            CameraRecoveryTime = 5;
        }
    }

    /// <summary>
    /// XmlSerializer can only read and write a derived object through a base-typed member, such as
    /// an entry in LPRCameras or GPSDevices, if the concrete type is listed here; a new camera, GPS
    /// or sync type left off this list makes serialization throw InvalidOperationException for an
    /// unexpected type.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(TMTLPRCameraConfig))]
    [XmlInclude(typeof(HikVisionLPRCameraConfig))]
    [XmlInclude(typeof(TattileLPRCameraConfig))]
    [XmlInclude(typeof(GeoVisionLPRCameraConfig))]
    [XmlInclude(typeof(DahuaLPRCameraConfig))]
    [XmlInclude(typeof(GateKeeperDeviceConfig))]
    [XmlInclude(typeof(LPRServerCameraDeviceConfig))]
    [XmlInclude(typeof(WisenetLPRCameraConfig))]
    [XmlInclude(typeof(AxisLPRCameraConfig))]
    [XmlInclude(typeof(MileSightLPRCameraConfig))]
    [XmlInclude(typeof(ProvisionLPRCameraConfig))]
    [XmlInclude(typeof(UnvLPRCameraConfig))]
    [XmlInclude(typeof(ObvoBexConnectionConfig))]
    [XmlInclude(typeof(LPRDataUploadConfig))]
    [XmlInclude(typeof(HikVisionGPSDeviceConfig))]
    [XmlInclude(typeof(WindowsGPSDeviceConfig))]
    [XmlInclude(typeof(StaticGPSDeviceConfig))]
    [XmlInclude(typeof(MikrotikGPSDeviceConfig))]
    [XmlInclude(typeof(TeltonikaGPSDeviceConfig))]
    [XmlInclude(typeof(DataSync_DestinationServersSettings))]
    [XmlInclude(typeof(DataSync_IncomingServerSettings))]
    [XmlInclude(typeof(PlateFilteringConfig))]
    [XmlInclude(typeof(StatusUpdateConfig))]


    public class DataServerConfig
    {
        public string ListenInterface;
        /// <summary>
        /// The 6280, 6281 and 6283 defaults set in the constructor are the same numbers
        /// DataServerConnectionConfig uses for Port, NotificationPort and RemoteManagerPort.
        /// </summary>
        public int ListenPort;
        public int PopupListenPort;
        public int LPRCameraHTTPPort;

        public string AWSIncognitoClientId { get; set; }
        public string AWSIncognitoClientSecret { get; set; }
        public string VehicleRecognitionUploadUrl { get; set; }
        public string VehicleRecognitionResultFetchUrl { get; set; }
        public bool EnableVehicleRecognition { get; set; }
        public int DaysOfHistoricalProcessingVehicleRecognition { get; set; }

        public string DatabaseServer;
        public string DatabaseDatabase;
        public string DatabaseUsername;
        /// <summary>
        /// XmlSerializer skips private fields, so this backing field is never written directly; the
        /// public DatabasePassword property is serialized instead, and its setter encrypts a plain
        /// value when the XML is read.
        /// </summary>
        private string _DatabasePassword;

        public int DBKeepNextPreviousFramesForDays;
        public int DBKeepFramesForDays;
        public int DBKeepDetectionsForDays;
        public int DBKeepDetectionsWithVOIForDays;

        public string Mail_SMTPServerName;
        public int Mail_SMTPServerPort;
        public string Mail_SMTPLoginUser;
        public string Mail_EmailFrom;
        private string _Mail_SMTPPassword;

        public string BulkSMS_Username;
        private string _BulkSMS_Password;
        public string BulkSMS_URL;

        public string Clickatell_Username;
        private string _Clickatell_Password;
        public string Clickatell_API_ID;
        public string Clickatell_URL;

        public List<NotificationConfig> Notifications;

        public List<RemoteVOIListSiteConfig> RemoteSites;
        public List<LPRCommon.Alerts.Email.EmailTemplate> EmailTemplates;

        /// <summary>
        /// OptionalField only affects binary serializers, letting older binary data without the
        /// member still load; XmlSerializer ignores it and simply leaves an absent member at its
        /// constructor value.
        /// </summary>
        [OptionalField]
        public List<PhpBBTemplateClass> PhpBBTemplates;

        [OptionalField]
        public List<PhpBBForumClass> PhpBBForums;

        [OptionalField]
        public bool StoreImagesInDatabase;

        [OptionalField]
        public string ImageStorageDirectory;

        /// <summary>
        /// Private and not serialized, so it is recreated by the constructor on every construction,
        /// including each XML load.
        /// </summary>
        private object NotificationSynchronisationObject;

        [OptionalField]
        public List<BoschPOSBridgeConfig> BoschPOSBridges;

        [OptionalField]
        public int MaximumLicensedLPRCameras;

        [OptionalField]
        public int MaximumLicensedHandhelds;

        [OptionalField]
        public List<LPRCameraConfig> LPRCameras;

        [OptionalField]
        public ObvoBexConnectionConfig ObvoBex;

        [OptionalField]
        public LPRDataUploadConfig LPRDataUpload;

        [OptionalField]
        public int RemoteManagerPort;

        [OptionalField]
        public string DataServerName;

        [OptionalField]
        public string DataServerGUID;

        [OptionalField]
        public List<GPSDeviceConfig> GPSDevices;

        [OptionalField]
        public DataSync_IncomingServerSettings IncomingDataSyncSettings;

        [OptionalField]
        public DataSync_DestinationServersSettings OutgoingDataSyncSettings;

        [OptionalField]
        public Guid GPSDeviceGuid;

        [OptionalField]
        public float Latitude;

        [OptionalField]
        public float Longitude;

        [OptionalField]
        public PlateFilteringConfig PlateFiltering;

        [OptionalField]
        public StatusUpdateConfig StatusUpdate;

        /// <summary>
        /// Setting stores ciphertext and getting returns plain text. Example: assigning "abc"
        /// stores Encrypt("abc") and reading back returns Decrypt of that stored value; assigning a
        /// string that IsEncrypted already accepts stores it unchanged, so feeding back a stored
        /// ciphertext does not encrypt it twice. A stored value the encryptor does not recognise is
        /// returned as it is.
        /// </summary>
        public string DatabasePassword
        {
            get
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(this._DatabasePassword))
                    return StringEncryptionClass.DefaultEncryptor.Decrypt(this._DatabasePassword);
                else
                    return this._DatabasePassword;
            }
            set
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(value))
                {
                    this._DatabasePassword = value;
                    return;
                }
                this._DatabasePassword = StringEncryptionClass.DefaultEncryptor.Encrypt(value);
            }
        }

        /// <summary>
        /// Same encrypt-on-set, decrypt-on-get handling as DatabasePassword, over
        /// _Mail_SMTPPassword.
        /// </summary>
        public string Mail_SMTPPassword
        {
            get
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(this._Mail_SMTPPassword))
                    return StringEncryptionClass.DefaultEncryptor.Decrypt(this._Mail_SMTPPassword);
                else
                    return this._Mail_SMTPPassword;
            }
            set
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(value))
                {
                    this._Mail_SMTPPassword = value;
                    return;
                }
                this._Mail_SMTPPassword = StringEncryptionClass.DefaultEncryptor.Encrypt(value);
            }
        }

        /// <summary>
        /// Same encrypt-on-set, decrypt-on-get handling as DatabasePassword, over
        /// _BulkSMS_Password.
        /// </summary>
        public string BulkSMS_Password
        {
            get
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(this._BulkSMS_Password))
                    return StringEncryptionClass.DefaultEncryptor.Decrypt(this._BulkSMS_Password);
                else
                    return this._BulkSMS_Password;
            }
            set
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(value))
                {
                    this._BulkSMS_Password = value;
                    return;
                }
                this._BulkSMS_Password = StringEncryptionClass.DefaultEncryptor.Encrypt(value);
            }
        }

        /// <summary>
        /// Same encrypt-on-set, decrypt-on-get handling as DatabasePassword, over
        /// _Clickatell_Password.
        /// </summary>
        public string Clickatell_Password
        {
            get
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(this._Clickatell_Password))
                    return StringEncryptionClass.DefaultEncryptor.Decrypt(this._Clickatell_Password);
                else
                    return this._Clickatell_Password;
            }
            set
            {
                if (StringEncryptionClass.DefaultEncryptor.IsEncrypted(value))
                {
                    this._Clickatell_Password = value;
                    return;
                }
                this._Clickatell_Password = StringEncryptionClass.DefaultEncryptor.Encrypt(value);
            }
        }

        /// <summary>
        /// XmlSerializer runs this before applying the XML, so every value here is the default for
        /// an absent element and every list and sub-config starts non-null. DataServerGUID gets a
        /// new Guid on each construction; it only stays the same across loads once it has been
        /// written out and read back.
        /// </summary>
        public DataServerConfig()
        {
            ListenInterface = "*";
            ListenPort = 6280;
            PopupListenPort = 6281;
            RemoteManagerPort = 6283;

            this.EnableVehicleRecognition = false;
            this.VehicleRecognitionUploadUrl =
                "https://vehicle-recognition.example/dev/image";
            this.VehicleRecognitionResultFetchUrl =
                "https://vehicle-recognition.example/dev/data";
            this.AWSIncognitoClientId = string.Empty;
            this.AWSIncognitoClientSecret = string.Empty;
            this.DaysOfHistoricalProcessingVehicleRecognition = 0;

            DatabaseServer = "localhost";
            DatabaseDatabase = "itracklpr";
            DatabaseUsername = "rentetra";
            // Assigned through the property, so the backing field already holds the encrypted form
            // from construction onward.
            DatabasePassword = "rentetra_password";

            DBKeepNextPreviousFramesForDays = 30;
            DBKeepFramesForDays = 180;
            DBKeepDetectionsForDays = 270;
            DBKeepDetectionsWithVOIForDays = 0;

            Mail_SMTPServerName = "mail.lpr-alerts.example";
            Mail_SMTPServerPort = 587;
            Mail_SMTPLoginUser = "lpr@lpr-alerts.example";
            Mail_SMTPPassword = "";
            Mail_EmailFrom = "alerts@lpr-alerts.example";

            BulkSMS_Username = "";
            BulkSMS_Password = "";
            BulkSMS_URL = "http://bulksms.2way.co.za:5567/eapi/submission/send_sms/2/2.0";

            Clickatell_Username = "";
            Clickatell_Password = "";
            Clickatell_API_ID = "";
            Clickatell_URL = "http://api.clickatell.com/http/sendmsg";

            Notifications = new List<NotificationConfig>();

            RemoteSites = new List<RemoteVOIListSiteConfig>();
            // Each DataServerConfig instance gets its own lock object here, which
            // GetSynchronisationObject hands out.
            NotificationSynchronisationObject = new object();

            EmailTemplates = new List<LPRCommon.Alerts.Email.EmailTemplate>();

            PhpBBTemplates = new List<PhpBBTemplateClass>();

            BoschPOSBridges = new List<BoschPOSBridgeConfig>();

            GPSDevices = new List<GPSDeviceConfig>();
            MaximumLicensedLPRCameras = 2;
            MaximumLicensedHandhelds = 2;

            LPRCameras = new List<LPRCameraConfig>();

            ObvoBex = new ObvoBexConnectionConfig();
            LPRDataUpload = new LPRDataUploadConfig();

            StoreImagesInDatabase = false;
            ImageStorageDirectory = "C:\\LPRImages";

            DataServerName = "";
            DataServerGUID = Guid.NewGuid().ToString();

            PhpBBForums = new List<PhpBBForumClass>();

            IncomingDataSyncSettings = new DataSync_IncomingServerSettings();
            OutgoingDataSyncSettings = new DataSync_DestinationServersSettings();

            GPSDeviceGuid = Guid.Empty;
            Latitude = 0;
            Longitude = 0;

            PlateFiltering = new PlateFilteringConfig();
            StatusUpdate = new StatusUpdateConfig();
        }



        /// <summary>
        /// Returns the same object for the lifetime of this instance, so code that locks on it is
        /// serialized only against other code locking the same config instance, not against other
        /// DataServerConfig objects.
        /// </summary>
        public object GetSynchronisationObject()
        {
            return this.NotificationSynchronisationObject;
        }

    }

    /// <summary>
    /// One client-side connection profile; several can be kept, each with its own ProfileName and
    /// display colour.
    /// </summary>
    [Serializable()]
    public class DataServerConnectionConfig
    {
        public string Server;
        public int Port;
        public int NotificationPort;
        public short RemoteManagerPort;
        public string Username;
        public string Password;
        public string Path;
        public string ProfileName;
        [OptionalField]
        public bool OpenPopupWindow;
        [OptionalField]
        public int AlertSound;
        [OptionalField]
        public int AlertSoundVolume;
        [OptionalField]
        public bool Active;
        [OptionalField]
        public bool AutomaticaLogin;
        [OptionalField]
        public bool LoginWithPIN;

        /// <summary>
        /// System.Drawing.Color does not serialize usefully with XmlSerializer, so it is ignored
        /// here and stored through BackColorAsArgb under the element name ConnectionColor instead.
        /// </summary>
        [XmlIgnore]
        public Color ConnectionColor { get; set; }

        [XmlElement("ConnectionColor")]
        public string BackColorAsArgb
        {
            // Stores the colour as a signed ARGB integer in decimal. Example: Color.Blue is
            // 0xFF0000FF, which ToArgb returns as -16776961, so the XML holds "-16776961".
            get { return ConnectionColor.ToArgb().ToString(); }
            set
            {
                // An empty string leaves ConnectionColor at its current value, which after
                // construction is Blue; any non-numeric text makes int.Parse throw FormatException
                // and stops the load.
                if (value.Length != 0)
                    ConnectionColor = Color.FromArgb(int.Parse(value));
            }
        }

        public DataServerConnectionConfig()
        {
            // These port defaults equal DataServerConfig's ListenPort, PopupListenPort and
            // RemoteManagerPort defaults.
            Port = 6280;
            NotificationPort = 6281;
            RemoteManagerPort = 6283;
            Username = "";
            Password = "";
            ProfileName = "";
            Path = "/lpr/rentetra";
            Server = "";
            AlertSound = 0;
            AlertSoundVolume = 100;
            Active = true;
            ConnectionColor = Color.Blue;
            AutomaticaLogin = false;
            LoginWithPIN = false;

        }

    }

    /// <summary>
    /// Recognition parameters for one camera; the constructor values are what a camera starts with
    /// before any are stored.
    /// </summary>
    [Serializable()]
    public class LPRConfig
    {
        public bool enabled;
        public string CountryCode;
        public int MinimumCharacterHeight;
        public int MaximumCharacterHeight;
        public string ContrastLevel;
        public string PrecisionMode;
        public bool BlackOnWhite;
        public bool WhiteOnBlack;
        public bool DeinterlaceVideo;
        public bool VideoIsDeinterlaced;
        public int DeviationAngle;
        public int RotationAngle;
        public int FramesPerSecond;
        public int PlatePresenceTime;
        public int PlateRepeatTimeOut;
        public int MinimumPlateLength;
        public int MaximumPlateLength;
        public int MotionDetection;
        public RectangleF DetectionRectangle;
        public bool PreviousNextFrame;



        [OptionalField]
        public float MotionDetectionLevel;

        [OptionalField]
        public List<PointF> DetectionPolygon;

        [OptionalField]
        public bool UseMovingAverage;

        [OptionalField]
        public bool RecordMissingPlates;

        [OptionalField]
        public float MissingPlateImageCaptureLevel;

        public LPRConfig()
        {
            enabled = true;
            CountryCode = "ZA";
            MinimumCharacterHeight = 8;
            MaximumCharacterHeight = 64;
            ContrastLevel = "Medium";
            PrecisionMode = "Normal";
            BlackOnWhite = true;
            WhiteOnBlack = false;
            DeinterlaceVideo = false;
            VideoIsDeinterlaced = false;
            DeviationAngle = 30;
            RotationAngle = 0;
            FramesPerSecond = 15;
            PlatePresenceTime = 750;
            PlateRepeatTimeOut = 30;
            MinimumPlateLength = 3;
            MaximumPlateLength = 10;
            MotionDetection = 100;
            UseMovingAverage = true;
            DetectionRectangle = new System.Drawing.RectangleF(0, 0, 1, 1);
            // Starting with an empty list rather than null means XML without polygon points reads
            // back as an empty polygon.
            DetectionPolygon = new List<PointF>();
            PreviousNextFrame = true;
            MotionDetectionLevel = 0.1f;
            RecordMissingPlates = false;
            MissingPlateImageCaptureLevel = 0.15f;
        }
    }

    /// <summary>
    /// Used by the generic List sort to sort a list of notifications by priority.
    /// </summary>
    public class NotificationComparer : IComparer<NotificationConfig>
    {
        /// <summary>
        /// Orders notification rules by ascending Priority, with nulls first.
        /// </summary>
        public int Compare(NotificationConfig x, NotificationConfig y)
        {
            // NotificationConfig does not overload ==, so this is reference equality: the same
            // object compared with itself returns 0 before any null test, and two null arguments
            // also return 0 here.
            if (x == y)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            // The int Priority values convert to int? and compare ascending. Example: Priority 5
            // against the default 10000 gives a negative result, so the rule with 5 sorts first.
            // Equal priorities keep no guaranteed order because List.Sort is unstable.
            return (Comparer<int?>.Default.Compare(x.Priority, y.Priority));
        }
    }

    /// <summary>
    /// Base for every notification rule; the XmlInclude list lets a Notifications list typed as
    /// NotificationConfig hold and round-trip each channel subclass.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(EmailNotificationConfig))]
    [XmlInclude(typeof(HttpPostNotificationConfig))]
    [XmlInclude(typeof(HttpGetNotificationConfig))]
    [XmlInclude(typeof(DataServerNotificationConfig))]
    [XmlInclude(typeof(PopupNotificationConfig))]
    [XmlInclude(typeof(NuuoNotificationConfig))]
    [XmlInclude(typeof(XMPPNotificationConfig))]
    [XmlInclude(typeof(BulkSMSNotificationConfig))]
    [XmlInclude(typeof(ClickatellSMSNotificationConfig))]
    [XmlInclude(typeof(JustParkNotificationConfig))]
    [XmlInclude(typeof(CameraNotificationConfig))]
    [XmlInclude(typeof(BVMSNotificationConfig))]
    [XmlInclude(typeof(ZonkeUnicodeNotificationConfig))]
    [XmlInclude(typeof(SeldelorHttpNotificationConfig))]
    [XmlInclude(typeof(TelegramNotificationConfig))]
    [XmlInclude(typeof(GateKeeperNotificationConfig))]
    [XmlInclude(typeof(PhpBBNotificationConfig))]
    [XmlInclude(typeof(MilestoneEventNotificationConfig))]
    [XmlInclude(typeof(IndigoVisionNotificationConfig))]
    public class NotificationConfig
    {
        public string NotificationName;
        public string Description;
        public string NotificationType;

        public bool Active;
        public bool Automatic;

        public Guid GuidID;

        public bool StopProcessingAfterThisRule;

        public bool ConditionVehicleOfInterest;

        public bool ConditionNotVehicleOfInterest;

        public List<int> VOIConditionLevelList;

        /// <summary>
        /// Single-value view over VOIConditionLevelList: the getter returns the first entry, or -1
        /// when the list is empty.
        /// </summary>
        public int VOIConditionLevel
        {
            get
            {
                if (VOIConditionLevelList.Count > 0)
                    return VOIConditionLevelList[0];

                return -1;
            }
            set
            {
                // Assigning -1, the value the getter reports for an empty list, is ignored, so the
                // setter never clears or shrinks the list.
                if (value == -1)
                    return;

                // Appends only values not already present and never replaces the first entry.
                // Example: with the list [3], setting 5 gives [3, 5] and the getter still returns
                // 3; setting 3 again leaves the list unchanged.
                if (VOIConditionLevelList.FindIndex(a => a == value) == -1)
                {
                    VOIConditionLevelList.Add(value);
                }
            }
        }
        public string VOIConditionField;
        public string VOIConditionFieldOperator;
        public string VOIConditionFieldValue;

        public string DetectionConditionField;
        public string DetectionConditionFieldOperator;
        public string DetectionConditionFieldValue;

        public int DetectionConditionStartHour;
        public int DetectionConditionEndHour;

        public int Priority;

        /// <summary>
        /// Defaults to 300 in the constructor; OptionalField has no effect on XML loading, where an
        /// absent element simply keeps that value.
        /// </summary>
        [OptionalField]
        public int AgeInSecondsAfterWhichDetectionsWillNotTriggerNotification;

        /// <summary>
        /// Runs before every subclass constructor, which then replaces the empty NotificationType
        /// with its own tag. GuidID is new on each construction, so a rule keeps the same id only
        /// after it has been saved and reloaded.
        /// </summary>
        public NotificationConfig()
        {

            NotificationName = "";
            Description = "";
            NotificationType = "";

            Active = true;
            Automatic = true;

            GuidID = System.Guid.NewGuid();

            ConditionVehicleOfInterest = false;
            ConditionNotVehicleOfInterest = false;
            VOIConditionLevelList = new List<int>();
            VOIConditionField = "";
            VOIConditionFieldOperator = "";
            VOIConditionFieldValue = "";
            DetectionConditionStartHour = -1;
            DetectionConditionEndHour = -1;
            DetectionConditionField = "";
            DetectionConditionFieldOperator = "";
            DetectionConditionFieldValue = "";

            StopProcessingAfterThisRule = false;

            AgeInSecondsAfterWhichDetectionsWillNotTriggerNotification = 300;

            Priority = 10000;
        }

        public bool CheckVOILevel(string Levels)
        {
            return false;
        }
    }
    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class EmailNotificationConfig : NotificationConfig
    {

        /// <summary>
        /// XmlSerializer writes enum members by name, so renaming a member makes existing XML
        /// holding the old name fail to load; reordering them does not affect XML.
        /// </summary>
        public enum EmailAddressListSource
        {
            VOIFullEmailAddressList,
            VOIShortEmailAddressList,
            LocalEmailAddressList,
            ContactList
        }

        public EmailAddressListSource AddressListSource;
        public Guid EmailTemplateGuid;


        public string DestinationEmailAddresses;
        public List<Guid> ContactGroupList;
        public List<Guid> ContactList;

        public EmailNotificationConfig()
        {
            DestinationEmailAddresses = "";
            NotificationType = "Email";
            // Defaults to a template id supplied by EmailTemplateManagerClass rather than
            // Guid.Empty.
            EmailTemplateGuid = EmailTemplateManagerClass.DetailTemplateCriminalGuid;
            AddressListSource = EmailAddressListSource.LocalEmailAddressList;
            ContactGroupList = new List<Guid>();
            ContactList = new List<Guid>();
        }

    }
    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class HttpPostNotificationConfig : NotificationConfig
    {
        public string Server;
        public int Port;
        public string Path;
        public string Username;
        public string Password;
        public bool IncludeFrame;
        public bool IncludePreviousFrame;
        public bool IncludeNextFrame;
        public bool UseSSL;

        public HttpPostNotificationConfig()
        {
            Path = "";
            Server = "";
            Port = 80;
            Username = "";
            Password = "";
            UseSSL = false;
            NotificationType = "HTTP Post";
            IncludeFrame = false;
            IncludePreviousFrame = false;
            IncludeNextFrame = false;
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class HttpGetNotificationConfig : NotificationConfig
    {
        /// <summary>
        /// Serialized through its implicit parameterless constructor, so the inline initialiser
        /// makes URL empty rather than null when absent, and DelayInSeconds defaults to 0.
        /// </summary>
        [Serializable]
        public class URLParameters
        {
            public int DelayInSeconds;
            public string URL = "";
        }

        public List<URLParameters> URLs;

        public HttpGetNotificationConfig()
        {
            NotificationType = "HTTP Get";
            // Starts empty, so a rule with no URLs is valid data.
            URLs = new List<URLParameters>();
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class IndigoVisionNotificationConfig : NotificationConfig
    {        
        public string AlarmServerAddres;
        public string LocalIpAddress;
        public string EventNumber;
        public string Message;

        public IndigoVisionNotificationConfig()
        {
            NotificationType = "IndigoVision";
            AlarmServerAddres = "";
            LocalIpAddress = "";
            EventNumber = "";
            Message = "";
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class DataServerNotificationConfig : NotificationConfig
    {
        public string ServerName;
        public int Port;
        public string Username;
        public string Password;

        public DataServerNotificationConfig()
        {
            ServerName = "";
            // Same default as DataServerConfig.ListenPort.
            Port = 6280;
            Username = "";
            Password = "";
            NotificationType = "Data Server";
        }
    }
    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class PopupNotificationConfig : NotificationConfig
    {
        /// <summary>
        /// Stored in XML by member name, so "accept" and "reject" must stay spelled as they are for
        /// existing data to load.
        /// </summary>
        public enum TimeOutActionEnum
        {
            accept, 
            reject
        }
        public bool PlaySound;
        public bool BringWindowToFront;
        public bool FlashBackground;

        public bool VerificationRequired;
        public string VerificationNotification;
        public int AutomaticVerificationTimeout;

        public int AudioVisualTimeout;

        [OptionalField]
        public bool CheckPlateImageFirst;


        [OptionalField]
        public TimeOutActionEnum VerificationTimeOutAction;

        public PopupNotificationConfig()
        {
            PlaySound = false;
            BringWindowToFront = false;
            FlashBackground = false;
            NotificationType = "Popup";

            VerificationRequired = true;
            VerificationNotification = "";
            AutomaticVerificationTimeout = 0;
            AudioVisualTimeout = 20;
            CheckPlateImageFirst = false;
            VerificationTimeOutAction = TimeOutActionEnum.accept;
        }
    }


    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class NuuoNotificationConfig : NotificationConfig
    {
        public int Port;

        public NuuoNotificationConfig()
        {
            Port = 4000;
            NotificationType = "Nuuo";
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class XMPPNotificationConfig : NotificationConfig
    {
        public string ServerName;
        public int Port;

        public XMPPNotificationConfig()
        {
            ServerName = "";
            Port = 0;
            NotificationType = "XMPP";
        }
    }
    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class BulkSMSNotificationConfig : NotificationConfig
    {

        /// <summary>
        /// Has the same member names as ClickatellListSource but is a separate type, so values of
        /// one do not convert to the other without a cast.
        /// </summary>
        public enum BulkSMSListSource
        {
            VOIPrimaryEmailAddressList,
            VOISecondaryEmailAddressList,
            LocalCellAddressList,
            ContactList
        }

        public BulkSMSListSource AddressListSource;

        public string Message;
        
        public List<Guid> ContactGroupList;
        public List<Guid> ContactList;

        public string DestinationCellNumbers;
        

        public BulkSMSNotificationConfig()
        {
            AddressListSource = BulkSMSListSource.LocalCellAddressList;
            Message = "";
            NotificationType = "Bulk SMS";
            DestinationCellNumbers = "";
            ContactGroupList = new List<Guid>();
            ContactList = new List<Guid>();
        }
    }
    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class ClickatellSMSNotificationConfig : NotificationConfig
    {

        public enum ClickatellListSource
        {
            VOIPrimaryEmailAddressList,
            VOISecondaryEmailAddressList,
            LocalCellAddressList,
            ContactList
        }

        public ClickatellListSource AddressListSource;

        public string Message;
        public List<Guid> ContactGroupList;
        public List<Guid> ContactList;

        public string DestinationCellNumbers;


        public ClickatellSMSNotificationConfig()
        {
            AddressListSource = ClickatellListSource.LocalCellAddressList;
            Message = "";
            NotificationType = "Clickatell SMS";
            DestinationCellNumbers = "";
            ContactGroupList = new List<Guid>();
            ContactList = new List<Guid>();
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class JustParkNotificationConfig : NotificationConfig
    {

        /// <summary>
        /// Like HttpGetNotificationConfig.URLParameters, each entry pairs a delay with a string,
        /// and the inline initialiser keeps Parameters non-null when absent.
        /// </summary>
        [Serializable]
        public class JP_CameraTrigger
        {
            public int DelayInSeconds;
            public string Parameters = "";
        }

        public string JP_Server;
        public string JP_Path;
        public int JP_Port;
        public string JP_Username;
        public string JP_Password;

        public List<JP_CameraTrigger> JP_CameraTriggers;

        public JustParkNotificationConfig()
        {
            NotificationType = "JustPark";
            JP_Server = "";
            JP_Path = "";
            JP_Port = 8081;
            JP_Username = "";
            JP_Password = "";
            JP_CameraTriggers = new List<JP_CameraTrigger>();
        }
    }


 


    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class CameraNotificationConfig : NotificationConfig
    {
        /// <summary>
        /// Same delay-plus-parameters shape as the other trigger types; Parameters defaults to
        /// empty and DelayInSeconds to 0.
        /// </summary>
        [Serializable]
        public class CameraTrigger
        {
            public int DelayInSeconds;
            public string Parameters = "";
        }

        public List<CameraTrigger> CameraTriggers;

        public CameraNotificationConfig()
        {
            NotificationType = "Camera";
            CameraTriggers = new List<CameraTrigger>();
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class BVMSNotificationConfig : NotificationConfig
    {
        public Guid BVMSBridgeGUID;
        public string Port;
        public string Text;

        /// <summary>
        /// The parameterless constructor, which XmlSerializer uses, generates a fresh bridge id
        /// that stored XML then overwrites; Port and Text stay null until set, unlike most string
        /// fields here.
        /// </summary>
        public BVMSNotificationConfig()
        {
            NotificationType = "BVMS";
            BVMSBridgeGUID = Guid.NewGuid();
        }

        /// <summary>
        /// Links the rule to an existing bridge id; GuidID still comes new from the base
        /// constructor.
        /// </summary>
        public BVMSNotificationConfig(Guid GUID)
        {
            NotificationType = "BVMS";
            BVMSBridgeGUID = GUID;
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class ZonkeUnicodeNotificationConfig : NotificationConfig
    {
        public string ServerName;
        public string CameraID;
        public int VerificationTimeOut;
        public string NotificationsIfPositive;
        public string APIKey;
        public short Port;
        public bool UseSSL;

        public ZonkeUnicodeNotificationConfig()
        {
            // The tag is "Seldelor", which differs from the class name and from the "Seldelor
            // HTTP" tag of SeldelorHttpNotificationConfig, so code comparing NotificationType
            // strings must match exactly.
            NotificationType = "Seldelor";
            VerificationTimeOut = 30;
            ServerName = "";
            APIKey = "";
            CameraID = "{CAMERA_ID}";
            NotificationsIfPositive = "";
            Port = 0;
            UseSSL = true;
        }
    }

    [Serializable()]
    [XmlInclude(typeof(NotificationConfig))]
    public class SeldelorHttpNotificationConfig : NotificationConfig
    {
        public string Server;
        public int Port;
        public string Path;
        public string NotificationsIfPositive;
        public string APIKey;

        public SeldelorHttpNotificationConfig()
        {
            // Distinct from the "Seldelor" tag set by ZonkeUnicodeNotificationConfig, so the two
            // rule types stay separate by NotificationType.
            NotificationType = "Seldelor HTTP";
            Path = "";
            Server = "";
            Port = 80;
            APIKey = "";
            NotificationsIfPositive = "";
        }
    }

}
