/*
 * Runs the support tools as separate mono processes and inspects the zip archives they leave in a
 * private home folder. The constructor writes a UI log under that home and a service log beside
 * the test assembly. Each fact deletes one of them to see how a missing log is handled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// Runs the support tools as their user does, from the folder with the service's log, with a
    /// home folder of the test's own and the Explorer stand-in on PATH.
    /// </summary>
    public class ToolTests : IDisposable
    {
        private readonly string folder = Path.GetDirectoryName(typeof(ToolTests).Assembly.Location);
        private readonly string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Matches where the tools find the UI log when HOME is the test's home and XDG_DATA_HOME
        /// is unset.
        /// </summary>
        private string UiLog => Path.Combine(home, ".local", "share", "TaldaTor LLC", "License Manager", "log.txt");

        public ToolTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UiLog));
            File.WriteAllText(UiLog, "store log");
            File.WriteAllText(Path.Combine(folder, "log.txt"), "service log");
        }

        private string Run(string exe, string arguments = "")
        {
            string root = folder;
            while (!File.Exists(Path.Combine(root, "LicenseManager.slnx"))) root = Path.GetDirectoryName(root);
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(folder, exe)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables.Remove("XDG_DATA_HOME");
            start.EnvironmentVariables["PATH"] = Path.Combine(root, "stubs", "explorer") + ":" + start.EnvironmentVariables["PATH"];
            using (var process = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full pipe cannot stall the tool;
                // exit code 0 is required even when a log is missing.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static string[] Entries(string zip)
        {
            // Names are sorted so comparisons do not depend on the order of entries in the
            // archive.
            using (var archive = ZipFile.OpenRead(zip)) return archive.Entries.Select(e => e.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void LogsCollectorZipsBothLogsAndSkipsAMissingOne()
        {
            string output = Run("LogsCollector.exe");
            string zip = Directory.GetFiles(home, "logs-*.zip").Single();
            Assert.Contains("explorer.exe /select, " + zip, output);
            Assert.Equal(new[] { "ServiceLog.txt", "UILog.txt" }, Entries(zip));

            File.Delete(UiLog);
            // The second run reports the missing UI log and rewrites the same zip with only the
            // service log.
            Assert.Contains("Failed to collect UI logs", Run("LogsCollector.exe"));
            Assert.Equal(new[] { "ServiceLog.txt" }, Entries(zip));
        }

        [Fact]
        public void ResetAndReportDecryptsAndRemovesTheCache()
        {
            string cacheFolder = Path.Combine(home, "service");
            Directory.CreateDirectory(cacheFolder);
            string cache = Path.Combine(cacheFolder, "misc.kup");
            File.WriteAllBytes(cache, ProtectedData.Protect(Encoding.UTF8.GetBytes("[{\"WindowsUserName\":\"carol\"}]"), null, DataProtectionScope.LocalMachine));

            // The cache folder is passed as an argument; the tool decrypts misc.kup into
            // Decrypted.txt and then deletes it.
            Run("ResetAndReport.exe", $"\"{cacheFolder}\"");
            Assert.False(File.Exists(cache));
            string zip = Directory.GetFiles(home, "report-*.zip").Single();
            Assert.Equal(new[] { "Decrypted.txt", "ServiceLog.txt", "UILog.txt" }, Entries(zip));
            using (var archive = ZipFile.OpenRead(zip))
            using (var reader = new StreamReader(archive.GetEntry("Decrypted.txt").Open()))
            {
                Assert.Contains("carol", reader.ReadToEnd());
            }

            Run("ResetAndReport.exe", $"\"{cacheFolder}\"");
            // An existing report is not overwritten: the next run adds a numbered copy ending in
            // (1).
            Assert.Single(Directory.GetFiles(home, "report-*(1).zip"));

            File.Delete(UiLog);
            Run("ResetAndReport.exe", $"\"{cacheFolder}\"");
            // By now the cache is gone and the UI log deleted, so the third report holds only the
            // service log.
            Assert.Equal(new[] { "ServiceLog.txt" }, Entries(Directory.GetFiles(home, "report-*(2).zip").Single()));
        }

        public void Dispose() => Directory.Delete(home, true);
    }
}
