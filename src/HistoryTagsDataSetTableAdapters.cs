/*
 * Reads and writes rows of the HistoryTags table through SqlClient, filling the typed
 * HistoryTagsDataTable defined alongside it. The connection string comes from the given settings,
 * with the text "ETSnapshot" swapped for the chosen database name, so one configured string can
 * reach several databases. The constructor builds one connection and then the select and insert
 * commands that share it. Reads go through the DataAdapter, which sets its SelectCommand just
 * before each fill. Inserts either run through Update on added rows or run directly through
 * Insert, which manages the connection state itself.
 */
#region

using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

#endregion

namespace ZentaRa
{
public class HistoryTagsTableAdapter
    {
        private     SqlDataAdapter _adapter;
        private     SqlConnection _connection;
        private     SqlCommand[] _commandCollection;
        /// <summary>
        /// Read only by Fill(dataTable); the GetData overloads always fill a new, empty table, so
        /// the flag has no effect on them.
        /// </summary>
        private     bool _clearBeforeFill;
        private readonly string _databaseName;
        private readonly ConnectionStringSettings _cs;

        /// <summary>
        /// ClearBeforeFill defaults to true, so repeated Fill calls on one table replace its rows
        /// rather than appending to them.
        /// </summary>
        public HistoryTagsTableAdapter(string database, ConnectionStringSettings cs) {
            this._cs = cs;
            this._databaseName = database;
            this.ClearBeforeFill = true;
            this.InitConnection();
            this.InitCommandCollection();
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
            // Repoints every command that exists at the new connection. The query built by
            // GetData(id, dt) reads Connection when it is called, so it also picks up the new
            // value.
            set {
                this._connection = value;
                if (this.Adapter.InsertCommand != null)
                    this.Adapter.InsertCommand.Connection = value;
                if (this.Adapter.DeleteCommand != null)
                    this.Adapter.DeleteCommand.Connection = value;
                if (this.Adapter.UpdateCommand != null)
                    this.Adapter.UpdateCommand.Connection = value;
                for (var i = 0; (i < this.CommandCollection.Length); i++)
                    if ((this.CommandCollection[i] != null))
                        this.CommandCollection[i].Connection = value;
            }
        }

        protected SqlCommand[] CommandCollection {
            get {
                if (this._commandCollection == null)
                    this.InitCommandCollection();
                return this._commandCollection;
            }
        }

        public bool ClearBeforeFill { get => this._clearBeforeFill; set => this._clearBeforeFill = value; }

