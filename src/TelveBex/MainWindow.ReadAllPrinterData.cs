/*
 * Reads every data section of a connected printer into one shared PrinterData object, always in
 * the same order: open communication, read setup data, then logos, tools, printer status,
 * black-mark interactive settings, advanced fonts and optional features. Each step first updates
 * the waiting window through the object w. It then calls one printerComm method, passing the
 * same commLayer, pdl and pcom by reference, so whatever one call leaves in pdl or pcom is what
 * the next call sees. A failure to open communication always ends the load. A failure in a later
 * step ends it only when FeatureFlags.FlagFive is off; otherwise that section's tab is marked
 * Disabled and loading goes on. The returned ReturnFunc carries a success flag and a message
 * chosen at the end from the disabled tabs and the setup-change indicator.
 */
using PrinterUpgrade;
using TelveBex;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Upgrade;
using TelveBex.Views;
using TelveBex.Windows;
using XamlGeneratedNamespace;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace TelveBex
{
    /// <summary>
    /// Logika interakcji dla klasy MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns ReturnFunc(false, message) from the first step that fails fatally, and at that
        /// point pdl may already hold data from the steps before it. It returns ReturnFunc(true,
        /// message) only after all steps have run or been skipped. pdl and pcom are ref parameters,
        /// so the caller's own references see every change the PrinterCommands calls make. w is
        /// never read here; it is only passed on to WaitingWindow and in some places to the text
        /// decoders.
        /// </summary>
        private ReturnFunc ReadAllPrinterData(CommLayer commLayer, ref PrinterData pdl, ref CommPortSettings pcom, object w)
        {
            // Holds the message returned to the caller. It stays null on a full success where no
            // tab is disabled and the setup data did not change, so the caller gets a null message
            // in that case.
            string str = null;
            // Set only by the setup step. It is read once, at the end, and only when no tab is
            // disabled.
            bool setupDataChanged = false;
            // Reset to false before each step and set to true right after that step's
            // PrinterCommands call returns. Every log line formats it, so the log shows whether
            // the last step finished (True) or threw (False).
            bool flag;

            // Runs before any step below can set a tab to Disabled. The IsSomethingDisabled check
            // at the end reads this same WindowTabsStatus object.
            pdl.WindowTabsStatus.Init();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(0, 782118353, null, typeof(DataHolder.DataBlock3)));

            // Communication initialization
            flag = false;
            // Opening communication has no FlagFive fallback. Every exception type returns failure
            // at once, because none of the later reads can run without it.
            try
            {
                // The waiting window text is updated before the blocking call, so the user sees
                // which step is running while it waits.
                WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeLiteral(null, 5, 1553387522), ConsoleManager.DecodeText(1057311289, 0, null), ConsoleManager.DecodeText(1057311291, 2, null));
                // Any state this call puts into pdl or pcom is what all later PrnCom_ calls in
                // this method receive.
                printerComm.PrnCom_Init(commLayer, ref pdl, ref pcom);
                flag = true;
            }
            catch (PridaRixException ex)
            {
                // The order of the catch clauses matters. PridaRixException and
                // PrinterSetException must be caught before the general Exception, or their
                // handlers would never be reached. The same order is used in every step below.
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                // flag is always False here, because the exception left the try block before flag
                // = true ran.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(App.DecryptString(8, 'Z', 11, 1812921766), flag));
                str = ConsoleManager.DecodeTextObject(1145120750, w, 0);
                return new ReturnFunc(false, str);
            }
            catch (PrinterSetException ex)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(App.DecryptString(0, 'è', 6, 1812921774), flag));
                // A busy port gets its own message. Every other PrinterSetException uses the same
                // text call as the general Exception handler at 65, so those two cases look the
                // same to the user.
                if (ex.CErrorCode == PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY)
                    str = SetDateTimeTag.DecodeLiteral(null, 1, 1553387580);
                else
                    str = ConsoleManager.DecodeTextObject(1145120746, null, 4);
                return new ReturnFunc(false, str);
            }
            catch (Exception ex)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(App.DecryptString(7, 'p', 1, 1812921769), flag));
                str = ConsoleManager.DecodeTextObject(1145120746, null, 4);
                return new ReturnFunc(false, str);
            }
            // Reached only when initialization succeeded, since every catch above returns. flag is
            // therefore always True in this entry.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(App.DecryptString(2, '\'', 5, 1812921772), flag));

            // Printer setup
            flag = false;
            // Setup is the only step that always runs; the later steps are each gated by a
            // ProtDataAvailable flag.
            try
            {
                WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeNameString(3, 782115582, null, typeof(SGLockTest)), ConsoleManager.DecodeTextWide(689608486, 7, 3L), ConsoleManager.DecodeText(1057311291, 2, null));
                // The final argument is true here, while the logo read passes false. The returned
                // array is read only at index 1, so an array shorter than two elements throws
                // IndexOutOfRangeException, which lands in the general Exception handler below.
                ulong[] setupResult = printerComm.PrnCom_ReadSetupData(commLayer, ref pdl, ref pcom, true);
                // Any nonzero count at index 1 counts as changed. For example, {0, 0} leaves
                // setupDataChanged false, while {0, 3} sets it true. The value at index 0 is never
                // used.
                if (setupResult[1] > 0UL)
                    setupDataChanged = true;
                flag = true;
            }
            catch (PridaRixException ex)
            {
                // str is set before the FlagFive check. On the fallback path this text stays in
                // str, and it is returned with success unless the check at 505 replaces it.
                str = ConsoleManager.DecodeTextWide(689608490, 0, 14L);
                // With FlagFive set, a failed setup read no longer stops the load, and the method
                // goes on to the optional sections.
                if (FeatureFlags.FlagFive)
                {
                    // Setup is the only section whose tab is left enabled when
                    // CommandLineVars.InternalMode is on. Every later section sets its tab to
                    // Disabled whatever the mode. If InternalMode is on and no other tab ends up
                    // disabled, the method returns success with the setup text from 82 still in
                    // str.
                    if (!CommandLineVars.InternalMode)
                        pdl.WindowTabsStatus.TabStatus_PrinterSetup = ReadStatus.Disabled;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(3L, 1070617720, 3, 12));
                }
                else
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(GeneratedInternalTypeHelper.DecodeString(3, 1734060954, null), flag));
                    // On the fatal path str is overwritten with a different text before returning,
                    // so the value from 82 matters only on the fallback path.
                    str = ConsoleManager.DecodeTextWide(689608493, 7, 6L);
                    return new ReturnFunc(false, str);
                }
            }
            catch (PrinterSetException ex)
            {
                // Same handling as the PridaRixException branch above, including the
                // InternalMode exception for the setup tab. Only the texts differ.
                str = ConsoleManager.DecodeTextWide(689608490, 0, 7L);
                if (FeatureFlags.FlagFive)
                {
                    if (!CommandLineVars.InternalMode)
                        pdl.WindowTabsStatus.TabStatus_PrinterSetup = ReadStatus.Disabled;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(6L, 1070617727, 4, 12));
                }
                else
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(GeneratedInternalTypeHelper.DecodeString(4, 1734060957, null), flag));
                    str = ConsoleManager.DecodeTextWide(689608482, 8, 10L);
                    return new ReturnFunc(false, str);
                }
            }
            catch (Exception ex)
            {
                // Catches everything else thrown by the setup read, including an index error from
                // a short result array. It follows the same fallback-or-abort rule.
                str = ConsoleManager.DecodeTextWide(689608493, 7, 2L);
                if (FeatureFlags.FlagFive)
                {
                    if (!CommandLineVars.InternalMode)
                        pdl.WindowTabsStatus.TabStatus_PrinterSetup = ReadStatus.Disabled;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(10L, 1070617715, 8, 1));
                }
                else
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(GeneratedInternalTypeHelper.DecodeString(7, 1734060958, null), flag));
                    str = ConsoleManager.DecodeTextWide(689608488, 2, 12L);
                    return new ReturnFunc(false, str);
                }
            }
            // Also runs after the FlagFive fallback path, in which case flag is False. The setup
            // step therefore always logs a closing line, whether it succeeded or not.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(GeneratedInternalTypeHelper.DecodeString(3, 1734060954, null), flag));

            // Logos
            if (pdl.ProtDataAvailable.LogoDataAvailable)
            {
                // Logos are read only when ProtDataAvailable reports them, and that flag is
                // checked only after initialization and setup have run.
                flag = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeNameString(8, 782115573, null, typeof(UserControlDataTypeString)), ConsoleManager.DecodeTextObject(1145121766, w, 7), ConsoleManager.DecodeText(1057311295, 6, null));
                    // The last argument is false, unlike the true passed to the setup read.
                    printerComm.PrnCom_ReadLogos(commLayer, ref pdl, ref pcom, false);
                    flag = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // From here on, the fallback path leaves str untouched. A message set by
                        // an earlier step is kept, and the final selection at 505 may still
                        // replace it.
                        pdl.WindowTabsStatus.TabStatus_PrinterLogos = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(2L, 1070617727, 4, 2));
                    }
                    else
                    {
                        // On the fatal path the exception is logged first, then the step's closing
                        // line with flag False, and then the method returns without running any
                        // later section.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(BlackmarkAutosetTag.DecryptString(0L, 1070617666, 3, 8), flag));
                        str = SetDateTimeTag.DecodeNameString(5, 782115558, null, typeof(SetDateTimeTag));
                        return new ReturnFunc(false, str);
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterLogos = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(13L, 1070617726, 5, 10));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(BlackmarkAutosetTag.DecryptString(12L, 1070617669, 4, 15), flag));
                        str = SetDateTimeTag.DecodeNameString(5, 782115558, null, typeof(UsbLoaderHeader));
                        return new ReturnFunc(false, str);
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterLogos = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(11L, 1070617723, 0, 2));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(BlackmarkAutosetTag.DecryptString(8L, 1070617671, 6, 10), flag));
                        str = SetDateTimeTag.DecodeNameString(7, 782115556, null, typeof(UIToolsOpButtonMinus.MinusButtonState));
                        return new ReturnFunc(false, str);
                    }
                }
                // Runs after a successful read and after a FlagFive fallback. On success flag is
                // True and after a fallback it is False, so this line tells the two apart.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Format(BlackmarkAutosetTag.DecryptString(3L, 1070617664, 1, 10), flag));
            }
            else
            {
                // A skipped section only writes a log line. Its tab status is left as it was after
                // WindowTabsStatus.Init, so a skipped section is never counted as disabled.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, GeneratedInternalTypeHelper.DecodeString(6, 1734060985, null));
            }

            // Tools
            if (pdl.ProtDataAvailable.ToolsAvailable)
            {
                // Tools follow the same pattern as logos, gated by ToolsAvailable. On failure with
                // FlagFive, only TabStatus_PrinterTools is set to Disabled.
                flag = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeNameString(7, 782115578, null, typeof(PrinterData)), SetDateTimeTag.DecodeString(null, 5, 40860732, null), ConsoleManager.DecodeText(1057311289, 0, null));
                    // This call is made only after the logo step has finished or was skipped, so
                    // pdl already holds any logo data read in this call.
                    printerComm.PrnCom_ReadTools(commLayer, ref pdl, ref pcom);
                    flag = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Marking the tab Disabled is what later makes IsSomethingDisabled true
                        // and selects the disabled-section message at 507.
                        pdl.WindowTabsStatus.TabStatus_PrinterTools = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(5L, 1070617722, 1, 15));
                    }
                    else
                    {
                        // The handlers at 215 and 245 format the same log text, so this log alone
                        // does not show whether a communication error or a general error occurred.
                        // The exception logged just before it does show this.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.DecodeTextObject(1145120648, w, 2), flag));
                        str = SetDateTimeTag.DecodeLiteral(null, 3, 1553387608);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterTools = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(7L, 1070617727, 4, 0));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.DecodeTextObject(1145120651, null, 1), flag));
                        str = SetDateTimeTag.DecodeLiteral(null, 1, 1553387610);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterTools = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(9L, 1070617715, 8, 0));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.DecodeTextObject(1145120648, w, 2), flag));
                        str = SetDateTimeTag.DecodeLiteral(null, 2, 1553387609);
                        return new ReturnFunc(false, str);
                    }
                }
                // Written after the read or after a fallback; flag tells which one happened.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Format(ConsoleManager.DecodeTextObject(1145120642, w, 8), flag));
            }
            else
            {
                // Logged when the printer reports no tools data, and no tools tab status is
                // changed.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, App.DecryptString(5, '\u008E', 2, 1812921782));
            }

            // Printer status
            if (pdl.ProtDataAvailable.StatusPrinterAvailable)
            {
                // Printer status is read only when StatusPrinterAvailable is set. Its fallback
                // disables only TabStatus_PrinterStatus.
                flag = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeNameString(7, 782115578, null, typeof(ObfuscateAssemblyAttribute)), UiHelpers.DecodeString(null, 5, 1108682163), ConsoleManager.DecodeText(1057311291, 2, null));
                    // Uses the same commLayer and pcom as every earlier step. The earlier steps in
                    // this method do not reopen or close the connection, so this read relies on
                    // the channel that initialization left in place.
                    printerComm.PrnCom_ReadStatusInfo(commLayer, ref pdl, ref pcom);
                    flag = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // With FlagFive set, the status tab is disabled and the black-mark step
                        // still runs next.
                        pdl.WindowTabsStatus.TabStatus_PrinterStatus = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(14L, 1070617724, 7, 15));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.DecodeTextWide(689608471, 8, 12L), flag));
                        // The abort message differs for each exception type, so the caller's text
                        // shows which kind of failure stopped the load.
                        str = ConsoleManager.DecodeText(1057310205, 2, null);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterStatus = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(5L, 1070617726, 5, 6));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.DecodeTextWide(689608479, 0, 5L), flag));
                        str = ConsoleManager.DecodeText(1057310200, 7, null);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterStatus = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(3L, 1070617725, 6, 11));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.DecodeTextWide(689608473, 6, 6L), flag));
                        str = ConsoleManager.DecodeText(1057310206, 1, null);
                        return new ReturnFunc(false, str);
                    }
                }
                // Closing log line for the status step; flag is False if the step fell back after
                // an exception.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Format(ConsoleManager.DecodeTextWide(689608474, 5, 9L), flag));
            }
            else
            {
                // No status data available: the step is skipped and only logged.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, SetDateTimeTag.DecodeString(null, 5, 40860881, null));
            }

            // Blackmark interactive
            if (pdl.ProtDataAvailable.BlackmarkIntAvailable)
            {
                // The black-mark interactive read is gated by BlackmarkIntAvailable. On a FlagFive
                // fallback it disables only TabStatus_BlackmarkInteractive.
                flag = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeNameString(1, 782115580, null, typeof(UpgElementsWindow)), SetDateTimeTag.DecodeNameString(5, 782116123, null, typeof(LogosInfo.LogoUpgradetype)), ConsoleManager.DecodeText(1057311281, 8, null));
                    // Runs after the status step, so any status data read above is already in pdl.
                    printerComm.PrnCom_ReadBlackmarkIntInfo(commLayer, ref pdl, ref pcom);
                    flag = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Disabling this tab does not affect any other tab. Each step's handlers
                        // only ever set their own tab's status.
                        pdl.WindowTabsStatus.TabStatus_BlackmarkInteractive = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(7L, 1070617727, 4, 9));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(GeneratedInternalTypeHelper.DecodeString(1, 1734060889, null), flag));
                        // On the fatal path the returned text is the only hint the caller gets
                        // about which step failed; the details are in the log.
                        str = BlackmarkAutosetTag.DecryptString(14L, 1070618057, 1, 10);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_BlackmarkInteractive = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(11L, 1070617722, 1, 8));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(GeneratedInternalTypeHelper.DecodeString(0, 1734060888, null), flag));
                        str = BlackmarkAutosetTag.DecryptString(12L, 1070618058, 2, 14);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_BlackmarkInteractive = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(4L, 1070617720, 3, 9));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(GeneratedInternalTypeHelper.DecodeString(2, 1734060890, null), flag));
                        str = BlackmarkAutosetTag.DecryptString(7L, 1070618062, 6, 3);
                        return new ReturnFunc(false, str);
                    }
                }
                // Closing log line, written after both a successful read and a fallback.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Format(GeneratedInternalTypeHelper.DecodeString(7, 1734060895, null), flag));
            }
            else
            {
                // The printer does not report black-mark interactive data, so the step is skipped
                // and only logged.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, UiHelpers.DecodeString(null, 8, 1108682159));
            }

            // Advanced fonts
            if (pdl.ProtDataAvailable.AFontsDataAvailable)
            {
                // The advanced-fonts read is gated by AFontsDataAvailable. On a FlagFive fallback
                // it disables only TabStatus_AdvancedFonts.
                flag = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeNameString(7, 782115578, null, typeof(PrinterUpgrader.UsbResetWorker)), SetDateTimeTag.DecodeLiteral(null, 6, 1553387592), ConsoleManager.DecodeText(1057311295, 6, null));
                    // Reads font information into pdl using the connection state set up by the
                    // earlier steps.
                    printerComm.PrnCom_ReadAdvancedFontsInfo(commLayer, ref pdl, ref pcom);
                    flag = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // With FlagFive set, a failed font read disables only the fonts tab, and
                        // optional features are still read.
                        pdl.WindowTabsStatus.TabStatus_AdvancedFonts = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(10L, 1070617715, 8, 9));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(App.DecryptString(4, 'b', 6, 1812921810), flag));
                        // Returns failure and skips the optional-features step entirely.
                        str = ConsoleManager.DecodeTextObject(1145124901, null, 7);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_AdvancedFonts = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(12L, 1070617722, 1, 3));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(App.DecryptString(8, 'r', 2, 1812921822), flag));
                        str = ConsoleManager.DecodeTextObject(1145124902, null, 4);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_AdvancedFonts = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(9L, 1070617722, 1, 2));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(App.DecryptString(3, '¸', 2, 1812921813), flag));
                        str = ConsoleManager.DecodeTextObject(1145124896, null, 2);
                        return new ReturnFunc(false, str);
                    }
                }
                // Closing log line for fonts; flag shows whether the read finished.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Format(App.DecryptString(0, 'Ó', 0, 1812921814), flag));
            }
            else
            {
                // Fonts are not available on this printer, so nothing is read and only a log line
                // is written.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, SetDateTimeTag.DecodeNameString(6, 782116216, null, typeof(UiStatusLedComm)));
            }

            // Optional features
            if (pdl.ProtDataAvailable.OptFeatAvailable)
            {
                // Optional features are the last section, gated by OptFeatAvailable. On a FlagFive
                // fallback they disable only TabStatus_PrinterOptFeat.
                flag = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(w, SetDateTimeTag.DecodeNameString(4, 782115577, null, typeof(PswUpgrader.UpgradeStrings)), ConsoleManager.DecodeText(1057310135, 3, null), ConsoleManager.DecodeText(1057311290, 3, null));
                    // The last PrinterCommands call in the method. After it returns, only the
                    // choice of the final message remains.
                    printerComm.PrnCom_ReadOptionalFeature(commLayer, ref pdl, ref pcom);
                    flag = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Even when this last step fails, the FlagFive path still ends in a
                        // success result, with the disabled tab reported by the message chosen at
                        // 505.
                        pdl.WindowTabsStatus.TabStatus_PrinterOptFeat = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(11L, 1070617722, 1, 7));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeString(null, 1, 40860916, null), flag));
                        // Returning here drops any message set by an earlier fallback and returns
                        // this step's text instead.
                        str = ConsoleManager.DecodeTextWide(689608683, 0, 10L);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterOptFeat = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(14L, 1070617724, 7, 2));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeString(null, 2, 40860919, null), flag));
                        str = ConsoleManager.DecodeTextWide(689608687, 4, 6L);
                        return new ReturnFunc(false, str);
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        pdl.WindowTabsStatus.TabStatus_PrinterOptFeat = ReadStatus.Disabled;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(4L, 1070617720, 3, 4));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeString(null, 6, 40860915, null), flag));
                        str = ConsoleManager.DecodeTextWide(689608680, 3, 11L);
                        return new ReturnFunc(false, str);
                    }
                }
                // Closing log line for optional features. It formats the same text as the
                // PrinterSetException handler at 478.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Format(SetDateTimeTag.DecodeString(null, 2, 40860919, null), flag));
            }
            else
            {
                // The printer reports no optional features, so the step is skipped and only
                // logged.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, SetDateTimeTag.DecodeNameString(5, 782116226, null, typeof(UiToolsSelect)));
            }

            // The disabled-tab message takes priority over the setup-change message. For example,
            // if the tools read fell back and the setup data also changed, only the disabled
            // message is returned. If neither case applies, str keeps whatever an earlier step
            // left in it, which is null when nothing failed.
            if (pdl.WindowTabsStatus.IsSomethingDisabled())
            {
                str = SetDateTimeTag.DecodeString(null, 0, 40860835, null);
            }
            else if (setupDataChanged)
            {
                // Chosen only when no tab is disabled and the setup read reported a nonzero value
                // at index 1.
                str = ConsoleManager.DecodeTextWide(689608655, 7, 5L);
            }
            // Every path that reaches here reports success, even when some sections were disabled.
            // The caller has to look at the message or WindowTabsStatus to learn about partial
            // failures.
            return new ReturnFunc(true, str);
        }
    }
}
