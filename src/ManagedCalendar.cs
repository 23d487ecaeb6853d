/*
 * Wraps a Calendar business object and parses its Content, an XML string whose root-element
 * attributes hold the end day of each fiscal month, a month-to-season mapping, the week and year
 * start settings, season names and a numbered list of holidays. LoadFromXML is called only from
 * the constructor, so values are fixed at construction, and any attribute that is missing or fails
 * to parse leaves its default in place. The query methods answer which season a date is in,
 * whether a date is a holiday, and where the containing week, fiscal month and fiscal year begin.
 * Valid passes through the wrapped Calendar's flag, which that Calendar's cache-refresh handler
 * clears on an Applied refresh.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;

using LordelinServerTracker;
using System.Xml;

namespace ZentaRa
{
    /// <summary>
    /// Managed abstraction of calendar utility. This object holds a reference to a calendar business object
    /// and is used by the calendar management dialog to do its bidding. The calendar management dialog
    /// bits should generate an event when changes are posted so that this object can update its internal
    /// state accordingly. This class should never be directly exposed to the static/singleton cache to prevent
    /// inadvertant updates from occurring. Furthermore, this object is not thread-safe, and should only ever
    /// be refreshed after the cache has been refreshed.
    /// </summary>
    public class ManagedCalendar
    {
        /// <summary>
        /// Holiday entries in HolidayCount index order, filled once during construction.
        /// </summary>
        private List<HolidayEntry> holidays;
        /// <summary>
        /// The wrapped business object; its Content is read at construction and its Valid flag
        /// later.
        /// </summary>
        private Calendar cal;

        #region public access members

        /// <summary>
        /// NTBV1 and NTBV2 return the values read from the DirtyPage1 and DirtyPage2 attributes;
        /// IID and ID come from attributes of the same names.
        /// </summary>
        public uint NTBV1
        {
            get { return m_NeedsToBeVerified1; }
        }
        public uint NTBV2
        {
            get { return m_NeedsToBeVerified2; }
        }
        public uint IID
        {
            get { return this.m_IID; }
        }
        public string ID
        {
            get { return this.m_ID; }
        }
        /// <summary>
        /// The end-date properties give the configured last day of each fiscal month, which need
        /// not be the calendar month's last day.
        /// </summary>
        public int JanEndDate
        {
            get { return this.m_JanEndDate; }
        }
        public int FebEndDate
        {
            get { return this.m_FebEndDate; }
        }
        public int MarEndDate
        {
            get { return this.m_MarEndDate; }
        }
        public int AprEndDate
        {
            get { return this.m_AprEndDate; }
        }
        public int MayEndDate
        {
            get { return this.m_MayEndDate; }
        }
        public int JunEndDate
        {
            get { return this.m_JunEndDate; }
        }
        public int JulEndDate
        {
            get { return this.m_JulEndDate; }
        }
        public int AugEndDate
        {
            get { return this.m_AugEndDate; }
        }
        public int SepEndDate
        {
            get { return this.m_SepEndDate; }
        }
        public int OctEndDate
        {
            get { return this.m_OctEndDate; }
        }
        public int NovEndDate
        {
            get { return this.m_NovEndDate; }
        }
        public int DecEndDate
        {
            get { return this.m_DecEndDate; }
        }
        /// <summary>
        /// The season properties give the season number assigned to each month; TheSeasonNowByName
        /// maps 1 to 4 onto SeasonName1 to SeasonName4.
        /// </summary>
        public int JanSeason
        {
            get { return this.m_JanSeason; }
        }
        public int FebSeason
        {
            get { return this.m_FebSeason; }
        }
        public int MarSeason
        {
            get { return this.m_MarSeason; }
        }
        public int AprSeason
        {
            get { return this.m_AprSeason; }
        }
        public int MaySeason
        {
            get { return this.m_MaySeason; }
        }
        public int JunSeason
        {
            get { return this.m_JunSeason; }
        }
        public int JulSeason
        {
            get { return this.m_JulSeason; }
        }
        public int AugSeason
        {
            get { return this.m_AugSeason; }
        }
        public int SepSeason
        {
            get { return this.m_SepSeason; }
        }
        public int OctSeason
        {
            get { return this.m_OctSeason; }
        }
        public int NovSeason
        {
            get { return this.m_NovSeason; }
        }
        public int DecSeason
        {
            get { return this.m_DecSeason; }
        }
        /// <summary>
        /// WeekOn picks the first day of the week (0 Monday through 6 Sunday), and YearIn picks the
        /// month whose end date closes the fiscal year, with 0 meaning December.
        /// </summary>
        public int WeekOn
        {
            get { return this.m_WeekOn; }
        }
        public int YearIn
        {
            get { return this.m_YearIn; }
        }
        /// <summary>
        /// StartTime and EndTime are floats read with the invariant culture; the constructor zeroes
        /// both before loading.
        /// </summary>
        public float StartTime
        {
            get { return this.m_StartTime; }
        }
        public float EndTime
        {
            get { return this.m_EndTime; }
        }
        public int MinuteStop
        {
            get { return this.m_MinuteStop; }
        }
        public string SeasonName1
        {
            get { return this.m_SeasonName1; }
        }
        public string SeasonName2
        {
            get { return this.m_SeasonName2; }
        }
        public string SeasonName3
        {
            get { return this.m_SeasonName3; }
        }
        public string SeasonName4
        {
            get { return this.m_SeasonName4; }
        }
        #endregion

        #region private members
        /// <summary>
        /// DirtyPage values are parsed as unsigned, so a negative attribute fails to parse and the
        /// field keeps 0.
        /// </summary>
        private uint m_NeedsToBeVerified1;
        private uint m_NeedsToBeVerified2;
        private uint m_IID;
        private string m_ID;
        /// <summary>
        /// The default 0 means Monday in GetDayOfWeekStart.
        /// </summary>
        private int m_WeekOn;
        /// <summary>
        /// The default 0 makes December's end date close the fiscal year in GetDayOfYearStart.
        /// </summary>
        private int m_YearIn;
        private int m_MinuteStop;

        // This should really be more dynamic, but for now it just sets and updates default property values.
        // If additional changes to this class are made, then it may be prudent to convert this into a
        // managed attribute codistinction
        private int m_JanEndDate = 31;
        /// <summary>
        /// February defaults to 28; GetDayOfMonthRange keeps a configured 29 only in leap years.
        /// </summary>
        private int m_FebEndDate = 28;
        private int m_MarEndDate = 31;
        private int m_AprEndDate = 30;
        private int m_MayEndDate = 31;
        private int m_JunEndDate = 30;
        private int m_JulEndDate = 31;
        private int m_AugEndDate = 31;
        private int m_SepEndDate = 30;
        private int m_OctEndDate = 31;
        private int m_NovEndDate = 30;
        private int m_DecEndDate = 31;

        /// <summary>
        /// By default January to May and November to December are season 1 and June to October
        /// season 3, so seasons 2 and 4 have names but no months.
        /// </summary>
        private int m_JanSeason = 1;
        private int m_FebSeason = 1;
        private int m_MarSeason = 1;
        private int m_AprSeason = 1;
        private int m_MaySeason = 1;
        private int m_JunSeason = 3;
        private int m_JulSeason = 3;
        private int m_AugSeason = 3;
        private int m_SepSeason = 3;
        private int m_OctSeason = 3;
        private int m_NovSeason = 1;
        private int m_DecSeason = 1;
        /// <summary>
        /// These initializers are overwritten with 0 by the constructor, so 8.0 and 18.0 are never
        /// the loaded values.
        /// </summary>
        private float m_StartTime = 8.0f;
        private float m_EndTime = 18.0f;

        /// <summary>
        /// Names are chosen by season number 1 to 4; any other number yields an empty string.
        /// </summary>
        private string m_SeasonName1 = "Winter";
        private string m_SeasonName2 = "Spring";
        private string m_SeasonName3 = "Summer";
        private string m_SeasonName4 = "Fall";

        #endregion

        /// <summary>
        /// Create a managed calendar from a calendar business object
        /// </summary>
        /// <param name="c">The calendar whose content is loaded</param>
        public ManagedCalendar(Calendar c)
        {
            cal = c;

            // fixed up when read
            // time starts when _accnum < startTime && _accnum >= endTime
            // All times vary by season
            // Set m_StartTime to 0 since that is default no clock in CalendS.cxx
            holidays = new List<HolidayEntry>();
            // Zeroing happens after the field initializers and before the XML load, so 0 is kept
            // when StartTime or EndTime is absent from the content.
            m_StartTime = 0.0F;
            m_EndTime = 0.0F;
            // Runs last because it appends to the holidays list created just above and overrides
            // the defaults; c and c.Content must be non-null, since Content.Length is read.
            LoadFromXML(c.Content);
        }

        public bool Valid()
        {
            bool bRetVal = false;
            // Without a wrapped calendar the result is false.
            if (cal != null)
            {
                bRetVal = cal.Valid;
            }
            return bRetVal;
        }
        /// <summary>
        /// Get the list of holidays, mostly used to populate the UI list.
        /// </summary>
        /// <returns></returns>
        public List<string> GetHolidays() 
        {
            List<string> hol = new List<string>();
            foreach (HolidayEntry he in holidays)
            {
                // Entries whose description is null or empty are left out, so the list can be
                // shorter than HolidayCount.
                string s = he.m_Description;
                if (s != null && s.Length > 0)
                {
                    hol.Add(s);
                }
            }
            return hol;
        }
        public bool IsHolidayNow(DateTime dt)
        {
            // Returns true as soon as any holiday resolves to dt's date; the time part of dt is
            // ignored.
            foreach (HolidayEntry he in holidays)
            {
                if (he.IsActiveToday(dt))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsHolidayNow()
        {
            foreach (HolidayEntry he in holidays)
            {
                if (he.IsActiveToday())
                {
                    return true;
                }
            }
            return false;
        }
        public int TheSeasonNow(DateTime dt)
        {
            // DateTime.Month is always 1 to 12, so one case always matches; the result is whatever
            // number the XML assigned to that month.
            int iReturn = 0; 
            switch (dt.Month)
            {
		        case 1:
			        iReturn = m_JanSeason;
			        break;
		        case 2:
			        iReturn = m_FebSeason;
			        break;
		        case 3:
			        iReturn = m_MarSeason;
			        break;
		        case 4:
			        iReturn = m_AprSeason;
			        break;
		        case 5:
			        iReturn = m_MaySeason;
			        break;
		        case 6:
			        iReturn = m_JunSeason;
			        break;
		        case 7:
			        iReturn = m_JulSeason;
			        break;
		        case 8:
			        iReturn = m_AugSeason;
			        break;
		        case 9:
			        iReturn = m_SepSeason;
			        break;
		        case 10:
			        iReturn = m_OctSeason;
			        break;
		        case 11:
			        iReturn = m_NovSeason;
			        break;
		        case 12:
			        iReturn = m_DecSeason;
			        break;
	        }
	        return iReturn;
        }
        public int TheSeasonNow()
        {
            return TheSeasonNow(DateTime.Today);
        }
        public string TheSeasonNowByName(DateTime dt)
        {
            int iSeasonNo = TheSeasonNow(dt);
            // Season numbers outside 1 to 4 give an empty string.
            switch (iSeasonNo)
            {
                case 1:
                    return SeasonName1;

                case 2:
                    return SeasonName2;

                case 3:
                    return SeasonName3;

                case 4:
                    return SeasonName4;

                default:
                    return "";
            }
        }
        public string TheSeasonNowByName()
        {
            // Same mapping as the overload above, applied to today.
            int iSeasonNo = TheSeasonNow();
            switch (iSeasonNo)
            {
                case 1:
                    return SeasonName1;

                case 2:
                    return SeasonName2;

                case 3:
                    return SeasonName3;

                case 4:
                    return SeasonName4;

                default:
                    return "";
            }
        }

        public HolidayEntry GetHoliday(string holidayDescr)
        {
            // Exact, case-sensitive match; with duplicate descriptions the first loaded entry
            // wins, and null is returned when none match.
            foreach (HolidayEntry he in holidays)
            {
                string s = he.m_Description;
                if(s!=null && s==holidayDescr)
                {
                    return he;
                }
            }
            return null;
        }
        /// <summary>
        /// Obtain a date of 'this' week starting on the a user specified day.
        /// </summary>
        /// <param name="dt">The date to adjust</param>
        /// <returns>This instance of dt with the day of the week set to user specified day of the week</returns>
        public DateTime GetDayOfWeekStart(DateTime dt)
        {
            // Sunday stays the start day when WeekOn is outside 0 to 6.
            DayOfWeek weekStart = DayOfWeek.Sunday;
            switch (WeekOn)
            {
                case 0:
                    weekStart = DayOfWeek.Monday;
                    break;
                case 1:
                    weekStart = DayOfWeek.Tuesday;
                    break;
                case 2:
                    weekStart = DayOfWeek.Wednesday;
                    break;
                case 3:
                    weekStart = DayOfWeek.Thursday;
                    break;
                case 4:
                    weekStart = DayOfWeek.Friday;
                    break;
                case 5:
                    weekStart = DayOfWeek.Saturday;
                    break;
                case 6:
                    weekStart = DayOfWeek.Sunday;
                    break;
            }

            // Add/subtract the days in a backwards manner until the days of the week match 
            // What the user wants.
            DateTime dtStart = dt;
            // Walks back at most six days; e.g. with WeekOn 0 and dt on a Thursday, three steps
            // reach Monday, and a dt already on Monday is kept.
            while (dtStart.DayOfWeek != weekStart)
            {
                dtStart = dtStart.AddDays(-1);
            }
            // The time is dropped, so the result is midnight of the start day, marked Local.
            return new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, 0, 0, 0, DateTimeKind.Local);
        }
        /// <summary>
        /// Finds the start and end day of month of the month containing the date passed.
        /// </summary>
        /// <param name="dt">The date in order to find the month in</param>
        /// <param name="bg">Filled with the start of month</param>
        /// <param name="end">Filled with the end of month</param>
        /// <returns>True if successful</returns>
        public bool GetDayOfMonthRange(DateTime dt, out DateTime bg, out DateTime end)
        {
            // A fiscal month runs from the day after the previous month's end date through this
            // month's end date; the method checks the fiscal month ending in dt's calendar month
            // and then the next one.
            DateTime dtStartLast  = DateTime.Now;
            DateTime dtEndStart   = DateTime.Now;
            DateTime dtStartNext  = DateTime.Now;
            int[] DaysOfMonth = new int[13];


            // This SHOULD always be 31... it's safe to do this, add '1' to start at the next month
            DaysOfMonth[1]  = m_JanEndDate;
            // In a non-leap year a configured 29 is lowered to 28 so no 29 February reaches the
            // DateTime constructor; in a leap year the configured value is used unchanged.
            if (DateTime.IsLeapYear(dt.Year))
            {
                DaysOfMonth[2] = m_FebEndDate;
            }
            else if (m_FebEndDate == 29)
            {
                DaysOfMonth[2] = 28;
            }
            else
            {
                DaysOfMonth[2] = m_FebEndDate;
            }
            // Only slots 1, 2, 11 and 12 are needed by the December and January branches; the
            // general branch fills the rest.
            DaysOfMonth[11] = m_NovEndDate;
            DaysOfMonth[12] = m_DecEndDate;

            // December and January wrap the year: December's next month is January of dt.Year + 1,
            // and January's previous month is December of dt.Year - 1. Each end date must be a
            // real day of its month, or the DateTime constructor throws.
            if (dt.Month == 12)
            {
                dtStartLast = new DateTime(dt.Year,   11,       DaysOfMonth[11], 23, 59, 59, DateTimeKind.Local);
                dtEndStart  = new DateTime(dt.Year,   12,       DaysOfMonth[12], 23, 59, 59, DateTimeKind.Local);
                dtStartNext = new DateTime(dt.Year + 1, 1, DaysOfMonth[1], 23, 59, 59, DateTimeKind.Local);
            }
            else if(dt.Month==1)
            {
                dtStartLast = new DateTime(dt.Year - 1, 12, DaysOfMonth[12], 23, 59, 59, DateTimeKind.Local);
                dtEndStart  = new DateTime(dt.Year,   1,    DaysOfMonth[1],  23, 59, 59, DateTimeKind.Local);
                dtStartNext = new DateTime(dt.Year,   2,    DaysOfMonth[2],  23, 59, 59, DateTimeKind.Local);
            }
            else
            {
                DaysOfMonth[0]  = 0;
                DaysOfMonth[3]  = m_MarEndDate;
                DaysOfMonth[4]  = m_AprEndDate;
                DaysOfMonth[5]  = m_MayEndDate;
                DaysOfMonth[6]  = m_JunEndDate;
                DaysOfMonth[7]  = m_JulEndDate;
                DaysOfMonth[8]  = m_AugEndDate;
                DaysOfMonth[9]  = m_SepEndDate;
                DaysOfMonth[10] = m_OctEndDate;
                dtStartLast = new DateTime(dt.Year, dt.Month - 1, DaysOfMonth[dt.Month - 1], 23, 59, 59, DateTimeKind.Local);
                dtEndStart  = new DateTime(dt.Year, dt.Month, DaysOfMonth[dt.Month], 23, 59, 59, DateTimeKind.Local);
                dtStartNext = new DateTime(dt.Year, dt.Month + 1, DaysOfMonth[dt.Month + 1], 23, 59, 59, DateTimeKind.Local);
            }

            // Adding one second turns each 23:59:59 end into midnight of the following fiscal
            // month's first day.
            DateTime Start_1 = dtStartLast.AddSeconds(1);
            DateTime End_0   = dtEndStart.AddSeconds(1);
            DateTime Start_2 = dtStartNext.AddSeconds(1);
            bool retval = false;
            // Example: MarEndDate 25, other defaults, dt 27 March of a non-leap year: Start_1 is 1
            // March, End_0 is 26 March and Start_2 is 1 May, so the second branch gives bg 26
            // March 00:00 and end 30 April 23:59:59.
            if (dt >= Start_1 && dt < End_0)
            {
                bg   = Start_1;
                end  = dtEndStart;
                retval  = true; // Inside
            }
            else if (dt >= End_0 && dt < Start_2)
            {
                bg   = End_0;
                end  = dtStartNext;
                retval  = true;
            }
            else
            {
                // Otherwise both outputs are set to dt and false is returned.
                bg   = dt;
                end  = dt;
                retval  = false; // Outside
            }
            return retval;
        }
        /// <summary>
        /// Find the range of the 'day of year' around the date passed.
        /// </summary>
        /// <param name="dt">The date to use a reference</param>
        /// <returns>bg The start of the 'day of year', may be a 'year earlier' than the reference date.</returns>
        public DateTime GetDayOfYearStart(DateTime dt)
        {
            DateTime bg   = new DateTime(dt.Year, m_YearIn + 1, 1, 0,0,0, DateTimeKind.Local);
            DateTime end  = new DateTime(dt.Year + 1, m_YearIn + 1, 1, 0,0,0, DateTimeKind.Local);
            // The fiscal year starts the day after the configured end date of month m_YearIn; e.g.
            // YearIn 3 with MarEndDate 31 starts each year on 1 April.
            switch (m_YearIn)
            {
                case 0: // December
                    // With the default December end of 31, bg becomes 1 January of dt.Year + 1, so
                    // a dt inside dt.Year falls before it and 1 January of dt.Year is returned.
                    bg  = new DateTime(dt.Year, 12, m_DecEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 1: // January
                    bg  = new DateTime(dt.Year, m_YearIn, m_JanEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 2:  // February
                    // February's end date is clamped to that year's length, so a configured 29
                    // becomes 28 in a non-leap year.
                    bg  = new DateTime(dt.Year, m_YearIn, Math.Min(m_FebEndDate, DateTime.DaysInMonth(dt.Year, m_YearIn)), 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 3:  // March
                    bg  = new DateTime(dt.Year, m_YearIn, m_MarEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 4: // April
                    bg  = new DateTime(dt.Year, m_YearIn, m_AprEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 5: // May
                    bg  = new DateTime(dt.Year, m_YearIn, m_MayEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 6: // June
                    bg  = new DateTime(dt.Year, m_YearIn, m_JunEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 7: // July
                    bg  = new DateTime(dt.Year, m_YearIn, m_JulEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 8: // August
                    bg  = new DateTime(dt.Year, m_YearIn, m_AugEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 9: // September
                    bg  = new DateTime(dt.Year, m_YearIn, m_SepEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 10: // October
                    bg  = new DateTime(dt.Year, m_YearIn, m_OctEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
                case 11: // November
                    bg  = new DateTime(dt.Year, m_YearIn, m_NovEndDate, 0,0,0, DateTimeKind.Local);
                    bg  = bg.AddDays(1);
                    end = bg.AddYears(1);
                    break;
            }

            // Example: YearIn 3, MarEndDate 31, dt 10 February 2024: bg is 1 April 2024 and dt is
            // earlier, so 1 April 2023 is returned.
            if ((dt >= bg) && (dt < end))
            {
                return bg;
            }
            return bg.AddYears(-1);
        }

        /// <summary>
        /// Obtain the calendar data from a well formed string, passed as an argument.
        /// </summary>
        /// <param name="content">A true XML parsable string.</param>
        private void LoadFromXML(string content)
		{
			// Empty content, or the word OVERWRITE in any letter case, leaves every default in
			// place.
			if(  content.Length < 1
			   ||string.Compare(content, "OVERWRITE", true)==0
			  )
			{
				return;
			}
			XmlDocument theDoc = new XmlDocument();
			try
			{
                // Malformed XML throws XmlException here, before any field is set, and the catch
                // swallows it so the defaults stay.
                theDoc.LoadXml(content);

                XmlElement rootElem = theDoc.DocumentElement;
                if (rootElem == null)
                {
                    return;
                }
                // Only the root element's attributes are read; child elements are ignored.
                XmlAttributeCollection attr = rootElem.Attributes;
                if (attr == null)
                {
                    return;
                }
                LoadAttributes(attr);
            }
            catch (XmlException)
            {
            }
        }
        private void LoadAttributes(XmlAttributeCollection col)
        {
            // Each attribute loads independently, so a missing or bad value affects only its own
            // field.
            LoadUIntAttributeFromXML(col,    "DirtyPage1", ref m_NeedsToBeVerified1);
            LoadUIntAttributeFromXML(col,    "DirtyPage2", ref m_NeedsToBeVerified2);
            LoadUIntAttributeFromXML(col,    "IID", ref m_IID);
            LoadStringAttributeFromXML(col,  "ID", ref m_ID);
            LoadAttributeFromXML(col,        "JanEndDate",  ref this.m_JanEndDate);
            LoadAttributeFromXML(col,        "FebEndDate",  ref this.m_FebEndDate);
            LoadAttributeFromXML(col,        "MarEndDate",  ref this.m_MarEndDate);
            LoadAttributeFromXML(col,        "AprEndDate",  ref this.m_AprEndDate);
            LoadAttributeFromXML(col,        "MayEndDate",  ref this.m_MayEndDate);
            LoadAttributeFromXML(col,        "JunEndDate",  ref this.m_JunEndDate);
            LoadAttributeFromXML(col,        "JulEndDate",  ref this.m_JulEndDate);
            LoadAttributeFromXML(col,        "AugEndDate",  ref this.m_AugEndDate);
            LoadAttributeFromXML(col,        "SepEndDate",  ref this.m_SepEndDate);
            LoadAttributeFromXML(col,        "OctEndDate",  ref this.m_OctEndDate);
            LoadAttributeFromXML(col,        "NovEndDate",  ref this.m_NovEndDate);
            LoadAttributeFromXML(col,        "DecEndDate",  ref this.m_DecEndDate);
            LoadAttributeFromXML(col,        "JanSeason",   ref this.m_JanSeason);
            LoadAttributeFromXML(col,        "FebSeason",   ref this.m_FebSeason);;
            LoadAttributeFromXML(col,        "MarSeason",   ref this.m_MarSeason);
            LoadAttributeFromXML(col,        "AprSeason",   ref this.m_AprSeason);
            LoadAttributeFromXML(col,        "MaySeason",   ref this.m_MaySeason);
            LoadAttributeFromXML(col,        "JunSeason",   ref this.m_JunSeason);
            LoadAttributeFromXML(col,        "JulSeason",   ref this.m_JulSeason);
            LoadAttributeFromXML(col,        "AugSeason",   ref this.m_AugSeason);
            LoadAttributeFromXML(col,        "SepSeason",   ref this.m_SepSeason);
            LoadAttributeFromXML(col,        "OctSeason",   ref this.m_OctSeason);
            LoadAttributeFromXML(col,        "NovSeason",   ref this.m_NovSeason);
            LoadAttributeFromXML(col,        "DecSeason",   ref this.m_DecSeason);
            LoadAttributeFromXML(col,        "WeekOn",      ref this.m_WeekOn);
            LoadAttributeFromXML(col,        "YearIn",      ref this.m_YearIn);
            LoadSingleAttributeFromXML(col, "StartTime",   ref this.m_StartTime);
            LoadSingleAttributeFromXML(col, "EndTime",     ref this.m_EndTime);
            LoadAttributeFromXML(col,        "MinuteStop",  ref this.m_MinuteStop);
            LoadStringAttributeFromXML(col,  "SeasonName1", ref this.m_SeasonName1);
            LoadStringAttributeFromXML(col,  "SeasonName2", ref this.m_SeasonName2);
            LoadStringAttributeFromXML(col,  "SeasonName3", ref this.m_SeasonName3);
            LoadStringAttributeFromXML(col,  "SeasonName4", ref this.m_SeasonName4);

            // Holidays are loaded last and appended to the list created in the constructor.
            LoadHolidaysFromXML(col);
        }
        private void LoadAttributeFromXML(XmlAttributeCollection col, string key, ref int var)
        {
            try
            {
                XmlNode xn = col[key];
                if (xn != null && xn.Value != null)
                {
                    // The field is assigned only after a successful parse, so on any exception it
                    // keeps its prior value; int.Parse uses the current culture.
                    var = int.Parse(xn.Value);
                }
            }
            catch (Exception)
            {

            }
        }
        private void LoadUIntAttributeFromXML(XmlAttributeCollection col, string key, ref uint var)
        {
            try
            {
                XmlNode xn = col[key];
                if (xn != null && xn.Value != null)
                {
                    // A negative or non-numeric value throws and is swallowed, leaving var
                    // unchanged.
                    var = uint.Parse(xn.Value);
                }
            }
            catch (Exception)
            {

            }
        }
        private void LoadSingleAttributeFromXML(XmlAttributeCollection col, string key, ref float var)
        {
            try
            {
                XmlNode xn = col[key];
                if (xn != null && xn.Value != null)
                {
                    // The invariant culture makes "8.5" parse as eight and a half whatever the
                    // machine's decimal separator.
                    var = float.Parse(xn.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {

            }
        }
        private void LoadStringAttributeFromXML(XmlAttributeCollection col, string key, ref string var)
        {
            try
            {
                XmlNode xn = col[key];
                if (xn != null && xn.Value != null)
                {
                    var = xn.Value;
                }
            }
            catch (Exception)
            {
            }
        }
        private void LoadHolidayFromXML(XmlAttributeCollection col, int count)
        {
            // Holiday attributes carry the zero-based index as a suffix, e.g. HEDay0, HEMonth0,
            // HEYear0, HEType0 and HEDescription0 for the first entry.
            string sDay = string.Format("HEDay{0}", count);
            string sMonth = string.Format("HEMonth{0}", count);
            string sYear = string.Format("HEYear{0}", count);
            string sType = string.Format("HEType{0}", count);
            string sDescription = string.Format("HEDescription{0}", count);

            // Missing attributes keep HolidayEntry's defaults (type 0, 1 January 1900, null
            // description), and the entry is added either way.
            HolidayEntry he = new HolidayEntry();
            LoadStringAttributeFromXML(col, sDescription, ref he.m_Description);
            LoadUIntAttributeFromXML(col, sType, ref he.m_HolidayType);
            LoadAttributeFromXML(col, sDay, ref he.m_Day);
            LoadAttributeFromXML(col, sMonth, ref he.m_Month);
            LoadAttributeFromXML(col, sYear, ref he.m_Year);
            holidays.Add(he);
        }
        private void LoadHolidaysFromXML(XmlAttributeCollection col)
        {
            int count = 0;
            // A missing, unparsable, zero or negative HolidayCount leaves the list empty;
            // otherwise indices 0 through count - 1 are read.
            LoadAttributeFromXML(col, "HolidayCount", ref count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    LoadHolidayFromXML(col, i);
                }
            }
        }
    }
}
