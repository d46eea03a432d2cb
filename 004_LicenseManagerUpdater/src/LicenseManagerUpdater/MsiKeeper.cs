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
            string msiFileName = Path.GetFileName(downloadLink);
            string fileExtension = Path.GetExtension(msiFileName);
            string destinationPath = Path.Combine(TempFolder.FullName, msiFileName);

            bool isFileAlreadyInTempFolder = false;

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
                var client = WebClient;
                {
                    var securityProtocolOld = ServicePointManager.SecurityProtocol;
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls |
                                                           SecurityProtocolType.Tls11 |
                                                           SecurityProtocolType.Tls12;

                    try
                    {
                        // if link uses HTTPS. Case if SSL is not installed and link wasn't changed manually
                        // the fallback uses link with HTTP
                        try
                        {
                            // https
                            await client.DownloadFileTaskAsync(new System.Uri(downloadLink), destinationPath);
                        }
                        catch
                        {
                            // http
                            downloadLink = downloadLink.Replace("https", "http");
                            await client.DownloadFileTaskAsync(new System.Uri(downloadLink), destinationPath);
                        }

                    }
                    finally
                    {
                        ServicePointManager.SecurityProtocol = securityProtocolOld;
                    }
                }
            }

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
            File.Move(destinationPath, newPath);
            return newPath;
        }

        private string GetMsiFromZip(string destinationPath)
        {
            ZipFile.ExtractToDirectory(destinationPath, TempFolder.FullName);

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
                TempFolder.Delete(recursive: true);
            }
        }
    }
}
