/*
 * Writes an edited configuration to a connected printer in one long session. It compares the
 * requested data with the printer's own setup, opens and handshakes the port, then asks the
 * printer for its protocol version and for the functions it offers. Every requested section is
 * checked against those functions before anything is written. Setup items, logos, advanced fonts
 * and blackmark template values are then sent in that order. Each command waits for its answer,
 * and a failing answer usually closes the port and throws a PrinterSetException. At the end the
 * printer is reset, and the per-item setup results are returned together with a flag that tells
 * whether anything was written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Properties;
using System.Threading;
using System.Text;
using TelveBex;
using Custom.Tools;
using TelveBex.Communication;
using TelveBex.Tools;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        //#####################################################################################

        public ResultWriteDataToPrinter PrnCom_WriteDataToPrinter(CommLayer ccomLayer, PrinterData printerData, ProtocollDataAvailable dataAvailable, CommPortSettings commPortSettings, bool writeOnlyDifference = false)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Start writing printer data.");
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Trying to get data from printer.");

            // Collects one result entry per setup item. Only the setup section adds entries; the
            // other sections either succeed or throw. WriteSomething is set just before the method
            // returns.
            ResultWriteDataToPrinter resultWriteDataToPrinter = new ResultWriteDataToPrinter();

            UTF8Encoding encoding = new UTF8Encoding();
            // Holds the functions the printer reports. Init gives it a known starting state, and
            // the get-available-data answer later replaces it as a whole.
            ProtocollDataAvailable lProtInfo = new ProtocollDataAvailable();
            // One parser is reused for every answer. CreateFields must run on the new buffer
            // before CheckAnswer or CreateClassItem, otherwise those calls would still see the
            // previous answer's fields.
            ProtocollFields lProtFields = new ProtocollFields();
            // Receives the printer's error code through CheckAnswer(ref lResult) whenever an
            // answer reports an error, and that code becomes the thrown exception.
            PrinterSetException.PrinterSetError lResult = PrinterSetException.PrinterSetError.ERR_NO;
            // Loop index shared by the setup, logo and font loops; each loop resets it in its own
            // header.
            int iCnt = 0;
            // Counts only setup items whose write the printer acknowledged without error; a
            // non-zero count is what triggers the set-all-values command.
            ulong iSetCnt = 0;
            // Becomes true as soon as any section has changed the printer; it decides whether the
            // reset is sent and what WriteSomething reports.
            bool bPrinterUpdated = false;

            #region first read Printer Config

            // Reset before the read so the capability flags do not carry anything from an earlier
            // state into this call.
            lProtInfo.Init();

            // this will be the printerset programs printer setup-data
            PrinterData psprinterData = new PrinterData();

            //read the actuall printer setup-data to psprinterData variable
            PrnCom_ReadSetupData(ccomLayer, ref psprinterData, ref commPortSettings, false);
            // Set through ref by IsThisPrinterCompatible, it later chooses between the strict
            // per-item setup loop and the simpler loop that aborts on the first failed write.
            bool lPrintHeadCompatible = false;
            // Compares the configuration being written with the setup just read from the printer.
            // A mismatch throws before the port is opened below, so Close is not called on this
            // path.
            if (printerData.IsThisPrinterCompatible(psprinterData, ref lPrintHeadCompatible) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "This printer is not compatible with this printer settings.");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, "Wrong printer settings");
            }

            #endregion

            #region check ports

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 4, 40854808, null));
            // Both arguments are passed by ref, so the open may replace ccomLayer or update
            // commPortSettings; every later call uses the values it leaves behind.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126773, null, 4));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // The handshake also fills printerData through ref. From here on every failure closes
            // the port before throwing, so no path leaves it open.
            if (!ccomLayer.HandshakeCommunication(ref printerData))
            {
                // No response found
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No response found");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }
            
            #endregion

            #region check Protocol Version

            byte[] readBuf;

            // write cmd get version
            var cmd = Commands.GetCommand_GetProtocolVersion();
            // The protocol version is asked first, with its own timeout constant, because the
            // set-value, set-all and logo commands are built with the version stored below.
            ccomLayer.Write(cmd);
            // check answer
            readBuf = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (readBuf == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Get ProtocolVersion not answered");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            // get status from answer
            lProtFields.CreateFields(readBuf);
            // CheckAnswer() returns true when the answer reports an error. The overload taking ref
            // lResult then extracts the error code, and that code is rethrown as it stands.
            if (lProtFields.CheckAnswer())
            {
                lProtFields.CheckAnswer(ref lResult);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 4, 1108683209), lResult));
                ccomLayer.Close();
                throw new PrinterSetException(lResult);
            }
            // CreateClassItem builds a typed object from the parsed fields. A null result or an
            // object of another type means the reply was not the expected one, which becomes
            // ERR_PACKAGE.
            object protVersion = lProtFields.CreateClassItem();
            if (null == protVersion)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Wrong answer received for Get protocol version");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            if (!(protVersion is ProtocollVersion))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Wrong answer received for Get protocol version");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }

            // Stored on printerData because the later command builders take
            // printerData.ProtVersion; this assignment must stay ahead of them.
            printerData.ProtVersion = (ProtocollVersion)protVersion;

            #endregion

            // init system
            // write cmd CAN
            ccomLayer.Write(Commands.Cmd_CommandCAN);


            // write cmd get available data
            cmd = Commands.GetCommand_GetDataAvailable();
            // A CAN is sent just before this query. The reply decides which sections the printer
            // can accept.
            ccomLayer.Write(cmd);

            // check answer
            readBuf = ccomLayer.ReadProtocollData();
            // A missing reply is not fatal. CleanRX drops any partial input, and the capabilities
            // are rebuilt with only the setup flags forced true. Setup writing can therefore still
            // go ahead, while logo, font and blackmark flags keep whatever Init sets.
            if (readBuf == null)
            {
                ccomLayer.CleanRX();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Get available data not answered");

                // in case we have to update the setupData too
                lProtInfo.Init();
                lProtInfo.SetupDataAvailable = true;
                lProtInfo.SetupDataToSave = true;
            }
            else
            {
                // get status from answer
                lProtFields.CreateFields(readBuf);
                protVersion = lProtFields.CreateClassItem();
                if (null == protVersion)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Wrong answer received for Get available data");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                if (!(protVersion is ProtocollDataAvailable))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Wrong answer received for Get available data");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(3, 'O', 11, 1812914737));
                // Replaces the whole capability object with the printer's reply, so every flag
                // below comes from the printer.
                lProtInfo = (ProtocollDataAvailable)protVersion;
            }


            // check data available
            if (dataAvailable.SetupDataToSave)
            {
                // for safety check for setup data available
                if (!lProtInfo.SetupDataAvailable)
                {
                    // These capability checks all run before any data command is sent. A requested
                    // section that the printer lacks therefore aborts the transfer with nothing
                    // changed on the printer.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Function to write setup data not available");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, "Function for setup data not present in this printer");
                }
            }
            if (dataAvailable.LogoDataToSave)
            {
                // for safety check for logo data available
                if (!lProtInfo.LogoDataAvailable)
                {
                    // With ForceSetIDs a missing logo function only produces a log entry and the
                    // run continues. The logo section further down still requires bit 2 of
                    // lProtInfo.DataAvailable before it writes anything.
                    if (CommandLineVars.ForceSetIDs)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, App.DecryptString(2, '\u00FD', 4, 1812914862));
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Function to write logo data not available");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, "Function for logo data not present in this printer");
                    }
                }
            }
            if (dataAvailable.AFontsDataToSave)
            {
                // for safety check for afonts data available
                if (!lProtInfo.AFontsDataAvailable)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Function to write advanced fonts data not available");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, "Function for advanced fonts data not present in this printer");
                }
            }
            if (dataAvailable.BlackmarkIntToSave)
            {
                // for safety check for blackmark int data available
                if (!lProtInfo.BlackmarkIntAvailable)
                {
                    // The blackmark check follows the same pattern as the setup and font checks:
                    // log, close, throw ERR_PRNNOTCOMPATIBLE.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689605671, 8, 8L));
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, "Function for blackmark interactive data not present in this printer");
                }
            }


            #region setup data (if to save)

            // check if we have setup data to save
            if (dataAvailable.SetupDataToSave && (printerData.WindowTabsStatus.TabStatus_PrinterSetup & 8) == 0)
            {
                // clean input buffer
                ccomLayer.Write(Commands.Cmd_CommandCAN);

                // The setup section runs only when SetupDataToSave is set and the value 8 is clear
                // in TabStatus_PrinterSetup. A compatible print head gets the strict loop, where
                // each failed check or write is recorded as a result and the loop moves on.
                // Otherwise the loop below is used, which throws on the first write that fails.
                if (lPrintHeadCompatible)
                {
                    // set expected printer setup-data (from the windows data in the comboboxes) to printer...
                    // foreach available setup item...
                    for (iCnt = 0; iCnt < printerData.SetupItems.Length; iCnt++)
                    {
                        SetupItemType sit = printerData.SetupItems[iCnt];

                        // Read-only parameters are never sent in this loop. They are reported as
                        // READONLY_PARAM so the result list still has an entry for every item.
                        if (sit.IsReadOnlyParam())
                        {
                            //If we try to write a read only Param we log this as error!
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.READONLY_PARAM));
                            continue;
                        }

                        // Linear search for the printer's item that Equals the configured one.
                        // After the break, iCntPrinter is the index that the type, value and
                        // same-value checks below use.
                        bool lFound = false;
                        int iCntPrinter;
                        // check if the selected id is available in printer..
                        for (iCntPrinter = 0; iCntPrinter < psprinterData.SetupItems.Length; iCntPrinter++)
                        {
                            if (sit.Equals(psprinterData.SetupItems[iCntPrinter]))
                            {
                                lFound = true;
                                break;
                            }
                        }

                        // The printer has no item matching this ID, so nothing is sent for it and
                        // ID_NOT_FOUND is recorded.
                        if (!lFound)
                        {
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.ID_NOT_FOUND));
                            continue;
                        }

                        // the typs must be the same...
                        if (sit.GetType() != psprinterData.SetupItems[iCntPrinter].GetType())
                        {
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.ID_TYPE_WRONG));
                            continue;
                        }

                        var value_is_convertet = "";
                        // ValueIsCompatible may fill value_is_convertet. That text goes into the
                        // VALUE_NOT_COMPATIBLE result so the report shows the value that was
                        // rejected.
                        if (!sit.ValueIsCompatible(psprinterData.SetupItems[iCntPrinter], ref value_is_convertet)) // allow some convertation
                        {
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, value_is_convertet, ResultWriteDataToPrinter.ResultType.VALUE_NOT_COMPATIBLE));
                            continue;
                        }

                        // check if the value is the same
                        if (sit.SameValue(psprinterData.SetupItems[iCntPrinter]))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("SKIPPING writing of setup item id {0} since it is already equals on the printer", sit.Id));

                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.SAME_VALUE));
                            continue;
                        }

                        // get the newest UIValue
                        string stIDValue = sit.UIValue();

                        // writing data
                        cmd = Commands.GetCommand_SetIDValue(printerData.ProtVersion, sit.Id,
                                                             stIDValue);
                        // Each set command is written and its answer read before the next item, so
                        // the printer is never sent several values without reply.
                        ccomLayer.Write(cmd);

                        // check answer
                        if ((readBuf = ccomLayer.ReadProtocollData()) == null)
                        {
                            // In this loop a missing answer is only recorded as CMD_SET_NO_ANSWER.
                            // The port stays open and the next item is tried.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Answer from printer, will skip SAVE ...");
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.CMD_SET_NO_ANSWER));
                            continue;
                        }

                        // get status from answer
                        lProtFields.CreateFields(readBuf);
                        if (lProtFields.CheckAnswer())
                        {
                            lProtFields.CheckAnswer(ref lResult);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 3, 1108683214), lResult));
                            // An error answer is recorded with CMD_SET_ANSWER_ERROR instead of
                            // throwing; the printer's code in lResult goes only to the log.
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.CMD_SET_ANSWER_ERROR));
                            continue;
                        }

                        // Counted only after an answer without error. For example, 10 items of
                        // which 7 match and 3 are acknowledged give iSetCnt = 3, and the commit
                        // below is sent.
                        iSetCnt++;
                        resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, SetDateTimeTag.DecodeNameString(2, 782121829, null, typeof(TelveBex.Windows.EthLocatorWindow)) + stIDValue, ResultWriteDataToPrinter.ResultType.SUCCESFULLY_SET));
                    }
                }
                else
                {
                    for (iCnt = 0; iCnt < printerData.SetupItems.Length; iCnt++)
                    {
                        SetupItemType sit = printerData.SetupItems[iCnt];

                        // In this loop read-only items are skipped only when writeOnlyDifference
                        // is true; otherwise they go through the same write path as the other
                        // items.
                        if (writeOnlyDifference && sit.IsReadOnlyParam())
                        {
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.READONLY_PARAM));
                            continue;
                        }

                        int iCntPrinter;
                        // check if the selected id is available in printer..
                        for (iCntPrinter = 0; iCntPrinter < psprinterData.SetupItems.Length; iCntPrinter++)
                        {
                            if (sit.Equals(psprinterData.SetupItems[iCntPrinter]))
                            {
                                break;
                            }
                        }

                        if (iCntPrinter == psprinterData.SetupItems.Length)
                        {
                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.ID_NOT_FOUND));
                            continue;
                        }

                        ulong lId = sit.Id;
                        // When FeatureFlags.FlagEight is set, items with a communication ID skip
                        // the same-value check: they are logged and then always written.
                        if (FeatureFlags.FlagEight && SetupItemType.IsCommunicationID(lId))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689605835, 4, 4L), sit.Id));
                        }
                        else if (sit.SameValue(psprinterData.SetupItems[iCntPrinter]))
                        {
                            // Equal values are skipped and reported as SAME_VALUE, just as in the
                            // strict loop.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("SKIPPING writing of setup item id {0} since it is already equals on the printer", sit.Id));

                            resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, ResultWriteDataToPrinter.ResultType.SAME_VALUE));
                            continue;
                        }

                        // get the newest UIValue
                        string stIDValue = sit.UIValue();

                        // writing data
                        cmd = Commands.GetCommand_SetIDValue(printerData.ProtVersion, sit.Id,
                                                             stIDValue);
                        ccomLayer.Write(cmd);

                        // check answer
                        if ((readBuf = ccomLayer.ReadProtocollData()) == null)
                        {
                            // Unlike the strict loop, a missing answer here ends the whole
                            // transfer with ERR_PROTNOTSUP after closing the port.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689605852, 0, 14L));
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }

                        // get status from answer
                        lProtFields.CreateFields(readBuf);
                        // An error answer also aborts here, rethrowing the printer's code. Items
                        // written before it stay written, but the commit at the end of the section
                        // is never sent.
                        if (lProtFields.CheckAnswer())
                        {
                            lProtFields.CheckAnswer(ref lResult);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 8, 1108683205), lResult));
                            ccomLayer.Close();
                            throw new PrinterSetException(lResult);
                        }

                        iSetCnt++;
                        resultWriteDataToPrinter.ItemsSetup.Add(new ResultWriteDataToPrinter.ResultItemSetup(sit.Description, sit.Id, SetDateTimeTag.DecodeNameString(5, 782121826, null, typeof(XamlGeneratedNamespace.GeneratedInternalTypeHelper)) + stIDValue, ResultWriteDataToPrinter.ResultType.SUCCESFULLY_SET));
                    }
                }

                // Logs the count of acknowledged writes against the total number of configured
                // items.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689605791, 3, 2L), iSetCnt, printerData.SetupItems.Length));

                // The per-item dump is built only when the logger threshold includes
                // CompletedState, so the foreach and the ToString calls are skipped at lower log
                // levels.
                if (StatusLogger.Threshold >= FileCleaner.CompletedState)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(6, 1734058575, null));
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, resultWriteDataToPrinter.GetResultItemSetupTitle());
                    foreach (ResultWriteDataToPrinter.ResultItemSetup itemSetup in resultWriteDataToPrinter.ItemsSetup)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, itemSetup.ToString());
                    }
                }

                // The commit command is sent only when at least one value was acknowledged. No
                // answer is read for it, and it is what marks the setup section as having updated
                // the printer.
                if (iSetCnt != 0)
                {
                    cmd = Commands.GetCommand_SetAllValuesOnPrinter(printerData.ProtVersion);
                    ccomLayer.Write(cmd);
                    bPrinterUpdated = true;
                }
            }

            #endregion

            #region logo data (if to save)

            // check if we have logo data to save
            if (dataAvailable.LogoDataToSave && (lProtInfo.DataAvailable & 2UL) != 0)
            {
                // Logos are written only when LogoDataToSave is set, bit 2 of
                // lProtInfo.DataAvailable is set, and the value 8 is clear in
                // TabStatus_PrinterLogos. Every logo is prepared and size-checked first. All logos
                // are then deleted on the printer and written again one by one.
                if ((printerData.WindowTabsStatus.TabStatus_PrinterLogos & 8) == 0)
                {
                    // totalLen is the byte size of the current logo and totalLenAct is the sum
                    // over logos with known slot info. lMaxTotalSize is the largest total limit,
                    // in units of 1024 bytes, found among those slots.
                    byte[] logoData = null;
                    ulong totalLen = 0;
                    ulong totalLenAct = 0;
                    ulong lMaxTotalSize = 0;

                    // clean input buffer
                    ccomLayer.Write(Commands.Cmd_CommandCAN);

                    // The payloads are collected first so that both size limits are checked before
                    // the delete command, and a logo that is too large leaves the printer's logos
                    // untouched.
                    var lLogoSendInfo = new List<LogoDataToSend>();

                    LogosInfo tmpLogosInfo = null;
                    // some preparetions
                    for (iCnt = 0; iCnt < printerData.LogoItems.Length; iCnt++)
                    {
                        // The Bitmap constructor makes a new bitmap from the item's image, so
                        // cropping and dithering below work on that copy and leave LogoImage as it
                        // is.
                        Bitmap tmpLogo = new Bitmap(printerData.LogoItems[iCnt].LogoImage);

                        try
                        {
                            // The slot info comes from the logo's position. An exception from the
                            // lookup leaves tmpLogosInfo without slot info for this logo.
                            tmpLogosInfo = printerData.LogosType.GetLogosInfoFromLogoPosition(iCnt);
                        }
                        catch (Exception)
                        {
                            tmpLogosInfo = null;
                        }

                        if (tmpLogosInfo != null)
                        {
                            // For a fixed-size slot the logo is always cropped to exactly the
                            // maximum size from the top-left corner, and the item's stored size is
                            // set to match.
                            if (tmpLogosInfo.MaxImageSizeFixed)
                            {
                                printerData.LogoItems[iCnt].LogoSizeX = tmpLogosInfo.MaxImageSizeX;
                                printerData.LogoItems[iCnt].LogoSizeY = tmpLogosInfo.MaxImageSizeY;

                                GenericGraphicTools.Crop(ref tmpLogo, 0, 0, tmpLogosInfo.MaxImageSizeX, tmpLogosInfo.MaxImageSizeY, tmpLogo.PixelFormat);
                            }
                            else if (tmpLogo.Width > tmpLogosInfo.MaxImageSizeX || tmpLogo.Height > tmpLogosInfo.MaxImageSizeY)
                            {
                                // For a variable-size slot each side is clamped on its own. For
                                // example, a 600x200 image with a 576x400 maximum is cropped to
                                // 576x200, and LogoSizeX/LogoSizeY become 576 and 200.
                                int minSz = tmpLogo.Width;

                                if (minSz > tmpLogosInfo.MaxImageSizeX)
                                    minSz = tmpLogosInfo.MaxImageSizeX;

                                var lLogoSizeY = tmpLogo.Height;

                                if (lLogoSizeY > tmpLogosInfo.MaxImageSizeY)
                                    lLogoSizeY = tmpLogosInfo.MaxImageSizeY;

                                printerData.LogoItems[iCnt].LogoSizeX = minSz;
                                printerData.LogoItems[iCnt].LogoSizeY = lLogoSizeY;

                                GenericGraphicTools.Crop(ref tmpLogo, 0, 0, minSz, lLogoSizeY, tmpLogo.PixelFormat);
                            }

                            // For a 1-bit slot the image is first dithered to black and white,
                            // then encoded as a BMP file or as RST depending on the item type. Any
                            // other bit depth takes the BMP path with argument 3 instead of 1.
                            if (tmpLogosInfo.NumBitColorSupported == 1)
                            {
                                GenericGraphicTools.ToBlackWhiteWithFloydSteimbergUnsafe(ref tmpLogo);

                                if (printerData.LogoItems[iCnt].Type == LogoItem.LogoType.BMP)
                                {
                                    logoData = GenericFunctions.GetBitmapBMPFile(tmpLogo, 1);
                                    totalLen = (ulong)logoData.Length;
                                }
                                else if (printerData.LogoItems[iCnt].Type == LogoItem.LogoType.RST)
                                {
                                    logoData = GenericFunctions.BitmapToRstByteArray(tmpLogo);
                                    totalLen = (ulong)logoData.Length;
                                }
                            }
                            else
                            {
                                logoData = GenericFunctions.GetBitmapBMPFile(tmpLogo, 3);
                                totalLen = (ulong)logoData.Length;
                            }

                            // A MaxSingleSize of zero means no per-logo check. Otherwise the limit
                            // is in units of 1024 bytes: 64 allows at most 65536 bytes, and a
                            // 70000-byte logo aborts with its 1-based position, file name and both
                            // sizes.
                            if (tmpLogosInfo.MaxSingleSize != 0)
                            {
                                if (totalLen > (ulong)tmpLogosInfo.MaxSingleSize * 1024)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(6, 1734062670, null));
                                    ccomLayer.Close();
                                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVELOGOSIZE,
                                        string.Format(ConsoleManager.DecodeText(1057315844, 5, null), iCnt + 1, printerData.LogoItems[iCnt].Filename, totalLen, tmpLogosInfo.MaxSingleSize * 1024));
                                }
                            }

                            // The total limit applied after the loop is the largest MaxTotalSize
                            // among the slots seen, not the limit of any one slot.
                            if ((ulong)tmpLogosInfo.MaxTotalSize > lMaxTotalSize)
                            {
                                lMaxTotalSize = (ulong)tmpLogosInfo.MaxTotalSize;
                            }

                            totalLenAct += totalLen;
                        }
                        else
                        {
                            // With no slot info the logo is sent uncropped as a 1-bit BMP file.
                            // Its size is not added to totalLenAct, so it escapes both size
                            // checks.
                            logoData = GenericFunctions.GetBitmapBMPFile(tmpLogo, 1);
                        }

                        LogoDataToSend tmpLogoDataLoSend = new LogoDataToSend();
                        tmpLogoDataLoSend.LogoID = printerData.LogoItems[iCnt].LogoId;
                        tmpLogoDataLoSend.LogoType = printerData.LogoItems[iCnt].Type;
                        tmpLogoDataLoSend.BMPBuffer = logoData;
                        tmpLogoDataLoSend.Filename = printerData.LogoItems[iCnt].Filename;

                        // On printers with external storage the file name gets one of two
                        // prefixes, chosen by whether the item's Storage is zero.
                        if (printerData.ProtDataAvailable.ExternalStorageAvailable)
                        {
                            if (printerData.LogoItems[iCnt].Storage == 0)
                            {
                                tmpLogoDataLoSend.Filename = GeneratedInternalTypeHelper.DecodeString(8, 1734060395, null) + tmpLogoDataLoSend.Filename;
                            }
                            else
                            {
                                tmpLogoDataLoSend.Filename = SetDateTimeTag.DecodeString(null, 5, 40861199, null) + tmpLogoDataLoSend.Filename;
                            }
                        }

                        // The size string has the form "576x200". It comes from
                        // LogoSizeX/LogoSizeY, which the cropping above may have changed and which
                        // otherwise keep their stored values.
                        tmpLogoDataLoSend.LogoImageSize = printerData.LogoItems[iCnt].LogoSizeX.ToString() + "x" + printerData.LogoItems[iCnt].LogoSizeY.ToString();

                        lLogoSendInfo.Add(tmpLogoDataLoSend);

                        tmpLogo.Dispose();
                    }

                    // Skipped when no slot reported a total limit. Otherwise, for example, a limit
                    // of 128 allows 131072 bytes in total across all logos with slot info.
                    if (lMaxTotalSize != 0)
                    {
                        if (totalLenAct > lMaxTotalSize * 1024)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(6, 782121874, null, typeof(BlackmarkIntDataInfo.ImageRetType)));
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVELOGOSIZE, string.Format(GeneratedInternalTypeHelper.DecodeString(0, 1734062695, null), totalLenAct, lMaxTotalSize * 1024));
                        }
                    }

                    // first delete all logo to clear the printers logo-info
                    ccomLayer.CleanRX();
                    // CleanRX is called before the delete so that stale input cannot be read as
                    // its answer. The delete gets a 10000 ms wait, and once it is acknowledged any
                    // later failure leaves only the logos sent before it on the printer.
                    cmd = Commands.GetCommand_DeleteAllLogos();
                    ccomLayer.Write(cmd);

                    // check answer
                    readBuf = ccomLayer.ReadProtocollData(10000);

                    if (readBuf == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Delete Logo not answered");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVELOGO);
                    }

                    // get status from answer
                    lProtFields.CreateFields(readBuf);
                    if (lProtFields.CheckAnswer())
                    {
                        lProtFields.CheckAnswer(ref lResult);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 5, 1108683208), lResult));
                        ccomLayer.Close();
                        throw new PrinterSetException(lResult);
                    }

                    // now write all the logos to printer...
                    // foreach available logo...
                    for (iCnt = 0; iCnt < lLogoSendInfo.Count; iCnt++)
                    {
                        // Each logo goes out as one command carrying its ID, type, possibly
                        // prefixed file name, size string and encoded bytes.
                        cmd = Commands.GetCommand_SetIDLogoBMP(printerData.ProtVersion,
                                                                lLogoSendInfo[iCnt].LogoID, lLogoSendInfo[iCnt].LogoType,
                                                                lLogoSendInfo[iCnt].Filename,
                                                                lLogoSendInfo[iCnt].LogoImageSize, lLogoSendInfo[iCnt].BMPBuffer);

                        // send the chosen logo
                        int iWaitTimeout = 0;
                        // Large commands get extra answer time: 10000 ms for each full 102400
                        // bytes, but only above 204800 bytes. A 307200-byte command adds 30000 ms
                        // and a 250000-byte one adds 20000 ms, on top of SENDLOGO_WAITANSW_TO.
                        if (cmd.Length > 204800)
                        {
                            iWaitTimeout = cmd.Length / 102400;
                            iWaitTimeout = iWaitTimeout * 10000;
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait timeout for answer: " + iWaitTimeout.ToString() + "ms");
                        }

                        ccomLayer.Write(cmd);

                        // check answer
                        if ((readBuf = ccomLayer.ReadProtocollData(GenericConst.SENDLOGO_WAITANSW_TO + iWaitTimeout)) == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Save Logo not answered");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVELOGO);
                        }

                        // get status from answer
                        lProtFields.CreateFields(readBuf);
                        if (lProtFields.CheckAnswer())
                        {
                            lProtFields.CheckAnswer(ref lResult);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 0, 1108683213), lResult));
                            ccomLayer.Close();
                            throw new PrinterSetException(lResult);
                        }
                    }

                    // Set only after every logo was acknowledged, since any failure above throws.
                    bPrinterUpdated = true;
                }
            }

            #endregion

            #region Advanced Fonts (if to save)

            // No capability check against lProtInfo gates this section beyond the one done
            // earlier. It runs when AFontsDataToSave is set and the value 8 is clear in
            // TabStatus_AdvancedFonts.
            if (dataAvailable.AFontsDataToSave)
            {
                if ((printerData.WindowTabsStatus.TabStatus_AdvancedFonts & 8) == 0)
                {
                    // clean input buffer
                    ccomLayer.Write(Commands.Cmd_CommandCAN);

                    // The printer's font support is queried again here. The reply replaces
                    // psprinterData.AFontsData and decides which of the three font kinds below may
                    // be written.
                    cmd = Commands.GetCommand_GetAdvancedFontsSupported();
                    ccomLayer.Write(cmd);

                    // check answer
                    if ((readBuf = ccomLayer.ReadProtocollData()) == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Answer");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                    }

                    // create fields
                    lProtFields.CreateFields(readBuf);
                    if (lProtFields.CheckAnswer())
                    {
                        lProtFields.CheckAnswer(ref lResult);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 3, 1108683214), lResult));
                        ccomLayer.Close();
                        throw new PrinterSetException(lResult);
                    }

                    var rlObj = lProtFields.CreateClassItem();
                    // A null reply or one of another type is treated as a malformed answer.
                    if (rlObj == null || !(rlObj is AFontsDataInfo))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Wrong answer received for get advanced fonts support");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, BlackmarkAutosetTag.DecryptString(5L, 1070616078, 4, 14));
                    psprinterData.AFontsData = (AFontsDataInfo)rlObj;


                    // check if we could do TTF Filename
                    if (psprinterData.AFontsData != null && printerData.AFontsData != null)
                        if (psprinterData.AFontsData.SupportedTTFFilename && printerData.AFontsData.SupportedTTFFilename && printerData.AFontsData.AFontsTTFFilename != null)
                        {
                            // delete all advanced font files of type TFF_FILENAME
                            cmd = Commands.GetCommand_DeleteAllAdvancedFonts(AFontsDataInfo.AFontsType.TTF_FILENAME);
                            // A font kind is written only if both the printer and the
                            // configuration support it and the configuration has a list for it.
                            // All fonts of that kind are deleted first, then the configured ones
                            // are sent.
                            ccomLayer.Write(cmd);

                            // check answer
                            if ((readBuf = ccomLayer.ReadProtocollData(GenericConst.SENDAFONTS_WAITANSW_TO)) == null)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Answer");
                                ccomLayer.Close();
                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEAFONTS);
                            }

                            // create fields
                            lProtFields.CreateFields(readBuf);
                            if (lProtFields.CheckAnswer())
                            {
                                lProtFields.CheckAnswer(ref lResult);
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 4, 1108683209), lResult));
                                ccomLayer.Close();
                                throw new PrinterSetException(lResult);
                            }
                            // Set right after the delete is acknowledged. An empty font list
                            // therefore still counts as an update, because the printer's fonts
                            // were removed.
                            bPrinterUpdated = true;


                            // write actual configured files
                            AFontsItem lAFontInfo;
                            for (iCnt = 0; iCnt < printerData.AFontsData.AFontsTTFFilename.Length; iCnt++)
                            {
                                lAFontInfo = printerData.AFontsData.AFontsTTFFilename[iCnt];

                                cmd = Commands.GetCommand_SetAdvancedFont(AFontsDataInfo.AFontsType.TTF_FILENAME,
                                    lAFontInfo.Filename,
                                    lAFontInfo.FontFileBuffer);

                                // This overload reports a count through lResultTimeout. Only for
                                // TTF file names is the buffer then cut with SubArray before
                                // parsing, as the comment below says.
                                int lResultTimeout = 0;
                                ccomLayer.Write(cmd);

                                // check answer
                                if ((readBuf = ccomLayer.ReadProtocollData(GenericConst.SENDAFONTS_WAITANSW_TO, ref lResultTimeout)) == null)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Save advanced font not answered");
                                    ccomLayer.Close();
                                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEAFONTS);
                                }

                                // exclude the result-timeout buffer
                                readBuf = GenericFunctions.SubArray(readBuf, lResultTimeout);

                                // get status from answer
                                lProtFields.CreateFields(readBuf);
                                if (lProtFields.CheckAnswer())
                                {
                                    lProtFields.CheckAnswer(ref lResult);
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 7, 1108683210), lResult));
                                    ccomLayer.Close();
                                    throw new PrinterSetException(lResult);
                                }
                            }

                        }


                    // check if we could do TTF ID
                    if (psprinterData.AFontsData != null && printerData.AFontsData != null)
                        if (psprinterData.AFontsData.SupportedTTFID && printerData.AFontsData.SupportedTTFID && printerData.AFontsData.AFontsTTFID != null)
                        {
                            // delete all advanced font files of type TFF_ID
                            cmd = Commands.GetCommand_DeleteAllAdvancedFonts(AFontsDataInfo.AFontsType.TTF_ID);
                            // Same delete-then-write sequence as above, for fonts addressed by ID.
                            ccomLayer.Write(cmd);

                            // check answer
                            if ((readBuf = ccomLayer.ReadProtocollData(GenericConst.SENDAFONTS_WAITANSW_TO)) == null)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Answer");
                                ccomLayer.Close();
                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEAFONTS);
                            }

                            // create fields
                            lProtFields.CreateFields(readBuf);
                            if (lProtFields.CheckAnswer())
                            {
                                lProtFields.CheckAnswer(ref lResult);
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 7, 1108683210), lResult));
                                ccomLayer.Close();
                                throw new PrinterSetException(lResult);
                            }

                            bPrinterUpdated = true;


                            // write actual configured files
                            AFontsItem lAFontInfo;
                            for (iCnt = 0; iCnt < printerData.AFontsData.AFontsTTFID.Length; iCnt++)
                            {
                                lAFontInfo = printerData.AFontsData.AFontsTTFID[iCnt];

                                // For ID-addressed fonts the numeric FontId, turned into a string,
                                // takes the place of the file name in the command.
                                cmd = Commands.GetCommand_SetAdvancedFont(AFontsDataInfo.AFontsType.TTF_ID,
                                    lAFontInfo.FontId.ToString(),
                                    lAFontInfo.FontFileBuffer);

                                ccomLayer.Write(cmd);

                                // check answer
                                if ((readBuf = ccomLayer.ReadProtocollData(GenericConst.SENDAFONTS_WAITANSW_TO)) == null)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Save advanced font not answered");
                                    ccomLayer.Close();
                                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEAFONTS);
                                }

                                // get status from answer
                                lProtFields.CreateFields(readBuf);
                                if (lProtFields.CheckAnswer())
                                {
                                    lProtFields.CheckAnswer(ref lResult);
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 2, 1108683215), lResult));
                                    ccomLayer.Close();
                                    throw new PrinterSetException(lResult);
                                }
                            }

                        }



                    // check if we could do SoftFont ID
                    if (psprinterData.AFontsData != null && printerData.AFontsData != null)
                        if (psprinterData.AFontsData.SupportedSoftFontID && printerData.AFontsData.SupportedSoftFontID && printerData.AFontsData.AFontsSoftFontID != null)
                        {
                            // delete all advanced font files of type SOFTFONT_ID
                            cmd = Commands.GetCommand_DeleteAllAdvancedFonts(AFontsDataInfo.AFontsType.SOFTFONTS_ID);
                            // The third font kind follows the same pattern, with its own delete
                            // command and FontId names.
                            ccomLayer.Write(cmd);

                            // check answer
                            if ((readBuf = ccomLayer.ReadProtocollData(GenericConst.SENDAFONTS_WAITANSW_TO)) == null)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No Answer");
                                ccomLayer.Close();
                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEAFONTS);
                            }

                            // create fields
                            lProtFields.CreateFields(readBuf);
                            if (lProtFields.CheckAnswer())
                            {
                                lProtFields.CheckAnswer(ref lResult);
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 6, 1108683211), lResult));
                                ccomLayer.Close();
                                throw new PrinterSetException(lResult);
                            }

                            // As with the other kinds, the delete alone marks the printer as
                            // updated.
                            bPrinterUpdated = true;


                            // write actual configured files
                            AFontsItem lAFontInfo;
                            for (iCnt = 0; iCnt < printerData.AFontsData.AFontsSoftFontID.Length; iCnt++)
                            {
                                lAFontInfo = printerData.AFontsData.AFontsSoftFontID[iCnt];

                                cmd = Commands.GetCommand_SetAdvancedFont(AFontsDataInfo.AFontsType.SOFTFONTS_ID,
                                    lAFontInfo.FontId.ToString(),
                                    lAFontInfo.FontFileBuffer);

                                ccomLayer.Write(cmd);

                                // check answer
                                if ((readBuf = ccomLayer.ReadProtocollData(GenericConst.SENDAFONTS_WAITANSW_TO)) == null)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Save advanced font not answered");
                                    ccomLayer.Close();
                                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEAFONTS);
                                }

                                // get status from answer
                                lProtFields.CreateFields(readBuf);
                                if (lProtFields.CheckAnswer())
                                {
                                    lProtFields.CheckAnswer(ref lResult);
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 7, 1108683210), lResult));
                                    ccomLayer.Close();
                                    throw new PrinterSetException(lResult);
                                }
                            }

                        }

                }
            }

            #endregion

            #region big mark int data (if to save)

            if (dataAvailable.BlackmarkIntToSave)
            {
                // The section runs only when BlackmarkIntToSave is set and the value 8 is clear in
                // TabStatus_BlackmarkInteractive. The printer's current blackmark data is read
                // into psprinterData first, because the compatibility check below compares against
                // it.
                if ((printerData.WindowTabsStatus.TabStatus_BlackmarkInteractive & 8) == 0)
                {
                    // update the printerSetData to the actual values (of first read)
                    PrnCom_ReadBlackmarkIntInfo(ccomLayer, ref psprinterData, ref commPortSettings);

                    // check if want to write to printers
                    if (printerData.BlackmarkIntData.IsThisDataCompatible(psprinterData.BlackmarkIntData))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 8, 40854804, null));
                        // After that read the port is opened and handshaken again before any
                        // blackmark command is sent, with the same failure handling as at the
                        // start.
                        if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126774, null, 7));
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                        }

                        if (!ccomLayer.HandshakeCommunication(ref printerData))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "No response found");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                        }

                        // The largest value of the bitmask enum limits the bit walk below. Each
                        // template is tested against the single bits 1, 2, 4, and so on up to that
                        // value; a maximum of 8 gives four tests per template.
                        int lBMaskMax = (int)Enum.GetValues(typeof(BlackmarkIntDataInfo.BitmaskType)).Cast<BlackmarkIntDataInfo.BitmaskType>().Max();
                        int lBMaskVal = 0;
                        int iTmpl = 0;

                        while (iTmpl < printerData.BlackmarkIntData.TemplateData.Length)
                        {
                            lBMaskVal = 1;
                            do
                            {
                                // only set if needed
                                if ((lBMaskVal & (int)printerData.BlackmarkIntData.BitmaskMeasures) != 0)
                                {
                                    // get the right value
                                    int? lValue = printerData.BlackmarkIntData.TemplateData[iTmpl].GetValue((BlackmarkIntDataInfo.BitmaskType)lBMaskVal);
                                    if (lValue != null)
                                    {
                                        // Each value goes out as its own command, with the
                                        // template index, the bit and the value, and its answer is
                                        // checked before the next one.
                                        cmd = Commands.GetCommand_SetBlackmarkData(iTmpl, lBMaskVal, lValue.Value);
                                        ccomLayer.Write(cmd);

                                        readBuf = ccomLayer.ReadProtocollData();
                                        if (readBuf == null)
                                        {
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(15L, 1070616545, 1, 2));
                                            ccomLayer.Close();
                                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEBMARKINT);
                                        }

                                        // get status from answer
                                        lProtFields.CreateFields(readBuf);
                                        if (lProtFields.CheckAnswer())
                                        {
                                            lProtFields.CheckAnswer(ref lResult);
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 2, 1108683215), lResult));
                                            ccomLayer.Close();
                                            throw new PrinterSetException(lResult);
                                        }
                                    }
                                }

                                // next param
                                lBMaskVal = lBMaskVal << 1;
                            } while (lBMaskVal <= lBMaskMax);

                            // next tmpl
                            iTmpl++;
                        }

                        // Set even when no value was sent, for example when all GetValue calls
                        // returned null, so the save command and the final reset still follow.
                        bPrinterUpdated = true;

                        // all data set, store now
                        cmd = Commands.GetCommand_SaveBlackmarkValFields();
                        // Stores the values sent above; unlike the setup commit, its answer is
                        // read and checked.
                        ccomLayer.Write(cmd);

                        readBuf = ccomLayer.ReadProtocollData();
                        if (readBuf == null)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(11L, 1070616543, 0, 9));
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVEBMARKINT);
                        }

                        // get status from answer
                        lProtFields.CreateFields(readBuf);
                        if (lProtFields.CheckAnswer())
                        {
                            lProtFields.CheckAnswer(ref lResult);

                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 4, 1108683209), lResult));
                            ccomLayer.Close();
                            throw new PrinterSetException(lResult);
                        }
                    }
                    else
                    {
                        // Incompatible blackmark data aborts here, but setup, logo and font
                        // sections earlier in this run may already have changed the printer.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Wrong answer received for get blackmark interactive support");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, ConsoleManager.DecodeText(1057315983, 5, null));
                    }

                }

            }

            #endregion

            

            // A reset follows any change. The one-second sleep gives the printer time after the
            // reset command before the port is closed.
            if (bPrinterUpdated)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Printer Data saved. Send Reset to Printer...");
                cmd = Commands.GetCommand_PrnReset();
                ccomLayer.Write(cmd);

                Thread.Sleep(1000);
            }
            else
            {
                // Even when nothing was written, a reset is sent unless DisableResetIfNoOperation
                // is set on the command line.
                if (!CommandLineVars.DisableResetIfNoOperation)
                {
                    cmd = Commands.GetCommand_PrnReset();
                    ccomLayer.Write(cmd);

                    Thread.Sleep(1000);
                }

                lResult = PrinterSetException.PrinterSetError.ERR_NOTHINGWASWRITTEN;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Nothing to write for printer...");
            }

            // all done

            ccomLayer.Close();

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Writing printer data finished.");
            // WriteSomething lets the caller tell an actual transfer from a run where every
            // section was skipped or had nothing to change.
            resultWriteDataToPrinter.WriteSomething = bPrinterUpdated;
            return resultWriteDataToPrinter;
        }

    }
}
