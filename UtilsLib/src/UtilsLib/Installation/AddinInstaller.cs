using System.Collections.Generic;
using System.Linq;
using Autodesk.RevitAddIns;

namespace UtilsLib.Installation
{
    public class AddinInstaller
    {
        public static AddinInstaller Instance { get; } = new AddinInstaller();

        /// <summary>
        /// The years of the installed Revits, for example "2021".
        /// </summary>
        public List<string> GetInstalledRevits() =>
            RevitProductUtility.GetAllInstalledRevitProducts().Select(product => ((int)product.Version).ToString()).ToList();
    }
}
