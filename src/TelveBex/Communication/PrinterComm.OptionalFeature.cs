/*
 * Runs one optional printer feature over a configured port and, when the feature needed online
 * access, releases the licence module it reserved on a server. ExecOptionalFeatureOnPrinter opens
 * the connection, performs the handshake, reads the protocol version and the supported-feature bit
 * masks, and only then hands control to CommFeaturesData.Exec. ExecOptionalFeatureOnGenesys opens
 * the connection and calls CommFeaturesData.ExecGenesys directly. Both share one epilogue: the
 * class name and server address set by the Exec call decide whether FreeReservedNFModule runs,
 * then the port is closed and the feature result is returned. Each check that fails after the port
 * opens closes it and throws a PrinterSetException.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using TelveBex.Models;
using TelveBex.Windows;
using Custom.Tools.APIProxy;
using Custom.Tools.APIProxy.Message;
using TelveBex.Communication;
using TelveBex.Models.OptFeatItems;
using TelveBex.Tools;


namespace TelveBex.Communication
{
   /// <summary>
   /// Summary description for PrinterComm.
   /// </summary>
   public partial class PrinterComm
   {
        /// <summary>
        /// Validates the printer step by step before running the feature, and returns whatever
        /// CommFeaturesData.Exec returned, which may be null. optFeatNum picks the feature mask (1
        /// for OptFeat1, any other value for OptFeat2), and optFeatID is the bit or bits that must
        /// be set in that mask.
        /// </summary>
        public Object ExecOptionalFeatureOnPrinter(CommLayer ccomLayer,
                                                    PrinterData printerData,
                                                    Window mainw,
                                                    WaitingWindow ww,
                                                    uint optFeatNum,
                                                    uint optFeatID,
                                                    uint bValueToSet,
                                                    CommPortSettings commPortSettings,
                                                    bool bValueOptFeatNeedOnline)
        {
            byte[] byteAnswer;
            UTF8Encoding encoding = new UTF8Encoding();
            ProtocollFields prFields = new ProtocollFields();
            // Starts as ERR_NO and is only overwritten by CheckAnswer(ref err) when an answer
            // reports an error, so the thrown exception carries the printer's own error code.
            PrinterSetException.PrinterSetError err = PrinterSetException.PrinterSetError.ERR_NO;
            Object baseItem = null;
            byte[] byteToSnd;
            String asServer = null, asClassName = null;


            // StatusLogger entries use QueuedState at entry and exit, InitialState on every
            // failure path and CompletedState after successful steps.
            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.QueuedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(PSWHeaderModule.PSWMODULEID)));
            // Both arguments are passed by ref, so OpenPrinterConnection may replace the layer
            // instance, and every later Write, Read and Close uses the instance it leaves here. No
            // Close is called on this path before the throw.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.DecodeTextObject(1145126777, null, 8));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // printerData is passed by ref and may be filled or replaced by the handshake before
            // ProtVersion is set on it below.
            if (!ccomLayer.HandshakeCommunication(ref printerData))
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.DecodeTextWide(689609090, 0, 11L));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            byteToSnd = Commands.GetCommand_GetProtocolVersion();
            ccomLayer.Write(byteToSnd);
            // This read uses the dedicated protocol-version timeout, while the feature query
            // further down uses the default overload. A null answer means no usable reply and is
            // reported as an unsupported protocol.
            byteAnswer = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (byteAnswer == null)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(11L, 1070616845, 8, 0));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            // The same ProtocollFields instance is reparsed for each answer, so CreateFields must
            // run before each CheckAnswer call.
            prFields.CreateFields(byteAnswer);
            // A true result from the parameterless CheckAnswer marks an error answer. The ref
            // overload is then called only to fetch the error code for logging and for the
            // exception.
            if (prFields.CheckAnswer())
            {
                prFields.CheckAnswer(ref err);
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.FormatMessage<string, object>(PrinterUpgrade.UiHelpers.DecodeString(null, 7, 1108683210), (object)err, '\u0007', '0'));
                ccomLayer.Close();
                throw new PrinterSetException(err);
            }

            // The typed null only selects the CreateClassItem overload; the as cast yields null
            // when the parsed item is not a ProtocollVersion, and that case is reported as a
            // package error.
            var pv = prFields.CreateClassItem ( (ProtocollVersion)null ) as ProtocollVersion;
            if ( pv == null ) {
                PrinterUpgrade.StatusLogger.Log ( PrinterUpgrade.StatusLogger.GetCallerName (), PrinterUpgrade.FileCleaner.InitialState, App.DecryptString ( 0, '\u0097', 7, 1812914712 ) );
                ccomLayer.Close ();
                throw new PrinterSetException ( PrinterSetException.PrinterSetError.ERR_PACKAGE );
            }

            // The version is stored before the feature query, so it stays on printerData even if a
            // later step throws.
            printerData.ProtVersion = pv;

            // The CAN command is written before the next request, so the feature query follows it
            // on the same open connection.
            ccomLayer.Write(Commands.Cmd_CommandCAN);
            byteToSnd = Commands.GetCommand_GetOptionalFeaturesSupported();
            ccomLayer.Write(byteToSnd);
            byteAnswer = ccomLayer.ReadProtocollData();
            if (byteAnswer == null)
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, App.DecryptString(1, '\u0085', 13, 1812916018));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }


            prFields.CreateFields(byteAnswer);
            if (prFields.CheckAnswer())
            {
                prFields.CheckAnswer(ref err);
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.FormatMessage<string, object>(PrinterUpgrade.UiHelpers.DecodeString(null, 1, 1108683212), (object)err, 'ƅ', 'Ʋ'));
                ccomLayer.Close();
                throw new PrinterSetException(err);
            }

            // The result is accepted only if the parsed item is an OptFeatData; any other type
            // gives null and a package error.
            var baseOptF = prFields.CreateClassItem ( (ProtocollVersion)null ) as OptFeatData;
            if ( baseOptF == null ) {
              PrinterUpgrade.StatusLogger.Log ( PrinterUpgrade.StatusLogger.GetCallerName (), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.DecodeTextWide ( 689603524, 7, 4L ) );
              ccomLayer.Close ();
              throw new PrinterSetException ( PrinterSetException.PrinterSetError.ERR_PACKAGE );
            }

            PrinterUpgrade.StatusLogger.Log ( PrinterUpgrade.StatusLogger.GetCallerName (), PrinterUpgrade.FileCleaner.CompletedState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString ( 7, 1734062882, null ) );

            // Check existence of required optional feature.
            if (optFeatNum == 1)
            {
                // Bitwise test on the chosen mask. With optFeatID 0x04 and OptFeat1 0x06, 0x04 &
                // 0x06 = 0x04, so the feature is supported; with OptFeat1 0x03 the result is 0 and
                // the method throws ERR_OPTFEATURESNOTSUPPORTED.
                if ((baseOptF.OptFeat1 & optFeatID) == 0)
                {
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, PrinterUpgrade.UiHelpers.DecodeString(null, 6, 1108688672));
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_OPTFEATURESNOTSUPPORTED);
                }
            }
            else
            {
                // Reached for every optFeatNum other than 1, including 0 and 3, so all of those
                // are checked against OptFeat2.
                if ((baseOptF.OptFeat2 & optFeatID) == 0)
                {
                    PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, PrinterUpgrade.UiHelpers.DecodeString(null, 5, 1108688675));
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_OPTFEATURESNOTSUPPORTED);
                }
            }

            {
                // Write the user request.
                asServer = null;
                // Both are cleared so the epilogue below runs only if Exec sets a class name
                // through its ref arguments.
                asClassName = null;

                // The uint arguments are cast to int without a checked context, so a value above
                // int.MaxValue is passed on as a negative number.
                baseItem = CommFeaturesData.Exec(ccomLayer, mainw, ww, (int)optFeatNum, (int)optFeatID, (int)bValueToSet, bValueOptFeatNeedOnline, ref asClassName, ref asServer);
            }

            // Send epilogue commands
            if (asClassName != null && bValueOptFeatNeedOnline)
            {
                // Runs only when the feature needed online access and Exec reported a class name.
                // The server address also comes from Exec, so the release goes to the server the
                // feature itself used.
                var nfMng = new NFPrinterManagement();
                nfMng.ServerURL = asServer;
                var ret = (BaseResponse)nfMng.FreeReservedNFModule(asClassName);
                // The response error code is only logged; the method goes on to close the port and
                // return baseItem whatever that code is.
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, String.Concat(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(7, 782122378, null, typeof(OSManager.OS)), (object)ret.ErrorCode, TelveBex.Tools.ConsoleManager.DecodeTextWide(689607479, 7, 6L)));
            }

            // Close port	
            ccomLayer.Close();
            // The closing log entry is written only after the port has been closed.
            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.QueuedState, App.DecryptString(4, '\u0016', 0, 1812918824));

            return baseItem;
        }

        /// <summary>
        /// Skips the handshake, the protocol version query and the feature-mask check that
        /// ExecOptionalFeatureOnPrinter performs. Once the port is open, the feature call goes
        /// straight to CommFeaturesData.ExecGenesys, and printerData is never read or written here.
        /// </summary>
        public Object ExecOptionalFeatureOnGenesys(CommLayer ccomLayer,
                                                    PrinterData printerData,
                                                    Window mainw,
                                                    WaitingWindow ww,
                                                    uint optFeatNum,
                                                    uint optFeatID,
                                                    uint bValueToSet,
                                                    CommPortSettings commPortSettings,
                                                    bool bValueOptFeatNeedOnline)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            ProtocollFields prFields = new ProtocollFields();
            Object baseItem = null;
            String asServer = null, asClassName = null;


            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.QueuedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(2, 782118355, null, typeof(PSWHeader)));
            // As in ExecOptionalFeatureOnPrinter, the ref arguments let the open step swap the
            // layer instance that ExecGenesys and Close then use.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.InitialState, TelveBex.Tools.ConsoleManager.DecodeTextObject(1145126775, null, 6));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            {
                // Write the user request.
                asServer = null;
                asClassName = null;

                // Receives the same arguments as Exec, with the same unchecked uint-to-int casts,
                // and sets asClassName and asServer through its ref arguments for the epilogue.
                baseItem = CommFeaturesData.ExecGenesys(ccomLayer, mainw, ww, (int)optFeatNum, (int)optFeatID, (int)bValueToSet, bValueOptFeatNeedOnline, ref asClassName, ref asServer);
            }

            // Send epilogue commands
            if (asClassName != null && bValueOptFeatNeedOnline)
            {
                // Release logic is the same as in ExecOptionalFeatureOnPrinter: it is gated on the
                // online flag and on a non-null class name returned by ExecGenesys.
                var nfMng = new NFPrinterManagement();
                nfMng.ServerURL = asServer;
                var ret = (BaseResponse)nfMng.FreeReservedNFModule(asClassName);
                PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.CompletedState, String.Concat(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(3, 782122382, null, typeof(TelveBex.Windows.SelLoadSaveFieldsWindow)), (object)ret.ErrorCode, TelveBex.Tools.ConsoleManager.DecodeTextWide(689607479, 7, 2L)));
            }

            // Close port	
            ccomLayer.Close();
            // The exit entry is logged with QueuedState, matching the entry log at the start of
            // the method.
            PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.QueuedState, App.DecryptString(3, 'I', 13, 1812918831));

            return baseItem;
        }
   }
}
