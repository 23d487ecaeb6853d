/*
 * Exercises Schedule, ScheduleFilter and the SafeGet converters. Schedules are written into rows
 * of the DataTablePack that Schedule.GetSchedules returns for an element, then saved with
 * Schedule.UpdateDB. The same stored row is read from either element; seen from the second element
 * the schedule is reversed, with its elements swapped and Buy and Sell exchanged. The status and
 * filter tests use in-memory schedules only, with dates relative to the current UTC time. The
 * SafeGet tests pin down which input types each converter accepts and what it returns for anything
 * else.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using LordelinServerTracker;
using Xunit;
using ZentaRa;

namespace ZentaRa.Tests
{
    public class ScheduleTests
    {
        private static readonly InterchangeClient s_Client = new InterchangeClient();

        /// <summary>
        /// Builds an active schedule with a fixed eight-hour window on one day, so stored and
        /// read-back times can be compared exactly.
        /// </summary>
        private static Schedule NewSchedule(string name, string from, string to, ScheduleContentType content)
        {
            Schedule schedule = new Schedule(name, from, to);
            schedule.ContentType = content;
            schedule.StartUTC = new DateTime(2026, 6, 1, 8, 0, 0);
            schedule.EndUTC = new DateTime(2026, 6, 1, 16, 0, 0);
            schedule.Inactive = InactiveType.Active;
            return schedule;
        }

        private static void Store(DataTablePack pack, Schedule schedule)
        {
            // NewRow gives a detached row with the table's columns; it joins pack.dt only after
            // Rows.Add, once the schedule has written its fields into it.
            DataRow row = pack.dt.NewRow();
            schedule.Update(row);
            pack.dt.Rows.Add(row);
        }

        [Fact]
        public void SchedulesAreStoredReadFromBothSidesEditedAndDeleted()
        {
            string from = TestDb.Unique("A"), to = TestDb.Unique("B");
            string meterName = TestDb.Unique("Sched"), fuelName = TestDb.Unique("Fuel");
            Schedule meter = NewSchedule(meterName, from, to, ScheduleContentType.Meter);
            meter.Type = ScheduleType.Static;
            meter.MW = "25";
            meter.Model = ScheduleModel.Buy;
            meter.TariffID = "TR1";
            // A fuel schedule whose two elements are the same element.
            Schedule fuel = NewSchedule(fuelName, from, from, ScheduleContentType.Fuel);
            fuel.FuelCost = "FC-1";

            DataTablePack pack = Schedule.GetSchedules(s_Client, from);
            // The new element has no schedules, and the same pack is then used to store both new
            // ones.
            Assert.Equal(0, pack.dt.Rows.Count);
            Store(pack, meter);
            Store(pack, fuel);
            // UpdateDB returns the number of rows it saved.
            Assert.Equal(2, Schedule.UpdateDB(pack));

            pack = Schedule.GetSchedules(s_Client, to);
            // Rows.Find looks the row up by the table's primary key, the schedule name; the row
            // was stored from `from` but is reached here from `to`.
            DataRow row = pack.dt.Rows.Find(meterName);
            // The element passed in is the one the schedule is viewed from, and `from` is the
            // schedule's first element, so the view is not reversed.
            Schedule read = new Schedule(row, from);
            Assert.False(read.Reversed);
            Assert.Equal(0, read.CompareTo(new Schedule(row, from)));
            Assert.True(read.Locked);
            Assert.Equal("25", read.MW);
            Assert.Equal(ScheduleModel.Buy, read.Model);
            Assert.Equal(meter.StartUTC, read.StartUTC);
            Assert.Equal(ScheduleStatus.Complete, read.Status);

            // Seen from its second element, MMID1 becomes `to` and the stored Buy reads as Sell.
            Schedule reversed = new Schedule(row, to);
            Assert.True(reversed.Reversed);
            Assert.Equal(to, reversed.MMID1);
            Assert.Equal(ScheduleModel.Sell, reversed.Model);
            Assert.NotEqual(0, read.CompareTo(reversed));
            // The test expects a reversed schedule set to BuySell to report Buy.
            reversed.Model = ScheduleModel.BuySell;
            Assert.Equal(ScheduleModel.Buy, reversed.Model);

            // The fuel row is read with an empty element name.
            Schedule readFuel = new Schedule(Schedule.GetSchedules(s_Client, from).dt.Rows.Find(fuelName), string.Empty);
            Assert.Equal(ScheduleContentType.Fuel, readFuel.ContentType);
            Assert.Equal("FC-1", readFuel.FuelCost);

            Assert.Contains(meterName, Schedule.GetScheduleNames(s_Client).Cast<string>());
            // The name list keeps the original case; the key list holds upper-cased names.
            Assert.Contains(meterName.ToUpper(), Schedule.GetScheduleNameKeys(s_Client).Cast<string>());

            // True while the row still carries the UpdateTS it was read with; after the edited row
            // is saved, it is false.
            Assert.True(Schedule.IsUnchangedUpdateTS(pack, row));
            read.MW = "30";
            read.Update(row);
            Assert.Equal(1, Schedule.UpdateDB(pack));
            Assert.False(Schedule.IsUnchangedUpdateTS(pack, row));
            Assert.Equal("30", new Schedule(Schedule.GetSchedules(s_Client, from).dt.Rows.Find(meterName), from).MW);

            // One pooled connection: each delete must give its connection back.
            ConnectionStringSettings cs = TestDb.OneConnection(s_Client.GetConnectionStringSettings(DATABASE_ENTITIES.INTERCHANGE));
            // Each DeleteFromDB removes one schedule row, after which the meter name is no longer
            // found.
            Assert.Equal(1, read.DeleteFromDB(cs));
            Assert.Equal(1, readFuel.DeleteFromDB(cs));
            Assert.Null(Schedule.GetSchedules(s_Client, from).dt.Rows.Find(meterName));
        }

        // A schedule saved from its second element keeps the stored Buy/Sell.
        [Fact]
        public void ScheduleSavedFromItsSecondElementKeepsItsModel()
        {
            string from = TestDb.Unique("A"), to = TestDb.Unique("B"), name = TestDb.Unique("Sched");
            Schedule meter = NewSchedule(name, from, to, ScheduleContentType.Meter);
            meter.Model = ScheduleModel.Buy;
            DataTablePack pack = Schedule.GetSchedules(s_Client, from);
            Store(pack, meter);
            Assert.Equal(1, Schedule.UpdateDB(pack));

            pack = Schedule.GetSchedules(s_Client, to);
            DataRow row = pack.dt.Rows.Find(name);
            // Edited through the reversed view, where Model reads as Sell.
            Schedule reversed = new Schedule(row, to);
            reversed.RampUp = 20;
            reversed.Update(row);
            Assert.Equal(1, Schedule.UpdateDB(pack));

            Schedule read = new Schedule(Schedule.GetSchedules(s_Client, from).dt.Rows.Find(name), from);
            Assert.Equal(20, read.RampUp);
            // Writing from the reversed view swaps back, so the stored Model stays Buy while the
            // RampUp change is kept.
            Assert.Equal(ScheduleModel.Buy, read.Model);
        }

        // The cache holds each schedule under both of its elements, reversed for the second.
        [Fact]
        public void CacheFormListsScheduleUnderBothElements()
        {
            DataTablePack pack = Schedule.GetSchedules(s_Client, TestDb.Unique("None"));
            // An empty table gives an empty dictionary.
            Assert.Empty(Schedule.ConvertToCacheForm(null, pack.dt));
            Schedule schedule = NewSchedule("S1", "Left", "Right", ScheduleContentType.Meter);
            schedule.Model = ScheduleModel.Sell;
            Store(pack, schedule);

            // One stored Left-to-Right Sell schedule appears under both keys: not reversed under
            // Left, and reversed under Right as a Buy whose MMID2 is Left.
            Dictionary<string, List<Schedule>> cache = Schedule.ConvertToCacheForm(null, pack.dt);
            Assert.False(Assert.Single(cache["Left"]).Reversed);
            Schedule right = Assert.Single(cache["Right"]);
            Assert.True(right.Reversed);
            Assert.Equal(ScheduleModel.Buy, right.Model);
            Assert.Equal("Left", right.MMID2);
        }

        // The status follows the active state and the dates.
        [Fact]
        public void StatusFollowsInactiveStateAndDates()
        {
            DateTime now = DateTime.UtcNow;
            // With no Inactive set the status is New, even though the window spans the current
            // time.
            Schedule schedule = new Schedule("S", "A", "B") { StartUTC = now.AddHours(-1), EndUTC = now.AddHours(1) };
            Assert.Equal(ScheduleStatus.New, schedule.Status);
            schedule.Inactive = InactiveType.PartiallyComplete;
            Assert.Equal(ScheduleStatus.PartiallyComplete, schedule.Status);
            schedule.Inactive = InactiveType.Cancelled;
            Assert.Equal(ScheduleStatus.Cancelled, schedule.Status);
            schedule.Inactive = InactiveType.Active;
            // Active with a window around now gives Today; a window starting tomorrow gives
            // Tomorrow; one 40 days ahead gives Later.
            Assert.Equal(ScheduleStatus.Today, schedule.Status);
            schedule.StartUTC = now.Date.AddDays(1);
            schedule.EndUTC = now.Date.AddDays(2);
            Assert.Equal(ScheduleStatus.Tomorrow, schedule.Status);
            schedule.StartUTC = now.Date.AddDays(40);
            schedule.EndUTC = now.Date.AddDays(41);
            Assert.Equal(ScheduleStatus.Later, schedule.Status);
            // A past end makes an active schedule Complete and a cancelled one Expired, and either
            // way the schedule is Locked.
            schedule.EndUTC = now.AddDays(-1);
            Assert.Equal(ScheduleStatus.Complete, schedule.Status);
            schedule.Inactive = InactiveType.Cancelled;
            Assert.Equal(ScheduleStatus.Expired, schedule.Status);
            Assert.True(schedule.Locked);
        }

        [Fact]
        public void NextTimeTickIsTheNextQuarterHour()
        {
            DateTime before = DateTime.Now;
            // Local time: at 10:07:30 the next tick is 10:15:00, always later than now and at most
            // 15 minutes ahead.
            DateTime tick = Schedule.GetNextTimeTick();
            Assert.Equal(0, tick.Minute % 15);
            Assert.Equal(0, tick.Second);
            Assert.True(tick > before && tick <= before.AddMinutes(15));
        }

        [Fact]
        public void FilterMatchesStatusAndDateRange()
        {
            DateTime now = DateTime.UtcNow;
            // An active schedule whose window ended two days ago.
            Schedule active = new Schedule("S", "A", "B") { Inactive = InactiveType.Active, StartUTC = now.AddDays(-3), EndUTC = now.AddDays(-2) };
            ScheduleFilter filter = new ScheduleFilter(StatusFilterType.Active, DateFilterType.All, now, now);
            Assert.True(filter.Match(active));
            filter.StatusFilter = StatusFilterType.Completed;
            // Such a schedule also matches Completed, but not New, while a freshly built schedule
            // does match New.
            Assert.True(filter.Match(active));
            filter.StatusFilter = StatusFilterType.New;
            Assert.False(filter.Match(active));
            Assert.True(filter.Match(new Schedule("N", "A", "B")));

            // This range covers only the last day, so a schedule that ended two days ago falls
            // outside until the start is moved back ten days.
            filter = new ScheduleFilter(StatusFilterType.Active | StatusFilterType.Expired, DateFilterType.Range, now.AddDays(-1), now);
            Assert.False(filter.Match(active));
            filter.StartTimeUTC = now.AddDays(-10);
            Assert.True(filter.Match(active));
            active.Inactive = InactiveType.Cancelled;
            // Once cancelled with a past end it is Expired, which matches the Expired flag.
            Assert.True(filter.Match(active));
            active.Inactive = InactiveType.PartiallyComplete;
            // PartiallyComplete matches neither Active nor Expired, but it does match Deactivated.
            Assert.False(filter.Match(active));
            filter.StatusFilter = StatusFilterType.Deactivated;
            Assert.True(filter.Match(active));

            // A default filter accepts a null schedule; a New-only filter rejects it.
            Assert.True(new ScheduleFilter().Match(null));
            Assert.False(new ScheduleFilter(StatusFilterType.New, DateFilterType.All, now, now).Match(null));
        }

        [Fact]
        public void SafeGetConvertsAndDefaults()
        {
            Assert.Equal(7, SafeGet.Int32((short)7));
            // Conversion succeeds only from the listed types; a long given to Int32 or an int
            // given to Int16 falls back to 0.
            Assert.Equal(0, SafeGet.Int32(7L));
            // The bytes are read low byte first: {1, 2} gives 1 + 2·256 = 0x0201.
            Assert.Equal(0x0201L, SafeGet.Int64(new byte[] { 1, 2 }));
            Assert.Equal(5L, SafeGet.Int64(5));
            Assert.Equal(3u, SafeGet.UInt32(3));
            Assert.Equal(9UL, SafeGet.UInt64(9u));
            Assert.Equal((short)0, SafeGet.Int16(4));
            Assert.Equal(1.5F, SafeGet.Float(1.5));
            Assert.Equal(2.5F, SafeGet.Float(2.5m));
            Assert.Equal(3.5F, SafeGet.Float("3.5"));
            // Strings are parsed as numbers, and anything unparsable gives 0.
            Assert.Equal(0F, SafeGet.Float("x"));
            Assert.Equal("abc", SafeGet.String(" abc "));
            // Strings are trimmed, and DBNull becomes an empty string.
            Assert.Equal(string.Empty, SafeGet.String(DBNull.Value));
            // DBNull returns the supplied default, while a non-bool such as 1 gives false.
            Assert.True(SafeGet.Boolean(DBNull.Value, true));
            Assert.False(SafeGet.Boolean(1));
            Assert.Equal(ProjectChangeModuleTypes.SLF, SafeGet.Module("SLF"));
            Assert.Equal(ProjectChangeModuleTypes.UNK, SafeGet.Module("nope"));
            Assert.Equal(ProjectChangeActionTypes.Deleted, SafeGet.Action("Deleted"));
            // Actions map by name; the number 3 gives Modified.
            Assert.Equal(ProjectChangeActionTypes.Modified, SafeGet.Action(3));
            Assert.Equal(InactiveType.Cancelled, SafeGet.InactiveEnum((short)1));
            // Only a short is taken as the inactive code: the short 1 gives Cancelled, but the int
            // 1 falls back to New.
            Assert.Equal(InactiveType.New, SafeGet.InactiveEnum(1));
            DateTime date = new DateTime(2026, 1, 2);
            Assert.Equal(date, SafeGet.DateTime(date));
            // A date string is not parsed here; the result is later than the date it spells.
            Assert.True(SafeGet.DateTime("2026-01-02") > date);

            Assert.Equal("x", Schedule.SafeGetString("x "));
            // Schedule's own helpers accept only the exact type: a number gives an empty string,
            // and the string "true" gives false.
            Assert.Equal(string.Empty, Schedule.SafeGetString(1));
            Assert.True(Schedule.SafeGetBoolean(true));
            Assert.False(Schedule.SafeGetBoolean("true"));
            Assert.Equal(InactiveType.PartiallyComplete, Schedule.SafeGetInactiveEnum((short)2));
            Assert.Equal(InactiveType.New, Schedule.SafeGetInactiveEnum(DBNull.Value));
            Assert.Equal(date, Schedule.SafeGetDateTime(date));
            // A null date falls back to a value later than the fixed date.
            Assert.True(Schedule.SafeGetDateTime(null) > date);
        }
    }
}
