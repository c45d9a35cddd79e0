/*
 * Upgrades a printer's firmware from a PSW package, unless bootloader mode is set. It first reads
 * the upgrade header from the package. In normal mode it then opens the port, does the handshake
 * and sends three commands in a fixed order: protocol version, data available and upgrade info. It
 * compares the printer's family, mode and customization against the header, and may check hardware
 * key credits, show license or confirmation dialogs on the main window's dispatcher, or abort with
 * a PrinterSetException. The connection lives in a shared CommLayerHolder that the helper flows
 * also use. An upgrade class chosen from the upgrade mode writes the firmware, and its three-state
 * result becomes either a return of true or an exception.
 */
using System;
using System.Threading;
using TelveBex.Upgrade;
using System.Windows.Threading;
using TelveBex.Communication;
using TelveBex.Views;
using TelveBex.Tools;
using TelveBex.Models;
using TelveBex.Models.UpgradeItems;
using System.Windows;
using PrinterUpgrade;

namespace TelveBex.Communication
{
    /// <summary>
    /// Printer communication class.
    /// </summary>
    public partial class PrinterComm
    {
        /// <summary>
        /// Method to verify printer communication and perform upgrade.
        /// </summary>
        /// <param name="ccomLayer">Communication layer used for communication.</param>
        /// <param name="pFile">Psw file to be used for upgrading.</param>
        /// <param name="commPortSettings">Port ad communication settings.</param>
        /// <param name="mainw">Mainwindow objet reference. Used to invoke delegate functions.</param>
        /// <param name="ww">Window where to show info on actual.</param>
        /// <returns>True if upgrade OK; any failure is thrown as PrinterSetException.</returns>
        public Boolean? PrnCom_UpgradePrinter(CommLayer ccomLayer, PSWFile pFile, CommPortSettings commPortSettings, Window mainw, object ww, PSWComponents pswc)
        {
            // Holds the raw reply of the last command; each request overwrites it before it is
            // parsed.
            byte[] rdt;
            byte[] command = null;
            // Holds the typed object parsed from the last reply. It is checked against the class
            // expected for each command before any cast.
            object pc = null;
            UpgradePrinter UPx = null;
            UpgradeDataInfo upInfo = null;
            // Passed to the upgrade class. The customization paths that accept a compatible or
            // key-authorised change set it to false; every other path leaves it true.
            bool DefaultSupplier = true;
            CFamiliesInfo CFInfo = new CFamiliesInfo();
            // Set to true only after the operator confirms a CFamily-lock upgrade; passed on to
            // the upgrade class.
            bool IgnoreCustomization = false;
            Boolean? upgradeOk = false;
            PrinterData prnData = null;
            UInt64 prnGSI = 0;
            // Counts the family, mode and customization mismatches that were tolerated because the
            // key and XML were found. Any nonzero count forces the CFamily lock check later.
            int actualProgress = 0;
            // True only when a test crypto key is present and the CFamily XML could be read. It
            // lets mismatches be counted instead of aborting at once.
            Boolean focusFound = false;
            PrinterSetException.PrinterSetError nSubErrorPrinterSet = PrinterSetException.PrinterSetError.ERR_NO;

            // The layer sits in a holder so that OpenPrinterConnection can replace it through ref.
            // The license, notifier and prompt helpers then all reach the same open connection
            // through comHolder.
            CommLayerHolder comHolder = new CommLayerHolder();
            comHolder.ComLayer = ccomLayer;
            // One parser instance is reused for every reply; each CreateFields call replaces its
            // fields with the newest answer.
            ProtocollFields prf = new ProtocollFields();
            UpgradeHeader hInfo = null;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Starting printer upgrade...");

            try
            {
                // The first UPGRADE header drives every later check. An empty header list makes
                // the indexer throw, and that exception is caught below.
                hInfo = (UpgradeHeader)pFile.GetHeaders(PSWHeader.HTYPE.UPGRADE)[0];
                if (hInfo == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : NOUPGRADEHEADER");
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PSWERROR, "NOUPGRADEHEADER");
                }
            }
            catch (Exception)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : NOUPGRADEMODEFOUND");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PSWERROR, "NOUPGRADEMODEFOUND");
            }

