/*
 * Wraps one stored project-change record whose Content string carries MeterPMaxData settings, and
 * exposes those settings as properties. GetMeterPMax selects by element id with the same
 * s_WattMeterGid and s_ITS values that the new-record constructor passes to the base. Update
 * serializes MeterData into m_Content, then inserts or updates the row.
 */
using System;
using System.Data;
using System.Configuration;

namespace ZentaRa
{
    public class MeterPMax : ProjectChange
    {
        internal static readonly uint s_WattMeterGid = 0x82220001;
        private static readonly string s_ITS = "ITS";
        private MeterPMaxData MeterData;

        public MeterPMax(DataRow Data)
            : base(Data)
        {
            // When Content does not parse, GetContent leaves MeterData null. IsValid is then
            // false, the getters return NetSchedulePower and 0, and the setters do nothing.
            MeterPMaxData.GetContent(Content, out MeterData);
        }

        public MeterPMax(string ElementId)
            : base(ElementId, s_WattMeterGid, "MOD", s_ITS, string.Empty)
        {
            // A record not yet stored starts with InterchangeCapabilityLimit and both user values
            // at 0.
            MeterData = new MeterPMaxData();
            MeterData.PMaxCalculationType = MeterPMaxCalculationType.InterchangeCapabilityLimit;
            MeterData.UserDefinedMW = 0F;
            MeterData.UserDefinedPercent = 0F;
        }

        public static MeterPMax GetMeterPMax(InterchangeClient DBClient, string ElementID)
        {
            MeterPMax project = null;
            DataTablePack dtp = new DataTablePack(DBClient.GetConnectionStringSettings(LordelinServerTracker.DATABASE_ENTITIES.ISOMODEL), GetSelectMeterSQL(ElementID), true);
            if (dtp.Fill())
            {
                if (0 < dtp.dt.Rows.Count)
                {
                    project = new MeterPMax(dtp.dt.Rows[0]);
                }
            }
            // This overload never returns null: a failed fill or an empty result gives a new
            // unsaved record for the element id.
            if (null == project)
            {
                project = new MeterPMax(ElementID);
            }
            return project;
        }

        public static MeterPMax GetMeterPMax(ConnectionStringSettings cs, string ElementID)
        {
            MeterPMax project = null;
            DataTablePack dtp = new DataTablePack(cs, GetSelectMeterSQL(ElementID), true);
            if (dtp.Fill())
            {
                if (0 < dtp.dt.Rows.Count)
                {
                    project = new MeterPMax(dtp.dt.Rows[0]);
                }
            }
            // Unlike the other overload, this one returns null when the fill fails or no row
            // matches.
            return project;
        }

        protected static string GetSelectMeterSQL(string ElementId)
        {
            return GetSelectProjectChangeSQL(ElementId, s_WattMeterGid, s_ITS);
        }

        public MeterPMaxCalculationType PMaxCalculationType
        {
            get {
                return IsValid() ? MeterData.PMaxCalculationType : MeterPMaxCalculationType.NetSchedulePower;
            }
            set { if (null != MeterData) MeterData.PMaxCalculationType = value;  }
        }
        public float UserDefinedPercent
        {
            get
            {
                return IsValid() ? MeterData.UserDefinedPercent : 0F;
            }
            set { if (null != MeterData) MeterData.UserDefinedPercent = value; }
        }
        public float UserDefinedMW
        {
            get
            {
                return IsValid() ? MeterData.UserDefinedMW : 0F;
            }
            set { if (null != MeterData) MeterData.UserDefinedMW = value; }
        }

        public bool IsValid()
        {
            return (Valid && (null != MeterData));
        }

        public void Update(InterchangeClient DBClient)
        {
            // If MeterData is null, MeterPMaxData.Copy skips the null source, so the stored
            // content holds default values instead of throwing.
            m_Content = MeterPMaxData.GetContentXml(MeterData);
            int RecordsUpdated = 0;
            // A null UpdateTS is taken to mean the record has no row yet, so it is inserted rather
            // than updated.
            if (null == UpdateTS)
            {
                // Create new row
                RecordsUpdated = AddToDB(DBClient.GetConnectionStringSettings(LordelinServerTracker.DATABASE_ENTITIES.ISOMODEL));
                // Update "this" after successful insert
                MeterPMax refresh = GetMeterPMax(DBClient, ID);
                // After the insert, the row is read back through the overload that never returns
                // null and copied into this instance.
                Copy(refresh);
            }
            else
            {
                // Update existing Row
                RecordsUpdated = UpdateToDB(DBClient.GetConnectionStringSettings(LordelinServerTracker.DATABASE_ENTITIES.ISOMODEL));
            }
            return;
        } // End of Update()

    } // End of class MeterPMax
} // End of namespace ZentaRa
