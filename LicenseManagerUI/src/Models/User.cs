/*
 * Stores the signed-in account's data as a bindable singleton whose setters raise change notices
 * through SetProperty only when the value differs. Addin reads AvailableAddins and AddinStatuses
 * and recomputes its status properties when AddinStatuses is replaced. PurchaseBlockViewModel
 * reads Balance, and VersionSelectionBlockViewModel binds to Testing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UtilsLib.ApiWorks.Contracts;

namespace LicenseManagerUI.Models
{
    internal class User: ModelBase<User>
    {
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        /// <summary>
        /// Unsigned, so consumers widen it to long before subtracting a cost.
        /// </summary>
        public uint Balance
        {
            get => balance;
            set => SetProperty(ref balance, value);
        }

        public ObservableCollection<AddinInfo> AvailableAddins
        {
            get => availableAddins;
            set => SetProperty(ref availableAddins, value);
        }

        /// <summary>
        /// Assign a new list to publish status changes; mutating the existing list raises nothing,
        /// because the same reference counts as equal.
        /// </summary>
        public List<AddinStatus> AddinStatuses
        {
            get => addinStatuses;
            set => SetProperty(ref addinStatuses, value);
        }

        public List<string> InstalledRevits
        {
            get => installedRevits;
            set => SetProperty(ref installedRevits, value);
        }

        public bool IsRealUser
        {
            get => isRealUser;
            set => SetProperty(ref isRealUser, value);
        }

        public bool Testing
        {
            get => testing;
            set => SetProperty(ref testing, value);
        }

        public uint? TimeToExpire
        {
            get => timeToExpire;
            set => SetProperty(ref timeToExpire, value);
        }


        private string name;
        private string email;
        private uint balance;
        private ObservableCollection<AddinInfo> availableAddins;
        private List<AddinStatus> addinStatuses;
        private List<string> installedRevits;
        private bool isRealUser;
        private bool testing;
        private uint? timeToExpire;
    }
}
