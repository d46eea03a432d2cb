using System.Windows;

namespace LicenseManagerUpdater
{
    /// <summary>
    /// Started by the store's update command with two arguments: the release's download link and
    /// the store's executable to start again after the installation.
    /// </summary>
    public partial class App : Application
    {
        public static string DownloadLink { get; private set; }
        public static string Callback { get; private set; }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            DownloadLink = e.Args[0];
            Callback = e.Args[1];
        }
    }
}
