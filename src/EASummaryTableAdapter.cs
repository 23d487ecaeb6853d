/*
 * Wraps the dbo.EASummary table: it turns a stored timestamp into a quarter-hour period code and
 * keeps a SqlDataAdapter and an array of commands tied to one SQL connection. The constructor
 * taking a time stores it and then builds the connection, the command array and the adapter in
 * turn. The other constructor leaves the command array to be built the first time
 * CommandCollection is read. Setting Connection copies the new connection onto the adapter's
 * insert, delete and update commands and onto every non-null command in the array.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;

namespace ZentaRa
{
	public partial class EASummaryTableAdapter
	{
		private SqlDataAdapter _adapter;
		private SqlConnection _connection;
		private SqlCommand[] _commandCollection;
		private bool _clearBeforeFill;
        private DateTime _datetime;
		private ConnectionStringSettings _cs;

		/// <summary>
		/// Comma-separated column list handed to DefaultValues.CreateAdapter in InitAdapter.
		/// </summary>
		private static readonly string _SelectColumns = "ElementID, ScheduleName, Period, MeterName, MType, AtTime, Season, TOU, Area, Zone, Region, Quality, C0Plus, C0Minus, C1Plus, C1Minus, ImpMWhTotal, ExpMWhTotal, ImpMaxMWh, ExpMaxMWh, ImpOnMWh, ExpOnMWh, ImpMidMWh, ExpMidMWh, ImpOffMWh, ExpOffMWh, ImpNoTOU, ExpNoTOU, MaxMWD, OnMWD, OffMWD, MWDNoTOU, ImpMaxMWh_ACCUM, ExpMaxMWh_ACCUM, ImpOnMWh_ACCUM, ExpOnMWh_ACCUM, ImpMidMWh_ACCUM, ExpMidMWh_ACCUM, ImpOffMWh_ACCUM, ExpOffMWh_ACCUM, MaxMWD_DMD, OnMWD_DMD, OffMWD_DMD, MVarD, IncrementalCost, MaxDemandCost, OnDemandCost, OffDemandCost, DailyBaseCost, ImpWheelingCost, ExpWheelingCost, MvarDCost, ImpPFCost, ExpPFCost, FuelCost, TariffCost, ImpMWhCost, ExpMWhCost, ImpUD1Cost, ExpUD1Cost, UD2Cost, UD3Cost, HourlyAdderCost, ScheduleType, ScheduleModel, UD_VA1, UD_VA2, UD_VA3, UD_VA4, UD_VA5";
		private static readonly string _TableName = "dbo.EASummary";
		private static readonly string _GroupByAggregateColumns = "ElementID, ScheduleName, MeterName, MType, Season, TOU, Area, Zone, Region";
		private static string _SelectAggregateColumns;

		/// <summary>
		/// Minutes 0–14 give 1, 15–29 give 2, 30–44 give 3 and 45–59 give 4, so the result is
		/// always 1 to 4.
		/// </summary>
		public static short GetHourSection(DateTime dt)
		{
			short Section = 0;
			// find 15 minute section of hour
			if (dt.Minute >= 00 && dt.Minute < 15)
			{
				Section = 1;
			}
			else if (dt.Minute >= 15 && dt.Minute < 30)
			{
				Section = 2;
			}
			else if (dt.Minute >= 30 && dt.Minute < 45)
			{
				Section = 3;
			}
			else 
			{
				Section = 4;
			}
			return Section;
		}

        public static short GetDateTimePeriod(DateTime dt)
		{
			// need to get number of hour and find 15 minute section that it is in.
			short Section = GetHourSection(dt);
			// Hour times ten plus section, so 13:37 gives 13*10+3 = 133; results range from 1
			// (00:00) to 234 (23:45 onward).
			return (short)(dt.Hour * 10 + Section);
		}

		public short Period
		{
            get { return GetDateTimePeriod(_datetime); }
		}

		public short Section
		{
			get { return GetHourSection(_datetime); }
		}

        /// <summary>
        /// Return section based on local time instead of GMT.
        /// </summary>
        private short LocalSection
        {
            // Converts _datetime to local time before taking the quarter-hour, so the section can
            // differ from Section when the local offset is not a whole number of hours.
            get { return GetHourSection(_datetime.ToLocalTime()); }
        }


		//Return the previous time period from the _datetime supplied, less time periods - 15 minutes
		private short PreviousPeriod(int less)
		{
			// Only 1 to 3 quarter-hours are stepped back; 0, negatives or 4 and above return the
			// current Period. For example, less = 2 at 10:05 moves back 30 minutes to 09:35,
			// giving 93.
			if (less > 0 && less < 4)
			{
				int lessMinutes = -15 * less;
				return GetDateTimePeriod(_datetime.AddMinutes(lessMinutes));
			}
			else
			{
				return Period;
			}
		}

        public EASummaryTableAdapter(DateTime dt, ConnectionStringSettings cs)
		{
			this._datetime = dt;
			this._cs = cs;
			this.ClearBeforeFill = true;
			this.InitConnection();
			this.InitCommandCollection();
			// Built last; InitAdapter reads Connection, which the getter would otherwise create on
			// demand.
			this.InitAdapter();
		}

        public EASummaryTableAdapter(ConnectionStringSettings cs)
		{
			// With no time given, Period reads 234 from DateTime.MaxValue.
			this._datetime = DateTime.MaxValue;
			this._cs = cs;
			this.ClearBeforeFill = true;
			this.InitConnection();
			this.InitAdapter();
		}

		private SqlDataAdapter Adapter
		{
			get
			{
				if ((_adapter == null))
				{
					this.InitAdapter();
				}
				return _adapter;
			}
		}


		internal SqlConnection Connection
		{
			get
			{
				if ((_connection == null))
				{
					this.InitConnection();
				}
				return _connection;
			}
			set
			{
				// Stored first so that if the Adapter getter has to call InitAdapter, the adapter
				// is built on this new connection.
				_connection = value;
				if ((this.Adapter.InsertCommand != null))
				{
					this.Adapter.InsertCommand.Connection = value;
				}

				if ((this.Adapter.DeleteCommand != null))
				{
					this.Adapter.DeleteCommand.Connection = value;
				}

				if ((this.Adapter.UpdateCommand != null))
				{
					this.Adapter.UpdateCommand.Connection = value;
				}

				// Reading CommandCollection here may trigger InitCommandCollection when the array
				// is still null.
				for (int tempInt = 0; (tempInt < this.CommandCollection.Length); tempInt = (tempInt + 1))
				{
					if ((this.CommandCollection[tempInt] != null))
					{
						this.CommandCollection[tempInt].Connection = value;
					}
				}
			}
		}

		protected SqlCommand[] CommandCollection
		{
			get
			{
				if ((_commandCollection == null))
				{
					this.InitCommandCollection();
				}
				return _commandCollection;
			}
		}

		/// <summary>
		///Initialize the adapter: rows map to EASummary and new rows are inserted.
		///</summary>
		private void InitAdapter()
		{
			this._adapter = DefaultValues.CreateAdapter("EASummary", _TableName, _SelectColumns, this.Connection);
		}

		/// <summary>
		/// Both constructors set this to true.
		/// </summary>
		public bool ClearBeforeFill
		{
			get
			{
				return _clearBeforeFill;
			}
			set
			{
				_clearBeforeFill = value;
			}
		}
	}
}
