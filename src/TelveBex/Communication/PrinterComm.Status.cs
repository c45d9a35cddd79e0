/*
 * Reads the printer's general and extended status bytes for the status polling of MainWindow. The
 * standard port is used where the printer reports status on it; otherwise the port's second
 * interface (USB0 or UDP) is asked. The connection is closed after each read.
 */
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Models.StatusItems;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        public byte[] PrnCom_GetPrinterStatusGeneral(CommLayer ccomLayer, PrinterData printerData, CommPortSettings commPortSettings)
        {
            return ReadPrinterStatus(ccomLayer, commPortSettings, printerData.StatusInfoGeneric.StatusPorts, false);
        }

        public byte[] PrnCom_GetPrinterStatusExtended(CommLayer ccomLayer, PrinterData printerData, CommPortSettings commPortSettings)
        {
            return ReadPrinterStatus(ccomLayer, commPortSettings, printerData.StatusInfoExtended.StatusPorts, true);
        }

        private byte[] ReadPrinterStatus(CommLayer ccomLayer, CommPortSettings commPortSettings, StatusWayPorts ports, bool extended)
        {
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            try
            {
                ComPort port = ccomLayer.GetComPort();
                bool bForceStatusInterface = !ports.AvailableStandardPort();
                byte[] command = extended ? Commands.GetCommand_GetPrinterStatusExt(port, bForceStatusInterface)
                                          : Commands.GetCommand_GetPrinterStatusGen(port, bForceStatusInterface);
                if (bForceStatusInterface && port.SupportSecondInterface)
                    return ccomLayer.WriteReadI0(command);
                ccomLayer.Write(command);
                return ccomLayer.Read();
            }
            finally
            {
                ccomLayer.Close();
            }
        }
    }
}
