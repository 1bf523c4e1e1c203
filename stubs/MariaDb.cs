// Stand-in glue, not part of any library: SQL Server cannot be had here, so MariaDB stands in for it.
// This class gives the connection string for a connection name, and turns the SQL Server text of a
// command (and the dates in its string parameters) into what MariaDB reads the same way.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace IL.Common
{
    public static class MariaDb
    {
        /// <summary>
        /// The one setting: the connection string of "HealthCare". Its default is MariaDB on this machine.
        /// </summary>
        public const string Setting = "HEALTHCARE_CONNECTION";

        private const string DefaultConnection = "Server=localhost;Port=3306;Database=HealthCare;User ID=healthcare;Password=healthcare";

        public static string ConnectionString(string connectionName)
        {
            if (connectionName != "HealthCare")
            {
                throw new ArgumentException(string.Format("未配置的连接:{0}", connectionName));
            }
            return Environment.GetEnvironmentVariable(Setting) ?? DefaultConnection;
        }

        // M/d/yyyy H:mm:ss with an optional AM/PM, the text that SQL Server reads by default. The
        // space before AM/PM may be any space, as ICU gives a narrow one.
        private const string UsDate = @"(\d{1,2})/(\d{1,2})/(\d{4}) (\d{1,2}):(\d{2}):(\d{2})(?:\s?([AP])M)?";

        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\b(\w+)\.dbo\.", "$1.");
            Match top = Regex.Match(sql, @"^\s*SELECT\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                sql = "SELECT " + sql.Substring(top.Length).TrimEnd() + " LIMIT " + top.Groups[1].Value;
            }
            sql = Regex.Replace(sql, @"\[(\w+)\]", "`$1`");
            sql = Regex.Replace(sql, @"--(?=\S)", "-- ");
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", "NOW()", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, "'" + UsDate + "'", m => "'" + IsoDate(m) + "'");
        }

        /// <summary>
        /// A string value that holds a date in SQL Server's default text form gets MariaDB's form.
        /// </summary>
        public static object TranslateValue(object value)
        {
            string text = value as string;
            if (text == null)
            {
                return value;
            }
            Match m = Regex.Match(text.Trim(), "^" + UsDate + "$");
            return m.Success ? IsoDate(m) : text;
        }

        private static string IsoDate(Match m)
        {
            int hour = int.Parse(m.Groups[4].Value);
            if (m.Groups[7].Success)
            {
                hour = hour % 12 + (m.Groups[7].Value == "P" ? 12 : 0);
            }
            return new DateTime(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value),
                hour, int.Parse(m.Groups[5].Value), int.Parse(m.Groups[6].Value)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
