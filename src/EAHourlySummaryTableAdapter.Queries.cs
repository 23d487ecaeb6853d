/*
 * Builds the SQL SELECT texts that read dbo.EASummary rows and runs them through one shared
 * SqlDataAdapter. Each constructor calls one of the two InitCommandCollection overloads, which
 * fills _commandCollection with ready commands. Times are written into the SQL text as literals,
 * so reading another time needs a new adapter. Fill always runs command 0 into the caller's table,
 * GetData runs the command at a given index into a new table, and the Update overloads send row
 * changes back through the same adapter.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace ZentaRa {
	public partial class EAHourlySummaryTableAdapter {

		/// <summary>
		/// The database is chosen by replacing every occurrence of the text ETSnapshot in the
		/// configured connection string with _databaseName; a connection string without that text
		/// is used unchanged.
		/// </summary>
		private void InitConnection() {
			_connection = new System.Data.SqlClient.SqlConnection();
			this._connection.ConnectionString = _cs.ConnectionString.Replace("ETSnapshot", _databaseName);
		}

		private void InitCommandCollection() {
			this._commandCollection = new System.Data.SqlClient.SqlCommand[7];
			_commandCollection[0] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[0].Connection = this.Connection;

			var sqlString = "SELECT " + _SelectColumns + " FROM " + _TableName;
			// Times go into the SQL as invariant sortable text cast to smalldatetime, which holds
			// whole minutes only. Command 0 returns every row from _datetime on except monthly sum
			// and monthly start rows, so both hourly sums and plain schedule rows come back.
			var whereDate = string.Format("WHERE AtTime >= CAST('{0}' AS smalldatetime) AND ScheduleName <> '__MONTHLY-SUM' AND ScheduleName <> '__MONTHLY-INIT'", this._datetime.ToString("s", DateTimeFormatInfo.InvariantInfo));
			var csql = string.Format("{0} {1}", sqlString, whereDate);

			_commandCollection[0].CommandText = csql;
			_commandCollection[0].CommandType = System.Data.CommandType.Text;

			_commandCollection[1] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[1].Connection = this.Connection;
			// _lastmonth picks the hourly-sum window: 1 reads rows before _datetime, and -1 reads
			// rows from _datetime on. Any other value leaves csql holding command 0's text, so
			// command 1 then repeats command 0.
			if (_lastmonth == 1) {
				csql = string.Format("{0} WHERE ScheduleName = '__HOURLY-SUM' AND AtTime < CAST('{1}' AS smalldatetime)",
					sqlString, this._datetime.AddSeconds(1).ToString("s", DateTimeFormatInfo.InvariantInfo));
			} else if (_lastmonth == -1) {
				csql = string.Format("{0} WHERE ScheduleName = '__HOURLY-SUM' AND AtTime >= CAST('{1}' AS smalldatetime)",
					sqlString, this._datetime.ToString("s", DateTimeFormatInfo.InvariantInfo));
			}
			_commandCollection[1].CommandText = csql;
			_commandCollection[1].CommandType = System.Data.CommandType.Text;

			_commandCollection[2] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[2].Connection = this.Connection;
			// Command 2 has no time bound and returns every monthly sum row in the table.
			whereDate = "WHERE ScheduleName = '__MONTHLY-SUM'";
			csql = string.Format("{0} {1}", sqlString, whereDate);
			_commandCollection[2].CommandText = csql;
			_commandCollection[2].CommandType = System.Data.CommandType.Text;

			_commandCollection[3] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[3].Connection = this.Connection;
			// Commands 3 and 4 cover whole local days. _datetime is turned into local time and cut
			// back to that day's midnight. The new DateTime has Kind Unspecified, so
			// ToUniversalTime treats it as local. For example, at UTC+2 a local day starting at
			// 00:00 becomes a range starting at 22:00 UTC the day before.
			var tm2 = this._datetime.ToLocalTime();
			var tmstart2 = new DateTime(tm2.Year, tm2.Month, tm2.Day, 0, 0, 0);
			// AddHours on an Unspecified time is wall-clock arithmetic, so the end is the next
			// local midnight. On a daylight-saving change day the UTC range is therefore 23 or 25
			// hours long.
			var tmend2 = tmstart2.AddHours(24);
			csql = string.Format("{0} WHERE ScheduleName = '__HOURLY-SUM' AND AtTime >= CAST('{1}' AS smalldatetime) AND AtTime < CAST('{2}' AS smalldatetime)",
					sqlString, tmstart2.ToUniversalTime().ToString("s", DateTimeFormatInfo.InvariantInfo), tmend2.ToUniversalTime().ToString("s", DateTimeFormatInfo.InvariantInfo));
			_commandCollection[3].CommandText = csql;
			_commandCollection[3].CommandType = System.Data.CommandType.Text;

			_commandCollection[4] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[4].Connection = this.Connection;
			var tm = this._datetime.ToLocalTime();
			var tmstart = new DateTime(tm.Year, tm.Month, tm.Day, 0, 0, 0);
			// Command 4 covers seven local days, starting at the local midnight of _datetime's
			// day.
			var tmend = tmstart.AddDays(7);
			csql = string.Format("{0} WHERE ScheduleName = '__HOURLY-SUM' AND AtTime >= CAST('{1}' AS smalldatetime) AND AtTime < CAST('{2}' AS smalldatetime)",
					sqlString, tmstart.ToUniversalTime().ToString("s", DateTimeFormatInfo.InvariantInfo), tmend.ToUniversalTime().ToString("s", DateTimeFormatInfo.InvariantInfo));
			_commandCollection[4].CommandText = csql;
			_commandCollection[4].CommandType = System.Data.CommandType.Text;
		}

		/// <summary>
		/// Builds ten commands around _datetime and dtOther. Commands 0 to 4 and 7 take their date
		/// condition from DefaultValues.GetDateSQL, while the aggregate commands 8 and 9 use
		/// DefaultValues.GetDateRange.
		/// </summary>
		private void InitCommandCollection(DateTime dtOther, Boolean getClosest) {
			this._commandCollection = new System.Data.SqlClient.SqlCommand[10];
			_commandCollection[0] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[0].Connection = this.Connection;
			var topSql = string.Empty;
			var datetimeWhereSql = DefaultValues.GetDateSQL("AtTime", this._datetime, dtOther);
			var datetimeRange = DefaultValues.GetDateRange("AtTime", this._datetime, dtOther);
			// With getClosest set, every command built from sqlString (0 to 4, 6 and 7) gets the
			// TOP(1) WITH TIES prefix. In that case commands 0 to 4 and 7 also use
			// DefaultValues.GetInclusiveDateSQL as their date condition.
			if (getClosest) {
				topSql = "TOP(1) WITH TIES";
				datetimeWhereSql = DefaultValues.GetInclusiveDateSQL("AtTime", this._datetime, dtOther);
			}
			var sqlString = string.Format("SELECT {0} {1} FROM {2}", topSql, _SelectColumns, _TableName);
			// WhereAndFormat joins the SELECT, a ScheduleName filter and the date condition with
			// AND. Commands 3 and 4 end up with the same text as commands 0 and 1.
			var whereDate = string.Format(WhereAndFormat, sqlString, SkipSummaries, datetimeWhereSql);
			_commandCollection[0].CommandText = whereDate;
			_commandCollection[0].CommandType = System.Data.CommandType.Text;

			_commandCollection[1] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[1].Connection = this.Connection;
			whereDate = string.Format(WhereAndFormat, sqlString, GetHourly, datetimeWhereSql);

			_commandCollection[1].CommandText = whereDate;
			_commandCollection[1].CommandType = System.Data.CommandType.Text;

			_commandCollection[2] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[2].Connection = this.Connection;
			whereDate = string.Format(WhereAndFormat, sqlString, GetMonthly, datetimeWhereSql);

			_commandCollection[2].CommandText = whereDate;
			_commandCollection[2].CommandType = System.Data.CommandType.Text;

			_commandCollection[3] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[3].Connection = this.Connection;
			whereDate = string.Format(WhereAndFormat, sqlString, SkipSummaries, datetimeWhereSql);
			_commandCollection[3].CommandText = whereDate;
			_commandCollection[3].CommandType = System.Data.CommandType.Text;

			_commandCollection[4] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[4].Connection = this.Connection;
			whereDate = string.Format(WhereAndFormat, sqlString, GetHourly, datetimeWhereSql);
			_commandCollection[4].CommandText = whereDate;
			_commandCollection[4].CommandType = System.Data.CommandType.Text;

			// This column list is shared by the aggregate commands 5, 8 and 9. Within each group
			// of identifying columns, energies and costs are summed, while AtTime, Quality, the
			// MWh totals, the demand values and DailyBaseCost take their maximum. The _ACCUM,
			// ScheduleType, ScheduleModel and UD_VA columns are not selected.
			var columnSql = new System.Text.StringBuilder();
			columnSql.Append("SELECT ElementID, ScheduleName, MeterName, MType, max(AtTime) as AtTime, Season, TOU, Area, Zone, Region, ");
			columnSql.Append("max(Quality) as Quality, max(ImpMWhTotal) as ImpMWhTotal, max(ExpMWhTotal) as ExpMWhTotal, ");
			columnSql.Append("sum(ImpMaxMWh) as ImpMaxMWh, sum(ImpOnMWh) as ImpOnMWh, sum(ImpMidMWh) as ImpMidMWh, sum(ImpOffMWh) as ImpOffMWh, sum(ImpNoTOU) as ImpNoTOU, ");
			columnSql.Append("sum(ExpMaxMWh) as ExpMaxMWh, sum(ExpOnMWh) as ExpOnMWh, sum(ExpMidMWh) as ExpMidMWh, sum(ExpOffMWh) as ExpOffMWh, sum(ExpNoTOU) as ExpNoTOU, ");
			columnSql.Append("max(MaxMWD) as MaxMWD, max(OnMWD) as OnMWD, max(OffMWD) as OffMWD, max(MWDNoTOU) as MWDNoTOU, ");
			columnSql.Append("max(MaxMWD_DMD) as MaxMWD_DMD, max(OnMWD_DMD) as OnMWD_DMD, max(OffMWD_DMD) as OffMWD_DMD, max(MVarD) as MVarD, ");
			columnSql.Append("sum(IncrementalCost) as IncrementalCost, sum(MaxDemandCost) as MaxDemandCost, sum(OnDemandCost) as OnDemandCost, ");
			columnSql.Append("sum(OffDemandCost) as OffDemandCost, max(DailyBaseCost) as DailyBaseCost, ");
			columnSql.Append("sum(ImpWheelingCost) as ImpWheelingCost, sum(ImpMWhCost) as ImpMWhCost, ");
			columnSql.Append("sum(ExpWheelingCost) as ExpWheelingCost, sum(ExpMWhCost) as ExpMWhCost, ");
			columnSql.Append("sum(MvarDCost) as MvarDCost, sum(ImpPFCost) as ImpPFCost, sum(ExpPFCost) as ExpPFCost, sum(TariffCost) as TariffCost, ");
			columnSql.Append("sum(FuelCost) as FuelCost, sum(ImpUD1Cost) as ImpUD1Cost, sum(UD2Cost) as UD2Cost, sum(UD3Cost) as UD3Cost, sum(HourlyAdderCost) as HourlyAdderCost, ");
			columnSql.Append("sum(ExpUD1Cost) as ExpUD1Cost FROM " + _TableName + " ");

			_commandCollection[5] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[5].Connection = this.Connection;
			// Command 5 aggregates one day of hourly sums from _datetime and ignores dtOther. The
			// end is one second short of a day. For a start of 00:00:00 the end is 23:59:59, which
			// smalldatetime rounds up to the next midnight, so the strict < stops there.
			whereDate = string.Format("{0} WHERE {1} AND AtTime >= CAST('{2}' AS smalldatetime) AND AtTime < CAST('{3}' AS smalldatetime) group by ElementID, ScheduleName, MeterName, MType, Season, TOU, Area, Zone, Region",
				columnSql.ToString(), GetHourly, this._datetime.ToString("s", DateTimeFormatInfo.InvariantInfo), this._datetime.AddDays(1).AddSeconds(-1).ToString("s", DateTimeFormatInfo.InvariantInfo));
			_commandCollection[5].CommandText = whereDate;
			_commandCollection[5].CommandType = System.Data.CommandType.Text;

			_commandCollection[6] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[6].Connection = this.Connection;
			// Command 6 matches monthly sum rows stamped at exactly _datetime, not the
			// DefaultValues condition.
			whereDate = string.Format("{0} WHERE AtTime = CAST('{1}' AS smalldatetime) AND {2}", sqlString, this._datetime.ToString("s", DateTimeFormatInfo.InvariantInfo), GetMonthly);
			_commandCollection[6].CommandText = whereDate;
			_commandCollection[6].CommandType = System.Data.CommandType.Text;

			_commandCollection[7] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[7].Connection = this.Connection;
			whereDate = string.Format(WhereAndFormat, sqlString, GetMonthlyInit, datetimeWhereSql);
			_commandCollection[7].CommandText = whereDate;
			_commandCollection[7].CommandType = System.Data.CommandType.Text;

			_commandCollection[8] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[8].Connection = this.Connection;
			// Commands 8 and 9 aggregate the hourly and the monthly sums over the GetDateRange
			// condition, which getClosest does not change.
			whereDate = string.Format("{0} WHERE {1} AND {2} group by ElementID, ScheduleName, MeterName, MType, Season, TOU, Area, Zone, Region",
					columnSql.ToString(), GetHourly, datetimeRange);
			_commandCollection[8].CommandText = whereDate;
			_commandCollection[8].CommandType = System.Data.CommandType.Text;

			_commandCollection[9] = new System.Data.SqlClient.SqlCommand();
			_commandCollection[9].Connection = this.Connection;
			whereDate = string.Format("{0} WHERE {1} AND {2} group by ElementID, ScheduleName, MeterName, MType, Season, TOU, Area, Zone, Region",
					columnSql.ToString(), GetMonthly, datetimeRange);
			_commandCollection[9].CommandText = whereDate;
			_commandCollection[9].CommandType = System.Data.CommandType.Text;
		}

		/// <summary>
		/// Returns the number of rows Adapter.Fill added or refreshed. When ClearBeforeFill is
		/// false, the new rows join those already in the table.
		/// </summary>
		public virtual int Fill(EAHourlySummaryDataTable dataTable) {
			this.Adapter.SelectCommand = this.CommandCollection[0];
			if ((this.ClearBeforeFill == true)) {
				dataTable.Clear();
			}
			int returnValue = this.Adapter.Fill(dataTable);
			return returnValue;
		}

		/// <summary>
		/// kind is an index into the command array, and an index past its end gives null instead of
		/// a table. The table is always new, so ClearBeforeFill plays no part here.
		/// </summary>
		public virtual EAHourlySummaryDataTable GetData(int kind) {
			if (kind >= this._commandCollection.Length)
				return null;

			this.Adapter.SelectCommand = this.CommandCollection[kind];
			EAHourlySummaryDataTable dataTable = new EAHourlySummaryDataTable();
			this.Adapter.Fill(dataTable);
			return dataTable;
		}

		public static string SelectColumns {
			get {
				return _SelectColumns;
			}
		}

		public static string TableName {
			get {
				return _TableName;
			}
		}

		/// <summary>
		/// The Update overloads send row changes through the adapter built by
		/// DefaultValues.CreateAdapter and return the number of rows updated.
		/// </summary>
		public virtual int Update(EAHourlySummaryDataTable dataTable) {
			return this.Adapter.Update(dataTable);
		}

		public virtual int Update(System.Data.DataRow dataRow) {
			return this.Adapter.Update(new System.Data.DataRow[] {
                        dataRow});
		}

		public virtual int Update(System.Data.DataRow[] dataRows) {
			return this.Adapter.Update(dataRows);
		}
	}
}
