/*
 * Holds one record of execution details in private fields behind get/set properties that do no
 * checks, so any value, including null strings, is stored as given. The class has no access
 * modifier, so it is internal to its assembly. Quantity and location are kept as strings, and the
 * execution time is the only member that is not a string.
 */
using System;

namespace IxviTra.Adapter.BizComponent.RAS
{
    /// <summary>
    /// With [Serializable], formatters that write fields serialize these private fields, so
    /// renaming them changes the serialized form.
    /// </summary>
    [Serializable]
    class ExecDTO
    {
        private string _ExecStatus;
        private string _ExecuteUserId1;
        private string _ExecuteUserName1;
        private string _ExecuteUserId2;
        private string _ExecuteUserName2;
        /// <summary>
        /// A non-nullable DateTime: if it is never set it reads as DateTime.MinValue, and a
        /// DataTable filler that skips DBNull leaves it at that value.
        /// </summary>
        private DateTime _ExecuteTime;
        private string _ExecTagId;
        private string _ExecTagName;
        /// <summary>
        /// Stored as text, so any numeric parsing or validation is left to the caller.
        /// </summary>
        private string _ExecQty;
        private string _ExecLoc;
        private string _MepID;
        private string _OrderNo;
        private string _ItemNo;

        public string ExecStatus
        {
            get { return _ExecStatus; }
            set { _ExecStatus = value; }
        }

        public string ExecuteUserId1
        {
            get { return _ExecuteUserId1; }
            set { _ExecuteUserId1 = value; }
        }

        public string ExecuteUserName1
        {
            get { return _ExecuteUserName1; }
            set { _ExecuteUserName1 = value; }
        }

        public string ExecuteUserId2
        {
            get { return _ExecuteUserId2; }
            set { _ExecuteUserId2 = value; }
        }

        public string ExecuteUserName2
        {
            get { return _ExecuteUserName2; }
            set { _ExecuteUserName2 = value; }
        }

        public DateTime ExecuteTime
        {
            get { return _ExecuteTime; }
            set { _ExecuteTime = value; }
        }

        public string ExecTagId
        {
            get { return _ExecTagId; }
            set { _ExecTagId = value; }
        }

        public string ExecTagName
        {
            get { return _ExecTagName; }
            set { _ExecTagName = value; }
        }

        public string ExecQty
        {
            get { return _ExecQty; }
            set { _ExecQty = value; }
        }

        public string ExecLoc
        {
            get { return _ExecLoc; }
            set { _ExecLoc = value; }
        }

        public string MepID
        {
            get { return _MepID; }
            set { _MepID = value; }
        }

        public string OrderNo
        {
            get { return _OrderNo; }
            set { _OrderNo = value; }
        }

        public string ItemNo
        {
            get { return _ItemNo; }
            set { _ItemNo = value; }
        }
    }
}
