/*
 * Opens a CommLayer link to a printer through whichever port type the settings name, using one
 * branch per type that calls Open with that type's address and arguments. Each branch logs a
 * Warning message before the attempt. If Open throws PridaRixException, the branch logs two
 * Information2 messages (the second carries the exception's error code), closes the layer and
 * throws PrinterSetException with ERR_PRNNOTFOUND. Other exception types are not caught here and
 * reach the caller unchanged.
 */
using System;

using TelveBex;
using TelveBex.Communication;
using TelveBex.Tools;
using TelveBex.Models.ToolsItems;
using TelveBex.CommunicationPorts;
using PrinterUpgrade;

namespace TelveBex.Communication
{
	public partial class PrinterComm
	{
		/// <summary>
		/// Both parameters are passed by ref, but neither is reassigned. comLayer must already be a
		/// live object, because every matched branch calls Open or Close on it. The method never
		/// returns false: it returns true after a successful Open and otherwise throws.
		/// </summary>
		private bool OpenPrinterConnection(ref CommLayer comLayer, ref CommPortSettings portSettings)
		{
			// This stays empty unless the Ethernet branch runs, where it becomes the Open address.
			string address = "";
			if (portSettings.CommPortType == ComPort.COMMPORTTYPE.SERIAL)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, UiHelpers.DecodeString(null, 6, 1108687232));
				try
				{
					// The serial branch is the only one that passes a port name and the configured
					// baud rate, cast to Int32. The USB and network branches pass 0 in both
					// numeric positions.
					comLayer.Open(portSettings.CommPortType, portSettings.CommComPortName, ((Int32)(portSettings.ComPortBaudRate)), 1, 700);
				}
				catch(PridaRixException ex)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(9L, 1070616895, 4, 13));
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeLiteral(null, 5, 1553389746), ex.CErrorCode));
					// Close runs before the throw, so the layer has been closed by the time the
					// error reaches the caller.
					comLayer.Close();
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
				}
			}
			else if (portSettings.CommPortType == ComPort.COMMPORTTYPE.USBPRN)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, ConsoleManager.DecodeTextWide(689605737, 4, 8L));
				try
				{
					// The USB printer, HID and scanner branches differ only in the text they log.
					// All three open UsbPortCompleteName with the same arguments.
					comLayer.Open(portSettings.CommPortType, portSettings.UsbPortCompleteName, 0, 0, 700);
				}
				catch(PridaRixException ex)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(9L, 1070616888, 3, 11));
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeLiteral(null, 0, 1553389751), ex.CErrorCode));
					comLayer.Close();
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
				}
			}
			else if (portSettings.CommPortType == ComPort.COMMPORTTYPE.USBHID)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, App.DecryptString(4, 'o', 15, 1812915172));
				try
				{
					comLayer.Open(portSettings.CommPortType, portSettings.UsbPortCompleteName, 0, 0, 700);
				}
				catch(PridaRixException ex)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(10L, 1070616888, 3, 14));
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeLiteral(null, 2, 1553389749), ex.CErrorCode));
					comLayer.Close();
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
				}
			}
			else if (portSettings.CommPortType == ComPort.COMMPORTTYPE.USBSCANNER)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, UiHelpers.DecodeString(null, 5, 1108687284));
				try
				{
					comLayer.Open(portSettings.CommPortType, portSettings.UsbPortCompleteName, 0, 0, 700);
				}
				catch(PridaRixException ex)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(7L, 1070616891, 0, 13));
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeLiteral(null, 5, 1553389746), ex.CErrorCode));
					comLayer.Close();
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
				}
			}
			else if (portSettings.CommPortType == ComPort.COMMPORTTYPE.ETHERNET)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, SetDateTimeTag.DecodeLiteral(null, 7, 1553385934));
				// The IP address and port are the two arguments to a run-time format string. The
				// result is logged and then used as the address for Open.
				address = string.Format(SetDateTimeTag.DecodeLiteral(null, 4, 1553385920), portSettings.EthPortIPAddress, portSettings.EthPortIPPort);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Format(SetDateTimeTag.DecodeString(null, 4, 40855217, null), address));
				try
				{
					comLayer.Open(portSettings.CommPortType, address, 0, 0, 700);
				}
				catch(PridaRixException ex)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, BlackmarkAutosetTag.DecryptString(10L, 1070616892, 7, 9));
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(SetDateTimeTag.DecodeLiteral(null, 2, 1553389749), ex.CErrorCode));
					comLayer.Close();
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
				}
			}
			else
			{
				// A port type not matched above fails straight away with the same not-found error,
				// without calling Open or Close.
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
			}
			return true;
		}
	}
}
