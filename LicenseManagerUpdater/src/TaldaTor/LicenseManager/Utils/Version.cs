/*
 * Holds the assembly version 1.9.1 as a compile-time constant built from its three parts.
 */
using System;

namespace TaldaTor.LicenseManager.Utils
{
    internal class Version
    {
        private const string Major = "1";
        private const string Minor = "9";
        private const string Build = "1";
        
        public const string AssemblyVersion = Major + "." + Minor + "." + Build;
    }
}
