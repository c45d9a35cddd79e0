/*
 * Carries out one optional-feature change on a connected printer through the single static Exec
 * method, and reaches the UI only through the main window's dispatcher. Exec first picks the
 * licensing server address, then splits by feature ID: IDs 1, 4 and 8 write an on/off bit, while
 * ID 2 also reads and writes an encrypted feature value. In FeatureSetMode.Disabled with online
 * checking, the license key is queried and reserved on the server before the printer setting is
 * written, and confirmed on the server once the printer reports the new state. Every printer
 * exchange sends a CAN first, then one command, then reads and validates one protocol package. A
 * challenge-response step supplies a key index that every later setting command needs, so it
 * always runs before any write.
 */
using TelveBex.Windows;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Text;
using TelveBex.Tools;
using TelveBex.Models;
using TelveBex.Models.OptFeatItems;
using TelveBex.Models.ToolsItems;
using Custom.Tools.APIProxy;
using Custom.Tools.APIProxy.Message;
using TelveBex.Communication;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex
{
    public static partial class CommFeaturesData
    {
        /// <summary>
        /// Returns null when nothing was changed: optFeatNum other than 1, an unknown feature ID,
        /// no license, or the user declining. Returns a boxed true on success. Server refusals and
        /// status mismatches come back as a returned, not thrown, PrinterSetException, while a
        /// missing or error answer from the printer is thrown as PrinterSetException, so callers
        /// must handle both forms. serverURL is written before any early exit. strLicenseReserved
        /// holds the license only while it is reserved on the server and not yet confirmed.
        /// </summary>
        public static Object Exec(CommLayer ccomLayer, Window mainw, WaitingWindow ww, int optFeatNum, int optFeatID, int bValueToSet, Boolean bValueOptFeatNeedOnline, ref string strLicenseReserved, ref string serverURL)
        {
            // slrsp and txData are reused for every request and reply in the sequence; objItem
            // holds each parsed reply until its runtime type has been checked.
            byte[] slrsp;
            byte[] txData;
            Object objItem;
            // One ProtocollFields instance parses every printer reply in turn, and in the ID 2
            // flow also the decrypted feature value; each exchange calls CreateFields on its own
            // reply before checking it.
            ProtocollFields rspPkgFields;
            // Starts as ERR_NO and is filled by CheckAnswer(ref) only when a reply has been
            // flagged as an error answer, just before that code is thrown.
            PrinterSetException.PrinterSetError prSetError;
            RegistryKeys reg_keys;
            // Starts from a fixed default and is replaced only on the online path, after the
            // printer's serial number has been queried; it is passed only to the server
            // reservation and confirmation calls.
            string strDeviceSN;

            strDeviceSN = GeneratedInternalTypeHelper.DecodeString(6, 1734060161, null);
            rspPkgFields = new ProtocollFields();
            prSetError = PrinterSetException.PrinterSetError.ERR_NO;

            // Registry settings are read before the server is chosen, because the test-server bit
            // in RegKeySettings decides the address.
            reg_keys = new RegistryKeys();
            reg_keys.RegistryKeysRead();

            // Either the test-server bit in the stored settings or FeatureFlags.FlagSeventeen
            // selects ChecksumCalculator.LabelPrefix; otherwise LabelSuffix is used. The choice
            // goes back to the caller through the ref parameter and is also set on every
            // NFPrinterManagement created below, so all server calls in one run use the same
            // address.
            if (((reg_keys.RegKeySettings & GenericConst.SETTINGS_TESTSERVER) != 0) || FeatureFlags.FlagSeventeen)
            {
                serverURL = ChecksumCalculator.LabelPrefix;
            }
            else
            {
                serverURL = ChecksumCalculator.LabelSuffix;
            }
            // The address is logged before any early exit, so the log shows it even when the call
            // ends without doing anything.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(GeneratedInternalTypeHelper.DecodeString(3, 1734060185, null), serverURL, ConsoleManager.DecodeTextWide(689607475, 3, 4L)));

            // Cleared first, so the caller never sees a license left from an earlier call; it
            // becomes non-null only after a successful reservation.
            strLicenseReserved = null;

            // Only optional-feature group 1 is handled; any other number returns null without
            // contacting the printer or the server. optFeatNum is also passed into the printer
            // commands below, where it therefore always equals 1.
            if (optFeatNum != 1)
            {
                return null;
            }

            // IDs 1, 4 and 8 share one flow that writes a single status bit. Each ID is the same
            // number as the mask tested in OptFeatStatus1; for example, ID 4 tests the bit with
            // value 4.
            if (optFeatID == 1 || optFeatID == 4 || optFeatID == 8)
            {
                // licenseHost carries the license string between this method and the dialog shown
                // through the dispatcher; its License value after the dialog closes decides
                // whether the call goes on.
                FeatureSetMode setMode;
                string strFeatPrnSetCode;
                int featStatusBitMask;
                LicenseDialogHost licenseHost = new LicenseDialogHost();

                // Each ID maps to the feature code the server must report for the key and to its
                // status bit. The last branch is reached only by ID 8, because the enclosing test
                // admits just 1, 4 and 8.
                if (optFeatID == 1)
                {
                    strFeatPrnSetCode = FEAT_READBARCODE;
                    featStatusBitMask = 1;
                }
                else if (optFeatID == 4)
                {
                    strFeatPrnSetCode = FEAT_RFIDMODULE;
                    featStatusBitMask = 4;
                }
                else
                {
                    strFeatPrnSetCode = FEAT_CENTURIONSEC;
                    featStatusBitMask = 8;
                }

                // A value of 0 selects FeatureSetMode.Enabled and any other value selects
                // FeatureSetMode.Disabled. Only the Disabled mode runs the server reservation, the
                // printer pre-checks and the status check after the write.
                if (bValueToSet == 0)
                {
                    setMode = FeatureSetMode.Enabled;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, UiHelpers.DecodeString(null, 2, 1108681660));
                }
                else
                {
                    setMode = FeatureSetMode.Disabled;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextObject(1145119300, null, 5));
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, ConsoleManager.DecodeTextObject(1145119279, null, 4));
                // Reset so that a dialog which closes without setting a license leaves null, which
                // ends the call at the test below.
                licenseHost.License = null;

                // With online checking, FeatureSetMode.Enabled takes a fixed license text and
                // skips the dialog, while Disabled asks the user. Dispatcher.Invoke blocks the
                // calling thread until the dialog returns, so License holds its final value when
                // it is logged and tested next.
                if (bValueOptFeatNeedOnline)
                {
                    if (setMode != FeatureSetMode.Disabled)
                    {
                        licenseHost.License = UiHelpers.DecodeString(null, 3, 1108681561);
                    }
                    else
                    {
                        mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(licenseHost.ShowLicenseDialog));
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(UiHelpers.DecodeString(null, 7, 1108681540), licenseHost.License, ConsoleManager.DecodeTextWide(689607479, 7, 14L)));
                }
                else
                {
                    // Without online checking no key is entered; a fixed license text is used so
                    // that the null test below passes and the printer steps still run.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308968, 0, null));
                    licenseHost.License = UiHelpers.DecodeString(null, 1, 1108681563);
                }

                // A null license means the dialog returned no key. Null is returned before any
                // printer command is sent, so nothing on the printer or the server has changed.
                if (licenseHost.License == null)
                {
                    return null;
                }

                // The server query, user confirmation, printer pre-checks and reservation run only
                // with online checking in FeatureSetMode.Disabled; every other combination goes
                // straight to the key exchange with the printer.
                if (!bValueOptFeatNeedOnline)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308970, 2, null));
                }
                else if (setMode == FeatureSetMode.Disabled)
                {
                    // The confirmation prompt gets the same host object, so it can read the key
                    // the user has just entered.
                    LicenseConfirmPrompt confirmPrompt = new LicenseConfirmPrompt();
                    confirmPrompt.DialogHost = licenseHost;
                    // The waiting window text is updated before the server call, which can take a
                    // while.
                    WaitingWindow.SetWaitingWindowText(ww, App.DecryptString(0, 'ü', bValueToSet, 1812920686), ConsoleManager.DecodeText(1057308940, 4, null), ConsoleManager.DecodeText(1057311291, 2, null));

                    // Each server call uses a new NFPrinterManagement pointed at the address
                    // chosen at the start.
                    NFPrinterManagement nfoptfeat = new NFPrinterManagement();
                    nfoptfeat.ServerURL = serverURL;
                    // Asks the server for the state of the entered key. A nonzero ErrorCode is
                    // returned to the caller as an ERR_WEBSERVERCONNECTION exception that carries
                    // the server's description, before any printer command has been sent.
                    BaseResponse retmsgS = nfoptfeat.GeStatusNFModule(licenseHost.License);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeTextWide(689607476, 0, 5L), retmsgS.ErrorCode, ConsoleManager.DecodeTextWide(689607480, 8, 0L)));
                    if (retmsgS.ErrorCode != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(new object[] { ConsoleManager.DecodeTextWide(689607444, 0, 14L), retmsgS.ErrorCode, ConsoleManager.DecodeText(1057310960, 1, null), retmsgS.ErrorDescription }));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, retmsgS.ErrorDescription);
                    }

                    // A successful reply is taken as a GetStatusBaseResponse; any other runtime
                    // type would throw InvalidCastException here.
                    GetStatusBaseResponse nfkeystatus = (GetStatusBaseResponse)retmsgS;
                    // The key must belong to this feature: the FeaturePrnSetCode reported by the
                    // server has to equal the code chosen from optFeatID, compared
                    // case-sensitively by string.Compare. For example, a key reported with
                    // FEAT_RFIDMODULE is refused when optFeatID is 1.
                    if (string.Compare(nfkeystatus.FeaturePrnSetCode, strFeatPrnSetCode) != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119148, null, 2));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, SetDateTimeTag.DecodeString(null, 8, 40857865, null));
                    }

                    // A key the server marks as used is refused. The burn time stamp from the
                    // server goes into both the log and the returned message.
                    if (nfkeystatus.IsUsed)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(SetDateTimeTag.DecodeLiteral(null, 2, 1553390660), nfkeystatus.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(9L, 1070618983, 5, optFeatID)));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, string.Concat(ConsoleManager.DecodeText(1057309006, 4, null), nfkeystatus.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(4L, 1070618983, 5, optFeatID)));
                    }

                    // Preset to Cancel so that a prompt closed without an explicit answer counts
                    // as a refusal. Only Yes continues; any other result returns null before the
                    // printer is changed or the key reserved.
                    confirmPrompt.PromptResult = MessageBoxResult.Cancel;
                    mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(confirmPrompt.ShowConfirmPrompt));
                    if (confirmPrompt.PromptResult != MessageBoxResult.Yes)
                    {
                        return null;
                    }

                    WaitingWindow.SetWaitingWindowText(ww, UiHelpers.DecodeString(null, 2, 1108681587), ConsoleManager.DecodeTextObject(1145119241, null, 2), ConsoleManager.DecodeText(1057311281, 8, null));
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Concat(UiHelpers.DecodeString(null, 1, 1108681593), bValueToSet));

                    // Every request is preceded by a CAN command and followed by a read of one
                    // reply package. No reply throws ERR_COMMUNICATION here. CheckAnswer()
                    // returning true marks an error answer, whose code CheckAnswer(ref) puts into
                    // prSetError before it is logged and thrown.
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_GetOptionalFeaturesStatus();
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 6, 1553390734));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                    }
                    rspPkgFields.CreateFields(slrsp);
                    if (rspPkgFields.CheckAnswer())
                    {
                        rspPkgFields.CheckAnswer(ref prSetError);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 5, 1108683208), prSetError));
                        throw new PrinterSetException(prSetError);
                    }
                    // The status reply must parse into OptFeatDataStatus; any other item is
                    // treated as an unexpected package and throws ERR_PACKAGE.
                    objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                    if (!(objItem is OptFeatDataStatus))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(7, 1734060173, null));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607648, 6, 6L));
                    OptFeatDataStatus allbyte = (OptFeatDataStatus)objItem;

                    // Pre-check of the current bit. With bValueToSet 1 the feature bit must still
                    // be clear: for example, OptFeatStatus1 = 5 with mask 4 gives 5 & 4 = 4, so
                    // the call returns ERR_COMMUNICATION before the key is reserved. For other
                    // values a clear bit is only logged and the flow goes on either way.
                    if (bValueToSet == 1)
                    {
                        if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) != 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 0, 1108681494));
                            return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, BlackmarkAutosetTag.DecryptString(12L, 1070619003, 5, 12));
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(0, '\u0006', bValueToSet, 1812920673));
                    }
                    else if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) == 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(8, '°', bValueToSet, 1812920681));
                    }

                    // Looks for one specific entry among the codes the server lists for this key;
                    // if it is present, the printer's own code is not read at all.
                    bool bCodeFound = false;
                    for (int i = 0; i < nfkeystatus.CodesSupported.Length; i++)
                    {
                        if (string.Compare(nfkeystatus.CodesSupported[i], ConsoleManager.DecodeText(1057310827, 3, null)) == 0)
                        {
                            bCodeFound = true;
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, UiHelpers.DecodeString(null, 3, 1108681520));
                            break;
                        }
                    }

                    // Without that entry, the printer's SCode is read and must match one of the
                    // server's entries, or the specific entry must be found in the second loop. No
                    // match throws ERR_COMMUNICATION before anything is reserved.
                    if (!bCodeFound)
                    {
                        ccomLayer.Write(Commands.Cmd_CommandCAN);
                        txData = Commands.GetCommand_GetScodes();
                        ccomLayer.Write(txData);
                        slrsp = ccomLayer.ReadProtocollData();
                        // A missing reply to this request throws ERR_PROTNOTSUP rather than the
                        // ERR_COMMUNICATION used for the status request.
                        if (slrsp == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(9L, 1070618951, 3, 10));
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        rspPkgFields.CreateFields(slrsp);
                        if (rspPkgFields.CheckAnswer())
                        {
                            rspPkgFields.CheckAnswer(ref prSetError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 1, 1108683212), prSetError));
                            throw new PrinterSetException(prSetError);
                        }
                        objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                        // Only an InfoItemPrnCodes item carries the SCode needed for the
                        // comparison below; anything else throws ERR_PACKAGE.
                        if (!(objItem is InfoItemPrnCodes))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 6, 1553390819));
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeNameString(1, 782118858, null, typeof(TelveBex.Communication.PrinterComm.MessageNotifier)));
                        InfoItemPrnCodes prnCodes = (InfoItemPrnCodes)objItem;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Concat(BlackmarkAutosetTag.DecryptString(7L, 1070618927, 4, 14), prnCodes.SCode));

                        bool bSCodeFound = false;
                        for (int i = 0; i < nfkeystatus.CodesSupported.Length; i++)
                        {
                            string code = nfkeystatus.CodesSupported[i];
                            if (string.Compare(code, ConsoleManager.DecodeText(1057310830, 6, null)) == 0)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextWide(689607622, 1, 9L));
                                bSCodeFound = true;
                                break;
                            }
                            // Both sides are trimmed before comparing, so surrounding spaces on
                            // either the server's entry or the printer's SCode do not prevent a
                            // match; case still has to agree.
                            if (string.Compare(code.Trim(), prnCodes.SCode.Trim()) == 0)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057309115, 1, null));
                                bSCodeFound = true;
                                break;
                            }
                        }
                        if (!bSCodeFound)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 3, 40858084, null));
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                        }
                    }

                    // The serial number is needed only for the server calls. Unlike the other
                    // exchanges, failures here do not end the call: each failure path picks its
                    // own fallback serial text, and the reservation still goes ahead.
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_CommandGetDeviceSN();
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        // With no reply, CleanRX is called before the next exchange, and a fixed
                        // serial text is used.
                        ccomLayer.CleanRX();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 4, 1553390750));
                        strDeviceSN = GeneratedInternalTypeHelper.DecodeString(5, 1734060162, null);
                    }
                    else
                    {
                        rspPkgFields.CreateFields(slrsp);
                        if (rspPkgFields.CheckAnswer())
                        {
                            rspPkgFields.CheckAnswer(ref prSetError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 7, 1108683210), prSetError));
                            // An ERR_PRNERR_PARAMNOTOK answer and any other error answer each get
                            // their own fallback serial text; neither is thrown.
                            if (prSetError == PrinterSetException.PrinterSetError.ERR_PRNERR_PARAMNOTOK)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextObject(1145119336, null, 0));
                                strDeviceSN = ConsoleManager.DecodeText(1057311291, 2, null);
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 5, 1553390751));
                                strDeviceSN = ConsoleManager.DecodeText(1057311289, 0, null);
                            }
                        }
                        else
                        {
                            objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                            // A successful reply is used as the serial number only when it parses
                            // to a string; any other item is logged and replaced by a fixed text.
                            if (objItem is string)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607424, 2, 3L));
                                strDeviceSN = (string)objItem;
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 4, 1108681619));
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 7, 1553390749));
                                strDeviceSN = ConsoleManager.DecodeText(1057311294, 7, null);
                            }
                        }
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(UiHelpers.DecodeString(null, 5, 1108681653), strDeviceSN));

                    // Reserves the key for this serial number on the server. A nonzero ErrorCode
                    // is returned as ERR_WEBSERVERCONNECTION. After success strLicenseReserved is
                    // set, so if a later step throws or returns an error, the caller can see that
                    // the key is left reserved but not confirmed.
                    NFPrinterManagement nfreserve = new NFPrinterManagement();
                    nfreserve.ServerURL = serverURL;
                    BaseResponse rspReserve = nfreserve.ReserveNFModule(licenseHost.License, strDeviceSN);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeText(1057309081, 8, null), rspReserve.ErrorCode, ConsoleManager.DecodeTextWide(689607476, 4, 13L)));
                    if (rspReserve.ErrorCode != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(new object[] { ConsoleManager.DecodeTextWide(689607443, 7, 13L), rspReserve.ErrorCode, ConsoleManager.DecodeText(1057310963, 2, null), rspReserve.ErrorDescription }));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, rspReserve.ErrorDescription);
                    }
                    strLicenseReserved = licenseHost.License;
                }

                // Challenge-response before writing. A fresh random buffer of
                // SecTab.SECURE_BUF_LEN bytes is sent, and the printer must answer with
                // SECURE_BUF_LEN + 1 bytes, the last of which is a key index. This step runs in
                // every mode, online or not.
                ccomLayer.Write(Commands.Cmd_CommandCAN);
                byte[] randomBuf = SecTab.GetRandomBuffer(SecTab.SECURE_BUF_LEN);
                txData = Commands.GetCommand_GetOptionalFeaturesCommunicationkey(randomBuf);
                ccomLayer.Write(txData);
                slrsp = ccomLayer.ReadProtocollData();
                if (slrsp == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(5L, 1070618948, 0, optFeatNum));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                }
                rspPkgFields.CreateFields(slrsp);
                if (rspPkgFields.CheckAnswer())
                {
                    rspPkgFields.CheckAnswer(ref prSetError);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 4, 1108683209), prSetError));
                    throw new PrinterSetException(prSetError);
                }
                objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                if (!(objItem is OptFeatKey))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(7, 'v', optFeatID, 1812920706));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(5, 1734060145, null));
                OptFeatKey featKey = (OptFeatKey)objItem;
                // The length is checked before the index byte is read. For example, with
                // SECURE_BUF_LEN = N, a reply of N bytes fails here instead of indexing past its
                // end, and one of N + 2 bytes fails too.
                if (featKey.CommunicationKey.Length != SecTab.SECURE_BUF_LEN + 1)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689607602, 2, 5L));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }

                // The last byte selects the key. EncryptBuffer with that index, applied to the
                // challenge, must reproduce the first SECURE_BUF_LEN reply bytes exactly; the
                // first mismatch stops the loop and throws ERR_PACKAGE, so no setting is written
                // to a printer that fails the check.
                int keyIndex = featKey.CommunicationKey[SecTab.SECURE_BUF_LEN];
                byte[] encBuf = EncryptBuffer(keyIndex, randomBuf);
                bool bKeyOk = true;
                for (int i = 0; i < SecTab.SECURE_BUF_LEN; i++)
                {
                    if (encBuf[i] != featKey.CommunicationKey[i])
                    {
                        bKeyOk = false;
                        break;
                    }
                }
                if (!bKeyOk)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 2, 1108681519));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 4, 40857989, null));

                ccomLayer.Write(Commands.Cmd_CommandCAN);
                // keyIndex from the exchange goes into the set command together with the group
                // number, the status mask widened to ulong and the raw bValueToSet. Only the
                // answer's error status is checked; no item is parsed from it.
                txData = Commands.GetCommand_SetOptionalFeatures(keyIndex, optFeatNum, (ulong)featStatusBitMask, bValueToSet);
                ccomLayer.Write(txData);
                slrsp = ccomLayer.ReadProtocollData();
                if (slrsp == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057310285, 4, null));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                }
                rspPkgFields.CreateFields(slrsp);
                if (rspPkgFields.CheckAnswer())
                {
                    rspPkgFields.CheckAnswer(ref prSetError);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 3, 1108683214), prSetError));
                    throw new PrinterSetException(prSetError);
                }

                // Only in FeatureSetMode.Disabled is the status read again, to check that the
                // write took effect before the server confirmation is sent. In Enabled mode the
                // write is not checked.
                if (setMode == FeatureSetMode.Disabled)
                {
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_GetOptionalFeaturesStatus();
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553390735));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                    }
                    rspPkgFields.CreateFields(slrsp);
                    if (rspPkgFields.CheckAnswer())
                    {
                        rspPkgFields.CheckAnswer(ref prSetError);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 6, 1108683211), prSetError));
                        throw new PrinterSetException(prSetError);
                    }
                    objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                    if (!(objItem is OptFeatDataStatus))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(0, 1734060170, null));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607649, 7, 6L));
                    OptFeatDataStatus allbyte = (OptFeatDataStatus)objItem;

                    // With bValueToSet 1 the bit must now be set; for any other value it must be
                    // clear. A mismatch returns ERR_COMMUNICATION, and with online checking
                    // strLicenseReserved still holds the key, because the confirmation has not
                    // run.
                    if (bValueToSet == 1)
                    {
                        if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) == 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(8, 782118454, null, typeof(TelveBex.Views.UIToolsOpButtonRefresh.RefreshButtonState)));
                            return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(7, 1734060046, null));
                    }
                    else
                    {
                        if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) != 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(1, 1734060141, null));
                            return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057310299, 0, null));
                    }

                    // Confirms the reservation only after the printer reports the new state.
                    // Success clears strLicenseReserved; a nonzero ErrorCode is returned as
                    // ERR_WEBSERVERCONNECTION with the key still reported as reserved.
                    if (bValueOptFeatNeedOnline)
                    {
                        NFPrinterManagement nfconfirm = new NFPrinterManagement();
                        nfconfirm.ServerURL = serverURL;
                        BaseResponse rspConfirm = nfconfirm.ConfirmReservedNFModule(licenseHost.License, strDeviceSN);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(BlackmarkAutosetTag.DecryptString(0L, 1070618933, 6, 8), rspConfirm.ErrorCode, ConsoleManager.DecodeTextWide(689607476, 4, 0L)));
                        if (rspConfirm.ErrorCode != 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(new object[] { ConsoleManager.DecodeTextWide(689607443, 7, 4L), rspConfirm.ErrorCode, ConsoleManager.DecodeText(1057310963, 2, null), rspConfirm.ErrorDescription }));
                            return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, rspConfirm.ErrorDescription);
                        }
                        strLicenseReserved = null;
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308975, 7, null));
                    }
                }

                // With FeatureFlags.FlagTwenty set, a reset command is sent without a preceding
                // CAN and without reading a reply, and the thread then waits one second before
                // returning.
                if (FeatureFlags.FlagTwenty)
                {
                    ccomLayer.Write(Commands.GetCommand_PrnReset());
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, SetDateTimeTag.DecodeString(null, 2, 40858021, null));
                    Thread.Sleep(1000);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeString(null, 3, 40858035, null));
                // Success is reported as a boxed true, which callers can tell apart from the null
                // of a cancelled or skipped call and from a returned exception.
                return true;
            }
            else if (optFeatID == 2)
            {
                // Feature ID 2 uses the status bit with value 2. Besides the bit, it also reads a
                // feature value and then writes or resets it through commands built with the
                // session key index.
                FeatureSetMode setMode;
                LicenseDialogRunner licenseRunner = new LicenseDialogRunner();
                // featDeviceCode stays null unless it is set from the server's hex device code on
                // the online path, or from fixed text when offline. It is used only by the set
                // command in FeatureSetMode.Disabled, and by then one of those two assignments has
                // always run.
                byte[] featDeviceCode = null;
                string strFeatPrnSetCode = FEAT_SCANNERDECLIC;
                int featStatusBitMask = 2;

                // Same mode choice as in the first branch: 0 selects Enabled, and any other value
                // selects Disabled.
                if (bValueToSet == 0)
                {
                    setMode = FeatureSetMode.Enabled;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, UiHelpers.DecodeString(null, 6, 1108681656));
                }
                else
                {
                    setMode = FeatureSetMode.Disabled;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextObject(1145119303, null, 6));
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, ConsoleManager.DecodeTextObject(1145119279, null, 4));
                // Reset so that a dialog which sets no key leaves null, which ends the call below
                // without any printer traffic.
                licenseRunner.LicenseKey = null;

                // With online checking, Enabled takes a fixed key text, while Disabled shows the
                // license dialog through the dispatcher and waits for it to close.
                if (bValueOptFeatNeedOnline)
                {
                    if (setMode != FeatureSetMode.Disabled)
                    {
                        licenseRunner.LicenseKey = UiHelpers.DecodeString(null, 2, 1108681560);
                    }
                    else
                    {
                        mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(licenseRunner.RunLicenseDialog));
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(UiHelpers.DecodeString(null, 2, 1108681537), licenseRunner.LicenseKey, ConsoleManager.DecodeTextWide(689607477, 5, 15L)));
                }
                else
                {
                    // Offline, a fixed key text stands in for user input so that the null test
                    // below passes.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308960, 8, null));
                    licenseRunner.LicenseKey = UiHelpers.DecodeString(null, 0, 1108681562);
                }

                // No key means the dialog returned nothing; null is returned and nothing has been
                // changed.
                if (licenseRunner.LicenseKey == null)
                {
                    return null;
                }

                // As in the first branch, the server and printer pre-checks and the reservation
                // run only with online checking in FeatureSetMode.Disabled.
                if (!bValueOptFeatNeedOnline)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308974, 6, null));
                }
                else if (setMode == FeatureSetMode.Disabled)
                {
                    // ConfirmFlowState shares licenseRunner with the prompt, so the prompt can
                    // read the key that was entered.
                    ConfirmFlowState confirmFlow = new ConfirmFlowState();
                    confirmFlow.DialogRunner = licenseRunner;
                    WaitingWindow.SetWaitingWindowText(ww, App.DecryptString(0, '8', optFeatNum, 1812920686), ConsoleManager.DecodeText(1057308942, 6, null), ConsoleManager.DecodeText(1057311295, 6, null));

                    NFPrinterManagement nfoptfeat = new NFPrinterManagement();
                    nfoptfeat.ServerURL = serverURL;
                    // Server status query for the key. A nonzero ErrorCode is returned as
                    // ERR_WEBSERVERCONNECTION with the server's description, and the printer has
                    // not been contacted yet.
                    BaseResponse retmsgS = nfoptfeat.GeStatusNFModule(licenseRunner.LicenseKey);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeTextWide(689607476, 0, 7L), retmsgS.ErrorCode, ConsoleManager.DecodeTextWide(689607473, 1, 1L)));
                    if (retmsgS.ErrorCode != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(new object[] { ConsoleManager.DecodeTextWide(689607446, 2, 7L), retmsgS.ErrorCode, ConsoleManager.DecodeText(1057310964, 5, null), retmsgS.ErrorDescription }));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, retmsgS.ErrorDescription);
                    }

                    // A successful reply is cast to GetStatusBaseResponse; another runtime type
                    // would throw InvalidCastException.
                    GetStatusBaseResponse nfkeystatus = (GetStatusBaseResponse)retmsgS;
                    // The key must be reported with FEAT_SCANNERDECLIC, compared case-sensitively;
                    // a key for any other feature is refused here.
                    if (string.Compare(nfkeystatus.FeaturePrnSetCode, strFeatPrnSetCode) != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119145, null, 7));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, SetDateTimeTag.DecodeString(null, 7, 40857862, null));
                    }

                    // Used keys are refused as in the first branch, but the message can also name
                    // the device. strUsedBy keeps its default unless the server reports a
                    // non-empty serial that differs from the fixed default serial text; in that
                    // case the prefixed serial is appended.
                    if (nfkeystatus.IsUsed)
                    {
                        string strUsedBy = ConsoleManager.DecodeText(1057311295, 6, null);
                        if (!string.IsNullOrEmpty(nfkeystatus.DeviceSN) && string.Compare(nfkeystatus.DeviceSN, GeneratedInternalTypeHelper.DecodeString(5, 1734060162, null)) != 0)
                        {
                            strUsedBy = string.Concat(ConsoleManager.DecodeTextObject(1145119374, null, 1), nfkeystatus.DeviceSN);
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(new object[] { SetDateTimeTag.DecodeLiteral(null, 1, 1553390663), nfkeystatus.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(0L, 1070618982, 4, optFeatID), strUsedBy }));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, string.Concat(new object[] { ConsoleManager.DecodeText(1057309007, 5, null), nfkeystatus.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(7L, 1070618979, 1, 5), strUsedBy }));
                    }

                    // The server's device code arrives as a hex string. Any exception from the
                    // conversion is caught and returned as ERR_WEBSERVERCONNECTION, so a malformed
                    // code ends the call before the user is asked to confirm.
                    try
                    {
                        featDeviceCode = GenericFunctions.ConvertHexStringToByteBuffer(nfkeystatus.FeatDeviceCode);
                    }
                    catch (Exception)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, 'Ú', 14, 1812920764));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, App.DecryptString(1, 'ð', 10, 1812920765));
                    }

                    // Preset to Cancel so that closing the prompt without an answer counts as a
                    // refusal; only Yes continues.
                    confirmFlow.PromptResult = MessageBoxResult.Cancel;
                    mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(confirmFlow.ShowRetryPrompt));
                    if (confirmFlow.PromptResult != MessageBoxResult.Yes)
                    {
                        return null;
                    }

                    WaitingWindow.SetWaitingWindowText(ww, UiHelpers.DecodeString(null, 8, 1108681593), ConsoleManager.DecodeTextObject(1145119246, null, 5), ConsoleManager.DecodeText(1057311293, 4, null));
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Concat(UiHelpers.DecodeString(null, 6, 1108681598), bValueToSet));

                    // Status request before any change; as in every exchange, a CAN is sent first
                    // and no reply throws ERR_COMMUNICATION.
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_GetOptionalFeaturesStatus();
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553390730));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                    }
                    rspPkgFields.CreateFields(slrsp);
                    if (rspPkgFields.CheckAnswer())
                    {
                        rspPkgFields.CheckAnswer(ref prSetError);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 7, 1108683210), prSetError));
                        throw new PrinterSetException(prSetError);
                    }
                    // The reply must parse into OptFeatDataStatus to read OptFeatStatus1; any
                    // other item throws ERR_PACKAGE.
                    objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                    if (!(objItem is OptFeatDataStatus))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(7, 1734060173, null));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607654, 0, 13L));
                    OptFeatDataStatus allbyte = (OptFeatDataStatus)objItem;

                    // Pre-check of the current bit. A value of 0 requires the bit already set, and
                    // any other value requires it clear: for example, OptFeatStatus1 = 3 with mask
                    // 2 gives 3 & 2 = 2, so a nonzero bValueToSet returns ERR_COMMUNICATION before
                    // the key is reserved.
                    if (bValueToSet == 0)
                    {
                        if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) == 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 3, 1108681493));
                            return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, BlackmarkAutosetTag.DecryptString(9L, 1070619006, 0, 6));
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(4, '}', 13, 1812920677));
                    }
                    else
                    {
                        if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) != 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 7, 1108681489));
                            return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, BlackmarkAutosetTag.DecryptString(13L, 1070618998, 8, 1));
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(8, 'ö', optFeatID, 1812920681));
                    }

                    // Looks for one specific entry in the server's code list; finding it skips
                    // reading the printer's SCode.
                    bool bCodeFound = false;
                    for (int i = 0; i < nfkeystatus.CodesSupported.Length; i++)
                    {
                        if (string.Compare(nfkeystatus.CodesSupported[i], ConsoleManager.DecodeText(1057310824, 0, null)) == 0)
                        {
                            bCodeFound = true;
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, UiHelpers.DecodeString(null, 5, 1108681526));
                            break;
                        }
                    }

                    // Without that entry, the printer's SCode must match a trimmed server entry,
                    // or the specific entry must turn up in the second loop. Otherwise
                    // ERR_COMMUNICATION is thrown before any reservation.
                    if (!bCodeFound)
                    {
                        ccomLayer.Write(Commands.Cmd_CommandCAN);
                        txData = Commands.GetCommand_GetScodes();
                        ccomLayer.Write(txData);
                        slrsp = ccomLayer.ReadProtocollData();
                        if (slrsp == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(2L, 1070618951, 3, optFeatNum));
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        rspPkgFields.CreateFields(slrsp);
                        if (rspPkgFields.CheckAnswer())
                        {
                            rspPkgFields.CheckAnswer(ref prSetError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 4, 1108683209), prSetError));
                            throw new PrinterSetException(prSetError);
                        }
                        // Only an InfoItemPrnCodes item carries the SCode needed for the
                        // comparison; anything else throws ERR_PACKAGE.
                        objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                        if (!(objItem is InfoItemPrnCodes))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553390829));
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                        }
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeNameString(1, 782118858, null, typeof(PrinterUpgrade.PrinterUpgrader2.UpgradeConfirmation2)));
                        InfoItemPrnCodes prnCodes = (InfoItemPrnCodes)objItem;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Concat(BlackmarkAutosetTag.DecryptString(2L, 1070618923, 0, bValueToSet), prnCodes.SCode));

                        bool bSCodeFound = false;
                        for (int i = 0; i < nfkeystatus.CodesSupported.Length; i++)
                        {
                            string code = nfkeystatus.CodesSupported[i];
                            if (string.Compare(code, ConsoleManager.DecodeText(1057310831, 7, null)) == 0)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextWide(689607617, 6, 2L));
                                bSCodeFound = true;
                                break;
                            }
                            // Spaces around either code are ignored by the trims, while letter
                            // case must still agree.
                            if (string.Compare(code.Trim(), prnCodes.SCode.Trim()) == 0)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057309115, 1, null));
                                bSCodeFound = true;
                                break;
                            }
                        }
                        if (!bSCodeFound)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 7, 40858080, null));
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                        }
                    }

                    // Serial number query. As in the first branch, every failure picks its own
                    // fallback text instead of ending the call.
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_CommandGetDeviceSN();
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        ccomLayer.CleanRX();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 6, 1553390748));
                        strDeviceSN = GeneratedInternalTypeHelper.DecodeString(7, 1734060160, null);
                    }
                    else
                    {
                        rspPkgFields.CreateFields(slrsp);
                        // An error answer is logged, and ERR_PRNERR_PARAMNOTOK and every other
                        // code each lead to their own fallback serial text.
                        if (rspPkgFields.CheckAnswer())
                        {
                            rspPkgFields.CheckAnswer(ref prSetError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 1, 1108683212), prSetError));
                            if (prSetError == PrinterSetException.PrinterSetError.ERR_PRNERR_PARAMNOTOK)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextObject(1145119340, null, 4));
                                strDeviceSN = ConsoleManager.DecodeText(1057311293, 4, null);
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 4, 1553390750));
                                strDeviceSN = ConsoleManager.DecodeText(1057311289, 0, null);
                            }
                        }
                        else
                        {
                            // Only a string item is taken as the serial number; anything else is
                            // logged and replaced by a fixed text.
                            objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                            if (objItem is string)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607428, 6, 7L));
                                strDeviceSN = (string)objItem;
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 8, 1108681631));
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 2, 1553390744));
                                strDeviceSN = ConsoleManager.DecodeText(1057311294, 7, null);
                            }
                        }
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(UiHelpers.DecodeString(null, 4, 1108681652), strDeviceSN));

                    NFPrinterManagement nfreserve = new NFPrinterManagement();
                    nfreserve.ServerURL = serverURL;
                    // Reserves the key for the serial number. After success strLicenseReserved is
                    // set, so any later failure leaves the caller with the key that is reserved
                    // but not confirmed.
                    BaseResponse rspReserve = nfreserve.ReserveNFModule(licenseRunner.LicenseKey, strDeviceSN);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeText(1057309077, 4, null), rspReserve.ErrorCode, ConsoleManager.DecodeTextWide(689607479, 7, 12L)));
                    if (rspReserve.ErrorCode != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(new object[] { ConsoleManager.DecodeTextWide(689607443, 7, 12L), rspReserve.ErrorCode, ConsoleManager.DecodeText(1057310963, 2, null), rspReserve.ErrorDescription }));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, rspReserve.ErrorDescription);
                    }
                    strLicenseReserved = licenseRunner.LicenseKey;
                }

                // Same challenge-response as in the first branch: SECURE_BUF_LEN random bytes go
                // out, and SECURE_BUF_LEN + 1 bytes must come back, the last being the key index.
                ccomLayer.Write(Commands.Cmd_CommandCAN);
                byte[] randomBuf = SecTab.GetRandomBuffer(SecTab.SECURE_BUF_LEN);
                txData = Commands.GetCommand_GetOptionalFeaturesCommunicationkey(randomBuf);
                ccomLayer.Write(txData);
                slrsp = ccomLayer.ReadProtocollData();
                if (slrsp == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(12L, 1070618946, 6, bValueToSet));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                }
                rspPkgFields.CreateFields(slrsp);
                if (rspPkgFields.CheckAnswer())
                {
                    rspPkgFields.CheckAnswer(ref prSetError);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 3, 1108683214), prSetError));
                    throw new PrinterSetException(prSetError);
                }
                objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                if (!(objItem is OptFeatKey))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, '\u0010', 6, 1812920704));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(6, 1734060146, null));
                OptFeatKey featKey = (OptFeatKey)objItem;
                // The length is checked first so that the index byte at position SECURE_BUF_LEN
                // exists before it is read.
                if (featKey.CommunicationKey.Length != SecTab.SECURE_BUF_LEN + 1)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689607605, 5, 12L));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }

                // EncryptBuffer with the returned index must reproduce the challenge reply byte
                // for byte; any difference throws ERR_PACKAGE, and no value command is sent.
                int keyIndex = featKey.CommunicationKey[SecTab.SECURE_BUF_LEN];
                byte[] encBuf = EncryptBuffer(keyIndex, randomBuf);
                bool bKeyOk = true;
                for (int i = 0; i < SecTab.SECURE_BUF_LEN; i++)
                {
                    if (encBuf[i] != featKey.CommunicationKey[i])
                    {
                        bKeyOk = false;
                        break;
                    }
                }
                if (!bKeyOk)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 6, 1108681515));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 6, 40857991, null));

                // Reads the current feature value with a command built from the key index; the
                // reply must parse to OptFeatValueMV, and its BufferData needs decrypting with the
                // same index.
                ccomLayer.Write(Commands.Cmd_CommandCAN);
                txData = Commands.GetCommand_GetOptionalFeatureValueMV(keyIndex, optFeatNum, (ulong)featStatusBitMask);
                ccomLayer.Write(txData);
                slrsp = ccomLayer.ReadProtocollData();
                if (slrsp == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057310284, 5, null));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                }
                rspPkgFields.CreateFields(slrsp);
                if (rspPkgFields.CheckAnswer())
                {
                    rspPkgFields.CheckAnswer(ref prSetError);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 7, 1108683210), prSetError));
                    throw new PrinterSetException(prSetError);
                }
                objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                if (!(objItem is OptFeatValueMV))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(1, 'w', 14, 1812920774));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(5, 1734060517, null));
                OptFeatValueMV mvValue = (OptFeatValueMV)objItem;

                // The decrypted payload has no leading STX, so one is prepended to let
                // ProtocollFields parse it as a normal package. Field 4 of that package is taken
                // as the value bytes, which are logged in full.
                List<byte> mvBuffer = new List<byte>();
                mvBuffer.Add(GenericConst.STX);
                mvBuffer.AddRange(DecryptBuffer(keyIndex, mvValue.BufferData));
                rspPkgFields.CreateFields(mvBuffer.ToArray());
                byte[] mvData = rspPkgFields.ListFields[4].Buffer;
                StatusLogger.LogData(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeNameString(1, 782118531, null, typeof(PrinterUpgrade.UsbPrnPort.DataSink)), mvData, 0, mvData.Length);

                // Offline, the device code comes from a fixed text encoded as ASCII bytes instead
                // of from the server, so the set command below always gets a non-null buffer.
                if (!bValueOptFeatNeedOnline)
                {
                    featDeviceCode = Encoding.ASCII.GetBytes(ConsoleManager.DecodeText(1057310460, 4, null));
                }

                // FeatureSetMode.Disabled writes featDeviceCode as the new value, and
                // FeatureSetMode.Enabled sends a reset of the value instead. Both check only
                // whether the answer is an error; no reply throws ERR_PROTNOTSUP.
                if (setMode == FeatureSetMode.Disabled)
                {
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_SetOptionalFeatureValueMV(keyIndex, optFeatNum, (ulong)featStatusBitMask, featDeviceCode);
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057310281, 0, null));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                    }
                    rspPkgFields.CreateFields(slrsp);
                    if (rspPkgFields.CheckAnswer())
                    {
                        rspPkgFields.CheckAnswer(ref prSetError);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 1, 1108683212), prSetError));
                        throw new PrinterSetException(prSetError);
                    }
                }
                else if (setMode == FeatureSetMode.Enabled)
                {
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_ResetOptionalFeatureValueMV(keyIndex, optFeatNum, (ulong)featStatusBitMask);
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(3, 782118585, null, typeof(TelveBex.Models.BlackmarkIntDataInfo.ModeType)));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                    }
                    rspPkgFields.CreateFields(slrsp);
                    if (rspPkgFields.CheckAnswer())
                    {
                        rspPkgFields.CheckAnswer(ref prSetError);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 5, 1108683208), prSetError));
                        throw new PrinterSetException(prSetError);
                    }
                }

                // After a write in Disabled mode, the bit must read as set. A clear bit returns
                // ERR_COMMUNICATION, and with online checking the reservation is still open.
                if (setMode == FeatureSetMode.Disabled)
                {
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_GetOptionalFeaturesStatus();
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553390730));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                    }
                    rspPkgFields.CreateFields(slrsp);
                    if (rspPkgFields.CheckAnswer())
                    {
                        rspPkgFields.CheckAnswer(ref prSetError);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 5, 1108683208), prSetError));
                        throw new PrinterSetException(prSetError);
                    }
                    objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                    if (!(objItem is OptFeatDataStatus))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(0, 1734060170, null));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607662, 8, 14L));
                    OptFeatDataStatus allbyte = (OptFeatDataStatus)objItem;
                    if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) == 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(1, 782118463, null, typeof(TelveBex.Windows.FontItem)));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(3, 1734060042, null));

                    // Confirms the reservation only after the printer shows the bit set. Success
                    // clears strLicenseReserved; a nonzero ErrorCode is returned as
                    // ERR_WEBSERVERCONNECTION with the key still reported as reserved.
                    if (bValueOptFeatNeedOnline)
                    {
                        NFPrinterManagement nfconfirm = new NFPrinterManagement();
                        nfconfirm.ServerURL = serverURL;
                        BaseResponse rspConfirm = nfconfirm.ConfirmReservedNFModule(licenseRunner.LicenseKey, strDeviceSN);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(BlackmarkAutosetTag.DecryptString(1L, 1070618931, 0, 0), rspConfirm.ErrorCode, ConsoleManager.DecodeTextWide(689607473, 1, 13L)));
                        if (rspConfirm.ErrorCode != 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(new object[] { ConsoleManager.DecodeTextWide(689607445, 1, 1L), rspConfirm.ErrorCode, ConsoleManager.DecodeText(1057310964, 5, null), rspConfirm.ErrorDescription }));
                            return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, rspConfirm.ErrorDescription);
                        }
                        strLicenseReserved = null;
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308968, 0, null));
                    }
                }
                else if (setMode == FeatureSetMode.Enabled)
                {
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    txData = Commands.GetCommand_GetOptionalFeaturesStatus();
                    ccomLayer.Write(txData);
                    slrsp = ccomLayer.ReadProtocollData();
                    if (slrsp == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553390728));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                    }
                    rspPkgFields.CreateFields(slrsp);
                    if (rspPkgFields.CheckAnswer())
                    {
                        rspPkgFields.CheckAnswer(ref prSetError);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 8, 1108683205), prSetError));
                        throw new PrinterSetException(prSetError);
                    }
                    objItem = rspPkgFields.CreateClassItem((ProtocollVersion)null);
                    if (!(objItem is OptFeatDataStatus))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(6, 1734060172, null));
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607648, 6, 4L));
                    OptFeatDataStatus allbyte = (OptFeatDataStatus)objItem;
                    if (((int)allbyte.OptFeatStatus1 & featStatusBitMask) != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(7, 1734060139, null));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057310291, 8, null));
                }

                // With FeatureFlags.FlagTwenty set, the printer is reset with no reply read,
                // followed by a one-second wait.
                if (FeatureFlags.FlagTwenty)
                {
                    ccomLayer.Write(Commands.GetCommand_PrnReset());
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, SetDateTimeTag.DecodeString(null, 5, 40858018, null));
                    Thread.Sleep(1000);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeString(null, 5, 40858037, null));
                // Boxed true marks success, as in the first branch.
                return true;
            }

            // Reached only for optFeatNum 1 with a feature ID other than 1, 2, 4 or 8; nothing has
            // been sent to the printer or the server.
            return null;
        }
    }
}
