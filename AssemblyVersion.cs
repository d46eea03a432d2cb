// Compiled into each part that has its own TaldaTor.LicenseManager.Utils.Version.
[assembly: System.Reflection.AssemblyVersion(TaldaTor.LicenseManager.Utils.Version.AssemblyVersion)]
