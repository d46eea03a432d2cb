using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using TaldaTor.Toolbox;
using UtilsLib.Core;
using UtilsLib.Core.Logging;
using UtilsLib.ApiWorks.Contracts;
using HttpMethod = UtilsLib.ApiWorks.Contracts.HttpMethod;

namespace UtilsLib.ApiWorks.ServerInterface
{
    public class Server : ILicenseManagerServer, IOAuthServer
    {
        /// <summary>
        /// Hashed once per process and shared by all instances, so every licence call from this
        /// machine carries the same identifier and the raw hardware details are never sent.
        /// </summary>
        private static readonly string HardwareId = Hashing.GetSHA256(SensitiveData.GetUniqueHardwareInfo());
        private static Server _instance;


        private Dictionary<string, string> headers = new Dictionary<string, string>();

        private Server()
        {
            // The |= adds these protocols to whatever is already enabled rather than replacing it.
            // This setting is process-wide, and only the singleton constructor applies it.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
        }

        private Server(Server server)
        {
            this.headers = new Dictionary<string, string>(server.headers);
        }

        /// <summary>
        /// Created on the first call and reused after that.
        /// </summary>
        public static Server GetInstance()
        {
            return _instance ?? (_instance = new Server());
        }

        public Server WithHeader(string name, string value)
        {
            Server newInstance = new Server(this);
            if (headers.ContainsKey(name))
            {
                newInstance.headers[name] = value;
            }
            else
            {
                newInstance.headers.Add(name, value);
            }
            return newInstance;
        }

        #region LicenseManagementServer methods

        /// <summary>
        /// Sends a request to the server to delete the authorization profile for the current user for the specified add-in.
        /// Note: The request needs to be authorized. The client must be logged-in in order to make this request.
        /// </summary>
        public ReleaseHardwareAnswer SendReleaseHardwareRequest(ReleaseHardwareRequest request, Credentials authority)
        {
            return SendLicenseRequest<ReleaseHardwareAnswer, ReleaseHardwareRequest>(request, LicenseMethodsConfiguration.ReleaseHardwareConfig, authority);
        }

        /// <summary>
        /// Sends a request to the server to set-up the authorization profile for the current user for the specified add-in.
        /// Note: The request needs to be authorized. The client must be logged-in in order to make this request.
        /// </summary>
        public GetLicenseAnswer SendLicenseRequest(GetLicenseRequest request, Credentials authority)
        {
            return SendLicenseRequest<GetLicenseAnswer, GetLicenseRequest>(request, LicenseMethodsConfiguration.LicenseConfig, authority);
        }

        /// <summary>
        /// Sends a request to the server to set-up a trial authorization profile for the specified add-in.
        /// Note: The request needs to be authorized. The client must be logged-in and an authorization profile MUST BE
        /// set-up for the current user for the *same* add-in in order to make this request.
        /// </summary>
        public TrialAnswer SendTrialRequest(TrialRequest request, Credentials authority)
        {
            return SendLicenseRequest<TrialAnswer, TrialRequest>(request, LicenseMethodsConfiguration.TrialConfig, authority);
        }

        /// <summary>
        /// Sends a request to the server to find out the authorization profile's status  for the current user for the specified add-in.
        /// Note: The request needs to be authorized. The client must be logged-in and an authorization profile MUST BE
        /// set-up for the current user for the *same* add-in in order to make this request.
        /// </summary>
        public AddinStatusAnswer SendAddinStatusRequest(AddinStatusRequest request, Credentials authority)
        {
            return SendLicenseRequest<AddinStatusAnswer, AddinStatusRequest>(request, LicenseMethodsConfiguration.AddinStatusConfig, authority);
        }

        /// <summary>
        /// Sends a request to the server to return all the add-ins available for the current user.
        /// Note: The request needs to be authorized. The client must be logged-in in order to make this request.
        /// </summary>
        public AvailableAddinsAnswer SendAvailableAddinsRequest(AvailableAddinsRequest request, Credentials authority)
        {
            return SendLicenseRequest<AvailableAddinsAnswer, AvailableAddinsRequest>(request, LicenseMethodsConfiguration.AvailableAddinsConfig, authority);
        }

