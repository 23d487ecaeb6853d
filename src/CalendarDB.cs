using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Data.Common;
using System.Configuration;

using LordelinServerTracker;
using System.Diagnostics;

namespace ZentaRa
{
    /// <summary>
    /// The data that is contained in the business logic for a calendar
    /// </summary>
    /// <remarks>The data here is somewhat dynamic, it contains an update 
    /// timestamp which is what we pass around to point to a specific calendar.</remarks>
    public class Calendar : System.IComparable
    {
        #region public access members

        public string ID
        {
            get { return m_CalendarID; }
        }

        /// <summary>
        /// This gives us a unique handle to this specific instance of the Calendar instance
        /// when held in the DB.
        /// </summary>
        public object UpdateTS
        {
            // Null for a calendar made by the parameterless or content-only constructor; only the
            // three-argument and DataRow constructors set it.
            get { return m_UpdateTS; }
        }
       
        /// <summary>
        /// The properties of the calendar. This is an an XML snippet that contains various
        /// property settings, among other things.
        /// </summary>
        public string Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>
        /// True only after the three-argument or DataRow constructor. OnCacheRefreshedEvent can
        /// clear it, and nothing in this class sets it back.
        /// </summary>
        public bool Valid
        {
            get { return m_Valid; }
        }

        #endregion

        #region private members

        // The default _SHOULD_ always work
        private string m_CalendarID = "DefCal1";
        
        private object m_UpdateTS;
        private string m_Content;

        private bool m_Valid;

        #endregion

        #region constructors

        public Calendar()
        {
        }

        public Calendar(string _Content)
        {
            m_Content = _Content;
        }

        /// <summary>
        /// Create a calendar entry from the parameters supplied
        /// </summary>
        /// <param name="calId">The ID for the calendar</param>
        /// <param name="updateTS">The upodate timestamp</param>
        /// <param name="content">The contents of the calendar</param>
        public Calendar(string calId, Object updateTS, string content)
        {
            m_CalendarID = calId;
            m_UpdateTS = updateTS;
            m_Content = content;

            m_Valid = true;
        }

        /// <summary>
        /// Create a calendar entry from a DataRow
        /// </summary>
        /// <param name="Data">A data row from ITCalendar</param>
        public Calendar(DataRow Data)
        {
            m_CalendarID = Schedule.SafeGetString(Data["ElementID"]);
            // Kept as the raw column object. GetUpdateSQL writes a literal only for a byte[], and
            // the parameter form passes the object on unchanged.
            m_UpdateTS = Data["UpdateTS"];
            m_Content = Schedule.SafeGetString(Data["Content"]);

            m_Valid = true;
        }
        #endregion

        #region Utility members used to create and update data

        /// <summary>
        /// Get the command used to update the Calendar record in the server, this method does not
        /// use parameters. The preference is to not use this method.
        /// </summary>
        /// <returns></returns>
        public string GetUpdateSQL()
        {
            StringBuilder strCmd = new StringBuilder();
            strCmd.Append("UPDATE [ETInterchange].[dbo].[ITCalendar] SET [Content]='");
            // Quotes are doubled so the text stays inside the literal, e.g. it's becomes it''s.
            // Null appends nothing, giving [Content]=''.
            strCmd.Append(m_Content == null ? null : m_Content.Replace("'", "''"));
            strCmd.Append("' WHERE [UpdateTS]=");
            // BitConverter gives "00-00-07-D1"; dropping the dashes yields 0x000007D1. Any other
            // value writes NULL, which under default ANSI null handling matches no row.
            strCmd.Append(m_UpdateTS is byte[] ? "0x" + BitConverter.ToString((byte[])m_UpdateTS).Replace("-", "") : "NULL");

            return strCmd.ToString();
        }
        /// <summary>
        /// Obtain the SQL command object for an Update, this always uses a parameter wrapper to protect against
        /// SQL Injection.
        /// </summary>
        /// <returns></returns>
        private System.Data.Common.DbCommand GetUpdateSQLCommand(ConnectionStringSettings cs)
        {
            StringBuilder strCmd = new StringBuilder();
            // The row is found by UpdateTS, not ElementID, so only the row version that was read
            // is written. Once the row has changed, zero rows are affected.
            strCmd.Append("UPDATE [ETInterchange].[dbo].[ITCalendar] SET [Content]=@Content WHERE [UpdateTS]=@TSUpdate");

            DbProviderFactory dbProvFactory = DbProviderFactories.GetFactory(cs.ProviderName);

            DbCommand cmd = dbProvFactory.CreateCommand();
            cmd.CommandText = strCmd.ToString();

            // This is a pretty hard-wired way of doing this, but it's because we're talking table level
            // functions here. This library should only support SQL server at the server name portion.
            SqlParameter contParam = new SqlParameter("@Content", System.Data.SqlDbType.NVarChar, this.Content.Length);
            // Content must not be null here, because its length sizes the parameter.
            contParam.Value = Content;
            cmd.Parameters.Add(contParam);

            SqlParameter updtsParam = new SqlParameter("@TSUpdate", System.Data.SqlDbType.Timestamp);
            updtsParam.Value = this.m_UpdateTS;
            cmd.Parameters.Add(updtsParam);

            return cmd;
        }

