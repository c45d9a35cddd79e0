/*
 * Reads every logo stored on a receipt printer into a PrinterData object, and separately sends a
 * raw buffer over a freshly opened port. The read method opens and handshakes the connection, then
 * works through a fixed chain of queries: protocol version, data availability, logo type, logo ID
 * list, and then each logo in turn. Each reply goes through one shared ProtocollFields instance:
 * CreateFields parses the bytes, CheckAnswer flags a printer-side error, and CreateClassItem
 * builds a typed record that is type-checked before it is stored. Past the open step, nearly every
 * failure logs, closes the port and throws a PrinterSetException. The send method only opens,
 * writes and closes.
 */
using TelveBex;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using Custom;
using Custom.Tools.APIProxy.Message;
using PrinterUpgrade;
using System;
using System.Collections.Generic;
using System.Linq;
using XamlGeneratedNamespace;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        /// <summary>
        /// Fills printerData's ProtVersion, ProtDataAvailable, LogosType and LogosIDList as each
        /// reply is accepted, but assigns LogoItems only after all logos are read. A throw partway
        /// through therefore leaves the earlier fields updated and LogoItems unchanged. A reset is
        /// sent only when bSingleOperation is true and CommandLineVars.ResetPrinterAfterOP is also
        /// set.
        /// </summary>
        public void PrnCom_ReadLogos  (CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings, bool bSingleOperation)
        {
            byte[] resaux = null;
            PrinterSetException.PrinterSetError resconn;
            object praux;
            ProtocollFields clsPField;
            List<LogoItem> tmplist;
            // rest and restTmp are set to zero only once, before the logo loop, and are passed by
            // ref to every logo deserialization, so their values carry across all logos until the
            // check after the loop. bhb indexes the ID list, and loop counts attempts for the
            // current logo.
            UInt64 rest, restTmp, bhb, idLogo, idLogCont, loop;

            // Stays ERR_NO unless CheckAnswer(ref resconn) fills it after a reply is flagged as an
            // error; that code then becomes the thrown error.
            resconn = PrinterSetException.PrinterSetError.ERR_NO;
            rest = 0;
            restTmp = 0;
            // One parser object is reused for every reply; each CreateFields call reloads it with
            // the newest bytes.
            clsPField = new ProtocollFields();
            tmplist = new List<LogoItem>();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782118356, null, typeof(CommLayerHolder)));

            // STEP 1: Open port - Attempt to establish communication
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                // The connection did not open, so this path throws without calling Close.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126771, null, 2));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // STEP 2: Attempt to communicate with printer 
            if (!ccomLayer.HandshakeCommunication(ref printerData))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609089, 3, 5L));
                // From this point on, every failure path calls Close before throwing so the port
                // is not left open.
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // STEP 4: Request protocol version 
            resaux = Commands.GetCommand_GetProtocolVersion();
            ccomLayer.Write(resaux);
            // Only the version query passes an explicit timeout (GETPROTOCOLVERSION_TIMEOUT); the
            // later reads use the default overload. A null result means no usable reply and is
            // reported as ERR_PROTNOTSUP.
            resaux = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (resaux == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(1L, 1070616833, 4, 5));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }

            // STEP 6: Create protocol version class
            clsPField.CreateFields(resaux);

            // A true result means the printer answered with an error; the ref overload then
            // retrieves the specific error code used for the log and the exception.
            if (clsPField.CheckAnswer())
            {
                clsPField.CheckAnswer(ref resconn);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 6, 1108683211), resconn));
                ccomLayer.Close();
                throw new PrinterSetException(resconn);
            }

            // CreateClassItem returns an object whose runtime type depends on the parsed reply, so
            // a non-null result is still checked below to be a ProtocollVersion.
            praux = clsPField.CreateClassItem((ProtocollVersion)null);
            if (praux == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(6, '\u0007', 4, 1812914718));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            if (!(praux is ProtocollVersion))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(6, '\u0007', 4, 1812914718));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            // The stored version is passed to every logo command builder used below.
            printerData.ProtVersion = (ProtocollVersion)praux;

            // A CAN command is written before the next request, a pattern repeated before each
            // later query. Init runs first so the no-reply branch below starts from freshly
            // initialised flags.
            ccomLayer.Write(Commands.Cmd_CommandCAN);
            printerData.ProtDataAvailable.Init();

            // STEP 3: Request availability of commands 
            resaux = Commands.GetCommand_GetDataAvailable();
            ccomLayer.Write(resaux);
            
            // A missing availability reply is not fatal here; it falls back to initialised flags
            // with only the two setup flags forced on. Whatever LogoDataAvailable holds after Init
            // then decides the logo check below.
            resaux = ccomLayer.ReadProtocollData();
            if (resaux == null)
            {
                // Clears received data before continuing with the default availability flags.
                ccomLayer.CleanRX();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 8, 1553385978));

                printerData.ProtDataAvailable.Init();
                printerData.ProtDataAvailable.SetupDataAvailable = true;
                printerData.ProtDataAvailable.SetupDataToSave = true;
            }
            else
            {
                // STEP 5: Create availability class
                clsPField.CreateFields(resaux);
                // The availability reply is parsed with the same calls and must yield a
                // ProtocollDataAvailable record.
                praux = clsPField.CreateClassItem((ProtocollVersion)null);
                if (praux == null)
                {
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                if (!(praux is ProtocollDataAvailable))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(0, 1734062563, null));
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(3, ':', 3, 1812914737));
                // Replaces the initialised object with the record parsed from the printer.
                printerData.ProtDataAvailable = (ProtocollDataAvailable)praux;
            }

            // STEP 7: Read logos

            // Only read if available
            if (!printerData.ProtDataAvailable.LogoDataAvailable)
            {
                // When the printer reports no logo data, nothing more is requested and the read
                // fails with ERR_LOADLOGO.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057313350, 0, null));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADLOGO);
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 3, 1553386397));
            ccomLayer.Write(Commands.Cmd_CommandCAN);

            // A) GetLogoType
            resaux = Commands.GetCommand_GetLogosType(printerData.ProtVersion);
            // The logo-type request is built for the stored protocol version, and its reply is
            // validated the same way as the version reply.
            ccomLayer.Write(resaux);
            resaux = ccomLayer.ReadProtocollData();

            if (resaux == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 0, 40854698, null));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }

            // B) LogosType
            clsPField.CreateFields(resaux);
            // An error answer ends the read and throws the printer's own error code, as in the
            // version step.
            if (clsPField.CheckAnswer())
            {
                clsPField.CheckAnswer(ref resconn);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 5, 1108683208), resconn));
                ccomLayer.Close();
                throw new PrinterSetException(resconn);
            }
            praux = clsPField.CreateClassItem((ProtocollVersion)null);
            if (praux == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 3, 40854342, null));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            if (!(praux is LogosType))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 3, 40854342, null));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 1, 1108686898));
            // Only a reply that parses to a LogosType is stored.
            printerData.LogosType = (LogosType)praux;

            // A) Ask for IDs
            ccomLayer.Write(Commands.Cmd_CommandCAN);
            // Requests the list of logo IDs; its reply must parse to a LogosIDList.
            resaux = Commands.GetCommand_GetLogosIDList(printerData.ProtVersion);
            ccomLayer.Write(resaux);
            resaux = ccomLayer.ReadProtocollData();

            if (resaux == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145122952, null, 0));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }

            // B) Create ID list
            clsPField.CreateFields(resaux);
            if (clsPField.CheckAnswer())
            {
                clsPField.CheckAnswer(ref resconn);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 8, 1108683205), resconn));
                ccomLayer.Close();
                throw new PrinterSetException(resconn);
            }
            praux = clsPField.CreateClassItem((ProtocollVersion)null);
            if (praux == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145123187, null, 1));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            if (!(praux is LogosIDList))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145123187, null, 1));
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689603375, 6, 5L));
            // ListId supplies the IDs requested one by one below, in list order.
            printerData.LogosIDList = (LogosIDList)praux;

            // C) Read all logos
            idLogCont = (UInt64)printerData.LogosIDList.ListId.Count();
            // Runs once per ID. An empty list skips straight to the sanity check and stores an
            // empty LogoItems array.
            for (bhb = 0; bhb < idLogCont; bhb++)
            {
                idLogo = printerData.LogosIDList.ListId[(int)bhb];
                // The attempt counter is reset for each logo, and each logo allows three attempts
                // in total. For example, no reply (loop 1), then an error answer (loop 2), then a
                // non-logo record (loop 3) aborts on the third failure with ERR_PROTNOTSUP, and
                // logos already read are discarded.
                loop = 0;
                do
                {
                    // praux is reset so that a continue, which jumps to the while condition, sees
                    // a non-LogoItem and retries.
                    praux = null;

                    // Cancel and request logo
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    resaux = Commands.GetCommand_GetIDLogo(printerData.ProtVersion, idLogo);
                    ccomLayer.Write(resaux);
                    resaux = ccomLayer.ReadProtocollData();

                    if (resaux == null)
                    {
                        // The message receives the logo ID, the attempt number (loop + 1) and the
                        // attempt limit of 3.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(5, 'ã', 10, 1812915702), idLogo, loop + 1, (byte)3));
                        loop++;
                        if (loop >= 3)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, 'í', 5, 1812915232));
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                        // Retries the same ID; the CAN and request are sent again at the top of
                        // the loop.
                        continue;
                    }

                    clsPField.CreateFields(resaux);
                    // An error answer counts as a failed attempt. Only on the third failure is the
                    // printer's error code fetched and thrown.
                    if (clsPField.CheckAnswer())
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(13L, 1070616231, 4, 14));
                        loop++;
                        if (loop >= 3)
                        {
                            clsPField.CheckAnswer(ref resconn);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 3, 1108683214), resconn));
                            ccomLayer.Close();
                            throw new PrinterSetException(resconn);
                        }
                        continue;
                    }

                    // Deserialize logos
                    praux = clsPField.CreateClassItem(ref rest, ref restTmp, (ProtocollVersion)null);
                    // A reply that does not parse to a LogoItem counts as a failed attempt. No
                    // continue is needed because the while condition repeats the loop.
                    if (!(praux is LogoItem))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(2, ':', 8, 1812915278), idLogo, loop + 1, (byte)3));
                        loop++;
                        if (loop >= 3)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 4, 40854367, null));
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                        }
                    }
                } while (!(praux is LogoItem));

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 6, 1108686892), idLogo));
                // Logos are collected in the same order as the ID list.
                tmplist.Add((LogoItem)praux);
            }

            // Sanity check
            if (rest != 0 || restTmp != 0)
            {
                // Both leftover values are logged when either is nonzero, but only a nonzero rest
                // aborts with ERR_PARAMNOTOK; a nonzero restTmp alone lets the read succeed.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GeneratedInternalTypeHelper.DecodeString(7, 1734062799, null), rest, restTmp));
                if (rest != 0)
                {
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PARAMNOTOK);
                }
            }

            // Everything read correctly
            printerData.LogoItems = tmplist.ToArray();

            //___________________________________________________________________________________________
            // Reset printer
            if (CommandLineVars.ResetPrinterAfterOP && bSingleOperation)
            {
                // The reset command is written while the port is still open, just before Close.
                ccomLayer.Write(Commands.GetCommand_PrnReset());
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, App.DecryptString(6, '7', 14, 1812922285));
            }

            // Closes the port on the success path; the failure paths above close it before they
            // throw.
            ccomLayer.Close();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(4, 'é', 9, 1812918824));
        }

        /// <summary>
        /// Reuses the same open helper as the logo read but performs no handshake, no CAN and no
        /// reply read.
        /// </summary>
        public void   PrnCom_SendBufferToPrinterWithOpen(CommLayer ccomLayer, ref CommPortSettings commPortSettings, byte[] bBuffer)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(ChecksumCalculator)));

            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126773, null, 4));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            // The buffer is written unchanged, and nothing is read back, so the method cannot tell
            // whether the printer accepted it.
            ccomLayer.Write(bBuffer);

            // Closes right after the write, so each call opens and closes its own connection.
            ccomLayer.Close();
        }
    }
}
