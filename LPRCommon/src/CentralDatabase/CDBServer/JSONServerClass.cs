/*
 * Holds the central server and its Database, taken from the server when the object is built.
 * StartServer and StopServer have empty bodies, so calling them from the server's Start and Stop
 * does nothing further.
 */
using System.Web;

using LPRCommon.CentralDatabase.UserManagement;
using LPRCommon.CentralDatabase.Database;
using LPRCommon.CentralDatabase.Types;
using LPRCommon.CentralDatabase.Database.DataStore;
using LPRCommon.CentralDatabase.SiteManagement;
using LPRCommon.CentralDatabase.VOIManagement;

namespace LPRCommon.CentralDatabase.CDBServer
{
    public class JSONServerClass
    {
        private ObjectDatabaseBaseClass Database;
        private CentralDatabaseServerClass CDBServer;
        /// <summary>
        /// Reads server.Database now, so the server's Database must already be set.
        /// </summary>
        public JSONServerClass(CentralDatabaseServerClass server)
        {
            this.Database = server.Database;
            this.CDBServer = server;
        }
        public void StartServer()
        {

        }
        public void StopServer()
        {
        }
    }
}
