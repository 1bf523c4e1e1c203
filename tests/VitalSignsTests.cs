using System;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Messages with ORC-2 = -1, for visit V1.
    /// </summary>
    public class VitalSignsTests : DbTest
    {
        private const string Pid = "PID|||C1||^Wang Fang";
        private const string Pv1 = "PV1||I|W5^^12^H01||||||||||||||||V1";
        private const string Orc = "ORC|NW|-1|||||||||||^^^^^^^^W5";
        private const string Rxa = "RXA|0|1|20261214090000||^Vital signs|0||||N1^Li^Na";

        private static string Obx(string type, string identifier, string value)
        {
            return "OBX|1|" + type + "|" + identifier + "||" + value + "|||||||||20261214090500";
        }

        [Fact]
        public void InsertsSignsAndKeepsOneBodyRecord()
        {
            Assert.Equal(string.Empty, Process(Msh, Pid, Pv1, Orc, Rxa, Obx("NM", "1^Temperature^^2^Axillary", "36.8"),
                Obx("NM", "2", "78"), Obx("NM", "3", "18"), Obx("ST", "4", "120/80"), Obx("NM", "8", "165"), Obx("NM", "9", "58.5")));
            Process(Msh, Pid, Pv1, Orc, Rxa, Obx("NM", "1^Temperature^^2^Axillary", "38.1"));

            Assert.Equal(new[]
            {
                "V1|C1|Wang Fang|N1|W5|H01|12|2026-12-14 09:00:00|2|36.80|78.00|18.00|120.00|80.00|165|58.5",
                "V1|C1|Wang Fang|N1|W5|H01|12|2026-12-14 09:00:00|2|38.10|null|null|null|null|null|null"
            }, Rows(@"SELECT VisitNo, ChartNo, PtName, UpdateUserId, DepartNo, DivNo, BedNo, takeDateTime, TemperatureType, Temperature,
                Pulse, Respiration, Systolic, Diastolic, Height, Weight FROM VitalSigns ORDER BY VitalSignsID"));
            Assert.Equal(new[] { "V1|C1|2026-12-14 09:00:00|38.10|78.00|18.00|120.00|80.00|165.00|58.50" },
                Rows("SELECT VisitNo, ChartNo, MeasureDate, Temperature, Pulse, Respiration, Systolic, Diastolic, PtHeight, PtWeight FROM InpPtBodyRecord"));
        }

        [Fact]
        public void CoolingPregnancyAndLactationAreStored()
        {
            Process(Msh, Pid, Pv1, Orc, Rxa, Obx("ST", "7", "38.5/37.2"), Obx("NM", "26", "12"), Obx("NM", "27", "30"));

            // With no OBX 1 the time point is RXA-3's.
            string timePoint = new DateTime(2026, 12, 14, 9, 0, 0).ToLongTimeString();
            Assert.Equal(new[] { timePoint + "|38.50|37.20|12|30" }, Rows("SELECT takeTimePoint, Temperature, TempAfterCooling, TimeOfPreg, Lactation FROM VitalSigns"));
            Assert.Equal(new[] { "38.50|12|1|30" }, Rows("SELECT Temperature, TimeOfPreg, Gestation, Lactation FROM InpPtBodyRecord"));
        }

        // A value type other than ST or NM, a blood pressure without one slash and a temperature
        // without its method are refused before anything is written. A height that is no number
        // fails in the body record, after the signs row: the transaction takes that row back.
        [Theory]
        [InlineData("CE", "2", "78")]
        [InlineData("ST", "4", "120")]
        [InlineData("NM", "1^Temperature", "36.8")]
        [InlineData("ST", "8", "tall")]
        public void MalformedObservationWritesNothing(string type, string identifier, string value)
        {
            Assert.ThrowsAny<Exception>(() => Process(Msh, Pid, Pv1, Orc, Rxa, Obx("NM", "2", "78"), Obx(type, identifier, value)));

            Assert.Empty(Rows("SELECT VisitNo FROM VitalSigns UNION ALL SELECT VisitNo FROM InpPtBodyRecord"));
        }
    }
}
