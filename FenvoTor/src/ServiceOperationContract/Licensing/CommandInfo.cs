/*
 * Identifies a command by a GUID, a version string and a DLL hash, with value equality over all
 * three fields and a '%'-separated text form that the string constructor parses back. The round
 * trip holds only when Version and DllHash contain no '%'.
 */
using System;

namespace FenvoTor.ServiceOperationContract.Licensing
{
    [System.ComponentModel.TypeConverter(typeof(FenvoTor.ServiceOperationContract.Licensing.CommandInfoTypeConverter))]
    class CommandInfo: IEquatable<CommandInfo>
    {
        public readonly Guid Guid;
        public readonly string Version;
        public readonly string DllHash;

        /// <summary>
        /// Needs at least three '%'-separated parts: fewer throws IndexOutOfRangeException, extra
        /// parts are ignored, and an invalid first part makes Guid.Parse throw.
        /// </summary>
        public CommandInfo(string val)
        {
            var s = val.Split('%');
            Guid = Guid.Parse(s[0]);
            Version = s[1];
            DllHash = s[2];
        }
        public CommandInfo(Guid guid, string version, string dllHash)
        {
            Guid = guid;
            Version = version;
            DllHash = dllHash;
        }

        public (Guid, string, string) ToTuple()
        {
            return (Guid, Version, DllHash);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Treats null strings as 0, so it stays consistent with Equals over the same three
                // fields.
                return ((Guid.GetHashCode() * 397) ^ (Version != null ? Version.GetHashCode() : 0)) * 397 ^ (DllHash != null ? DllHash.GetHashCode() : 0);
            }
        }

        public bool Equals(CommandInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Guid.Equals(other.Guid) && string.Equals(Version, other.Version) && string.Equals(DllHash, other.DllHash);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Uses an exact type match, so an instance of a subclass never equals a base instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CommandInfo)obj);
        }

        public override string ToString()
        {
            // For example, version "1.2" and hash "ab" give "<guid>%1.2%ab".
            return $"{Guid}%{Version}%{DllHash}";
        }
    }
}
