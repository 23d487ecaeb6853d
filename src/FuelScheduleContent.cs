/*
 * Holds the fuel-specific settings of a schedule in a form XmlSerializer writes as attributes of
 * one element, and filters schedules by status and date. GetContentXml copies a ScheduleContent
 * into a new FuelScheduleContent and serializes it. GetContent deserializes such XML and passes
 * the result to the ScheduleContent's own Copy. Copy takes values only when the source reports the
 * Fuel content type, so other content leaves the defaults in place. ScheduleFilter.Match checks a
 * Schedule against an optional date range first, then against the status flags selected for its
 * inactive state.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace ZentaRa
{
    [Serializable]
    public class FuelScheduleContent
    {
        #region Fields

        /// <summary>
        /// Copy never assigns this field, so content built from a ScheduleContent always serializes
        /// Locked as false.
        /// </summary>
        protected bool m_Locked = false;
        protected ScheduleType m_Type = ScheduleType.Dynamic;
        protected String m_FuelCost = String.Empty;
        /// <summary>
        /// -1 stays as the tag ID whenever nothing was copied from a source.
        /// </summary>
        protected int m_DynamicTagID = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// XmlSerializer needs a parameterless constructor: it creates the object and then sets
        /// each public property it reads.
        /// </summary>
        public FuelScheduleContent()
        {
            // Nothing to do.
        }

        public FuelScheduleContent(ScheduleContent Other)
        {
            Copy(Other);
        }

        #endregion

        #region Methods

        public void Copy(ScheduleContent Other)
        {
            // A null source, or one of another content type, leaves every field at its default, so
            // serialization still writes an element with default attributes.
            if (null != Other && ScheduleContentType.Fuel == Other.ContentType)
            {
                m_Type = Other.Type;
                m_FuelCost = Other.FuelCost;
                m_DynamicTagID = Other.DynamicTagID;
            }
        }

        internal static string GetContentXml(ScheduleContent scheduleContent)
        {
            StringWriter sw = new StringWriter();
            // Each public property marked XmlAttribute is written as an attribute of the single
            // root element.
            XmlSerializer serializer = new XmlSerializer(typeof(FuelScheduleContent));
            FuelScheduleContent FsContent = new FuelScheduleContent(scheduleContent);
            serializer.Serialize(sw, FsContent);
            return( sw.ToString() );
        }

        internal static void GetContent(string XML, ScheduleContent Content)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FuelScheduleContent));
                StringReader sr = new StringReader(XML);
                // If the XML is malformed, Deserialize throws and the catch below leaves Content
                // untouched.
                FuelScheduleContent FsContent = serializer.Deserialize(sr) as FuelScheduleContent;
                Content.Copy(FsContent);
            }
            catch
            {
                // Nothing to do. Error means no deserialization so nothing to copy.
            }
        }
        #endregion

        #region Properties

        [XmlAttribute]
        public ScheduleContentType ContentType
        {
            get { return ScheduleContentType.Fuel; }
            // The empty setter only lets XmlSerializer accept the attribute on reading. The getter
            // always reports Fuel, whatever was read.
            set { /* set only to easily support serialization */ }
        }

        [XmlAttribute]
        public bool Locked
        {
            get { return m_Locked; }
            set { m_Locked = value; }
        }

        [XmlAttribute]
        public ScheduleType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        [XmlAttribute]
        public String FuelCost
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

        [XmlAttribute()]
        public float Version
        {
            // Always written as the current ScheduleContent version; any value read back is
            // discarded.
            get { return ScheduleContent.s_CurrentVersion; }
            set { /* only to support xml serialization */ }
        }

        #endregion
    }

    public class ScheduleFilter
    {
        protected StatusFilterType m_StatusFilter;
        protected DateFilterType m_DateFilter;
        protected DateTime m_StartTimeUTC;
        protected DateTime m_EndTimeUTC;

        /// <summary>
        /// Defaults to the Default status set with no date restriction. Both times start at the
        /// moment of construction and matter only when DateFilter is Range.
        /// </summary>
        public ScheduleFilter()
        {
            m_StatusFilter = StatusFilterType.Default;
            m_DateFilter = DateFilterType.All;
            m_StartTimeUTC = DateTime.UtcNow;
            m_EndTimeUTC = DateTime.UtcNow;
        }
        
        public ScheduleFilter(StatusFilterType _StatusFilter, DateFilterType _DateFilter, DateTime _StartTime, DateTime _EndTime)
        {
            m_StatusFilter = _StatusFilter;
            m_DateFilter = _DateFilter;
            m_StartTimeUTC = _StartTime;
            m_EndTimeUTC = _EndTime;
        }

        [XmlAttribute()]
        public StatusFilterType StatusFilter
        {
            get { return m_StatusFilter; }
            set { m_StatusFilter = value; }
        }

        [XmlAttribute()]
        public DateFilterType DateFilter
        {
            get { return m_DateFilter; }
            set { m_DateFilter = value; }
        }

        [XmlAttribute()]
        public DateTime StartTimeUTC
        {
            get { return m_StartTimeUTC; }
            set { m_StartTimeUTC = value; }
        }

        [XmlAttribute()]
        public DateTime EndTimeUTC
        {
            get { return m_EndTimeUTC; }
            set { m_EndTimeUTC = value; }
        }

        /// <summary>
        /// Check if given schedule matches current filter settings
        /// </summary>
        public bool Match(Schedule S)
        {
            // A missing schedule matches only when New is not selected and no date range is set.
            // For example, a status filter without New and DateFilter All gives true.
            if (null == S) return ((StatusFilterType.New & m_StatusFilter) != StatusFilterType.New && (m_DateFilter == DateFilterType.All));

            // This is an overlap test, so a schedule is kept if its span touches the range at all.
            // For example, a 10:00-12:00 filter keeps a schedule running 11:30-14:00 and drops one
            // running 12:30-14:00.
            if (m_DateFilter == DateFilterType.Range)
            {
                // check if within range selected
                if ((m_StartTimeUTC > S.EndUTC) || (m_EndTimeUTC < S.StartUTC))
                {
                    return false;
                }
            }

            // check if schedule status is within selection
            DateTime UtcNow = DateTime.UtcNow;

            // Status flags are tested with bitwise AND, so one filter can select several statuses
            // at once.
            switch (S.Inactive)
            {
                case InactiveType.New:
                    return ((m_StatusFilter & StatusFilterType.New) == StatusFilterType.New);
                case InactiveType.Cancelled:
                    // A cancelled schedule whose end has passed matches under Expired. Otherwise
                    // it needs Deactivated.
                    if (UtcNow > S.EndUTC && ((m_StatusFilter & StatusFilterType.Expired) == StatusFilterType.Expired)) return true;
                    return ((m_StatusFilter & StatusFilterType.Deactivated) == StatusFilterType.Deactivated);
                case InactiveType.PartiallyComplete:
                    return ((m_StatusFilter & StatusFilterType.Deactivated) == StatusFilterType.Deactivated);
                case InactiveType.Active:
                    // An active schedule past its end counts as completed. With only Completed
                    // selected it matches after EndUTC and fails before it; to match before
                    // EndUTC, Active must also be selected.
                    if (UtcNow > S.EndUTC && ((m_StatusFilter & StatusFilterType.Completed) == StatusFilterType.Completed)) return true;
                    return ((m_StatusFilter & StatusFilterType.Active) == StatusFilterType.Active);
            }
            // Any other inactive state matches no filter.
            return (false);
        }
    }
}
