using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace LordelinServerTracker
{
    /// <summary>
    /// Database access shared by the business objects: the connection settings of a PM server and
    /// the plain queries run against them.
    /// </summary>
    public class DataConsistencyAccess
    {
        /// <summary>
        /// Name of the connection string of a PM server in the application configuration.
        /// </summary>
        private static readonly string s_ConnectionNameFormat = "PMServer{0}";

        /// <summary>
        /// The configured connection of PM server serverNo with its Initial Catalog set to catalog.
        /// </summary>
        /// <param name="serverNo">The PM server, one to four.</param>
        /// <param name="db">Informational database.</param>
        /// <param name="catalog">The database to connect to.</param>
        /// <returns>The settings, or null when none is configured for that server.</returns>
        public static ConnectionStringSettings GetConnectionStringSettings(uint serverNo, DATABASE_ENTITIES db, string catalog)
        {
            ConnectionStringSettings configured = ConfigurationManager.ConnectionStrings[string.Format(s_ConnectionNameFormat, serverNo)];
            if (null == configured)
            {
                return null;
            }

            DbConnectionStringBuilder builder = DbProviderFactories.GetFactory(configured.ProviderName).CreateConnectionStringBuilder();
            builder.ConnectionString = configured.ConnectionString;
            builder["Initial Catalog"] = catalog;
            return new ConnectionStringSettings(configured.Name, builder.ConnectionString, configured.ProviderName);
        }

        /// <summary>
        /// Run a query and return its rows.
        /// </summary>
        /// <returns>The rows, or null on any error.</returns>
        public static DataTable GetDataTable(ConnectionStringSettings cs, string query)
        {
            DataTable table = null;
            try
            {
                table = new DataTable();
                CreateDataAdapter(cs, query).Fill(table);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                table = null;
            }
            return table;
        }

        /// <summary>
        /// An adapter whose SelectCommand runs query on a connection of the settings.
        /// </summary>
        internal static DbDataAdapter CreateDataAdapter(ConnectionStringSettings cs, string query)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand command = factory.CreateCommand();
            command.Connection = factory.CreateConnection();
            command.Connection.ConnectionString = cs.ConnectionString;
            command.CommandText = query;
            DbDataAdapter adapter = factory.CreateDataAdapter();
            adapter.SelectCommand = command;
            return adapter;
        }

        /// <summary>
        /// Create an unopened connection for the settings.
        /// </summary>
        /// <returns>The connection, or null with ErrorMessage set.</returns>
        public static DbConnection CreateDbConnection(ConnectionStringSettings cs, ref string ErrorMessage)
        {
            if (null == cs)
            {
                ErrorMessage = "No connection string is configured for the PM server.";
                return null;
            }

            try
            {
                DbConnection connection = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
                connection.ConnectionString = cs.ConnectionString;
                return connection;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return null;
            }
        }
    }
}
