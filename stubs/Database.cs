// Stand-in for Enterprise Library's Data Access Block (Microsoft.Practices.EnterpriseLibrary.Data),
// which is not served here. Its Database makes commands for MariaDB (see MariaDb.cs).
using IL.Common;
using MySqlConnector;
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly string _connectionString;

        public Database(string connectionName)
        {
            _connectionString = MariaDb.ConnectionString(connectionName);
        }

        public DbConnection CreateConnection()
        {
            return new MySqlConnection(_connectionString);
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            // Unlike Enterprise Library, which keeps the query text as given, this stub first
            // rewrites it with MariaDb.Translate.
            return new MySqlCommand(MariaDb.Translate(query));
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter param = command.CreateParameter();
            param.ParameterName = name;
            param.DbType = dbType;
            param.Value = MariaDb.TranslateValue(value) ?? DBNull.Value;
            command.Parameters.Add(param);
        }
    }
}
