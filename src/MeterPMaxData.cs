using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace ZentaRa
{
    /// <summary>
    /// Stored as attributes of a single element. GetContent rebuilds that element around the stored
    /// attribute text.
    /// </summary>
    [Serializable()]
    public class MeterPMaxData : System.IComparable
    {
        [XmlAttribute()] public MeterPMaxCalculationType PMaxCalculationType;
        [XmlAttribute()] public float UserDefinedPercent;
        [XmlAttribute()] public float UserDefinedMW;
        /// <summary>
        /// Holds whatever Version the serializer reads. Output always carries s_CurrentVersion,
        /// because the Version getter ignores this field.
        /// </summary>
        internal float m_Version = s_CurrentVersion;
        internal static float s_CurrentVersion = 6.0F;

        public MeterPMaxData()
        {
        }

        // This makes a deep copy of all relavent content from the other into this.
        public void Copy(MeterPMaxData Other)
        {
            // A null Other or self-copy does nothing. Version is never copied.
            if (null != Other && !System.Object.ReferenceEquals(this, Other))
            {
                PMaxCalculationType = Other.PMaxCalculationType;
                UserDefinedPercent = Other.UserDefinedPercent;
                UserDefinedMW = Other.UserDefinedMW;
            }
            return;
        } // End of Copy()

        [XmlAttribute()]
        public float Version
        {	// XmlSerializer will serialize this.
            get { return s_CurrentVersion; }
            // We MUST have a set, or you will get an exception.
            set { m_Version = value; }
        }

        /// <summary>
        /// XML is the attribute text only. For example, UserDefinedMW="5" becomes &lt;MeterPMaxData
        /// UserDefinedMW="5" /&gt;. Any parse failure leaves Content null instead of throwing.
        /// </summary>
        public static void GetContent(String XML, out MeterPMaxData Content)
        {
            Content = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(MeterPMaxData));
                System.IO.StringReader rdr = new StringReader(string.Format("<{0} {1} />", "MeterPMaxData", XML));
                Content = ser.Deserialize(rdr) as MeterPMaxData;
            }
            catch { } // If not Xml or wrong version Content remains null.
            return;
        } // End of GetContent()

        /// <summary>
        /// Serializes a fresh copy. A null Content produces an element with default values, because
        /// Copy ignores null.
        /// </summary>
        public static string GetContentXml(MeterPMaxData Content)
        {
            System.IO.StringWriter wtr = new System.IO.StringWriter();
            XmlSerializer ser = new XmlSerializer(typeof(MeterPMaxData));
            MeterPMaxData co = new MeterPMaxData();
            co.Copy(Content);
            ser.Serialize(wtr, co);
            return InterchangeClient.XmlFragment(wtr.ToString(), "MeterPMaxData");
        }

        /// <summary>
        /// Orders by calculation type, then percent, then MW. Version is not compared.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            // A null obj also throws, because the is test is false for null.
            if (!(obj is MeterPMaxData))
                throw new ArgumentException("CompareTo() argument is not a MeterPMaxData", "obj");
            MeterPMaxData Other = obj as MeterPMaxData;

            int result = PMaxCalculationType.CompareTo(Other.PMaxCalculationType);
            if (0 != result) return result;

            result = UserDefinedPercent.CompareTo(Other.UserDefinedPercent);
            if (0 != result) return result;

            result = UserDefinedMW.CompareTo(Other.UserDefinedMW);

            return result;
        } // End of method CompareTo

    } // End of class MeterPMaxData
} // ZentaRa
