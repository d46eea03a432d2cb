/*
 * Drives the service in-process. LicenseManagerV2Proxy is called directly, V1Wrapper and
 * OAuthAuthorizer are created per call, and HostedService starts the real hosts for the two tests
 * that need endpoints. The StandIn class fixture is one instance for the whole class, so each test
 * signs in its own user name to keep state apart. The expected answers pin down which service jobs
 * succeed and which are refused, with the message Id each refusal carries.
 */
using System.IO;
using System.Linq;
using System.ServiceModel;
using FenvoTor.ServiceOperationContract;
using FenvoTor.ServiceOperationContract.Licensing;
using UtilsLib.ApiWorks.Contracts;
using Xunit;

namespace FenvoTor.Tests
{
    /// <summary>
    /// The service's jobs through LicenseManagerV2Proxy, V1Wrapper and OAuthAuthorizer, as its hosts
    /// join them, against the stand-in.
    /// </summary>
    public class ServiceJobTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// In GUID form so GetLicense and GetCustomProperty pass their code check; "not-a-guid"
        /// below shows that check giving WrongInput.
        /// </summary>
        private const string ManifestCode = "6c1f3a52-0d4e-4b7a-9a51-2f7e8c3d1b10";
        private readonly LicenseManagerV2Proxy service = new LicenseManagerV2Proxy();
        /// <summary>
        /// This test assembly's own file, used as an add-in path that exists; an empty path gives
        /// WrongInput.
        /// </summary>
        private readonly string addinPath = typeof(StandIn).Assembly.Location;

        /// <summary>
        /// OnStart and OnStop are protected, so this subclass exposes them to run the service's
        /// start and stop without the service control manager.
        /// </summary>
        private class HostedService : LicenseManagerService
        {
            public void Start() => OnStart(null);
            public void Stop() => OnStop();
        }

        [Fact]
        public void StartOpensTheHostsAndStopSavesTheStorage()
        {
            var host = new HostedService();
            host.Start();
            Assert.All(new[] { host.LicenseServiceHostV1, host.LicenseServiceHostV2, host.OAuthServiceHost },
                serviceHost => Assert.Equal(CommunicationState.Opened, serviceHost.State));

            // Deleting the storage file first makes the last assert show that this Stop wrote it,
            // not an earlier run.
            File.Delete(Path.Combine(service.GetExecutingPath(), "misc.kup"));
            host.Stop();
            Assert.Null(host.LicenseServiceHostV2);
            Assert.True(File.Exists(Path.Combine(service.GetExecutingPath(), "misc.kup")));
        }

        [Fact]
        public void CyviTiaContractsReadTheServiceAnswers()
        {
            var host = new HostedService();
            host.Start();
            try
            {
                // A separate client built from the client-side contracts over plain HTTP. A
                // mismatch between the contract names in ServiceAnswers and what the service
                // writes would show up here as empty or failing answers.
                var client = new ChannelFactory<CyviTia.FenvoTorV2.ILicenseManagerV2>(new BasicHttpBinding(),
                    new EndpointAddress("http://127.0.0.1:18073/LicenseManager/V2")).CreateChannel();
                var trial = client.RequestTrial("wire-user");
                Assert.Equal(StatusCode.NotAllowed, trial.LegacyCode);
                Assert.Equal("trial-refused", trial.Messages.Single().Id);
                Assert.Equal(WarningLevel.Warning, trial.Messages.Single().Type);

                // Signed in after the refused trial and before GetUserInfo, because an unknown
                // user's info comes back Unauthorized, as "nobody" shows in a later test.
                StandIn.SignIn("wire-user");
                var info = client.GetUserInfo("wire-user");
                Assert.Equal(StatusCode.Success, info.LegacyCode);
                Assert.EndsWith("@example.test", info.Data.Email);
                Assert.Equal("Sheet Numbering", info.Data.AvailableAddins[0].Name);
                Assert.Equal("1.0", info.Data.AvailableAddins[0].Versions[0].Version);
            }
            finally
            {
                // Stopping in finally releases the hosts' endpoints even when an assert fails, so
                // later tests can start them again.
                host.Stop();
            }
        }

        [Fact]
        public void TrialIsRefusedAndNoUserIsStored()
        {
            var answer = service.RequestTrial("trial-user");
            Assert.Equal(StatusCode.NotAllowed, answer.LegacyCode);
            Assert.Equal("trial-refused", answer.Messages.Single().Id);
            Assert.False(service.CheckAuthorized("trial-user"));
            // V1Wrapper answers with serialized text rather than an object, so the test only looks
            // for the status field's value in it.
            Assert.Contains("\"OperationStatus\":4", new V1Wrapper().RequestTrial("trial-user"));
            Assert.Equal(StatusCode.WrongInput, service.RequestTrial(" ").LegacyCode);
        }

        [Fact]
        public void DelegatedSignInWaitsForTheLink()
        {
            var authorizer = new OAuthAuthorizer();
            var (status, link) = authorizer.GetDelegateLink("delegate-user");
            Assert.Equal(AuthStatus.Success, status);
            // The sign-in stays pending until the link is fetched, and fetching it completes the
            // sign-in, so the order of these steps matters.
            Assert.Equal(AuthStatus.PendingAuthentication, authorizer.WaitAuthorization("delegate-user"));

            new System.Net.WebClient().DownloadString(link);
            Assert.Equal(AuthStatus.Success, authorizer.WaitAuthorization("delegate-user"));
            Assert.True(service.CheckAuthorized("delegate-user"));
        }

