// Stand-in for the licence server and the sign-in server, which can't be had here. One HttpListener
// on 127.0.0.1 answers every endpoint UtilsLib.ApiWorks calls, in the JSON shapes of its Contracts
// classes. Accounts and tokens live in memory; the catalogue and the latest release come from
// catalogue.json beside the program. It never grants a licence, a trial, a purchase or a custom
// property.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using UtilsLib.ApiWorks.Contracts;

namespace LicenseServer
{
    internal class Account
    {
        public string Id;
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;

        public AccountData ToData() => new AccountData
        {
            Id = Id, Username = Username, Email = Email, DisplayName = DisplayName,
            PasswordBound = Password != null, EmailConfirmed = Email != null
        };
    }

    internal class Catalogue
    {
        public List<AddinInfo> Addins;
        public UpdateAnswer Release;
    }

    internal class Program
    {
        private static string baseUrl;
        private static Catalogue catalogue;
        private static readonly List<Account> accounts = new List<Account>();
        // A token that maps to null exists but is not signed in yet.
        private static readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private static readonly Dictionary<long, RevitVersionInfo> revitVersions = new Dictionary<long, RevitVersionInfo>();
        private static long lastId = 100;

        private static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"] ?? "18070";
            baseUrl = $"http://127.0.0.1:{port}/";
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            catalogue = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(Path.Combine(folder, "catalogue.json")));
            foreach (var revit in catalogue.Addins.SelectMany(a => a.Versions).SelectMany(v => v.Versions))
            {
                revitVersions[++lastId] = revit;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Console.WriteLine("Licence and sign-in stand-in listening on " + baseUrl);

            while (true)
            {
                var context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string header = context.Request.Headers["Authorization"];
                string bearer = header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
                string answer;
                try
                {
                    answer = Answer(path, body, bearer, context.Request.QueryString["token"]);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    answer = ex.Message;
                }
                Console.WriteLine($"{context.Request.HttpMethod} {path} -> {answer}");
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "Not found");
                context.Response.StatusCode = answer == null ? 404 : context.Response.StatusCode;
                context.Response.ContentType = path.EndsWith("/confirm") ? "text/plain" : "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Answer(string path, string body, string bearer, string queryToken)
        {
            const string auth = OAuthMethodsConfig.OAuthApiPath + "/";
            const string service = LicenseMethodsConfiguration.LicenseServerApiPath + "/";
            const string admin = AdminMethodsConfig.AdminApiPath + "/";

            if (path.StartsWith(auth))
            {
                return path == auth + "confirm" ? Confirm(queryToken) : JsonConvert.SerializeObject(SignIn(path.Substring(auth.Length), body, bearer));
            }
            if (path.StartsWith(service))
            {
                return JsonConvert.SerializeObject(License(path.Substring(service.Length), bearer));
            }
            if (path.StartsWith(admin))
            {
                return JsonConvert.SerializeObject(Admin(path.Substring(admin.Length), body, bearer));
            }
            return null;
        }

        #region Sign-in

        private static Account NewAccount(string username, string email, string password)
        {
            var account = new Account { Id = (++lastId).ToString(), Username = username, Email = email, Password = password, DisplayName = username };
            accounts.Add(account);
            return account;
        }

        private static string NewToken(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = account;
            return token;
        }

        /// <summary>
        /// Opening a delegate, Google or Autodesk link signs its token in as a new account, as the
        /// provider's login would.
        /// </summary>
        private static string Confirm(string token)
        {
            if (token == null || !tokens.ContainsKey(token))
            {
                return "Unknown or expired link.";
            }
            if (tokens[token] == null)
            {
                string name = "user" + (lastId + 1);
                tokens[token] = NewAccount(name, name + "@example.test", null);
            }
            return "Signed in as " + tokens[token].Username + ". You can close this page.";
        }

        private static object SignIn(string method, string body, string bearer)
        {
            var request = JsonConvert.DeserializeObject<CreateUserRequest>(body == "" ? "{}" : body);
            string token = method == "retrieve-token" ? JsonConvert.DeserializeObject<RetrieveTokenRequest>(body).Request
                : method == "account" ? bearer : request.Token;
            bool known = token != null && tokens.ContainsKey(token);
            Account account = known ? tokens[token] : null;

            switch (method)
            {
                case "create-token":
                    return Status(AuthStatus.Success, NewToken(null));
                case "delegate":
                case "google":
                case "autodesk":
                    return known ? Status(AuthStatus.Success, $"{baseUrl}auth/v1/confirm?token={token}") : Status(AuthStatus.BadToken);
                case "account":
                    return !known ? Status(AuthStatus.BadToken) : account == null ? Status(AuthStatus.PendingAuthentication) : Status(AuthStatus.Success, account.ToData());
                case "create-user":
                    if (!known)
                    {
                        return Status(AuthStatus.BadToken);
                    }
                    if (string.IsNullOrWhiteSpace(request.Username) || string.IsNullOrWhiteSpace(request.Password))
                    {
                        return Status(AuthStatus.InvalidData);
                    }
                    if (accounts.Any(a => a.Username == request.Username))
                    {
                        return Status(AuthStatus.AlreadyExists);
                    }
                    tokens[token] = NewAccount(request.Username, request.Email, request.Password);
                    return Status(AuthStatus.Success, tokens[token].ToData());
                case "basic":
                    var match = accounts.FirstOrDefault(a => a.Username == request.Username && a.Password != null && a.Password == request.Password);
                    if (!known)
                    {
                        return Status(AuthStatus.BadToken);
                    }
                    if (match == null)
                    {
                        return Status(AuthStatus.NotAuthenticated);
                    }
                    tokens[token] = match;
                    return Status(AuthStatus.Success, match.ToData());
                case "recreate-token":
                case "clone-token":
                case "retrieve-token":
                    return known ? Status(AuthStatus.Success, NewToken(account)) : Status(AuthStatus.BadToken);
                case "destroy-token":
                    if (!known)
                    {
                        return Status(AuthStatus.BadToken);
                    }
                    foreach (var own in tokens.Where(t => t.Key == token || (account != null && t.Value == account)).Select(t => t.Key).ToList())
                    {
                        tokens.Remove(own);
                    }
                    return Status(AuthStatus.Success);
                default:
                    return null;
            }
        }

        private static object Status(AuthStatus status, object data = null) => new { Status = status, Data = data };

        #endregion

        #region Licence

        private static LicenseAnswer License(string method, string bearer)
        {
            if (method == "update")
            {
                return catalogue.Release;
            }
            if (method == "trial")
            {
                return bearer != null && tokens.TryGetValue(bearer, out var trialAccount) && trialAccount != null
                    ? new TrialAnswer { TimeToExpire = -1 }
                    : Refuse(new TrialAnswer(), StatusCode.NotAllowed, "trial-refused", "Trial accounts are not available.");
            }
            if (bearer == null)
            {
                return Refuse(new GetLicenseAnswer(), StatusCode.Unauthorized, "sign-in-required", "Please sign in.");
            }
            if (!tokens.TryGetValue(bearer, out var account) || account == null)
            {
                var unknown = Refuse(new GetLicenseAnswer(), StatusCode.Unauthorized, "sign-in-lost", "Your sign-in is no longer valid.");
                unknown.Action = Actions.DROP_AUTHENTICATION;
                return unknown;
            }

            switch (method)
            {
                case "available_addins":
                    return new AvailableAddinsAnswer { Addins = catalogue.Addins, Balance = 0, Testing = false };
                case "addin_status":
                    return new AddinStatusAnswer { Addins = new List<AddinStatus>() };
                case "unbind_hardware":
                    return new ReleaseHardwareAnswer();
                case "license":
                    return Refuse(new GetLicenseAnswer(), StatusCode.NotAllowed, "license-refused", "No licence is granted for this add-in.");
                case "change_activation":
                    return Refuse(new ChangeActivationAnswer(), StatusCode.NotAllowed, "activation-refused", "Purchases, returns and demos are not available.");
                case "addin_properties":
                    return Refuse(new CustomPropertiesAnswer { Properties = new Dictionary<string, Dictionary<string, string>>() },
                        StatusCode.NotAllowed, "properties-refused", "No custom properties are granted.");
                default:
                    return null;
            }
        }

        private static T Refuse<T>(T answer, StatusCode code, string id, string text) where T : LicenseAnswer
        {
            answer.OperationStatus = (int)code;
            answer.Messages = new List<ServerMessage> { new ServerMessage { Id = id, Message = text, Type = WarningLevel.Warning } };
            return answer;
        }

        #endregion

        #region Admin

        private static object Admin(string method, string body, string bearer)
        {
            if (bearer == null || !tokens.TryGetValue(bearer, out var account) || account == null)
            {
                return new { Success = false };
            }

            if (method == "save_version")
            {
                var request = JsonConvert.DeserializeObject<DeployAddinVersionRequest>(body);
                var addin = catalogue.Addins.FirstOrDefault(a => a.Id == request.AddinId.ToString());
                if (addin == null)
                {
                    return new { Success = false };
                }
                var version = addin.Versions.FirstOrDefault(v => request.VersionId != null && v.Id == request.VersionId.ToString());
                if (version == null)
                {
                    version = new VersionInfo { Id = (++lastId).ToString(), Versions = new List<RevitVersionInfo>() };
                    addin.Versions.Add(version);
                }
                version.Version = request.Version;
                version.Cost = (uint)request.Cost;
                version.Test = request.Testing;
                return new
                {
                    Success = true,
                    Data = new ApiAddinVersion { Id = long.Parse(version.Id), Version = version.Version, Cost = request.Cost, Testing = version.Test, RevitVersions = new List<ApiRevitVersionInfo>() }
                };
            }

            if (method == "save_revit_version")
            {
                var request = JsonConvert.DeserializeObject<DeployRevitVersionRequest>(body);
                var version = catalogue.Addins.SelectMany(a => a.Versions).FirstOrDefault(v => v.Id == request.VersionId.ToString());
                if (version == null)
                {
                    return new { Success = false };
                }
                long id = request.RevitVersionId ?? ++lastId;
                if (!revitVersions.TryGetValue(id, out var revit))
                {
                    revit = revitVersions[id] = new RevitVersionInfo();
                    version.Versions.Add(revit);
                }
                revit.RevitVersion = request.RevitVersion;
                revit.ProductCode = request.Guid.ToString();
                revit.LinkToDownload = request.DownloadUrl;
                return new { Success = true, Data = new ApiRevitVersionInfo { Id = id, Version = revit.RevitVersion, Guid = request.Guid, DownloadUrl = revit.LinkToDownload } };
            }
            return null;
        }

        #endregion
    }
}
