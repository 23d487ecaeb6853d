/*
 * Represents one row of the ITRates table in the ETInterchange database: an ElementID key, an
 * UpdateTS row version and a Content string. Static methods read names or whole rows through
 * DataConsistencyAccess, using either a server number or given connection settings. GetTariff
 * turns the first matching row into a Tariff. Writes come in two forms. The Get...SQL methods
 * build complete statement text with quotes doubled by EscapeSql. Update, Insert and Delete build
 * provider commands, open a connection, execute once and wrap any failure in a DataException.
 * CompareTo orders tariffs by ID and then content, while CompareTimestamp orders them by timestamp
 * bytes.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using LordelinServerTracker;

namespace ZentaRa
{
    /// <summary>
    /// Tariff.
    /// </summary>
    public class Tariff : IComparable
    {
        #region Fields
        /// <summary>
        /// This default key applies to every tariff not built from a DataRow.
        /// </summary>
        private string m_TariffID = "Tariff";
        /// <summary>
        /// Holds the raw UpdateTS column value. Only a byte array counts as a timestamp; any other
        /// value, null included, is treated as absent by GetUpdateSQL and CompareTimestamp.
        /// </summary>
        private object m_UpdateTS = null;
        private string m_Content;
        /// <summary>
        /// Set to true here and never changed anywhere in this class.
        /// </summary>
        private bool m_Valid = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public Tariff()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Tariff(string _Content)
        {
            m_Content = _Content;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Tariff(DataRow Data)
        {
            m_TariffID = Schedule.SafeGetString(Data["ElementID"]);
            // Stored as the unconverted column object so that later code can test whether it is a
            // byte array.
            m_UpdateTS = Data["UpdateTS"];
            m_Content = Schedule.SafeGetString(Data["Content"]);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Generate update command string from current data.
        /// </summary>
        public string GetUpdateSQL()
        {
            StringBuilder Sql = new StringBuilder();
            Sql.Append("UPDATE [ETInterchange]");
            Sql.Append(".[dbo].[ITRates] SET [Content]='");
            Sql.Append(EscapeSql(m_Content));
            // The UpdateTS condition means the row is changed only while its version still equals
            // the one read into this object.
            Sql.Append("' WHERE [UpdateTS]=");
            // The row version becomes a hex literal: bytes 01 A2 give "01-A2" from BitConverter
            // and "0x01A2" once the dashes are removed. Without a byte array the text is NULL, and
            // under standard SQL null comparison "= NULL" matches no row.
            Sql.Append(m_UpdateTS is byte[] ? "0x" + BitConverter.ToString((byte[])m_UpdateTS).Replace("-", "") : "NULL");
            Sql.Append(" AND [ElementID]='");
            Sql.Append(EscapeSql(m_TariffID));
            Sql.Append("'");
            return Sql.ToString();
        }

        /// <summary>
        /// Generate insert statement from current data.
        /// </summary>
        public string GetInsertSQL()
        {
            StringBuilder Sql = new StringBuilder();
            Sql.Append("INSERT INTO [ETInterchange]");
            Sql.Append(".[dbo].[ITRates] ([ElementID],[Content]) ");
            Sql.Append("VALUES('");
            Sql.Append(EscapeSql(m_TariffID));
            Sql.Append("', '");
            Sql.Append(EscapeSql(m_Content));
            Sql.Append("')");
            return Sql.ToString();
        }

        /// <summary>
        /// Generate delete statement from current data.
        /// </summary>
        public static string GetDeleteSQL(string tariffId)
        {
            // Removes every row whose ElementID equals tariffId, which is embedded as a quoted
            // literal.
            StringBuilder Sql = new StringBuilder();
            Sql.Append("DELETE FROM [ETInterchange]");
            Sql.Append(".[dbo].[ITRates] WHERE [ElementID]='");
            Sql.Append(EscapeSql(tariffId));
            Sql.Append("'");
            return Sql.ToString();
        }

        /// <summary>
        /// Generate update command from current data.
        /// </summary>
        private DbCommand GetUpdateSQLCommand(ConnectionStringSettings cs)
        {
            // Unlike GetUpdateSQL, the content is passed as a parameter, and there is no UpdateTS
            // condition, so the row is updated whatever its current version.
            string query = "UPDATE [ETInterchange].[dbo].[ITRates] SET [Content]=@Content WHERE [ElementID]='" + EscapeSql(m_TariffID) + "'";
            DbProviderFactory factory = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand command = factory.CreateCommand();
            // The parameter size is the content length, or 0 when Content is null; null content is
            // sent as DBNull.
            SqlParameter parameter = new SqlParameter("@Content", SqlDbType.NVarChar, (null == this.Content) ? 0 : this.Content.Length);
            parameter.Value = (null == m_Content) ? (object)DBNull.Value : m_Content;
            command.Parameters.Add(parameter);

            command.CommandText = query;

            return command;
        }

        /// <summary>
        /// Update DB using current data. Return the number of
        /// records updated, i.e. should be one.
        /// </summary>
        public int Update(ConnectionStringSettings cs)
        {
            // Returns 0 without touching the database when cs is null; otherwise it returns the
            // count from ExecuteNonQuery.
            int countUpdated = 0;
            if (null != cs)
            {
                // The using declarations below dispose the command and the connection when the try
                // block exits, including when ExecuteNonQuery throws.
                try
                {
                    using DbCommand command = GetUpdateSQLCommand(cs);
                    using DbConnection connection = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
                    connection.ConnectionString = cs.ConnectionString;
                    command.Connection = connection;
                    connection.Open();
                    countUpdated = command.ExecuteNonQuery();
                }
                catch (Exception x)
                {
                    #region Debugging
                    string debugMessage = "There's an error when updating Tariff record to SQL server. Please check the <connectionStrings> section in your ETAP.exe.config file, and make sure the SQL server is in service.\n\nError message: " + x.Message;
                    #endregion
                    // Any exception from creating, opening or executing is rethrown as a
                    // DataException with the original as its inner exception, so callers see one
                    // exception type.
                    throw new DataException(debugMessage, x);
                }
            }
            return countUpdated;
        }

        /// <summary>
        /// Generate insert command from current data.
        /// </summary>
        public DbCommand GetInsertSQLCommand(ConnectionStringSettings cs)
        {
            // Builds the same INSERT as GetInsertSQL, except that Content is bound as @Content and
            // only ElementID is embedded, with its quotes doubled.
            StringBuilder Sql = new StringBuilder();
            Sql.Append("INSERT INTO [ETInterchange]");
            Sql.Append(".[dbo].[ITRates] ([ElementID],[Content]) ");
            Sql.Append("VALUES('");
            Sql.Append(EscapeSql(m_TariffID));
            Sql.Append("', @Content)");

            DbProviderFactory factory = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand command = factory.CreateCommand();
            command.CommandText = Sql.ToString();
            SqlParameter parameter = new SqlParameter("@Content", SqlDbType.NVarChar, (null == this.Content) ? 0 : this.Content.Length);
            parameter.Value = (null == m_Content) ? (object)DBNull.Value : m_Content;
            command.Parameters.Add(parameter);

            return command;
        }

        /// <summary>
        /// Insert data into DB. Return should be one.
        /// </summary>
        public int Insert(ConnectionStringSettings cs)
        {
            // Same flow as Update: 0 when cs is null, and any failure is rethrown as a
            // DataException.
            int countUpdated = 0;
            if (null != cs)
            {
                try
                {
                    using DbCommand command = GetInsertSQLCommand(cs);
                    using DbConnection connection = DbProviderFactories.GetFactory(
                        cs.ProviderName).CreateConnection();
                    connection.ConnectionString = cs.ConnectionString;
                    command.Connection = connection;
                    connection.Open();
                    countUpdated = command.ExecuteNonQuery();
                }
                catch (Exception x)
                {
                    #region Debugging
                    string debugMessage = "There's an error when updating Tariff record to SQL server. Please check the <connectionStrings> section in your ETAP.exe.config file, and make sure the SQL server is in service.\n\nError message: " + x.Message;
                    #endregion
                    throw new DataException(debugMessage, x);
                }
            }
            return countUpdated;
        }

        /// <summary>
        /// Generated delete statement using tariff id.
        /// </summary>
        public static DbCommand GetDeleteSQLCommand(ConnectionStringSettings cs, string tariffId)
        {
            // The command text comes from GetDeleteSQL, so the id is a literal rather than a
            // parameter.
            string query = Tariff.GetDeleteSQL(tariffId);
            DbProviderFactory factory = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand command = factory.CreateCommand();

            command.CommandText = query;

            return command;
        }

        /// <summary>
        /// Delete using a given tariff id.
        /// </summary>
        public static int Delete(ConnectionStringSettings cs, string tariffId)
        {
            // Returns how many rows were removed, which is 0 when cs is null or no row has that
            // ElementID.
            int countUpdated = 0;
            if (null != cs)
            {
                try
                {
                    using DbCommand command = GetDeleteSQLCommand(cs, tariffId);
                    using DbConnection connection = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
                    connection.ConnectionString = cs.ConnectionString;
                    command.Connection = connection;
                    connection.Open();
                    countUpdated = command.ExecuteNonQuery();
                }
                catch (Exception x)
                {
                    #region Debugging
                    string debugMessage = "There's an error when updating Tariff record to SQL server. Please check the <connectionStrings> section in your ETAP.exe.config file, and make sure the SQL server is in service.\n\nError message: " + x.Message;
                    #endregion
                    throw new DataException(debugMessage, x);
                }
            }
            return countUpdated;
        }

        /// <summary>
        /// CompareTo() helper.
        /// </summary>
        public int CompareTimestamp(Tariff Other)
        {
            // Compares byte by byte across the length of this tariff's timestamp, and the first
            // differing byte decides. For example, 01 A2 against 01 B0 gives a negative result at
            // index 1.
            byte[] first = m_UpdateTS as byte[];
            byte[] second = Other.m_UpdateTS as byte[];
            // When this tariff has no byte array the result is -1, even if Other lacks one too.
            // When only Other lacks one the result is 1.
            if (null != first)
            {
                if (null != second)
                {
                    int nIndex;
                    for (nIndex = 0; nIndex < first.Length; ++nIndex)
                    {
                        if (first[nIndex] != second[nIndex])
                        {
                            return first[nIndex].CompareTo(second[nIndex]);
                        }
                    }

                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// IComparable.CompareTo().
        /// </summary>
        public int CompareTo(object obj)
        {
            // Null fails the is test, so a null argument throws ArgumentException as well.
            if (false == (obj is Tariff))
                throw new ArgumentException("CompareTo() argument is not a Tariff", "obj");

            Tariff Other = obj as Tariff;

            if (Other != null)
            {
                // String.Compare is culture-sensitive here. A tie on ID falls back to Content, and
                // UpdateTS is never considered.
                int RetVal = String.Compare(m_TariffID, Other.m_TariffID);
                if (RetVal != 0) return RetVal;

                RetVal = String.Compare(m_Content, Other.m_Content);

                return RetVal;
            }

            return -1;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Double single quotes so a value can sit inside a SQL string literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null passes through unchanged; for example, rate's becomes rate''s.
            return (null == value) ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Get a list of tariff names.
        /// </summary>
        public static List<String> GetTariffNameList(uint serverNo)
        {
            // Returns an empty list when no settings or table are available; otherwise it holds
            // the trimmed first column of each row.
            List<String> names = new List<String>();
            DataTable contentTable = Tariff.GetTariffNames(serverNo);
            if (null != contentTable)
            {
                foreach (DataRow row in contentTable.Rows)
                {
                    names.Add(row[0].ToString().Trim());
                }
            }
            return names;
        }

        public static DataTable GetTariffData(uint serverNo)
        {
            DataTable dataReturn = null;
            ConnectionStringSettings cs = DataConsistencyAccess.GetConnectionStringSettings(serverNo,
                DATABASE_ENTITIES.SERVER_DATA, "ETInterchange");
            if (null != cs)
            {
                // Reads every row with the same three columns that the DataRow constructor
                // expects.
                string query = "SELECT ElementID, UpdateTS, Content FROM ITRates";
                dataReturn = DataConsistencyAccess.GetDataTable(cs, query);
            }
            return dataReturn;
        }

        public static DataTable GetTariffNames(uint serverNo)
        {
            DataTable dataReturn = null;
            ConnectionStringSettings cs = DataConsistencyAccess.GetConnectionStringSettings(serverNo,
                DATABASE_ENTITIES.SERVER_DATA, "ETInterchange");

            if (null != cs)
            {
                string query = "SELECT ElementID FROM ITRates";
                dataReturn = DataConsistencyAccess.GetDataTable(cs, query);
            }
            return dataReturn;
        }

        /// <summary>
        /// Get a tariff by given tariff id.
        /// </summary>
        public static Tariff GetTariff(ConnectionStringSettings cs, String TariffId)
        {
            Tariff tariff = null;
            if (null != cs)
            {
                // The table name has no database prefix, so the catalog in cs decides which
                // database is read. Only the first row is used, and null is returned when cs is
                // null or nothing matches.
                string query = string.Format("SELECT [ElementID], [UpdateTS], [Content] FROM [ITRates] where [ElementID]='{0}'", EscapeSql(TariffId));
                DataTable table = DataConsistencyAccess.GetDataTable(cs, query);
                if (null != table && 0 < table.Rows.Count)
                {
                    tariff = new Tariff(table.Rows[0]);
                }
            }
            return tariff;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Database primary key value.
        /// </summary>
        public string ID
        {
            get { return m_TariffID; }
            set { m_TariffID = value; }
        }

        /// <summary>
        /// Last update timestamp.
        /// </summary>
        public object UpdateTS
        {
            // Read-only; it is set only by the DataRow constructor.
            get { return m_UpdateTS; }
        }

        /// <summary>
        /// Tariff content string.
        /// </summary>
        public string Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>
        /// This tariff is valid. Not currently used.
        /// </summary>
        public bool Valid
        {
            get { return m_Valid; }
        }
        #endregion

        /// <summary>
        /// The empty body means cache refresh notifications have no effect on a tariff.
        /// </summary>
        public void OnCacheRefreshedEvent(object sender, OpConCacheTypeEnum ty)
        {
        }
    }
}
