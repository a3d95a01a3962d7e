/*
 * Turns licence-plate readings arriving over TCP into DecodedEvent notifications, in one of two
 * modes fixed at construction. In STANDARD mode a native ntcpsdk VRCReceiver owns the socket and
 * calls ReceivedEvent. In STRING mode Start opens its own listener, OnConnectRequest hands each
 * accepted client to a NewConnection thread, and every chunk read there also goes through
 * ReceivedEvent. ReceivedEvent wraps the bytes in DecodedEventArgs, which either decodes them as
 * text with the current Encoding or parses them field by field into DecodedResults. A closed
 * listener or a native stop is reported through VRCReceiverStopped.
 */
using System;
using System.Text;
using System.Drawing;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace VRCLibrary.NET
{
    /// <summary>
    /// Construct it with address, port, timeout, mode, encoding and both handlers, call Start to
    /// begin receiving and Stop to end. In STRING mode the events fire on receive threads or
    /// thread-pool threads, not on the thread that called Start.
    /// </summary>
    public class VRCReceiverNET
    {
        #region STRUCTURES
        /// <summary>
        /// Event payload for one reading; exactly one of StringResult and StandardResult carries
        /// data, and Protocol tells which.
        /// </summary>
        public class DecodedEventArgs : EventArgs
        {
            //Protocol
            private ReceiverProtocol _protocol;
            public ReceiverProtocol Protocol
            {
                get { return _protocol; }
            }
            /// <summary>
            /// Holds the receiver's Encoding as it was when this reading was built; the ASCII
            /// default only lasts until the constructor overwrites it.
            /// </summary>
            private Encoding _encoding = Encoding.ASCII;
            public Encoding Encoding
            {
                get { return _encoding; }
            }
            /// <summary>
            /// Stays empty in STANDARD mode.
            /// </summary>
            private string _stringResult = "";
            public string StringResult
            {
                get { return _stringResult; }
            }

            /// <summary>
            /// Null in STRING mode, so callers must check Protocol before reading it.
            /// </summary>
            private DecodedResults _standardResult;
            public DecodedResults StandardResult
            {
                get { return _standardResult; }
            }

            /// <summary>
            /// Field-by-field view of a STANDARD buffer. Every string starts null and every integer
            /// starts at -1. A value is replaced only when the matching interpreter call returns 0,
            /// so a field the buffer does not carry keeps its default.
            /// </summary>
            public class DecodedResults
            {
                /// <summary>
                /// Set only when the buffer holds the black-and-white image field; otherwise null,
                /// and likewise for ImageCOL.
                /// </summary>
                private Bitmap _ImageBW;
                public Bitmap ImageBW
                {
                    get { return _ImageBW; }
                }
                private Bitmap _ImageCOL;
                public Bitmap ImageCOL
                {
                    get { return _ImageCOL; }
                }

                public string Date;
                public string Time;
                public string NetBiosName;
                public string Plate;
                public string PlateString;
                public string PlateCountry;
                public string PlateSTD;
                public string PlateTRL;
                public string PlateADR;
                public string ImageName;
                public string ImagePath;
                public string ClassString;
                public string Direction;
                public string NetTriggerID;
                public string PlateDescA;
                public string PlateDescB;
                public string AcquisitionMode;
                public string CameraSignature;
                public string VehicleType;
                public string DiagnosticDate;
                public string DiagnosticTime;
                public string DiagnosticStatus;
                public string DiagnosticString;
                public string PlateHash;
                public string IDEvent;

                //Standards
                public DecodedResults(byte[] ReceivedRuffer, Encoding encoding)
                {
                    // -1 marks "not received". GetTextResult relies on it to leave a field out, so
                    // a camera value that really is -1 is omitted too.
                    NRead = -1;
                    OCRScore = -1;
                    TransitID = -1;
                    PlateMinX = -1;
                    PlateMinY = -1;
                    PlateMaxX = -1;
                    PlateMaxY = -1;
                    Speed = -1;
                    Class = -1;
                    SerialNumber = -1;
                    ShutterMs = -1;
                    Gain = -1;
                    StroboMs = -1;
                    TiltAngle = -1;
                    RollAngle = -1;
                    IDChanged = -1;
                    IDDelayLastChangeMs = -1;
                    ID0Status = -1;
                    ID1Status = -1;
                    ID2Status = -1;
                    ID3Status = -1;
                    ID0LogicDeltaMs = -1;
                    ID1LogicDeltaMs = -1;
                    ID2LogicDeltaMs = -1;
                    ID3LogicDeltaMs = -1;

                    // Scratch values reused by every call below. Each is copied into a field only
                    // after a 0 return, so a failed read cannot carry the previous field's value
                    // over.
                    int tmp_Int = 0;
                    String tmp_str = "";
                    byte[] tmp_img = null;

                    //IMAGES
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetBuffer(ref tmp_img, 14020, ReceivedRuffer) == 0)
                    {
                        // The MemoryStream is left open because GDI+ keeps reading from it for the
                        // bitmap's lifetime. If the bytes are not a valid image, Image.FromStream
                        // throws ArgumentException, which this constructor does not catch.
                        _ImageBW = (Bitmap)Image.FromStream(new System.IO.MemoryStream(tmp_img));
                    }
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetBuffer(ref tmp_img, 14021, ReceivedRuffer) == 0)
                    {
                        _ImageCOL = (Bitmap)Image.FromStream(new System.IO.MemoryStream(tmp_img));
                    }

                    //STRINGS
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14000, ReceivedRuffer, encoding) == 0) Date = tmp_str;
                    // Strings are decoded with the encoding passed in by DecodedEventArgs, so
                    // changing VRCReceiverNET.Encoding affects readings decoded afterwards.
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14001, ReceivedRuffer, encoding) == 0) Time = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14002, ReceivedRuffer, encoding) == 0) NetBiosName = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14003, ReceivedRuffer, encoding) == 0) Plate = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14004, ReceivedRuffer, encoding) == 0) PlateString = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14005, ReceivedRuffer, encoding) == 0) PlateCountry = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14026, ReceivedRuffer, encoding) == 0) PlateSTD = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14027, ReceivedRuffer, encoding) == 0) PlateTRL = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14028, ReceivedRuffer, encoding) == 0) PlateADR = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14007, ReceivedRuffer, encoding) == 0) ImageName = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14008, ReceivedRuffer, encoding) == 0) ImagePath = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14016, ReceivedRuffer, encoding) == 0) ClassString = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14018, ReceivedRuffer, encoding) == 0) Direction = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14019, ReceivedRuffer, encoding) == 0) NetTriggerID = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14023, ReceivedRuffer, encoding) == 0) PlateDescA = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14024, ReceivedRuffer, encoding) == 0) PlateDescB = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14025, ReceivedRuffer, encoding) == 0) AcquisitionMode = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 12518, ReceivedRuffer, encoding) == 0) CameraSignature = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14032, ReceivedRuffer, encoding) == 0) VehicleType = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14035, ReceivedRuffer, encoding) == 0) DiagnosticDate = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14036, ReceivedRuffer, encoding) == 0) DiagnosticTime = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14037, ReceivedRuffer, encoding) == 0) DiagnosticStatus = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14038, ReceivedRuffer, encoding) == 0) DiagnosticString = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14073, ReceivedRuffer, encoding) == 0) PlateHash = tmp_str;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetString(ref tmp_str, 14061, ReceivedRuffer, encoding) == 0) IDEvent = tmp_str;

                    //INT
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14006, ReceivedRuffer) == 0) NRead = tmp_Int;
                    // Integer fields follow the same rule as the strings: Speed, Class, the angles
                    // and the rest stay -1 unless their call succeeds.
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14022, ReceivedRuffer) == 0) OCRScore = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14009, ReceivedRuffer) == 0) TransitID = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14010, ReceivedRuffer) == 0) PlateMinX = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14011, ReceivedRuffer) == 0) PlateMinY = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14012, ReceivedRuffer) == 0) PlateMaxX = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14013, ReceivedRuffer) == 0) PlateMaxY = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14014, ReceivedRuffer) == 0) Speed = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14015, ReceivedRuffer) == 0) Class = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14017, ReceivedRuffer) == 0) SerialNumber = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14029, ReceivedRuffer) == 0) ShutterMs = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14030, ReceivedRuffer) == 0) Gain = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14031, ReceivedRuffer) == 0) StroboMs = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14057, ReceivedRuffer) == 0) TiltAngle = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14058, ReceivedRuffer) == 0) RollAngle = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14059, ReceivedRuffer) == 0) IDChanged = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14060, ReceivedRuffer) == 0) IDDelayLastChangeMs = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14062, ReceivedRuffer) == 0) ID0Status = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14063, ReceivedRuffer) == 0) ID1Status = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14064, ReceivedRuffer) == 0) ID2Status = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14065, ReceivedRuffer) == 0) ID3Status = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14065, ReceivedRuffer) == 0) ID3Status = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14074, ReceivedRuffer) == 0) ID0LogicDeltaMs = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14075, ReceivedRuffer) == 0) ID1LogicDeltaMs = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14076, ReceivedRuffer) == 0) ID2LogicDeltaMs = tmp_Int;
                    if (ntcpsdk.NET.BufferInterface.Interpreter_GetInt32(ref tmp_Int, 14077, ReceivedRuffer) == 0) ID3LogicDeltaMs = tmp_Int;
                }

                public int NRead;
                public int OCRScore;
                public int TransitID;
                public int PlateMinX;
                public int PlateMinY;
                public int PlateMaxX;
                public int PlateMaxY;
                public int Speed;
                public int Class;
                public int SerialNumber;
                public int ShutterMs;
                public int Gain;
                public int StroboMs;
                public int TiltAngle;
                public int RollAngle;
                public int IDChanged;
                public int IDDelayLastChangeMs;
                public int ID0Status;
                public int ID1Status;
                public int ID2Status;
                public int ID3Status;
                public int ID0LogicDeltaMs;
                public int ID1LogicDeltaMs;
                public int ID2LogicDeltaMs;
                public int ID3LogicDeltaMs;

                /// <summary>
                /// Builds a CRLF-separated "LABEL : value" listing of every received field, in a
                /// fixed order that differs from the declaration order. Strings are skipped when
                /// null or empty and integers when -1; images are never included. Example: with
                /// only Plate "AB123CD" and Speed 87 received, the result is "PLATE :
                /// AB123CD\r\nSPEED : 87\r\n". It returns an empty string when nothing was decoded.
                /// </summary>
                public string GetTextResult()
                {
                    string retVal = "";

                    if (!string.IsNullOrEmpty(Date)) retVal += "DATE : " + Date + "\r\n";
                    if (!string.IsNullOrEmpty(Time)) retVal += "TIME : " + Time + "\r\n";
                    if (!string.IsNullOrEmpty(NetBiosName)) retVal += "NETBIOSNAME : " + NetBiosName + "\r\n";
                    if (!string.IsNullOrEmpty(Plate)) retVal += "PLATE : " + Plate + "\r\n";
                    if (!string.IsNullOrEmpty(PlateString)) retVal += "PLATE STRING : " + PlateString + "\r\n";
                    if (!string.IsNullOrEmpty(PlateCountry)) retVal += "PLATE COUNTRY : " + PlateCountry + "\r\n";
                    if (!string.IsNullOrEmpty(PlateSTD)) retVal += "PLATE STD : " + PlateSTD + "\r\n";
                    if (!string.IsNullOrEmpty(PlateTRL)) retVal += "PLATE TRL : " + PlateTRL + "\r\n";
                    if (!string.IsNullOrEmpty(PlateADR)) retVal += "PLATE ADR : " + PlateADR + "\r\n";
                    if (NRead != -1) retVal += "NREAD : " + NRead.ToString() + "\r\n";
                    if (OCRScore != -1) retVal += "OCR SCORE : " + OCRScore.ToString() + "\r\n";
                    if (!string.IsNullOrEmpty(ImagePath)) retVal += "IMAGEPATH : " + ImagePath + "\r\n";
                    if (!string.IsNullOrEmpty(ImageName)) retVal += "IMAGENAME : " + ImageName + "\r\n";
                    if (TransitID != -1) retVal += "TRANSIT ID : " + TransitID.ToString() + "\r\n";
                    if (PlateMinX != -1) retVal += "PLATE MIN X : " + PlateMinX.ToString() + "\r\n";
                    if (PlateMinY != -1) retVal += "PLATE MIN Y : " + PlateMinY.ToString() + "\r\n";
                    if (PlateMaxX != -1) retVal += "PLATE MAX X : " + PlateMaxX.ToString() + "\r\n";
                    if (PlateMaxY != -1) retVal += "PLATE MAX Y : " + PlateMaxY.ToString() + "\r\n";
                    if (Speed != -1) retVal += "SPEED : " + Speed.ToString() + "\r\n";
                    if (Class != -1) retVal += "CLASS : " + Class.ToString() + "\r\n";
                    if (!string.IsNullOrEmpty(ClassString)) retVal += "CLASS STRING : " + ClassString + "\r\n";
                    if (SerialNumber != -1) retVal += "SERIAL NUMBER : " + SerialNumber.ToString() + "\r\n";
                    if (!string.IsNullOrEmpty(Direction)) retVal += "DIRECTION : " + Direction + "\r\n";
                    if (!string.IsNullOrEmpty(NetTriggerID)) retVal += "NET TRIGGER ID : " + NetTriggerID + "\r\n";
                    if (!string.IsNullOrEmpty(PlateDescA)) retVal += "PLATE DESC A : " + PlateDescA + "\r\n";
                    if (!string.IsNullOrEmpty(PlateDescB)) retVal += "PLATE DESC B : " + PlateDescB + "\r\n";
                    if (!string.IsNullOrEmpty(AcquisitionMode)) retVal += "ACQUISITION MODE : " + AcquisitionMode + "\r\n";
                    if (!string.IsNullOrEmpty(CameraSignature)) retVal += "CAMERA SIGNATURE : " + CameraSignature + "\r\n";
                    if (ShutterMs != -1) retVal += "SHUTTER MS : " + ShutterMs.ToString() + "\r\n";
                    if (Gain != -1) retVal += "GAIN : " + Gain.ToString() + "\r\n";
                    if (StroboMs != -1) retVal += "STROBO MS : " + StroboMs.ToString() + "\r\n";
                    if (!string.IsNullOrEmpty(VehicleType)) retVal += "VEHICLE TYPE : " + VehicleType + "\r\n";
                    if (!string.IsNullOrEmpty(DiagnosticDate)) retVal += "DIAGNOSTIC DATE : " + DiagnosticDate + "\r\n";
                    if (!string.IsNullOrEmpty(DiagnosticTime)) retVal += "DIAGNOSTIC TIME : " + DiagnosticTime + "\r\n";
                    if (!string.IsNullOrEmpty(DiagnosticStatus)) retVal += "DIAGNOSTIC STATUS : " + DiagnosticStatus + "\r\n";
                    if (!string.IsNullOrEmpty(DiagnosticString)) retVal += "DIAGNOSTIC STRING : " + DiagnosticString + "\r\n";
                    if (TiltAngle != -1) retVal += "TILT : " + TiltAngle.ToString() + "\r\n";
                    if (RollAngle != -1) retVal += "ROLL : " + RollAngle.ToString() + "\r\n";
                    if (!string.IsNullOrEmpty(PlateHash)) retVal += "PLATE HASH : " + PlateHash + "\r\n";
                    if (IDChanged != -1) retVal += "ID CHANNEL : " + IDChanged.ToString() + "\r\n";
                    if (IDDelayLastChangeMs != -1) retVal += "ID DELAY LAST CHANGE MS : " + IDDelayLastChangeMs.ToString() + "\r\n";
                    if (!string.IsNullOrEmpty(IDEvent)) retVal += "ID EVENT : " + IDEvent + "\r\n";
                    if (ID0Status != -1) retVal += "ID 0 STATUS : " + ID0Status.ToString() + "\r\n";
                    if (ID1Status != -1) retVal += "ID 1 STATUS : " + ID1Status.ToString() + "\r\n";
                    if (ID2Status != -1) retVal += "ID 2 STATUS : " + ID2Status.ToString() + "\r\n";
                    if (ID3Status != -1) retVal += "ID 3 STATUS : " + ID3Status.ToString() + "\r\n";
                    if (ID0LogicDeltaMs != -1) retVal += "ID 0 LOGIC DELTA MS : " + ID0LogicDeltaMs.ToString() + "\r\n";
                    if (ID1LogicDeltaMs != -1) retVal += "ID 1 LOGIC DELTA MS : " + ID1LogicDeltaMs.ToString() + "\r\n";
                    if (ID2LogicDeltaMs != -1) retVal += "ID 2 LOGIC DELTA MS : " + ID2LogicDeltaMs.ToString() + "\r\n";
                    if (ID3LogicDeltaMs != -1) retVal += "ID 3 LOGIC DELTA MS : " + ID3LogicDeltaMs.ToString() + "\r\n";

                    return retVal;
                }
            }
            //String
            public DecodedEventArgs(byte[] ReceivedRuffer, ReceiverProtocol protocol, Encoding encoding)
            {
                // Protocol and Encoding are copied per reading, so the payload keeps the settings
                // that were in force when it was built.
                _protocol = protocol;
                _encoding = encoding;
                _stringResult = "";
                _standardResult = null;

                // STRING decodes the whole array handed in. STANDARD parses it into
                // DecodedResults, and any exception from that parse leaves this constructor.
                if (_protocol == ReceiverProtocol.STRING)
                {
                    _stringResult = _encoding.GetString(ReceivedRuffer);
                }
                else
                {
                    _standardResult = new DecodedResults(ReceivedRuffer, _encoding);
                }
            }
        }
        public delegate void DecodedEventHandler(object sender, DecodedEventArgs e);

        /// <summary>
        /// Chosen once in the constructor. It decides both how bytes arrive (native receiver or own
        /// listener) and how they are decoded.
        /// </summary>
        public enum ReceiverProtocol
        {
            STANDARD = 0,
            STRING = 1,
            // The names LPRCommon's Tattile camera uses: V1 decodes like STANDARD, V2 like STRING.
            V1 = STANDARD,
            V2 = STRING
        }

        public delegate void VRCReceiverStoppedEventHandler(object sender, EventArgs e);
        #endregion
        /// <summary>
        /// Created only in STANDARD mode and stays null in STRING mode, where Start and Stop never
        /// touch it.
        /// </summary>
        private ntcpsdk.NET.VRCReceiver receiver;
        /// <summary>
        /// Used only in STRING mode; it is non-null from a successful Start until Stop runs.
        /// </summary>
        private Socket listener;

        private String localIP;
        private UInt16 localPort;
        /// <summary>
        /// Stored as UInt16, so timeouts above 65535 ms wrap (see the constructor). It becomes the
        /// receive timeout of each STRING-mode client socket.
        /// </summary>
        private UInt16 timeoutMs;

        /// <summary>
        /// Set only when STRING-mode Start fails, holding the exception behind the -1 return; it is
        /// never cleared.
        /// </summary>
        public Exception LastException { get; protected set; }

        #region EVENTS

        /// <summary>
        /// Private, so handlers can only be attached through the constructor.
        /// </summary>
        private event DecodedEventHandler DecodedEvent;
        protected virtual void OnDecodedEvent(DecodedEventArgs e)
        {
            if (DecodedEvent != null) DecodedEvent(this, e);
        }

        private event VRCReceiverStoppedEventHandler VRCReceiverStopped;
        protected virtual void OnServerStopped(EventArgs e)
        {
            if (VRCReceiverStopped != null) VRCReceiverStopped(this, e);
        }

        #endregion
        /// <summary>
        /// Can be changed at any time; each reading uses the value read when ReceivedEvent runs.
        /// </summary>
        private Encoding _encoding = Encoding.ASCII;
        public Encoding Encoding { get { return _encoding; } set { _encoding = value; } }

        private VRCReceiverNET.ReceiverProtocol _protocol;
        public VRCReceiverNET.ReceiverProtocol Protocol
        {
            get { return _protocol; }
        }


        /// <summary>
        /// The two wrapper delegates are kept in fields so the same instances handed to the native
        /// receiver stay referenced as long as this object does.
        /// </summary>
        private ntcpsdk.NET.VRCReceiver.ReceivedEventHandler _receivedEvent;
        private ntcpsdk.NET.VRCReceiver.ServerStoppedEventHandler _serverStopped;

        /// <summary>
        /// Nothing is opened here. A null handler leaves its event empty, and the On... methods
        /// check for that before raising.
        /// </summary>
        public VRCReceiverNET(String localIP, UInt16 localPort, int timeoutMs, VRCReceiverNET.ReceiverProtocol protocol, Encoding encoding, DecodedEventHandler decodedEvent, VRCReceiverStoppedEventHandler VRCReceiverStoppedStopped)
        {
            this.localIP = localIP;
            this.localPort = localPort;
            // The cast is unchecked: 70000 becomes 4464 here, while the native receiver below
            // still gets the full int.
            this.timeoutMs = (UInt16)timeoutMs;
            _protocol = protocol;
            _encoding = encoding;

            DecodedEvent += decodedEvent;
            VRCReceiverStopped += VRCReceiverStoppedStopped;

            _receivedEvent = new ntcpsdk.NET.VRCReceiver.ReceivedEventHandler(ReceivedEvent);
            _serverStopped = new ntcpsdk.NET.VRCReceiver.ServerStoppedEventHandler(ServerStopped);

            // In STRING mode no native receiver is built, and nothing listens until Start opens
            // the socket.
            if (protocol == ReceiverProtocol.STANDARD)
                receiver = new ntcpsdk.NET.VRCReceiver(localIP, localPort, timeoutMs, _receivedEvent, _serverStopped);
        }
        /// <summary>
        /// Returns 0 on success. STANDARD returns whatever the native Start returns. STRING returns
        /// -1 and fills LastException if parsing localIP, binding or listening fails.
        /// </summary>
        public int Start()
        {
            if (Protocol == ReceiverProtocol.STANDARD)
            {
                // receiver cannot be null here, because the constructor builds it whenever
                // Protocol is STANDARD and Protocol never changes.
                return receiver.Start();
            }
            else
            {
                // A second call while already listening does nothing and reports success.
                if (listener != null)
                    return 0;

                try
                {
                    listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Binds IPv4 only. IPAddress.Parse throws on text that is not an address, and
                    // the catch turns that into -1.
                    listener.Bind(new IPEndPoint(IPAddress.Parse(localIP), (int)localPort));
                    listener.Listen(10);

                    // Accepting is asynchronous: Start returns at once, and OnConnectRequest runs
                    // on a thread-pool thread for each incoming connection.
                    listener.BeginAccept(new AsyncCallback(this.OnConnectRequest), listener);
                }
                catch(Exception ex)
                {
                    LastException = ex;
                    if (listener != null)
                        listener.Close();
                    listener = null;
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Hands each accepted client to its own thread and then re-arms BeginAccept, so accepting
        /// continues as long as no step throws. After Stop closes the listener, EndAccept throws
        /// and the catch raises VRCReceiverStopped. That is the only place STRING mode reports a
        /// stop.
        /// </summary>
        protected void OnConnectRequest(IAsyncResult ar)
        {
            try
            {
                Socket socket = (Socket)ar.AsyncState;

                // A background thread, so open client connections do not keep the process alive.
                Thread thRecever = new Thread(this.NewConnection);
                thRecever.Name = "Receive Thread";
                thRecever.IsBackground = true;
                thRecever.Start(socket.EndAccept(ar));

                listener.BeginAccept(new AsyncCallback(this.OnConnectRequest), listener);
            }
            catch 
            {
                OnServerStopped(new EventArgs());
            }
        }

        /// <summary>
        /// Reads one client until it closes, times out or fails. Each Receive result is passed at
        /// once to ReceivedEvent on this thread, so DecodedEvent handlers run here and every
        /// Receive call yields one reading. The same array is reused by the next Receive.
        /// </summary>
        protected void NewConnection(Object sockClientObj)
        {
            Socket socketClient = (Socket)sockClientObj;
            // Allocated once per connection; a single Receive returns at most 5,242,880 bytes.
            byte[] bytes = new byte[5*1024*1024]; //5 Mo (plenty of room)
            int n_read=0;

            try
            {
                // The timeout is in milliseconds, and 0 means wait forever. An expired timeout
                // throws SocketException, which ends the loop through the catch.
                socketClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, (int)timeoutMs);
                while (true)
                {
                    n_read = socketClient.Receive(bytes, 0, bytes.Length, SocketFlags.None);
                    // Receive returns 0 when the peer closes its side, which ends the loop
                    // normally.
                    if (n_read <= 0)
                    {
                        break;
                    }
                    else if (n_read > 0)
                    {
                        ReceivedEvent(this, new ntcpsdk.NET.VRCReceiver.ReceivedEventArgs(bytes, n_read));
                    }
                }
                socketClient.Close();
            }
            catch
            {
                // Runs after any exception, including a receive timeout or a handler throwing, and
                // closes the client.
                try { socketClient.Shutdown(SocketShutdown.Both); } catch { }
                socketClient.Close();
            }
        }

        /// <summary>
        /// STRING mode only closes the listener. Client threads already running keep reading until
        /// their peer closes or times out, and the stop event comes later from OnConnectRequest. In
        /// that mode it always returns 0, and a second call does nothing more.
        /// </summary>
        public int Stop()
        {
            if (Protocol == ReceiverProtocol.STANDARD)
            {
                return receiver.Stop();
            }
            else
            {
                if (listener != null)
                    listener.Close();
                listener = null;
                return 0;
            }
        }

        /// <summary>
        /// Forwards the native receiver's stop notification to VRCReceiverStopped.
        /// </summary>
        private void ServerStopped(object sender, EventArgs e)
        {
            OnServerStopped(e);
        }
        /// <summary>
        /// Shared by both modes: the native receiver calls it in STANDARD mode, and NewConnection
        /// calls it directly in STRING mode with this as sender. Protocol and the current Encoding
        /// are read at this moment.
        /// </summary>
        private void ReceivedEvent(object sender, ntcpsdk.NET.VRCReceiver.ReceivedEventArgs e)
        {
            OnDecodedEvent(new DecodedEventArgs(e.ReceivedRuffer, Protocol, Encoding));
        }
    }
}
