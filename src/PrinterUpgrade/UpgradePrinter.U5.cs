/*
 * Runs a printer firmware upgrade over a communication layer. The PSW2 entry sends the "before"
 * modules, flashes the firmware, then sends the "after" modules; the PSW1 entry only flashes.
 * Flashing reads the bank count, bank size and image from the header that fits the file type,
 * reopens the port, handshakes to learn the printer release and compares it with the file's. Banks
 * 0 to 2 go out together through BurnModuleSoftware; after a port reopen, each later bank goes
 * through SendFW, and the last bank waits for a reset instead of an answer byte.
 */
using TelveBex;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Models.UpgradeItems;
using TelveBex.Upgrade;
using TelveBex.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using UsbDeviceChange;

namespace PrinterUpgrade
{
	internal sealed partial class PrinterUpgrader : UpgradePrinter
	{
		public PrinterUpgrader()
		{
			// The base class receives this mode so it can pick this upgrade variant; all flashing
			// logic below belongs to it.
			UpgradeMode = UPGRADEMODE.ModeFive;
		}

		/// <summary>
		/// Only flashes: it does no module sending, so pswComponents and enumError are passed on to
		/// nothing here. It returns DoUpgradeOrEquivalent's tri-state result: true when flashed or
		/// skipped by release rules, false on failure, null when the user declines the prompt.
		/// </summary>
		public override bool? StartUpgrade_PSW1(UpgradeDataInfo model, CommLayer comm, PSWFile pswFile, CommPortSettings setting, Window windowOwner, object windowWaiting, PSWComponents pswComponents, bool bProductionMode, bool bTwoUpgrades, ref PrinterSetException.PrinterSetError enumError)
		{
			bool? bRet = false;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Start upgrade PSW1");
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "FLASH RESET LT5 U5");

			bRet = DoUpgradeOrEquivalent(model, comm, pswFile, setting, windowOwner, windowWaiting, bProductionMode, bTwoUpgrades);

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Result >> " + bRet);
			return bRet;
		}

