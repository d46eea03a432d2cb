/*
 * Joins the three constant parts into the compile-time version string 1.9.1.
 */
namespace TaldaTor.LicenseManager.Utils
{
    class Version
    {
        const string Major = "1";
        const string Minor = "9";
        const string Build = "1";
        public const string AssemblyVersion = Major + "." + Minor + "." + Build;
    }
}
