/*
 * Account and store commands that keep the shared User, Addin and Application models in step with
 * the license service. Sign-in, trial request and refresh each fetch UserInfo, copy it into the
 * User model, pick the current add-in and fetch the update link; the first two also open the store
 * page. Most commands bracket their work with SetBusy and SetFree and clear earlier errors first.
 * Purchase flows chain these commands and decide whether to continue by checking which page is
 * shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using CyviTia.FenvoTorV2;
using LicenseManagerUI.Helpers;
using LicenseManagerUI.Models;
using LicenseManagerUI.Views;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.Installation;
using UtilsLib.WPF.Commands;
using Application = LicenseManagerUI.Models.Application;
using LicenseManagerUI.Localizer;

namespace LicenseManagerUI.Commands
{
    class ServiceCommands
    {
        private static User UserModel => ModelBase<User>.Instance;
        private static Application App => ModelBase<Application>.Instance;
        private static Addin Addin => ModelBase<Addin>.Instance;

        private static ServiceBridge Service => ServiceBridge.Instance;
        public static RelayCommand ExitCommand => new RelayCommand(
            it =>
            {
                Environment.Exit(0);
            });

        /// <summary>
        /// Copies every field of UserInfo into the User model and reads the installed Revit
        /// versions locally before switching to the store page.
        /// </summary>
        public static AsyncServiceCommand<bool> AutoSignInCommand => new AsyncServiceCommand<bool>(
            async isOAuthSignIn =>
            {
                App.SetBusy();
                App.UnFireErrors();

                UserInfo inf = await Service.GetUserInfoAsync();

                UserModel.Name = inf.DisplayName;
                UserModel.Testing = inf.IsTester;
                UserModel.IsRealUser = !inf.IsTrial;
                UserModel.TimeToExpire = inf.TrialTime;
                UserModel.InstalledRevits = AddinInstaller.Instance.GetInstalledRevits();
                UserModel.AvailableAddins = new ObservableCollection<AddinInfo>(inf.AvailableAddins);
                UserModel.AddinStatuses = new System.Collections.Generic.List<AddinStatus>(inf.AddinStatuses);
                UserModel.Balance = inf.Balance;
                // First throws InvalidOperationException when the service lists no add-ins;
                // otherwise the first add-in becomes current.
                Addin.CurrentAddinName = UserModel.AvailableAddins.First().Name;
                App.LinkToUpdate = await Service.GetUpdateLink();

                App.CurrentStoreContent = new AddinWindow();
                App.Navigation.NavigateTo(new StorePage());

                App.IsActive = true;
                App.SetFree();
            }, errorHandler: new ApplicationErrorHandler());

        public static AsyncServiceCommand<object> LogOutCommand => new AsyncServiceCommand<object>(
            async actionParameter =>
            {
                App.SetBusy();
                App.UnFireErrors();

                // Trial users are logged out without confirmation; the || short-circuits, so the
                // dialog is shown only to real users.
                if (!UserModel.IsRealUser || MessageBox.Show(
                        LocalizationHelper.GetLocalizedText(LocalizationStringId.LogOutMessageBoxText),
                        LocalizationHelper.GetLocalizedText(LocalizationStringId.LogOutMessageBoxCaption),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Hardware is released on the service before local state is cleared; if that
                    // call throws, the user stays signed in and the page does not change.
                    await Service.ReleaseHardwareAsync();
                    App.Messages.Clear();
                    ModelBase<User>.Clear();
                    ModelBase<Addin>.Clear();
                    App.Navigation.NavigateTo(new StartPage());
                }
                App.SetFree();
            }, errorHandler: new ApplicationErrorHandler());
        
        public static AsyncServiceCommand<object> TrialRequestCommand => new AsyncServiceCommand<object>(
            async actionParameter =>
            {
                App.SetBusy();
                App.UnFireErrors();
                // The trial is requested before user info is read, so the returned UserInfo
                // already reflects it.
                await Service.RequestTrialTimeAsync();
                UserInfo inf = await Service.GetUserInfoAsync();
                UserModel.InstalledRevits = AddinInstaller.Instance.GetInstalledRevits();
                UserModel.AvailableAddins = new ObservableCollection<AddinInfo>(inf.AvailableAddins);
                UserModel.AddinStatuses = new System.Collections.Generic.List<AddinStatus>(inf.AddinStatuses);
                UserModel.Balance = inf.Balance;
                UserModel.IsRealUser = !inf.IsTrial;
                UserModel.TimeToExpire = inf.TrialTime;
                Addin.CurrentAddinName = UserModel.AvailableAddins.First().Name;
                App.LinkToUpdate = await Service.GetUpdateLink();
                App.CurrentStoreContent = new AddinWindow();
                App.Navigation.NavigateTo(new StorePage());
                App.SetFree();
            }, errorHandler: new ApplicationErrorHandler());

        /// <summary>
        /// Unlike sign-in, refresh leaves the name, tester flag, trial status, installed Revit list
        /// and the current page alone.
        /// </summary>
        public static AsyncServiceCommand<object> RefreshCommand => new AsyncServiceCommand<object>(
            async actionParameter =>
            {
                App.SetBusy();
                App.UnFireErrors();

                UserInfo inf = await Service.GetUserInfoAsync();
                UserModel.TimeToExpire = inf.TrialTime;
                UserModel.AvailableAddins = new ObservableCollection<AddinInfo>(inf.AvailableAddins);
                UserModel.AddinStatuses = new System.Collections.Generic.List<AddinStatus>(inf.AddinStatuses);
                UserModel.Balance = inf.Balance;
                // Keeps the current add-in if it is still listed, else falls back to the first:
                // with current B and list [A, B] it stays B; with [A, C] it becomes A. An empty
                // list makes First throw.
                Addin.CurrentAddinName = UserModel.AvailableAddins.FirstOrDefault(it => it.Name == Addin.CurrentAddinName)?.Name ??
                                         UserModel.AvailableAddins.First().Name;
                App.LinkToUpdate = await Service.GetUpdateLink();
                App.SetFree();
            }, errorHandler: new ApplicationErrorHandler());
        
        /// <summary>
        /// true returns the current add-in to the service, false buys it; either way the state is
        /// refreshed afterwards.
        /// </summary>
        public static AsyncServiceCommand<bool> ChangeActivationCommand => new AsyncServiceCommand<bool>(
            async isPurchased =>
            {
                App.SetBusy();
                App.UnFireErrors();
                if (isPurchased)
                    await Service.ReturnAddinAsync(ModelBase<Addin>.Instance.CurrentAddinInfo.Id);
                else
                    await Service.BuyAddinAsync(ModelBase<Addin>.Instance.CurrentAddinInfo.Id);

                App.SetFree();
                await RefreshCommand.ExecuteAsync(null);
            }, errorHandler: new ApplicationErrorHandler());
        
        public static AsyncServiceCommand<object> StartDemoPeriodCommand => new AsyncServiceCommand<object>(
            async parameter =>
            {
                App.SetBusy();
                App.UnFireErrors();
                await Service.StartDemoPeriodAsync(ModelBase<Addin>.Instance.CurrentAddinInfo.Id);
                App.SetFree();
                // Calls Execute instead of awaiting ExecuteAsync as ChangeActivationCommand does.
                RefreshCommand.Execute(null);
            });

        public static RelayCommand OpenLinkCommand => new RelayCommand(parameter =>
        {
            switch (parameter)
            {
                case string link:
                    // The ${CloneTokenRequest} placeholder is replaced by the clone token; if
                    // fetching it throws, the placeholder becomes an empty string. Parameters that
                    // are not strings are ignored.
                    if (link.Contains("${CloneTokenRequest}"))
                    {
                        string token = string.Empty;
                        try
                        {
                            token = OAuthBridge.Instance.GetCloneTokenKey();
                        }
                        // Ignore errors
                        catch { }
                        link = link.Replace("${CloneTokenRequest}", token);
                    }
                    System.Diagnostics.Process.Start(link);
                    break;
            }
        });

        public static AsyncServiceCommand<object> OpenPurchaseConfirmationCommand => new AsyncServiceCommand<object>(
            async _ =>
            {
                Window window;
                if (ModelBase<User>.Instance.IsRealUser)
                    window = new PurchaseConfirmationWindow();
                else
                    window = new SignUpConfirmationWindow();

                var dialogResult = window.ShowDialog();
                // ShowDialog returns bool?; only an explicit true continues.
                if (dialogResult != null && (bool)dialogResult)
                {
                    // Trial users must sign in with a real account before buying: log out, sign in
                    // through the browser, then buy coins.
                    if (!ModelBase<User>.Instance.IsRealUser)
                    {
                        await LogOutCommand.ExecuteAsync(null);
                        // Progress is judged by the page shown: LogOutCommand reaches StartPage
                        // only when the logout completed, and AuthViaDelegate reaches StorePage
                        // only through a finished sign-in, so a failed or cancelled step stops the
                        // chain.
                        if (!(App.Navigation.CurrentControl is StartPage))
                            return;
                        await OAuthCommands.AuthViaDelegate.ExecuteAsync(null);
                        if (!(App.Navigation.CurrentControl is StorePage))
                            return;
                    }
                    await BuyCoinsCommand.ExecuteAsync(null);
                }
            });

        public static RelayCommand CloseMessageCommand => new RelayCommand(parameter =>
        {
            if (parameter is ServerMessage message)
            {
                // Messages with an Id are also passed to MuteNotification; messages without one,
                // such as those ServiceException posts, are only removed from the list.
                if (!string.IsNullOrWhiteSpace(message.Id))
                    Mute(message);
                App.Messages.Remove(message);
            }
        });

        private static void Mute(ServerMessage message)
        {
            ServiceBridge.Instance.MuteNotification(message.Id);
        }

        public static AsyncServiceCommand<object> BuyCoinsCommand =>
            new AsyncServiceCommand<object>(
                async _ =>
                {
                    App.SetBusy();
                    var hardwareToken = await OAuthBridge.Instance.GetCloneTokenKeyAsync();
                    // Because the relative part starts with a slash, it replaces any path in
                    // LicenseServerUrl and keeps only its scheme and host; the hardware token goes
                    // into the query as is.
                    var paymentLink = new Uri(LicenseMethodsConfiguration.LicenseServerUrl, $"/account/payments?request={hardwareToken}");
                    Process.Start(paymentLink.AbsoluteUri);
                    App.SetFree();
                });
    }
}
