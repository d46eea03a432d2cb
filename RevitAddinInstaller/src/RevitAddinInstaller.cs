/*
 * Registers a Revit add-in manifest in the all-users add-in folder of each installed Revit product
 * from 2017 up, and removes it before uninstall. Both installer hooks call Init first, because it
 * sets dllPath from the installer's "assemblypath" parameter and each manifest points at that
 * path. Install tries every product, collects the failures and throws one InstallException listing
 * them, while uninstall ignores errors for each product. The error message box appears before the
 * exception is rethrown to the installer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Configuration.Install;
using System.IO;
using System.ComponentModel;
using Autodesk.RevitAddIns;
using System.Windows.Forms;

namespace RevitAddinInstaller
{
    [RunInstaller(true)]
    public class RevitAddinInstaller : Installer
    {
        /// <summary>
        /// Products older than this are left out by GetTargetRevitProducts.
        /// </summary>
        const RevitVersion minVersion = RevitVersion.Revit2017;
        const string dllName = "RVTLicenseManager.dll";
        const string addinName = "TaldaTorLicenseManager.addin";
        /// <summary>
        /// Every manifest written gets this same add-in id.
        /// </summary>
        readonly Guid addinGuid = new Guid("F840F26D-7397-4583-B8A9-54F8FBA07707");

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        string dllPath;

        IContainer components;

        public RevitAddinInstaller()
        {
            InitializeComponent();
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            try
            {
                base.OnAfterInstall(savedState);
                Init();
                CreateAddins();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occured while installing License Manager Revit addin:\n " + ex.Message);
                // A bare throw passes the original exception on to the installer after the user
                // has seen it.
                throw;
            }
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            try
            {
                base.OnBeforeUninstall(savedState);
                Init();
                DeleteAddins();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occured while uninstalling License Manager Revit addin:\n " + ex.Message);
                throw;
            }
        }

        void Init()
        {
            // With an assemblypath of X\Setup.dll, dllPath becomes X\RVTLicenseManager.dll.
            dllPath = Path.Combine(Path.GetDirectoryName(Context.Parameters["assemblypath"]), dllName);
        }

        void DeleteAddins()
        {
            var products = GetTargetRevitProducts();
            foreach(var product in products)
            {
                try
                {
                    // Errors are swallowed, so one product's failure does not stop removal from
                    // the others or block the uninstall.
                    DeleteAddin(product);
                }
                catch
                {
                    //ignore runtime exceptions
                }
            }
        }

        void DeleteAddin(RevitProduct revit)
        {
            var addinPath = GetAddinFullPath(revit);
            // If the manifest is already gone, nothing happens, and delete errors are ignored too.
            if (File.Exists(addinPath))
            {
                try
                {
                    File.Delete(addinPath);
                }
                catch { }
            }
        }

        void CreateAddins()
        {
            var products = GetTargetRevitProducts();
            var failures = new List<string>();
            foreach (var product in products)
            {
                // A failure for one copy doesn't stop the others; all of them are reported after.
                try
                {
                    CreateAddin(product);
                }
                catch (Exception ex)
                {
                    // Each entry pairs the product's version with its error message.
                    failures.Add(product.Version + ": " + ex.Message);
                }
            }
            if (failures.Any())
            {
                // Reached only after every product has been tried; the entries are joined one per
                // line.
                throw new InstallException(string.Join("\n", failures));
            }
        }

        void CreateAddin(RevitProduct revit)
        {
            var fileName = GetAddinFullPath(revit);
            // The manifest holds a single application entry that points at dllPath.
            var manifest = new RevitAddInManifest
            {
                AddInApplications = { GetAddinApplication() }
            };
            manifest.SaveAs(fileName);
        }

        string GetAddinFullPath(RevitProduct revit)
        {
            // Creation and deletion share this path, so uninstall finds exactly the file that
            // install wrote.
            return Path.Combine(revit.AllUsersAddInFolder, addinName);
        }

        RevitAddInApplication GetAddinApplication()
        {
            return new RevitAddInApplication("LicenseManager", dllPath, addinGuid, "RVTLicenseManager.Application", "KART");
        }

        IEnumerable<RevitProduct> GetTargetRevitProducts()
        {
            // Compares RevitVersion enum values, so Revit2016 is excluded while Revit2017 and
            // later are kept.
            return RevitProductUtility.GetAllInstalledRevitProducts().Where(i => i.Version >= minVersion);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            components = new Container();
        }
    }
}
