/*
 * Signs in through a browser: opens a delegation link from OAuthBridge, polls until authorization
 * completes or CancelCommand sets the shared cancel flag on the Application model, then runs
 * AutoSignInCommand.
 */
using System;
using System.Threading.Tasks;
using LicenseManagerUI.Commands;
using LicenseManagerUI.Helpers;
using LicenseManagerUI.Models;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.WPF.Commands;

namespace LicenseManagerUI.Commands
{
    class OAuthCommands
    {
        private static Application App => ModelBase<Application>.Instance;
        private static OAuthBridge OAuth => OAuthBridge.Instance;

        public static AsyncServiceCommand<object> AuthViaDelegate => new AsyncServiceCommand<object>(
            async actionParameter =>
            {
                App.SetBusy();
                App.UnFireErrors();

                var link = await OAuth.GetDelegateLinkAsync();
                // Opening delegation link with a browser
                System.Diagnostics.Process.Start(link);
                // Each pass awaits WaitAuthAsync; on false it checks the cancel flag, then waits
                // one second before asking again.
                while (true)
                {
                    if (await OAuth.WaitAuthAsync())
                        break;

                    if (App.CommandCancelingRequired)
                    {
                        App.SetFree();
                        return;
                    }

                    await Task.Delay(1000);
                }

                App.SetFree();
                // Reached only after authorization succeeded; loads the user's data and opens the
                // store page.
                await ServiceCommands.AutoSignInCommand.ExecuteAsync(true);
            }, errorHandler: new ApplicationErrorHandler());
        
        public static RelayCommand CancelCommand => new RelayCommand(actionParameter =>
        {
            App.CommandCancelingRequired = true;
        });
    }
}
