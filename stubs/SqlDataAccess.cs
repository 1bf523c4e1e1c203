// Stand-in for the hospital system's SqlDataAccess helpers, which are not here. Each runs a
// command of a Database on a connection of its own, opened inside the ambient TransactionScope.
using Microsoft.Practices.EnterpriseLibrary.Data;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace IL.Common
{
    public static class SqlDataAccess
    {
        public static DbCommand GetSqlStringCommand(Database db, string sql)
        {
            return db.GetSqlStringCommand(sql);
        }

        public static DbCommand DBGetSqlStringCommand(Database db, string sql)
        {
            return GetSqlStringCommand(db, sql);
        }

        public static void AddInParameter(Database db, DbCommand cmd, string name, DbType dbType, object value)
        {
            db.AddInParameter(cmd, name, dbType, value);
        }

        public static void DBAddInParameter(Database db, DbCommand cmd, string name, DbType dbType, object value)
        {
            AddInParameter(db, cmd, name, dbType, value);
        }

        public static int ExecuteNonQuery(Database db, DbCommand cmd)
        {
            using (DbConnection connection = Open(db, cmd))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static int DBExecuteNonQuery(Database db, DbCommand cmd)
        {
            return ExecuteNonQuery(db, cmd);
        }

        public static object ExecuteScalar(Database db, DbCommand cmd)
        {
            using (DbConnection connection = Open(db, cmd))
            {
                return cmd.ExecuteScalar();
            }
        }

        public static object DBExecuteScalar(Database db, DbCommand cmd)
        {
            return ExecuteScalar(db, cmd);
        }

        /// <summary>
        /// The connection closes with the reader.
        /// </summary>
        public static IDataReader ExecuteReader(Database db, DbCommand cmd)
        {
            Open(db, cmd);
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public static DataSet DBExecuteDataSet(Database db, DbCommand cmd)
        {
            using (DbConnection connection = Open(db, cmd))
            {
                DataSet ds = new DataSet();
                new MySqlDataAdapter((MySqlCommand)cmd).Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Each row becomes a T, whose properties take the columns of the same name.
        /// </summary>
        public static IEnumerable<T> DBExecuteSqlStringAccessor<T>(Database db, string sql) where T : new()
        {
            List<T> list = new List<T>();
            foreach (DataRow row in DBExecuteDataSet(db, GetSqlStringCommand(db, sql)).Tables[0].Rows)
            {
                T item = new T();
                foreach (DataColumn column in row.Table.Columns)
                {
                    var property = typeof(T).GetProperty(column.ColumnName);
                    if (property != null && !Convert.IsDBNull(row[column]))
                    {
                        property.SetValue(item, row[column], null);
                    }
                }
                list.Add(item);
            }
            return list;
        }

        private static DbConnection Open(Database db, DbCommand cmd)
        {
            DbConnection connection = db.CreateConnection();
            connection.Open();
            cmd.Connection = connection;
            return connection;
        }
    }
}
