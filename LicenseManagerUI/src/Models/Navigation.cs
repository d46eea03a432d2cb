/*
 * Keeps page history as a singly linked chain of HistoryNodes. NavigateTo pushes a node that
 * points at the current one; NavigateBack steps to its predecessor and discards the current node.
 * Both first clear the OAuth status and the messages that have no Id.
 */
using System.Windows.Controls;
using Prism.Mvvm;

namespace LicenseManagerUI.Models
{
    internal class Navigation : BindableBase
    {
        public UserControl CurrentControl => currentNode?.CurrentControl;

        public bool BackNavigationPossible => currentNode?.PreviousNode != null;

        public void NavigateTo(UserControl control)
        {
            Application.Instance.UnFireErrors();
            var newNode = new HistoryNode {CurrentControl = control, PreviousNode = currentNode};
            currentNode = newNode;
            RaisePropertyChanged(nameof(CurrentControl));
        }

        public void NavigateBack()
        {
            // Stops at the first page, so once something has been navigated to, the chain does not
            // become empty.
            if (!BackNavigationPossible)
                return;
            Application.Instance.UnFireErrors();
            currentNode = currentNode.PreviousNode;
            RaisePropertyChanged(nameof(CurrentControl));
        }

        private HistoryNode currentNode;

        private class HistoryNode
        {
            public UserControl CurrentControl;
            public HistoryNode PreviousNode;
        }
    }
}
