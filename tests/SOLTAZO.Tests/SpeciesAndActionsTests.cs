/*
 * Runs command files in SPECIES and ACTIONS syntax through the program's entry point, against a
 * SQLite stand built over ODBC, and judges their effects from the tree-list and stand-summary CSV
 * reports. Each test adds its lines to a fixed header that reads the database, writes both reports
 * and simulates 20 years in 5-year cycles with a fixed seed, so cycles 0 to 3 cover the years 2020
 * to 2035 at ages 40 to 55. Run stores both reports in shared fields only after a zero exit code.
 * The small helpers then read per-record values, stems retained after cuts and basal area from
 * that text. Failing cases check exit code 20 and a message naming the command file's line.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using SOLTAZO.AcadianModels;
using Xunit;

namespace SOLTAZO.Tests
{
    /// <summary>SPECIES and ACTIONS command files run from the program's start on a SQLite stand; their effects read from the reports.</summary>
    public class SpeciesAndActionsTests : CommandFileTests
    {
        /// <summary>
        /// Rows of the latest successful run's reports, each mapping a column name to its text; a
        /// failed run leaves the earlier rows in place.
        /// </summary>
        private List<Dictionary<string, string>> trees, summary;

        /// <summary>Stand S1 (2020, age 40) of twelve trees of six species, DBH 6 to 39 cm, 150 to 40 stems/ha.</summary>
        public SpeciesAndActionsTests()
        {
            // The database file sits in the test's directory and is rebuilt for each test.
            using var connection = new OdbcConnection($"Driver=SQLite3;Database={Path.Combine(directory, "stands.db")}");
            connection.Open();
            var statements = new List<string>
            {
                "CREATE TABLE SOLTAZO_STANDLIST (SurveyID TEXT, SurveyYear INTEGER, SurveyAge INTEGER)",
                "INSERT INTO SOLTAZO_STANDLIST VALUES ('S1', 2020, 40)",
                "CREATE TABLE SOLTAZO_TREELIST (SurveyID TEXT, TreeID INTEGER, Species TEXT, DBH REAL, Stems REAL)"
            };
            string[] species = { "BF", "RS", "RM", "YB", "WP", "WS" };
            for (int i = 0; i < 12; i++)
            {
                // Tree i gets species i mod 6, DBH 6 + 3i and 150 − 10i stems: tree 1 is a BF of 6
                // cm with 150 stems, tree 12 a WS of 39 cm with 40 stems.
                statements.Add($"INSERT INTO SOLTAZO_TREELIST VALUES ('S1', {i + 1}, '{species[i % 6]}', {6 + 3 * i}, {150 - 10 * i})");
            }
            foreach (string sql in statements)
            {
                new OdbcCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The header has twelve lines, so in the command file the line after it is number 13; the
        /// line-number assertions count from this length.
        /// </summary>
        private string[] Header => new[]
        {
            "Inputs",
            $"\tSource \"Driver=SQLite3;Database={Path.Combine(directory, "stands.db")}\"",
            "Outputs",
            "\tStandSummary",
            "\t\tFilePath summary.txt",
            "\tTreeList",
            "\t\tFilePath trees.txt",
            "Simulation",
            "\tYears 20",
            "\tYPC 5",
            "\tModel",
            "\t\tSetRandomSeed 1"
        };

        /// <summary>Runs the lines after the header and before 'Simulate' from the program's start; on success reads both reports.</summary>
        private int Run(params string[] lines)
        {
            // Simulate is appended so that every test's lines come before the run starts.
            int code = Run("Acadian", Header.Concat(lines).Append("Simulate"));
            if (code == 0)
            {
                trees = Read("trees.txt");
                summary = Read("summary.txt");
            }
            return code;
        }

        private List<Dictionary<string, string>> Read(string report)
        {
            string[] lines = File.ReadAllLines(Path.Combine(directory, report));
            string[] columns = lines[0].Split(',');
            // Each data line is split on commas and paired with the header names by position, and
            // Zip stops at the shorter of the two.
            return lines.Skip(1).Select(l => columns.Zip(l.Split(',')).ToDictionary(c => c.First, c => c.Second)).ToList();
        }

        private static double Value(Dictionary<string, string> row, string column) => double.Parse(row[column], CultureInfo.InvariantCulture);

        /// <summary>
        /// TreeID is joined with the DBH text, so records of one tree that differ in DBH get
        /// separate keys.
        /// </summary>
        private static string Key(Dictionary<string, string> tree) => tree["TreeID"] + "/" + tree["DBH"];

        /// <summary>
        /// Stems left on a record after its cut.
        /// </summary>
        private static double Retained(Dictionary<string, string> tree) => Value(tree, "Stems") - Value(tree, "ToCut");

        /// <summary>
        /// Basal area of one stem in m² from DBH in cm: DBH 20 gives π × 0.1² ≈ 0.0314.
        /// </summary>
        private static double BasalArea(Dictionary<string, string> tree) => Math.PI * Math.Pow(Value(tree, "DBH") / 200, 2);

        private List<Dictionary<string, string>> TreesIn(int cycle) => trees.Where(t => t["Cycle"] == cycle.ToString()).ToList();

        /// <summary>
        /// A cycle counts as cut when its summary row has Cut equal to "True".
        /// </summary>
        private int[] CutCycles() => summary.Where(s => s["Cut"] == "True").Select(s => int.Parse(s["Cycle"])).ToArray();

        /// <summary>
        /// The lines become the body of an action named a, indented two tabs under "def a".
        /// </summary>
        private static string[] Prescription(params string[] lines) => new[] { "ACTIONS", "\tdef a" }.Concat(lines.Select(l => "\t\t" + l)).ToArray();

        [Fact]
        public void SpeciesGroupsAndRanksOrderTheCutWhileStumpAndTopLowerMerchantableVolume()
        {
            // A plain run gives each cycle-0 record's merchantable volume before the species
            // settings change.
            Run();
            var baseVolumes = TreesIn(0).ToDictionary(Key, t => Value(t, "GMV"));
            // The SPECIES lines change static BalsamFir settings that would carry over into other
            // tests, so both values are restored in finally.
            float stump = AcadianSpecies.BalsamFir.StumpHeight, top = AcadianSpecies.BalsamFir.TopDiameter;
            try
            {
                Assert.Equal(0, Run(new[] { "SPECIES", "\tGroups", "\t\tSoftwoods BF RS WS", "\tRanks", "\t\tValue", "\t\t\tSoftwoods 10",
                    "\tStump", "\t\tBF 1", "\tTop", "\t\tBF 12" }
                    .Concat(Prescription("Operable 1", "Cut", "\tPriority", "\t\tValue 1", "\tRetention", "\t\tTrees >= 300")).ToArray()));
            }
            finally
            {
                AcadianSpecies.BalsamFir.StumpHeight = stump;
                AcadianSpecies.BalsamFir.TopDiameter = top;
            }

            // GMV must drop for exactly the BF records that had volume, showing that the raised
            // stump and the larger top diameter apply to BF only.
            Assert.All(TreesIn(0), t => Assert.Equal(t["Species"] == "BF" && baseVolumes[Key(t)] > 0, Value(t, "GMV") < baseVolumes[Key(t)]));
            // The group's rank of 10 with a Value priority puts BF, RS and WS first in the cut, so
            // they are removed entirely before any other species.
            Assert.All(TreesIn(1).Where(t => new[] { "BF", "RS", "WS" }.Contains(t["Species"])), t => Assert.Equal(0, Retained(t), 4));
            // Retention keeps exactly 300 stems in the cut cycle.
            Assert.Equal(300, TreesIn(1).Sum(Retained), 0.01);
        }

        [Fact]
        public void CutWithoutRetentionTakesEveryTreeOnlyInTheOperableCycleAndADeletedActionNever()
        {
            // clear cuts only when Cycle == 2; gone would cut every cycle but is removed by del
            // before the run.
            Assert.Equal(0, Run("ACTIONS", "\tdef clear", "\t\tOperable", "\t\t\tCycle == 2", "\t\tCut", "\tdef gone", "\t\tCut", "\tdel gone"));

            Assert.Equal(new[] { 2 }, CutCycles());
            // A cut with no retention removes every stem of every record.
            Assert.All(TreesIn(2), t => Assert.Equal(0, Retained(t), 4));
            Assert.All(TreesIn(1), t => Assert.Equal(0, Value(t, "ToCut")));
        }

        [Fact]
        public void CutWithTrailsPriorityAndRetentionThinsFromBelowToTheTarget()
        {
            // Trails take 10 percent of every record, and DBH −1 puts small trees first, so the
            // rest of the cut works up from the smallest until 20 m² of basal area remains.
            Assert.Equal(0, Run(Prescription("Operable 1", "Cut", "\tTrails 10%", "\tPriority", "\t\tDBH -1", "\tRetention", "\t\tBA >= 20")));

            var cycle = TreesIn(1);
            Assert.Equal(new[] { 1 }, CutCycles());
            Assert.Equal(20, cycle.Sum(t => BasalArea(t) * Retained(t)), 0.01);
            // The small tolerance below 0.1 allows for rounding in the report text.
            Assert.All(cycle, t => Assert.True(Value(t, "ToCut") >= 0.0999 * Value(t, "Stems")));
            double largestCut = cycle.Where(t => Retained(t) < 1e-4).Max(t => Value(t, "DBH"));
            // Records that lost no more than their trail share were kept by retention; the largest
            // fully cut DBH must lie below all of them.
            double smallestKept = cycle.Where(t => Retained(t) > 0.8999 * Value(t, "Stems")).Min(t => Value(t, "DBH"));
            Assert.True(largestCut < smallestKept);
        }

        [Theory]
        [InlineData("", "Trees >= 300", "Trees", null, 0, 300, 0)]
        [InlineData("", "BA >= 20", "BA", null, 0, 20, 0)]
        [InlineData("Units USA", "BA >= 87.1126", "BA", null, 0, 20, 0)]
        [InlineData("", "CCF >= 100", "CCF", null, 0, 100, 0)]
        [InlineData("", "GTV >= 100", "GTV", null, 0, 100, 0)]
        [InlineData("", "GMV >= 80", "GMV", null, 0, 80, 0)]
        [InlineData("", "BA >= 50%", "BA", null, 0, 0, 0.5)]
        [InlineData("", "BA - 30%", "BA", null, 0, 0, 0.7)]
        [InlineData("", "BA - 10", "BA", null, 0, -10, 1)]
        [InlineData("", "BA >= 2 in BF", "BA", "BF", 0, 2, 0)]
        [InlineData("", "Trees >= 100 with DBH >= 20", "Trees", null, 20, 100, 0)]
        [InlineData("", "Trees >= 100 with DBH >= 20 and DBH <= 100", "Trees", null, 20, 100, 0)]
        public void RetentionKeepsItsTargetOfTheTreesItSelects(string units, string retention, string measure, string species, double minDBH, double amount, double share)
        {
            Assert.Equal(0, Run(Prescription(units, "Operable 1", "Cut", "\tRetention", "\t\t" + retention)));

            // Selected trees are those of the named species, if any, with DBH at or above the
            // lower bound; the upper bound of 100 cm does not exclude any tree in this stand.
            var selected = TreesIn(1).Where(t => (species == null || t["Species"] == species) && Value(t, "DBH") >= minDBH).ToList();
            // Trees count 1 per stem and BA uses the stem's basal area; any other measure is read
            // from the report column of that name.
            Func<Dictionary<string, string>, double> perStem = measure == "Trees" ? t => 1 : measure == "BA" ? BasalArea : t => Value(t, measure);
            double total = selected.Sum(t => perStem(t) * Value(t, "Stems"));
            // The tolerance is relative, 1e-4 of the target.
            Assert.Equal(amount + share * total, selected.Sum(t => perStem(t) * Retained(t)), (amount + share * total) * 1e-4);
        }

        [Fact]
        public void RetentionJKeepsAQDistributionOfFiveCentimetreClassesUpToItsLargestDiameter()
        {
            Assert.Equal(0, Run(Prescription("Operable 1", "Cut", "\tRetention", "\t\tJ 1.3 15 with DBH <= 40")));

            // Records are grouped into 5 cm classes by rounding DBH / 5 up, so DBH 21 to 25 falls
            // in class 25.
            var kept = TreesIn(1).GroupBy(t => (int)Math.Ceiling(Value(t, "DBH") / 5) * 5).ToDictionary(g => g.Key, g => g.Sum(Retained));
            // Nothing is kept above the 40 cm limit, so class 45 retains no stems.
            Assert.Equal(0, kept[45], 4);
            // Each class from 20 to 35 must keep 1.3⁵ ≈ 3.71 times the stems of the next larger
            // class.
            Assert.All(new[] { 20, 25, 30, 35 }, c => Assert.Equal(Math.Pow(1.3, 5), kept[c] / kept[c + 5], 2));
        }

        [Fact]
        public void PriorityRulesCutTheHighestRankFirst()
        {
            // RM gets rank 10 and trees of DBH 30 or more rank 5, so they are cut before the rest.
            Assert.Equal(0, Run(Prescription("Operable 1", "Cut", "\tPriority", "\t\tRULES 1", "\t\t\tRank = 10 in RM", "\t\t\tRank = 5 with DBH >= 30",
                "\tRetention", "\t\tTrees >= 50%")));

            var cycle = TreesIn(1);
            // Every RM and every tree of at least 30 cm is fully cut before half the stems are
            // reached.
            Assert.All(cycle.Where(t => t["Species"] == "RM" || Value(t, "DBH") >= 30), t => Assert.Equal(0, Retained(t), 4));
            Assert.Equal(0.5 * cycle.Sum(t => Value(t, "Stems")), cycle.Sum(Retained), 0.01);
        }

        [Theory]
        [InlineData("DISORDER 50%")]
        [InlineData("BINS 500")]
        public void DisorderAndBinsBreakTheStrictPriorityOrder(string setting)
        {
            Assert.Equal(0, Run(Prescription("Operable 1", "Cut", "\tPriority", "\t\tDBH -1", "\t\t" + setting, "\tRetention", "\t\tBA >= 20")));

            // A strict DBH order leaves few records partly cut; more than two records with both
            // stems kept and stems cut shows the setting mixed the order.
            Assert.True(TreesIn(1).Count(t => Retained(t) > 1e-4 && Value(t, "ToCut") > 1e-4) > 2);
        }

        [Fact]
        public void OperableRunsAStandUpdateAndACutOnlyWhileItsHistoryAndBoundsHold()
        {
            // mark runs only in cycle 1 and adds "marked" to the stand history; after needs that
            // history and an age of at most 50, so it can cut only from cycle 1 on while the stand
            // is 45 or 50.
            Assert.Equal(0, Run("ACTIONS", "\tdef mark", "\t\tOperable 1", "\t\tStand", "\t\t\tHistory", "\t\t\t\tAdd marked",
                "\tdef after", "\t\tOperable", "\t\t\tHISTORY marked", "\t\t\tAge <= 50", "\t\tCut", "\t\t\tRetention", "\t\t\t\tBA - 10%"));

            // Cuts happen in cycles 1 and 2, at ages 45 and 50, and stop at age 55.
            Assert.Equal(new[] { 1, 2 }, CutCycles());
            // The History column is compared row by row across all summary rows.
            Assert.Equal(new[] { "NA", "marked", "marked", "NA", "NA", "NA" }, summary.Select(s => s["History"]));
        }

        [Theory]
        [InlineData("Age > 45", new[] { 2, 3 })]
        [InlineData("Age < 50", new[] { 0, 1 })]
        [InlineData("Year 2025 2030", new[] { 1, 2 })]
        [InlineData("BA >= 10% in RS", new[] { 0, 1, 2, 3 })]
        [InlineData("BA >= 20% in RS", new int[0])]
        [InlineData("Trees >= 1 in WP with DBH >= 35", new[] { 0, 1, 2, 3 })]
        [InlineData("Trees >= 1 in BF with DBH >= 35", new int[0])]
        public void OperableBoundsHoldInTheCyclesTheyDescribe(string bound, int[] cycles)
        {
            // The stand action adds "hit" to the history in each cycle where the bound holds, and
            // the test reads those cycles from the summary.
            Assert.Equal(0, Run(Prescription("Operable", "\t" + bound, "Stand", "\tHistory", "\t\tAdd hit")));

            Assert.Equal(cycles, summary.Where(s => s["History"] == "hit").Select(s => int.Parse(s["Cycle"])));
        }

        [Fact]
        public void LockKeepsTheActionAndTheActionsItNamesFromRunning()
        {
            // b has no Operable block, so it cuts from cycle 0; a cuts from cycle 1, and its Lock
            // 2 b keeps both a and b from cutting in cycle 2 before they resume in cycle 3.
            Assert.Equal(0, Run("ACTIONS", "\tdef a", "\t\tOperable", "\t\t\tCycle >= 1", "\t\tCut", "\t\t\tRetention", "\t\t\t\tBA - 10%", "\t\tLock 2 b",
                "\tdef b", "\t\tCut", "\t\t\tRetention", "\t\t\t\tBA - 5%"));

            Assert.Equal(new[] { 0, 1, 3 }, CutCycles());
        }

        [Fact]
        public void AmendChangesGrowthMortalityHeightAndTopKillOfTheTreesItSelects()
        {
            Run();
            // Records from a plain run, keyed by TreeID and DBH, are the unamended baseline.
            var before = TreesIn(0).ToDictionary(Key);
            // The DBHI expression reads the model's prediction, so each BF record must grow 0.05 +
            // 2 × its baseline increment; MR * 3 must raise RS deaths by more than half; HT * 1.1
            // scales WS heights.
            Assert.Equal(0, Run(Prescription("Amend", "\tDBHI = \"0.05+2*Prediction\" in BF", "\tMR * 3 in RS", "\tHT * 1.1 in WS", "\tHTK <= 17 in RM with DBH >= 29")));

            foreach (var t in TreesIn(0))
            {
                var b = before[Key(t)];
                Assert.Equal(t["Species"] == "BF" ? 0.05 + 2 * Value(b, "DBHI") : Value(b, "DBHI"), Value(t, "DBHI"), 1e-5);
                Assert.Equal(t["Species"] == "RS", Value(t, "ToDie") > Value(b, "ToDie") * 1.5);
                Assert.Equal(t["Species"] == "WS" ? 1.1 * Value(b, "HT") : Value(b, "HT"), Value(t, "HT"), 1e-4);
            }
            // The HTK bound sets the top-kill height to 17 for RM trees of at least 29 cm, which
            // shows in the cycle after the amendment.
            Assert.All(TreesIn(1).Where(t => t["Species"] == "RM" && Value(t, "DBH") >= 29), t => Assert.Equal("17", t["HTK"]));

            // A negative intercept is used as written, giving −0.01 + 2 × baseline.
            Assert.Equal(0, Run(Prescription("Amend", "\tDBHI = \"-0.01+2*Prediction\" in BF")));
            Assert.All(TreesIn(0).Where(t => t["Species"] == "BF"), t => Assert.Equal(-0.01 + 2 * Value(before[Key(t)], "DBHI"), Value(t, "DBHI"), 1e-5));
        }

        [Fact]
        public void AmendBlendFadesTheAmendmentOverItsCycles()
        {
            Run();
            // Tree 7 is a BF; its growth is taken once per cycle from the first record of that
            // cycle.
            var before = trees.Where(t => t["Species"] == "BF" && t["TreeID"] == "7").GroupBy(t => t["Cycle"]).Select(g => Value(g.First(), "DBHI")).ToArray();
            // Amend 0..3 doubles BF growth in cycles 0 to 3, and BLEND 1 3 fades the doubling
            // between cycles 1 and 3.
            Assert.Equal(0, Run(Prescription("Amend 0..3", "\tDBHI * 2 in BF", "\tBLEND 1 3")));

            var after = trees.Where(t => t["Species"] == "BF" && t["TreeID"] == "7").GroupBy(t => t["Cycle"]).Select(g => Value(g.First(), "DBHI")).ToArray();
            // Rounded ratios to the baseline are 2, 2, 1.5 and 1: full effect in cycles 0 and 1,
            // half of it in cycle 2 and none in cycle 3.
            Assert.Equal(new[] { 2, 2, 1.5, 1 }, after.Zip(before, (a, b) => Math.Round(a / b, 1)));
        }

        [Fact]
        public void RecruitAddsTreesOfTheSpeciesSizesAndAgesAsked()
        {
            // Recruitment happens in cycle 1 only, so the new trees first appear in cycle 2's
            // rows.
            Assert.Equal(0, Run(Prescription("Operable", "\tCycle == 1", "Recruit", "\tPlant WS 500 DBH 2", "\tSeed RS 300 DBH 2 HT 3 Age 3",
                "\tCoppice 200 DBH 1 3 SD 0.5", "\t\tRM 50%", "\t\tYB 50% Age 4")));

            // Trees with an origin other than Unknown must appear only in cycles 2 and 3.
            Assert.DoesNotContain(trees.Where(t => t["Cycle"] != "2" && t["Cycle"] != "3"), t => t["Origin"] != "Unknown");
            var recruits = TreesIn(2).Where(t => t["Origin"] != "Unknown").ToList();
            var planted = Assert.Single(recruits, t => t["Origin"] == "Plant");
            // Planted trees without an age are born in 2025, the year of the recruiting cycle.
            Assert.Equal(("WS", "2", "500", "2025"), (planted["Species"], planted["DBH"], planted["Stems"], planted["Born"]));
            var seeded = Assert.Single(recruits, t => t["Origin"] == "Seed");
            // Age 3 in cycle 2's year of 2030 gives a birth year of 2030 − 3 = 2027.
            Assert.Equal(("RS", "2", "3", "300", "2027"), (seeded["Species"], seeded["DBH"], seeded["HT"], seeded["Stems"], seeded["Born"]));
            foreach (var (species, born) in new[] { ("RM", "2025"), ("YB", "2026") })
            {
                var coppice = recruits.Where(t => t["Origin"] == "Coppice" && t["Species"] == species).ToList();
                // The 200 coppice stems are split 50 percent each, 100 per species; YB's Age 4
                // gives 2030 − 4 = 2026.
                Assert.Equal(100, coppice.Sum(t => Value(t, "Stems")), 0.01);
                Assert.All(coppice, t => Assert.InRange(Value(t, "DBH"), 1, 3));
                Assert.All(coppice, t => Assert.Equal(born, t["Born"]));
                // Coppice DBH is spread from 1 to 3 cm, and the record with the most stems sits at
                // 2 cm, the middle of the range.
                Assert.Equal(2, Value(coppice.OrderBy(t => Value(t, "Stems")).Last(), "DBH"), 4);
            }

            // A DBH range for a planting still totals the 500 stems asked for.
            Assert.Equal(0, Run(Prescription("Operable", "\tCycle == 1", "Recruit", "\tPlant WS 500 DBH 1 3")));
            Assert.Equal(500, TreesIn(2).Where(t => t["Origin"] == "Plant").Sum(t => Value(t, "Stems")), 0.1);
        }

        [Theory]
        [InlineData("Cut|\tRetention|\t\tBA >= abc", 3, "BA >= abc")]
        [InlineData("Cut|\tRetention|\t\tBA 10 20", 3, "BA 10 20")]
        [InlineData("Operable|\tFoo 1", 2, "'Foo' is not recognized")]
        [InlineData("Operable|\tRD >= 0.5", 2, "percentage")]
        [InlineData("Recruit|\tPlant QQ 100 DBH 2", 2, "'QQ'")]
        [InlineData("Lock x", 1, "Lock x")]
        public void MalformedBoundsAndUnknownKeysEndWithExitCode20NamingTheLine(string lines, int line, string text)
        {
            // Lines are split at '|'; the number in each case is the 1-based position of the bad
            // line within the action, after ACTIONS and "def a".
            Assert.Equal(20, Run(Prescription(lines.Split('|'))));

            Assert.Contains(messages, m => m.Contains(text) && m.Contains($"line #{Header.Length + 2 + line} in '{Path.Combine(directory, "commands.txt")}'"));
        }

        [Fact]
        public void UnknownSpeciesUnderSpeciesTopEndsWithExitCode20NamingItsLine()
        {
            Assert.Equal(20, Run("SPECIES", "\tTop", "\t\tQQ 3"));

            Assert.Contains(messages, m => m.Contains("'QQ'") && m.Contains($"line #{Header.Length + 3} in '{Path.Combine(directory, "commands.txt")}'"));
        }
    }
}
