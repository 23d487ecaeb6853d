using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;

using LordelinServerTracker;

namespace ZentaRa
{ 
    /// <summary>
    /// A utility class to simply move data around between the various database tables, etc.
    /// </summary>
    public class AreaEntryDescriptor
    {
        #region private members

        private string m_Area;

        private int m_AreaNumber;

        private string m_AreaDescription;

        private string m_MeterID;
        private string m_MType = "I";
        // The following is used so that 'fake' areas can be created when there really isn't an Area
        // involved in the system. For example, the "Alarm Management/Graphs, Reports" uses a AreaEntryDescriptor for
        // obtaining the meter, and that's all it needs.
        private static Hashtable s_AreaNameHack = new Hashtable();
        
        #endregion

        #region public access members

        public string Area
        {
            get { return m_Area; }
        }

        public int AreaNumber
        {
            get { return m_AreaNumber; }
        }

        public string AreaDescription
        {
            get
            {
                // An empty description, such as one read from a null column, falls back to the
                // number: area "B7" shows "7".
                if (m_AreaDescription.Length == 0)
                {
                    return m_AreaNumber.ToString();
                }

                return m_AreaDescription;
            }
        }

        public string MeterID
        {
            get { return m_MeterID; }
        }
        public string MType
        {
            get { return m_MType; }
        }

        #endregion

        #region constructors

        public AreaEntryDescriptor(string area, string descr, string meter, string mType): this(area,descr,meter)
        {
            m_MType = mType.Trim();
        }

        public AreaEntryDescriptor(string area, string descr, string meter)
        {
            // area, descr and meter must be non-null, since each is trimmed.
            m_Area = area.Trim();

            // The following should never happen, but we'll wrap it in a try/catch anyway to prevent future catastrophes.
            // the m_Area is made up of an alphabetical followed by a numerical, and the set should be consecutive.
            // However, if we've run into a hiccup in the assignment code, it's possible that the
            // area numbers may not always be consecuitve or maintain the same sequence. We'll therefore use the
            // real area value as the basis for the number.
            string tmp = string.Empty;
            if (0 < m_Area.Length)
            {
                tmp = m_Area.Substring(1);
            }

            // Only names whose text after the first character is all digits count as real areas:
            // "A12" gives 12, while "A" or "A1x" gets a synthetic number.
            if ((0 < tmp.Length) && (0 == tmp.TrimEnd("0123456789".ToCharArray()).Length))
            {
                try
                {
                    // A digit run too long for an int makes Parse throw; the catch leaves the
                    // number at 0 and the name unrecorded.
                    m_AreaNumber = int.Parse(tmp);
                    // Real areas are recorded too, so the same name seen again keeps the same
                    // number.
                    s_AreaNameHack[m_Area] = m_AreaNumber;
                }
                catch { }
            }
            else
            {
                // Not a real 'Area', but we need to keep these in a hash for later.
                if (s_AreaNameHack.Contains(m_Area))
                {
                    m_AreaNumber = (int)s_AreaNameHack[m_Area];
                }
                else
                {
                    // Synthetic numbers come from the size of the shared static table, which also
                    // holds real areas, so they depend on what this process has seen first.
                    // Example: after "A1" and "A2", a new name "Alarms" gets 3.
                    m_AreaNumber = s_AreaNameHack.Count + 1;
                    s_AreaNameHack[m_Area] = m_AreaNumber;
                }
            }

            m_AreaDescription = descr.Trim();
            m_MeterID = meter.Trim();
        }
        #endregion
        /// <summary>
        /// Get the area list from the database via the most recent snapshot
        /// </summary>
        /// <returns>The most recent version of the area list from the snapshot database</returns>
        static public List<AreaEntryDescriptor> GetAreaList(uint serverNo)
        {
            List<AreaEntryDescriptor> areaList = new List<AreaEntryDescriptor>();

            DataTable dataTable = GetAreaData(serverNo);
            // A null table, when no connection settings exist, yields an empty list.
            if (dataTable != null)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Columns follow the SELECT order: area, description, meter name, meter type.
                    AreaEntryDescriptor areaDescriptor = new AreaEntryDescriptor(dr[0].ToString(), dr[1].ToString(), dr[2].ToString(), dr[3].ToString());
                    areaList.Add(areaDescriptor);
                }
            }

            return areaList;
        }

        static public System.Data.DataTable GetAreaData(uint serverNo)
        {
            System.Data.DataTable areaTable = null;
            ConnectionStringSettings cs;

            cs = DataConsistencyAccess.GetConnectionStringSettings(serverNo, DATABASE_ENTITIES.SERVER_ETPC, "ETSnapshot");
            if (cs != null)
            {
                // Only 'I' and 'G' meters tagged oMWScanned are returned, one row per meter,
                // sorted by area then meter.
                string strCmd = @"SELECT Tags.MArea,(SELECT Description FROM MAZDescriptions WHERE Descr=Tags.MArea) AS AreaID, Tags.ComponentName, Tags.MType FROM Tags WHERE (Tags.MType='I' OR Tags.MType='G') AND Tags.VarName='oMWScanned' ORDER BY Tags.MArea, Tags.ComponentName";
                areaTable = DataConsistencyAccess.GetDataTable(cs, strCmd);
            }

            return areaTable;
        }
        public static List<AreaEntryDescriptor> GetAreaNameList(uint serverNo)
        {
            List<AreaEntryDescriptor> areaList = new List<AreaEntryDescriptor>();

            DataTable dataTable = GetAreaNameData(serverNo);
            if (dataTable != null)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Name-only entries have no meter and keep the default type "I".
                    AreaEntryDescriptor areaDescriptor = new AreaEntryDescriptor(dr[0].ToString(), dr[1].ToString(), string.Empty);
                    areaList.Add(areaDescriptor);
                }
            }

            return areaList;
        }

        /// <summary>
        /// Gets the list of Areas - actually AreaIDs - directly from the MazDescriptions.
        /// </summary>
        /// <param name="serverNo"></param>
        /// <returns></returns>
        private static DataTable GetAreaNameData(uint serverNo)
        {
            DataTable areaTable = null;
            ConnectionStringSettings cs;

            cs = DataConsistencyAccess.GetConnectionStringSettings(serverNo, DATABASE_ENTITIES.SERVER_ETPC, "ETSnapshot");
            if (cs != null)
            {
                string strCmd = @"SELECT Descr, Description FROM MAZDescriptions";
                areaTable = DataConsistencyAccess.GetDataTable(cs, strCmd);
            }

            return areaTable;
        }

    }
}
