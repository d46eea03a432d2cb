/*
 * Wraps AsyncCommand so that every run started through ExecuteAsync first asks the service whether
 * an update is mandatory and offers to start it. ExecuteAsync hides the base method with new
 * rather than overriding it, so only calls made through a reference typed as AsyncServiceCommand
 * get this check.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using System.Windows;
using LicenseManagerUI.Helpers;
using LicenseManagerUI.Localizer;

namespace LicenseManagerUI.Commands
{
    public class AsyncServiceCommand<T> : AsyncCommand<T>
    {
        public AsyncServiceCommand(Func<T, Task> execute, Func<T, bool> canExecute = null,
            IErrorHandler errorHandler = null) : base(execute, canExecute, errorHandler)
        { }

        public new async Task ExecuteAsync(T parameter)
        {
            if (ServiceBridge.Instance.CheckIfUpdateRequired())
            {
                if (MessageBox.Show(LocalizationHelper.GetLocalizedText(LocalizationStringId.ForceUpdateMessageBoxText),
                        LocalizationHelper.GetLocalizedText(LocalizationStringId.ForceUpdateMessageBoxCaption),
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    InstallCommands.UpdateCommand.Execute(null);
                }
            }
            // Reached when no update is required or the user declines it; accepting runs
            // UpdateCommand, which ends the process before this line.
            await base.ExecuteAsync(parameter);
        }
    }
}