        [Fact]
        public void UserInfoHoldsTheAccountAndTheCatalogue()
        {
            StandIn.SignIn("info-user");
            var answer = service.GetUserInfo("info-user");

            Assert.Equal(StatusCode.Success, answer.LegacyCode);
            Assert.EndsWith("@example.test", answer.Data.Email);
            Assert.NotNull(answer.Data.DisplayName);
            Assert.Equal(2, answer.Data.AvailableAddins.Count);
            // A newly signed-in user has no balance and no add-in statuses, while the catalogue
            // already lists two add-ins.
            Assert.Equal(0u, answer.Data.Balance);
            Assert.Empty(answer.Data.AddinStatuses);
            Assert.Equal(StatusCode.Unauthorized, service.GetUserInfo("nobody").LegacyCode);
        }

        [Fact]
        public void LicenseIsRefused()
        {
            StandIn.SignIn("license-user");
            var answer = service.GetLicense(ManifestCode, "1.0", addinPath, "license-user");

            Assert.Equal(string.Empty, answer.Data);
            Assert.Equal(StatusCode.NotAllowed, answer.LegacyCode);
            Assert.Equal("license-refused", answer.Messages.Single().Id);
            Assert.Contains("\"OperationStatus\":4", new V1Wrapper().GetLicense(ManifestCode, "1.0", addinPath, "license-user"));
            Assert.Equal(StatusCode.WrongInput, service.GetLicense("not-a-guid", "1.0", addinPath, "license-user").LegacyCode);
            Assert.Equal(StatusCode.WrongInput, service.GetLicense(ManifestCode, "1.0", "", "license-user").LegacyCode);
        }

        [Fact]
        public void PurchaseReturnAndDemoAreRefused()
        {
            StandIn.SignIn("buyer");
            foreach (var answer in new[] { service.BuyAddin("1", "buyer"), service.ReturnAddin("1", "buyer"), service.StartDemoPeriod("1", "buyer") })
            {
                Assert.False(answer.Data);
                Assert.Equal(StatusCode.NotAllowed, answer.LegacyCode);
                Assert.Equal("activation-refused", answer.Messages.Single().Id);
            }
            // A user who never signed in gets Unauthorized instead of NotAllowed.
            Assert.Equal(StatusCode.Unauthorized, service.BuyAddin("1", "nobody").LegacyCode);
        }

        [Fact]
        public void UpdateOfANewerRelease()
        {
            // Only the file name at the end of the link is checked; the update is offered but not
            // required.
            Assert.EndsWith("LicenseManager-2.0.0.msi", service.CheckUpdates().Data);
            Assert.False(service.IsUpdateRequired());
        }

        [Fact]
        public void MutedMessageIsFilteredOut()
        {
            StandIn.SignIn("muting-user");
            // Muting returns true only the first time for an id. After that, the refusal message
            // with that id is dropped from the user's answers.
            Assert.True(service.MuteNotification("muting-user", "activation-refused"));
            Assert.False(service.MuteNotification("muting-user", "activation-refused"));
            Assert.Empty(service.BuyAddin("1", "muting-user").Messages);
        }

        [Fact]
        public void CustomPropertyIsRefused()
        {
            StandIn.SignIn("property-user");
            var answer = service.GetCustomProperty(ManifestCode, "1.0", "property-user", "plan", 60000);
            Assert.Equal(string.Empty, answer.Data);
            Assert.Equal(StatusCode.NotAllowed, answer.LegacyCode);
            // An unknown version gives the same empty Data; its status is not checked.
            Assert.Equal(string.Empty, service.GetCustomProperty(ManifestCode, "9.9", "property-user", "plan", 60000).Data);
        }

        [Fact]
        public void ReleasedUserIsRemoved()
        {
            StandIn.SignIn("leaving-user");
            // Releasing the hardware also removes the user, so the user is no longer authorized.
            Assert.True(service.ReleaseHardware("leaving-user").Data);
            Assert.False(service.CheckAuthorized("leaving-user"));
        }

        [Fact]
        public void TempTokenForASignedInUserOnly()
        {
            StandIn.SignIn("token-user");
            var (status, token) = new OAuthAuthorizer().GetTempTokenKey("token-user");
            Assert.Equal(AuthStatus.Success, status);
            Assert.False(string.IsNullOrEmpty(token));
            // A user who never signed in gets NotAuthenticated and no token.
            Assert.Equal(AuthStatus.NotAuthenticated, new OAuthAuthorizer().GetTempTokenKey("nobody").Item1);
        }

        [Fact]
        public void ExecutingPathIsTheServiceFolder()
        {
            // This is the same folder where Stop writes misc.kup in the first test.
            Assert.Equal(Path.GetDirectoryName(typeof(LicenseManagerService).Assembly.Location), service.GetExecutingPath());
        }
    }
}
