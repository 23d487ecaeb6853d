/*
 * Holds one season's tariff as parallel arrays: twelve rate slots, each with five tier limits and
 * six rates, plus flat charges and up to ten time-of-use windows. A rate slot is read by index
 * through GetRateStruct, which gathers that slot's column from every array into one RATE_STRUCT.
 * CurrentTOU turns the TOU arrays into checked TOU_STRUCT objects and returns the type of the
 * first window that matches a given time and holiday flag. The matching predicate reads that time
 * and flag from static fields on TOU_STRUCT, which CurrentTOU sets before searching, so they are
 * shared by every tariff object.
 */
using System;
using System.Collections.Generic;

namespace ZentaRa
{
    public class SeasonTariff
    {
        // structs
        // This struct is when get or set data
        // it could be more efficient if we use pointer

        public struct RATE_STRUCT
        {
            public int rateUnit;
            public float limit1;
            public float rate1;
            public float limit2;
            public float rate2;
            public float limit3;
            public float rate3;
            public float limit4;
            public float rate4;
            public float limit5;
            public float rate5;
            public float rate6;
        };

        /// <summary>
        /// Builds a new struct from column index of every rate array. Index must lie within every
        /// array, 0 to 11 with the default sizes, or an IndexOutOfRangeException is thrown. The
        /// result is a copy, so changing it leaves the tariff unchanged.
        /// </summary>
        private RATE_STRUCT GetRateStruct(int index)
        {
            RATE_STRUCT rt = new RATE_STRUCT();
            rt.rateUnit = m_RateUnit[index];
            // Limits are held as double but narrowed to float here, so large or very precise
            // limits can lose digits.
            rt.limit1 = Convert.ToSingle(m_Limit1[index]);
            rt.rate1 = m_Rate1[index];
            rt.limit2 = Convert.ToSingle(m_Limit2[index]);
            rt.rate2 = m_Rate2[index];
            rt.limit3 = Convert.ToSingle(m_Limit3[index]);
            rt.rate3 = m_Rate3[index];
            rt.limit4 = Convert.ToSingle(m_Limit4[index]);
            rt.rate4 = m_Rate4[index];
            rt.limit5 = Convert.ToSingle(m_Limit5[index]);
            rt.rate5 = m_Rate5[index];
            rt.rate6 = m_Rate6[index];

            return rt;
        }

        // Read only for client
        public RATE_STRUCT MaxPeakUsage { get { return GetRateStruct(0); } }
        /// <summary>
        /// These names, with MaxPeakUsage above as slot 0, map fixed slots 1 to 11 in the order
        /// written; each read builds a fresh copy, so edits must go through the array properties.
        /// </summary>
        public RATE_STRUCT OnPeakUsage { get { return GetRateStruct(1); } }
        public RATE_STRUCT MidPeakUsage { get { return GetRateStruct(2); } }
        public RATE_STRUCT OffPeakUsage { get { return GetRateStruct(3); } }
        public RATE_STRUCT MaxPeakDemand { get { return GetRateStruct(4); } }
        public RATE_STRUCT OnPeakDemand { get { return GetRateStruct(5); } }
        public RATE_STRUCT OffPeakDemand { get { return GetRateStruct(6); } }
        public RATE_STRUCT WheelingCharges { get { return GetRateStruct(7); } }
        public RATE_STRUCT MaxVarDemand { get { return GetRateStruct(8); } }
        public RATE_STRUCT UserDefined1 { get { return GetRateStruct(9); } }
        public RATE_STRUCT UserDefined2 { get { return GetRateStruct(10); } }
        public RATE_STRUCT UserDefined3 { get { return GetRateStruct(11); } }
        // Constant value
        public static uint MaxItems = 12;
        /// <summary>
        /// MaxItems sizes the rate arrays; MaxTOUItems sizes the TOU arrays and bounds the loop in
        /// GetTOUList, so any replacement TOU array needs at least this many entries.
        /// </summary>
        public static uint MaxTOUItems = 10;

        // Varibles
        public string m_UserTypeDefined1;
        public string m_UserTypeDefined2;
        public string m_UserTypeDefined3;
        /// <summary>
        /// Parallel arrays: entry i of each one belongs to rate slot i.
        /// </summary>
        public int[] m_RateUnit = new int[MaxItems];
        public double[] m_Limit1 = new double[MaxItems];
        public float[] m_Rate1 = new float[MaxItems];
        public double[] m_Limit2 = new double[MaxItems];
        public float[] m_Rate2 = new float[MaxItems];
        public double[] m_Limit3 = new double[MaxItems];
        public float[] m_Rate3 = new float[MaxItems];
        public double[] m_Limit4 = new double[MaxItems];
        public float[] m_Rate4 = new float[MaxItems];
        public double[] m_Limit5 = new double[MaxItems];
        public float[] m_Rate5 = new float[MaxItems];
        public float[] m_Rate6 = new float[MaxItems];

        public float m_TariffCharge;
        public float m_DailyBaseCharge;
        public int m_BasePF;
        public float m_PFCharge;

