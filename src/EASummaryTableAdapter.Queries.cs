/*
 * Loads rows of dbo.EASummary into EASummaryDataTable instances and writes changes back through
 * the shared Adapter. InitConnection builds the connection from _cs, and InitCommandCollection
 * then prepares one SELECT per section, taking this.Connection for each: index 0 queries Period
 * and the later indexes query PreviousPeriod values. Fill and GetData(int) reuse those prepared
 * commands. The per-device, per-day and free-text queries build their own command and point
 * Adapter.SelectCommand at it, so each call replaces whatever select the adapter held. Every query
 * method except Fill and GetData(string) catches exceptions, writes them to Trace and returns
 * null.
 */
namespace ZentaRa {
    using System;
    using System.CodeDom.Compiler;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    
    
    public partial class EASummaryTableAdapter {

		#region Init
		/// <summary>
		///Initialize connection instance.
		///</summary>
		private void InitConnection()
        {
            _connection = new SqlConnection();

            // The connection string is copied once from _cs. Later changes to _cs.ConnectionString
            // do not reach this connection.
            _connection.ConnectionString = _cs.ConnectionString;
		}

		/// <summary>
		///Initialize command collection array.
		///</summary>
		private void InitCommandCollection()
        {
            // The array length is LocalSection. Every slot filled below shares this.Connection,
            // and the slots differ only in the Period value appended to the text.
            _commandCollection = new System.Data.SqlClient.SqlCommand[LocalSection];

            #region DataSource Section = 1

            // Slot 0 holds the current Period. In every slot, rows whose ScheduleName is the
            // literal '<ScheduleSum>' are left out.
            int command = 0;
            _commandCollection[command] = new System.Data.SqlClient.SqlCommand();
            _commandCollection[command].Connection = this.Connection;
            string sqlCommand = "SELECT ElementID, ScheduleName, Period, MeterName, MType, AtTime, Season, TOU, Area, Zone, Region, Quality, C0Plus, C0Minus, C1Plus, C1Minus, ImpMWhTotal, ExpMWhTotal, ImpMaxMWh, ExpMaxMWh, ImpOnMWh, ExpOnMWh, ImpMidMWh, ExpMidMWh, ImpOffMWh, ExpOffMWh, ImpNoTOU, ExpNoTOU, MaxMWD, OnMWD, OffMWD, MWDNoTOU, ImpMaxMWh_ACCUM, ExpMaxMWh_ACCUM, ImpOnMWh_ACCUM, ExpOnMWh_ACCUM, ImpMidMWh_ACCUM, ExpMidMWh_ACCUM, ImpOffMWh_ACCUM, ExpOffMWh_ACCUM, MaxMWD_DMD, OnMWD_DMD, OffMWD_DMD, MVarD, IncrementalCost, MaxDemandCost, OnDemandCost, OffDemandCost, DailyBaseCost, ImpWheelingCost, ExpWheelingCost, MvarDCost, ImpPFCost, ExpPFCost, FuelCost, TariffCost, ImpMWhCost, ExpMWhCost, ImpUD1Cost, ExpUD1Cost, UD2Cost, UD3Cost, HourlyAdderCost, ScheduleType, ScheduleModel, UD_VA1, UD_VA2, UD_VA3, UD_VA4, UD_VA5 FROM dbo.EASummary WHERE ScheduleName <> '<ScheduleSum>' AND Period=";
            // Period is appended unquoted right after "Period=". The same prefix in sqlCommand is
            // reused by the later slots.
            string WhereCommand = string.Format("{0}{1}", sqlCommand, Period);
            _commandCollection[command].CommandText = WhereCommand;
            _commandCollection[command].CommandType = System.Data.CommandType.Text;

            #endregion

            #region DataSource Section = 4

            // The blocks run in the order of their checks, and each one takes the next index. With
            // LocalSection 4 this block fills slot 1 and the next two fill slots 2 and 3. With
            // LocalSection 3 only the last two blocks run, filling slots 1 and 2.
            if (LocalSection >= 4)
            {
                ++command;
                _commandCollection[command] = new System.Data.SqlClient.SqlCommand();
                _commandCollection[command].Connection = this.Connection;
                // PreviousPeriod receives the slot index, not the section number in the region
                // label.
                WhereCommand = string.Format("{0}{1}", sqlCommand, PreviousPeriod(command));
                _commandCollection[command].CommandText = WhereCommand;
                _commandCollection[command].CommandType = System.Data.CommandType.Text;
            }

            #endregion

            #region DataSource Section = 3

            if (LocalSection >= 3)
            {
                ++command;
                _commandCollection[command] = new System.Data.SqlClient.SqlCommand();
                _commandCollection[command].Connection = this.Connection;
                WhereCommand = string.Format("{0}{1}", sqlCommand, PreviousPeriod(command));
                _commandCollection[command].CommandText = WhereCommand;
                _commandCollection[command].CommandType = System.Data.CommandType.Text;
            }

            #endregion

            #region DataSource Section = 2

            if (LocalSection >= 2)
            {
                ++command;
                _commandCollection[command] = new System.Data.SqlClient.SqlCommand();
                _commandCollection[command].Connection = this.Connection;
                WhereCommand = string.Format("{0}{1}", sqlCommand, PreviousPeriod(command));
                _commandCollection[command].CommandText = WhereCommand;
                _commandCollection[command].CommandType = System.Data.CommandType.Text;
            }
            #endregion
		}

