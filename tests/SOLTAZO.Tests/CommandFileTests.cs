using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The runs share the process's exit code, the Dispatch message event and the variant's species list.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLTAZO.Tests
{
    /// <summary>Runs command files as the program does, in a folder of their own, collecting the messages dispatched.</summary>
    public abstract class CommandFileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own empty folder.
        /// </summary>
        protected readonly string directory = Directory.CreateTempSubdirectory().FullName;
        protected readonly List<string> messages = new List<string>();

        protected CommandFileTests()
        {
            // Every dispatched message is collected for the test to search. Dispose removes the
            // same handler, so later tests don't write into this list.
            Dispatch.MessageRaised += messages.Add;
        }

        public void Dispose()
        {
            Dispatch.MessageRaised -= messages.Add;
            // The exit code is process-wide, so a failing run's code is reset here to keep it out
            // of the next test.
            Environment.ExitCode = 0;
            Directory.Delete(directory, true);
        }

        protected string WriteCommandFile(IEnumerable<string> lines)
        {
            // Every run rewrites the same file. Relative output and input paths then resolve in
            // this test's folder.
            string file = Path.Combine(directory, "commands.txt");
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>Runs the lines from the program's start and returns its exit code.</summary>
        protected int Run(string variant, IEnumerable<string> lines)
        {
            return Program.Main(new[] { variant, WriteCommandFile(lines) });
        }
    }
}
