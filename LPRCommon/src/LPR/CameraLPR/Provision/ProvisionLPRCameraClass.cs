/*
 * Opens a raw TCP connection to the camera's HTTP port, queues a SetSubscribe POST, and runs one
 * worker thread that both writes queued requests and reads whatever the camera sends back on the
 * same socket. Incoming text is gathered, split into header and body messages, checked as XML and
 * routed by its first header line. The camera's 200 OK reply records the server address and
 * session times, alarm-data posts become a DetectionResult, and alarm-status posts are only
 * logged. The caller's thread and the worker share the locked send queue, the bQuit flag and
 * ServerAddress, which IsCameraConnected reads. Start must run before any message flows, and
 * Shutdown signals the worker and then waits for it.
 */
using LPRCommon.LPR.CameraLPR;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.Text;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.GPS;
using LPRCommon.Config;
using LPRCommon.Utility;
using System.Threading;


namespace LPRCommon.LPR.CameraLPR.Provision
{
    /// <summary>
    /// Camera driver with one TCP session per Start call; ConnectionClient, WorkerThread and
    /// ServerAddress describe the live session and are replaced by the next Connect and Start.
    /// </summary>
    public class ProvisionLPRCameraClass : LPRCameraClass
    {
        protected string LocalURL = "";

        #region Properties

        /// <summary>
        /// Regenerated on every Start, so it identifies the current session rather than the object.
        /// </summary>
        public string CameraGUID { get; set; }

        protected ProvisionLPRCameraConfig Config;
        protected GPSDeviceManagerClass GPSDeviceManager;
        protected GPSDeviceClass GPSDevice;
        protected TcpClient ConnectionClient;
        protected TrackedThread WorkerThread;
        /// <summary>
        /// Raw HTTP request texts waiting to be written. QueuePostMessage fills it from any thread
        /// and the worker drains it one item at a time, using the list itself as the lock.
        /// </summary>
        protected List<string> SendMessageQueue;
        /// <summary>
        /// Stop flag polled by the worker loop. Shutdown sets it, and so does the worker itself on
        /// a lost connection or any exception.
        /// </summary>
        protected bool bQuit;
        /// <summary>
        /// Null until the camera's 200 OK reply carries a serverAddress. IsCameraConnected only
        /// compares it with null, and Shutdown sets it back to null.
        /// </summary>
        protected string ServerAddress;
        /// <summary>
        /// CurrentTime and TerminationTime are filled from the 200 OK reply in local time; Timeout
        /// keeps that reply's timeout text unparsed.
        /// </summary>
        protected DateTime CurrentTime;
        protected DateTime TerminationTime;
        protected string Timeout;
        #endregion

        #region Constructor
        public ProvisionLPRCameraClass(ProvisionLPRCameraConfig conf, GPSDeviceManagerClass gpsdm) : base(conf)
        {
            //Set the config object
            Config = conf;
            GPSDeviceManager = gpsdm;
            GPSDevice = null;
            ConnectionClient = null;

            // The GPS device is looked up only once, here. Guid.Empty means no device, and
            // positions then come from the fixed config values.
            if (conf.GPSDeviceGuid != Guid.Empty)
            {
                GPSDevice = GPSDeviceManager.GetDevice(conf.GPSDeviceGuid);
            }

            // A GUID is made here and again in Start, so CameraGUID is set even before the first
            // Start.
            CameraGUID = Guid.NewGuid().ToString();
            SendMessageQueue = new List<string>();
        }

        #endregion

        #region Camera Control
        /// <summary>
        /// Not supported over this connection; it always reports failure, as Reboot does.
        /// </summary>
        public override bool Autofocus()
        {

            return false;
        }

