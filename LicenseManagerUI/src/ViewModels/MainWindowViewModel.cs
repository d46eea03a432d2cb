/*
 * Drives the main window by mirroring the navigation's current control, the application's
 * activation and OAuth status, and its server messages. For each warning level, the first message
 * of that level from the Messages list is exposed. It ends by navigating to the start page.
 */
using UtilsLib.ApiWorks.Contracts;
using LicenseManagerUI.Commands;
using LicenseManagerUI.Models;
using LicenseManagerUI.ViewModels;
using LicenseManagerUI.Views;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;

namespace LicenseManagerUI.ViewModels
{
	internal class MainWindowViewModel : UtilsLib.WPF.ViewModelBase
	{
		public MainWindowViewModel()
		{
			var application = Models.Application.Instance;
			var navigation = Models.Application.Instance.Navigation;

			this.BindProperties(navigation, "CurrentControl", nameof(this.CurrentControl));
			this.BindProperties(application, "IsActive", nameof(this.Activated));

			this.BindProperties(application, "OAuthStatus", nameof(this.OAuthErrorMessage));
			// The error tab is shown whenever an OAuth status is present, whatever its value.
			this.BindProperties(application, "OAuthStatus", nameof(this.OAuthErrorTabVisibility),
				it => !(it is null));

			// Takes the first Error-level message; a null list or no match gives null, and null
			// entries are skipped by the null-conditional.
			this.BindProperties(application, "Messages", nameof(this.ErrorMessage),
				it => ((IEnumerable<ServerMessage>)it)?.FirstOrDefault((message) => message?.Type == WarningLevel.Error));
			this.BindProperties(application, "Messages", nameof(this.WarningMessage),
				it => ((IEnumerable<ServerMessage>)it)?.FirstOrDefault((message) => message?.Type == WarningLevel.Warning));
			this.BindProperties(application, "Messages", nameof(this.InfoMessage),
				it => ((IEnumerable<ServerMessage>)it)?.FirstOrDefault((message) => message?.Type == WarningLevel.Info));

			// Raises change notifications for all three message properties on every list change,
			// whether items were added, removed or edited.
			application.Messages.ListChanged += (sender, args) =>
			{
				this.RaisePropertyChanged(propertyName: nameof(this.ErrorMessage));
				this.RaisePropertyChanged(propertyName: nameof(this.WarningMessage));
				this.RaisePropertyChanged(propertyName: nameof(this.InfoMessage));
			};

			// Runs last, after CurrentControl is linked to the navigation, so the start page can
			// reach CurrentControl.
			application.Navigation.NavigateTo(new StartPage());
		}

		public UserControl CurrentControl { get; set; }

		public bool OAuthErrorTabVisibility { get; private set; }

		public AuthStatus? OAuthErrorMessage { get; private set; }

		public ServerMessage ErrorMessage { get; private set; }

		public ServerMessage WarningMessage { get; private set; }

		public ServerMessage InfoMessage { get; private set; }

		public UtilsLib.WPF.Commands.RelayCommand CloseMessage => ServiceCommands.CloseMessageCommand;

		public UtilsLib.WPF.Commands.RelayCommand OpenLink => ServiceCommands.OpenLinkCommand;

		private bool activated;
		public bool Activated
		{
			get => this.activated;
			set => this.SetProperty(ref this.activated, value);
		}
	}
}
