/*
 * Upgrades a printer from a PSW package through two entry points that share one port rule. USB
 * printer, HID and scanner ports pass, and an RS-232C port passes only when it is virtual; any
 * other port shows a stop message without waiting for it and returns false. StartUpgrade_PSW1
 * sends the package data once through SendPswData and passes back its nullable result.
 * StartUpgrade_PSW2 first converts the component list, then sends the firmware if there is any,
 * pauses, and hands the remaining modules to SendAllModules. The private helpers split a byte
 * stream into length-prefixed records, match a four-byte pattern and write a two-byte command.
 */
#region //Using
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using TelveBex;
using TelveBex.CommunicationPorts;
using TelveBex.Communication;
using TelveBex.Windows;

using TelveBex.Models.UpgradeItems;

using TelveBex.Upgrade;

using static TelveBex.PrinterSetException;

#endregion

/*============================================================================*/
namespace PrinterUpgrade
{
    /*============================================================================*/
    internal sealed partial class PswUpgrader : UpgradePrinter
    {
        /*============================================================================*/
        public PswUpgrader()
        {
            // Every instance carries ModeSix from construction on, before either entry point can
            // be called.
            this.UpgradeMode = UpgradePrinter.UPGRADEMODE.ModeSix;
        }

        /*============================================================================*/
        /// <summary>
        /// start upgrade for PSW only.
        /// </summary>
        /// <param name="stUpgradeDataInfo">Upgrade Data Info</param>
        /// <param name="objCommLayer">Communication Layer</param>
        /// <param name="objPSW">PSW</param>
        /// <param name="stCommPortSettings">Port Settings</param>
        /// <param name="objWindow">Message Window</param>
        /// <param name="objMultiLangView">MultiLang View</param>
        /// <param name="objPSWComponents">PSW Components</param>
        /// <param name="bMultiLang">True: Show MultiLang Message, False: Don't show</param>
        /// <param name="bUseMHeader">True: Use Header, False: Don't use</param>
        /// <param name="ePrinterSetError">Error</param>
        /// <returns>True: Succeeded, False: Failed</returns>
        /*============================================================================*/
        public override bool? StartUpgrade_PSW1(UpgradeDataInfo stUpgradeDataInfo,
            CommLayer objCommLayer,
            PSWFile objPSW,
            CommPortSettings stCommPortSettings,
            Window objWindow,
            object objMultiLangView,
            PSWComponents objPSWComponents,
            bool bMultiLang,
            bool bUseMHeader,
            ref PrinterSetError ePrinterSetError)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Enter");

            bool? bUpgradeStatus = false;
            // The three USB port types skip the inner check; any other type must be an RS-232C
            // port that reports itself virtual, so a physical RS-232C port is rejected.
            if (objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.USBPRN
                && objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.USBHID
                && objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.USBSCANNER)
            {
                if (objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.SERIAL || !objCommLayer.IsVirtualPort())
                {
                    // BeginInvoke queues the message on the window's UI thread and does not wait,
                    // so false is returned before the user has seen or closed the box.
                    objWindow.Dispatcher.BeginInvoke(
                      DispatcherPriority.Normal, new System.Action(
                          delegate
                          {
                              CustomMessageBox.ShowOK("The selected port is not supported for this upgrade.",
                                  "Printer Upgrade", System.Windows.MessageBoxImage.Stop);
                          }
                      ));
                    return false;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Virtual port in use");
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Start Header Update_PSW");
            // The nullable result is returned unchanged, so a null from SendPswData reaches the
            // caller as null, not false.
            bUpgradeStatus = SendPswData(stUpgradeDataInfo, objCommLayer, objPSW, stCommPortSettings, objWindow, objMultiLangView, bMultiLang);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Format("Header Update_PSW result: {0}", bUpgradeStatus));

            return bUpgradeStatus;
        }

        /*============================================================================*/
        /// <summary>
        /// start upgrade for PSW only.
        /// </summary>
        /// <param name="stUpgradeDataInfo">Upgrade Data Info</param>
        /// <param name="objCommLayer">Communication Layer</param>
        /// <param name="objPSW">PSW</param>
        /// <param name="stCommPortSettings">Port Settings</param>
        /// <param name="objWindow">Message Window</param>
        /// <param name="objMultiLangView">MultiLang View</param>
        /// <param name="objPSWComponents">PSW Components</param>
        /// <param name="bMultiLang">True: Show MultiLang Message, False: Don't show</param>
        /// <param name="bUseMHeader">True: Use Header, False: Don't use</param>
        /// <param name="ePrinterSetError">Error</param>
        /// <returns>True: Succeeded, False: Failed</returns>
        /*============================================================================*/
        public override bool? StartUpgrade_PSW2(UpgradeDataInfo stUpgradeDataInfo,
            CommLayer objCommLayer,
            PSWFile objPSW,
            CommPortSettings stCommPortSettings,
            Window objWindow,
            object objMultiLangView,
            PSWComponents objPSWComponents,
            bool bMultiLang,
            bool bUseMHeader,
            ref PrinterSetError ePrinterSetError)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Enter");
            // Runs before the port check, so the component list is converted even when the port is
            // then rejected and false is returned.
            objPSWComponents.ConvertModuleBeforeToAfter();

