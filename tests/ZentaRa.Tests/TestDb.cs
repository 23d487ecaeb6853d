using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using Xunit;
using ZentaRa;

// The tests share the SQL Server stand-in and the configuration, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZentaRa.Tests
{
    /// <summary>
    /// Test data in the SQL Server stand-in, written as an administrator would: plain SQL through SqlClient.
    /// </summary>
    internal static class TestDb
    {
        /// <summary>
        /// A six-character tag per test run, followed by a counter per call, so names from separate
        /// runs and from repeated calls never repeat within a run; for example, "Hist" gives "Hist"
        /// plus the tag plus "1", then "2".
        /// </summary>
        private static readonly string s_Run = Guid.NewGuid().ToString("N").Substring(0, 6);
        private static int s_Counter;

        public static string Unique(string prefix)
        {
            return prefix + s_Run + Interlocked.Increment(ref s_Counter);
        }

        public static string RepoRoot
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the output folder to the first ancestor holding "stubs". If none
                // has it, dir becomes null and the loop throws.
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }
        }

        public static ConnectionStringSettings Settings(string catalog)
        {
            return new InterchangeClient().GetConnectionStringSettings(catalog);
        }

        /// <summary>
        /// The settings with a pool of one connection: after a call that keeps its connection, the next call waits and fails.
        /// </summary>
        public static ConnectionStringSettings OneConnection(ConnectionStringSettings cs)
        {
            // SqlClient pools by connection string, so this gets its own pool apart from the plain
            // settings.
            return new ConnectionStringSettings(cs.Name, cs.ConnectionString + ";Max Pool Size=1", cs.ProviderName);
        }

        public static int Execute(string catalog, string sql)
        {
            using (SqlConnection connection = new SqlConnection(Settings(catalog).ConnectionString))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A new database with the ETSnapshot tables, as the hourly, yearly and history databases have.
        /// </summary>
        public static string CreateSnapshotDatabase(string prefix)
        {
            string name = Unique(prefix);
            Execute(name, File.ReadAllText(Path.Combine(RepoRoot, "src", "Schema", "ETSnapshot.sql")));
            return name;
        }

        /// <summary>
        /// A summary row of the table filled by an adapter.
        /// </summary>
        public static DataRow AddSummary(DataTable table, string element, string schedule, DateTime at, float impMaxMWh)
        {
            DataRow row = table.NewRow();
            row["ElementID"] = element;
            row["ScheduleName"] = schedule;
            row["AtTime"] = at;
            row["ImpMaxMWh"] = impMaxMWh;
            // The row is added before it is returned, so callers change a row already in the
            // table.
            table.Rows.Add(row);
            return row;
        }
    }
}
