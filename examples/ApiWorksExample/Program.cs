// The short example of UtilsLib.ApiWorks, run against the licence and sign-in stand-in: an account
// with a password, basic sign-in, the account, the add-ins, two admin calls, a licence request and
// the latest release.
using System;
using System.Linq;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.ApiWorks.ServerInterface;
using UtilsLib.Core;

namespace ApiWorksExample
{
    internal class Program
    {
        private static void Main()
        {
            var server = Server.GetInstance();
            // The tick count makes a new user name on each run, so create-user doesn't meet an
            // existing account.
            string userName = "example" + DateTime.Now.Ticks;

            // This token is used only to create the user.
            var token = server.SendCreateTokenRequest(new CreateTokenRequest());
            Print("create-token", token.Status, token.Data);
            var user = server.SendCreateUserRequest(new CreateUserRequest { Token = token.Data, Username = userName, Email = userName + "@example.test", Password = "secret" });
            Print("create-user", user.Status, user.Data);

            // A second token is used for sign-in; the wrong password and then the right one are
            // both sent with it, and the credentials below carry only this token.
            var signIn = server.SendCreateTokenRequest(new CreateTokenRequest());
            var wrong = server.SendBasicRequest(new BasicRequest { Token = signIn.Data, Username = userName, Password = "wrong" });
            Print("basic, wrong password", wrong.Status, wrong.Data);
            var basic = server.SendBasicRequest(new BasicRequest { Token = signIn.Data, Username = userName, Password = "secret" });
            Print("basic", basic.Status, basic.Data);

            var credentials = new Credentials { Token = signIn.Data };
            var account = server.SendAccountRequest(new AccountRequest(), credentials);
            Print("account", account.Status, account.Data);

            var addins = server.SendAvailableAddinsRequest(new AvailableAddinsRequest { UserName = userName }, credentials);
            PrintAddins(addins);

            // The first add-in's Id is parsed as a long, so a non-numeric Id throws
            // FormatException and an empty list throws before any admin call.
            var version = server.SendDeployAddinVersionRequest(new DeployAddinVersionRequest { AddinId = long.Parse(addins.Addins[0].Id), Version = "1.2", Cost = 200 }, credentials);
            Print("save_version", version.Success, version.Data);
            // version.Data.Id ties this Revit release to the version just saved, and a new Guid is
            // used each run.
            var revit = server.SendDeployRevitVersionRequest(new DeployRevitVersionRequest
            {
                VersionId = version.Data.Id, RevitVersion = "2022", Guid = Guid.NewGuid(), DownloadUrl = "http://127.0.0.1:18070/download/example-1.2-2022.msi"
            }, credentials);
            Print("save_revit_version", revit.Success, revit.Data);
            // Listing the add-ins again shows the version just deployed among the first add-in's
            // versions.
            PrintAddins(server.SendAvailableAddinsRequest(new AvailableAddinsRequest { UserName = userName }, credentials));

            // The licence is asked for the "1.2" version deployed above, by the first add-in's
            // first manifest code.
            var license = server.SendLicenseRequest(new GetLicenseRequest
            {
                UserName = userName, AddinGuid = addins.Addins[0].ManifestCodes[0].ToString(), Version = "1.2", DllHash = "0"
            }, credentials);
            Print("license", license.OperationStatus.ToStatusCode(), license.Messages);

            var update = server.SendUpdateRequest(new UpdateRequest());
            Console.WriteLine($"update: {update.OperationStatus.ToStatusCode()} version {update.Version} at {update.Url}");
        }

        /// <summary>
        /// Data is written through Serialization.Serialize, so nested answers print in full rather
        /// than as type names.
        /// </summary>
        private static void Print(string call, object status, object data) => Console.WriteLine($"{call}: {status} {Serialization.Serialize(data)}");

        private static void PrintAddins(AvailableAddinsAnswer answer)
        {
            Console.WriteLine($"available_addins: {answer.OperationStatus.ToStatusCode()}, balance {answer.Balance}");
            foreach (var addin in answer.Addins)
            {
                // Each version prints as its Id, "v" and its version, then its Revit entries in
                // brackets, for example "12 v1.2 (2022)".
                Console.WriteLine($"  {addin.Id} {addin.Name}: " + string.Join("; ", addin.Versions.Select(v => $"{v.Id} v{v.Version} ({string.Join(", ", v.Versions)})")));
            }
        }
    }
}
