/*
 * The firmware step run once the printer is in boot mode, in its two versions. Loading_FW /
 * OpenUpgradePort open the boot-mode USB device that UsbPrnPort.GetDevices found (as a plain USB
 * device, not a printer interface), retrying like the other upgraders' port opens. Loading_Firmware
 * / UpgradeFirmware cut the PSW image into its banks as PrinterUpgrader2 does and send them through
 * U5's BurnModuleSoftware, which reads the printer's answer byte; PswUpgrader2 then shows its result
 * box, the VP100 version resets the printer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using TelveBex;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models.UpgradeItems;

namespace PrinterUpgrade
{
	internal sealed partial class PswUpgrader2
	{
		/// <summary>
		/// Replaces objComPortCommunication with a layer opened on the boot-mode device. Up to 9
		/// tries, 5 s apart; intCount returns the failed tries. enumUpgradeState is Ready once the
		/// device is open. caller is not used.
		/// </summary>
		internal static bool Loading_FW(ref CommLayer objComPortCommunication, DeviceSettings objDevice, ref UpgradeState enumUpgradeState, ref int intCount, Window caller)
		{
			enumUpgradeState = UpgradeState.Unknown;
			intCount = 0;
			objComPortCommunication.Close();
			CommLayer objBootLayer = new CommLayer();
			while (true)
			{
				try
				{
					// Same "path|bus location|" name form as UsbPrnPort.EnumDevices; false makes
					// OpenUsb search all USB devices instead of the printer interfaces.
					objBootLayer.Open(ComPort.COMMPORTTYPE.USBPRN, objDevice.Path + "|" + objDevice.Label + "|", 0, 0, GenericConst.SENDMODULE_TIMEOUT, false);
					break;
				}
				catch (Exception ex)
				{
					intCount++;
					StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
					if (intCount >= 9)
					{
						return false;
					}
				}
				Thread.Sleep(5000);
			}
			objComPortCommunication = objBootLayer;
			enumUpgradeState = UpgradeState.Ready;
			return true;
		}

		/// <summary>
		/// Sends the firmware banks, closes the port on success and shows the result box. The
		/// caller closes the port on a failure.
		/// </summary>
		private bool Loading_Firmware(UpgradeDataInfo objUpgradeDataInfo, CommLayer objComPortCommunication, DeviceSettings objDevice, PSWFile objPSWFile, CommPortSettings objCommPortSettings_Destination, Window caller, object wndWaitingWindow, int intCount)
		{
			bool bResult = SendBootModeBanks(objComPortCommunication, objPSWFile, wndWaitingWindow);
			if (bResult)
			{
				objComPortCommunication.Close();
			}
			ShowUpgradeResult(objComPortCommunication, caller, !bResult);
			return bResult;
		}

		/// <summary>
		/// Bank count, size and image come from the binary header for TYPE1 packages and from the
		/// software module header otherwise, as in PrinterUpgrader2. All banks go as one unit
		/// through BurnModuleSoftware; true only on its accepting answer.
		/// </summary>
		internal static bool SendBootModeBanks(CommLayer objComPortCommunication, PSWFile objPSWFile, object wndWaitingWindow)
		{
			int intNumBanks;
			int intBankSize;
			byte[] arrImage;
			if (objPSWFile.PswType == PSWFile.PSWTYPE.TYPE1)
			{
				intNumBanks = objPSWFile.GetHeaderBin().iNumBanks;
				intBankSize = (int)objPSWFile.GetHeaderBin().uiBinSize;
				arrImage = objPSWFile.GetHeaderBin().bBinBuffer;
			}
			else
			{
				intNumBanks = objPSWFile.GetHeaderModuleSoftware().iNumBank;
				intBankSize = (int)objPSWFile.GetHeaderModuleSoftware().uiBankDim;
				arrImage = objPSWFile.GetHeaderModuleSoftware().bDataBuffer;
			}
			if (intNumBanks == 0 || intBankSize == 0)
			{
				return false;
			}

			List<byte[]> lstBanks = new List<byte[]>();
			for (int i = 0; i < intNumBanks; i++)
			{
				byte[] arrBank = new byte[intBankSize];
				Array.Copy(arrImage, i * intBankSize, arrBank, 0, intBankSize);
				lstBanks.Add(arrBank);
			}
			ulong ulCheckSum = 0, ulCheckSumNot = 0;
			GetCheckSumNeosUsb(lstBanks, intBankSize, ref ulCheckSum, ref ulCheckSumNot);
			return new PrinterUpgrader().BurnModuleSoftware(ref objComPortCommunication, lstBanks, ulCheckSum, ulCheckSumNot, false, false, wndWaitingWindow);
		}
	}

	internal sealed partial class PswUpgradePrinter
	{
		/// <summary>
		/// PswUpgrader2's Loading_FW; the two state enums share their values (0, 1, 10).
		/// </summary>
		private bool OpenUpgradePort(ref CommLayer commLayer, DeviceSettings device, ref PortState portState, ref int portIndex)
		{
			PswUpgrader2.UpgradeState state = PswUpgrader2.UpgradeState.Unknown;
			bool result = PswUpgrader2.Loading_FW(ref commLayer, device, ref state, ref portIndex, null);
			portState = (PortState)state;
			return result;
		}

		/// <summary>
		/// Sends the firmware banks, then resets the printer (ResetPrinter closes the port when
		/// that fails) and closes the port.
		/// </summary>
		private bool UpgradeFirmware(UpgradeDataInfo upgradeData, CommLayer commLayer, DeviceSettings device, PSWFile pswFile, CommPortSettings portSettings, Window owner, object waitingWindow, int portIndex)
		{
			if (!PswUpgrader2.SendBootModeBanks(commLayer, pswFile, waitingWindow) || !ResetPrinter(commLayer))
			{
				return false;
			}
			commLayer.Close();
			return true;
		}
	}
}
