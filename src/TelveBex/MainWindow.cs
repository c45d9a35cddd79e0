/*
 * Hides the window's tabs and menus, empties their lists and closes open font windows for each
 * printer data kind flagged in a given set, and collects setup values from the setup tabs into
 * printer data. UpdateTabVisibility checks each flag on its own, so one call can hide several
 * areas. For the setup flag, it clears the shared setup item lists and passes each one to
 * BindSetupItems, which collapses the tab. LoadSetupItems works the other way: it reads whatever
 * items the setup tabs currently hold and stores them in a PrinterData.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TelveBex.Views;
using TelveBex.Windows;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using PrinterUpgrade;
using static TelveBex.ProtocollDataAvailable;



namespace TelveBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each set flag hides its own area, and no branch shows anything again. For example, a
        /// value with both DTYPE_LOGOS and DTYPE_STATUS set collapses TabItemOne and TabItemSix and
        /// empties the logo list and the status panel.
        /// </summary>
        private void UpdateTabVisibility(ProtocollDataAvailable.PrinterDataTypeAvailable def)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(FontList)));

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_SETUP) != 0)
            {
                PrintTabItem.Visibility = Visibility.Collapsed;
                MainButtonSecond.IsEnabled = false;
                menuItemSave.Visibility = Visibility.Collapsed;
                calibrationMenuItem.Visibility = Visibility.Collapsed;
                menuItemPrint.Visibility = Visibility.Collapsed;
                fontMenuItem2.IsEnabled = true;
                exitMenuItem.IsEnabled = true;

                // Reset
                firstTabItems.Clear();
                setupItems.Clear();
                printerSetupItems.Clear();
                fontSetupItems.Clear();
                fifthTabItems.Clear();
                sixthTabItems.Clear();
                seventhTabItems.Clear();
                eighthTabItems.Clear();

                InfoTextBlock.Text = string.Empty;

                // Every list was just cleared, so each of these calls goes down the empty-list
                // path in BindSetupItems and collapses and clears its tab.
                BindSetupItems(ref itemTabOne, firstTabItems);
                BindSetupItems(ref SetupTab, setupItems);
                BindSetupItems(ref itemTabThree, printerSetupItems);
                BindSetupItems(ref itemTabFour, fontSetupItems);
                BindSetupItems(ref SetupTabSecond, fifthTabItems);
                BindSetupItems(ref itemTabSix, sixthTabItems);
                BindSetupItems(ref itemTabSeven, seventhTabItems);
                BindSetupItems(ref SetupTabThird, eighthTabItems);

                InfoTabItem.Visibility = Visibility.Collapsed;
                RefreshTabVisibility();
                mainTabControl.Visibility = Visibility.Hidden;
                DetailsExpander.Visibility = Visibility.Hidden;
                LogoGrid.Visibility = Visibility.Hidden;
            }

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS) != 0)
            {
                TabItemOne.Visibility = Visibility.Collapsed;
                // Nothing is added to this list, so after ClearList the listbox is refilled with a
                // zero-length array and ends up empty.
                List<ListBoxImagesItem> logos = new List<ListBoxImagesItem>();

                // The advanced-logo setting is passed only when both the printer data and its
                // ProtDataAvailable exist. Otherwise the listbox keeps whatever setting it had
                // before.
                if (printerData != null)
                {
                    if (printerData.ProtDataAvailable != null)
                    {
                        logoListBox.SetAdvancedLogosAvailable(printerData.ProtDataAvailable.ALogosDataAvailable);
                    }
                }

                logoListBox.ClearList();
                logoListBox.AddList(logos.ToArray(), 0);
            }

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EFONTS) != 0)
            {
                TabItemTwo.Visibility = Visibility.Collapsed;
                TabItemEight.Visibility = Visibility.Collapsed;
                editableGridSetup.IsEnabled = false;
                editableGridSetup.ClearAll();
                UpdateSelectionVisibility();

                // Setting the field to null after closing means later null checks treat the font
                // window as gone instead of reaching a closed window.
                if (fontListWindow != null)
                {
                    fontListWindow.Hide();
                    fontListWindow.Close();
                    fontListWindow = null;
                }

                if (cfnFont != null)
                {
                    cfnFont.Hide();
                    cfnFont.Close();
                    cfnFont = null;
                }
            }

            // Either upgrade flag alone is enough to hide the upgrade tab.
            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_UPGRADE) != 0 ||
                (def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_UPGMOD) != 0)
            {
                TabItemFour.Visibility = Visibility.Collapsed;
                UpdateControlStates();
            }

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_TOOLS) != 0)
            {
                TabItemThree.Visibility = Visibility.Collapsed;
            }

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_STATUS) != 0)
            {
                TabItemSix.Visibility = Visibility.Collapsed;
                statusItemPanel.Clear();
            }

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS) != 0)
            {
                // TabItemEight is also collapsed by the DTYPE_EFONTS branch, so either flag hides
                // it.
                TabItemEight.Visibility = Visibility.Collapsed;
                FirstFontsList.ClearList();
                SecondFontsList.ClearList();
                SoftFontIdList.ClearList();
            }

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_BMARKINT) != 0)
            {
                TabItemSeven.Visibility = Visibility.Collapsed;
            }

            if ((def & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_OPTFEAT) != 0)
            {
                TabItemFive.Visibility = Visibility.Collapsed;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, App.DecryptString(4, '\u0094', 5, 1812918824));
        }

        /// <summary>
        /// A null or empty list collapses the tab and clears its items. Any other list makes the
        /// tab visible and hands it the items as an array.
        /// </summary>
        private void BindSetupItems(ref SetupItemTab tab, List<SetupItemType> items)
        {
            if (items == null || items.Count <= 0)
            {
                tab.Visibility = Visibility.Collapsed;
                tab.ClearItems();
                return;
            }

            tab.Visibility = Visibility.Visible;
            tab.SetItems(items.ToArray());
            // A list item's change can show, hide or disable linked items.
            foreach (SetupItemType item in items)
                if (item.Ui is UserControlDataTypeList)
                    ((UserControlDataTypeList)item.Ui).EventItemChangedValue += ViewElementChangesValueEvent;
        }

        /// <summary>
        /// Builds data.SetupItems from scratch, replacing any earlier array. Items are concatenated
        /// in tab order, then in each tab's own item order. If there are no setup tabs, the result
        /// is a zero-length array, not null.
        /// </summary>
        private void LoadSetupItems(ref PrinterData data)
        {
            SetupItemTab setupTab = default;

            List<SetupItemType> setupItemTypes = new List<SetupItemType>();
            foreach (object item in SecondaryTabControl.Items)
            {
                // Entries in SecondaryTabControl that are not SetupItemTab become null through the
                // cast and are skipped.
                setupTab = (item as SetupItemTab);
                if (null != setupTab)
                {
                    setupItemTypes.AddRange(setupTab.GetItems());
                }
            }
            data.SetupItems = setupItemTypes.ToArray();
        }
    }
}
