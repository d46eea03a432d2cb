/*
 * Runs as a Windows service that hosts three WCF endpoints: two license manager versions and an
 * OAuth authorizer. OnStart closes any hosts left from an earlier start, creates new ServiceHost
 * instances, opens them and logs the assembly version. OnStop runs the shutdown on a background
 * task, which saves the local user storage to disk and then closes each host. Start and stop
 * failures are only logged and not rethrown.
 */
using FenvoTor.ServiceOperationContract;
using FenvoTor.ServiceOperationContract.Licensing;
using FenvoTor.UserStorage;
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading.Tasks;
using static UtilsLib.Core.Logging.Logger;

namespace FenvoTor
{
    public class LicenseManagerService : ServiceBase
    {
        public ServiceHost LicenseServiceHostV1;
        public ServiceHost LicenseServiceHostV2;
        public ServiceHost OAuthServiceHost;

        /// <summary>
        /// Fetched through GetInstance on every access; this class keeps no reference of its own.
        /// </summary>
        LocalUserStorage UserStorage => LocalUserStorage.GetInstance();

        public LicenseManagerService()
        {
            ServiceName = Configuration.ServiceName;
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Closing first means a repeated start does not leave the earlier hosts open.
                LicenseServiceHostV1?.Close();
                LicenseServiceHostV2?.Close();
                OAuthServiceHost?.Close();

                LicenseServiceHostV1 = new ServiceHost(typeof(V1Wrapper));
                LicenseServiceHostV2 = new ServiceHost(typeof(LicenseManagerV2Proxy));
                OAuthServiceHost = new ServiceHost(typeof(OAuthAuthorizer));

                // Hosts open in this order; if one throws, the later ones stay unopened and the
                // catch only logs the message.
                LicenseServiceHostV1.Open();
                LicenseServiceHostV2.Open();
                OAuthServiceHost.Open();

                WriteLine(string.Format("Service v.{0} started.", Assembly.GetExecutingAssembly().GetName().Version));
            }
            catch (Exception ex)
            {
                WriteLine("Unable to start service with error: \n" + ex.Message);
            }
        }

        protected override void OnStop()
        {
            const int MaxTimeout = 10000;
            var task = Task.Factory.StartNew(TryCloseService);

            // While shutdown has not finished after each 10 seconds, the service asks Windows for
            // another 10 seconds, so a slow save is not cut off.
            while (!task.Wait(MaxTimeout))
            {
                RequestAdditionalTime(MaxTimeout);
            }
        }

        void TryCloseService()
        {
            try
            {
                // Saved before any host closes; if saving throws, the hosts are left open and only
                // the error is logged.
                UserStorage.SaveToDisk();

                if (LicenseServiceHostV1 != null)
                {
                    LicenseServiceHostV1.Close();
                    LicenseServiceHostV1 = null;
                }

                if (LicenseServiceHostV2 != null)
                {
                    LicenseServiceHostV2.Close();
                    LicenseServiceHostV2 = null;
                }

                if (OAuthServiceHost != null)
                {
                    OAuthServiceHost.Close();
                    OAuthServiceHost = null;
                }

                WriteLine("Service stopped.");
            }
            catch (Exception ex)
            {
                WriteLine("Unable to stop service with error: \n" + ex.Message);
            }
        }
    }
}
