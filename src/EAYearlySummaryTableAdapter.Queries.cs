/*
 * Builds and runs the SQL queries that read summary rows from dbo.EASummary in the caller's
 * database. A constructor picks one of two InitCommandCollection overloads, which fill
 * _commandCollection with five or eight text commands. Timestamps and schedule names are written
 * into the SQL text when the commands are built. Fill and GetData then point the shared adapter's
 * SelectCommand at one command by index, so what an index means depends on which overload ran.
 * Update calls pass rows straight to the same adapter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace ZentaRa {
    /// <summary>
    /// Represent a Yearly Summary Elements.
    /// </summary>
    public partial class EAYearlySummaryTableAdapter {

        private void InitConnection() {
            _connection = new SqlConnection();
            // Every occurrence of the text ETSnapshot in the configured connection string is
            // replaced by _databaseName, so one configured entry can reach whichever database the
            // constructor was given.
            _connection.ConnectionString = _cs.ConnectionString.Replace("ETSnapshot", _databaseName);
        }

        private void InitCommandCollection() {
            // ToLocalTime treats a value of unspecified kind as UTC, so the Kind of the caller's
            // DateTime decides which local day is picked.
            DateTime dtLocal = _datetime.ToLocalTime();
            // Indexes 0 to 3 each match one timestamp, for the daily, weekly, monthly and yearly
            // schedules in that order; index 4 returns a year of monthly-schedule rows.
            _commandCollection = new SqlCommand[5];
            // Truncates to midnight of the same local day, and the next step converts that back to
            // UTC; for a local time of 14:30 at UTC+2 the stored value is 22:00 UTC of the
            // previous day.
            DateTime daily = new DateTime(dtLocal.Year, dtLocal.Month, dtLocal.Day, 0, 0, 0, DateTimeKind.Local);
            DateTime dtTmp = daily.ToUniversalTime();
            _commandCollection[0] = new SqlCommand();
            _commandCollection[0].Connection = this.Connection;
            string sSelect = @"SELECT ElementID, ScheduleName, MeterName, MType, AtTime, Season, TOU, "
                      + "Area, Zone, Region, Quality, ImpMWhTotal, ExpMWhTotal, ImpMaxMWh, ExpMaxMWh, "
                      + "ImpOnMWh, ExpOnMWh, ImpMidMWh, ExpMidMWh, ImpOffMWh, ExpOffMWh, ImpNoTOU, "
                      + "ExpNoTOU, MaxMWD, OnMWD, OffMWD, MWDNoTOU, ImpMaxMWh_ACCUM, ExpMaxMWh_ACCUM, "
                      + "ImpOnMWh_ACCUM, ExpOnMWh_ACCUM, ImpMidMWh_ACCUM, ExpMidMWh_ACCUM, ImpOffMWh_ACCUM, "
                      + "ExpOffMWh_ACCUM, MaxMWD_DMD, OnMWD_DMD, OffMWD_DMD, MVarD, IncrementalCost, "
                      + "MaxDemandCost, OnDemandCost, OffDemandCost, DailyBaseCost, ImpWheelingCost, "
                      + "ExpWheelingCost, MvarDCost, ImpPFCost, ExpPFCost, FuelCost, TariffCost, ImpMWhCost, "
                      + "ExpMWhCost, ImpUD1Cost, ExpUD1Cost, UD2Cost, UD3Cost, HourlyAdderCost, ScheduleType, "
                      + "ScheduleModel, UD_VA1, UD_VA2, UD_VA3, UD_VA4, UD_VA5 FROM dbo.EASummary";

            // The "s" format with the invariant culture writes yyyy-MM-ddTHH:mm:ss whatever the
            // thread culture is, which the CAST to smalldatetime parses; smalldatetime rounds the
            // value to the nearest minute.
            string cTmp = string.Format("{0} WHERE AtTime = CAST('{1}' AS smalldatetime) AND ScheduleName = '{2}'",
                                    sSelect, dtTmp.ToString("s", DateTimeFormatInfo.InvariantInfo), _DailySummaryId);

            _commandCollection[0].CommandText = cTmp;
            _commandCollection[0].CommandType = CommandType.Text;

            _commandCollection[1] = new SqlCommand();
            _commandCollection[1].Connection = this.Connection;
            cTmp = string.Format("{0} WHERE AtTime = CAST('{1}' AS smalldatetime) AND ScheduleName = '{2}'",
                             sSelect, dtTmp.ToString("s", DateTimeFormatInfo.InvariantInfo), _WeeklySummaryId);

            _commandCollection[1].CommandText = cTmp;
            _commandCollection[1].CommandType = CommandType.Text;

            _commandCollection[2] = new SqlCommand();
            _commandCollection[2].Connection = this.Connection;
            // The monthly and yearly lookups use _datetime as passed, not the local-midnight
            // instant used by the daily and weekly ones.
            cTmp = string.Format("{0} WHERE AtTime = CAST('{1}' AS smalldatetime) AND ScheduleName = '{2}'",
                             sSelect, _datetime.ToString("s", DateTimeFormatInfo.InvariantInfo), _MonthlySummaryId);

            _commandCollection[2].CommandText = cTmp;
            _commandCollection[2].CommandType = CommandType.Text;

            _commandCollection[3] = new SqlCommand();
            _commandCollection[3].Connection = this.Connection;
            cTmp = string.Format("{0} WHERE AtTime = CAST('{1}' AS smalldatetime) AND ScheduleName = '{2}'",
                             sSelect, _datetime.ToString("s", DateTimeFormatInfo.InvariantInfo), _YearlySummaryId);

            _commandCollection[3].CommandText = cTmp;
            _commandCollection[3].CommandType = CommandType.Text;

            _commandCollection[4] = new SqlCommand();
            _commandCollection[4].Connection = this.Connection;
            // The window runs from _datetime inclusive to the same instant one calendar year later
            // exclusive, so a row stamped exactly one year on falls outside it.
            dtTmp = _datetime.AddYears(1);
            cTmp = string.Format(
                "{0} WHERE ScheduleName = '{1}' AND AtTime >= CAST('{2}' AS smalldatetime) AND AtTime < CAST('{3}' AS smalldatetime)",
                sSelect, _MonthlySummaryId,
                _datetime.ToString("s", DateTimeFormatInfo.InvariantInfo),
                dtTmp.ToString("s", DateTimeFormatInfo.InvariantInfo)
                );
            _commandCollection[4].CommandText = cTmp;
            _commandCollection[4].CommandType = CommandType.Text;
        }

        /// <summary>
        /// Binds the command to the Connection property, which creates the connection on first use
        /// if none exists yet.
        /// </summary>
        private SqlCommand NewCommand(string commandText) {
            var cmd = new SqlCommand() {
                Connection = Connection,
                CommandText = commandText,
                CommandType = CommandType.Text
            };

            return cmd;
        }


        private void InitCommandCollection(DateTime dtOther, bool getClosest) {

            // Indexes 0 to 3 return raw rows of the daily, weekly, monthly and yearly schedules
            // inside the date range. Indexes 4 to 7 return one aggregated row per group for the
            // same four schedules.
            int nCmds = 8;
            _commandCollection = new SqlCommand[nCmds];

            string top = string.Empty;
            // dateRangeSQL feeds the raw queries and dateRange feeds the aggregated ones;
            // DefaultValues builds both from _datetime and dtOther.
            string dateRangeSQL = DefaultValues.GetDateSQL("AtTime", _datetime, dtOther);
            string dateRange = DefaultValues.GetDateRange("AtTime", _datetime, dtOther);
            // getClosest prefixes only the raw queries with TOP(1) WITH TIES and swaps in the
            // inclusive date clause; the aggregated commands at indexes 4 to 7 stay the same.
            if (getClosest) {
                top = "TOP(1) WITH TIES";
                dateRangeSQL = DefaultValues.GetInclusiveDateSQL("AtTime", _datetime, dtOther);
            }

            string sSelect = string.Format("SELECT {0} {1} FROM {2}", top, _SelectColumns, _TableName);

            // nCmds is reused here as the array index, counting from 0 to 3.
            nCmds = 0;
            string cTmp = string.Format(WhereScheduleAnd,
                                    sSelect, _DailySummaryId, dateRangeSQL);

            _commandCollection[nCmds] = NewCommand(cTmp);

            nCmds++;
            cTmp = string.Format(WhereScheduleAnd,
                             sSelect, _WeeklySummaryId, dateRangeSQL);
            _commandCollection[nCmds] = NewCommand(cTmp);

            nCmds++;
            cTmp = string.Format(WhereScheduleAnd,
                             sSelect, _MonthlySummaryId, dateRangeSQL);
            _commandCollection[nCmds] = NewCommand(cTmp);

            nCmds++;
            cTmp = string.Format(WhereScheduleAnd,
                             sSelect, _YearlySummaryId, dateRangeSQL);
            _commandCollection[nCmds] = NewCommand(cTmp);


            #region first Command
            // Each group collapses into one row. Energy and cost columns are summed, while AtTime,
            // Quality, the totals, the demand values and DailyBaseCost take their maximum, so
            // AtTime reports the latest row in the range. Columns left out of this select, such as
            // the _ACCUM values, ScheduleType, ScheduleModel and UD_VA1 to UD_VA5, are not
            // returned by indexes 4 to 7.
            StringBuilder sbCmd = new StringBuilder();
            sbCmd.Append("SELECT ElementID, ScheduleName, MeterName, MType, max(AtTime) as AtTime, Season, TOU, Area, Zone, Region, ");
            sbCmd.Append("max(Quality) as Quality, max(ImpMWhTotal) as ImpMWhTotal, max(ExpMWhTotal) as ExpMWhTotal, ");
            sbCmd.Append("sum(ImpMaxMWh) as ImpMaxMWh, sum(ImpOnMWh) as ImpOnMWh, sum(ImpMidMWh) as ImpMidMWh, sum(ImpOffMWh) as ImpOffMWh, sum(ImpNoTOU) as ImpNoTOU, ");
            sbCmd.Append("sum(ExpMaxMWh) as ExpMaxMWh, sum(ExpOnMWh) as ExpOnMWh, sum(ExpMidMWh) as ExpMidMWh, sum(ExpOffMWh) as ExpOffMWh, sum(ExpNoTOU) as ExpNoTOU, ");
            sbCmd.Append("max(MaxMWD) as MaxMWD, max(OnMWD) as OnMWD, max(OffMWD) as OffMWD, max(MWDNoTOU) as MWDNoTOU, ");

            sbCmd.Append("max(MaxMWD_DMD) as MaxMWD_DMD, max(OnMWD_DMD) as OnMWD_DMD, max(OffMWD_DMD) as OffMWD_DMD, max(MVarD) as MVarD, ");

            sbCmd.Append("sum(IncrementalCost) as IncrementalCost, sum(MaxDemandCost) as MaxDemandCost, sum(OnDemandCost) as OnDemandCost, ");
            sbCmd.Append("sum(OffDemandCost) as OffDemandCost, max(DailyBaseCost) as DailyBaseCost, ");
            sbCmd.Append("sum(ImpWheelingCost) as ImpWheelingCost, sum(ImpMWhCost) as ImpMWhCost, ");
            sbCmd.Append("sum(ExpWheelingCost) as ExpWheelingCost, sum(ExpMWhCost) as ExpMWhCost, ");
            sbCmd.Append("sum(MvarDCost) as MvarDCost, sum(ImpPFCost) as ImpPFCost, sum(ExpPFCost) as ExpPFCost, sum(TariffCost) as TariffCost, ");
            sbCmd.Append("sum(FuelCost) as FuelCost, sum(ImpUD1Cost) as ImpUD1Cost, sum(UD2Cost) as UD2Cost, sum(UD3Cost) as UD3Cost, sum(HourlyAdderCost) as HourlyAdderCost, ");
            sbCmd.AppendFormat("sum(ExpUD1Cost) as ExpUD1Cost FROM {0} ", _TableName);

            string sAggregateSelect = sbCmd.ToString();

            // The index is set explicitly, so the aggregated commands sit in the four slots after
            // the raw ones.
            nCmds = 4;
            cTmp = string.Format(WhereScheduleAndGroup,
                                  sAggregateSelect, _DailySummaryId, dateRange);
            _commandCollection[nCmds] = NewCommand(cTmp);

            nCmds = 5;
            cTmp = string.Format(WhereScheduleAndGroup,
                                  sAggregateSelect, _WeeklySummaryId, dateRange);
            _commandCollection[nCmds] = NewCommand(cTmp);

            nCmds = 6;
            cTmp = string.Format(WhereScheduleAndGroup,
                         sAggregateSelect, _MonthlySummaryId, dateRange);
            _commandCollection[nCmds] = NewCommand(cTmp);

            nCmds = 7;
            cTmp = string.Format(WhereScheduleAndGroup,
                         sAggregateSelect, _YearlySummaryId, dateRange);
            _commandCollection[nCmds] = NewCommand(cTmp);
            #endregion

        }

        #region Result sets
        /// <summary>
        /// Read-only access to the same column list and table name that the queries and the adapter
        /// use.
        /// </summary>
        public static string SelectColumns { get { return _SelectColumns; } }
        public static string TableName { get { return _TableName; } }
        #endregion

        #region Fill Methods
        /// <summary>
        /// Reads into the caller's table through command 0: the single daily lookup in the
        /// five-command set, or the raw daily range in the eight-command set. When ClearBeforeFill
        /// is true, existing rows are removed first; otherwise fetched rows are added to what is
        /// already there. Returns the count of rows the adapter added or refreshed.
        /// </summary>
        public int Fill(EAYearlySummaryDataTable dataTable) {
            Adapter.SelectCommand = this.CommandCollection[0];
            if ((this.ClearBeforeFill == true)) {
                dataTable.Clear();
            }
            int returnValue = this.Adapter.Fill(dataTable);
            return returnValue;
        }

        /// <summary>
        /// kind is the command index. A value at or past the end returns null, and a negative value
        /// throws when the array is indexed. Each call fills a new table, so ClearBeforeFill has no
        /// effect here, and SelectCommand stays set to the last command used.
        /// </summary>
        public virtual EAYearlySummaryDataTable GetData(int kind) {
            if (kind >= _commandCollection.Length)
                return null;
            Adapter.SelectCommand = this.CommandCollection[kind];
            EAYearlySummaryDataTable dataTable = new EAYearlySummaryDataTable();
            Adapter.Fill(dataTable);
            return dataTable;
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// The update methods hand rows to the adapter from DefaultValues.CreateAdapter and use
        /// whatever insert, update and delete commands it carries, returning the count of rows it
        /// reports as changed.
        /// </summary>
        public int Update(EAYearlySummaryDataTable dataTable) {
            return Adapter.Update(dataTable);
        }

        public virtual int Update(DataRow dataRow) {
            // Wraps the single row in a one-element array so it goes through the same array path
            // of SqlDataAdapter.Update.
            return Adapter.Update(new DataRow[] { dataRow });
        }

        public virtual int Update(DataRow[] dataRows) {
            return Adapter.Update(dataRows);
        }
        #endregion
    }
}
