/*
 * Runs the add-in installer's install and uninstall hooks against a temporary tree of year folders
 * and checks which manifests appear and which vanish.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tools.Tests
{
    public class RevitAddinInstallerTests
    {
        private class HostedInstaller : RevitAddinInstaller.RevitAddinInstaller
        {
            /// <summary>
            /// Fills the context's assemblypath parameter, from which the manifest's assembly path
            /// is derived.
            /// </summary>
            public HostedInstaller(string assemblyPath)
            {
                Context = new InstallContext();
                Context.Parameters["assemblypath"] = assemblyPath;
            }

            /// <summary>
            /// The protected hooks are called directly with an empty saved state.
            /// </summary>
            public void Install() => OnAfterInstall(new Hashtable());
            public void Uninstall() => OnBeforeUninstall(new Hashtable());
        }

        [Fact]
        public void ManifestsForRevit2017AndNewerComeAndGo()
        {
            string revits = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            foreach (var year in new[] { "2016", "2017", "2021" }) Directory.CreateDirectory(Path.Combine(revits, year));
            // The installer looks for its year folders under this variable.
            Environment.SetEnvironmentVariable("REVIT_ADDINS_FOLDER", revits);
            try
            {
                new HostedInstaller("/opt/product/RevitAddinInstaller.dll").Install();
                Assert.False(File.Exists(Path.Combine(revits, "2016", "TaldaTorLicenseManager.addin")));
                var manifest = XDocument.Load(Path.Combine(revits, "2021", "TaldaTorLicenseManager.addin"));
                // The manifest names RVTLicenseManager.dll in the same directory as the
                // installer's assembly.
                Assert.Equal("/opt/product/RVTLicenseManager.dll", manifest.Descendants("Assembly").Single().Value);

                // A year folder without a manifest is added before uninstall, which must still
                // succeed and leave no .addin file anywhere.
                Directory.CreateDirectory(Path.Combine(revits, "2022"));
                new HostedInstaller("/opt/product/RevitAddinInstaller.dll").Uninstall();
                Assert.Empty(Directory.GetFiles(revits, "*.addin", SearchOption.AllDirectories));
            }
            finally
            {
                Directory.Delete(revits, true);
            }
        }
    }
}
