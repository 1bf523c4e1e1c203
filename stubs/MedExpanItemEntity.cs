// Stand-in for the hospital system's model of a MedExpanItem row, which is not here: only the
// columns that the plug-in reads.
namespace IxviTra.Adapter.ReceiveToSIModel
{
    public class MedExpanItemEntity
    {
        private int _recordId;
        private string _orderNo;
        private string _itemNo;
        private string _usageNo;

        public int RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public string OrderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }

        public string ItemNo
        {
            get { return _itemNo; }
            set { _itemNo = value; }
        }

        public string UsageNo
        {
            get { return _usageNo; }
            set { _usageNo = value; }
        }
    }
}
