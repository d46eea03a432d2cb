/*
 * Request and answer contracts for the authentication service, plus the account data it returns.
 * Requests derive from OAuthRequest, which can write itself as JSON or as a URL query string.
 * Answers derive from OAuthAnswer, whose FromJson builds the concrete answer type with a Status
 * and a typed Data payload. Each region pairs one request with its answer and matches the
 * IOAuthServer method of the same name.
 */
using System.Linq;
using System.Reflection;
using System.Web;
using UtilsLib.Core;

namespace UtilsLib.ApiWorks.Contracts
{
    public enum AuthStatus
    {
        Success,
        ServerError,
        PendingAuthentication,
        BadToken,
        NotAuthenticated,
        InvalidData,
        AlreadyExists,
        AlreadyBound,
        OauthFailed
    }

    public abstract class OAuthRequest
    {
        public virtual string ToJson()
        {
            return Serialization.Serialize(this);
        }

        /// <summary>
        /// Reflects over the runtime type's public properties and skips any whose value is null. It
        /// joins name=value pairs with '&amp;' and URL-encodes each value's ToString. For example,
        /// A = "x y" and B = null give "A=x+y". Names are not encoded, and the order follows
        /// GetProperties, which does not guarantee any order.
        /// </summary>
        public virtual string ToQueryString()
        {
            return string.Join("&", GetType().GetProperties().Where(property => property.GetValue(this)!=null).Select(property => property.Name + "=" + HttpUtility.UrlEncode(property.GetValue(this).ToString())));
        }
    }

    /// <summary>
    /// The self-referencing constraint lets FromJson return the derived answer type T directly, and
    /// new() requires every answer to have a parameterless constructor.
    /// </summary>
    public abstract class OAuthAnswer<T, TDataType> where T : OAuthAnswer<T, TDataType>, new()
    {
        public AuthStatus Status;

        /// <summary>
        /// The payload type differs per answer: string for token-style answers, AccountData for
        /// account answers and object for DestroyTokenAnswer.
        /// </summary>
        public TDataType Data;

        public static T FromJson(string jsonString)
        {
            return Serialization.Deserialize<T>(jsonString);
        }
    }

    public sealed class ProviderInfo
    {
        public bool Pending;
    }

    public sealed class AccountData
    {
        public string Id;
        public string Username;
        public bool PasswordBound;
        public string Email;
        public bool EmailConfirmed;
        public string DisplayName;

        public ProviderInfo GoogleAccount;
        public ProviderInfo AutodeskAccount;
        public ProviderInfo FacebookAccount;

        /// <summary>
        /// True only when the provider entry exists and is not pending. A null GoogleAccount makes
        /// the lifted comparison null == false, which is false, and Pending = true also gives
        /// false.
        /// </summary>
        public bool IsGoogleBounded => GoogleAccount?.Pending == false;
        public bool IsAutodeskBounded => AutodeskAccount?.Pending == false;
        public bool IsFacebookBounded => FacebookAccount?.Pending == false;
    }

    #region CreateToken

    public class CreateTokenRequest : OAuthRequest
    {
        /// <summary>
        /// Default application name, sent unless the caller overwrites it.
        /// </summary>
        public string Application = "TaldaTor License Manager";
    }

    public class CreateTokenAnswer : OAuthAnswer<CreateTokenAnswer, string>
    {
    }

    #endregion

    #region ReCreateToken

    public class ReCreateTokenRequest : OAuthRequest
    {
        public string Token;
    }

    public class ReCreateTokenAnswer : OAuthAnswer<ReCreateTokenAnswer, string>
    {
    }

    #endregion

    #region DestroyToken

    public class DestroyTokenRequest : OAuthRequest
    {
        public string Token;
    }

    public class DestroyTokenAnswer : OAuthAnswer<DestroyTokenAnswer, object>
    {
    }

    #endregion

    #region BasicAuth

    public class BasicRequest : OAuthRequest
    {
        public string Token;
        public string Username;
        public string Password;
    }

    public class BasicAnswer : OAuthAnswer<BasicAnswer, AccountData>
    {
    }

    #endregion

    #region GoogleAuth

    public class GoogleRequest : OAuthRequest
    {
        public string Token;
        public string RedirectOk;
        public string RedirectError;
        public bool BindMode;
    }

    public class GoogleAnswer : OAuthAnswer<GoogleAnswer, string>
    {
    }

    #endregion

    #region AutodeskAuth

    /// <summary>
    /// Inherits every GoogleRequest field, so the Autodesk call carries the same token, redirect
    /// and bind-mode data.
    /// </summary>
    public class AutodeskRequest : GoogleRequest
    {
    }

    public class AutodeskAnswer : OAuthAnswer<AutodeskAnswer, string>
    {
    }

    #endregion

    #region GetAccount

    public class AccountRequest : OAuthRequest
    {
    }

    public class AccountAnswer : OAuthAnswer<AccountAnswer, AccountData>
    {
    }

    #endregion

    #region CreateUser
    public class CreateUserRequest  : OAuthRequest
    {
        public string Token;
        public string Username;
        public string Email;
        public string Password;
    }

    public class CreateUserAnswer : OAuthAnswer<CreateUserAnswer, AccountData>
    {
    }

    #endregion

    #region GetToken

    public class DelegateRequest : OAuthRequest
    {
        public string Token;
    }

    public class DelegateAnswer : OAuthAnswer<DelegateAnswer, string>
    {
    }

    #endregion

    #region CloneToken

    public class CloneTokenRequest : OAuthRequest
    {
        public string Token;
        public bool Temporary;

    }

    public class CloneTokenAnswer : OAuthAnswer<CloneTokenAnswer, string>
    {
    }

    #endregion

    #region RetrieveToken

    public class RetrieveTokenRequest : OAuthRequest
    {
        public string Request;
        public string Application;

    }

    public class RetrieveTokenAnswer : OAuthAnswer<RetrieveTokenAnswer, string>
    {
    }

    #endregion

}
