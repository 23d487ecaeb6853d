/*
 * Holds one set of numeric parameters as public fields and moves them in and out of an XML
 * attribute string with XmlSerializer. GetContent wraps the attribute text in a self-closing
 * GeneratorProperyData element and deserializes it. GetContentXml serializes a field-by-field copy
 * made by Copy and passes the document to InterchangeClient.XmlFragment. CompareTo orders two
 * instances field by field. Copy and CompareTo name each field by hand in declaration order, so a
 * new field must be added to both, or GetContentXml will write it as 0 and sorting will ignore it.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace ZentaRa
{
    /// <summary>
    /// The Serializable mark is for runtime serialization; XmlSerializer does not need it but does
    /// need the public parameterless constructor below. IComparable lets collections sort instances
    /// through CompareTo.
    /// </summary>
    [Serializable()]
    public class GeneratorProperyData : System.IComparable
    {
        /// <summary>
        /// Every public field carries XmlAttribute, so XmlSerializer writes each one as an
        /// attribute named after the field on a single element and reads it back the same way. An
        /// attribute absent from the input leaves its field at 0.
        /// </summary>
        [XmlAttribute] public int ModelType;
        /// <summary>
        /// Nothing in this class checks that MinMW is at most MaxMW or that any value lies in a
        /// range; whatever the XML holds is kept.
        /// </summary>
        [XmlAttribute] public float MinMW;
        [XmlAttribute] public float MaxMW;
        [XmlAttribute] public float InitCost;
        [XmlAttribute] public float C0;
        [XmlAttribute] public float C1;
        [XmlAttribute] public float C2;
        [XmlAttribute] public float C3;
        [XmlAttribute] public float K;
        [XmlAttribute] public float MidPtMW;
        [XmlAttribute] public float Weight;
        /// <summary>
        /// LMW0 to LMW29 are thirty separate fields rather than an array, so each becomes its own
        /// attribute, and code that walks them must name each one, as Copy and CompareTo do.
        /// </summary>
        [XmlAttribute] public float LMW0;
        [XmlAttribute] public float LMW1;
        [XmlAttribute] public float LMW2;
        [XmlAttribute] public float LMW3;
        [XmlAttribute] public float LMW4;
        [XmlAttribute] public float LMW5;
        [XmlAttribute] public float LMW6;
        [XmlAttribute] public float LMW7;
        [XmlAttribute] public float LMW8;
        [XmlAttribute] public float LMW9;
        [XmlAttribute] public float LMW10;
        [XmlAttribute] public float LMW11;
        [XmlAttribute] public float LMW12;
        [XmlAttribute] public float LMW13;
        [XmlAttribute] public float LMW14;
        [XmlAttribute] public float LMW15;
        [XmlAttribute] public float LMW16;
        [XmlAttribute] public float LMW17;
        [XmlAttribute] public float LMW18;
        [XmlAttribute] public float LMW19;
        [XmlAttribute] public float LMW20;
        [XmlAttribute] public float LMW21;
        [XmlAttribute] public float LMW22;
        [XmlAttribute] public float LMW23;
        [XmlAttribute] public float LMW24;
        [XmlAttribute] public float LMW25;
        [XmlAttribute] public float LMW26;
        [XmlAttribute] public float LMW27;
        [XmlAttribute] public float LMW28;
        [XmlAttribute] public float LMW29;

        /// <summary>
        /// LCost0 to LCost29 follow the same pattern with thirty fields, and CompareTo checks them
        /// only after all of the LMW fields.
        /// </summary>
        [XmlAttribute] public float LCost0;
        [XmlAttribute] public float LCost1;
        [XmlAttribute] public float LCost2;
        [XmlAttribute] public float LCost3;
        [XmlAttribute] public float LCost4;
        [XmlAttribute] public float LCost5;
        [XmlAttribute] public float LCost6;
        [XmlAttribute] public float LCost7;
        [XmlAttribute] public float LCost8;
        [XmlAttribute] public float LCost9;
        [XmlAttribute] public float LCost10;
        [XmlAttribute] public float LCost11;
        [XmlAttribute] public float LCost12;
        [XmlAttribute] public float LCost13;
        [XmlAttribute] public float LCost14;
        [XmlAttribute] public float LCost15;
        [XmlAttribute] public float LCost16;
        [XmlAttribute] public float LCost17;
        [XmlAttribute] public float LCost18;
        [XmlAttribute] public float LCost19;
        [XmlAttribute] public float LCost20;
        [XmlAttribute] public float LCost21;
        [XmlAttribute] public float LCost22;
        [XmlAttribute] public float LCost23;
        [XmlAttribute] public float LCost24;
        [XmlAttribute] public float LCost25;
        [XmlAttribute] public float LCost26;
        [XmlAttribute] public float LCost27;
        [XmlAttribute] public float LCost28;
        [XmlAttribute] public float LCost29;

        /// <summary>
        /// CurveType and Profile are the only int fields besides ModelType. They sit between the
        /// LCost and LCostIncr groups, and CompareTo checks them in that position.
        /// </summary>
        [XmlAttribute] public int CurveType;
        [XmlAttribute] public int Profile;

        /// <summary>
        /// Thirty LCostIncr fields, numbered 0 to 29 like the LMW and LCost groups.
        /// </summary>
        [XmlAttribute] public float LCostIncr0;
        [XmlAttribute] public float LCostIncr1;
        [XmlAttribute] public float LCostIncr2;
        [XmlAttribute] public float LCostIncr3;
        [XmlAttribute] public float LCostIncr4;
        [XmlAttribute] public float LCostIncr5;
        [XmlAttribute] public float LCostIncr6;
        [XmlAttribute] public float LCostIncr7;
        [XmlAttribute] public float LCostIncr8;
        [XmlAttribute] public float LCostIncr9;
        [XmlAttribute] public float LCostIncr10;
        [XmlAttribute] public float LCostIncr11;
        [XmlAttribute] public float LCostIncr12;
        [XmlAttribute] public float LCostIncr13;
        [XmlAttribute] public float LCostIncr14;
        [XmlAttribute] public float LCostIncr15;
        [XmlAttribute] public float LCostIncr16;
        [XmlAttribute] public float LCostIncr17;
        [XmlAttribute] public float LCostIncr18;
        [XmlAttribute] public float LCostIncr19;
        [XmlAttribute] public float LCostIncr20;
        [XmlAttribute] public float LCostIncr21;
        [XmlAttribute] public float LCostIncr22;
        [XmlAttribute] public float LCostIncr23;
        [XmlAttribute] public float LCostIncr24;
        [XmlAttribute] public float LCostIncr25;
        [XmlAttribute] public float LCostIncr26;
        [XmlAttribute] public float LCostIncr27;
        [XmlAttribute] public float LCostIncr28;
        [XmlAttribute] public float LCostIncr29;

        /// <summary>
        /// FuelCost has only ten fields, numbered 0 to 9, and FuelCost9 is the last key CompareTo
        /// looks at.
        /// </summary>
        [XmlAttribute] public float FuelCost0;
        [XmlAttribute] public float FuelCost1;
        [XmlAttribute] public float FuelCost2;
        [XmlAttribute] public float FuelCost3;
        [XmlAttribute] public float FuelCost4;
        [XmlAttribute] public float FuelCost5;
        [XmlAttribute] public float FuelCost6;
        [XmlAttribute] public float FuelCost7;
        [XmlAttribute] public float FuelCost8;
        [XmlAttribute] public float FuelCost9;

        /// <summary>
        /// m_Version is internal, so XmlSerializer neither writes nor reads it. It takes the value
        /// s_CurrentVersion has when the instance is built, and Copy and CompareTo leave it out.
        /// </summary>
        internal float m_Version = s_CurrentVersion;
        /// <summary>
        /// s_CurrentVersion is static and not readonly, so a change to it reaches only instances
        /// built afterwards; existing m_Version values keep their old number.
        /// </summary>
        internal static float s_CurrentVersion = 6.0F;

        /// <summary>
        /// XmlSerializer creates instances through this public parameterless constructor. It sets
        /// nothing, so every field starts at 0 until deserialization or Copy fills it.
        /// </summary>
        public GeneratorProperyData()
        {
        }

        // This makes a deep copy of all relavent content from the other into this.
        public void Copy(GeneratorProperyData Other)
        {
            // Copying an instance onto itself is skipped. There is no null check, so a null Other
            // throws NullReferenceException at the first read of Other.ModelType.
            if (!System.Object.ReferenceEquals(this, Other))
            {
                // Every copied field is a value type, so plain assignment leaves the two instances
                // sharing nothing afterwards.
                ModelType = Other.ModelType;
                MinMW = Other.MinMW;
                MaxMW = Other.MaxMW;
                InitCost = Other.InitCost;
                C0 = Other.C0;
                C1 = Other.C1;
                C2 = Other.C2;
                C3 = Other.C3;
                K = Other.K;
                MidPtMW = Other.MidPtMW;
                Weight = Other.Weight;

                LMW0 = Other.LMW0;
                LMW1 = Other.LMW1;
                LMW2 = Other.LMW2;
                LMW3 = Other.LMW3;
                LMW4 = Other.LMW4;
                LMW5 = Other.LMW5;
                LMW6 = Other.LMW6;
                LMW7 = Other.LMW7;
                LMW8 = Other.LMW8;
                LMW9 = Other.LMW9;
                LMW10 = Other.LMW10;
                LMW11 = Other.LMW11;
                LMW12 = Other.LMW12;
                LMW13 = Other.LMW13;
                LMW14 = Other.LMW14;
                LMW15 = Other.LMW15;
                LMW16 = Other.LMW16;
                LMW17 = Other.LMW17;
                LMW18 = Other.LMW18;
                LMW19 = Other.LMW19;
                LMW20 = Other.LMW20;
                LMW21 = Other.LMW21;
                LMW22 = Other.LMW22;
                LMW23 = Other.LMW23;
                LMW24 = Other.LMW24;
                LMW25 = Other.LMW25;
                LMW26 = Other.LMW26;
                LMW27 = Other.LMW27;
                LMW28 = Other.LMW28;
                LMW29 = Other.LMW29;

                LCost0 = Other.LCost0;
                LCost1 = Other.LCost1;
                LCost2 = Other.LCost2;
                LCost3 = Other.LCost3;
                LCost4 = Other.LCost4;
                LCost5 = Other.LCost5;
                LCost6 = Other.LCost6;
                LCost7 = Other.LCost7;
                LCost8 = Other.LCost8;
                LCost9 = Other.LCost9;
                LCost10 = Other.LCost10;
                LCost11 = Other.LCost11;
                LCost12 = Other.LCost12;
                LCost13 = Other.LCost13;
                LCost14 = Other.LCost14;
                LCost15 = Other.LCost15;
                LCost16 = Other.LCost16;
                LCost17 = Other.LCost17;
                LCost18 = Other.LCost18;
                LCost19 = Other.LCost19;
                LCost20 = Other.LCost20;
                LCost21 = Other.LCost21;
                LCost22 = Other.LCost22;
                LCost23 = Other.LCost23;
                LCost24 = Other.LCost24;
                LCost25 = Other.LCost25;
                LCost26 = Other.LCost26;
                LCost27 = Other.LCost27;
                LCost28 = Other.LCost28;
                LCost29 = Other.LCost29;

                CurveType = Other.CurveType;
                Profile = Other.Profile;

                LCostIncr0 = Other.LCostIncr0;
                LCostIncr1 = Other.LCostIncr1;
                LCostIncr2 = Other.LCostIncr2;
                LCostIncr3 = Other.LCostIncr3;
                LCostIncr4 = Other.LCostIncr4;
                LCostIncr5 = Other.LCostIncr5;
                LCostIncr6 = Other.LCostIncr6;
                LCostIncr7 = Other.LCostIncr7;
                LCostIncr8 = Other.LCostIncr8;
                LCostIncr9 = Other.LCostIncr9;
                LCostIncr10 = Other.LCostIncr10;
                LCostIncr11 = Other.LCostIncr11;
                LCostIncr12 = Other.LCostIncr12;
                LCostIncr13 = Other.LCostIncr13;
                LCostIncr14 = Other.LCostIncr14;
                LCostIncr15 = Other.LCostIncr15;
                LCostIncr16 = Other.LCostIncr16;
                LCostIncr17 = Other.LCostIncr17;
                LCostIncr18 = Other.LCostIncr18;
                LCostIncr19 = Other.LCostIncr19;
                LCostIncr20 = Other.LCostIncr20;
                LCostIncr21 = Other.LCostIncr21;
                LCostIncr22 = Other.LCostIncr22;
                LCostIncr23 = Other.LCostIncr23;
                LCostIncr24 = Other.LCostIncr24;
                LCostIncr25 = Other.LCostIncr25;
                LCostIncr26 = Other.LCostIncr26;
                LCostIncr27 = Other.LCostIncr27;
                LCostIncr28 = Other.LCostIncr28;
                LCostIncr29 = Other.LCostIncr29;

                FuelCost0 = Other.FuelCost0;
                FuelCost1 = Other.FuelCost1;
                FuelCost2 = Other.FuelCost2;
                FuelCost3 = Other.FuelCost3;
                FuelCost4 = Other.FuelCost4;
                FuelCost5 = Other.FuelCost5;
                FuelCost6 = Other.FuelCost6;
                FuelCost7 = Other.FuelCost7;
                FuelCost8 = Other.FuelCost8;
                FuelCost9 = Other.FuelCost9;
            }
            return;
        } // End of Copy()

        /// <summary>
        /// XML must be only the attribute text of the element, not a whole document. For example,
        /// ModelType="2" MinMW="10" becomes &lt;GeneratorProperyData ModelType="2" MinMW="10" /&gt;
        /// before it is parsed.
        /// </summary>
        public static void GetContent(String XML, out GeneratorProperyData Content)
        {
            // Content is assigned before the try so it has a value on every path. When parsing
            // throws, the empty catch leaves it null, so callers must test for null rather than
            // expect an exception.
            Content = null;
            try
            {
                // A new serializer is built on each call; nothing is cached between calls.
                XmlSerializer ser = new XmlSerializer(typeof(GeneratorProperyData));
                // The element name must match the class name, because that is the root name
                // XmlSerializer expects for this type. A null or empty XML gives an element with
                // no attributes, which yields an instance with every field 0, not null. A stray
                // quote or angle bracket in XML breaks the element, and the call ends in the
                // catch.
                System.IO.StringReader rdr = new StringReader(string.Format("<{0} {1} />", "GeneratorProperyData", XML));
                // Attribute values are parsed with culture-independent XML number rules. A decimal
                // comma such as 1,5 therefore throws and ends in the catch.
                Content = ser.Deserialize(rdr) as GeneratorProperyData;
            }
            catch {}
            return;
        } // End of GetContent()

        /// <summary>
        /// Content must not be null, because it is passed to Copy, which reads its fields without a
        /// null check. The serializer writes the fresh copy co, so only the fields Copy transfers
        /// reach the output.
        /// </summary>
        public static string GetContentXml(GeneratorProperyData Content)
        {
            // StringWriter holds UTF-16 text, so the XML declaration the serializer writes names
            // utf-16. The whole document, declaration included, is what goes to XmlFragment.
            System.IO.StringWriter wtr = new System.IO.StringWriter();
            XmlSerializer ser = new XmlSerializer(typeof(GeneratorProperyData));
            GeneratorProperyData co = new GeneratorProperyData();
            co.Copy(Content);
            ser.Serialize(wtr, co);
            return InterchangeClient.XmlFragment(wtr.ToString(), "GeneratorProperyData");
        }

        /// <summary>
        /// Orders two instances lexicographically: fields are compared one at a time in declaration
        /// order, and the first difference decides. For example, if ModelType is 1 against 2, the
        /// result is negative and no other field is read. If every earlier field matches and MinMW
        /// is 10 against 5, the result is positive. Only the sign of the result carries meaning.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            // A null obj also fails the is test, so CompareTo(null) throws ArgumentException
            // instead of ordering null.
            if (!(obj is GeneratorProperyData))
                throw new ArgumentException("CompareTo() argument is not a GeneratorProperyData", "obj");
            GeneratorProperyData Other = obj as GeneratorProperyData;

            // ModelType is the first key of the ordering and outranks every other field.
            int result = ModelType.CompareTo(Other.ModelType);
            if (0 != result) return result;

            // float.CompareTo treats NaN as equal to NaN and below every other value, so fields
            // holding NaN still sort consistently.
            result = MinMW.CompareTo(Other.MinMW);
            if (0 != result) return result;

            result = MaxMW.CompareTo(Other.MaxMW);
            if (0 != result) return result;

            result = InitCost.CompareTo(Other.InitCost);
            if (0 != result) return result;

            result = C0.CompareTo(Other.C0);
            if (0 != result) return result;

            result = C1.CompareTo(Other.C1);
            if (0 != result) return result;

            result = C2.CompareTo(Other.C2);
            if (0 != result) return result;

            result = C3.CompareTo(Other.C3);
            if (0 != result) return result;

            result = K.CompareTo(Other.K);
            if (0 != result) return result;

            result = MidPtMW.CompareTo(Other.MidPtMW);
            if (0 != result) return result;

            result = Weight.CompareTo(Other.Weight);
            if (0 != result) return result;

            result = LMW0.CompareTo(Other.LMW0);
            if (0 != result) return result;

            result = LMW1.CompareTo(Other.LMW1);
            if (0 != result) return result;

            result = LMW2.CompareTo(Other.LMW2);
            if (0 != result) return result;

            result = LMW3.CompareTo(Other.LMW3);
            if (0 != result) return result;

            result = LMW4.CompareTo(Other.LMW4);
            if (0 != result) return result;

            result = LMW5.CompareTo(Other.LMW5);
            if (0 != result) return result;

            result = LMW6.CompareTo(Other.LMW6);
            if (0 != result) return result;

            result = LMW7.CompareTo(Other.LMW7);
            if (0 != result) return result;

            result = LMW8.CompareTo(Other.LMW8);
            if (0 != result) return result;

            result = LMW9.CompareTo(Other.LMW9);
            if (0 != result) return result;

            result = LMW10.CompareTo(Other.LMW10);
            if (0 != result) return result;

            result = LMW11.CompareTo(Other.LMW11);
            if (0 != result) return result;

            result = LMW12.CompareTo(Other.LMW12);
            if (0 != result) return result;

            result = LMW13.CompareTo(Other.LMW13);
            if (0 != result) return result;

            result = LMW14.CompareTo(Other.LMW14);
            if (0 != result) return result;

            result = LMW15.CompareTo(Other.LMW15);
            if (0 != result) return result;

            result = LMW16.CompareTo(Other.LMW16);
            if (0 != result) return result;

            result = LMW17.CompareTo(Other.LMW17);
            if (0 != result) return result;

            result = LMW18.CompareTo(Other.LMW18);
            if (0 != result) return result;

            result = LMW19.CompareTo(Other.LMW19);
            if (0 != result) return result;

            result = LMW20.CompareTo(Other.LMW20);
            if (0 != result) return result;

            result = LMW21.CompareTo(Other.LMW21);
            if (0 != result) return result;

            result = LMW22.CompareTo(Other.LMW22);
            if (0 != result) return result;

            result = LMW23.CompareTo(Other.LMW23);
            if (0 != result) return result;

            result = LMW24.CompareTo(Other.LMW24);
            if (0 != result) return result;

            result = LMW25.CompareTo(Other.LMW25);
            if (0 != result) return result;

            result = LMW26.CompareTo(Other.LMW26);
            if (0 != result) return result;

            result = LMW27.CompareTo(Other.LMW27);
            if (0 != result) return result;

            result = LMW28.CompareTo(Other.LMW28);
            if (0 != result) return result;

            result = LMW29.CompareTo(Other.LMW29);
            if (0 != result) return result;

            result = LCost0.CompareTo(Other.LCost0);
            if (0 != result) return result;

            result = LCost1.CompareTo(Other.LCost1);
            if (0 != result) return result;

            result = LCost2.CompareTo(Other.LCost2);
            if (0 != result) return result;

            result = LCost3.CompareTo(Other.LCost3);
            if (0 != result) return result;

            result = LCost4.CompareTo(Other.LCost4);
            if (0 != result) return result;

            result = LCost5.CompareTo(Other.LCost5);
            if (0 != result) return result;

            result = LCost6.CompareTo(Other.LCost6);
            if (0 != result) return result;

            result = LCost7.CompareTo(Other.LCost7);
            if (0 != result) return result;

            result = LCost8.CompareTo(Other.LCost8);
            if (0 != result) return result;

            result = LCost9.CompareTo(Other.LCost9);
            if (0 != result) return result;

            result = LCost10.CompareTo(Other.LCost10);
            if (0 != result) return result;

            result = LCost11.CompareTo(Other.LCost11);
            if (0 != result) return result;

            result = LCost12.CompareTo(Other.LCost12);
            if (0 != result) return result;

            result = LCost13.CompareTo(Other.LCost13);
            if (0 != result) return result;

            result = LCost14.CompareTo(Other.LCost14);
            if (0 != result) return result;

            result = LCost15.CompareTo(Other.LCost15);
            if (0 != result) return result;

            result = LCost16.CompareTo(Other.LCost16);
            if (0 != result) return result;

            result = LCost17.CompareTo(Other.LCost17);
            if (0 != result) return result;

            result = LCost18.CompareTo(Other.LCost18);
            if (0 != result) return result;

            result = LCost19.CompareTo(Other.LCost19);
            if (0 != result) return result;

            result = LCost20.CompareTo(Other.LCost20);
            if (0 != result) return result;

            result = LCost21.CompareTo(Other.LCost21);
            if (0 != result) return result;

            result = LCost22.CompareTo(Other.LCost22);
            if (0 != result) return result;

            result = LCost23.CompareTo(Other.LCost23);
            if (0 != result) return result;

            result = LCost24.CompareTo(Other.LCost24);
            if (0 != result) return result;

            result = LCost25.CompareTo(Other.LCost25);
            if (0 != result) return result;

            result = LCost26.CompareTo(Other.LCost26);
            if (0 != result) return result;

            result = LCost27.CompareTo(Other.LCost27);
            if (0 != result) return result;

            result = LCost28.CompareTo(Other.LCost28);
            if (0 != result) return result;

            result = LCost29.CompareTo(Other.LCost29);
            if (0 != result) return result;

            // The two int fields are compared between the LCost and LCostIncr groups, as they are
            // declared, so they outrank every LCostIncr and FuelCost field.
            result = CurveType.CompareTo(Other.CurveType);
            if (0 != result) return result;

            result = Profile.CompareTo(Other.Profile);
            if (0 != result) return result;

            result = LCostIncr0.CompareTo(Other.LCostIncr0);
            if (0 != result) return result;

            result = LCostIncr1.CompareTo(Other.LCostIncr1);
            if (0 != result) return result;

            result = LCostIncr2.CompareTo(Other.LCostIncr2);
            if (0 != result) return result;

            result = LCostIncr3.CompareTo(Other.LCostIncr3);
            if (0 != result) return result;

            result = LCostIncr4.CompareTo(Other.LCostIncr4);
            if (0 != result) return result;

            result = LCostIncr5.CompareTo(Other.LCostIncr5);
            if (0 != result) return result;

            result = LCostIncr6.CompareTo(Other.LCostIncr6);
            if (0 != result) return result;

            result = LCostIncr7.CompareTo(Other.LCostIncr7);
            if (0 != result) return result;

            result = LCostIncr8.CompareTo(Other.LCostIncr8);
            if (0 != result) return result;

            result = LCostIncr9.CompareTo(Other.LCostIncr9);
            if (0 != result) return result;

            result = LCostIncr10.CompareTo(Other.LCostIncr10);
            if (0 != result) return result;

            result = LCostIncr11.CompareTo(Other.LCostIncr11);
            if (0 != result) return result;

            result = LCostIncr12.CompareTo(Other.LCostIncr12);
            if (0 != result) return result;

            result = LCostIncr13.CompareTo(Other.LCostIncr13);
            if (0 != result) return result;

            result = LCostIncr14.CompareTo(Other.LCostIncr14);
            if (0 != result) return result;

            result = LCostIncr15.CompareTo(Other.LCostIncr15);
            if (0 != result) return result;

            result = LCostIncr16.CompareTo(Other.LCostIncr16);
            if (0 != result) return result;

            result = LCostIncr17.CompareTo(Other.LCostIncr17);
            if (0 != result) return result;

            result = LCostIncr18.CompareTo(Other.LCostIncr18);
            if (0 != result) return result;

            result = LCostIncr19.CompareTo(Other.LCostIncr19);
            if (0 != result) return result;

            result = LCostIncr20.CompareTo(Other.LCostIncr20);
            if (0 != result) return result;

            result = LCostIncr21.CompareTo(Other.LCostIncr21);
            if (0 != result) return result;

            result = LCostIncr22.CompareTo(Other.LCostIncr22);
            if (0 != result) return result;

            result = LCostIncr23.CompareTo(Other.LCostIncr23);
            if (0 != result) return result;

            result = LCostIncr24.CompareTo(Other.LCostIncr24);
            if (0 != result) return result;

            result = LCostIncr25.CompareTo(Other.LCostIncr25);
            if (0 != result) return result;

            result = LCostIncr26.CompareTo(Other.LCostIncr26);
            if (0 != result) return result;

            result = LCostIncr27.CompareTo(Other.LCostIncr27);
            if (0 != result) return result;

            result = LCostIncr28.CompareTo(Other.LCostIncr28);
            if (0 != result) return result;

            result = LCostIncr29.CompareTo(Other.LCostIncr29);
            if (0 != result) return result;

            // The FuelCost fields are the lowest-ranked keys; they decide only when every earlier
            // field is equal.
            result = FuelCost0.CompareTo(Other.FuelCost0);
            if (0 != result) return result;

            result = FuelCost1.CompareTo(Other.FuelCost1);
            if (0 != result) return result;

            result = FuelCost2.CompareTo(Other.FuelCost2);
            if (0 != result) return result;

            result = FuelCost3.CompareTo(Other.FuelCost3);
            if (0 != result) return result;

            result = FuelCost4.CompareTo(Other.FuelCost4);
            if (0 != result) return result;

            result = FuelCost5.CompareTo(Other.FuelCost5);
            if (0 != result) return result;

            result = FuelCost6.CompareTo(Other.FuelCost6);
            if (0 != result) return result;

            result = FuelCost7.CompareTo(Other.FuelCost7);
            if (0 != result) return result;

            result = FuelCost8.CompareTo(Other.FuelCost8);
            if (0 != result) return result;

            // The last comparison is returned as it is, so 0 here means every compared field is
            // equal.
            result = FuelCost9.CompareTo(Other.FuelCost9);

            return result;
        } // End of method CompareTo
    } // End of class GeneratorProperyData
} // ZentaRa
