using System;
using System.Data;

namespace ZentaRa
{
    /// <summary>
    /// A fuel cost tag ([MType]='FC') of the snapshot Tags table.
    /// </summary>
    public class FuelCostTag : MwTag
    {
        protected String m_VarName = String.Empty;

        public FuelCostTag(DataRow Row)
            : base(Row)
        {
            // A null row leaves VarName as the empty string.
            if (Row != null)
            {
                m_VarName = SafeGet.String(Row["VarName"]);
            }
        }

        public String VarName
        {
            get { return m_VarName; }
        }
    }
}