        /// <summary>
        /// The source table "Table" is the name the adapter gives an unnamed result set; mapping it
        /// to "HistoryTags" with same-named columns lets Fill and Update find the typed columns.
        /// Only an insert command is set up here. Its parameters take the Current version of the
        /// named source column, so Update sends each added row's current values.
        /// </summary>
        private void InitAdapter() {
            this._adapter = new global::System.Data.SqlClient.SqlDataAdapter();
            System.Data.Common.DataTableMapping tableMapping = new System.Data.Common.DataTableMapping();
            tableMapping.SourceTable = "Table";
            tableMapping.DataSetTable = "HistoryTags";
            tableMapping.ColumnMappings.Add("TAGID", "TAGID");
            tableMapping.ColumnMappings.Add("AtTime", "AtTime");
            tableMapping.ColumnMappings.Add("FlValue", "FlValue");
            tableMapping.ColumnMappings.Add("PtType", "PtType");
            tableMapping.ColumnMappings.Add("PtQuality", "PtQuality");
            tableMapping.ColumnMappings.Add("FlValuePrev", "FlValuePrev");
            this._adapter.TableMappings.Add(tableMapping);
            this._adapter.InsertCommand = new global::System.Data.SqlClient.SqlCommand();
            this._adapter.InsertCommand.Connection = this.Connection;
            this._adapter.InsertCommand.CommandText = @"INSERT INTO [dbo].[HistoryTags] ([TAGID], [AtTime], [FlValue], [PtType], [PtQuality], [FlValuePrev]) VALUES (@TAGID, @AtTime, @FlValue, @PtType, @PtQuality, @FlValuePrev)";
            this._adapter.InsertCommand.CommandType = System.Data.CommandType.Text;
            this._adapter.InsertCommand.Parameters.Add(new global::System.Data.SqlClient.SqlParameter("@TAGID", global::System.Data.SqlDbType.Int, 0, global::System.Data.ParameterDirection.Input, 0, 0, "TAGID", global::System.Data.DataRowVersion.Current, false, null, "", "", ""));
            this._adapter.InsertCommand.Parameters.Add(new global::System.Data.SqlClient.SqlParameter("@AtTime", global::System.Data.SqlDbType.DateTime, 0, global::System.Data.ParameterDirection.Input, 0, 0, "AtTime", global::System.Data.DataRowVersion.Current, false, null, "", "", ""));
            this._adapter.InsertCommand.Parameters.Add(new global::System.Data.SqlClient.SqlParameter("@FlValue", global::System.Data.SqlDbType.Real, 0, global::System.Data.ParameterDirection.Input, 0, 0, "FlValue", global::System.Data.DataRowVersion.Current, false, null, "", "", ""));
            this._adapter.InsertCommand.Parameters.Add(new global::System.Data.SqlClient.SqlParameter("@PtType", global::System.Data.SqlDbType.TinyInt, 0, global::System.Data.ParameterDirection.Input, 0, 0, "PtType", global::System.Data.DataRowVersion.Current, false, null, "", "", ""));
            this._adapter.InsertCommand.Parameters.Add(new global::System.Data.SqlClient.SqlParameter("@PtQuality", global::System.Data.SqlDbType.Int, 0, global::System.Data.ParameterDirection.Input, 0, 0, "PtQuality", global::System.Data.DataRowVersion.Current, false, null, "", "", ""));
            this._adapter.InsertCommand.Parameters.Add(new global::System.Data.SqlClient.SqlParameter("@FlValuePrev", global::System.Data.SqlDbType.Real, 0, global::System.Data.ParameterDirection.Input, 0, 0, "FlValuePrev", global::System.Data.DataRowVersion.Current, false, null, "", "", ""));
        }

        /// <summary>
        /// Replace is ordinal and case-sensitive and replaces every occurrence. For example,
        /// "Initial Catalog=ETSnapshot" with database "Archive" becomes "Initial Catalog=Archive".
        /// If the text is absent, the string is used unchanged.
        /// </summary>
        private void InitConnection() {
            this._connection = new SqlConnection();
            this._connection.ConnectionString = this._cs.ConnectionString.Replace("ETSnapshot", this._databaseName);
        }

        /// <summary>
        /// GetData(id, dt) appends a WHERE and ORDER BY clause to this text, so it must stay a bare
        /// SELECT with no clause of its own.
        /// </summary>
        private void InitCommandCollection() {
            this._commandCollection = new SqlCommand[1];
            this._commandCollection[0] = new SqlCommand();
            this._commandCollection[0].Connection = this.Connection;
            this._commandCollection[0].CommandText = "SELECT TAGID, AtTime, FlValue, PtType, PtQuality, FlValuePrev FROM dbo.HistoryTags";
            this._commandCollection[0].CommandType = System.Data.CommandType.Text;
         }

        /// <summary>
        /// Returns the number of rows the adapter added. The adapter opens a closed connection for
        /// the fill and closes it again afterwards.
        /// </summary>
        public virtual int Fill(HistoryTagsDataTable dataTable) {
            this.Adapter.SelectCommand = this.CommandCollection[0];
            if (this.ClearBeforeFill)
                dataTable.Clear();
            return this.Adapter.Fill(dataTable);
        }

        public virtual HistoryTagsDataTable GetData() {
            this.Adapter.SelectCommand = this.CommandCollection[0];
            var dataTable = new HistoryTagsDataTable();
            this.Adapter.Fill(dataTable);
            return dataTable;
        }



