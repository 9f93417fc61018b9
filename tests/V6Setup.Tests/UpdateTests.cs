/*
 * End-to-end tests of the Server update mode against a loopback FileServer. Each test gets its own
 * server, its own application folder and an emptied V6.config. One test runs the built updater as
 * a separate mono process and checks the replaced files and the log written beside the executable.
 * The others call CommandLine.Initialize and then Updater.Update in-process with a
 * RecordingContext, to check the progress reports and the error messages for a bad checksum and a
 * missing package.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    public class UpdateTests : IDisposable
    {
        private readonly FileServer server = new FileServer();
        private readonly string appDir = Sandbox.NewDir();

        /// <summary>
        /// The Lib/ entry checks that folders inside the zip are recreated under appDir.
        /// </summary>
        private static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            { "Albenor.V6.Client.Windows.exe", "client" },
            { "Lib/Report.dll", "report" },
        };

        public UpdateTests()
        {
            // Deletes V6.config so a setting left by an earlier test cannot supply another update
            // server.
            Sandbox.ResetConfig();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private string[] ServerArgs(string fileName)
        {
            // The -updateLocation value is the full package URL on this test's server; app.exe is
            // never created, and the files land in its folder.
            return new[] { "-application", Path.Combine(appDir, "app.exe"), "-mode", "Server", "-updateLocation", server.BaseUrl + fileName };
        }

        [Fact]
        public void ServerModeUpdateUnpacksThePackageChecksItAndLogsTheRun()
        {
            Sandbox.WriteZip(Path.Combine(server.Root, "V6-Server.zip"), Files);
            // A stale client file, so the assertion below shows it was overwritten.
            File.WriteAllText(Path.Combine(appDir, "Albenor.V6.Client.Windows.exe"), "old");
            string exe = typeof(Program).Assembly.Location;
            // A separate process lets the test check the exit code and the log that the updater
            // writes on its own.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", ServerArgs("V6-Server.zip"))) { UseShellExecute = false };

            using (Process process = Process.Start(startInfo))
            {
                Assert.True(process.WaitForExit(60000), "The update dialog did not close.");
                Assert.Equal(0, process.ExitCode);
            }

            Assert.Equal("client", File.ReadAllText(Path.Combine(appDir, "Albenor.V6.Client.Windows.exe")));
            Assert.Equal("report", File.ReadAllText(Path.Combine(appDir, "Lib", "Report.dll")));
            string log = File.ReadAllText(Path.Combine(Path.GetDirectoryName(exe), "V6-Update.Log"));
            foreach (string line in new[] { "Build: ", "Version: ", "Parameter 4: Server", "OK: Albenor.V6.Client.Windows.exe", "Update erfolgreich.", "Beendet: " })
            {
                Assert.Contains(line, log);
            }
        }

        [Fact]
        public void UpdateReportsDownloadProgressAndFailsOnAWrongChecksum()
        {
            // The client exe gets the MD5 of empty data in Prüfsumme.xml, so verification fails
            // only after the download has completed.
            Sandbox.WriteZip(Path.Combine(server.Root, "V6-Server.zip"), Files, "Albenor.V6.Client.Windows.exe");
            CommandLine.Initialize(ServerArgs("V6-Server.zip"));
            RecordingContext context = new RecordingContext();

            ApplicationException exc = Assert.Throws<ApplicationException>(() => new Updater().Update(context));

            Assert.Equal("Albenor.V6.Client.Windows.exe hat eine ungültige Prüfsumme.", exc.Message);
            // Positive keys are download percentages and must end at 100; the negative -10 is only
            // checked for being reported at all.
            List<int> percents = context.Reports.Select(r => r.Key).Where(p => p > 0).ToList();
            Assert.Equal(100, percents.Last());
            Assert.Contains(-10, context.Reports.Select(r => r.Key));
        }

        [Fact]
        public void UpdateFailsWhenNoServerHasThePackage()
        {
            CommandLine.Initialize(ServerArgs("missing.zip"));

            ApplicationException exc = Assert.Throws<ApplicationException>(() => new Updater().Update(new RecordingContext()));

            // The only server answers 404, so the message names the one URL that was tried.
            Assert.Equal("Download gescheitert: " + server.BaseUrl + "missing.zip", exc.Message);
        }
    }
}
