/*
 * Upgrades a printer's firmware from a PSW release package, in one of two flows. StartUpgrade_PSW1
 * reads a module count from the upgrade configuration and goes straight to
 * StartUpgrade_SendAndTest. StartUpgrade_PSW2 also calls SendAllModules once before the firmware
 * step and once after it, with its two boolean flags swapped. StartUpgrade_SendAndTest reopens the
 * port, reads the printer's running release by handshake, asks the user through ConfirmDialog,
 * puts the image into bank groups with two checksums each, and calls StartUpgrade_Send per group,
 * retrying on some errors. StartUpgrade_Send reports failures through its ref return code, and the
 * caller uses that code to decide whether a retry is worthwhile.
 */
using TelveBex;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Models.UpgradeItems;
using static TelveBex.PrinterSetException;
using TelveBex.Tools;
using TelveBex.Upgrade;
using TelveBex.Views;
using TelveBex.Windows;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using XamlGeneratedNamespace;

namespace PrinterUpgrade
{
    sealed partial class PswUpgrader3 : UpgradePrinter
    {
        /// <summary>
        /// Selects ModeOne as the upgrade mode on the base UpgradePrinter before either
        /// StartUpgrade entry point is called.
        /// </summary>
        public PswUpgrader3()
            : base()
        {
            this.UpgradeMode = UpgradePrinter.UPGRADEMODE.ModeOne;
        }
        /// <summary>
        /// Sends only the firmware image. The result is null when the user declines in the
        /// confirmation dialog, true when the image was sent or the release check skipped sending,
        /// and false on any communication failure.
        /// </summary>
        public override Nullable<bool> StartUpgrade_PSW1(UpgradeDataInfo UPD, CommLayer Comm, PSWFile PSW, CommPortSettings Comm_Set, Window MainWindow, object WaitingWindow, PSWComponents PSWComponentsBin, bool Showinfo, bool AllowUpdateIfMInor, ref PrinterSetError DradaToError)
        {
            int NrConvertModule = 0;
            string[] tokens;
            Nullable<bool> UpgradeSuccess;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(5, 782117509, null, typeof(PaperCharacterizationTag)));
            // Defaults to 1 and keeps that value when the first configuration token is not an
            // integer. For "2;..." the count becomes 2; for "abc;..." or an empty string
            // Convert.ToInt32 throws FormatException, which is swallowed, so the count stays 1.
            NrConvertModule = 1;

            #region Get Number of upgrade modules
            string UC = UPD.UpgradeConfigurationSettings;
            // String.Split always returns at least one element, so the Length check below always
            // passes, and tokens[0] is the whole string when there is no semicolon.
            tokens = UC.Split(new char[] { ';' });

