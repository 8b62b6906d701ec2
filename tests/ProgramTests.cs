namespace XnaValidate.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Runs the program's own Main, as the exe does, on files the tests write.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private string _sDir;

        public ProgramTests()
        {
            string sBin = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            Environment.SetEnvironmentVariable("LocalRoot",
                Path.GetFullPath(Path.Combine(sBin, "..", "..", "..", "..")));

            _sDir = Path.Combine(Path.GetTempPath(), "xnavalidate" + Guid.NewGuid().ToString("n"));
            Directory.CreateDirectory(_sDir);
        }

        public void Dispose()
        {
            Directory.Delete(_sDir, true);
        }

        /// <summary>
        /// Run Main with these arguments; returns its exit code and what it printed.
        /// </summary>
        private static int Run(out string sOut, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return AppDomain.CurrentDomain.ExecuteAssembly(typeof(Program).Assembly.Location, args);
            }
            finally
            {
                Console.SetOut(console);
                sOut = writer.ToString();
            }
        }

        [Fact]
        public void UsageForWrongArgumentCountOrQuestionMark()
        {
            string sOut;

            Assert.Equal(1, Run(out sOut));
            Assert.Contains("USAGE: XnaValidate src logfile [-r]", sOut);
            Assert.Equal(1, Run(out sOut, "a", "b", "-r", "d"));
            Assert.Contains("USAGE:", sOut);
            Assert.Equal(1, Run(out sOut, "-?", "log.xml"));
            Assert.Contains("USAGE:", sOut);
            Assert.DoesNotContain("doesn't exist", sOut);
        }

        [Fact]
        public void BadArgumentsExitOne()
        {
            string sOut;
            string sLog = Path.Combine(_sDir, "log.xml");
            string sFile = Path.Combine(_sDir, "one.xml");
            File.WriteAllText(sFile, "<xanx />");

            Assert.Equal(1, Run(out sOut, Path.Combine(_sDir, "missing"), sLog));
            Assert.Contains("doesn't exist.", sOut);
            Assert.Contains("USAGE:", sOut);
            Assert.Equal(1, Run(out sOut, _sDir, sLog, "-x"));
            Assert.Contains("USAGE:", sOut);
            Assert.Equal(1, Run(out sOut, sFile, sLog, "-r"));
            Assert.Contains("ERROR: You can't recurse " + sFile + ".", sOut);
        }
    }
}
