/*
 * Mirrors meter schedule content as a flat, XML-serializable object whose values are written as
 * attributes. GetContentXml copies a ScheduleContent into a fresh instance and serializes it to a
 * string. GetContent deserializes such a string and pushes the values back through
 * ScheduleContent.Copy(MeterScheduleContent). Copy accepts only Meter content, so any other source
 * leaves the defaults set on the fields.
 */
using System;
using System.Xml.Serialization;

namespace ZentaRa
{
    /// <summary>
    /// This is the old win-OP3 ust-the-identical-xml open-vms format.  We have to mirror EXACTLY for backward/forward compatability
    /// The WIN-OP3 code did not process lower case data....It was c0nverted to all caps when output to the XML stream!
    /// </summary>
    [Serializable]
	public class MeterScheduleContent
    {
        protected bool m_Locked;
        protected ScheduleModel m_Model;
        protected float m_MarketQuote;
        protected float m_ModifyAdder;
        protected bool m_POT;
        /// <summary>
        /// These defaults (ramps of 10, Dynamic type, tag -1) are what gets serialized when Copy
        /// rejects its source.
        /// </summary>
        protected int m_RampUp = 10;
        protected int m_RampDown = 10;
        protected ScheduleType m_Type = ScheduleType.Dynamic;
        protected string m_MW = string.Empty;
        protected string m_TariffID = string.Empty;
        protected int m_DynamicTagID = -1;

        public MeterScheduleContent() { }

		public MeterScheduleContent(ScheduleContent Other)
		{
			Copy(Other);
		}

		public void Copy(ScheduleContent Other)
        {
			// A null or non-Meter source is ignored rather than rejected, so the instance keeps
			// whatever it already held.
			if (Other != null && Other.ContentType == ScheduleContentType.Meter)
			{
				// Locked goes through the virtual property, so for a Schedule it comes back true
				// whenever Inactive is not New.
				m_Locked = Other.Locked;
				m_RampUp = Other.RampUp;
				m_RampDown = Other.RampDown;
				m_Type = Other.Type;
				// Model and POT are read from the fields, not the properties, so a Schedule's
				// reversal-aware overrides are bypassed and the stored, unreversed values are
				// copied.
				m_Model = Other.m_Model;
				// MW goes through its getter, so a Dynamic source yields an empty string here.
				m_MW = Other.MW;
				m_TariffID = Other.TariffID;
				m_MarketQuote = Other.MarketQuote;
				m_ModifyAdder = Other.ModifyAdder;
				m_POT = Other.m_POT;
				m_DynamicTagID = Other.DynamicTagID;
			}
        }

        /// <summary>
        /// Used as v2 Stream...
        /// </summary>
        /// <param name="scheduleContent"></param>
		/// <returns></returns>
        static internal string GetContentXml(ScheduleContent scheduleContent)
        {
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(MeterScheduleContent));
            // Because Copy filters on ContentType, a non-Meter argument produces XML carrying only
            // the defaults.
            MeterScheduleContent schedForm = new MeterScheduleContent();
            schedForm.Copy(scheduleContent);
            serializer.Serialize(stringWriter, schedForm); // Creates the full Input stream (v2) XML we need
            return stringWriter.ToString();
        }

        static internal void GetContent(string XML, ScheduleContent Content)
        {
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(MeterScheduleContent));
                System.IO.StringReader stringReader = new System.IO.StringReader(XML);
                MeterScheduleContent sched = serializer.Deserialize(stringReader) as MeterScheduleContent;
                // Deserialize can return null here, and Copy would then throw; the catch below
                // absorbs that and any parse error, leaving Content unchanged.
                Content.Copy(sched);
            }
            catch {}

        }

        #region Old Schedule took 1 Class and do all the work unilaterally and serialized

        [XmlAttribute]
        public ScheduleContentType ContentType
        {
            // Fixed at Meter, so content read back through ScheduleContent.Copy is always tagged
            // as meter content.
            get { return (ScheduleContentType.Meter); }
        }

        [XmlAttribute]
        public bool Locked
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
        public ScheduleModel Model
        {
            get { return m_Model; }
            set
            {
                m_Model = value;
                // BuySell is folded into Buy, so neither a setter call nor deserialization ever
                // stores BuySell.
                if (m_Model == ScheduleModel.BuySell)
                {
                    m_Model = ScheduleModel.Buy;
                }
            }
        }

        [XmlAttribute]
        public string MW
        {
            get
            {
                // Dynamic schedules hide MW; the stored value survives but is written out as empty
                // while Type is Dynamic.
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
        public bool POT
        {
            get { return m_POT; }
            set { m_POT = value; }
        }

        [XmlAttribute]
        public int DynamicTagID
        {
            get { return m_DynamicTagID; }
            set { m_DynamicTagID = value; }
        }

        [XmlAttribute]
        public float Version
        {
            // The getter always reports the current version and the setter discards input, so a
            // Version read from XML never changes anything.
            get { return ScheduleContent.s_CurrentVersion; }
            set { }
            //  This is mainly used with the serialization and declaring the type
            //  declared  <ff:schedule Version="4" ...>
        }

        #endregion

    }
}
