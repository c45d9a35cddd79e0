/*
 * Upgrades a printer over a USB printer port or a virtual RS232 port. Both public entry points
 * check the port kind and pass the firmware work to UpgradeRenesas. That method reopens the port
 * and can hand-shake to compare the installed and packaged releases. It then sends the bootloader
 * switch command, waits for the bootloader USB device to appear and runs Loading_FW followed by
 * Loading_Firmware. StartUpgrade_PSW2 can also send a PrinterFlash module image through UpgradeFW,
 * which writes the raw bytes and turns the printer's single answer byte into a return or a
 * PrinterSetException. Dialogs are shown synchronously on the caller window's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using TelveBex;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Models.UpgradeItems;
using TelveBex.Tools;
using TelveBex.Upgrade;
using TelveBex.Windows;

using XamlGeneratedNamespace;

namespace PrinterUpgrade
{
	internal sealed partial class PswUpgrader2 : UpgradePrinter
	{
		private bool bLoading_FW;
		
		public PswUpgrader2()
		{
			// Only sets the inherited UpgradeMode; nothing else in this class reads it.
			UpgradeMode = UPGRADEMODE.ModeFour;
		}
		
		/// <summary>
		/// Full-firmware path: it ignores objPSWComponentsToUpgrade, bOnRuntime and
		/// objRefPrinterSetError and returns exactly what UpgradeRenesas returns. That is null when
		/// the user declines the confirmation, true when flashed or skipped by release policy, and
		/// false on failure.
		/// </summary>
		public override bool? StartUpgrade_PSW1(
			UpgradeDataInfo objUpgradeDataInfo,
			CommLayer objComPortCommunication,
			PSWFile objPSWFile,
			CommPortSettings objCommPortSettings_Destination,
			Window caller, object wndWaitingWindow,
			PSWComponents objPSWComponentsToUpgrade,
			bool bUpgradeDevice,
			bool bOnRuntime,
			ref PrinterSetException.PrinterSetError objRefPrinterSetError
		) {
			bool? bFinalResult = null;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(1, 782117505, null, typeof(TelveBex.MeasureTools.MeasuresType)));
			
			// USB printer, HID and scanner ports pass this gate. UpgradeRenesas applies a stricter
			// check, though, and throws PridaRixException for HID and scanner ports, and that
			// exception is not caught here.
			if (objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.USBPRN &&
			    objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.USBHID &&
			    objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.USBSCANNER)
			{
				// A port that is not USB is accepted only when it is RS232 and also virtual; a
				// physical serial port gets the error box.
				if (objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.SERIAL || !objComPortCommunication.IsVirtualPort())
				{
					Dispatcher objCallerDispatcher = caller.Dispatcher;
					// Invoke blocks until the message box is dismissed, so false is returned only
					// after the user has seen the error.
					objCallerDispatcher.Invoke(DispatcherPriority.Normal, (Action)(delegate {
						CustomMessageBox.ShowOK(
							string.Format(GeneratedInternalTypeHelper.DecodeString(1, 1734060250, null), new object[0]),
							ConsoleManager.DecodeText(1057312203, 5, null),
							MessageBoxImage.Error
						);
					}));
					return false;
				}
				
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeLiteral(null, 3, 1553390264));
			}
			
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(8, 1734059172, null));
			bFinalResult = UpgradeRenesas(objUpgradeDataInfo, objComPortCommunication, objPSWFile, objCommPortSettings_Destination, caller, wndWaitingWindow, bUpgradeDevice);
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(9L, 1070620080, 8, 2), bFinalResult));
			
			return bFinalResult;
		}
		
		public override bool? StartUpgrade_PSW2(
			UpgradeDataInfo objUpgradeDataInfo,
			CommLayer objComPortCommunication,
			PSWFile objPSWFile,
			CommPortSettings objCommPortSettings_Destination,
			Window caller, object wndWaitingWindow,
			PSWComponents objPSWComponentsToUpgrade,
			bool bUpgradeDevice,
			bool bOnRuntime,
			ref PrinterSetException.PrinterSetError objRefPrinterSetError
		) {
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(0, 'ú', 8, 1812919635));
			// Runs before the HasComponent checks below, so those checks see the converted
			// component set.
			objPSWComponentsToUpgrade.ConvertModuleBeforeToAfter();
			
			if (objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.USBPRN &&
			    objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.USBHID &&
			    objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.USBSCANNER)
			{
				if (objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.SERIAL || !objComPortCommunication.IsVirtualPort())
				{
					Dispatcher dispatcher = caller.Dispatcher;
					dispatcher.Invoke(DispatcherPriority.Normal, (Action)(delegate {
						CustomMessageBox.ShowOK(
							string.Format(GeneratedInternalTypeHelper.DecodeString(5, 1734060254, null), new object[0]),
							ConsoleManager.DecodeText(1057312205, 3, null),
							MessageBoxImage.Error
						);
					}));
					return false;
				}
				
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeLiteral(null, 4, 1553390271));
			}
			
			// Starts as true, so if neither FW nor MOD_AFONTS is selected the method reports
			// success without touching the printer.
			bool? bFinalResult = true;
			// A second CommLayer is built from the first. The module step closes the original and
			// reopens this one, because UpgradeRenesas and UpgradeFW each leave their port closed
			// or in use.
			CommLayer objComLayerPerformUpgrade = new CommLayer(objComPortCommunication);
			
			if (objPSWComponentsToUpgrade.HasComponent(PSWComponents.PSWCOMPONENTS.FW))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(0, 1734059180, null));
				bFinalResult = UpgradeRenesas(objUpgradeDataInfo, objComPortCommunication, objPSWFile, objCommPortSettings_Destination, caller, wndWaitingWindow, bUpgradeDevice);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(3L, 1070620093, 5, 2), bFinalResult));
				
				// A null from a declined confirmation stops here too and is returned as null.
				if (bFinalResult != true)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(15L, 1070619361, 7, 10));
					return bFinalResult;
				}
				
				WaitingWindow.SetWaitingWindowText(
					wndWaitingWindow,
					App.DecryptString(1, 'ê', 4, 1812918510),
					string.Format(App.DecryptString(5, '\u00AD', 14, 1812919138), new object[0]),
					ConsoleManager.DecodeText(1057311291, 2, null)
				);
				// Blocks the calling thread for 8 seconds after the firmware step and before the
				// module step reopens a port.
				Thread.Sleep(8000);
			}
			else
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 8, 40858803, null));
			}
			
			// The module step runs only when MOD_AFONTS is selected and the app was started in
			// WINDOW mode; in any other case it is only logged and skipped.
			if (objPSWComponentsToUpgrade.HasComponent(PSWComponents.PSWCOMPONENTS.MOD_AFONTS) && App.StartMode == App.AppStartMode.WINDOW)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 5, 1108683400));
				objComPortCommunication.Close();
				objComLayerPerformUpgrade.ReOpen();
				
				PSWHeader[] objArrPSWHeadersModule = objPSWFile.GetHeaders(PSWHeader.HTYPE.MODULE);
				
				bool bExistPrinterRom = false;
				
				// Scans the module headers and sends only the first one whose ID is PrinterFlash;
				// the break after a send skips any later PrinterFlash header.
				for (int x = 0; x < objArrPSWHeadersModule.Length; x++)
				{
					PSWHeaderModule objPSWHeaderModule = (PSWHeaderModule) objArrPSWHeadersModule[x];
					
					if (objPSWHeaderModule.modModuleID == PSWHeaderModule.PSWMODULEID.SOFTWARE)
					{
						// The module bytes are copied, so UpgradeFW never receives the header's
						// own buffer.
						byte[] arrModuleData = new byte[objPSWHeaderModule.bDataBuffer.Length];
						Array.Copy(objPSWHeaderModule.bDataBuffer, arrModuleData, objPSWHeaderModule.bDataBuffer.Length);
						
						WaitingWindow.SetWaitingWindowText(
							wndWaitingWindow,
							App.DecryptString(7, '\u008A', 10, 1812918504),
							string.Format(ConsoleManager.DecodeText(1057311678, 3, null), new object[0]),
							ConsoleManager.DecodeText(1057311281, 8, null)
						);
						
						// Every exception from UpgradeFW is caught here, including the
						// PrinterSetException it throws for a bad answer or a timeout. It becomes
						// a logged false, so the caller never sees the error code.
						try
						{
							UpgradeFW(objComLayerPerformUpgrade, arrModuleData, wndWaitingWindow);
						}
						catch (Exception ex)
						{
							StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(5, 1734058652, null) + ex.Message);
							return false;
						}
						
						bExistPrinterRom = true;
						break;
					}
				}
				
				// A package without a PrinterFlash module is only logged; the method still returns
				// the firmware step's result.
				if (bExistPrinterRom == false) {
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(7L, 1070620493, 6, 10));
				} else {
					WaitingWindow.SetWaitingWindowText(
						wndWaitingWindow,
						App.DecryptString(1, 'ò', 10, 1812918510),
						string.Format(App.DecryptString(1, '=', 13, 1812919142), new object[0]),
						ConsoleManager.DecodeText(1057311292, 5, null)
					);
					Thread.Sleep(1000);
				}
			}
			else
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689604332, 8, 5L));
			}
			
			return bFinalResult;
		}
		
		/// <summary>
		/// Clears pending input, sends the whole image in packets, then polls Read until a known
		/// answer byte appears or SENDMODULE_WAITANSW_TO milliseconds pass. It returns normally
		/// only for 0xAA. An answer of 0x98 throws ERR_UPGRADEPORTNOTSUPPORTED; a timeout or any
		/// other known code throws ERR_COMMUNICATION after logging the code.
		/// </summary>
		private void UpgradeFW(CommLayer objCommPortCommunication, byte[] arrModuleData, object wndWaitingWindow)
		{
			byte? bAnswer = null;
			// Within one chunk from Read, the first byte that is in this set wins. For example, a
			// chunk of 0x10, 0x44, 0xAA yields 0x44, which is a failure, even though 0xAA follows
			// it.
			byte[] arrKnownAnswers = { 0x33, 0x44, 0x66, 0x99, 0x88, 0x77, 0xAA, 0x98 };
			
			// Clearing the receive buffer before writing keeps a leftover byte from an earlier
			// exchange from being taken as the answer to this image.
			objCommPortCommunication.CleanRX();
			objCommPortCommunication.Write(arrModuleData, GenericConst.SENDMODULE_SLEEP, GenericConst.SENDMODULE_PACKSIZE);
			
			WaitingWindow.SetWaitingWindowText(
				wndWaitingWindow,
				UiHelpers.DecodeString(null, 0, 1108683318),
				ConsoleManager.DecodeTextObject(1145121757, null, 7),
				ConsoleManager.DecodeText(1057311290, 3, null)
			);
			
			DateTime dtStart = DateTime.Now;
			while (true)
			{
				// Read errors are swallowed, so a failing port just keeps the loop polling until
				// the timeout ends it.
				try
				{
					byte[] arrTmpResult = objCommPortCommunication.Read();
					if (arrTmpResult != null)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145121744, null, 6), GenericFunctions.ConvertBufferToStringAndClean(arrTmpResult)));
						
						for (int x = 0; x < arrTmpResult.Length; x++)
						{
							if (arrKnownAnswers.Contains(arrTmpResult[x]))
							{
								bAnswer = arrTmpResult[x];
								break;
							}
						}
					}
				}
				catch (Exception)
				{
				}
				
				TimeSpan timeElapsed = DateTime.Now - dtStart;
				
				// The answer is checked before the timeout, so an answer found in the same pass that
				// reaches the limit is still used.
				if (bAnswer.HasValue)
				{
					break;
				}
				
				if (timeElapsed.TotalMilliseconds >= GenericConst.SENDMODULE_WAITANSW_TO)
				{
					bAnswer = null;
					break;
				}
			}
			
			// The port is closed once the wait ends, whatever the answer was, before the answer is
			// acted on.
			objCommPortCommunication.Close();
			
			if (!bAnswer.HasValue)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608766, 4, 5L));
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
			}
			
			if (bAnswer.Value == 0xAA)
			{
				return;
			}
			
			// Each failure code only picks the log message. All of them except 0x98 reach the
			// ERR_COMMUNICATION throw after the switch.
			switch (bAnswer.Value)
			{
				case 0x33:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextWide(689608746, 4, 12L), bAnswer));
					break;
				case 0x44:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextObject(1145121726, wndWaitingWindow, 4), bAnswer));
					break;
				case 0x66:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(BlackmarkAutosetTag.DecryptString(11L, 1070619829, 4, 15), bAnswer));
					break;
				case 0x77:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 4, 1108683300), bAnswer));
					break;
				case 0x88:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(SetDateTimeTag.DecodeLiteral(null, 2, 1553389730), bAnswer));
					break;
				case 0x98:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(2, '!', 8, 1812919217), bAnswer));
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADEPORTNOTSUPPORTED);
				case 0x99:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeText(1057310920, 8, null), bAnswer));
					break;
				default:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(4, 'Ý', 12, 1812919281), bAnswer));
					break;
			}
			
			throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
		}
		
		/// <summary>
		/// Returns null when the user declines, true when the firmware was loaded or the release
		/// policy skipped it, and false on any failure. Each return after the two network settings
		/// are changed restores them first.
		/// </summary>
		private bool? UpgradeRenesas(
			UpgradeDataInfo objUpgradeDataInfo,
			CommLayer objComPortCommunication,
			PSWFile objPSWFile,
			CommPortSettings objCommPortSettings_Destination,
			Window caller, object wndWaitingWindow,
			bool bUpgradeDevice
		) {
			bool bSameRelease = false;
			bool bPerformDowngrade = false;
			
			// Stricter than the callers: only a USB printer port or a virtual RS232 port is
			// accepted, and any other port throws rather than returning false.
			if (objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.USBPRN)
			{
				if (objComPortCommunication.GetCommPortType() != ComPort.COMMPORTTYPE.SERIAL || !objComPortCommunication.IsVirtualPort())
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689610458, 6, 0L));
					throw new PridaRixException(CommLayer.PridaRixError.PRIDARIXERR_UNSUPPORTEDPORT);
				}
				
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeLiteral(null, 4, 1553390271));
			}
			
			// Saves both settings before overriding them. Internet driver search is forced to 0 in
			// every case. The device-metadata setting is forced to 1, and later restored, only
			// when its getter did not return -1.
			int intSearchDriverFromInternet = GenericFunctions.GetSearchDriverFromInternet();
			int intPreventDeviceMetadata = GenericFunctions.GetPreventDeviceMetadataFromNetwork();
			try
			{
			GenericFunctions.SetSearchDriverFromInternet(0);
			if (intPreventDeviceMetadata != -1)
			{
				GenericFunctions.SetPreventDeviceMetadataFromNetwork(1);
			}
			
			// Tries to reopen the port up to 9 times, sleeping 5 s after each failed try except
			// the ninth. That adds at most 8 × 5 = 40 s of waiting before false is returned; a
			// successful open breaks out before the sleep.
			int intRetriesReOpen = 0;
			while (true)
			{
				try
				{
					objComPortCommunication.ReOpen();
					break;
				}
				catch (Exception)
				{
					intRetriesReOpen++;
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextObject(1145121473, null, 8), intRetriesReOpen));
					
					if (intRetriesReOpen >= 9)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(6, 1734058427, null));
						return false;
					}
				}
				
				Thread.Sleep(5000);
			}
			
			// A nonzero BootloaderMode skips the handshake and the release comparison and goes
			// straight to the bootloader switch.
			if (CommandLineVars.BootloaderMode == 0)
			{
				string strPrinterRelease;
				string strTargetPSWRelease;
				
				PrinterData objResultingPrinterData = new PrinterData();
				if (!objComPortCommunication.HandshakeCommunication(ref objResultingPrinterData))
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609094, 4, 15L));
					objComPortCommunication.Close();
					return false;
				}
				
				strPrinterRelease = objResultingPrinterData.PrinterFWRel;
				strTargetPSWRelease = objPSWFile.GetHeaderPrinter().strReleasePSW;
				// A fixed string is inserted after the first character of the packaged release
				// before the comparison, so the two strings are compared with that extra text in
				// place.
				strTargetPSWRelease = strTargetPSWRelease.Insert(1, BlackmarkAutosetTag.DecryptString(8L, 1070620061, 6, 2));
				
				// string.Compare is a textual comparison under the current culture. If the target
				// sorts after the printer's release, this whole block is skipped and the upgrade
				// proceeds; if it is equal, it counts as the same release; if it sorts before, it
				// counts as a downgrade.
				if (string.Compare(strTargetPSWRelease, strPrinterRelease) <= 0)
				{
					if (string.Compare(strTargetPSWRelease, strPrinterRelease) == 0)
					{
						bSameRelease = true;
					}
					else
					{
						bPerformDowngrade = true;
					}
					
					// The user is asked only when there is a caller window and bUpgradeDevice is
					// set. The same yes/no question covers both the equal and the lower release,
					// and any answer other than Yes returns null.
					if (caller != null && bUpgradeDevice)
					{
						bool bConfirmed = true;
						caller.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(delegate {
							string strMessage = string.Format(SetDateTimeTag.DecodeNameString(0, 782116923, null, typeof(CfnFont)), strTargetPSWRelease, strPrinterRelease);
							MessageBoxResult objResult = CustomMessageBox.ShowYesNo(strMessage, SetDateTimeTag.DecodeString(null, 1, 40858955, null), MessageBoxImage.Question);
							if (objResult != MessageBoxResult.Yes)
							{
								bConfirmed = false;
							}
						}));
						
						if (!bConfirmed)
						{
							return null;
						}
					}
					
					// These policy checks run after the confirmation, so a user who answered Yes
					// can still have the flash skipped. A skip returns true, which callers see the
					// same way as a successful upgrade.
					if (CommandLineVars.AllowUpdateIfMinor == false && bPerformDowngrade)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, App.DecryptString(0, '³', 7, 1812918849));
						return true;
					}
					
					if (CommandLineVars.AllowUpdateIfEqual == false && bSameRelease)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057310895, 7, null));
						return true;
					}
				}
			}
			
			// The bool result is not used; whether the switch worked is decided by the device poll
			// below.
			SwitchToBootloaderMode(objComPortCommunication);
			
			GenericFunctions.KillProcessForTime(new string[] {
				SetDateTimeTag.DecodeNameString(1, 782117901, null, typeof(WaitingWindow.WaitingTextState)),
				BlackmarkAutosetTag.DecryptString(0L, 1070619340, 5, 15)
			}, 8000);
			UpgradePrinter.SilentDriverRenesasInstall();
			
			// Polls for up to 40 s, with no pause between attempts, until a device matching the
			// filter is listed. Only the first device in the list is used afterwards.
			int intTimeOut = 40000;
			DateTime dtStart = DateTime.Now;
			DeviceSettings[] arrPortsList = null;
			
			while (true)
			{
				arrPortsList = UsbPrnPort.GetDevices(App.DecryptString(8, 'N', 10, 1812920065));
				
				if (arrPortsList.Length > 0)
				{
					break;
				}
				
				TimeSpan timeElapsed = DateTime.Now - dtStart;
				if (timeElapsed.TotalMilliseconds >= intTimeOut)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 2, 1108684450));
					objComPortCommunication.Close();
					return false;
				}
			}
			
			// Loading_FW fills both values through ref parameters, and intCount is then handed on
			// to Loading_Firmware. Because the port is also passed by ref, the Close calls that
			// follow act on whatever instance Loading_FW left in objComPortCommunication.
			UpgradeState enumUpgradeState = UpgradeState.Unknown;
			int intCount = 0;
			
			if (!Loading_FW(ref objComPortCommunication, arrPortsList[0], ref enumUpgradeState, ref intCount, caller))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(SetDateTimeTag.DecodeNameString(5, 782117924, null, typeof(TelveBex.CommFeaturesData.LicenseDialogHost)), enumUpgradeState));
				
				// A Finished state only adds an extra log line here; the result is still false.
				if (enumUpgradeState == UpgradeState.Finished)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(8, 1734059759, null));
				}
				
				objComPortCommunication.Close();
				return false;
			}
			
			if (!Loading_Firmware(objUpgradeDataInfo, objComPortCommunication, arrPortsList[0], objPSWFile, objCommPortSettings_Destination, caller, wndWaitingWindow, intCount))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(2, 782118280, null, typeof(TelveBex.Views.UiStatusLedYellow)));
				objComPortCommunication.Close();
				return false;
			}
			
			return true;
			}
			finally
			{
				GenericFunctions.SetSearchDriverFromInternet(intSearchDriverFromInternet);
				if (intPreventDeviceMetadata != -1)
				{
					GenericFunctions.SetPreventDeviceMetadataFromNetwork(intPreventDeviceMetadata);
				}
			}
		}
		
		/// <summary>
		/// Shows an error or an information box on the caller's thread and waits for it to be
		/// closed. Without a caller it does nothing. It always returns true, whatever bError is.
		/// </summary>
		private bool ShowUpgradeResult(CommLayer objCommPortCommunication, Window caller, bool bError)
		{
			if (caller != null)
			{
				Dispatcher objCallerDispatcher = caller.Dispatcher;
				objCallerDispatcher.Invoke(DispatcherPriority.Normal, (Action)(delegate {
					if (bError)
					{
						CustomMessageBox.ShowOK(
							GeneratedInternalTypeHelper.DecodeString(5, 1734064001, null),
							SetDateTimeTag.DecodeString(null, 4, 40858958, null),
							MessageBoxImage.Error
						);
					}
					else
					{
						CustomMessageBox.ShowOK(
							BlackmarkAutosetTag.DecryptString(7L, 1070614816, 1, 7),
							SetDateTimeTag.DecodeString(null, 0, 40858954, null),
							MessageBoxImage.Information
						);
					}
				}));
			}
			
			return true;
		}
		
		/// <summary>
		/// Writes the three command bytes, then gathers answer bytes for up to 10 s until at least
		/// 8 have arrived. It returns false on a write or read exception or when the count is not
		/// exactly 8. It returns true even when the text does not match the expected answer; that
		/// mismatch is only logged.
		/// </summary>
		private bool SwitchToBootloaderMode(CommLayer objCommPortCommunication)
		{
			byte[] buffBootloader = { 0x1C, 0x4C, 0x49 };
			bool bResult = false;
			
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 0, 1108684085));
			
			try
			{
				objCommPortCommunication.Write(buffBootloader);
			}
			catch (Exception ex)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ex);
				return false;
			}
			
			List<byte> lstAnswer = new List<byte>();
			int intTimeOut = 10000;
			DateTime dtStart = DateTime.Now;
			
			while (true)
			{
				byte[] arrTmpResult;
				try
				{
					arrTmpResult = objCommPortCommunication.Read();
				}
				catch (Exception)
				{
					// Unlike UpgradeFW, a single read error here ends the wait at once with false.
					return false;
				}
				
				if (arrTmpResult != null)
				{
					lstAnswer.AddRange(arrTmpResult);
					if (lstAnswer.Count >= 8)
					{
						break;
					}
				}
				
				TimeSpan timeElapsed = DateTime.Now - dtStart;
				if (timeElapsed.TotalMilliseconds >= intTimeOut)
				{
					break;
				}
			}
			
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(SetDateTimeTag.DecodeNameString(5, 782118722, null, typeof(UsbScannerPort.ProgressView)), lstAnswer.Count, UiHelpers.DecodeString(null, 4, 1108683983)));
			
			// The count must be exactly 8. Reads of 5 and then 4 bytes leave 9 bytes after the
			// loop, which fails here just like a timeout with fewer bytes.
			if (lstAnswer.Count != 8)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119072, null, 6));
				return false;
			}
			
			// The 8 bytes are decoded as UTF-8 only so they can be logged and compared as text.
			string strAnswer = new UTF8Encoding().GetString(lstAnswer.ToArray());
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeText(1057312195, 6, null), strAnswer));
			
			if (string.Compare(strAnswer, SetDateTimeTag.DecodeLiteral(null, 4, 1553390961)) == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689610142, 8, 14L));
			}
			else
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(13L, 1070618735, 1, 12));
			}
			
			bResult = true;
			return bResult;
		}
		
		/// <summary>
		/// Filled by Loading_FW. UpgradeRenesas checks only for Finished, to add a log line after a
		/// failure; the numeric values are 0, 1 and 10.
		/// </summary>
		public enum UpgradeState
		{
			Unknown = 0,
			Ready = 1,
			Finished = 10
		}
	}
}
