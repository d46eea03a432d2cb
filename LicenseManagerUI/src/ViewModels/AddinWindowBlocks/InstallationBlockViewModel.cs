/*
 * Builds the install/uninstall block state for the add-in window from the shared addin, user and
 * version-selection models. Ownership and affordability decide which command the install button
 * gets. The selected version decides whether each button is enabled and what parameter it passes.
 * Each setter raises change notifications for the properties derived from it.
 */
using System.Windows.Input;
using LicenseManagerUI.Commands;
using LicenseManagerUI.Models;

namespace LicenseManagerUI.ViewModels.AddinWindowBlocks
{
    internal class InstallationBlockViewModel : UtilsLib.WPF.ViewModelBase
    {
        public InstallationBlockViewModel(Addin addin, User user, VersionSelectionBlockViewModel selection)
        {
            this.BindProperties(addin, nameof(this.IsOwned), nameof(this.IsOwned));

            this.BindProperties(selection, nameof(selection.RevitComboSelectedItem), nameof(this.SelectedItem));

            // Affordability is computed from the user's balance minus the latest version cost, not
            // from the bound value itself; for example, balance 150 and cost 120 gives 30, so
            // IsMoneyEnough becomes true.
            this.BindProperties(addin, nameof(addin.LatestVersionCost), nameof(this.IsMoneyEnough),
                it => user.Balance - addin.LatestVersionCost >= 0);
        }

        private bool isOwned;
        public bool IsOwned
        {
            get => this.isOwned;
            set
            {
                this.SetProperty(ref this.isOwned, value);
                // InstallButtonCommand depends on IsOwned, so the button must be told to re-read
                // its command.
                this.RaisePropertyChanged(propertyName: nameof(this.InstallButtonCommand));
            }
        }

        private bool isMoneyEnough;
        public bool IsMoneyEnough
        {
            get => this.isMoneyEnough;
            set
            {
                this.SetProperty(ref this.isMoneyEnough, value);
                this.RaisePropertyChanged(propertyName: nameof(this.InstallButtonCommand));
            }
        }

        private VersionConfigItem selectedItem;
        public VersionConfigItem SelectedItem
        {
            get => this.selectedItem;
            set
            {
                // Both buttons' enabled state and parameters are derived from the selection, so
                // all four are re-announced.
                this.SetProperty(ref this.selectedItem, value);
                this.RaisePropertyChanged(propertyName: nameof(this.IsInstallButtonEnabled));
                this.RaisePropertyChanged(propertyName: nameof(this.InstallButtonCommandParameter));
                this.RaisePropertyChanged(propertyName: nameof(this.IsUninstallButtonEnabled));
                this.RaisePropertyChanged(propertyName: nameof(this.UninstallButtonCommandParameter));
            }
        }

        private bool isInstallationBlockVisible;
        public bool IsInstallationBlockVisible => this.isInstallationBlockVisible = true;

        public bool IsInstallButtonEnabled => this.SelectedItem is not null;

        /// <summary>
        /// Owned goes to plain install, unowned but affordable goes to purchase-and-install, and
        /// anything else opens the purchase confirmation; for example, IsOwned false and
        /// IsMoneyEnough false yields OpenPurchaseConfirmationCommand.
        /// </summary>
        public ICommand InstallButtonCommand
        {
            get
            {
                if (this.IsOwned)
                {
                    return InstallCommands.InstallCommand;
                }
                else if (!this.IsOwned && this.IsMoneyEnough)
                {
                    return InstallCommands.PurchaseAndInstallCommand;
                }
                else
                {
                    return ServiceCommands.OpenPurchaseConfirmationCommand;
                }
            }
        }

        public object InstallButtonCommandParameter => this.SelectedItem;

        /// <summary>
        /// A null selection or a selection with no installed version both give false through the
        /// null-conditional.
        /// </summary>
        public bool IsUninstallButtonEnabled => this.SelectedItem?.InstalledVersion is not null;

        public ICommand UninstallButtonCommand => InstallCommands.UninstallCommand;

        public object UninstallButtonCommandParameter => SelectedItem;
    }
}