		public override bool? StartUpgrade_PSW2(UpgradeDataInfo model, CommLayer comm, PSWFile pswFile, CommPortSettings setting, Window windowOwner, object windowWaiting, PSWComponents pswComponents, bool bProductionMode, bool bTwoUpgrades, ref PrinterSetException.PrinterSetError enumError)
		{
			bool? bRet = false;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Start upgrade");

			// This 10 s value is both the per-module wait passed to SendAllModules and the pause
			// before the after modules are sent.
			int iWaitTime = 10000;

			bRet = true;
			// This runs before either SendAllModules call, so both the before pass (true, false)
			// and the after pass (false, true) see the converted module lists.
			pswComponents.ConvertModuleBeforeToAfter();
			//Send all the modules, one by one
			if (!SendAllModules(comm, pswFile, pswComponents, windowWaiting, iWaitTime, true, false, ref enumError))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "SendAllModules before Fail");
				return false;
			}

			//Burn the FW
			if (pswComponents.HasComponent(PSWComponents.PSWCOMPONENTS.FW))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Flash reset U5");
				// Flashing runs only when the file carries a FW component; otherwise bRet keeps
				// the true set above and the method goes on to the after modules.
				bRet = DoUpgradeOrEquivalent(model, comm, pswFile, setting, windowOwner, windowWaiting, bProductionMode, bTwoUpgrades);
			}

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Result >> " + bRet);

			// A null result (the user declined the release prompt) stops here too and is
			// returned as null.
			if (bRet != true)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Fail to upgrade FW");
				return bRet;
			}

			if (pswComponents.HasAfterModules())
			{
				// The pause gives the printer time to come back up after the firmware flash before
				// the after modules go out.
				Thread.Sleep(iWaitTime);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Send after modules");
			}

			//Send all the modules, one by one
			if (!SendAllModules(comm, pswFile, pswComponents, windowWaiting, iWaitTime, false, true, ref enumError))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "SendAllModules after Fail");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns null only when the production-mode prompt is declined. It returns true without
		/// flashing when release rules forbid an older or equal image. Timeouts and some printer
		/// answers from SendFW surface as PrinterSetException, not as false.
		/// </summary>
		private bool? DoUpgradeOrEquivalent(UpgradeDataInfo model, CommLayer comm, PSWFile pswFile,
			CommPortSettings setting, Window windowOwner,
			object windowWaiting, bool bProductionMode, bool bTwoUpgrades)
		{
			ReleaseInfo releases = new ReleaseInfo();
			int iTries = 0;
			bool bIsEquals = false;
			bool bIsOlder = false;
			int iNumBanks;
			int iBinSize;
			byte[] bBinBuffer;

			iNumBanks = 0;
			iBinSize = 0;
			bBinBuffer = null;

			// The two header kinds carry the same three facts under different field names; the
			// rest of the method uses only iNumBanks, iBinSize and bBinBuffer, laid out as
			// iNumBanks contiguous blocks of iBinSize bytes.
			if (pswFile.PswType == PSWFile.PSWTYPE.TYPE1)
			{
				iNumBanks = pswFile.GetHeaderBin().iNumBanks;
				iBinSize = (int)pswFile.GetHeaderBin().uiBinSize;
				bBinBuffer = pswFile.GetHeaderBin().bBinBuffer;
			}
			else
			{
				iNumBanks = pswFile.GetHeaderModuleSoftware().iNumBank;
				iBinSize = (int)pswFile.GetHeaderModuleSoftware().uiBankDim;
				bBinBuffer = pswFile.GetHeaderModuleSoftware().bDataBuffer;
			}

			// A zero count or size means the file has no usable image, so the port is closed and
			// nothing is sent.
			if (iNumBanks == 0 || iBinSize == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Invalid FW data");
				if (iNumBanks == 0)
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "iBanks: " + iNumBanks);
				if (iBinSize == 0)
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "iBinSize: " + iBinSize);
				comm.Close();
				return false;
			}

			iTries = 0;
			// Up to nine failed opens are tolerated, with 5 s between them, so the method gives up
			// after about 40 s of waiting.
			do
			{
				try
				{
					comm.ReOpen();
					break;
				}
				catch (Exception)
				{
					iTries++;
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Problem to open port " + iTries);
					if (iTries >= 9)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR USB PORT CLOSED");
						return false;
					}
				}
				Thread.Sleep(5000);
			} while (true);

			PrinterData stPrinterData = new PrinterData();
			// The handshake fills stPrinterData, whose firmware release feeds the comparison
			// below; without it there is no release to compare.
			if (!comm.HandshakeCommunication(ref stPrinterData))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Fail to handshake communication");
				comm.Close();
				return false;
			}

			// Check for required upgrade
			releases.PrinterRelease = stPrinterData.PrinterFWRel;
			releases.PswRelease = pswFile.GetHeaderPrinter().strReleasePSW;
			// Inserts a dot after the first character so the file release matches the printer's
			// dotted format, e.g. "105" becomes "1.05".
			releases.PswRelease = releases.PswRelease.Insert(1, ".");

			// This is a string comparison, not a numeric one: "1.05" against printer "1.10"
			// compares less, so the file counts as older. A newer file skips this block and always
			// flashes without a prompt.
			if (string.Compare(releases.PswRelease, releases.PrinterRelease) <= 0)
			{
				if (string.Compare(releases.PswRelease, releases.PrinterRelease) == 0)
					bIsEquals = true;
				else if (string.Compare(releases.PswRelease, releases.PrinterRelease) < 0)
					bIsOlder = true;

				// The prompt appears only in production mode with an owner window. Confirmed
				// starts true and only a non-Yes answer clears it. Dispatcher.Invoke blocks until
				// the dialog closes, so the result is ready on the next line.
				if (windowOwner != null && bProductionMode)
				{
					UpgradeDialog dialog = new UpgradeDialog();
					dialog.Releases = releases;
					dialog.Confirmed = true;
					windowOwner.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(dialog.ConfirmPrompt));
					if (!dialog.Confirmed)
						return null;
				}

				// Refusing an older or equal image returns true, so callers count the skip as
				// success without any bank being burned.
				if (!CommandLineVars.AllowUpdateIfMinor && bIsOlder)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "U5 Return OK (1)");
					return true;
				}

				if (!CommandLineVars.AllowUpdateIfEqual && bIsEquals)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "U5 Update is upper or equal and parameter -AllowUpdateIfEqual don't allow to continue.");
					return true;
				}
			}

			List<byte[]> lstModSoft = new List<byte[]>();
			// Banks 0, 1 and 2 are cut from the image at offsets 0, iBinSize and 2*iBinSize and
			// sent as one module-software unit, with one checksum pair computed over all three.
			for (int i = 0; i < 3; i++)
			{
				byte[] bBuffer = new byte[iBinSize];
				Array.Copy(bBinBuffer, i * iBinSize, bBuffer, 0, iBinSize);
				lstModSoft.Add(bBuffer);
			}

			ulong uiCheckSum = 0, uiCheckSumNot = 0;
			GetCheckSumNeosUsb(lstModSoft, iBinSize, ref uiCheckSum, ref uiCheckSumNot);

			// Send module software
			if (!BurnModuleSoftware(ref comm, lstModSoft, uiCheckSum, uiCheckSumNot, bIsEquals, bTwoUpgrades, windowWaiting))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error");
				return false;
			}

			// After the module software is burned, the port is closed and reopened. Close errors
			// are ignored because the link may already be gone while the printer restarts.
			Thread.Sleep(1000);
			try
			{
				comm.Close();
			}
			catch (Exception)
			{
			}

			iTries = 0;
			do
			{
				try
				{
					comm.ReOpen();
					Thread.Sleep(1000);
					break;
				}
				catch (Exception)
				{
					iTries++;
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Problem to reopen port " + iTries);
					if (iTries >= 9)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERROR USB PORT CLOSED");
						return false;
					}
				}
				Thread.Sleep(2000);
			} while (true);

			// The remaining banks are sent one at a time. With iNumBanks = 6, banks 3 and 4 each
			// wait for an answer byte, and bank 5 is flagged locked so SendFW waits for the reset
			// instead.
			for (int x = 3; x < iNumBanks; x++)
			{
				bool bLocked = false;
				if (x == iNumBanks - 1)
					bLocked = true;

				List<byte[]> lstBank = new List<byte[]>();
				byte[] bBuffer = new byte[iBinSize];
				// Each bank starts at x * iBinSize; with iBinSize 57344, bank 4 starts at byte
				// 229376.
				Array.Copy(bBinBuffer, x * iBinSize, bBuffer, 0, iBinSize);
				lstBank.Add(bBuffer);

				uiCheckSum = 0;
				uiCheckSumNot = 0;
				GetCheckSumNeosUsb(lstBank, iBinSize, ref uiCheckSum, ref uiCheckSumNot);

				// Send FW
				if (!SendFW(comm, bBuffer, uiCheckSum, uiCheckSumNot, bIsEquals, windowWaiting, x, iNumBanks, bLocked))
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error burning FW");
					return false;
				}
			}

			try
			{
				comm.Close();
			}
			catch (Exception)
			{
			}

			return true;
		}

		/// <summary>
		/// Sends one bank as a start command, the raw data, then a burn command that carries the
		/// checksums. The bTwoUpgrades parameter receives the caller's bIsEquals flag and is not
		/// read here. It returns true on the accepting answer byte and throws PrinterSetException
		/// on a timeout or an error answer.
		/// </summary>
		private bool SendFW(CommLayer comm, byte[] bBinPart, ulong uiCheckSum, ulong uiCheckSumNot, bool bTwoUpgrades, object windowWaiting, int iBlockNum, int iBlockTotal, bool bLocked)
		{
			WriteContext context = new WriteContext();
			context.Comm = comm;
			// Only these bytes count as an answer when scanning what the printer sends back; any
			// other byte in a read buffer is ignored.
			byte[] bResponses = new byte[] { 0x33, 0x44, 0x66, 0x99, 0x88, 0x77, 0xAA, 0x98 };

			// Finished starts true, so the sleep-based reset waits below return true. Only the USB
			// wait clears it first and leaves the result to WaitForReset.
			context.Finished = true;
			int bufferSize = 0;
			int flashPacketSize = 57344;
			int timeOut = 0;
			timeOut = context.Comm.GetTimeoutWrite();

			context.Comm.GetWPacketSize(ref bufferSize);
			context.Comm.SetWPacketSize(flashPacketSize);
			// The write timeout is scaled by the number of normal packets a flash packet spans:
			// with bufferSize 4096, 57344/4096 + 1 = 15 times the original timeout.
			context.Comm.SetTimeoutWrite(((flashPacketSize / bufferSize) + 1) * timeOut);

			byte[] bStartPacket = new byte[] { 0x1C, 0xFD, (byte)iBlockNum, (byte)iBlockNum };

			byte[] bBurnFW = new byte[] { 0x1C, 0xFF, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Start SendFW");

			try
			{
				context.Comm.Write(bStartPacket);
			}
			catch (Exception)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Exception when send BINSTART");
				context.Comm.SetWPacketSize(bufferSize);
				context.Comm.SetTimeoutWrite(timeOut);
				return false;
			}

			// Integer progress that counts this block as done: block index 4 of 6 gives 100*5/6 =
			// 83.
			int iPercentage = 100 * (iBlockNum + 1) / iBlockTotal;
			WaitingWindow.SetWaitingWindowText(windowWaiting, "Upgrade firmware", string.Format("Sending FW block {0} of {1} ({2}%)", iBlockNum + 1, iBlockTotal, iPercentage), "Please wait");

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "SendBINSTART " + (iBlockNum + 1));
			try
			{
				context.Comm.Write(bBinPart);
			}
			catch (Exception)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Exception SendFW");
				context.Comm.SetWPacketSize(bufferSize);
				context.Comm.SetTimeoutWrite(timeOut);
				return false;
			}

			// The block number fills bytes 2 and 3, then the low 16 bits of each checksum go high
			// byte first. For example, uiCheckSum 0x1234 gives 0x12, 0x34. Higher bits are
			// dropped.
			bBurnFW[2] = (byte)iBlockNum;
			bBurnFW[3] = (byte)iBlockNum;
			bBurnFW[4] = (byte)((uiCheckSum >> 8) & 0xFF);
			bBurnFW[5] = (byte)((uiCheckSum) & 0xFF);
			bBurnFW[6] = (byte)((uiCheckSumNot >> 8) & 0xFF);
			bBurnFW[7] = (byte)((uiCheckSumNot) & 0xFF);

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Send CRC channels");
			// Tell to burn the flash.
			try
			{
				context.Comm.Write(bBurnFW);
			}
			catch (Exception)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Exception when SendFWCRC");
				context.Comm.SetWPacketSize(bufferSize);
				context.Comm.SetTimeoutWrite(timeOut);
				return false;
			}

			// The packet size and write timeout are restored before either wait path, so later
			// reads and writes use the port's normal settings.
			context.Comm.SetWPacketSize(bufferSize);
			context.Comm.SetTimeoutWrite(timeOut);

			// The last bank gets no answer byte. The wait depends on the port type: a
			// dispatcher-run reset watch for a USB printer port, a fixed 20 s for other non-COM
			// ports, a reset watch for a virtual COM port with a device, and otherwise a fixed 30
			// s.
			if (bLocked)
			{
				if (context.Comm.GetCommPortType() == ComPort.COMMPORTTYPE.USBPRN)
				{
					WaitingWindow.SetWaitingWindowText(windowWaiting, "Upgrade firmware", "Waiting for printer reset", "Please wait");
					context.Finished = false;
					// WaitForReset runs synchronously on the UI dispatcher, and its outcome
					// reaches this method only through context.Finished, which was cleared just
					// before.
					Application.Current.Dispatcher.Invoke(new Action(context.WaitForReset), new object[0]);
				}
				else if (context.Comm.GetCommPortType() != ComPort.COMMPORTTYPE.SERIAL)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait printer reset");
					Thread.Sleep(20000);
				}
				else if (context.Comm.IsVirtualPort())
				{
					ComWriteContext comContext = new ComWriteContext();
					comContext.Worker = context;
					comContext.ComPort = (BitSourceType)context.Comm.GetComPort();
					if (comContext.ComPort.Device != null)
					{
						Application.Current.Dispatcher.Invoke(new Action(comContext.WaitForPortReset), new object[0]);
					}
					else
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait port reset");
						Thread.Sleep(30000);
					}
				}
				else
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait port reset");
					Thread.Sleep(30000);
				}

				return context.Finished;
			}

			int iTimeout = context.Comm.GetTimeoutRead();
			// Each Read waits at most 5 s, and read exceptions are swallowed, so the loop keeps
			// polling until an answer byte appears or the 30 s deadline passes.
			context.Comm.SetTimeoutRead(5000);
			byte? bFR = null;
			DateTime iStartTime = DateTime.Now;
			while (true)
			{
				try
				{
					byte[] bReadBuffer = context.Comm.Read();
					if (bReadBuffer != null)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Processing Buffer[" + GenericFunctions.ConvertBufferToStringAndClean(bReadBuffer) + "]");
						// The scan stops at the first recognised byte in the buffer, so when
						// several answers arrive together, the earliest one wins.
						for (int bi = 0; bi < bReadBuffer.Length; bi++)
						{
							if (bResponses.Contains(bReadBuffer[bi]))
							{
								bFR = bReadBuffer[bi];
								break;
							}
						}
					}
				}
				catch (Exception)
				{
				}

				if (bFR.HasValue)
					break;

				TimeSpan tsActual = DateTime.Now - iStartTime;
				if (tsActual.TotalMilliseconds >= 30000)
				{
					bFR = null;
					break;
				}
			}

			// The caller's read timeout is put back whether or not an answer arrived.
			context.Comm.SetTimeoutRead(iTimeout);

			if (!bFR.HasValue)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "TimeOut");
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
			}

			// Only 0xAA returns normally. 0x98 throws a port-not-supported error, and every other
			// answer is logged and falls through to the communication error thrown after the
			// switch.
			switch (bFR.Value)
			{
				case 0xAA:
					return context.Finished;
				case 0x33:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW error (0x33) [{0}]", bFR));
					break;
				case 0x44:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW error (0x44) [{0}]", bFR));
					break;
				case 0x66:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW error (0x66) [{0}]", bFR));
					break;
				case 0x77:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW error (0x77) [{0}]", bFR));
					break;
				case 0x88:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW error (0x88) [{0}]", bFR));
					break;
				case 0x99:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW error (0x99) [{0}]", bFR));
					break;
				case 0x98:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW error (0x98) [{0}]", bFR));
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADEPORTNOTSUPPORTED);
				default:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn FW unknown response [{0}]", bFR));
					break;
			}

			throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
		}

		/// <summary>
		/// Holds the dotted file release and the printer release so the prompt can show both.
		/// </summary>
		internal sealed class ReleaseInfo
		{
			public string PrinterRelease;
			public string PswRelease;
		}

		private sealed class UpgradeDialog
		{
			public ReleaseInfo Releases;
			public bool Confirmed;

			/// <summary>
			/// Runs on the UI thread through Dispatcher.Invoke. It can only clear Confirmed, so the
			/// caller must set it true beforehand.
			/// </summary>
			public void ConfirmPrompt()
			{
				string strMsg = string.Format("File release {0}, printer release {1}. Do you want to continue?", Releases.PswRelease, Releases.PrinterRelease);
				MessageBoxResult result = CustomMessageBox.ShowYesNo(strMsg, "Upgrade", MessageBoxImage.Question);
				if (result != MessageBoxResult.Yes)
					Confirmed = false;
			}
		}

		/// <summary>
		/// A shared flag object, so a worker run through the dispatcher can report completion to
		/// the code that started it.
		/// </summary>
		internal sealed class ResetState
		{
			public bool Completed;
		}

		internal sealed class UsbResetWorker
		{
			public ResetState State;
			public UsbPrnPort Context;

			/// <summary>
			/// Watches the port's device path for up to 60 s. Completed is set even when no reset
			/// is seen; that case is only logged.
			/// </summary>
			public void WaitForUsbReset()
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait USB reset");
				UsbDeviceChangeWpf usbWatcher = new UsbDeviceChangeWpf(UsbDeviceChangeWpf.Guid_GenericUSB, UsbDeviceChangeWpf.MODECHECK.RESET, Context.PortInfo.DevicePath);
				usbWatcher.Show();
				bool bReset = usbWatcher.WaitReset(60000);
				usbWatcher.Close();
				if (!bReset)
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "USB reset not detected");
				State.Completed = true;
			}
		}

		private sealed class PortHolder
		{
			public ResetState Flag;
			public BitSourceType Port;
		}

		internal sealed partial class WriteContext
		{
			/// <summary>
			/// The outcome of the reset wait that SendFW returns for the last bank.
			/// </summary>
			public bool Finished;
			public CommLayer Comm;
		}

		internal sealed partial class ComWriteContext
		{
			/// <summary>
			/// Links a COM port reset wait back to the WriteContext whose Finished flag SendFW
			/// returns.
			/// </summary>
			public WriteContext Worker;
			public BitSourceType ComPort;
		}
	}
}
