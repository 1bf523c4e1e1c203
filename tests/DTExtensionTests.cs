/*
 * Checks that the DataTable List extension makes one MedExpanItemEntity per row, filling a
 * property only from a column of exactly its name, and leaving a property at its default where the
 * cell holds DBNull.
 */
using IxviTra.Adapter.BizComponent.RAS;
using IxviTra.Adapter.ReceiveToSIModel;
using System;
using System.Data;
using Xunit;

namespace Tests
{
    public class DTExtensionTests
    {
        [Fact]
        public void RowsBecomeItemsByExactColumnName()
        {
            DataTable table = new DataTable();
            table.Columns.Add("RecordId", typeof(int));
            table.Columns.Add("OrderNo", typeof(string));
            // This column differs from ItemNo only in case, so the first item's ItemNo stays null.
            table.Columns.Add("itemno", typeof(string));
            table.Rows.Add(101, "O1", "I1");
            table.Rows.Add(DBNull.Value, DBNull.Value, "I2");

            var items = table.List<MedExpanItemEntity>();

            Assert.Equal(2, items.Count);
            Assert.Equal(101, items[0].RecordId);
            Assert.Equal("O1", items[0].OrderNo);
            Assert.Null(items[0].ItemNo);
            Assert.Equal(0, items[1].RecordId);
            Assert.Null(items[1].OrderNo);
        }
    }
}
