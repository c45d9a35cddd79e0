/*
 * Builds printer command buffers and drives the module upgrade conversation over a CommLayer.
 * PrnCom_WriteSetupDataToBuffer only assembles bytes and sends nothing: a protocol-select and
 * cancel prefix, one set-ID-value command per chosen setup item, then a commit-all and a printer
 * reset. PrnCom_WriteModule talks to the printer in a fixed order: open the connection, handshake,
 * read the protocol version, ask whether modules are available, read the module list, optionally
 * confirm an overwrite on the UI thread, check the supported-module mask, and hand the file buffer
 * to UpgradePrinter. Each reply reuses one ProtocollFields instance, so every CreateFields call
 * replaces the previous reply before it is checked. Failures surface as PrinterSetException
 * carrying a PrinterSetError code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Models.UpgradeItems;
using TelveBex.Upgrade;
using TelveBex.Tools;
using Custom.Tools;
using System.Windows;
using TelveBex.Views;
using System.Windows.Threading;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Communication
{
    // communication
    public partial class PrinterComm
    {
        #region communication related routines for pinter access and data transfer to the priter

        // this routine creates a protocol message from the printer configuration data
        // all parameters which are on the printer are considered
        public byte[] PrnCom_WriteSetupDataToBuffer(PrinterData printerData, bool writeOnlyDifference = false)
        {
            byte[] bCmd;
            // Commands are appended in order and returned as one array, so the caller sends them
            // as a single stream.
            List<byte> totalBuffer = new List<byte>();
            // Counts only the items actually encoded, for the summary log after the loop.
            UInt64 elementCount = 0;
            UInt64 idValue = 0;
            string Value = "";

            new UTF8Encoding();

            ProtocollFields protFlds = new ProtocollFields();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(1, 782118352, null, typeof(UpgradeConfirmation.UPGRADECONFIRMATIONANSWER)));
            // The protocol-select and cancel commands go first, ahead of every item command.
            totalBuffer.AddRange(Commands.Cmd_CommandSetESCPOSProt);
            totalBuffer.AddRange(Commands.Cmd_CommandCAN);

            for (int i = 0; i < printerData.SetupItems.Count(); i++)
            {
                // An item is encoded when all items are requested, or when only differences are
                // requested and IsChanged reports true. For example, with 10 items of which 3
                // changed and writeOnlyDifference true, 3 commands are added and elementCount ends
                // at 3, while the other 7 Ids are logged in the else branch.
                if ((writeOnlyDifference && (printerData.SetupItems[i].IsChanged()))
                    || (!writeOnlyDifference))
                {
                    idValue = printerData.SetupItems[i].Id;
                    Value = printerData.SetupItems[i].UIValue();

                    // The encoding depends on the printer's ProtVersion, the numeric item Id and
                    // the value in its UI string form.
                    bCmd = Commands.GetCommand_SetIDValue(printerData.ProtVersion, idValue, Value);
                    totalBuffer.AddRange(bCmd);
                    elementCount += 1;
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(8, 782121800, null, typeof(FlashResetFactoryDefaultTag)), printerData.SetupItems[i].Id));
                }
            }
            // Logs how many items were encoded against the total number of setup items.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689605790, 2, 0L), elementCount, printerData.SetupItems.Count()));
            // The commit command follows all values and the reset follows the commit, so the order
            // is values, apply, reset. If no item qualifies, the buffer still holds the prefix,
            // the commit and the reset.
            bCmd = Commands.GetCommand_SetAllValuesOnPrinter(printerData.ProtVersion);
            totalBuffer.AddRange(bCmd);

            bCmd = Commands.GetCommand_PrnReset();
            totalBuffer.AddRange(bCmd);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "WriteSetup ready");
            return totalBuffer.ToArray();
        }

        // this is the most important routine in this app. connects to the printer,
        // checks the module and starts the transfer
        // if the printer is not connected: Exception of type PrinterSetException is raised with
        // enumerator ERR = PRNNOTFOUND
        // if the handshake is not succesfull ... type ERR = PRNNOTFOUND
        // if the protocol version cannot be read ... type ERR = PROTNOTSUP
        // if the module is not supported by the printer ... type ERR = MODULE_SUPP
        public void PrnCom_WriteModule(CommLayer ccomLayer, ModuleData modData, CommPortSettings commPortSettings, object ww, Window mainw)
        {
            new UTF8Encoding();

            byte[] retBuffer, bCmd;
            ProtocollFields protFlds = new ProtocollFields();
            PrinterSetException.PrinterSetError retErrWrite = PrinterSetException.PrinterSetError.ERR_NO;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(ListBoxFontsItem)));
            // Opening and handshake failures both map to ERR_PRNNOTFOUND, so the caller cannot
            // tell them apart by code. The arguments are passed by ref, so the opened layer and
            // settings may be handed back through them.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126774, null, 7));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // A connection that opens but does not complete the handshake is treated the same as a
            // printer that is missing.
            if (!ccomLayer.HandshakeCommunication())       // check handshake
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609088, 2, 3L));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // Read protocol version
            bCmd = Commands.GetCommand_GetProtocolVersion();
            ccomLayer.Write(bCmd);
            // This read uses a dedicated timeout; later reads use the default. A null buffer means
            // no reply arrived.
            retBuffer = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (retBuffer == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(7L, 1070616833, 4, 4));

                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            // CreateFields parses the raw reply into the shared fields. When CheckAnswer() returns
            // true, the reply is treated as an error. The ref overload then extracts the error
            // code, which is logged and thrown unchanged.
            protFlds.CreateFields(retBuffer);
            if (protFlds.CheckAnswer())
            {
                protFlds.CheckAnswer(ref retErrWrite);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 1, 1108683212), retErrWrite));

                ccomLayer.Close();
                throw new PrinterSetException(retErrWrite);
            }

            // CreateClassItem builds a typed object from the parsed fields. Its runtime type is
            // what the next check relies on, and a reply of any other type is rejected as
            // ERR_PACKAGE.
            object protVersion = protFlds.CreateClassItem((ProtocollVersion)null);

            if (!(protVersion is ProtocollVersion))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, '\u00BF', 8, 1812914717));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }

            ProtocollVersion protVerC = (ProtocollVersion)protVersion;

            // Request number of modules available
            bCmd = Commands.GetCommand_GetDataAvailable();
            ccomLayer.Write(bCmd);
            // Asks whether upgrade modules are available at all, before requesting the list.
            retBuffer = ccomLayer.ReadProtocollData();

            if (retBuffer == null)
            {
                // The receive side is cleaned before closing when this reply is missing.
                ccomLayer.CleanRX();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 1, 1553385971));

                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            protFlds.CreateFields(retBuffer);
            // The same variable now holds the data-available reply, so the type test expects
            // ProtocollDataAvailable rather than a version object.
            protVersion = protFlds.CreateClassItem((ProtocollVersion)null);

            if (!(protVersion is ProtocollDataAvailable))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(5, 1734062566, null));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }

            ProtocollDataAvailable prdataAvail = (ProtocollDataAvailable)protVersion;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(3, 'W', 10, 1812914737));
            // A printer that reports no upgrade modules stops the upgrade with ERR_MODULE before
            // the module list is requested.
            if (!prdataAvail.UpgradeModulesAvailable)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(2, 782121927, null, typeof(UiToolsSControl)));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_MODULE);
            }

            // here the printer reports upgrade modules available
            bCmd = Commands.GetCommand_GetModulesList();
            ccomLayer.Write(bCmd);

            retBuffer = ccomLayer.ReadProtocollData();

            if (retBuffer == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057316149, 7, null));

                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            protFlds.CreateFields(retBuffer);

            // This uses the same error-answer check as the version reply. The printer's own error
            // code becomes the exception.
            if (protFlds.CheckAnswer())
            {
                protFlds.CheckAnswer(ref retErrWrite);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 7, 1108683210), retErrWrite));

                ccomLayer.Close();
                throw new PrinterSetException(retErrWrite);
            }

            object protModuleLs = protFlds.CreateClassItem((ProtocollVersion)null);
            if (!(protModuleLs is ModuleItemPrnModuleList))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(0, 782121957, null, typeof(MainWindow.PrintJobState)));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }

            ModuleItemPrnModuleList prnModuleList = (ModuleItemPrnModuleList)protModuleLs;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 6, 1553386263));
            bool moduleOnPrinter = false;
            // Linear search comparing each listed code with ModuleCode. It stops at the first
            // match, so duplicates in the list do not matter.
            for (int i = 0; i < prnModuleList.ListPrnModules.Count; i++)
            {
                if (prnModuleList.ListPrnModules[i] == modData.ModuleCode)
                {
                    moduleOnPrinter = true;
                    break;
                }
            }

            if (moduleOnPrinter)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, BlackmarkAutosetTag.DecryptString(9L, 1070616478, 8, 6));
                // The overwrite prompt appears only when a window is given. With a null mainw, an
                // existing module is replaced without asking.
                if (mainw != null)
                {
                    ConfirmExportPrompt confirmPrompt = new ConfirmExportPrompt();
                    // Preset to true before the prompt runs. The decision is read from this
                    // property after the call returns.
                    confirmPrompt.Confirmed = true;
                    // Dispatcher.Invoke blocks this thread until ShowConfirm has run on the
                    // window's UI thread, so Confirmed is read only after the prompt has finished.
                    mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(confirmPrompt.ShowConfirm));
                    if (!confirmPrompt.Confirmed)
                    {
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_MODULE);
                    }
                }
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, BlackmarkAutosetTag.DecryptString(7L, 1070616407, 8, 9));
            }

            // A cancel command is written before the supported-modules query. No reply is read for
            // it.
            ccomLayer.Write(Commands.Cmd_CommandCAN);
            ModulesAvailable modulesAvailable = null;
            bCmd = Commands.GetCommand_GetModulesSupported();
            ccomLayer.Write(bCmd);

            retBuffer = ccomLayer.ReadProtocollData();
            // A missing reply is not fatal here. A fallback mask of 65535 (all low 16 bits set) is
            // used instead.
            if (retBuffer == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057316106, 7, null));
                modulesAvailable = new ModulesAvailable();
                modulesAvailable.DataAvailable = 65535ul;
            }
            else
            {
                protFlds.CreateFields(retBuffer);
                // An error answer also falls back to the 65535 mask instead of aborting, unlike
                // the earlier queries.
                if (protFlds.CheckAnswer())
                {
                    protFlds.CheckAnswer(ref retErrWrite);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 2, 1108683215), retErrWrite));
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057316101, 8, null));
                    modulesAvailable = new ModulesAvailable();
                    modulesAvailable.DataAvailable = 65535ul;
                }
                else
                {
                    object protModulesSupported = protFlds.CreateClassItem((ProtocollVersion)null);
                    // A reply of the wrong type, by contrast, still aborts with ERR_PACKAGE.
                    if (!(protModulesSupported is ModulesAvailable))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(6, '\u00C6', 12, 1812915473));
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 3, 40854637, null));
                    modulesAvailable = (ModulesAvailable)protModulesSupported;
                }
            }

            // ModuleModID is tested as a bit against the supported mask. For example, with the
            // fallback mask 65535 and a ModuleModID of 4, 65535 & 4 = 4, so the check passes. With
            // a mask of 3 and the same ID, 3 & 4 = 0, so the layer is closed and ERR_MODULE_SUPP
            // is thrown.
            if (((long)modulesAvailable.DataAvailable & (int)modData.ModuleModID) == 0)
            {
                ccomLayer.Close();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(8, 1734063094, null));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_MODULE_SUPP);
            }

            // Only reached after every check above has passed. The module ID, the file contents
            // and the ww object are handed to UpgradePrinter over the already open layer.
            UpgradePrinter.SendModuleToDevice(ccomLayer, modData.ModuleModID, modData.DataBufferFromFile, true, ww);

            // Logged after SendModuleToDevice returns. An exception thrown there propagates to the
            // caller without this log entry.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, '\u00D1', 5, 1812918820));
        }

        #endregion
    }
}
