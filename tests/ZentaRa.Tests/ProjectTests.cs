/*
 * Exercises ProjectChange, ProjectState and MeterPMax against the ISOMODEL database that
 * InterchangeClient points to. It also checks the XML content classes GeneratorProperyData and
 * MeterPMaxData in memory. Each database test builds its element name with TestDb.Unique, so tests
 * share one database without seeing each other's rows. Records are written, read back through the
 * list and single-record getters, updated and deleted, and the return values are checked as
 * affected row counts. Two tests route every call through TestDb.OneConnection, so a call that
 * keeps its connection leaves the next call without one.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using LordelinServerTracker;
using Xunit;
using ZentaRa;

namespace ZentaRa.Tests
{
    public class ProjectTests
    {
        private static readonly InterchangeClient s_Client = new InterchangeClient();
        /// <summary>
        /// Declared after s_Client because static initializers run in text order; swapped, s_Client
        /// would still be null when this line runs.
        /// </summary>
        private static readonly ConnectionStringSettings s_Interchange = s_Client.GetConnectionStringSettings(DATABASE_ENTITIES.ISOMODEL);

        [Fact]
        public void ProjectChangesAreAddedUpdatedListedAndDeleted()
        {
            // One pooled connection: each call must give its connection back.
            ConnectionStringSettings cs = TestDb.OneConnection(s_Interchange);
            // Adds a unique suffix so rows left by earlier runs are not counted in the totals
            // below.
            string element = TestDb.Unique("PC");
            ProjectChange change = new ProjectChange(element, 4101, "Mod", "SSM", "<first/>");
            // AddToDB and Insert each report one row; the second change differs in GID and module,
            // so the element ends up with two rows.
            Assert.Equal(1, change.AddToDB(cs));
            Assert.Equal(1, new ProjectChange(element, 4102, "Mod", "AGC", "<other/>").Insert(cs));

            List<ProjectChange> stored = ProjectChange.GetElementProjectChanges(cs, element);
            Assert.Equal(2, stored.Count);
            // Picked by module because the order of the returned list is not asserted.
            ProjectChange ssm = stored.Single(p => p.ModuleType == ProjectChangeModuleTypes.SSM);
            Assert.Equal("<first/>", ssm.Content);
            Assert.Equal(4101, ssm.GID);
            // The action name "Mod" from the constructor comes back as the Modified enum value.
            Assert.Equal(ProjectChangeActionTypes.Modified, ssm.ActionType);
            Assert.True(ssm.Valid);
            // UpdateTS is filled from the stored row as a byte array, which is what the update
            // checks later compare.
            Assert.IsType<byte[]>(ssm.UpdateTS);

            ssm.Content = "<second/>";
            Assert.Equal(1, ssm.UpdateToDB(cs));
            // Unlike ProjectState further down, a second update from a copy holding the same data
            // still counts one row here.
            Assert.Equal(1, ((ProjectChange)ssm.Clone()).Update(cs));
            Assert.Contains(ProjectChange.GetGIDProjectChanges(cs, 4101), p => p.ID == element && p.Content == "<second/>");
            Assert.Contains(ProjectChange.GetModuleProjectChanges(cs, ProjectChangeModuleTypes.AGC), p => p.ID == element);

            // DeleteFromDB reports 2 because it removes every row of the element, not only the SSM
            // one, so the plain Delete that follows finds nothing and returns 0.
            Assert.Equal(2, ssm.DeleteFromDB(cs));
            Assert.Equal(0, ssm.Delete(cs));
            // Even with no rows stored, the element list still holds one default entry: same ID,
            // Valid false and no UpdateTS.
            ProjectChange none = Assert.Single(ProjectChange.GetElementProjectChanges(cs, element));
            Assert.Equal(element, none.ID);
            Assert.False(none.Valid);
            Assert.Null(none.UpdateTS);
        }

        // The default entry of an element with no changes can be cloned.
        [Fact]
        public void DefaultProjectChangeClones()
        {
            string element = TestDb.Unique("NEW");
            // An element never stored yields exactly one default entry, and this test clones that
            // entry.
            ProjectChange clone = (ProjectChange)Assert.Single(ProjectChange.GetElementProjectChanges(s_Interchange, element)).Clone();
            Assert.Equal(element, clone.ID);
            // The default ProjectChange has null Content, whereas a default ProjectState has an
            // empty string.
            Assert.Null(clone.Content);
            Assert.Equal(1, clone.AddToDB(s_Interchange));
            Assert.Equal(1, clone.UpdateToDB(s_Interchange));
            // After AddToDB and UpdateToDB on the clone there is one stored row, now marked Valid.
            Assert.True(Assert.Single(ProjectChange.GetElementProjectChanges(s_Interchange, element)).Valid);
        }

        // A failing statement or database is reported, not counted as no rows.
        [Fact]
        public void ProjectChangeFailuresThrow()
        {
            ProjectChange change = new ProjectChange(TestDb.Unique("PC"), 4103, "Mod", "SSM", "<first/>");
            Assert.Equal(1, change.AddToDB(s_Interchange));
            // The second add of the same change throws DataException instead of returning 0 rows.
            Assert.Throws<DataException>(() => change.AddToDB(s_Interchange));
            Assert.Throws<DataException>(() => change.Insert(s_Interchange));
            // Settings naming a database that cannot be opened, so connection failures also
            // surface as DataException.
            ConnectionStringSettings unreachable = TestDb.Settings("no such database!");
            Assert.Throws<DataException>(() => change.Update(unreachable));
            Assert.Throws<DataException>(() => change.Delete(unreachable));
        }

        // Lists of changes and states sort by element, GID and module.
        [Fact]
        public void ProjectChangesAndStatesSort()
        {
            List<ProjectChange> changes = new List<ProjectChange> { new ProjectChange("B", 1, "Mod", "SSM", ""), new ProjectChange("A", 2, "Mod", "SSM", ""), new ProjectChange("A", 1, "Mod", "SSM", "") };
            // Sorting uses the type's own comparison: ID first, then GID, so ("B",1), ("A",2),
            // ("A",1) become A1, A2, B1.
            changes.Sort();
            Assert.Equal(new[] { "A1", "A2", "B1" }, changes.Select(p => p.ID + p.GID));
            List<ProjectState> states = new List<ProjectState> { new ProjectState("A", 1, "Mod", "SSM", ""), new ProjectState("A", 1, "Mod", "AGC", "") };
            states.Sort();
            // With equal ID and GID the module name decides, putting AGC before SSM.
            Assert.Equal(new[] { "AGC", "SSM" }, states.Select(p => p.Module));
        }

        // Module and action names that are not known.
        [Fact]
        public void UnknownModuleAndDeletedAction()
        {
            ProjectChange change = new ProjectChange("E", 1, "DEL", "XYZ", "");
            // An unrecognised module name maps to UNK, and the action name "DEL" maps to Deleted.
            Assert.Equal(ProjectChangeModuleTypes.UNK, change.ModuleType);
            Assert.Equal(ProjectChangeActionTypes.Deleted, change.ActionType);
            Assert.Equal(ProjectChangeModuleTypes.PRI, new ProjectState("E", 1, "Mod", "PRI", "").ModuleType);
        }

        [Fact]
        public void ProjectStateDefaultsThenStoresAndDeletes()
        {
            string element = TestDb.Unique("PS");
            // With no stored row this returns a default state: UpdateTS null, Action "MOD" and
            // Content an empty string.
            ProjectState state = ProjectState.GetElementProjectState(s_Interchange, element, 4201, "ILS");
            Assert.Null(state.UpdateTS);
            Assert.Equal("MOD", state.Action);
            Assert.Equal(string.Empty, state.Content);
            Assert.Equal(1, new ProjectState(element, 4201, "Mod", "ILS", "<state/>").AddToDB(s_Interchange));

            ProjectState stored = ProjectState.GetElementProjectState(s_Interchange, element, 4201, "ILS");
            Assert.Equal("<state/>", stored.Content);
            Assert.True(stored.Valid);
            // ProjectState offers the same by-GID and by-module listings as ProjectChange.
            Assert.Contains(ProjectState.GetGIDProjectChanges(s_Interchange, 4201), p => p.ID == element);
            Assert.Contains(ProjectState.GetModuleProjectChanges(s_Interchange, ProjectChangeModuleTypes.ILS), p => p.ID == element);
            // Clone keeps UpdateTS, so a clone can stand in for the original in an update.
            Assert.Equal(stored.UpdateTS, ((ProjectState)stored.Clone()).UpdateTS);

            // An Applied cache refresh leaves the state valid, while a schedule cache refresh
            // clears Valid.
            stored.OnCacheRefreshedEvent(this, OpConCacheTypeEnum.Applied);
            Assert.True(stored.Valid);
            stored.OnCacheRefreshedEvent(this, OpConCacheTypeEnum.CacheTypeSchedule);
            Assert.False(stored.Valid);

            // One row is deleted, because a state is keyed by element, GID and module together;
            // afterwards the lookup returns a default again.
            Assert.Equal(1, stored.DeleteFromDB(s_Interchange));
            Assert.Null(ProjectState.GetElementProjectState(s_Interchange, element, 4201, "ILS").UpdateTS);

            // a GID above Int32.MaxValue, as the meter's
            Assert.Equal(1, new ProjectState(element, 0x82220001, "Mod", "ITS", "<meter/>").AddToDB(s_Interchange));
            ProjectState meter = ProjectState.GetElementProjectState(s_Interchange, element, 0x82220001, "ITS");
            // The GID is read back unchanged, so it must survive storage without wrapping to a
            // negative Int32.
            Assert.Equal(0x82220001, meter.GID);
            Assert.Equal("<meter/>", meter.Content);
        }

        // An update is refused once UpdateTS has moved on.
        [Fact]
        public void ProjectStateUpdateNeedsCurrentUpdateTS()
        {
            // One pooled connection: each call must give its connection back.
            ConnectionStringSettings cs = TestDb.OneConnection(s_Interchange);
            string element = TestDb.Unique("PS");
            new ProjectState(element, 4202, "Mod", "AGC", "<state/>").AddToDB(cs);
            ProjectState first = ProjectState.GetElementProjectState(cs, element, 4202, "AGC");
            // Both reads start from the same stored UpdateTS.
            ProjectState second = ProjectState.GetElementProjectState(cs, element, 4202, "AGC");

            Assert.Equal(1, first.UpdateToDB(cs));
            // The first update moved the stored UpdateTS on, so the second, still holding the old
            // value, changes no rows.
            Assert.Equal(0, second.UpdateToDB(cs));
            // first still holds the value it was read with, which no longer matches the store.
            Assert.NotEqual(first.UpdateTS, ProjectState.GetElementProjectState(cs, element, 4202, "AGC").UpdateTS);
        }

        [Fact]
        public void MeterPMaxIsInsertedThenUpdated()
        {
            string element = TestDb.Unique("MTR");
            // Through the client an unknown meter comes back as a new, invalid object; through
            // connection settings the result is null.
            MeterPMax meter = MeterPMax.GetMeterPMax(s_Client, element);
            Assert.False(meter.IsValid());
            Assert.Null(MeterPMax.GetMeterPMax(s_Interchange, element));

            meter.UserDefinedMW = 25F;
            meter.UserDefinedPercent = 80F;
            // The first Update through the client inserts the row, which makes the object valid.
            meter.Update(s_Client);
            Assert.True(meter.IsValid());

            MeterPMax stored = MeterPMax.GetMeterPMax(s_Interchange, element);
            // A meter saved without choosing a calculation type is stored as
            // InterchangeCapabilityLimit under the ITS module.
            Assert.Equal(MeterPMaxCalculationType.InterchangeCapabilityLimit, stored.PMaxCalculationType);
            Assert.Equal(25F, stored.UserDefinedMW);
            Assert.Equal(80F, stored.UserDefinedPercent);
            Assert.Equal(ProjectChangeModuleTypes.ITS, stored.ModuleType);

            stored.PMaxCalculationType = MeterPMaxCalculationType.NetSchedulePower;
            // A second Update changes the row that now exists.
            stored.Update(s_Client);
            Assert.Equal(MeterPMaxCalculationType.NetSchedulePower, MeterPMax.GetMeterPMax(s_Client, element).PMaxCalculationType);
        }

        // A meter whose stored content does not parse is saved with the defaults of a new one.
        [Fact]
        public void MeterPMaxWithBrokenContentSavesDefaults()
        {
            string element = TestDb.Unique("MTR");
            // Stores a change with the same GID and ITS module the meter rows use, but with
            // content that is not well-formed XML.
            new ProjectChange(element, 0x82220001, "Mod", "ITS", "<broken").AddToDB(s_Interchange);
            MeterPMax meter = MeterPMax.GetMeterPMax(s_Client, element);
            Assert.False(meter.IsValid());
            meter.Update(s_Client);
            // Update writes default content, which then reads back as valid.
            Assert.True(MeterPMax.GetMeterPMax(s_Interchange, element).IsValid());
        }

        [Fact]
        public void GeneratorAndMeterDataRoundTripThroughXml()
        {
            GeneratorProperyData generator = new GeneratorProperyData { ModelType = 2, MaxMW = 150F, C1 = 3.5F, LMW29 = 9F, LCostIncr29 = 1F, FuelCost9 = 4F };
            GeneratorProperyData read;
            // The content is turned into XML and parsed back; CompareTo returning 0 means every
            // compared field matches.
            GeneratorProperyData.GetContent(GeneratorProperyData.GetContentXml(generator), out read);
            Assert.Equal(0, generator.CompareTo(read));
            Assert.Equal(150F, read.MaxMW);

            GeneratorProperyData copy = new GeneratorProperyData();
            copy.Copy(generator);
            Assert.Equal(0, copy.CompareTo(generator));
            copy.LCostIncr29 = 2F;
            // CompareTo is positive when this object's differing field is larger: 2 against 1 for
            // LCostIncr29, and 1 against the untouched FuelCost0.
            Assert.True(copy.CompareTo(generator) > 0);
            copy.LCostIncr29 = generator.LCostIncr29;
            copy.FuelCost0 = 1F;
            Assert.True(copy.CompareTo(generator) > 0);
            // Comparing with anything that is not a GeneratorProperyData throws ArgumentException.
            Assert.Throws<ArgumentException>(() => generator.CompareTo("other"));

            MeterPMaxData meter = new MeterPMaxData { PMaxCalculationType = MeterPMaxCalculationType.NetSchedulePower, UserDefinedMW = 12F };
            MeterPMaxData meterRead;
            MeterPMaxData.GetContent(MeterPMaxData.GetContentXml(meter), out meterRead);
            Assert.Equal(0, meter.CompareTo(meterRead));
            meterRead.UserDefinedMW = 11F;
            // 11 against 12 for UserDefinedMW gives a negative result.
            Assert.True(meterRead.CompareTo(meter) < 0);
        }

        // Content that is not the XML of the class leaves nothing.
        [Fact]
        public void BrokenContentGivesNoData()
        {
            GeneratorProperyData generator;
            // An attribute fragment with a non-numeric value, and an unclosed tag below, both set
            // the out value to null.
            GeneratorProperyData.GetContent("MaxMW=\"not a number\"", out generator);
            Assert.Null(generator);
            MeterPMaxData meter;
            MeterPMaxData.GetContent("<broken", out meter);
            Assert.Null(meter);
        }
    }
}
