// Stand-in for TaldaTor.Toolbox, the maker's helper library, which can't be had here.
// Only the members this project calls: SHA-256 and MD5 as lower-case hex, dotted version
// comparison, DPAPI through ProtectedData with no entropy, and Apply.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TaldaTor.Toolbox
{
    public static class Hashing
    {
        public static string GetSHA256(string text)
        {
            using (var sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        public static string GetMD5(FileInfo file)
        {
            using (var md5 = MD5.Create())
            using (var stream = file.OpenRead())
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }

        private static string ToHex(byte[] hash) => string.Concat(hash.Select(b => b.ToString("x2")));
    }

    public class Version : IComparable<Version>
    {
        private readonly int[] parts;

        public Version(string version)
        {
            parts = version.Split('.').Select(int.Parse).ToArray();
        }

        /// <summary>
        /// Compares part by part; a missing part counts as 0, so "1.9" equals "1.9.0".
        /// </summary>
        public int CompareTo(Version other)
        {
            for (int i = 0; i < Math.Max(parts.Length, other.parts.Length); i++)
            {
                int compared = (i < parts.Length ? parts[i] : 0).CompareTo(i < other.parts.Length ? other.parts[i] : 0);
                if (compared != 0)
                {
                    return compared;
                }
            }
            return 0;
        }

        public override string ToString() => string.Join(".", parts);
    }

    public class WinCryptoWrapper
    {
        private readonly DataProtectionScope scope;

        public WinCryptoWrapper(DataProtectionScope scope)
        {
            this.scope = scope;
        }

        public byte[] Encrypt(string text, Encoding encoding) =>
            ProtectedData.Protect(encoding.GetBytes(text), null, scope);

        public string DecryptString(byte[] data, Encoding encoding) =>
            encoding.GetString(ProtectedData.Unprotect(data, null, scope));
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action on the object and hands the same object back.
        /// </summary>
        public static T Apply<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }
    }
}
