using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

namespace ZentaRa
{
    /// <summary>
    /// The SQL pieces shared by the summary table adapters.
    /// </summary>
    public static class DefaultValues
    {
        private static readonly string s_DateFormat = "CAST('{0}' AS smalldatetime)";

        private static string GetDate(DateTime dt)
        {
            // The "s" pattern with the invariant culture gives yyyy-MM-ddTHH:mm:ss whatever the
            // current culture. The DateTime kind is ignored, so no zone conversion happens.
            // smalldatetime keeps whole minutes, rounding 29.999 seconds and above up.
            return string.Format(s_DateFormat, dt.ToString("s", DateTimeFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Condition on column from the start time up to, not including, the end time.
        /// </summary>
        public static string GetDateSQL(string column, DateTime from, DateTime to)
        {
            // The range is half-open, so back-to-back ranges never take the same row twice.
            return string.Format("{0} >= {1} AND {0} < {2}", column, GetDate(from), GetDate(to));
        }

        /// <summary>
        /// The same range as GetDateSQL, for a query that groups the rows.
        /// </summary>
        public static string GetDateRange(string column, DateTime from, DateTime to)
        {
            return GetDateSQL(column, from, to);
        }

        /// <summary>
        /// Condition on column from the start time up to and including the end time, ordered so that
        /// "TOP(1) WITH TIES" takes the rows closest to the end time.
        /// </summary>
        public static string GetInclusiveDateSQL(string column, DateTime from, DateTime to)
        {
            // The ORDER BY means this condition must be the last part of a query.
            return string.Format("{0} >= {1} AND {0} <= {2} ORDER BY {0} DESC", column, GetDate(from), GetDate(to));
        }

        /// <summary>
        /// An adapter mapping the source rows to dataSetTable, whose InsertCommand writes new rows
        /// of the columns into tableName.
        /// </summary>
        internal static SqlDataAdapter CreateAdapter(string dataSetTable, string tableName, string columns, SqlConnection connection)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            DataTableMapping tableMapping = new DataTableMapping();
            // "Table" is the name Fill gives an unnamed result, so this maps it to dataSetTable.
            tableMapping.SourceTable = "Table";
            tableMapping.DataSetTable = dataSetTable;
            adapter.TableMappings.Add(tableMapping);

            // Splitting on commas and spaces turns "ElementID, AtTime" into INSERT INTO t
            // (ElementID, AtTime) VALUES (@ElementID, @AtTime).
            string[] names = columns.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            adapter.InsertCommand = new SqlCommand();
            adapter.InsertCommand.Connection = connection;
            adapter.InsertCommand.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES (@{2})", tableName, string.Join(", ", names), string.Join(", @", names));
            adapter.InsertCommand.CommandType = System.Data.CommandType.Text;
            foreach (string name in names)
            {
                tableMapping.ColumnMappings.Add(name, name);
                adapter.InsertCommand.Parameters.Add(new SqlParameter { ParameterName = "@" + name, SourceColumn = name });
            }
            return adapter;
        }
    }
}
