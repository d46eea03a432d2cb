/*
 * Exposes the add-in currently chosen by name as bindable state. Setting CurrentAddinName looks up
 * the AddinInfo in User.Instance.AvailableAddins and raises change notices for every derived
 * property. All other properties are computed on each read from that AddinInfo and
 * User.Instance.AddinStatuses. Each Addin listens to the User singleton, so replacing
 * AddinStatuses re-announces the ownership and demo properties. Reading them before
 * CurrentAddinName is set dereferences a null CurrentAddinInfo.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using LicenseManagerUI.Helpers;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.WPF;

namespace LicenseManagerUI.Models
{
    internal class Addin : ModelBase<Addin>
    {
        public Addin()
        {
            User.Instance.PropertyChanged += StatusesChanged;
        }

        /// <summary>
        /// Only a new AddinStatuses value reaches this handler: SetProperty raises nothing when the
        /// same list instance is assigned again, so editing that list in place sends no notices.
        /// </summary>
        private void StatusesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(User.AddinStatuses)) return;
            {
                RaisePropertyChanged(nameof(OwnedVersion));
                RaisePropertyChanged(nameof(IsOwned));
                RaisePropertyChanged(nameof(IsDemoStarted));
                RaisePropertyChanged(nameof(IsDemoAvailable));
                RaisePropertyChanged(nameof(IsPurchased));
                RaisePropertyChanged(nameof(DemoPeriodEnd));
                RaisePropertyChanged(nameof(DaysToDemoExpire));
                RaisePropertyChanged(nameof(IsDemoExpired));
                RaisePropertyChanged(nameof(IsCanDemoStarted));
                RaisePropertyChanged(nameof(IsUpgradeAvailable));
            }
        }

        public AddinInfo CurrentAddinInfo => currentAddinInfo;

        public string CurrentAddinName
        {
            get => CurrentAddinInfo?.Name;

            set
            {
                // The value must equal the Name of one AvailableAddins entry. With no match, First
                // throws InvalidOperationException before the assignment, so the current add-in
                // stays unchanged.
                currentAddinInfo =
                    User.Instance.AvailableAddins.First(it => it.Name == value);
                RaisePropertyChanged(nameof(CurrentAddinInfo));
                RaisePropertyChanged(nameof(OwnedVersion));
                RaisePropertyChanged(nameof(LatestVersion));
                RaisePropertyChanged(nameof(VersionList));
                RaisePropertyChanged(nameof(AddinDescription));
                RaisePropertyChanged(nameof(LatestVersionCost));
                RaisePropertyChanged(nameof(IsOwned));
                RaisePropertyChanged(nameof(IsDemoStarted));
                RaisePropertyChanged(nameof(IsDemoAvailable));
                RaisePropertyChanged(nameof(IsPurchased));
                RaisePropertyChanged(nameof(DemoPeriodEnd));
                RaisePropertyChanged(nameof(DaysToDemoExpire));
                RaisePropertyChanged(nameof(IsDemoExpired));
                RaisePropertyChanged(nameof(IsCanDemoStarted));
                RaisePropertyChanged(nameof(IsUpgradeAvailable));
            }
        }

        public VersionInfo OwnedVersion => CurrentAddinInfo.GetPurchasedVersion(User.Instance.AddinStatuses);

        public VersionInfo LatestVersion => CurrentAddinInfo.Versions.Last();

        public Uri AddinDescription => new Uri(CurrentAddinInfo.LinkToDescription);

        /// <summary>
        /// Cost of the most expensive version, less the owned version's cost once purchased. A top
        /// cost of 300 with 100 owned gives 200; with nothing purchased it gives 300.
        /// </summary>
        public long LatestVersionCost => (uint) ((int) CurrentAddinInfo.GetMostExpensiveVersion().Cost - (IsPurchased ? (int) OwnedVersion.Cost : 0));

        public bool IsUpgradeAvailable => IsPurchased && LatestVersionCost > OwnedVersion.Cost;

        public bool IsPurchased => IsOwned && !IsDemoStarted;

        public bool IsOwned => CurrentAddinInfo.CheckOwned(User.Instance.AddinStatuses);

        public bool IsDemoStarted => CurrentAddinInfo.CheckDemo(User.Instance.AddinStatuses);

        public bool IsDemoAvailable => CurrentAddinInfo.DemoPeriod > 0 && CurrentAddinInfo.DemoPeriod != null;

        /// <summary>
        /// The bool cast runs only after IsDemoAvailable is true, when IsDemoExpired yields a value
        /// rather than null.
        /// </summary>
        public bool IsCanDemoStarted => !IsDemoStarted && IsDemoAvailable && !(bool) IsDemoExpired;

        public bool? IsDemoExpired => !IsDemoAvailable ? (bool?) null : DemoPeriodEnd < DateTime.Now;

        public DateTime? DemoPeriodEnd => CurrentAddinInfo.GetDemoExpirationDate(User.Instance.AddinStatuses);

        /// <summary>
        /// TimeSpan.Days truncates toward zero: 1.5 days left gives 1, half a day past the end
        /// gives 0, and -1 means there is no end date.
        /// </summary>
        public int DaysToDemoExpire => DemoPeriodEnd != null
            ? (((DateTime) DemoPeriodEnd) - DateTime.Now).Days
            : -1;

        public ObservableCollection<VersionConfigItem> VersionList
        {
            get
            {
                // The field is passed by ref so the call can create or replace the collection; the
                // getter returns whatever instance it left there.
                CurrentAddinInfo.UpdateVersionsByRevit(ref versionList);
                return versionList;
            }
        }

        private AddinInfo currentAddinInfo;
        private ObservableCollection<VersionConfigItem> versionList;
    }
}
