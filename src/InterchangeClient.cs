/*
 * Gives callers database access for the currently active server and keeps that server number up to
 * date. The constructor reads application settings. Single-server mode, a missing or malformed
 * count, or a count of 0 or 1 leaves the number at 1. A count of 2 to 4 creates a PMServerTracker
 * and, if it runs, takes its active server and subscribes to its change event. ServerChangeHandler
 * then refreshes m_ServerNumber and raises ActiveServerChanged. Every list query and connection
 * lookup passes m_ServerNumber to DataConsistencyAccess, so each call uses the server that is
 * active at that moment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Configuration;
using LordelinServerTracker;

namespace ZentaRa
{
    /// <summary>
    /// Delegate handler, when server number received from the server 
    /// tracker has changed.
    /// </summary>
    public delegate void ActiveServerChangedEvent(uint pmServer);

    public class InterchangeClient
    {
        /// <summary>
        /// The 'active' server number. Single Server Number should equal one.
        /// </summary>
        protected uint m_ServerNumber = 1;

        /// <summary>
        /// Null unless the configured count is 2 to 4. It is assigned even when Run fails, and in
        /// that case no change handler is attached.
        /// </summary>
        protected PMServerTracker m_ServerTracker = null;

        #region Events

        // Event definition.
        public event ActiveServerChangedEvent ActiveServerChanged = null;

        #endregion

        #region Constructors

        public InterchangeClient()
        {
            InitializeServerTracker();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Create the instance of the PMServerTracker.
        /// </summary>
        internal void InitializeServerTracker()
        {
            // Get application settings configuration.
            System.Collections.Specialized.NameValueCollection appSettings =
                System.Configuration.ConfigurationManager.AppSettings;

            // Single server mode.
            if ("0" == appSettings["PSMS Mode"])
                return;

            // Figure out how many PM servers to track.
            string server_count = appSettings["PM Server Count"];

            // Constrain the server count to zero to four.
            if (null != server_count && 1 == server_count.Length && '0' <= server_count[0] && '4' >= server_count[0])
            {
                // The guard admits exactly one character from '0' to '4', so Parse cannot throw
                // here. For example, "3" gives 3, while "10" or "5" are skipped and the server
                // number stays 1.
                uint psmx_server_count = uint.Parse(server_count);
                // Only a count above one needs tracking; 0 or 1 keeps the fixed server number.
                if (1 < psmx_server_count)
                {
                    // Create the instance of the PM Server Tracker.
                    m_ServerTracker = new PMServerTracker();

                    // Initialize the Server Tracker.
                    m_ServerTracker.Initialize(0, psmx_server_count,
                        appSettings["PM Server1"], appSettings["PM PipeName1"],
                        appSettings["PM Server2"], appSettings["PM PipeName2"],
                        appSettings["PM Server3"], appSettings["PM PipeName3"],
                        appSettings["PM Server4"], appSettings["PM PipeName4"]);

                    // Attempt to start it running.
                    if (m_ServerTracker.Run())
                    {
                        // The handler is attached only after Run succeeds, so a failed start
                        // leaves the number at 1 and no change events reach this client.
                        m_ServerNumber = m_ServerTracker.GetActiveServer();
                        m_ServerTracker.OnServerChanged += new ActiveServerChangedHandler(ServerChangeHandler);
                    }
                }
            }
        }

        #endregion

        #region Properties

        public uint ServerNumber
        {
            get { return (m_ServerNumber); }
        }

        #endregion

        /// <summary>
        /// Hook up a PMServerTracker server-changed callback.
        /// </summary>
        public bool HookServerCallback(ActiveServerChangedHandler NewHandler)
        {
            bool bSuccess = false;
            // Returns false when no tracker exists, telling the caller that the handler was not
            // attached.
            if (null != m_ServerTracker)
            {
                m_ServerTracker.OnServerChanged += NewHandler;
                bSuccess = true;
            }
            
            return (bSuccess);
        }

        public bool UnHookServerCallback(ActiveServerChangedHandler OldHandler)
        {
            bool bSuccess = false;
            if (null != m_ServerTracker)
            {
                m_ServerTracker.OnServerChanged -= OldHandler;
                bSuccess = true;
            }

            return (bSuccess);
        }

        /// <summary>
        /// Ignores the number passed in and asks the tracker for the active server again; the event
        /// is raised with that fresh value.
        /// </summary>
        internal void ServerChangeHandler(uint Server)
        {
            if (null != m_ServerTracker)
            {
                m_ServerNumber = m_ServerTracker.GetActiveServer();
                if (null != ActiveServerChanged)
                {
                    ActiveServerChanged(m_ServerNumber);
                }
            }
        }

        public List<AreaEntryDescriptor> GetAreaList()
        {
            return (AreaEntryDescriptor.GetAreaList(m_ServerNumber));
        }

        public List<AreaEntryDescriptor> GetAreaNameList()
        {
            return (AreaEntryDescriptor.GetAreaNameList(m_ServerNumber));
        }

        public List<FuelCostTag> GetFuelCostTagList()
        {
            // Always returns a list, which is empty when there are no connection settings or no
            // data. Each non-null row becomes one FuelCostTag.
            List<FuelCostTag> fuelcosttags = new List<FuelCostTag>();
            DataTable fuelcosttagdata = GetFuelCostTagData();
            if (null != fuelcosttagdata)
            {
                foreach (DataRow row in fuelcosttagdata.Rows)
                {
                    if (null != row)
                    {
                        FuelCostTag fuelcosttag = new FuelCostTag(row);
                        fuelcosttags.Add(fuelcosttag);
                    }
                }
            }
            return fuelcosttags;
        }

        internal DataTable GetFuelCostTagData()
        {
            DataTable dataReturn = null;
            ConnectionStringSettings cs = GetConnectionStringSettings_Snapshot();
            if (null != cs)
            {
                // Reads only tags whose MType is 'FC' and hands each row whole to FuelCostTag.
                string query = "SELECT [TAGID], [ComponentName], [VarName] FROM Tags WHERE [MType]='FC'";
                dataReturn = DataConsistencyAccess.GetDataTable(cs, query);
            }
            return dataReturn;
        }

        public List<string> GetInterchangeMWTagList()
        {
            List<string> displayNames = new List<string>();
            DataTable data = GetInterchangeMWTagData();
            if (null != data)
            {
                foreach (DataRow row in data.Rows)
                {
                    // 0-TAGID,1-ComponentName,2-VarName,3-MType,4-MArea,5-MZone,6-ElementID
                    string displayName = row[1].ToString().Trim();
                    // Only the trimmed component name is kept, so duplicate names in the table
                    // remain duplicates in the list.
                    displayNames.Add(displayName);
                }
            }
            return displayNames;
        }

        internal DataTable GetInterchangeMWTagData()
        {
            DataTable dataReturn = null;
            ConnectionStringSettings cs = GetConnectionStringSettings_Snapshot();
            if (null != cs)
            {
                string query = "SELECT [TAGID], [ComponentName], [VarName], [MType], [MArea], [MZone], [ElementID] " +
                    "FROM Tags WHERE VarName='oMWScanned'";

                dataReturn = DataConsistencyAccess.GetDataTable(cs, query);
            }
            return dataReturn;
        }

        /// <summary>
        /// Get the database connection settings.
        /// </summary>
        public ConnectionStringSettings GetConnectionStringSettings(DATABASE_ENTITIES db)
        {
            // The db argument picks the database entity; the catalog is fixed at ETInterchange.
            return DataConsistencyAccess.GetConnectionStringSettings(m_ServerNumber,
                db, "ETInterchange");
        }

        public ConnectionStringSettings GetConnectionStringSettings(string initialCatalog)
        {
            // Here the catalog varies while the entity is fixed at SERVER_CATALOG.
            return DataConsistencyAccess.GetConnectionStringSettings(m_ServerNumber,
                DATABASE_ENTITIES.SERVER_CATALOG, initialCatalog);
        }

        public ConnectionStringSettings GetConnectionStringSettings_Snapshot()
        {
            // Snapshot lookups always use the SERVER_SNAPSHOT entity and the ETSnapshot catalog;
            // both tag queries above go through this.
            return DataConsistencyAccess.GetConnectionStringSettings(m_ServerNumber,
                DATABASE_ENTITIES.SERVER_SNAPSHOT,
                "ETSnapshot");
        }

        /// <summary>
        /// Check connection. Checks on the configured database.
        /// </summary>
        /// <param name="db">Informational database, used for error message.</param>
        /// <param name="ErrorMessage">Database exception message.</param>
        /// <returns>True if success</returns>
        public bool CheckConnection(DATABASE_ENTITIES db, ref String ErrorMessage)
        {
            // ErrorMessage is passed by ref to both steps, so either step can supply the text the
            // caller receives.
            DbConnection DC = DataConsistencyAccess.CreateDbConnection(
                GetConnectionStringSettings(db), ref ErrorMessage);
            return (CheckConnection(DC, ref ErrorMessage));
        }

        public bool CheckConnection(string initialCatalog, ref String ErrorMessage)
        {
            DbConnection DC = DataConsistencyAccess.CreateDbConnection(
                GetConnectionStringSettings(initialCatalog), ref ErrorMessage);
            return (CheckConnection(DC, ref ErrorMessage));
        }

        private bool CheckConnection(DbConnection DC, ref String ErrorMessage)
        {
            // A null connection counts as failure, and this method leaves ErrorMessage unchanged.
            if (null != DC)
            {
                try
                {
                    // Opening and closing straight away tests that the server accepts the
                    // connection. Any exception sets DC to null, so the method returns false and
                    // passes the exception text back.
                    DC.Open();
                    DC.Close();
                }
                catch (Exception ex)
                {
                    DC = null;
                    ErrorMessage = ex.Message;
                }
            }
            return (null != DC);
        }

        public List<String> GetTariffNameList()
        {
            return (Tariff.GetTariffNameList(m_ServerNumber));
        }

        /// <summary>
        /// Cuts the attribute list out of a serialized self-closing root element. For example, with
        /// FullXml &lt;C xmlns:a="u" K="v" /&gt; and ClassName C, nStart begins at 3. Skipping the
        /// namespace value moves it to 14, the space after the closing quote. Substring(15, 5) then
        /// returns K="v".
        /// </summary>
        internal static string XmlFragment(string FullXml, string ClassName)
        {
            // The extra one steps over the space that follows the element name.
            int nStart = FullXml.IndexOf(ClassName) + ClassName.Length + 1;
            if (0 < nStart)
            {
                int nNameSpace = FullXml.IndexOf("xmlns:", nStart);
                while (-1 < nNameSpace)
                {
                    int nEqual = FullXml.IndexOf("=\"", nNameSpace);
                    if (-1 < nEqual)
                    {
                        // Moves to the character just after the closing quote of this xmlns value,
                        // so the next search starts beyond it.
                        nStart = FullXml.IndexOf("\"", nEqual + 2) + 1;
                    }
                    nNameSpace = FullXml.IndexOf("xmlns:", nStart);
                }
                // The front offset of one skips a separating space. The length drops that
                // character plus the three closing characters " />".
                return FullXml.Substring(nStart + 1, FullXml.Length - nStart - 4);

            }
            else
            {
                return FullXml;
            }
        }
    }
}
