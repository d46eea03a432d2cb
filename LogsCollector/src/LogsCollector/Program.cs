/*
 * Copies two log files into a new, uniquely named temp folder, zips that folder into the user's
 * documents folder, and then opens Explorer with the archive selected. Each copy fails on its own
 * and only reports the error to the console, so the archive can be partial or empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UtilsLib.Core.Logging;

namespace LogsCollector
{
    internal class Program
    {
        private static void Main()
        {
            Console.WriteLine("Gathering logs started.");
            var tempPath = Path.GetTempPath();
            string tempName;

            // Generates new GUID names until none matches an existing temp directory, so the
            // copies never mix with old content.
            do
            {
                tempName = Guid.NewGuid().ToString();
            } while (Directory.Exists(tempPath + tempName));

            var exportDir = new DirectoryInfo(tempPath + tempName);
            if (!exportDir.Exists)
                exportDir.Create();

            var taldatorLogPath =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    Logger.TaldaTorFolder, Logger.LogFileName);
            // The service log is read from the folder of this executable; a null directory throws
            // before any log is collected.
            var serviceLogPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException(), Logger.LogFileName);

            // Collecting
            try
            {
                Console.WriteLine("Gathering UI logs...");
                File.Copy(taldatorLogPath, Path.Combine(exportDir.FullName, "UILog.txt"));
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to collect UI logs with error: \n " + e.Message);
            }
            try {
                Console.WriteLine("Gathering Service logs...");
                File.Copy(serviceLogPath, Path.Combine(exportDir.FullName, "ServiceLog.txt"));
            }
            catch(Exception e)
            {
                Console.WriteLine("Failed to collect Service logs with error: \n " + e.Message);
            }

            // Packing
            Console.WriteLine("Packing files...");
            // The name holds only the date, so a second run on the same day deletes and replaces
            // the earlier archive.
            var archivePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                $@"logs-{DateTime.Now:yy-MM-dd}.zip");
            if (File.Exists(archivePath))
                File.Delete(archivePath);

            ZipFile.CreateFromDirectory(exportDir.FullName, archivePath);

            if (!File.Exists(archivePath))
                return;

            // The /select switch makes Explorer open the containing folder with the archive
            // highlighted.
            var argument = $"/select, \"{archivePath}\"";

            Process.Start("explorer.exe", argument);
        }
    }
}
