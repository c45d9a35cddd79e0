/*
 * Reads the printer's configuration in a fixed order over one communication layer, and every step
 * fills the same printerData and comunicationPort objects passed by ref. The setup read runs first
 * and always. Six further reads (logos, tools, status, black-mark, advanced fonts, optional
 * features) each run only when their flag in printerData.ProtDataAvailable is true. Each step
 * updates the waiting window through ww, calls one PrnCom_ method and catches three kinds of
 * exception. FeatureFlags.FlagFive decides whether a failure returns a failed ReturnFunc at once
 * or only sets that step's WindowTabsStatus field to 9 and moves on. The closing message depends
 * on WindowTabsStatus.IsSomethingDisabled and on whether the setup read returned any data.
 */
using System;

using TelveBex;
using TelveBex.Models;
using TelveBex.Tools;
using TelveBex.Windows;

using Custom.Tools.APIProxy.Message;
using static TelveBex.Models.LogosInfo;

using PrinterUpgrade;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        #region Protocol Read Command

        /// <summary>
        /// Cette fonction permet de lire toutes les informations de configuration du module
        /// </summary>
        /// <param name="ccomlayer">Description du module de communication</param> 
        /// <param name="printerData">Description de l'imprimante</param>
        /// <param name="comunicationPort">Informations sur le port de communication</param> 
        /// <returns>Retourne l'état de la fonction (Les données ont pu être lues ou non)</returns>
        public ReturnFunc ReadAllConfigurationAvailable(CommLayer ccomlayer, ref PrinterData printerData, ref CommPortSettings comunicationPort, object ww)
        {
            ReturnFunc rcmdout;  //Structure contenant le retour de la fonction
            string errorMsg = null; //Message d'erreur
            // Becomes true only when the setup read reports a nonzero data size. It is used only
            // at the end, to pick the closing message when no tab has been flagged.
            bool talkToPrinter = false;

            // Called before any step assigns a TabStatus_ field, so the IsSomethingDisabled check
            // at the end sees this run's assignments on top of whatever Init leaves.
            printerData.WindowTabsStatus.Init();

            // Logged in the queued state before any printer I/O, so a log that stops here shows
            // the exchange never began.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(TelveBex.Views.UserControlDataTypeList)));

            // Progress marker shared by all steps. Each step sets it to false before its read and
            // to true only after the read returns, so every log that formats it shows whether the
            // step just attempted finished.
            bool readingallok = false;

            // The try covers the array indexing as well as the read, so a returned array shorter
            // than two elements raises IndexOutOfRangeException, which is handled by the general
            // Exception catch below.
            try
            {
                /* Lecture des informations générale de gestion du module */
                WaitingWindow.SetWaitingWindowText(ww,
                                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(7, 782115578, null, typeof(TelveBex.Views.UserControlDataTypeCheckboxes)),
                                        ConsoleManager.DecodeTextWide(689608486, 7, 3L),
                                        ConsoleManager.DecodeText(1057311294, 7, null));

                // This runs before every other step, and every later step is gated on
                // printerData.ProtDataAvailable flags. Those flags are read only after this call
                // has had the chance to update printerData through ref. The last argument is true
                // here, while the logo read passes false.
                ulong[] errorCounts = PrnCom_ReadSetupData(ccomlayer, ref printerData, ref comunicationPort, true);
                // The first element of the returned array is copied out here, but only the second
                // element affects control flow below.
                ulong systemErrorCount = errorCounts[0];
                ulong valueErrorCount = errorCounts[1];

                // Example: a result of {x, 0} leaves talkToPrinter false; a result of {x, 12} sets
                // it to true. The value x has no effect on either outcome.
                if (valueErrorCount > 0) talkToPrinter = true;

                // Reached only when both the read and the indexing succeed. The log after the
                // catch blocks formats this value.
                readingallok = true;
            }
            catch (PridaRixException ex)
            {
                // This errorMsg is assigned before the flag test. Under FlagFive nothing later
                // clears it, so it survives into the successful result unless the final branches
                // replace it. That happens when IsSomethingDisabled is true or talkToPrinter is
                // true.
                errorMsg = TelveBex.Tools.ConsoleManager.DecodeTextWide(689608488, 2, 3L);
                // With FlagFive set, a setup failure does not stop the run. Execution falls
                // through to the logo step and the later steps, which still test their
                // ProtDataAvailable flags.
                if (FeatureFlags.FlagFive)
                {
                    // Only the setup step checks CommandLineVars.InternalMode. When it is true,
                    // the setup tab is not set to 9, so this failure alone does not make
                    // IsSomethingDisabled report it at the end.
                    if (!CommandLineVars.InternalMode)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterSetup = 9;
                    }
                    // Under FlagFive the setup step logs a fixed message without the exception
                    // details. The later steps call LogException before their flag test, so they
                    // record the exception in both modes.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(2L, 1070617721, 2, 12));
                }
                else
                {
                    // Without FlagFive, the exception is logged first, then a line formatted with
                    // readingallok, which is still false here, and then the method returns.
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734060955, null), readingallok));
                    // This overwrites the message set at the top of the catch. Only this second
                    // value reaches the caller when FlagFive is off.
                    errorMsg = ConsoleManager.DecodeTextWide(689608489, 3, 13L);
                    // A failed setup read ends the whole method. None of the optional steps run.
                    rcmdout = new ReturnFunc(false, errorMsg);
                    return rcmdout;
                }
            }
            catch (PrinterSetException ex)
            {
                // The catches are tried in order. PridaRixException is matched first, then
                // PrinterSetException, and Exception receives only what neither of them matched.
                errorMsg = ConsoleManager.DecodeTextWide(689608489, 3, 1L);
                if (FeatureFlags.FlagFive)
                {
                    if (!CommandLineVars.InternalMode)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterSetup = 9;
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(8L, 1070617722, 1, 7));
                }
                else
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(0, 1734060953, null), readingallok));
                    errorMsg = ConsoleManager.DecodeTextWide(689608493, 7, 10L);
                    rcmdout = new ReturnFunc(false, errorMsg);
                    return rcmdout;
                }
            }
            catch (Exception ex)
            {
                // This is the general catch, which also receives the IndexOutOfRangeException from
                // indexing a short result array. It uses the same FlagFive pattern as the two
                // catches above.
                errorMsg = ConsoleManager.DecodeTextWide(689608492, 6, 9L);
                if (FeatureFlags.FlagFive)
                {
                    if (!CommandLineVars.InternalMode)
                    {
                        // Same InternalMode rule as the other setup catches. The tab is marked
                        // only outside internal mode.
                        printerData.WindowTabsStatus.TabStatus_PrinterSetup = 9;
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(9L, 1070617715, 8, 11));
                }
                else
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    // Formats readingallok, which is always false at this point because the
                    // assignment to true comes after the read and the indexing.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734060954, null), readingallok));
                    errorMsg = ConsoleManager.DecodeTextWide(689608482, 8, 10L);
                    rcmdout = new ReturnFunc(false, errorMsg);
                    return rcmdout;
                }
            }

            // Reached after success, or after a failure under FlagFive. The formatted readingallok
            // tells the two cases apart in the log: true versus false.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(4, 1734060957, null), readingallok));

            /* Lecture du logo en cours */
            if (printerData.ProtDataAvailable.LogoDataAvailable)
            {
                // Reset so that a true value left by the setup step cannot make a failed logo read
                // look successful in the log at the end of this block.
                readingallok = false;
                try
                {
                    // ww is forwarded to WaitingWindow.SetWaitingWindowText, and here also to
                    // ConsoleManager.DecodeTextObject. The other three arguments are the texts
                    // shown for this step.
                    WaitingWindow.SetWaitingWindowText(ww,
                                           TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(7, 782115578, null, typeof(ResultWriteDataToPrinter)),
                                           ConsoleManager.DecodeTextObject(1145121765, ww, 4),
                                           ConsoleManager.DecodeText(1057311293, 4, null));
                    // The last argument is false here, unlike the true passed to the setup read.
                    PrnCom_ReadLogos(ccomlayer, ref printerData, ref comunicationPort, false);
                    readingallok = true;
                }
                catch (PridaRixException ex)
                {
                    // Unlike the setup step, the exception is logged before the flag test, so it
                    // is recorded whether or not FlagFive is set.
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Marks only the logo tab. Unlike setup, there is no InternalMode check,
                        // so under FlagFive a logo failure is always flagged.
                        printerData.WindowTabsStatus.TabStatus_PrinterLogos = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(7L, 1070617726, 5, 2));
                    }
                    else
                    {
                        // This line is reached only without FlagFive. It logs readingallok as
                        // false before the method gives up.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(7L, 1070617669, 4, 1), readingallok));
                        // This message is returned as the failure text for a PridaRixException
                        // during the logo read. The other two catches build their own text.
                        errorMsg = TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(1, 782115554, null, typeof(MeasureTools.MeasuresType));
                        rcmdout = new ReturnFunc(false, errorMsg);
                        // Returning here skips tools, status, black-mark, fonts and optional
                        // features, even if their flags are set.
                        return rcmdout;
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterLogos = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(15L, 1070617720, 3, 14));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(2L, 1070617668, 5, 1), readingallok));
                        errorMsg = TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(8, 782115563, null, typeof(TelveBex.Views.IPTextBox.TextBoxMatcher));
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterLogos = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(0L, 1070617727, 4, 9));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(2L, 1070617667, 2, 14), readingallok));
                        errorMsg = TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(8, 782115563, null, typeof(PrinterUpgrade.BitSourceType.SourceItem));
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }

                // Logged in the completed state both on success and after a FlagFive failure.
                // readingallok is the only sign in this line of which of the two happened.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(14L, 1070617664, 1, 4), readingallok));
            }
            else
            {
                // Il n'y a pas de logo dans l'imprimante
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(5, 1734060986, null));
            }

            /* Lecture informations de calibration */
            if (printerData.ProtDataAvailable.ToolsAvailable)
            {
                // Same reset-then-set pattern as the logo step, so that the log at the end of this
                // block reflects only the tools read.
                readingallok = false;
                try
                {
                    // The progress texts are sent to the waiting window before the read starts, so
                    // the window shows the current step while the call blocks.
                    WaitingWindow.SetWaitingWindowText(ww,
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(6, 782115579, null, typeof(TelveBex.Windows.WaitingWindow.TextUpdateContext)),
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 2, 40860731, null),
                        TelveBex.Tools.ConsoleManager.DecodeText(1057311281, 8, null));

                    // Unlike the setup and logo reads, this call takes no bool argument.
                    PrnCom_ReadTools(ccomlayer, ref printerData, ref comunicationPort);
                    readingallok = true;
                }
                catch (PridaRixException ex)
                {
                    // Every failure in this step is first logged with its exception, whatever
                    // FlagFive says.
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Only TabStatus_PrinterTools is marked. The tabs already marked by
                        // earlier steps keep their values.
                        printerData.WindowTabsStatus.TabStatus_PrinterTools = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(13L, 1070617726, 5, 8));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextObject(1145120652, ww, 6), readingallok));
                        // All three catches in the tools step build the same error text. The
                        // caller therefore cannot tell the exception kind from the message, only
                        // from the log.
                        errorMsg = TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 8, 1553387603);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        // Returning here skips every remaining step.
                        return rcmdout;
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterTools = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(12L, 1070617726, 5, 7));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextObject(1145120652, ww, 6), readingallok));
                        errorMsg = TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 8, 1553387603);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterTools = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(2L, 1070617726, 5, 3));
                    }
                    else
                    {
                        // This catch formats its log line with a different DecodeTextObject call
                        // than the two catches above, but still passes readingallok, which is
                        // false here.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextObject(1145120653, null, 7), readingallok));
                        errorMsg = TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 8, 1553387603);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }

                // Completed-state log for the tools step. readingallok is true only if
                // PrnCom_ReadTools returned without throwing.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145120649, ww, 3), readingallok));
            }
            else
            {
                // Il n'y a pas d'informations de calibration dans l'imprimante
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(7, 'ñ', 5, 1812921780));
            }

            // The status step runs only when StatusPrinterAvailable is true. Otherwise only the
            // completed-state log in the else branch runs.
            if (printerData.ProtDataAvailable.StatusPrinterAvailable)
            {
                // Reset so that the true value left by the tools step cannot carry into this
                // step's log.
                readingallok = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(ww,
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(6, 782115579, null, typeof(TelveBex.Models.ModuleData.EncryptionMode)),
                        UiHelpers.DecodeString(null, 4, 1108682162),
                        TelveBex.Tools.ConsoleManager.DecodeText(1057311290, 3, null));

                    // Same call shape as the tools read: the communication layer plus printerData
                    // and comunicationPort by ref.
                    PrnCom_ReadStatusInfo(ccomlayer, ref printerData, ref comunicationPort);
                    readingallok = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Under FlagFive a status failure is recorded only in
                        // TabStatus_PrinterStatus, and the black-mark step still runs next.
                        printerData.WindowTabsStatus.TabStatus_PrinterStatus = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(12L, 1070617727, 4, 8));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextWide(689608476, 3, 8L), readingallok));
                        // PridaRixException and the general Exception catch produce the same
                        // error text in this step. PrinterSetException uses a different call.
                        errorMsg = ConsoleManager.DecodeText(1057310201, 6, null);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterStatus = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(14L, 1070617715, 8, 4));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextWide(689608475, 4, 4L), readingallok));
                        // This is the failure text used only for a PrinterSetException during the
                        // status read.
                        errorMsg = ConsoleManager.DecodeText(1057310206, 1, null);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterStatus = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(7L, 1070617727, 4, 13));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextWide(689608473, 6, 7L), readingallok));
                        errorMsg = ConsoleManager.DecodeText(1057310201, 6, null);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        // Returning with success false stops the sequence before the black-mark,
                        // fonts and optional-feature steps.
                        return rcmdout;
                    }
                }

                // Reached on success, or after a FlagFive failure, with readingallok telling the
                // two apart.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689608479, 0, 15L), readingallok));
            }
            else
            {
                // Il n'y a pas d'informations produit
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 8, 40860892, null));
            }

            // Gated on BlackmarkIntAvailable. When it is false, TabStatus_BlackmarkInteractive is
            // never assigned by this method.
            if (printerData.ProtDataAvailable.BlackmarkIntAvailable)
            {
                // Reset so the log at the end of this block shows only the black-mark read's
                // outcome.
                readingallok = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(ww,
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(6, 782115579, null, typeof(TelveBex.Models.LogosInfo.LogoUpgradetype)),
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(8, 782116118, null, typeof(PrinterUpgrade.SetupTypes.StatusPanelView)),
                        TelveBex.Tools.ConsoleManager.DecodeText(1057311293, 4, null));

                    // The black-mark read follows the status read. Any state left in printerData
                    // by the earlier reads is visible to it.
                    PrnCom_ReadBlackmarkIntInfo(ccomlayer, ref printerData, ref comunicationPort);
                    readingallok = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Marks only the interactive black-mark tab. The same 9 is used for every
                        // tab in this method.
                        printerData.WindowTabsStatus.TabStatus_BlackmarkInteractive = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(0L, 1070617722, 1, 11));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(4, 1734060892, null), readingallok));
                        // Failure text for a PridaRixException in this step. Each of the three
                        // catches here builds its own text.
                        errorMsg = TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(2L, 1070618063, 7, 14);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        // Returning here skips the fonts and optional-feature steps.
                        return rcmdout;
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_BlackmarkInteractive = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(0L, 1070617726, 5, 15));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(8, 1734060880, null), readingallok));
                        errorMsg = TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(10L, 1070618058, 2, 3);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_BlackmarkInteractive = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(3L, 1070617726, 5, 15));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734060890, null), readingallok));
                        errorMsg = TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(12L, 1070618059, 3, 13);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }

                // Completed-state log for the black-mark step, formatted with readingallok.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(5, 1734060893, null), readingallok));
            }
            else
            {
                // Il n'y a pas d'informations produit
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 0, 1108682151));
            }

            // Gated on AFontsDataAvailable. The fonts read is the second-to-last optional step.
            if (printerData.ProtDataAvailable.AFontsDataAvailable)
            {
                // Reset so that a success from the black-mark step is not logged as a fonts
                // success.
                readingallok = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(ww,
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(1, 782115580, null, typeof(TelveBex.Views.UIToolsButton)),
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 8, 1553387590),
                        TelveBex.Tools.ConsoleManager.DecodeText(1057311293, 4, null));

                    // Same call shape as the other optional reads: the layer plus the two ref
                    // objects.
                    PrnCom_ReadAdvancedFontsInfo(ccomlayer, ref printerData, ref comunicationPort);
                    readingallok = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Under FlagFive only TabStatus_AdvancedFonts is marked, and the
                        // optional-feature step still runs.
                        printerData.WindowTabsStatus.TabStatus_AdvancedFonts = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(5L, 1070617727, 4, 13));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(2, '\u0091', 10, 1812921812), readingallok));
                        // Each of the three fonts catches builds a different failure text. Some
                        // pass ww and some pass null to DecodeTextObject.
                        errorMsg = ConsoleManager.DecodeTextObject(1145124906, null, 8);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        // Returning here leaves the optional-feature read undone.
                        return rcmdout;
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_AdvancedFonts = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(3L, 1070617715, 8, 12));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(6, '$', 3, 1812921808), readingallok));
                        errorMsg = ConsoleManager.DecodeTextObject(1145124901, ww, 7);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_AdvancedFonts = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(13L, 1070617715, 8, 2));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(0, 'Ñ', 5, 1812921814), readingallok));
                        errorMsg = ConsoleManager.DecodeTextObject(1145124900, null, 6);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }

                // Completed-state log for the fonts step. readingallok is false here only after a
                // FlagFive failure.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(1, '\u009F', 14, 1812921815), readingallok));
            }
            else
            {
                // Il n'y a pas d'informations produit
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(6, 782116216, null, typeof(Win32.OSVersionInfo)));
            }

            // Gated on OptFeatAvailable. This is the last read before the closing message is
            // chosen.
            if (printerData.ProtDataAvailable.OptFeatAvailable)
            {
                // Reset for the last step, so its completed-state log reflects only this read.
                readingallok = false;
                try
                {
                    WaitingWindow.SetWaitingWindowText(ww,
                        TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(0, 782115581, null, typeof(TelveBex.Views.UIMainBLoad)),
                        TelveBex.Tools.ConsoleManager.DecodeText(1057310129, 5, null),
                        TelveBex.Tools.ConsoleManager.DecodeText(1057311294, 7, null));

                    // The last printer read. After it, the method performs no further I/O.
                    PrnCom_ReadOptionalFeature(ccomlayer, ref printerData, ref comunicationPort);
                    readingallok = true;
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        // Under FlagFive, marking TabStatus_PrinterOptFeat is enough for
                        // IsSomethingDisabled to be tested below, and the method still ends with
                        // success.
                        printerData.WindowTabsStatus.TabStatus_PrinterOptFeat = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(6L, 1070617725, 6, 4));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 1, 40860916, null), readingallok));
                        // Failure text for a PridaRixException in this step. The other two
                        // catches build their own text.
                        errorMsg = ConsoleManager.DecodeTextWide(689608685, 6, 5L);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        // Even this last step returns success false at once when FlagFive is off.
                        return rcmdout;
                    }
                }
                catch (PrinterSetException ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterOptFeat = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(11L, 1070617725, 6, 10));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 6, 40860915, null), readingallok));
                        errorMsg = ConsoleManager.DecodeTextWide(689608683, 0, 3L);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }
                catch (Exception ex)
                {
                    StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
                    if (FeatureFlags.FlagFive)
                    {
                        printerData.WindowTabsStatus.TabStatus_PrinterOptFeat = 9;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(3L, 1070617726, 5, 9));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 0, 40860917, null), readingallok));
                        errorMsg = ConsoleManager.DecodeTextWide(689608682, 1, 2L);
                        rcmdout = new ReturnFunc(false, errorMsg);
                        return rcmdout;
                    }
                }

                // Completed-state log for the optional-feature step, reached on success or after a
                // FlagFive failure.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 2, 40860919, null), readingallok));
            }
            else
            {
                // Il n'y a pas d'informations produit
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(7, 782116224, null, typeof(PrinterUpgrade.VersionHelper)));
            }

            // This check is made before talkToPrinter, so a flagged tab always wins. Example:
            // under FlagFive, a failed logo read sets TabStatus_PrinterLogos to 9. If
            // IsSomethingDisabled then reports true, the message below is used even though
            // talkToPrinter is true.
            if (printerData.WindowTabsStatus.IsSomethingDisabled())
            {
                // This replaces any message left over from a setup failure under FlagFive.
                errorMsg = TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 5, 40860838, null);
            }
            else if (talkToPrinter)
            {
                // Used only when no tab is reported disabled and the setup read returned a nonzero
                // data size.
                errorMsg = ConsoleManager.DecodeTextWide(689608649, 1, 9L);
            }

            // Tout s'est bien passé normalement
            rcmdout = new ReturnFunc(true, errorMsg);
            // Every path that reaches this point returns success true. errorMsg may be null, the
            // leftover setup failure text, or one of the two messages chosen above, so callers
            // must check the message as well as the flag.
            return rcmdout;

        }//End ReadAllConfigurationAvailable


        #endregion Protocol Read Command
    }
}
