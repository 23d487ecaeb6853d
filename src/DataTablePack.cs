using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using LordelinServerTracker;

namespace ZentaRa
{
    /// <summary>
    /// The rows of one query together with the settings and the adapter that read them, so that
    /// edited and new rows can be written back.
    /// </summary>
    public class DataTablePack
    {
        public DataTable dt;
        public ConnectionStringSettings css;
        public DbDataAdapter adapter;

        private string m_Sql;
        private string m_KeyColumn;
        private bool m_Updatable;

        /// <summary>
        /// A pack of the rows of sql.
        /// </summary>
        /// <param name="Updatable">True to keep the adapter, with a command builder, for BatchUpdateTable().</param>
        public DataTablePack(ConnectionStringSettings cs, string sql, bool Updatable)
        {
            // Nothing is read here; dt and adapter stay null until Fill succeeds.
            css = cs;
            m_Sql = sql;
            m_Updatable = Updatable;
        }

        /// <summary>
        /// An updatable pack of the rows of sql, keyed on KeyColumn.
        /// </summary>
        public DataTablePack(ConnectionStringSettings cs, string sql, string KeyColumn)
            : this(cs, sql, true)
        {
            m_KeyColumn = KeyColumn;
        }

        /// <summary>
        /// Read the rows of the query.
        /// </summary>
        /// <returns>True on success.</returns>
        public bool Fill()
        {
            if (null == css)
            {
                return false;
            }

            try
            {
                DbDataAdapter reader = DataConsistencyAccess.CreateDataAdapter(css, m_Sql);
                DataTable table = new DataTable();
                reader.Fill(table);

                if (!string.IsNullOrEmpty(m_KeyColumn))
                {
                    // KeyColumn must name a column that the query returns.
                    table.PrimaryKey = new DataColumn[] { table.Columns[m_KeyColumn] };
                }

                if (m_Updatable)
                {
                    // Attaching the builder is enough: it supplies the insert, update and delete
                    // commands when Update runs, so it is not stored.
                    DbCommandBuilder builder = DbProviderFactories.GetFactory(css.ProviderName).CreateCommandBuilder();
                    builder.DataAdapter = reader;
                    adapter = reader;
                }
                // dt is replaced only after every step has succeeded. On failure the previous dt
                // and adapter stay as they were, and the error is only traced.
                dt = table;
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Write the added, edited and deleted rows of dt back to the database.
        /// </summary>
        /// <returns>The number of rows written.</returns>
        public int BatchUpdateTable()
        {
            // Needs an updatable pack that has been filled; otherwise adapter is null.
            return adapter.Update(dt);
        }
    }
}
