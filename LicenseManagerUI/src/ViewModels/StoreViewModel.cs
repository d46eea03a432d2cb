/*
 * Feeds the store page from the application, user and addin singletons. It mirrors the store
 * content, messages, update link, user details and selected add-in name. It keeps a string list of
 * available add-in names, seeded once from the user's list and then updated from that list's
 * change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using UtilsLib.ApiWorks.Contracts;
using LicenseManagerUI.Commands;
using LicenseManagerUI.Models;

namespace LicenseManagerUI.ViewModels
{
	internal class StoreViewModel : UtilsLib.WPF.ViewModelBase
	{
		public StoreViewModel()
		{
			var application = Models.Application.Instance;

			this.BindProperties(application, nameof(application.CurrentStoreContent), nameof(this.SelectedAddinContent));
			this.BindProperties(application, nameof(application.CurrentMessage), nameof(this.Message));
			// The message banner is available whenever CurrentMessage is non-null, even if it is
			// empty.
			this.BindProperties(application, nameof(application.CurrentMessage), nameof(this.IsMessageAvailable),
				it => it != null);
			this.BindProperties(application, nameof(application.LinkToUpdate), nameof(this.IsUpdatesAvailable),
				it => !string.IsNullOrEmpty((string)it));

			var user = Models.User.Instance;
			this.BindProperties(user, nameof(user.IsRealUser), nameof(this.IsRealUser));
			this.BindProperties(user, nameof(user.Name), nameof(this.UserName));
			this.BindProperties(user, nameof(user.Balance), nameof(this.UserBalance));
			// A null TimeToExpire is shown as 0.
			this.BindProperties(user, nameof(user.TimeToExpire), nameof(this.TimeToExpire), time => time ?? 0);
			// Only names are kept; a null AvailableAddins starts the list empty.
			this.AvailableAddins = new ObservableCollection<string>(user.AvailableAddins?.Select(it => it.Name)
				?? new List<string>());
			// The handler is attached only if the list exists at construction, so a list assigned
			// later is not tracked.
			if (user.AvailableAddins != null)
			{
				user.AvailableAddins.CollectionChanged += OnAvailableAddinsOnCollectionChanged;
			}

			var addin = Models.Addin.Instance;
			this.BindProperties(addin, nameof(addin.CurrentAddinName), nameof(this.SelectedAddinName));
		}

		public ObservableCollection<string> AvailableAddins { get; }

		public bool IsRealUser { get; private set; }

		public string UserName { get; private set; }

		public uint UserBalance { get; private set; }

		public uint TimeToExpire { get; private set; }

		public UserControl SelectedAddinContent { get; private set; }

		public string Message { get; private set; }

		public bool IsMessageAvailable { get; private set; }

		public bool IsUpdatesAvailable { get; private set; }

		public AsyncCommand<object> LogOutCommand => ServiceCommands.LogOutCommand;

		public AsyncCommand<object> RefreshCommand => ServiceCommands.RefreshCommand;

		public UtilsLib.WPF.Commands.RelayCommand UpdateCommand => InstallCommands.UpdateCommand;

		public UtilsLib.WPF.Commands.RelayCommand ExitCommand => ServiceCommands.ExitCommand;

		public AsyncCommand<object> BuyCoinsCommand => ServiceCommands.BuyCoinsCommand;

		private string selectedAddinName;
		public string SelectedAddinName
		{
			get => this.selectedAddinName;
			set => this.SetProperty(ref this.selectedAddinName, value);
		}

		/// <summary>
		/// Mirrors only Add and Remove, and only the first item of each change; Reset, Replace and
		/// Move are ignored. Remove deletes the first matching name, so with two add-ins named "A",
		/// removing one leaves one "A" entry.
		/// </summary>
		private void OnAvailableAddinsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
		{
			switch (eventArgs.Action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					if (eventArgs.NewItems.Count > 0)
					{
						this.AvailableAddins.Add(((AddinInfo)eventArgs.NewItems[0]).Name);
					}

					break;
				}
				case NotifyCollectionChangedAction.Remove:
				{
					if (eventArgs.OldItems.Count > 0)
					{
						this.AvailableAddins.Remove(((AddinInfo)eventArgs.OldItems[0]).Name);
					}

					break;
				}
			}
		}
	}
}
