using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Installation;

namespace LicenseManagerUI.Helpers
{
    /// <summary>
    /// What the user's add-in statuses say about one add-in of the catalogue.
    /// </summary>
    internal static class AddinInfoRules
    {
        private static AddinStatus StatusOf(AddinInfo addin, List<AddinStatus> statuses) => statuses?.FirstOrDefault(it => it.AddinId == addin.Id);

        /// <summary>
        /// The newest of the versions the status lists by id; null when none is bought.
        /// </summary>
        public static VersionInfo GetPurchasedVersion(this AddinInfo addin, List<AddinStatus> statuses)
        {
            var purchased = StatusOf(addin, statuses)?.Versions;
            return purchased == null ? null : addin.Versions.Where(it => purchased.Contains(it.Id)).OrderBy(it => it).LastOrDefault();
        }

        public static VersionInfo GetMostExpensiveVersion(this AddinInfo addin) => addin.Versions.OrderBy(it => it.Cost).Last();

        public static DateTime? GetDemoExpirationDate(this AddinInfo addin, List<AddinStatus> statuses) => StatusOf(addin, statuses)?.DemoPeriodEnd;

        /// <summary>
        /// A demo counts as started while its end is still ahead.
        /// </summary>
        public static bool CheckDemo(this AddinInfo addin, List<AddinStatus> statuses) => addin.GetDemoExpirationDate(statuses) > DateTime.Now;

        public static bool CheckOwned(this AddinInfo addin, List<AddinStatus> statuses) =>
            StatusOf(addin, statuses)?.Versions?.Count > 0 || addin.CheckDemo(statuses);

        /// <summary>
        /// One item for each installed Revit that a version of the add-in supports. Test versions
        /// are offered to testers only. The selected version is the purchased one, else the
        /// installed one, else the newest.
        /// </summary>
        public static void UpdateVersionsByRevit(this AddinInfo addin, ref ObservableCollection<VersionConfigItem> versionList)
        {
            versionList = versionList ?? new ObservableCollection<VersionConfigItem>();
            versionList.Clear();
            var purchased = addin.GetPurchasedVersion(User.Instance.AddinStatuses);

            foreach (var revit in User.Instance.InstalledRevits ?? new List<string>())
            {
                RevitVersionInfo ForRevit(VersionInfo version) => version.Versions.FirstOrDefault(it => it.RevitVersion == revit);

                var available = addin.Versions.Where(it => ForRevit(it) != null && (!it.Test || User.Instance.Testing)).OrderBy(it => it).ToList();
                if (available.Count == 0)
                {
                    continue;
                }
                var installed = available.LastOrDefault(it => MsiInstaller.IsInstalled(ForRevit(it).ProductCode));
                var selected = available.Contains(purchased) ? purchased : installed ?? available.Last();
                versionList.Add(new VersionConfigItem
                {
                    RevitVersion = ForRevit(selected),
                    InstalledVersion = installed,
                    AvailableVersions = available,
                    SelectedVersion = selected
                });
            }
        }
    }
}