            if (objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.USBPRN
                && objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.USBHID
                && objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.USBSCANNER)
            {
                if (objCommLayer.GetCommPortType() != ComPort.COMMPORTTYPE.SERIAL || !objCommLayer.IsVirtualPort())
                {
                    objWindow.Dispatcher.BeginInvoke(
                      DispatcherPriority.Normal, new System.Action(
                          delegate
                          {
                              CustomMessageBox.ShowOK("The selected port is not supported for this upgrade.",
                                  "Printer Upgrade", System.Windows.MessageBoxImage.Stop);
                          }
                      ));
                    return false;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Virtual port in use");
            }

            bool? bResultStatus = true;
            // Milliseconds; used both for the pause after the firmware and as the timing value
            // handed to SendAllModules.
            int iEstimatedTime = 10000;

            // Without a firmware component nothing goes through SendPswData, and control passes
            // straight to sending the modules.
            if (objPSWComponents.HasComponent(PSWComponents.PSWCOMPONENTS.FW))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Start Upgrade_PSW");
                bResultStatus = SendPswData(stUpgradeDataInfo, objCommLayer, objPSW, stCommPortSettings,
                    objWindow, objMultiLangView, bMultiLang);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                    string.Format("Upgrade_PSW result: {0}", bResultStatus));

                // A null result from SendPswData, where the user declined, stops here too and is
                // returned as null.
                if (bResultStatus != true)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Upgrade_PSW failed");
                    return bResultStatus;
                }

                // A package with firmware and no remaining modules ends here with true, skipping
                // both the pause and SendAllModules.
                if (!objPSWComponents.HasAfterModules())
                {
                    return true;
                }

                // Blocks the calling thread for 10,000 ms between the firmware transfer and the
                // first module.
                Thread.Sleep(iEstimatedTime);
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "No firmware in PSW");
            }

            // Reached when the firmware succeeded and modules remain, or when there is no firmware
            // at all; ePrinterSetError is passed by reference, so the callee may set it alongside
            // a false result.
            if (!SendAllModules(objCommLayer, objPSW, objPSWComponents, objMultiLangView, iEstimatedTime, false, true, ref ePrinterSetError))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Sending modules failed");
                return false;
            }

            return true;
        }

        #region //Filter
        /*============================================================================*/
        /// <summary>
        /// Make list of arrays from byte array, skipping '$' bytes
        /// </summary>
        /// <param name="data">array</param>
        /// <returns>list of array</returns>
        /*============================================================================*/
        private List<byte[]> Filter(byte[] data)
        {
            byte head = 0;
            byte length = 0;
            List<byte[]> list = new List<byte[]>();
            List<byte> array = null;
            int index = 0;

            // Records are a head byte, a length byte, then that many payload bytes, while a '$'
            // head is a lone separator byte with no length. For example { 'A', 2, 0x10, 0x20, '$'
            // } yields one array { 'A', 2, 0x10, 0x20 }, and the '$' is skipped.
            while (true)
            {
                // Precondition: data holds at least one byte, and each record's declared length
                // fits within the array.
                head = data[index++];

                // Generate Array
                if (head != (byte)'$')
                {
                    array = new List<byte>();
                    length = data[index++];

                    // The head and length bytes stay at the front of each output array, so each
                    // entry is the full record, length + 2 bytes long.
                    array.Add(head);
                    array.Add(length);

                    for (int i = 0; i < length; i++)
                    {
                        array.Add(data[index++]);
                    }

                    list.Add(array.ToArray());
                }

                // The end test runs after each record or separator, so the loop stops exactly when
                // the last record's payload or separator ends the data.
                if (index >= data.Length)
                {
                    break;
                }
            }

            return list;
        }
        #endregion

        #region //Header
        /*============================================================================*/
        private bool IsType(byte stSeqType, byte[] data)
        {
            // True only for a sequence type byte from '0' to '6' together with a data array of
            // exactly four bytes: '@' followed by three zero bytes. A null array or any other
            // length or content gives false.
            if (stSeqType >= (byte)'0' && stSeqType <= (byte)'6')
            {
                if (data != null)
                {
                    if (data.Length == 0x04)
                    {
                        if (data[0] == '@')
                        {
                            if (data[1] == 0x00)
                            {
                                if (data[2] == 0x00)
                                {
                                    if (data[3] == 0x00)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region //Process Functions
        /*============================================================================*/
        private bool SetData(CommLayer commPort)
        {
            // Writes a fixed two-byte command and reads no reply. Any exception from Write is
            // logged and turned into false, so true means only that the write did not throw.
            byte[] cmd = { 0x1C, 0xEE };

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Set Data");

            try
            {
                commPort.Write(cmd);
            }
            catch (Exception ex)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ex);
                return false;
            }

            return true;
        }
        #endregion
    }
}
