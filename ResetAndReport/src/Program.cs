/*
 * Stops a named Windows service, turns its machine-protected cache file into readable text in a
 * fresh temporary folder, and deletes the cache. It also copies up to two log files beside the
 * text, zips the folder into the user's Documents folder, shows the archive in Explorer and starts
 * the service again. Main runs these steps in a fixed order. The static _workingDir and
 * _tempFolder are set before any later step reads them, and the service is stopped first so the
 * cache and logs are not in use.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;

namespace ResetAndReport
{
    internal class Program
    {
        private const string ServiceName = "TaldaTorLicenseManagerService";
        private const string CacheName = "misc.kup";
        private const string DecryptedCacheName = "Decrypted.txt";
        private const string LogFileName = "log.txt";
        private const string TaldaTorFolder = @"TaldaTor LLC\License Manager";
        /// <summary>
        /// Defaults to the executable's folder; Main replaces it only when exactly one command-line
        /// argument is given.
        /// </summary>
        private static string _workingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Assigned once in Main by GetTempFolder; decryption, log collection and zipping all write
        /// into or read from it.
        /// </summary>
        private static DirectoryInfo _tempFolder;

        private static void Main(string[] args)
        {
            if (args.Length == 1)
            {
                _workingDir = args[0];
            }

            StopService(ServiceName);

            _tempFolder = GetTempFolder();

            DecryptCacheToTempFolder(Path.Combine(_workingDir, CacheName));
            // Runs after decryption so the cache's text is already saved; if no cache existed,
            // File.Delete on a missing file does nothing.
            RemoveCache();
            CollectLogsToTempFolder();

            PackFilesAndFire();

            StartService(ServiceName);
        }

        private static void PackFilesAndFire()
        {
            string destinationFile;
            var sequence = 0;

            do
            {
                // The first candidate is report-yy-MM-dd.zip, then report-yy-MM-dd(1).zip, (2) and
                // so on; the first name not already present is kept.
                destinationFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), $"report-{DateTime.Now:yy-MM-dd}{(sequence == 0 ? "" : $"({sequence})")}.zip");
                sequence++;
            } while (File.Exists(destinationFile));

            ZipFile.CreateFromDirectory(_tempFolder.FullName, destinationFile);

            if (!File.Exists(destinationFile))
            {
                return;
            }

            // The /select switch opens the containing folder with the archive highlighted, and the
            // quotes keep paths with spaces whole.
            var args = $"/select, \"{destinationFile}\"";

            System.Diagnostics.Process.Start("explorer.exe", args);
        }

        private static void RemoveCache()
        {
            File.Delete(Path.Combine(_workingDir, CacheName));
        }

        private static void CollectLogsToTempFolder()
        {
            var logsFromAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TaldaTorFolder, LogFileName);
            // Uses the executable's location, not _workingDir, so a command-line folder does not
            // change where this log is read.
            var logsFromServiceFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException(), LogFileName);

            // A missing log is left out of the report, so the run still packs and restarts.
            if (File.Exists(logsFromAppData))
                File.Copy(logsFromAppData, Path.Combine(_tempFolder.FullName, "UILog.txt"));
            // Both sources are named log.txt, so the copies get distinct names to avoid a clash in
            // the temp folder.
            if (File.Exists(logsFromServiceFolder))
                File.Copy(logsFromServiceFolder, Path.Combine(_tempFolder.FullName, "ServiceLog.txt"));
        }

        private static void StopService(string serviceName)
        {
            var services = ServiceController.GetServices().Where(s => s.ServiceName == serviceName);

            foreach (var service in services)
            {
                // Only a running service is stopped; WaitForStatus has no timeout and blocks until
                // the stop completes.
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
        }

        private static void StartService(string serviceName)
        {
            var services = ServiceController.GetServices().Where(s => s.ServiceName == serviceName);

            foreach (var service in services)
            {
                // Any service found stopped here is started, including one that was not running
                // before the run.
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running);
                }
            }
        }

        private static DirectoryInfo GetTempFolder()
        {
            var path = Path.GetTempPath();

            string dirName;

            do
            {
                // Random GUID names are retried until unused; concatenation works because
                // GetTempPath ends with a separator.
                dirName = Guid.NewGuid().ToString();
            } while (Directory.Exists(path + dirName));

            var directoryInfo = new DirectoryInfo(path + dirName);

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            return directoryInfo;
        }

        private static void DecryptCacheToTempFolder(string path)
        {
            if (File.Exists(path))
            {
                // An exception while reading or decrypting ends the run before the cache is
                // deleted.
                var decrypted = DecryptStorage(ReadDataFromDisk(path));
                File.WriteAllText(Path.Combine(_tempFolder.FullName, DecryptedCacheName), decrypted);
            }
        }

        private static string DecryptStorage(byte[] encryptedStorage)
        {
            // Unprotects with machine scope and no extra entropy, then reads the bytes as UTF-8
            // text.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(encryptedStorage, null, DataProtectionScope.LocalMachine));
        }

        private static byte[] ReadDataFromDisk(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
