/*
 * The shortest admin start of the central database: logs in to the server named in the settings
 * (App.config appSettings, each overridable on the command line as Key=Value) either over the
 * socket server with CentralDatabaseAdminClientClass or over the WebSocket server with
 * ObvoBexWebSocketConnectionClass, and opens SiteListForm on that connection.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;

using LPRCommon.CentralDatabase.CDBClient;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.Config;
using ObvoBex.WebClient.Connection;
using ObvoBex.WebClient.Types;

namespace CentralDatabaseAdmin
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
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

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            object connectionlock = new object();
            string username = setting("Username");
            string password = setting("Password");

            if (setting("Connection").ToLower() == "websocket")
            {
                ObvoBexWebSocketConnectionClass connection = new ObvoBexWebSocketConnectionClass();
                connection.URL = setting("WebSocketURL");
                WSSessionDetails session = connection.Connect() ? connection.Login(username, password) : null;
                if (session == null || session.Status != "ok")
                {
                    Console.Error.WriteLine("Unable to log in to " + connection.URL + (session != null ? ": " + session.Status + " " + session.StatusMessage : "."));
                    MessageBox.Show("Unable to log in to " + connection.URL + (session != null ? ": " + session.StatusMessage : "."), "Central Database");
                    return 1;
                }
                Application.Run(new SiteListForm(connection, connectionlock));
                connection.Logout();
                connection.Disconnect();
            }
            else
            {
                ObvoBexConnectionConfig config = new ObvoBexConnectionConfig();
                config.ServerAddress = setting("ServerAddress");
                config.Port = int.Parse(setting("SocketPort"));
                config.Username = username;
                config.Enabled = true;
                CentralDatabaseAdminClientClass connection = new CentralDatabaseAdminClientClass(config, username, password);
                bool refused = false;
                connection.ConnectionStatusCallback += status => refused |= status != CDBBaseClientClass.ConnectionStatusEnum.OK;
                connection.Start();
                for (int i = 0; i < 150 && connection.UserDetails == null && !refused; i++)
                {
                    Thread.Sleep(100);
                }
                if (connection.UserDetails == null)
                {
                    connection.Shutdown();
                    Console.Error.WriteLine("Unable to log in to " + config.ServerAddress + ":" + config.Port + " as '" + username + "'.");
                    MessageBox.Show("Unable to log in to " + config.ServerAddress + ":" + config.Port + " as '" + username + "'.", "Central Database");
                    return 1;
                }
                Application.Run(new SiteListForm(connection, connectionlock));
                connection.Shutdown();
            }
            return 0;
        }
    }
}
