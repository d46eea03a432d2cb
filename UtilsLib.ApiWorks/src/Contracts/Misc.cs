/*
 * Enumerations shared by the contracts: message levels, server-requested states, UI modes,
 * activation actions, result codes, user status, HTTP verbs and authorization schemes.
 */
using System;


namespace UtilsLib.ApiWorks.Contracts
{
    public enum WarningLevel
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// States that can be requested by server
    /// </summary>
    public enum Actions
    {
        PROCEED,
        HALT,
        DROP_AUTHENTICATION,
        FORCE_UPDATE,
        SYNCHRONIZE
    }

    public enum UiMode
    {
        Default,
        AuthoriseOnly,
        Store
    }

    public enum ActivationAction
    {
        /// <summary>
        /// Purchase is 0 and Refund is 1, and StartDemo is pinned to 3, so no member has the value
        /// 2.
        /// </summary>
        Purchase,
        Refund,
        StartDemo = 3
    }

    /// <summary>
    /// Each value is a distinct power of two, so codes can be combined with bitwise OR. Success is
    /// 0 and sets no bit, so HasFlag(Success) is true for any value.
    /// </summary>
    [Flags]
    public enum StatusCode
    {
        Success = 0,
        [Obsolete] WrongInput = 1,
        [Obsolete] HwidDoesNotMatch = 2,
        NotAllowed = 4,
        [Obsolete] FakeDll = 8,
        [Obsolete] LoginExists = 16,
        [Obsolete] MachineBindingLocked = 32,
        [Obsolete] MachineNotBound = 64,
        [Obsolete] BadService = 128,
        [Obsolete] TrialExpired = 256,
        ServerError = 512, //Unknown error on server
        NoConnection = 1024,
        [Obsolete] NotSynchronized = 2048,
        Unauthorized = 4096,
        [Obsolete] OutdatedService = 8192,
        [Obsolete] ServiceDisabled = 16384
    }


    public enum UserStatus
    {
        NotFound,
        Trial,
        Real
    }

    public enum HttpMethod
    {
        Get,
        Post
    }

    public enum AuthorizationType
    {
        None,
        Bearer
    }
}
