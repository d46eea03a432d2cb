using TaldaTor.Toolbox;
using FenvoTor.UserStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Core;
using UtilsLib.Core.Logging;

namespace FenvoTor.ServiceOperationContract.Licensing
{
    internal class LicenseManager : ILicenseManagerV2
    {
        #region private

        /// <summary>
        /// Every LicenseApi request carries this header. The version string in it has to match the
        /// one CheckUpdates compares against.
        /// </summary>
        private static UtilsLib.ApiWorks.ServerInterface.ILicenseManagerServer LicenseApi = UtilsLib.ApiWorks.ServerInterface.Server.GetInstance().WithHeader("TaldaTor-Service-Identifier", SensitiveData.GetServiceIdentifier("1.9.1"));

        private static LocalUserStorage UserStorage => LocalUserStorage.GetInstance();
        /// <summary>
        /// The hash is computed once per process and used both in the trial login and in the trial
        /// password.
        /// </summary>
        private static readonly string HardwareId = Hashing.GetSHA256(SensitiveData.GetUniqueHardwareInfo());
        // Кэшированный пользователь, для которого запрашивается лицензия.
        private User currentUser = null;
        // Edge-Case: сервер прервал выполнение с кодом <c>1024</c>. Клиент ожидает код <c>0</c>, но также необходимо
        // отобразить сообщения о прерывании. Для этого сервис отвечает код <c>0</c>, при этом в поле
        // <c>LegacyCode</c> помещается код <c>1024</c>. Клиент распознаёт код <c>1024</c> в таком ответе и
        // обрабатывает как надо - отменяет операцию. В свойствах <see cref="currentMessages"/> и
        // <see cref="currentLegacyCode"/> кэшируется состояние при таком прерывании. При успешном выполнении,
        // помещается <c>null</c>, при прерывании, помещается актуальное значение.
        private List<ServerMessage> currentMessages = null;
        private StatusCode currentLegacyCode = StatusCode.Success;
        #endregion

        public ServiceAnswer<int> RequestTrial(string windowsUserName)
        {
            try {
                Validation.ValidateWindowsUserName(windowsUserName);
            } catch (ServiceValidateException ex) {
                Logger.WriteLine($"Request trial for {windowsUserName} failed because parameters not valid.");

                return new ServiceAnswer<int>(0, null, ex.ErrorCode);
            }

            // Если имеется локальная копия, то сбросить её. Такое может произойти, если в предыущий раз
            // пользователь пытался создать trial-аккаунт, но получил ошибку или просто вышел. В таком случае
            // на сервере для него создавался аккаунт, а локально будет остаток. В таком случае, мы сбрасываем
            // его информацию о trial-е, чтобы при надавлении кнопки повторно, запросить новый trial с сервера
            // без необходимости сброса вручную (если бы учётная запись была активирована на компьютере)
            // локально.
            if (UserStorage.FindUser(windowsUserName) != null) UserStorage.DeleteUser(windowsUserName);

            TrialRequest trialRequest = new TrialRequest() {
                UserName = windowsUserName
            }; 

            // The login and password come only from the Windows user name and the hardware hash,
            // so a repeated request on the same machine produces the same credentials.
            User localUser = new User() {
                Login = $"{windowsUserName}@{HardwareId}",
                Password = Hashing.GetSHA256("TRIAL" + HardwareId + "TRIAL"),
                WindowsUserName = windowsUserName
            };

            TrialAnswer raw = ActionExecutor.CatchAction(
                 MessageFilter.FilterMessagesFor<TrialAnswer>(LicenseApi.SendTrialRequest(trialRequest, localUser.GetCredentials()), localUser),
                 localUser);

            if (raw.IsStatus(StatusCode.Success))
            {
                localUser.PublicUserInfo = new UserInfo();

                // A negative TimeToExpire means the account is not a trial. That value is still
                // passed back unchanged as the answer's data.
                if (raw.TimeToExpire >= 0)
                {
                    localUser.PublicUserInfo.TrialTime = (uint)raw.TimeToExpire;
                    localUser.PublicUserInfo.IsTrial = true;
                }
                else
                {
                    localUser.PublicUserInfo.TrialTime = null;
                    localUser.PublicUserInfo.IsTrial = false;
                }

                UserStorage.AddUser(localUser);
            }

            return new ServiceAnswer<int>(raw.TimeToExpire, raw.Messages, raw.OperationStatus.ToStatusCode());
        }

