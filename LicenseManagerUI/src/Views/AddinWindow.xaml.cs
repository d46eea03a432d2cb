/*
 * Creates a fresh AddinWindowViewModel as the control's data context, so its XAML bindings read
 * from it.
 */
using System.Windows.Controls;
using LicenseManagerUI.ViewModels;

namespace LicenseManagerUI.Views
{
    public partial class AddinWindow : UserControl
    {
        public AddinWindow()
        {
            InitializeComponent();
            DataContext = new AddinWindowViewModel();
        }
    }
}
