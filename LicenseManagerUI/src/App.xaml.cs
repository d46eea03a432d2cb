namespace LicenseManagerUI
{
    public partial class App : System.Windows.Application
    {
    }
}
