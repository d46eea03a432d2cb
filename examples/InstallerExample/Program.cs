// The short example of RevitAddinInstaller, doing installutil's part, which Mono's installutil
// leaves out: it loads the installer assembly, makes each [RunInstaller(true)] class, sets its
// Context with /assemblypath= and calls OnAfterInstall ("install") or OnBeforeUninstall ("uninstall").
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallerExample
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            bool install = args.FirstOrDefault() != "uninstall";
            string assemblyPath = args.Length > 1 ? Path.GetFullPath(args[1])
                : Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "RevitAddinInstaller.dll");
            var assembly = Assembly.LoadFrom(assemblyPath);

            foreach (var type in assembly.GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t) && t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true))
            {
                var installer = (Installer)Activator.CreateInstance(type);
                // Mono's InstallContext does not parse its command line, so the parameter is set as
                // installutil's parsing of /assemblypath= would set it.
                installer.Context = new InstallContext(null, new[] { "/assemblypath=" + assemblyPath });
                installer.Context.Parameters["assemblypath"] = assemblyPath;
                string hook = install ? "OnAfterInstall" : "OnBeforeUninstall";
                typeof(Installer).GetMethod(hook, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { new Hashtable() });
                Console.WriteLine($"{type.FullName}.{hook} done.");
            }
            return 0;
        }
    }
}