        /// <summary>
        /// Sends a request to the server to attempt to change an authorization profile from trial to license, or any other combination.
        /// Note: The request needs to be authorized. The client must be logged-in in order to make this request.
        /// </summary>
        public ChangeActivationAnswer SendChangeActivationRequest(ChangeActivationRequest request, Credentials authority)
        {
            return SendLicenseRequest<ChangeActivationAnswer, ChangeActivationRequest>(request, LicenseMethodsConfiguration.ChangeActivationConfig, authority);
        }

        /// <summary>
        /// Retrieves the latest server version of the library; compare it with the local version to see if an update is needed.
        /// </summary>
        public UpdateAnswer SendUpdateRequest(UpdateRequest request)
        {
            // Sent without credentials, so this call works before sign-in.
            return SendLicenseRequest<UpdateAnswer, UpdateRequest>(request, LicenseMethodsConfiguration.UpdateConfig, null);
        }

        /// <summary>
        /// Returns Custom Properties for the authorized user with respect to the specified add-in.
        /// Custom Properties include but are not limited to editing rights, plan rights, plan name, subscription status and
        /// all other information about a user that is necessary to the add-in. This method returns all properties known to the API,
        /// regardless if they are relevant to the add-in in question. Filtering, or a client-side add-in-specific todo, must be implemented
        /// by the client code. Note that no single call to this method is guaranteed the return all possible Custom Properties.
        /// </summary>
        public CustomPropertiesAnswer SendCustomPropertiesRequest(CustomPropertiesRequest request, Credentials authority)
        {
            return SendLicenseRequest<CustomPropertiesAnswer, CustomPropertiesRequest>(request, LicenseMethodsConfiguration.CustomPropertiesConfig, authority);
        }
        #endregion

        /// <summary>
        /// Every licence call goes through here. No exception escapes once inside the try. Network,
        /// parsing and unsupported-method failures all come back as a TAnswer whose OperationStatus
        /// carries the failure. callerName is filled in by the compiler with the public method's
        /// name, for the log line.
        /// </summary>
        private TAnswer SendLicenseRequest<TAnswer, TRequest>(TRequest request, MethodConfig config, Credentials authority,
            [CallerMemberName] string callerName = null)
            where TAnswer : Answer<TAnswer>, new()
            where TRequest : Request
        {
            // Per-call copy, so the hardware and system-name headers never end up in the shared
            // headers dictionary. The initializer uses Add, so if the shared headers already hold
            // either key this throws ArgumentException. That happens before the try, so it reaches
            // the caller.
            var headerCopy = new Dictionary<string, string>(headers)
            {
                {"TaldaTor-Hardware-Identifier", HardwareId },
                {"TaldaTor-System-Name", request.UserName }
            };

            try
            {
                string rawAnswer;
                switch (config.RequestType)
                {
                    case HttpMethod.Get:
                       // .Result blocks until the response arrives and wraps any failure in an
                       // AggregateException. HandleException unwraps it.
                       rawAnswer = ServerUtils.SendRequestAsync(config, authority, request.ToQueryString(), headerCopy).Result;
                        break;
                    case HttpMethod.Post:
                        rawAnswer = ServerUtils.SendRequestAsync(config, authority, request.ToJson(), headerCopy).Result;
                        break;
                    default:
                        // This is thrown inside the try, so an unsupported verb comes back as a
                        // ServerError answer rather than an exception.
                        throw new NotSupportedException();
                }

                // A body that cannot be parsed also ends up in HandleException as ServerError.
                var answer = Answer<TAnswer>.FromJson(rawAnswer);

                Logger.WriteLine($"License: {callerName} completed with status {answer.OperationStatus}.");
                return answer;
            }
            catch (Exception ex)
            {
                return HandleException<TAnswer>(ex);
            }
        }

