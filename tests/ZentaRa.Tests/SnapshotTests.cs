/*
 * Covers the typed Tags table and the area, fuel-cost and MW tag lists that InterchangeClient and
 * MwTag build from the ETSnapshot Tags and MAZDescriptions tables. Test rows are inserted with raw
 * SQL through TestDb.Execute under unique component names, so rows left from earlier runs do not
 * interfere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using ZentaRa;

namespace ZentaRa.Tests
{
    public class SnapshotTests
    {
        private static readonly InterchangeClient s_Client = new InterchangeClient();

        private static void AddTag(string component, string varName, string mType, string area)
        {
            // Values are placed between single quotes in the statement text, so they must not
            // contain a quote themselves.
            TestDb.Execute("ETSnapshot", string.Format(
                "INSERT INTO [dbo].[Tags] ([ComponentName], [VarName], [MType], [MArea]) VALUES ('{0}', '{1}', '{2}', '{3}')",
                component, varName, mType, area));
        }

        [Fact]
        public void TypedTagsTableKeysRowsByTagId()
        {
            TagsDataTable tags = new TagsDataTable();
            TagsRow first = tags.AddTagsRow("MTR1", "oMWScanned", null, "I", "A1", "Z1", "E1", "R1");
            TagsRow second = tags.AddTagsRow("GEN1", "oMWScanned", "P1", "G", null, null, null, null);

            // TAGID is assigned by the table and rises by one per added row.
            Assert.Equal(first.TAGID + 1, second.TAGID);
            Assert.Same(second, tags.FindByTAGID(second.TAGID));
            Assert.Null(tags.FindByTAGID(second.TAGID + 1));
            Assert.Equal("A1", tags[0].MArea);
            Assert.True(first.IsPointNull());
            Assert.False(second.IsPointNull());
            // Reading a null column through its typed property throws; IsPointNull and
            // SetPointNull are the null checks.
            Assert.Throws<StrongTypingException>(() => second.MArea);
            // A 27-character component name exceeds the column's length limit, so AddTagsRow
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => tags.AddTagsRow(new string('x', 27), null, null, null, null, null, null, null));

            second.SetPointNull();
            Assert.True(second.IsPointNull());
            tags.RemoveTagsRow(first);
            Assert.Equal(1, tags.Count);
        }

        [Fact]
        public void AreasComeFromTagsWithTheirDescriptions()
        {
            // The area name is "A" followed by a three-digit number, which is read back as
            // AreaNumber.
            int number = new Random().Next(100, 999);
            string area = "A" + number, meter = TestDb.Unique("MTR"), generator = TestDb.Unique("GEN");
            TestDb.Execute("ETSnapshot", string.Format("INSERT INTO [dbo].[MAZDescriptions] ([Descr], [Description]) VALUES ('{0}', 'North')", area));
            AddTag(meter, "oMWScanned", "I", area);
            AddTag(generator, "oMWScanned", "G", area);
            AddTag(TestDb.Unique("OTH"), "oMWScanned", "X", area);

            List<AreaEntryDescriptor> areas = s_Client.GetAreaList().Where(a => a.Area == area).ToList();
            // The tag with MType "X" is left out; the generator comes first because the entries
            // are ordered by MType, G before I.
            Assert.Equal(new[] { generator, meter }, areas.Select(a => a.MeterID).ToArray());
            Assert.All(areas, a => Assert.Equal(number, a.AreaNumber));
            Assert.All(areas, a => Assert.Equal("North", a.AreaDescription));
            Assert.Equal(new[] { "G", "I" }, areas.Select(a => a.MType).ToArray());

            // The name list holds one entry per area, with an empty MeterID.
            AreaEntryDescriptor named = Assert.Single(s_Client.GetAreaNameList(), a => a.Area == area);
            Assert.Equal("North", named.AreaDescription);
            Assert.Equal(string.Empty, named.MeterID);
        }

        // Names that are not a letter and a number are numbered in order of appearance.
        [Fact]
        public void AreaNamesWithoutNumberKeepTheirFirstNumber()
        {
            string name = TestDb.Unique("Zone ");
            // A name that is not a letter followed by a number gets a number on first use, and the
            // same name later gets the same number.
            AreaEntryDescriptor first = new AreaEntryDescriptor(name, " ", "M1 ");
            AreaEntryDescriptor again = new AreaEntryDescriptor(name, "Described", "M2");
            Assert.Equal(first.AreaNumber, again.AreaNumber);
            // A blank description is replaced by the number's text, and the meter ID is trimmed.
            Assert.Equal(first.AreaNumber.ToString(), first.AreaDescription);
            Assert.Equal("M1", first.MeterID);
            Assert.NotEqual(first.AreaNumber, new AreaEntryDescriptor(name + "x", "", "").AreaNumber);
            // " B07 " is trimmed and read as B with number 7.
            Assert.Equal(7, new AreaEntryDescriptor(" B07 ", "", "", "G ").AreaNumber);
        }

        [Fact]
        public void FuelCostAndMwTagListsComeFromTags()
        {
            string fuel = TestDb.Unique("FC"), late = TestDb.Unique("ZMW"), early = TestDb.Unique("AMW");
            AddTag(fuel, "FuelCost", "FC", "A1");
            AddTag(late, "oMWScanned", "I", "A1");
            AddTag(early, "oMWScanned", "I", "A1");

            FuelCostTag tag = Assert.Single(s_Client.GetFuelCostTagList(), t => t.ComponentName == fuel);
            Assert.Equal("FuelCost", tag.VarName);
            Assert.True(tag.TagID > 0);

            Assert.Contains(late, s_Client.GetInterchangeMWTagList());
            List<MwTag> tags = MwTag.GetInterchangeMWTagList(s_Client).Where(t => t.ComponentName == late || t.ComponentName == early).ToList();
            // Sorting is by ComponentName: early was inserted after late, so it has the higher
            // TagID, yet it sorts first.
            tags.Sort();
            Assert.Equal(new[] { early, late }, tags.Select(t => t.ComponentName).ToArray());
            Assert.True(tags[1].TagID < tags[0].TagID);
            Assert.True(new MwTag().CompareTo(new MwTag()) == 0);
            // Comparing an MwTag with a string throws ArgumentException.
            Assert.Throws<ArgumentException>(() => tags[0].CompareTo(tag.VarName));
        }
    }
}
