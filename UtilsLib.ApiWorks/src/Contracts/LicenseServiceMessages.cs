/*
 * Defines the messages exchanged with the license service and the endpoint table that
 * SendRequestAsync uses to reach it. Each MethodConfig names a URL, an HTTP verb and the
 * authorization kinds it accepts. A Request subclass supplies a JSON body or a query string built
 * from its public fields, and the answer text is parsed into an Answer<T> subclass. Replies carry
 * OperationStatus as bit flags, which IsStatus tests and ToStatusCode reduces to a single
 * StatusCode, while the version classes order add-in and Revit versions numerically.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using UtilsLib.Core;

namespace UtilsLib.ApiWorks.Contracts {
    public static class LicenseMethodsConfiguration {
        public const string LicenseServerApiPath = "/api/service/v3";
        /// <summary>
        /// Same lookup and fallback as the admin configuration; the leading '/' in each path below
        /// replaces any path given in the setting.
        /// </summary>
        public static Uri LicenseServerUrl = new Uri( ConfigurationManager.AppSettings["LicenseServerUrl"] ?? "https://license.example" );

        /// <summary>
        /// Listing Bearer together with None makes the token optional: SendRequestAsync sets the
        /// bearer header when a token is present and otherwise sends the request without one.
        /// </summary>
        public static MethodConfig ReleaseHardwareConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/unbind_hardware" ),
            HttpMethod.Post,
            AuthorizationType.Bearer, AuthorizationType.None );

        public static MethodConfig LicenseConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/license" ),
            HttpMethod.Post,
            AuthorizationType.Bearer, AuthorizationType.None );

        /// <summary>
        /// Sent with the token when there is one, so the server can tell a trial account from a
        /// real one.
        /// </summary>
        public static MethodConfig TrialConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/trial" ),
            HttpMethod.Get,
            AuthorizationType.Bearer, AuthorizationType.None );

        public static MethodConfig AddinStatusConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/addin_status" ),
            HttpMethod.Get,
            AuthorizationType.Bearer, AuthorizationType.None );

        public static MethodConfig AvailableAddinsConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/available_addins" ),
            HttpMethod.Get,
            AuthorizationType.Bearer, AuthorizationType.None );

        public static MethodConfig ChangeActivationConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/change_activation" ),
            HttpMethod.Post,
            AuthorizationType.Bearer, AuthorizationType.None );

        /// <summary>
        /// Only None is listed, so no Authorization header is sent to this endpoint even when a
        /// token is available.
        /// </summary>
        public static MethodConfig UpdateConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/update" ),
            HttpMethod.Get,
            AuthorizationType.None );

        public static MethodConfig CustomPropertiesConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/service/v3/addin_properties" ),
            HttpMethod.Post,
            AuthorizationType.Bearer, AuthorizationType.None );
    }

    public class AddinInfo {
        public string Id;
        public string Name;
        public string LinkToDescription;
        public List<Guid> ManifestCodes;
        public List<VersionInfo> Versions;
        public int? DemoPeriod;
    }

    public class AddinStatus {
        public string AddinId;
        public List<string> Versions;
        public DateTime? DemoPeriodEnd;
    }

    public class RevitVersionInfo : IComparable<RevitVersionInfo> {
        public string ProductCode;
        public string RevitVersion;
        public string LinkToDownload;

        public int CompareTo( RevitVersionInfo other ) {
            // Compares the Revit versions as whole numbers, so "2020" sorts after "2019"; if
            // either string isn't an integer, the two are treated as equal.
            if( int.TryParse( RevitVersion, out var thisVersion ) && int.TryParse( other.RevitVersion, out var otherVersion ) ) {
                return thisVersion.CompareTo( otherVersion );
            }
            return 0;
        }

        public override string ToString() {
            return RevitVersion;
        }
    }

    public class VersionInfo : IComparable<VersionInfo> {
        public string Id;
        public string Version;
        public uint Cost;
        public bool Test;
        public List<RevitVersionInfo> Versions;

        /// <summary>
        /// Compares dot-separated numeric parts left to right, for example "1.10" is greater than
        /// "1.9". Only the parts both versions have are walked, so "1.2" and "1.2.5" compare as equal.
        /// </summary>
        public int CompareTo( VersionInfo other ) {
            var thisVersions = Version.Split(new char[] { '.' });
            var otherVersions = other.Version.Split(new char[] { '.' });

            // Stops at the first differing part: "2.3.0" against "2.1.9" returns 1 at i = 1
            // without reading the last parts. int.Parse throws FormatException on a part such as
            // "2-beta", so each part that is compared must be an integer.
            for( int i = 0; i < Math.Min( thisVersions.Length, otherVersions.Length ); i++ ) {
                var thisValue = int.Parse( thisVersions[i] );
                var otherValue = int.Parse( otherVersions[i] );
                if( thisValue > otherValue ) {
                    return 1;
                }
                if( thisValue < otherValue ) {
                    return -1;
                }
            }

            return 0;
        }

        public override string ToString() {
            // A test version shows as, for example, "1.2 - test version".
            return Version + ( Test ? " - test version" : string.Empty);
        }
    }

    public abstract class Request {
        public string UserName;

        public string ToJson() {
            return Serialization.Serialize( this );
        }

        /// <summary>
        /// Escaped with Uri rather than HttpUtility: under Mono, HttpUtility's first use in a
        /// service's own AppDomain hides its .config from the settings read after it.
        /// </summary>
        public string ToQueryString() {
            // Reads the public fields of the runtime type, including UserName, skips null values
            // and escapes each value's ToString(), so UserName "a b" becomes "UserName=a%20b".
            // This is the text SendRequestAsync appends after '?' for GET endpoints.
            return string.Join( "&",
                GetType().GetFields()
                    .Where( field => field.GetValue( this ) != null )
                    .Select( field => field.Name + "=" + Uri.EscapeDataString( field.GetValue( this ).ToString() ) ) );
        }
    }

    public abstract class LicenseAnswer {
        public int OperationStatus;
        public List<ServerMessage> Messages;
        public Actions Action;

        /// <summary>
        /// A status of zero counts as Success. Otherwise the code matches when it shares any bit
        /// with OperationStatus, so a status of 6 matches codes valued 2 or 4 but not 1.
        /// </summary>
        public bool IsStatus( StatusCode code ) {
            if( code == StatusCode.Success && OperationStatus == 0 ) {
                return true;
            }
            return ( OperationStatus & (int)code ) != 0;
        }
    }

    public abstract class Answer<T> : LicenseAnswer {
        /// <summary>
        /// T is the concrete answer class, so GetLicenseAnswer.FromJson returns a GetLicenseAnswer
        /// holding the shared status fields and its own License.
        /// </summary>
        public static T FromJson( string json ) {
            return Serialization.Deserialize<T>( json );
        }
    }

    public static class StatusCodeExtensions {
        public static StatusCode ToStatusCode( this int operationStatus ) {
            // An exact match on Success wins first. Otherwise Enum.GetValues yields the values in
            // ascending order, so the lowest defined flag sharing a bit with the status is
            // returned; for example, 6 gives the code valued 2 when codes 2 and 4 both exist. When
            // no defined flag shares a bit, the result is ServerError.
            if( operationStatus == (int)StatusCode.Success ) {
                return StatusCode.Success;
            }
            var statuses = Enum.GetValues(typeof(StatusCode)).Cast<StatusCode>();
            foreach( var status in statuses ) {
                if( ( operationStatus & (int)status ) != 0 ) {
                    return status;
                }
            }

            return StatusCode.ServerError;
        }
    }

    public class ServerMessage {
        public string Message { get; set; }
        public WarningLevel Type { get; set; }
        public string Id { get; set; }
        public string Url { get; set; }

        public override bool Equals( object obj ) {
            if( obj is ServerMessage msg ) {
                return Equals( msg );
            }
            return false;
        }

        /// <summary>
        /// Message text takes no part in equality, so two messages with the same Type, Id and Url
        /// are equal even when their wording differs; GetHashCode uses the same three fields to
        /// stay consistent.
        /// </summary>
        protected bool Equals( ServerMessage other ) {
            return Type == other.Type && string.Equals( Id, other.Id ) && string.Equals( Url, other.Url );
        }

        /// <summary>
        /// Combines the fields that decide equality with the common multiply-by-397 and XOR pattern.
        /// Unchecked lets the multiplication wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hashCode = (int)Type;
                hashCode = ( hashCode * 397 ) ^ ( Id != null ? Id.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ ( Url != null ? Url.GetHashCode() : 0 );
                return hashCode;
            }
        }
    }

    public class CustomPropertiesRequest : Request {
        public List<string> VersionIds;
    }

    public class CustomPropertiesAnswer : Answer<CustomPropertiesAnswer> {
        public Dictionary<string, Dictionary<string, string>> Properties;
    }

    public class UpdateRequest : Request { }

    public class UpdateAnswer : Answer<UpdateAnswer> {
        public string Version;
        public string Url;
    }

    public class BindHardwareRequest : Request { }

    public class BindHardwareAnswer : Answer<BindHardwareAnswer> { }

    public class ReleaseHardwareRequest : Request { }

    public class ReleaseHardwareAnswer : Answer<ReleaseHardwareAnswer> { }

    public class GetLicenseRequest : Request {
        public string AddinGuid;
        public string Version;
        public string DllHash;
    }

    public class GetLicenseAnswer : Answer<GetLicenseAnswer> {
        public string License;
    }

    public class RegistrationRequest : Request {
        public string Login;
        public string Password;
    }
}
