using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Data;
using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

using System.Xml.Serialization;
using LordelinServerTracker; // For DataConsistencyAccess

namespace ZentaRa
{
    /// <summary>
    /// Utility class to allow for consistent conversion of DataTable variables to known types
    /// </summary>
    public class SafeGet
    {
        /// <summary>
        /// Enum.Parse is case-sensitive and also accepts numeric text. A non-string or unparsable
        /// value gives Modified.
        /// </summary>
        public static ProjectChangeActionTypes Action(object obj)
        {
            if (obj is string)
            {
                try { return (ProjectChangeActionTypes)Enum.Parse(typeof(ProjectChangeActionTypes), obj.ToString()); }
                catch { /* bad enum conversion from string are swallowed */ }
            }

            return ProjectChangeActionTypes.Modified;
        }

        /// <summary>
        /// Convert, defaulting as needed
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool Boolean(object obj, bool Default)
        {
            if (obj is bool)
            {
                return (bool)obj;
            }

            return Default;
        }

        /// <summary>
        /// Convert, defaulting as needed
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool Boolean(object obj)
        {
            return Boolean(obj, false);
        }

        /// <summary>
        /// Byte 0 is least significant: {0x01, 0x02} gives 0x0201 = 513. Null or more than 8 bytes
        /// gives 0. With 8 bytes and the top bit set in the last byte, the result is negative.
        /// </summary>
        internal static Int64 BytesToInt64(byte[] Data)
        {
            Int64 re = 0;
            if(Data != null && 8 >= Data.Length)
            {
                for(int i = Data.Length-1; i >= 0; --i)
                {
                    re <<= 8;
                    re += Data[i];
                }
            }
            return re;
        }

        /// <summary>
        /// Safe convert
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DateTime DateTime(object obj)
        {
            if (obj is DateTime)
            {
                return (DateTime)obj;
            }

            return System.DateTime.UtcNow;
        }

        /// <summary>
        /// Convert, defaulting as needed
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static float Float(object obj)
        {
            if (obj is float)
            {
                return (float)obj;
            }

            if (obj is decimal)
            {
                return (float)(decimal)obj;
            }

            if (obj is double)
            {
                return (float)(double)obj;
            }

            if (obj is string)
            {
                float fltSafeGetFloat = 0;
                Single.TryParse((string)obj, out fltSafeGetFloat);
                return fltSafeGetFloat;
            }

            return 0;
        }

        /// <summary>
        /// Only Int16, as read from a smallint column, is accepted. The cast does not check that
        /// the value is a defined InactiveType.
        /// </summary>
        public static InactiveType InactiveEnum(object obj)
        {
            if (obj is Int16)
            {
                return (InactiveType)((short)obj);
            }

            return InactiveType.New;
        }

        /// <summary>
        /// Convert, returning 0 if not valid
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static short Int16(object obj)
        {
            if (obj is Int16)
            {
                return (Int16)obj;
            }

            return 0;
        }

        /// <summary>
        /// Convert, returning 0 if not valid
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int Int32(object obj)
        {
            // Int64 and unsigned values are not accepted and give 0.
            if (obj is Int32)
            {
                return (Int32)obj;
            }

            if (obj is Int16)
            {
                return (Int16)obj;
            }

            return 0;
        }

        /// <summary>
        /// Convert, returning 0 if not valid
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Int64 Int64(object obj)
        {
            if (obj is Int64)
            {
                return (Int64)obj;
            }

            if (obj is Int32)
            {
                return (Int32)obj;
            }

            if (obj is Int16)
            {
                return (Int16)obj;
            }

            // A byte[] value, such as a timestamp column, is folded into a number by BytesToInt64.
            if (obj is byte[])
            {
                return BytesToInt64((byte[])obj);
            }

            return 0;
        }

        public static ProjectChangeModuleTypes Module(object obj)
        {
            if (obj is string)
            {
                try { return (ProjectChangeModuleTypes)Enum.Parse(typeof(ProjectChangeModuleTypes), obj.ToString()); }
                catch { /* bad enum conversion from string are swallowed */ }
            }

            return ProjectChangeModuleTypes.UNK;
        }

