// Stand-ins for the hospital system's small helpers, which are not here: StrHelepr, LogHelper
// (writes to standard error) and DataResult.
using System;

namespace SI.Common
{
    public static class StrHelepr
    {
        /// <summary>
        /// "" for null or DBNull, otherwise the value's text, trimmed.
        /// </summary>
        public static string Obj2StrTrim(object value)
        {
            return value == null || value is DBNull ? string.Empty : value.ToString().Trim();
        }
    }

    public class DataResult
    {
        private bool _success;
        private string _errorMsg = string.Empty;

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public string ErrorMsg
        {
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }
    }
}

namespace IL.Common
{
    public enum LogCatagories
    {
        BLL,
        Parameter
    }

    public static class LogHelper
    {
        public static void LogError(string message, LogCatagories category)
        {
            Console.Error.WriteLine("[{0}] {1}", category, message);
        }
    }
}
