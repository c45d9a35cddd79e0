/*
 * Drives one firmware upgrade of a printer over a CommLayer connection. StartUpgrade_PSW2 sends
 * the module set in two passes around the firmware step, while StartUpgrade_PSW1 runs only the
 * firmware step. StartCommunicationUpgrade reopens the port and reads the printer's release in a
 * handshake. It compares that release with the package release and may ask the user or skip, then
 * cuts the image into equal banks and hands them with a checksum to SendBanks. SendBanks writes a
 * start command, every bank and a closing command, then waits by port type for the printer to
 * finish flashing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using TelveBex;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Models.BlackmarkIntItems;
using TelveBex.Models.UpgradeItems;
using static TelveBex.PrinterSetException;
using TelveBex.Upgrade;
using System.Windows.Controls;
using TelveBex.Tools;
using TelveBex.Windows;
using System.Threading;

namespace PrinterUpgrade
{
    internal sealed partial class PrinterUpgrader2 : UpgradePrinter
    {
        /// <summary>
        /// Sets U3 as the upgrade mode on the base UpgradePrinter after the base constructor has
        /// run.
        /// </summary>
        public PrinterUpgrader2() 
            : base()
        {
            this.UpgradeMode = UpgradePrinter.UPGRADEMODE.ModeThree;
        }

        /// <summary>
        /// Runs only the firmware step: no module components are sent and error is left untouched.
        /// The result is StartCommunicationUpgrade's: true, false, or null when the user declines a
        /// forced upgrade.
        /// </summary>
        public override bool? StartUpgrade_PSW1(UpgradeDataInfo upgradeInfoData, CommLayer commLayer, PSWFile fileData, CommPortSettings commPortSettings, Window mainWindow, object formWaiting, PSWComponents pswComponents, bool isForceUpgrade, bool bypassChecksum, ref PrinterSetError error)
        {
            bool? ret = null;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Start upgrade - PSW1");

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Communication start - PSW2");

            ret = StartCommunicationUpgrade(upgradeInfoData, commLayer, fileData, commPortSettings, mainWindow, formWaiting, isForceUpgrade);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "StartUpgrade_PSW1 ret:" + ret);
            return ret;
        }

        public override bool? StartUpgrade_PSW2(UpgradeDataInfo upgradeInfoData, CommLayer commLayer, PSWFile fileData, CommPortSettings commPortSettings, Window mainWindow, object formWaiting, PSWComponents pswComponents, bool isForceUpgrade, bool bypassChecksum, ref PrinterSetError error)
        {
            bool? ret = null;
            // Used both as the delay passed to SendAllModules and as a Thread.Sleep argument.
            // Thread.Sleep takes milliseconds, so the pause before the after modules lasts ten
            // seconds.
            int usDelay = 10000;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Module conversion after");
            // Runs before either SendAllModules pass, so both passes work on the converted
            // component set.
            pswComponents.ConvertModuleBeforeToAfter();

            // The first pass passes true, false as its flags, the reverse of the second pass
            // below. Any failure here stops the upgrade before the firmware step is reached.
            if (!SendAllModules(commLayer, fileData, pswComponents, formWaiting, usDelay, true, false, ref error))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error during sending modules - boot mode");
                return false;
            }

            if (pswComponents.HasComponent(PSWComponents.PSWCOMPONENTS.FW))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Communication start - PSW2");

                // A null result, returned when the user declines a forced upgrade, aborts too and
                // is returned as null.
                ret = StartCommunicationUpgrade(upgradeInfoData, commLayer, fileData, commPortSettings, mainWindow, formWaiting, isForceUpgrade);
                if (ret != true)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error during communication upgrade");
                    return ret;
                }
            }

            // Updates the waiting window before the second pass. The ten second sleep runs only
            // when after modules exist.
            WaitingWindow.SetWaitingWindowText(formWaiting, Rsc.Rs.StartUpgrade_Neos_1, string.Format(Rsc.Rs.StartUpgrade_Common_3, new object[0]), Rsc.Rs.StartUpgrade_Common_2);

            //Apply of after modules
            if (pswComponents.HasAfterModules())
                Thread.Sleep(usDelay);

            // This is the second pass. True is returned only when both passes succeed and the
            // firmware step, if present, did not return false.
            if (!SendAllModules(commLayer, fileData, pswComponents, formWaiting, usDelay, false, true, ref error))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error during sending modules - second pass");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the banks were sent or when no upgrade is needed, false on any
        /// failure, and null when the user declines the confirmation dialog.
        /// </summary>
        internal bool? StartCommunicationUpgrade(UpgradeDataInfo upgradeInfoData, CommLayer commLayer, PSWFile fileData, CommPortSettings commPortSettings, System.Windows.Window mainWindow, object formWaiting, bool isForceUpgrade)
        {
            FirmwareVersionInfo versionInfo = new FirmwareVersionInfo();
            UTF8Encoding encoding = new UTF8Encoding();

            bool isUpgradeFWSameComplete = false;
            bool isUpgradeFWSameVersion = false;

            int numBanks = 0;
            int sizeBank = 0;
            byte[] dataBuffer = null;

            // Bank count, bank size and image buffer come from the binary header for HEADER_BIN
            // packages and from the software module header for every other type.
            if (fileData.PswType == PSWFile.PSWTYPE.TYPE1)
            {
                numBanks = fileData.GetHeaderBin().iNumBanks;
                sizeBank = (int)fileData.GetHeaderBin().uiBinSize;
                dataBuffer = fileData.GetHeaderBin().bBinBuffer;
            }
            else //firmware
            {
                numBanks = fileData.GetHeaderModuleSoftware().iNumBank;
                sizeBank = (int)fileData.GetHeaderModuleSoftware().uiBankDim;
                dataBuffer = fileData.GetHeaderModuleSoftware().bDataBuffer;
            }

            // A zero count or size leaves nothing to send, so the connection is closed and the
            // step fails.
            if (numBanks == 0 || sizeBank == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "numBanks == 0 || sizeBank == 0");
                if (numBanks == 0)
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "numBanks:" + numBanks);
                if (sizeBank == 0)
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "sizeBank:" + sizeBank);
                commLayer.Close();
                return false;
            }

            //Open the com port
            int iCountErrorReopen = 0;
            // Makes up to nine ReOpen attempts, counting and logging each failure; the ninth
            // failure returns false. Every failed attempt except the last is followed by a five
            // second pause, so the loop gives up after about forty seconds of waiting.
            while (true)
            {
                try
                {
                    commLayer.ReOpen();
                    break;
                }
                catch (Exception)
                {
                    iCountErrorReopen++;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error while opening the communication iteration:" + iCountErrorReopen);
                    if (iCountErrorReopen >= 9)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Unable to open the communication");
                        return false;
                    }
                }

                Thread.Sleep(5000);
            }
            // The handshake fills printerData with the printer's firmware release. If it fails,
            // the connection is closed before returning false.
            PrinterData printerData = new PrinterData();

            //Retrieve version
            if (!commLayer.HandshakeCommunication(ref printerData))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error during HandshakeCommunication");
                commLayer.Close();
                return false;
            }

            versionInfo.FirmwareRelease = printerData.PrinterFWRel;
            versionInfo.PswRelease = fileData.GetHeaderPrinter().strReleasePSW;
            // Puts a dot after the first character of the package release, so "123" becomes
            // "1.23", before comparing it with the printer's release text. The comparisons below
            // are culture-aware string comparisons, not numeric ones. Equal text marks the same
            // version, and a package release that sorts before the printer's marks the printer as
            // newer.
            versionInfo.PswRelease = versionInfo.PswRelease.Insert(1, ".");

            //If the current printer binary is the same as that provided for update, do not upgrade it
            if (string.Compare(versionInfo.PswRelease, versionInfo.FirmwareRelease) == 0)
                isUpgradeFWSameComplete = true;
            //If the printer binary version is greater than the binary version provided for update, do not upgrade it
            if (string.Compare(versionInfo.PswRelease, versionInfo.FirmwareRelease) < 0)
                isUpgradeFWSameVersion = true;

            // The dialog is shown only for a forced upgrade that has a window and a package that
            // is the same or older. A forced upgrade without a window falls to the command line
            // checks in the else branch.
            if ((isUpgradeFWSameComplete || isUpgradeFWSameVersion) && mainWindow != null && isForceUpgrade)
            {
                UpgradeConfirmation2 confirmation = new UpgradeConfirmation2();
                confirmation.VersionInfo = versionInfo;
                // Accepted starts true because AskToConfirm can only clear it. Dispatcher.Invoke
                // runs the dialog on the UI thread and blocks until it returns, so Accepted can be
                // read right after.
                confirmation.Accepted = true;
                mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(confirmation.AskToConfirm));
                // Returning null lets callers tell a declined upgrade apart from a failure (false)
                // and from success (true).
                if (!confirmation.Accepted)
                    return null;
            }
            else
            {
                // Without a forced upgrade, an equal or older package counts as done and returns
                // true, unless the matching command line switch allows it to be flashed anyway.
                if (CommandLineVars.AllowUpdateIfEqual == false && isUpgradeFWSameComplete)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Upgrade is not needed, versions are same");
                    return true;
                }

                if (CommandLineVars.AllowUpdateIfMinor == false && isUpgradeFWSameVersion)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Upgrade is not needed, current FW version is greater then upgrade one");
                    return true;
                }
            }

            List<byte[]> dataBuffers = new List<byte[]>();

            // Cuts the image into numBanks copies of sizeBank bytes each. With 4 banks of 0x10000
            // bytes, the copies start at offsets 0, 0x10000, 0x20000 and 0x30000. Array.Copy
            // throws if dataBuffer is shorter than numBanks times sizeBank.
            for (int i = 0; i < numBanks; i++)
            {
                byte[] bankData = new byte[sizeBank];
                Array.Copy(dataBuffer, (i * sizeBank), bankData, 0, sizeBank);
                dataBuffers.Add(bankData);
            }

            ulong chk = 0;
            ulong cfrequency = 0;

            // Fills chk and cfrequency by reference from the banks. SendBanks puts only their low
            // 16 bits into the closing command.
            UpgradePrinter.GetCheckSumNeosUsb(dataBuffers, (int)sizeBank, ref chk, ref cfrequency);

            // isUpgradeFWSameComplete tells SendBanks whether the releases were equal; if so, it
            // skips waiting for the printer to finish flashing.
            if (!SendBanks(commLayer, dataBuffers, chk, cfrequency, isUpgradeFWSameComplete, formWaiting))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error while doing upgrade!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the start command, each bank in order and the closing command over the same
        /// connection, returning false on the first write that throws. The write packet size and
        /// timeout are raised for the transfer and put back before every return.
        /// </summary>
        bool SendBanks(CommLayer commLayer, List<byte[]> dataBuffers, ulong checksum, ulong frequency, bool isSameVersion, object formWaiting)
        {
            int oldPacketSize = 0;
            const int packetSize = 0xE000;
            int oldTimeout = 0;

            Action waitAction = null;
            Action portAction = null;

            CommSession session = new CommSession();
            session.Comm = commLayer;
            session.Succeeded = true;

            // Saves the packet size and write timeout in force so they can be restored on every
            // exit.
            oldTimeout = session.Comm.GetTimeoutWrite();
            session.Comm.GetWPacketSize(ref oldPacketSize);
            session.Comm.SetWPacketSize(packetSize);
            session.Comm.SetTimeoutWrite(10000);
            int bankCount = dataBuffers.Count();

            // Both commands start with 0x1C. The fourth byte of each holds the last bank index,
            // bankCount minus one, so four banks give 3. The byte cast keeps only the low eight
            // bits of that index.
            var commands = new 
            {
                Initial = new byte[] { 0x1C, 0xFD, 0, (byte)(bankCount - 1) },
                Overall = new byte[] { 0x1C, 0xFF, 0, 0, 0, 0, 0, 0 }
            };

            commands.Initial[3] = (byte)(bankCount - 1);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Information to printer packet");
            try
            {
                session.Comm.Write(commands.Initial);
            }
            catch (Exception)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error while sending flashingInitialCommand during upgrade!");
                session.Comm.SetWPacketSize(oldPacketSize);
                session.Comm.SetTimeoutWrite(oldTimeout);
                return false;
            }

            for (int bankIndex = 0; bankIndex < bankCount; bankIndex++)
            {
                // Gives the integer percentage of banks sent so far; bank 2 of 3 gives 200 / 3 =
                // 66.
                int percent = 100 * (bankIndex + 1) / bankCount;
                WaitingWindow.SetWaitingWindowText(formWaiting,
                    Rsc.Rs.StartUpgrade_Neos_3, 
                    $"Bank {(bankIndex + 1)}/{bankCount} ({percent}%)",
                    Rsc.Rs.StartUpgrade_Common_2
                );
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, $"Bank number:{(bankIndex + 1)}");

                byte[] bankData = dataBuffers[bankIndex];
                try
                {
                    session.Comm.Write(bankData);
                }
                catch (Exception)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error while sending flash initial");
                    session.Comm.SetWPacketSize(oldPacketSize);
                    session.Comm.SetTimeoutWrite(oldTimeout);
                    return false;
                }

            }

            commands.Overall[2] = 0;
            commands.Overall[3] = (byte)(bankCount - 1);
            // The closing command carries the low 16 bits of the checksum in bytes 4 and 5 and
            // those of the frequency in bytes 6 and 7, high byte first. A checksum of 0x12345 is
            // sent as 0x23, 0x45.
            commands.Overall[4] = (byte)((checksum >> 8) & 255);
            commands.Overall[5] = (byte)((checksum) & 255);
            commands.Overall[6] = (byte)((frequency >> 8) & 255);
            commands.Overall[7] = (byte)((frequency) & 255);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Overall information to printer packet");
            try
            {
                session.Comm.Write(commands.Overall);
            }
            catch (Exception)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error while sending flashingInitialCommand during upgrade!");
                session.Comm.SetWPacketSize(oldPacketSize);
                session.Comm.SetTimeoutWrite(oldTimeout);
                return false;
            }

            //SetRestore
            session.Comm.SetWPacketSize(oldPacketSize);
            session.Comm.SetTimeoutWrite(oldTimeout);

            // When the releases were equal, no wait follows. Otherwise USB printer ports and
            // serial ports wait for flashing, while other port types fall through to the final
            // return with Succeeded still true.
            if (!isSameVersion)
            {
                if (session.Comm.GetCommPortType() == TelveBex.CommunicationPorts.ComPort.COMMPORTTYPE.USBPRN)
                {
                    WaitingWindow.SetWaitingWindowText(formWaiting, Rsc.Rs.StartUpgrade_Neos_2, Rsc.Rs.StartUpgrade_Neos_5, Rsc.Rs.StartUpgrade_Common_2);

                    // Succeeded is cleared before the wait, so the result is whatever
                    // SendFlashingInitialWaitResponse leaves in it. Invoke blocks until that wait
                    // returns on the UI dispatcher.
                    session.Succeeded = false;
                    Dispatcher dispatcher = Application.Current.Dispatcher;
                    if (waitAction == null)
                        waitAction = new Action(session.SendFlashingInitialWaitResponse);
                    dispatcher.Invoke(waitAction, new object[0]);
                    return session.Succeeded;
                }

                if (session.Comm.GetCommPortType() == TelveBex.CommunicationPorts.ComPort.COMMPORTTYPE.SERIAL)
                {
                    if (session.Comm.IsVirtualPort())
                    {
                        // The context hands the session and the port, cast to BitSourceType, to
                        // the wait callback, which reports back through Session.Succeeded.
                        ComPortContext context = new ComPortContext();
                        context.Session = session;
                        context.ComPort = (BitSourceType)session.Comm.GetComPort();

                        if (context.ComPort.deviceId != null)
                        {
                            Dispatcher portDispatcher = Application.Current.Dispatcher;
                            if (portAction == null)
                                portAction = new Action(context.WaitVirtualPortResponse);
                            portDispatcher.Invoke(portAction, new object[0]);
                            return session.Succeeded;
                        }

                        // Without a callback to wait on, a virtual port gets a fixed thirty second
                        // pause and a real serial port a twelve second one. In both cases
                        // Succeeded is still true.
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait 30000 ms");
                        Thread.Sleep(30000);
                        return session.Succeeded;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait 12000 ms");
                    Thread.Sleep(12000);
                    return session.Succeeded;
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "End of banks upgrade");
            return session.Succeeded;
        }

        /// <summary>
        /// Holds the printer's release and the dotted package release, which both the comparison
        /// and the confirmation dialog use.
        /// </summary>
        internal sealed class FirmwareVersionInfo
        {
            public string FirmwareRelease;
            public string PswRelease;
        }

        internal sealed class UpgradeConfirmation2
        {
            public FirmwareVersionInfo VersionInfo;
            public bool Accepted;

            /// <summary>
            /// Shows a Yes/No box naming the package release as the target and the printer's
            /// release as current. Any answer but Yes clears Accepted.
            /// </summary>
            public void AskToConfirm()
            {
                string message = string.Format("Upgrade the printer to firmware {0}? Current firmware: {1}", VersionInfo.PswRelease, VersionInfo.FirmwareRelease);
                MessageBoxResult result = CustomMessageBox.ShowYesNo(message, "Firmware upgrade", MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes)
                    Accepted = false;
            }
        }

        internal sealed partial class CommSession
        {
            /// <summary>
            /// Shared with the wait callbacks, which report their outcome through Succeeded. Comm
            /// is the connection that every write goes through.
            /// </summary>
            public bool Succeeded;
            public CommLayer Comm;
        }

        internal sealed partial class ComPortContext
        {
            /// <summary>
            /// Carries the session and the port into WaitVirtualPortResponse, which runs on the UI
            /// dispatcher.
            /// </summary>
            public CommSession Session;
            public BitSourceType ComPort;
        }
    }
}
