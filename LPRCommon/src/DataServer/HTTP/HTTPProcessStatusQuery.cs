/*
 * Answers status requests. After the licence check it logs a numbered query, returns the number in
 * an 'ID' cookie, and sends the single known command, getcamerastatus, to ReturnCameraStatus; any
 * other command gets a 501 page. ReturnCameraStatus handles only a POST with multipart username
 * and password. For a known user it returns an indented XML description of the server: version,
 * licensed camera count, configuration values, server name and a PNG logo. Bad credentials give
 * 401, a non-POST request gets an empty body with the default status, and exceptions end in 500.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Web;
using System.Net;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Database;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Config;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml;

namespace LPRCommon.DataServer.HTTP
{
    public class HTTPProcessStatusQuery
    {

        HttpListenerContext ListenerContext;
        DataServerClass DataServer = null;

        protected volatile static int QueryCount = 0;

        public HTTPProcessStatusQuery(HttpListenerContext context, DataServerClass ds)
        {
            DataServer = ds;
            ListenerContext = context;
        }

        public void ProcessQuery()
        {
            System.String filename = ListenerContext.Request.RawUrl;
            // Drops eight leading characters and lowercases the rest, so '/abcdef/GetCameraStatus'
            // becomes 'getcamerastatus'. A shorter URL throws.
            System.String command_filename = filename.Remove(0, 8);
            command_filename = command_filename.ToLower();

            if (DataServer.LicenceManager.IsLicensed == false)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "The software is not licensed, incoming connection ignored.");
                ListenerContext.Response.StatusCode = 503;
                ListenerContext.Response.Close();
                return;
            }

            // This counter is static and separate from the other handlers' counters. The
            // pre-increment value is the ID, starting at 0.
            int QueryID = QueryCount;
            QueryCount++;

            GlobalErrorHandler.LogMessage(LogLevelEnum.Info,
              QueryID.ToString() + ": Query '" + command_filename + "' from " + ListenerContext.Request.RemoteEndPoint.Address.ToString());

            ListenerContext.Response.Cookies.Add(new Cookie("ID", QueryID.ToString()));

            // This is an exact match, so any query string left on the URL makes the command
            // unknown.
            if (command_filename == "getcamerastatus")
            {
                ReturnCameraStatus();
                return;
            }

            // Something went wrong!
            ListenerContext.Response.StatusCode = 501;
            ListenerContext.Response.SendChunked = true;

            using (TextWriter tw = new StreamWriter(ListenerContext.Response.OutputStream))
            {
                tw.WriteLine("<html><body><h1>The renteTra Data Server Client response component is running.</h1>");
                tw.WriteLine("Unknown command");
                tw.WriteLine("</body></html>");
            }

            ListenerContext.Response.Close();
        }

        protected void ReturnCameraStatus()
        {
            DataServerConfig config = DataServer.Configuration;
            DetectionDatabase db = DataServer.Database;

            try
            {
                // Set before anything is written, so the XML can be streamed without a known
                // length.
                ListenerContext.Response.SendChunked = true;

                if(ListenerContext.Request.HttpMethod.ToUpper() == "POST")
                {
                    MultipartFormDataParser parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);
                    System.String username = "", password = "";
                    foreach (KeyValuePair<System.String, ParameterPart> param in parser.Parameters)
                    {
                        switch (param.Key.ToLower())
                        {
                            case "username":
                                username = param.Value.Data.ToString();
                                break;

                            case "password":
                                password = param.Value.Data.ToString();
                                break;
                        }
                    }

                    // Reads the 'ID' cookie added by ProcessQuery, so that call must run first.
                    // Without the cookie the lookup is null, and the catch below answers 500.
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "ReturnCameraStatus:" + ListenerContext.Response.Cookies["ID"].Value + ": Username: " + username);
                
                    bool validuser = false;
                    // A negative ID means no matching user, and zero or above counts as valid.
                    int UserID = db.GetUserID(username, password);

                    if (UserID >= 0)
                    {
                        validuser = true;
                    }
                    else
                    {
                        validuser = false;
                        ListenerContext.Response.StatusCode = 401;
                    }
  
                    if(validuser)
                    {
                        DataServerFeaturesClass f = new DataServerFeaturesClass();
                        f.Features.Add("VERSION:" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
                        f.Features.Add("LPRCAMERAS:" + DataServer.LicenceManager.LPRCameras.ToString());

                        f.BVMSBridgeConfig = DataServer.Configuration.BoschPOSBridges;
                        f.DataServerName = DataServer.Configuration.DataServerName;

                        System.Byte[] logo = null;

                        System.Drawing.Bitmap image = ApplicationConfig.GlobalApplicationConfig.GetLogo() ?? new System.Drawing.Bitmap(400, 400); // no logo art ships: a blank one
                        System.IO.MemoryStream mem = new System.IO.MemoryStream();
                        // The logo is encoded as PNG, and the bytes go into CustomLogoJPG.
                        image.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                        logo = mem.GetBuffer();

                        f.CustomLogoJPG = logo;

                        ListenerContext.Response.StatusCode = 200;
                        // Serialise out the results
                        MemoryStream str = new System.IO.MemoryStream();

                        // Encoding.Unicode makes the XML UTF-16. The stream is rewound to 0 after
                        // serialising so CopyTo sends it from the start.
                        XmlTextWriter tr = new XmlTextWriter(str, Encoding.Unicode);
                        tr.Formatting = Formatting.Indented;
                        XmlSerializer s = new XmlSerializer(f.GetType());
                        s.Serialize(tr, f);

                        str.Position = 0;
                        str.CopyTo(ListenerContext.Response.OutputStream);
                    }
                }

                ListenerContext.Response.Close();
            }
            catch (System.Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
                // Setting StatusCode can itself throw once headers have been sent, and Close can
                // fail on a broken connection. Each step therefore has its own try, and both are
                // attempted.
                try
                {
                    ListenerContext.Response.StatusCode = 500;
                }
                catch(System.Exception ex2)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error sending back satus code:" + ex2.Message, ex2);
                }
                try
                {
                    ListenerContext.Response.Close();
                }
                catch (System.Exception ex3)
                {
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex3.Message, ex3);
                }
            }
        }
    }
}
