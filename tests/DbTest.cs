using IL.Common;
using IxviTra.Adapter.BizComponent.RAS;
using MySqlConnector;
using NHapi.Base.Parser;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from empty tables of the one shared database.
    /// </summary>
    public abstract class DbTest
    {
        private static readonly string[] Tables =
        {
            "MedExpanItem", "MedExpanOrder", "MedOrder", "MedItem", "VisitRecord", "Employee", "Department",
            "SiteParamCtrl", "VitalSigns", "InpPtBodyRecord", "MedItemExpandChange", "V_Select_InPatient",
            "V_In_OrderCharge", "V_In_ExpandOrderCharge", "ExpandCall"
        };

        protected const string Msh = "MSH|^~\\&|NURSING|WARD|HIS|HOSPITAL|20261214093000||RAS^O17^RAS_O17|M1|P|2.4";

        protected DbTest()
        {
            Exec(string.Join(";", Tables.Select(t => "TRUNCATE TABLE " + t)));
        }

        /// <summary>
        /// Parses the segments as one message and hands it to the plug-in, as the engine does.
        /// </summary>
        protected static string Process(params string[] segments)
        {
            return new BizComponent_RAS().DoProcess(new PipeParser().Parse(string.Join("\r", segments)));
        }

        /// <summary>
        /// Runs SQL whose values are @p0, @p1, ...
        /// </summary>
        protected static void Exec(string sql, params object[] values)
        {
            Run(sql, values, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// Each row as its values joined by '|': null for NULL, dates as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        protected static string[] Rows(string sql, params object[] values)
        {
            DataTable table = new DataTable();
            Run(sql, values, cmd => new MySqlDataAdapter(cmd).Fill(table));
            return table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(Text))).ToArray();
        }

        private static string Text(object value)
        {
            if (value is DBNull)
            {
                return "null";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static void Run(string sql, object[] values, Func<MySqlCommand, int> action)
        {
            using (MySqlConnection connection = new MySqlConnection(MariaDb.ConnectionString("HealthCare")))
            {
                connection.Open();
                MySqlCommand cmd = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                action(cmd);
            }
        }
    }
}
