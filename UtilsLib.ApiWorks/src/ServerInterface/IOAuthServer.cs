/*
 * Contract for the authentication service, with one call per request type in OAuthContracts, each
 * returning that request's answer. Only SendAccountRequest takes Credentials, matching the
 * Bearer-authorized account endpoint. The other calls carry any token as a request field.
 */
using UtilsLib.ApiWorks.Contracts;

namespace UtilsLib.ApiWorks.ServerInterface
{
    public interface IOAuthServer
    {
        BasicAnswer SendBasicRequest(BasicRequest request);

        GoogleAnswer SendGoogleRequest(GoogleRequest request);

        AutodeskAnswer SendAutodeskRequest(AutodeskRequest request);

        CreateTokenAnswer SendCreateTokenRequest(CreateTokenRequest request);

        CreateUserAnswer SendCreateUserRequest(CreateUserRequest request);

        ReCreateTokenAnswer SendReCreateTokenRequest(ReCreateTokenRequest request);

        DestroyTokenAnswer SendDestroyTokenRequest(DestroyTokenRequest request);

        CloneTokenAnswer SendCloneTokenRequest(CloneTokenRequest request);

        RetrieveTokenAnswer SendRetrieveTokenRequest(RetrieveTokenRequest request);

        AccountAnswer SendAccountRequest(AccountRequest request, Credentials authority);
    }
}
