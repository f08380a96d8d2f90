/*
 * Checks each model setting by writing it as a tab-indented command script and running it through
 * CommandableRuntime for the Acadian or Newfoundland variant. Each stand is then loaded and
 * simulated for 20 years and compared with runs under other settings. The Simulate overloads
 * default to Acadian and 5-year cycles. The innermost one builds the script, loads the stand and
 * simulates it, so every test depends on that single path. Files the commands read are written to
 * a temporary directory. A new one is created per test instance and deleted in Dispose.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using Xunit;

namespace SOLTAZO.Tests
{
    /// <summary>Each setting under Simulation.Model, set through CommandableSimulation.RunCommands and simulated 20 years in 5-year cycles.</summary>
    public class ModelSettingsTests : IDisposable
    {
        /// <summary>
        /// Twelve trees cycle through these five codes, so BF, RS and RM get three trees each and
        /// YB and WP get two.
        /// </summary>
        private static readonly string[] Mixedwood = { "BF", "RS", "RM", "YB", "WP" };
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory. Dispose
        /// deletes that directory recursively afterwards.
        /// </summary>
        private readonly string directory = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        /// <summary>A young clearcut stand of NB site class 1: the management and site that the shipped STAMAN tables hold.</summary>
        private static (DataRow Stand, DataTable Trees) StamanStand() =>
            AcadianSimulationTests.NewStand(Mixedwood, ("Management", "Clearcut"), ("NbSite", "Best"));

        /// <summary>Twelve trees of 2 cm, one a hectare: a stand open enough for the ingrowth model to recruit.</summary>
        private static (DataRow Stand, DataTable Trees) OpenStand(params string[] species)
        {
            // The twelve trees keep their IDs and species, but each becomes 2 cm with 1 stem, for
            // 12 stems in total.
            var data = AcadianSimulationTests.NewStand(species);
            foreach (DataRow tree in data.Trees.Rows)
            {
                tree["DBH"] = 2.0;
                tree["Stems"] = 1.0;
            }
            return data;
        }

        private static IStand Simulate((DataRow Stand, DataTable Trees) data, params string[] model) =>
            Simulate("Acadian", data, model);

        private static IStand Simulate(string variant, (DataRow Stand, DataTable Trees) data, params string[] model) =>
            Simulate(variant, 5, data, model);

        /// <summary>
        /// Each call builds a fresh runtime, so settings from one run never carry into the next.
        /// </summary>
        private static IStand Simulate(string variant, int yearsPerCycle, (DataRow Stand, DataTable Trees) data, params string[] model)
        {
            var runtime = CommandableRuntime.Load(variant);
            // Each model line gets two more tabs under "\tModel". For example, ("HeightModel",
            // "\tModelType ARW2012") produces "\tModel\n\t\tHeightModel\n\t\t\tModelType
            // ARW2012\n". With no model lines, the Model block is left out entirely.
            runtime.RunCommands($"Simulation\n\tYears 20\n\tYPC {yearsPerCycle}\n" +
                (model.Length == 0 ? "" : "\tModel\n" + string.Concat(model.Select(line => "\t\t" + line + "\n"))));
            var stand = runtime.Simulation.Load(data.Stand, data.Trees, UnitSystems.Metric);
            runtime.Simulation.Simulate(stand);
            return stand;
        }

        private static double Stems(IStand stand) => stand.GetTrees().Sum(t => t.Stems);

        /// <summary>
        /// This is the stem-weighted mean height. A stand with no stems gives 0/0, which is NaN.
        /// </summary>
        private static double MeanHeight(IStand stand) => stand.GetTrees().Sum(t => t.Height * t.Stems) / Stems(stand);

        /// <summary>
        /// Average throws if the stand has no tree of that species left.
        /// </summary>
        private static double Diameter(IStand stand, string species) =>
            stand.GetTrees().Where(t => t.Species.Key == species).Average(t => t.DBH);

        [Fact]
        public void CalibrationSetsGiveEachTheirOwnGrowthAndMortality()
        {
            var stands = new[] { "Default", "FVS2012", "STAMAN" }.Select(set => Simulate(StamanStand(), "Switch " + set)).ToList();

            // Results are rounded to 6 decimals before Distinct, so the count of 3 requires each
            // calibration set to differ beyond that precision.
            Assert.Equal(3, stands.Select(s => Math.Round(AcadianSimulationTests.BasalArea(s), 6)).Distinct().Count());
            Assert.Equal(3, stands.Select(s => Math.Round(Stems(s), 6)).Distinct().Count());
        }

        [Fact]
        public void HeightAndHeightGrowthModelTypesGiveOtherHeights()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);
            // The sequence is not materialized, so these simulations run only when the assertion
            // below enumerates it.
            var heights = new[] { "ARW2012", "STAMAN", "NB_CRH2015", "CRH2017" }
                .Select(type => MeanHeight(Simulate(data, "HeightModel", "\tModelType " + type)));
            var grownHeights = new[] { "ARW2012", "StaticARW2012", "StaticSTAMAN", "StaticNB_CRH2015", "StaticCRH2017" }
                .Select(type => MeanHeight(Simulate(data, "HeightGrowth", "\tModelType " + type)));

            Assert.Equal(4, heights.Select(h => Math.Round(h, 6)).Distinct().Count());
            Assert.Equal(5, grownHeights.Select(h => Math.Round(h, 6)).Distinct().Count());
        }

        [Fact]
        public void DiameterGrowthModelTypesAndAUserMatrixGiveOtherIncrements()
        {
            var data = StamanStand();
            var basalAreas = new[] { "JAK2012", "ARW2012", "STAMAN", "CRH2016" }
                .Select(type => AcadianSimulationTests.BasalArea(Simulate(data, "DiameterGrowth", "\tModelType " + type))).ToList();
            string matrix = Path.Combine(directory, "dbhi.csv");
            // The matrix lists only BF, which is why the test expects fir to grow much more and
            // red maple to stay within 0.5 cm of the uncalibrated run.
            File.WriteAllLines(matrix, new[] { "Species,DBH,Response", "BF,5,1.0", "BF,40,0.8" });

            var updated = Simulate(data, "DiameterGrowth", $"\tUpdate \"{matrix}\"");

            Assert.Equal(4, basalAreas.Select(ba => Math.Round(ba, 6)).Distinct().Count());
            var stand = Simulate(data);
            Assert.True(Diameter(updated, "BF") > Diameter(stand, "BF") + 5);
            Assert.InRange(Diameter(updated, "RM"), Diameter(stand, "RM") - 0.5, Diameter(stand, "RM"));
        }

        [Fact]
        public void MortalityModelTypesKillOtherNumbersAndStamanTakesACalibrationFile()
        {
            var data = StamanStand();
            var stands = new[] { "STAMAN", "ARW2012", "JAK2012", "JAK2013", "CRH2017" }
                .Select(type => Simulate(data, "LimitStocking false", "Mortality", "\tModelType " + type)).ToList();
            var survivors = stands.Select(Stems).ToList();
            string rates = Path.Combine(directory, "mortality.txt");
            var shipped = "BF WP WS RS RM RO JP BA AB YB LX WC SM SB WB AS PO".Split(' ');
            // 17 species × 2 basal-area points × 2 crown-status points × 2 DBH points give 136
            // rows below the header, all with the same rate.
            File.WriteAllLines(rates, new[] { "Management\tNb.SiteClass\tSpecies\tBasalAreaPoint\tCrownStatusPoint\tDBHPoint\tRate" }
                .Concat(from species in shipped from ba in new[] { 0, 100 } from cs in new[] { 0, 100 } from dbh in new[] { 5, 50 }
                        select $"1\t1\t{species}\t{ba}\t{cs}\t{dbh}\t0.001"));

            // Calibrate sits under its own Model level inside Mortality, so the script nests one
            // level deeper than a plain ModelType line.
            var calibrated = Simulate(data, "Mortality", "\tModelType STAMAN", "\tModel", $"\t\tCalibrate \"{rates}\"");

            // the shipped STAMAN table's balsam fir rate, 0.146833 a year, for tree 1 (a fir of 150 stems)
            Assert.Equal(150 * Math.Pow(1 - 0.146833, 20), stands[0].GetTrees().Where(t => t.ID == 1).Sum(t => t.Stems), 6);
            // Turning off LimitStocking leaves each mortality model's own deaths as the only loss,
            // so the five types must give five different survivor counts.
            Assert.Equal(5, survivors.Select(n => Math.Round(n, 6)).Distinct().Count());
            // 1140 is the starting stem total of NewStand, so every model must kill some stems.
            Assert.All(survivors, n => Assert.True(n < 1140));
            Assert.True(Stems(calibrated) > survivors[0] + 100);
        }

        [Fact]
        public void IngrowthSettingsChangeTheRecruitsOfAnOpenStand()
        {
            var data = OpenStand("BF", "RM", "RS");
            // Subtracting the 12 starting stems leaves the net change. A negative value means that
            // trees died and none were recruited.
            double Recruits(params string[] model) => Stems(Simulate(data, model)) - 12;

            double recruits = Recruits();

            Assert.True(recruits > 100);
            Assert.True(Recruits("IngrowthOn false") < 0);
            Assert.True(Recruits("Ingrowth", "\tModel", "\t\tIngrowthAbundanceMultiplier 2") > 1.5 * recruits);
            Assert.True(Recruits("Ingrowth", "\tModel", "\t\tIngrowthBoundary 5") < recruits);
        }

        [Fact]
        public void SnagsAreTrackedAboveTheirMinimumDiameterByEachSnagModel()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);
            double Snags(params string[] model) => Simulate(data, model).GetSnags().Sum(t => t.Stems);

            // Snags are counted only once a snag model is configured. Without one, the stand
            // reports none.
            double staman = Snags("SnagModel", "\tMinDBH 5");
            double ontario = Snags("SnagModel", "\tModelType Ontario2006", "\tMinDBH 5");

            Assert.Equal(0, Snags());
            Assert.True(staman > 50);
            Assert.True(ontario > 50);
            Assert.NotEqual(staman, ontario, 3);
            // A MaxAge of 5 with 5-year cycles is expected to drop every snag by the end.
            Assert.Equal(0, Snags("SnagModel", "\tMinDBH 5", "\tMaxAge 5"));
        }

        [Fact]
        public void GradeModelsGradeTolerantHardwoodsByNhriOrByAUserFile()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);
            string gradeFile = Path.Combine(directory, "user.grade");
            File.WriteAllLines(gradeFile, new[] { "Species RM YB", "Predictions 4 5", "10 50 50", "40 80 20", "Transitions 5", "10 30 70" });

            var nhri = Simulate(data, "GradeModels", "\tIsEnabled true").GetTrees().ToList();
            var user = Simulate(data, "GradeModels", $"\tLoad user \"{gradeFile}\"").GetTrees().ToList();

            // With no grade model enabled, every tree keeps grade 0.
            Assert.All(Simulate(data).GetTrees(), t => Assert.Equal(0, t.Grade));
            Assert.Equal(new byte[] { 0, 1, 2, 3 }, nhri.Select(t => t.Grade).Distinct().OrderBy(g => g));
            Assert.Equal(new byte[] { 0, 4, 5 }, user.Select(t => t.Grade).Distinct().OrderBy(g => g));
            Assert.All(user.Where(t => t.Grade > 0), t => Assert.Contains(t.Species.Key, new[] { "RM", "YB" }));
        }

        [Fact]
        public void SpruceBudwormDefoliationLowersFirGrowthAndProtectionSavesSome()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);
            double fir = Diameter(Simulate(data), "BF");

            double defoliated = Diameter(Simulate(data, "SBW", "\tSetDefoliation 20 50 80 90 90 80 60 40"), "BF");
            double population = Diameter(Simulate(data, "SBW", "\tSetPopulation 20 50 80 90 90 80 60 40"), "BF");
            double severe = Diameter(Simulate(data, "SBW", "\tSetPopulationPattern Severe"), "BF");
            double protectedFir = Diameter(Simulate(data, "SBW", "\tSetPopulationPattern Severe", "\tProtectFoliage true", "\tProtectionDelay 0"), "BF");

            // Each of the three ways of entering budworm must cut mean fir diameter by more than
            // 0.1 cm.
            Assert.All(new[] { defoliated, population, severe }, d => Assert.True(d < fir - 0.1));
            Assert.True(protectedFir > severe);
            AcadianModels.Disturbance.SbwDisturbance.Test();
        }

        [Fact]
        public void StockingLimitThinsToTheALineUnlessTurnedOff()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);

            double normal = Stems(Simulate(data));
            var thinned = Simulate(data, "ALine 0.5");
            double tight = Stems(thinned);
            double unlimited = Stems(Simulate(data, "ALine 0.5", "LimitStocking false"));

            Assert.True(tight < normal - 100);
            // The final stocking must lie at or below half the maximum, with a tolerance of 0.01.
            Assert.InRange(thinned.Stocking.GetStocking(thinned.GetTrees()), 0, thinned.Stocking.Maximum * 0.5 + 0.01);
            Assert.Equal(normal, unlimited, 6);
        }

        [Fact]
        public void RandomRunsRepeatWithTheSameSeed()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);
            // A random run with a seed must repeat exactly, differ for another seed, and differ
            // from the deterministic run.
            double Survivors(int seed) => Stems(Simulate(data, "IsRandom true", "SetRandomSeed " + seed));

            Assert.Equal(Survivors(7), Survivors(7));
            Assert.NotEqual(Survivors(7), Survivors(8));
            Assert.NotEqual(Stems(Simulate(data)), Survivors(7));
        }

        [Fact]
        public void TreeAgitationSplitsRecordsOverItsMaximumTrees()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);

            // With 12 input records, a high limit keeps 12, the default ends at 50 and a limit of
            // 10 ends at 114.
            Assert.Equal(12, Simulate(data, "TreeAgitation", "\tMaxTrees 9999").GetTrees().Count());
            Assert.Equal(50, Simulate(data).GetTrees().Count());
            Assert.Equal(114, Simulate(data, "TreeAgitation", "\tMaxTrees 10").GetTrees().Count());
        }

        [Fact]
        public void GeneticGainsScaleTheSizeAndGrowthOfTheirSpecies()
        {
            var data = AcadianSimulationTests.NewStand(Mixedwood);
            double fir = Diameter(Simulate(data), "BF");

            Assert.True(Diameter(Simulate(data, "GeneticGains", "\tAdd BF 1.2 1.2"), "BF") > fir + 3);
            Assert.True(Diameter(Simulate(data, "GeneticGains", "\tAdd BF 1 1 0.5 0.5"), "BF") < fir - 0.5);
            Assert.True(Diameter(Simulate(data, "GeneticGains", "\tAdd BF 1 1 2 2"), "BF") > fir + 0.5);
            Assert.Equal(fir, Diameter(Simulate(data, "GeneticGains", "\tAdd Plant BF 1.2 1.2"), "BF"), 6);
        }

        [Fact]
        public void CalibratorFitsObservedGrowthToAFileThatLaterRunsLoad()
        {
            var runtime = CommandableRuntime.Load("Acadian");
            string calibration = Path.Combine(directory, "growth.osmcal");
            var observed = AcadianSimulationTests.NewStand(new[] { "BF", "RM" });
            observed.Trees.Columns.Add("DBHI", typeof(double));
            // This adds 28 observed trees with IDs 13 to 40 and 20 stems each, alternating BF on
            // even i and RM on odd i, with DBH 6 + i.
            for (int i = 12; i < 40; i++)
            {
                observed.Trees.Rows.Add(i + 1, i % 2 == 0 ? "BF" : "RM", 6.0 + i, 20.0);
            }
            foreach (DataRow tree in observed.Trees.Rows)
            {
                // The observed increment rises with diameter: a 6 cm tree gets 0.36 and a 39 cm
                // tree gets 0.69.
                tree["DBHI"] = 0.3 + 0.01 * (double)tree["DBH"];
            }
            // Start has to run before the observed stand is simulated, and Build has to run after
            // it. Only then is the fitted file available to Load.
            runtime.RunCommands("Simulation\n\tYears 5\n\tYPC 5\n\tModel\n\t\tCalibrator\n\t\t\tStart");
            runtime.Simulation.Simulate(runtime.Simulation.Load(observed.Stand, observed.Trees, UnitSystems.Metric));

            // The same runtime keeps the calibrator's state. Years is raised to 20 here, and YPC
            // stays at the 5 set by the first script.
            runtime.RunCommands($"Simulation\n\tYears 20\n\tModel\n\t\tCalibrator\n\t\t\tBuild \"{calibration}\" true false\n\t\t\tLoad DBHI 0 2 5 \"{calibration}\"");
            var data = AcadianSimulationTests.NewStand(Mixedwood);
            var stand = runtime.Simulation.Load(data.Stand, data.Trees, UnitSystems.Metric);
            runtime.Simulation.Simulate(stand);

            var uncalibrated = Simulate(data);
            Assert.Equal(2, File.ReadLines(calibration).Count(l => l.StartsWith("~MODEL=DBHI")));
            Assert.True(Diameter(stand, "BF") > Diameter(uncalibrated, "BF") + 3);
            Assert.True(Diameter(stand, "RM") > Diameter(uncalibrated, "RM") + 3);
            Assert.InRange(Diameter(stand, "RS"), Diameter(uncalibrated, "RS") - 1, Diameter(uncalibrated, "RS"));
        }

        [Fact]
        public void StandInputsChangeTheModelsThatReadThem()
        {
            // This local function hides the class's BasalArea name. It calls
            // AcadianSimulationTests.BasalArea explicitly on a stand built with the given extra
            // columns.
            double BasalArea(string model, params (string Column, object Value)[] standValues) =>
                AcadianSimulationTests.BasalArea(Simulate(AcadianSimulationTests.NewStand(Mixedwood, standValues), model));

            Assert.NotEqual(BasalArea("Switch Default"), BasalArea("Switch Default", ("Zone", "ME")), 6);
            Assert.NotEqual(BasalArea("Switch Default"), BasalArea("Switch Default", ("BGI", 5000.0)), 6);
            Assert.NotEqual(BasalArea("Switch Default"), BasalArea("Switch Default", ("Management", "Plant")), 6);
            Assert.NotEqual(BasalArea("Switch FVS2012"), BasalArea("Switch FVS2012", ("ClimateIndex", 25.0)), 6);
            Assert.NotEqual(BasalArea("Switch STAMAN", ("Management", "Clearcut"), ("NbSite", "Best")),
                BasalArea("Switch STAMAN", ("Management", "Plant"), ("NbSite", "Best")), 6);
        }

        [Fact]
        public void NewfoundlandSettingsChangeItsOwnModels()
        {
            var data = AcadianSimulationTests.NewStand(new[] { "BF", "BS", "WS", "WB", "RM" });
            var open = OpenStand("BF", "BS", "WB");
            double Fir(params string[] model) => Diameter(Simulate("Newfoundland", data, model), "BF");
            double MerchantableVolume(IStand stand) => stand.GetTrees().Sum(t => stand.Model.PredictVolume(t, true) * t.Stems);
            double Survivors(params string[] model) => Stems(Simulate("Newfoundland", data, model));
            // With one-year cycles, locking the annual predictions must change the fir diameter
            // compared with an unlocked run.
            var locked = Simulate("Newfoundland", 1, data, "DiameterGrowth", "\tModel", "\t\tLockAnnualPredictions true");

            Assert.Equal(Fir(), Fir("Switch Default"));
            Assert.True(Fir("SBW", "\tSetDefoliation 20 50 80 90 90 80 60 40") < Fir() - 0.1);
            Assert.True(Fir("SBW", "\tSetPopulationPattern Severe") < Fir() - 0.1);
            Assert.NotEqual(Diameter(Simulate("Newfoundland", 1, data), "BF"), Diameter(locked, "BF"), 6);
            Assert.True(MerchantableVolume(Simulate("Newfoundland", data, "Volume", "\tNetDownGrossVolumeIfPossible true")) < MerchantableVolume(Simulate("Newfoundland", data)));
            Assert.True(Stems(Simulate("Newfoundland", open, "IngrowthOn false")) < 12);
            Assert.True(Stems(Simulate("Newfoundland", open, "Ingrowth", "\tModel", "\t\tIngrowthAbundanceMultiplier 2")) > 1.5 * Stems(Simulate("Newfoundland", open)));
            Assert.Equal(Survivors("IsRandom true", "SetRandomSeed 7"), Survivors("IsRandom true", "SetRandomSeed 7"));
            Assert.NotEqual(Survivors("IsRandom true", "SetRandomSeed 7"), Survivors("IsRandom true", "SetRandomSeed 8"));
        }

        [Fact]
        public void AChoiceTheVariantLacksEndsWithTheVariantsOwnError()
        {
            var runtime = CommandableRuntime.Load("Acadian");
            var newfoundland = CommandableRuntime.Load("Newfoundland");

            var bogus = Assert.Throws<CmdException>(() => runtime.RunCommands("Simulation\n\tModel\n\t\tSwitch Bogus"));
            var staman = Assert.Throws<CmdException>(() => newfoundland.RunCommands("Simulation\n\tModel\n\t\tSwitch STAMAN"));
            var jak = Assert.Throws<CmdException>(() => newfoundland.RunCommands("Simulation\n\tModel\n\t\tMortality\n\t\t\tModelType JAK2013"));
            var missing = Record.Exception(() => runtime.RunCommands(
                "Simulation\n\tModel\n\t\tMortality\n\t\t\tModelType STAMAN\n\t\t\tModel\n\t\t\t\tCalibrate \"" + Path.Combine(directory, "none.txt") + "\""));
            // HandleException is expected to set Environment.ExitCode to 30. The value is read and
            // then reset to 0 so the test process is not left with that code.
            CommandableRuntime.HandleException(missing);
            int exitCode = Environment.ExitCode;
            Environment.ExitCode = 0;

            Assert.Contains("Default | FVS2012 | STAMAN", bogus.Message);
            // Newfoundland's error lists Default as its only valid option, followed by whitespace.
            Assert.Matches(@"Valid options: Default\s", staman.Message);
            Assert.Contains("NL_CRH2024", jak.Message);
            Assert.Equal(30, exitCode);
        }
    }
}
