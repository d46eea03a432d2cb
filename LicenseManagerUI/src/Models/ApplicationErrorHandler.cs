using LicenseManagerUI.Helpers;
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using UtilsLib.Core.Logging;

namespace LicenseManagerUI.Models
{
    /// <summary>
    /// WCF error handler. It logs every exception and always leaves the busy state.
    /// </summary>
    internal class ApplicationErrorHandler : IErrorHandler
    {
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
        }

        public bool HandleError(Exception error)
        {
            Logger.LogException(error);
            bool result;
            switch (error)
            {
                case OAuthException oAuthException:
                    // An OAuth failure is shown through OAuthStatus and reported as handled. Any
                    // other exception returns false.
                    Application.Instance.OAuthStatus = oAuthException.AuthStatus;
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            // Runs for every error, so a failed call still clears IsBusy. The busy mutex is not
            // held here when the command failed before SetBusy or after its own SetFree, or on
            // another thread; then there is nothing to release.
            try
            {
                Application.Instance.SetFree();
            }
            catch (ApplicationException)
            {
            }
            return result;
        }
    }
}
