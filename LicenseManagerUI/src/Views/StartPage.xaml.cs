/*
 * Creates a new StartPageViewModel as the control's data context, so its bindings read from it.
 */
using System.Windows.Controls;
using LicenseManagerUI.ViewModels;

namespace LicenseManagerUI.Views
{
    public partial class StartPage : UserControl
    {
        public StartPage()
        {
            InitializeComponent();
            DataContext = new StartPageViewModel();
        }
    }
}
