/*
 * Starts the central database server: reads where the MySQL object store is from the settings
 * (App.config appSettings, each overridable on the command line as Key=Value), creates the schema
 * and the first administrator on first start when an admin account is given, starts
 * CentralDatabaseServerClass (socket server SocketPort, WebSocket server WebSocketPort and the next port)
 * and runs until Ctrl+C.
 */
using System;
using System.Configuration;
using System.Threading;

using LPRCommon.CentralDatabase.CDBServer;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.Utility.ErrorHandler;

namespace CentralDatabaseServer
{
    public static class Program
    {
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

            string logfile = setting("LogFile");
            if (logfile.Length > 0)
            {
                GlobalErrorHandler.FileName = logfile;
            }
            GlobalErrorHandler.NewLoggerEvent += (level, message, details, ex) => Console.WriteLine("[" + level + "] " + message + (ex != null ? " | " + ex.Message : ""));

            CentralDatabaseServerClass server = new CentralDatabaseServerClass();
            server.DatabaseServer = setting("DatabaseServer");
            server.DatabaseName = setting("DatabaseName");
            server.DatabaseUsername = setting("DatabaseUsername");
            server.DatabasePassword = setting("DatabasePassword");
            int port;
            if (int.TryParse(setting("SocketPort"), out port)) server.SocketPort = port;
            if (int.TryParse(setting("WebSocketPort"), out port)) server.WebSocketPort = port;
            string encryption = setting("EncryptionPassword");
            encryption = encryption.Length > 0 ? encryption : null;

            if (!EnsureDatabase(server, encryption, setting("DatabaseAdminUsername"), setting("DatabaseAdminPassword")))
            {
                Console.Error.WriteLine("The object store '" + server.DatabaseName + "' on '" + server.DatabaseServer + "' cannot be reached as '" + server.DatabaseUsername + "'.");
                return 1;
            }

            server.Start(encryption);
            Console.WriteLine("Central database server running; press Ctrl+C to stop.");

            ManualResetEvent closed = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; closed.Set(); };
            closed.WaitOne();

            server.Stop();
            return 0;
        }

        /// <summary>
        /// True when the store answers with the server's own account; otherwise, with an admin
        /// account given, CreateDatabase makes the schema, the account and the first administrator.
        /// </summary>
        public static bool EnsureDatabase(CentralDatabaseServerClass server, string encryption, string adminuser, string adminpassword)
        {
            MySQLObjectDatabaseClass database = new MySQLObjectDatabaseClass(encryption ?? "YOUR_ENCRYPTION_PASSWORD");
            database.Server = server.DatabaseServer;
            database.Database = server.DatabaseName;
            database.Username = server.DatabaseUsername;
            database.Password = server.DatabasePassword;
            if (database.CheckDatabase())
            {
                return true;
            }
            if (adminuser.Length == 0)
            {
                return false;
            }
            Console.WriteLine("Creating the object store '" + database.Database + "'.");
            return database.CreateDatabase(adminuser, adminpassword) && database.CheckDatabase();
        }
    }
}