		#region Fill
		/// <summary>
		/// Runs the slot-0 command into the caller's table and returns the row count the adapter
		/// reports. Rows are appended unless ClearBeforeFill is true. Exceptions are not caught
		/// here.
		/// </summary>
		public virtual int Fill(EASummaryDataTable dataTable) {
            this.Adapter.SelectCommand = this.CommandCollection[0];
            if ((this.ClearBeforeFill == true)) {
                dataTable.Clear();
            }
            // MyTime is stamped before filling, so the table carries _datetime even when no rows
            // come back.
            dataTable.MyTime = _datetime;
            int returnValue = this.Adapter.Fill(dataTable);
            return returnValue;
        }

        #endregion
		
		/// <summary>
		/// Returns null both for a section index outside 0..Length-1 and for any failure during the
		/// fill, so the result alone does not tell the two apart. For example, with LocalSection 3,
		/// sec 3 returns null without running a query.
		/// </summary>
		public virtual EASummaryDataTable GetData(int sec) 
        {
            if (sec >= _commandCollection.Length || sec < 0)
                return null;

            EASummaryDataTable _DataTable = null;

            try
            {
                this.Adapter.SelectCommand = this.CommandCollection[sec];
                _DataTable = new EASummaryDataTable();
                _DataTable.MyTime = _datetime;
                // MySection records which command slot produced the rows.
                _DataTable.MySection = Convert.ToInt16(sec);
                Adapter.Fill(_DataTable);
            }
            catch (Exception exp)
            {
                Trace.WriteLine(exp.Message);
                _DataTable = null;
            }

            return _DataTable;
        }

