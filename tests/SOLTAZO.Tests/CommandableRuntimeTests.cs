/*
 * Runs the Acadian variant both through Program.Main and through CommandableRuntime directly. The
 * cases cover help output, a calibration file named by a relative path, echoed settings with one
 * report row per cycle, and the exit codes and messages for a misspelled or missing command file.
 * The temporary folder and the collected Dispatch messages come from CommandFileTests, and
 * WriteCommandFile places each command file in that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SOLTAZO.Tests
{
    /// <summary>Runs command files as the program does: CommandableRuntime.Load(variant).RunCommandFile(file).</summary>
    public class CommandableRuntimeTests : CommandFileTests
    {

        [Fact]
        public void HelpWritesInputColumnsSpeciesAndCommandsBesideTheCommandFile()
        {
            // Help is given a bare file name, and the file is looked up beside the command file in
            // the temporary folder.
            Assert.Equal(0, Program.Main(new[] { "Acadian", WriteCommandFile(new[] { "Help help.txt" }) }));

            string help = File.ReadAllText(Path.Combine(directory, "help.txt"));
            Assert.Contains("Column: SurveyID", help);
            Assert.Contains("VARIANT SPECIES SPECIFICATIONS", help);
            // Species codes such as BF are listed in the help with a number after them.
            Assert.Matches(@"\sBF\s+\d", help);
            // A line containing PICEA must end with the three codes PIRU, PIGL and PIMA.
            Assert.Matches(@"\sPICEA\s.*\sPIRU, PIGL, PIMA\r?\n", help);
            Assert.Contains("StandSummary", help);
        }

        [Fact]
        public void StamanCalibrationFileIsTakenFromTheCommandFilesFolder()
        {
            // Writes one tab-separated row of seven fields for each of 17 species codes. Calibrate
            // names the file only as mr.txt, so exit code 0 shows that it was found in the command
            // file's folder.
            File.WriteAllLines(Path.Combine(directory, "mr.txt"), "BF WP WS RS RM RO JP BA AB YB LX WC SM SB WB AS PO".Split(' ')
                .Select(species => $"1\t1\t{species}\t0\t0\t5\t0.001"));

            Assert.Equal(0, Run("Acadian", new[] { "Simulation", "\tModel", "\t\tMortality", "\t\t\tModelType STAMAN", "\t\t\tModel", "\t\t\t\tCalibrate mr.txt" }));
        }

        [Fact]
        public void OutputsSettingsAreEchoedAndTheStandSummaryReportsEachCycle()
        {
            // RunCommandFile configures the runtime, and the later call to Simulate uses those
            // settings on a stand that is passed in directly.
            var runtime = CommandableRuntime.Load("Acadian");
            runtime.RunCommandFile(WriteCommandFile(new[] {
                "Outputs",
                "\tStandSummary",
                "\t\tConsoleOn true",
                "\t\tSeparator TAB",
                "Simulation",
                "\tYears 10",
                "\tYPC 5" }));
            var (row, table) = AcadianSimulationTests.NewStand(new[] { "BF", "RS", "RM" });
            runtime.Simulate(row, table);

            Assert.Contains("Outputs.StandSummary.Separator = TAB", messages);
            // One message can hold several lines, so the messages are split first. With Separator
            // TAB, a stand row carries S1 between tabs.
            var rows = messages.SelectMany(m => m.Split(Environment.NewLine)).Where(l => l.Contains("\tS1\t")).ToList();
            // Ten years at five a cycle give two report rows, whose fourth tab-separated field is
            // the year, 2020 and then 2025.
            Assert.Equal(new[] { "2020", "2025" }, rows.Select(r => r.Split('\t')[3]));
        }

        [Fact]
        public void MisspelledCommandEndsWithExitCode20NamingTheLine()
        {
            string file = WriteCommandFile(new[] { "Outputs", "\tTreeList", "\t\tFormatt Computer" });

            // An unknown key ends the run with exit code 20, and the message quotes the key
            // together with the line and file.
            Assert.Equal(20, Program.Main(new[] { "Acadian", file }));
            Assert.Contains(messages, m => m.Contains("'Formatt'") && m.Contains($"line #3 in '{file}'"));
        }

        [Fact]
        public void MissingCommandFileEndsWithItsPathAndANonZeroCode()
        {
            // Only a non-zero code is required here, with a message that names the missing file.
            Assert.NotEqual(0, Program.Main(new[] { "Acadian", Path.Combine(directory, "missing.txt") }));
            Assert.Contains(messages, m => m.Contains("missing.txt"));
        }
    }
}