        public ServiceAnswer<UserInfo> GetUserInfo(string windowsUserName)
        {
            User localUser = UserStorage.FindUser(windowsUserName);

            // Проверяем, если учётная запись на удалении. Такое могу быть если изначально она
            // была trial, но завершилась, при этом клиент перешёл на каждый-час-проверки.
            // В таком случае дождаться бы таймера, но если он её встретит на входе,
            // то нужно удалить. Затем для получения новой учётной записи потребуется 
            // заново выполнить авторизацию.
            if (localUser?.DeletingTimer != null) {
                UserStorage.DeleteUser(windowsUserName);
                localUser = null;
            }

            if (localUser != null)
            {
                TrialRequest trialRequest = new TrialRequest() { UserName = localUser.WindowsUserName };
                TrialAnswer trialRaw = ActionExecutor.CatchAction(
                                MessageFilter.FilterMessagesFor<TrialAnswer>(LicenseApi.SendTrialRequest(trialRequest, localUser.GetCredentials()), localUser),
                                localUser);

                AvailableAddinsRequest availableRequest = new AvailableAddinsRequest() { UserName = windowsUserName };
                AvailableAddinsAnswer availableRaw = ActionExecutor.CatchAction(
                                MessageFilter.FilterMessagesFor<AvailableAddinsAnswer>(LicenseApi.SendAvailableAddinsRequest(availableRequest, localUser.GetCredentials()), localUser), 
                                localUser);

                AddinStatusRequest statusRequest = new AddinStatusRequest() { UserName = localUser.WindowsUserName };
                AddinStatusAnswer statusRaw = ActionExecutor.CatchAction(
                                MessageFilter.FilterMessagesFor<AddinStatusAnswer>(LicenseApi.SendAddinStatusRequest(statusRequest, localUser.GetCredentials()), localUser),
                                localUser);

                // The cached info is updated only when all three requests succeed. Otherwise the
                // stale PublicUserInfo is returned alongside the first failing status.
                if (trialRaw.IsStatus(StatusCode.Success) && availableRaw.IsStatus(StatusCode.Success) && statusRaw.IsStatus(StatusCode.Success))
                {
                    UserInfo info = localUser.PublicUserInfo;

                    if (localUser.PublicUserInfo.IsTrial)
                    {
                        info.IsTrial = true;
                        // The cast assumes a trial answer never gives a negative TimeToExpire when
                        // IsTrial is set. If it did, it would wrap to a large uint.
                        info.TrialTime = (uint)trialRaw.TimeToExpire;

                        info.DisplayName = null;
                        info.Email = null;
                    }
                    else
                    {
                        AccountRequest accRequest = new AccountRequest();
                        // This call goes through a new Server instance without the
                        // service-identifier header and without CatchAction or message filtering.
                        // A failure simply leaves the old name and email in place.
                        var accRaw = UtilsLib.ApiWorks.ServerInterface.Server
                            .GetInstance().SendAccountRequest(accRequest, localUser.GetCredentials());

                        if (accRaw.Status == AuthStatus.Success)
                        {
                            info.DisplayName = accRaw.Data.DisplayName;
                            info.Email = accRaw.Data.Email;
                        }

                        info.IsTrial = false;
                        info.TrialTime = null;
                    }

                    // A negative balance is clamped to 0 so the cast to uint cannot wrap. For
                    // example, -5 becomes 0.
                    info.Balance = (uint)(availableRaw.Balance >= 0 ? availableRaw.Balance : 0);
                    info.IsTester = availableRaw.Testing;
                    info.AvailableAddins = availableRaw.Addins;
                    info.AddinStatuses = statusRaw.Addins;

                    localUser.PublicUserInfo = info;
                }

                // The first failing request wins, in the order trial, available add-ins, then
                // status.
                StatusCode messageCode = !trialRaw.IsStatus(StatusCode.Success) ? trialRaw.OperationStatus.ToStatusCode() :
                     (!availableRaw.IsStatus(StatusCode.Success) ? availableRaw.OperationStatus.ToStatusCode() :
                     (!statusRaw.IsStatus(StatusCode.Success) ? statusRaw.OperationStatus.ToStatusCode() : StatusCode.Success));

                // Union drops duplicate messages, using whatever equality ServerMessage defines.
                List<ServerMessage> messages = Enumerable
                    .Union(Enumerable.Union(trialRaw.Messages, availableRaw.Messages), statusRaw.Messages)
                    .ToList();

                return new ServiceAnswer<UserInfo>(localUser.PublicUserInfo, messages, messageCode);
            }
            else
            {
                return new ServiceAnswer<UserInfo>(null, null, StatusCode.Unauthorized);
            }
        }