		public virtual EASummaryDataTable GetDataPerDevice(string device)
        {
            // Cloning slot 0 carries over its connection and command type. The text and parameters
            // are then replaced on the clone, so slot 0 itself is left unchanged.
            SqlCommand _sqlSummaryCommand = CommandCollection[0].Clone();

            // Unlike the slot-0 text, this query does not exclude '<ScheduleSum>' rows, so rows
            // with that ScheduleName are returned too.
            string sqlCommand = "SELECT ElementID, ScheduleName, Period, MeterName, MType, AtTime, Season, TOU, Area, Zone, Region, Quality, C0Plus, C0Minus, C1Plus, C1Minus, ImpMWhTotal, ExpMWhTotal, ImpMaxMWh, ExpMaxMWh, ImpOnMWh, ExpOnMWh, ImpMidMWh, ExpMidMWh, ImpOffMWh, ExpOffMWh, ImpNoTOU, ExpNoTOU, MaxMWD, OnMWD, OffMWD, MWDNoTOU, ImpMaxMWh_ACCUM, ExpMaxMWh_ACCUM, ImpOnMWh_ACCUM, ExpOnMWh_ACCUM, ImpMidMWh_ACCUM, ExpMidMWh_ACCUM, ImpOffMWh_ACCUM, ExpOffMWh_ACCUM, MaxMWD_DMD, OnMWD_DMD, OffMWD_DMD, MVarD, IncrementalCost, MaxDemandCost, OnDemandCost, OffDemandCost, DailyBaseCost, ImpWheelingCost, ExpWheelingCost, MvarDCost, ImpPFCost, ExpPFCost, FuelCost, TariffCost, ImpMWhCost, ExpMWhCost, ImpUD1Cost, ExpUD1Cost, UD2Cost, UD3Cost, HourlyAdderCost, ScheduleType, ScheduleModel, UD_VA1, UD_VA2, UD_VA3, UD_VA4, UD_VA5 FROM dbo.EASummary WHERE Period=";

            string WhereCommand = string.Format("{0}{1} AND ElementID=@ElementID", sqlCommand, Period);

            _sqlSummaryCommand.CommandText = WhereCommand;
            // Parameters copied by Clone are dropped before the single @ElementID value is added.
            // A null device is sent as an empty string rather than DBNull.
            _sqlSummaryCommand.Parameters.Clear();
            _sqlSummaryCommand.Parameters.AddWithValue("@ElementID", device ?? string.Empty);
            EASummaryDataTable _DataTable = null;

            try
            {
                Adapter.SelectCommand = _sqlSummaryCommand;
                _DataTable = new EASummaryDataTable();
                _DataTable.MyTime = _datetime;
                // MySection is fixed at 0 because this query uses the current Period.
                _DataTable.MySection = 0;
                Adapter.Fill(_DataTable);
            }
            catch (Exception exp)
            {
                Trace.WriteLine(exp.Message);
                _DataTable = null;
            }

            return _DataTable;
        }

        /// <summary>
        /// Loads one calendar day of rows for the period that GetDateTimePeriod derives from time.
        /// When rows come back, it hands out a SqlDependency built on the same command. The ref
        /// argument is reset to null first, so it stays null on an empty result or a failure.
        /// </summary>
        public EASummaryDataTable GetData(DateTime time, ref SqlDependency currentDependency)
        {
            currentDependency = null;
            SqlCommand _sqlSummaryCommand = new SqlCommand();
            // Adapter.SelectCommand is swapped before the text is set, and the adapter keeps this
            // command after the call returns.
            Adapter.SelectCommand = _sqlSummaryCommand; 
            _sqlSummaryCommand.Connection = Connection;

            string sqlCommand = "SELECT ElementID, ScheduleName, Period, MeterName, MType, AtTime, Season, TOU, Area, Zone, Region, Quality, C0Plus, C0Minus, C1Plus, C1Minus, ImpMWhTotal, ExpMWhTotal, ImpMaxMWh, ExpMaxMWh, ImpOnMWh, " +
                "ExpOnMWh, ImpMidMWh, ExpMidMWh, ImpOffMWh, ExpOffMWh, ImpNoTOU, ExpNoTOU, MaxMWD, OnMWD, OffMWD, MWDNoTOU, ImpMaxMWh_ACCUM, " +
                "ExpMaxMWh_ACCUM, ImpOnMWh_ACCUM, ExpOnMWh_ACCUM, ImpMidMWh_ACCUM, ExpMidMWh_ACCUM, ImpOffMWh_ACCUM, ExpOffMWh_ACCUM, " +
                "MaxMWD_DMD, OnMWD_DMD, OffMWD_DMD, MVarD, IncrementalCost, MaxDemandCost, OnDemandCost, OffDemandCost, DailyBaseCost, " +
                "ImpWheelingCost, ExpWheelingCost, MvarDCost, ImpPFCost, ExpPFCost, FuelCost, TariffCost, ImpMWhCost, ExpMWhCost, ImpUD1Cost, " +
                "ExpUD1Cost, UD2Cost, UD3Cost, HourlyAdderCost, ScheduleType, ScheduleModel, UD_VA1, UD_VA2, UD_VA3, UD_VA4, UD_VA5 " + 
                "FROM dbo.EASummary WHERE Period={0} AND ScheduleName<>'<ScheduleSum>' AND AtTime >= CAST('{1}' AS smalldatetime) AND AtTime < CAST('{2}' AS smalldatetime)";
            
            // time.Date drops the time of day, so the window runs from midnight of that day up to,
            // but not including, the next midnight. A time of 23:59 and one of 00:00 on the same
            // day give the same window.
            DateTime _dt = time.Date;
            
            // The "s" format with invariant info yields yyyy-MM-ddTHH:mm:ss whatever the current
            // culture is, and that text is passed to the CAST to smalldatetime. {0} takes
            // GetDateTimePeriod's result unquoted.
            string WhereCommand = string.Format(sqlCommand, GetDateTimePeriod(time), _dt.ToString("s", System.Globalization.DateTimeFormatInfo.InvariantInfo), _dt.AddDays(1).ToString("s", System.Globalization.DateTimeFormatInfo.InvariantInfo));
            
            _sqlSummaryCommand.CommandText = WhereCommand;
            _sqlSummaryCommand.CommandType = System.Data.CommandType.Text;

            EASummaryDataTable _DataTable = new EASummaryDataTable();
            _DataTable.MyTime = time;
            // MySection is derived from time by GetHourSection rather than from a command slot.
            _DataTable.MySection = GetHourSection(time);
           
            try
            {
                Adapter.Fill(_DataTable);

                // A dependency is created only when at least one row was read.
                if (0 < _DataTable.Rows.Count)
                {
                    currentDependency = new SqlDependency(_sqlSummaryCommand);
                }
            }
            catch (Exception exp)
            {
                Trace.WriteLine(exp.Message);
                _DataTable = null;
            }

            return _DataTable;
        }

