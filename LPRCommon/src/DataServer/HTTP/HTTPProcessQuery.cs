/*
 * Handles the data server's general HTTP requests: a plain status page, a login that issues a
 * session cookie, and a search-results command selected by file name. Logged-in sessions live in
 * one static list shared by every instance and guarded by a mutex with a one-second timeout.
 * ListenerContext is null after construction and must be assigned before ProcessQuery or any
 * command method runs. ProcessQuery serves only the status page, on a new tracked thread.
 * ProcessInternalCommands routes to login, search results or a 404 page.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using LPRCommon.Database;
using LPRCommon.LPR;
using LPRCommon.Networking.HttpMultipartParser;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.DataServer.HTTP
{
    class HTTPProcessQuery
    {
        protected DataServerClass DataServer = null;
        private string _DocumentRoot;
        public string DocumentRoot
        {
            get { return _DocumentRoot; }
            // Strips one trailing backslash, so 'C:\web\' becomes 'C:\web', but a path ending in
            // two backslashes keeps one. A null value throws NullReferenceException.
            set
            {
                if (value.EndsWith("\\"))
                    _DocumentRoot = value.Remove(value.Length - 1);
                else
                    _DocumentRoot = value;
            }
        }

        /// <summary>
        /// Represents one session: the GUID sent in the 'UID' cookie, the user it belongs to, and
        /// LastQueryTime, which is set at login.
        /// </summary>
        protected class LoggedInUser
        {
            public System.Guid UID;
            public UserDetails User;
            public System.DateTime LastQueryTime;
        }

        static List<LoggedInUser> Users = new List<LoggedInUser>();
        /// <summary>
        /// Guards Users across threads. Both helpers below wait at most 1000 ms for it.
        /// </summary>
        static System.Threading.Mutex LoggedInUserListMutex = new System.Threading.Mutex();

        public HttpListenerContext ListenerContext { get; set; }

        public HTTPProcessQuery(DataServerClass ds)
        {
            DataServer = ds;

            ListenerContext = null;
        }

        protected void AddNewLoggedInUser(LoggedInUser user)
        {
            // On timeout the user is not added, and no error is raised.
            if (LoggedInUserListMutex.WaitOne(1000))
            {
                Users.Add(user);
                LoggedInUserListMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Compares against Guid.ToString(), the lowercase hyphenated form, so UID must be in
        /// exactly that form. When several entries match, the last one is returned. Null comes back
        /// on no match or on a mutex timeout.
        /// </summary>
        protected LoggedInUser FindLoggedInUser(System.String UID)
        {
            LoggedInUser user = null;

            if (LoggedInUserListMutex.WaitOne(1000))
            {
                foreach (LoggedInUser u in Users)
                {
                    if (u.UID.ToString() == UID)
                        user = u;
                }
                LoggedInUserListMutex.ReleaseMutex();
            }

            return user;
        }

        public virtual void ProcessQuery()
        {
            // The work runs on its own thread, so the caller returns at once. The lambda passes
            // null, and the method ignores its argument.
            TrackedThread t = new TrackedThread(new System.Threading.ThreadStart(() =>
            {
                InternalProcessHTTPRequest(null);
            }));
            t.Name = "HTTP Process query";
            t.Start();
        }

        protected void InternalProcessHTTPRequest(System.Object obj)
        {
            try
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "New connection for unknown client.");

                ListenerContext.Response.StatusCode = 200;
                ListenerContext.Response.SendChunked = true;
                // Disposing the StreamWriter flushes the page and closes the output stream before
                // Response.Close.
                using (TextWriter tw = new StreamWriter(ListenerContext.Response.OutputStream))
                {
                    tw.WriteLine("\r\n<html>\r\n<body>\r\n<h1>The renteTra Data Server is running.</h1>\r\n<h2>DataServer Name: " + DataServer.Configuration.DataServerName + "\r\n" + 
                      "<h2>Version: " + DataServer.LicenceManager.CurrentStatus.CurrentVersion + "\r\n" + 
                      "</body>\r\n</html>\r\n                    ");
                }

                ListenerContext.Response.Close();
            }
            catch (System.Exception ex)
            {
                // Any failure, including a ListenerContext that was never set, is only logged
                // here.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HTTPProcessQuery:" + ex.Message, ex);
            }
        }

        protected void ProcessCommand_GetResults()
        {
            MultipartFormDataParser parser = null;

            try
            {
                parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

                if (parser != null)
                {
                    ListenerContext.Response.StatusCode = 200;
                    ListenerContext.Response.SendChunked = true;

                    // The fixed page is written and closed before the parameters are read, so a
                    // parsing error below cannot change the reply.
                    using (TextWriter tw = new StreamWriter(ListenerContext.Response.OutputStream))
                    {
                        tw.WriteLine("<html><body><h1>Get Search Results.</h1>");
                        tw.WriteLine("</body></html>");
                    }

                    // These are the defaults when a parameter is absent: StartTime is now, and
                    // EndTime is six hours earlier.
                    System.DateTime StartTime = System.DateTime.Now;
                    System.DateTime EndTime = System.DateTime.Now.AddHours(-6);
                    System.String NumberPlate = "";

                    System.Globalization.CultureInfo temp = System.Globalization.CultureInfo.InvariantCulture;

                    foreach (KeyValuePair<System.String, ParameterPart> param in parser.Parameters)
                    {
                        switch (param.Key.ToLower())
                        {
                            case "starttime":
                                // The value is URL-unescaped and '+' becomes a space, so '%2F'
                                // turns into '/' and 'a+b' into 'a b'. The result must then match
                                // day/month/year hour:minute exactly in the invariant culture.
                                // Anything else throws FormatException, which the catch below
                                // logs.
                                StartTime = System.DateTime.ParseExact(System.Uri.UnescapeDataString(param.Value.Data).Replace('+', ' '), "dd/MM/yyyy HH:mm", temp);
                                break;

                            case "endtime":
                                EndTime = System.DateTime.ParseExact(System.Uri.UnescapeDataString(param.Value.Data).Replace('+', ' '), "dd/MM/yyyy HH:mm", temp);
                                break;

                            case "numberplate":
                                NumberPlate = param.Value.Data.ToUpper();
                                break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HTTPProcessLPRQuery:" + ex.Message, ex);
            }
        }

        protected void ProcessError_FileNotFound()
        {
            ListenerContext.Response.StatusCode = 404;
            ListenerContext.Response.SendChunked = true;

            using (TextWriter tw = new StreamWriter(ListenerContext.Response.OutputStream))
            {
                tw.WriteLine("<html><body><h1>Page Not Found</h1>");
                tw.WriteLine("</body></html>");
            }
        }

        /// <summary>
        /// Checks the username and password parts against the database. On success, a session with
        /// a fresh GUID is stored and returned in a 'UID' cookie. A failed login still gets status
        /// 200, just without the cookie. Missing fields reach GetUser as empty strings.
        /// </summary>
        protected void ProcessCommand_Login()
        {
            MultipartFormDataParser parser = null;

            try
            {
                parser = new MultipartFormDataParser(ListenerContext.Request.InputStream);

                if (parser != null)
                {
                    ListenerContext.Response.StatusCode = 200;
                    ListenerContext.Response.SendChunked = true;

                    System.String username = "", password = "";

                    foreach (KeyValuePair<System.String, ParameterPart> param in parser.Parameters)
                    {
                        switch (param.Key.ToLower())
                        {
                            case "username":
                                username = param.Value.Data;
                                break;

                            case "password":
                                password = param.Value.Data;
                                break;
                        }
                    }

                    UserDetails user = DataServer.Database.GetUser(username, password);

                    if (user != null)
                    {
                        LoggedInUser lu = new LoggedInUser();
                        lu.User = user;
                        lu.UID = System.Guid.NewGuid();
                        lu.LastQueryTime = System.DateTime.Now;

                        AddNewLoggedInUser(lu);

                        ListenerContext.Response.Cookies.Add(new Cookie("UID", lu.UID.ToString()));
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "HTTPProcessLPRQuery:" + ex.Message, ex);
            }
        }

        protected void ProcessInternalCommands(System.String com_filename)
        {
            // Drops the last four characters (an extension such as '.htm'), then one leading
            // backslash, so '\login.htm' becomes 'login'. A name shorter than four characters
            // throws ArgumentOutOfRangeException.
            System.String trimmed_file_name = com_filename.Substring(0, com_filename.Length - 4);

            if (trimmed_file_name.StartsWith("\\"))
                trimmed_file_name = trimmed_file_name.Substring(1, trimmed_file_name.Length - 1);

            // The match is case-sensitive, and any other name gets the 404 page.
            switch (trimmed_file_name)
            {
                case "searchresults":
                    ProcessCommand_GetResults();
                    break;

                case "login":
                    ProcessCommand_Login();
                    break;

                default:
                    ProcessError_FileNotFound();
                    break;
            }
        }
    }
}
