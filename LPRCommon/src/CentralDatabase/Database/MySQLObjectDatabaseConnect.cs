/*
 * The MySQL form of the connection handle that GetLocalDatabaseConnection hands out: it carries one
 * open MySqlConnection that the caller passes to several object-table calls and closes itself.
 */
using MySql.Data.MySqlClient;

namespace LPRCommon.CentralDatabase.Database
{
    public class MySQLObjectDatabaseConnect : ObjectDatabaceConnection
    {
        public MySqlConnection DatabaseConnection { get; set; }
    }
}
