/*
 * Shows an add-in's name and follows the client's download percentage in a progress bar; each
 * progress event is run on the window's thread through Dispatcher.Invoke.
 */
using System.Net;
using System.Windows;

namespace LicenseManagerUI.Views
{
    /// <summary>
    /// Shows the progress of the installer's download.
    /// </summary>
    public partial class DownloadWindow : Window
    {
        public DownloadWindow(WebClient client, string addinName)
        {
            InitializeComponent();
            AddinNameText.Text = addinName;
            client.DownloadProgressChanged += (sender, args) => Dispatcher.Invoke(() => Progress.Value = args.ProgressPercentage);
        }
    }
}
