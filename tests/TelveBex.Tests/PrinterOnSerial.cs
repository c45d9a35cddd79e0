using System;
using PrinterStandIn;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;

namespace TelveBex.Tests
{
    /// <summary>
    /// A stand-in printer on a pseudo-terminal and the program's classes that MainWindow joins to it; jobs after
    /// PrnCom_Init go over serial (the Ethernet address of OpenPrinterConnection is hidden text).
    /// </summary>
    public abstract class PrinterOnSerial : IDisposable
    {
        protected readonly StandInPrinter printer = new StandInPrinter();
        protected readonly PrinterComm comm = new PrinterComm();
        protected readonly CommLayer layer = new CommLayer();
        protected PrinterData data = new PrinterData();
        protected CommPortSettings settings;

        protected PrinterOnSerial()
        {
            CommandLineVars.Init();   // as the program's startup does
            settings = new CommPortSettings { CommPortType = ComPort.COMMPORTTYPE.SERIAL, CommComPortName = printer.OpenPty() };
        }

        public void Dispose() { printer.Dispose(); }
    }
}