        /// <summary>
        /// Runs caller-supplied SQL text as is. There is no exception handling and no MySection
        /// value, so failures propagate to the caller and an empty table is still returned.
        /// </summary>
        public virtual EASummaryDataTable GetData(string queryString)
        {
            Adapter.SelectCommand = new SqlCommand(queryString, Connection);
            EASummaryDataTable _DataTable = new EASummaryDataTable();
            _DataTable.MyTime = _datetime;
            Adapter.Fill(_DataTable);
            return _DataTable;
        }

        #endregion

        public static string GroupByAggregateColumns { get { return _GroupByAggregateColumns; } }

        /// <summary>
        /// The list is built on first read and cached in _SelectAggregateColumns. A null or empty
        /// cached value counts as not yet built.
        /// </summary>
        public static string SelectAggregateColumns 
        { 
            get
            {
                if (string.IsNullOrEmpty(_SelectAggregateColumns))
                {
                    StringBuilder sqlCommand = new StringBuilder();

                    // ElementID, ScheduleName, MeterName, MType, Season, TOU, Area, Zone and
                    // Region stay unaggregated, so any GROUP BY used with this list must name
                    // them. Period and AtTime take their maximum.
                    sqlCommand.Append("ElementID, ScheduleName, max(Period) as Period, MeterName, MType, max(AtTime) as AtTime, Season, TOU, Area, Zone, Region, ");

                    sqlCommand.Append("max(Quality) as Quality, max(C0Plus) as C0Plus, max(C0Minus) as C0Minus, max(C1Plus) as C1Plus, max(C1Minus) as C1Minus, ");
                    sqlCommand.Append("max(ImpMWhTotal) as ImpMWhTotal, max(ExpMWhTotal) as ExpMWhTotal, ");

                    // Interval energy columns are summed across the grouped rows. Totals, _ACCUM
                    // counters and demand values take the maximum instead. For example, three rows
                    // with ImpOnMWh 2, 3 and 1 give 6, while MaxMWD 4, 7 and 5 give 7.
                    sqlCommand.Append("sum(ImpMaxMWh) as ImpMaxMWh, sum(ImpOnMWh) as ImpOnMWh, sum(ImpMidMWh) as ImpMidMWh, sum(ImpOffMWh) as ImpOffMWh, sum(ImpNoTOU) as ImpNoTOU, ");
                    sqlCommand.Append("sum(ExpMaxMWh) as ExpMaxMWh, sum(ExpOnMWh) as ExpOnMWh, sum(ExpMidMWh) as ExpMidMWh, sum(ExpOffMWh) as ExpOffMWh, sum(ExpNoTOU) as ExpNoTOU, ");
                    sqlCommand.Append("max(MaxMWD) as MaxMWD, max(OnMWD) as OnMWD, max(OffMWD) as OffMWD, max(MWDNoTOU) as MWDNoTOU, ");
                    
                    sqlCommand.Append("max(ImpMaxMWh_ACCUM) as ImpMaxMWh_ACCUM, max(ExpMaxMWh_ACCUM) as ExpMaxMWh_ACCUM, max(ImpOnMWh_ACCUM) as ImpOnMWh_ACCUM, max(ExpOnMWh_ACCUM) as ExpOnMWh_ACCUM, ");
                    sqlCommand.Append("max(ImpMidMWh_ACCUM) as ImpMidMWh_ACCUM, max(ExpMidMWh_ACCUM) as ExpMidMWh_ACCUM, max(ImpOffMWh_ACCUM) as ImpOffMWh_ACCUM, max(ExpOffMWh_ACCUM) as ExpOffMWh_ACCUM, ");
                    
                    sqlCommand.Append("max(MaxMWD_DMD) as MaxMWD_DMD, max(OnMWD_DMD) as OnMWD_DMD, max(OffMWD_DMD) as OffMWD_DMD, max(MVarD) as MVarD, ");
                    
                    sqlCommand.Append("sum(IncrementalCost) as IncrementalCost, sum(MaxDemandCost) as MaxDemandCost, sum(OnDemandCost) as OnDemandCost, ");
                    // DailyBaseCost takes the maximum while the other costs are summed, so a value
                    // repeated on every row is counted once: 10 on each of three rows gives 10,
                    // not 30.
                    sqlCommand.Append("sum(OffDemandCost) as OffDemandCost, max(DailyBaseCost) as DailyBaseCost, ");
                    sqlCommand.Append("sum(ImpWheelingCost) as ImpWheelingCost, sum(ImpMWhCost) as ImpMWhCost, ");
                    sqlCommand.Append("sum(ExpWheelingCost) as ExpWheelingCost, sum(ExpMWhCost) as ExpMWhCost, ");
                    sqlCommand.Append("sum(MvarDCost) as MvarDCost, sum(ImpPFCost) as ImpPFCost, sum(ExpPFCost) as ExpPFCost, sum(TariffCost) as TariffCost, ");
                    sqlCommand.Append("sum(FuelCost) as FuelCost, sum(ImpUD1Cost) as ImpUD1Cost, sum(ExpUD1Cost) as ExpUD1Cost, sum(UD2Cost) as UD2Cost, sum(UD3Cost) as UD3Cost, ");
                    // The list ends without a trailing comma, so FROM can follow it directly.
                    // ScheduleType, ScheduleModel and the UD_VA columns are not part of it.
                    sqlCommand.Append("sum(HourlyAdderCost) as HourlyAdderCost ");

                    // The assignment caches the built text and returns it in one step.
                    return _SelectAggregateColumns = sqlCommand.ToString();
                }
                else
                {
                    return _SelectAggregateColumns;
                }
            }
        }

        public static string SelectColumns { get { return _SelectColumns; } }

        public static string TableName { get { return _TableName; } }

      #region Update
      /// <summary>
      /// Each Update overload hands rows to Adapter.Update, which applies the adapter's insert,
      /// update or delete command according to each row's RowState and returns the number of rows
      /// affected.
      /// </summary>
      public virtual int Update(EASummaryDataTable dataTable) {
			return this.Adapter.Update(dataTable);
		}
		
		/// <summary>
		/// A single row is wrapped in a one-element array to reach the adapter's array overload.
		/// </summary>
		public virtual int Update(System.Data.DataRow dataRow) {
			return this.Adapter.Update(new System.Data.DataRow[] {
						dataRow});
		}
		
		public virtual int Update(System.Data.DataRow[] dataRows) {
			return this.Adapter.Update(dataRows);
		}
		#endregion

    }
}
