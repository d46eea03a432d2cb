using System.ServiceModel;
using System.Threading.Tasks;
using CyviTia.OAuthService;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Core;

namespace LicenseManagerUI.Helpers
{
    /// <summary>
    /// The sign-in calls of the store, for the current Windows user; a failing AuthStatus raises
    /// OAuthException.
    /// </summary>
    internal class OAuthBridge
    {
        public static OAuthBridge Instance { get; } = new OAuthBridge();

        private readonly IOAuthAuthorizer authorizer = new ChannelFactory<IOAuthAuthorizer>("*").CreateChannel();
        private readonly string user = SensitiveData.GetCurrentUserName();

        private static string Check((AuthStatus status, string data) answer) =>
            answer.status == AuthStatus.Success ? answer.data : throw new OAuthException(answer.status);

        public async Task<string> GetDelegateLinkAsync() => Check(await authorizer.GetDelegateLinkAsync(user));

        /// <summary>
        /// False while the user has not opened the link yet.
        /// </summary>
        public async Task<bool> WaitAuthAsync()
        {
            var status = await authorizer.WaitAuthorizationAsync(user);
            if (status == AuthStatus.PendingAuthentication)
            {
                return false;
            }
            Check((status, null));
            return true;
        }

        public string GetCloneTokenKey() => Check(authorizer.GetTempTokenKey(user));

        public async Task<string> GetCloneTokenKeyAsync() => Check(await authorizer.GetTempTokenKeyAsync(user));
    }
}
