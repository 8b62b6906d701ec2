/*
 * Tests the validator by running its Main in the test's own application domain, with real files,
 * and checking the exit code, the console output and the XML log it writes. Each test gets a fresh
 * temporary folder from the constructor, writes its inputs there with Write, calls Run, then reads
 * the log through Log or AssertSummary. The folder is deleted again in Dispose. The tests expect
 * the exit code to match the log's failed count.
 */
namespace XnaValidate.Tests
{
    using System;
    using System.IO;
    using System.Xml;
    using Xunit;

    /// <summary>
    /// Runs the program's own Main, as the exe does, on files the tests write.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so tests never see each other's inputs or logs.
        /// </summary>
        private string _sDir;

        public ProgramTests()
        {
            // The repo root, four folders above tests/bin/Debug/net48, serves as LocalRoot
            Environment.SetEnvironmentVariable("LocalRoot", Path.GetFullPath(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..")));

            // The "n" format gives 32 hex digits with no hyphens, making a name that is safe for a
            // path and won't collide between runs.
            _sDir = Path.Combine(Path.GetTempPath(), "xnavalidate" + Guid.NewGuid().ToString("n"));
            Directory.CreateDirectory(_sDir);
        }

        public void Dispose()
        {
            // Recursive, because the tests leave logs and nested source folders behind.
            Directory.Delete(_sDir, true);
        }

        /// <summary>
        /// Run Main with these arguments; returns its exit code and what it printed.
        /// </summary>
        private static int Run(out string sOut, params string[] args)
        {
            // Console.Out is shared by the whole process, so the original writer is kept here to
            // put back afterwards.
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // ExecuteAssembly returns the entry point's return value, which is the exit code
                // the exe would give.
                return AppDomain.CurrentDomain.ExecuteAssembly(typeof(Program).Assembly.Location, args);
            }
            finally
            {
                // Done in finally so that a throwing Main still leaves the real console in place
                // for later tests.
                Console.SetOut(console);
                // Also set in finally, so the out parameter is assigned on every path out of the
                // method.
                sOut = writer.ToString();
            }
        }

        /// <summary>
        /// Write an XML file under the test folder; returns its path.
        /// </summary>
        private string Write(string sName, string sXml)
        {
            string sFile = Path.Combine(_sDir, sName);
            // Lets names such as "src/sub/bad.xml" build nested folders; an existing folder is
            // left alone.
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
            File.WriteAllText(sFile, sXml);
            return sFile;
        }

        /// <summary>
        /// Read the log that the program wrote and closed.
        /// </summary>
        private static XmlDocument Log(string sLog)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sLog);
            return doc;
        }

        /// <summary>
        /// Check the pass and failed counts in the log's summary.
        /// </summary>
        private static void AssertSummary(string sLog, string sPass, string sFailed)
        {
            // The attributes are compared as strings, so the expected counts are passed as text.
            XmlElement summary = (XmlElement)Log(sLog).SelectSingleNode("/validationlog/summary");
            Assert.Equal(sPass, summary.GetAttribute("pass"));
            Assert.Equal(sFailed, summary.GetAttribute("failed"));
        }

        [Fact]
        public void UsageForWrongArgumentCountOrQuestionMark()
        {
            string sOut;

            Assert.Equal(1, Run(out sOut));
            Assert.Contains("USAGE: XnaValidate src logfile [-r]", sOut);
            Assert.Equal(1, Run(out sOut, "a", "b", "-r", "d"));
            Assert.Contains("USAGE:", sOut);
            // "-?" must give usage before any check that the source exists, which is why "doesn't
            // exist" must not appear.
            Assert.Equal(1, Run(out sOut, "-?", "log.xml"));
            Assert.Contains("USAGE:", sOut);
            Assert.DoesNotContain("doesn't exist", sOut);
        }

        [Fact]
        public void BadArgumentsExitOne()
        {
            string sOut;
            string sLog = Path.Combine(_sDir, "log.xml");
            string sFile = Write("one.xml", "<xanx />");

            Assert.Equal(1, Run(out sOut, Path.Combine(_sDir, "missing"), sLog));
            Assert.Contains("doesn't exist.", sOut);
            Assert.Contains("USAGE:", sOut);
            // An unknown switch in the third position is rejected, even when the source folder
            // exists.
            Assert.Equal(1, Run(out sOut, _sDir, sLog, "-x"));
            Assert.Contains("USAGE:", sOut);
            // Recursing needs a folder, so a file with -r fails with its own message.
            Assert.Equal(1, Run(out sOut, sFile, sLog, "-r"));
            Assert.Contains("ERROR: You can't recurse " + sFile + ".", sOut);
        }

        [Fact]
        public void OneFilePassesOrFailsTheSchema()
        {
            string sOut;
            string sLog = Path.Combine(_sDir, "pass.log");

            Assert.Equal(0, Run(out sOut, Write("good.xml", "<xanx><item name='a' /></xanx>"), sLog));
            AssertSummary(sLog, "1", "0");

            string sBad = Write("bad.xml", "<xanx foo='1'><item /><other /></xanx>");
            sLog = Path.Combine(_sDir, "fail.log");
            Assert.Equal(1, Run(out sOut, sBad, sLog));
            XmlNodeList errors = Log(sLog).SelectNodes("/validationlog/error");
            // Several schema problems in one file are expected to gather in a single error
            // element, one desc per problem.
            Assert.Single(errors);
            Assert.Equal("xsd", ((XmlElement)errors[0]).GetAttribute("type"));
            Assert.Equal(sBad, ((XmlElement)errors[0]).GetAttribute("file"));
            Assert.Equal(3, errors[0].SelectNodes("desc").Count);
        }

        [Fact]
        public void MalformedFileIsAnXmlException()
        {
            string sOut;
            string sLog = Path.Combine(_sDir, "log.xml");

            // The item element is never closed, so parsing fails before any schema check can run.
            Assert.Equal(1, Run(out sOut, Write("broken.xml", "<xanx><item name='a'></xanx>"), sLog));
            XmlElement error = (XmlElement)Log(sLog).SelectSingleNode("/validationlog/error");
            Assert.Equal("XmlException", error.GetAttribute("type"));
        }

        [Fact]
        public void FolderCountsItsXmlFilesAndSubFoldersWithRecurse()
        {
            string sOut;
            string sSrc = Path.Combine(_sDir, "src");
            Write("src/good.xml", "<xanx />");
            Write("src/bad.xml", "<other />");
            // Only .xml files are validated, so this file counts toward neither total.
            Write("src/skipped.txt", "<other />");
            Write("src/sub/bad.xml", "<other />");
            Write("src/sub/good.xml", "<xanx />");

            // Without -r the sub folder is ignored: the top level holds one good file and one bad
            // file, giving an exit code of 1.
            Assert.Equal(1, Run(out sOut, sSrc, Path.Combine(_sDir, "flat.log")));
            AssertSummary(Path.Combine(_sDir, "flat.log"), "1", "1");

            // With -r the sub folder adds one good file and one bad file, so the counts become 2
            // and 2 and the exit code is 2.
            Assert.Equal(2, Run(out sOut, sSrc, Path.Combine(_sDir, "deep.log"), "-r"));
            AssertSummary(Path.Combine(_sDir, "deep.log"), "2", "2");
        }
    }
}
