using System;
using UtilsLib.ApiWorks.Contracts;

namespace LicenseManagerUI.Helpers
{
    /// <summary>
    /// The sign-in failed with AuthStatus; ApplicationErrorHandler shows it.
    /// </summary>
    public class OAuthException : Exception
    {
        public AuthStatus AuthStatus { get; }

        public OAuthException(AuthStatus authStatus) : base($"Sign-in failed: {authStatus}.")
        {
            AuthStatus = authStatus;
        }
    }
}
