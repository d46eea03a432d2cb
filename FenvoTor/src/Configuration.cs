/*
 * Shared constants for the service: its registered name, file names, and the periods for watching,
 * token renewal and offline license lifetime.
 */
using System;

namespace FenvoTor
{
    class Configuration
    {
        public const string ServiceName = "TaldaTorLicenseManagerService";
        public const string CacheFileName = "misc.kup";
        public const string LogFileName = "log.txt";
        public const string ConfigFile = "LicenseManager.config";

        public static readonly TimeSpan WatchingPeriod = TimeSpan.FromMinutes(15);
        public static readonly TimeSpan TokenUpdatePeriod = TimeSpan.FromDays(7);
        /// <summary>
        /// Added to DateTime.Now when a License is built, which sets its expiry.
        /// </summary>
        public static readonly TimeSpan TimeWithoutConnection = TimeSpan.FromDays(5);
    }
}