            // In bootloader mode no printer query is made. The upgrade mode comes from the command
            // line, and DefaultSupplier and IgnoreCustomization keep their initial values (true
            // and false).
            if (CommandLineVars.BootloaderMode != UpgradePrinter.BOOTLOADERMODE.NONE)
            {
                upInfo = new UpgradeDataInfo();
                upInfo.UpgradeMode = CommandLineVars.UpgradeMode;
                UPx = UpgradePrinter.GetUpgradeClass(upInfo.UpgradeMode);
                if (UPx == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Upgrade mode not supported: " + upInfo.UpgradeMode);
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADEMODENOTSUPPORTED);
                }
            }
            else
            {
                #region READ DA PRINTER
                // The layer is passed by ref, so the connection may be replaced here. Later calls
                // must go through comHolder.ComLayer, not the ccomLayer argument.
                if (!OpenPrinterConnection(ref comHolder.ComLayer, ref commPortSettings))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Printer not found.");
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }

                prnData = new PrinterData();

                // The handshake fills prnData. Its GSI is the value later given to the Jalnenia key
                // counter.
                if (!comHolder.ComLayer.HandshakeCommunication(ref prnData))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Printer handshake failed.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }

                prnGSI = prnData.PrinterGSI;

                // GetProtocollVersion
                command = Commands.GetCommand_GetProtocolVersion();
                // Each command is written and its reply read at once. The three queries depend on
                // this strict request/response order on a single connection.
                comHolder.ComLayer.Write(command);
                // Only this read passes an explicit timeout; the two later reads use the layer's
                // default.
                rdt = comHolder.ComLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
                if (rdt == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Protocol version not received.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                }

                prf.CreateFields(rdt);
                // CheckAnswer() returning true marks the reply as a printer error. The ref
                // overload then yields the specific error code, which is logged and thrown.
                if (prf.CheckAnswer())
                {
                    prf.CheckAnswer(ref nSubErrorPrinterSet);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                        "ERROR : " + nSubErrorPrinterSet.ToString());
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(nSubErrorPrinterSet);
                }

                // The reply is accepted only if it parses into the class that matches the request,
                // so an out-of-sequence or corrupt answer is rejected as ERR_PACKAGE.
                pc = prf.CreateClassItem(null);
                if (pc == null || !(pc is ProtocollVersion))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Invalid protocol version package.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }

                // GetDataAvailable
                command = Commands.GetCommand_GetDataAvailable();
                comHolder.ComLayer.Write(command);
                rdt = comHolder.ComLayer.ReadProtocollData();

                if (rdt == null)
                {
                    // Leftover received bytes are discarded before the port is closed.
                    comHolder.ComLayer.CleanRX();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        "Reading printer upgrade info ...");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }

                prf.CreateFields(rdt);
                pc = prf.CreateClassItem(null);
                if (pc == null || !(pc is ProtocollDataAvailable))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Invalid data available package.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                    "Controlling printer upgrade available options ...");

                // A printer that reports no upgrade capability stops here, before any upgrade info
                // is requested.
                if (!((ProtocollDataAvailable)pc).UpgradePrinterAvailable)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Upgrade not supported by the printer.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADENOTSUPPORTED);
                }

                // GetUpgradeInfo
                command = Commands.GetCommand_GetUpgradeInfo();
                comHolder.ComLayer.Write(command);
                rdt = comHolder.ComLayer.ReadProtocollData();
                if (rdt == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Upgrade info not received.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADENOTSUPPORTED);
                }

                prf.CreateFields(rdt);
                // Same error-answer check as for the protocol version. The data-available reply
                // gets no such check; only its type is tested.
                if (prf.CheckAnswer())
                {
                    prf.CheckAnswer(ref nSubErrorPrinterSet);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                        "ERROR : " + nSubErrorPrinterSet.ToString());
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(nSubErrorPrinterSet);
                }

                pc = prf.CreateClassItem(null);
                if (pc == null || !(pc is UpgradeDataInfo))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Invalid upgrade info package.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Upgrade info received.");
                // From here on upInfo holds the printer's family, mode, customization and upgrade
                // mode for the comparisons below.
                upInfo = (UpgradeDataInfo)pc;

                // CFamily permisions check
                focusFound = false;
                actualProgress = 0;
                // Finding the key and reading the XML only relaxes the checks: mismatches are
                // counted instead of aborting, and then must pass the CFamily lock check.
                if (SGLockTest.CryptoKeyIsPresent())
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState,
                        "Reading CFamily info .XML");

                    CFInfo = new CFamiliesInfo();
                    if (CFInfo.ReadCFamiliesInfoFromXml())
                    {
                        focusFound = true;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState,
                            "Crypto key present in order to check CFamily info.");
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Unable to read CFamily info .XML");
                    }
                }

                // INFO DEVICEFAMILY CHECK
                if (upInfo.DeviceFamily != 0 && upInfo.DeviceFamily != hInfo.RawVersion)
                {
                    if (focusFound)
                    {
                        actualProgress++;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "");
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                            "Controlled upgrade info: FW_FAMILY " + upInfo.DeviceFamily + " = " + hInfo.RawVersion);
                        comHolder.ComLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }

                // INFO MODE CHECK
                if (upInfo.DeviceMode != 0 && upInfo.DeviceMode != hInfo.DataLength)
                {
                    // The values 0x08 and 0x0FF08 are accepted as a match in either order. This
                    // pair is only logged and is neither counted nor fatal.
                    if (((upInfo.DeviceMode == 0x08) && (hInfo.DataLength == 0x0FF08)) || ((upInfo.DeviceMode == 0x0FF08) && (hInfo.DataLength == 0x08)))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                            "Controlled upgrade info: DEVICE_MODE " + upInfo.DeviceMode + " = " + hInfo.DataLength);
                    }
                    else if (focusFound)
                    {
                        actualProgress++;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "");
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                            "Controlled upgrade info: DEVICE_MODE " + upInfo.DeviceMode + " = " + hInfo.DataLength);
                        comHolder.ComLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }

                // CUSTOMIZATION INFO
                if (upInfo.DeviceCustomization != hInfo.Checksum)
                {
                    if (focusFound)
                    {
                        // With focusFound, a change between two Jalnenia customizations, or from Jalnenia
                        // to 0, is accepted without counting. Any other change counts toward the
                        // CFamily lock check.
                        if (UpgradePrinter.IsJalneniaCustomization(upInfo.DeviceCustomization) && UpgradePrinter.IsJalneniaCustomization(hInfo.Checksum))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Customization change between compatible models.");
                            DefaultSupplier = false;
                        }
                        else if (UpgradePrinter.IsJalneniaCustomization(upInfo.DeviceCustomization) && hInfo.Checksum == 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Customization change to main firmware.");
                            DefaultSupplier = false;
                        }
                        else
                        {
                            actualProgress++;
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "");
                        }
                    }
                    else
                    {
                        // Done starts as true and means abort. Only the accepted branches below
                        // clear it, and the abort test after them reads it.
                        LicenseFlow licenseFlow = new LicenseFlow();
                        licenseFlow.Holder = comHolder;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                            "Controlled upgrade info: CUST " + upInfo.DeviceCustomization + " = " + hInfo.Checksum);
                        licenseFlow.Done = true;

                        // The printer has customization 0 and the package an Jalnenia one. This needs
                        // either the Jalnenia key counter or a license flow run on the UI thread.
                        if (upInfo.DeviceCustomization == 0 && UpgradePrinter.IsJalneniaCustomization(hInfo.Checksum))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Checking Crypto key CFamily Lock info...");
                            if (SGLockJalnenia.CryptoKeyIsPresent())
                            {
                                MessageNotifier notifier = new MessageNotifier();
                                notifier.Flow = licenseFlow;
                                notifier.Printer = comHolder;

                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Checking Crypto key CFamily Lock ...");
                                // The cast keeps only the low 16 bits of the GSI. For example, a
                                // GSI of 0x10002 becomes 2.
                                ushort gsi = (ushort)prnGSI;

                                notifier.ErrorCode = 0;
                                // The counter call fills notifier.ErrorCode through ref. Only a
                                // true return clears Done and allows the upgrade.
                                if (SGLockJalnenia.CryptoKeyIncreaseCount(gsi, ref notifier.ErrorCode))
                                {
                                    // A warning is shown when the returned value is a multiple of
                                    // 1000 or 500, equals 100 or 50, or is at most 20. For
                                    // example, 1500 and 12 show it, but 499 does not.
                                    if ((notifier.ErrorCode % 1000 == 0) || (notifier.ErrorCode % 500 == 0) || (notifier.ErrorCode == 100) || (notifier.ErrorCode == 50) || (notifier.ErrorCode <= 20))
                                    {
                                        // Dispatcher.Invoke blocks until the warning handler has
                                        // run on the UI thread, so the upgrade continues only
                                        // after it returns.
                                        mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(notifier.ShowWarning));
                                    }

                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Crypto enough credits on the key");
                                    licenseFlow.Done = false;
                                    DefaultSupplier = false;
                                }
                                else
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Unable to update the crypto key counter.");
                                }
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Crypto key not present.");
                                // Without the feature flag or a main window, no flow runs and Done
                                // stays true, so the upgrade aborts below.
                                if (FeatureFlags.FlagFifteen && mainw != null)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Requesting customization change authorization...");
                                    // The call is synchronous, so the Done test below sees
                                    // whatever state the flow left.
                                    mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(licenseFlow.RunPrintFlow));
                                }
                            }
                        }
                        else if (UpgradePrinter.IsJalneniaCustomization(upInfo.DeviceCustomization) && UpgradePrinter.IsJalneniaCustomization(hInfo.Checksum))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Customization change between compatible models.");
                            licenseFlow.Done = false;
                            DefaultSupplier = false;
                        }
                        else if (UpgradePrinter.IsJalneniaCustomization(upInfo.DeviceCustomization) && hInfo.Checksum == 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Customization change to main firmware.");
                            licenseFlow.Done = false;
                            DefaultSupplier = false;
                        }
                        else
                        {
                            // Any other customization difference leaves Done set, and the throw
                            // below aborts the upgrade.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Customization mismatch.");
                        }

                        if (licenseFlow.Done)
                        {
                            comHolder.ComLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                        }
                    }
                }

                // CFamily lock check
                if (actualProgress != 0 && focusFound)
                {
                    int nFWFamily = hInfo.RawVersion;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "CFamily found: " + nFWFamily);

                    Boolean cFamilyFound = false;
                    // The inner break leaves only the family loop; the flag test after it also
                    // leaves the outer loop at the first match.
                    for (int i = 0; i < CFInfo.LstFID.Count; i++)
                    {
                        for (int j = 0; j < CFInfo.LstFID[i].FWFamily.Count; j++)
                        {
                            if (nFWFamily == CFInfo.LstFID[i].FWFamily[j])
                            {
                                int credits = 0;
                                // The credits value is filled by the call but is not used after
                                // it; only the presence result decides.
                                if (SGLockTest.CryptoKeyGSIPresent((ushort)CFInfo.LstFID[i].CFamily, ref credits))
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Crypto key CFamily Lock found: " + nFWFamily);
                                    cFamilyFound = true;
                                    break;
                                }
                            }
                        }
                        if (cFamilyFound) break;
                    }

                    if (!cFamilyFound)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Crypto key CFamily Lock not found: " + nFWFamily);
                        comHolder.ComLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }

                    if (mainw != null)
                    {
                        // IsConfirmed is preset to true and read after the synchronous Invoke. The
                        // outcome is decided by the value the prompt handler leaves in it.
                        ConfirmationPrompt prompt = new ConfirmationPrompt();
                        prompt.Printer = comHolder;
                        prompt.IsConfirmed = true;
                        mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(prompt.AskConfirmation));

                        if (!prompt.IsConfirmed)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Upgrade aborted. Not possible to update CFamily.");
                            comHolder.ComLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                        }

                        // Reached only after the lock is found and the operator confirms; it tells
                        // the upgrade class to ignore the customization.
                        IgnoreCustomization = true;
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Upgrade aborted. Confirmation not available.");
                        comHolder.ComLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }
                #endregion

                #region CHECK UPGRADE MODE
                // UPGRADE MODE
                UPx = UpgradePrinter.GetUpgradeClass(upInfo.UpgradeMode);
                if (UPx == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Upgrade mode not supported: " + upInfo.UpgradeMode);
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADEMODENOTSUPPORTED);
                }
                #endregion
            }

            // Start the upgrade...!!
            PrinterSetException.PrinterSetError Esub = PrinterSetException.PrinterSetError.ERR_NO;

            // PSW1 packages use the first-generation routine; every other package type goes to
            // StartUpgrade_PSW2. Both receive the same arguments and report a sub-error through
            // Esub.
            if (pFile.PswType == PSWFile.PSWTYPE.TYPE1)
            {
                upgradeOk = UPx.StartUpgrade_PSW1(upInfo, comHolder.ComLayer, pFile, commPortSettings, mainw, ww, pswc, DefaultSupplier, IgnoreCustomization, ref Esub);
            }
            else
            {
                upgradeOk = UPx.StartUpgrade_PSW2(upInfo, comHolder.ComLayer, pFile, commPortSettings, mainw, ww, pswc, DefaultSupplier, IgnoreCustomization, ref Esub);
            }
            // A null result closes the port without a reset. It throws the sub-error when one was
            // set, and ERR_PACKAGE otherwise.
            if (!upgradeOk.HasValue)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Closing port (no reset!)...");
                comHolder.ComLayer.Close();
                if (Esub != PrinterSetException.PrinterSetError.ERR_NO)
                {
                    throw new PrinterSetException(Esub);
                }

                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }

            // A false result is reported as a customization failure whenever printer and header
            // customization differ, even if that change was accepted earlier. Otherwise it throws
            // Esub or ERR_PACKAGE.
            if (upgradeOk == false)
            {
                if (upInfo.DeviceCustomization != hInfo.Checksum)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Upgrade failed due to customization difference.");
                    comHolder.ComLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADEFAILDUETOCUSTOMIZATIONDIFF);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR : Upgrade failed.");
                comHolder.ComLayer.Close();
                if (Esub != PrinterSetException.PrinterSetError.ERR_NO)
                {
                    throw new PrinterSetException(Esub);
                }

                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }

            //Close always
            try
            {
                // Close errors are swallowed here so that a finished upgrade still returns
                // successfully.
                comHolder.ComLayer.Close();
            }
            catch (Exception)
            {
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Printer upgrade completed.");

            // Every null or false result has already thrown, so true is the only value that
            // reaches this return.
            return upgradeOk;
        }
    }
}
