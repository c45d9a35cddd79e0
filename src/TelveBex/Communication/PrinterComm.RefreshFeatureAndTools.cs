/*
 * Talks to a connected printer through a CommLayer as a chain of request and answer exchanges.
 * Each exchange runs as a numbered step inside a while/switch loop: every step sets nextStep and
 * the loop comes back into the switch. Both public methods first open the connection, do the
 * handshake and fetch the protocol version, which they store in printerData.ProtVersion. One
 * method then reads the supported and the active optional-feature words and returns what they have
 * in common. The other checks that the tools service exists and lists the requested tool, then
 * runs the tool and can reset the printer afterwards. Every error a step detects logs, closes the
 * port and throws a PrinterSetException.
 */
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using Custom.Tools.APIProxy;
using TelveBex.Models.OptFeatItems;
using Custom.Tools.APIProxy.Message;
using TelveBex.Models.ModuleItems;
using TelveBex.Views;
using TelveBex.Windows;
using TelveBex.Communication;
using PrinterUpgrade;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        /// <summary>
        /// Refresh only the optional features
        /// </summary>
        public object ExecRefreshOptionalFeatureOnPrinter(CommLayer ccomLayer, PrinterData printerData, Window mainw, WaitingWindow ww, CommPortSettings commPortSettings)
        {
            // Holds the supported-features answer from step 11 until step 16 combines it with the
            // status answer, because the shared item variable is overwritten in between.
            OptFeatData optFeatData = null;
            OptFeatDataStatus optFeatDataStatus;
            uint[] retOptFeatData;
            Byte[] getCommandValue, answerSeq;
            ProtocollFields pFields = new ProtocollFields();
            // Holds whichever decoded item the latest answer produced: protocol version, supported
            // features or feature status. Each step checks its runtime type before it is cast.
            object itemProtocolVersion = null;
            // Stays ERR_NO unless the ref overload of CheckAnswer writes the printer's error code
            // into it in an error step.
            PrinterSetException.PrinterSetError err = PrinterSetException.PrinterSetError.ERR_NO;
            // The loop has no exit condition, so the method leaves only by the return in step 16
            // or by a throw.
            int nextStep;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Start");
            // Both arguments are passed by ref, so the call can hand back the comm layer and port
            // settings it connected with. On failure nothing is open, so no Close is needed before
            // throwing.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Timeout! Could not find printer on any interface.");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // Every run starts at the handshake, whatever state a previous call left.
            nextStep = 0;
            while(true)
            {
                switch (nextStep)
                {
                    //get protocol Version
                    case 0:
                        // The handshake fills printerData by ref. A false result stops everything
                        // with ERR_PRNNOTFOUND even though a connection was opened just before.
                        if (!ccomLayer.HandshakeCommunication(ref printerData))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error opening port");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                        }

                        getCommandValue = Commands.GetCommand_GetProtocolVersion();
                        ccomLayer.Write(getCommandValue);
                        // The version request waits for GETPROTOCOLVERSION_TIMEOUT, while the
                        // later reads in this method use the parameterless overload.
                        answerSeq = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
                        //varify answer
                        if (answerSeq == null)
                        {
                            // A null answer means no usable frame arrived, and it is reported as
                            // an unsupported protocol rather than a missing printer.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Connected printer does not support needed commands");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        //disassemble
                        pFields.CreateFields(answerSeq);
                        //evaluate
                        if (pFields.CheckAnswer())
                        {
                            // A true CheckAnswer means the printer answered with an error status,
                            // so step 1 turns it into an exception. False means a regular answer,
                            // which step 2 decodes.
                            nextStep = 1;
                        }
                        else
                        {
                            nextStep = 2;
                        }
                        break;

                    case 1:
                        // The ref overload copies the printer's error code into err, so the
                        // exception carries the printer's own reason and not a generic one.
                        pFields.CheckAnswer(ref err);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "AnswerContent: " + err);
                        ccomLayer.Close();
                        throw new PrinterSetException(err);

                    case 2:
                        // Decodes the split fields into a typed object. Null means the fields
                        // matched no known answer type.
                        itemProtocolVersion = pFields.CreateClassItem(null);
                        if (itemProtocolVersion == null)
                        {
                            nextStep = 4;
                        }
                        else
                        {
                            nextStep = 3;
                        }
                        break;
                    case 3:
                        // Guards the cast in step 5. Any other answer type is treated as a wrong
                        // package, just like a null result.
                        if (itemProtocolVersion is ProtocollVersion)
                        {
                            nextStep = 5;
                        }
                        else //ready way :)
                        {
                            nextStep = 4;
                        }
                        break;
                    case 4:
                        // Reached from step 2 for a null item and from step 3 for an item of the
                        // wrong type.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer sent wrong package-");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);

                    //get opt features
                    case 5:
                        // Kept on the shared printerData, so the caller can use the version after
                        // this method returns.
                        printerData.ProtVersion = (ProtocollVersion)itemProtocolVersion;

                        //clear Can buffer
                        ccomLayer.Write(Commands.Cmd_CommandCAN);

                        // The request is written here, but its answer is read in step 6. The pair
                        // stays matched because step 5 always goes straight to step 6.
                        getCommandValue = Commands.GetCommand_GetOptionalFeaturesSupported();
                        ccomLayer.Write(getCommandValue);
                        nextStep = 6;
                        break;
                    case 6:
                        //call function to read byte stream
                        answerSeq = ccomLayer.ReadProtocollData();
                        //varify answer
                        if (answerSeq == null)
                        {
                            // Same handling as the version read: with no answer frame, the printer
                            // is taken not to know this command.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Connected printer does not support needed commands");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        //disassemble
                        pFields.CreateFields(answerSeq);
                        //evaluate
                        if (pFields.CheckAnswer())
                        {
                            // As in step 0, true means an error answer and false means data to
                            // decode in step 8.
                            nextStep = 7;
                        }
                        else
                        {
                            nextStep = 8;
                        }
                        break;
                    case 7:
                        // The printer's rejection of the supported-features request ends the run
                        // with the printer's own error code.
                        pFields.CheckAnswer(ref err);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "AnswerContent: " + err);
                        ccomLayer.Close();
                        throw new PrinterSetException(err);

                    case 8:
                        // The item variable is reused. This time it must decode to OptFeatData.
                        itemProtocolVersion = pFields.CreateClassItem(null);
                        if (itemProtocolVersion == null)
                        {
                            nextStep = 10;
                        }
                        else
                        {
                            nextStep = 9;
                        }
                        break;
                    case 9:
                        // Only an OptFeatData answer reaches step 11. A different decoded type
                        // falls to the wrong-package step.
                        if (itemProtocolVersion is OptFeatData)
                        {
                            nextStep = 11;
                        }
                        else  //ready way :)
                        {
                            nextStep = 10;
                        }
                        break;
                    case 10:
                        // Reached from step 8 for a null item and from step 9 for a mistyped one.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer sent wrong package.");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);

                    //summarize opt features
                    case 11:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Optional features supported received");
                        // Copied out here because the status answer below overwrites
                        // itemProtocolVersion.
                        optFeatData = (OptFeatData)itemProtocolVersion;

                        //get opt features status
                        ccomLayer.Write(Commands.Cmd_CommandCAN);
                        // Unlike the supported request, the status request is written and read in
                        // the same step.
                        getCommandValue = Commands.GetCommand_GetOptionalFeaturesStatus();
                        ccomLayer.Write(getCommandValue);
                        // Uses the default read timeout, not the protocol-version one.
                        answerSeq = ccomLayer.ReadProtocollData();
                        if (answerSeq == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Connected printer does not support needed commands");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        //disassemble
                        pFields.CreateFields(answerSeq);
                        //evaluate
                        if (pFields.CheckAnswer())
                        {
                            // True again means an error answer, handled in step 12. False means
                            // data, decoded in step 13.
                            nextStep = 12;
                        }
                        else
                        {
                            nextStep = 13;
                        }
                        break;

                    case 12:
                        // A rejected status request ends the run with the printer's error code.
                        pFields.CheckAnswer(ref err);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "AnswerContent: " + err);
                        ccomLayer.Close();
                        throw new PrinterSetException(err);

                    case 13:
                        // The status answer must decode to OptFeatDataStatus for the result to be
                        // computed.
                        itemProtocolVersion = pFields.CreateClassItem(null);
                        if (itemProtocolVersion == null)
                        {
                            nextStep = 15;
                        }
                        else
                        {
                            nextStep = 14;
                        }
                        break;
                    case 14:
                        // The cast in step 16 relies on this check. Null or another type ends in
                        // step 15.
                        if (itemProtocolVersion is OptFeatDataStatus)
                        {
                            nextStep = 16;
                        }
                        else //ready way :)
                        {
                            nextStep = 15;
                        }
                        break;
                    case 15:
                        // Reached for a null item from step 13 or a mistyped item from step 14.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer sent wrong package");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);

                    //evaluate opt features
                    case 16:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Optional features status received");
                        // From here on, both answers are held in typed locals and no more printer
                        // reads follow.
                        optFeatDataStatus = (OptFeatDataStatus)itemProtocolVersion;

                        //compare, select supported
                        retOptFeatData = new uint[2];
                        
                        // (apply optfeatdata.OptFeat* only as these are the necesserry things, this also ensures backward compatibility)
                        retOptFeatData[0] = optFeatDataStatus.OptFeatStatus1 & optFeatData.OptFeat1;
                        // Each word is a bitmask, and a bit survives only when the printer both
                        // supports the feature and reports it active. For example, supported 0x0B
                        // (bits 0, 1 and 3) and status 0x06 (bits 1 and 2) give 0x02, so only bit
                        // 1 is returned. A status bit missing from the supported word is dropped.
                        retOptFeatData[1] = optFeatDataStatus.OptFeatStatus2 & optFeatData.OptFeat2;

                        // Closed before returning, because the caller gets only the array and no
                        // open connection.
                        ccomLayer.Close();
                        
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Optional features refreshed");
                        // Returned as object. The value is always a two-element uint array: the
                        // first word pairs OptFeatStatus1 with OptFeat1, the second pairs
                        // OptFeatStatus2 with OptFeat2.
                        return retOptFeatData;
                }//switch
            }//while
        }//ExecRefreshOptionalFeatureOnPrinter

        /// <summary>
        /// Execute a printer's tool (calibration etc.)
        /// </summary>
        public object PrnComExecToolOnPrinter(CommLayer ccomLayer, PrinterData printerData, uint toolNum, uint toolID, CommPortSettings commPortSettings, int valueToolTimeout, object[] objArray, bool writeOnlyDifference = false)
        {
            // Holds the latest decoded item in turn: protocol version, data availability, then the
            // tools list. Each is type-checked before use.
            object itemProtocolVersion = null;
            Byte[] getCommandValue, answerSeq;
            ProtocollFields pFields = new ProtocollFields();
            // Stays null unless step 22 stores the decoded tool answer. That answer can itself be
            // null, because step 22 does no type check.
            object returnObj = null;
            PrinterSetException.PrinterSetError err = PrinterSetException.PrinterSetError.ERR_NO;
            // The steps run 0 to 18, then 20 to 22, optionally 23, and finally 19. Step 19 is the
            // single normal exit and closes the port.
            int nextStep;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Start");
            // Same connection opening as the feature refresh. Failure throws before anything needs
            // closing.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Timeout! Could not find printer on any interface.");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }


            nextStep = 0;
            while (true)
            {
                switch (nextStep)
                {
                    //get protocol Version
                    case 0:
                        // The handshake fills printerData. A failure ends the run before any
                        // command is sent.
                        if (!ccomLayer.HandshakeCommunication(ref printerData))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error opening port");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                        }

                        getCommandValue = Commands.GetCommand_GetProtocolVersion();
                        ccomLayer.Write(getCommandValue);
                        // The version answer gets its own timeout constant, while the tool answer
                        // later uses the caller's timeout.
                        answerSeq = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
                        //varify answer
                        if (answerSeq == null)
                        {
                            // No framed answer to the version request is reported as an
                            // unsupported protocol.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Connected printer does not support needed commands");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        //disassemble
                        pFields.CreateFields(answerSeq);
                        //evaluate
                        if (pFields.CheckAnswer())
                        {
                            // True means the printer sent an error status, handled in step 1.
                            // False sends the answer to decoding in step 2.
                            nextStep = 1;
                        }
                        else
                        {
                            nextStep = 2;
                        }
                        break;

                    case 1:
                        // The printer's own error code becomes the exception's error.
                        pFields.CheckAnswer(ref err);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "AnswerContent: " + err);
                        ccomLayer.Close();
                        throw new PrinterSetException(err);

                    case 2:
                        // Decodes the version answer. Null means no known answer type matched.
                        itemProtocolVersion = pFields.CreateClassItem(null);
                        if (itemProtocolVersion == null)
                        {
                            nextStep = 4;
                        }
                        else
                        {
                            nextStep = 3;
                        }
                        break;
                    case 3:
                        // Only a ProtocollVersion may reach step 5, where it is cast without a
                        // further check.
                        if (itemProtocolVersion is ProtocollVersion)
                        {
                            nextStep = 5;
                        }
                        else //ready way :)
                        {
                            nextStep = 4;
                        }
                        break;
                    case 4:
                        // Common exit for a version answer that is null or of the wrong type.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer sent wrong package-");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);

                    //check if tool is supported
                    case 5:
                        // Must be stored before step 20, which builds the tool command from
                        // printerData.ProtVersion.
                        printerData.ProtVersion = (ProtocollVersion)itemProtocolVersion;

                        //clear Can buffer
                        ccomLayer.Write(Commands.Cmd_CommandCAN);

                        //check if tools are available
                        ccomLayer.Write(Commands.Cmd_CommandDataAvailable);

                        // The availability query written in step 5 is read back in step 6, which
                        // always follows it directly.
                        nextStep = 6;
                        break;
                    case 6:
                        //call function to read byte stream
                        answerSeq = ccomLayer.ReadProtocollData();
                        if (answerSeq == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Connected printer does not support needed commands");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        //disassemble
                        pFields.CreateFields(answerSeq);
                        //evaluate
                        if (pFields.CheckAnswer())
                        {
                            // True means an error answer to the availability query. False means
                            // data, decoded in step 8.
                            nextStep = 7;
                        }
                        else
                        {
                            nextStep = 8;
                        }
                        break;
                    case 7:
                        // The printer's rejection of the availability query ends the run with its
                        // error code.
                        pFields.CheckAnswer(ref err);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "AnswerContent: " + err);
                        ccomLayer.Close();
                        throw new PrinterSetException(err);

                    case 8:
                        // This answer must decode to ProtocollDataAvailable to carry the
                        // ToolsAvailable flag.
                        itemProtocolVersion = pFields.CreateClassItem(null);
                        if (itemProtocolVersion == null)
                        {
                            nextStep = 10;
                        }
                        else
                        {
                            nextStep = 9;
                        }
                        break;
                    case 9:
                        // The type check guards the as-cast in step 11, which would otherwise
                        // yield null.
                        if (itemProtocolVersion is ProtocollDataAvailable)
                        {
                            nextStep = 11;
                        }
                        else  //ready way :)
                        {
                            nextStep = 10;
                        }
                        break;
                    case 10:
                        // Reached for an availability answer that is null or of another type.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer sent wrong package");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);

                    case 11:
                        // When ToolsAvailable is false, the tool list is never requested and the
                        // run ends in step 13.
                        if ((itemProtocolVersion as ProtocollDataAvailable).ToolsAvailable == false)
                        {
                            nextStep = 13;
                        }
                        else
                        {
                            nextStep = 12;
                        }
                        break;
                    case 12:
                        //call function to read byte stream
                        ccomLayer.Write(Commands.Cmd_CommandToolsSupported);
                        // The tools-supported query is written and read in the same step, so no
                        // other step runs between request and answer.
                        answerSeq = ccomLayer.ReadProtocollData();
                        if (answerSeq == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Connected printer does not support needed commands");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        //disassemble
                        pFields.CreateFields(answerSeq);
                        //evaluate
                        if (pFields.CheckAnswer())
                        {
                            // True means the printer rejected the tools-supported query (step 14).
                            // False means a list to decode (step 15).
                            nextStep = 14;
                        }
                        else
                        {
                            nextStep = 15;
                        }
                        break;

                    case 13:
                        // ERR_TOOLSNOTAVAILABLE means the service is missing altogether. A missing
                        // single tool instead raises ERR_TOOLSNOTSUPPORTED in step 18.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Service/tools are not available on printer");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_TOOLSNOTAVAILABLE);

                    case 14:
                        // The printer's error code for the tools query becomes the exception's
                        // error.
                        pFields.CheckAnswer(ref err);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "AnswerContent: " + err);
                        ccomLayer.Close();
                        throw new PrinterSetException(err);

                    case 15:
                        // The answer must decode to ToolsData, the list that is checked against
                        // toolNum and toolID.
                        itemProtocolVersion = pFields.CreateClassItem(null);
                        if (itemProtocolVersion == null)
                        {
                            nextStep = 17;
                        }
                        else
                        {
                            nextStep = 16;
                        }
                        break;
                    case 16:
                        // A null item or another type ends in step 17. Only ToolsData reaches the
                        // check in step 18.
                        if (itemProtocolVersion is ToolsData)
                        {
                            nextStep = 18;
                        }
                        else  //ready way :)
                        {
                            nextStep = 17;
                        }
                        break;
                    case 17:
                        // Common exit for a tools answer that is null or of the wrong type.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer sent wrong package");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);

                    case 18:
                        //check if tool is supported
                        if ((itemProtocolVersion as ToolsData).IsToolSupported(toolNum, toolID))
                        {
                            // Only a toolNum and toolID pair listed by the printer moves on to
                            // step 20. Nothing has been run on the printer yet at this point.
                            nextStep = 20;
                        }
                        else
                        {
                            // An unlisted tool ends the run with ERR_TOOLSNOTSUPPORTED before any
                            // execute command is written.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Tool not supported " + "!!!Quit without executing the tool!!!");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_TOOLSNOTSUPPORTED);
                        }
                        break;

                    //prepare tool
                    case 20:
                        // The execute command is built from the stored protocol version, the tool
                        // number and ID, and the caller's objArray parameters.
                        getCommandValue = Commands.GetCommand_ExecTool(printerData.ProtVersion, toolNum, toolID, objArray);
                        ccomLayer.Write(getCommandValue);
                        //call function to read byte stream
                        answerSeq = ccomLayer.ReadProtocollData(valueToolTimeout);
                        // The read waits valueToolTimeout from the caller instead of a fixed
                        // value. A missing answer here raises ERR_EXECTOOL rather than
                        // ERR_PROTNOTSUP.
                        if (answerSeq == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Connected printer does not support needed commands");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_EXECTOOL);
                        }
                        //disassemble
                        pFields.CreateFields(answerSeq);
                        //evaluate
                        if (pFields.CheckAnswer())
                        {
                            // True means the printer reported an error for the tool run (step 21).
                            // False means a result to decode (step 22).
                            nextStep = 21;
                        }
                        else
                        {
                            nextStep = 22;
                        }
                        break;
                    case 21:
                        // A failed tool run ends with the printer's own error code, and no reset
                        // is sent.
                        pFields.CheckAnswer(ref err);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "AnswerContent: " + err);
                        ccomLayer.Close();
                        throw new PrinterSetException(err);

                    //if tool is printer-command, the answer is a parameter string
                    case 22:
                        // Whatever CreateClassItem returns, including null, becomes the method's
                        // result without a type check.
                        returnObj = pFields.CreateClassItem(null);
                        // The global ResetPrinterAfterOP flag decides whether a reset command goes
                        // out before the port closes.
                        if (CommandLineVars.ResetPrinterAfterOP == true)
                        {
                            nextStep = 23;
                        }
                        else
                        {
                            nextStep = 19;
                        }
                        break;

                    //reset printer
                    case 23:
                        // The reset is written without reading any answer, and step 19 then closes
                        // the port.
                        ccomLayer.Write(Commands.GetCommand_PrnReset());
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Printer required a reset...");
                        nextStep = 19;
                        break;

                    case 19:
                        // Both the reset path and the no-reset path end here, so the port is
                        // closed exactly once on success.
                        ccomLayer.Close();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Printer command executed. Communication closed");
                        // The caller receives the decoded tool answer as a plain object and must
                        // cast it to the type it expects.
                        return returnObj;
                }//switch
            }//while
        }
    }
}
