/*
 * Exercises the licence service's client-side rules in small xUnit facts: a cache that falls back
 * to stored values, an executor that turns server actions into halts and local state changes,
 * message muting, encrypted user storage and input validation. Several facts share process-wide
 * singletons such as LocalUserStorage.GetInstance(), so any fact that changes one puts it back
 * before it returns. Tests in this assembly run one at a time, so no fact sees that shared state
 * half-changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using FenvoTor.ServiceOperationContract;
using FenvoTor.ServiceOperationContract.Licensing;
using FenvoTor.UserStorage;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Core;
using Xunit;

namespace FenvoTor.Tests
{
    public class TransparentCacheTests
    {
        /// <summary>
        /// Loader that always throws, so any result must come from what the cache already holds.
        /// </summary>
        private static string Fail(string key) => throw new InvalidOperationException("offline");

        [Fact]
        public void FreshCachedAndMissedValues()
        {
            var cache = new TransparentCache<string, string>();
            Assert.Equal("v1", cache.GetData("k", key => "v1"));
            // With the loader failing, the key stored by the previous call is still answered from
            // the cache, while an unknown key raises CacheMissedException carrying the loader's
            // exception as its InnerException.
            Assert.Equal("v1", cache.GetData("k", Fail));
            Assert.IsType<InvalidOperationException>(Assert.Throws<CacheMissedException>(() => cache.GetData("other", Fail)).InnerException);

            // Each entry is a tuple of value (Item1) and the time it was stored (Item2); this one
            // is stamped long ago, so the lookup misses even though the key is present.
            var stale = Serialization.Deserialize<TransparentCache<string, string>>(
                "{\"internalCache\":{\"k\":{\"Item1\":\"old\",\"Item2\":\"2020-01-01T00:00:00\"}}}");
            Assert.Throws<CacheMissedException>(() => stale.GetData("k", Fail));
        }
    }

    public class ActionExecutorTests
    {
        /// <summary>
        /// Builds an answer with the given action, a NoConnection status and one message with Id
        /// "m", so the halt exception's fields can be checked against known values.
        /// </summary>
        private static GetLicenseAnswer Answer(Actions action) => new GetLicenseAnswer
        {
            Action = action,
            OperationStatus = (int)StatusCode.NoConnection,
            Messages = new List<ServerMessage> { new ServerMessage { Id = "m" } }
        };

        [Fact]
        public void ProceedPassesAndEveryOtherActionHalts()
        {
            var user = new User { WindowsUserName = "u", AuthenticationToken = "token" };
            var proceed = Answer(Actions.PROCEED);
            Assert.Same(proceed, ActionExecutor.CatchAction(proceed, user));

            var halt = Assert.Throws<TaldaTorHaltException>(() => ActionExecutor.CatchAction(Answer(Actions.HALT), user));
            Assert.Equal(StatusCode.NoConnection, halt.LegacyCode);
            Assert.Equal("m", halt.Messages[0].Id);
            // A plain HALT leaves the token alone; the same user is reused below, so this check
            // must come before DROP_AUTHENTICATION clears it.
            Assert.Equal("token", user.GetCredentials().Token);

            Assert.Throws<TaldaTorHaltException>(() => ActionExecutor.CatchAction(Answer(Actions.DROP_AUTHENTICATION), user));
            Assert.Null(user.GetCredentials().Token);
        }

        [Fact]
        public void ForceUpdateAndSynchronizeChangeLocalState()
        {
            var storage = LocalUserStorage.GetInstance();
            // FORCE_UPDATE halts as well and leaves the proxy reporting that an update is
            // required; the flag lives on the shared storage, so it is cleared right after for the
            // facts that follow.
            Assert.Throws<TaldaTorHaltException>(() => ActionExecutor.CatchAction(Answer(Actions.FORCE_UPDATE), new User()));
            Assert.True(new LicenseManagerV2Proxy().IsUpdateRequired());
            storage.IsUpdateRequired = false;

            var user = new User();
            var key = new CommandInfo(Guid.NewGuid(), "1.0", "hash");
            user.LicenseCache.GetData(key, info => "license");
            user.Properties["11"] = new Dictionary<string, (string, DateTime)> { ["plan"] = ("pro", DateTime.Now) };
            Assert.Throws<TaldaTorHaltException>(() => ActionExecutor.CatchAction(Answer(Actions.SYNCHRONIZE), user));
            // SYNCHRONIZE empties the user's properties and also its licence cache, so a failing
            // loader now misses the key seeded above.
            Assert.Empty(user.Properties);
            Assert.Throws<CacheMissedException>(() => user.LicenseCache.GetData(key, info => throw new InvalidOperationException()));
        }
    }

    public class MessageFilterTests
    {
        [Fact]
        public void MutedMessagesAreDropped()
        {
            var user = new User { MutedMessageIdIndex = { "muted" } };
            var answer = new GetLicenseAnswer
            {
                Messages = new List<ServerMessage> { new ServerMessage { Id = "muted" }, new ServerMessage { Id = "shown" }, new ServerMessage() }
            };
            // Of the three messages only the muted Id is removed; the message without an Id is
            // kept, so 2 remain.
            Assert.Equal(2, answer.FilterMessagesFor(user).Messages.Count);
            Assert.Empty(new GetLicenseAnswer().FilterMessagesFor(user).Messages);
            // With a null user even a message without an Id is dropped, so nothing remains.
            Assert.Empty(new GetLicenseAnswer { Messages = new List<ServerMessage> { new ServerMessage() } }.FilterMessagesFor(null).Messages);
        }
    }

    public class LocalUserStorageTests
    {
        [Fact]
        public void EncryptedRoundTripKeepsTheLicenceCache()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var key = new CommandInfo(Guid.NewGuid(), "1.0", "hash");
            try
            {
                var user = new User { WindowsUserName = "stored-user", AuthenticationToken = "token" };
                user.LicenseCache.GetData(key, info => "license-text");
                LocalUserStorage.GetInstance(folder).AddUser(user);
                // SaveToDisk writes misc.kup as UTF-8 JSON protected with DPAPI for the local
                // machine, which the next line undoes to find the user name.
                LocalUserStorage.GetInstance(folder).SaveToDisk();

                string json = Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(Path.Combine(folder, "misc.kup")), null, DataProtectionScope.LocalMachine));
                Assert.Contains("stored-user", json);

                // Pointing the storage at another folder and then back makes the lookup below come
                // from the file just written, not from the user object added above.
                LocalUserStorage.GetInstance(Path.GetTempPath());
                var loaded = LocalUserStorage.GetInstance(folder).FindUser("stored-user");
                Assert.Equal("token", loaded.GetCredentials().Token);
                // With a throwing loader the licence text can only come from the cache that was
                // loaded back from disk.
                Assert.Equal("license-text", loaded.LicenseCache.GetData(key, info => throw new InvalidOperationException()));
            }
            finally
            {
                LocalUserStorage.GetInstance();
                Directory.Delete(folder, true);
            }
        }
    }

    public class ValidationTests
    {
        [Fact]
        public void InvalidParametersNameThemselves()
        {
            var error = Assert.Throws<ServiceValidateException>(() => Validation.ValidateAddinGuid("not-a-guid", "manifestCode"));
            Assert.Equal(StatusCode.WrongInput, error.ErrorCode);
            Assert.Equal("manifestCode", error.NameOfParam);
            // From names the method that called the validator, here the test itself.
            Assert.Equal(nameof(InvalidParametersNameThemselves), error.From);
            Assert.Throws<ServiceValidateException>(() => Validation.ValidateWindowsUserName(" "));
            Validation.ValidateAddinGuid(Guid.NewGuid().ToString());
        }
    }
}
