/*
 * Tests of the Newfoundland variant, run through the same helpers as the Acadian tests: each
 * builds a simulation, loads a stand from a DataRow and DataTable (or a caller's own records),
 * runs Simulate, and checks growth, mortality, cuts or written help. Two tests watch the stand
 * through the CycleEnded event, so their checks run inside the simulation rather than after it.
 * The diameter-growth test replaces a table from a temporary CSV before loading the stand, so the
 * replacement must be read during Update.
 */
using System.Data;
using System.IO;
using System.Linq;
using SOLTAZO.CommonModels;
using SOLTAZO.NewfoundlandModels;
using Xunit;

namespace SOLTAZO.Tests
{
    public class NewfoundlandSimulationTests
    {
        [Fact]
        public void StandOfSeveralSpeciesGrowsAndThins()
        {
            var simulation = AcadianSimulationTests.CreateSimulation("Newfoundland");
            simulation.Years = 20;
            simulation.YPC = 5;
            // The ("District", 4) pair adds a stand column that the help test later expects to see
            // documented; the species list goes in as written.
            var (row, table) = AcadianSimulationTests.NewStand(new[] { "AL", "XX", "RS", "BF", "BS", "WS", "OS", "WB", "TA", "RM", "TL", "YB" }, ("District", 4));

            var stand = simulation.Load(row, table, UnitSystems.Metric);
            // A tree's records can split during simulation, so the starting DBH is taken per ID as
            // the largest of its records; each later record must exceed that value.
            var dbh0 = stand.GetTrees().GroupBy(t => t.ID).ToDictionary(g => g.Key, g => g.Max(t => t.DBH));
            double stems0 = stand.GetTrees().Sum(t => t.Stems), ba0 = AcadianSimulationTests.BasalArea(stand);

            simulation.Simulate(stand);

            // 20 years at 5 years per cycle gives 4 cycles, so the stand's last cycle number plus
            // one must be 4.
            Assert.Equal(4, (int)stand.Cycle + 1);
            Assert.All(stand.GetTrees(), t => Assert.True(t.DBH > dbh0[t.ID], t.ToString()));
            // Survivors must fall between 30 and 99 percent of the starting stems, which requires
            // some mortality without the stand collapsing.
            Assert.InRange(stand.GetTrees().Sum(t => t.Stems), 0.3 * stems0, 0.99 * stems0);
            // 40 m2/ha at the start, above the basal area where the variant self-thins (40 x ALine 0.85)
            Assert.InRange(AcadianSimulationTests.BasalArea(stand), 0.8 * ba0, 0.98 * ba0);
            // Every surviving record must get a positive volume from the variant's own model.
            Assert.All(stand.GetTrees(), t => Assert.True(stand.Model.PredictVolume(t) > 0, t.ToString()));
        }

        /// <summary>
        /// The self-test passes when ITestable.Test runs with seed 13 without throwing.
        /// </summary>
        [Fact]
        public void RandomSelfTestRunsWithAFixedSeed()
        {
            ((ITestable)AcadianSimulationTests.CreateSimulation("Newfoundland")).Test(13);
        }

        [Fact]
        public void UpdatedMatrixModelGrowsItsSpeciesAndLeavesTheOthersToTheVariant()
        {
            var file = Path.GetTempFileName();
            // The two rows give BF a response of 0.2 at DBH 0 and 0.6 at DBH 40, a slope of 0.01
            // per cm; a BF tree of DBH 20 must therefore grow 0.2 + 0.01 × 20 = 0.4.
            File.WriteAllText(file, "Species,DBH,Response\nBF,0,0.2\nBF,40,0.6\n");
            var simulation = new NewfoundlandSimulation { Years = 1 };
            simulation.Model.DiameterGrowth.Update(file);
            // The file is deleted right after Update, so the test holds only if Update has read
            // the whole table by then.
            File.Delete(file);
            var (row, table) = AcadianSimulationTests.NewStand(new[] { "BF", "WB" });
            simulation.CycleEnded += (sender, e) =>
            {
                foreach (var tree in e.Stand.GetTrees())
                {
                    if (tree.Species.Key == "BF") Assert.Equal(0.2 + 0.01 * tree.DBH, tree.DBHIncrement, 1e-6);
                    else Assert.InRange(tree.DBHIncrement, 0.05, tree.Species.MaxDBHIncrement);
                }
            };

            simulation.Simulate(simulation.Load(row, table, UnitSystems.Metric));
        }

        [Fact]
        public void TreesCutOnInputAreCutOnceThoughTheirRecordsAreSplit()
        {
            var simulation = new NewfoundlandSimulation { Years = 1 };
            var (row, table) = AcadianSimulationTests.NewStand(new[] { "BF", "BS" });
            table.Columns.Add("ToCut", typeof(double));
            // Each record is marked for a cut of a quarter of its stems.
            foreach (DataRow tree in table.Rows) tree["ToCut"] = (double)tree["Stems"] / 4;
            // NaN makes the assertion fail if CycleEnded never fires.
            double afterCut = double.NaN;
            simulation.CycleEnded += (sender, e) => afterCut = e.Stand.GetTrees().Sum(t => t.StemsAfterCut());

            simulation.Simulate(simulation.Load(row, table, UnitSystems.Metric));

            // Stems after the cut must be exactly 75 percent of the input; if a cut were applied
            // again to each split record, the sum would fall below that.
            Assert.Equal(0.75 * table.AsEnumerable().Sum(t => (double)t["Stems"]), afterCut, 1e-6);
        }

        [Fact]
        public void HelpIsWrittenForTheNewfoundlandVariant()
        {
            var directory = Directory.CreateTempSubdirectory().FullName;
            // help.txt is named without a directory, yet it is read back from the command file's
            // directory, so the output path resolves next to commands.txt.
            File.WriteAllText(Path.Combine(directory, "commands.txt"), "Help help.txt\n");

            Assert.Equal(0, Program.Main(new[] { "Newfoundland", Path.Combine(directory, "commands.txt") }));
            Assert.Contains("Column: District", File.ReadAllText(Path.Combine(directory, "help.txt")));
            Directory.Delete(directory, true);
        }
    }
}
