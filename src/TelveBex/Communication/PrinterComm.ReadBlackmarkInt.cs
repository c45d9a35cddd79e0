/*
 * Reads the black-mark sensor intensity configuration from a printer into a PrinterData object
 * over a CommLayer, as one ordered series of requests and replies. After it opens the port and
 * handshakes, it asks for the protocol version, then for the list of data blocks the printer
 * offers. Only if the blackmark intensity block is offered does it read that block, every enabled
 * measure for every template, and finally the feeder status. Every reply goes through one
 * ProtocollFields object: CreateFields parses it, CheckAnswer screens it for an error answer, and
 * CreateClassItem turns it into a typed object that is then checked by type. Every failure branch
 * after the port is open closes the connection and throws PrinterSetException; a missing feeder
 * status reply is the only failure that is tolerated, and reset defaults replace it.
 */
using System;
using System.Text;
using TelveBex.Models;
using TelveBex.Tools;
using System.Collections.Generic;
using TelveBex.Communication;
using System.Linq;
using PrinterUpgrade;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        /// <summary>
        /// This function reads all the values of the blackmark intensity configuration from the printer.
        /// 
        /// This function reads the following items:
        /// BlackmarkIntDataInfo contains BFeederStatus and BlackmarkIntDataTemplates.
        /// BlackmarkFeederStatus contains BlackmarkSensorType .. The values of the feeders currently connected.
        /// BlackmarkIntDataTemplates contains the following: BlackmarkValInfo Sensor Settings
        /// 
        /// The values of each enabled measure are read one per template.
        /// 
        /// The last item that is read is the FEEDER STATUS. If it can't be read, the feeder status is reset.
        /// 
        /// </summary>
        public void PrnCom_ReadBlackmarkIntInfo(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings)
        {
            new UTF8Encoding();
            // One parser instance is reused for every reply in this method, so each CreateFields
            // call replaces the fields from the previous reply before they are checked or
            // converted.
            ProtocollFields protocollFields = new ProtocollFields();
            // Stays ERR_NO unless CheckAnswer(ref error) fills it in one of the error-answer
            // branches, where it becomes the code carried by the thrown exception.
            PrinterSetException.PrinterSetError error = PrinterSetException.PrinterSetError.ERR_NO;
            // Holds the typed object built from the latest reply; its runtime type tells which
            // kind of answer the printer actually sent.
            object vObject;

            new List<LogoItem>();

            // Check existence of the communication port
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Trying to open port");
            // ccomLayer is passed by value to this method but by ref here, so the opened layer
            // used from now on is whatever OpenPrinterConnection leaves in the local variable. No
            // close is attempted on this path, because the port did not open.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "printer not found");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // Handshake (check if the printer is present)
            if (!ccomLayer.HandshakeCommunication(ref printerData))
            {
                // The port is open at this point, so every failure from here on closes it before
                // throwing so that the port is not left held.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Handshake Error");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // (1) Get the protocol version
            #region GetProtocolCommands
            byte[] pData = Commands.GetCommand_GetProtocolVersion();
            ccomLayer.Write(pData);
            // Only the protocol version read passes an explicit timeout; the later reads use the
            // default of ReadProtocollData. A null result means no usable reply arrived.
            pData = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (pData == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error reading the Protocol Version");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            protocollFields.CreateFields(pData);

            // CheckAnswer returning false is the success path: the reply is not an error answer,
            // so it can be converted. The same test is used for the blackmark info, value and
            // feeder status replies below.
            if (!protocollFields.CheckAnswer())
            {
                // CreateClassItem picks the result type from the reply itself, so the type test
                // that follows rejects a reply of the wrong kind, for example a stale answer to an
                // earlier command, with ERR_PACKAGE.
                vObject = protocollFields.CreateClassItem(null); // use the DEFAULT protocol

                if (vObject != null)
                {
                    if (vObject is ProtocollVersion)
                    {
                        printerData.ProtVersion = (ProtocollVersion)vObject;

                        // Send CAN to clear the buffors in the printer;
                        ccomLayer.Write(Commands.Cmd_CommandCAN);
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error getting the protocol version");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error Getting the protocol version");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
            }
            else
            {
                // The second overload is called only to pull the printer's error code into error,
                // so that the exception reports the printer's own reason instead of a generic one.
                protocollFields.CheckAnswer(ref error);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error in printer answer for Protocol Version" + error);
                ccomLayer.Close();
                throw new PrinterSetException(error);
            }
            #endregion


            // Get the Printer data available

            printerData.ProtDataAvailable.Init();

            // printerData.ProtDataAvailable has just been reinitialised, so if the reply is
            // converted it is replaced as a whole. If no reply arrives, the defaults set in the
            // else branch are used instead.
            pData = Commands.GetCommand_GetDataAvailable();
            ccomLayer.Write(pData);
            pData = ccomLayer.ReadProtocollData();

            if (pData != null)
            {
                protocollFields.CreateFields(pData);

                vObject = protocollFields.CreateClassItem(null); // use the DEFAULT protocol

                if (vObject != null)
                {
                    if (vObject is ProtocollDataAvailable)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Printer available Data Read ok");

                        // From here on, BlackmarkIntAvailable on this object decides whether the
                        // blackmark block is read at all.
                        printerData.ProtDataAvailable = (ProtocollDataAvailable)vObject;
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error getting the Printer available Data");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error Getting the Printer available Data");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
            }
            else
            {
                // Clean the communication data buffer
                ccomLayer.CleanRX();

                // When no reply came back, any partial bytes have been discarded and the flags are
                // rebuilt from Init with only the two setup entries set. Whether the blackmark
                // block is read next depends on the value Init leaves in BlackmarkIntAvailable;
                // otherwise the method ends with ERR_LOADBMARKINT.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Before the readbackmarkinfo");

                printerData.ProtDataAvailable.Init();
                printerData.ProtDataAvailable.SetupDataAvailable = true;
                printerData.ProtDataAvailable.SetupDataToSave = true;
            }

            #region BlackmarkInfo

            // First get The Black int Mark Info block
            if (printerData.ProtDataAvailable.BlackmarkIntAvailable)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Reading Black marks Int Info");

                // clean  commands not processed that could be pending in the printer
                ccomLayer.Write(Commands.Cmd_CommandCAN);

                // This reply carries the template array and the BitmaskMeasures word that drive
                // the per-measure loop below, so it must be read before any field value is
                // requested.
                pData = Commands.GetCommand_GetBlackmarkIntInfo();
                ccomLayer.Write(pData);

                pData = ccomLayer.ReadProtocollData();

                if (pData == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error reading Black marks Info");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                }
                protocollFields.CreateFields(pData);

                if (!protocollFields.CheckAnswer())
                {
                    vObject = protocollFields.CreateClassItem(null); // use the DEFAULT protocol

                    if (vObject != null)
                    {
                        if (vObject is BlackmarkIntDataInfo)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Black mark Int Info read ok");

                            // Assigned before the per-measure values are read. If a later step
                            // throws, printerData keeps this partly filled block, because the
                            // object is passed by ref.
                            printerData.BlackmarkIntData = (BlackmarkIntDataInfo)vObject;

                            // read the value of each enabled measure (bitmask) for each template

                            // bitmask maximum value
                            int maxBitmaskValue = (int)Enum.GetValues(typeof(BlackmarkIntDataInfo.BitmaskType)).Cast<BlackmarkIntDataInfo.BitmaskType>().Max();

                            // The outer loop runs over templates and the inner loop over
                            // single-bit masks, so one request and one reply go out per template
                            // per enabled measure. If TemplateData is empty, no value requests are
                            // sent, but the feeder status is still read.
                            for (int tc = 0; tc < printerData.BlackmarkIntData.TemplateData.Length; tc++)
                            {
                                // bm takes the values 1, 2, 4, 8, … up to the largest enum value.
                                // For example, if that largest value is 8 and BitmaskMeasures is 5
                                // (binary 101), only bm = 1 and bm = 4 pass the test below; with 2
                                // templates, that makes 4 requests: (0,1), (0,4), (1,1) and (1,4).
                                // If the largest value is 12, the loop still stops after 8,
                                // because 16 is greater than 12.
                                for (int bm = 1; bm <= maxBitmaskValue; bm <<= 1)
                                {
                                    // check if the data is enabled for this bitmask and template
                                    if ((bm & printerData.BlackmarkIntData.BitmaskMeasures) != 0)
                                    {
                                        // The request names the template index and the single
                                        // measure bit, and the matching reply is stored back under
                                        // the same pair, so tc and bm must not change between the
                                        // write and the SaveData call.
                                        pData = Commands.GetCommand_GetBlackmarkFieldValue(tc, bm);
                                        ccomLayer.Write(pData);

                                        // Replies are read strictly one after each write. A
                                        // missing reply here aborts the whole read with
                                        // ERR_PROTNOTSUP rather than skipping the measure.
                                        pData = ccomLayer.ReadProtocollData();

                                        if (pData == null)
                                        {
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error reading Black mark Int Value command");
                                            ccomLayer.Close();
                                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                                        }

                                        protocollFields.CreateFields(pData);

                                        if (!protocollFields.CheckAnswer())
                                        {
                                            vObject = protocollFields.CreateClassItem(null); // use the DEFAULT protocol

                                            if (vObject != null)
                                            {
                                                if (vObject is BlackmarkValInfo)
                                                {
                                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Black mark Int Value read ok");

                                                    // SaveData places the value by template index and
                                                    // measure bit; measures whose bit is clear in
                                                    // BitmaskMeasures are never requested, so their
                                                    // values are not set here.
                                                    printerData.BlackmarkIntData.SaveData(tc, bm, (BlackmarkValInfo)vObject);
                                                }
                                                else
                                                {
                                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2,
                                                    "Conversion error getting the Black mark Int Value final");
                                                    ccomLayer.Close();
                                                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                                                }
                                            }
                                            else
                                            {
                                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error Getting the Black mark Int Value");
                                                ccomLayer.Close();
                                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                                            }
                                        }
                                        else
                                        {
                                            protocollFields.CheckAnswer(ref error);
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error in printer answer for Black mark Int Value" + error);
                                            ccomLayer.Close();
                                            throw new PrinterSetException(error);
                                        }

                                    }

                                }
                            }

                            // Get the feeder status
                            pData = Commands.GetCommand_GetBlackmarkFeederStatus();
                            ccomLayer.Write(pData);

                            pData = ccomLayer.ReadProtocollData();

                            // Unlike every other missing reply in this method, a missing feeder
                            // status is not fatal: the connection stays open and the method goes
                            // on to its normal close.
                            if (pData == null)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error reading Black mark Feeder Status");

                                // The array gets one entry per template, so FeederStatus and
                                // TemplateData have equal lengths; ResetFeedersStatus then gives
                                // each entry its reset value. This path needs BFeederStatus to be
                                // present on the info object converted above.
                                printerData.BlackmarkIntData.BFeederStatus.FeederStatus = new BlackmarkFeederStatus.BlackmarkSensorType[printerData.BlackmarkIntData.TemplateData.Length];
                                printerData.BlackmarkIntData.BFeederStatus.ResetFeedersStatus();
                            }
                            else
                            {
                                protocollFields.CreateFields(pData);

                                if (!protocollFields.CheckAnswer())
                                {
                                    vObject = protocollFields.CreateClassItem(null); // use the DEFAULT protocol

                                    if (vObject != null)
                                    {
                                        if (vObject is BlackmarkFeederStatus)
                                        {
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Black mark Feeder Status read ok");

                                            // A successful reply replaces the whole BFeederStatus
                                            // object rather than copying values into the existing
                                            // one.
                                            printerData.BlackmarkIntData.BFeederStatus = (BlackmarkFeederStatus)vObject;
                                        }
                                        else
                                        {
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error getting the Black mark Feeder Status");
                                            ccomLayer.Close();
                                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                                        }
                                    }
                                    else
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error getting the Black mark Feeder Status");
                                        ccomLayer.Close();
                                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                                    }
                                }
                                else
                                {
                                    // As with the other error answers, the printer's own error
                                    // code is what the caller receives.
                                    protocollFields.CheckAnswer(ref error);
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error in printer answer for Black mark Feeder Status" + error);
                                    ccomLayer.Close();
                                    throw new PrinterSetException(error);
                                }
                            }

                        }
                        else
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error getting the Black mark Int Info");
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                        }
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Conversion error Getting Black mark Int info");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }
                else
                {
                    protocollFields.CheckAnswer(ref error);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Error in printer answer for Black mark Int" + error);
                    ccomLayer.Close();
                    throw new PrinterSetException(error);
                }

            }
            else
            {
                // When the printer does not offer blackmark intensity data, nothing else can be
                // read, so the method fails with ERR_LOADBMARKINT instead of returning with empty
                // data.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Black mark Int data not available");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADBMARKINT);
            }

            #endregion

            // Reached only when every step succeeded or only the feeder status reply was missing;
            // this is the single normal close of the connection.
            ccomLayer.Close();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Black mark Int Info read completed");
        }
    }
}