        /// <summary>
        /// Returns one tag's rows in a 15-minute window, ordered by time. The start is inclusive
        /// and the end exclusive, so a start of 10:05 covers 10:05 up to but not including 10:20.
        /// </summary>
        public virtual HistoryTagsDataTable GetData(int id, DateTime dt) {
            DateTime edt = dt.AddMinutes(15);
            var query = this.CommandCollection[0].CommandText;
            var command = new SqlCommand($"{query} WHERE TAGID=@TAGID "
                                         +
                                         "AND AtTime>= CAST(@StartTime AS smalldatetime) AND AtTime < CAST(@EndTime AS smalldatetime) "
                                         + "ORDER BY AtTime", this.Connection);
            command.Parameters.Add("@TAGID", SqlDbType.Int).Value = id;
            // Times travel as invariant "s" strings (yyyy-MM-ddTHH:mm:ss) and are cast to
            // smalldatetime on the server. That type holds whole minutes, so seconds round:
            // 10:05:40 becomes 10:06, which moves both window edges.
            command.Parameters.Add("@StartTime", SqlDbType.NVarChar, 30).Value = dt.ToString("s", DateTimeFormatInfo.InvariantInfo);
            command.Parameters.Add("@EndTime", SqlDbType.NVarChar, 30).Value = edt.ToString("s", DateTimeFormatInfo.InvariantInfo);
            // The adapter keeps this command as its SelectCommand; Fill and GetData() set it back
            // to the plain query before they run.
            this.Adapter.SelectCommand = command;

            var dataTable = new HistoryTagsDataTable();
            this.Adapter.Fill(dataTable);
            return dataTable;
        }

        /// <summary>
        /// Sends pending changes on the table's rows through the adapter and returns the number of
        /// rows affected.
        /// </summary>
        public virtual int Update(HistoryTagsDataTable dataTable) {
            return this.Adapter.Update(dataTable);
        }

        /// <summary>
        /// Wraps a single row in an array so it takes the same adapter path as the array overload.
        /// </summary>
        public virtual int Update(DataRow dataRow) {
            return this.Adapter.Update(new DataRow[] {
                                                         dataRow
                                                     });
        }

        public virtual int Update(DataRow[] dataRows) {
            return this.Adapter.Update(dataRows);
        }

        /// <summary>
        /// Each argument without a value is sent as DBNull. Parameters are addressed by position 0
        /// to 5, which must match the order they were added in InitAdapter; reordering either one
        /// would send values to the wrong columns.
        /// </summary>
        public virtual int Insert(int? TAGID, DateTime? AtTime, float? FlValue, byte? PtType, int? PtQuality, float? FlValuePrev) {
            if ((TAGID.HasValue == true))
                this.Adapter.InsertCommand.Parameters[0].Value = TAGID.Value;
            else
                this.Adapter.InsertCommand.Parameters[0].Value = global::System.DBNull.Value;
            if ((AtTime.HasValue == true))
                this.Adapter.InsertCommand.Parameters[1].Value = AtTime.Value;
            else
                this.Adapter.InsertCommand.Parameters[1].Value = global::System.DBNull.Value;
            if ((FlValue.HasValue == true))
                this.Adapter.InsertCommand.Parameters[2].Value = FlValue.Value;
            else
                this.Adapter.InsertCommand.Parameters[2].Value = global::System.DBNull.Value;
            if ((PtType.HasValue == true))
                this.Adapter.InsertCommand.Parameters[3].Value = PtType.Value;
            else
                this.Adapter.InsertCommand.Parameters[3].Value = global::System.DBNull.Value;
            if ((PtQuality.HasValue == true))
                this.Adapter.InsertCommand.Parameters[4].Value = PtQuality.Value;
            else
                this.Adapter.InsertCommand.Parameters[4].Value = global::System.DBNull.Value;
            if ((FlValuePrev.HasValue == true))
                this.Adapter.InsertCommand.Parameters[5].Value = FlValuePrev.Value;
            else
                this.Adapter.InsertCommand.Parameters[5].Value = global::System.DBNull.Value;
            // The state is recorded before opening so that the finally block closes only a
            // connection this method opened itself; a connection the caller already had open stays
            // open.
            ConnectionState previousConnectionState = this.Adapter.InsertCommand.Connection.State;
            if (((this.Adapter.InsertCommand.Connection.State & ConnectionState.Open) 
            
                 != ConnectionState.Open))
                this.Adapter.InsertCommand.Connection.Open();
            int returnValue;
            try {
                returnValue = this.Adapter.InsertCommand.ExecuteNonQuery();
            }
            finally {
                if ((previousConnectionState == ConnectionState.Closed))
                    this.Adapter.InsertCommand.Connection.Close();
            }
            // Returns the row count that ExecuteNonQuery reports for the INSERT statement.
            return returnValue;
        }

    }
}
