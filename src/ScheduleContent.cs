using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace ZentaRa
{
    [Serializable]
    public class ScheduleContent : IComparable 
    {
        internal static float s_CurrentVersion = 7.0f;
        
        protected bool m_Locked;
        protected ScheduleContentType m_ContentType = ScheduleContentType.Unknown;
        protected int m_RampUp = 10;
        protected int m_RampDown = 10;
        protected ScheduleType m_Type = ScheduleType.Dynamic;
        internal ScheduleModel m_Model;
        protected string m_MW = string.Empty;
        protected string m_TariffID = string.Empty;
        protected float m_MarketQuote;
        protected float m_ModifyAdder;
        internal bool m_POT;
        protected string m_FuelCost = string.Empty;
        protected int m_DynamicTagID = -1;

        // This variable is not settable, it always contains the version of ScheduleContent this version is bound with...
        internal float m_Version = s_CurrentVersion;

        public ScheduleContent()
        { }

        public void Copy(ScheduleContent Other)
        {
            // Other must not be null. Copying onto itself is skipped. Unlike the other overloads,
            // this one also carries over m_Version.
            if(this != Other)
            {
                m_ContentType = Other.m_ContentType;
                m_Locked = Other.m_Locked;
                m_RampUp = Other.m_RampUp;
                m_RampDown = Other.m_RampDown;
                m_Type = Other.m_Type;
                m_Model = Other.m_Model;
                m_MW = Other.m_MW;
                m_TariffID = Other.m_TariffID;
                m_MarketQuote = Other.m_MarketQuote;
                m_ModifyAdder = Other.m_ModifyAdder;
                m_POT = Other.m_POT;
                m_FuelCost = Other.m_FuelCost;
                m_DynamicTagID = Other.m_DynamicTagID;
				m_Version = Other.m_Version;
            }
        }

        /// <summary>
        /// Copies the meter fields only; FuelCost and m_Version keep their current values.
        /// </summary>
        public void Copy(MeterScheduleContent Other)
        {
			m_ContentType = Other.ContentType;
			m_Locked = Other.Locked;
            m_RampUp = Other.RampUp;
            m_RampDown = Other.RampDown;
            m_Type = Other.Type;
            m_Model = Other.Model;
            m_MW = Other.MW;
            m_TariffID = Other.TariffID;
            m_MarketQuote = Other.MarketQuote;
            m_ModifyAdder = Other.ModifyAdder;
            m_POT = Other.POT;
            m_DynamicTagID = Other.DynamicTagID;
        }

        /// <summary>
        /// Copies the fuel fields only; ramp, model, MW, tariff, quote, adder, POT and m_Version
        /// keep their current values.
        /// </summary>
        public void Copy(FuelScheduleContent Other)
        {
            m_ContentType = Other.ContentType;
            m_Locked = Other.Locked;
            m_Type = Other.Type;
            m_FuelCost = Other.FuelCost;
            m_DynamicTagID = Other.DynamicTagID;
        }

        protected string GetContentXml()
        {
            // Only Meter uses the meter writer; every other type, including the default Unknown,
            // is written as fuel.
            if(ScheduleContentType.Meter == m_ContentType) 
            {
                return MeterScheduleContent.GetContentXml(this);
            }
            return FuelScheduleContent.GetContentXml(this);
        }

        /// <summary>
        /// Can read the xml form....
        /// </summary>
        /// <param name="XML"></param>
        /// <param name="Content"></param>
        public static void GetContent(string XML, ScheduleContent Content)
        {
            // Try the OLD MeterSchedule format first (carries over all the old columns)
            if (0 < XML.IndexOf(typeof(MeterScheduleContent).Name)) 
            {
                // The type name only counts when it appears after the first character, which holds
                // in XML where it follows an opening bracket; any other text goes to the fuel
                // reader. XML must not be null.
                MeterScheduleContent.GetContent(XML, Content);
            }
            else
            {
                FuelScheduleContent.GetContent(XML, Content);
            }
        }

		#region Old Schedule took 1 Class and do all the work unilaterally.  Yet loses info and all functionality when it is serialized and deserialized

		/// <summary>
		/// Old Schedule took 1 Class and do all the work unilaterally.  Yet loses info and all functionality when it is serialized and deserialized
		/// </summary>
		[XmlAttribute]
        public ScheduleContentType ContentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; }
        }

		/// <summary>
		/// Old schedule took 1 Class to do all the work and serialware...yet lost all functionality when made into a CLIENT (no native function) and seraliazed/deserialized (lost the inherited source)
		/// </summary>
		[XmlAttribute]
        public virtual bool Locked
        {
            get { return m_Locked; }
            set { m_Locked = value; }
        }

        [XmlAttribute]
        public int RampUp
        {
            get { return m_RampUp; }
            set { m_RampUp = value; }
        }

        [XmlAttribute]
        public int RampDown
        {
            get { return m_RampDown; }
            set { m_RampDown = value; }
        }

        [XmlAttribute]
        public ScheduleType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

		[XmlAttribute]
        public virtual ScheduleModel Model
        {
            get { return m_Model; }
            set
            {
                m_Model = value;
                // BuySell is stored as Buy. The Copy overloads assign m_Model directly and do not
                // go through this mapping.
                if (m_Model == ScheduleModel.BuySell)
                {
                    m_Model = ScheduleModel.Buy;
                }
            }
        }

		[XmlAttribute]
		public string MW
        {
            get { 
                // Dynamic schedules expose an empty MW but keep the stored m_MW, so XML written
                // through this property drops it, while CompareTo still compares the stored value.
                if (ScheduleType.Dynamic == m_Type)
                    return String.Empty;
                return m_MW;
            }

            set { m_MW = value; }
        }

		[XmlAttribute]
		public string TariffID
        {
            get { return m_TariffID; }
            set { m_TariffID = value; }
        }
        
		[XmlAttribute]
		public float MarketQuote
        {
            get { return m_MarketQuote; }
            set { m_MarketQuote = value; }
        }

		[XmlAttribute]
		public float ModifyAdder
        {
            get { return m_ModifyAdder; }
            set { m_ModifyAdder = value; }
        }

		[XmlAttribute]
		public virtual bool POT
        {
            get { return m_POT; }
            set { m_POT = value; }
        }

        [XmlAttribute]
        public string FuelCost
        {
            get { return m_FuelCost; }
            set { m_FuelCost = value; }
        }

		[XmlAttribute]
		public int DynamicTagID
        {
            get { return m_DynamicTagID; }
            set { m_DynamicTagID = value; }
        }

		/// <summary>
		/// The OLD MeterSchedule is from the classic OpCon - Check the c:\code\BuiltModules Directory for older Op....dlls
		/// The OLD ScheduleContent lived in the Windows based Op4 GUI - Shares the same code as Op4Client for OpConSchedule...but is a different class (Schedule vs FuelSchedule vs MeterSchedule)
		/// MeterScheduleContent ScheduleContent is an unserialized, readonly, MeterScheduleContent (to test XML converstion stored inside DB)
		/// By beng in full C# we only have 1 version - the current one.
		/// </summary>
		[XmlAttribute]
		public float Version
        {
            // The getter ignores m_Version and always returns s_CurrentVersion, so serialized
            // output is stamped with the current version; the setter only records the value a
            // reader supplied.
            get { return s_CurrentVersion; }
            set { m_Version = value;  }
            //  This is mainly used with the serialization and declaring the type
            //  declared  <ff:schedule Version="4" ...>
        }

		#endregion

		#region IComparable Members

		/// <summary>
		/// Orders by content type, then schedule type, then the meter or fuel fields. A null
		/// argument also throws ArgumentException. Meter comparison needs non-null m_MW and
		/// m_TariffID.
		/// </summary>
		public virtual int CompareTo(object obj)
        {
            if (!(obj is ScheduleContent))
                throw new ArgumentException("CompareTo() argument is not a ScheduleContent", "obj");

            ScheduleContent sc = obj as ScheduleContent;

            int cmp = m_ContentType.CompareTo(sc.m_ContentType);
            if (cmp != 0) return cmp;
            cmp = m_Type.CompareTo(sc.m_Type);
            if (cmp != 0) return cmp;

            if (m_ContentType == ScheduleContentType.Meter)
            {
                cmp = m_Locked.CompareTo(sc.m_Locked);
                if (cmp != 0) return cmp;
                // Model and POT are read through their virtual properties, so overrides take part
                // in the ordering.
                cmp = this.Model.CompareTo(sc.Model);
                if (cmp != 0) return cmp;
                cmp = m_MW.CompareTo(sc.m_MW);
                if (cmp != 0) return cmp;
                cmp = m_TariffID.CompareTo(sc.m_TariffID);
                if (cmp != 0) return cmp;
                cmp = m_MarketQuote.CompareTo(sc.m_MarketQuote);
                if (cmp != 0) return cmp;
                cmp = m_RampUp.CompareTo(sc.m_RampUp);
                if (cmp != 0) return cmp;
                cmp = m_RampDown.CompareTo(sc.m_RampDown);
                if (cmp != 0) return cmp;
                cmp = m_ModifyAdder.CompareTo(sc.m_ModifyAdder);
                if (cmp != 0) return cmp;
                cmp = this.POT.CompareTo(sc.POT);
                if (cmp != 0) return cmp;
                // The tag ID only breaks ties for dynamic schedules; two static meter schedules
                // that differ only in tag ID compare equal.
                if (m_Type == ScheduleType.Dynamic)
                {
                    cmp = m_DynamicTagID.CompareTo(sc.m_DynamicTagID);
                }

                return cmp;
            }

            // Fuel content is ordered only by content type, schedule type and FuelCost as text, so
            // "10" sorts before "9".
            cmp = m_FuelCost.CompareTo(sc.m_FuelCost);
            return cmp;
        }

        #endregion
    }
}
