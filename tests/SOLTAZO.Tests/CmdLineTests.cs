/*
 * Checks the command parser on in-memory text and on one file. Indentation builds a tree of
 * commands, with each line nested under the nearest line above that is indented less. Arguments
 * follow the key, with quoting, ranges and percentages. Comments and blank lines drop out, but
 * line numbering still counts them. A malformed line throws a CmdException whose message names the
 * file and line.
 */
using System.IO;
using System.Linq;
using SOLTAZO.Management.Command;
using Xunit;

namespace SOLTAZO.Tests
{
    public class CmdLineTests
    {
        [Fact]
        public void ChildCommandsNestUnderTheLineIndentedLessAboveThem()
        {
            // Six lines build two roots: Outputs holds TreeList and StandSummary, TreeList holds
            // Format, and StandSummary holds ConsoleOn. Simulate stands alone at the end.
            var commands = CmdLine.ParseCommands(
                "Outputs\n" +
                "\tTreeList\n" +
                "\t\tFormat Computer\n" +
                "    StandSummary\n" +            // four spaces: the same level as a tab
                "        ConsoleOn true\n" +
                "Simulate");

            // Only top-level commands come back from ParseCommands; the nested ones are reachable
            // through ChildCmds.
            Assert.Equal(new[] { "Outputs", "Simulate" }, commands.Select(c => c.Key));
            var outputs = commands[0];
            Assert.Null(outputs.ParentCmd);
            Assert.False(outputs.HasArguments);
            Assert.Equal(new[] { "TreeList", "StandSummary" }, outputs.ChildCmds.Select(c => c.Key));
            // ConsoleOn is the one child of StandSummary, which is Outputs' second child, so
            // Single fails if the spaces were read as a deeper or shallower level.
            var consoleOn = outputs.ChildCmds[1].ChildCmds.Single();
            Assert.Same(outputs.ChildCmds[1], consoleOn.ParentCmd);
            // The address joins the keys from the root down to this command with dots.
            Assert.Equal("Outputs.StandSummary.ConsoleOn", consoleOn.GetCommandAddress());
            // Line numbers start at 1, so ConsoleOn, on the fifth line of the text, reports 5.
            Assert.Equal(5, consoleOn.LineNumber);
            Assert.False(commands[1].HasChildCmds);
        }

        [Fact]
        public void ArgumentsFollowTheKeyAndQuotesKeepSpaces()
        {
            // The first line mixes the range 1..3 with a single 5. The second uses a tab after the
            // key, a quoted argument and two spaces before a percentage.
            var commands = CmdLine.ParseCommands("Cut 1..3 5\nScenario\t\"two words\"  50%");

            Assert.Equal("Cut", commands[0].Key);
            // The range expands to every integer from 1 to 3 inclusive before the 5 is appended.
            Assert.Equal(new[] { 1, 2, 3, 5 }, commands[0].CastArgumentsToInt<int>());
            Assert.Equal("Scenario", commands[1].Key);
            Assert.Equal(2, commands[1].Arguments.Count);
            Assert.Equal(ArgType.TextLiteral, commands[1].Arguments[0].Type);
            Assert.Equal("two words", commands[1].Arguments[0].Value);
            // A trailing percent sign turns 50% into the fraction 0.5.
            Assert.Equal(0.5, commands[1].Arguments[1].Value);
        }

        [Fact]
        public void CommentsAndBlankLinesAreSkippedButCounted()
        {
            // The lines are: 1 a comment, 2 blank, 3 Inputs with a trailing comment, 4 an
            // unindented comment, and 5 Source.
            var commands = CmdLine.ParseCommands(
                "# a comment\n" +
                "\n" +
                "Inputs   # trailing comment\n" +
                "# an unindented comment inside a block\n" +
                "\tSource \"a # b.db\"\n");

            var inputs = commands.Single();
            // The trailing comment is cut away, so Inputs is left with no arguments.
            Assert.False(inputs.HasArguments);
            Assert.Equal(3, inputs.LineNumber);
            var source = inputs.ChildCmds.Single();
            // A # inside quotes is kept as text rather than starting a comment.
            Assert.Equal("a # b.db", source.Arguments.Single().Value);
            Assert.Equal(5, source.LineNumber);
        }

        [Fact]
        public void MalformedLineRaisesCmdExceptionNamingFileAndLine()
        {
            // A real temporary file is used so that the error message has a path to name.
            string file = Path.GetTempFileName();
            try
            {
                // The second line opens a quote that is never closed.
                File.WriteAllLines(file, new[] { "Inputs", "\tSource \"unclosed.db" });

                var e = Assert.Throws<CmdException>(() => CmdLine.ParseCommandFile(file));

                // The bad line is the second one written, counted from 1.
                Assert.Contains("line #2", e.Message);
                Assert.Contains(file, e.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
