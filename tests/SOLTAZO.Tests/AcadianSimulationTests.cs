/*
 * Exercises the Acadian variant end to end. A simulation is created by reflection from its
 * assembly and type name. It is loaded from a synthetic stand row and twelve-tree table,
 * simulated, and checked for cycle count, diameter growth, thinning, stem totals and basal-area
 * change. Other tests check a calibration set, a biomass model, and both HonerVolume classes.
 * NewStand and BasalArea are internal static so that ModelSettingsTests can build its stands and
 * measure them the same way.
 */
using System;
using System.Data;
using System.Linq;
using SOLTAZO.AcadianModels;
using SOLTAZO.AcadianModels.Biomass;
using SOLTAZO.CommonModels;
using Xunit;

namespace SOLTAZO.Tests
{
    public class AcadianSimulationTests
    {
        /// <summary>Creates the variant's simulation as CommandableRuntime.Load does: by assembly and type name.</summary>
        internal static ISimulation CreateSimulation(string variant)
        {
            // Both names are built from the variant string, so "Acadian" loads assembly
            // SOLTAZO.CommonModels.AcadianModels and type SOLTAZO.AcadianModels.AcadianSimulation.
            // If the type is missing, GetType returns null and CreateInstance throws.
            var assembly = System.Reflection.Assembly.Load($"SOLTAZO.CommonModels.{variant}Models");
            return (ISimulation)Activator.CreateInstance(assembly.GetType($"SOLTAZO.{variant}Models.{variant}Simulation"));
        }

        /// <summary>A stand of twelve trees of five species, metric units.</summary>
        internal static (DataRow Stand, DataTable Trees) NewStand(string[] species, params (string Column, object Value)[] standValues)
        {
            var stands = new DataTable("SOLTAZO_STANDLIST");
            stands.Columns.Add("SurveyID");
            stands.Columns.Add("SurveyYear", typeof(int));
            stands.Columns.Add("Age", typeof(int));
            // Each extra stand column gets the runtime type of its value. ("Plots", 2) makes an
            // int column and ("Stockable", 0.5) a double column.
            foreach (var v in standValues) stands.Columns.Add(v.Column, v.Value.GetType());
            var stand = stands.NewRow();
            stand["SurveyID"] = "S1";
            stand["SurveyYear"] = 2020;
            stand["Age"] = 40;
            foreach (var v in standValues) stand[v.Column] = v.Value;
            stands.Rows.Add(stand);

            var trees = new DataTable("SOLTAZO_TREELIST");
            trees.Columns.Add("TreeID", typeof(long));
            trees.Columns.Add("Species");
            trees.Columns.Add("DBH", typeof(double));
            trees.Columns.Add("Stems", typeof(double));
            for (int i = 0; i < 12; i++)
            {
                // Tree i gets DBH 6 + 3i and 150 − 10i stems, with species cycling through the
                // array. Tree 1 is 6 cm with 150 stems, tree 12 is 39 cm with 40 stems, and the
                // stand starts with 1140 stems.
                trees.Rows.Add(i + 1, species[i % species.Length], 6.0 + 3.0 * i, 150.0 - 10.0 * i);
            }
            return (stand, trees);
        }

        /// <summary>
        /// This is the stem-weighted sum of each record's BA, used as the stand's basal area
        /// throughout both test classes.
        /// </summary>
        internal static double BasalArea(IStand stand) => stand.GetTrees().Sum(t => t.BA * t.Stems);