        /// <summary>
        /// Convert, defaulting as needed
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string String(object obj)
        {
            if (obj is string)
            {
                // Remove any extra spaces
                return ((string)obj).Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Convert, returning 0 if not valid
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static UInt32 UInt32(object obj)
        {
            if (obj is UInt32)
            {
                return (UInt32)obj;
            }

            // The fallback goes through Int32, so a negative value wraps: -1 becomes 4294967295.
            return (UInt32)Int32(obj);
        }

        /// <summary>
        /// Convert, returning 0 if not valid
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static UInt64 UInt64(object obj)
        {
            if (obj is UInt64)
            {
                return (UInt64)obj;
            }

            if (obj is UInt32)
            {
                return (UInt32)obj;
            }

            // Negative values wrap the same way: -1 becomes 18446744073709551615.
            return (UInt64)Int64(obj);
        }
    }

    /// <summary>
    /// A scheudle has ownership/integrity on the way to/from the South server, but does not consume/deal with the Schedule.Content[] inside
    /// </summary>
    public class Schedule : ScheduleContent, IComparable
    {
        /// <summary>
        /// ***DO NOT USE!  Replace with an accurate version to match the named attributes***
        /// </summary>
        public Schedule()
        {
            m_ScheduleID = String.Empty; // Base: Primary Key for Database
            m_Key = String.Empty; // Holds version of schedule name converted to all upper case ONLY so we can more easily do lookups
            m_MMID1 = String.Empty; // What sets the "LEFT" (from) side of the arrow.
            m_MMID2 = String.Empty; // what sets the "RIGHT" (to) side of the arrow.
            // Today is local midnight, so the default window runs from 08:00 local tomorrow to
            // 08:00 local the day after, converted to UTC.
            m_StartUTC = DateTime.Today.AddHours(32).ToUniversalTime();
            m_EndUTC = DateTime.Today.AddHours(56).ToUniversalTime();
            m_Inactive = InactiveType.New;
            // A boxed -1 marks a schedule never read from the database.
            m_UpdatedTS = -1;
		}

        /// <summary>
        /// This is the schedule defined form used whenever we know the unique 'Key'ed version of the schedule name
        /// </summary>
        /// <param name="_ScheduleID"></param>
        /// <param name="_MMID1"></param>
        /// <param name="_MMID2"></param>
        public Schedule(string _ScheduleID, string _MMID1, string _MMID2)
        {
            // Temporarily initialize the entire class to avoid any alignment issues with legacy use of Schedule
            m_ScheduleID = String.Empty;
            m_Key = String.Empty;
            m_MMID1 = String.Empty;
            m_MMID2 = String.Empty;
            m_StartUTC = DateTime.Today.AddHours(32).ToUniversalTime();
            m_EndUTC = DateTime.Today.AddHours(56).ToUniversalTime();
            m_Inactive = InactiveType.New;
            m_UpdatedTS = -1;

            // This is the values we attempt to fill in as needed here....
            ScheduleID = _ScheduleID; // Base: Primary Key for Database
            m_MMID1 = _MMID1; // What sets the "LEFT" (from) side of the arrow.
            m_MMID2 = _MMID2; // what sets the "RIGHT" (to) side of the arrow.

            m_Valid = false; // Clear cache validity
        }

		/// <summary>
		/// This version is for when we want to reverse the reference from MMID1/MMID2 to MMID2/MMID1
		/// </summary>
		/// <param name="_ScheduleID"></param>
		/// <param name="_MMID1"></param>
		/// <param name="_MMID2"></param>
		/// <param name="_Reverse"></param>
		public Schedule(string _ScheduleID, string _MMID1, string _MMID2, bool _Reverse)
        {
            // Temporarily initialize the entire class to avoid any alignment issues with legacy use of Schedule
            m_ScheduleID = String.Empty;
            m_Key = String.Empty;
            m_MMID1 = String.Empty;
            m_MMID2 = String.Empty;
            m_StartUTC = DateTime.Today.AddHours(32).ToUniversalTime();
            m_EndUTC = DateTime.Today.AddHours(56).ToUniversalTime();
            m_Inactive = InactiveType.New;
            m_UpdatedTS = -1;

            // This is the values we attempt to fill in as needed here....
            ScheduleID = _ScheduleID;
            // m_Reverse must be set before the MMID1/MMID2 setters run, because they use it to
            // pick the stored field. With _Reverse true, m_MMID1 ends up holding _MMID2.
            m_Reverse = _Reverse;

			MMID1 = _MMID1; // What sets the "LEFT" (from) side of the arrow.
            MMID2 = _MMID2; // what sets the "RIGHT" (to) side of the arrow.

			m_Valid = false; // Clear cache validity
		}

		/// <summary>
		/// The most common form of Schedule where we always want MMID1 as the Left in the GUI
		/// </summary>
		/// <param name="Data"></param>
		public Schedule(DataRow Data, string ViewpointElement)
        {
            // Temporarily initialize the entire class to avoid any alignment issues with legacy use of Schedule
            m_ScheduleID = String.Empty;
            m_Key = String.Empty;
            m_MMID1 = String.Empty;
            m_MMID2 = String.Empty;
            m_StartUTC = DateTime.Today.AddHours(32).ToUniversalTime();
            m_EndUTC = DateTime.Today.AddHours(56).ToUniversalTime();
            m_Inactive = InactiveType.New;
            m_UpdatedTS = -1;

			ScheduleID = SafeGetString(Data["ScheduleName"]);
            m_MMID1 = SafeGetString(Data["ElementID1"]);
            m_MMID2 = SafeGetString(Data["ElementID2"]);
            m_StartUTC = SafeGetDateTime(Data["StartUTC"]);
            m_EndUTC = SafeGetDateTime(Data["EndUTC"]);
            m_Inactive = SafeGetInactiveEnum(Data["Inactive"]);
            // Raw UpdateTS is kept so IsUnchangedUpdateTS can compare it with the database.
            m_UpdatedTS = Data["UpdateTS"];

			// Update writes back into this same row instead of treating the first row it receives
			// as original.
			m_OriginalData = Data;

            if (0 < ViewpointElement.Length)
                m_Reverse = (m_MMID2 == ViewpointElement);

            // Content ucstomized XML...
            GetContent(SafeGetString(Data["Content"]), this);
			m_Valid = true;
        }

        public void Copy(Schedule Other)
        {
            // Reference check only. m_OriginalData is not copied, so a copy's first Update call
            // adopts whatever row it is given.
            if (this != Other)
            {
                // Defaults...
                m_MMID1 = Other.m_MMID1; // Base: What sets the "LEFT" (from) side of the market...
                m_ScheduleID = Other.m_ScheduleID; // Base: Primary Key for Database
				m_Key = Other.m_Key; // Base: Used to perform quick-and-dirty lookups of the schedule items
				m_MMID2 = Other.m_MMID2; // Base: what sets the "RIGHT" (to) side of the arrow.
				m_StartUTC = Other.m_StartUTC; // Base
				m_EndUTC = Other.m_EndUTC; // Base
				m_Inactive = Other.m_Inactive; // Base
				m_UpdatedTS = Other.m_UpdatedTS; // Beyond this, it is just META, It's from the DataRow
				m_Reverse = Other.m_Reverse; // Beyond this, it is just META

				// ScheduleContent - Custom content is a XML object written to the DB, brought in via Content column...

				base.Copy(Other);

                m_Valid = Other.m_Valid;
            }
        }

        /// <summary>
        /// Builds the upper case lookup key for a schedule name
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static string CreateKey(string ID)
        {
            // Invariant culture keeps keys identical across machine locales. A null ID throws.
            return ID.ToUpper( CultureInfo.InvariantCulture );
        }

		/// <summary>
		/// Same byte order as SafeGet.BytesToInt64: byte 0 is least significant, and null or more
		/// than 8 bytes gives 0.
		/// </summary>
		static internal Int64 BytesToInt64(byte[] Data)
		{
			Int64 re = 0;
			if (Data != null && 8 >= Data.Length)
			{
				for (int i = Data.Length - 1; i >= 0; --i)
				{
					re <<= 8;
					re += Data[i];
				}
			}
			return re;
		}

		static public string SafeGetString(object obj)
		{
			if (obj is string)
			{
				// Remove any extra spaces
				return ((string)obj).Trim();
			}

			return String.Empty;
		}

		static public bool SafeGetBoolean(object obj)
		{
			if (obj is bool)
			{
				return (bool)obj;
			}

			return false;
		}

		static public InactiveType SafeGetInactiveEnum(object obj)
		{
			if (obj is Int16)
			{
				return (InactiveType)((short)obj);
			}

			return InactiveType.New;
		}

		static public DateTime SafeGetDateTime(object obj)
        {
            if (obj is DateTime)
            {
                return (DateTime)obj;
            }

            return DateTime.UtcNow;
        }

        /// <summary>
        /// Drops seconds and sub-second ticks, then moves to the next quarter hour in local time.
        /// 10:07:42 gives 10:15. 10:52 gives 11:00. An exact boundary such as 10:15:00 moves on to
        /// 10:30.
        /// </summary>
        static public DateTime GetNextTimeTick()
        {
            DateTime duDateTime = DateTime.Now;

            duDateTime = duDateTime.AddTicks(-(duDateTime.Ticks % TimeSpan.TicksPerSecond));
            duDateTime = duDateTime.AddSeconds(-duDateTime.Second);
            duDateTime = duDateTime.AddMinutes((((duDateTime.Minute / 15) % 4) + 1) * 15 - duDateTime.Minute);

            return duDateTime;
        }

        /// <summary>
        /// A fast way to get just the schedule 'Name' to verify we are not adding a Name (as a Key) that alreaedy exists...
        /// </summary>
        /// <returns></returns>
		public static StringCollection GetScheduleNames(InterchangeClient DBClient)
        {
            StringCollection re = null;

            DataTablePack dtp = new DataTablePack(DBClient.GetConnectionStringSettings(DATABASE_ENTITIES.INTERCHANGE), "Select [ScheduleName] from [ITSchedules]", false);
            if (dtp.Fill() && dtp.dt.Rows != null)
            {
                re = new StringCollection();

                foreach (DataRow dr in dtp.dt.Rows)
                {
                    try
                    {
                        object obj = dr[0];
                        if (obj is string)
                        {
                            re.Add(obj.ToString().Trim());
                        }
                    }
                    catch { }
                }
            }

            return re;
        }

        /// <summary>
        /// A fast way to get just the schedule 'Names' sans spaces and all uppercase to verify we are not adding a Name (as a Key) that alreaedy exists...
        /// </summary>
        /// <returns></returns>
        public static StringCollection GetScheduleNameKeys(InterchangeClient DBClient)
        {
            StringCollection re;
            re = new StringCollection();

            DataTablePack dtp = new DataTablePack(DBClient.GetConnectionStringSettings(DATABASE_ENTITIES.INTERCHANGE), "Select [ScheduleName] from [ITSchedules]", false);
            if (dtp.Fill() && dtp.dt.Rows != null)
            {
                foreach (DataRow dr in dtp.dt.Rows)
                {
                    try
                    {
                        object obj = dr[0];
                        if (obj is string)
                        {
                            re.Add(obj.ToString().Trim().ToUpper(CultureInfo.InvariantCulture));
                        }
                    }
                    catch { }
                }
            }

            return re;
        }

        public static DataTablePack GetSchedules(InterchangeClient DBClient, string ElementID)
        {
            // Quotes in ElementID are doubled and null is treated as empty. A schedule matches on
            // either side. Null is returned when the fill fails.
            DataTablePack re = new DataTablePack(DBClient.GetConnectionStringSettings(DATABASE_ENTITIES.INTERCHANGE), string.Format("Select * from [ITSchedules] where [ElementID1]='{0}' or [ElementID2]='{0}'", (ElementID ?? string.Empty).Replace("'", "''")), "ScheduleName");
            if (!re.Fill())
            {
                re = null;
            }

            return re;
        }

        /// <summary>
        /// Because ExecuteNonQuery swallows exceptions, 0 may mean no matching row, a failure, or a
        /// null cs.
        /// </summary>
        public int DeleteFromDB(ConnectionStringSettings cs)
        {
            int result = 0;

            if (cs != null)
            {
                DbCommand dc = GetDeleteSQLCommand(cs);
                result = ExecuteNonQuery(dc, cs);
            }

            return result;
        }

        private DbCommand GetDeleteSQLCommand(ConnectionStringSettings cs)
        {
			StringBuilder str = new StringBuilder();

            // Deletes by schedule name alone.
            str.Append("DELETE FROM [ETInterchange].[dbo].[ITSchedules] WHERE [ScheduleName]=@ScheduleName ");
            DbProviderFactory pf = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand dcReturn = pf.CreateCommand();
            dcReturn.CommandText = str.ToString();
            SqlParameter param;
            param = new SqlParameter("@ScheduleName", SqlDbType.NChar, m_ScheduleID.Length);
            param.Value = m_ScheduleID;
            dcReturn.Parameters.Add(param);

            return dcReturn;
        }

		/// <summary>
		/// Both values are decoded by SafeGet.Int64, so byte order does not affect the equality
		/// test. A missing row or null argument counts as changed.
		/// </summary>
		public static bool IsUnchangedUpdateTS(DataTablePack dtp, DataRow Row)
        {
			if (dtp != null && dtp.css != null && Row != null)
			{
				string SQL = string.Format("Select [UpdateTS] from [ITSchedules] where [ScheduleName]='{0}'", Convert.ToString(Row["ScheduleName"]).Replace("'", "''"));
				DataTable dt = DataConsistencyAccess.GetDataTable(dtp.css, SQL);
                if(dt != null && 0 < dt.Rows.Count)
                {
                    Int64 MemValue = SafeGet.Int64(Row["UpdateTS"]);
                    Int64 DbValue = SafeGet.Int64(dt.Rows[0]["UpdateTS"]);
                    return(MemValue == DbValue);
                }
			}
            return false;
        }

		/// <summary>
		/// Returns 0 unless the pack has an adapter.
		/// </summary>
		public static int UpdateDB(DataTablePack dtp)
		{
			int result = 0;
			if (dtp != null && dtp.adapter != null)
			{
				result = dtp.BatchUpdateTable();
			}
			return result;
		}

		/// <summary>
		/// Disposes the command. Any exception is traced and turned into 0, so callers cannot tell
		/// failure from an unmatched row.
		/// </summary>
		private int ExecuteNonQuery(DbCommand c, ConnectionStringSettings cs)
        {
            int result = 0;
            if (cs != null)
            {
                try
                {
					using DbCommand dc = c;
					using DbConnection connection = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
                    connection.ConnectionString = cs.ConnectionString;
                    dc.Connection = connection;
                    connection.Open();
                    result = dc.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("An exception occurred updating a schedule in SQL server.");
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    result = 0;
                }
            }

            return result;
        }

        #region ScheduleContent Override Base Classes

        /// <summary>
        /// LOCKED flag overriden since the schedule adds an INACTIVE memeber and flag
        /// </summary>
        public override bool Locked
        {
            // Any Inactive value other than New forces Locked. The setter only changes the base
            // flag, so setting false does not unlock such a schedule.
            get { return m_Inactive != InactiveType.New || base.Locked; }
            set { base.Locked = value; }
        }

        /// <summary>
        /// MMID1 regardless of what ot takes means the 'left' or 'from' side - not actual placement in the database!
        /// </summary>
        public string MMID1
        {
            get
            {
                // This value is view-relative. In a reversed view it reads m_MMID2, while the
                // stored fields keep the database column order.
                return m_Reverse ? m_MMID2 : m_MMID1;
            }

            set
            {
                if (m_Reverse)
                    m_MMID2 = value;
                else
                    m_MMID1 = value;
            }
        }

        /// <summary>
        /// This should be the Primary Key for the database
        /// </summary>
		public string ScheduleID
        {
            get { return m_ScheduleID; }
            set {
				// m_Key must follow every change to the name, or key lookups miss.
				m_ScheduleID = value;
				m_Key = CreateKey(m_ScheduleID);
            }
        }

        /// <summary>
        /// Upper case version of the schedule name used for lookups
        /// </summary>
        public string Key
        {
            get { return m_Key; }
        }

        /// <summary>
        /// MMID2 regardless of what ot takes means the 'right' or 'to' side - not actual placement in the database!
        /// </summary>
        public string MMID2
        {
            get
            {
                // Mirror of MMID1: in a reversed view it reads m_MMID1.
                return m_Reverse ? m_MMID1 : m_MMID2;
            }

            set
            {
                if (m_Reverse)
                    m_MMID1 = value;
                else
                    m_MMID2 = value;
            }
        }

		/// <summary>
		/// Start of the schedule in UTC
		/// </summary>
		public DateTime StartUTC
        {
            get { return m_StartUTC; }
            set { m_StartUTC = value; }
        }

		/// <summary>
		/// End of the schedule in UTC
		/// </summary>
		public DateTime EndUTC
        {
            get { return m_EndUTC; }
            set { m_EndUTC = value; }
        }

		public InactiveType Inactive
        {
            get { return m_Inactive; }
            set { m_Inactive = value; }
        }

		[XmlAttribute]
        public override ScheduleModel Model
        {
            get
            {
                if (m_Reverse)
                {
                    // In a reversed view Buy and Sell swap. Every other model passes through
                    // unchanged.
                    switch (base.Model)
                    {
                        case ScheduleModel.Buy: return ScheduleModel.Sell;
                        case ScheduleModel.Sell: return ScheduleModel.Buy;
                    }
                }

                return base.Model;
            }

            set
            {
                ScheduleModel sm = value;

				// BuySell is stored as Buy in the caller's view. Read back in the same view it
				// returns Buy, not BuySell.
				if (ScheduleModel.BuySell == sm)
				{ // Buy is default when BuySell is called
					sm = ScheduleModel.Buy;
				}

				if (m_Reverse)
                {
                    switch (sm)
                    {
                        case ScheduleModel.Buy: sm = ScheduleModel.Sell; break;
                        case ScheduleModel.Sell: sm = ScheduleModel.Buy; break;
                    }
                }

                base.Model = sm;
            }
        }

        [XmlAttribute]
        public override bool POT
        {
            // Inverted in a reversed view, so a write followed by a read in the same view
            // round-trips.
            get { return (m_Reverse) ? (!base.POT) : base.POT; }

            set
            {
                if (m_Reverse)
                    base.POT = !value;
                else
                    base.POT = value;
            }
        }

        #endregion

        protected string m_ScheduleID; // Primary Key for Database
        protected string m_Key; // Holds version of schedule name converted to all upper case ONLY so we can more easily do lookups
        protected string m_MMID1; // What sets the "LEFT" (from) side of the arrow.
        protected string m_MMID2; // what sets the "RIGHT" (to) side of the arrow.
        protected DateTime m_StartUTC;
        protected DateTime m_EndUTC;
        protected InactiveType m_Inactive; // Active state
        protected object m_UpdatedTS;
        protected bool m_Reverse;
        protected DataRow m_OriginalData;

        public bool Reversed
        {
            get { return m_Reverse; }
        }

        public ScheduleStatus Status
        {
            get
            {
                DateTime TodayUTC = DateTime.UtcNow;

                // The New, Cancelled and PartiallyComplete states are decided before any date
                // test. Only Cancelled also checks whether the end has passed.
                switch (m_Inactive)
                {
                    case InactiveType.New:
                        return ScheduleStatus.New;

                    case InactiveType.Cancelled:
                        if (m_EndUTC < TodayUTC)
                        {
                            return ScheduleStatus.Expired;
                        }
                        return ScheduleStatus.Cancelled;

                    case InactiveType.PartiallyComplete:
                        return ScheduleStatus.PartiallyComplete;

                    default:
                        // Tested before Today, so a schedule that ended earlier today reports
                        // Complete.
                        if (m_EndUTC < TodayUTC)
                        {
                            return ScheduleStatus.Complete;
                        }

                        if (m_StartUTC.Date <= TodayUTC.Date && m_EndUTC.Date >= TodayUTC.Date)
                        {
                            return ScheduleStatus.Today;
                        }

                        if (m_StartUTC.Date == TodayUTC.AddDays(1).Date)
                        {
                            return ScheduleStatus.Tomorrow;
                        }

                        // AddDays(6 - DayOfWeek) moves a date to the Saturday ending its
                        // Sunday-based week. On a Wednesday, today moves +3 and next week's
                        // Saturday is +10.
                        if (m_StartUTC.AddDays(6 - (int)m_StartUTC.DayOfWeek).Date == TodayUTC.AddDays(6 - (int)TodayUTC.DayOfWeek).Date)
                        {
                            return ScheduleStatus.ThisWeek;
                        }

                        if (m_StartUTC.AddDays(6 - (int)m_StartUTC.DayOfWeek).Date == TodayUTC.AddDays(13 - (int)TodayUTC.DayOfWeek).Date)
                        {
                            return ScheduleStatus.NextWeek;
                        }

                        return ScheduleStatus.Later;
                }
            }
        }

        #region Update DB Specific implementation

        public void Update(DataRow Data)
        {
            // Only the first call adopts the row. Later calls just write fields back into it.
            if (m_OriginalData == null)
            {
                m_OriginalData = Data;

                // Setup internal structures so that 'original data' is preserved and reversed if needed and incoming is reversed to original...
                string MMID1 = SafeGetString(Data["ElementID1"]);
                // When the row's ElementID1 equals m_MMID2, the object holds the pair swapped
                // relative to the row. The fields are reset to the row's order and m_Reverse is
                // set, so MMID1 still returns the same side.
                if (MMID1 == m_MMID2 && 0 < MMID1.Length)
                {
                    m_MMID2 = SafeGetString(Data["ElementID2"]);
                    m_MMID1 = MMID1;
                    m_Reverse = true;
                }
            }

            // UpdateTS is not written here. Model and POT travel inside the Content XML.
            Data["ElementID1"] = m_MMID1;
            Data["ScheduleName"] = m_ScheduleID;
            Data["ElementID2"] = m_MMID2;
            Data["StartUTC"] = m_StartUTC;
            Data["EndUTC"] = m_EndUTC;
            Data["Inactive"] = (short)m_Inactive;

            Data["Content"] = GetContentXml();
        }

        #endregion

        static void AddScheduleToDictionary(Dictionary<string, List<Schedule>> dict, Schedule S)
        {
            List<Schedule> list = null;

            // Keyed by the view-relative MMID1, so a reversed copy files under ElementID2.
            string Key = S.MMID1;
            if (!dict.TryGetValue(Key, out list))
            {
                list = new List<Schedule>();
                dict[Key] = list;
            }
            list.Add(S);
        }
        /// <summary>
        /// This function takes a table of interchange schedules and creates the correct structure for the chacheing mechanism.
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static Dictionary<string, List<Schedule>> ConvertToCacheForm(string datetime, DataTable dt)
        {
            // An empty table gives an empty dictionary.
            Dictionary<string, List<Schedule>> dict = new Dictionary<string, List<Schedule>>();
            if (dt.Rows.Count < 1)
                return dict;
            if (dict != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Schedule S = new Schedule(dr, string.Empty);
                    AddScheduleToDictionary(dict, S);
                    // A second, reversed copy is added under ElementID2 when that side is
                    // non-empty and differs from ElementID1. A lookup by either element then finds
                    // the schedule with that element as MMID1.
                    if (0 < S.m_MMID2.Length && S.m_MMID1 != S.m_MMID2)
                    {
                        Schedule SS = new Schedule(dr, S.m_MMID2);
                        AddScheduleToDictionary(dict, SS);
                    }
                }
            }
            return dict;
        }

        public bool Valid
        {
            get { return m_Valid; }
        }

        public void OnCacheRefreshedEvent(object sender, OpConCacheTypeEnum ty)
        {
            // Only a schedule cache refresh invalidates this object.
            if (ty == OpConCacheTypeEnum.CacheTypeSchedule) m_Valid = false;
        }

        bool m_Valid;

        #region IComparable Members

        public override int CompareTo(object obj)
        {
            // Null throws, like any non-Schedule argument.
            if (!(obj is Schedule))
                throw new ArgumentException("CompareTo() argument is not a Schedule", "obj");

            Schedule cr = obj as Schedule;

            int cmp = m_ScheduleID.CompareTo(cr.m_ScheduleID);
            if (cmp != 0) return cmp;
            // MMID1 and MMID2 are view-relative, so the same row seen from opposite sides compares
            // unequal.
            cmp = MMID1.CompareTo(cr.MMID1);
            if (cmp != 0) return cmp;
            cmp = MMID2.CompareTo(cr.MMID2);
            if (cmp != 0) return cmp;
            cmp = m_StartUTC.CompareTo(cr.m_StartUTC);
            if (cmp != 0) return cmp;
            cmp = m_EndUTC.CompareTo(cr.m_EndUTC);
            if (cmp != 0) return cmp;
            cmp = m_Inactive.CompareTo(cr.m_Inactive);
            if (cmp != 0) return cmp;

            cmp = base.CompareTo(obj);
            return cmp;
        }

        #endregion
    }
}
