/*
 * Turns one batch of printer data into the state of the main window's tabs, lists and menus.
 * RefreshPrinterState handles each tab group in a fixed order: setup, logos, upgrade with font
 * editing, tools, status, black-mark calibration, advanced fonts, then optional features. A group
 * is filled only when the printer reports that data and the incoming flags carry that group's bit.
 * Per-tab status values in printerData.WindowTabsStatus are read to decide whether a tab is
 * locked, and are written back as each group finishes. A local UiChanged flag records whether any
 * tab was shown; on a full refresh it decides whether the tab control and menus appear and which
 * tab is selected first.
 */
using Custom.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using TelveBex.Models;
using TelveBex.Models.StatusItems;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using PrinterUpgrade;


namespace TelveBex
{
    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The second argument is a flags value naming the data kinds this call carries:
        /// DTYPE_EVERYTHING means a full load, and any other value is a partial update. Each group
        /// follows one pattern. If the data is available and flagged, the tab is enabled, then
        /// either locked or filled, with 5 stored as its status. Otherwise the tab is collapsed and
        /// 2 is stored, but only when the printer lacks that data. A group that is available but
        /// not flagged is left untouched, so a partial update never hides the tabs of other groups.
        /// </summary>
        private void RefreshPrinterState(TelveBex.Models.PrinterData printerData, ProtocollDataAvailable.PrinterDataTypeAvailable progCommunicationPrinterDataAvailable)
        {
            // Set to true by every group that shows, locks or fills its tab. It is read only on a
            // full refresh, where false hides the tab control and menus. A null printerData skips
            // every group, so the flag stays false and a full refresh then hides the whole tab
            // area.
            bool UiChanged = false;

            // The entry trace and the exit trace at the end of the method use the same QueuedState
            // tag, so one refresh shows up as a matching pair in the log.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(UIToolsOpButton.ToolKind)));

            // With null data every group below is skipped, but the full-refresh block and the
            // final UpdateTabVisibility call after this if still run.
            if (printerData != null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(7, 1734061002, null));

                // SETUP
                if (printerData.ProtDataAvailable.SetupDataAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_SETUP) != 0)
                {
                    // This call receives the setup flag before the tab itself is touched. The
                    // no-argument overload runs once more at the very end of the method, after all
                    // groups are done.
                    UpdateTabVisibility(ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_SETUP);
                    // The tab is re-enabled and its tooltip cleared before the lock test, so a
                    // lock left by an earlier call is undone. If bit 8 is still set, the branch
                    // below disables the tab again.
                    PrintTabItem.IsEnabled = true;
                    PrintTabItem.ToolTip = null;

                    // Bit 8 of the stored status locks the tab: it stays visible but disabled,
                    // gets an explanatory tooltip, and its preview grid is disabled, with no data
                    // reloaded. For example, a status of 13 (8 + 5) is locked, while the value 5
                    // written after a normal fill has no bit 8 and lets the tab refill.
                    if ((printerData.WindowTabsStatus.TabStatus_PrinterSetup & 8) != 0)
                    {
                        PrintTabItem.Visibility = Visibility.Visible;
                        UiChanged = true;
                        previewGrid.IsEnabled = false;
                        PrintTabItem.IsEnabled = false;
                        PrintTabItem.ToolTip = ConsoleManager.DecodeTextObject(1145120396, null, 5);
                    }
                    else
                    {
                        // The preview grid is re-enabled here, since a previous locked pass may
                        // have disabled it. The printer header, life, device and head info are
                        // then rendered even when SetupItems turns out to be null.
                        previewGrid.IsEnabled = true;
                        RenderPrinterInfo(printerData.SetupHeader, printerData.InfoPrnLifeInfo, printerData.InfoPrnDeviceInfo, printerData.InfoPrnHeadInfo);

                        // When SetupItems is null, the eight lists are not rebuilt and the
                        // controls keep their previous bindings. The tab is still shown and its
                        // status is still set to 5.
                        if (printerData.SetupItems != null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeNameString(8, 782115487, null, typeof(FontInfo)));

                            // The single SetupItems array is split into eight lists, passed by
                            // ref, that belong to the window. The eight bindings below reuse those
                            // same fields, so the two calls must stay in step: each list is bound
                            // to its own control in the order written.
                            SetupItemType.DistributeSetupItemType(printerData.SetupItems, ref firstTabItems, ref setupItems, ref printerSetupItems, ref fontSetupItems, ref fifthTabItems, ref sixthTabItems, ref seventhTabItems, ref eighthTabItems);

                            // Pairs, in order: firstTabItems with itemTabOne, setupItems with
                            // SetupTab, printerSetupItems with itemTabThree, fontSetupItems with
                            // itemTabFour, fifthTabItems with SetupTabSecond, sixthTabItems with
                            // itemTabSix, seventhTabItems with itemTabSeven, and eighthTabItems
                            // with SetupTabThird.
                            BindSetupItems(ref itemTabOne, firstTabItems);
                            BindSetupItems(ref SetupTab, setupItems);
                            BindSetupItems(ref itemTabThree, printerSetupItems);
                            BindSetupItems(ref itemTabFour, fontSetupItems);
                            BindSetupItems(ref SetupTabSecond, fifthTabItems);
                            BindSetupItems(ref itemTabSix, sixthTabItems);
                            BindSetupItems(ref itemTabSeven, seventhTabItems);
                            BindSetupItems(ref SetupTabThird, eighthTabItems);

                            // Runs only after all eight bindings are done, so it sees every
                            // control's new content.
                            RefreshTabVisibility();
                        }

                        PrintTabItem.Visibility = Visibility.Visible;
                        UiChanged = true;
                        // Storing 5 marks the tab as filled. Because 5 has no bit 8, the next
                        // call's lock test is false, and the tab refills whenever setup data
                        // arrives again.
                        printerData.WindowTabsStatus.TabStatus_PrinterSetup = 5;
                    }
                }
                else
                {
                    // This branch is reached in two cases: the printer has no setup data, or this
                    // call simply does not carry the setup flag.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 8, 1108682271));
                    // The tab is collapsed only when the printer lacks setup data. For example, a
                    // partial update carrying only DTYPE_LOGOS lands here with SetupDataAvailable
                    // still true, so the setup tab keeps its current state and status.
                    if (!printerData.ProtDataAvailable.SetupDataAvailable)
                    {
                        PrintTabItem.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_PrinterSetup = 2;
                    }
                }

                // -------------------------------------------------

                // LOGOS
                if (printerData.ProtDataAvailable.LogoDataAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS) != 0)
                {
                    // The logos group follows the same available-and-flagged rule as setup, with
                    // TabItemOne as its tab and SideGrid as the area that is disabled when locked.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(5, 1734061031, null));
                    UpdateTabVisibility(ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
                    // The enable and tooltip are reset before the lock test, exactly as in the
                    // setup group.
                    TabItemOne.IsEnabled = true;
                    TabItemOne.ToolTip = null;

                    // Bit 8 locks the logos tab: it stays visible and disabled with a tooltip, and
                    // the logo list is not rebuilt.
                    if ((printerData.WindowTabsStatus.TabStatus_PrinterLogos & 8) != 0)
                    {
                        TabItemOne.Visibility = Visibility.Visible;
                        UiChanged = true;
                        SideGrid.IsEnabled = false;
                        TabItemOne.IsEnabled = false;
                        TabItemOne.ToolTip = ConsoleManager.DecodeTextObject(1145120385, null, 8);
                    }
                    else
                    {
                        // When LogoItems is null below, the list box keeps the items from the
                        // previous fill, but the tab is still shown and marked 5.
                        SideGrid.IsEnabled = true;

                        if (printerData.LogoItems != null)
                        {
                            // Costruzione
                            List<ListBoxImagesItem> InfoItemRaster = new List<ListBoxImagesItem>();

                            // One list entry is built per logo, and the position n is also used to
                            // ask LogosType for that slot's limits. LogoItems is therefore read as
                            // ordered by logo position.
                            for (int n = 0; n < printerData.LogoItems.Length; n++)
                            {
                                // The default tooltip holds the logo's own image width and height.
                                // The two branches below can replace or extend it.
                                string Filename = printerData.LogoItems[n].Filename;
                                string ToolTipText = String.Format(SetDateTimeTag.DecodeNameString(2, 782115459, null, typeof(MainWindow.FileLoadWorker)), printerData.LogoItems[n].LogoImage.Width, printerData.LogoItems[n].LogoImage.Height);

                                var infoItem = new ListBoxImagesItem();
                                LogosInfo logosInfo = null;

                                // Any exception from the LogosInfo lookup is swallowed here. The
                                // item is then still attempted below, keeping the default size
                                // tooltip.
                                try
                                {
                                    logosInfo = printerData.LogosType.GetLogosInfoFromLogoPosition(n);
                                    if (logosInfo != null)
                                    {
                                        // A fixed-size slot replaces the tooltip with the slot's
                                        // maximum X and Y. A mandatory slot then adds a prefix to
                                        // whatever text is current. Because the replacement comes
                                        // first, a slot that is both fixed and mandatory keeps
                                        // both parts.
                                        if (logosInfo.MaxImageSizeFixed)
                                        {
                                            ToolTipText = String.Format(ConsoleManager.DecodeTextWide(689606820, 0, 9L), logosInfo.MaxImageSizeX, logosInfo.MaxImageSizeY);
                                        }
                                        if (logosInfo.Mandatory)
                                        {
                                            ToolTipText = String.Concat(SetDateTimeTag.DecodeNameString(5, 782115512, null, typeof(MainWindow.ExportWorkHandler)), ToolTipText);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                // Any exception while filling the item is logged with its message
                                // under InitialState, and that logo is left out. Since Add is the
                                // last statement, a half-built item never reaches the list. The
                                // shown list can therefore be shorter than LogoItems.
                                try
                                {
                                    infoItem.Text = Filename;
                                    infoItem.TextID = printerData.LogoItems[n].LogoId.ToString();
                                    infoItem.ToolTipsText = ToolTipText;

                                    // The fixed-size marker mirrors the slot's MaxImageSizeFixed
                                    // flag, both ways.
                                    if (logosInfo != null && logosInfo.MaxImageSizeFixed)
                                    {
                                        infoItem.FixedSizeVisibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        infoItem.FixedSizeVisibility = Visibility.Collapsed;
                                    }

                                    // The external-storage marker is shown only when the logo's
                                    // Storage is EXTERNAL, and is collapsed for every other value.
                                    if (printerData.LogoItems[n].Storage == LogoItem.LogoStorage.EXTERNAL)
                                    {
                                        infoItem.ExternalStorageVisibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        infoItem.ExternalStorageVisibility = Visibility.Collapsed;
                                    }

                                    // The logo image is converted to a WPF bitmap for the list
                                    // entry. This is the last step before Add, so a failed
                                    // conversion also drops the item.
                                    infoItem.BmpImage = GenericFunctions.ToBitmapSource(printerData.LogoItems[n].LogoImage);
                                    InfoItemRaster.Add(infoItem);
                                }
                                catch (Exception ex)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex.Message);
                                }
                            }

                            // Adding to the list ...
                            logoListBox.SetAdvancedLogosAvailable(printerData.ProtDataAvailable.ALogosDataAvailable);
                            // The list is cleared before AddList, so every refresh replaces the
                            // previous entries instead of appending to them.
                            logoListBox.ClearList();
                            logoListBox.AddList(InfoItemRaster.ToArray(), 0);
                        }

                        TabItemOne.Visibility = Visibility.Visible;
                        UiChanged = true;
                        // The logos tab is marked filled with 5, which clears any earlier lock
                        // bit.
                        printerData.WindowTabsStatus.TabStatus_PrinterLogos = 5;
                    }
                }
                else
                {
                    // The logos tab is collapsed only when the printer has no logo data. A partial
                    // update for another group leaves it alone.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 6, 40861116, null));
                    if (!printerData.ProtDataAvailable.LogoDataAvailable)
                    {
                        TabItemOne.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_PrinterLogos = 2;
                    }
                }

                // -------------------------------------------------

                // UPGRADE
                if ((printerData.ProtDataAvailable.UpgradeModulesAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_UPGMOD) != 0) ||
                    (printerData.ProtDataAvailable.UpgradePrinterAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_UPGRADE) != 0))
                {
                    // The upgrade tab opens when either kind of upgrade is both available and
                    // flagged. Printer upgrade alone, with DTYPE_UPGRADE, is enough.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 8, 40860763, null));
                    TabItemFour.IsEnabled = true;
                    TabItemFour.ToolTip = null;

                    // Bit 8 locks the upgrade tab. Only TabItemFour and ContentGrid are touched;
                    // TabItemTwo and ActionButton keep their earlier state.
                    if ((printerData.WindowTabsStatus.TabStatus_PrinterUpgrade & 8) != 0)
                    {
                        TabItemFour.Visibility = Visibility.Visible;
                        UiChanged = true;
                        ContentGrid.IsEnabled = false;
                        TabItemFour.IsEnabled = false;
                        TabItemFour.ToolTip = ConsoleManager.DecodeTextObject(1145120399, null, 6);
                    }
                    else
                    {
                        // The upgrade tab is shown and marked 5 before its sub-controls are set.
                        ContentGrid.IsEnabled = true;
                        TabItemFour.Visibility = Visibility.Visible;
                        printerData.WindowTabsStatus.TabStatus_PrinterUpgrade = 5;

                        // EDIT FONTS
                        if (printerData.ProtDataAvailable.UpgradeModulesAvailable)
                        {
                            // The font-editing tab is shown only when upgrade modules are
                            // available. It is never hidden in this branch; only the else below,
                            // where neither upgrade kind exists, collapses it.
                            TabItemTwo.Visibility = Visibility.Visible;
                            printerData.WindowTabsStatus.TabStatus_EditingFonts = 5;
                        }

                        // ActionButton follows FontsDataAvailable in both directions on every
                        // unlocked upgrade refresh.
                        if (printerData.ProtDataAvailable.FontsDataAvailable)
                        {
                            ActionButton.IsEnabled = true;
                        }
                        else
                        {
                            ActionButton.IsEnabled = false;
                        }

                        // This runs after TabItemTwo and ActionButton have been updated, and only
                        // when the flags carry one of the two upgrade bits.
                        if ((progCommunicationPrinterDataAvailable & (ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_UPGMOD | ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_UPGRADE)) != 0)
                        {
                            UpdateSelectionVisibility();
                        }

                        // UiChanged is set only at the end of the fill path, after all
                        // sub-controls are done.
                        UiChanged = true;
                    }
                }
                else
                {
                    // Reached when neither upgrade kind is both available and flagged.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeNameString(0, 782115495, null, typeof(SetupTypes)));
                    // Both upgrade-related tabs are collapsed only when the printer offers neither
                    // modules nor printer upgrade. If just one kind exists but is not flagged,
                    // both tabs keep their state.
                    if (!printerData.ProtDataAvailable.UpgradeModulesAvailable && !printerData.ProtDataAvailable.UpgradePrinterAvailable)
                    {
                        TabItemTwo.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_EditingFonts = 2;

                        // UpdateSelectionVisibility runs after the font-editing tab is collapsed
                        // but before the upgrade tab is. UpdateControlStates runs last, after both
                        // statuses are set to 2.
                        UpdateSelectionVisibility();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057310046, 1, null));

                        TabItemFour.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_PrinterUpgrade = 2;

                        UpdateControlStates();
                    }
                }

                // --------------------------------------------------

                // TOOLS PRINTER
                if (printerData.ProtDataAvailable.ToolsAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_TOOLS) != 0)
                {
                    // The tools group follows the same availability rule, with TabItemThree as its
                    // tab and FooterGrid as its content area.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(3, '\u0015', 0, 1812921691));
                    TabItemThree.IsEnabled = true;
                    TabItemThree.ToolTip = null;

                    // Bit 8 locks the tools tab, and none of the tool buttons are updated.
                    if ((printerData.WindowTabsStatus.TabStatus_PrinterTools & 8) != 0)
                    {
                        TabItemThree.Visibility = Visibility.Visible;
                        UiChanged = true;
                        FooterGrid.IsEnabled = false;
                        TabItemThree.IsEnabled = false;
                        TabItemThree.ToolTip = ConsoleManager.DecodeTextObject(1145120399, null, 6);
                    }
                    else
                    {
                        // FooterGrid is re-enabled here, since a previous locked pass may have
                        // disabled it.
                        FooterGrid.IsEnabled = true;

                        if (printerData.ToolsData != null)
                        {
                            // Each bit of Tools1 drives one button and its icon: 1 test images, 2
                            // finishing, 4 ExportButton with the head-test icon, 8 jam recovery,
                            // 16 auto-init, 32 flash reset, 64 generic command. A set bit enables
                            // the button and shows its icon; a clear bit disables the button and
                            // collapses its icon. For example, Tools1 = 5 (1 + 4) enables only the
                            // test-images button and ExportButton.
                            if ((printerData.ToolsData.Tools1 & 1u) != 0)
                            {
                                uploadRow1Button.IsEnabled = true;
                                uploadRow1Text.Visibility = Visibility.Visible;
                            }
                            else // Disable ..
                            {
                                uploadRow1Button.IsEnabled = false;
                                uploadRow1Text.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.ToolsData.Tools1 & 2u) != 0)
                            {
                                uploadRow2Button.IsEnabled = true;
                                uploadRow2Text.Visibility = Visibility.Visible;
                            }
                            else // Disable ..
                            {
                                uploadRow2Button.IsEnabled = false;
                                uploadRow2Text.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.ToolsData.Tools1 & 4u) != 0)
                            {
                                ExportButton.IsEnabled = true;
                                uploadRow3Text.Visibility = Visibility.Visible;
                            }
                            else // Disable ..
                            {
                                ExportButton.IsEnabled = false;
                                uploadRow3Text.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.ToolsData.Tools1 & 8u) != 0)
                            {
                                uploadRow4Button.IsEnabled = true;
                                uploadRow4Text.Visibility = Visibility.Visible;
                            }
                            else // Disable ..
                            {
                                uploadRow4Button.IsEnabled = false;
                                uploadRow4Text.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.ToolsData.Tools1 & 16u) != 0)
                            {
                                uploadRow5Button.IsEnabled = true;
                                uploadRow5Text.Visibility = Visibility.Visible;
                            }
                            else // Disable ..
                            {
                                uploadRow5Button.IsEnabled = false;
                                uploadRow5Text.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.ToolsData.Tools1 & 32u) != 0)
                            {
                                uploadRow6Button.IsEnabled = true;
                                uploadRow6Text.Visibility = Visibility.Visible;
                            }
                            else // Disable ..
                            {
                                uploadRow6Button.IsEnabled = false;
                                uploadRow6Text.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.ToolsData.Tools1 & 64u) != 0)
                            {
                                uploadRow7Button.IsEnabled = true;
                                uploadRow7Text.Visibility = Visibility.Visible;
                            }
                            else // Disable ..
                            {
                                uploadRow7Button.IsEnabled = false;
                                uploadRow7Text.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // With no ToolsData, only the seven icons are collapsed. Each button
                            // keeps the enabled state left by the previous refresh.
                            uploadRow1Text.Visibility = Visibility.Collapsed;
                            uploadRow2Text.Visibility = Visibility.Collapsed;
                            uploadRow3Text.Visibility = Visibility.Collapsed;
                            uploadRow4Text.Visibility = Visibility.Collapsed;
                            uploadRow5Text.Visibility = Visibility.Collapsed;
                            uploadRow6Text.Visibility = Visibility.Collapsed;
                            uploadRow7Text.Visibility = Visibility.Collapsed;
                        }

                        // The tools tab is shown and marked 5 whether or not ToolsData was
                        // present.
                        TabItemThree.Visibility = Visibility.Visible;
                        printerData.WindowTabsStatus.TabStatus_PrinterTools = 5;
                        UiChanged = true;
                    }
                }
                else
                {
                    // The tools tab is collapsed only when the printer reports no tools.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 3, 40860686, null));
                    if (!printerData.ProtDataAvailable.ToolsAvailable)
                    {
                        TabItemThree.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_PrinterTools = 2;
                    }
                }

                // -------------------------------------------------
                // STATUS PRINTER
                if (printerData.ProtDataAvailable.StatusPrinterAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_STATUS) != 0)
                {
                    // The status group uses TabItemSix as its tab and SectionGridFour as its
                    // content area.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, BlackmarkAutosetTag.DecryptString(15L, 1070617765, 8, 3));
                    TabItemSix.IsEnabled = true;
                    TabItemSix.ToolTip = null;

                    // Bit 8 locks the status tab, and the status panel is left with its old items.
                    if ((printerData.WindowTabsStatus.TabStatus_PrinterStatus & 8) != 0)
                    {
                        TabItemSix.Visibility = Visibility.Visible;
                        UiChanged = true;
                        SectionGridFour.IsEnabled = false;
                        TabItemSix.IsEnabled = false;
                        TabItemSix.ToolTip = ConsoleManager.DecodeTextObject(1145120397, null, 4);
                    }
                    else
                    {
                        SectionGridFour.IsEnabled = true;
                        // The panel is cleared first, so bits from an earlier printer or refresh
                        // never remain next to the new ones.
                        statusItemPanel.Clear();

                        // Both arrays start as null, so a missing generic or extended info block
                        // reaches SetStatusItems as null rather than as an empty array.
                        StatusBitInfo[] genericBits = null;
                        StatusBitInfo[] extendedBits = null;

                        if (printerData.StatusInfoGeneric != null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 2, 40860709, null));
                            // Only the bits returned by GetOnlyBitsAvailable are passed on, not
                            // the full generic status info.
                            genericBits = printerData.StatusInfoGeneric.GetOnlyBitsAvailable();
                        }

                        if (printerData.StatusInfoExtended != null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689606808, 3, 14L));
                            extendedBits = printerData.StatusInfoExtended.GetOnlyBitsAvailable();
                        }

                        // The generic and extended bits are handed over together in one call,
                        // after the panel was cleared.
                        statusItemPanel.SetStatusItems(genericBits, extendedBits);
                        TabItemSix.Visibility = Visibility.Visible;
                        printerData.WindowTabsStatus.TabStatus_PrinterStatus = 5;
                        UiChanged = true;
                    }
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(5, '\u000F', 1, 1812921711));
                    // The status tab is collapsed only when the printer reports no status data.
                    if (!printerData.ProtDataAvailable.StatusPrinterAvailable)
                    {
                        TabItemSix.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_PrinterStatus = 2;
                    }
                }

                // --------------------------------------------------
                // Blackmark INTERACTIVE
                if (printerData.ProtDataAvailable.BlackmarkIntAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_BMARKINT) != 0 && printerData.BlackmarkIntData != null)
                {
                    // The black-mark group also requires BlackmarkIntData to be non-null. When the
                    // data is missing but reported as available, the else branch below leaves the
                    // tab as it was.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 3, 1108682290));
                    TabItemSeven.IsEnabled = true;
                    TabItemSeven.ToolTip = null;

                    // Bit 8 locks the tab and skips all template loading. The ScanView.Init call
                    // and status write after the else still run, though.
                    if ((printerData.WindowTabsStatus.TabStatus_BlackmarkInteractive & 8) != 0)
                    {
                        TabItemSeven.Visibility = Visibility.Visible;
                        UiChanged = true;
                        FooterGridOne.IsEnabled = false;
                        TabItemSeven.IsEnabled = false;
                        TabItemSeven.ToolTip = ConsoleManager.DecodeTextObject(1145120393, null, 0);
                    }
                    else
                    {
                        // From here on, every per-template value is read from
                        // blackmarkData.TemplateData, at the index currently selected in
                        // ElementSelector.
                        FooterGridOne.IsEnabled = true;
                        var blackmarkData = printerData.BlackmarkIntData;

                        // The template selector is rebuilt only on a full refresh, with one entry
                        // per TemplateData element, and the first entry is selected. A partial
                        // update keeps the user's current selection. For example, three templates
                        // give three entries, numbered from indx + 1, so 1, 2 and 3.
                        if (progCommunicationPrinterDataAvailable == ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING)
                        {
                            ElementSelector.Items.Clear();
                            for (int indx = 0; indx < blackmarkData.TemplateData.Length; indx++)
                            {
                                string description = ConsoleManager.DecodeText(1057311290, 3, null);
                                // A feeder reported as NA keeps the default description. Any other
                                // sensor type adds its ToDescription text to the entry.
                                if (blackmarkData.BFeederStatus.GetFeederStatus(indx) != BlackmarkFeederStatus.BlackmarkSensorType.NA)
                                {
                                    description = String.Concat(ConsoleManager.DecodeText(1057310962, 3, null), GenericFunctions.ToDescription(blackmarkData.BFeederStatus.GetFeederStatus(indx)));
                                }
                                string itemText = String.Concat(String.Format(UiHelpers.DecodeString(null, 6, 1108682197), indx + 1), description);
                                ElementSelector.Items.Add(itemText);
                            }
                            ElementSelector.SelectedIndex = 0;
                        }

                        // Modifing is raised for the whole load and cleared just before
                        // OnToolsButtonClick at the end of this branch.
                        ScanView.Modifing = true;
                        // This index selects both the feeder status and the TemplateData element
                        // used for every control below.
                        int selected = ElementSelector.SelectedIndex;

                        ScanView.SetBlackmarkType(blackmarkData.BFeederStatus.GetFeederStatus(selected));
                        // The stock-control button text depends on whether the selected feeder's
                        // sensor is TRASPARENT, the spelling used by the enum.
                        if (blackmarkData.BFeederStatus.GetFeederStatus(selected) == BlackmarkFeederStatus.BlackmarkSensorType.TRASPARENT)
                        {
                            stockControlModeButton.BtnText = SetDateTimeTag.DecodeLiteral(null, 5, 1553387540);
                        }
                        else
                        {
                            stockControlModeButton.BtnText = App.DecryptString(2, '-', 9, 1812921715);
                        }

                        // The background image is handed to ScanView, and ScanView is enabled,
                        // even when the image is null. Only the preview controls below depend on
                        // whether an image exists.
                        ScanView.SetImage(blackmarkData.BackgroundImage);
                        ScanView.Enabled(true);

                        if (blackmarkData.BackgroundImage != null)
                        {
                            fitWidthButton.IsEnabled = true;
                            zoomPanel.IsEnabled = true;
                            fitHeightButton.IsEnabled = true;
                            scalePanel.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            fitWidthButton.IsEnabled = false;
                            zoomPanel.IsEnabled = false;
                            fitHeightButton.IsEnabled = false;
                            // Hidden, unlike Collapsed, keeps the action panel's layout space
                            // while it is invisible.
                            scalePanel.Visibility = Visibility.Hidden;
                        }

                        // Both DPI values must be set before any conversion below, because every
                        // GetMeasureFromDot call reads ScanView.CurrentImageDpiH or
                        // CurrentImageDpiV.
                        ScanView.CurrentImageDpiH = blackmarkData.DpiH;
                        ScanView.CurrentImageDpiV = blackmarkData.DpiV;

                        // A missing BWThreshold hides the threshold panel entirely. Otherwise the
                        // threshold value is applied to the ScanView picture, and the slider is
                        // then set up from the same template.
                        if (blackmarkData.TemplateData[selected].BWThreshold != null)
                        {
                            thresholdPanel.Visibility = Visibility.Visible;
                            ScanView.SetPictureBWThreshold(blackmarkData.TemplateData[selected].BWThreshold.Value, false);
                            // Read first: moving the range can coerce Value, whose handler stores it in the template.
                            int bwThreshold = blackmarkData.TemplateData[selected].BWThreshold.Value.Value;
                            ThresholdSlider.Minimum = blackmarkData.TemplateData[selected].BWThreshold.ValMin.Value;
                            // Maximum is set before the final Value because WPF coerces Value into
                            // the slider's range. For example, with an old maximum of 100, a new
                            // maximum of 200 and a value of 150, setting Value first would leave
                            // 100.
                            ThresholdSlider.Maximum = blackmarkData.TemplateData[selected].BWThreshold.ValMax.Value;
                            ThresholdSlider.Value = bwThreshold;
                        }
                        else
                        {
                            thresholdPanel.Visibility = Visibility.Collapsed;
                        }

                        if (blackmarkData.TemplateData[selected].BThreshold != null)
                        {
                            blackmarkLeftPanel.Visibility = Visibility.Visible;
                            // The edit's minimum and maximum are set before SetValueNum, so the
                            // value is applied against the new limits.
                            blackmarkLeftEdit.MinValue = blackmarkData.TemplateData[selected].BThreshold.ValMin.Value;
                            blackmarkLeftEdit.MaxValue = blackmarkData.TemplateData[selected].BThreshold.ValMax.Value;
                            blackmarkLeftEdit.SetValueNum(blackmarkData.TemplateData[selected].BThreshold.Value.Value);
                        }
                        else
                        {
                            blackmarkLeftPanel.Visibility = Visibility.Collapsed;
                        }

                        // The top margin comes from the shared black-mark data, not from the
                        // selected template, so it is the same for every template.
                        ScanView.SetBlackmarkTopMargin(blackmarkData.BlackmarkTopPos);

                        int dots;

                        // The width uses the horizontal DPI. The single dots variable is reused
                        // for minimum, maximum and value, in that order, and each is converted
                        // with the view's current measure type.
                        if (blackmarkData.TemplateData[selected].BlackmarkWidth != null)
                        {
                            blackmarkWidthPanel.Visibility = Visibility.Visible;
                            ScanView.SetBlackmarkWidth(blackmarkData.TemplateData[selected].BlackmarkWidth.Value);
                            // AdjustBlackmarkFromBlackmark is called after width and right margin
                            // are set, but not after height.
                            ScanView.AdjustBlackmarkFromBlackmark();
                            dots = blackmarkData.TemplateData[selected].BlackmarkWidth.ValMin.Value;
                            blackmarkWidthEdit.MinValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkWidth.ValMax.Value;
                            blackmarkWidthEdit.MaxValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkWidth.Value.Value;
                            blackmarkWidthEdit.SetValueNum(MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType));
                        }
                        else
                        {
                            blackmarkWidthPanel.Visibility = Visibility.Collapsed;
                        }

                        if (blackmarkData.TemplateData[selected].BlackmarkHeight != null)
                        {
                            // The height uses the vertical DPI and follows the same minimum,
                            // maximum, value order as the width.
                            blackmarkHeightPanel.Visibility = Visibility.Visible;
                            ScanView.SetBlackmarkHeight(blackmarkData.TemplateData[selected].BlackmarkHeight.Value);
                            dots = blackmarkData.TemplateData[selected].BlackmarkHeight.ValMin.Value;
                            blackmarkHeightEdit.MinValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkHeight.ValMax.Value;
                            blackmarkHeightEdit.MaxValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkHeight.Value.Value;
                            blackmarkHeightEdit.SetValueNum(MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
                        }
                        else
                        {
                            blackmarkHeightPanel.Visibility = Visibility.Collapsed;
                        }

                        if (blackmarkData.TemplateData[selected].BlackmarkRightPos != null)
                        {
                            // The right margin also receives the background image, uses the
                            // horizontal DPI, and is followed by AdjustBlackmarkFromBlackmark.
                            blackmarkRightPanel.Visibility = Visibility.Visible;
                            ScanView.SetBlackmarkRightMargin(blackmarkData.TemplateData[selected].BlackmarkRightPos.Value, blackmarkData.BackgroundImage);
                            ScanView.AdjustBlackmarkFromBlackmark();
                            dots = blackmarkData.TemplateData[selected].BlackmarkRightPos.ValMin.Value;
                            blackmarkRightEdit.MinValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkRightPos.ValMax.Value;
                            blackmarkRightEdit.MaxValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkRightPos.Value.Value;
                            blackmarkRightEdit.SetValueNum(MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType));
                        }
                        else
                        {
                            blackmarkRightPanel.Visibility = Visibility.Collapsed;
                        }

                        // The cut controls depend on the sensor type. A transparent sensor without
                        // BTransparentSetCutPosition hides the cut mode button and cut line. A
                        // transparent sensor with that flag changes nothing here. Any other sensor
                        // shows both.
                        if (blackmarkData.BFeederStatus.GetFeederStatus(selected) == BlackmarkFeederStatus.BlackmarkSensorType.TRASPARENT)
                        {
                            if (!blackmarkData.BTransparentSetCutPosition)
                            {
                                cutModeButton.Visibility = Visibility.Collapsed;
                                if (blackmarkData.TemplateData[selected].BlackmarkCutPos != null)
                                {
                                    // This writes 0 into the template held by printerData, not
                                    // only into the view, so later reads of this template see the
                                    // cut position as 0.
                                    blackmarkData.TemplateData[selected].BlackmarkCutPos.Value = 0;
                                    cutPositionEdit.IsEnabled = false;
                                }
                                ScanView.ShowCutLine(false);
                            }
                        }
                        else
                        {
                            cutModeButton.Visibility = Visibility.Visible;
                            if (blackmarkData.TemplateData[selected].BlackmarkCutPos != null)
                            {
                                // The edit is enabled only when the template has a cut position,
                                // and its state is preserved in the cut-position block below.
                                cutPositionEdit.IsEnabled = true;
                            }
                            ScanView.ShowCutLine(true);
                        }

                        if (blackmarkData.TemplateData[selected].SControlCutPos != null)
                        {
                            // The stock-control position panel and blackmarkModeButton are shown
                            // and hidden together. The position uses the vertical DPI.
                            stockControlPositionPanel.Visibility = Visibility.Visible;
                            blackmarkModeButton.Visibility = Visibility.Visible;
                            ScanView.SetStockControlPosition(blackmarkData.TemplateData[selected].SControlCutPos.Value);
                            dots = blackmarkData.TemplateData[selected].SControlCutPos.ValMin.Value;
                            stockControlPositionEdit.MinValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].SControlCutPos.ValMax.Value;
                            stockControlPositionEdit.MaxValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].SControlCutPos.Value.Value;
                            stockControlPositionEdit.SetValueNum(MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
                        }
                        else
                        {
                            stockControlPositionPanel.Visibility = Visibility.Collapsed;
                            blackmarkModeButton.Visibility = Visibility.Collapsed;
                        }

                        if (blackmarkData.TemplateData[selected].SControlHeight != null)
                        {
                            // The stock-control height uses the vertical DPI, with the same
                            // minimum, maximum, value conversion order.
                            stockControlHeightPanel.Visibility = Visibility.Visible;
                            ScanView.SetStockControlHeight(blackmarkData.TemplateData[selected].SControlHeight.Value);
                            dots = blackmarkData.TemplateData[selected].SControlHeight.ValMin.Value;
                            stockControlHeightEdit.MinValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].SControlHeight.ValMax.Value;
                            stockControlHeightEdit.MaxValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].SControlHeight.Value.Value;
                            stockControlHeightEdit.SetValueNum(MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
                        }
                        else
                        {
                            stockControlHeightPanel.Visibility = Visibility.Collapsed;
                        }

                        if (blackmarkData.TemplateData[selected].BlackmarkCutPos != null)
                        {
                            // The edit is disabled while its limits and value are set, then
                            // re-enabled only if it was enabled before. This way the state chosen
                            // in the sensor-type branch above survives the reload.
                            bool cutEditEnabled = cutPositionEdit.IsEnabled;
                            cutPositionPanel.Visibility = Visibility.Visible;
                            ScanView.SetCutPosition(blackmarkData.TemplateData[selected].BlackmarkCutPos.Value);
                            cutPositionEdit.IsEnabled = false;
                            dots = blackmarkData.TemplateData[selected].BlackmarkCutPos.ValMin.Value;
                            cutPositionEdit.MinValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkCutPos.ValMax.Value;
                            cutPositionEdit.MaxValue = MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
                            dots = blackmarkData.TemplateData[selected].BlackmarkCutPos.Value.Value;
                            cutPositionEdit.SetValueNum(MeasureTools.GetMeasureFromDot(dots, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));

                            if (cutEditEnabled)
                            {
                                cutPositionEdit.IsEnabled = true;
                            }

                            // SetCutPositionWhenNotVisible runs only when BlackmarkTopPos has a
                            // value, after the cut position itself has been set.
                            if (blackmarkData.BlackmarkTopPos.HasValue)
                            {
                                ScanView.SetCutPositionWhenNotVisible();
                            }
                        }
                        else
                        {
                            cutPositionPanel.Visibility = Visibility.Collapsed;
                        }

                        // Modifing is cleared before the simulated click, so OnToolsButtonClick
                        // sees the view as idle.
                        ScanView.Modifing = false;
                        // The stock-control mode button is passed as the sender with null event
                        // arguments, as if it had been clicked once the load is finished.
                        OnToolsButtonClick(stockControlModeButton, null);
                    }

                    // These run after both the locked and the filled branch. So even a locked
                    // black-mark tab gets ScanView.Init, becomes visible and has its status
                    // replaced with 5, losing bit 8.
                    ScanView.Init();
                    TabItemSeven.Visibility = Visibility.Visible;
                    printerData.WindowTabsStatus.TabStatus_BlackmarkInteractive = 5;
                    UiChanged = true;
                }
                else
                {
                    // The black-mark tab is collapsed only when the printer reports no interactive
                    // black-mark support.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextObject(1145120562, null, 4));
                    if (!printerData.ProtDataAvailable.BlackmarkIntAvailable)
                    {
                        TabItemSeven.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_BlackmarkInteractive = 2;
                    }
                }

                // -------------------------------------------------
                // Advanced Fonts AFONTS
                if (printerData.ProtDataAvailable.AFontsDataAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS) != 0)
                {
                    // Fixed column widths for the filename-or-ID column: 100 for the TTF filename
                    // list and 30 for the two ID-based lists.
                    int FileNameWidthTtf = 100;
                    int FileNameWidthId = 30;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689608575, 7, 15L));
                    TabItemEight.IsEnabled = true;
                    TabItemEight.ToolTip = null;

                    // Bit 8 locks the advanced-fonts tab, and the three lists are not rebuilt. The
                    // sub-tab code after this if/else still runs.
                    if ((printerData.WindowTabsStatus.TabStatus_AdvancedFonts & 8) != 0)
                    {
                        TabItemEight.Visibility = Visibility.Visible;
                        UiChanged = true;
                        DetailGrid.IsEnabled = false;
                        TabItemEight.IsEnabled = false;
                        TabItemEight.ToolTip = ConsoleManager.DecodeTextObject(1145120392, null, 1);
                    }
                    else
                    {
                        DetailGrid.IsEnabled = true;

                        // Costruzione delle TTF
                        if (printerData.AFontsData != null && printerData.AFontsData.AFontsTTFFilename != null && printerData.AFontsData.SupportedTTFFilename)
                        {
                            // The TTF filename list is rebuilt only when AFontsData exists, the
                            // array is non-null and the kind is supported. Otherwise the list
                            // keeps its previous entries.
                            List<ListBoxFontsItem> InfoItemFontsTtf = new List<ListBoxFontsItem>();
                            for (int n = 0; n < printerData.AFontsData.AFontsTTFFilename.Length; n++)
                            {
                                var infoItem = new ListBoxFontsItem();
                                infoItem.FileNameID = printerData.AFontsData.AFontsTTFFilename[n].Filename;
                                infoItem.FontName = printerData.AFontsData.AFontsTTFFilename[n].FontName;
                                infoItem.BmpPreview = GenericFunctions.ToBitmapSource(printerData.AFontsData.AFontsTTFFilename[n].FontPreview);
                                // The tooltip is a prefix, the filename, a separator and the font
                                // name joined together.
                                infoItem.ToolTipsText = String.Concat(ConsoleManager.DecodeTextWide(689608531, 6, 6L), infoItem.FileNameID, UiHelpers.DecodeString(null, 7, 1108682183), infoItem.FontName);
                                infoItem.FileNameIDWidth = FileNameWidthTtf;
                                InfoItemFontsTtf.Add(infoItem);
                            }

                            FirstFontsList.ClearList();
                            FirstFontsList.AddList(InfoItemFontsTtf.ToArray(), 0);
                        }

                        // Costruzione delle Font da ID
                        if (printerData.AFontsData != null && printerData.AFontsData.AFontsTTFID != null && printerData.AFontsData.SupportedTTFID)
                        {
                            List<ListBoxFontsItem> InfoItemFontsId = new List<ListBoxFontsItem>();
                            for (int n = 0; n < printerData.AFontsData.AFontsTTFID.Length; n++)
                            {
                                var infoItem = new ListBoxFontsItem();
                                // The ID list shows the numeric FontId as text, so its column uses
                                // the narrower width of 30.
                                infoItem.FileNameID = printerData.AFontsData.AFontsTTFID[n].FontId.ToString();
                                infoItem.FontName = printerData.AFontsData.AFontsTTFID[n].FontName;
                                infoItem.BmpPreview = GenericFunctions.ToBitmapSource(printerData.AFontsData.AFontsTTFID[n].FontPreview);
                                infoItem.ToolTipsText = String.Concat(ConsoleManager.DecodeTextObject(1145120520, null, 4), infoItem.FileNameID, UiHelpers.DecodeString(null, 5, 1108682181), infoItem.FontName);
                                infoItem.FileNameIDWidth = FileNameWidthId;
                                InfoItemFontsId.Add(infoItem);
                            }

                            SecondFontsList.ClearList();
                            SecondFontsList.AddList(InfoItemFontsId.ToArray(), 0);
                        }

                        // Costruzione delle Font softfont
                        if (printerData.AFontsData != null && printerData.AFontsData.AFontsSoftFontID != null && printerData.AFontsData.SupportedSoftFontID)
                        {
                            List<ListBoxFontsItem> InfoItemFontsSoftId = new List<ListBoxFontsItem>();
                            for (int n = 0; n < printerData.AFontsData.AFontsSoftFontID.Length; n++)
                            {
                                var infoItem = new ListBoxFontsItem();
                                // Soft fonts are shown like ID fonts, with FontId as text and a
                                // width of 30, but in their own list box.
                                infoItem.FileNameID = printerData.AFontsData.AFontsSoftFontID[n].FontId.ToString();
                                infoItem.FontName = printerData.AFontsData.AFontsSoftFontID[n].FontName;
                                infoItem.BmpPreview = GenericFunctions.ToBitmapSource(printerData.AFontsData.AFontsSoftFontID[n].FontPreview);
                                infoItem.ToolTipsText = String.Concat(ConsoleManager.DecodeTextObject(1145120520, null, 4), infoItem.FileNameID, UiHelpers.DecodeString(null, 6, 1108682182), infoItem.FontName);
                                infoItem.FileNameIDWidth = FileNameWidthId;
                                InfoItemFontsSoftId.Add(infoItem);
                            }

                            SoftFontIdList.ClearList();
                            SoftFontIdList.AddList(InfoItemFontsSoftId.ToArray(), 0);
                        }
                    }

                    // Se si tratta di un aggiornamento non cambio la selezione
                    bool fontTabSelected = progCommunicationPrinterDataAvailable != ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING;

                    // fontTabSelected starts as true on a partial update, so no font sub-tab
                    // selection changes then. On a full refresh it starts as false, and the first
                    // supported kind, in the order TTF filename, TTF ID, soft font, is selected
                    // and its button checked. For example, with only TTF ID and soft fonts
                    // supported, SecondFontsTab is selected and HeadTestButton checked, while
                    // ThirdFontsTab is only enabled. This runs after both the locked and the
                    // filled branch.
                    if (printerData.AFontsData != null && printerData.AFontsData.SupportedTTFFilename)
                    {
                        FirstFontsTab.IsEnabled = true;
                        PrintDeviceButton.Visibility = Visibility.Visible;
                        if (!fontTabSelected)
                        {
                            MainTabs.SelectedItem = FirstFontsTab;
                            PrintDeviceButton.IsChecked = true;
                            PrintDeviceButton.Refresh(true);
                            fontTabSelected = true;
                        }
                    }
                    else
                    {
                        // An unsupported kind disables its sub-tab and collapses its button. A
                        // null AFontsData does this for all three kinds.
                        FirstFontsTab.IsEnabled = false;
                        PrintDeviceButton.Visibility = Visibility.Collapsed;
                    }

                    if (printerData.AFontsData != null && printerData.AFontsData.SupportedTTFID)
                    {
                        SecondFontsTab.IsEnabled = true;
                        HeadTestButton.Visibility = Visibility.Visible;
                        if (!fontTabSelected)
                        {
                            MainTabs.SelectedItem = SecondFontsTab;
                            HeadTestButton.IsChecked = true;
                            HeadTestButton.Refresh(true);
                            fontTabSelected = true;
                        }
                    }
                    else
                    {
                        SecondFontsTab.IsEnabled = false;
                        HeadTestButton.Visibility = Visibility.Collapsed;
                    }

                    if (printerData.AFontsData != null && printerData.AFontsData.SupportedSoftFontID)
                    {
                        ThirdFontsTab.IsEnabled = true;
                        FlashResetButton.Visibility = Visibility.Visible;
                        if (!fontTabSelected)
                        {
                            MainTabs.SelectedItem = ThirdFontsTab;
                            FlashResetButton.IsChecked = true;
                            FlashResetButton.Refresh(true);
                            fontTabSelected = true;
                        }
                    }
                    else
                    {
                        ThirdFontsTab.IsEnabled = false;
                        FlashResetButton.Visibility = Visibility.Collapsed;
                    }

                    // The status 5 is written after the locked branch too, which replaces a stored
                    // bit 8.
                    TabItemEight.Visibility = Visibility.Visible;
                    printerData.WindowTabsStatus.TabStatus_AdvancedFonts = 5;
                    UiChanged = true;

                    // UpdateSelectionVisibility runs here only on a full refresh, after all three
                    // font sub-tabs are set.
                    if (progCommunicationPrinterDataAvailable == ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING)
                    {
                        UpdateSelectionVisibility();
                    }
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689608518, 6, 9L));
                    // The advanced-fonts tab is collapsed only when the printer reports no
                    // advanced font data.
                    if (!printerData.ProtDataAvailable.AFontsDataAvailable)
                    {
                        TabItemEight.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_AdvancedFonts = 2;
                    }
                }

                // -------------------------------------------------
                // OPTIONAL FEATURES
                if (printerData.ProtDataAvailable.OptFeatAvailable && (progCommunicationPrinterDataAvailable & ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_OPTFEAT) != 0)
                {
                    // The optional-features group uses TabItemFive as its tab and FooterGridTwo as
                    // its content area.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeNameString(1, 782115546, null, typeof(MainWindow.LogosLoader)));
                    TabItemFive.IsEnabled = true;
                    TabItemFive.ToolTip = null;

                    // Bit 8 locks the tab, and no feature panel is updated.
                    if ((printerData.WindowTabsStatus.TabStatus_PrinterOptFeat & 8) != 0)
                    {
                        TabItemFive.Visibility = Visibility.Visible;
                        UiChanged = true;
                        FooterGridTwo.IsEnabled = false;
                        TabItemFive.IsEnabled = false;
                        TabItemFive.ToolTip = ConsoleManager.DecodeTextObject(1145120393, null, 0);
                    }
                    else
                    {
                        FooterGridTwo.IsEnabled = true;

                        if (printerData.OptFeatData != null)
                        {
                            // Bits of OptFeat1 mark supported features: 1 is feature one, 2 two, 4
                            // three and 8 four. The checks run in the order 1, 4, 2, 8. A
                            // supported feature shows its panel and enables its button. If the
                            // same bit is also set in OptFeatStatus1, the button is disabled and
                            // the active mark shown. For example, OptFeat1 = 3 with OptFeatStatus1
                            // = 1 shows feature one as active with a disabled button, feature two
                            // as enabled, and collapses three and four.
                            if ((printerData.OptFeatData.OptFeat1 & 1u) != 0)
                            {
                                operationRow1ButtonA.IsEnabled = true;
                                operationRow1Value.Visibility = Visibility.Collapsed;
                                operationRow1Panel.Visibility = Visibility.Visible;
                                if ((printerData.OptFeatStatus.OptFeatStatus1 & 1u) != 0)
                                {
                                    operationRow1ButtonA.IsEnabled = false;
                                    operationRow1Value.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                // An unsupported feature disables its button and collapses its
                                // panel, and the active mark is not changed.
                                operationRow1ButtonA.IsEnabled = false;
                                operationRow1Panel.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.OptFeatData.OptFeat1 & 4u) != 0)
                            {
                                operationRow3ButtonA.IsEnabled = true;
                                operationRow3Value.Visibility = Visibility.Collapsed;
                                operationRow3Panel.Visibility = Visibility.Visible;
                                if ((printerData.OptFeatStatus.OptFeatStatus1 & 4u) != 0)
                                {
                                    operationRow3ButtonA.IsEnabled = false;
                                    operationRow3Value.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                operationRow3ButtonA.IsEnabled = false;
                                operationRow3Panel.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.OptFeatData.OptFeat1 & 2u) != 0)
                            {
                                operationRow2ButtonA.IsEnabled = true;
                                operationRow2Value.Visibility = Visibility.Collapsed;
                                operationRow2Panel.Visibility = Visibility.Visible;
                                if ((printerData.OptFeatStatus.OptFeatStatus1 & 2u) != 0)
                                {
                                    operationRow2ButtonA.IsEnabled = false;
                                    operationRow2Value.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                operationRow2ButtonA.IsEnabled = false;
                                operationRow2Panel.Visibility = Visibility.Collapsed;
                            }

                            if ((printerData.OptFeatData.OptFeat1 & 8u) != 0)
                            {
                                operationRow4ButtonA.IsEnabled = true;
                                operationRow4Value.Visibility = Visibility.Collapsed;
                                operationRow4Panel.Visibility = Visibility.Visible;
                                if ((printerData.OptFeatStatus.OptFeatStatus1 & 8u) != 0)
                                {
                                    operationRow4ButtonA.IsEnabled = false;
                                    operationRow4Value.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                operationRow4ButtonA.IsEnabled = false;
                                operationRow4Panel.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // With no OptFeatData, only feature one's panel is collapsed. The
                            // other three panels keep their previous state.
                            operationRow1Panel.Visibility = Visibility.Collapsed;
                        }

                        TabItemFive.Visibility = Visibility.Visible;
                        // The optional-features tab is marked filled with 5 and shown.
                        printerData.WindowTabsStatus.TabStatus_PrinterOptFeat = 5;
                        UiChanged = true;
                    }
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 5, 1108682219));
                    // The optional-features tab is collapsed only when the printer reports no
                    // optional features.
                    if (!printerData.ProtDataAvailable.OptFeatAvailable)
                    {
                        TabItemFive.Visibility = Visibility.Collapsed;
                        printerData.WindowTabsStatus.TabStatus_PrinterOptFeat = 2;
                    }
                }
            }

            // Aggiornamento dati mostrati
            if (progCommunicationPrinterDataAvailable == ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING)
            {
                // This block runs only on a full refresh; partial updates never change the
                // selected tab or the window's menus. When any group showed its tab, the first
                // visible and enabled tab is chosen in a fixed priority that is not the index
                // order: the upgrade tab, index 4, is tried before the font-editing tab, index 2.
                // For example, with setup and logos collapsed and both upgrade and font editing
                // usable, index 4 is selected.
                if (UiChanged)
                {
                    // Seleziono il primo tab disponibile
                    if (PrintTabItem.Visibility == Visibility.Visible && PrintTabItem.IsEnabled)
                    {
                        // Each SelectedIndex matches the tab's position in mainTabControl, and
                        // HighlightSelectedLabel marks the label that belongs to it.
                        mainTabControl.SelectedIndex = 0;
                        HighlightSelectedLabel(StatusText);
                    }
                    else if (TabItemOne.Visibility == Visibility.Visible && TabItemOne.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 1;
                        HighlightSelectedLabel(InfoText2);
                    }
                    else if (TabItemFour.Visibility == Visibility.Visible && TabItemFour.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 4;
                        HighlightSelectedLabel(FooterText);
                    }
                    else if (TabItemTwo.Visibility == Visibility.Visible && TabItemTwo.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 2;
                        HighlightSelectedLabel(InfoText);
                    }
                    else if (TabItemThree.Visibility == Visibility.Visible && TabItemThree.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 3;
                        HighlightSelectedLabel(SectionTitleOne);
                    }
                    else if (TabItemFive.Visibility == Visibility.Visible && TabItemFive.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 5;
                        HighlightSelectedLabel(FooterTextTwo);
                    }
                    else if (TabItemSix.Visibility == Visibility.Visible && TabItemSix.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 6;
                        HighlightSelectedLabel(SectionTitleThree);
                    }
                    else if (TabItemSeven.Visibility == Visibility.Visible && TabItemSeven.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 7;
                        HighlightSelectedLabel(FooterTextOne);
                    }
                    else if (TabItemEight.Visibility == Visibility.Visible && TabItemEight.IsEnabled)
                    {
                        mainTabControl.SelectedIndex = 8;
                        HighlightSelectedLabel(InfoText);
                    }

                    // These run after the selection attempt even if no tab passed the tests. In
                    // that case the previously selected index stays in place.
                    mainTabControl.Visibility = Visibility.Visible;
                    DetailsExpander.Visibility = Visibility.Visible;
                    DetailsExpander.IsExpanded = true;
                    LogoGrid.Visibility = Visibility.Visible;
                    MainButtonSecond.IsEnabled = true;
                    menuItemSave.Visibility = Visibility.Visible;
                    calibrationMenuItem.Visibility = Visibility.Visible;
                    menuItemPrint.Visibility = Visibility.Visible;
                    fontMenuItem2.IsEnabled = true;
                    exitMenuItem.IsEnabled = true;
                    // Two handlers are invoked with a toolbar button as the sender and null event
                    // arguments, as if those buttons had been clicked after the load.
                    OnColorTypeButtonClick(exportToolsButton, null);
                    OnDrawTypeButtonClick(importToolsButton, null);
                }
                else
                {
                    // With nothing shown, the tab area, expander and logo grid are hidden while
                    // keeping their layout space, the main button is disabled, and three menu
                    // items are collapsed. fontMenuItem2 and exitMenuItem stay enabled in both
                    // branches.
                    mainTabControl.Visibility = Visibility.Hidden;
                    DetailsExpander.Visibility = Visibility.Hidden;
                    LogoGrid.Visibility = Visibility.Hidden;
                    MainButtonSecond.IsEnabled = false;
                    menuItemSave.Visibility = Visibility.Collapsed;
                    calibrationMenuItem.Visibility = Visibility.Collapsed;
                    menuItemPrint.Visibility = Visibility.Collapsed;
                    fontMenuItem2.IsEnabled = true;
                    exitMenuItem.IsEnabled = true;
                }
            }

            // The no-argument UpdateTabVisibility runs on every call, full or partial, and also
            // when printerData is null, after all group changes are done.
            UpdateTabVisibility();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, UiHelpers.DecodeString(null, 6, 1108682166));
        }

    }
}
