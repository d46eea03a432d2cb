/*
 * Describes the messages of the license server's admin endpoints, which store add-in versions and
 * the Revit versions attached to them. AdminMethodsConfig pairs each endpoint with its HTTP verb
 * and bearer authorization. A request derived from AdminRequest is turned into JSON or a query
 * string. The reply text is parsed back through the FromJson of an AdminAnswer subclass, whose
 * Success flag and Data payload hold the result.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Web;
using UtilsLib.Core;

namespace UtilsLib.ApiWorks.Contracts {
    public class ApiRevitVersionInfo {
        /// <summary>
        /// Id in the database
        /// </summary>
        public long Id;

        /// <summary>
        /// Revit version
        /// </summary>
        public string Version;

        /// <summary>
        /// Product guid
        /// </summary>
        public Guid Guid;

        /// <summary>
        /// Url to download
        /// </summary>
        public string DownloadUrl;
    }

    public class ApiAddinVersion {
        /// <summary>
        /// Id in the database
        /// </summary>
        public long Id;

        /// <summary>
        /// Addin version
        /// </summary>
        public string Version;

        /// <summary>
        /// Addin cost
        /// </summary>
        public int Cost;

        /// <summary>
        /// Is testing version
        /// </summary>
        public bool Testing;

        /// <summary>
        /// List of supported revit versions
        /// </summary>
        public List<ApiRevitVersionInfo> RevitVersions;

        /// <summary>
        /// The time the version was created
        /// </summary>
        public long CreatedAt;
    }

    public static class AdminMethodsConfig {
        public const string AdminApiPath = "/api/admin/addins";
        /// <summary>
        /// Read once, when the class is first used; without a LicenseServerUrl app setting the
        /// fallback address is used. Each endpoint path below starts with '/', so resolving it
        /// against this base replaces any path the configured URL carries, and only its scheme,
        /// host and port matter.
        /// </summary>
        public static Uri LicenseServerUrl = new Uri( ConfigurationManager.AppSettings["LicenseServerUrl"] ?? "https://license.example" );

        public static MethodConfig DeployAddinVersionConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/admin/addins/save_version" ),
            HttpMethod.Post,
            AuthorizationType.Bearer );

        public static MethodConfig DeployRevitVersionConfig = new MethodConfig(
            new Uri( LicenseServerUrl, "/api/admin/addins/save_revit_version" ),
            HttpMethod.Post,
            AuthorizationType.Bearer );
    }

    public abstract class AdminRequest {
        public virtual string ToJson() {
            return Serialization.Serialize( this );
        }

        /// <summary>
        /// Builds name=value pairs from the public properties of the runtime type, skipping null
        /// values and URL-encoding each value's ToString(), then joins them with '&amp;'; for
        /// example a property Name holding "a b" becomes "Name=a+b".
        /// </summary>
        public virtual string ToQueryString() {
            return string.Join( "&",
                GetType().GetProperties()
                    .Where( property => property.GetValue( this ) != null )
                    .Select( property => property.Name + "=" + HttpUtility.UrlEncode( property.GetValue( this ).ToString() ) ) );
        }
    }

    /// <summary>
    /// The self-referencing constraint lets the static FromJson return the concrete answer type, so
    /// DeployAddinVersionAnswer.FromJson yields a DeployAddinVersionAnswer whose Data is typed as
    /// ApiAddinVersion.
    /// </summary>
    public abstract class AdminAnswer<T, TDataType>
        where T : AdminAnswer<T, TDataType>, new() {
        public bool Success;

        public TDataType Data;

        public static T FromJson( string jsonString ) {
            return Serialization.Deserialize<T>( jsonString );
        }
    }

    public class DeployAddinVersionRequest : AdminRequest {
        public long AddinId;
        public long? VersionId;
        public string Version;
        public int Cost;
        public bool Testing;
    }

    public class DeployAddinVersionAnswer : AdminAnswer<DeployAddinVersionAnswer, ApiAddinVersion> { }

    public class DeployRevitVersionRequest : AdminRequest {
        public long VersionId;
        public long? RevitVersionId;
        public string RevitVersion;
        public Guid Guid;
        public string DownloadUrl;
    }

    public class DeployRevitVersionAnswer : AdminAnswer<DeployRevitVersionAnswer, ApiRevitVersionInfo> { }
}
