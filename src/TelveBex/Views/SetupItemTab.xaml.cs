/*
 * A tab page that passes every call on to the SetupItemPanel declared in its XAML. Loading,
 * reading back, clearing and filling with factory or current printer values all happen in that
 * panel.
 */
using System.Windows.Controls;
using TelveBex.Models;

namespace TelveBex.Views
{
    public partial class SetupItemTab : TabItem
    {
        public SetupItemTab()
        {
            // Builds ItemPanel from the XAML, and every other method here uses it.
            InitializeComponent();
        }

        public void SetItems(SetupItemType[] items)
        {
            ItemPanel.SetSetupItems(items);
        }

        public SetupItemType[] GetItems()
        {
            return ItemPanel.GetSetupItems();
        }

        public void SetFactoryPrinterValues(bool bCleanBorder)
        {
            ItemPanel.SetFactoryPrinterValues(bCleanBorder);
        }

        public void SetCurrentPrinterValues(bool bCleanBorder)
        {
            ItemPanel.SetCurrentPrinterValues(bCleanBorder);
        }

        public void ClearItems()
        {
            ItemPanel.ClearItems();
        }
    }
}
