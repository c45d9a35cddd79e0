/*
 * Highlights the chosen settings category, starts factory or printer value loads, and manages two
 * font windows that sit beside the main window. ApplyLabelStyle restyles every category label on
 * each call and sets the font list panel's visibility. Tab changes show the font windows when the
 * fonts tab is entered and hide them when it is left. Layout updates keep the windows docked to
 * the right of the main window. ResetPrinterData clears cached printer fields according to a bit
 * mask of data types.
 */
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Views;
using PrinterUpgrade;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelveBex
{
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Every label is restyled on each call, so only the passed label gets its highlighted
        /// style and all others return to their normal style. The StatusLabel collapses
        /// fontListPanel, and any other listed label makes it visible. A label that matches none of
        /// these leaves the panel's visibility unchanged.
        /// </summary>
        private void ApplyLabelStyle(Label label)
        {
            if (label == this.StatusLabel)
            {
                // Style keys come from decoded resource names, so FindResource throws if a key is
                // missing from the resources.
                this.StatusLabel.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 4, 1553387989));
                this.fontListPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.StatusLabel.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 2, 1108682313));
            }
            if (label == this.cellLabelTwo)
            {
                this.cellLabelTwo.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 5, 1553387988));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.cellLabelTwo.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 8, 1108682307));
            }
            if (label == this.cellLabelThree)
            {
                this.cellLabelThree.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 7, 1553387990));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.cellLabelThree.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 8, 1108682307));
            }
            if (label == this.cellLabelFour)
            {
                this.cellLabelFour.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 2, 1553387987));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.cellLabelFour.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 2, 1108682313));
            }
            if (label == this.cellLabelFive)
            {
                this.cellLabelFive.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 1, 1553387984));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.cellLabelFive.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 8, 1108682307));
            }
            if (label == this.cellLabelSix)
            {
                this.cellLabelSix.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 8, 1553387993));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.cellLabelSix.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 8, 1108682307));
            }
            if (label == this.cellLabelSeven)
            {
                this.cellLabelSeven.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 8, 1553387993));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.cellLabelSeven.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 2, 1108682313));
            }
            if (label == this.ProgressLabel)
            {
                this.ProgressLabel.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 2, 1553387987));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.ProgressLabel.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 5, 1108682318));
            }
            if (label == this.cellLabelNine)
            {
                this.cellLabelNine.Style = (System.Windows.Style)this.FindResource((object)SetDateTimeTag.DecodeLiteral(null, 6, 1553387991));
                this.fontListPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.cellLabelNine.Style = (System.Windows.Style)this.FindResource((object)UiHelpers.DecodeString(null, 4, 1108682319));
            }
        }

        /// <summary>
        /// Both load handlers go through ApplyFunctionValues and differ only in the function type
        /// they pass.
        /// </summary>
        private void OnLoadFactoryValuesClick(object sender, RoutedEventArgs e)
        {
            ApplyFunctionValues(MainWindowFunctionType.CfgLoadFactoryValues, true);
        }

        private void OnLoadPrinterValuesClick(object sender, RoutedEventArgs e)
        {
            ApplyFunctionValues(MainWindowFunctionType.CfgLoadPrinterValues, true);
        }

        /// <summary>
        /// Only two kinds of change matter: entering TabItemTwo shows the font windows, and leaving
        /// it hides them. Switching between two other tabs does nothing to them.
        /// </summary>
        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem tabItem = this.mainTabControl.SelectedItem as TabItem;
            // On the first selection change selectedTab is still null, so the new tab is only
            // recorded and no window visibility changes.
            if (this.selectedTab != null)
            {
                if (tabItem == this.TabItemTwo)
                {
                    // A font window is shown only if both the window and its font data exist.
                    if (this.moduleFontData != null && this.fontListWindow != null)
                    {
                        this.fontListWindow.Visibility = Visibility.Visible;
                    }
                    if (this.fontData != null && this.cfnFont != null)
                    {
                        this.cfnFont.Visibility = Visibility.Visible;
                    }
                }
                else if (this.selectedTab == this.TabItemTwo)
                {
                    if (this.moduleFontData != null && this.fontListWindow != null)
                    {
                        // Hidden keeps the window object alive, so it can be shown again when the
                        // tab is re-entered without being created anew.
                        this.fontListWindow.Visibility = Visibility.Hidden;
                    }
                    if (this.fontData != null && this.cfnFont != null)
                    {
                        this.cfnFont.Visibility = Visibility.Hidden;
                    }
                }
            }
            // Records the tab after the comparison so the next change can tell whether TabItemTwo
            // is being left.
            this.selectedTab = tabItem;
        }

        /// <summary>
        /// Runs on every layout pass, so the font windows follow the main window's moves and
        /// resizes. For example, with Left 50, Width 800 and lastIndex 5, fontListWindow.Left
        /// becomes 855. If that window is 300 wide, cfnFont.Left becomes 1160.
        /// </summary>
        private void OnLayoutUpdated(object sender, System.EventArgs e)
        {
            if (this.fontListWindow != null)
            {
                this.fontListWindow.Top = this.Top;
                this.fontListWindow.Left = this.Left + this.Width + this.lastIndex;
                // cfnFont is docked to the right of fontListWindow, so it is positioned only when
                // fontListWindow exists.
                if (this.cfnFont != null)
                {
                    this.cfnFont.Top = this.Top;
                    this.cfnFont.Left = this.fontListWindow.Left + this.fontListWindow.Width + this.lastIndex;
                }
            }
        }

        /// <summary>
        /// Closes this main window.
        /// </summary>
        private void OnOpenWindowClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// changes is a bit mask, so a single call can clear both setup and logo data. If
        /// printerData is null, the method only writes its two log entries.
        /// </summary>
        private void ResetPrinterData(ProtocollDataAvailable.PrinterDataTypeAvailable changes)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(6, 782118359, null, typeof(UserControlDataTypeDateTime)));
            if (this.printerData != null)
            {
                // Setup reset clears device, head and life info, the firmware and protocol fields,
                // and the setup lists. It sets PrinterAlreadyInit to false. It also replaces
                // ProtDataAvailable with a new instance rather than nulling it, so code that reads
                // it later still finds an object.
                if ((changes & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_SETUP) != 0)
                {
                    this.printerData.InfoPrnDeviceInfo = null;
                    this.printerData.InfoPrnHeadInfo = null;
                    this.printerData.InfoPrnLifeInfo = null;
                    this.printerData.PrinterAlreadyInit = false;
                    this.printerData.PrinterFWRel = null;
                    this.printerData.PrinterGSI = 0uL;
                    this.printerData.ProtDataAvailable = new ProtocollDataAvailable();
                    this.printerData.ProtVersion = null;
                    this.printerData.SetupHeader = null;
                    this.printerData.SetupLinkItems = null;
                    this.printerData.SetupIDList = null;
                    this.printerData.SetupItems = null;
                }
                // Logo data is cleared independently of setup data, so passing only DTYPE_LOGOS
                // keeps the setup fields intact.
                if ((changes & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS) != 0)
                {
                    this.printerData.LogosType = null;
                    this.printerData.LogosIDList = null;
                    this.printerData.LogoItems = null;
                }
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(3, '\u009F', 4, 1812918831));
        }
    }
}
