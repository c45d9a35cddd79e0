/*
 * Upgrades a printer over a USB printer port or a virtual serial port, in two entry paths that
 * share one firmware routine. The first path only checks the port and runs the firmware step. The
 * second sends the package's modules, runs the firmware step only when the package has a firmware
 * component, and then sends the remaining modules. The firmware step saves two system
 * driver-search settings, reopens the port and may handshake, compare releases, ask the user and
 * switch the printer to its boot mode. It then waits for the boot-mode USB device, opens it and
 * upgrades, restoring both settings on every return. Module packets go through a write-then-wait
 * routine that turns the printer's one-byte answer into success or an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using TelveBex;
using TelveBex.CommunicationPorts;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Models.UpgradeItems;
using TelveBex.Tools;
using TelveBex.Upgrade;
using TelveBex.Views;
using TelveBex.Windows;
using XamlGeneratedNamespace;

namespace PrinterUpgrade
{
	internal sealed partial class PswUpgradePrinter : UpgradePrinter
	{
		private bool upgradeFlag;

		public PswUpgradePrinter()
		{
			// Every instance is set to the second upgrade mode, so callers that branch on
			// UpgradeMode take the module-based entry path for this printer.
			UpgradeMode = UPGRADEMODE.ModeTwo;
		}

		/// <summary>
		/// Returns false when the port is rejected, otherwise the firmware result: true when
		/// upgraded or skipped, false on failure, null when the user declined. USB printer, HID and
		/// scanner ports pass here, and serial ports pass only when virtual. The firmware step
		/// accepts only a USB printer or virtual serial port, so HID and scanner ports still end in
		/// a PridaRixException thrown from it.
		/// </summary>
		public override bool? StartUpgrade_PSW1(UpgradeDataInfo upgradeData, CommLayer commLayer, PSWFile pswFile, CommPortSettings portSettings, Window owner, object waitingWindow, PSWComponents components, bool askConfirmation, bool extraOption, ref PrinterSetException.PrinterSetError error)
		{
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(4, 782117508, null, typeof(UiStatusLedRed)));
			ComPort.COMMPORTTYPE portType = commLayer.GetCommPortType();
			if (portType != ComPort.COMMPORTTYPE.USBPRN && portType != ComPort.COMMPORTTYPE.USBHID && portType != ComPort.COMMPORTTYPE.USBSCANNER)
			{
				if (portType != ComPort.COMMPORTTYPE.SERIAL || !commLayer.IsVirtualPort())
				{
					// Dispatcher.Invoke runs the message box on the owner's UI thread and blocks
					// until it closes, because this method can run on a worker thread.
					owner.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					{
						string message = string.Format(GeneratedInternalTypeHelper.DecodeString(6, 1734060253, null));
						CustomMessageBox.ShowOK(message, ConsoleManager.DecodeText(1057312198, 8, null), MessageBoxImage.Hand);
					}));
					return false;
				}
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeLiteral(null, 6, 1553390269));
			}
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(6, 1734059178, null));
			bool? result = CheckAndUpgradeFirmware(upgradeData, commLayer, pswFile, portSettings, owner, waitingWindow, askConfirmation);
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(6L, 1070620095, 7, 1), result));
			return result;
		}

		public override bool? StartUpgrade_PSW2(UpgradeDataInfo upgradeData, CommLayer commLayer, PSWFile pswFile, CommPortSettings portSettings, Window owner, object waitingWindow, PSWComponents components, bool askConfirmation, bool extraOption, ref PrinterSetException.PrinterSetError error)
		{
			// Used both as the send timeout passed to SendAllModules and as the pause between the
			// firmware step and the second module send.
			int timeout = 20000;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, 'ï', 15, 1812919643));
			// Runs before either send, so both SendAllModules calls see the converted before/after
			// module split.
			components.ConvertModuleBeforeToAfter();
			ComPort.COMMPORTTYPE portType = commLayer.GetCommPortType();
			if (portType != ComPort.COMMPORTTYPE.USBPRN && portType != ComPort.COMMPORTTYPE.USBHID && portType != ComPort.COMMPORTTYPE.USBSCANNER)
			{
				if (portType != ComPort.COMMPORTTYPE.SERIAL || !commLayer.IsVirtualPort())
				{
					owner.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					{
						string message = string.Format(GeneratedInternalTypeHelper.DecodeString(0, 1734060251, null));
						CustomMessageBox.ShowOK(message, ConsoleManager.DecodeText(1057312200, 6, null), MessageBoxImage.Hand);
					}));
					return false;
				}
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeLiteral(null, 3, 1553390264));
			}
			// The first send passes true, false and the second passes false, true for the two
			// flags. Both calls share the same error reference, so a failure in either one can
			// report its cause to the caller.
			if (!SendAllModules(commLayer, pswFile, components, waitingWindow, timeout, true, false, ref error))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057312312, 5, null));
				return false;
			}
			if (components.HasComponent(PSWComponents.PSWCOMPONENTS.FW))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(7, 1734059179, null));
				bool? result = CheckAndUpgradeFirmware(upgradeData, commLayer, pswFile, portSettings, owner, waitingWindow, askConfirmation);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(13L, 1070620093, 5, 0), result));
				// A null result, where the user declined the release prompt, stops here too and is
				// returned as null.
				if (result != true)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(15L, 1070619366, 0, 14));
					return result;
				}
				WaitingWindow.SetWaitingWindowText(waitingWindow, App.DecryptString(3, 'h', 9, 1812918508), string.Format(App.DecryptString(7, '\u0005', 12, 1812919136)), ConsoleManager.DecodeText(1057311295, 6, null));
				if (components.HasAfterModules())
				{
					// The wait happens only when modules remain for the second send. A
					// firmware-only package goes straight on without the 20000 ms pause.
					Thread.Sleep(timeout);
				}
			}
			else
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 7, 40858812, null));
			}
			if (!SendAllModules(commLayer, pswFile, components, waitingWindow, timeout, false, true, ref error))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057312313, 4, null));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Never returns a status: it returns normally only on answer byte 170 and throws
		/// PrinterSetException for every other outcome. The comm layer is closed on every path, so
		/// each packet needs a reopened port.
		/// </summary>
		private void WriteAndWaitAnswer(CommLayer commLayer, byte[] packet, object waitingWindow)
		{
			// Clears the receive buffer before writing, so stale bytes from an earlier packet
			// cannot be read as this packet's answer.
			commLayer.CleanRX();
			byte? answer = null;
			byte[] validAnswers = new byte[] { 51, 68, 102, 153, 136, 119, 170, 152 };
			commLayer.Write(packet, GenericConst.SENDMODULE_SLEEP, GenericConst.SENDMODULE_PACKSIZE);
			WaitingWindow.SetWaitingWindowText(waitingWindow, UiHelpers.DecodeString(null, 7, 1108683313), ConsoleManager.DecodeTextObject(1145121757, null, 7), ConsoleManager.DecodeText(1057311293, 4, null));
			DateTime startTime = DateTime.Now;
			while (true)
			{
				try
				{
					byte[] received = commLayer.Read();
					if (received != null)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145121747, waitingWindow, 5), GenericFunctions.ConvertBufferToStringAndClean(received)));
						// Takes the first byte of the read buffer that is in the valid set and
						// ignores any others. A read of {0, 68, 170} gives answer 68, which leads
						// to a failure.
						for (int i = 0; i < received.Length; i++)
						{
							if (validAnswers.Contains(received[i]))
							{
								answer = received[i];
								break;
							}
						}
					}
				}
				catch (Exception)
				{
				}
				TimeSpan elapsed = DateTime.Now - startTime;
				// The answer is checked before the timeout, so an answer found in the same pass as
				// the timeout expiry is still used.
				if (answer.HasValue)
				{
					break;
				}
				if (elapsed.TotalMilliseconds >= GenericConst.SENDMODULE_WAITANSW_TO)
				{
					answer = null;
					break;
				}
			}
			commLayer.Close();
			if (!answer.HasValue)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608764, 6, 13L));
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
			}
			if (answer.Value == 170)
			{
				return;
			}
			switch (answer.Value)
			{
				case 51:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextWide(689608746, 4, 8L), answer));
					break;
				case 68:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeTextObject(1145121723, null, 1), answer));
					break;
				case 102:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(BlackmarkAutosetTag.DecryptString(6L, 1070619833, 8, 14), answer));
					break;
				case 119:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 6, 1108683302), answer));
					break;
				case 136:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(SetDateTimeTag.DecodeLiteral(null, 1, 1553389729), answer));
					break;
				case 152:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(7, 'Ê', 2, 1812919220), answer));
					// Answer 152 is the only code that maps to the unsupported-port error; the
					// other listed codes are logged and then fall through to the communication
					// error below.
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADEPORTNOTSUPPORTED);
				case 153:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeText(1057310915, 3, null), answer));
					break;
				default:
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(App.DecryptString(7, '\u0013', 1, 1812919282), answer));
					break;
			}
			throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
		}

		/// <summary>
		/// Returns null only when the user declines the release prompt. It returns true when the
		/// upgrade ran, or when it was skipped by the command-line rules without a prompt. It
		/// throws when the port is neither a USB printer port nor a virtual serial port, before any
		/// system setting has changed.
		/// </summary>
		private bool? CheckAndUpgradeFirmware(UpgradeDataInfo upgradeData, CommLayer commLayer, PSWFile pswFile, CommPortSettings portSettings, Window owner, object waitingWindow, bool askConfirmation)
		{
			bool sameRelease = false;
			bool olderRelease = false;
			if (commLayer.GetCommPortType() != ComPort.COMMPORTTYPE.USBPRN)
			{
				if (commLayer.GetCommPortType() != ComPort.COMMPORTTYPE.SERIAL || !commLayer.IsVirtualPort())
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689610457, 5, 9L));
					throw new PridaRixException(CommLayer.PridaRixError.PRIDARIXERR_UNSUPPORTEDPORT);
				}
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeLiteral(null, 8, 1553390259));
			}
			// Both settings are read before being changed, and every later return restores them. A
			// value of -1 from the metadata getter skips both setting and restoring that one.
			int searchDriver = GenericFunctions.GetSearchDriverFromInternet();
			int preventMetadata = GenericFunctions.GetPreventDeviceMetadataFromNetwork();
			try
			{
			GenericFunctions.SetSearchDriverFromInternet(0);
			if (preventMetadata != -1)
			{
				GenericFunctions.SetPreventDeviceMetadataFromNetwork(1);
			}
			int retries = 0;
			while (true)
			{
				try
				{
					commLayer.ReOpen();
					break;
				}
				catch (Exception)
				{
					retries++;
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextObject(1145121473, null, 8), retries));
					// The ninth failed reopen returns at once, so at most eight 5000 ms sleeps
					// happen, about 40 seconds of waiting before giving up.
					if (retries >= 9)
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(6, 1734058427, null));
						return false;
					}
					Thread.Sleep(5000);
				}
			}
			// When not already in boot mode, the code handshakes, compares releases and switches
			// the printer to boot mode. In boot mode it goes straight to device detection.
			if ((int)CommandLineVars.BootloaderMode == 0)
			{
				ReleaseInfo releaseInfo = new ReleaseInfo();
				PrinterData printerData = new PrinterData();
				if (!commLayer.HandshakeCommunication(ref printerData))
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609093, 7, 0L));
					return false;
				}
				releaseInfo.PrinterFwRelease = printerData.PrinterFWRel;
				releaseInfo.PswRelease = pswFile.GetHeaderPrinter().strReleasePSW;
				releaseInfo.PswRelease = releaseInfo.PswRelease.Insert(1, BlackmarkAutosetTag.DecryptString(9L, 1070620063, 4, 1));
				// The releases are compared as text with the culture-aware string.Compare, not as
				// numbers. A result of 0 or below means the package release sorts at or before the
				// printer's, and only that case can prompt or skip.
				if (string.Compare(releaseInfo.PswRelease, releaseInfo.PrinterFwRelease) <= 0)
				{
					if (string.Compare(releaseInfo.PswRelease, releaseInfo.PrinterFwRelease) == 0)
					{
						sameRelease = true;
					}
					if (string.Compare(releaseInfo.PswRelease, releaseInfo.PrinterFwRelease) < 0)
					{
						olderRelease = true;
					}
					// With a UI owner and confirmation requested, the user decides. Otherwise the
					// command-line flags decide, and a skip returns true, so the caller sees
					// success without any data being sent.
					if (owner != null && askConfirmation)
					{
						ConfirmationContext context = new ConfirmationContext();
						context.releaseInfo = releaseInfo;
						// Starts as true and is cleared only by a non-Yes answer. Because Invoke
						// is synchronous, the flag is read after the dialog closes.
						context.isDone = true;
						owner.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(context.ShowConfirmation));
						if (!context.isDone)
						{
							return null;
						}
					}
					else
					{
						if (!CommandLineVars.AllowUpdateIfMinor && olderRelease)
						{
							StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, App.DecryptString(0, '(', 14, 1812918849));
							return true;
						}
						if (!CommandLineVars.AllowUpdateIfEqual && sameRelease)
						{
							StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057310888, 0, null));
							return true;
						}
					}
				}
				// The boot-mode request's result is not checked; whether the switch worked shows
				// up only in the device detection that follows.
				RequestBootloader(commLayer);
				string[] processNames = new string[2];
				processNames[0] = SetDateTimeTag.DecodeNameString(3, 782117903, null, typeof(UiToolsSControl));
				processNames[1] = BlackmarkAutosetTag.DecryptString(7L, 1070619337, 0, 8);
				// The two named processes are ended for 8000 ms. Only the first of the two names
				// is decoded with a type argument.
				GenericFunctions.KillProcessForTime(processNames, 8000);
			}
			UpgradePrinter.SilentDriverRenesasInstall();
			int detectTimeout = 40000;
			DateTime startTime = DateTime.Now;
			DeviceSettings[] devices;
			while (true)
			{
				// Polls with no delay between calls until at least one matching device appears or
				// 40000 ms pass. Only the first device found, devices[0], is used after that.
				devices = UsbPrnPort.GetDevices(App.DecryptString(7, 'þ', 6, 1812920078));
				if (devices.Length > 0)
				{
					break;
				}
				TimeSpan elapsed = DateTime.Now - startTime;
				if (elapsed.TotalMilliseconds >= detectTimeout)
				{
					devices = null;
					break;
				}
			}
			if (devices == null)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 0, 1108684448));
				commLayer.Close();
				return false;
			}
			PortState portState = PortState.Unknown;
			int portIndex = 0;
			// OpenUpgradePort can replace commLayer through the ref argument. It also reports the
			// last port state and the port index that the firmware upgrade then uses.
			if (!OpenUpgradePort(ref commLayer, devices[0], ref portState, ref portIndex))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(SetDateTimeTag.DecodeNameString(6, 782117927, null, typeof(CfnFont)), portState));
				if (portState == PortState.Connected)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(8, 1734059759, null));
				}
				commLayer.Close();
				return false;
			}
			if (!UpgradeFirmware(upgradeData, commLayer, devices[0], pswFile, portSettings, owner, waitingWindow, portIndex))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(0, 782118282, null, typeof(UiToolsSControl)));
				commLayer.Close();
				return false;
			}
			return true;
			}
			finally
			{
				GenericFunctions.SetSearchDriverFromInternet(searchDriver);
				if (preventMetadata != -1)
				{
					GenericFunctions.SetPreventDeviceMetadataFromNetwork(preventMetadata);
				}
			}
		}

		/// <summary>
		/// Succeeds only when the reply to the reset command is exactly one byte equal to 82. Any
		/// other reply, or an exception, closes the comm layer and returns false.
		/// </summary>
		private bool ResetPrinter(CommLayer commLayer)
		{
			byte[] answer = null;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GeneratedInternalTypeHelper.DecodeString(2, 1734059809, null));
			try
			{
				commLayer.Write(Commands.Cmd_Reset);
				answer = commLayer.Read();
				if (answer == null || answer.Length != 1 || answer[0] != 82)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(12L, 1070619352, 7, 14));
					commLayer.Close();
					return false;
				}
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(0, 'f', 7, 1812919143));
			}
			catch (Exception)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 7, 1108684365));
				commLayer.Close();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends a three-byte command and collects reply bytes across reads until at least 8 arrive
		/// or 10000 ms pass. A write or read exception returns false.
		/// </summary>
		private bool RequestBootloader(CommLayer commLayer)
		{
			byte[] command = new byte[] { 28, 76, 73 };
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 0, 1108684085));
			try
			{
				commLayer.Write(command);
			}
			catch (Exception ex)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ex);
				return false;
			}
			List<byte> received = new List<byte>();
			int timeout = 10000;
			byte[] buffer = null;
			DateTime startTime = DateTime.Now;
			while (true)
			{
				try
				{
					buffer = commLayer.Read();
				}
				catch (Exception)
				{
					return false;
				}
				if (buffer != null)
				{
					received.AddRange(buffer);
					if (received.Count >= 8)
					{
						break;
					}
				}
				TimeSpan elapsed = DateTime.Now - startTime;
				if (elapsed.TotalMilliseconds >= timeout)
				{
					break;
				}
			}
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(SetDateTimeTag.DecodeNameString(6, 782118721, null, typeof(DataHolder.DataBlock1024)), received.Count, UiHelpers.DecodeString(null, 7, 1108683980)));
			// Exactly 8 bytes are required: reads of 5 and then 4 bytes give 9 and fail, just as a
			// timeout with fewer bytes does.
			if (received.Count != 8)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119076, null, 2));
				return false;
			}
			UTF8Encoding encoding = new UTF8Encoding();
			// The 8 bytes are decoded as UTF-8 and compared with an expected identifier. The
			// outcome of that comparison is only logged.
			string identifier = encoding.GetString(received.ToArray());
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeText(1057312199, 2, null), identifier));
			if (string.Compare(identifier, SetDateTimeTag.DecodeLiteral(null, 4, 1553390961)) == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689610129, 7, 15L));
			}
			else
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(0L, 1070618734, 0, 5));
			}
			return true;
		}

		/// <summary>
		/// Holds the two release strings compared by the firmware step and shown in the
		/// confirmation prompt.
		/// </summary>
		internal sealed class ReleaseInfo
		{
			public string PrinterFwRelease;

			public string PswRelease;
		}

		/// <summary>
		/// Carries the release data into the UI-thread callback and returns the user's choice
		/// through isDone.
		/// </summary>
		internal sealed class ConfirmationContext
		{
			public void ShowConfirmation()
			{
				string message = string.Format(SetDateTimeTag.DecodeNameString(0, 782116923, null, typeof(ReturnFunc)), this.releaseInfo.PswRelease, this.releaseInfo.PrinterFwRelease);
				MessageBoxResult messageBoxResult = CustomMessageBox.ShowYesNo(message, SetDateTimeTag.DecodeString(null, 8, 40858946, null), MessageBoxImage.Question);
				if (messageBoxResult == MessageBoxResult.Yes)
				{
					return;
				}
				this.isDone = false;
			}

			public PswUpgradePrinter.ReleaseInfo releaseInfo;

			public bool isDone;
		}

		/// <summary>
		/// The firmware step logs this value when opening the upgrade port fails, and adds a second
		/// log line when the state is Connected. Connected has the explicit value 10, so it does
		/// not follow Detected.
		/// </summary>
		public enum PortState
		{
			Unknown,
			Detected,
			Connected = 10
		}
	}
}
