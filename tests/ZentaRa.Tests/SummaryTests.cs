/*
 * Checks the 15-minute, hourly and yearly summary adapters and the history-tags adapter. The
 * 15-minute adapter works on a period code, the hour times ten plus the quarter number 1 to 4,
 * taken from the time the adapter was built with. The hourly, yearly and history tests each get a
 * fresh database from TestDb.CreateSnapshotDatabase. Summary rows are marked by ScheduleName,
 * either a plain name or one such as __HOURLY-SUM, and the adapters' GetData overloads pick rows
 * by an integer selector. A database that cannot be read yields a null table.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;
using ZentaRa;

namespace ZentaRa.Tests
{
    public class SummaryTests
    {
        private static readonly ConnectionStringSettings s_Snapshot = new InterchangeClient().GetConnectionStringSettings_Snapshot();

        /// <summary>
        /// Sorted, so the assertions do not depend on the order rows come back in.
        /// </summary>
        private static string[] Schedules(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => (string)r["ScheduleName"]).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void PeriodIsHourTimesTenPlusQuarter()
        {
            // 7:14:59 is in quarter 1, 7:15 in quarter 2 and 7:59 in quarter 4; 23:30 gives 23·10
            // + 3 = 233.
            Assert.Equal(1, EASummaryTableAdapter.GetHourSection(new DateTime(2026, 1, 1, 7, 14, 59)));
            Assert.Equal(2, EASummaryTableAdapter.GetHourSection(new DateTime(2026, 1, 1, 7, 15, 0)));
            Assert.Equal(4, EASummaryTableAdapter.GetHourSection(new DateTime(2026, 1, 1, 7, 59, 0)));
            Assert.Equal(233, EASummaryTableAdapter.GetDateTimePeriod(new DateTime(2026, 1, 1, 23, 30, 0)));

            // 13:35 gives period 133, section 3.
            EASummaryTableAdapter adapter = new EASummaryTableAdapter(new DateTime(2026, 1, 1, 13, 35, 0, DateTimeKind.Local), s_Snapshot);
            Assert.Equal(133, adapter.Period);
            Assert.Equal(3, adapter.Section);
        }

        [Fact]
        public void FifteenMinuteSummariesAreWrittenAndReadByPeriod()
        {
            ConnectionStringSettings cs = TestDb.Settings(TestDb.CreateSnapshotDatabase("ETSum"));
            DateTime time = new DateTime(2026, 12, 10, 13, 50, 0, DateTimeKind.Local);
            EASummaryTableAdapter adapter = new EASummaryTableAdapter(time, cs);

            EASummaryDataTable table = new EASummaryDataTable();
            Assert.Equal(0, adapter.Fill(table));
            // Period is set explicitly: 134 for 13:50, and 133 for the row fifteen minutes
            // earlier.
            TestDb.AddSummary(table, "E1", "Now", time, 1F)["Period"] = 134;
            TestDb.AddSummary(table, "E1", "<ScheduleSum>", time, 2F)["Period"] = 134;
            TestDb.AddSummary(table, "E2", "Earlier", time.AddMinutes(-15), 3F)["Period"] = 133;
            Assert.Equal(3, adapter.Update(table));

            // Fill reads only the current period, 134, and leaves out the <ScheduleSum> row, so
            // one row is read.
            Assert.Equal(1, adapter.Fill(table));
            Assert.Equal(time, table.MyTime);
            // GetData(n) reads the period n quarters back: 0 gives 134 and 1 gives 133. At section
            // 4, going back 4 gives null.
            Assert.Equal(new[] { "Now" }, Schedules(adapter.GetData(0)));
            Assert.Equal(new[] { "Earlier" }, Schedules(adapter.GetData(1)));
            Assert.Equal(3, adapter.GetData(3).MySection);
            Assert.Null(adapter.GetData(4));
            // The per-device read includes the <ScheduleSum> row that the period reads leave out.
            Assert.Equal(new[] { "<ScheduleSum>", "Now" }, Schedules(adapter.GetDataPerDevice("E1")));
            Assert.Equal(new[] { "Now" }, Schedules(adapter.GetData(0)));
            // Runs the given SQL as it stands.
            Assert.Equal(new[] { "Earlier" }, Schedules(adapter.GetData("SELECT * FROM dbo.EASummary WHERE ElementID='E2'")));
            adapter.Fill(table);
            Assert.Equal(new[] { "Now" }, Schedules(table));

            SqlDependency dependency = null;
            // The overload taking a time and a dependency returns the current period's rows, with
            // section 4 for 13:50.
            EASummaryDataTable today = adapter.GetData(time, ref dependency);
            Assert.Equal(new[] { "Now" }, Schedules(today));
            Assert.Equal(4, today.MySection);
        }

        // The first quarter of an hour has no earlier periods to read.
        [Fact]
        public void FirstQuarterHasNoPreviousPeriods()
        {
            EASummaryTableAdapter adapter = new EASummaryTableAdapter(new DateTime(2026, 12, 10, 9, 5, 0, DateTimeKind.Local), s_Snapshot);
            // At 9:05, section 1, there is no earlier quarter in the hour, so the result is null.
            Assert.Null(adapter.GetData(1));
        }

        // A database that can't be read gives no table, not an empty one.
        [Fact]
        public void UnreadableSummariesGiveNoTable()
        {
            EASummaryTableAdapter adapter = new EASummaryTableAdapter(new DateTime(2026, 12, 10, 9, 50, 0, DateTimeKind.Local), TestDb.Settings("no such database!"));
            // Both reads return null rather than an empty table.
            Assert.Null(adapter.GetData(0));
            Assert.Null(adapter.GetDataPerDevice("E1"));
        }

        private static void AddHourlyRows(string database, DateTime day)
        {
            // Fill is called before rows are added, so the table has the adapter's columns.
            EAHourlySummaryTableAdapter adapter = new EAHourlySummaryTableAdapter(day, database, s_Snapshot, 1);
            EAHourlySummaryDataTable table = new EAHourlySummaryDataTable();
            adapter.Fill(table);
            TestDb.AddSummary(table, "E1", "Schedule", day.AddHours(10), 9F);
            TestDb.AddSummary(table, "E1", "__HOURLY-SUM", day.AddHours(10), 1.5F);
            TestDb.AddSummary(table, "E1", "__HOURLY-SUM", day.AddHours(11), 2.5F);
            TestDb.AddSummary(table, "E1", "__HOURLY-SUM", day.AddDays(3), 4F);
            TestDb.AddSummary(table, "E1", "__MONTHLY-SUM", day.AddDays(-1), 20F);
            TestDb.AddSummary(table, "E1", "__MONTHLY-INIT", day.AddDays(-1), 5F);
            // Six rows of different kinds; the one on day + 3 lies outside the ranges read later.
            Assert.Equal(6, adapter.Update(table));
        }

        [Fact]
        public void HourlySummariesAreReadByKind()
        {
            string database = TestDb.CreateSnapshotDatabase("ETHourly");
            DateTime day = new DateTime(2026, 3, 2);
            AddHourlyRows(database, day);

            EAHourlySummaryTableAdapter adapter = new EAHourlySummaryTableAdapter(day.AddHours(10), database, s_Snapshot, 1);
            EAHourlySummaryDataTable table = new EAHourlySummaryDataTable();
            // Fill returns 4 rows at day + 10h; the selectors 1 to 4 give 1, 1, 2 and 3 rows.
            Assert.Equal(4, adapter.Fill(table));
            Assert.Equal(1, adapter.GetData(1).Rows.Count);
            Assert.Equal(new[] { "__MONTHLY-SUM" }, Schedules(adapter.GetData(2)));
            Assert.Equal(2, adapter.GetData(3).Rows.Count);
            Assert.Equal(3, adapter.GetData(4).Rows.Count);

            EAHourlySummaryTableAdapter range = new EAHourlySummaryTableAdapter(day.AddDays(-1), day.AddDays(1), false, database, s_Snapshot);
            Assert.Equal(new[] { "Schedule" }, Schedules(range.GetData(0)));
            Assert.Equal(new[] { "__MONTHLY-INIT" }, Schedules(range.GetData(7)));
            // Selector 8 folds the __HOURLY-SUM rows in the range into one row: 1.5 + 2.5 = 4.0,
            // stamped with the later hour, 11h.
            DataTable sums = range.GetData(8);
            Assert.Equal(1, sums.Rows.Count);
            Assert.Equal(4.0, Convert.ToDouble(sums.Rows[0]["ImpMaxMWh"]), 3);
            Assert.Equal(day.AddHours(11), sums.Rows[0]["AtTime"]);
        }

        // The direction of the hourly sums and the rows closest to the end time.
        [Fact]
        public void HourlySummariesFollowLastMonthAndClosest()
        {
            string database = TestDb.CreateSnapshotDatabase("ETHourly");
            DateTime day = new DateTime(2026, 3, 2);
            AddHourlyRows(database, day);

            // With the last argument -1, selector 1 gives 3 rows, and with 0 it gives 4, where 1
            // gave 1 above.
            Assert.Equal(3, new EAHourlySummaryTableAdapter(day.AddHours(10), database, s_Snapshot, -1).GetData(1).Rows.Count);
            Assert.Equal(4, new EAHourlySummaryTableAdapter(day.AddHours(10), database, s_Snapshot, 0).GetData(1).Rows.Count);

            // With closest set, only the row nearest the end time is kept, the 11h one.
            DataTable closest = new EAHourlySummaryTableAdapter(day, day.AddDays(1), true, database, s_Snapshot).GetData(1);
            Assert.Equal(1, closest.Rows.Count);
            Assert.Equal(day.AddHours(11), closest.Rows[0]["AtTime"]);
        }

        [Fact]
        public void YearlySummariesAreReadByKind()
        {
            string database = TestDb.CreateSnapshotDatabase("ETYearly");
            DateTime day = new DateTime(2026, 3, 2);
            EAYearlySummaryTableAdapter adapter = new EAYearlySummaryTableAdapter(day, database, s_Snapshot);
            EAYearlySummaryDataTable table = new EAYearlySummaryDataTable();
            Assert.Equal(0, adapter.Fill(table));
            TestDb.AddSummary(table, "E1", "__DAILY-SUM", day, 1F);
            TestDb.AddSummary(table, "E1", "__WEEKLY-SUM", day, 7F);
            TestDb.AddSummary(table, "E1", "__MONTHLY-SUM", new DateTime(2026, 3, 1), 30F);
            TestDb.AddSummary(table, "E1", "__MONTHLY-SUM", new DateTime(2026, 4, 1), 31F);
            TestDb.AddSummary(table, "E1", "__YEARLY-SUM", new DateTime(2026, 1, 1), 365F);
            Assert.Equal(5, adapter.Update(table));

            // After the five rows are written, Fill at the day returns one row, and selector 1
            // returns the weekly sum.
            Assert.Equal(1, adapter.Fill(table));
            Assert.Equal(new[] { "__WEEKLY-SUM" }, Schedules(adapter.GetData(1)));
            EAYearlySummaryTableAdapter month = new EAYearlySummaryTableAdapter(new DateTime(2026, 3, 1), database, s_Snapshot);
            Assert.Equal(1, month.GetData(2).Rows.Count);
            Assert.Equal(2, month.GetData(4).Rows.Count);
            Assert.Equal(1, new EAYearlySummaryTableAdapter(new DateTime(2026, 1, 1), database, s_Snapshot).GetData(3).Rows.Count);

            EAYearlySummaryTableAdapter range = new EAYearlySummaryTableAdapter(new DateTime(2026, 1, 1), new DateTime(2027, 1, 1), false, database, s_Snapshot);
            Assert.Equal(2, range.GetData(2).Rows.Count);
            // Selector 6 adds up the monthly sums in the year: 30 + 31 = 61.
            DataTable months = range.GetData(6);
            Assert.Equal(1, months.Rows.Count);
            Assert.Equal(61.0, Convert.ToDouble(months.Rows[0]["ImpMaxMWh"]), 3);

            // With closest set, the April row is kept as the latest in the range.
            DataTable closest = new EAYearlySummaryTableAdapter(new DateTime(2026, 1, 1), new DateTime(2027, 1, 1), true, database, s_Snapshot).GetData(2);
            Assert.Equal(new DateTime(2026, 4, 1), Assert.Single(closest.Rows.Cast<DataRow>())["AtTime"]);
        }

        [Fact]
        public void TagHistoryIsReadInFifteenMinuteWindows()
        {
            string database = TestDb.CreateSnapshotDatabase("ETHistory");
            HistoryTagsTableAdapter adapter = new HistoryTagsTableAdapter(database, s_Snapshot);
            DateTime start = new DateTime(2026, 5, 1, 8, 0, 0);
            Assert.Equal(1, adapter.Insert(7, start.AddMinutes(5), 1.5F, (byte)2, 192, 1.25F));
            Assert.Equal(1, adapter.Insert(7, start.AddMinutes(15), 2.5F, (byte)2, 192, 1.5F));
            Assert.Equal(1, adapter.Insert(8, start.AddMinutes(1), 9F, null, null, null));

            // The window runs from start for fifteen minutes, start included and end left out, so
            // only the 8:05 row of tag 7 is returned.
            HistoryTagsDataTable window = adapter.GetData(7, start);
            HistoryTagsRow row = Assert.Single(window.Rows.Cast<HistoryTagsRow>());
            Assert.Equal(7, row.TAGID);
            Assert.Equal(start.AddMinutes(5), row.AtTime);
            Assert.Equal(1.5F, row.FlValue);
            Assert.Equal((byte)2, row.PtType);
            Assert.Equal(192, row.PtQuality);
            Assert.Equal(1.25F, row.FlValuePrev);

            HistoryTagsDataTable all = new HistoryTagsDataTable();
            Assert.Equal(3, adapter.Fill(all));
            // A row inserted with null PtType reads back as null.
            Assert.True(all.Rows.Cast<HistoryTagsRow>().Single(r => r.TAGID == 8).IsPtTypeNull());
            all.AddHistoryTagsRow(7, start.AddMinutes(20), 3.5F, 2, 192, 2.5F);
            // Only the newly added row is written, so Update reports 1.
            Assert.Equal(1, adapter.Update(all));
            Assert.Equal(4, adapter.GetData().Count);
            // The window from 8:10 holds the 8:15 and 8:20 rows of tag 7.
            Assert.Equal(2, adapter.GetData(7, start.AddMinutes(10)).Count);

            // a tag id above the 16-bit range
            Assert.Equal(1, adapter.Insert(40000, start, 4F, null, null, null));
            Assert.Equal(4F, Assert.Single(adapter.GetData(40000, start).Rows.Cast<HistoryTagsRow>()).FlValue);
        }
    }
}