        public ServiceAnswer<bool> ReleaseHardware(string windowsUserName)
        {
            try {
                Validation.ValidateWindowsUserName(windowsUserName);
            } catch (ServiceValidateException ex) {
                Logger.WriteLine($"DeAuthorize request failed because parameter was null or whitespace.");

                return new ServiceAnswer<bool>(false, null, ex.ErrorCode);
            }

            User localUser = UserStorage.FindUser(windowsUserName);
            if (localUser == null) return new ServiceAnswer<bool>(false, null, StatusCode.Unauthorized);

            // Если учётная запись "обычна", то есть не триал, то выполнить запрос к серверу.
            if (!localUser.PublicUserInfo.IsTrial)
            {
                ReleaseHardwareRequest request = new ReleaseHardwareRequest()
                {
                    UserName = windowsUserName
                };

                var raw = ActionExecutor.CatchAction(
                    MessageFilter.FilterMessagesFor<ReleaseHardwareAnswer>(LicenseApi.SendReleaseHardwareRequest(request, localUser.GetCredentials()), localUser),
                    localUser);

                // OperationStatus is compared with 0 directly, while the result flag uses
                // IsStatus(Success). Both have to agree for a released account to also be cleared
                // locally.
                if (raw.OperationStatus == 0)
                {
                    // Если с сервера пришёл успех освобождения учётной записи, то очистить и кэш.
                    UserStorage.DeleteUser(windowsUserName);    // Освобождаем локально
                }

                return new ServiceAnswer<bool>(raw.IsStatus(StatusCode.Success), raw.Messages, raw.OperationStatus.ToStatusCode());
            }

            // Если учётная запись имела статус trial, то перенести её на сервере не получится, 
            // поэтому просто удалить. Закрытие приложения должно сработать как релиз лицензии,
            // но без запроса к серверу.
            UserStorage.DeleteUser(windowsUserName);
            return new ServiceAnswer<bool>(true, null, StatusCode.Success);
        }

        public string GetExecutingPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public ServiceAnswer<bool> BuyAddin(string addinDbId, string windowsUserName)
        {
            try {
                Validation.ValidateOrdinaryString(addinDbId, nameof(addinDbId));
                Validation.ValidateWindowsUserName(windowsUserName, nameOfParam: nameof(windowsUserName));
            } catch (ServiceValidateException ex) {
                Logger.WriteLine($"Buying addin failed because one of parameters wasn't valid.");

                return new ServiceAnswer<bool>(false, null, ex.ErrorCode);
            }

            User localUser = UserStorage.FindUser(windowsUserName);
            if (localUser == null) return new ServiceAnswer<bool>(false, null, StatusCode.Unauthorized);

            ChangeActivationRequest request = new ChangeActivationRequest()
            {
                Id = addinDbId,
                Action = ActivationAction.Purchase,
                UserName = windowsUserName
            };

            ChangeActivationAnswer raw = ActionExecutor.CatchAction(
                MessageFilter.FilterMessagesFor<ChangeActivationAnswer>(LicenseApi.SendChangeActivationRequest(request, localUser.GetCredentials()), localUser),
                localUser);

            return new ServiceAnswer<bool>(raw.IsStatus(StatusCode.Success), raw.Messages, raw.OperationStatus.ToStatusCode());
        }

        public ServiceAnswer<bool> ReturnAddin(string addinDbId, string windowsUserName)
        {
            try {
                Validation.ValidateOrdinaryString(addinDbId, nameof(addinDbId));
                Validation.ValidateWindowsUserName(windowsUserName, nameOfParam: nameof(windowsUserName));
            } catch (ServiceValidateException ex) {
                Logger.WriteLine($"Reverting addin failed because one of parameters wasn't valid.");

                return new ServiceAnswer<bool>(false, null, ex.ErrorCode);
            }

            User localUser = UserStorage.FindUser(windowsUserName);
            if (localUser == null) return new ServiceAnswer<bool>(false, null, StatusCode.Unauthorized);

            ChangeActivationRequest request = new ChangeActivationRequest()
            {
                Id = addinDbId,
                Action = ActivationAction.Refund,
                UserName = windowsUserName
            };

            ChangeActivationAnswer raw = ActionExecutor.CatchAction(
                MessageFilter.FilterMessagesFor<ChangeActivationAnswer>(LicenseApi.SendChangeActivationRequest(request, localUser.GetCredentials()), localUser),
                localUser);

            if (raw.IsStatus(StatusCode.Success))
            {
                // Only a successful return clears the per-add-in cache, so the next licence
                // request goes to the server.
                localUser.ClearCacheForAddin(addinDbId); // Удаляем кэш, чтобы получить актуальные данные
            }

            return new ServiceAnswer<bool>(raw.IsStatus(StatusCode.Success), raw.Messages, raw.OperationStatus.ToStatusCode());
        }

