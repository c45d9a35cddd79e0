/*
 * Reads a black-mark scan picture: the printer scans iScanLen dots of paper with template
 * iTemplate, then sends the picture, which becomes the background image and top position of the
 * black-mark data.
 */
using TelveBex.Models;
using PrinterUpgrade;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        /// <summary>
        /// Once the connection is open, it is closed on every path, including thrown errors; if
        /// opening or the handshake fails, ERR_PRNNOTFOUND is thrown.
        /// </summary>
        public void PrnCom_ReadBlackmarkIntPicture(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings, int iScanLen, int iTemplate)
        {
            ProtocollFields protocollFields = new ProtocollFields();
            PrinterSetException.PrinterSetError error = PrinterSetException.PrinterSetError.ERR_NO;

            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            try
            {
                if (!ccomLayer.HandshakeCommunication(ref printerData))
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);

                // Start-scan goes first and the picture request second, each preceded by CAN. Both
                // replies are parsed into the same protocollFields, so after the loop it holds the
                // picture reply.
                foreach (byte[] command in new[] { Commands.GetCommand_StartBlackmarkScanPicture(iTemplate, iScanLen), Commands.GetCommand_GetBlackmarkIntPicture() })
                {
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                    ccomLayer.Write(command);
                    byte[] reply = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
                    // A null reply stops the sequence with ERR_COMMUNICATION.
                    if (reply == null)
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                    protocollFields.CreateFields(reply);
                    // When CheckAnswer() is true, its ref overload supplies the printer's error
                    // code, which is thrown as is.
                    if (protocollFields.CheckAnswer())
                    {
                        protocollFields.CheckAnswer(ref error);
                        throw new PrinterSetException(error);
                    }
                }

                // The reply is decoded by the protocol version found in the handshake. An item of
                // any other type becomes null and gives ERR_PACKAGE.
                BlackmarkPicData picData = protocollFields.CreateClassItem(printerData.ProtVersion) as BlackmarkPicData;
                if (picData == null)
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                // Only these two fields of BlackmarkIntData change; the rest of printerData stays
                // as it was.
                printerData.BlackmarkIntData.BackgroundImage = picData.Picture;
                printerData.BlackmarkIntData.BlackmarkTopPos = picData.TopMargin;
            }
            finally
            {
                ccomLayer.Close();
            }
        }
    }
}