        #endregion

        #region database methods

        /// <summary>
        /// Obtain the list of calendar data for the server specified. This will give us the ID and
        /// a string that the analysis code can use to set up the calendar data for use within
        /// the server.
        /// </summary>
        /// <returns>A data table of the calendar data, which may be NULL</returns>
        static public DataTable GetCalendarData(uint serverNo)
        {
            DataTable dt = null;
            ConnectionStringSettings cs;

            // With no settings for the server, no query runs and the result is null.
            cs = DataConsistencyAccess.GetConnectionStringSettings(serverNo, DATABASE_ENTITIES.SERVER_SQL, "ETInterchange");
            if (cs != null)
            {
                string strCmd = "SELECT ElementID, UpdateTS, Content FROM ITCalendar";
                dt = DataConsistencyAccess.GetDataTable(cs, strCmd);
            }

            return dt;
        }

        /// <summary>
        /// Obtain the calendar names for the server specified. This will give us the ID and
        /// a string that the analysis code can use to set up the calendar data for use within
        /// the server.
        /// </summary>
        /// <returns>A data table of the calendar data, which may be NULL</returns>
        static public DataTable GetCalendarNames(uint serverNo)
        {
            DataTable dt = null;
            ConnectionStringSettings cs;

            cs = DataConsistencyAccess.GetConnectionStringSettings(serverNo, DATABASE_ENTITIES.SERVER_SQL, "ETInterchange");
            if (cs != null)
            {
                string strCmd = "SELECT ElementID FROM ITCalendar";
                dt = DataConsistencyAccess.GetDataTable(cs, strCmd);
            }

            return dt;
        }

        /// <summary>
        /// Return the calendar currently stored with that name.
        /// </summary>
        /// <param name="CalendarId"></param>
        /// <returns>A calendar if found, null otherwise</returns>
        static public Calendar GetCalendar(ConnectionStringSettings cs, string CalendarId)
        {
            Calendar calendar = null;
            if(cs != null)
            {
                // A null id formats as an empty string, so the query then looks for ElementID=''.
                string safeId = CalendarId == null ? null : CalendarId.Replace("'", "''");
                string strCmd = string.Format("SELECT [ElementID], [UpdateTS], [Content] FROM [ITCalendar] where [ElementID]='{0}'", safeId);
                DataTable dt = DataConsistencyAccess.GetDataTable(cs, strCmd);
                // Only the first matching row is used; an empty or null table yields null.
                if(dt !=null && 0<dt.Rows.Count)
                {
                    calendar = new Calendar(dt.Rows[0]);
                }
            }
            return calendar;
        }
        
        /// <summary>
        /// Update the corresponding db entry from our data 
        /// </summary>
        public int Update(ConnectionStringSettings cs)
        {
            // Zero when cs is null, and the database is then not touched. Otherwise this is the
            // count of rows whose UpdateTS still matched.
            int rowsRecoded = 0;

            if (cs != null)
            {
                try
                {
                    using DbCommand updateCmd = GetUpdateSQLCommand(cs);

                    using DbConnection conn = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
                    conn.ConnectionString = cs.ConnectionString;
                    updateCmd.Connection = conn;
                    conn.Open();
                    rowsRecoded = updateCmd.ExecuteNonQuery();
                }
                catch (Exception _ex)
                {
                    string strMsg = "There's an error when updating Calendar record to SQL server. Please check the <connectionStrings> section in your ETAP.exe.config file, and make sure the SQL server is in service.\n\nError message: " + _ex.Message;
                    // The assertion shows only in debug builds. In every build the error is then
                    // rethrown as a DataException, with the original as its inner exception.
                    System.Diagnostics.Debug.Assert(false, strMsg);
                    throw new DataException(strMsg, _ex);
                }
            }

            return rowsRecoded;
        }
        #endregion

        #region IComparable member impementation

        /// <summary>
        /// Returns -1 for every Calendar, itself included, so no two calendars compare equal.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (!(obj is Calendar))
                throw new ArgumentException("CompareTo() argument is not a Calendar", "obj");

            // At the moment, all calendars are unique and only one of them
            // should ever be present in the calendar entry table.
            return -1;
        }

        #endregion

        // Events that are created by external sources that affect the state of this particular instance
        #region removable events that are triggered by miscellaneous sources
        public void OnCacheRefreshedEvent(object sender, OpConCacheTypeEnum ty)
        {
            // Only the Applied refresh invalidates; every other cache type leaves Valid as it is.
            if (OpConCacheTypeEnum.Applied == ty)
            {
                // When our holding cache gets refreshed, our data is now not in date with the database
                // and must be updated.
                m_Valid = false;
            }
        }
        #endregion
    }
}