        // TOU
        public int[] m_DayFrom = new int[MaxTOUItems];
        /// <summary>
        /// Entry i across the five TOU arrays forms one window; a negative m_TOUType entry disables
        /// that window.
        /// </summary>
        public int[] m_DayTo = new int[MaxTOUItems];
        public float[] m_HourFrom = new float[MaxTOUItems];
        public float[] m_HourTo = new float[MaxTOUItems];
        public int[] m_TOUType = new int[MaxTOUItems];
    
        // Internal class
        private class TOU_STRUCT
        {
            /// <summary>
            /// One validated window. It is marked holiday when either end day decodes to 8, and
            /// dayFlag is then left all false.
            /// </summary>
            public bool holiday = false;
            public int dayFrom = -1;
            public int dayTo = -1;
            public float hourFrom = -1;
            public float hourTo = -1;
            public int TOUType = -1;

            // ex: Dow 1,2,3 means -> day[1] = day[2] = day[3] = true;
            public bool[] dayFlag = new bool[7];

            /// <summary>
            /// Checks the hours and fills dayFlag indexed by DayOfWeek; returns false only when
            /// hourFrom is not below hourTo, so a window cannot cross midnight and a night period
            /// must be given as two windows.
            /// </summary>
            public bool Initialization()
            {
                int fDay = this.dayFrom;
                int tDay = this.dayTo;

                // Which can be organized into a stand alone check function.
                // hour check
                if (this.hourFrom >= this.hourTo) return false;

                // The class server use DayOfWeek while our record use different.
                // C# DayofWeek : Sun=0, Mon=1, Tue=2, Wed=3, Thu=4, Fri=5, Sat=6
                // Ours Weekday : 1 - 7, Holiday = 8
                // So we have to convert it.
                fDay++;
                // After the increment and the 7-to-0 wrap, stored 0 becomes 1 (Monday), stored 6
                // becomes 0 (Sunday), and stored 7 becomes 8, which marks a holiday.
                tDay++;

                // Convert it
                if (fDay == 7) fDay = 0;
                if (tDay == 7) tDay = 0;

                // Either end being a holiday makes the whole window a holiday window, and the
                // other end is ignored.
                if (fDay == 8 || tDay == 8)
                    this.holiday = true;

                if (this.holiday)
                {
                    // You dont need it, all set to FALSE
                    for (int i = 0; i < 7; i++)
                    {
                        this.dayFlag[i] = false;
                    }
                }
                else
                {
                    // Plain range, both ends inclusive: stored 0 to 4 gives days 1 to 5, Monday to
                    // Friday.
                    if (tDay > fDay)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            if (i >= fDay && i <= tDay) this.dayFlag[i] = true;
                            else this.dayFlag[i] = false;
                        }
                    }
                    else if (fDay > tDay)
                    {
                        // Wrapping range: stored 4 to 0 gives fDay 5 and tDay 1, so Friday,
                        // Saturday, Sunday and Monday are set.
                        for (int i = 0; i < 7; i++)
                        {
                            if (i >= fDay || i <= tDay) this.dayFlag[i] = true;
                            else this.dayFlag[i] = false;
                        }
                    }
                    else
                    {
                        // Equal ends set all seven days, not just one.
                        for (int i = 0; i < 7; i++)
                            this.dayFlag[i] = true;
                    }
                }
                return true;
            }

            /// <summary>
            /// Static because FindByToday serves as a Predicate that takes only the item;
            /// CurrentTOU must set both before calling Find.
            /// </summary>
            static public DateTime onDTime;
            static public bool onHoliday;

