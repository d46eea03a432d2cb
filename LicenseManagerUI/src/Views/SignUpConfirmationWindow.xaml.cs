/*
 * Opens as a sign-up confirmation dialog whose OK sets DialogResult to true, closing it with
 * ShowDialog returning true.
 */
using System.Windows;

namespace LicenseManagerUI.Views
{
    public partial class SignUpConfirmationWindow : Window
    {
        public SignUpConfirmationWindow()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