        public ServiceAnswer<bool> StartDemoPeriod(string addinDbId, string windowsUserName)
        {
            try {
                Validation.ValidateOrdinaryString(addinDbId, nameof(addinDbId));
                Validation.ValidateWindowsUserName(windowsUserName, nameOfParam: nameof(windowsUserName));
            } catch (ServiceValidateException ex) {
                Logger.WriteLine($"Starting demo failed because one of parameters wasn't valid.");

                return new ServiceAnswer<bool>(false, null, ex.ErrorCode);
            }

            User localUser = UserStorage.FindUser(windowsUserName);
            if (localUser == null) return new ServiceAnswer<bool>(false, null, StatusCode.Unauthorized);

            ChangeActivationRequest request = new ChangeActivationRequest()
            {
                Id = addinDbId,
                Action = ActivationAction.StartDemo,
                UserName = windowsUserName
            };

            ChangeActivationAnswer raw = ActionExecutor.CatchAction(
                MessageFilter.FilterMessagesFor<ChangeActivationAnswer>(LicenseApi.SendChangeActivationRequest(request, localUser.GetCredentials()), localUser),
                localUser);

            return new ServiceAnswer<bool>(raw.IsStatus(StatusCode.Success), raw.Messages, raw.OperationStatus.ToStatusCode());
        }

        public ServiceAnswer<string> CheckUpdates()
        {
            UpdateRequest request = new UpdateRequest();
            UpdateAnswer raw = LicenseApi.SendUpdateRequest(request);

            TaldaTor.Toolbox.Version localVersion = new TaldaTor.Toolbox.Version(TaldaTor.LicenseManager.Utils.Version.AssemblyVersion);
            // The server version is parsed before the status is checked, so a failed answer still
            // has to carry a parseable Version.
            TaldaTor.Toolbox.Version remoteVersion = new TaldaTor.Toolbox.Version(raw.Version);

            // Если результат успешный и версия отличается, то вернуть Url на обновление.
            bool isFoundNewVersion = localVersion.CompareTo(remoteVersion) < 0;
            return new ServiceAnswer<string>(
                raw.IsStatus(StatusCode.Success) && isFoundNewVersion ? raw.Url : string.Empty,
                raw.Messages,
                raw.OperationStatus.ToStatusCode());
        }

        public bool CheckAuthorized(string windowsUserName)
        {
            User localUser = UserStorage.FindUser(windowsUserName);

            if (localUser == null)
            {
                return false;
            }

            return true;
        }

        public bool MuteNotification(string windowsUserName, string notificationId)
        {
            User localUser = UserStorage.FindUser(windowsUserName);

            if (localUser != null)
            {
                // The add-in ID is recorded at most once. The result is true only when the ID is
                // newly added for a known user.
                if (localUser.MutedMessageIdIndex.Contains(notificationId))
                {
                    return false;
                }
                else
                {
                    localUser.MutedMessageIdIndex.Add(notificationId);

                    return true;
                }
            }

            return false;
        }

        public bool IsUpdateRequired()
        {
            return UserStorage.IsUpdateRequired;
        }

