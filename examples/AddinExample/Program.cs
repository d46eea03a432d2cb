// The short example of CyviTia, standing for an add-in: it calls the running licence service through
// the client contracts and prints each answer.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CyviTia.FenvoTorV2;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Core;
using ILicenseManagerV1 = CyviTia.FenvoTor.ILicenseManager;
using IOAuthAuthorizer = CyviTia.OAuthService.IOAuthAuthorizer;

namespace AddinExample
{
    internal class Program
    {
        private static void Main()
        {
            // Each channel is built from the endpoint configuration with the "*" name, which takes
            // the endpoint configured for that contract, so the example needs a config file
            // listing all three contracts.
            var service = new ChannelFactory<ILicenseManagerV2>("*").CreateChannel();
            var serviceV1 = new ChannelFactory<ILicenseManagerV1>("*").CreateChannel();
            var authorizer = new ChannelFactory<IOAuthAuthorizer>("*").CreateChannel();
            string user = SensitiveData.GetCurrentUserName();

            // The link is printed for the user to open; the loop below then asks every 2 seconds
            // until the status stops being PendingAuthentication, with no time limit.
            var (status, link) = authorizer.GetDelegateLink(user);
            Console.WriteLine($"GetDelegateLink: {status}, open {link} to sign in");
            while ((status = authorizer.WaitAuthorization(user)) == AuthStatus.PendingAuthentication)
            {
                Thread.Sleep(2000);
            }
            Console.WriteLine($"WaitAuthorization: {status}; CheckAuthorized: {service.CheckAuthorized(user)}");

            var info = service.GetUserInfo(user);
            // The null-conditional reads print blanks when Data is null, and the add-in list then
            // falls back to an empty array.
            Print("GetUserInfo", $"{info.Data?.DisplayName} <{info.Data?.Email}>, balance {info.Data?.Balance}, add-ins: "
                + string.Join(", ", info.Data?.AvailableAddins.Select(a => a.Name) ?? new string[0]), info.LegacyCode, info.Messages);

            // The calls below need at least one add-in, so First throws on an account with none
            // and everything after it is skipped.
            var addin = info.Data.AvailableAddins.First();
            string file = typeof(Program).Assembly.Location;
            // The example's own assembly path is sent as the calling file, with the first manifest
            // code and the first version of that add-in.
            var license = service.GetLicense(addin.ManifestCodes[0].ToString(), addin.Versions[0].Version, file, user);
            Print("GetLicense", license.Data, license.LegacyCode, license.Messages);
            // The V1 contract gets the same arguments, and its whole answer is printed through its
            // ToString.
            Console.WriteLine("GetLicense (V1): " + serviceV1.GetLicense(addin.ManifestCodes[0].ToString(), addin.Versions[0].Version, file, user));

            // The first message of the licence answer is muted, so the second GetLicense shows the
            // answer without it; with no messages the id is null.
            string messageId = license.Messages.FirstOrDefault()?.Id;
            Console.WriteLine($"MuteNotification({messageId}): {service.MuteNotification(user, messageId)}");
            license = service.GetLicense(addin.ManifestCodes[0].ToString(), addin.Versions[0].Version, file, user);
            Print("GetLicense after muting", license.Data, license.LegacyCode, license.Messages);

            var property = service.GetCustomProperty(addin.ManifestCodes[0].ToString(), addin.Versions[0].Version, user, "plan", 60000);
            Print("GetCustomProperty", property.Data, property.LegacyCode, property.Messages);

            var update = service.CheckUpdates();
            Print("CheckUpdates", update.Data, update.LegacyCode, update.Messages);

            var release = service.ReleaseHardware(user);
            Print("ReleaseHardware", release.Data, release.LegacyCode, release.Messages);
            // Authorization is checked again after the release to show its effect.
            Console.WriteLine($"CheckAuthorized: {service.CheckAuthorized(user)}");

            var trial = service.RequestTrial(user);
            Print("RequestTrial", trial.Data, trial.LegacyCode, trial.Messages);
        }

        /// <summary>
        /// A null message list prints as empty brackets; one message with Id "a" and text "b"
        /// prints as "[a: b]".
        /// </summary>
        private static void Print(string call, object data, StatusCode code, System.Collections.Generic.List<ServerMessage> messages) =>
            Console.WriteLine($"{call}: data '{data}', {code}, messages: [{string.Join("; ", messages?.Select(m => $"{m.Id}: {m.Message}") ?? new string[0])}]");
    }
}
