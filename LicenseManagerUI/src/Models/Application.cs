/*
 * Holds app-wide UI state as a bindable singleton: the current store page, status message, OAuth
 * result, server messages and a busy flag. SetBusy and SetFree bracket a command, guarded by a
 * Mutex so one thread at a time holds the busy state.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Prism.Mvvm;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.WPF;

namespace LicenseManagerUI.Models
{
    internal class Application : ModelBase<Application>
    {
        /// <summary>
        /// A Mutex belongs to the thread that acquired it. SetFree must run on the thread that
        /// called SetBusy. A repeat SetBusy on that same thread does not block, but it needs a
        /// matching SetFree.
        /// </summary>
        private readonly Mutex busyMutex = new Mutex();
        public string LinkToUpdate
        {
            get => linkToUpdate;
            internal set => SetProperty(ref linkToUpdate, value);
        }

        public UiMode UiMode { get; internal set; }
        public Navigation Navigation { get; set; } = new Navigation();

        public BindingList<ServerMessage> Messages { get; } = new BindingList<ServerMessage>();

        public bool CommandCancelingRequired;

        public UserControl CurrentStoreContent
        {
            get => currentStoreContent;
            set => SetProperty(ref currentStoreContent, value);
        }

        public string CurrentMessage
        {
            get => currentMessage;
            set => SetProperty(ref currentMessage, value);
        }

        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        public AuthStatus? OAuthStatus
        {
            get => oAuthStatus;
            set => SetProperty(ref oAuthStatus, value);
        }

        public void UnFireErrors()
        {
            OAuthStatus = null;
            // ToList copies the matches first, so removing them does not alter the collection
            // being enumerated. Messages with a non-empty Id stay.
            Messages.Where(it => string.IsNullOrEmpty(it.Id)).ToList().ForEach(it => 
            {
                Messages.Remove(it);
            });
        }

        public void SetBusy()
        {
            busyMutex.WaitOne();
            IsBusy = true;
        }

        public void SetFree()
        {
            // Reset here so a cancel request does not carry over into the next command.
            CommandCancelingRequired = false;
            IsBusy = false;
            busyMutex.ReleaseMutex();
        }

        private bool isActive;
        private bool isBusy;
        private AuthStatus? oAuthStatus;
        private string currentMessage;
        private UserControl currentStoreContent;
        private string linkToUpdate;
    }
}
