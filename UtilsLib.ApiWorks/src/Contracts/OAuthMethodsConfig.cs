/*
 * Describes each authentication endpoint as an absolute URI, an HTTP verb and the accepted
 * authorization types. MethodConfig holds these in readonly fields that only its constructor sets.
 * OAuthMethodsConfig builds one MethodConfig per endpoint when the class is first used. It
 * resolves each path against a base address read from the OAuthUrl app setting, with a built-in
 * fallback when that setting is missing.
 */
using System;
using System.Configuration;

namespace UtilsLib.ApiWorks.Contracts
{
    public class MethodConfig
    {
        public readonly Uri ApiMethod;

        public readonly HttpMethod RequestType;

        public readonly AuthorizationType[] SupportedAuthorizationTypes;

        public MethodConfig(Uri apiMethod, HttpMethod requestType, params AuthorizationType[] supportedAuthorizationTypes)
        {
            ApiMethod = apiMethod;
            RequestType = requestType;
            SupportedAuthorizationTypes = supportedAuthorizationTypes;
        }
    }

    public static class OAuthMethodsConfig
    {
        public const string OAuthApiPath = "/auth/v1";
        /// <summary>
        /// Must stay above the fields that use it, because static initializers run in textual order
        /// and new Uri(null, ...) would throw.
        /// </summary>
        public static Uri OAuthUrl = new Uri(ConfigurationManager.AppSettings["OAuthUrl"] ?? "https://auth.taldator.ru");
        /// <summary>
        /// The path starts with '/', so it replaces any path in the base; a base with path /x still
        /// yields /auth/v1/create-token on the same host. These values are computed once, so
        /// changing OAuthUrl later does not affect them.
        /// </summary>
        public static MethodConfig CreateTokenConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/create-token"), HttpMethod.Post, AuthorizationType.None);
        public static MethodConfig ReCreateTokenConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/recreate-token"), HttpMethod.Post, AuthorizationType.None);
        public static MethodConfig DestroyTokenConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/destroy-token"), HttpMethod.Post, AuthorizationType.None);
        public static MethodConfig CloneTokenConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/clone-token"), HttpMethod.Post, AuthorizationType.None);
        public static MethodConfig RetrieveTokenConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/retrieve-token"), HttpMethod.Post, AuthorizationType.None);

        public static MethodConfig BasicAuthConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/basic"), HttpMethod.Post, AuthorizationType.None);
        public static MethodConfig GoogleAuthConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/google"), HttpMethod.Post, AuthorizationType.None);
        public static MethodConfig AutodeskAuthConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/autodesk"), HttpMethod.Post, AuthorizationType.None);

        public static MethodConfig CreateUserConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/create-user"), HttpMethod.Post, AuthorizationType.None);

        public static MethodConfig DelegateAuthConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/delegate"), HttpMethod.Post, AuthorizationType.None);

        /// <summary>
        /// The only GET endpoint with Bearer authorization, matching SendAccountRequest, the only
        /// IOAuthServer call that takes Credentials.
        /// </summary>
        public static MethodConfig AccountConfig = new MethodConfig(new Uri(OAuthUrl, OAuthApiPath + "/account"), HttpMethod.Get, AuthorizationType.Bearer);
    }
}
