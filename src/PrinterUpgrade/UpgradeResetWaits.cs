/*
 * The steps the upgraders run after the last bank: the waits for the printer to reset (a USB
 * printer port is watched through UsbPrnPort's device path, a virtual COM port through the device
 * behind it, BitSourceType.Device), U5's BurnModuleSoftware, which sends banks 0 to 2 as one unit
 * and reads the printer's answer byte, and PswUpgrader's SendPswData, which is the same flashing
 * sequence as PrinterUpgrader2's. As in UsbResetWorker, a reset that is not seen is only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelveBex;
using TelveBex.Communication;
using TelveBex.Models.UpgradeItems;
using TelveBex.Windows;
using UsbDeviceChange;

namespace PrinterUpgrade
{
	internal sealed partial class PrinterUpgrader
	{
		/// <summary>
		/// Watches devicePath for up to 60 s for the re-arrival that follows a reset; true when
		/// it was seen.
		/// </summary>
		internal static bool WatchDeviceReset(string devicePath)
		{
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Wait device reset");
			UsbDeviceChangeWpf watcher = new UsbDeviceChangeWpf(UsbDeviceChangeWpf.Guid_GenericUSB, UsbDeviceChangeWpf.MODECHECK.RESET, devicePath);
			watcher.Show();
			bool bReset = watcher.WaitReset(60000);
			watcher.Close();
			if (!bReset)
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Device reset not detected");
			return bReset;
		}

		/// <summary>
		/// USB printer port reset wait, done by UsbResetWorker on the port of the layer.
		/// </summary>
		internal static bool WaitUsbReset(CommLayer comm)
		{
			UsbResetWorker worker = new UsbResetWorker();
			worker.State = new ResetState();
			worker.Context = (UsbPrnPort)comm.GetComPort();
			worker.WaitForUsbReset();
			return worker.State.Completed;
		}

		internal sealed partial class WriteContext
		{
			public void WaitForReset()
			{
				Finished = WaitUsbReset(Comm);
			}
		}

		internal sealed partial class ComWriteContext
		{
			public void WaitForPortReset()
			{
				WatchDeviceReset(ComPort.Device);
				Worker.Finished = true;
			}
		}

		/// <summary>
		/// Sends the banks as one unit: the start command with the first and last bank numbers,
		/// every bank, then the burn command with the low 16 bits of both checksums, high byte
		/// first. Then it reads for up to 30 s until an answer byte comes: 0xAA is success, any
		/// other answer or none is a failure. bIsEquals and bTwoUpgrades are not read here.
		/// </summary>
		internal bool BurnModuleSoftware(ref CommLayer comm, List<byte[]> lstBanks, ulong uiCheckSum, ulong uiCheckSumNot, bool bIsEquals, bool bTwoUpgrades, object windowWaiting)
		{
			byte[] bResponses = new byte[] { 0x33, 0x44, 0x66, 0x99, 0x88, 0x77, 0xAA, 0x98 };
			byte bLast = (byte)(lstBanks.Count - 1);
			int bufferSize = 0;
			int flashPacketSize = 57344;
			int timeOut = comm.GetTimeoutWrite();
			comm.GetWPacketSize(ref bufferSize);
			comm.SetWPacketSize(flashPacketSize);
			comm.SetTimeoutWrite(((flashPacketSize / bufferSize) + 1) * timeOut);

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Start BurnModuleSoftware");
			try
			{
				comm.Write(new byte[] { 0x1C, 0xFD, 0x00, bLast });
				for (int i = 0; i < lstBanks.Count; i++)
				{
					WaitingWindow.SetWaitingWindowText(windowWaiting, "Upgrade firmware", string.Format("Sending FW block {0} of {1} ({2}%)", i + 1, lstBanks.Count, 100 * (i + 1) / lstBanks.Count), "Please wait");
					comm.Write(lstBanks[i]);
				}
				comm.Write(new byte[] { 0x1C, 0xFF, 0x00, bLast,
					(byte)((uiCheckSum >> 8) & 0xFF), (byte)(uiCheckSum & 0xFF),
					(byte)((uiCheckSumNot >> 8) & 0xFF), (byte)(uiCheckSumNot & 0xFF) });
			}
			catch (Exception)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Exception BurnModuleSoftware");
				return false;
			}
			finally
			{
				comm.SetWPacketSize(bufferSize);
				comm.SetTimeoutWrite(timeOut);
			}

			int iTimeout = comm.GetTimeoutRead();
			comm.SetTimeoutRead(5000);
			byte? bFR = null;
			DateTime iStartTime = DateTime.Now;
			while (!bFR.HasValue && (DateTime.Now - iStartTime).TotalMilliseconds < 30000)
			{
				try
				{
					byte[] bReadBuffer = comm.Read();
					if (bReadBuffer != null)
						bFR = bReadBuffer.Cast<byte?>().FirstOrDefault(b => bResponses.Contains(b.Value));
				}
				catch (Exception)
				{
				}
			}
			comm.SetTimeoutRead(iTimeout);

			if (bFR != 0xAA)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Burn module software answer [{0}]", bFR));
				return false;
			}
			return true;
		}
	}

	internal sealed partial class PrinterUpgrader2
	{
		internal sealed partial class CommSession
		{
			public void SendFlashingInitialWaitResponse()
			{
				Succeeded = PrinterUpgrader.WaitUsbReset(Comm);
			}
		}

		internal sealed partial class ComPortContext
		{
			public void WaitVirtualPortResponse()
			{
				PrinterUpgrader.WatchDeviceReset(ComPort.deviceId);
				Session.Succeeded = true;
			}
		}
	}

	sealed partial class PswUpgrader3
	{
		internal sealed partial class CommSession
		{
			public void ShowUpgradeResult()
			{
				Succeeded = PrinterUpgrader.WaitUsbReset(Comm);
			}
		}

		internal sealed partial class PortContext
		{
			public void ReadPortInfo()
			{
				PrinterUpgrader.WatchDeviceReset(Port.deviceId);
				Session.Succeeded = true;
			}
		}
	}

	internal sealed partial class PswUpgrader
	{
		/// <summary>
		/// The flashing sequence of PrinterUpgrader2: true when flashed or not needed, false on a
		/// failure, null when the user declines.
		/// </summary>
		private bool? SendPswData(UpgradeDataInfo upgradeInfoData, CommLayer commLayer, PSWFile fileData, CommPortSettings commPortSettings, System.Windows.Window mainWindow, object formWaiting, bool isForceUpgrade)
		{
			return new PrinterUpgrader2().StartCommunicationUpgrade(upgradeInfoData, commLayer, fileData, commPortSettings, mainWindow, formWaiting, isForceUpgrade);
		}
	}
}
