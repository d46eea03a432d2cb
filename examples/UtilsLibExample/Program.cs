// The short example of UtilsLib: logs a line, prints the user name, the SHA-256 of the hardware
// fingerprint and an object serialized for the cache.
using System;
using TaldaTor.Toolbox;
using UtilsLib.Core;
using UtilsLib.Core.Logging;

namespace UtilsLibExample
{
    internal class Program
    {
        private class CachedEntry
        {
            private readonly string owner;
            public DateTime Saved = DateTime.Now;

            public CachedEntry(string owner)
            {
                this.owner = owner;
            }
        }

        private static void Main()
        {
            string userName = SensitiveData.GetCurrentUserName();
            Logger.WriteLine("UtilsLib example started by " + userName);

            Console.WriteLine("User name: " + userName);
            Console.WriteLine("Hardware info: " + SensitiveData.GetUniqueHardwareInfo());
            Console.WriteLine("Hardware id (SHA-256): " + Hashing.GetSHA256(SensitiveData.GetUniqueHardwareInfo()));
            Console.WriteLine("Service identifier: " + SensitiveData.GetServiceIdentifier("1.7.0"));
            Console.WriteLine("Cache form: " + Serialization.Serialize(new CachedEntry(userName), Serialization.SerializationTargets.Cache));
        }
    }
}
