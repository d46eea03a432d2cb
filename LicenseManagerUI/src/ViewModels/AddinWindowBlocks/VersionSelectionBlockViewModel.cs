/*
 * Feeds a two-level selection: the first combo lists Addin.VersionList, and the chosen entry's
 * AvailableVersions and SelectedVersion then fill the second combo. The second combo's visibility
 * follows User.Testing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.WPF;

namespace LicenseManagerUI.ViewModels.AddinWindowBlocks
{
    internal class VersionSelectionBlockViewModel : ViewModelBase
    {
        public VersionSelectionBlockViewModel(Addin addinModel, User userModel)
        {
            BindProperties(userModel, nameof(User.Testing), nameof(VersionSelectionComboVisibility));
            // The VersionList getter refreshes the collection through UpdateVersionsByRevit on
            // each read.
            BindProperties(addinModel, nameof(Addin.VersionList), nameof(RevitComboSource));
        }
        /// <summary>
        /// Always true, so the block is visible regardless of state.
        /// </summary>
        public bool BlockVisibility => true;

        public bool VersionSelectionComboVisibility
        {
            get => versionSelectionComboVisibility;
            set => SetProperty(ref versionSelectionComboVisibility, value);
        }
        public ObservableCollection<VersionConfigItem> RevitComboSource
        {
            get => revitComboSource;
            set => SetProperty(ref revitComboSource, value);
        }

        public VersionConfigItem RevitComboSelectedItem
        {
            get => revitComboSelectedItem;
            set
            {
                SetProperty(ref revitComboSelectedItem, value);
                // Each new selection binds that entry's AvailableVersions and SelectedVersion into
                // the version combo's properties.
                if (value != null)
                {
                    BindProperties(this.RevitComboSelectedItem, nameof(VersionConfigItem.AvailableVersions), nameof(VersionComboSource));
                    BindProperties(this.RevitComboSelectedItem, nameof(VersionConfigItem.SelectedVersion), nameof(VersionComboSelectedItem));
                }
                else
                {
                    // Clearing the selection empties the version combo so it does not keep the
                    // previous entry's versions.
                    VersionComboSource = null;
                    VersionComboSelectedItem = null;
                }
            }
        }
        public List<VersionInfo> VersionComboSource
        {
            get => versionComboSource;
            set => SetProperty(ref versionComboSource, value);
        }

        /// <summary>
        /// Holds the bound SelectedVersion of the chosen entry, or null when nothing is chosen.
        /// </summary>
        public VersionInfo VersionComboSelectedItem
        {
            get => versionComboSelectedItem;
            set => SetProperty(ref versionComboSelectedItem, value);
        }


        private bool blockVisibility;
        private bool versionSelectionComboVisibility;

        private ObservableCollection<VersionConfigItem> revitComboSource;

        private VersionConfigItem revitComboSelectedItem;

        private List<VersionInfo> versionComboSource;

        private VersionInfo versionComboSelectedItem;
    }
}
