/*
 * Compile-time constant "1.7.0" built from its parts, so attributes can use it.
 */
using System;

namespace TaldaTor.LicenseManager.Utils
{
    class Version
    {
        const string Major = "1";
        const string Minor = "7";
        const string Build = "0";
        public const string AssemblyVersion = Major + "." + Minor + "." + Build;
    }
}