        [Fact]
        public void AStandOfSeveralSpeciesGrowsAndThinsOverCycles()
        {
            var simulation = CreateSimulation("Acadian");
            simulation.Years = 20;
            simulation.YPC = 5;
            var (row, table) = NewStand(new[] { "BF", "RS", "RM", "YB", "WP" });

            var stand = simulation.Load(row, table, UnitSystems.Metric);
            // Grouping by ID before ToDictionary keeps the first diameter when several records
            // share an ID. Without it, duplicate keys would throw.
            var dbh0 = stand.GetTrees().GroupBy(t => t.ID).ToDictionary(g => g.Key, g => g.First().DBH);
            var stems0 = stand.GetTrees().Sum(t => t.Stems);
            var ba0 = BasalArea(stand);

            simulation.Simulate(stand);

            // Twenty years in 5-year cycles is expected to end with Cycle at 3, meaning four
            // cycles counted from zero.
            Assert.Equal(4, (int)stand.Cycle + 1);
            Assert.All(stand.GetTrees().Where(t => dbh0.ContainsKey(t.ID)), t => Assert.True(t.DBH > dbh0[t.ID]));
            // Trees whose IDs were not present at load are treated as new. Their stems are added
            // to the starting total before the test checks that the count fell.
            Assert.True(stand.GetTrees().Sum(t => t.Stems) < stems0 + stand.GetTrees().Where(t => !dbh0.ContainsKey(t.ID)).Sum(t => t.Stems));
            Assert.NotEqual(ba0, BasalArea(stand));
            Assert.InRange(BasalArea(stand), ba0 * 0.9, ba0 * 1.5);
        }

        [Fact]
        public void TreeFactorsAreSpreadOverThePlotsAndTheStockableArea()
        {
            var simulation = CreateSimulation("Acadian");
            var (row, table) = NewStand(new[] { "BF" }, ("Plots", 2), ("Stockable", 0.5));

            var stand = simulation.Load(row, table, UnitSystems.Metric);

            // Spreading factors over 2 plots and a stockable share of 0.5 must leave the loaded
            // stem total equal to the table's total, to 6 decimals.
            Assert.Equal(table.AsEnumerable().Sum(r => (double)r["Stems"]), stand.GetTrees().Sum(t => t.Stems), 6);
        }

        [Fact]
        public void RandomSelfTestRunsWithAFixedSeed()
        {
            ((ITestable)CreateSimulation("Acadian")).Test(7);
        }

        [Fact]
        public void StamanCalibrationSetSimulatesAStandOfTheShippedManagementAndSite()
        {
            var simulation = (AcadianSimulation)CreateSimulation("Acadian");
            simulation.Model.Switch(AcadianStandModel.AcadianCalibrationSets.STAMAN);
            simulation.Years = 10;
            var (row, table) = NewStand(new[] { "BF", "WS", "RM", "YB" },
                ("Management", (int)AcadianManagement.Clearcut), ("NbSite", (int)SOLTAZO.AcadianModels.STAMAN.NbSiteClasses.Best));

            var stand = simulation.Load(row, table, UnitSystems.Metric);
            var ba0 = BasalArea(stand);
            simulation.Simulate(stand);

            Assert.NotEqual(ba0, BasalArea(stand));
        }

        [Fact]
        public void LambertBiomassDiffersBetweenSpeciesAndGrowsWithDiameter()
        {
            var model = new BiomassModel_Lambert2005(AcadianSpecies.List);

            var fir = model.GetBiomass(AcadianSpecies.BalsamFir, 20);
            var maple = model.GetBiomass(AcadianSpecies.RedMaple, 20);

            Assert.InRange(fir.StemWood, 50, 200);
            Assert.InRange(maple.StemWood, 50, 300);
            Assert.NotEqual(fir.AboveGround, maple.AboveGround);
            Assert.True(model.GetBiomass(AcadianSpecies.BalsamFir, 30).AboveGround > fir.AboveGround);
            Assert.True(model.GetBiomass(AcadianSpecies.RedMaple, 20, 18).AboveGround > 0);
        }

        [Fact]
        public void HonerMerchantableVolumeOfAspenFallsAsItsTopDiameterRises()
        {
            var acadian = new AcadianModels.Volume.HonerVolume(AcadianSpecies.QuakingAspen);
            var newfoundland = new NewfoundlandModels.Volume.HonerVolume(NewfoundlandModels.NewfoundlandSpecies.QuakingAspen);

            // With the numbers traced in HonerVolume, aspen at dbh 22 and height 18 gives about
            // 0.238 at a top of 15 and 0.278 at a top of 5.
            Assert.True(acadian.GetVolume(22, 18, 0.15, 15) < acadian.GetVolume(22, 18, 0.15, 5));
            Assert.True(newfoundland.GetVolume(22, 18, 0.15, 15) < newfoundland.GetVolume(22, 18, 0.15, 5));
        }
    }
}
