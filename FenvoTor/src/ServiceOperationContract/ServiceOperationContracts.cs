/*
 * Declares the WCF service contracts that the licensing host exposes: the deprecated V1 licensing
 * interface, its V2 replacement that wraps results in ServiceAnswer, and an OAuth authorization
 * contract. All three share one XML namespace, so WCF tells them apart by interface name.
 * V1Wrapper implements the first interface by calling the second through LicenseManagerV2Proxy.
 */
using System;
using System.ServiceModel;
using TaldaTor.LicenseManager.Utils;
using FenvoTor.UserStorage;
using UtilsLib.ApiWorks.Contracts;

// ReSharper disable once CheckNamespace
namespace FenvoTor.ServiceOperationContract
{
    #region deprecated v1-contract 
    [ServiceContract(Namespace = "http://FenvoTor.ServiceOperationContract")]
    interface ILicenseManager
    {
        [OperationContract]
        string GetLicense(string addinGuid, string version, string pathToAddin, string windowsUserName);

        /// <summary>
        /// Obsolete with true makes any call through this member a compile error, while
        /// implementing it, as V1Wrapper does, is still allowed.
        /// </summary>
        [Obsolete("Please, use UtilsLib.Installation.AddinInstaller.GetInstalledAddins() instead", true)]
        [OperationContract()]
        int CheckInstallation(string addinId, string windowsUsername);

        /// <summary>
        /// Without the error flag, using this member only produces a compiler warning.
        /// </summary>
        [Obsolete("No longer required.")]
        [OperationContract()]
        int BindHardware(string windowsUserName);

        [OperationContract()]
        int ReleaseHardware(string windowsUserName);

        [OperationContract()]
        string RequestTrial(string windowsUserName);

        [Obsolete("Please, use V2.GetUserInfo instead.",true)]
        [OperationContract()]
        string GetAvailableAddins(string windowsUserName);

        [Obsolete("Please, use V2.GetUserInfo instead.",true)]
        [OperationContract()]
        string GetAddinsStatuses(string windowsUserName);

        [Obsolete("Please, use V2.GetUserInfo instead.",true)]
        [OperationContract()]
        string GetUserLogin(string windowsUserName);

        [OperationContract()]
        string GetExecutingPath();

        [OperationContract()]
        int BuyAddin(string addinDbId, string windowsUserName);

        [OperationContract()]
        int ReturnAddin(string addinDbId, string windowsUserName);

        [OperationContract()]
        string CheckUpdates();

        [Obsolete("Please, use V2.GetUserInfo instead.",true)]
        [OperationContract()]
        UserStatus CheckUserStatus(string windowsUserName);

    } 
    #endregion
    [ServiceContract(Namespace = "http://FenvoTor.ServiceOperationContract")]
    [ServiceKnownType("GetServiceKnownTypes", typeof(ServiceKnownTypesHelper))]
    interface ILicenseManagerV2
    {
        [OperationContract]
        ServiceAnswer<string> GetLicense(string manifestCode, string version, string pathToAddin, string windowsUserName);

        [OperationContract()]
        ServiceAnswer<bool> ReleaseHardware(string windowsUserName);

        [OperationContract()]
        ServiceAnswer<int> RequestTrial(string windowsUserName);

        [OperationContract()]
        ServiceAnswer<UserInfo> GetUserInfo(string windowsUserName);

        [OperationContract()]
        string GetExecutingPath();

        [OperationContract()]
        ServiceAnswer<bool> BuyAddin(string addinDbId, string windowsUserName);

        [OperationContract()]
        ServiceAnswer<bool> ReturnAddin(string addinDbId, string windowsUserName);

        [OperationContract()]
        ServiceAnswer<bool> StartDemoPeriod(string addinDbId, string windowsUserName);

        [OperationContract()]
        ServiceAnswer<string> CheckUpdates();

        /// <summary>
        /// CheckAuthorized, MuteNotification and IsUpdateRequired return bare booleans, as
        /// GetExecutingPath returns a bare string, so no messages or legacy code come with them.
        /// </summary>
        [OperationContract()] 
        bool CheckAuthorized(string windowsUserName);

        [OperationContract()]
        bool MuteNotification(string windowsUserName, string notificationId);
        
        [OperationContract()] 
        bool IsUpdateRequired();
    
        [OperationContract()]
        ServiceAnswer<string> GetCustomProperty(string manifestCode, string version, string windowsUserName, string key, long ttlMilliseconds);
    }

    [ServiceContract(Namespace = "http://FenvoTor.ServiceOperationContract")]
    interface IOAuthAuthorizer
    {
        /// <summary>
        /// Tuple element names such as code and delegateUri exist only at compile time; the runtime
        /// type is a plain ValueTuple.
        /// </summary>
        [OperationContract()]
        (AuthStatus code, string delegateUri) GetDelegateLink(string windowsUserName);

        [OperationContract()]
        AuthStatus WaitAuthorization(string windowsUserName);

        [OperationContract()]
        (AuthStatus code, string delegateUri) GetTempTokenKey(string windowsUserName);
    }
}
