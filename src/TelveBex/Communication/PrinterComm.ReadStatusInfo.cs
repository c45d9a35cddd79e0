/*
 * Reads a receipt printer's state in a fixed order: open the port, handshake, then query the
 * protocol version, the data-available flags, the general status and the extended status. Each
 * query follows the same pattern: write a command, read a reply frame, parse it into the shared
 * ProtocollFields, check whether the printer answered with an error, then convert the frame to a
 * typed item and check its runtime type. Parsed items are stored into the caller's PrinterData as
 * they arrive, so anything stored before a failure stays there. After the port is open, every
 * failure closes the port, logs a message and throws a PrinterSetException; success also closes
 * it.
 */
using TelveBex;
using TelveBex.Models;
using TelveBex.Models.StatusItems;
using PrinterUpgrade;

namespace TelveBex.Communication
{
  public partial class PrinterComm
  {
    /// <summary>
    /// Fills printerData in place through ref. It returns nothing and reports failure only by
    /// exception; commPortSettings is passed on by ref to OpenPrinterConnection.
    /// </summary>
    public void PrnCom_ReadStatusInfo(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings)
    {
      byte[] frameData = null;
      // One ProtocollFields instance is reused for every reply; CreateFields is called again for
      // each new frame before it is read.
      ProtocollFields protFields = new ProtocollFields();
      // Starts as ERR_NO and is overwritten by CheckAnswer(ref ...) only when a reply reports an
      // error, so the thrown code is the printer's own.
      PrinterSetException.PrinterSetError setupDataError = PrinterSetException.PrinterSetError.ERR_NO;
      object itemObject;
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Call -- Printer Communication READ --");
      // If opening fails, the method throws ERR_PRNNOTFOUND without calling Close; the later
      // failure paths all close first.
      if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer connection failed");
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
      }
      if (!ccomLayer.HandshakeCommunication(ref printerData))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Printer not found at port");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
      }
      byte[] commandGetProtocolVersion = Commands.GetCommand_GetProtocolVersion();
      ccomLayer.Write(commandGetProtocolVersion);
      // Only this read passes an explicit timeout constant; the later reads use the parameterless
      // ReadProtocollData.
      frameData = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
      if (frameData == null)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Protocol Version failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
      }
      protFields.CreateFields(frameData);
      // A true result marks an error answer. The ref overload then extracts the error code that is
      // logged and thrown.
      if (protFields.CheckAnswer())
      {
        protFields.CheckAnswer(ref setupDataError);
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Protocol Version Error: " + (object) setupDataError);
        ccomLayer.Close();
        throw new PrinterSetException(setupDataError);
      }
      // The null argument is cast to ProtocollVersion, which fixes the overload at compile time.
      // The same call later yields ProtocollDataAvailable and status items, so the frame decides
      // the result type, and that type is checked with is below.
      itemObject = protFields.CreateClassItem((ProtocollVersion) null);
      if (itemObject == null)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Protocol Version failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
      }
      if (!(itemObject is ProtocollVersion))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Protocol Version failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
      }
      printerData.ProtVersion = (ProtocollVersion) itemObject;
      // CAN is written after each accepted reply, before the next query command.
      ccomLayer.Write(Commands.Cmd_CommandCAN);
      // Resets the flags before querying, so values from an earlier read don't survive if this
      // query goes the fallback way.
      printerData.ProtDataAvailable.Init();
      byte[] commandGetDataAvailable = Commands.GetCommand_GetDataAvailable();
      ccomLayer.Write(commandGetDataAvailable);
      // A missing reply here is not fatal, unlike the other queries. The receive buffer is
      // cleaned, the flags are reset, and setup data is marked as available and to be saved. This
      // branch skips CheckAnswer.
      frameData = ccomLayer.ReadProtocollData();
      if (frameData == null)
      {
        ccomLayer.CleanRX();
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Call Printer ReadStatusInfo");
        printerData.ProtDataAvailable.Init();
        printerData.ProtDataAvailable.SetupDataAvailable = true;
        printerData.ProtDataAvailable.SetupDataToSave = true;
      }
      else
      {
        // No CheckAnswer runs on this reply; an error answer shows up only as a null or wrongly
        // typed item.
        protFields.CreateFields(frameData);
        itemObject = protFields.CreateClassItem((ProtocollVersion) null);
        if (itemObject == null)
        {
          StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Data Available failed");
          ccomLayer.Close();
          throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
        }
        if (!(itemObject is ProtocollDataAvailable))
        {
          StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Data Available failed");
          ccomLayer.Close();
          throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
        }
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Get Data Available OK");
        printerData.ProtDataAvailable = (ProtocollDataAvailable) itemObject;
      }
      // Applies to both branches above. In the fallback branch, the outcome depends on what Init
      // leaves in StatusPrinterAvailable, since only the two setup flags are set explicitly.
      if (!printerData.ProtDataAvailable.StatusPrinterAvailable)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Status Info not available");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADSTATUSINFO);
      }
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Call Printer GeneralStatus");
      ccomLayer.Write(Commands.Cmd_CommandCAN);
      byte[] statusInfoGeneric = Commands.GetCommand_GetGenStatusInfo();
      ccomLayer.Write(statusInfoGeneric);
      // A missing status frame is reported as ERR_PROTNOTSUP, the same code used for a missing
      // protocol version reply.
      frameData = ccomLayer.ReadProtocollData();
      if (frameData == null)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Status Info failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
      }
      protFields.CreateFields(frameData);
      if (protFields.CheckAnswer())
      {
        protFields.CheckAnswer(ref setupDataError);
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Protocol Version Error: " + (object) setupDataError);
        ccomLayer.Close();
        throw new PrinterSetException(setupDataError);
      }
      itemObject = protFields.CreateClassItem((ProtocollVersion) null);
      if (itemObject == null)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Status Info failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
      }
      if (!(itemObject is StatusInfoGenData))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Status Info failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
      }
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Get Status Generic OK");
      // Stored only after the type check passes, so StatusInfoGeneric never receives an item of
      // another type.
      printerData.StatusInfoGeneric = (StatusInfoGenData) itemObject;
      ccomLayer.Write(Commands.Cmd_CommandCAN);
      byte[] commandGetExtStatusInfo = Commands.GetCommand_GetExtStatusInfo();
      ccomLayer.Write(commandGetExtStatusInfo);
      // The extended status query repeats the general status pattern, but expects a
      // StatusInfoExtData item.
      frameData = ccomLayer.ReadProtocollData();
      if (frameData == null)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Status Info failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
      }
      protFields.CreateFields(frameData);
      if (protFields.CheckAnswer())
      {
        protFields.CheckAnswer(ref setupDataError);
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Protocol Version Error: " + (object) setupDataError);
        ccomLayer.Close();
        throw new PrinterSetException(setupDataError);
      }
      itemObject = protFields.CreateClassItem((ProtocollVersion) null);
      if (itemObject == null)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Status Info failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
      }
      if (!(itemObject is StatusInfoExtData))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get Status Info failed");
        ccomLayer.Close();
        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
      }
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Get Status Extended OK");
      printerData.StatusInfoExtended = (StatusInfoExtData) itemObject;
      // Reached only when all four queries succeed; by then ProtVersion, ProtDataAvailable,
      // StatusInfoGeneric and StatusInfoExtended have all been set.
      ccomLayer.Close();
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Call Printer OK");
    }
  }
}
