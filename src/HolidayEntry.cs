/*
 * Works out the date a holiday falls on from one of three encodings selected by m_HolidayType, and
 * compares it with a given day or with today. Type 0 is a fixed year, month and day; type 1 recurs
 * each year on a month and day; any other value packs an Nth-weekday-of-month rule into its bits.
 * Every type except 0 resolves in the current year. ManagedCalendar fills the public fields from
 * XML attributes.
 */
using System;

namespace ZentaRa
{
    public class HolidayEntry
    {
        public HolidayEntry()
        {
        }
        /// <summary>
        /// Types 0 and 1 are tested first, so only values above 1 reach the bit decoding.
        /// </summary>
        public DateTime GetDateTime()
        {
            if(0 == m_HolidayType)
            {
                return SpecificDayHoliday();
            }

            // Annually by date
            if(1 == m_HolidayType)
            {
                return AnnualByDateHoliday();
            }

            return NthDayOfMonthHoliday();
        }
        public bool IsActiveToday()
        {
            return IsActiveToday(DateTime.Today);
        }
        public bool IsActiveToday(DateTime dt)
        {
            DateTime dtCompute = GetDateTime();

            return (dtCompute.Year==dt.Year && dtCompute.Month==dt.Month && dtCompute.Day==dt.Day);
        }
        /// <summary>
        /// Determine if the current holiday has passed.
        /// </summary>
        /// <returns>True if it has past, false if now or sometime later.</returns>
        public bool HasPassed()
        {
            bool bReturn = false;

            // A holiday that falls today counts as not passed; other dates compare year, then
            // month, then day.
            if (IsActiveToday())
            {
                return bReturn;
            }

            DateTime dtMyDate = this.GetDateTime();
            DateTime dtToday = DateTime.Today;

            if (dtMyDate.Year > dtToday.Year)
            {
                bReturn = false;
            }
            else if (dtMyDate.Year < dtToday.Year)
            {
                bReturn = true;
            }
            else
            {
                // Same year
                if (dtMyDate.Month > dtToday.Month)
                {
                    bReturn = false;
                }
                else if (dtMyDate.Month < dtToday.Month)
                {
                    bReturn = true;
                }
                else
                {
                    // Same month, all we have left to check is the day of month
                    if (dtMyDate.Day < dtToday.Day)
                    {
                        bReturn = true;
                    }
                    else if (dtMyDate.Day > dtToday.Day)
                    {
                        bReturn = false;
                    }
                }
            }
            return bReturn;
        }

        private DateTime SpecificDayHoliday()
        {
            // new DateTime throws ArgumentOutOfRangeException if the stored parts do not form a
            // real date.
            return new DateTime(m_Year, m_Month, m_Day);
        }
        private DateTime AnnualByDateHoliday()
        {
            int year = DateTime.Today.Year;
            // The day is clamped, so a stored 29 February gives the 28th in a non-leap year.
            return new DateTime(year, m_Month, Math.Min(m_Day, DateTime.DaysInMonth(year, m_Month)));
        }
        private DateTime NthDayOfMonthHoliday()
        {
            // Bits 1-3 hold the weekday plus one (Sunday is 0), and bits 4-5 hold N minus one;
            // e.g. type 36 decodes to Monday (1) and N = 3.
            int day     = ((int)(m_HolidayType&14)>>1) - 1;
            uint Nth    = ((m_HolidayType&48)>>4) + 1;

            DateTime today = DateTime.Today;
            DateTime day1  = new DateTime(today.Year, m_Month, 1);

            int firstWeekday = (int)day1.DayOfWeek;
            // E.g. the 1st is a Wednesday (3) and the third Monday is wanted: 14 - 3 + 1 + 1 = 13,
            // plus 7 because 3 > 1, giving the 20th.
            int num = (((int)Nth-1)*7) - firstWeekday + day + 1;
            if(firstWeekday > day)
            {
                num += 7;
            }
            TimeSpan span = day1.AddMonths(1).Subtract(day1);
            // If num runs past the month's end, step back one week.
            if(num > span.Days)
            {
                num -= 7;
            }

            return new DateTime(day1.Year, m_Month, num);
        }

        

        public uint   m_HolidayType = 0;
        public string m_Description = null;
        public int    m_Year = 1900;
        public int    m_Month = 1;
        public int    m_Day = 1;
    }

}
