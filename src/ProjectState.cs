/*
 * Represents one row of the ETInterchange ProjectState table, with the same fields and key as
 * ProjectChange but with the GID held as UInt32. Reads build SQL text for
 * DataConsistencyAccess.GetDataTable and turn each returned row into an object.
 * GetElementProjectState narrows a read to one element, GID and module, and falls back to a
 * default object that has not been saved. Writes build a parameterised command from the fields and
 * run it through ExecuteNonQuery, which does not wrap errors. OnCacheRefreshedEvent clears Valid
 * when it is told of a schedule cache refresh.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using LordelinServerTracker;


namespace ZentaRa
{
    public class ProjectState : IComparable, ICloneable
    {
        private String m_ElementID;

        /// <summary>
        /// The field is UInt32, while the column is read as Int64 and bound as BigInt.
        /// </summary>
        private UInt32 m_GID;
        private String m_Action = "Mod";
        private String m_Module = "UNK";

        private Object m_UpdateTS;
        private String m_Content;

        private Boolean m_Valid;

        //
        // Constructors
        //
        public ProjectState() { }

        public ProjectState(String _ElementID, UInt32 _GID, String _Action, String _Module, String _Content)
        {
            // This constructor leaves UpdateTS null and Valid false.
            m_ElementID = _ElementID;
            m_GID = _GID;
            m_Action = _Action;
            m_Module = _Module;
            m_Content = _Content;
        }

        public ProjectState(ProjectState _Other, UInt32 _GID, String _Action, String _Module, String _Content)
        {
            // Only the element ID comes from _Other. A null _Other leaves the defaults in place,
            // with Action Mod, Module UNK and Valid false.
            if (_Other != null)
            {
                m_ElementID = _Other.m_ElementID;
                m_GID = _GID;
                m_Action = _Action;
                m_Module = _Module;
                m_Content = _Content;
                m_Valid = true;
            }
        }

        public ProjectState(DataRow Data)
        {
            m_ElementID = SafeGet.String(Data["ElementID"]).Trim();
            // In an unchecked context the cast keeps only the low 32 bits, so -1 becomes
            // 4294967295. In a checked context an out-of-range value throws instead.
            m_GID = (UInt32)SafeGet.Int64(Data["GID"]);
            m_Action = SafeGet.String(Data["Action"]);
            m_Module = SafeGet.String(Data["Module"]);
            m_UpdateTS = Data["UpdateTS"];
            m_Content = Schedule.SafeGetString(Data["Content"]);
            m_Valid = true;

        }


        //
        // Class member access
        //
        public String ID
        {
            get { return m_ElementID; }
        }
        public UInt32 GID
        {
            get { return m_GID; }
        }
        public String Action
        {
            get { return m_Action; }
        }
        public String Module
        {
            get { return m_Module; }
        }
        public Object UpdateTS
        {
            get { return m_UpdateTS; }
        }
        public String Content
        {
            get { return m_Content; }
        }
        public ProjectChangeModuleTypes ModuleType
        {
            get
            {
                // Uses the same exact, case-sensitive name matching as ProjectChange.ModuleType.
                // Any other text gives UNK.
                if (m_Module == ProjectChangeModuleTypes.ITS.ToString()) return ProjectChangeModuleTypes.ITS;
                if (m_Module == ProjectChangeModuleTypes.SSM.ToString()) return ProjectChangeModuleTypes.SSM;
                if (m_Module == ProjectChangeModuleTypes.ILS.ToString()) return ProjectChangeModuleTypes.ILS;
                if (m_Module == ProjectChangeModuleTypes.AGC.ToString()) return ProjectChangeModuleTypes.AGC;
                if (m_Module == ProjectChangeModuleTypes.SLF.ToString()) return ProjectChangeModuleTypes.SLF;
                if (m_Module == ProjectChangeModuleTypes.PRI.ToString()) return ProjectChangeModuleTypes.PRI;
                return ProjectChangeModuleTypes.UNK;
            }
        }
        public ProjectChangeActionTypes ActionType
        {
            get
            {
                // Only the exact text DEL counts as Deleted, so the MOD action used by
                // GetElementProjectState counts as Modified.
                if (m_Action == "DEL") return ProjectChangeActionTypes.Deleted;
                return ProjectChangeActionTypes.Modified;
            }
        }
        public Boolean Valid
        {
            get { return m_Valid; }
        }

        public void OnCacheRefreshedEvent(Object sender, OpConCacheTypeEnum ty)
        {
            // Only a CacheTypeSchedule refresh clears Valid; other cache types leave it as it is.
            // Nothing in this class sets Valid back to true, so a fresh object must be loaded.
            if (ty == OpConCacheTypeEnum.CacheTypeSchedule)
            {
                m_Valid = false;
            }
        }

        //
        // Update related members
        //
        DbCommand GetUpdateSQLCommand(ConnectionStringSettings cs)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("UPDATE [ETInterchange].[dbo].[ProjectState] SET [Content]=@Content, [Module]=@Module");
            // The WHERE clause also matches UpdateTS, so the row is changed only while its
            // timestamp still equals the value read with it. If the row was rewritten since then,
            // its timestamp differs, no row matches and the result is 0.
            SQL.Append(" WHERE [UpdateTS]=@TSUpdate AND [ElementID]=@ElementID AND [GID]=@GID AND [Action]=@Action");


            DbProviderFactory SQLServerClient = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand Command;

            Command = SQLServerClient.CreateCommand();
            Command.CommandText = SQL.ToString();


            // Content must be non-null here, or Length throws.
            SqlParameter ParameterContent = new SqlParameter("@Content", SqlDbType.NVarChar, Content.Length);
            ParameterContent.Value = m_Content;
            Command.Parameters.Add(ParameterContent);

            SqlParameter ParameterModule = new SqlParameter("@Module", SqlDbType.NChar, 3);
            ParameterModule.Value = m_Module;
            Command.Parameters.Add(ParameterModule);

            SqlParameter ParameterUpdate = new SqlParameter("@TSUpdate", SqlDbType.Timestamp);
            ParameterUpdate.Value = m_UpdateTS;
            Command.Parameters.Add(ParameterUpdate);

            SqlParameter ParameterElementID = new SqlParameter("@ElementID", SqlDbType.NChar, m_ElementID.Length);
            ParameterElementID.Value = m_ElementID;
            Command.Parameters.Add(ParameterElementID);

            SqlParameter ParameterGID = new SqlParameter("@GID", SqlDbType.BigInt);
            ParameterGID.Value = m_GID;
            Command.Parameters.Add(ParameterGID);


            SqlParameter ParameterAction = new SqlParameter("@Action", SqlDbType.NChar, 3);
            // Only the row whose Action is Mod can be updated.
            ParameterAction.Value = "Mod";
            Command.Parameters.Add(ParameterAction);


            return Command;
        }

        //
        // Delete related members
        //
        DbCommand GetDeleteSQLCommand(ConnectionStringSettings cs)
        {
            StringBuilder SQL = new StringBuilder();
            // Removes every row of this element, whatever its GID or Module.
            SQL.Append("DELETE FROM [ETInterchange].[dbo].[ProjectState] WHERE [ElementID]=@ElementID ");


            DbProviderFactory SQLServerClient = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand Command;

            Command = SQLServerClient.CreateCommand();
            Command.CommandText = SQL.ToString();

            SqlParameter ParameterElementID = new SqlParameter("@ElementID", SqlDbType.NChar, m_ElementID.Length);
            ParameterElementID.Value = m_ElementID;
            Command.Parameters.Add(ParameterElementID);
            return Command;
        }

        //
        // Insert related members
        //
        DbCommand GetInsertSQLCommand(ConnectionStringSettings cs)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO [ETInterchange].[dbo].[ProjectState] ([ElementID], [GID], [Action],[Module],[Content])");
            // Action is fixed to Mod in the SQL, so the MOD action of a default object from
            // GetElementProjectState is never stored.
            SQL.Append(" VALUES(@ElementID, @GID, 'Mod', @Module, @Content)");


            DbProviderFactory provider = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand Command = provider.CreateCommand();

            Command.CommandText = SQL.ToString();

            SqlParameter ParameterElementID = new SqlParameter("@ElementID", SqlDbType.NChar, m_ElementID.Length);
            ParameterElementID.Value = m_ElementID;
            Command.Parameters.Add(ParameterElementID);

            SqlParameter ParameterGID = new SqlParameter("@GID", SqlDbType.BigInt);
            ParameterGID.Value = m_GID;
            Command.Parameters.Add(ParameterGID);


            SqlParameter ParameterModule = new SqlParameter("@Module", SqlDbType.NChar, 3);
            ParameterModule.Value = m_Module;
            Command.Parameters.Add(ParameterModule);

            SqlParameter ParameterContent = new SqlParameter("@Content", SqlDbType.NVarChar, Content.Length);
            ParameterContent.Value = m_Content;
            Command.Parameters.Add(ParameterContent);

            return Command;
        }


        //
        // Select related members
        //
        static String EscapeSql(String value)
        {
            // Doubles single quotes for use inside quoted SQL literals. Null stays null and
            // appends as nothing.
            if (value == null) return null;
            return value.Replace("'", "''");
        }

        static String GetSelectElementSQL(String elementId)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectState] WHERE [ElementID]='");
            SQL.Append(EscapeSql(elementId));
            SQL.Append("'");
            return SQL.ToString();
        }

        static String GetSelectGIDSQL(UInt32 gid)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectState] WHERE [GID]=");
            SQL.Append(gid);
            return SQL.ToString();
        }

        static String GetSelectProjectStateSQL(String ElementId, UInt32 GID, String Module)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectState] WHERE [ElementID]='");
            SQL.Append(EscapeSql(ElementId));
            SQL.Append("' and [Module]='");
            SQL.Append(EscapeSql(Module));
            SQL.Append("' and [GID]=");
            SQL.Append(GID.ToString());
            return SQL.ToString();
        }
        protected static String GetSelectMeterSQL(String ElementId, ProjectChangeModuleTypes modType)
        {
            // Uses the module's enum name as the Module filter and the GID held in
            // MeterPMax.s_WattMeterGid.
            return GetSelectProjectStateSQL(ElementId, MeterPMax.s_WattMeterGid, modType.ToString());
        }

        static String GetSelectModuleSQL(ProjectChangeModuleTypes modType)
        {
            StringBuilder SQL = new StringBuilder();

            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectState] WHERE [Module]='");
            // Enum ToString gives the member name, so ILS gives [Module]='ILS', and UNK is queried
            // the same way.
            SQL.Append(modType.ToString());
            SQL.Append("'");
            return SQL.ToString();
        }

        private Int32 ExecuteNonQuery(DbCommand c, ConnectionStringSettings cs)
        {
            // There is no try/catch here, so provider and SQL errors reach the caller unwrapped.
            // The using declaration disposes c after the call, which makes each command
            // single-use. A null cs returns 0 without disposing c.
            Int32 Result = 0;
            if (cs != null)
            {
                using DbCommand Command = c;
                DbProviderFactory provider = DbProviderFactories.GetFactory(cs.ProviderName);

                using DbConnection Connection = provider.CreateConnection();
                Connection.ConnectionString = cs.ConnectionString;
                Command.Connection = Connection;

                Connection.Open();
                Result = Command.ExecuteNonQuery();
            }

            return Result;
        }

        private static List<ProjectState> DataTableToProjectStateList(DataTable dt)
        {
            // A null table gives null, and an empty table gives an empty list. Each item comes
            // from the DataRow constructor, so each one has Valid set.
            List<ProjectState> lst = null;
            if (dt != null)
            {
                lst = new List<ProjectState>();
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(new ProjectState(dr));
                }
            }

            return lst;

        }

        public Int32 UpdateToDB(ConnectionStringSettings cs)
        {
            Int32 Result = 0;
            // Returns the number of affected rows. This is 0 when cs is null or when the timestamp
            // no longer matches.
            if (cs != null)
            {
                DbCommand Command = GetUpdateSQLCommand(cs);
                Result = ExecuteNonQuery(Command, cs);

            }

            return Result;
        }

        public Int32 DeleteFromDB(ConnectionStringSettings cs)
        {
            Int32 Result = 0;
            // Returns how many rows of this element were removed, which can be more than one.
            if (cs != null)
            {
                DbCommand Command = GetDeleteSQLCommand(cs);
                Result = ExecuteNonQuery(Command, cs);
            }

            return Result;
        }

        public Int32 AddToDB(ConnectionStringSettings cs)
        {
            Int32 Result = 0;
            // Returns the number of inserted rows, or 0 when cs is null.
            if (cs != null)
            {
                DbCommand Command = GetInsertSQLCommand(cs);
                Result = ExecuteNonQuery(Command, cs);
            }

            return Result;
        }

        //
        //Get project states list
        //
        public static ProjectState GetElementProjectState(ConnectionStringSettings cs, String ElementId, UInt32 GID, String Module)
        {
            ProjectState ret = null;
            // A null cs returns null. When several rows match, the first row in the table's order
            // is used.
            if (cs != null)
            {
                String strQuery = ProjectState.GetSelectProjectStateSQL(ElementId, GID, Module);
                List<ProjectState> lst = DataTableToProjectStateList(DataConsistencyAccess.GetDataTable(cs, strQuery));
                if (lst != null && (0 < lst.Count))
                {
                    ret = lst[0];
                }
                // If call can't find a ProjectState entry, create a default one
                if (ret == null)
                {
                    // The default object has empty Content, so AddToDB can build its insert. It
                    // also has Valid false and a null UpdateTS, which mark it as not read from the
                    // table.
                    ret = new ProjectState(ElementId, GID, "MOD", Module, "");
                }

            }
            return ret;
        }

        public static List<ProjectState> GetGIDProjectChanges(ConnectionStringSettings cs, UInt32 elementGID)
        {
            // Despite the name, both of these read the ProjectState table. They return null when
            // the table is null.
            String strQuery = ProjectState.GetSelectGIDSQL(elementGID);
            return ProjectState.DataTableToProjectStateList(DataConsistencyAccess.GetDataTable(cs, strQuery));
        }

        public static List<ProjectState> GetModuleProjectChanges(ConnectionStringSettings cs, ProjectChangeModuleTypes modType)
        {
            String strQuery = ProjectState.GetSelectModuleSQL(modType);
            return ProjectState.DataTableToProjectStateList(DataConsistencyAccess.GetDataTable(cs, strQuery));
        }

        //
        // Comparison related members
        //
        int IComparable.CompareTo(object obj)
        {
            // Orders by element ID, then GID, then module, with null strings placed first. The
            // remaining fields are ignored.
            if (obj is ProjectState)
            {
                ProjectState Other = obj as ProjectState;
                int result = String.Compare(m_ElementID, Other.m_ElementID);
                if (0 != result) return result;
                result = m_GID.CompareTo(Other.m_GID);
                if (0 != result) return result;
                return String.Compare(m_Module, Other.m_Module);
            }

            throw new ArgumentException("CompareTo() argument is not a ProjectState", "obj");
        }

        //
        // ICloneable.Clone() related members
        //
        public object Clone()
        {
            // Copies every field into a new object. UpdateTS refers to the same object as in the
            // source.
            return new ProjectState
            {
                m_ElementID = m_ElementID,
                m_GID = m_GID,
                m_Module = m_Module,
                m_Action = m_Action,
                m_UpdateTS = m_UpdateTS,
                m_Content = m_Content,
                m_Valid = m_Valid
            };
        }
     
    }
}
