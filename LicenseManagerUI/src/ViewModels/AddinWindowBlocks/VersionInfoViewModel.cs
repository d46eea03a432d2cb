/*
 * Turns the owned and latest VersionInfo of an Addin into label strings, and hides the
 * owned-version label when it has no text.
 */
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.WPF;

namespace LicenseManagerUI.ViewModels.AddinWindowBlocks
{
    internal class VersionInfoViewModel : ViewModelBase
    {
        public VersionInfoViewModel(Addin addinModel)
        {
            // The null-conditional yields null when nothing is owned, which makes
            // IsOwnedVersionLabelVisible false.
            BindProperties(addinModel, nameof(Addin.OwnedVersion), nameof(OwnedVersionLabelText), it => (it as VersionInfo)?.Version, null);
            BindProperties(addinModel, nameof(Addin.LatestVersion), nameof(LatestVersionLabelText), it => (it as VersionInfo).Version, null);
        }

        public string OwnedVersionLabelText
        {
            get => ownedVersionLabelText;
            set
            {
                SetProperty(ref ownedVersionLabelText, value);
                // Visibility is derived from the text, so its notice has to follow every text
                // change.
                RaisePropertyChanged(nameof(IsOwnedVersionLabelVisible));
            }
        }

        public bool IsOwnedVersionLabelVisible => !string.IsNullOrEmpty(OwnedVersionLabelText);

        public string LatestVersionLabelText
        {
            get => latestVersionLabelText;
            set => SetProperty(ref latestVersionLabelText, value);
        }

        private string ownedVersionLabelText;
        private string latestVersionLabelText;
    }
}
