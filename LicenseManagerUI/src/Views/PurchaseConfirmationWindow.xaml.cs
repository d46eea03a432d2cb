/*
 * Opens as a confirmation dialog whose OK sets DialogResult to true, which closes it and makes
 * ShowDialog return true.
 */
using System.Windows;

namespace LicenseManagerUI.Views
{
    public partial class PurchaseConfirmationWindow : Window
    {
        public PurchaseConfirmationWindow()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
