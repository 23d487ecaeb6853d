/*
 * Tests the tariff and calendar types in two ways. The database tests write rows under unique IDs,
 * read them back through the static getters, then update and delete them, checking the
 * affected-row counts and the version checks on each update. A copy of the settings that allows
 * one pooled connection makes a call that keeps its connection block the next one. The in-memory
 * tests build SeasonTariff, ManagedCalendar and HolidayEntry objects directly and compare their
 * season, holiday, time-of-use and date-range answers with dates worked out in the test.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using LordelinServerTracker;
using Xunit;
using ZentaRa;

namespace ZentaRa.Tests
{
    public class TariffCalendarTests
    {
        /// <summary>
        /// One client is shared by every test; its server number and connection settings are the
        /// ones the tariff and calendar getters are queried with.
        /// </summary>
        private static readonly InterchangeClient s_Client = new InterchangeClient();
        /// <summary>
        /// These ordinary settings are used for reads, while writes in the tariff test go through
        /// the one-connection copy made from them.
        /// </summary>
        private static readonly ConnectionStringSettings s_Interchange = s_Client.GetConnectionStringSettings(DATABASE_ENTITIES.SERVER_DATA);

        /// <summary>
        /// Returns the first column of each row, trimmed, so that Assert.Contains can match an ID
        /// even if the stored value carries surrounding whitespace.
        /// </summary>
        private static string[] Names(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[0].ToString().Trim()).ToArray();
        }

        [Fact]
        public void TariffsAreInsertedReadUpdatedAndDeleted()
        {
            // One pooled connection: each call must give its connection back.
            ConnectionStringSettings cs = TestDb.OneConnection(s_Interchange);
            // The prefix is followed by a per-run token and a counter, so rows left by earlier
            // runs cannot collide with this ID.
            string id = TestDb.Unique("TR");
            Tariff tariff = new Tariff("<Tariff Rate=\"1\" />") { ID = id };
            // Insert returns the affected-row count, so exactly one new row is expected.
            Assert.Equal(1, tariff.Insert(cs));

            Tariff stored = Tariff.GetTariff(s_Interchange, id);
            Assert.Equal("<Tariff Rate=\"1\" />", stored.Content);
            // CompareTo returning 0 means the copy read back equals the inserted object.
            Assert.Equal(0, stored.CompareTo(tariff));
            Assert.Contains(id, s_Client.GetTariffNameList());
            Assert.Contains(id, Names(Tariff.GetTariffNames(s_Client.ServerNumber)));
            Assert.Contains(id, Names(Tariff.GetTariffData(s_Client.ServerNumber)));

            // A 5000-character value checks that long content survives the update and the
            // read-back.
            stored.Content = new string('x', 5000);
            Assert.Equal(1, stored.Update(cs));
            Tariff updated = Tariff.GetTariff(s_Interchange, id);
            Assert.Equal(5000, updated.Content.Length);
            // The reloaded copy's timestamp is newer than stored's, so Update does not refresh the
            // timestamp held in memory.
            Assert.True(updated.CompareTimestamp(stored) > 0);
            Assert.True(stored.CompareTimestamp(updated) < 0);
            // The never-reloaded original compares as exactly -1 against the newer stored version.
            Assert.Equal(-1, tariff.CompareTimestamp(updated));
            Assert.NotEqual(0, updated.CompareTo(tariff));

            // the plain UPDATE matches the stored version only
            Assert.Equal(1, TestDb.Execute("ETInterchange", updated.GetUpdateSQL()));
            // The first execution changed the stored version, so the same statement now matches no
            // row.
            Assert.Equal(0, TestDb.Execute("ETInterchange", updated.GetUpdateSQL()));
            Assert.Equal(0, TestDb.Execute("ETInterchange", tariff.GetUpdateSQL()));

            // Delete also reports one affected row, after which GetTariff returns null for the
            // missing ID.
            Assert.Equal(1, Tariff.Delete(cs, id));
            Assert.Null(Tariff.GetTariff(s_Interchange, id));
        }

        [Fact]
        public void SeasonTariffRatesAndTimeOfUse()
        {
            SeasonTariff tariff = new SeasonTariff();
            // Slots of the rate and limit arrays surface through the named period properties:
            // Rate1[0] and Limit1[0] through MaxPeakUsage, and Rate6[11] through UserDefined3.
            tariff.Rate1[0] = 1.5F;
            tariff.Limit1[0] = 100;
            tariff.Rate6[11] = 6F;
            Assert.Equal(1.5F, tariff.MaxPeakUsage.rate1);
            Assert.Equal(100F, tariff.MaxPeakUsage.limit1);
            Assert.Equal(6F, tariff.UserDefined3.rate6);
            // Every time-of-use slot is cleared to -1, so no entry is configured yet.
            for (int i = 0; i < SeasonTariff.MaxTOUItems; i++)
                tariff.TOUType[i] = -1;

            // 2026-12-07 is a Monday
            DateTime monday = new DateTime(2026, 12, 7, 10, 0, 0, DateTimeKind.Local);
            Assert.Equal(-2, tariff.CurrentTOU(monday, false));

            // weekdays 0..4 (Monday to Friday), 8:00 to 18:00
            SetTOU(tariff, 0, 0, 4, 8F, 18F, 1);
            // Saturday to Monday, wrapping round the week, early morning
            SetTOU(tariff, 1, 5, 0, 0F, 8F, 2);
            // holidays (8)
            SetTOU(tariff, 2, 7, 7, 0F, 24F, 3);

            // Wednesday 10:00 lies within days 0 to 4 and 8:00 to 18:00, so slot 0 gives type 1.
            Assert.Equal(1, tariff.CurrentTOU(monday.AddDays(2), false));
            // Sunday 6:00 lies inside slot 1, whose day range wraps from Saturday (5) past the end
            // of the week to Monday (0).
            Assert.Equal(2, tariff.CurrentTOU(monday.AddDays(-1).AddHours(-4), false));
            // Monday 6:00 is before 8:00, so slot 0 misses, and the wrapped slot 1 gives type 2.
            Assert.Equal(2, tariff.CurrentTOU(monday.AddHours(-4), false));
            // Tuesday 6:00 is outside the wrapped Saturday-to-Monday range and before 8:00, so no
            // slot matches.
            Assert.Equal(-1, tariff.CurrentTOU(monday.AddDays(1).AddHours(-4), false));
            // With the holiday flag set, the holiday slot wins even at Monday 10:00, where slot 0
            // would otherwise match.
            Assert.Equal(3, tariff.CurrentTOU(monday, true));
        }

        /// <summary>
        /// Writes one slot across the five parallel arrays, which must all use the same index.
        /// </summary>
        private static void SetTOU(SeasonTariff tariff, int index, int dayFrom, int dayTo, float hourFrom, float hourTo, int type)
        {
            tariff.DayFrom[index] = dayFrom;
            tariff.DayTo[index] = dayTo;
            tariff.HourFrom[index] = hourFrom;
            tariff.HourTo[index] = hourTo;
            tariff.TOUType[index] = type;
        }

        [Fact]
        public void CalendarsAreReadAndUpdatedWhileCurrent()
        {
            string id = TestDb.Unique("CAL");
            // The row is written with plain SQL, so the read path is tested independently of any
            // insert code.
            TestDb.Execute("ETInterchange", "INSERT INTO [dbo].[ITCalendar] ([ElementID], [Content]) VALUES ('" + id + "', '<Calendar WeekOn=\"1\" />')");
            ConnectionStringSettings cs = s_Client.GetConnectionStringSettings(DATABASE_ENTITIES.SERVER_SQL);

            Calendar calendar = Calendar.GetCalendar(cs, id);
            // Both copies are loaded at the same version, and the second is used to show that an
            // out-of-date update is refused.
            Calendar stale = Calendar.GetCalendar(cs, id);
            Assert.True(calendar.Valid);
            Assert.Equal("<Calendar WeekOn=\"1\" />", calendar.Content);
            Assert.Contains(id, Names(Calendar.GetCalendarNames(s_Client.ServerNumber)));
            Assert.Contains(id, Names(Calendar.GetCalendarData(s_Client.ServerNumber)));

            calendar.Content = "<Calendar WeekOn=\"2\" />";
            Assert.Equal(1, calendar.Update(cs));
            stale.Content = "<Calendar WeekOn=\"3\" />";
            Assert.Equal(0, stale.Update(cs));
            Assert.Equal("<Calendar WeekOn=\"2\" />", Calendar.GetCalendar(cs, id).Content);
            // One pooled connection: each update must give its connection back.
            ConnectionStringSettings one = TestDb.OneConnection(cs);
            Assert.Equal(1, Calendar.GetCalendar(cs, id).Update(one));
            // Each freshly read copy updates one row; with a single pooled connection the second
            // call would block if the first had kept its connection.
            Assert.Equal(1, Calendar.GetCalendar(cs, id).Update(one));
            // An unknown ID gives null rather than an empty calendar.
            Assert.Null(Calendar.GetCalendar(cs, id + "x"));

            // A schedule cache refresh keeps the calendar valid, while Applied marks it invalid.
            calendar.OnCacheRefreshedEvent(this, OpConCacheTypeEnum.CacheTypeSchedule);
            Assert.True(calendar.Valid);
            calendar.OnCacheRefreshedEvent(this, OpConCacheTypeEnum.Applied);
            Assert.False(calendar.Valid);
        }

        [Fact]
        public void ManagedCalendarReadsSeasonsHolidaysAndRanges()
        {
            int year = DateTime.Today.Year;
            // The content sets season 2 for January and names it Wet; July keeps its default
            // season name Summer. YearIn 3 starts the year on April 1, and holiday 1 is a one-off
            // date in 2026.
            ManagedCalendar calendar = new ManagedCalendar(new Calendar("CAL", null,
                "<Calendar ID=\"CAL\" JanSeason=\"2\" SeasonName2=\"Wet\" WeekOn=\"0\" YearIn=\"3\" HolidayCount=\"2\" " +
                "HEType0=\"1\" HEMonth0=\"12\" HEDay0=\"25\" HEDescription0=\"Christmas\" " +
                "HEType1=\"0\" HEYear1=\"2026\" HEMonth1=\"7\" HEDay1=\"4\" HEDescription1=\"Fourth\" />"));

            Assert.True(calendar.Valid());
            Assert.Equal("CAL", calendar.ID);
            Assert.Equal(2, calendar.TheSeasonNow(new DateTime(2026, 1, 15)));
            Assert.Equal("Wet", calendar.TheSeasonNowByName(new DateTime(2026, 1, 15)));
            Assert.Equal("Summer", calendar.TheSeasonNowByName(new DateTime(2026, 7, 15)));
            Assert.Equal(new[] { "Christmas", "Fourth" }, calendar.GetHolidays());
            Assert.Equal(7, calendar.GetHoliday("Fourth").m_Month);
            Assert.True(calendar.IsHolidayNow(new DateTime(year, 12, 25)));
            Assert.True(calendar.IsHolidayNow(new DateTime(2026, 7, 4)));
            Assert.False(calendar.IsHolidayNow(new DateTime(2026, 7, 5)));

            // 2026-12-09 is a Wednesday; WeekOn 0 starts weeks on Monday
            Assert.Equal(new DateTime(2026, 12, 7), calendar.GetDayOfWeekStart(new DateTime(2026, 12, 9, 15, 0, 0)));

            DateTime begin, end;
            // The month range runs from the 1st at 00:00 to 23:59:59 on the last day, 31 May here.
            Assert.True(calendar.GetDayOfMonthRange(new DateTime(2026, 5, 15), out begin, out end));
            Assert.Equal(new DateTime(2026, 5, 1), begin);
            Assert.Equal(new DateTime(2026, 5, 31, 23, 59, 59), end);
            Assert.True(calendar.GetDayOfMonthRange(new DateTime(2026, 12, 15), out begin, out end));
            Assert.Equal(new DateTime(2026, 12, 1), begin);

            Assert.Equal(new DateTime(2026, 4, 1), calendar.GetDayOfYearStart(new DateTime(2026, 5, 15)));
            // A February date is before April 1, so it belongs to the year that started on April
            // 1, 2025.
            Assert.Equal(new DateTime(2025, 4, 1), calendar.GetDayOfYearStart(new DateTime(2026, 2, 15)));
        }

        // A year that starts after the December end date, or after a February end date of the 29th.
        [Fact]
        public void YearStartingInDecember()
        {
            ManagedCalendar calendar = new ManagedCalendar(new Calendar("CAL", null, "<Calendar ID=\"CAL\" YearIn=\"0\" DecEndDate=\"20\" />"));
            // DecEndDate 20 starts the year on 21 December; 25 December is after that date, while
            // 10 December falls back to the previous year's 21 December.
            Assert.Equal(new DateTime(2026, 12, 21), calendar.GetDayOfYearStart(new DateTime(2026, 12, 25)));
            Assert.Equal(new DateTime(2025, 12, 21), calendar.GetDayOfYearStart(new DateTime(2026, 12, 10)));
            calendar = new ManagedCalendar(new Calendar("CAL", null, "<Calendar ID=\"CAL\" YearIn=\"0\" />"));
            // Without an end date, YearIn 0 starts the year on January 1.
            Assert.Equal(new DateTime(2026, 1, 1), calendar.GetDayOfYearStart(new DateTime(2026, 7, 1)));
            // a year that starts after a February end date of the 29th, outside leap years too
            calendar = new ManagedCalendar(new Calendar("CAL", null, "<Calendar ID=\"CAL\" YearIn=\"2\" FebEndDate=\"29\" />"));
            // 2026 has no 29 February, yet the year still starts on March 1, just as in the leap
            // year 2028.
            Assert.Equal(new DateTime(2026, 3, 1), calendar.GetDayOfYearStart(new DateTime(2026, 5, 1)));
            Assert.Equal(new DateTime(2028, 3, 1), calendar.GetDayOfYearStart(new DateTime(2028, 5, 1)));
        }

        // Empty, "OVERWRITE" and broken content keep the defaults.
        [Theory]
        [InlineData("")]
        [InlineData("overwrite")]
        [InlineData("<Calendar JanSeason=\"2\"")]
        public void ManagedCalendarKeepsDefaultsForUnusableContent(string content)
        {
            // Each content leaves the calendar invalid with the defaults: January in season 1,
            // season 1 named Winter, and no holidays.
            ManagedCalendar calendar = new ManagedCalendar(new Calendar(content));
            Assert.False(calendar.Valid());
            Assert.Equal(1, calendar.JanSeason);
            Assert.Equal("Winter", calendar.SeasonName1);
            Assert.Empty(calendar.GetHolidays());
        }

        [Fact]
        public void HolidaysFallOnTheirDays()
        {
            DateTime today = DateTime.Today;
            // An entry with the default type and today's date is active now and not yet passed.
            HolidayEntry specific = new HolidayEntry { m_Year = today.Year, m_Month = today.Month, m_Day = today.Day };
            Assert.True(specific.IsActiveToday());
            Assert.False(specific.HasPassed());

            // Type 1 recurs every year, so the date is built from the current year and the year
            // field stays unset.
            HolidayEntry annual = new HolidayEntry { m_HolidayType = 1, m_Month = 2, m_Day = 2 };
            Assert.Equal(new DateTime(today.Year, 2, 2), annual.GetDateTime());
            // February 29 falls on the month's last day outside leap years
            HolidayEntry leapDay = new HolidayEntry { m_HolidayType = 1, m_Month = 2, m_Day = 29 };
            Assert.Equal(new DateTime(today.Year, 2, DateTime.DaysInMonth(today.Year, 2)), leapDay.GetDateTime());

            DateTime yesterday = today.AddDays(-1), tomorrow = today.AddDays(1);
            Assert.True(new HolidayEntry { m_Year = yesterday.Year, m_Month = yesterday.Month, m_Day = yesterday.Day }.HasPassed());
            Assert.False(new HolidayEntry { m_Year = tomorrow.Year, m_Month = tomorrow.Month, m_Day = tomorrow.Day }.HasPassed());
            Assert.False(new HolidayEntry { m_Year = tomorrow.Year, m_Month = tomorrow.Month, m_Day = tomorrow.Day }.IsActiveToday());
        }

        // The Nth weekday of a month, for weekdays before and after the weekday of the 1st.
        [Fact]
        public void NthWeekdayOfMonth()
        {
            int year = DateTime.Today.Year;
            for (int nth = 1; nth <= 4; nth++)
            {
                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                {
                    // The weekday plus one goes in bits 1 to 3 and nth minus one in bits 4 and up;
                    // for example, Thursday (4) and nth 4 give (5 << 1) | (3 << 4) = 58.
                    HolidayEntry entry = new HolidayEntry { m_Month = 11, m_HolidayType = (uint)((((int)day + 1) << 1) | ((nth - 1) << 4)) };
                    // Any weekday occurs at least four times in November's 30 days, so
                    // ElementAt(nth - 1) always finds a date.
                    DateTime expected = Enumerable.Range(1, 30).Select(d => new DateTime(year, 11, d)).Where(d => d.DayOfWeek == day).ElementAt(nth - 1);
                    Assert.Equal(expected, entry.GetDateTime());
                    // The date overload of IsActiveToday confirms the computed date counts as
                    // active on exactly that day.
                    Assert.True(entry.IsActiveToday(expected));
                }
            }
        }
    }
}
