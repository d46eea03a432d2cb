// Stand-in for WMI (System.Management), which Mono leaves unimplemented. It answers the four
// queries the project makes (Win32_Processor, Win32_BIOS, Win32_BaseBoard, Win32_ComputerSystem)
// from this machine's /proc/cpuinfo and /sys/class/dmi/id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// A property the object lacks gives null in this stub, unlike System.Management, which
        /// throws ManagementException.
        /// </summary>
        public object this[string propertyName] => properties.TryGetValue(propertyName, out var value) ? value : null;
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties) : base(properties) { }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count => objects.Count;

        public IEnumerator<ManagementObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // The answers are read into memory at once, so there is nothing to release.
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private const string DmiFolder = "/sys/class/dmi/id";
        private readonly string wmiClass;

        public ManagementObjectSearcher(string queryString) : this("root\\CIMV2", queryString) { }

        /// <summary>
        /// The scope is ignored and only the word after FROM is kept, so a SELECT list or WHERE
        /// clause does not narrow the result as it would in WMI; each class always returns its
        /// fixed properties.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            wmiClass = queryString.Split(' ').SkipWhile(word => !word.Equals("FROM", StringComparison.OrdinalIgnoreCase)).Skip(1).FirstOrDefault();
        }

        public void Dispose() { }

        public ManagementObjectCollection Get()
        {
            switch (wmiClass)
            {
                case "Win32_Processor":
                    return new ManagementObjectCollection(ReadProcessors());
                case "Win32_BIOS":
                    return One(("Manufacturer", Dmi("bios_vendor")), ("Name", Dmi("bios_version")), ("Version", Dmi("bios_version")));
                case "Win32_BaseBoard":
                    return One(("Product", Dmi("board_name")));
                case "Win32_ComputerSystem":
                    return One(("UserName", Environment.UserDomainName + "\\" + Environment.UserName));
                default:
                    throw new ManagementException("Invalid class " + wmiClass);
            }
        }

        private static ManagementObjectCollection One(params (string Name, object Value)[] properties) =>
            new ManagementObjectCollection(new List<ManagementObject> { new ManagementObject(properties.ToDictionary(p => p.Name, p => p.Value)) });

        private static string Dmi(string name)
        {
            string path = Path.Combine(DmiFolder, name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        /// <summary>
        /// One object per physical package ("physical id") of /proc/cpuinfo; the processor id is
        /// the CPUID signature built from family, model and stepping, as Windows reports it.
        /// </summary>
        private static List<ManagementObject> ReadProcessors()
        {
            var blocks = File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(block => block.Split('\n').Where(line => line.Contains(':'))
                    .GroupBy(line => line.Substring(0, line.IndexOf(':')).Trim())
                    .ToDictionary(g => g.Key, g => g.First().Substring(g.First().IndexOf(':') + 1).Trim()))
                .Where(block => block.ContainsKey("processor"));

            return blocks.GroupBy(block => Field(block, "physical id") ?? "0").Select(socket =>
            {
                var cpu = socket.First();
                int family = int.TryParse(Field(cpu, "cpu family"), out var f) ? f : 0;
                int model = int.TryParse(Field(cpu, "model"), out var m) ? m : 0;
                int stepping = int.TryParse(Field(cpu, "stepping"), out var s) ? s : 0;
                // Only the eight-digit CPUID signature is produced, while ProcessorId on Windows
                // has sixteen hex digits that also carry the feature flags.
                int signature = stepping | (model & 0xF) << 4 | Math.Min(family, 0xF) << 8 | (model >> 4) << 16 | Math.Max(family - 0xF, 0) << 20;

                return new ManagementObject(new Dictionary<string, object>
                {
                    ["NumberOfCores"] = uint.TryParse(Field(cpu, "cpu cores"), out var cores) ? cores : (uint)socket.Count(),
                    ["ProcessorId"] = signature.ToString("X8"),
                    ["Name"] = Field(cpu, "model name"),
                    ["SocketDesignation"] = "CPU" + socket.Key
                });
            }).ToList();
        }

        private static string Field(Dictionary<string, string> block, string name) => block.TryGetValue(name, out var value) ? value : null;
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }
}