        /// <summary>
        /// Connection state comes from the handshake, not the socket: this is true once
        /// ProcessConnectionComplete has stored a server address.
        /// </summary>
        public override bool IsCameraConnected()
        {
            if (ServerAddress == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public override bool Reboot()
        {
            return false;
        }

        /// <summary>
        /// Does nothing unless a connection from Connect is still held. The worker gets up to three
        /// seconds to see bQuit and leave its loop before it is aborted. Always returns false.
        /// </summary>
        public override bool Shutdown()
        {
            if (ConnectionClient != null)
            {
                bQuit = true;
                if (!WorkerThread.Join(3000))
                {
                    WorkerThread.Abort();
                }
                WorkerThread = null;
                ServerAddress = null;
                ConnectionClient.Close();
                ConnectionClient = null;
            }

            return false;
        }


        /// <summary>
        /// Order matters: connect the socket, start the worker that owns the stream, then queue the
        /// subscription, which the worker writes on its next idle pass. When the connection fails
        /// it returns false and no thread is started.
        /// </summary>
        public override bool Start()
        {
            bQuit = false;

            CameraGUID = Guid.NewGuid().ToString();


            String deviceAddress = "HTTP://" + this.Config.CameraAddress + ":" + this.Config.CameraPort.ToString() + "/";

            string TestXML = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"
            + "<config version=\"1.7\" xmlns =\"http://www.ipc.com/ver10\">"
            + "<serverAddress type=\"string\"><![CDATA[" + deviceAddress + "]]></serverAddress>"
            + "<timeout type=\"uint32\">20</timeout>"
            + "<messageLimit type=\"uint32\">10</messageLimit>"
            + "</config>";

            // Subscription body. It declares the alarm and relation enums, then asks for
            // BASE_SUBSCRIBE on channel 0 with two list items, VEHICE and TRAFFIC, each subscribed
            // as ALARM_FEATURE; count="2" matches those two items.
            string SetSucribeXML =
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + System.Environment.NewLine +
                "<config version=\"1.7\" xmlns=\"http://www.ipc.com/ver10\">" + System.Environment.NewLine +
                "<types>" + System.Environment.NewLine;
            SetSucribeXML += "<openAlramObj>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>MOTION</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>SENSOR</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>PEA</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>AVD</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>OSC</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>CPC</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>CDD</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>IPD</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>VFD</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>VFD_MATCH</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>VEHICE</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>AOIENTRY</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>AOILEAVE</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>PASSLINECOUNT</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>TRAFFIC</enum>" + System.Environment.NewLine;
            SetSucribeXML += "</openAlramObj>" + System.Environment.NewLine;
            SetSucribeXML += "<subscribeRelation>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>ALARM</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>FEATURE_RESULT</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>ALARM_FEATURE</enum>" + System.Environment.NewLine;
            SetSucribeXML += "</subscribeRelation>" + System.Environment.NewLine;
            SetSucribeXML += "<subscribeTypes>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>BASE_SUBSCRIBE</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>REALTIME_SUBSCRIBE</enum>" + System.Environment.NewLine;
            SetSucribeXML += "<enum>STREAM_SUBSCRIBE</enum>" + System.Environment.NewLine;
            SetSucribeXML += "</subscribeTypes>" + System.Environment.NewLine;
            SetSucribeXML += "</types>" + System.Environment.NewLine;
            SetSucribeXML += "<channelID type=\"uint32\">0</channelID>" + System.Environment.NewLine;
            SetSucribeXML += "<initTermTime type=\"uint32\">0</initTermTime>" + System.Environment.NewLine;
            SetSucribeXML += "<subscribeFlag type=\"subscribeTypes\">BASE_SUBSCRIBE</subscribeFlag>" + System.Environment.NewLine;
            SetSucribeXML += "<subscribeList type=\"list\" count=\"2\">" + System.Environment.NewLine;
            SetSucribeXML += "<item>" + System.Environment.NewLine;
            SetSucribeXML += "<smartType type=\"openAlramObj\">VEHICE</smartType>" + System.Environment.NewLine;
            SetSucribeXML += "<subscribeRelation type=\"subscribeRelation\">ALARM_FEATURE</subscribeRelation>" + System.Environment.NewLine;
            SetSucribeXML += "</item>" + System.Environment.NewLine;
            SetSucribeXML += "<item>" + System.Environment.NewLine;
            SetSucribeXML += "<smartType type=\"openAlramObj\">TRAFFIC</smartType>" + System.Environment.NewLine;
            SetSucribeXML += "<subscribeRelation type=\"subscribeRelation\">ALARM_FEATURE</subscribeRelation>" + System.Environment.NewLine;
            SetSucribeXML += "</item>" + System.Environment.NewLine;
            SetSucribeXML += "</subscribeList>" + System.Environment.NewLine;
            SetSucribeXML += "</config>" + System.Environment.NewLine;


            //Connect to the camera
            if (Connect())
            {

                // The worker is the only code that reads or writes the socket stream, so nothing
                // queued goes out until it runs.
                WorkerThread = new TrackedThread(() => this.Process());
                WorkerThread.Name = "Startup Thread";
                WorkerThread.Start();
                // This only queues the request; the camera's reply arrives later through Process
                // and ProcessMessage.
                QueuePostMessage(deviceAddress, "SetSubscribe", SetSucribeXML);
                return true;

            }

            return false;
        }
        #endregion

        #region Network Control
        /// <summary>
        /// Opens a plain TCP connection with 20 s send and receive timeouts; no HTTP is exchanged
        /// here. A failed connect throws inside tc.Connect, is logged and gives false, and
        /// ConnectionClient is left unchanged.
        /// </summary>
        protected bool Connect()
        {
            try
            {
                TcpClient tc = new TcpClient();
                tc.SendTimeout = 20000;
                tc.ReceiveTimeout = 20000;

                tc.Connect(this.Config.CameraAddress, this.Config.CameraPort);

                //Test the connection for connectivity
                if (tc.Connected)
                {
                    // Stored only after a successful connect; Process takes its stream from this
                    // client.
                    ConnectionClient = tc;
                    return true;
                    //No read write stream just connected
                }

            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in Network connection:" + this.Config.CameraName + ":" + e.ToString(), e);
            }

            return false;
        }

        /// <summary>
        /// Worker loop. Each pass does exactly one thing: read and dispatch incoming data, send one
        /// queued request, stop on a dropped connection, or sleep 100 ms. Reading takes priority,
        /// so queued requests go out only while the camera is silent. Any exception ends the loop
        /// for good and clears ServerAddress, and a new Start is needed to resume.
        /// </summary>
        protected void Process()
        {
            TcpClient client = ConnectionClient;
            NetworkStream Stream = client.GetStream();
            // 64000-byte read buffer. tempMessage carries text over to the next pass when a
            // message's XML arrived incomplete.
            byte[] buffer = new byte[64000];
            string tempMessage = "";
            while (!bQuit)
            {
                try
                {

                    //check for data in client
                    if (Stream.DataAvailable)
                    {
                        string message;
                        int size = 0;

                        //As long as we have something to read, or we have a packet that is the same size as the buffer try to read it all
                        while (Stream.DataAvailable)
                        {
                            size = Stream.Read(buffer, 0, 64000);

                            // Decoded as ASCII, so any byte above 127 becomes '?'.
                            message = Encoding.ASCII.GetString(buffer, 0, size);
                            tempMessage = tempMessage + message;

                            System.Threading.Thread.Sleep(500);
                        }

                        List<HTTPMessage> messages = SplitHttpMessage(tempMessage);
                        // Cleared before the loop below, which may refill it with an incomplete
                        // message.
                        tempMessage = "";

                        //Process all of the valid messages
                        foreach (HTTPMessage mess in messages)
                        {
                            bool bValidXML = true;
                            // An empty body skips the XML check and is dispatched as it is.
                            if (mess.XML.Length > 0)
                            {
                                try
                                {
                                    XmlDocument doc = new XmlDocument();
                                    doc.LoadXml(mess.XML);//XML is valid
                                }
                                catch (System.Xml.XmlException)
                                {
                                    bValidXML = false;
                                }
                            }
                            if (bValidXML)
                            {
                                ProcessMessage(mess);
                            }
                            else
                            {
                                //Sometimes the XML response is split across multiple messages so we need to look for this
                                //Save the message and combine with the next one
                                string temp = "";
                                // Rebuilds the raw text, so the next read is appended to it and
                                // the whole thing is split again. If several messages in one batch
                                // fail the check, only the last one is kept.
                                foreach (string s in mess.Headers)
                                {
                                    temp = temp + s + System.Environment.NewLine;
                                }
                                temp = temp + System.Environment.NewLine + mess.XML;
                                tempMessage = temp;
                            }


                        }
                    }
                    else if (SendMessageQueue.Count > 0)
                    {
                        string message = "";
                        // Same lock as QueuePostMessage. The item is taken out under the lock and
                        // sent outside it, so producers don't wait on a slow write.
                        lock (SendMessageQueue)
                        {
                            message = SendMessageQueue[0];
                            SendMessageQueue.RemoveAt(0);
                        }

                        // SendData's result is ignored here; its timeout handling is what can end
                        // the loop on a later pass.
                        SendData(Stream, message);


                    }
                    else if (!ConnectionClient.Connected || (ConnectionClient.Client.Poll(0, SelectMode.SelectRead) && ConnectionClient.Client.Available == 0))
                    {
                        bQuit = true;
                        ServerAddress = null;
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Connection to camera has been lost:" + this.Config.CameraName + ".");
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                    }

                }
                catch (Exception ex)
                {
                    bQuit = true;
                    ServerAddress = null;
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in Processing Messages:" + this.Config.CameraName + ":" + ex.ToString(), ex);
                }
            }
            client.Close();
        }

        /// <summary>
        /// Lines up to the first blank line become headers and later non-empty lines become the
        /// body. A POST line seen inside a body closes the current message and, through i--, is
        /// read again as the first header of the next one. Example: 'POST /a', 'Host: h', '',
        /// '&lt;x/&gt;', 'POST /b', '', '&lt;y/&gt;' gives two messages. A last message with no
        /// blank line yet is dropped, and blank lines inside a body are not kept.
        /// </summary>
        public List<HTTPMessage> SplitHttpMessage(string message)
        {
            Console.WriteLine(message);
            //Split the message in headers and XML
            string[] delim = new string[1];
            // Splits on Environment.NewLine, which is CR LF on Windows and matches HTTP line
            // endings; the same separator is used when text is rebuilt.
            delim[0] = System.Environment.NewLine;
            string[] lines = message.Split(delim, StringSplitOptions.None);

            bool bXML = false;
            bool bBreakAtPost = false;

            List<HTTPMessage> headers = new List<HTTPMessage>();


            //Look for blank line
            HTTPMessage newMess = new HTTPMessage();
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.Length > 0)
                {
                    if (line.ToLower().StartsWith("post") && bXML)
                    {
                        i--;
                        bBreakAtPost = true;
                    }
                    else
                    {
                        if (bXML)
                        {
                            newMess.XML = newMess.XML + line + Environment.NewLine;
                        }
                        else
                        {
                            newMess.Headers.Add(line);
                        }
                    }
                }
                else
                {
                    bXML = true;
                }

                if (bBreakAtPost || i == lines.Length - 1)//Dump the message
                {
                    if (bXML)
                    {
                        headers.Add(newMess);
                        newMess = new HTTPMessage();
                        bXML = false;
                        bBreakAtPost = false;
                    }
                }
            }
            return headers;
        }


