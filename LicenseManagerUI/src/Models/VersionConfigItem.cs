using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using UtilsLib.ApiWorks.Contracts;

namespace LicenseManagerUI.Models
{
    /// <summary>
    /// One installed Revit in the add-in's version list: the versions that support it, the one
    /// selected to install and the one installed there.
    /// </summary>
    public class VersionConfigItem : BindableBase
    {
        private List<VersionInfo> availableVersions;
        private VersionInfo selectedVersion;

        public RevitVersionInfo RevitVersion { get; set; }

        public VersionInfo InstalledVersion { get; set; }

        public List<VersionInfo> AvailableVersions
        {
            get => availableVersions;
            set => SetProperty(ref availableVersions, value);
        }

        public VersionInfo SelectedVersion
        {
            get => selectedVersion;
            set
            {
                SetProperty(ref selectedVersion, value);
                RaisePropertyChanged(nameof(DownloadLink));
            }
        }

        /// <summary>
        /// Installing the version that is already installed needs its uninstall first.
        /// </summary>
        public bool RequireUninstall => InstalledVersion != null && InstalledVersion.Id == SelectedVersion?.Id;

        public string DownloadLink => SelectedVersion?.Versions.FirstOrDefault(it => it.RevitVersion == RevitVersion.RevitVersion)?.LinkToDownload;

        public override string ToString() => "Revit " + RevitVersion;
    }
}