        public ServiceAnswer<string> GetCustomProperty(string manifestCode, string version, string windowsUserName, string key, long ttlMilliseconds)
        {
            try {
                Validation.ValidateAddinGuid(manifestCode, nameof(manifestCode));
                Validation.ValidateOrdinaryString(version, nameof(version));
                Validation.ValidateWindowsUserName(windowsUserName, nameOfParam: nameof(windowsUserName));
            } catch (ServiceValidateException ex) {
                Logger.WriteLine($"GetProperty request failed because one of parameters was null or whitespace.");

                return new ServiceAnswer<string>(string.Empty, null, ex.ErrorCode);
            }

            User localUser = UserStorage.FindUser(windowsUserName);

            // Заметьте, значения user в локальном хранилище могут быть null. Метод FindUser
            // Может вернуть пустое значение. Ранее такого не было, т.к. старая версия при
            // привышении количество ошибок, падала.

            if (localUser != null)
            {
                Guid manCode = Guid.Parse(manifestCode);
                string versionId = null;

                // Если время кэширования не нулевое, то попытаться получить свойства из локального хранилища.
                // Если кэширования не предусмотрено, то сразу слетить на сервер.
                if (ttlMilliseconds != 0)
                {
                    versionId = GetVersionId(manCode, version, localUser);
                }

                // Если свойства не были получены из кэша, или кэширования не предусмотрено,
                // то получить свойства с сервера.
                if (versionId == null)
                {
                    // GetUserInfo rewrites localUser.PublicUserInfo in place, which lets the
                    // second GetVersionId call see freshly loaded add-ins on the same object. If
                    // the stored entry has a DeletingTimer, GetUserInfo deletes it from storage
                    // instead, and localUser here is not refreshed.
                    GetUserInfo(windowsUserName);
                    versionId = GetVersionId(manCode, version, localUser);
                }

                // Add-in version not available to the user: there is no property to ask for.
                if (versionId == null)
                {
                    return new ServiceAnswer<string>(string.Empty, null, StatusCode.NotAllowed);
                }

                // Если свойства не получены - то вернуть пустоту.
                if (localUser.Properties.ContainsKey(versionId) && localUser.Properties[versionId].ContainsKey(key))
                {
                    (string value, DateTime dt) = localUser.Properties[versionId][key];

                    // Cached values are compared using local time. For example, with ttl 60000, a
                    // value stored 30 s ago is returned, while one stored 90 s ago is fetched
                    // again.
                    if ((DateTime.Now - dt) < TimeSpan.FromMilliseconds(ttlMilliseconds))
                    {
                        return new ServiceAnswer<string>(value, null, StatusCode.Success);
                    }
                }

                CustomPropertiesRequest request = new CustomPropertiesRequest() {
                    UserName = localUser.WindowsUserName,
                    VersionIds = new List<string>() { versionId }
                }; 

                // Если свойства не были получены из кэша, то прийти сюда и запросить их с сервера.
                CustomPropertiesAnswer raw = ActionExecutor.CatchAction(
                                MessageFilter.FilterMessagesFor<CustomPropertiesAnswer>(LicenseApi.SendCustomPropertiesRequest(request, localUser.GetCredentials()), localUser),
                                localUser);

                // Если ответа нет, то вернуть результат "пустота".
                if (raw.Properties.ContainsKey(versionId) && raw.Properties[versionId].ContainsKey(key))
                {
                    // Если запрос успешный, то сохранить в кэше, и вернуть результат.
                    if (!localUser.Properties.ContainsKey(versionId))
                    {
                        localUser.Properties[versionId] = new Dictionary<string, (string Value, DateTime LastUpdated)>();
                    }

                    // The timestamp is set when the value is stored, not when the server produced
                    // it, so the ttl counts from this call onward.
                    localUser.Properties[versionId][key] = (raw.Properties[versionId][key], DateTime.Now);

                    return new ServiceAnswer<string>(
                        raw.Properties[versionId][key],
                        raw.Messages,
                        raw.OperationStatus.ToStatusCode());
                }
                else
                {
                    return new ServiceAnswer<string>(string.Empty, raw.Messages, raw.OperationStatus.ToStatusCode());
                }
            }

            // An unknown user gets an empty value with Success rather than Unauthorized,
            // unlike the other operations.
            return new ServiceAnswer<string>(string.Empty, null, StatusCode.Success);
        }

        /// <summary>
        /// Получает идентификатор версии по аддину и строковому представлению версии, доступной текущему пользователю.
        /// </summary>
        private static string GetVersionId(Guid manifestCode, string versionString, User user)
        {
            return user
                ?.PublicUserInfo
                ?.AvailableAddins
                ?.SingleOrDefault(it => it.ManifestCodes.Contains(manifestCode))
                ?.Versions
                ?.SingleOrDefault(it => it.Version == versionString)
                ?.Id;
        }

