// Stand-in for the Windows service control manager's ServiceController, which Mono leaves
// unimplemented. The services are those run by Mono's mono-service with -n:<service name>: they
// are found in /proc, stopped with SIGTERM as mono-service expects, and started again with the
// same command line from the folder they ran in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController
    {
        // Services seen running in this process, so that a stopped one can be listed and started.
        private static readonly Dictionary<string, ServiceController> known = new Dictionary<string, ServiceController>();

        private string[] arguments;
        private string folder;
        private int processId;

        private ServiceController(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }

        public ServiceControllerStatus Status => Directory.Exists("/proc/" + processId) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;

        public static ServiceController[] GetServices()
        {
            foreach (var process in Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(name => name.All(char.IsDigit)))
            {
                string[] commandLine;
                try
                {
                    commandLine = File.ReadAllText($"/proc/{process}/cmdline").Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                }
                catch (IOException)
                {
                    continue;
                }
                int serviceExe = Array.FindIndex(commandLine, part => part.EndsWith("mono-service.exe"));
                string name = commandLine.FirstOrDefault(part => part.StartsWith("-n:"))?.Substring(3);
                if (serviceExe < 0 || name == null)
                {
                    continue;
                }
                // mono-service runs in its -d: folder, so the start again names that folder in full.
                var readLink = Process.Start(new ProcessStartInfo("readlink", $"/proc/{process}/cwd") { UseShellExecute = false, RedirectStandardOutput = true });
                string folder = readLink.StandardOutput.ReadToEnd().Trim();
                var service = known.TryGetValue(name, out var seen) ? seen : known[name] = new ServiceController(name);
                service.processId = int.Parse(process);
                service.folder = folder;
                service.arguments = commandLine.Skip(serviceExe + 1).Select(part => part.StartsWith("-d:") ? "-d:" + folder : part).ToArray();
            }
            return known.Values.ToArray();
        }

        public void Stop()
        {
            Process.Start("kill", processId.ToString()).WaitForExit();
        }

        public void Start()
        {
            Process.Start(new ProcessStartInfo("mono-service", string.Join(" ", arguments.Select(a => "\"" + a + "\""))) { UseShellExecute = false, WorkingDirectory = folder }).WaitForExit();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
            {
                Thread.Sleep(250);
                // A started service runs in a new process, which the next listing finds.
                GetServices();
            }
        }
    }
}
