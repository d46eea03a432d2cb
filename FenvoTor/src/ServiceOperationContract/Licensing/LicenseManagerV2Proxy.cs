/*
 * Exposes the V2 licensing contract by sending every call to a new LicenseManager. For calls that
 * return a ServiceAnswer, a halting exception becomes an answer instead of a fault. No state is
 * shared between calls, because each method builds its own LicenseManager. TryExecute is the one
 * place that maps a TaldaTorHaltException's action to a reply, retries once on a synchronize
 * request, and logs any other exception before rethrowing it.
 */
using System;
using System.ServiceModel;
using FenvoTor.UserStorage;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Core.Logging;

namespace FenvoTor.ServiceOperationContract.Licensing
{
    internal class LicenseManagerV2Proxy : ILicenseManagerV2
    {
        
        

        public ServiceAnswer<string> GetLicense(string manifestCode, string version, string pathToAddin, string windowsUserName)
            => TryExecute(() => new LicenseManager().GetLicense(manifestCode, version, pathToAddin, windowsUserName));

        public ServiceAnswer<bool> ReleaseHardware(string windowsUserName) => TryExecute(() => new LicenseManager().ReleaseHardware(windowsUserName));

        public ServiceAnswer<int> RequestTrial(string windowsUserName) => TryExecute(() => new LicenseManager().RequestTrial(windowsUserName));

        public ServiceAnswer<UserStorage.UserInfo> GetUserInfo(string windowsUserName) => TryExecute(() => new LicenseManager().GetUserInfo(windowsUserName));

        /// <summary>
        /// GetExecutingPath, CheckAuthorized, MuteNotification and IsUpdateRequired skip
        /// TryExecute, so a TaldaTorHaltException from them reaches the caller unconverted and
        /// unlogged.
        /// </summary>
        public string GetExecutingPath() => new LicenseManager().GetExecutingPath();

        public ServiceAnswer<bool> BuyAddin(string addinDbId, string windowsUserName) => TryExecute(() => new LicenseManager().BuyAddin(addinDbId, windowsUserName));

        public ServiceAnswer<bool> ReturnAddin(string addinDbId, string windowsUserName) => TryExecute(() => new LicenseManager().ReturnAddin(addinDbId, windowsUserName));

        public ServiceAnswer<bool> StartDemoPeriod(string addinDbId, string windowsUserName) => TryExecute(() => new LicenseManager().StartDemoPeriod(addinDbId, windowsUserName));

        public ServiceAnswer<string> CheckUpdates() => TryExecute(() => new LicenseManager().CheckUpdates());

        public bool CheckAuthorized(string windowsUserName) => new LicenseManager().CheckAuthorized(windowsUserName);

        public bool MuteNotification(string windowsUserName, string notificationId) => new LicenseManager().MuteNotification(windowsUserName, notificationId);
        
        public bool IsUpdateRequired() => new LicenseManager().IsUpdateRequired();
        public ServiceAnswer<string> GetCustomProperty(string manifestCode, string version, string windowsUserName, string key, long ttlMilliseconds) =>
            TryExecute(() => new LicenseManager().GetCustomProperty(manifestCode, version, windowsUserName, key, ttlMilliseconds));

        /// <summary>
        /// isRecursiveCall limits the synchronize retry to one extra attempt; the public methods
        /// always leave it false.
        /// </summary>
        private ServiceAnswer<T> TryExecute<T>(Func<ServiceAnswer<T>> task, bool isRecursiveCall = false)
        {
            try
            {
                return task();
            }
            catch (TaldaTorHaltException haltingException)
            {
                // HALT, DROP_AUTHENTICATION, FORCE_UPDATE and unknown actions all give the same
                // answer: default data plus the exception's Messages and LegacyCode, so only the
                // code tells them apart.
                switch (haltingException.OptionalAction)
                {
                    case Actions.PROCEED:
                        // This ArgumentException is thrown inside a catch clause, so the catch
                        // (Exception) below never sees it and it leaves without being logged.
                        throw new ArgumentException("Action mustn't be PROCEED");
                    case Actions.HALT:
                        return new ServiceAnswer<T>(default, haltingException.Messages, haltingException.LegacyCode);
                    case Actions.DROP_AUTHENTICATION:
                        return new ServiceAnswer<T>(default, haltingException.Messages, haltingException.LegacyCode);
                    case Actions.FORCE_UPDATE:
                        return new ServiceAnswer<T>(default, haltingException.Messages, haltingException.LegacyCode);
                    case Actions.SYNCHRONIZE:
                        // On SYNCHRONIZE the task runs a second time. If that run throws
                        // SYNCHRONIZE again, its messages and code are returned; a different
                        // action goes through the nested call's own switch.
                        return isRecursiveCall ? new ServiceAnswer<T>(default, haltingException.Messages, haltingException.LegacyCode) : TryExecute(task, true);
                    default:
                        return new ServiceAnswer<T>(default, haltingException.Messages, haltingException.LegacyCode);
                }
            }
            catch (Exception e)
            {
                // The bare throw keeps the original stack trace after logging, so failures that
                // are not halts still reach the caller as exceptions.
                Logger.LogException(e);
                throw;
            }
        }
    }
}
