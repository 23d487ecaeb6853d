using System;
using System.Data;

namespace ZentaRa
{
    /// <summary>
    /// Rows of the 15-minute summaries; the columns are those the adapter fills it with.
    /// </summary>
    public class EASummaryDataTable : DataTable
    {
        /// <summary>
        /// Neither value is set by this class; both keep their defaults until the caller assigns
        /// them.
        /// </summary>
        private DateTime m_MyTime;
        private short m_MySection;

        public EASummaryDataTable()
        {
            // The name identifies the table once it is added to a DataSet, where table names must
            // be distinct; the other summary tables use their own names.
            this.TableName = "EASummary";
        }

        /// <summary>
        /// The time the rows were read for.
        /// </summary>
        public DateTime MyTime
        {
            get { return m_MyTime; }
            set { m_MyTime = value; }
        }

        /// <summary>
        /// The 15-minute section of the rows.
        /// </summary>
        public short MySection
        {
            get { return m_MySection; }
            set { m_MySection = value; }
        }
    }

    /// <summary>
    /// Rows of the hourly, daily, weekly and monthly summaries.
    /// </summary>
    public class EAHourlySummaryDataTable : DataTable
    {
        public EAHourlySummaryDataTable()
        {
            this.TableName = "EAHourlySummary";
        }
    }

    /// <summary>
    /// Rows of the daily, weekly, monthly and yearly summaries.
    /// </summary>
    public class EAYearlySummaryDataTable : DataTable
    {
        public EAYearlySummaryDataTable()
        {
            this.TableName = "EAYearlySummary";
        }
    }
}
