/*
 * Supplies the cost, demo-day and visibility values shown next to the purchase buttons. The second
 * constructor copies each one from an Addin property through BindProperties. The parameterless
 * constructor binds nothing and leaves every value at its default.
 */
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.WPF;

namespace LicenseManagerUI.ViewModels.AddinWindowBlocks
{
    internal class PurchaseInfoViewModel : ViewModelBase
    {
        public PurchaseInfoViewModel()
        {
            
        }
        public PurchaseInfoViewModel(Addin addin)
        {
            BindProperties(addin, nameof(Addin.LatestVersionCost), nameof(UpgradeCostLabelContent));
            BindProperties(addin, nameof(Addin.IsPurchased), nameof(IsRevertCostLabelVisible));
            // The purchase and revert cost labels take opposite sides of IsPurchased.
            BindProperties(addin, nameof(Addin.IsPurchased), nameof(IsPurchaseCostLabelVisible), it => !(bool) it, null);
            BindProperties(addin, nameof(Addin.IsUpgradeAvailable), nameof(IsUpgradeCostLabelVisible));
            BindProperties(addin, nameof(Addin.IsDemoStarted), nameof(IsDemoPeriodLabelVisible));
            // With nothing owned, OwnedVersion is null, so the revert cost falls back to 0.
            BindProperties(addin, nameof(Addin.OwnedVersion), nameof(RevertCostLabelContent), it => (uint) ((it as VersionInfo)?.Cost ?? 0), null);
            // Receives -1 when Addin has no demo end date; otherwise it is a day count truncated
            // toward zero.
            BindProperties(addin, nameof(Addin.DaysToDemoExpire), nameof(DemoPeriodLabelContent));
        }

        public int DemoPeriodLabelContent
        {
            get => demoPeriodLabelContent;
            set => SetProperty(ref demoPeriodLabelContent, value);
        }

        /// <summary>
        /// Holds Addin.LatestVersionCost: the top version cost, minus the owned cost once
        /// purchased.
        /// </summary>
        public long UpgradeCostLabelContent
        {
            get => upgradeCostLabelContent;
            set
            {
                SetProperty(ref upgradeCostLabelContent, value); 
                // PurchaseCostLabelContent only mirrors this value, so its notice is raised with
                // every change.
                RaisePropertyChanged(nameof(PurchaseCostLabelContent));
            }
        }

        public uint RevertCostLabelContent
        {
            get => revertCostLabelContent;

            set => SetProperty(ref revertCostLabelContent, value);
        }

        public long PurchaseCostLabelContent => UpgradeCostLabelContent;

        public bool IsDemoPeriodLabelVisible
        {
            get => isDemoPeriodLabelVisible;

            set => SetProperty(ref isDemoPeriodLabelVisible, value);
        }

        public bool IsUpgradeCostLabelVisible
        {
            get => isUpgradeCostLabelVisible; 

            set => SetProperty(ref isUpgradeCostLabelVisible, value);
        }

        public bool IsPurchaseCostLabelVisible
        {
            get => isPurchaseCostLabelVisible;

            set => SetProperty(ref isPurchaseCostLabelVisible, value);
        }

        public bool IsRevertCostLabelVisible
        {
            get => isRevertCostLabelVisible;

            set => SetProperty(ref isRevertCostLabelVisible, value);
        }

        private long upgradeCostLabelContent;
        private uint revertCostLabelContent;
        private int demoPeriodLabelContent;
        private bool isDemoPeriodLabelVisible;
        private bool isUpgradeCostLabelVisible;
        private bool isPurchaseCostLabelVisible;
        private bool isRevertCostLabelVisible;
    }
}
