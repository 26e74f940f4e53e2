namespace ConsoleApp_Selenium.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using Xunit;

    // Runs the built program as a user does, against the stand-in page of stubs/ served on localhost.
    public class ProgramTests : IDisposable
    {
        private static readonly string Program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConsoleApp_Selenium.exe");

        /// <summary>
        /// Created per test instance. Every path handed to the program in Run points here, and
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// Null when another process already listens on port 8000, so Dispose kills only a server
        /// this instance started.
        /// </summary>
        private readonly Process server;

        public ProgramTests()
        {
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories from the output folder until one contains a stubs
            // subfolder. Trimming the trailing slash makes GetDirectoryName return the parent:
            // "/a/bin/" becomes "/a/bin", then "/a".
            while (!Directory.Exists(Path.Combine(stubs, "stubs")))
            {
                stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
            }
            if (!Listening())
            {
                server = Process.Start("python3", "-m http.server 8000 --bind 127.0.0.1 --directory \"" + Path.Combine(stubs, "stubs") + "\"");
            }
            // Waits at most about 5 seconds (50 tries of 100 ms) for the port to accept
            // connections. A server that never starts is not reported here.
            for (int tries = 0; tries < 50 && !Listening(); tries++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            if (server != null)
            {
                server.Kill();
                server.WaitForExit();
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MastersSuiteReportsEachCase()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestCases.xls"), Path.Combine(folder, "TestCases.xls"));
            // An empty TestcaseNo, and the assertions below expect a verdict or output on rows 2
            // to 5.
            Run("");

            Assert.Contains("<td>Record saved</td><td>Record saved</td><td>Pen</td><td>P01</td><td bgcolor='#8DDE84'>Pass</td>", Row("2"));
            Assert.Contains("<td>btnSearch</td><td>4</td><td>Report shown</td><td>&nbsp;</td>", Row("3"));
            Assert.Contains("<td>Name is required</td><td>Name is required</td><td>&nbsp;</td><td>P02</td><td bgcolor='#8DDE84'>Pass</td>", Row("4"));
            Assert.Contains("<td>Record saved</td><td>Code is required</td><td>Ink</td><td>&nbsp;</td><td bgcolor='#FFA07A'>Fail</td>", Row("5"));
            // index.html must equal the text of Test_data1_Results.xls wrapped in html tags, so
            // that results file holds HTML text.
            Assert.Equal(File.ReadAllText(Path.Combine(folder, "index.html")), "<html>" + File.ReadAllText(Path.Combine(folder, "Test_data1_Results.xls")) + "</html>");
            // With row 5 failing, output.txt must contain exactly Fail.
            Assert.Equal("Fail", File.ReadAllText(Path.Combine(folder, "output.txt")));
        }

        [Fact]
        public void RangeRunsOnlyItsCases()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestCases.xls"), Path.Combine(folder, "TestCases.xls"));
            // With "2,3", rows 4 and 5 must carry no verdict and output.txt must not exist.
            Run("2,3");

            Assert.Contains("<td bgcolor='#8DDE84'>Pass</td>", Row("2"));
            Assert.DoesNotContain("Pass", Row("4"));
            Assert.DoesNotContain("Fail", Row("5"));
            Assert.False(File.Exists(Path.Combine(folder, "output.txt")));
        }

        [Fact]
        public void MissingWorkbookIsLogged()
        {
            // No TestCases.xls is copied, so error.log must record a FileNotFoundException from
            // SetUp and an exception from Master.
            Run("");

            string log = File.ReadAllText(Path.Combine(folder, "error.log"));
            Assert.Contains("SetUp System.IO.FileNotFoundException", log);
            Assert.Contains("Master System.", log);
        }

        private static bool Listening()
        {
            try
            {
                // A successful connect means something accepts on port 8000. The client is closed
                // at once.
                new TcpClient("127.0.0.1", 8000).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private void Run(string testcaseNo)
        {
            // The program reads this file as its app configuration. It is rewritten before every
            // run with this test's folder.
            File.WriteAllText(Program + ".config", "<configuration><appSettings>"
                + "<add key='Module' value='Master' />"
                + "<add key='Excel' value='" + folder + "' />"
                + "<add key='LogDirectory' value='" + Path.Combine(folder, "error.log") + "' />"
                + "<add key='ScreenShot' value='" + folder + "' />"
                + "<add key='TestcaseNo' value='" + testcaseNo + "' />"
                + "</appSettings></configuration>");
            // UseShellExecute must be false for EnvironmentVariables to apply.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Program + "\"") { UseShellExecute = false, WorkingDirectory = folder };
            // Lets mono resolve Windows-style paths, with backslashes and case differences.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process run = Process.Start(start))
            {
                // Fails after two minutes instead of hanging. The process is not killed on
                // timeout.
                Assert.True(run.WaitForExit(120000), "the program did not end");
            }
        }

        private string Row(string srNo)
        {
            string html = File.ReadAllText(Path.Combine(folder, "index.html"));
            // Single throws unless exactly one row starts with that SrNo cell, so "2" matches
            // "<td>2</td>" but not "<td>20</td>".
            return html.Split(new[] { "<tr>" }, StringSplitOptions.None).Single(row => row.Trim().StartsWith("<td>" + srNo + "</td>"));
        }
    }
}
