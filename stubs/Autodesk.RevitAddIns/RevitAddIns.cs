// Stand-in for Revit's add-in utility library (Autodesk.RevitAddIns), which comes with Revit and
// can't be had here. The installed Revits are the year-named folders under one folder, named by the
// REVIT_ADDINS_FOLDER environment variable (else ProgramData's Autodesk/Revit/Addins); each such
// folder is that Revit's all-users add-in folder, and manifests are written there as XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.RevitAddIns
{
    /// <summary>
    /// Each member's value is its year, so any year found on disk converts to a version.
    /// </summary>
    public enum RevitVersion
    {
        Unknown = 0,
        Revit2015 = 2015,
        Revit2016 = 2016,
        Revit2017 = 2017,
        Revit2018 = 2018,
        Revit2019 = 2019,
        Revit2020 = 2020,
        Revit2021 = 2021,
        Revit2022 = 2022,
        Revit2023 = 2023,
        Revit2024 = 2024,
        Revit2025 = 2025
    }

    public class RevitProduct
    {
        public RevitVersion Version { get; internal set; }
        public string AllUsersAddInFolder { get; internal set; }
    }

    public static class RevitProductUtility
    {
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            string root = Environment.GetEnvironmentVariable("REVIT_ADDINS_FOLDER")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins");
            if (!Directory.Exists(root))
            {
                return new List<RevitProduct>();
            }
            return Directory.GetDirectories(root)
                .Where(folder => Path.GetFileName(folder).Length == 4 && int.TryParse(Path.GetFileName(folder), out _))
                .Select(folder => new RevitProduct { Version = (RevitVersion)int.Parse(Path.GetFileName(folder)), AllUsersAddInFolder = folder })
                .ToList();
        }
    }

    public class RevitAddInApplication
    {
        public RevitAddInApplication(string name, string assembly, Guid addInId, string fullClassName, string vendorId)
        {
            Name = name;
            Assembly = assembly;
            AddInId = addInId;
            FullClassName = fullClassName;
            VendorId = vendorId;
        }

        public string Name { get; }
        public string Assembly { get; }
        public Guid AddInId { get; }
        public string FullClassName { get; }
        public string VendorId { get; }
    }

    public class RevitAddInManifest
    {
        public List<RevitAddInApplication> AddInApplications { get; } = new List<RevitAddInApplication>();

        public void SaveAs(string fileName)
        {
            new XDocument(new XElement("RevitAddIns", AddInApplications.Select(application => new XElement("AddIn",
                new XAttribute("Type", "Application"),
                new XElement("Name", application.Name),
                new XElement("Assembly", application.Assembly),
                new XElement("AddInId", application.AddInId.ToString().ToUpperInvariant()),
                new XElement("FullClassName", application.FullClassName),
                new XElement("VendorId", application.VendorId))))).Save(fileName);
        }
    }
}
