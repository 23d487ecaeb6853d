using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using LordelinServerTracker;
using Xunit;
using ZentaRa;

namespace ZentaRa.Tests
{
    public class ProjectTests
    {
        private static readonly InterchangeClient s_Client = new InterchangeClient();
        private static readonly ConnectionStringSettings s_Interchange = s_Client.GetConnectionStringSettings(DATABASE_ENTITIES.ISOMODEL);

        // Job 7
        [Fact]
        public void ProjectChangesAreAddedUpdatedListedAndDeleted()
        {
            string element = TestDb.Unique("PC");
            ProjectChange change = new ProjectChange(element, 4101, "Mod", "SSM", "<first/>");
            Assert.Equal(1, change.AddToDB(s_Interchange));
            Assert.Equal(1, new ProjectChange(element, 4102, "Mod", "AGC", "<other/>").Insert(s_Interchange));

            List<ProjectChange> stored = ProjectChange.GetElementProjectChanges(s_Interchange, element);
            Assert.Equal(2, stored.Count);
            ProjectChange ssm = stored.Single(p => p.ModuleType == ProjectChangeModuleTypes.SSM);
            Assert.Equal("<first/>", ssm.Content);
            Assert.Equal(4101, ssm.GID);
            Assert.Equal(ProjectChangeActionTypes.Modified, ssm.ActionType);
            Assert.True(ssm.Valid);
            Assert.IsType<byte[]>(ssm.UpdateTS);

            ssm.Content = "<second/>";
            Assert.Equal(1, ssm.UpdateToDB(s_Interchange));
            Assert.Equal(1, ((ProjectChange)ssm.Clone()).Update(s_Interchange));
            Assert.Contains(ProjectChange.GetGIDProjectChanges(s_Interchange, 4101), p => p.ID == element && p.Content == "<second/>");
            Assert.Contains(ProjectChange.GetModuleProjectChanges(s_Interchange, ProjectChangeModuleTypes.AGC), p => p.ID == element);

            Assert.Equal(2, ssm.DeleteFromDB(s_Interchange));
            Assert.Equal(0, ssm.Delete(s_Interchange));
            ProjectChange none = Assert.Single(ProjectChange.GetElementProjectChanges(s_Interchange, element));
            Assert.Equal(element, none.ID);
            Assert.False(none.Valid);
            Assert.Null(none.UpdateTS);
        }

        // Job 7: the default entry of an element with no changes can be cloned.
        [Fact]
        public void DefaultProjectChangeClones()
        {
            string element = TestDb.Unique("NEW");
            ProjectChange clone = (ProjectChange)Assert.Single(ProjectChange.GetElementProjectChanges(s_Interchange, element)).Clone();
            Assert.Equal(element, clone.ID);
            Assert.Null(clone.Content);
        }

        // Job 7: module and action names that are not known.
        [Fact]
        public void UnknownModuleAndDeletedAction()
        {
            ProjectChange change = new ProjectChange("E", 1, "DEL", "XYZ", "");
            Assert.Equal(ProjectChangeModuleTypes.UNK, change.ModuleType);
            Assert.Equal(ProjectChangeActionTypes.Deleted, change.ActionType);
            Assert.Equal(ProjectChangeModuleTypes.PRI, new ProjectState("E", 1, "Mod", "PRI", "").ModuleType);
        }

        // Job 8
        [Fact]
        public void ProjectStateDefaultsThenStoresAndDeletes()
        {
            string element = TestDb.Unique("PS");
            ProjectState state = ProjectState.GetElementProjectState(s_Interchange, element, 4201, "ILS");
            Assert.Null(state.UpdateTS);
            Assert.Equal("MOD", state.Action);
            Assert.Equal(string.Empty, state.Content);
            Assert.Equal(1, new ProjectState(element, 4201, "Mod", "ILS", "<state/>").AddToDB(s_Interchange));

            ProjectState stored = ProjectState.GetElementProjectState(s_Interchange, element, 4201, "ILS");
            Assert.Equal("<state/>", stored.Content);
            Assert.True(stored.Valid);
            Assert.Contains(ProjectState.GetGIDProjectChanges(s_Interchange, 4201), p => p.ID == element);
            Assert.Contains(ProjectState.GetModuleProjectChanges(s_Interchange, ProjectChangeModuleTypes.ILS), p => p.ID == element);
            Assert.Equal(stored.UpdateTS, ((ProjectState)stored.Clone()).UpdateTS);

            stored.OnCacheRefreshedEvent(this, OpConCacheTypeEnum.Applied);
            Assert.True(stored.Valid);
            stored.OnCacheRefreshedEvent(this, OpConCacheTypeEnum.CacheTypeSchedule);
            Assert.False(stored.Valid);

            Assert.Equal(1, stored.DeleteFromDB(s_Interchange));
            Assert.Null(ProjectState.GetElementProjectState(s_Interchange, element, 4201, "ILS").UpdateTS);
        }

