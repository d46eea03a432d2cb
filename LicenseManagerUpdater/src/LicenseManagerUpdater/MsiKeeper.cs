/*
 * Turns a download link into a local .msi path, working inside one temp folder that it owns for
 * its lifetime. The constructor picks or creates the folder, and GetLocalMsiFile downloads into it
 * or reuses a file with the same name. It then returns the .msi as is, extracts one from a .zip,
 * or renames a .man file. Dispose releases the WebClient and may delete the folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;

namespace LicenseManagerUpdater
{
    public class MsiKeeper : IDisposable
    {
        public readonly DirectoryInfo TempFolder;
        /// <summary>
        /// When true, Dispose deletes TempFolder and everything in it.
        /// </summary>
        public readonly bool IsTempFolderDelete;
        /// <summary>
        /// Downloads the installer; a window can follow its progress.
        /// </summary>
        public WebClient WebClient { get; } = new WebClient();

        public MsiKeeper(string tempFolder = null, bool isTempFolderDelete = true)
        {
            if (string.IsNullOrWhiteSpace(tempFolder))
            {
                string newFolderPath = Path.GetTempPath();
                string folderName;
                // Draws GUID names until one is not an existing directory under the system temp
                // path; that path ends with a separator, so plain concatenation forms a valid
                // path.
                do
                {
                    folderName = Guid.NewGuid().ToString();
                }
                while (Directory.Exists(newFolderPath + folderName));

                TempFolder = new DirectoryInfo(newFolderPath + folderName);

            }
            else
            {
                TempFolder = new DirectoryInfo(Path.GetFullPath(tempFolder));
            }

            if(!TempFolder.Exists)
            {
                TempFolder.Create();
            }

            IsTempFolderDelete = isTempFolderDelete;
        }

        public async Task<string> GetLocalMsiFile(string downloadLink)
        {
            // The name is the link's last path segment, so a link ending in /setup.zip is saved as
            // TempFolder\setup.zip.
            string msiFileName = Path.GetFileName(downloadLink);
            string fileExtension = Path.GetExtension(msiFileName);
            string destinationPath = Path.Combine(TempFolder.FullName, msiFileName);

            bool isFileAlreadyInTempFolder = false;

            // A file with exactly that name, compared case-sensitively, skips the download
            // entirely.
            foreach (var file in TempFolder.EnumerateFiles())
            {
                if (file.Name == msiFileName)
                {
                    isFileAlreadyInTempFolder = true;
                    destinationPath = file.FullName;
                    break;
                }
            }

            if(!isFileAlreadyInTempFolder)
            {
                var securityProtocolOld = ServicePointManager.SecurityProtocol;
                // Adds TLS 1.0, 1.1 and 1.2 to the process-wide protocol set for the download; the
                // finally block restores the previous set even when the download throws.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls |
                                                       SecurityProtocolType.Tls11 |
                                                       SecurityProtocolType.Tls12;

                try
                {
                    // A failed HTTPS download is not retried over plain HTTP, where the
                    // installer could be replaced in transit; only an HTTP link is tried again.
                    try
                    {
                        // https
                        await WebClient.DownloadFileTaskAsync(new System.Uri(downloadLink), destinationPath);
                    }
                    catch when (!downloadLink.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                    {
                        // http
                        downloadLink = downloadLink.Replace("https", "http");
                        await WebClient.DownloadFileTaskAsync(new System.Uri(downloadLink), destinationPath);
                    }

                }
                finally
                {
                    ServicePointManager.SecurityProtocol = securityProtocolOld;
                }
            }

            // Extension matching is case-sensitive, so for example .MSI reaches the default branch
            // and throws, after the file has already been downloaded.
            switch(fileExtension)
            {
                case ".msi":
                    return destinationPath;
                case ".zip":
                    return GetMsiFromZip(destinationPath);
                // .man is case, for Internet Explorer
                case ".man":
                    return CorrectInternetExplorerFileExtension(destinationPath);
                default:
                    throw new ArgumentException("Not supported file type.");
            }
        }

        private string CorrectInternetExplorerFileExtension(string destinationPath)
        {
            if (destinationPath is null)
            {
                return null;
            }
            string newPath = Path.ChangeExtension(destinationPath, ".msi");
            // Removes any earlier file at the target name so that File.Move does not fail because
            // the target exists.
            File.Delete(newPath);
            File.Move(destinationPath, newPath);
            return newPath;
        }

        private string GetMsiFromZip(string destinationPath)
        {
            // A kept temp folder may hold the files of an earlier extraction, so they are overwritten.
            using (ZipArchive archive = ZipFile.OpenRead(destinationPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Each entry is resolved to an absolute path that must lie under the temp
                    // folder; otherwise extraction stops with an IOException.
                    string entryPath = Path.GetFullPath(Path.Combine(TempFolder.FullName, entry.FullName));
                    if (!entryPath.StartsWith(TempFolder.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                    {
                        throw new IOException("Zip entry is outside the temp folder: " + entry.FullName);
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                    // Entries with an empty Name are directory entries, so only their folder is
                    // created.
                    if (entry.Name.Length > 0)
                    {
                        entry.ExtractToFile(entryPath, overwrite: true);
                    }
                }
            }

            // Only the top level of the temp folder is searched, and the first .msi found is
            // returned, which may be one not taken from this archive; a package nested in a
            // subfolder is not found.
            foreach (var file in TempFolder.EnumerateFiles())
            {
                if (file.Extension==".msi")
                {
                    return file.FullName;
                }
            }

            throw new FileNotFoundException("Not found msi-file in zip archive");
        }

        public void Dispose()
        {
            WebClient.Dispose();
            if (IsTempFolderDelete)
            {
                // The recursive delete removes the downloaded and extracted files along with the
                // folder.
                TempFolder.Delete(recursive: true);
            }
        }
    }
}
