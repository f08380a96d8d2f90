/*
 * Drives the command runtime and the simulation engine through their public calls: command text
 * parsed by CommandableRuntime, random self-tests repeated by seed, stands loaded from a caller's
 * own bindable records, forecasts compared against a later survey, and a plug-in type loaded from
 * an assembly. Plot and Stem carry the caller's data and receive back-references when a stand is
 * loaded. SpeciesKey groups trees for CompareForecast. Horizon is the plug-in whose commandable
 * members are driven by command text, and Stems builds the twelve-tree lists the engine tests
 * share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Validation;
using SOLTAZO.Management.Command;
using Xunit;

namespace SOLTAZO.Tests
{
    /// <summary>The runtime and engine called as a library caller calls them.</summary>
    public class PublicCallsTests
    {
        /// <summary>A caller's stand record.</summary>
        private sealed class Plot : IBindableStand
        {
            /// <summary>
            /// These defaults give every Plot one plot surveyed in 2015 at age 40, fully stockable,
            /// unless a test overrides SurveyYear.
            /// </summary>
            public string SurveyID { get; set; } = "P1";
            public int SurveyYear { get; set; } = 2015;
            public int SurveyAge { get; set; } = 40;
            public int Plots { get; set; } = 1;
            public double Stockable { get; set; } = 1;
            /// <summary>
            /// Load stores the created stand here; the bindable-stand test checks that it is the
            /// same object.
            /// </summary>
            public IStand StandSOLTAZO { get; set; }
        }

        /// <summary>A caller's tree record.</summary>
        private sealed class Stem : IBindableTree
        {
            public long ID { get; set; }
            public string Species { get; set; }
            public double DBH { get; set; }
            /// <summary>
            /// NaN marks values the caller did not measure, leaving the engine to supply them.
            /// </summary>
            public double Height { get; set; } = double.NaN;
            public double HeightTopKill { get; set; } = double.NaN;
            public double CrownRatio { get; set; } = double.NaN;
            public double DBHIncrement { get; set; } = double.NaN;
            public double HeightIncrement { get; set; } = double.NaN;
            public TreeOriginCodes Origin { get; set; }
            public short Born { get; set; }
            public short Died { get; set; }
            public double Stems { get; set; }
            /// <summary>
            /// Load fills this with the engine's tree, whose Stand must be the loaded stand.
            /// </summary>
            public ITree TreeRef { get; set; }
        }

        /// <summary>Groups trees by species for a forecast comparison.</summary>
        public sealed class SpeciesKey : ITreeGroupKey<SpeciesKey>
        {
            private PlantCodes code;
            /// <summary>
            /// A key holds only the species code, so all trees of one species fall into one
            /// comparison group.
            /// </summary>
            public SpeciesKey GetKey(ITree tree) => new SpeciesKey { code = tree.Species.Code };
            /// <summary>
            /// Equality and both hash codes depend on the code alone, which keeps grouping
            /// consistent with Equals.
            /// </summary>
            public bool Equals(SpeciesKey other) => other != null && other.code == code;
            public bool Equals(SpeciesKey x, SpeciesKey y) => x.Equals(y);
            public int GetHashCode(SpeciesKey key) => key.code.GetHashCode();
            public override bool Equals(object obj) => Equals(obj as SpeciesKey);
            public override int GetHashCode() => code.GetHashCode();
        }

        /// <summary>A plug-in: sets the simulation's years from its own setting.</summary>
        public sealed class Horizon : ICommandable
        {
            public string Name { get; set; } = "Horizon";
            public ISimulation Simulation { get; set; }

            [Commandable("Decades to simulate.")]
            public int Decades { get; set; }

            [Commandable("Sets the simulation years.")]
            public void Apply() => Simulation.Years = 10 * Decades;
        }

        /// <summary>
        /// The list holds twelve trees cycling BF, RS, RM, with DBH 6 + 3i + grown (6 to 39 cm when
        /// grown is 0) and 150 − 10i stems times survival; Stems(2, 0.9) models a remeasurement
        /// with every tree 2 cm larger and 90 percent of its stems left.
        /// </summary>
        private static List<Stem> Stems(double grown, double survival) =>
            Enumerable.Range(0, 12).Select(i => new Stem
            {
                ID = i,
                Species = new[] { "BF", "RS", "RM" }[i % 3],
                DBH = 6.0 + 3.0 * i + grown,
                Stems = (150.0 - 10.0 * i) * survival
            }).ToList();

        [Fact]
        public void RunCommandsTakesCommandTextAndNamesAMisspelledLine()
        {
            var runtime = CommandableRuntime.Load("Acadian");

            // Tabs nest Years and Model under Simulation and ALine under Model, and the text after
            // # is a comment.
            runtime.RunCommands("Simulation\n\tYears 30\n\tModel\n\t\tALine 0.7  # tighter\n");
            // The failing run throws a CmdException whose message quotes the unknown word, and it
            // leaves the values from the first run in place.
            var misspelled = Assert.Throws<CmdException>(() => runtime.RunCommands("Simulation\n\tYeers 30"));

            Assert.Equal(30, runtime.Simulation.Years);
            Assert.Equal(0.7, runtime.Simulation.Model.ALine);
            Assert.Contains("'Yeers'", misspelled.Message);
        }

        [Fact]
        public void RandomTestsSimulateTheSameStandsForTheSameSeed()
        {
            // Run records "SurveyID:tree count" for each stand the self-test starts, so two runs
            // can be compared stand by stand.
            List<string> Run(int seed)
            {
                var runtime = CommandableRuntime.Load("Acadian");
                var stands = new List<string>();
                runtime.Simulation.SimulationStarted += (sender, e) => stands.Add(e.Stand.SurveyID + ":" + e.Stand.GetTrees().Count());
                runtime.Test(3, seed);
                return stands;
            }

            var first = Run(5);

            Assert.NotEmpty(first);
            Assert.Equal(first, Run(5));
            // Seed 5 must reproduce the same list, and seed 6 must differ from it.
            Assert.NotEqual(first, Run(6));
        }

        [Fact]
        public void TheCallersBindableStandAndTreesLoadAndGrow()
        {
            var simulation = AcadianSimulationTests.CreateSimulation("Acadian");
            simulation.Years = 10;
            simulation.YPC = 5;
            var plot = new Plot();
            var trees = Stems(0, 1);

            var stand = simulation.Load(plot, trees);
            double basalArea = stand.BasalArea;
            double stems = stand.GetTrees().Sum(t => t.Stems);
            simulation.Simulate(stand);

            Assert.Same(stand, plot.StandSOLTAZO);
            Assert.All(trees, t => Assert.Same(stand, t.TreeRef.Stand));
            // The loaded stems must match the caller's records, which holds only if Load carries
            // Stems across unchanged.
            Assert.Equal(trees.Sum(t => t.Stems), stems, 6);
            // With Years set to 10, the end year is 2015 + 10 = 2025.
            Assert.Equal(2025, stand.Cycle.EndYear);
            Assert.NotEqual(basalArea, stand.BasalArea);
            // Two copies of the list repeat IDs 0 to 11, and Load rejects the duplicate IDs with a
            // ModelException.
            Assert.Throws<ModelException>(() => simulation.Load(new Plot(), Stems(0, 1).Concat(Stems(0, 1))));
        }

        [Fact]
        public void CompareForecastSimulatesACopyOfTheFirstSurvey()
        {
            var simulation = AcadianSimulationTests.CreateSimulation("Acadian");
            var observed0 = simulation.Load(new Plot(), Stems(0, 1));
            var observed1 = simulation.Load(new Plot { SurveyYear = 2025 }, Stems(2, 0.9));

            var comparer = simulation.CompareForecast<SpeciesKey>(observed0, observed1);
            // Aggregating a second comparison of the same pair raises PlotCount to 2.
            comparer.Aggregate(simulation.CompareForecast<SpeciesKey>(observed0, observed1));

            Assert.Equal(2, comparer.PlotCount);
            // The first survey stays at cycle 0, so CompareForecast simulates a copy rather than
            // the stand passed in.
            Assert.Equal(0, (int)observed0.Cycle);
            // Years becomes the survey interval, 2025 − 2015 = 10, and YPC ends at 5.
            Assert.Equal(10, simulation.Years);
            Assert.Equal(5, simulation.YPC);

            var byThrees = simulation.CompareForecast<SpeciesKey>(observed0, simulation.Load(new Plot { SurveyYear = 2024 }, Stems(2, 0.9)), 3);
            Assert.Equal(9, simulation.Years);
            // Surveys in 2015 and 2024 give 9 years; every tree grew 2 cm, so observed survivor
            // growth is 2 / 9 cm per year in each species group.
            Assert.All(byThrees.Comparisons.Values, c => Assert.Equal(2 / 9.0, c.Observed.SurvivorGrowth, 4));

            simulation.CompareForecast<SpeciesKey>(observed0, simulation.Load(new Plot { SurveyYear = 2022 }, Stems(2, 0.9)), 10);
            // With a 2022 survey, Years becomes 7 even though 10 is passed as the third argument.
            Assert.Equal(7, simulation.Years);
        }

        [Fact]
        public void APluginIsLoadedFromItsAssemblyAndRunsItsCommandsUnderItsName()
        {
            var runtime = CommandableRuntime.Load("Acadian");
            string assembly = typeof(Horizon).Assembly.Location;

            // PluginCommand takes the assembly path, the type's full name and the name the plug-in
            // is registered under; the following block then drives it as "Planning".
            runtime.RunCommands($"PluginCommand \"{assembly}\" \"{typeof(Horizon).FullName}\" Planning\nPlanning\n\tDecades 4\n\tApply");

            Assert.Equal(40, runtime.Simulation.Years);
            Assert.Same(runtime.Simulation, runtime.PluginCommands["Planning"].Simulation);
            // The plug-in answers only to the name it was registered under, not to its own default
            // Name "Horizon".
            Assert.Throws<CmdException>(() => runtime.RunCommands("Horizon\n\tApply"));
        }
    }
}
