/*
 * End-to-end tests that run the built report generator as a separate process against small source
 * trees and check its console output, exit code and generated HTML. Each test builds a file map,
 * passes it with a search pattern to Run, and asserts on the returned tuple. Run gives each call
 * its own temporary folder and deletes it afterwards, so tests share no state and can run in any
 * order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TestReportGenerator.Tests
{
    public class ProgramTests
    {
        //........................................................//
        // Runs the built program as its users do, in a new folder that holds only the given files;
        // report is null when no TestReport.html was written.
        static (string output, int exitCode, string report) Run(Dictionary<string, string> files, params string[] args)
        {
            // A random name under the temp path keeps parallel runs from seeing each other's files
            // or reports.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            foreach (var file in files)
            {
                string path = Path.Combine(folder, file.Key);
                // Creating the parent first lets keys such as "sub/more.c" place files in
                // subfolders, which the tests use to check recursive search.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Value);
            }

            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            // The program assembly is found through its Data type and run with "dotnet";
            // ArgumentList passes each argument unquoted, so a pattern like "*.c" reaches the
            // program as written rather than being expanded by a shell.
            start.ArgumentList.Add(typeof(Data).Assembly.Location);
            foreach (string arg in args)
                start.ArgumentList.Add(arg);

            using Process process = Process.Start(start);
            // Reading all output before WaitForExit keeps the child from blocking on a full stdout
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            string reportPath = Path.Combine(folder, "TestReport.html");
            string report = File.Exists(reportPath) ? File.ReadAllText(reportPath) : null;
            // The report text is already read, so the folder can be removed before returning.
            Directory.Delete(folder, true);
            return (output, process.ExitCode, report);
        }
        //........................................................//
        [Fact]
        public void NoArgumentPrintsUsageAndWritesNoReport()
        {
            var (output, exitCode, report) = Run(new Dictionary<string, string>());

            Assert.Contains("ERROR:  The required command line options are missing!", output);
            Assert.Contains("TestReportGenerator  <FileSearchString>", output);
            // Missing options still end with exit code 0, unlike an unrecognized tag.
            Assert.Equal(0, exitCode);
            Assert.Null(report);
        }
        //........................................................//
        [Fact]
        public void ReportHoldsTopicsOfMatchingFilesInOrder()
        {
            var files = new Dictionary<string, string>
            {
                ["top.c"] = "int x;\n// @@L1 Power\n// @@d Checks the supply.\n// @@d Second line.\n// @@I 1F\n// @@L2 Brownout\n// @@I 20\n",
                ["sub/more.c"] = "// @@L1 Timing\n// @@d Checks the clock.\n",
                ["notes.txt"] = "// @@L1 Hidden\n",
            };

            // "*.c" must match top.c and sub/more.c but not notes.txt.
            var (output, exitCode, report) = Run(files, "*.c");

            Assert.Equal(0, exitCode);
            Assert.Contains("Parsing file ./top.c", output);
            Assert.Contains("Parsing file ./sub/more.c", output);
            Assert.DoesNotContain("WARNING", output);
            // Line numbers count from 1 ("@@L1 Power" is the second line of top.c), the hex ID 1F
            // prints as 0x1F, consecutive @@d lines each become a report line, and the level-2
            // topic sits in a nested blockquote with one more tab.
            Assert.Contains("\t<p><b> Power</b><br>\n\t<small>ID 0x1F, Line 2, ./top.c</small><br>\n Checks the supply.\n Second line.\n</p>\n"
                + "\t\t<blockquote>\n\t\t<p><b> Brownout</b><br>\n\t\t<small>ID 0x20, Line 6, ./top.c</small><br>\n\t\t</p>\n\t\t</blockquote>\n\t</blockquote>\n", report);
            Assert.Contains("\t<p><b> Timing</b><br>\n\t<small>Line 1, ./sub/more.c</small><br>\n Checks the clock.\n</p>\n", report);
            // Topics keep file order, so top.c's subtopic comes before the topic from sub/more.c.
            Assert.True(report.IndexOf("Brownout") < report.IndexOf("Timing"));
            Assert.DoesNotContain("Hidden", report);
        }
        //........................................................//
        [Fact]
        public void MisplacedAndDuplicateTagsAreWarnedAboutAndReportIsStillWritten()
        {
            var files = new Dictionary<string, string>
            {
                ["a.c"] = "@@L2 Orphan\n@@d Early\n@@I 5\n@@L1 Topic A\n@@I 10\n@@I 11\n@@L2 Sub\n@@I zz\n",
                ["sub/b.c"] = "@@L1 Topic B\n@@I 10\n@@L2 Wide\n@@I FFFFFFFF\n",
            };

            var (output, exitCode, report) = Run(files, "*.c");

            Assert.Equal(0, exitCode);
            // Tags here have no comment prefix, so they are recognized anywhere on a line.
            Assert.Contains("WARNING: topic level 2 found prior to topic level 1, File ./a.c, Line 1, @@L2 Orphan", output);
            Assert.Contains("WARNING: Topic description found prior to valid topic, File ./a.c, Line 2, @@d Early", output);
            Assert.Contains("WARNING: Topic ID found prior to valid topic, File ./a.c, Line 3, @@I 5", output);
            Assert.Contains("WARNING: Muliple ID's found for this topic, File ./a.c, Line 6, @@I 11", output);
            Assert.Contains("Invalid ID, File ./a.c, Line 8, @@I zz", output);
            // An ID repeated in another file is warned about, yet both topics stay in the report.
            Assert.Contains("WARNING: Duplicate Topic ID's found, File ./sub/b.c, Line 2, @@I 10", output);
            // The level-2 topic found before any level-1 topic is left out of the report.
            Assert.DoesNotContain("Orphan", report);
            Assert.Contains("<small>ID 0x10, Line 4, ./a.c</small>", report);
            Assert.Contains("<small>ID 0x10, Line 1, ./sub/b.c</small>", report);
            // FFFFFFFF is still a valid ID and prints in full.
            Assert.Contains("<small>ID 0xFFFFFFFF, Line 3, ./sub/b.c</small>", report);
        }
        //........................................................//
        [Fact]
        public void UnknownTagStopsWithoutReport()
        {
            var files = new Dictionary<string, string>
            {
                ["a.c"] = "// @@L1 Topic\n// @@X what\n",
            };

            var (output, exitCode, report) = Run(files, "*.c");

            Assert.Contains("Unrecognized tag, File ./a.c, Line 2, // @@X what", output);
            // Unlike warnings, an unknown tag ends the run with a nonzero code and no report.
            Assert.NotEqual(0, exitCode);
            Assert.Null(report);
        }
    }
}
