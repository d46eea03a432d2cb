/*
 * Builds identity strings for the current Windows machine and user. One is a hardware fingerprint
 * taken from WMI queries, and one is a version tag stamped with today's date. The account name is
 * tried from security credentials, then environment values, then WMI. It returns the first
 * non-empty result in domain/user form with forward slashes.
 */
using System;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Text;

namespace UtilsLib.Core
{
    public static class SensitiveData
    {
        /// <summary>
        /// Values are joined with no separators in a fixed order: processors, then BIOS, then
        /// baseboards. Reordering any Append changes the fingerprint for every machine. Properties
        /// that come back null add nothing.
        /// </summary>
        public static string GetUniqueHardwareInfo()
        {
            StringBuilder computerInfo = new StringBuilder();

            using ManagementObjectSearcher processorSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
            using ManagementObjectCollection processors = processorSearcher.Get();

            // Every processor instance contributes its values, so a multi-socket machine yields a
            // longer string.
            foreach (ManagementObject processor in processors)
            {
                computerInfo.Append(processor["NumberOfCores"]);
                computerInfo.Append(processor["ProcessorId"]);
                computerInfo.Append(processor["Name"]);
                computerInfo.Append(processor["SocketDesignation"]);
            }

            using ManagementObjectSearcher biosSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");
            using ManagementObjectCollection bioses = biosSearcher.Get();

            foreach (ManagementObject share in bioses)
            {
                computerInfo.Append(share["Manufacturer"]);
                computerInfo.Append(share["Name"]);
                computerInfo.Append(share["Version"]);
            }

            using ManagementObjectSearcher baseBoardSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");
            using ManagementObjectCollection baseBoards = baseBoardSearcher.Get();

            foreach (ManagementObject share in baseBoards)
            {
                computerInfo.Append(share["Product"]);
            }

            return computerInfo.ToString();
        }

        /// <summary>
        /// The local date is formatted as dd.MM.yyyy, so the identifier changes at local midnight
        /// even when the version stays the same.
        /// </summary>
        public static string GetServiceIdentifier(string version) =>
            $"{version}#{DateTime.Now:dd.MM.yyyy}";

        public static string GetCurrentUserName()
        {
            // Each later source is tried only when the one before returns null or empty.
            string userName = GetUserNameFromSecurityCredentials();
            if (!string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            userName = GetUserNameFromEnvironment();
            if (!string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            userName = GetUserNameFromRegister();
            if (!string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            throw new NotSupportedException("Getting current user name is impossible on current machine.");
        }

        private static string GetUserNameFromSecurityCredentials()
        {
            using WindowsIdentity identity = WindowsIdentity.GetCurrent();
            string name = identity.Name;
            return name.Replace('\\', '/');
        }

        private static string GetUserNameFromEnvironment()
        {
            return Environment.UserDomainName + "/" + Environment.UserName;
        }

        private static string GetUserNameFromRegister()
        {
            using ManagementObjectSearcher usernameSearcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
            using ManagementObjectCollection systems = usernameSearcher.Get();
            // Only the first computer-system instance is read. A null UserName passes through as
            // null, so the caller moves on.
            string userName = (string)systems.Cast<ManagementBaseObject>().FirstOrDefault()?["UserName"];
            return userName?.Replace('\\', '/');
        }
    }
}