        public ServiceAnswer<string> GetLicense(string addinGuid, string addinVersion, string pathToAddin, string windowsUserName)
        {
            try {
                Validation.ValidateAddinGuid(addinGuid, nameof(addinGuid));
                Validation.ValidateOrdinaryString(addinVersion, nameof(addinVersion));
                Validation.ValidateOrdinaryString(pathToAddin, nameof(pathToAddin));
                Validation.ValidateWindowsUserName(windowsUserName, nameOfParam: nameof(windowsUserName));
            } catch (ServiceValidateException ex) {
                Logger.WriteLine($"License request failed because one of parameters was null or whitespace.");

                return new ServiceAnswer<string>(string.Empty, null, ex.ErrorCode);
            }

            // The add-in file is hashed before the user lookup, so a path that cannot be read
            // fails even for an unknown user. Guid.Parse is reached only after ValidateAddinGuid
            // has accepted the string.
            CommandInfo commandInfo = new CommandInfo(Guid.Parse(addinGuid), addinVersion, Hashing.GetMD5(new FileInfo(pathToAddin)));

            // Assigning currentUser here is what GetLicenseFromServer relies on. If the user is
            // missing, currentUser becomes null and the method returns before the cache is
            // touched.
            if ((currentUser = UserStorage.FindUser(windowsUserName)) != null)
            {
                return GetLicense(commandInfo);
            }
            else
            {
                return new ServiceAnswer<string>(string.Empty, null, StatusCode.Unauthorized);
            }
        }

        private ServiceAnswer<string> GetLicense(CommandInfo info)
        {
            string license = string.Empty;

            try
            {
                // The loader runs only when the cache has no entry for info. It reads currentUser
                // and updates currentLegacyCode and currentMessages, so currentUser has to be set
                // before this call. Because these are instance fields, they also carry over to the
                // next GetLicense call when the cache answers without calling the loader.
                license = currentUser.LicenseCache.GetData(info, GetLicenseFromServer);

                return new ServiceAnswer<string>(license, null, StatusCode.Success)
                {
                    LegacyCode = currentLegacyCode,
                    Messages = currentMessages
                };
            }
            catch (CacheMissedException ex)
            {
                Logger.LogException(ex);

                // Only a halt updates the cached code and messages. Any other inner failure
                // returns whatever state the previous call left behind.
                if (ex.InnerException is TaldaTorHaltException kuhex)
                {
                    currentLegacyCode = kuhex.LegacyCode;
                    currentMessages = kuhex.Messages;
                }

                // The outer status is always Success, even on a miss. A client is expected to look at
                // LegacyCode and Messages to recognise a halt, and license stays empty here.
                return new ServiceAnswer<string>(license, null, StatusCode.Success)
                {
                    LegacyCode = currentLegacyCode,
                    Messages = currentMessages
                };
            }
        }
        
        /// <summary>
        /// Localian private method. Not avaliable from WCF.
        /// </summary>
        private string GetLicenseFromServer(CommandInfo info)
        {
            GetLicenseRequest request = new GetLicenseRequest()
            {
                AddinGuid = info.Guid.ToString(),
                Version = info.Version,
                DllHash = info.DllHash,
                UserName = currentUser.WindowsUserName
            }; 

            GetLicenseAnswer raw = ActionExecutor.CatchAction(
                MessageFilter.FilterMessagesFor<GetLicenseAnswer>(LicenseApi.SendLicenseRequest(request, currentUser.GetCredentials()), currentUser),
                currentUser);

            currentLegacyCode = raw.OperationStatus.ToStatusCode();
            currentMessages = raw.Messages;

            // Если код ошибки равен 1024 (отмена операции, вследствии HALT-а). то записать этот код ошибки, перенести код в стандартный
            // и отменить операцию.
            if (currentLegacyCode == StatusCode.NoConnection)
            {
                // The halt is reported through the exception, so the cached legacy code is reset
                // to Success before throwing. TaldaTorHaltException carries its own LegacyCode, and the
                // catch in GetLicense(CommandInfo) overwrites currentLegacyCode and
                // currentMessages from it.
                currentLegacyCode = StatusCode.Success;
                throw new TaldaTorHaltException(raw);
            }
            else if (currentLegacyCode != StatusCode.Success)
            {
                // An empty string goes back into the licence cache's loader as a normal result
                // rather than an exception, so the catch block is not reached for plain errors.
                return string.Empty;
            }

            return raw.License;
        }
    }
}
