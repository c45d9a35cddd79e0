/*
 * Fills the information tab with text from the printer's header, lifetime, device and print head
 * data, and copies factory or current printer values into the setup tabs of SecondaryTabControl.
 * RenderPrinterInfo rebuilds InfoTextBlock from scratch on each call and decides from what it
 * wrote whether InfoTabItem is shown at all. ApplyFunctionValues either fills every setup tab
 * directly or, when interactive, first asks through a SelectFillParamTypeWindow dialog whether to
 * fill only the selected tab or all of them, passing the interactive flag on to each tab's fill
 * method.
 */
namespace TelveBex
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using TelveBex.Communication;
    using TelveBex.Models;
    using TelveBex.Tools;
    using TelveBex.Views;
    using TelveBex.Windows;
    using Custom.Tools.APIProxy.Message;
    using PrinterUpgrade;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Appends four optional blocks in fixed order: header, lifetime, device, print head. Each
        /// block whose line list is non-null starts with one line break, then adds each line
        /// trimmed of spaces, with a trailing line break, unless it ends up empty. For example
        /// header lines "  ABC " and "   " yield a line break, "ABC" and a line break, and set
        /// found. Every list element must be non-null, since Trim is called on it directly.
        /// </summary>
        private void RenderPrinterInfo(SetupItemHeader header, InfoItemPrnLifeInfo prnlifeinfo, InfoItemPrnDeviceInfo prndeviceinfo, InfoItemPrnHeadInfo prnheadinfo)
        {
            // Only the space character is trimmed; tabs and other whitespace stay in the line.
            char[] charsToTrim = { ' ' };
            // Set by any block that writes a non-empty line and read at the end to decide tab
            // visibility.
            bool  found   = false;

            // Cleared first so repeated calls replace the previous text rather than extend it.
            InfoTextBlock.Text = string.Empty;

            if (header != null)
            {
                if(header.ListHeaderTextLines != null)
                {
                    InfoTextBlock.Text += System.Environment.NewLine;
                    for (int k = 0; k < header.ListHeaderTextLines.Count; k++)
                    {
                        string hLine = header.ListHeaderTextLines[k];

                        hLine = hLine.Trim(charsToTrim);
                        if (!string.IsNullOrEmpty(hLine))
                        {
                            InfoTextBlock.Text += hLine;
                            InfoTextBlock.Text += System.Environment.NewLine;
                            found = true;
                        }
                    }
                }
            }

            // Lifetime counters are skipped entirely when this switch is off, even if prnlifeinfo
            // holds lines.
            if (CommandLineVars.ShowPrnLifeInfo)
            {
                if (prnlifeinfo != null)
                {
                    if(prnlifeinfo.ListPrnLifeInfoTextLines  != null)
                    {
                        InfoTextBlock.Text += System.Environment.NewLine;
                        for (int k = 0; k < prnlifeinfo.ListPrnLifeInfoTextLines.Count; k++)
                        {
                            string hLine =  prnlifeinfo.ListPrnLifeInfoTextLines[k];

                            hLine = hLine.Trim(charsToTrim); 
                            if (!string.IsNullOrEmpty(hLine))
                            {
                                InfoTextBlock.Text += hLine;
                                InfoTextBlock.Text += System.Environment.NewLine;
                                found = true;
                            }
                        }
                    }
                }
            }


            if (prndeviceinfo != null)
            {
                if (prndeviceinfo.ListPrnDeviceInfoTextLines != null)
                {
                    string hLine = string.Empty;
                    InfoTextBlock.Text += System.Environment.NewLine;
                    for (int k = 0; k < prndeviceinfo.ListPrnDeviceInfoTextLines.Count; k++)
                    {
                        hLine = prndeviceinfo.ListPrnDeviceInfoTextLines[k];
                        hLine = hLine.Trim(charsToTrim);

                        if (!string.IsNullOrEmpty(hLine))
                        {
                            InfoTextBlock.Text += hLine;
                            InfoTextBlock.Text += System.Environment.NewLine; 
                            found = true;
                        }
                    }
                }
            }

            if (prnheadinfo!=null)
            {
                if (prnheadinfo.ListPrnHeadInfoTextLines != null)
                {
                    // hLine starts as the line break so the same variable writes the block
                    // separator before the loop reuses it for each trimmed line.
                    string hLine = System.Environment.NewLine;

                    InfoTextBlock.Text += hLine;
                    for (int k = 0; k < prnheadinfo.ListPrnHeadInfoTextLines.Count; k++)
                    {
                        hLine =  prnheadinfo.ListPrnHeadInfoTextLines[k];
                        hLine = hLine.Trim(charsToTrim);
                        if (!string.IsNullOrEmpty(hLine))
                        {
                            InfoTextBlock.Text += hLine;
                            InfoTextBlock.Text += System.Environment.NewLine;
                            found = true;
                        }
                    }
                }
            }

            // A block that held only blank lines still added its separator, but without found the
            // tab is collapsed, so such text is never shown.
            if(found)
            {
                InfoTabItem.Visibility = Visibility.Visible;
                return; 
            }

            InfoTabItem.Visibility = Visibility.Collapsed; 
        }

        /// <summary>
        /// CfgLoadFactoryValues leads to SetFactoryPrinterValues and CfgLoadPrinterValues to
        /// SetCurrentPrinterValues; any other value is only logged. Items that are not SetupItemTab
        /// are skipped by the as-casts.
        /// </summary>
        private void ApplyFunctionValues(MainWindowFunctionType mw, bool interactive = false)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "DoCfgLoadFactoryValues: " + mw.ToString() );

            if (mw == MainWindowFunctionType.CfgLoadFactoryValues)
            {
                if (!interactive)
                {
                    // Non-interactive: every setup tab is filled without asking.
                    foreach (Object obj in this.SecondaryTabControl.Items)
                    {
                        SetupItemTab sitemTab = obj as SetupItemTab;

                        if (sitemTab != null)
                        {
                            sitemTab.SetFactoryPrinterValues(interactive); 
                        }
                    }
                }
                else
                {
                    // The selected tab's header names the tab in the dialog; the selected item
                    // must be a TabItem, otherwise the cast or the Header access throws.
                    string hLine = ((TabItem)this.SecondaryTabControl.SelectedItem).Header.ToString();

                    SelectFillParamTypeWindow psftw = new SelectFillParamTypeWindow(null, hLine);

                    psftw.ShowDialog();

                    // DialogResult is a nullable bool, so this continues only when it is true:
                    // true gives false != false, while false and null both return.
                    if( !psftw.DialogResult != false )
                        return;

                    // TAB fills only the selected tab; ALL repeats the non-interactive loop but
                    // passes interactive as true. Any other choice falls through to the final
                    // return.
                    switch (psftw.FParamType)
                    {
                        case SelectFillParamTypeWindow.FillParamtype.TAB:
                            {
                                SetupItemTab sitemTab = this.SecondaryTabControl.SelectedItem as SetupItemTab;

                                if (sitemTab != null)
                                {
                                    sitemTab.SetFactoryPrinterValues(interactive);
                                }
                                return; 
                            }
                        case SelectFillParamTypeWindow.FillParamtype.ALL:
                            {
                                foreach (Object obj in this.SecondaryTabControl.Items)
                                {
                                    SetupItemTab sitemTab = obj as SetupItemTab;

                                    if (sitemTab != null)
                                    {
                                        sitemTab.SetFactoryPrinterValues(interactive);
                                    }
                                }
                                return; 
                            }

                    }
                }

                return; 
            }


            // Same flow as the factory branch, calling SetCurrentPrinterValues instead.
            if (mw == MainWindowFunctionType.CfgLoadPrinterValues)
            {
                if (!interactive)
                {
                    foreach (Object obj in this.SecondaryTabControl.Items)
                    {
                        SetupItemTab sitemTab = obj as SetupItemTab;

                        if (sitemTab != null)
                        {
                            sitemTab.SetCurrentPrinterValues(interactive);

                        }
                    }
                }
                else
                {
                    // As above, a selected TabItem is required here.
                    string hLine = ((TabItem)this.SecondaryTabControl.SelectedItem).Header.ToString();

                    SelectFillParamTypeWindow psftw = new SelectFillParamTypeWindow(null, hLine);

                    psftw.ShowDialog();

                    // Proceeds only on a true DialogResult, as in the factory branch.
                    if (!psftw.DialogResult != false)
                        return;

                    switch (psftw.FParamType)
                    {
                        case SelectFillParamTypeWindow.FillParamtype.TAB:
                            {
                                SetupItemTab sitemTab = this.SecondaryTabControl.SelectedItem as SetupItemTab;
                                if (sitemTab != null)
                                {
                                    sitemTab.SetCurrentPrinterValues(interactive);
                                }
                                return; 
                            }
                        case SelectFillParamTypeWindow.FillParamtype.ALL:
                            {
                                foreach (Object obj in this.SecondaryTabControl.Items)
                                {
                                    SetupItemTab sitemTab = obj as SetupItemTab;
                                    if (sitemTab != null)
                                    {
                                        sitemTab.SetCurrentPrinterValues(interactive);

                                    }
                                }

                                return; 
                            }
                    }
                }

            }
        }
    }
}
