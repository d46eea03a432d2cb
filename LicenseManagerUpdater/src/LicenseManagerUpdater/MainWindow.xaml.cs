/*
 * Runs the whole update once the window first shows. It waits for every UI process to exit and
 * stops the license service. It then downloads the installer named by App.DownloadLink, runs
 * msiexec silently and starts App.Callback when the install succeeded. The process then ends. Each
 * step first sets StatusLabel so the user sees the current stage; any exception is logged and the
 * process exits with 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;

namespace LicenseManagerUpdater
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Hooked to ContentRendered rather than run in the constructor, so the window and its
            // status text are drawn before the long work starts.
            ContentRendered += OnLoaded;
        }

        private async void OnLoaded(object sender, EventArgs e)
        {
            try
            {
                var downloadLink = App.DownloadLink;

                Logger.WriteLine($"Start updating. Updater v.{Assembly.GetExecutingAssembly().GetName().Version} \r\n" + $"UtilsLib v.{TaldaTor.LicenseManager.Utils.Version.AssemblyVersion}" + $"Download uri is {App.DownloadLink} \r\nCallback is {App.Callback}");

                StatusLabel.Content = "Waiting for closing apps...";
                Logger.WriteLine("Closing UI.");
                foreach(var process in Process.GetProcessesByName("LicenseManagerUI"))
                {
                    // Waits with no timeout: the updater does not close the UI itself, and it
                    // stays here until the user does.
                    process.WaitForExit();
                    Logger.WriteLine($"{process.ProcessName} is closed.");
                }

                StatusLabel.Content = "Stopping the service...";
                Logger.WriteLine("Stopping the service.");
                // When no service of that name is installed, the loop does nothing and the update
                // goes on.
                foreach (var service in ServiceController.GetServices().Where(s => s.ServiceName == "TaldaTorLicenseManagerService"))
                {
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                    }
                    // Also reached for a service that was already stopped, where it returns at
                    // once; otherwise it waits without a timeout.
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                    Logger.WriteLine($"{service.ServiceName} is stopped.");
                }

                var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                using (var msiKeeper = new MsiKeeper(directory, false))
                {
                    StatusLabel.Content = "Downloading necessary files...";
                    Logger.WriteLine($"Downloading installer.");
                    string msiFile = await msiKeeper.GetLocalMsiFile(downloadLink);
                    Logger.WriteLine("Downloading completed.");

                    StatusLabel.Content = "Installing updates...";
                    Logger.WriteLine("Starting installation.");

                    Process installationProcess = new Process
                    {
                        StartInfo =
                        {
                            FileName = "msiexec.exe",
                            Arguments = "/I \"" + msiFile + "\" /QN /norestart",
                        }
                    };

                    installationProcess.Start();
                    await installationProcess.WaitForExitAsync();
                    Logger.WriteLine("Installation completed");
                    // 3010: installed, and a restart is needed to finish.
                    if (installationProcess.ExitCode == 0 || installationProcess.ExitCode == 3010)
                    {
                        Logger.WriteLine("Starting UI.");
                        // Any other exit code leaves the UI closed, yet the process still exits
                        // with 0 below.
                        Process.Start(App.Callback);
                    }
                }

                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Environment.Exit(1);
            }
        }
    }
}
