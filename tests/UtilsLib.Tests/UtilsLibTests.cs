/*
 * Covers UtilsLib's building blocks: machine identity, view-model property binding, JSON
 * serialization targets, the API contract types and the server client's failure handling.
 * ServerFailureTests talk to the licence server address from the tests' App.config. There either
 * nothing listens, or a one-shot HttpListener answers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Mvvm;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.ApiWorks.ServerInterface;
using UtilsLib.Core;
using UtilsLib.WPF;
using Xunit;

namespace UtilsLib.Tests
{
    public class SensitiveDataTests
    {
        [Fact]
        public void IdentityComesFromThisMachine()
        {
            string hardware = SensitiveData.GetUniqueHardwareInfo();
            Assert.False(string.IsNullOrEmpty(hardware));
            Assert.Equal(hardware, SensitiveData.GetUniqueHardwareInfo());
            // The hardware string is stable between calls, and the current user name may carry a
            // prefix before a '/' whose last segment is the account name.
            Assert.Equal(Environment.UserName, SensitiveData.GetCurrentUserName().Split('/').Last());
        }
    }

    public class ViewModelBaseTests
    {
        private class Row : BindableBase
        {
            private string selected;
            public string Selected { get => selected; set => SetProperty(ref selected, value); }
            /// <summary>
            /// A BindingList raises ListChanged when items are added or cleared, so the binding can
            /// react to changes in the contents and not only to the property being replaced.
            /// </summary>
            public BindingList<string> Messages { get; } = new BindingList<string>();
        }

        private class SampleViewModel : ViewModelBase
        {
            private string selected;
            public string Selected { get => selected; set => SetProperty(ref selected, value); }
            /// <summary>
            /// Has only a private setter, so in the first fact it changes only through the binding.
            /// </summary>
            public string FirstMessage { get; private set; }

            public void Bind(Row row, string sourceProperty, string targetProperty, Func<object, object> converter = null) =>
                BindProperties(row, sourceProperty, targetProperty, converter);
        }

        [Fact]
        public void OneWayTargetFollowsTheBoundListsContents()
        {
            var row = new Row();
            var viewModel = new SampleViewModel();
            // The converter turns the whole list into its first item, or null when the list is
            // empty.
            viewModel.Bind(row, nameof(Row.Messages), nameof(SampleViewModel.FirstMessage), it => ((IEnumerable<string>)it).FirstOrDefault());

            row.Messages.Add("error");
            Assert.Equal("error", viewModel.FirstMessage);
            row.Messages.Clear();
            Assert.Null(viewModel.FirstMessage);
        }

        [Fact]
        public void BindingATargetAgainReplacesItsEarlierBinding()
        {
            var first = new Row { Selected = "a" };
            var second = new Row { Selected = "b" };
            var viewModel = new SampleViewModel();
            viewModel.Bind(first, nameof(Row.Selected), nameof(SampleViewModel.Selected));
            viewModel.Bind(second, nameof(Row.Selected), nameof(SampleViewModel.Selected));

            // Setting the target pushes the value to the second row only; the first binding was
            // dropped in both directions, as the next lines show.
            viewModel.Selected = null;
            Assert.Equal("a", first.Selected);
            Assert.Null(second.Selected);
            first.Selected = "c";
            Assert.Null(viewModel.Selected);
        }
    }

    public class SerializationTests
    {
        private class Sample
        {
            /// <summary>
            /// Private, but marked for JSON so that targets including private members can write it.
            /// </summary>
            [JsonProperty] private string secret;
            public string PublicName;

            /// <summary>
            /// Public parameterless constructor for the deserializer; the other one sets the secret
            /// for the test.
            /// </summary>
            public Sample() { }
            public Sample(string secret) { this.secret = secret; }
            public string GetSecret() => secret;
        }

        [Fact]
        public void TargetsDecideNamesAndPrivateMembers()
        {
            var sample = new Sample("s3") { PublicName = "n" };

            // The Api target writes camel-case names.
            Assert.Contains("\"publicName\":\"n\"", Serialization.Serialize(sample, Serialization.SerializationTargets.Api));
            string cache = Serialization.Serialize(sample, Serialization.SerializationTargets.Cache);
            Assert.Contains("\"secret\":\"s3\"", cache);
            Assert.Equal("s3", Serialization.Deserialize<Sample>(cache).GetSecret());
            // Serialize without a target also keeps the private field through a round trip.
            Assert.Equal("s3", Serialization.Deserialize<Sample>(Serialization.Serialize(sample)).GetSecret());
        }
    }

    public class ContractTests
    {
        [Fact]
        public void StatusDecodingOfCombinedFlags()
        {
            // StatusCode values combine as flags: IsStatus is true for each flag set and false for
            // the others, and an answer with no status counts as Success.
            var answer = new GetLicenseAnswer { OperationStatus = (int)(StatusCode.NotAllowed | StatusCode.Unauthorized) };
            Assert.True(answer.IsStatus(StatusCode.NotAllowed));
            Assert.True(answer.IsStatus(StatusCode.Unauthorized));
            Assert.False(answer.IsStatus(StatusCode.Success));
            Assert.False(answer.IsStatus(StatusCode.NoConnection));
            Assert.True(new GetLicenseAnswer().IsStatus(StatusCode.Success));

            // ToStatusCode maps a raw integer to a single code; zero gives Success.
            Assert.Equal(StatusCode.NotAllowed, 4100.ToStatusCode());
            Assert.Equal(StatusCode.Success, 0.ToStatusCode());
            Assert.Equal(StatusCode.ServerError, (1 << 20).ToStatusCode());
        }

        [Fact]
        public void VersionsOrderNumerically()
        {
            var versions = new[] { "1.10", "1.9", "2.0" }.Select(v => new VersionInfo { Version = v }).ToList();
            versions.Sort();
            Assert.Equal(new[] { "1.9", "1.10", "2.0" }, versions.Select(v => v.Version));
            // Only the parts both versions have are compared, so 1.2 and 1.2.5 are equal in either
            // order.
            Assert.Equal(0, new VersionInfo { Version = "1.2" }.CompareTo(new VersionInfo { Version = "1.2.5" }));
            Assert.Equal(0, new VersionInfo { Version = "1.2.5" }.CompareTo(new VersionInfo { Version = "1.2" }));

            var revits = new[] { "2021", "2019", "2020" }.Select(v => new RevitVersionInfo { RevitVersion = v }).ToList();
            revits.Sort();
            // RevitVersionInfo sorts by year, and its string form is the year itself.
            Assert.Equal("2019,2020,2021", string.Join(",", revits));
            // A year that is not a number compares equal to 2020.
            Assert.Equal(0, new RevitVersionInfo { RevitVersion = "x" }.CompareTo(new RevitVersionInfo { RevitVersion = "2020" }));
        }

        [Fact]
        public void RequestsCarryTheirFieldsInQueryAndJson()
        {
            var request = new GetLicenseRequest { AddinGuid = "a b", Version = "1.0", UserName = "me" };
            // ToQueryString escapes values, so a space becomes %20; the test does not rely on pair
            // order and sorts the pairs first.
            Assert.Equal(new[] { "AddinGuid=a%20b", "UserName=me", "Version=1.0" }, request.ToQueryString().Split('&').OrderBy(p => p));
            // ToJson keeps the property names as written, unlike the Api target's camel case.
            Assert.Contains("\"AddinGuid\":\"a b\"", request.ToJson());
            Assert.Contains("\"UserName\":\"me\"", request.ToJson());
        }

        [Fact]
        public void MessagesThatDifferOnlyInTextAreOne()
        {
            var first = new ServerMessage { Message = "Licence refused.", Type = WarningLevel.Warning, Id = "license-refused" };
            var second = new ServerMessage { Message = "Lizenz verweigert.", Type = WarningLevel.Warning, Id = "license-refused" };
            // Equality ignores the message text, so two translations with the same Id and Type
            // collapse into one set entry.
            Assert.Single(new HashSet<ServerMessage> { first, second });
        }
    }

    /// <summary>
    /// The tests' App.config points the licence server at 127.0.0.1:18071.
    /// </summary>
    public class ServerFailureTests
    {
        [Fact]
        public void UnreachableServerIsNoConnection()
        {
            // Nothing listens on the configured port here, so the request fails to connect and
            // maps to NoConnection.
            var answer = Server.GetInstance().SendUpdateRequest(new UpdateRequest());
            Assert.Equal(StatusCode.NoConnection, answer.OperationStatus.ToStatusCode());
        }

        [Fact]
        public void UnreadableBodyIsServerError()
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:18071/");
                listener.Start();
                // Answers exactly one request with a body that is not JSON.
                Task.Run(() =>
                {
                    var context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("<html>not json</html>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                var answer = Server.GetInstance().SendLicenseRequest(new GetLicenseRequest { UserName = "me" }, new Credentials { Token = "t" });
                // A reply that cannot be parsed maps to ServerError rather than NoConnection.
                Assert.Equal(StatusCode.ServerError, answer.OperationStatus.ToStatusCode());
            }
        }

        [Fact]
        public void HeaderOfACopyStaysOffTheSingleton()
        {
            // WithHeader's result is thrown away; the singleton's private headers map, read by
            // reflection, must not gain the key.
            Server.GetInstance().WithHeader("TaldaTor-Test", "copy");
            var headers = (Dictionary<string, string>)typeof(Server).GetField("headers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server.GetInstance());
            Assert.False(headers.ContainsKey("TaldaTor-Test"));
        }
    }
}
