/*
 * Serves a small HTTP API for a data server on top of HttpListener, answering with JSON search
 * results, stored detection frames as JPEG, a user list and the configured notifications. Start
 * opens the listener and starts a background thread that loops in ConnectionListener, which takes
 * each incoming request and hands it to a new thread running ProcessRequest. ProcessRequest picks
 * a handler from the start of the URL, and each handler sets status and headers, writes the body
 * and closes the response, reading from the shared DataServer database and configuration. Shutdown
 * stops the listener, which ends that loop, then waits for the thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LPRCommon.Utility.SystemTools;
using System.Net;
using System.Net.Sockets;
using System.IO;
using LPRCommon.Database;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Utility.ErrorHandler;
using Newtonsoft.Json;

namespace LPRCommon.DataServer.REST
{
  public class DSRESTServerClass
  {

    /// <summary>
    /// Created in Start and used by Shutdown, which calls Stop on it without a null check, so
    /// Shutdown is only valid after Start.
    /// </summary>
    protected HttpListener Listener = null;
    /// <summary>
    /// Background thread running the accept loop; Shutdown joins it.
    /// </summary>
    protected TrackedThread MainThread = null;

    protected String ListenAddress = null;
    protected Int32 ListenPort = 0;
    /// <summary>
    /// Source of the database and configuration that every data-returning handler reads.
    /// </summary>
    protected DataServerClass DataServer = null;

    /// <summary>
    /// Session records keyed by the GUID a client sends; GetWebSessionConnection looks them up
    /// here.
    /// </summary>
    private SortedList<string, WebSessionConnection> ActiveWebConnections = null;

    /// <summary>
    /// Per-session credentials and token held in ActiveWebConnections.
    /// </summary>
    public class WebSessionConnection
    {

      public String Username;
      public String Password;
      public String Token;

    }

    /// <summary>
    /// Only stores the settings; nothing listens until Start is called.
    /// </summary>
    public DSRESTServerClass(DataServerClass ds, String address = "*", Int32 port = 7200)
    {
      DataServer = ds;

      ListenAddress = address;
      ListenPort = port;
     
    }

    public void Start()
    {
      // A new listener per call; if start-up throws, the error is logged twice and the method
      // returns without starting the thread, so callers never see the exception.
      Listener = new HttpListener();
      try
      {
        Listener.Start();
        Listener.Prefixes.Add("http://" + ListenAddress + ":" + ListenPort.ToString() + "/");

        // The accept loop runs off the caller's thread, so Start returns at once.
        MainThread = new TrackedThread(() => { ConnectionListener(); }) { Name = "REST Server Thread" };
        MainThread.Start();
        GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "REST Server Started listening on port " + ListenPort.ToString());
      }
      catch (Exception ex)
      {
        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Unable to start REST Server for accepting connections.", ex);
        return;
      }


    }

    /// <summary>
    /// Stopping the listener makes the blocking GetContext in ConnectionListener fail and
    /// IsListening turn false, which ends the loop; the thread then gets three seconds to exit
    /// before it is aborted.
    /// </summary>
    public void Shutdown()
    {
      Listener.Stop();

      if (MainThread != null)
      {
        if (!MainThread.Join(3000))
        {
          MainThread.Abort();
        }
      }
    }

    /// <summary>
    /// Loops while the listener is listening and gives each request its own thread, so a slow
    /// handler never holds up accepting the next request, and handlers can run at the same time
    /// against the database.
    /// </summary>
    protected void ConnectionListener()
    {
      while (Listener.IsListening)
      {
        try
        {
          // Blocks until a request arrives or the listener is stopped.
          HttpListenerContext Request = Listener.GetContext();
          // The thread name carries the local endpoint address, the address this server received
          // the request on.
          TrackedThread t = new TrackedThread(() => { ProcessRequest(Request); })
          { Name = "Client listener: " + Request.Request.LocalEndPoint.Address.ToString() };
          t.Start();
        }
        catch (HttpListenerException lex)
        {
          // Error code 995 is passed over without logging; any other listener error is logged and
          // the loop goes on as long as IsListening holds.
          if ( (lex.ErrorCode != 995))
          {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ConnectionListener:" + lex.Message, lex);
          }
        }
        catch (Exception ex)
        {
            GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ConnectionListener:" + ex.Message, ex);
        }
      }

    }

    /// <summary>
    /// Routes on the lower-cased raw URL, testing prefixes in the order written and taking the
    /// first match; for example "/Frame/12/nextframe/small" goes to ProcessFrame, while "/frame"
    /// without the trailing slash falls through to the default page. An exception from any handler
    /// lands in the catch below.
    /// </summary>
    protected void ProcessRequest(HttpListenerContext context)
    {

      try
      {

        // Prefix tests, not exact matches: "/search?x=1" and "/searchall" both reach
        // ProcessSearch.
        if (context.Request.RawUrl.ToLower().StartsWith("/access"))
        {
          NotImplemented(context);
        }

        else if (context.Request.RawUrl.ToLower().StartsWith("/login"))
        {
          ProcessLogin(context);
        }
        else if (context.Request.RawUrl.ToLower().StartsWith("/logout"))
        {
          ProcessLogout(context);
        }
        else if (context.Request.RawUrl.ToLower().StartsWith("/search"))
        {
          ProcessSearch(context);
        }
        else if (context.Request.RawUrl.ToLower().StartsWith("/frame/"))
        {
          ProcessFrame(context);
        }
        else if (context.Request.RawUrl.ToLower().StartsWith("/user/"))
        {
          ProcessUser(context);
        }
        else if (context.Request.RawUrl.ToLower().StartsWith("/notification/"))
        {
          ProcessNotification(context);
        }
        else
        {
            // Any unmatched URL, including "/", gets a 200 page, which makes it usable as a
            // liveness check.
            context.Response.StatusCode = 200;
            context.Response.SendChunked = true;
            using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
            {
                tw.WriteLine("<html><body><h1>The REST server is running.</h1>");
                tw.WriteLine("</body></html>");
            }
            context.Response.Close();
        }
      }
      catch (Exception ex)
      {
        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error in ProcessRequest:" + ex.Message, ex);
        // The exception message is sent back in the page body together with the 500 status.
        context.Response.StatusCode = 500;
        using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
        {
          tw.WriteLine("<html><body><h1>The REST server is running.</h1>");
          tw.Write("<pre>" + ex.Message + "</pre>");
          tw.WriteLine("</body></html>");
        }
        context.Response.Close();
      }

    }

    /// <summary>
    /// Used for "/access"; answers 501 with a short HTML page.
    /// </summary>
    protected void NotImplemented(HttpListenerContext context)
    {
      context.Response.StatusCode = 501;
      context.Response.SendChunked = true;
      using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
      {
        tw.WriteLine("<html><body><h1>The REST server is running.</h1>");
        tw.WriteLine("Functionality not implemented yet.");
        tw.WriteLine("</body></html>");
      }
      context.Response.Close();
    }
    /// <summary>
    /// Reads the "guid" field from the parsed multipart body and returns the matching session, or
    /// null. When it returns null a 400 response has already been written and closed, so the caller
    /// must not touch the response again.
    /// </summary>
    protected WebSessionConnection GetWebSessionConnection(HttpListenerContext context, MultipartFormDataParser parser)
    {
      WebSessionConnection ret = null;
      String guid = parser.GetParameter("guid");
      // A missing field and an empty one are handled alike.
      if ((guid == null) || (guid == ""))
      {
        context.Response.StatusCode = 400;
        context.Response.SendChunked = true;
        String strMessage = "No GUID was provided.";
        using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
        {
          tw.Write(strMessage);
        }
        context.Response.Close();
        return null;

      }

      try
      {
        // A missing key throws from the SortedList indexer; the empty catch turns that into the
        // not-found answer below.
        ret = ActiveWebConnections[guid];
      }
      catch (Exception)
      {
      }

      if (ret == null)
      {
        context.Response.StatusCode = 400;
        context.Response.SendChunked = true;
        String strMessage = "No session was found for the GUID provided.";
        using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
        {
          tw.Write(strMessage);
        }
        context.Response.Close();
        return null;
      }

      return ret;
    }



    /// <summary>
    /// Logs and answers 200 with an empty body; no credentials are read.
    /// </summary>
    protected void ProcessLogin(HttpListenerContext context)
    {
      GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Login request received");

      String strResponse = "";

      context.Response.StatusCode = 200;
      context.Response.SendChunked = true;
      using (TextWriter tw = new StreamWriter(context.Response.OutputStream))
      {
        tw.Write(strResponse);
      }
      context.Response.Close();
    }

    /// <summary>
    /// Closes the response with no body and the default status.
    /// </summary>
    protected void ProcessLogout(HttpListenerContext context)
    {
      GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Logout Request Received");
      context.Response.Close();
    }


    /// <summary>
    /// Queries the database with fixed parameters, copies each detection into a SearchResult and
    /// returns the whole set as indented JSON. Nothing in the request URL or body affects the
    /// query.
    /// </summary>
    protected void ProcessSearch(HttpListenerContext context)
    {

      GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Search Request Received");

      LPRCommon.DataServer.REST.ReturnObjects.SearchResults results = new ReturnObjects.SearchResults();

      results.ServerName = this.DataServer.Configuration.DataServerName;

      DBSearchQueryParameters parms = new DBSearchQueryParameters();

      // The window is the six hours before now; a call at 14:00 searches 08:00 to 14:00 local
      // time.
      parms.End = DateTime.Now;
      parms.Start = DateTime.Now.AddHours(-6);
      // Matched as a regular expression because UseRegularExpressions is set below.
      parms.NumberPlate = "CA*";
      parms.IncludeExtraFrames = false;
      parms.IncludeFrame = false;
      parms.UseRegularExpressions = true;
      // At most 250 detections; frames are not loaded since only metadata goes into the JSON.
      parms.MaximumResults = 250;

      // If the query reports failure, the response is still 200 with an empty Results list.
      if (DataServer.Database.GetSearchResults(parms))
      {
        foreach (LPRCommon.DetectionResult dr in parms.SearchResults.Results)
        {
          // Latitude and Longitude are not copied, so they serialize as 0.
          LPRCommon.DataServer.REST.ReturnObjects.SearchResult result = new ReturnObjects.SearchResult();
          result.DetectionID = dr.DatabaseID;
          result.NumberPlate = dr.NumberPlate;
          result.DetectionTime = dr.DetectionTime;
          result.NumberPlatePolygon = dr.NumberPlatePolygon;
          result.ServerName = dr.DataServerName;
          result.CameraName = dr.CameraName;
          results.Results.Add(result);
        }
      }

      // Convert the Results object to Json and return it to the caller
      String str = JsonConvert.SerializeObject(results, Formatting.Indented).ToString();

      context.Response.StatusCode = 200;
      // Headers must be set before the first write to OutputStream, since that write sends them.
      // The CORS headers let browser pages from any origin call this endpoint.
      context.Response.Headers.Add(HttpResponseHeader.ContentType, "application/json; charset=UTF-8");
      context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
      context.Response.Headers.Add("Access-Control-Allow-Methods", "GET, PUT, POST, DELETE, OPTIONS");
      context.Response.Headers.Add("Access-Control-Max-Age", "1000");
      context.Response.Headers.Add("Access-Control-Allow-Credentials", "true");
      context.Response.Headers.Add("Access-Control-Allow-Headers", "Content-Type, Authorization, X-Requested-With");

      byte[] buffer = System.Text.Encoding.UTF8.GetBytes(str);

      context.Response.OutputStream.Write(buffer, 0, buffer.Length);
      context.Response.Close();
    }


    /// <summary>
    /// URL layout is /frame/{detection id}/{frame type}/{size}. Status starts at 400 and becomes
    /// 200 only once an image is found, so a non-numeric id, fewer than four segments or a missing
    /// image all close with 400 and no body.
    /// </summary>
    protected void ProcessFrame(HttpListenerContext context)
    {
      GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Frame request received.");

      // Example: "/frame/42/nextframe/small" becomes ["frame", "42", "nextframe", "small"];
      // segments past the fourth are ignored.
      String[] URLParms = context.Request.RawUrl.Substring(1).Split('/');

      // Third position is the image rquired
      // Frame / detectionid / detectionframe / FrameSize
      context.Response.StatusCode = 400;
      if (URLParms.Length >= 4)
      {
        String strFrameID = URLParms[1];
        String strFrameType = URLParms[2];
        String strImageData = URLParms[3];

        long illFrameID;
        if (Int64.TryParse(strFrameID, out illFrameID))
        {
          // Unknown frame type names fall back to DetectionFrame.
          DetectionDatabase.DetectionFrameEnum ftFrameType = DetectionDatabase.DetectionFrameEnum.DetectionFrame;
          switch (strFrameType.ToLower())
          {
            case "detectionframe":
              ftFrameType = DetectionDatabase.DetectionFrameEnum.DetectionFrame;
              break;
            case "nextframe":
              ftFrameType = DetectionDatabase.DetectionFrameEnum.NextFrame;
              break;
            case "previousframe":
              ftFrameType = DetectionDatabase.DetectionFrameEnum.PreviousFrame;
              break;
          }
          Image<Bgr, Byte> im = null;
          // The "as" cast gives null when the database returns no image or one that is not a
          // Bitmap; both lead to the 400 path.
          System.Drawing.Bitmap imfr = DataServer.Database.GetImage(illFrameID, ftFrameType) as System.Drawing.Bitmap;
          if (imfr != null)
          {
            im = new Image<Bgr, byte>(imfr);
          }


          if (im != null)
          {

            // Scale factors: thumbnail 1/16, tiny 1/8, small 1/4, medium 1/2; any other word sends
            // the frame at full size. Example: a 1920x1080 frame asked for as "small" comes back
            // at 480x270, resized bicubically.
            switch (strImageData.ToLower())
            {
              case "thumbnail":
                im = im.Resize(0.0625, INTER.CV_INTER_CUBIC);
                break;
              case "tiny":
                im = im.Resize(0.125, INTER.CV_INTER_CUBIC);
                break;
              case "small":
                im = im.Resize(0.25, INTER.CV_INTER_CUBIC);
                break;
              case "medium":
                im = im.Resize(0.5, INTER.CV_INTER_CUBIC);
                break;
            }
            context.Response.StatusCode = 200;
            context.Response.Headers.Add(HttpResponseHeader.ContentType, "img/jpeg");
            context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
            context.Response.Headers.Add("Access-Control-Allow-Methods", "GET, PUT, POST, DELETE, OPTIONS");
            context.Response.Headers.Add("Access-Control-Max-Age", "1000");
            context.Response.Headers.Add("Access-Control-Allow-Credentials", "true");
            context.Response.Headers.Add("Access-Control-Allow-Headers", "Content-Type, Authorization, X-Requested-With");
            // The attachment header tells browsers to save the body as frame.jpg rather than show
            // it.
            context.Response.AddHeader("content-disposition", "attachment; filename=frame.jpg");
            byte[] buffer = im.ToJpegData();

            context.Response.OutputStream.Write(buffer, 0, buffer.Length);
          }
        }
      }
      context.Response.Close();

    }

    /// <summary>
    /// URL layout is /user/{command}; only "getlist" does anything, and every other command closes
    /// with 400. The response is closed here after the command handler returns, so handlers only
    /// set status and write.
    /// </summary>
    protected void ProcessUser(HttpListenerContext context)
    {
      GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Process users command.");

      String[] URLParms = context.Request.RawUrl.Substring(1).Split('/');

      // Second position is the user command
      // User / getlist
      context.Response.StatusCode = 400;
      if (URLParms.Length >= 2)
      {
        var cmd = URLParms[1].ToLower();
        switch (cmd) {
          case "getlist":
            GetUserList(context);
            break;
          case "get":
            break;
          case "add":
            break;
          case "update":
            break;
          default:
            break;
        }
      }
      context.Response.Close();

    }

    /// <summary>
    /// Reads Username and Password from a multipart request body, treating missing fields as empty
    /// strings, and resolves them to a user id. A negative id answers 401, a known user without the
    /// GetUserList permission answers 403, and otherwise the list is written as JSON with 200.
    /// Closing is left to ProcessUser.
    /// </summary>
    protected void GetUserList(HttpListenerContext context)
    {
      var parser = new MultipartFormDataParser(context.Request.InputStream);
      int userid = DataServer.Database.GetUserID(parser.GetParameter("Username") ?? "", parser.GetParameter("Password") ?? "");
      if (userid < 0 || !DataServer.Database.CheckPermissions(userid, DetectionDatabase.PermissionEnum.GetUserList))
      {
        context.Response.StatusCode = (int)(userid < 0 ? HttpStatusCode.Unauthorized : HttpStatusCode.Forbidden);
        return;
      }

      var data = DataServer.Database.GetUserList();
      // Convert the Results object to Json and return it to the caller
      String str = JsonConvert.SerializeObject(data, Formatting.Indented).ToString();

      context.Response.StatusCode = 200;
      context.Response.Headers.Add(HttpResponseHeader.ContentType, "application/json; charset=UTF-8");
      context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
      context.Response.Headers.Add("Access-Control-Allow-Methods", "GET, PUT, POST, DELETE, OPTIONS");
      context.Response.Headers.Add("Access-Control-Max-Age", "1000");
      context.Response.Headers.Add("Access-Control-Allow-Credentials", "true");
      context.Response.Headers.Add("Access-Control-Allow-Headers", "Content-Type, Authorization, X-Requested-With");

      byte[] buffer = System.Text.Encoding.UTF8.GetBytes(str);

      context.Response.OutputStream.Write(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Same layout as ProcessUser: /notification/{command}, only "getlist" acts, and the response
    /// is closed here.
    /// </summary>
    protected void ProcessNotification(HttpListenerContext context)
    {
      GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Process notification command.");

      String[] URLParms = context.Request.RawUrl.Substring(1).Split('/');

      // Second position is the notification command
      // Notification / getlist
      context.Response.StatusCode = 400;
      if (URLParms.Length >= 2)
      {
        var cmd = URLParms[1].ToLower();
        switch (cmd)
        {
          case "getlist":
            GetNotificationList(context);
            break;
          case "get":
            break;
          case "add":
            break;
          case "update":
            break;
          default:
            break;
        }
      }
      context.Response.Close();
    }

    /// <summary>
    /// Returns the configured notifications as JSON; unlike GetUserList it reads no credentials.
    /// </summary>
    protected void GetNotificationList(HttpListenerContext context)
    {


      var data = DataServer.Configuration.Notifications;
      // Convert the Results object to Json and return it to the caller
      String str = JsonConvert.SerializeObject(data, Formatting.Indented).ToString();

      context.Response.StatusCode = 200;
      context.Response.Headers.Add(HttpResponseHeader.ContentType, "application/json; charset=UTF-8");
      context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
      context.Response.Headers.Add("Access-Control-Allow-Methods", "GET, PUT, POST, DELETE, OPTIONS");
      context.Response.Headers.Add("Access-Control-Max-Age", "1000");
      context.Response.Headers.Add("Access-Control-Allow-Credentials", "true");
      context.Response.Headers.Add("Access-Control-Allow-Headers", "Content-Type, Authorization, X-Requested-With");

      byte[] buffer = System.Text.Encoding.UTF8.GetBytes(str);

      context.Response.OutputStream.Write(buffer, 0, buffer.Length);
    }

  }

}
