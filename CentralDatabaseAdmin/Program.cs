/*
 * The shortest admin start of the central database: logs in to the server named in the settings
 * (App.config appSettings, each overridable on the command line as Key=Value) either over the
 * socket server with CentralDatabaseAdminClientClass or over the WebSocket server with
 * ObvoBexWebSocketConnectionClass, and opens on that connection the form the Form setting names:
 * SiteListForm (SiteList, the default), ServerConfigurationForm (ServerConfiguration) or
 * VOIDatabaseDetailsForm (VOIList) on the list VOIListName names, or on a new list when it is empty.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;

using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.CDBServer.WSocketServer;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.VOIManagement;
using LPRCommon.Config;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;

namespace CentralDatabaseAdmin
{
    /// <summary>
    /// Builds a settings lookup that prefers command-line arguments, then picks one of two
    /// transports and logs in with it. The resulting connection is handed, together with a single
    /// lock object, to OpenForm, which blocks until its form closes; only then is the session
    /// logged out or shut down. Exactly one of the two connection arguments passed to OpenForm and
    /// EditVOIList is non-null, and every constructor overload choice follows from that.
    /// EditVOIList makes every server call while holding the shared lock, and the forms receive the
    /// same lock object.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // The first argument starting with "Key=" wins, compared case-insensitively: for key
            // "Form", "form=VOIList" gives "VOIList", while "FormX=1" does not match. Everything
            // after the first '=' is kept, so "Password=a=b" yields "a=b". A key found in neither
            // place yields "" rather than null, so the ToLower and Length calls later never meet
            // null.
            Func<string, string> setting = key =>
            {
                foreach (string arg in args)
                {
                    if (arg.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    {
                        return arg.Substring(key.Length + 1);
                    }
                }
                return ConfigurationManager.AppSettings[key] ?? "";
            };

            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws InvalidOperationException once one exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // One object serializes use of the single connection between EditVOIList and the forms
            // that are given it.
            object connectionlock = new object();
            string username = setting("Username");
            string password = setting("Password");
            // Lowercased once here so OpenForm can compare against lowercase names; an empty or
            // unknown value falls through to SiteListForm.
            string form = setting("Form").ToLower();

            // Any other Connection value, including an empty one, selects the socket client.
            if (setting("Connection").ToLower() == "websocket")
            {
                ObvoBexWebSocketConnectionClass connection = new ObvoBexWebSocketConnectionClass();
                connection.URL = setting("WebSocketURL");
                // Login is attempted only when Connect returns true; a null session stands for a
                // failed connect, and only the exact status "ok" counts as logged in.
                WSSessionDetails session = connection.Connect() ? connection.Login(username, password) : null;
                if (session == null || session.Status != "ok")
                {
                    Console.Error.WriteLine("Unable to log in to " + connection.URL + (session != null ? ": " + session.Status + " " + session.StatusMessage : "."));
                    MessageBox.Show("Unable to log in to " + connection.URL + (session != null ? ": " + session.StatusMessage : "."), "Central Database");
                    return 1;
                }
                // Blocks until the form closes; logout and disconnect happen only afterwards.
                OpenForm(form, null, connection, connectionlock, setting("VOIListName"));
                connection.Logout();
                connection.Disconnect();
            }
            else
            {
                ObvoBexConnectionConfig config = new ObvoBexConnectionConfig();
                config.ServerAddress = setting("ServerAddress");
                // An empty or non-numeric SocketPort makes int.Parse throw FormatException before
                // any connection is attempted.
                config.Port = int.Parse(setting("SocketPort"));
                config.Username = username;
                config.Enabled = true;
                CentralDatabaseAdminClientClass connection = new CentralDatabaseAdminClientClass(config, username, password);
                bool refused = false;
                // The |= makes refusal sticky: once any status other than OK is reported, a later
                // OK does not clear it.
                connection.ConnectionStatusCallback += status => refused |= status != CDBBaseClientClass.ConnectionStatusEnum.OK;
                connection.Start();
                // Polls every 100 ms for at most 150 rounds, about 15 seconds, and stops early
                // when user details arrive or a refusal is reported.
                for (int i = 0; i < 150 && connection.UserDetails == null && !refused; i++)
                {
                    Thread.Sleep(100);
                }
                // A refusal and a timeout both leave UserDetails null, so they share this exit,
                // with code 1.
                if (connection.UserDetails == null)
                {
                    connection.Shutdown();
                    Console.Error.WriteLine("Unable to log in to " + config.ServerAddress + ":" + config.Port + " as '" + username + "'.");
                    MessageBox.Show("Unable to log in to " + config.ServerAddress + ":" + config.Port + " as '" + username + "'.", "Central Database");
                    return 1;
                }
                OpenForm(form, connection, null, connectionlock, setting("VOIListName"));
                connection.Shutdown();
            }
            return 0;
        }

        /// <summary>Runs the form the Form setting names on whichever connection is given.</summary>
        private static void OpenForm(string form, CentralDatabaseAdminClientClass cdb, ObvoBexWebSocketConnectionClass vault, object connectionlock, string voilistname)
        {
            if (form == "serverconfiguration")
            {
                // The constructor overload is chosen by whichever connection is non-null;
                // Application.Run returns when that form closes.
                Application.Run(cdb != null ? new ServerConfigurationForm(cdb, connectionlock) : new ServerConfigurationForm(vault, connectionlock));
            }
            else if (form == "voilist")
            {
                EditVOIList(cdb, vault, connectionlock, voilistname);
            }
            else
            {
                Application.Run(cdb != null ? new SiteListForm(cdb, connectionlock) : new SiteListForm(vault, connectionlock));
            }
        }

        /// <summary>
        /// Opens VOIDatabaseDetailsForm, with the server's sites, on the VOI list named name (a new
        /// list when name is empty) over whichever connection is given, and on OK stores the list,
        /// which the form leaves to its caller. Returns false when no list has that name.
        /// </summary>
        public static bool EditVOIList(CentralDatabaseAdminClientClass cdb, ObvoBexWebSocketConnectionClass vault, object connectionlock, string name)
        {
            // An empty name keeps this new, empty list; for a non-empty name, the lookup below
            // replaces it.
            VOIDatabase database = new VOIDatabase();
            SiteList sites;
            lock (connectionlock)
            {
                if (cdb != null)
                {
                    if (name.Length > 0)
                    {
                        // Yields null when the server returns no list or no name matches exactly;
                        // == is case-sensitive, so "north" does not find "North".
                        database = cdb.GetVOIDatabaseList(new VOIDatabaseFilter())?.DatabaseList.Find(d => d.Name == name);
                    }
                    sites = cdb.GetSiteList(null);
                }
                else
                {
                    if (name.Length > 0)
                    {
                        // WebSocket results arrive as WS types and are converted, so the form
                        // always receives the same VOIDatabase and SiteList types.
                        database = ClassConversionTool.Convert<VOIDatabaseList>(vault.GetVOIDatabaseList(new WSVOIDatabaseFilter()))?.DatabaseList.Find(d => d.Name == name);
                    }
                    sites = ClassConversionTool.Convert<SiteList>(vault.GetSiteList(null));
                }
            }
            // Reached with null only for a non-empty name, because an empty name keeps the new
            // list.
            if (database == null)
            {
                Console.Error.WriteLine("No VOI list named '" + name + "'.");
                MessageBox.Show("No VOI list named '" + name + "'.", "Central Database");
                return false;
            }
            VOIDatabaseDetailsForm details = cdb != null ? new VOIDatabaseDetailsForm(database, sites, cdb, connectionlock) : new VOIDatabaseDetailsForm(database, sites, vault, connectionlock);
            // ShowDialog blocks; only OK stores anything, and the object stored is the same
            // instance handed to the form.
            if (details.ShowDialog() == DialogResult.OK)
            {
                lock (connectionlock)
                {
                    if (cdb != null)
                    {
                        cdb.UpdateAddVOIDatabase(database);
                    }
                    else
                    {
                        // The list is converted back to its WS type; a failed store is reported on
                        // stderr and in a message box, but the method still returns true.
                        WSStatusMessage status = vault.UpdateAddVOIDatabase(ClassConversionTool.Convert<WSVOIDatabase>(database));
                        if (status.Status != WSStatusMessage.STATUS_OK)
                        {
                            Console.Error.WriteLine("The VOI list was not stored: " + status.Message);
                            MessageBox.Show("The VOI list was not stored: " + status.Message, "Central Database");
                        }
                    }
                }
            }
            // True whenever a list was found, whether the dialog was cancelled or the store
            // succeeded.
            return true;
        }
    }
}
