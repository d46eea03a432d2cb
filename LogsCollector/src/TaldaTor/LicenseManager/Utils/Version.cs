/*
 * Joins three constant parts into the assembly version string "1.9.1" at compile time.
 */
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
