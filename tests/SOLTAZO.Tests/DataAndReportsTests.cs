/*
 * Builds SQLite databases in the test folder through the SQLite3 ODBC driver, points command files
 * at them with Inputs.Source, and runs those files through Program.Main. The CSV reports are then
 * read back with each row split on commas. Cases cover the shipped example in two variants,
 * running one stand chosen by SurveyID, a tree-list query and TreeList none, cut trees listed in
 * the tree report, and input errors that must end the run with their message.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace SOLTAZO.Tests
{
    /// <summary>Runs command files that read SQLite databases through ODBC, as the program does.</summary>
    public class DataAndReportsTests : CommandFileTests
    {

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, so the example folder
        /// is found two levels up from the test sources rather than from the build output.
        /// </summary>
        private static string ExampleFile(string name, [CallerFilePath] string source = "") =>
            Path.Combine(Path.GetDirectoryName(source), "..", "..", "example", name);

        /// <summary>Makes a SQLite database through ODBC and returns its connection string.</summary>
        private string CreateDatabase(params string[] statements)
        {
            // The database file sits in the temporary folder and is deleted with it in Dispose.
            // The second semicolon-separated part, Database=..., is reused by the example test.
            string source = "Driver=SQLite3;Database=" + Path.Combine(directory, "data.db");
            using var connection = new OdbcConnection(source);
            connection.Open();
            // Splitting a script on semicolons leaves blank pieces, for example after the last
            // statement, and these are skipped rather than executed.
            foreach (string sql in statements.Where(s => !string.IsNullOrWhiteSpace(s)))
            {
                using var command = new OdbcCommand(sql, connection);
                command.ExecuteNonQuery();
            }
            return source;
        }

        /// <summary>
        /// A params overload lets each test list its command lines inline.
        /// </summary>
        private int Run(string variant, params string[] lines) => base.Run(variant, lines);

        /// <summary>
        /// Each report row is split on every comma.
        /// </summary>
        private string[][] ReadReport(string name) =>
            File.ReadAllLines(Path.Combine(directory, name)).Select(l => l.Split(',')).ToArray();

        /// <summary>
        /// Two numeric stands, 7 and 8, both surveyed in 2020, each hold one tree: a fir of 15 cm
        /// and a maple of 12 cm.
        /// </summary>
        private static readonly string[] NumberedStands =
        {
            "CREATE TABLE SOLTAZO_STANDLIST (SurveyID INTEGER, SurveyYear INTEGER)",
            "INSERT INTO SOLTAZO_STANDLIST VALUES (7, 2020), (8, 2020)",
            "CREATE TABLE SOLTAZO_TREELIST (SurveyID INTEGER, Species TEXT, DBH REAL, Stems REAL)",
            "INSERT INTO SOLTAZO_TREELIST VALUES (7, 'BF', 15, 300), (8, 'RM', 12, 200)",
        };

        [Theory]
        [InlineData("Acadian")]
        [InlineData("Newfoundland")]
        public void TheExampleSimulatesEveryStandAndWritesBothReportsWithABlockPerCycle(string variant)
        {
            // The example SQL script is run one semicolon-separated statement at a time.
            string source = CreateDatabase(File.ReadAllText(ExampleFile("soltazo.sql")).Split(';'));
            // Every mention of the example's own database file is replaced with the Database= part
            // of the test connection string, so the example reads the database built above.
            string[] commands = File.ReadAllLines(ExampleFile("example.txt"))
                                    .Select(l => l.Replace("Database=soltazo.db", source.Split(';')[1])).ToArray();

            Assert.Equal(0, Run(variant, commands));

            // The expected (SurveyID, year) pairs are each of S1 to S3 with all four years, stand
            // by stand, 12 pairs in all.
            var years = new[] { "2020", "2025", "2030", "2035" };
            var blocks = new[] { "S1", "S2", "S3" }.SelectMany(s => years.Select(y => (s, y))).ToArray();
            string[][] summary = ReadReport("standsummary.csv");
            Assert.Equal("SurveyID", summary[0][1]);
            // Column 1 holds the SurveyID and column 3 the year, in the order of the blocks.
            Assert.Equal(blocks, summary.Skip(1).Select(r => (r[1], r[3])));
            // Each chunk of four rows is one stand's cycles, and column 8 must take four different
            // values within it.
            Assert.All(summary.Skip(1).Chunk(4), stand => Assert.Equal(4, stand.Select(r => r[8]).Distinct().Count()));

            string[][] treeList = ReadReport("treelist.csv");
            int dbh = Array.IndexOf(treeList[0], "DBH");
            // Tree rows are grouped by stand and year. Groups keep the order of the file, so they
            // must come stand by stand with the years rising.
            var cycles = treeList.Skip(1).GroupBy(r => (r[1], r[3])).ToArray();
            Assert.Equal(blocks, cycles.Select(c => c.Key));
            foreach (var stand in cycles.Chunk(4))
            {
                // Takes the largest DBH in each cycle. Equality with its sorted distinct copy
                // means the largest tree grows strictly from one cycle to the next.
                double[] largest = stand.Select(c => c.Max(r => double.Parse(r[dbh]))).ToArray();
                Assert.Equal(largest.Order().Distinct(), largest);
            }
        }

        [Fact]
        public void SimulateWithANumericSurveyIDRunsThatStandOnly()
        {
            string source = CreateDatabase(NumberedStands);

            // Simulate 8 runs only stand 8. Ten years in five-year cycles give report rows for
            // 2020 and 2025.
            Assert.Equal(0, Run("Acadian", "Inputs", $"\tSource \"{source}\"", "Simulation", "\tYears 10", "\tYPC 5",
                                "Outputs", "\tStandSummary", "\t\tFilePath summary.csv", "Simulate 8"));

            Assert.Equal(new[] { ("8", "2020"), ("8", "2025") }, ReadReport("summary.csv").Skip(1).Select(r => (r[1], r[3])));

            // The first report is deleted so that the second run's report is read on its own.
            File.Delete(Path.Combine(directory, "summary.csv"));
            // The query keeps trees over 10 cm, and stand 8's only tree is 12 cm, so the stand
            // runs with the same two rows.
            Assert.Equal(0, Run("Acadian", "Inputs", $"\tSource \"{source}\"", "\tTreeList \"SELECT * FROM SOLTAZO_TREELIST WHERE DBH > 10\"",
                                "Simulation", "\tYears 10", "\tYPC 5", "Outputs", "\tStandSummary", "\t\tFilePath summary.csv", "Simulate 8"));
            Assert.Equal(new[] { ("8", "2020"), ("8", "2025") }, ReadReport("summary.csv").Skip(1).Select(r => (r[1], r[3])));
        }

        [Fact]
        public void TreeListNoneSimulatesTheStandsWithoutTrees()
        {
            string source = CreateDatabase(NumberedStands);

            // TreeList none loads the stands with no trees. Simulate without an argument then runs
            // both stand 7 and stand 8.
            Assert.Equal(0, Run("Acadian", "Inputs", $"\tSource \"{source}\"", "\tTreeList none",
                                "Outputs", "\tStandSummary", "\t\tFilePath summary.csv", "Simulate"));

            Assert.Equal(new[] { "7", "8" }, ReadReport("summary.csv").Skip(1).Select(r => r[1]).Distinct());
        }

        [Fact]
        public void ACutReadFromTheTreeTableIsListedBeforeAndAfterUnderOneHeader()
        {
            // SurveyID is text here. ToCut marks 100 of the fir's 300 stems for cutting and none
            // of the maple's.
            string source = CreateDatabase(
                "CREATE TABLE SOLTAZO_STANDLIST (SurveyID TEXT, SurveyYear INTEGER)",
                "INSERT INTO SOLTAZO_STANDLIST VALUES ('C1', 2020)",
                "CREATE TABLE SOLTAZO_TREELIST (SurveyID TEXT, Species TEXT, DBH REAL, Stems REAL, ToCut REAL)",
                "INSERT INTO SOLTAZO_TREELIST VALUES ('C1', 'BF', 15, 300, 100), ('C1', 'RM', 22, 200, 0)");

            // SetStandColumns makes SurveyID, Year and Cut the first three columns of the tree
            // report.
            Assert.Equal(0, Run("Acadian", "Inputs", $"\tSource \"{source}\"", "Simulation", "\tYears 10", "\tYPC 5", "Outputs", "\tTreeList",
                                "\t\tFilePath trees.csv", "\t\tCutList true", "\t\tSetStandColumns SurveyID Year Cut", "Simulate"));

            string[][] trees = ReadReport("trees.csv");
            // The header row appears once, even though both cut and standing trees are listed.
            Assert.Single(trees, r => r[0] == "SurveyID");
            // The distinct (Year, Cut) pairs must come in this order: the 2020 trees, then the
            // trees cut in 2020, then the 2025 trees.
            Assert.Equal(new[] { ("2020", "False"), ("2020", "True"), ("2025", "False") }, trees.Skip(1).Select(r => (r[1], r[2])).Distinct());
        }

        [Fact]
        public void AMissingSurveyIDATableWithoutSurveyIDAndASourceThatCannotOpenEndWithTheirMessage()
        {
            // Adds a table named Plots that has no SurveyID column.
            string source = CreateDatabase(NumberedStands.Concat(new[] { "CREATE TABLE Plots (Stand TEXT)" }).ToArray());
            // The three cases are stand 9, which does not exist, a stand table that lacks
            // SurveyID, and a database path inside a folder that does not exist.
            var cases = new[]
            {
                (Source: source, Table: "SOLTAZO_STANDLIST", Message: "No stand record exists for SurveyID '9'"),
                (Source: source, Table: "Plots", Message: "Input table 'Plots' must contain column 'SurveyID'."),
                (Source: source.Replace("data.db", Path.Combine("missing", "data.db")), Table: "SOLTAZO_STANDLIST", Message: "Could not open data connection"),
            };

            foreach (var error in cases)
            {
                // Messages are cleared for each case so that text left from an earlier case cannot
                // satisfy the check.
                messages.Clear();
                Assert.NotEqual(0, Run("Acadian", "Inputs", $"\tSource \"{error.Source}\"", $"\tStandList {error.Table}", "Simulate 9"));
                Assert.Contains(messages, m => m.Contains(error.Message));
            }
        }
    }
}
