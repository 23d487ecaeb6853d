/*
 * Loads tag rows from the interchange client into MwTag objects, each holding a tag ID and a
 * component name, and sorts them by component name and then by tag ID. GetInterchangeMWTagList
 * asks the client for a DataTable and builds one object per non-null row through the DataRow
 * constructor. A null client or a null table gives an empty list, not null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Forms;



namespace ZentaRa
{
    public class MwTag : IComparable
    {
        protected int m_TagID;
        protected String m_ComponentName = String.Empty;

        public MwTag() { }

        /// <summary>
        /// A null row leaves TagID at 0 and ComponentName empty. Otherwise the row must have both
        /// the TAGID and ComponentName columns.
        /// </summary>
        public MwTag(DataRow Row)
        {
            if (Row != null)
            {
                m_TagID = SafeGet.Int32(Row["TAGID"]);
                m_ComponentName = SafeGet.String(Row["ComponentName"]);
            }
        }

        public int TagID
        {
            get { return m_TagID; }
        }

        public String ComponentName
        {
            get { return m_ComponentName; }
        }

        //
        // Factory related methods
        //
        public static List<MwTag> GetInterchangeMWTagList(InterchangeClient DBClient)
        {
            List<MwTag> list = new List<MwTag>();
            if (DBClient != null)
            {
                DataTable dt = DBClient.GetInterchangeMWTagData();
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr != null)
                        {
                            MwTag newMwTag = new MwTag(dr);
                            list.Add(newMwTag);
                        }
                    }
                }
            }
            return list;
        }



        //
        // Comparison related members
        //
        public int CompareTo(object obj)
        {
            // Sorts by component name using string CompareTo, which is culture-sensitive. Only
            // equal names fall back to TagID, so the tags of one component come out in ascending
            // ID order. Any argument that is not an MwTag, null included, throws
            // ArgumentException.
            if (obj is MwTag)
            {
                MwTag other = (MwTag)obj;
                int result = ComponentName.CompareTo(other.ComponentName);
                if (result == 0)
                {
                    result = TagID.CompareTo(other.TagID);
                }
                return result;
            }

            throw new ArgumentException("object is not a MwTag");
        }
    }

}