        /// <summary>
        /// Same splitting as SplitHttpMessage, but it dispatches only the first complete message
        /// through ProcessMessage and returns true; anything after it in the text is ignored.
        /// Returns false when no blank line was found.
        /// </summary>
        public bool ProcessHTTPMessage(string message)
        {
            Console.WriteLine(message);
            //Split the message in headers and XML
            string[] delim = new string[1];
            delim[0] = Environment.NewLine;
            string[] lines = message.Split(delim, StringSplitOptions.None);

            bool bXML = false;
            bool bBreakAtPost = false;

            List<HTTPMessage> headers = new List<HTTPMessage>();


            //Look for blank line
            HTTPMessage newMess = new HTTPMessage();
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.Length > 0)
                {
                    if (line.ToLower().StartsWith("post") && bXML)
                    {
                        i--;
                        bBreakAtPost = true;
                    }
                    else
                    {
                        if (bXML)
                        {
                            newMess.XML = newMess.XML + line + System.Environment.NewLine;
                        }
                        else
                        {
                            newMess.Headers.Add(line);
                        }
                    }
                }
                else
                {
                    bXML = true;
                }

                if (bBreakAtPost || i == lines.Length - 1)//Dump the message
                {
                    if (bXML)
                    {
                        ProcessMessage(newMess);
                        newMess = new HTTPMessage();
                        bXML = false;
                        bBreakAtPost = false;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Called with the navigator on an image element. It reads the width, height and base64
        /// children, then moves back to that element so the caller's MoveToNext continues among its
        /// siblings. Returns null unless the data, width and height were all present; the pixel
        /// size of the result comes from the decoded bitmap.
        /// </summary>
        protected Image<Bgr, byte> ReadImageFromXML(XPathNavigator nav)
        {
            Image<Bgr, byte> retVal = null;
            //Convert base64 string to image
            int width = -1;
            int height = -1;
            int base64size = -1;
            string base64data = null;

            nav.MoveToFirstChild();
            do
            {
                switch (nav.Name.ToLower())
                {
                    case "width":
                        int.TryParse(nav.Value, out width);
                        break;
                    case "height":
                        int.TryParse(nav.Value, out height);
                        break;
                    case "targetbase64length":
                        int.TryParse(nav.Value, out base64size);
                        break;
                    case "targetbase64data":
                        base64data = nav.Value;
                        break;
                    default:
                        Console.WriteLine("The XML string for this child is '{0}' -- '{1}'", nav.Name, nav.Value);
                        break;
                }
            } while (nav.MoveToNext());
            nav.MoveToParent();

            if (base64data != null && width != -1 && height != -1)
            {
                // The base64 text decodes to encoded image bytes, which System.Drawing reads and
                // which are then turned into an Emgu BGR image while the memory stream is still
                // open.
                var imageBytes = Convert.FromBase64String(base64data);
                using (var ms = new MemoryStream(imageBytes))
                {
                    retVal = new Image<Bgr, byte>(Image.FromStream(ms) as Bitmap);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads the x and y children of a point element and moves back to that element afterwards.
        /// Returns Point.Empty when either is missing; a real corner at 0,0 also equals
        /// Point.Empty, and the caller treats that as no point.
        /// </summary>
        protected Point ReadPointFromXML(XPathNavigator nav)
        {
            int x = -1;
            int y = -1;
            Point retVal = Point.Empty;

            nav.MoveToFirstChild();
            do
            {
                switch (nav.Name.ToLower())
                {
                    case "x":
                        int.TryParse(nav.Value, out x);
                        break;
                    case "y":
                        int.TryParse(nav.Value, out y);
                        break;
                    default:
                        Console.WriteLine("The XML string for this child is '{0}' -- '{1}'", nav.Name, nav.Value);
                        break;
                }
            } while (nav.MoveToNext());
            nav.MoveToParent();

            if (x != -1 && y != -1)
            {
                retVal = new Point(x, y);
            }

            return retVal;
        }

        #endregion

        #region Protocol
        /// <summary>
        /// Builds one DetectionResult per alarm post. The navigator walks root, then config, then
        /// config's children: currentTime gives the detection time, and each child of listInfo
        /// holds plate fields, an image and frame sizes. Values stay in locals until config has
        /// been walked, then frame size and a normalised plate box are set, location and camera
        /// identity are added, and the result goes to NewResult.
        /// </summary>
        protected void ProcessSendAlarmData(HTTPMessage message)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Send Alarm", null, message.ToString());

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(message.XML);

            string type = GetXMLField(doc, "smartType");

            string jsonText = JsonConvert.SerializeXmlNode(doc);

            XPathDocument xdoc = new XPathDocument(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(message.XML)));
            XPathNavigator nav = xdoc.CreateNavigator();
            nav.MoveToRoot();
            nav.MoveToFirstChild();

            DetectionResult dr = new DetectionResult();

            int cWidth = -1;
            int cHeight = -1;
            int pWidth = -1;
            int pHeight = -1;
            int pX = -1;
            int pY = -1;
            do
            {
                //The fields we need are nested inside one of the childern of config so we have to travel the tree
                if (nav.NodeType == XPathNodeType.Element && nav.Name == "config" && nav.HasChildren)
                {
                    nav.MoveToFirstChild();
                    do
                    {
                        if (nav.Name.ToLower() == "currenttime")
                        {
                            long timestamp = 0;
                            if (long.TryParse(nav.Value, out timestamp))
                            {
                                System.DateTime time = new System.DateTime(1970, 1, 1);
                                // currentTime is in microseconds since 1970, and integer division
                                // drops the fraction; for example, 1234567890 becomes 1234
                                // seconds.
                                dr.DetectionTime = time.AddSeconds(timestamp / 1000000);
                            }
                        }
                        else if (nav.Name.ToLower() == "listinfo")
                        {
                            nav.MoveToFirstChild();
                            do
                            {
                                if (nav.HasChildren)
                                {
                                    nav.MoveToFirstChild();
                                    do
                                    {
                                        switch (nav.Name.ToLower())
                                        {
                                            case "targetimagedata":
                                                Image<Bgr, byte> detectFrame = ReadImageFromXML(nav);
                                                // The image is kept only if its size matches
                                                // sourceImageWidth and sourceImageHeight read
                                                // earlier in the walk. If those elements come after
                                                // targetImageData, cWidth and cHeight are still -1
                                                // and the image is dropped.
                                                if ((detectFrame != null) && (detectFrame.Width == cWidth) && (detectFrame.Height == cHeight))
                                                {
                                                    dr.DetectionFrame = detectFrame;
                                                }
                                                break;
                                            case "platenumber":
                                                // With several listInfo items, each later item
                                                // overwrites the plate text, sizes and corner, so
                                                // the last item wins.
                                                dr.NumberPlate = nav.Value;
                                                break;
                                            case "platewidth":
                                                int.TryParse(nav.Value, out pWidth);
                                                break;
                                            case "plateheight":
                                                int.TryParse(nav.Value, out pHeight);
                                                break;
                                            case "lefttop":
                                                Point detectPoint = ReadPointFromXML(nav);
                                                if (detectPoint != Point.Empty)
                                                {
                                                    pX = detectPoint.X;
                                                    pY = detectPoint.Y;
                                                }
                                                break;
                                            case "sourceimagewidth":
                                                int.TryParse(nav.Value, out cWidth);
                                                break;
                                            case "sourceimageheight":
                                                int.TryParse(nav.Value, out cHeight);
                                                break;
                                            case "plateconfidence":
                                                break;
                                            default:
                                                Console.WriteLine("The XML string for this child is '{0}' -- '{1}'", nav.Name, nav.Value);
                                                break;
                                        }
                                    } while (nav.MoveToNext());
                                    nav.MoveToParent();
                                }
                            } while (nav.MoveToNext());
                            nav.MoveToParent();
                        }
                        else
                        {
                            Console.WriteLine("The XML string for this child is '{0}' -- '{1}'", nav.Name, nav.Value);
                        }

                        if (nav.HasAttributes)
                        {
                            Console.WriteLine("This node has attributes");
                        }
                    } while (nav.MoveToNext());
                    nav.MoveToParent();


                    if (cHeight != -1)
                    {
                        dr.FrameHeight = cHeight;
                    }
                    if (cWidth != -1)
                    {
                        dr.FrameWidth = cWidth;
                    }
                    // The plate box is stored as fractions of the source frame. Example: corner
                    // 480,270 and a 192x54 plate in a 1920x1080 frame give x 0.25, y 0.25, width
                    // 0.1 and height 0.05.
                    if ((pX != -1) && (pY != -1) && (pWidth != -1) && (pHeight != -1))
                    {
                        float x = (float)pX / (float)cWidth;
                        float y = (float)pY / (float)cHeight;
                        float width = (float)pWidth / (float)cWidth;
                        float height = (float)pHeight / (float)cHeight;

                        dr.NumberPlateBoundingBox = new RectangleF(x, y, width, height);
                    }
                }

            } while (nav.MoveToNext());

            dr.DetectionResultType = DetectionResult.DetectionResultTypeEnum.LPRPlateResult;

            //If the camera is not configured to use it's internal GPS then Get it from the GPSService
            if (!this.Config.UseCameraGPS)
            {
                // A linked GPS device supplies position, height, speed and heading; without one,
                // only the fixed longitude and latitude from config are set. When UseCameraGPS is
                // on, nothing here sets the location.
                if (GPSDevice != null)
                {
                    dr.Longitude = GPSDevice.Longitude;
                    dr.Latitude = GPSDevice.Latitude;
                    dr.Height = GPSDevice.Height;
                    dr.Speed = GPSDevice.Speed;
                    dr.Heading = GPSDevice.Heading;
                }
                else
                {
                    dr.Longitude = this.Config.Longitude;
                    dr.Latitude = this.Config.Latitude;
                }

            }
            //Add original LPR Properies to the result
            dr.CameraID = this.Config.CameraID;
            dr.ObvoBexID = this.Config.CentralDBID;
            dr.CameraName = this.Config.CameraName;
            dr.CameraP1 = this.Config.Param1;
            dr.CameraP2 = this.Config.Param2;
            //Properties for VideoServer and VideoPusher
            dr.LPRServerName = this.Config.CameraName;
            dr.LPRServerType = this.Config.CameraType;
            // When reached from Process this runs on the worker thread, so socket reading pauses
            // until NewResult returns.
            NewResult(dr);
        }


        /// <summary>
        /// Alarm status posts are only logged; no state changes.
        /// </summary>
        protected void ProcessSendAlarmStatus(HTTPMessage message)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Alarm Status", null, message.ToString());
        }

        /// <summary>
        /// Handles the camera's 200 OK reply to the subscription. Its serverAddress marks the
        /// session as connected, and currentTime and terminationTime are seconds since 1970, which
        /// ToLocalTime treats as UTC. A reply without serverAddress changes nothing.
        /// </summary>
        protected void ProcessConnectionComplete(HTTPMessage message)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, this.Config.CameraName + ": Connection Complete", null, message.ToString());

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(message.XML);

            if (GetXMLField(doc, "serverAddress") != null)
            {
                ServerAddress = GetXMLField(doc, "serverAddress");
                long timestamp;

                if (long.TryParse(GetXMLField(doc, "currentTime"), out timestamp))
                {
                    System.DateTime time = new System.DateTime(1970, 1, 1);
                    CurrentTime = time.AddSeconds(timestamp);
                    CurrentTime = CurrentTime.ToLocalTime();
                }

                if (long.TryParse(GetXMLField(doc, "terminationTime"), out timestamp))
                {
                    System.DateTime time = new System.DateTime(1970, 1, 1);
                    TerminationTime = time.AddSeconds(timestamp);
                    TerminationTime = TerminationTime.ToLocalTime();
                }
                
                Timeout = GetXMLField(doc, "timeout");

                string filter = File.ReadAllText(@"C:\Development\Dalrovik\Provision\VEHICE.xml");
            }
        }





