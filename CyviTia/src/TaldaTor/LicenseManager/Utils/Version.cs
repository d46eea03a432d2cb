/*
 * Holds the assembly version as one constant built from three parts.
 */
using System;

namespace TaldaTor.LicenseManager.Utils
{
    class Version
    {
        private const string Major = "1";
        private const string Minor = "7";
        private const string Build = "0";

        /// <summary>
        /// A compile-time constant joined with dots, so it reads 1.7.0.
        /// </summary>
        public const string AssemblyVersion = Major + "." + Minor + "." + Build;
    }
}
