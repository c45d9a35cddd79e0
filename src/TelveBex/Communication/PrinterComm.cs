/*
 * Detects a receipt printer over the port type chosen in the settings, either serial, USB printer,
 * USB HID, USB scanner or Ethernet, by opening the port through the given CommLayer and running
 * its handshake. The serial path tries each rate in GenericConst.Table_PrnBaudRate in order and
 * stops at the first rate that answers or at a busy port. Every other path opens a single named
 * port once. On success the handshake's results stay in the caller's PrinterData,
 * PrinterAlreadyInit is set, and the port is closed again before returning. On failure the port is
 * closed and a PrinterSetException is thrown, carrying ERR_COMMPORTBUSY for a busy port and
 * ERR_PRNNOTFOUND otherwise.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using Custom.Tools.APIProxy.Message;
using TelveBex.Tools;
using PrinterUpgrade;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        public const byte MAXNUMRETRYGETINFO = 3;

        /// <summary>
        /// Both printerData and commPortSettings are passed by ref, so the handshake results and
        /// the working serial rate reach the caller. The method returns normally only when a
        /// printer answered, and every failure path throws. The link is never left open on a normal
        /// return, so later code must open it again itself.
        /// </summary>
        public void PrnCom_Init(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings)
        {
            bool _fCommLowLevelInitOK = false;
            var encoding = new UTF8Encoding();



            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Enter PrnCom_Init()");
            // The flag is cleared first so that a call that throws always leaves it false. Only a
            // successful handshake below sets it back to true.
            printerData.PrinterAlreadyInit = false;

            // COM PORT COMMUNICATION
            if (commPortSettings.CommPortType == ComPort.COMMPORTTYPE.SERIAL)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Printer is in COM Port Communication mode");
                // This stays ERR_NO unless a busy port is reported while opening. It lets the
                // failure branch after the loop choose between the two exceptions.
                PrinterSetException.PrinterSetError prnSetException = PrinterSetException.PrinterSetError.ERR_NO;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Connect to printer on comm port " + commPortSettings.CommComPortName);

                // Rates are tried in table order. For example, if the first rate fails to open
                // with a non-busy error, the loop goes on to the second. If the second rate's
                // handshake succeeds, that rate is stored and the loop ends. An empty table skips
                // the loop, and the method then throws ERR_PRNNOTFOUND.
                for (int idxBaudrate = 0; idxBaudrate < GenericConst.Table_PrnBaudRate.Count(); idxBaudrate++)
                {
                    // check for each printer baudrate
                    // if established communication break the cycle ..
                    ulong commBaudRate = GenericConst.Table_PrnBaudRate[idxBaudrate];
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Check " + commBaudRate + " printer baudrate");
                    try
                    {
                        // open port
                        // --------------
                        ccomLayer.Open(commPortSettings.CommPortType,
                                            commPortSettings.CommComPortName,
                                            (int)commBaudRate,
                                            1,
                                            300);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Comm port opened");
                    }
                    catch (PridaRixException ex)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Open port KO");
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: err=" + ex.CErrorCode);
                        // Close is called even though Open failed, so the next attempt or the
                        // final throw starts from a closed layer.
                        ccomLayer.Close();
                        // A busy port ends the whole search instead of moving to another rate.
                        // Only the recorded error code makes the caller see ERR_COMMPORTBUSY
                        // rather than ERR_PRNNOTFOUND.
                        if (ex.CErrorCode == CommLayer.PridaRixError.PRIDARIXERR_COMMPORTBUSY)
                        {
                            prnSetException = PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY;
                            _fCommLowLevelInitOK = false;
                            break;
                        }
                        // Any other open error skips the handshake for this rate and moves to the
                        // next one.
                        continue;
                    }

                    // printer communication handshaking...
                    // -------------------------------------
                    try
                    {
                        // HandshakeCommunication fills printerData through ref. A true result
                        // means the printer answered at this rate.
                        if (ccomLayer.HandshakeCommunication(ref printerData))
                        {
                            // The rate that answered is written back into the caller's settings,
                            // so later opens can use it without searching again.
                            commPortSettings.ComPortBaudRate = commBaudRate;
                            // The port is closed even on success. The loop then exits with the
                            // flag set, and that flag is the only way to reach the success log
                            // below.
                            ccomLayer.Close();
                            _fCommLowLevelInitOK = true;
                            printerData.PrinterAlreadyInit = true;
                            break;
                        }

                        // A false handshake result is not fatal here. The port is closed and the
                        // next rate in the table is tried.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Init KO");
                        ccomLayer.Close();
                    }
                    catch (PridaRixException ex)
                    {
                        // An exception thrown by the handshake is treated like a false result: it
                        // is logged, the port is closed, and the next rate is tried, so the error
                        // does not reach the caller.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Handshake KO");
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: err=" + ex.CErrorCode);
                        ccomLayer.Close();
                    }
                }

                if (_fCommLowLevelInitOK)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Communication Manager: Init OK");
                }
                else
                {
                    // Close is called again here so the layer is closed however the loop ended,
                    // whether by a busy break, by running out of rates, or by an empty table.
                    ccomLayer.Close();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Printer init failed..");
                    // The exception type depends only on prnSetException. If every rate failed to
                    // open for other reasons or never answered the handshake, the result is
                    // ERR_PRNNOTFOUND.
                    if (prnSetException == PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY)
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY);
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }
            }

            // USB PORT COMMUNICATION
            else if (commPortSettings.CommPortType == ComPort.COMMPORTTYPE.USBPRN)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Printer is in USB PRN Communication Mode");
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Connect to printer on " + commPortSettings.UsbPortCompleteName);

                try
                {
                    // open port
                    // --------------
                    ccomLayer.Open(commPortSettings.CommPortType,
                                        commPortSettings.UsbPortCompleteName,
                                        0,
                                        0,
                                        300);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Comm port opened");
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Open port KO");
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: err=" + ex.CErrorCode);
                    ccomLayer.Close();
                    // Open errors are mapped the same way in every single-port branch: a busy port
                    // becomes ERR_COMMPORTBUSY, and any other code becomes ERR_PRNNOTFOUND.
                    switch (ex.CErrorCode)
                    {
                        case CommLayer.PridaRixError.PRIDARIXERR_COMMPORTBUSY:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY);

                        default:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                    }
                }

                // printer communication handshaking...
                // -------------------------------------
                if (ccomLayer.HandshakeCommunication(ref printerData))
                {
                    printerData.PrinterAlreadyInit = true;
                    ccomLayer.Close();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Communication Manager: Init OK");
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Init KO");
                    ccomLayer.Close();
                    // A printer that does not answer on USB is reported as not found; the port is
                    // never reported as busy at this stage.
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }
            }

            // USB HID COMMUNICATION
            else if (commPortSettings.CommPortType == ComPort.COMMPORTTYPE.USBHID)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Printer is in USB HID Communication Mode");
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Connect to printer on " + commPortSettings.UsbPortCompleteName);

                try
                {
                    // open port
                    // --------------
                    ccomLayer.Open(commPortSettings.CommPortType,
                                        commPortSettings.UsbPortCompleteName,
                                        0,
                                        0,
                                        300);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Comm port opened");
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Open port KO");
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: err=" + ex.CErrorCode);
                    ccomLayer.Close();
                    switch (ex.CErrorCode)
                    {
                        case CommLayer.PridaRixError.PRIDARIXERR_COMMPORTBUSY:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY);

                        default:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                    }
                }

                // printer communication handshaking...
                // -------------------------------------
                if (ccomLayer.HandshakeCommunication(ref printerData))
                {
                    printerData.PrinterAlreadyInit = true;
                    ccomLayer.Close();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Communication Manager: Init OK");
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Init KO");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }
            }
            // USB SCANNER COMMUNICATION
            else if (commPortSettings.CommPortType == ComPort.COMMPORTTYPE.USBSCANNER)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Printer is in USB Scanner Communication Mode");
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Connect to printer on " + commPortSettings.UsbPortCompleteName);

                try
                {
                    // open port
                    // --------------
                    ccomLayer.Open(commPortSettings.CommPortType,
                                        commPortSettings.UsbPortCompleteName,
                                        0,
                                        0,
                                        300);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Comm port opened");
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Open port KO");
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: err=" + ex.CErrorCode);
                    ccomLayer.Close();
                    switch (ex.CErrorCode)
                    {
                        case CommLayer.PridaRixError.PRIDARIXERR_COMMPORTBUSY:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY);

                        default:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                    }
                }

                // The layer's port is cast to UsbScannerPort, so this branch assumes GetComPort
                // returns that type once a USBSCANNER open has succeeded. When its c_ field is
                // true, the handshake is skipped, the port is closed, and ERR_PRNNOTFOUND is
                // thrown.
                if (((UsbScannerPort)ccomLayer.GetComPort()).isSpecialScanner)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: scanner port KO");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }

                // printer communication handshaking...
                // -------------------------------------
                if (ccomLayer.HandshakeCommunication(ref printerData))
                {
                    printerData.PrinterAlreadyInit = true;
                    ccomLayer.Close();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Communication Manager: Init OK");
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Init KO");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }
            }
            // ETHERNET PORT COMMUNICATION
            else if (commPortSettings.CommPortType == ComPort.COMMPORTTYPE.ETHERNET)
            {
                string sTemp;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Connect to printer on ethernet port");

                // The Ethernet target is passed to Open as one string. For address A and port P,
                // it becomes "A:P", the form CommLayer splits.
                sTemp = string.Format("{0}:{1}", commPortSettings.EthPortIPAddress, commPortSettings.EthPortIPPort);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "ETHPort : " + sTemp);

                try
                {
                    // open port
                    // --------------
                    ccomLayer.Open(commPortSettings.CommPortType,
                                   sTemp,
                                        0,
                                        0,
                                        300);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Comm port opened");
                }
                catch (PridaRixException ex)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Open port KO");
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: err=" + ex.CErrorCode);
                    ccomLayer.Close();
                    switch (ex.CErrorCode)
                    {
                        case CommLayer.PridaRixError.PRIDARIXERR_COMMPORTBUSY:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY);

                        default:
                            throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                    }
                }

                // printer communication handshaking...
                // -------------------------------------
                if (ccomLayer.HandshakeCommunication(ref printerData))
                {
                    printerData.PrinterAlreadyInit = true;
                    ccomLayer.Close();
                    // Only the Ethernet success path waits 500 ms after closing, so this call
                    // returns half a second later than the other port types.
                    System.Threading.Thread.Sleep(500);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Communication Manager: Init OK");
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Communication Manager: Init KO");
                    ccomLayer.Close();
                    // A failed Ethernet handshake is reported as ERR_PRNNOTFOUND, the same as in
                    // the other single-port branches.
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
                }
            }
            else
            {
                // Any other port type throws ERR_PRNNOTFOUND without opening anything, and
                // PrinterAlreadyInit stays false.
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }
            // This exit log is written only on success, because every failure path above throws
            // before reaching it.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Exit PrnCom_Init()");
        }
    }
}