        /// <summary>
        /// Maps an exception to a status answer by peeling off wrappers until a WebException or
        /// some other type is reached.
        /// </summary>
        private TAnswer HandleException<TAnswer>(Exception ex)
            where TAnswer : Answer<TAnswer>, new()
        {
            switch (ex)
            {
                case AggregateException aggregateException:
                    // Only the first inner exception is classified, because the loop returns on
                    // its first pass. An AggregateException with no inner exceptions falls through
                    // to the generic ServerError below.
                    foreach (var aggregateExceptionInnerException in aggregateException.InnerExceptions)
                    {
                        return HandleException<TAnswer>(aggregateExceptionInnerException);
                    }
                    break;

                case HttpRequestException httpRequestException when httpRequestException.InnerException != null:
                    // The HttpRequestException is classified by its inner exception, not by
                    // itself; one without an inner exception is a generic ServerError below.
                    return HandleException<TAnswer>(httpRequestException.InnerException);

                case WebException webException:
                    // A null Response means no HTTP reply arrived at all.
                    var response = (HttpWebResponse)webException.Response;
                    Logger.WriteLine("WebException occured.\r\nException Message :" + webException.Message);
                    //There is no way to reach the server, completely.
                    if (response == null)
                    {
                        // NoConnection is kept apart from ServerError so callers can tell "no
                        // connection" from "the server answered with an error".
                        return new TAnswer {OperationStatus = (int)StatusCode.NoConnection};
                    }

                    //something like 404 web response status
                    return new TAnswer { OperationStatus = (int)StatusCode.ServerError };

                case SocketException socketException:
                    // Mono's HttpClient reports a refused or failed connection this way, without a
                    // WebException around it: no HTTP reply arrived at all.
                    Logger.WriteLine("SocketException occured.\r\nException Message :" + socketException.Message);
                    return new TAnswer { OperationStatus = (int)StatusCode.NoConnection };
            }

            // Anything not matched above is reported as a generic ServerError.
            Logger.WriteLine($"Error: {ex.Message} :: Server error");
            return new TAnswer { OperationStatus = (int)StatusCode.ServerError };
        }

        #region OAuthServer methods
        /// <summary>
        /// Unlike the licence path, this has no try/catch. Failures reach the caller as exceptions,
        /// usually an AggregateException from .Result. No hardware or system-name headers are sent,
        /// and the instance headers are not passed on either. TDataType is the type of the answer's
        /// data payload.
        /// </summary>
        private TAnswer SendOAuthRequest<TAnswer, TRequest, TDataType>(TRequest request, MethodConfig config, Credentials authority,
            [CallerMemberName] string callerName = null)
                where TAnswer : OAuthAnswer<TAnswer, TDataType>, new()
                where TRequest : OAuthRequest
        {
            string rawAnswer;
            switch (config.RequestType)
            {
                case HttpMethod.Get:
                    rawAnswer = ServerUtils.SendRequestAsync(config, authority, request.ToQueryString(), null).Result;
                    break;
                case HttpMethod.Post:
                    rawAnswer = ServerUtils.SendRequestAsync(config, authority, request.ToJson(), null).Result;
                    break;
                default:
                    throw new NotSupportedException();
            }

            var answer = OAuthAnswer<TAnswer, TDataType>.FromJson(rawAnswer);

            Logger.WriteLine($"OAuth: {callerName} completed with status {answer.Status}.");

            return answer;
        }

        /// <summary>
        /// Uses email and password to authenticate current user.
        /// </summary>
        public BasicAnswer SendBasicRequest(BasicRequest request)
        {
            // Passes null credentials, because this call is what obtains the user's identity.
            return SendOAuthRequest<BasicAnswer, BasicRequest, AccountData>(request, OAuthMethodsConfig.BasicAuthConfig, null);
        }

        /// <summary>
        /// Allow clients to use an Autodesk token in order to identify users.
        /// </summary>
        public AutodeskAnswer SendAutodeskRequest(AutodeskRequest request)
        {
            return SendOAuthRequest<AutodeskAnswer, AutodeskRequest, string>(request, OAuthMethodsConfig.AutodeskAuthConfig, null);
        }

        /// <summary>
        /// Allow clients to use an register as a Google's user.
        /// </summary>
        public GoogleAnswer SendGoogleRequest(GoogleRequest request)
        {
            return SendOAuthRequest<GoogleAnswer, GoogleRequest, string>(request, OAuthMethodsConfig.GoogleAuthConfig, null);
        }

        /// <summary>
        /// Allow clients to use an register as a Delegate user.
        /// </summary>
        public DelegateAnswer SendDelegateRequest(DelegateRequest request)
        {
            return SendOAuthRequest<DelegateAnswer, DelegateRequest, string>(request, OAuthMethodsConfig.DelegateAuthConfig, null);
        }

