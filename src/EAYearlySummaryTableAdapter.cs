/*
 * Holds the state and setup of an adapter over dbo.EASummary rows for four schedule names. Each
 * constructor stores the timestamp, database name and connection settings, then builds the
 * connection, the query set and the adapter in that order, because both the commands and the
 * adapter bind to the connection. Lazy getters rebuild a missing piece when it is accessed.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace ZentaRa {
    /// <summary>
    /// Daily, weekly, monthly and yearly summaries: EASummary rows of a database named by the caller.
    /// </summary>
    public partial class EAYearlySummaryTableAdapter {
        private SqlDataAdapter _adapter;
        private SqlConnection _connection;
        /// <summary>
        /// Holds five or eight commands, depending on which constructor ran; Fill and GetData reach
        /// them by index.
        /// </summary>
        private SqlCommand[] _commandCollection;
        private bool _clearBeforeFill;
        /// <summary>
        /// Written into the SQL text when the commands are built; the queries do not read it again
        /// after that.
        /// </summary>
        private DateTime _datetime;
        private ConnectionStringSettings _cs;
        private string _databaseName;

        private static readonly string _SelectColumns = "ElementID, ScheduleName, MeterName, MType, AtTime, Season, TOU, Area, Zone, Region, Quality, ImpMWhTotal, ExpMWhTotal, ImpMaxMWh, ExpMaxMWh, ImpOnMWh, ExpOnMWh, ImpMidMWh, ExpMidMWh, ImpOffMWh, ExpOffMWh, ImpNoTOU, ExpNoTOU, MaxMWD, OnMWD, OffMWD, MWDNoTOU, ImpMaxMWh_ACCUM, ExpMaxMWh_ACCUM, ImpOnMWh_ACCUM, ExpOnMWh_ACCUM, ImpMidMWh_ACCUM, ExpMidMWh_ACCUM, ImpOffMWh_ACCUM, ExpOffMWh_ACCUM, MaxMWD_DMD, OnMWD_DMD, OffMWD_DMD, MVarD, IncrementalCost, MaxDemandCost, OnDemandCost, OffDemandCost, DailyBaseCost, ImpWheelingCost, ExpWheelingCost, MvarDCost, ImpPFCost, ExpPFCost, FuelCost, TariffCost, ImpMWhCost, ExpMWhCost, ImpUD1Cost, ExpUD1Cost, UD2Cost, UD3Cost, HourlyAdderCost, ScheduleType, ScheduleModel, UD_VA1, UD_VA2, UD_VA3, UD_VA4, UD_VA5";
        private static readonly string _TableName = "dbo.EASummary";
        /// <summary>
        /// Both formats take the select text, a schedule name and a date clause in positions 0, 1
        /// and 2. The grouped form lists every non-aggregated column of the aggregate select, as
        /// SQL Server requires for GROUP BY.
        /// </summary>
        private static readonly string WhereScheduleAnd = "{0} WHERE ScheduleName = '{1}' AND {2}";
        private static readonly string WhereScheduleAndGroup = "{0} WHERE ScheduleName = '{1}' AND {2} group by ElementID, ScheduleName, MeterName, MType, Season, TOU, Area, Zone, Region";
        /// <summary>
        /// ScheduleName values that pick out each summary level's rows in the table.
        /// </summary>
        private static readonly string _DailySummaryId = "__DAILY-SUM";
        private static readonly string _WeeklySummaryId = "__WEEKLY-SUM";
        private static readonly string _MonthlySummaryId = "__MONTHLY-SUM";
        private static readonly string _YearlySummaryId = "__YEARLY-SUM";

        public EAYearlySummaryTableAdapter(DateTime dt, string database, ConnectionStringSettings cs) {
            this._datetime = dt;
            this._databaseName = database;
            this._cs = cs;
            this.ClearBeforeFill = true;
            this.InitConnection();
            this.InitCommandCollection();
            this.InitAdapter();
        }

        public EAYearlySummaryTableAdapter(DateTime dt, DateTime dtOther, bool getClosest, string database, ConnectionStringSettings cs) {
            this._datetime = dt;
            this._databaseName = database;
            this._cs = cs;
            this.ClearBeforeFill = true;
            this.InitConnection();
            this.InitCommandCollection(dtOther, getClosest);
            this.InitAdapter();
        }

        private SqlDataAdapter Adapter {
            get {
                if (this._adapter == null)
                    this.InitAdapter();
                return this._adapter;
            }
        }

        internal SqlConnection Connection {
            get {
                if (this._connection == null)
                    this.InitConnection();
                return this._connection;
            }
        }

        /// <summary>
        /// If the array is null, this falls back to the parameterless build, which gives the
        /// five-command set even for an object created by the eight-command constructor.
        /// </summary>
        protected SqlCommand[] CommandCollection {
            get {
                if (this._commandCollection == null)
                    this.InitCommandCollection();
                return this._commandCollection;
            }
        }

        public bool ClearBeforeFill {
            get {
                return this._clearBeforeFill;
            }
            set {
                this._clearBeforeFill = value;
            }
        }

        /// <summary>
        /// Fill and GetData overwrite this adapter's SelectCommand before each read, so the query
        /// it runs is always one from the command array.
        /// </summary>
        private void InitAdapter() {
            this._adapter = DefaultValues.CreateAdapter("EAYearlySummary", _TableName, _SelectColumns, this.Connection);
        }
    }
}
