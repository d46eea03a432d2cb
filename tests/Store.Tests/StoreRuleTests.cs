/*
 * Checks the store's rules for an add-in's versions: which one a user bought, whether a demo
 * counts as ownership, and how the per-year list of selectable versions is built from the
 * installed years, the user's purchases and the Testing switch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LicenseManagerUI.Helpers;
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using Xunit;

namespace Store.Tests
{
    public class AddinInfoRuleTests
    {
        private static VersionInfo Version(string id, string version, uint cost, bool test, params string[] revits) => new VersionInfo
        {
            Id = id, Version = version, Cost = cost, Test = test,
            Versions = revits.Select(r => new RevitVersionInfo { RevitVersion = r, ProductCode = Guid.NewGuid().ToString(), LinkToDownload = $"http://127.0.0.1/{id}-{r}.msi" }).ToList()
        };

        /// <summary>
        /// Listed unsorted; 1.10 and 1.9 check numeric ordering, and 14 is a test build.
        /// </summary>
        private readonly AddinInfo addin = new AddinInfo
        {
            Id = "1",
            Versions = new List<VersionInfo>
            {
                Version("11", "1.0", 100, false, "2019", "2020"),
                Version("13", "1.10", 150, false, "2021"),
                Version("12", "1.9", 300, false, "2020"),
                Version("14", "2.0", 50, true, "2020")
            }
        };

        [Fact]
        public void OwnershipPurchaseAndDemoFollowTheStatuses()
        {
            var bought = new List<AddinStatus> { new AddinStatus { AddinId = "1", Versions = new List<string> { "11", "12" } } };
            // Of the owned 1.0 and 1.9, the higher version is returned.
            Assert.Equal("1.9", addin.GetPurchasedVersion(bought).Version);
            Assert.True(addin.CheckOwned(bought));
            Assert.False(addin.CheckDemo(bought));
            Assert.Null(addin.GetPurchasedVersion(new List<AddinStatus> { new AddinStatus { AddinId = "2", Versions = new List<string> { "11" } } }));
            // Highest Cost wins: 12 at 300 beats 13 at 150, 11 at 100 and the test build 14 at 50.
            Assert.Equal("12", addin.GetMostExpensiveVersion().Id);

            var demo = new List<AddinStatus> { new AddinStatus { AddinId = "1", Versions = new List<string>(), DemoPeriodEnd = DateTime.Now.AddDays(3) } };
            Assert.True(addin.CheckDemo(demo));
            // A running demo counts as ownership even with no versions bought; once its end has
            // passed it counts as neither.
            Assert.True(addin.CheckOwned(demo));
            var expired = new List<AddinStatus> { new AddinStatus { AddinId = "1", Versions = new List<string>(), DemoPeriodEnd = DateTime.Now.AddDays(-1) } };
            Assert.False(addin.CheckDemo(expired));
            Assert.False(addin.CheckOwned(expired));
            Assert.False(addin.CheckOwned(null));
        }

        [Fact]
        public void VersionListHasOneItemPerSupportedRevit()
        {
            // User.Instance is a shared singleton, so the fact sets every field the list depends
            // on.
            User.Instance.InstalledRevits = new List<string> { "2018", "2020", "2021" };
            User.Instance.AddinStatuses = new List<AddinStatus> { new AddinStatus { AddinId = "1", Versions = new List<string> { "11" } } };
            User.Instance.Testing = false;
            ObservableCollection<VersionConfigItem> list = null;

            addin.UpdateVersionsByRevit(ref list);
            // 2018 has no version and 2019 is not installed, so only 2020 and 2021 get a row.
            Assert.Equal(new[] { "2020", "2021" }, list.Select(it => it.RevitVersion.RevitVersion));
            // Version 14 also supports 2020 but is left out while Testing is false.
            Assert.Equal(new[] { "1.0", "1.9" }, list[0].AvailableVersions.Select(it => it.Version));
            // The owned 11 is chosen over the higher 12.
            Assert.Equal("11", list[0].SelectedVersion.Id);
            Assert.Equal("http://127.0.0.1/11-2020.msi", list[0].DownloadLink);
            Assert.Equal("13", list[1].SelectedVersion.Id);
            Assert.Null(list[1].InstalledVersion);
            Assert.False(list[1].RequireUninstall);

            list[0].SelectedVersion = list[0].AvailableVersions[1];
            Assert.Equal("http://127.0.0.1/12-2020.msi", list[0].DownloadLink);

            User.Instance.Testing = true;
            var same = list;
            // Called again with an existing list, the method keeps the same collection and
            // refreshes its rows; with Testing on, 2.0 joins the 2020 choices.
            addin.UpdateVersionsByRevit(ref list);
            Assert.Same(same, list);
            Assert.Equal(new[] { "1.0", "1.9", "2.0" }, list[0].AvailableVersions.Select(it => it.Version));
        }
    }
}
