// Stand-in for the hospital system's charge-expansion engine, which is not here. It expands no
// charges: for an order that MedOrder holds it records the call as one row of ExpandCall
// (ExpandHelper.sql), on the Sql it is given (so inside the caller's transaction), otherwise on a
// connection of its own.
using IL.Common;

namespace SI.Common.Expand
{
    public class ExpandHelper
    {
        public DataResult ExpandDisposeCxByOrder(string orderNo, decimal qty, object other = null, Sql query = null)
        {
            return Expand("ExpandDisposeCxByOrder", orderNo, qty, query);
        }

        public DataResult ExpandEmgDrugCxByOrder(string orderNo, decimal qty, object other = null, Sql query = null)
        {
            return Expand("ExpandEmgDrugCxByOrder", orderNo, qty, query);
        }

        public DataResult ExpandInChemoCxByOrder(string orderNo, decimal qty, object other = null, Sql query = null)
        {
            return Expand("ExpandInChemoCxByOrder", orderNo, qty, query);
        }

        public DataResult ExpandInCxByOrder(string orderNo, decimal qty, object other = null, Sql query = null)
        {
            return Expand("ExpandInCxByOrder", orderNo, qty, query);
        }

        private static DataResult Expand(string method, string orderNo, decimal qty, Sql query)
        {
            DataResult result = new DataResult();
            query = query ?? new Sql("HealthCare");
            query.Command.Clear();
            query.Command.Add("SELECT OrderNo FROM MedOrder WHERE OrderNo=@OrderNo");
            query.ParamByName("OrderNo").SetString(orderNo);
            if (query.ExecuteQuery().Rows.Count == 0)
            {
                result.ErrorMsg = string.Format("未找到医嘱:{0}", orderNo);
                return result;
            }
            query.Command.Clear();
            query.Command.Add("INSERT INTO ExpandCall (Method, OrderNo, Qty) VALUES (@Method, @OrderNo, @Qty)");
            query.ParamByName("Method").SetString(method);
            query.ParamByName("Qty").SetDecimal(qty);
            query.ExecuteNonQuery();
            result.Success = true;
            return result;
        }
    }
}
