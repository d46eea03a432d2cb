/*
 * Exposes the start page's state from the application singleton: the busy animation, full versus
 * authorise-only mode, and update availability. It also exposes the shared authorisation, trial,
 * cancel and update commands.
 */
using UtilsLib.ApiWorks.Contracts;
using LicenseManagerUI.Commands;
using LicenseManagerUI.Models;

namespace LicenseManagerUI.ViewModels
{
	internal class StartPageViewModel : UtilsLib.WPF.ViewModelBase
	{
		public StartPageViewModel()
		{
			var application = Models.Application.Instance;

			this.BindProperties(application, nameof(application.IsBusy), nameof(this.AnimationVisibility));

			// Every mode except AuthoriseOnly counts as full mode.
			this.BindProperties(application, nameof(application.UiMode), nameof(this.IsFullMode),
				it => !((UiMode)it == UiMode.AuthoriseOnly));

			// Updates count as available only for a non-empty link; null or "" gives false.
			this.BindProperties(application, nameof(application.LinkToUpdate), nameof(this.IsUpdatesAvailable),
				it => !string.IsNullOrEmpty((string)it));
		}

		public bool IsUpdatesAvailable { get; private set; }

		public bool AnimationVisibility { get; private set; }

		public bool IsFullMode { get; private set; }

		public AsyncCommand<object> GoDelegateCommand => OAuthCommands.AuthViaDelegate;

		public AsyncCommand<object> TrialCommand => ServiceCommands.TrialRequestCommand;

		public UtilsLib.WPF.Commands.RelayCommand CancelCommand => OAuthCommands.CancelCommand;

		public UtilsLib.WPF.Commands.RelayCommand UpdateCommand => InstallCommands.UpdateCommand;
	}
}
