/*
 * Two connection sequences that differ only in the feature checked and the payload requested. Each
 * opens the port, does a handshake, asks for the protocol version, asks which data is available,
 * checks one feature flag and then requests one payload. Along the way both update
 * printerData.ProtVersion and printerData.ProtDataAvailable. Cmd_CommandCAN is written after each
 * successful exchange and before the next request. Every failure after the port opens logs, calls
 * Close and throws a PrinterSetException carrying a specific error code, so the caller never
 * receives a half-open port from these methods.
 */
using System;
using System.Windows;
using TelveBex.Models;
using TelveBex.Tools;
using TelveBex.Models.ToolsItems;
using PrinterUpgrade;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        /// <summary>
        /// Returns the module+font payload through bModuleFile. ccomLayer is a by-value parameter,
        /// so if OpenPrinterConnection assigns a new instance through its ref argument, this method
        /// uses that instance but the caller does not see it.
        /// </summary>
        public void PrnCom_ReadModuleFont(CommLayer ccomLayer, ref PrinterData printerData,
            ref byte[] bModuleFile, ref CommPortSettings commPortSettings)
        {
            // A single ProtocollFields instance parses every response. CreateFields must be called
            // on each new buffer before CheckAnswer or CreateClassItem, or those calls would read
            // the previous answer.
            ProtocollFields protocolData = new ProtocollFields();
            // Stays ERR_NO unless the ref overload of CheckAnswer fills it after the parameterless
            // CheckAnswer has reported an error answer.
            PrinterSetException.PrinterSetError prnError = PrinterSetException.PrinterSetError.ERR_NO;
            byte[] bProtocolValue;
            object classData;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "** Read Module+Font Data: **");

            // This is the only failure path that throws without calling Close.
            if (OpenPrinterConnection(ref ccomLayer, ref commPortSettings) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Printer found");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }
            //Check if comport is available...
            if (ccomLayer.HandshakeCommunication(ref printerData) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Printer found");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }
            //Send Protocol Version-Command
            bProtocolValue = Commands.GetCommand_GetProtocolVersion();
            // The version query is read with GETPROTOCOLVERSION_TIMEOUT. A null result means no
            // usable answer arrived and is reported as ERR_PROTNOTSUP rather than as a missing
            // printer.
            ccomLayer.Write(bProtocolValue);
            //Reads CORRECT protocol-version
            bProtocolValue = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (bProtocolValue == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "printerSet Protocol not supported");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            protocolData.CreateFields(bProtocolValue);
            // A true result marks the response as an error answer. The ref overload then extracts
            // the printer's own error code, which becomes the exception's error instead of a
            // generic one.
            if (protocolData.CheckAnswer())
            {
                protocolData.CheckAnswer(ref prnError);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR(protocol): " + prnError);
                ccomLayer.Close();
                throw new PrinterSetException(prnError);
            }
            // CreateClassItem returns an object whose runtime type depends on the parsed response,
            // so the type test is what makes the cast below valid. Any other type is treated as a
            // bad package (ERR_PACKAGE).
            object typeData = protocolData.CreateClassItem(null);
            if (typeData == null || !(typeData is ProtocollVersion))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading ProtVersion");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            printerData.ProtVersion = (ProtocollVersion)typeData;
            // The version is stored in printerData before Cmd_CommandCAN is written, so it
            // survives even if a later step throws.
            ccomLayer.Write(Commands.Cmd_CommandCAN);

            printerData.ProtDataAvailable.Init();
            //Sends GetDataAvailable
            bProtocolValue = Commands.GetCommand_GetDataAvailable();
            ccomLayer.Write(bProtocolValue);
            //Reads Data
            bProtocolValue = ccomLayer.ReadProtocollData();
            // A null answer to the data-available query is not an error here. Instead the receive
            // buffer is cleared and a default record is built in which only SetupDataAvailable and
            // SetupDataToSave are set explicitly. Whether the font check below then passes depends
            // on what Init leaves in FontsDataAvailable.
            if (bProtocolValue != null)
            {
                protocolData.CreateFields(bProtocolValue);
                typeData = protocolData.CreateClassItem(null);
                if (typeData == null || !(typeData is ProtocollDataAvailable))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading ProtDataAvailable");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "OK: Read Protocol Data!");
                // On success the whole ProtDataAvailable object is replaced, so the Init call made
                // before the query has no effect on this branch.
                printerData.ProtDataAvailable = (ProtocollDataAvailable)typeData;
            }
            else
            {
                // Clearing the receive buffer drops any partial bytes from the failed read, so
                // they cannot be parsed as part of the module+font answer.
                ccomLayer.CleanRX();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Reading Module+Font Data...");
                printerData.ProtDataAvailable.Init();
                printerData.ProtDataAvailable.SetupDataAvailable = true;
                printerData.ProtDataAvailable.SetupDataToSave = true;
            }
            // This is the feature gate. Without FontsDataAvailable the module+font command is
            // never sent and the caller gets ERR_LOADMOFULEFONT.
            if (printerData.ProtDataAvailable.FontsDataAvailable == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Aborting: Module+Font Feature not available!");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADMOFULEFONT);
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Module+Font Feature available!");
            ccomLayer.Write(Commands.Cmd_CommandCAN);

            //Read ModuleFontData
            bProtocolValue = Commands.GetCommand_GetModuleFont();
            ccomLayer.Write(bProtocolValue);
            bProtocolValue = ccomLayer.ReadProtocollData();
            // A missing payload is reported with the same ERR_PROTNOTSUP code as an unsupported
            // protocol version, so callers cannot tell the two cases apart by code alone.
            if (bProtocolValue == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading procol data");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            protocolData.CreateFields(bProtocolValue);
            if (protocolData.CheckAnswer())
            {
                protocolData.CheckAnswer(ref prnError);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR(protocol): " + prnError);
                ccomLayer.Close();
                throw new PrinterSetException(prnError);
            }
            // The module+font answer must come back as a raw byte array. Anything else, such as a
            // ToolsData, is rejected as ERR_PACKAGE.
            classData = protocolData.CreateClassItem(null);
            if (classData == null || !(classData is byte[]))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading ModuleFontProfilePackage");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "OK: Read Module+Font Data!");
            // The caller gets a new array of the same length with its contents copied, not the
            // object CreateClassItem returned. For example, a 4096-byte answer yields a separate
            // 4096-byte bModuleFile, and any previous array passed in is replaced, not filled.
            bModuleFile = new byte[((byte[])classData).Length];
            Array.Copy((byte[])classData, bModuleFile, bModuleFile.Length);
            //Set Printer in normal State...to be sure.
            if (CommandLineVars.ResetPrinterAfterOP)
            {
                // The reset is sent only when the command-line option is set, and only after the
                // payload has already been copied. ReadTools never sends it.
                ccomLayer.Write(Commands.GetCommand_PrnReset());
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "  -> Reset Printer!");
            }

            // Close is reached only on success. Each earlier failure has already closed the port
            // before throwing.
            ccomLayer.Close();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Comm-Port closed!");
        }

        /// <summary>
        /// Runs the same sequence as PrnCom_ReadModuleFont but gates on ToolsAvailable, sends
        /// GetCommand_GetToolsSupported and stores the result in printerData.ToolsData instead of
        /// returning bytes.
        /// </summary>
        public void PrnCom_ReadTools(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings)
        {
            ProtocollFields protocolData = new ProtocollFields();
            PrinterSetException.PrinterSetError prnError = PrinterSetException.PrinterSetError.ERR_NO;
            byte[] bProtocolValue;
            object classData;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "** ReadTools **");

            // As in the module read, a failed open throws without calling Close, and any instance
            // that OpenPrinterConnection assigns is local to this call.
            if (OpenPrinterConnection(ref ccomLayer, ref commPortSettings) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Printer found");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }
            //Check if comport is available...
            if (ccomLayer.HandshakeCommunication(ref printerData) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Printer found");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }
            //Send Protocol Version-Command
            bProtocolValue = Commands.GetCommand_GetProtocolVersion();
            ccomLayer.Write(bProtocolValue);
            //Reads CORRECT protocol-version
            bProtocolValue = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (bProtocolValue == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "printerSet Protocol not supported");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            protocolData.CreateFields(bProtocolValue);
            // Protocol error answers carry the printer's own code into the exception, and the port
            // is closed first.
            if (protocolData.CheckAnswer())
            {
                protocolData.CheckAnswer(ref prnError);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR(protocol): " + prnError);
                ccomLayer.Close();
                throw new PrinterSetException(prnError);
            }
            object typeData = protocolData.CreateClassItem(null);
            if (typeData == null || !(typeData is ProtocollVersion))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading ProtVersion");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            printerData.ProtVersion = (ProtocollVersion)typeData;
            ccomLayer.Write(Commands.Cmd_CommandCAN);

            printerData.ProtDataAvailable.Init();
            //Sends GetDataAvailable
            bProtocolValue = Commands.GetCommand_GetDataAvailable();
            ccomLayer.Write(bProtocolValue);
            //Reads Data
            bProtocolValue = ccomLayer.ReadProtocollData();
            // A null answer falls back to the same default record as in the module read. Whether
            // tools are then reported as available depends on what Init sets for ToolsAvailable.
            if (bProtocolValue != null)
            {
                protocolData.CreateFields(bProtocolValue);
                typeData = protocolData.CreateClassItem(null);
                if (typeData == null || !(typeData is ProtocollDataAvailable))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading ProtDataAvailable");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "OK: Read Protocol Data!");
                printerData.ProtDataAvailable = (ProtocollDataAvailable)typeData;
            }
            else
            {
                // The receive buffer is cleared so leftover bytes from the failed data-available
                // read are not taken as part of the tools answer.
                ccomLayer.CleanRX();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Reading Tools...");
                printerData.ProtDataAvailable.Init();
                printerData.ProtDataAvailable.SetupDataAvailable = true;
                printerData.ProtDataAvailable.SetupDataToSave = true;
            }
            // Without ToolsAvailable the tools command is never sent, and ERR_LOADTOOLS tells the
            // caller the feature is absent rather than that communication failed.
            if (printerData.ProtDataAvailable.ToolsAvailable == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Aborting: Tools Feature not available!");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADTOOLS);
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Tools Feature available!");
            // Cmd_CommandCAN and the tools request are written back to back, and only then is the
            // answer read. This keeps the same write-then-read order as every other exchange in
            // these methods.
            ccomLayer.Write(Commands.Cmd_CommandCAN);
            bProtocolValue = Commands.GetCommand_GetToolsSupported();
            ccomLayer.Write(bProtocolValue);

            //Read ToolData
            bProtocolValue = ccomLayer.ReadProtocollData();
            if (bProtocolValue == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading procol data");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            protocolData.CreateFields(bProtocolValue);
            if (protocolData.CheckAnswer())
            {
                protocolData.CheckAnswer(ref prnError);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR(protocol): " + prnError);
                ccomLayer.Close();
                throw new PrinterSetException(prnError);
            }
            classData = protocolData.CreateClassItem(null);
            // The tools answer must parse into a ToolsData object, so a raw byte array here fails
            // with ERR_PACKAGE.
            if (classData == null || !(classData is ToolsData))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR: reading ToolData");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "OK: Read Tools!");
            // The parsed object is assigned directly with no copy, unlike the module+font bytes.
            // It replaces any ToolsData already held in printerData.
            printerData.ToolsData = (ToolsData)classData;
            // No reset is sent on this path, whatever ResetPrinterAfterOP says; the port is simply
            // closed after a successful read.
            ccomLayer.Close();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Comm-Port closed!");
        }
    }
}
