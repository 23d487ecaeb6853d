/*
 * Represents one row of the ETInterchange ProjectChanges table, keyed by element ID, GID and
 * module, and moves it between that table and SQL Server. Reads build SQL text, pass it to
 * DataConsistencyAccess.GetDataTable and turn each returned row into an object through the DataRow
 * constructor. Writes go the other way: a Get...SQLCommand method builds a parameterised DbCommand
 * from the fields. Then Update, Delete, Insert or one of the ...ToDB methods opens a connection
 * from the same ConnectionStringSettings, runs the command and returns the number of affected
 * rows. Valid is set only by the row constructor and by the constructor that takes another change.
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
    public class ProjectChange : IComparable, ICloneable
    {
        private String    m_ElementID;

        private Int64     m_GID;
        /// <summary>
        /// These initializers give every object Action Mod and Module UNK, including objects from
        /// the default constructor or from a null _Other.
        /// </summary>
        private String    m_Action = "Mod";
        private String    m_Module = "UNK";

        /// <summary>
        /// Holds the raw column value, so it can be DBNull when the row had none. It is never
        /// parsed.
        /// </summary>
        private Object    m_UpdateTS;
        protected String  m_Content; 

        private Boolean   m_Valid;

        //
        // Content-related methods
        //
        public virtual void Copy(ProjectChange Other)
        {
            // Copies every field, so afterwards this object compares equal to Other under
            // CompareTo. UpdateTS ends up as the same object reference as Other's. Other must be
            // non-null.
            m_ElementID = Other.m_ElementID;
            m_GID       = Other.m_GID;
            m_Action    = Other.m_Action; 
            m_Module    = Other.m_Module;
            m_UpdateTS  = Other.m_UpdateTS; 
            m_Content   = Other.m_Content; 
            m_Valid     = Other.m_Valid;  
        }

        //
        // Class member access
        //
        public String ID
        {
            get
            {
                return m_ElementID;
            }
        }
        public Int64 GID
        {
            get
            {
                return m_GID;
            }
        }
        public String Action
        {
            get
            {
                return m_Action;
            }
        }
        public String Module
        {
            get
            {
                return m_Module;
            }
            set
            {
                m_Module = value;
            }
        }
        public Object UpdateTS
        {
            get
            {
                return m_UpdateTS;
            }
        }
        public String Content
        {
            get
            {
                return m_Content;
            }
            set
            {
                m_Content = value;
            }
        }
        public ProjectChangeModuleTypes ModuleType
        {
            get
            {
                // Uses exact, case-sensitive comparison against the enum names. For example, "AGC"
                // gives AGC, while "agc" or any other text gives UNK.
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
                // Only the exact text DEL counts as Deleted. "Del", "Mod" and "MOD" all map to
                // Modified.
                if (m_Action == "DEL") return ProjectChangeActionTypes.Deleted;
                return ProjectChangeActionTypes.Modified;
            }
        }

        public Boolean Valid
        {
            get
            {
                return m_Valid;
            }
        }


        //
        // Constructors
        //
        public ProjectChange() { }

        public ProjectChange(String _ElementID, UInt32 _GID, String _Action, String _Module, String _Content)
        {
            // This constructor leaves UpdateTS null and Valid false. The UInt32 GID widens into
            // the Int64 field.
            m_ElementID = _ElementID;  
            m_GID = _GID;
            m_Action = _Action;  
            m_Module = _Module;  
            m_Content = _Content;  
        }

        public ProjectChange(ProjectChange _Other, UInt32 _GID, String _Action, String _Module, String _Content)
        {
            // Only the element ID comes from _Other. If _Other is null, every argument is ignored
            // and the object keeps its defaults: null ID, GID 0, Action Mod, Module UNK and Valid
            // false.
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

        public ProjectChange(DataRow Data)
        {           
            // The row must have the ElementID, GID, Action, Module, UpdateTS and Content columns.
            // A missing column makes the DataRow indexer throw.
            m_ElementID = SafeGet.String(Data["ElementID"]).Trim();
            m_GID = SafeGet.Int64(Data["GID"]);
            m_Action = SafeGet.String(Data["Action"]);
            m_Module = SafeGet.String(Data["Module"]);
            m_UpdateTS = Data["UpdateTS"];
            m_Content = SafeGet.String(Data["Content"]);
            m_Valid = true;

        }

        //
        // Update related members
        //
        DbCommand GetUpdateSQLCommand(ConnectionStringSettings cs)
        {
            // The WHERE clause matches on ElementID, GID and Action, and @Action is bound to Mod.
            // So only the Mod row for this element and GID is changed, and a DEL row is never
            // touched here. Content and Module are the only columns written.
            StringBuilder SQL = new StringBuilder();
            SQL.Append("UPDATE [ETInterchange].[dbo].[ProjectChanges] SET [Content]=@Content, [Module]=@Module");
            SQL.Append(" WHERE [ElementID]=@ElementID AND [GID]=@GID AND [Action]=@Action");


            // The command comes from the provider named in cs, but the parameters are SqlClient
            // types. So cs.ProviderName must name the SqlClient provider.
            DbProviderFactory   SQLServerClient = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand   Command;

            Command = SQLServerClient.CreateCommand();
            Command.CommandText = SQL.ToString();


            // The size follows the current Content length, so 120 characters gives a size of 120.
            // Null Content gets size 0 and a DBNull value, which sets the column to NULL.
            SqlParameter ParameterContent = new SqlParameter("@Content", SqlDbType.NVarChar, (null == Content) ? 0 : Content.Length);
            ParameterContent.Value = (null == m_Content) ? (object)DBNull.Value : m_Content;
            Command.Parameters.Add(ParameterContent);

            SqlParameter ParameterModule = new SqlParameter("@Module", SqlDbType.NChar, 3);
            ParameterModule.Value = m_Module;
            Command.Parameters.Add(ParameterModule);

            SqlParameter ParameterUpdate = new SqlParameter("@TSUpdate", SqlDbType.Timestamp) ;
            ParameterUpdate.Value = m_UpdateTS;
            Command.Parameters.Add(ParameterUpdate);

            // m_ElementID must be non-null here, or Length throws.
            SqlParameter ParameterElementID = new SqlParameter("@ElementID", SqlDbType.NChar, m_ElementID.Length);
            ParameterElementID.Value = m_ElementID;
            Command.Parameters.Add(ParameterElementID);

            SqlParameter ParameterGID = new SqlParameter("@GID", SqlDbType.BigInt);         
            ParameterGID.Value = m_GID;
            Command.Parameters.Add(ParameterGID);


            SqlParameter ParameterAction = new SqlParameter("@Action", SqlDbType.NChar, 3);
            ParameterAction.Value = "Mod";
            Command.Parameters.Add(ParameterAction);


            return Command;
        }

        public Int32 Update(ConnectionStringSettings cs)
        {
            Int32 Result = 0;
            // A null cs skips all work and returns 0. Otherwise the result is the affected-row
            // count from ExecuteNonQuery, which is 0 when no row matches.
            if (cs != null)
            {
                try
                {
                    using DbCommand Command = GetUpdateSQLCommand(cs);
                    // A second factory lookup on the same provider name creates the connection, so
                    // the command and the connection come from one provider.
                    DbProviderFactory provider = DbProviderFactories.GetFactory(cs.ProviderName);

                    using DbConnection Connection = provider.CreateConnection();
                    Connection.ConnectionString = cs.ConnectionString;
                    Command.Connection = Connection;

                    // The using declarations dispose both the command and the connection when the
                    // try block ends, whether or not execution throws.
                    Connection.Open();
                    Result =  Command.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    // Every failure, including errors while building the command, is rethrown as a
                    // DataException. It carries a user-facing message and keeps the original
                    // exception as InnerException.
                    String strMsg = "There's error when update record to SQL server. "+
                        "Please check the <connectionStrings> section in your NORRITIX.exe.config file, "+
                        "and make sure the SQL server is in service.\n\nError message: "+e.Message;
                    throw new DataException(strMsg, e);
                }
            }

            return Result;
        }

        //
        // Delete related members
        //
        DbCommand GetDeleteSQLCommand(ConnectionStringSettings cs)
        {
            StringBuilder SQL = new StringBuilder(); 
            // Filters on ElementID alone, so every row of this element is removed, whatever its
            // GID, Module or Action.
            SQL.Append("DELETE FROM [ETInterchange].[dbo].[ProjectChanges] WHERE [ElementID]=@ElementID ");


            DbProviderFactory   SQLServerClient = DbProviderFactories.GetFactory(cs.ProviderName);
            DbCommand   Command;

            Command = SQLServerClient.CreateCommand();
            Command.CommandText = SQL.ToString();

            SqlParameter ParameterElementID = new SqlParameter("@ElementID", SqlDbType.NChar, m_ElementID.Length);
            ParameterElementID.Value = m_ElementID;
            Command.Parameters.Add(ParameterElementID);
            return Command;
        }

        public Int32 Delete(ConnectionStringSettings cs)
        {
            // Same flow and error wrapping as Update. The result is the number of rows deleted,
            // which can be more than 1 for one element.
            Int32 Result = 0;
            if (cs != null)
            {
                try
                {
                    using DbCommand Command = GetDeleteSQLCommand(cs);
                    DbProviderFactory provider = DbProviderFactories.GetFactory(cs.ProviderName);

                    using DbConnection Connection = provider.CreateConnection();
                    Connection.ConnectionString = cs.ConnectionString;
                    Command.Connection = Connection;

                    Connection.Open();
                    Result = Command.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    String strMsg = "There's error when Delete record in SQL server. " +
                        "Please check the <connectionStrings> section in your NORRITIX.exe.config file, " +
                        "and make sure the SQL server is in service.\n\nError message: " + e.Message;
                    throw new DataException(strMsg, e);
                }
            }

            return Result;
        }

        //
        // Insert related members
        //
        DbCommand GetInsertSQLCommand(ConnectionStringSettings cs)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO [ETInterchange].[dbo].[ProjectChanges] ([ElementID], [GID], [Action],[Module],[Content])");
            // The SQL text fixes Action to Mod, so m_Action is never stored by an insert. No
            // UpdateTS value is supplied.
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

            // Null Content becomes a NULL column, as in the update command.
            SqlParameter ParameterContent = new SqlParameter("@Content", SqlDbType.NVarChar, (null == Content) ? 0 : Content.Length);
            ParameterContent.Value = (null == m_Content) ? (object)DBNull.Value : m_Content;
            Command.Parameters.Add(ParameterContent);

            return Command;
        }

        public Int32 Insert(ConnectionStringSettings cs)
        {
            // Same flow and error wrapping as Update. The result is the number of rows inserted.
            Int32 Result = 0;
            if (cs != null)
            {
                try
                {
                    using DbCommand Command = GetInsertSQLCommand(cs);
                    DbProviderFactory provider = DbProviderFactories.GetFactory(cs.ProviderName);

                    using DbConnection Connection = provider.CreateConnection();
                    Connection.ConnectionString = cs.ConnectionString;
                    Command.Connection = Connection;

                    Connection.Open();
                    Result = Command.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    String strMsg = "There's error when Insert record to SQL server. " +
                        "Please check the <connectionStrings> section in your NORRITIX.exe.config file, " +
                        "and make sure the SQL server is in service.\n\nError message: " + e.Message;
                    throw new DataException(strMsg, e);
                }
            }

            return Result;
        }


        //
        // Select related members
        //
        static String EscapeSql(String value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal: O'Neil
            // becomes O''Neil. Null stays null, and StringBuilder.Append then adds nothing, which
            // leaves the filter as [ElementID]=''.
            if (value == null) return null;
            return value.Replace("'", "''");
        }

        static String GetSelectElementSQL(String elementId)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectChanges] WHERE [ElementID]='");
            SQL.Append(EscapeSql(elementId));
            SQL.Append("'");
            return SQL.ToString();
        }

        static String GetSelectGIDSQL(UInt32 gid)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectChanges] WHERE [GID]=");
            // The GID is an unsigned integer, so it goes into the SQL unquoted and needs no
            // escaping.
            SQL.Append(gid);
            return SQL.ToString();
        }

        protected static String GetSelectGeneratorSQL(String elementId)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectChanges] WHERE [ElementID]='");
            SQL.Append(EscapeSql(elementId));
            // On top of the element filter, adds a Module filter of AGC and a fixed GID literal.
            SQL.Append("' and [Module]='" + ProjectChangeModuleTypes.AGC.ToString() + "' and [GID]=2182283265");
            return SQL.ToString();
        }

        protected static String GetSelectProjectChangeSQL(String ElementId, UInt32 GID, String Module)
        {
            // Both strings are escaped, and the GID is appended as a number. For example,
            // ElementId A1, Module AGC and GID 7 give WHERE [ElementID]='A1' and [Module]='AGC'
            // and [GID]=7.
            StringBuilder SQL = new StringBuilder();
            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectChanges] WHERE [ElementID]='");
            SQL.Append(EscapeSql(ElementId));
            SQL.Append("' and [Module]='");
            SQL.Append(EscapeSql(Module));
            SQL.Append("' and [GID]=");
            SQL.Append(GID.ToString());
            return SQL.ToString();
        }

        static String GetSelectModuleSQL(ProjectChangeModuleTypes modType)
        {
            StringBuilder SQL = new StringBuilder();
            // Any enum value that is not listed, UNK included, selects rows whose Module is UNK.
            String modTypeStr = "UNK";

            switch (modType)
            {
                case ProjectChangeModuleTypes.AGC: modTypeStr = "AGC"; break;
                case ProjectChangeModuleTypes.ILS: modTypeStr = "ILS"; break;
                case ProjectChangeModuleTypes.ITS: modTypeStr = "ITS"; break;
                case ProjectChangeModuleTypes.PRI: modTypeStr = "PRI"; break;
                case ProjectChangeModuleTypes.SLF: modTypeStr = "SLF"; break;
                case ProjectChangeModuleTypes.SSM: modTypeStr = "SSM"; break;
            }

            SQL.Append("SELECT * FROM [ETInterchange].[dbo].[ProjectChanges] WHERE [Module]='");
            SQL.Append(modTypeStr);
            SQL.Append("'");
            return SQL.ToString();
        }

        private Int32 ExecuteNonQuery(DbCommand c, ConnectionStringSettings cs)
        {
            // Takes ownership of c: the using declaration disposes it after execution, so the
            // caller must not reuse it. Failures are wrapped in a DataException with a generic
            // message. A null cs returns 0 and leaves c undisposed.
            Int32 Result = 0;
            if (cs != null)
            {
                try
                {
                    using DbCommand Command = c;
                    DbProviderFactory provider = DbProviderFactories.GetFactory(cs.ProviderName);

                    using DbConnection Connection = provider.CreateConnection();
                    Connection.ConnectionString = cs.ConnectionString;
                    Command.Connection = Connection;

                    Connection.Open();
                    Result = Command.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    String strMsg = "There's error when execute command on SQL server. " +
                        "Please check the <connectionStrings> section in your NORRITIX.exe.config file, " +
                        "and make sure the SQL server is in service.\n\nError message: " + e.Message;
                    throw new DataException(strMsg, e);
                }
            }

            return Result;
        }
        private static List<ProjectChange> DataTableToProjectChangeList(DataTable dt)
        {
            // A null table gives null, not an empty list. An empty table gives an empty list, and
            // every item built from a row has Valid set.
            List<ProjectChange> lst = null;
            if (dt != null)
            {
                lst = new List<ProjectChange>();
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(new ProjectChange(dr));
                }
            }

            return lst;

        }

        public Int32 UpdateToDB(ConnectionStringSettings cs)
        {
            Int32 Result = 0;
            // Here the command is built before ExecuteNonQuery's try block. So an exception while
            // building it, such as one from a null element ID, reaches the caller unwrapped,
            // unlike in Update.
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
            // Removes every row of this element, as Delete does, with the same early-build
            // behaviour as UpdateToDB.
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
            // Inserts a Mod row, building the command outside the try block as UpdateToDB does.
            if (cs != null)
            {
                DbCommand Command = GetInsertSQLCommand(cs);
                Result = ExecuteNonQuery(Command, cs);
            }

            return Result;
        }
        //
        //Get project changes list
        //
        public static List<ProjectChange> GetElementProjectChanges(ConnectionStringSettings cs, String elementId)
        {
            List<ProjectChange> lstChanges=null;

            // A null cs returns null. Otherwise the caller gets at least one item. If the query
            // finds no rows or the table is null, a placeholder is added that holds only the
            // untrimmed elementId, with GID 0, Action Mod, Module UNK and Valid false.
            if (cs != null)
            {
                String strQuery = ProjectChange.GetSelectElementSQL(elementId);
                lstChanges =  ProjectChange.DataTableToProjectChangeList(DataConsistencyAccess.GetDataTable(cs,strQuery));
                if (lstChanges == null)
                {
                    lstChanges = new List<ProjectChange>();
                }
                if (lstChanges.Count == 0)
                {
                    ProjectChange p = new ProjectChange();
                    p.m_ElementID = elementId;
                    lstChanges.Add(p);
                }
            }

            return lstChanges;
        }

        public static List<ProjectChange> GetGIDProjectChanges(ConnectionStringSettings cs, UInt32 elementGID)
        {
            // Unlike the element lookup, these return null when GetDataTable yields null and an
            // empty list when nothing matches. cs is passed on without a null check.
            String strQuery = ProjectChange.GetSelectGIDSQL(elementGID);
            return ProjectChange.DataTableToProjectChangeList(DataConsistencyAccess.GetDataTable(cs, strQuery));
        }

        public static List<ProjectChange> GetModuleProjectChanges(ConnectionStringSettings cs, ProjectChangeModuleTypes modType)
        {
            String strQuery = ProjectChange.GetSelectModuleSQL(modType);
            return ProjectChange.DataTableToProjectChangeList(DataConsistencyAccess.GetDataTable(cs, strQuery));
        }


        //
        // Comparison related members
        //
        int IComparable.CompareTo(object obj)
        {
            // Orders by element ID, then GID, then module, using String.Compare, which places null
            // before any string. Action, Content and UpdateTS play no part, so two changes that
            // differ only there compare equal. As an explicit interface member, it is reached only
            // through IComparable, for example by List.Sort.
            if (obj is ProjectChange)
            {
                ProjectChange Other = obj as ProjectChange;
                int result = String.Compare(m_ElementID, Other.m_ElementID);
                if (0 != result) return result;
                result = m_GID.CompareTo(Other.m_GID);
                if (0 != result) return result;
                return String.Compare(m_Module, Other.m_Module);
            }

            throw new ArgumentException("CompareTo() argument is not a ProjectChange", "obj");
        }

        //
        // ICloneable.Clone() related members
        //
        public object Clone()
        {
            // Copies the same fields as Copy into a new object. It is returned as object, so
            // callers must cast it back to ProjectChange.
            return new ProjectChange
            {
                m_ElementID = this.m_ElementID,
                m_GID = this.m_GID,
                m_Module = this.m_Module,
                m_Action = this.m_Action,
                m_UpdateTS = this.m_UpdateTS,
                m_Content = this.m_Content,
                m_Valid = this.m_Valid
            };
        }
    }
}
