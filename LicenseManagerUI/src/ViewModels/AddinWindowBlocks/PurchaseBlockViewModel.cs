/*
 * Drives the buy, revert, upgrade and start-demo buttons of the add-in window from the Addin model
 * and the user's balance. The constructor ties each Addin property to a view-model property
 * through BindProperties, sometimes via a lambda that receives the source value. Button commands
 * and parameters are computed properties, so the setters that feed them raise change notices for
 * the dependent names by hand.
 */
using System.Windows.Input;
using LicenseManagerUI.Commands;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.WPF;
using LicenseManagerUI.Models;

namespace LicenseManagerUI.ViewModels.AddinWindowBlocks
{
    internal class PurchaseBlockViewModel : ViewModelBase
    {
        public PurchaseBlockViewModel(Addin addin, User userModel)
        {
            BindProperties(addin, nameof(Addin.IsPurchased), nameof(IsRevertButtonVisible), null, null);
            // The lambda inverts IsPurchased, the same value that revert visibility receives
            // unchanged, so buy and revert are shown as opposites.
            BindProperties(addin, nameof(Addin.IsPurchased), nameof(IsBuyButtonVisible), it => !(bool) it, null);
            BindProperties(addin, nameof(Addin.IsUpgradeAvailable), nameof(IsUpgradeButtonVisible));
            // The lambda ignores its argument and reads addin directly, so the button shows only
            // for an add-in that has a demo and is not already purchased.
            BindProperties(addin, nameof(Addin.IsDemoAvailable), nameof(IsStartDemoButtonVisible), it => addin.IsDemoAvailable && !addin.IsPurchased, null);
            BindProperties(addin, nameof(Addin.IsCanDemoStarted), nameof(IsStartDemoButtonEnabled));
            BindProperties(addin, nameof(Addin.IsPurchased), nameof(ChangeActivationCommandParameter));
            // Both sides are widened to long, so a shortfall goes negative instead of wrapping. A
            // balance of 150 against a cost of 200 gives -50, which makes IsMoneyEnough false.
            BindProperties(addin, nameof(Addin.LatestVersionCost), nameof(IsMoneyEnough), it =>(long) userModel.Balance - (long) addin.LatestVersionCost >= 0, null);
        }
        public ICommand ChangeActivationCommand => ServiceCommands.ChangeActivationCommand;

        /// <summary>
        /// Mirrors Addin.IsPurchased and serves as the parameter for the buy, revert and upgrade
        /// buttons. Their getters read it, so their notices are raised here.
        /// </summary>
        public bool ChangeActivationCommandParameter
        {
            get => changeActivationCommandParameter;
            set
            {
                SetProperty(ref changeActivationCommandParameter, value);
                RaisePropertyChanged(nameof(BuyButtonCommandParameter));
                RaisePropertyChanged(nameof(RevertButtonCommandParameter));
                RaisePropertyChanged(nameof(UpgradeButtonCommandParameter));
            }
        }

        public bool IsMoneyEnough
        {
            get => isMoneyEnough;
            set
            {
                SetProperty(ref isMoneyEnough, value);
                RaisePropertyChanged(nameof(IsUpgradeButtonEnabled));
                RaisePropertyChanged(nameof(BuyButtonCommand));
            }
        }

        private bool changeActivationCommandParameter;
        #region Upgrade button

        private bool isMoneyEnough;

        public bool IsUpgradeButtonVisible
        {
            get => isUpgradeButtonVisible;

            set => SetProperty(ref isUpgradeButtonVisible, value);
        }

        public bool IsUpgradeButtonEnabled => IsMoneyEnough;

        public ICommand UpgradeButtonCommand => ChangeActivationCommand;

        public object UpgradeButtonCommandParameter =>
            ChangeActivationCommandParameter;

        private bool isUpgradeButtonVisible;
        #endregion

        #region StartDemo button
        public bool IsStartDemoButtonVisible
        {
            get => isStartDemoButtonVisible;

            set => SetProperty(ref isStartDemoButtonVisible, value);
        }

        public bool IsStartDemoButtonEnabled
        {
            get => isStartDemoButtonEnabled;

            set => SetProperty(ref isStartDemoButtonEnabled, value);
        }

        public ICommand StartDemoButtonCommand => ServiceCommands.StartDemoPeriodCommand;

        private bool isStartDemoButtonVisible;
        private bool isStartDemoButtonEnabled;
        #endregion

        #region Buy button
        public bool IsBuyButtonVisible
        {
            get => isBuyButtonVisible;

            set => SetProperty(ref isBuyButtonVisible, value);
        }

        public bool IsBuyButtonEnabled => true;

        /// <summary>
        /// When the balance falls short, the buy button opens the purchase confirmation instead of
        /// running the activation command; the IsMoneyEnough setter announces this switch.
        /// </summary>
        public ICommand BuyButtonCommand => !IsMoneyEnough ? ServiceCommands.OpenPurchaseConfirmationCommand : ChangeActivationCommand;

        public object BuyButtonCommandParameter => ChangeActivationCommandParameter;

        private bool isBuyButtonVisible;
        #endregion

        #region Revert button
        public bool IsRevertButtonVisible
        {
            get => isRevertButtonVisible;

            set => SetProperty(ref isRevertButtonVisible, value);
        }

        public ICommand RevertButtonCommand => ChangeActivationCommand;

        public object RevertButtonCommandParameter => ChangeActivationCommandParameter;

        private bool isRevertButtonVisible;
        #endregion

        private bool isRealUser;

    }
}
