/*
 * Install, purchase, uninstall and self-update commands for add-ins, all driving the shared
 * Application model's busy flag and status message. Install and uninstall refresh state from the
 * service, change the MSI installation, then refresh again. Purchase buys through
 * ChangeActivationCommand and then reuses InstallCommand. Every property getter builds a new
 * command instance on each access. UpdateCommand hands control to a separate updater executable
 * and terminates this process.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using LicenseManagerUI.Helpers;
using LicenseManagerUI.Localizer;
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Installation;
using LicenseManagerUpdater;
using UtilsLib.WPF.Commands;
using LicenseManagerUI.Views;
using Application = LicenseManagerUI.Models.Application;

namespace LicenseManagerUI.Commands
{
    class InstallCommands
    {
        private static Application App => ModelBase<Application>.Instance;

        public static AsyncCommand<VersionConfigItem> UninstallCommand => new AsyncCommand<VersionConfigItem>(
            async actionParameter =>
            {
                App.CurrentMessage = LocalizationHelper.GetLocalizedText(LocalizationStringId.RefreshingStateText);
                ServiceCommands.RefreshCommand.Execute(null);
                App.SetBusy();
                // SingleOrDefault picks the product code of the installed build for this item's
                // Revit version; it throws if two builds match and yields null when none does.
                MsiInstaller.UninstallViaProductGuid(actionParameter.InstalledVersion.Versions.SingleOrDefault(it => it.RevitVersion == actionParameter.RevitVersion.RevitVersion)?.ProductCode);
                App.CurrentMessage = null;
                App.SetFree();
                ServiceCommands.RefreshCommand.Execute(null);
            }, actionParameter => actionParameter?.InstalledVersion != null);
        public static AsyncServiceCommand<VersionConfigItem> PurchaseAndInstallCommand => new AsyncServiceCommand<VersionConfigItem>(
            async addinInfo =>
            {
                if (MessageBox.Show(LocalizationHelper.GetLocalizedText(LocalizationStringId.PurchaseConfirmationMessage),
                        LocalizationHelper.GetLocalizedText(LocalizationStringId.PurchaseConfirmationCaption),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Both values are captured before the purchase and written back after it, so
                    // the install uses the user's choice whatever the refresh at the end of
                    // ChangeActivationCommand did to them.
                    var availableVersions = addinInfo.AvailableVersions;
                    var selectedVersions = addinInfo.SelectedVersion;
                    // false means not yet purchased, so ChangeActivationCommand buys the add-in
                    // rather than returning it.
                    await ServiceCommands.ChangeActivationCommand.ExecuteAsync(false);
                    addinInfo.AvailableVersions = availableVersions;
                    addinInfo.SelectedVersion = selectedVersions;
                    // InstallCommand is itself an AsyncServiceCommand, so the mandatory-update
                    // check runs again before installing.
                    await InstallCommand.ExecuteAsync(addinInfo);
                }
            });
        public static AsyncServiceCommand<VersionConfigItem> InstallCommand => new AsyncServiceCommand<VersionConfigItem>(
            async actionParameter =>
            {
                App.CurrentMessage = LocalizationHelper.GetLocalizedText(LocalizationStringId.RefreshingStateText);
                ServiceCommands.RefreshCommand.Execute(null);
                App.SetBusy();

                if (actionParameter.InstalledVersion != null)
                {
                    // The installed product is removed first when its version compares greater
                    // than the selected one or the item demands an uninstall; otherwise the new
                    // MSI is installed over it.
                    if (actionParameter.InstalledVersion.CompareTo(actionParameter.SelectedVersion) > 0 || actionParameter.RequireUninstall)
                    {
                        MsiInstaller.UninstallViaProductGuid(actionParameter.InstalledVersion.Versions.
                            SingleOrDefault(it => it.RevitVersion == actionParameter.RevitVersion.RevitVersion)?.ProductCode);
                    }
                }

                // Obtaining of msi installer
                var url = actionParameter.DownloadLink;
                // Only an absolute URI is accepted; constructing the ServiceException also posts
                // the localized server error message.
                if (!Uri.TryCreate(url, UriKind.Absolute, out _))
                    throw new ServiceException(StatusCode.ServerError);

                using (var keeper = new MsiKeeper())
                {
                    App.CurrentMessage = LocalizationHelper.GetLocalizedText(LocalizationStringId.DownloadingStateText);
                    // The download window is given the keeper's WebClient and is closed in
                    // finally, whether the download succeeds or throws.
                    var down_win = new DownloadWindow(keeper.WebClient, ModelBase<Addin>.Instance.CurrentAddinName);
                    down_win.Show();
                    string path;
                    try
                    {
                        path = await keeper.GetLocalMsiFile(url);
                    }
                    finally
                    {
                        down_win?.Close();
                    }
                    App.CurrentMessage = LocalizationHelper.GetLocalizedText(LocalizationStringId.InstallingStateText);
                    MsiInstaller.InstallMsi(path);
                }

                App.CurrentMessage = null;
                App.SetFree();

                // Awaited, so the command completes only after the model has been reloaded from
                // the service.
                await ServiceCommands.RefreshCommand.ExecuteAsync(null);
            }, errorHandler: new ApplicationErrorHandler());
        
        public static RelayCommand UpdateCommand => new RelayCommand(actionParameter =>
        {
            App.CurrentMessage = LocalizationHelper.GetLocalizedText(LocalizationStringId.RefreshingStateText);

            var tempDir = Path.GetTempPath();
            string guidStr;
            // GetTempPath ends with a directory separator, so appending the GUID gives a
            // subfolder; the loop draws new GUIDs until one names no existing folder.
            do
            {
                guidStr = Guid.NewGuid().ToString();
            } while (Directory.Exists(tempDir + guidStr));

            var currentDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var installerFilename = "LicenseManagerUpdater.exe";
            var installerTargetDir = new DirectoryInfo(tempDir + guidStr);

            // Checked before the temp folder is created, so a missing location leaves nothing
            // behind.
            if (currentDir == null)
                throw new InvalidOperationException();

            var currentDir_info = new DirectoryInfo(currentDir);

            if (!installerTargetDir.Exists)
                installerTargetDir.Create();

            // The updater is run from this copy, not from the application folder; an existing file
            // of the same name is overwritten.
            File.Copy(Path.Combine(currentDir_info.FullName, installerFilename), Path.Combine(installerTargetDir.FullName, installerFilename), true);

            var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = installerTargetDir.FullName + @"\" + installerFilename;
            // Two quoted arguments: the update link with each double quote replaced by %22, so it
            // cannot end the quoting early, then the running assembly's path. A null link gives an
            // empty first argument, "".
            process.StartInfo.Arguments = "\"" + App.LinkToUpdate?.Replace("\"", "%22") + "\" \"" + System.Reflection.Assembly.GetExecutingAssembly().Location + "\"";
            process.Start();
            // Exits right after starting the updater, without waiting for it.
            Environment.Exit(0);
        });
    }
}