            /// <summary>
            /// A holiday window matches only on a holiday, on any weekday; a weekday window matches
            /// only on a non-holiday whose DayOfWeek flag is set.
            /// </summary>
            static public bool FindByToday(TOU_STRUCT o)
            {
                // meaning here we will have 2 default situation
                // 1. A range of holiday 9 ~ 16
                // 2. Weekdays
                if (onHoliday != o.holiday)
                    return false;


                if (!o.holiday)
                {
                    int w = Convert.ToInt32(onDTime.DayOfWeek);
                    if (!o.dayFlag[w]) return false;
                }

                float t;
                t = Convert.ToSingle(onDTime.Hour);
                // Seconds are dropped: 13:45:59 gives 13.75, which lies in a window from 13.5 to
                // 14 but not in one from 12 to 13.75, as the end is exclusive.
                t += Convert.ToSingle(onDTime.Minute) / 60;
                if (o.hourFrom >= o.hourTo)
                    return false;

                if (t >= o.hourFrom && t < o.hourTo)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Rebuilt on every call from the current arrays, in index order, which decides which
        /// window wins when windows overlap.
        /// </summary>
        private List<TOU_STRUCT> GetTOUList()
        {
            List<TOU_STRUCT> list = new List<TOU_STRUCT>();
            for (int i = 0; i < MaxTOUItems; i++)
            {
                // Disabled or empty-hour entries are skipped before any object is made;
                // Initialization repeats the hour check.
                if (m_TOUType[i] < 0) continue;

                if (m_HourFrom[i] >= m_HourTo[i])
                    continue;


                // Create TOU
                TOU_STRUCT o = new TOU_STRUCT();
                o.dayFrom = m_DayFrom[i];
                o.dayTo = m_DayTo[i];
                o.hourFrom = m_HourFrom[i];
                o.hourTo = m_HourTo[i];
                o.TOUType = m_TOUType[i];
                // Do basic checking
                if (o.Initialization())
                    list.Add(o);
            }
            return list;
        }

        // Read only
        public int CurrentTOU(DateTime dt, bool holiday)
        {
            // Initialization
            TOU_STRUCT.onHoliday = holiday;
            // ToLocalTime leaves a Local time as is but treats an Unspecified time as UTC and
            // shifts it.
            TOU_STRUCT.onDTime = dt.ToLocalTime();
            // Create list
            List<TOU_STRUCT> list = GetTOUList();

            // Not set yet
            if (list.Count < 1)
            {
                // Can be a error code like output source not link
                // but we loss some optional like only OffPeak
                return -2;
            }

            // Find returns the first match in array order, so an earlier window beats a later
            // overlapping one.
            TOU_STRUCT findTOU = list.Find(TOU_STRUCT.FindByToday);
            // -1 means windows exist but none covers this moment, while -2 above means no valid
            // window is set at all.
            if (findTOU == null)
            {
                // Can be a error code
                return -1;
            }
            // Always zero or more, because negative types are filtered out, so it cannot clash
            // with -1 or -2.
            return findTOU.TOUType;
        }


        // get/set member variable
        public string UserTypeDefined1
        {
            get { return this.m_UserTypeDefined1; }
            set { this.m_UserTypeDefined1 = value; }
        }
        public string UserTypeDefined2
        {
            get { return this.m_UserTypeDefined2; }
            set { this.m_UserTypeDefined2 = value; }
        }
        public string UserTypeDefined3
        {
            get { return this.m_UserTypeDefined3; }
            set { this.m_UserTypeDefined3 = value; }
        }
        /// <summary>
        /// The array properties hand out and take the arrays themselves with no copy: writes
        /// through a returned array change this tariff, and a shorter replacement array makes
        /// GetRateStruct throw for the higher slots.
        /// </summary>
        public int[] RateUnit
        {
            get { return this.m_RateUnit; }
            set { this.m_RateUnit = value; }
        }
        public double[] Limit1
        {
            get { return this.m_Limit1; }
            set { this.m_Limit1 = value; }
        }
        public float[] Rate1
        {
            get { return this.m_Rate1; }
            set { this.m_Rate1 = value; }
        }
        public double[] Limit2
        {
            get { return this.m_Limit2; }
            set { this.m_Limit2 = value; }
        }
        public float[] Rate2
        {
            get { return this.m_Rate2; }
            set { this.m_Rate2 = value; }
        }
        public double[] Limit3
        {
            get { return this.m_Limit3; }
            set { this.m_Limit3 = value; }
        }
        public float[] Rate3
        {
            get { return this.m_Rate3; }
            set { this.m_Rate3 = value; }
        }
        public double[] Limit4
        {
            get { return this.m_Limit4; }
            set { this.m_Limit4 = value; }
        }
        public float[] Rate4
        {
            get { return this.m_Rate4; }
            set { this.m_Rate4 = value; }
        }
        public double[] Limit5
        {
            get { return this.m_Limit5; }
            set { this.m_Limit5 = value; }
        }
        public float[] Rate5
        {
            get { return this.m_Rate5; }
            set { this.m_Rate5 = value; }
        }
        public float[] Rate6
        {
            get { return this.m_Rate6; }
            set { this.m_Rate6 = value; }
        }
        public float TariffCharge
        {
            get { return this.m_TariffCharge; }
            set { this.m_TariffCharge = value; }
        }
        public float DailyBaseCharge
        {
            get { return this.m_DailyBaseCharge; }
            set { this.m_DailyBaseCharge = value; }
        }
        public int BasePF
        {
            get { return this.m_BasePF; }
            set { this.m_BasePF = value; }
        }
        public float PFCharge
        {
            get { return this.m_PFCharge; }
            set { this.m_PFCharge = value; }
        }
        /// <summary>
        /// Stored day codes run 0 for Monday to 6 for Sunday, with 7 for a holiday, as decoded in
        /// Initialization.
        /// </summary>
        public int[] DayFrom
        {
            get { return this.m_DayFrom; }
            set { this.m_DayFrom = value; }
        }
        public int[] DayTo
        {
            get { return this.m_DayTo; }
            set { this.m_DayTo = value; }
        }
        /// <summary>
        /// Hours are fractional, such as 13.5 for half past one in the afternoon, and each HourFrom
        /// must be below the matching HourTo or the window is dropped.
        /// </summary>
        public float[] HourFrom
        {
            get { return this.m_HourFrom; }
            set { this.m_HourFrom = value; }
        }
        public float[] HourTo
        {
            get { return this.m_HourTo; }
            set { this.m_HourTo = value; }
        }
        /// <summary>
        /// A negative entry turns off its window; any other value is what CurrentTOU returns when
        /// the window matches.
        /// </summary>
        public int[] TOUType
        {
            get { return this.m_TOUType; }
            set { this.m_TOUType = value; }
        }
    }
}
