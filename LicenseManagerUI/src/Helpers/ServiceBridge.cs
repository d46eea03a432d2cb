/*
 * One shared instance holds a single client channel and the user name read when it was created.
 * Every call that returns an answer goes through Check. Check passes the answer's messages to the
 * application before it tests the status, so the messages show even for a call that then throws.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using CyviTia.FenvoTorV2;
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Core;

namespace LicenseManagerUI.Helpers
{
    /// <summary>
    /// The service calls of the store, for the current Windows user: each answer's messages go to
    /// Application.Messages, and a LegacyCode other than Success raises ServiceException.
    /// </summary>
    internal class ServiceBridge
    {
        public static ServiceBridge Instance { get; } = new ServiceBridge();

        /// <summary>
        /// The name "*" makes ChannelFactory take the ILicenseManagerV2 endpoint from the
        /// application's configuration, so the address and binding are set there, not in code.
        /// </summary>
        private readonly ILicenseManagerV2 service = new ChannelFactory<ILicenseManagerV2>("*").CreateChannel();
        /// <summary>
        /// Read once, when Instance is created; a later change of the Windows user is not picked
        /// up.
        /// </summary>
        private readonly string user = SensitiveData.GetCurrentUserName();

        private static T Check<T>(T data, StatusCode code, List<ServerMessage> messages)
        {
            messages?.ForEach(Application.Instance.Messages.Add);
            if (code != StatusCode.Success)
            {
                throw new ServiceException(code);
            }
            return data;
        }

        /// <summary>
        /// This call and MuteNotification are synchronous and skip Check: they return the service's
        /// bool directly and pass on no messages.
        /// </summary>
        public bool CheckIfUpdateRequired() => service.IsUpdateRequired();

        public async Task<UserInfo> GetUserInfoAsync()
        {
            var answer = await service.GetUserInfoAsync(user);
            return Check(answer.Data, answer.LegacyCode, answer.Messages);
        }

        public async Task<string> GetUpdateLink()
        {
            var answer = await service.CheckUpdatesAsync();
            return Check(answer.Data, answer.LegacyCode, answer.Messages);
        }

        public async Task<int> RequestTrialTimeAsync()
        {
            var answer = await service.RequestTrialAsync(user);
            return Check(answer.Data, answer.LegacyCode, answer.Messages);
        }

        public async Task<bool> ReleaseHardwareAsync() => Check(await service.ReleaseHardwareAsync(user));

        public async Task<bool> BuyAddinAsync(string addinId) => Check(await service.BuyAddinAsync(addinId, user));

        public async Task<bool> ReturnAddinAsync(string addinId) => Check(await service.ReturnAddinAsync(addinId, user));

        public async Task<bool> StartDemoPeriodAsync(string addinId) => Check(await service.StartDemoPeriodAsync(addinId, user));

        public bool MuteNotification(string notificationId) => service.MuteNotification(user, notificationId);

        /// <summary>
        /// The four bool-returning calls share this overload because all of them get a
        /// ServiceAnswerOfboolean.
        /// </summary>
        private static bool Check(ServiceAnswerOfboolean answer) => Check(answer.Data, answer.LegacyCode, answer.Messages);
    }
}
