/*
 * Creates a new MainWindowViewModel as data context for the main window's bindings.
 */
using System.Windows;
using LicenseManagerUI.ViewModels;

namespace LicenseManagerUI.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainWindowViewModel();
        }
    }
}
