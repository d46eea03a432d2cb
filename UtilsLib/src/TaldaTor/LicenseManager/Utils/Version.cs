/*
 * Holds the library's assembly version, composed from major, minor and build parts.
 */
namespace TaldaTor.LicenseManager.Utils
{
    internal class Version
    {
        private const string Major = "1";
        private const string Minor = "7";
        private const string Build = "0";

        public const string AssemblyVersion = Major + "." + Minor + "." + Build;
    }
}
