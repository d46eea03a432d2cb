/*
 * Runs msiexec to install or remove MSI packages without a user interface or a reboot, and checks
 * the registry's uninstall keys to tell whether a product code is installed. Each msiexec call
 * blocks until the process exits.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace UtilsLib.Installation
{
    public static class MsiInstaller
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public static void InstallMsi(string path) => RunMsiexec($"/I \"{path}\" /QN /norestart");

        /// <summary>
        /// A null or empty product code uninstalls nothing.
        /// </summary>
        public static void UninstallViaProductGuid(string productCode)
        {
            if (!string.IsNullOrWhiteSpace(productCode))
            {
                RunMsiexec($"/X {ToRegistryName(productCode)} /QN /norestart");
            }
        }

        /// <summary>
        /// An installed MSI product has its code as a key under Windows' uninstall list.
        /// </summary>
        public static bool IsInstalled(string productCode)
        {
            // A code that is not a GUID gives false here. UninstallViaProductGuid checks only for
            // whitespace, so for such a code new Guid throws FormatException there.
            if (!Guid.TryParse(productCode, out _)) return false;
            using (var key = Registry.LocalMachine.OpenSubKey(UninstallKey + ToRegistryName(productCode)))
            using (var wowKey = Registry.LocalMachine.OpenSubKey(UninstallKey.Replace("SOFTWARE", @"SOFTWARE\WOW6432Node") + ToRegistryName(productCode)))
            {
                return key != null || wowKey != null;
            }
        }

        /// <summary>
        /// Registry key names use the braced, upper-case form: 0a1b2c3d-0000-0000-0000-00000000000f
        /// becomes {0A1B2C3D-0000-0000-0000-00000000000F}.
        /// </summary>
        private static string ToRegistryName(string productCode) => new Guid(productCode).ToString("B").ToUpperInvariant();

        private static void RunMsiexec(string arguments)
        {
            using (var process = Process.Start("msiexec.exe", arguments))
            {
                process.WaitForExit();
            }
        }
    }
}
