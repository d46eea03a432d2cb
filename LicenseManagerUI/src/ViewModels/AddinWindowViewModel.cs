/*
 * Assembles the add-in window's view model from the application, addin and user singletons. It
 * creates one child view model per window block. It also mirrors the busy flag, add-in name and
 * description.
 */
using System;
using LicenseManagerUI.ViewModels;
using LicenseManagerUI.ViewModels.AddinWindowBlocks;

namespace LicenseManagerUI.ViewModels
{
	internal class AddinWindowViewModel : UtilsLib.WPF.ViewModelBase
	{
		public AddinWindowViewModel()
		{
			var application = Models.Application.Instance;
			var addin = Models.Addin.Instance;
			var user = Models.User.Instance;

			this.VersionInfoViewModel = new VersionInfoViewModel(addin);
			this.PurchaseInfoViewModel = new PurchaseInfoViewModel(addin);
			this.VersionSelectionBlockViewModel = new VersionSelectionBlockViewModel(addin, user);
			// Created after VersionSelectionBlockViewModel because it links to that instance's
			// selected item.
			this.InstallationBlockViewModel = new InstallationBlockViewModel(addin: addin, user: user,
				selection: this.VersionSelectionBlockViewModel);
			this.PurchaseBlockViewModel = new PurchaseBlockViewModel(addin, user);

			// These links use string property names, so renaming the model properties will not be
			// caught at compile time.
			this.BindProperties(application, "IsBusy", nameof(this.BlockedProcessRunning));
			this.BindProperties(addin, "CurrentAddinName", nameof(this.AddinName));
			this.BindProperties(addin, "AddinDescription", nameof(this.AddinDescription));
		}

		public VersionInfoViewModel VersionInfoViewModel { get; }

		public PurchaseInfoViewModel PurchaseInfoViewModel { get; }

		public PurchaseBlockViewModel PurchaseBlockViewModel { get; }

		public VersionSelectionBlockViewModel VersionSelectionBlockViewModel { get; }

		public InstallationBlockViewModel InstallationBlockViewModel { get; }

		public string AddinName { get; private set; }

		public Uri AddinDescription { get; private set; }

		public bool BlockedProcessRunning { get; private set; }
	}
}