        // Job 8: an update is refused once UpdateTS has moved on.
        [Fact]
        public void ProjectStateUpdateNeedsCurrentUpdateTS()
        {
            string element = TestDb.Unique("PS");
            new ProjectState(element, 4202, "Mod", "AGC", "<state/>").AddToDB(s_Interchange);
            ProjectState first = ProjectState.GetElementProjectState(s_Interchange, element, 4202, "AGC");
            ProjectState second = ProjectState.GetElementProjectState(s_Interchange, element, 4202, "AGC");

            Assert.Equal(1, first.UpdateToDB(s_Interchange));
            Assert.Equal(0, second.UpdateToDB(s_Interchange));
            Assert.NotEqual(first.UpdateTS, ProjectState.GetElementProjectState(s_Interchange, element, 4202, "AGC").UpdateTS);
        }

        // Job 9
        [Fact]
        public void MeterPMaxIsInsertedThenUpdated()
        {
            string element = TestDb.Unique("MTR");
            MeterPMax meter = MeterPMax.GetMeterPMax(s_Client, element);
            Assert.False(meter.IsValid());
            Assert.Null(MeterPMax.GetMeterPMax(s_Interchange, element));

            meter.UserDefinedMW = 25F;
            meter.UserDefinedPercent = 80F;
            meter.Update(s_Client);
            Assert.True(meter.IsValid());

            MeterPMax stored = MeterPMax.GetMeterPMax(s_Interchange, element);
            Assert.Equal(MeterPMaxCalculationType.InterchangeCapabilityLimit, stored.PMaxCalculationType);
            Assert.Equal(25F, stored.UserDefinedMW);
            Assert.Equal(80F, stored.UserDefinedPercent);
            Assert.Equal(ProjectChangeModuleTypes.ITS, stored.ModuleType);

            stored.PMaxCalculationType = MeterPMaxCalculationType.NetSchedulePower;
            stored.Update(s_Client);
            Assert.Equal(MeterPMaxCalculationType.NetSchedulePower, MeterPMax.GetMeterPMax(s_Client, element).PMaxCalculationType);
        }

        // Job 10
        [Fact]
        public void GeneratorAndMeterDataRoundTripThroughXml()
        {
            GeneratorProperyData generator = new GeneratorProperyData { ModelType = 2, MaxMW = 150F, C1 = 3.5F, LMW29 = 9F, LCostIncr29 = 1F, FuelCost9 = 4F };
            GeneratorProperyData read;
            GeneratorProperyData.GetContent(GeneratorProperyData.GetContentXml(generator), out read);
            Assert.Equal(0, generator.CompareTo(read));
            Assert.Equal(150F, read.MaxMW);

            GeneratorProperyData copy = new GeneratorProperyData();
            copy.Copy(generator);
            Assert.Equal(0, copy.CompareTo(generator));
            copy.LCostIncr29 = 2F;
            Assert.True(copy.CompareTo(generator) > 0);
            Assert.Throws<ArgumentException>(() => generator.CompareTo("other"));

            MeterPMaxData meter = new MeterPMaxData { PMaxCalculationType = MeterPMaxCalculationType.NetSchedulePower, UserDefinedMW = 12F };
            MeterPMaxData meterRead;
            MeterPMaxData.GetContent(MeterPMaxData.GetContentXml(meter), out meterRead);
            Assert.Equal(0, meter.CompareTo(meterRead));
            meterRead.UserDefinedMW = 11F;
            Assert.True(meterRead.CompareTo(meter) < 0);
        }

        // Job 10: content that is not the XML of the class leaves nothing.
        [Fact]
        public void BrokenContentGivesNoData()
        {
            GeneratorProperyData generator;
            GeneratorProperyData.GetContent("MaxMW=\"not a number\"", out generator);
            Assert.Null(generator);
            MeterPMaxData meter;
            MeterPMaxData.GetContent("<broken", out meter);
            Assert.Null(meter);
        }
    }
}
