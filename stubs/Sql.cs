// Stand-in for the hospital system's Sql query class, which is not here. It runs its command on
// MariaDB (see MariaDb.cs), on a connection of its own for each call, so that every command
// joins the ambient TransactionScope that is open when it runs.
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace IL.Common
{
    public class Sql
    {
        private readonly string _connectionString;
        private readonly List<string> _command = new List<string>();
        private readonly Dictionary<string, SqlParam> _params = new Dictionary<string, SqlParam>(StringComparer.OrdinalIgnoreCase);

        public Sql(string connectionName)
        {
            _connectionString = MariaDb.ConnectionString(connectionName);
        }

        /// <summary>
        /// The lines of the command text.
        /// </summary>
        public List<string> Command
        {
            get { return _command; }
        }

        /// <summary>
        /// A name that is not bound yet is added, so binding a name that the text doesn't use is harmless.
        /// </summary>
        public SqlParam ParamByName(string name)
        {
            SqlParam param;
            if (!_params.TryGetValue(name, out param))
            {
                param = new SqlParam(name);
                _params.Add(name, param);
            }
            return param;
        }

        public DataTable ExecuteQuery()
        {
            DataTable table = new DataTable();
            Run(cmd => new MySqlDataAdapter(cmd).Fill(table));
            return table;
        }

        /// <summary>
        /// Returns the number of rows matched.
        /// </summary>
        public int ExecuteNonQuery()
        {
            return Run(cmd => cmd.ExecuteNonQuery());
        }

        private int Run(Func<MySqlCommand, int> action)
        {
            using (MySqlConnection connection = new MySqlConnection(_connectionString))
            {
                connection.Open();
                MySqlCommand cmd = new MySqlCommand(MariaDb.Translate(string.Join(Environment.NewLine, _command)), connection);
                foreach (SqlParam param in _params.Values)
                {
                    cmd.Parameters.AddWithValue("@" + param.Name, MariaDb.TranslateValue(param.Value));
                }
                return action(cmd);
            }
        }
    }

    /// <summary>
    /// One named parameter. Every setter binds null for null or DBNull, else the value converted to its type.
    /// </summary>
    public class SqlParam
    {
        private readonly string _name;
        private object _value;

        public SqlParam(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public object Value
        {
            get { return _value; }
        }

        public void SetString(object value) { Set(value, v => Convert.ToString(v)); }

        public void SetDateTime(object value) { Set(value, v => Convert.ToDateTime(v)); }

        public void SetInt32(object value) { Set(value, v => Convert.ToInt32(v)); }

        public void SetInt16(object value) { Set(value, v => Convert.ToInt16(v)); }

        public void SetDecimal(object value) { Set(value, v => Convert.ToDecimal(v)); }

        public void SetBool(object value) { Set(value, v => Convert.ToBoolean(v)); }

        public void SetDBNull(object value) { _value = DBNull.Value; }

        private void Set(object value, Func<object, object> convert)
        {
            _value = value == null || value is DBNull ? DBNull.Value : convert(value);
        }
    }
}
