using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using LordelinServerTracker;
using Xunit;
using ZentaRa;

namespace ZentaRa.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// Starts the PM server stand-in on a pipe and waits until the pipe answers.
        /// </summary>
        private static Process StartPMServer(string pipeName)
        {
            // The stub must already be built in Debug for net10.0 at this path. Otherwise dotnet
            // starts but never opens the pipe, and the wait below fails after 20 seconds.
            string program = Path.Combine(TestDb.RepoRoot, "stubs", "PMServer", "bin", "Debug", "net10.0", "PMServer.dll");
            // The path is quoted so that a repository path with spaces stays one argument. The
            // pipe name is the stub's second argument.
            Process server = Process.Start(new ProcessStartInfo("dotnet", "\"" + program + "\" " + pipeName) { UseShellExecute = false });
            // Polls until a client can connect. Each try waits up to 100 ms and the whole wait up
            // to 20000 ms, so a slow start fails the assertion rather than the test that follows.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try
                {
                    // The probe connection is disposed at once, so the server sees a client that
                    // closes without sending anything.
                    using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName))
                    {
                        client.Connect(100);
                        return true;
                    }
                }
                catch (Exception)
                {
                    // A timeout or a pipe that does not exist yet counts as not ready, and polling
                    // goes on.
                    return false;
                }
            }, 20000), "the PM server stand-in did not start");
            return server;
        }

        private static void Stop(Process server)
        {
            // The process is null when the test failed before starting it. HasExited lets the
            // finally blocks call this again for a server the test body already stopped.
            if (server != null && !server.HasExited)
            {
                server.Kill();
                // Waiting means the process has fully exited before the caller checks what the
                // client does next.
                server.WaitForExit();
            }
        }

        // Single-server mode uses server 1 and its connection settings.
        [Fact]
        public void SingleServerModeUsesServerOne()
        {
            InterchangeClient client = new InterchangeClient();
            Assert.Equal(1u, client.ServerNumber);
            // In single-server mode no callback can be hooked or unhooked; both calls return
            // false.
            Assert.False(client.HookServerCallback(delegate { }));
            Assert.False(client.UnHookServerCallback(delegate { }));

            // Both the entity and the plain name resolve to settings named PMServer1; only the
            // catalog differs.
            SqlConnectionStringBuilderCheck(client.GetConnectionStringSettings(DATABASE_ENTITIES.SERVER_ETPC), "PMServer1", "ETInterchange");
            SqlConnectionStringBuilderCheck(client.GetConnectionStringSettings("ETHistory"), "PMServer1", "ETHistory");
            SqlConnectionStringBuilderCheck(client.GetConnectionStringSettings_Snapshot(), "PMServer1", "ETSnapshot");

            string message = "unchanged";
            // On success CheckConnection leaves the message as it was.
            Assert.True(client.CheckConnection(DATABASE_ENTITIES.INTERCHANGE, ref message));
            Assert.Equal("unchanged", message);
        }

        private static void SqlConnectionStringBuilderCheck(ConnectionStringSettings cs, string name, string catalog)
        {
            Assert.Equal(name, cs.Name);
            Assert.Equal("System.Data.SqlClient", cs.ProviderName);
            Assert.Equal(catalog, new System.Data.SqlClient.SqlConnectionStringBuilder(cs.ConnectionString).InitialCatalog);
        }

        // The server's refusal comes back as the message.
        [Fact]
        public void CheckConnectionGivesTheMessageOnFailure()
        {
            string message = null;
            // The database name does not exist, so the message carries SQL Server's refusal text.
            Assert.False(new InterchangeClient().CheckConnection("no such database!", ref message));
            Assert.Contains("Cannot open database", message);
        }

        // A server with no connection string, and SQL that fails, give null and a message.
        [Fact]
        public void MissingSettingsAndFailingQueriesGiveNull()
        {
            // Server 3 has no configured connection string, so the result is null, not an
            // exception.
            Assert.Null(DataConsistencyAccess.GetConnectionStringSettings(3, DATABASE_ENTITIES.INTERCHANGE, "ETInterchange"));
            string message = null;
            Assert.Null(DataConsistencyAccess.CreateDbConnection(null, ref message));
            Assert.NotNull(message);
            ConnectionStringSettings cs = DataConsistencyAccess.GetConnectionStringSettings(1, DATABASE_ENTITIES.INTERCHANGE, "ETInterchange");
            // A failing query gives null, while a query with no rows gives an empty table; the two
            // cases stay distinct.
            Assert.Null(DataConsistencyAccess.GetDataTable(cs, "SELECT * FROM NoSuchTable"));
            Assert.Equal(0, DataConsistencyAccess.GetDataTable(cs, "SELECT * FROM ITRates WHERE 1 = 0").Rows.Count);
        }

        /// <summary>
        /// An InterchangeClient in an application domain of its own, whose configuration says "PSMS Mode" 1.
        /// </summary>
        public class MultiServerClient : MarshalByRefObject
        {
            private InterchangeClient m_Client;
            private ActiveServerChangedHandler m_Handler;
            public uint Raised, Hooked;

            public void Create()
            {
                m_Client = new InterchangeClient();
                m_Client.ActiveServerChanged += delegate (uint server) { Raised = server; };
                // The handler is kept so that Hook and UnHook pass the same delegate instance.
                m_Handler = delegate (uint server) { Hooked = server; };
            }

            public uint ServerNumber { get { return m_Client.ServerNumber; } }
            public string SettingsName { get { return m_Client.GetConnectionStringSettings_Snapshot().Name; } }
            public bool Hook() { return m_Client.HookServerCallback(m_Handler); }
            public bool UnHook() { return m_Client.UnHookServerCallback(m_Handler); }
        }

        private static AppDomain CreateMultiServerDomain()
        {
            string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            string multiServerConfig = Path.Combine(Path.GetDirectoryName(config), "MultiServer.config");
            // Replace needs the exact text "PSMS Mode" value="0". If the configuration is written
            // any other way, the copy is unchanged and the new domain stays in single-server mode.
            File.WriteAllText(multiServerConfig, File.ReadAllText(config).Replace("\"PSMS Mode\" value=\"0\"", "\"PSMS Mode\" value=\"1\""));
            // Each AppDomain reads its own configuration file, so the changed mode applies only
            // inside this domain.
            return AppDomain.CreateDomain("MultiServer", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = multiServerConfig
            });
        }

        private static MultiServerClient CreateMultiServerClient(AppDomain domain)
        {
            return (MultiServerClient)domain.CreateInstanceAndUnwrap(typeof(MultiServerClient).Assembly.FullName, typeof(MultiServerClient).FullName);
        }

        // Multi-server mode follows the lowest-numbered PM server that answers.
        [Fact]
        public void MultiServerModeFollowsTheActivePMServer()
        {
            AppDomain domain = CreateMultiServerDomain();
            Process first = null, second = null;
            try
            {
                MultiServerClient client = CreateMultiServerClient(domain);
                // Only server 2 answers when the client is made, so the client starts on 2.
                second = StartPMServer(ConfigurationManager.AppSettings["PM PipeName2"]);
                client.Create();
                Assert.Equal(2u, client.ServerNumber);
                Assert.Equal("PMServer2", client.SettingsName);
                Assert.True(client.Hook());

                // Server 1 coming up must switch the client back to 1, through both the event and
                // the hooked callback.
                first = StartPMServer(ConfigurationManager.AppSettings["PM PipeName1"]);
                Assert.True(SpinWait.SpinUntil(() => client.Raised == 1 && client.Hooked == 1, 10000));
                Assert.Equal(1u, client.ServerNumber);
                Assert.Equal("PMServer1", client.SettingsName);

                // Once unhooked, the handler keeps its last value of 1 while the client falls back
                // to 2.
                Assert.True(client.UnHook());
                Stop(first);
                Assert.True(SpinWait.SpinUntil(() => client.Raised == 2, 10000));
                Assert.Equal(2u, client.ServerNumber);
                Assert.Equal(1u, client.Hooked);
            }
            finally
            {
                Stop(first);
                Stop(second);
                // The domain is unloaded last, after both servers have been stopped.
                AppDomain.Unload(domain);
            }
        }

        // A client made while no PM server answers starts on server 1 and follows the first to come up.
        [Fact]
        public void MultiServerClientMadeWithNoServerUpFollowsTheFirstToAnswer()
        {
            AppDomain domain = CreateMultiServerDomain();
            Process second = null;
            try
            {
                MultiServerClient client = CreateMultiServerClient(domain);
                client.Create();
                Assert.Equal(1u, client.ServerNumber);

                second = StartPMServer(ConfigurationManager.AppSettings["PM PipeName2"]);
                // The first server to answer becomes active even though its number is 2.
                Assert.True(SpinWait.SpinUntil(() => client.Raised == 2, 10000));
                Assert.Equal("PMServer2", client.SettingsName);
            }
            finally
            {
                Stop(second);
                AppDomain.Unload(domain);
            }
        }
    }
}
