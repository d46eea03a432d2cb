/*
 * Serves the old V1 licensing contract on top of the V2 one. Each call gets a new
 * LicenseManagerV2Proxy and reduces its ServiceAnswer to what V1 returns. That is either the
 * LegacyCode as an int status, or a GetLicenseAnswer or TrialAnswer serialized to a string.
 * Messages carried in the V2 answers are dropped on this path.
 */
using System;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Core;

namespace FenvoTor.ServiceOperationContract.Licensing
{
    internal class V1Wrapper: ILicenseManager
    {
        /// <summary>
        /// This is an expression-bodied property, so every access builds a new proxy and nothing is
        /// kept between calls.
        /// </summary>
        private ILicenseManagerV2 actualApi => new LicenseManagerV2Proxy();

        public string GetLicense(string addinGuid, string version, string pathToAddin, string windowsUserName)
        {
            var licenseResponse = actualApi.GetLicense(addinGuid, version, pathToAddin, windowsUserName);

            // When the proxy has turned a halt into an answer, Data is default, so License is null
            // and only OperationStatus tells the caller why.
            return new GetLicenseAnswer { OperationStatus = (int)licenseResponse.LegacyCode, License = licenseResponse.Data }.Serialize();
        }

        public int CheckInstallation(string addinId, string windowsUsername)
        {
            throw new NotImplementedException();
        }

        public int BindHardware(string windowsUserName)
        {
            throw new NotImplementedException();
        }

        public int ReleaseHardware(string windowsUserName) => (int)actualApi.ReleaseHardware(windowsUserName).LegacyCode;

        public string RequestTrial(string windowsUserName)
        {
            var trialResponse = actualApi.RequestTrial(windowsUserName);
            return new TrialAnswer { OperationStatus = (int)trialResponse.LegacyCode, TimeToExpire = trialResponse.Data}.Serialize();
        }

        public string GetAvailableAddins(string windowsUserName)
        {
            throw new NotImplementedException();
        }

        public string GetAddinsStatuses(string windowsUserName)
        {
            throw new NotImplementedException();
        }

        public string GetUserLogin(string windowsUserName)
        {
            throw new NotImplementedException();
        }

        public string GetExecutingPath() => actualApi.GetExecutingPath();

        public int BuyAddin(string addinDbId, string windowsUserName) => (int)actualApi.BuyAddin(addinDbId, windowsUserName).LegacyCode;

        public int ReturnAddin(string addinDbId, string windowsUserName) => (int)actualApi.ReturnAddin(addinDbId, windowsUserName).LegacyCode;

        /// <summary>
        /// Only Data is passed on, so a halted update check reaches a V1 caller as null with no
        /// status code.
        /// </summary>
        public string CheckUpdates() => actualApi.CheckUpdates().Data;

        public UserStatus CheckUserStatus(string windowsUserName)
        {
            throw new NotImplementedException();
        }
    }
}
