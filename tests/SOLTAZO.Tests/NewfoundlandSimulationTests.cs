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
        private static IStand LoadStand(ISimulation simulation, double toCut, params string[] species)
        {
            var stands = new DataTable("Stands");
            stands.Columns.Add("SurveyID", typeof(string));
            stands.Columns.Add("SurveyYear", typeof(int));
            stands.Columns.Add("SurveyAge", typeof(int));
            stands.Columns.Add("District", typeof(int));
            stands.Columns.Add("Management", typeof(string));
            stands.Rows.Add("NL1", 2020, 20, 4, "None");

            var trees = new DataTable("Trees");
            trees.Columns.Add("TreeID", typeof(long));
            trees.Columns.Add("Species", typeof(string));
            trees.Columns.Add("DBH", typeof(double));
            trees.Columns.Add("Stems", typeof(double));
            trees.Columns.Add("ToCut", typeof(double));
            for (int i = 0; i < 3 * species.Length; i++)
            {
                trees.Rows.Add(i, species[i % species.Length], 2.0 + 0.5 * i, 100.0, toCut);
            }

            return simulation.Load(stands.Rows[0], trees, UnitSystems.Metric);
        }

        [Fact]
        public void StandOfSeveralSpeciesGrowsAndThins()
        {
            var simulation = new NewfoundlandSimulation { Years = 20, YPC = 5 };
            var stand = LoadStand(simulation, 0.0, "BF", "BS", "WS", "OS", "WB", "TA", "RM", "TL");
            var before = stand.GetTrees().GroupBy(t => t.ID).ToDictionary(g => g.Key, g => g.Max(t => t.DBH));
            double density = stand.Density, basalArea = stand.BasalArea;

            simulation.Simulate(stand);

            Assert.Equal(4, (int)stand.Cycle + 1);
            foreach (var tree in stand.GetTrees())
            {
                Assert.True(tree.DBH > before[tree.ID], tree.ToString());
            }
            Assert.InRange(stand.Density, 0.3 * density, 0.99 * density);
            Assert.InRange(stand.BasalArea, 1.05 * basalArea, 2.0 * basalArea);
        }

        [Fact]
        public void UpdatedMatrixModelGrowsItsSpeciesAndLeavesTheOthersToTheVariant()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "Species,DBH,Response\nBF,0,0.2\nBF,40,0.6\n");
            var simulation = new NewfoundlandSimulation { Years = 1, YPC = 1 };
            simulation.Model.DiameterGrowth.Update(file);
            File.Delete(file);
            var stand = LoadStand(simulation, 0.0, "BF", "WB");
            simulation.CycleEnded += (sender, e) =>
            {
                foreach (var tree in e.Stand.GetTrees())
                {
                    if (tree.Species.Key == "BF") Assert.Equal(0.2 + 0.01 * tree.DBH, tree.DBHIncrement, 1e-6);
                    else Assert.InRange(tree.DBHIncrement, 0.05, tree.Species.MaxDBHIncrement);
                }
            };

            simulation.Simulate(stand);
        }

        [Fact]
        public void TreesCutOnInputAreCutOnceThoughTheirRecordsAreSplit()
        {
            var simulation = new NewfoundlandSimulation { Years = 1, YPC = 1 };
            var stand = LoadStand(simulation, 25.0, "BF", "BS");
            double afterCut = double.NaN;
            simulation.CycleEnded += (sender, e) => afterCut = e.Stand.GetTrees().Sum(t => t.StemsAfterCut());

            simulation.Simulate(stand);

            Assert.Equal(6 * (100.0 - 25.0), afterCut, 1e-6);
        }

        [Fact]
        public void RandomSelfTestSimulates()
        {
            ((ITestable)new NewfoundlandSimulation()).Test(13);
        }
    }
}