        /// <summary>
        /// Create a user and a token in the database.
        /// </summary>
        public CreateTokenAnswer SendCreateTokenRequest(CreateTokenRequest request)
        {
            return SendOAuthRequest<CreateTokenAnswer, CreateTokenRequest, string>(request, OAuthMethodsConfig.CreateTokenConfig, null);
        }

        /// <summary>
        /// Create a user directly in our database.
        /// </summary>
        public CreateUserAnswer SendCreateUserRequest(CreateUserRequest request)
        {
            return SendOAuthRequest<CreateUserAnswer, CreateUserRequest, AccountData>(request, OAuthMethodsConfig.CreateUserConfig, null);
        }

        /// <summary>
        /// Deletes all tokens and create a new one in the database. 
        /// </summary>
        public ReCreateTokenAnswer SendReCreateTokenRequest(ReCreateTokenRequest request)
        {
            return SendOAuthRequest<ReCreateTokenAnswer, ReCreateTokenRequest, string>(request, OAuthMethodsConfig.ReCreateTokenConfig, null);
        }

        /// <summary>
        /// Destroy  all tokens created for current user.
        /// </summary>
        public DestroyTokenAnswer SendDestroyTokenRequest(DestroyTokenRequest request)
        {
            return SendOAuthRequest<DestroyTokenAnswer, DestroyTokenRequest, object>(request, OAuthMethodsConfig.DestroyTokenConfig, null);
        }

        /// <summary>
        /// Clones the token for the current user.
        /// </summary>
        public CloneTokenAnswer SendCloneTokenRequest(CloneTokenRequest request)
        {
            return SendOAuthRequest<CloneTokenAnswer, CloneTokenRequest, string>(request, OAuthMethodsConfig.CloneTokenConfig, null);
        }

        /// <summary>
        /// Retrieve the Guid of the tokens  for the current user.
        /// </summary>
        public RetrieveTokenAnswer SendRetrieveTokenRequest(RetrieveTokenRequest request)
        {
            return SendOAuthRequest<RetrieveTokenAnswer, RetrieveTokenRequest, string>(request, OAuthMethodsConfig.RetrieveTokenConfig, null);
        }

        /// <summary>
        /// Estabilish the current account details for the specified add-in.
        /// </summary>
        public AccountAnswer SendAccountRequest(AccountRequest request, Credentials authority)
        {
            // The only OAuth call here that forwards credentials, since it reads the signed-in
            // account.
            return SendOAuthRequest<AccountAnswer, AccountRequest, AccountData>(request, OAuthMethodsConfig.AccountConfig, authority);
        }


        #endregion

        #region AdminServer methods

        /// <summary>
        /// Same shape as SendOAuthRequest: exceptions propagate, and no extra headers or logging
        /// are added.
        /// </summary>
        private TAnswer SendAdminRequest<TAnswer, TRequest, TDataType>(TRequest request, MethodConfig config, Credentials authority)
            where TAnswer : AdminAnswer<TAnswer, TDataType>, new()
            where TRequest : AdminRequest
        {
            string rawAnswer;
            switch (config.RequestType)
            {
                case HttpMethod.Get:
                    rawAnswer = ServerUtils.SendRequestAsync(config, authority, request.ToQueryString(), null).Result;
                    break;
                case HttpMethod.Post:
                    rawAnswer = ServerUtils.SendRequestAsync(config, authority, request.ToJson(), null).Result;
                    break;
                default:
                    throw new NotSupportedException();
            }

            return AdminAnswer<TAnswer, TDataType>.FromJson(rawAnswer);
        }

        public DeployAddinVersionAnswer SendDeployAddinVersionRequest(DeployAddinVersionRequest request, Credentials authority)
        {
            return SendAdminRequest<DeployAddinVersionAnswer, DeployAddinVersionRequest, ApiAddinVersion>(request, AdminMethodsConfig.DeployAddinVersionConfig, authority);
        }

        public DeployRevitVersionAnswer SendDeployRevitVersionRequest(DeployRevitVersionRequest request, Credentials authority)
        {
            return SendAdminRequest<DeployRevitVersionAnswer, DeployRevitVersionRequest, ApiRevitVersionInfo>(request, AdminMethodsConfig.DeployRevitVersionConfig, authority);
        }
        #endregion
    }
}
