/*
 * Describes the schema the object store expects: the tables it creates, the extra columns added to
 * existing tables, and the indexes built on them. CheckDatabaseStructure reads these arrays in the
 * order tables, columns, indexes, and creates whatever INFORMATION_SCHEMA reports as missing. The
 * object table keeps each stored object as encrypted JSON with its type name, subtype and
 * soft-delete flag. The audit table keeps one encrypted JSON entry per change.
 */
using LPRCommon.CentralDatabase.Types;
using System;
using Newtonsoft.Json;
using System.Security.Cryptography;
using LPRCommon.Utility.ErrorHandler;
using ObvoBex.WebClient.Types;
using MySql.Data.MySqlClient;
using LPRCommon.Utility.SystemTools;
using MySql.Data.Types;

namespace LPRCommon.CentralDatabase.Database
{
    public partial class MySQLObjectDatabaseClass : ObjectDatabaseBaseClass
    {
        /// <summary>
        /// One secondary index; Fields lists its columns in index order, and each is created
        /// ascending.
        /// </summary>
        protected class DBIndex
        {
            public string Name;
            public string Table;
            public string[] Fields;
        };

        /// <summary>
        /// An extra column checked on every structure check. CreateCallback, when set, runs once
        /// right after the column is added. ChangeField makes an existing column be retyped to Type
        /// on every check.
        /// </summary>
        protected class DBField
        {
            public string Name;
            public string Table;
            public string Type;
            /// <summary>
            /// Written as raw text after DEFAULT in the DDL; null means no DEFAULT clause is added.
            /// </summary>
            public string DefaultValue;
            public bool NotNull;
            public bool ChangeField;

            public delegate void DBFieldCreateCallBack(DBField field, MySqlConnection connection);

            public DBFieldCreateCallBack CreateCallback;

            public DBField()
            {
                Name = null;
                Table = null;
                Type = null;
                DefaultValue = null;
                NotNull = false;
                CreateCallback = null;
                ChangeField = false;
            }
        };

        protected class DBTable
        {
            public string Name;
            /// <summary>
            /// Complete DDL that is run as-is when the table is missing; it may hold several
            /// statements.
            /// </summary>
            public string CreateSQL;
        };

        /// <summary>
        /// The object indexes match the WHERE clauses of the select, update and delete methods: by
        /// type, by type and subtype, and by ID with type and subtype. RecordTimeIndex and
        /// SessionIDIndex match the audit date-range and per-session queries.
        /// </summary>
        protected DBIndex[] Indexes = new DBIndex[]
        {
            new DBIndex
            {
                Name = "Object_ObjectTypeIndex",
                Table = "object",
                Fields = new string[]
                {
                    "ObjectType"
                }
            },

            new DBIndex
            {
                Name = "Object_ID_Type_SubType",
                Table = "object",
                Fields = new string[]
                {
                    "ID",
                    "ObjectType",
                    "SubType"
                }
            },

            new DBIndex
            {
                Name = "Object_Type_SubType",
                Table = "object",
                Fields = new string[]
                {
                    "ObjectType",
                    "SubType"
                }
            },

            new DBIndex
            {
                Name = "RecordTimeIndex",
                Table = "audit",
                Fields = new string[]
                {
                "RecordTime"
                },
            },
            new DBIndex
            {
                Name = "SessionIDIndex",
                Table = "audit",
                Fields = new string[]
                {
                    "SessionID"
                }
            },
        };

        /// <summary>
        /// SiteToken is not in the audit CREATE TABLE script, so it is added here. A freshly
        /// created audit table gains the column in the same check, because tables are created
        /// before columns are examined. It is nullable and has no default.
        /// </summary>
        protected DBField[] AdditionalFields = new DBField[]
        {
            new DBField
            {
                Name = "SiteToken",
                Table = "audit",
                DefaultValue = null,
                Type = "varchar(45)"
            },
        };

        /// <summary>
        /// The audit script gives RecordTime a default of NOW(), so the server stamps each audit
        /// row at insert. UserID is nullable, which lets RecordAuditDetails store user 0 as NULL.
        /// </summary>
        protected DBTable[] Tables = new DBTable[]
        {               
            new DBTable
            {
                // Each script drops any table of that name before creating it, so it only runs
                // after DoesTableExist has found none. Deleted defaults to 0, which the select
                // methods filter on. The JSON column holds the encrypted text written by the
                // insert and update methods.
                Name = "object",
                CreateSQL = @"                
                        DROP TABLE IF EXISTS `object`;
                        CREATE TABLE `object` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `ObjectType` char(65) NOT NULL,
                          `SubType` char(65),
                          `Deleted` bit(1) NOT NULL DEFAULT b'0',
                          `Active` bit(1) NOT NULL DEFAULT b'1',
                          `JSON` longtext,
                          PRIMARY KEY (`ID`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;",
            },

                new DBTable
            {
                Name = "audit",
                CreateSQL = @"                
                        DROP TABLE IF EXISTS `audit`;
                        CREATE TABLE `audit` (
                          `ID` int(11) NOT NULL AUTO_INCREMENT,
                          `RecordTime` TimeStamp DEFAULT NOW(),
                          `UserID` int(11),
                          `SessionID` bigint,
                          `JSONObjectType` char(65) NOT NULL,
                          `JSON` longtext,
                          PRIMARY KEY (`ID`)
                        ) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8;",
            },
        };
    }
}