            if (tokens.Length >= 1)
            {
                try
                {
                    NrConvertModule = Convert.ToInt32(tokens[0], CultureInfo.InvariantCulture);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145121921, null, 8), NrConvertModule));
                }
                catch (Exception)
                { }
            }
            #endregion

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(3, 1734059183, null));
            // The count is passed on as NrModules, and StartUpgrade_Send only uses its USB and
            // virtual-port confirmation paths when this value is 0.
            UpgradeSuccess = StartUpgrade_SendAndTest(UPD, Comm, PSW, Comm_Set, MainWindow, WaitingWindow, NrConvertModule, Showinfo, ref DradaToError);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(7L, 1070620093, 5, 4), UpgradeSuccess));

            return UpgradeSuccess;
        }
        /// <summary>
        /// Runs three stages: the first SendAllModules pass, then the firmware through
        /// StartUpgrade_SendAndTest when the package has an FW component, then the second
        /// SendAllModules pass. A failure in any stage returns false at once, a declined firmware
        /// dialog returns null, and the result of the second pass is the final result.
        /// </summary>
        public override Nullable<bool> StartUpgrade_PSW2(UpgradeDataInfo UPD, CommLayer Comm, PSWFile PSW, CommPortSettings Comm_Set, Window MainWindow, object WaitingWindow, PSWComponents PSWComponentsBin, bool Showinfo, bool AllowUpdateIfMInor, ref PrinterSetError DradaToError)
        {
            int NrConvertModule = 0;
            string[] tokens = null;
            Nullable<bool> UpgradeSuccess = null;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, TelveBex.App.DecryptString(4, 'F', 2, 1812919639));
            NrConvertModule = 1;

            #region Get Number of upgrade modules
            string UC = UPD.UpgradeConfigurationSettings;
            tokens = UC.Split(new char[] { ';' });

            if (tokens.Length >= 1)
            {
                try
                {
                    // Same rule as in StartUpgrade_PSW1: a token that is not numeric leaves the
                    // count at 1.
                    NrConvertModule = Convert.ToInt32(tokens[0], CultureInfo.InvariantCulture);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145121921, WaitingWindow, 8), NrConvertModule));
                }
                catch (Exception)
                { }

                // Convert modules BEFORE to AFTER
                try
                {
                    // The modules are converted when either of two fixed markers appears anywhere
                    // in the configuration string. Exceptions are swallowed, so the upgrade goes
                    // on with the modules unconverted.
                    if (UPD.UpgradeConfigurationSettings.IndexOf(GeneratedInternalTypeHelper.DecodeString(0, 1734059099, null)) != -1 ||
                        UPD.UpgradeConfigurationSettings.IndexOf(UiHelpers.DecodeString(null, 2, 1108683312)) != -1)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(7, 782117562, null, typeof(TelveBex.ObjectToExport.ObjectToExportType))));
                        PSWComponentsBin.ConvertModuleBeforeToAfter();
                    }
                }
                catch (Exception)
                { }
            }
            #endregion

            // This one value, 10000 ms, is both the timeout handed to SendAllModules and the pause
            // between the firmware step and the second module pass.
            int Timeout = 10000;
            UpgradeSuccess = true;

            // First pass (flags true, false). If it fails, nothing else is sent, including the
            // firmware.
            if (!SendAllModules(Comm, PSW, PSWComponentsBin, WaitingWindow, Timeout, true, false, ref DradaToError))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057312312, 5, null));
                return false;
            }

            PSW.GetHeaders(PSWHeader.HTYPE.MODULE);

            // Without an FW component the firmware step is skipped and control goes straight to
            // the second module pass.
            if (PSWComponentsBin.HasComponent(PSWComponents.PSWCOMPONENTS.FW))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(3, 1734059183, null));
                UpgradeSuccess = StartUpgrade_SendAndTest(UPD, Comm, PSW, Comm_Set, MainWindow, WaitingWindow, NrConvertModule, Showinfo, ref DradaToError);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(6L, 1070620094, 6, 0), UpgradeSuccess));

                // A null result, meaning the user declined the dialog, stops here too and is
                // returned as null, as StartUpgrade_PSW1 returns it.
                if (UpgradeSuccess != true)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(7, 782117548, null, typeof(TelveBex.Views.UIToolsOpButton.ToolKind)));
                    return UpgradeSuccess;
                }

                // When the package has no after-modules, the method returns right after the
                // firmware and skips the 10 s pause.
                if (!PSWComponentsBin.HasAfterModules())
                {
                    return true;
                }

                // Blocks the calling thread for the full Timeout before the second module pass.
                Thread.Sleep(Timeout);
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 0, 40858811, null));
            }

            // Second pass (flags false, true). Its result decides the whole upgrade.
            if (SendAllModules(Comm, PSW, PSWComponentsBin, WaitingWindow, Timeout, false, true, ref DradaToError))
            {
                return true;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057312309, 8, null));
            return false;
        }
        /// <summary>
        /// Returns null when the user declines, and true without sending when the release check
        /// skips the upgrade. It returns false when the image is empty, the port cannot be
        /// reopened, the handshake fails or the retries run out. Otherwise it returns true after
        /// every group is sent.
        /// </summary>
        Nullable<Boolean> StartUpgrade_SendAndTest(UpgradeDataInfo UPD, CommLayer Comm, PSWFile PSW, CommPortSettings Comm_Set, Window MainWindow, object WaitingWindow, Int32 NrModules, Boolean Showinfo, ref PrinterSetError DradaToError)
        {
            VersionInfo Versions = new VersionInfo();
            Boolean IsSameRelease = false;
            Boolean IsMinorRelease = false;
            Int32 MaxRetries = 3;
            // The capacity of BanksPerGroup. A zero entry marks the end of the group list.
            Int32 MaxGroups = 250;
            Byte[] BanksPerGroup = new byte[MaxGroups];
            Byte NrGroups = 0;
            Int32 NrBanks = 0;
            Int32 BankSize = 0;
            Byte[] Data = null;

            // PswType 0 takes bank count, bank size and data from the bin header. Every other type
            // uses the module-software header.
            if (PSW.PswType == 0)
            {
                NrBanks = PSW.GetHeaderBin().iNumBanks;
                BankSize = (int)PSW.GetHeaderBin().uiBinSize;
                Data = PSW.GetHeaderBin().bBinBuffer;
            }
            else
            {
                NrBanks = PSW.GetHeaderModuleSoftware().iNumBank;
                BankSize = (int)PSW.GetHeaderModuleSoftware().uiBankDim;
                Data = PSW.GetHeaderModuleSoftware().bDataBuffer;
            }

            // A package with zero banks or zero bank size closes the port and fails before any
            // contact with the printer.
            if (NrBanks == 0 || BankSize == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689610511, 8, 0L));
                if (NrBanks == 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(BlackmarkAutosetTag.DecryptString(11L, 1070620042, 4, 10), NrBanks));
                }
                if (BankSize == 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextWide(689610732, 7, 6L), BankSize));
                }
                Comm.Close();
                return false;
            }

            // All banks go into one group. For 40 banks, BanksPerGroup becomes {40, 0, ...} and
            // NrGroups becomes 1, and the 0 in slot 1 ends the splitting loop below.
            BanksPerGroup[NrGroups++] = (byte)NrBanks;
            BanksPerGroup[NrGroups] = 0;
            // Resets the inherited UpgradeOutputString status text before the send starts.
            UpgradeOutputString = ConsoleManager.DecodeText(1057311288, 1, null);

            #region Open the printer
            // Makes up to 9 reopen attempts with 5 s between them, so about 40 s of sleeping
            // before the method gives up. It returns false directly from the catch on the ninth
            // failure.
            int ReopenRetries = 0;
            while (true)
            {
                try
                {
                    Comm.ReOpen();
                    break;
                }
                catch (Exception)
                {
                    ReopenRetries++;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextObject(1145121473, null, 8), ReopenRetries));
                    if (ReopenRetries >= 9)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(8, 1734058421, null));
                        return false;
                    }
                }
                Thread.Sleep(5000);
            }
            #endregion

            #region Check Printer FW Version
            PrinterData PD = new PrinterData();
            // The handshake fills PD with the printer's data, including the firmware release used
            // in the comparison below.
            if (!Comm.HandshakeCommunication(ref PD))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609089, 3, 10L));
                Comm.Close();
                return false;
            }

            Versions.FirmwareVersion = PD.PrinterFWRel;
            Versions.PswVersion = PSW.GetHeaderPrinter().strReleasePSW;
            // Inserts a fixed text after the first character of the package release. The
            // comparisons below, the dialog and the Ethernet re-check all use this altered string.
            Versions.PswVersion = Versions.PswVersion.Insert(1, BlackmarkAutosetTag.DecryptString(10L, 1070620060, 7, 0));

            // string.CompareTo compares by current-culture text order, not by numbers. Equal text
            // sets IsSameRelease, and a package release that sorts lower than the printer's sets
            // IsMinorRelease.
            if (Versions.PswVersion.CompareTo(Versions.FirmwareVersion) <= 0)
            {
                if (Versions.PswVersion.CompareTo(Versions.FirmwareVersion) == 0)
                {
                    IsSameRelease = true;
                }
                if (Versions.PswVersion.CompareTo(Versions.FirmwareVersion) < 0)
                {
                    IsMinorRelease = true;
                }
            }

            // The dialog only appears with a main window and Showinfo set. Dispatcher.Invoke
            // blocks until the UI thread has shown it. Confirmed starts as true, so only an answer
            // other than Yes makes this method return null, and the port is left open when it
            // does.
            if (MainWindow != null && Showinfo)
            {
                ConfirmDialog Dialog = new ConfirmDialog();
                Dialog.Versions = Versions;
                Dialog.Confirmed = true;
                MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(Dialog.ShowConfirmation));
                if (!Dialog.Confirmed)
                {
                    return null;
                }
            }

            // The static CommandLineVars flags decide this, not the AllowUpdateIfMInor parameter.
            // An older or equal package is reported as success without any data being sent.
            if (!CommandLineVars.AllowUpdateIfMinor && IsMinorRelease)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, TelveBex.App.DecryptString(0, 'ý', 6, 1812918849));
                return true;
            }

            if (!CommandLineVars.AllowUpdateIfEqual && IsSameRelease)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057310891, 3, null));
                return true;
            }
            #endregion

            #region Split the data in groups of banks
            List<byte[]> GroupBuffers = new List<byte[]>();
            // Fixed at 50 entries, one checksum pair per group.
            UInt64[] CheckSums1 = new ulong[50];
            UInt64[] CheckSums2 = new ulong[50];
            int Group = 0;
            int BanksDone = 0;
            bool Running = true;

            // Each group copies BankSize times its bank count bytes from the start of Data. With
            // 65536-byte banks and 40 banks that is 2,621,440 bytes. Data must be at least that
            // long, or Array.Copy throws ArgumentException.
            while (Running)
            {
                int GroupSize = BankSize * BanksPerGroup[Group];
                byte[] GroupBuffer = new byte[GroupSize];
                Array.Copy(Data, GroupBuffer, GroupSize);
                GroupBuffers.Add(GroupBuffer);
                BanksDone += BanksPerGroup[Group];
                Group++;

                // The terminating zero ends the loop. With a single group this break always comes
                // first.
                if (BanksPerGroup[Group] == 0)
                {
                    break;
                }
                if (BanksDone == NrBanks)
                {
                    Running = false;
                }
            }

            for (Group = 0; Group < NrGroups; Group++)
            {
                byte[] GroupBuffer = GroupBuffers[Group];
                ulong CheckSum1 = 0;
                ulong CheckSum2 = 0;
                // The base class helper computes two checksums over the group's bytes.
                // StartUpgrade_Send later sends them to the printer.
                UpgradePrinter.GetCheckSumSmice18h(GroupBuffer, BankSize * BanksPerGroup[Group], ref CheckSum1, ref CheckSum2);
                CheckSums1[Group] = CheckSum1;
                CheckSums2[Group] = CheckSum2;
            }
            #endregion

            #region Send the groups
            Running = true;
            Group = 0;
            int Sequence = 0;
            int Retries = 0;
            int ReturnCode = 0;

            while (Running)
            {
                // Integer percentage of groups reached. With 1 group this gives 100 on the first
                // pass, and with 4 groups it gives 25, 50, 75, 100.
                int Percent = 100 * (Group + 1) / NrGroups;
                TelveBex.Windows.WaitingWindow.SetWaitingWindowText(WaitingWindow, ConsoleManager.DecodeText(1057312274, 5, null), string.Format(TelveBex.App.DecryptString(7, '\u0005', 12, 1812919679), Group + 1, NrGroups, Percent), ConsoleManager.DecodeText(1057311294, 7, null));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 4, 40858440, null), Group + 1));

                // Sequence is the index of the group's first bank. ReturnCode is shared across
                // iterations and is only changed where StartUpgrade_Send assigns it.
                Boolean Sent = StartUpgrade_Send(Comm, GroupBuffers[Group], BankSize, BanksPerGroup[Group], CheckSums1[Group], CheckSums2[Group], Sequence, ref ReturnCode, Versions.PswVersion, IsSameRelease, NrModules, WaitingWindow);

                if (Sent)
                {
                    Retries = 0;
                    UpgradeOutputString = ConsoleManager.DecodeText(1057311288, 1, null);
                    // Moves Sequence past the banks just sent, so the next group's InitFlash and
                    // WriteBlock start at the following bank number.
                    Sequence += BanksPerGroup[Group];
                    Group++;
                    if (Group >= NrGroups)
                    {
                        Running = false;
                        // A 3 s pause after the last group, before returning true.
                        Thread.Sleep(3000);
                    }
                }
                else if (ReturnCode == 110 || ReturnCode == 107 || ReturnCode == 108 || ReturnCode == 111 || ReturnCode == 116 || ReturnCode == 5)
                {
                    // These codes end the upgrade with no retry. Pushing Retries past MaxRetries
                    // makes the check after the loop return false.
                    Running = false;
                    Retries = MaxRetries + 1;
                }
                else
                {
                    // Any other failure code is logged with its own text and then retried. Code
                    // 114 instead sets the signature error and stops.
                    switch (ReturnCode)
                    {
                        case 100:
                            UpgradeOutputString = SetDateTimeTag.DecodeNameString(7, 782117569, null, typeof(UiToolsOpNegative));
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UpgradeOutputString);
                            break;
                        case 101:
                        case 102:
                            UpgradeOutputString = UiHelpers.DecodeString(null, 7, 1108682849);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UpgradeOutputString);
                            break;
                        case 114:
                            UpgradeOutputString = TelveBex.App.DecryptString(4, '¡', NrModules, 1812919693);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UpgradeOutputString);
                            // Stored in the caller's ref error, so the caller can tell a signature
                            // rejection apart from other failures.
                            DradaToError = PrinterSetError.ERR_UPGRADESIGNATURE;
                            Running = false;
                            Retries = MaxRetries + 1;
                            break;
                        case 116:
                            UpgradeOutputString = GeneratedInternalTypeHelper.DecodeString(6, 1734059074, null);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UpgradeOutputString);
                            break;
                        case 115:
                        default:
                            UpgradeOutputString = ConsoleManager.DecodeTextObject(1145122168, null, 7);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UpgradeOutputString);
                            break;
                    }

                    // A failed group is resent with the same Sequence after 1 s. Retries reaches 3
                    // after three failures and the group is tried again; a fourth failure makes it
                    // 4, which is above 3, so the group is tried at most four times in all.
                    Retries++;
                    UpgradeOutputString = string.Format(SetDateTimeTag.DecodeNameString(4, 782118159, null, typeof(TelveBex.MainWindow.FilePrintContext)), Retries, MaxRetries);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UpgradeOutputString);
                    TelveBex.Windows.WaitingWindow.SetWaitingWindowText(WaitingWindow, TelveBex.App.DecryptString(8, 'ó', NrModules, 1812919796), string.Format(ConsoleManager.DecodeText(1057312492, 8, null), Group + 1, Retries, MaxRetries), ConsoleManager.DecodeText(1057311290, 3, null));
                    Thread.Sleep(1000);
                }

                if (Retries > MaxRetries)
                {
                    Running = false;
                }
            }
            #endregion

            // True only when the loop ended because every group was sent.
            return Retries <= MaxRetries;
        }
        /// <summary>
        /// Writes the InitFlash command, then each bank, then the WriteBlock command with
        /// checksums, and then confirms the result in a way chosen by port type and NrModules. The
        /// confirmation is by the acknowledgement byte, by ping and re-handshake over Ethernet, or
        /// by UI-thread helpers. iReturnCode tells the caller whether a retry is worthwhile, and
        /// Session.Succeeded is the returned result.
        /// </summary>
        Boolean StartUpgrade_Send(CommLayer Comm, Byte[] Buffer, Int32 PacketSize, Int32 NBuffers, UInt64 CheckSum1, UInt64 CheckSum2, int Sequence, ref int iReturnCode, string PSWRelease, bool IsSameRelease, Int32 NrModules, Object WaitingWindow)
        {
            int Temp;
            Byte[] SendBuffer;
            CommSession Session = new CommSession();
            Session.Comm = Comm;
            Session.Succeeded = false;
            Byte[] PROTOCOL_InitFlash = { 0x1C, 0xFD, 0x00, 0x00 };
            Byte[] PROTOCOL_WriteBlock = { 0x1C, 0xFF, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            // Init Flash Communication
            PROTOCOL_InitFlash[2] = (Byte)Sequence;
            // Bytes 2 and 3 hold the first and last bank numbers. Sequence 0 with 40 buffers gives
            // 0 and 39, and the byte casts keep only the low 8 bits.
            PROTOCOL_InitFlash[3] = (Byte)(Sequence + NBuffers - 1);
            try
            { Session.Comm.Write(PROTOCOL_InitFlash); }
            catch (Exception error1)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, error1);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(6, 782118208, null, typeof(UiToolsOpHMirrow)));
                // Code 111 is in the caller's stop list, so a failed InitFlash is never retried.
                iReturnCode = 111;
                return false;
            }

            // The data phase uses a 2500 ms write timeout. The old value is kept in Temp and
            // restored on every exit after this point. The write packet size is set to 48 and is
            // not restored.
            Temp = Session.Comm.SetTimeoutWrite(2500);
            Session.Comm.SetWPacketSize(48);
            for (int i = 0; i < NBuffers; i++)
            {
                TelveBex.Windows.WaitingWindow.SetWaitingWindowText(WaitingWindow, ConsoleManager.DecodeTextObject(1145122085, WaitingWindow, 7), string.Format(ConsoleManager.DecodeText(1057312483, 7, PSWRelease), i + 1, NBuffers), ConsoleManager.DecodeText(1057311289, 0, null));

                SendBuffer = new byte[PacketSize];
                // PacketSize is the bank size here, so bank i starts at i times PacketSize. With
                // 65536-byte banks, bank 2 starts at offset 131072.
                Array.Copy(Buffer, i * PacketSize, SendBuffer, 0, PacketSize);
                try { Session.Comm.Write(SendBuffer); }
                catch (Exception)
                {
                    Session.Comm.SetTimeoutWrite(Temp);
                    // Code 112 is not in the caller's stop list, so a failed data write leads to a
                    // retry of the whole group.
                    iReturnCode = 112;
                    return false;
                }
            }

            #region Send Upgrade code
            PROTOCOL_WriteBlock[2] = (Byte)Sequence;
            PROTOCOL_WriteBlock[3] = (Byte)(Sequence + NBuffers - 1);
            // Only the low 16 bits of each checksum are sent, high byte first. A CheckSum1 of
            // 0x12345 gives the bytes 0x23 and 0x45.
            PROTOCOL_WriteBlock[4] = (Byte)(CheckSum1 >> 8 & 0xFF);
            PROTOCOL_WriteBlock[5] = (Byte)(CheckSum1 & 0xFF);
            PROTOCOL_WriteBlock[6] = (Byte)(CheckSum2 >> 8 & 0xFF);
            PROTOCOL_WriteBlock[7] = (Byte)(CheckSum2 & 0xFF);

            // Limits the acknowledgement search below to 110 s. On USB ports each read also gets a
            // quarter of this, 27,500 ms.
            int CommTimeout = 110000;

            TelveBex.Windows.WaitingWindow.SetWaitingWindowText(WaitingWindow, TelveBex.App.DecryptString(5, '\u009F', 13, 1812918506), GeneratedInternalTypeHelper.DecodeString(6, 1734059063, null), ConsoleManager.DecodeText(1057311289, 0, null));
            try { Session.Comm.Write(PROTOCOL_WriteBlock); }
            catch (Exception)
            {
                Session.Comm.SetTimeoutWrite(Temp);
                return false;
            }
            #endregion

            Session.Comm.SetTimeoutWrite(Temp);

            // With NrModules 0 on a USB printer or scanner port, an equal release is taken as
            // success after 6 s. Otherwise the result is whatever Session.Succeeded holds after
            // ShowUpgradeResult has run on the UI thread.
            if (NrModules == 0 && (Session.Comm.GetCommPortType() == ComPort.COMMPORTTYPE.USBPRN || Session.Comm.GetCommPortType() == ComPort.COMMPORTTYPE.USBSCANNER))
            {
                if (IsSameRelease)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, TelveBex.App.DecryptString(5, '\u0016', PacketSize, 1812919305));
                    Thread.Sleep(6000);
                    Session.Succeeded = true;
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(Session.ShowUpgradeResult), new object[0]);
                }
            }
            else if (NrModules == 0 && Session.Comm.GetCommPortType() == 0 && Session.Comm.IsVirtualPort())
            {
                if (IsSameRelease)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, TelveBex.App.DecryptString(1, 'ì', PacketSize, 1812919309));
                    Thread.Sleep(6000);
                    Session.Succeeded = true;
                }
                else
                {
                    // PortContext carries the session and the port into ReadPortInfo on the UI
                    // thread. The cast through object throws InvalidCastException when the port
                    // object is not a BitSourceType.
                    PortContext Context = new PortContext();
                    Context.Session = Session;
                    Context.Port = (BitSourceType)(object)Session.Comm.GetComPort();

                    // When the port's deviceId member is null, the method waits 30 s and reports success
                    // without reading the port.
                    if (Context.Port.deviceId != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(Context.ReadPortInfo), new object[0]);
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689610719, 3, 14L));
                        Thread.Sleep(30000);
                        Session.Succeeded = true;
                    }
                }
            }
            else if (Session.Comm.GetCommPortType() == ComPort.COMMPORTTYPE.ETHERNET)
            {
                #region Find Printer Online Again
                // Over Ethernet, the method waits 5 s, closes the port and waits 2 s. It then
                // checks once per second: up to 9 failed pings, or 2 failed handshakes, end with
                // code 102. An attempt that throws counts as a failed handshake.
                int PingRetries = 0;
                int HandshakeFailures = 0;
                string Ip = (string)Session.Comm.GetPortInfo_Ethernet_Ip();
                Thread.Sleep(5000);
                Session.Comm.Close();
                Thread.Sleep(2000);

                while (true)
                {
                    Thread.Sleep(1000);
                    // Checked at the top of each pass, so the second handshake failure ends the
                    // loop on the next pass.
                    if (HandshakeFailures >= 2)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(0, 1734059071, PSWRelease));
                        iReturnCode = 102;
                        Session.Succeeded = false;
                        break;
                    }

                    try
                    {
                        if (!EthernetPort.PingHost(Ip))
                        {
                            PingRetries++;
                            if (PingRetries >= 9)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(3, 1734059068, null));
                                iReturnCode = 102;
                                Session.Succeeded = false;
                                break;
                            }
                            // A failed ping skips the release check and waits 1 s before pinging
                            // again.
                            continue;
                        }

                        // For an equal release, an answered ping is enough and no handshake is
                        // made.
                        if (IsSameRelease)
                        {
                            iReturnCode = 0;
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.App.DecryptString(0, 'å', PacketSize, 1812919342));
                            Session.Succeeded = true;
                            break;
                        }

                        Session.Comm.ReOpen();
                        PrinterData PD = new PrinterData();
                        if (!Session.Comm.HandshakeCommunication(ref PD))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609094, 4, 13L));
                            Session.Comm.Close();
                            HandshakeFailures++;
                            continue;
                        }

                        Session.Comm.Close();
                        string PrinterRelease = PD.PrinterFWRel;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(SetDateTimeTag.DecodeString(null, 8, 40858478, PSWRelease), PrinterRelease));

                        // The printer must report exactly the package release, including the
                        // inserted text. Any other value, older or newer, counts as a failure.
                        if (PSWRelease.CompareTo(PrinterRelease) != 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(4, 1734059067, null));
                            iReturnCode = 102;
                            Session.Succeeded = false;
                            break;
                        }

                        iReturnCode = 0;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057312499, 0, null));
                        Session.Succeeded = true;
                        break;
                    }
                    catch (Exception)
                    {
                        HandshakeFailures++;
                    }
                }
                #endregion
            }
            else
            {
                // On other ports, the method reads until an acknowledgement byte appears or 110 s
                // pass. The read timeout saved here is restored on every exit from this branch.
                int LastTimeout = Session.Comm.GetTimeoutRead();
                if (Session.Comm.GetCommPortType() == ComPort.COMMPORTTYPE.USBPRN || Session.Comm.GetCommPortType() == ComPort.COMMPORTTYPE.USBSCANNER)
                {
                    Session.Comm.SetTimeoutRead(CommTimeout / 4);
                }

                Byte[] ValidAcks = new byte[] { 0x33, 0x44, 0x55, 0x66, 0x99, 0x88, 0x77, 0xAA, 0x98 };
                Byte[] Response = null;
                Nullable<byte> Ack = null;
                DateTime Start1 = DateTime.Now;

                #region Search for ACK
                while (true)
                {
                    try
                    {
                        Response = Session.Comm.Read();
                    }
                    catch (Exception)
                    {
                        Session.Comm.SetTimeoutRead(LastTimeout);
                        // A read exception fails the group and leaves iReturnCode unchanged.
                        return false;
                    }

                    if (Response != null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145121744, null, 6), GenericFunctions.ConvertBufferToStringAndClean(Response)));

                        // Only the last byte of each response is checked against ValidAcks. A
                        // response of {0x10, 0xAA} gives Ack 0xAA, while a null or non-matching
                        // response keeps the loop reading.
                        if (Response.Length > 0 && ValidAcks.Contains(Response[Response.Length - 1]))
                        {
                            Ack = Response[Response.Length - 1];
                            break;
                        }
                    }

                    TimeSpan Elapsed = DateTime.Now - Start1;
                    if (Elapsed.TotalMilliseconds >= CommTimeout)
                    {
                        break;
                    }
                }
                #endregion

                Session.Comm.SetTimeoutRead(LastTimeout);

                // No acknowledgement within the time limit fails the group and leaves iReturnCode
                // unchanged.
                if (!Ack.HasValue)
                {
                    return false;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689610662, 4, 0L), Ack));

                int ReopenRetries = 0;
                // Each acknowledgement maps to a return code. 0x55 gives 114, 0x66 gives 110 and
                // 0x98 gives 116, and these stop the upgrade. 0x77 gives 102, 0x88 gives 101 and
                // 0x99 gives 100, and these are retried. 0x33 and 0x44 are accepted but fall to
                // default with code 5, which also stops.
                switch (Ack.Value)
                {
                    case 0x55:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553390535));
                        iReturnCode = 114;
                        Session.Succeeded = false;
                        break;
                    case 0x66:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057312411, 8, PSWRelease));
                        iReturnCode = 110;
                        Session.Succeeded = false;
                        break;
                    case 0x77:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.App.DecryptString(1, '2', 7, 1812919368));
                        iReturnCode = 102;
                        Session.Succeeded = false;
                        break;
                    case 0x88:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689610624, 3, 4L));
                        iReturnCode = 101;
                        Session.Succeeded = false;
                        break;
                    case 0x98:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.App.DecryptString(3, '\u008D', Sequence, 1812919398));
                        iReturnCode = 116;
                        Session.Succeeded = false;
                        break;
                    case 0x99:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 3, 1108684748));
                        iReturnCode = 100;
                        Session.Succeeded = false;
                        break;
                    case 0xAA:
                        // Success requires the port to reopen within 9 tries spaced 2 s apart. The
                        // ninth failure rethrows, and the exception leaves
                        // StartUpgrade_SendAndTest as well, because there is no handler around
                        // this call.
                        while (true)
                        {
                            try
                            {
                                Session.Comm.ReOpen();
                                break;
                            }
                            catch (Exception e)
                            {
                                ReopenRetries++;
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextObject(1145121486, null, 7), ReopenRetries));
                                if (ReopenRetries >= 9)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(0, 1734058429, null));
                                    throw e;
                                }
                            }
                            Thread.Sleep(2000);
                        }

                        iReturnCode = 0;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 5, 40858480, PSWRelease));
                        Session.Succeeded = true;
                        break;
                    default:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057312614, 8, PSWRelease));
                        iReturnCode = 5;
                        Session.Succeeded = false;
                        break;
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GeneratedInternalTypeHelper.DecodeString(5, 1734059510, PSWRelease), Session.Succeeded.ToString()));
            // A new CommSession is made per call, so Succeeded reflects only this group.
            return Session.Succeeded;
        }

        /// <summary>
        /// Holds the release the printer reported and the package release with its inserted text.
        /// The release comparison and ConfirmDialog both use it.
        /// </summary>
        private sealed class VersionInfo
        {
            public string FirmwareVersion;
            public string PswVersion;
        }

        /// <summary>
        /// The caller presets Confirmed to true and runs ShowConfirmation on the UI thread. Only a
        /// Yes answer leaves Confirmed true; No or closing the box clears it.
        /// </summary>
        private sealed class ConfirmDialog
        {
            public VersionInfo Versions;
            public bool Confirmed;

            public void ShowConfirmation()
            {
                // The package release is formatted first and the printer's firmware release
                // second.
                string Message = string.Format(SetDateTimeTag.DecodeNameString(1, 782116922, null, typeof(ModuleFontData)), Versions.PswVersion, Versions.FirmwareVersion);
                MessageBoxResult Result = CustomMessageBox.ShowYesNo(Message, SetDateTimeTag.DecodeString(null, 4, 40858958, null), MessageBoxImage.Question);
                if (Result != MessageBoxResult.Yes)
                {
                    Confirmed = false;
                }
            }
        }

        internal sealed partial class CommSession
        {
            /// <summary>
            /// Set by the confirmation step and returned as the group's result. It starts false, so
            /// any path that never sets it reports failure.
            /// </summary>
            public bool Succeeded;
            public CommLayer Comm;
        }

        internal sealed partial class PortContext
        {
            /// <summary>
            /// Bundles the session with the port cast to BitSourceType, for ReadPortInfo running on
            /// the UI dispatcher.
            /// </summary>
            public CommSession Session;
            public BitSourceType Port;
        }
    }
}
