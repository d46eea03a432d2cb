/*
 * Creates a new StoreViewModel as data context for the store page's bindings.
 */
using System.Windows.Controls;
using LicenseManagerUI.ViewModels;

namespace LicenseManagerUI.Views
{
    public partial class StorePage : UserControl
    {
        public StorePage()
        {
            InitializeComponent();
            DataContext = new StoreViewModel();
        }
    }
}
