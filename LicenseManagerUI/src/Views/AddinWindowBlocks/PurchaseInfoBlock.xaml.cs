/*
 * Purchase info block control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace LicenseManagerUI.Views.AddinWindowBlocks
{
    public partial class PurchaseInfoBlock : ContentControl
    {
        public PurchaseInfoBlock()
        {
            InitializeComponent();
        }
    }
}
