/*
 * Sends ORC and RXA segments to the plug-in against a seeded ward, visit, order and two-item
 * expand group, then reads the tables back to check what was written. The constructor runs after
 * the base constructor has truncated every table, so each test sees only these rows plus its own.
 * Success cases check execution, charge and status columns. Failure cases expect an exception and
 * share one helper confirming that the seeded rows are unchanged and nothing was inserted.
 */
using System;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An RXA for expand record 101, whose group (pair I1, planned 09:00, status 0) also holds 102.
    /// </summary>
    public class MedicationTests : DbTest
    {
        /// <summary>
        /// ORC-2 names item I1, the pair item of both seeded items. The W5 in its last component
        /// matches the ExecLoc that the first test expects.
        /// </summary>
        private const string Orc = "ORC|NW|I1|||||||||||^^^^^^^^W5";
        /// <summary>
        /// RXA-1 is record 101, RXA-3 the execution time and RXA-6 the quantity 250. RXA-10's two
        /// repetitions, N1 and N2, map through Employee to E1 and E2 as first and second executor,
        /// with their third components as names.
        /// </summary>
        private const string Rxa = "RXA|101|1|20261214091500||D01^Saline|250||||N1^Li^Na~N2^Zhang^Wei";

        public MedicationTests()
        {
            Exec(@"INSERT INTO VisitRecord VALUES ('V1', '01');
                INSERT INTO V_Select_InPatient VALUES ('V1', 'C1', 'Wang Fang', 'H01', 'Internal', 'W5', 'W5', 'Ward 5', '12', '5-12');
                INSERT INTO Employee VALUES ('N1', 'E1'), ('N2', 'E2');
                INSERT INTO Department VALUES ('W5', 'Ward 5');
                INSERT INTO MedOrder (OrderNo, VisitNo) VALUES ('O1', 'V1');
                INSERT INTO MedItem (ItemNo, OrderNo, PairItemNo, OrderType, IsChemo, TotDrugQty, LongOrTempFlag, OrderStatus, TreatStatus)
                    VALUES ('I1', 'O1', 'I1', '2', '0', 2, '1', '12', 'N'), ('I2', 'O1', 'I1', '2', '0', 1, '1', '12', 'N');
                INSERT INTO MedExpanItem (RecordId, OrderNo, ItemNo, PairItemNo, UsageNo, OrderType)
                    VALUES (101, 'O1', 'I1', 'I1', '1001', '2'), (102, 'O1', 'I2', 'I1', '1001', '2');
                INSERT INTO MedExpanOrder (RecordId, OrderNo, VisitNo, PreExecTime)
                    VALUES (101, 'O1', 'V1', '2026-12-14 09:00:00'), (102, 'O1', 'V1', '2026-12-14 09:00:00');");
        }

        [Fact]
        public void ExecutesEveryItemOfTheGroup()
        {
            // F1 appears twice, yet the expected rows list each fee code once and only under
            // record 101, not 102.
            Exec("INSERT INTO V_In_OrderCharge (ChargeID, ItemNo, FeeItemCode, number) VALUES ('1', 'I1', 'F1', 1), ('2', 'I1', 'F1', 1), ('3', 'I1', 'F2', 2)");

            Assert.Equal(string.Empty, Process(Msh, Orc, Rxa));

            Assert.Equal(new[] { "101|1|E1|Na|E2|Wei|2026-12-14 09:15:00|250", "102|1|E1|Na|E2|Wei|2026-12-14 09:15:00|250" },
                Rows("SELECT RecordId, ExecStatus, ExecuteUserId1, ExecuteUserName1, ExecuteUserId2, ExecuteUserName2, ExecuteTime, ExecQty FROM MedExpanItem ORDER BY RecordId"));
            Assert.Equal(new[] { "W5|Ward 5", "W5|Ward 5" }, Rows("SELECT ExecLoc, ExecLocName FROM MedExpanOrder"));
            // MedOrder holds a single row, and it takes only the first executor, E1.
            Assert.Equal(new[] { "E1" }, Rows("SELECT ExecUser FROM MedOrder"));
            Assert.Equal(new[] { "I1|13|Y", "I2|13|Y" }, Rows("SELECT ItemNo, OrderStatus, TreatStatus FROM MedItem ORDER BY ItemNo"));
            Assert.Equal(new[] { "101|F1", "101|F2" }, Rows("SELECT RecordId, ItemChargeCode FROM MedItemExpandChange ORDER BY ItemChargeCode"));
        }

        [Fact]
        public void RefusalAndLongOrderSetTheirStatuses()
        {
            // I1 keeps flag 1 while I2 gets 2, so the two items are expected to end in different
            // statuses.
            Exec("UPDATE MedItem SET LongOrTempFlag = '2' WHERE ItemNo = 'I2'");

            // Eight added separators put the reason in RXA-18. Its second component's text lands
            // in both ExecTagId and ExecTagName.
            Process(Msh, Orc, Rxa + "||||||||^Patient refused");

            Assert.Equal(new[] { "2|Patient refused|Patient refused", "2|Patient refused|Patient refused" }, Rows("SELECT ExecStatus, ExecTagId, ExecTagName FROM MedExpanItem"));
            Assert.Equal(new[] { "I1|18|12", "I2|15|D" }, Rows("SELECT ItemNo, OrderStatus, TreatStatus FROM MedItem ORDER BY ItemNo"));
        }

        [Fact]
        public void CheckParameterStampsTheCheck()
        {
            // A row for this parameter with value 1 makes both records get CheckStatus 1 and the
            // first executor as CheckUser.
            Exec("INSERT INTO SiteParamCtrl VALUES ('0000', '公用_展开记录是否需要核对', '1', 0)");

            Process(Msh, Orc, Rxa);

            Assert.Equal(new[] { "1|E1", "1|E1" }, Rows("SELECT CheckStatus, CheckUser FROM MedExpanItem"));
        }

        [Fact]
        public void ChargesJoinOrderAndMaterialSides()
        {
            Exec(@"INSERT INTO V_In_OrderCharge (ChargeID, ItemNo, FeeItemCode, number) VALUES ('1', 'I1', 'F1', 1);
                INSERT INTO V_In_ExpandOrderCharge (ChargeId, RecordId, VisitNo, FeeItemCode, number, StandardPrice)
                    VALUES ('7', 101, 'V1', 'F1', 3, 2), ('8', 101, 'V1', 'F3', 4, 2)");

            Process(Msh, Orc, Rxa);

            // F3 exists only on the material side, so its order-side columns come back empty, with
            // the number as NULL. Quantities read back with four decimals.
            Assert.Equal(new[] { "1|F1|1.0000|7|F1|3.0000", "||null|8|F3|4.0000" }, Rows(
                "SELECT ItemChargeId, ItemChargeCode, ItemChargeNum, ExpandItemChargeID, ExpandItemChargeCode, ExpandItemNum FROM MedItemExpandChange WHERE RecordId = '101' ORDER BY ExpandItemChargeCode"));
        }

        /// <summary>
        /// With usage 8001, order type 1 picks the dispose reversal whatever the visit. Type 2
        /// picks by visit type 04, then by the chemo flag.
        /// </summary>
        [Theory]
        [InlineData("1", "04", "1", "ExpandDisposeCxByOrder")]
        [InlineData("2", "04", "1", "ExpandEmgDrugCxByOrder")]
        [InlineData("2", "01", "1", "ExpandInChemoCxByOrder")]
        [InlineData("2", "01", "0", "ExpandInCxByOrder")]
        public void InfusionUsageChoosesTheReversal(string orderType, string visitType, string isChemo, string method)
        {
            Exec("UPDATE MedExpanItem SET UsageNo = '8001'; UPDATE MedItem SET OrderType = @p0, IsChemo = @p2; UPDATE VisitRecord SET VisitType = @p1",
                orderType, visitType, isChemo);

            Process(Msh, Orc, Rxa);

            // DISTINCT folds repeated calls into one row. Qty 2 matches I1's TotDrugQty.
            Assert.Equal(new[] { method + "|O1|2.0000" }, Rows("SELECT DISTINCT Method, OrderNo, Qty FROM ExpandCall"));
        }

        [Fact]
        public void FailedReversalRollsEverythingBack()
        {
            // The code trims the order number that it hands on, so an order stored with a leading
            // space is unknown to the expansion.
            Exec(@"UPDATE MedExpanItem SET UsageNo = '8001', OrderNo = ' O1'; UPDATE MedExpanOrder SET OrderNo = ' O1';
                UPDATE MedOrder SET OrderNo = ' O1'; UPDATE MedItem SET OrderNo = ' O1'");

            // The message carries the trimmed number O1, not the stored ' O1'.
            Exception e = Assert.Throws<Exception>(() => Process(Msh, Orc, Rxa));

            Assert.Equal("插入展开记录失败:未找到医嘱:O1", e.Message);
            AssertNothingWritten();
        }

        /// <summary>
        /// An unknown item, I9, surfaces as ArgumentNullException. An unknown record, 999, surfaces
        /// as a plain Exception.
        /// </summary>
        [Theory]
        [InlineData("ORC|NW|I9|||||||||||^^^^^^^^W5", Rxa, typeof(ArgumentNullException))]
        [InlineData(Orc, "RXA|999|1|20261214091500||D01^Saline|250||||N1^Li^Na", typeof(Exception))]
        public void UnknownItemOrRecordWritesNothing(string orc, string rxa, Type error)
        {
            Assert.Throws(error, () => Process(Msh, orc, rxa));

            AssertNothingWritten();
        }

        /// <summary>
        /// Seeded state is ExecStatus 0 with no time, and statuses 12 and N. UNION ALL checks both
        /// insert-only tables in one query.
        /// </summary>
        private static void AssertNothingWritten()
        {
            Assert.Equal(new[] { "0|null", "0|null" }, Rows("SELECT ExecStatus, ExecuteTime FROM MedExpanItem"));
            Assert.Equal(new[] { "null" }, Rows("SELECT ExecUser FROM MedOrder"));
            Assert.Equal(new[] { "12|N", "12|N" }, Rows("SELECT OrderStatus, TreatStatus FROM MedItem"));
            Assert.Empty(Rows("SELECT ChargeID FROM MedItemExpandChange UNION ALL SELECT Id FROM ExpandCall"));
        }
    }
}