        /// <summary>
        /// Routes a message by a case-insensitive prefix of its first header line: alarm data,
        /// alarm status or a 200 OK reply. Any exception, including one from a message with no
        /// headers or an unparsable body, is logged here so the worker loop keeps running.
        /// </summary>
        protected void ProcessMessage(HTTPMessage message)
        {
            try
            {
                string header = message.Headers[0];

                if (header.ToLower().StartsWith("post /sendalarmdata"))
                {
                    ProcessSendAlarmData(message);
                }
                else if (header.ToLower().StartsWith("post /sendalarmstatus"))
                {
                    ProcessSendAlarmStatus(message);
                }
                else if (header.ToLower().StartsWith("http/1.1 200 ok"))
                {
                    ProcessConnectionComplete(message);
                }
                else
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, this.Config.CameraName + ": Unsupported command", null, message.ToString());
                }

            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in XML:" + this.Config.CameraName + ":" + e.ToString(), e);
            }
        }

        /// <summary>
        /// Returns the inner text of the first element with this tag name anywhere in the document,
        /// or null when there is none. Callers rely on null to tell a missing field from an empty
        /// one.
        /// </summary>
        protected string GetXMLField(XmlDocument doc, string name)
        {
            XmlNodeList xmlNodes;
            xmlNodes = doc.GetElementsByTagName(name);

            if (xmlNodes.Count > 0)
            {
                return xmlNodes[0].InnerText;
            }
            return null;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// ASCII-encodes, then base64-encodes; characters outside ASCII become '?' before encoding.
        /// </summary>
        public static string EncodeTo64(string toEncode)
        {
            var toEncodeAsBytes = Encoding.ASCII.GetBytes(toEncode);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        /// <summary>
        /// Starts an asynchronous write and waits up to 60 s for it to finish. On a timeout the
        /// stream is closed, so the worker's next use of it throws and its loop stops. Returns true
        /// only when the write finished in time.
        /// </summary>
        protected bool SendData(NetworkStream ns, string data)
        {
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);

            if (ns.CanWrite)
            {
                if (ns.BeginWrite(buffer, 0, buffer.Length, null, null).AsyncWaitHandle.WaitOne(60000))
                {
                    return true;
                }
                else
                {
                    ns.Close();
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Time out writing data to socket.");

                }
            }
            else
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Unable to write data to socket");
            }


            return false;

        }


        /// <summary>
        /// One HTTP message as split from the socket text: header lines in order, the first being
        /// the request or status line, and the body lines joined again with newlines.
        /// </summary>
        public class HTTPMessage
        {
            public List<string> Headers;
            public string XML;

            public HTTPMessage()
            {
                Headers = new List<string>();
                XML = "";
            }

            /// <summary>
            /// Rebuilds the headers, a blank line and the body; used for logging.
            /// </summary>
            public override string ToString()
            {
                string temp = "";
                foreach (string s in Headers)
                {
                    temp = temp + s + Environment.NewLine;
                }
                temp += Environment.NewLine;
                temp += XML;
                return temp;
            }
        }

        /// <summary>
        /// Builds a full POST request for the given endpoint name and queues it for the worker;
        /// nothing is sent here. Config credentials go in a Basic Authorization header as base64 of
        /// user:password. Always returns null, and failures are logged.
        /// </summary>
        protected string QueuePostMessage(string URL, string message, string xml)
        {
            try
            {
                string auth = System.Convert.ToBase64String(Encoding.ASCII.GetBytes(this.Config.Username + ":" + this.Config.Password));
                string phrase = "POST /" + message + " HTTP/1.1" + System.Environment.NewLine;
                phrase = phrase + "Authorization: Basic " + auth + System.Environment.NewLine;
                phrase = phrase + "User-Agent: ApiTool" + Environment.NewLine;
                phrase = phrase + "Host: " + this.Config.CameraAddress + System.Environment.NewLine;
                // Content-Length counts characters, which equals the byte count because the worker
                // sends the text as ASCII.
                phrase = phrase + "Content-Length: " + xml.Length.ToString() + System.Environment.NewLine;
                phrase = phrase + "Connection: keep-alive" + System.Environment.NewLine;
                phrase = phrase + "Keep-Alive: 300 " + System.Environment.NewLine;

                // The blank line ends the headers; SplitHttpMessage uses the same rule when
                // reading replies.
                phrase = phrase + System.Environment.NewLine;

                phrase = phrase + xml;

                // Locked because Start and other callers add from their own threads while the
                // worker removes.
                lock (this.SendMessageQueue)
                {
                    SendMessageQueue.Add(phrase);
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to post to the camera:" + this.Config.CameraName + ":" + e.ToString(), e);
            }



            return null;
        }
        #endregion
    }
}
