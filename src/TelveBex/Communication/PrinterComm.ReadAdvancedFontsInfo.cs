/*
 * Reads advanced font information from a printer over a CommLayer and fills the caller's
 * PrinterData with the protocol version, the data-available flags and the font data. The
 * connection is opened, handshaked, asked for its protocol version, asked which data it offers,
 * and finally asked for the advanced fonts, in that order. Each request is a Write followed by
 * ReadProtocollData, with the reply parsed by one shared ProtocollFields instance. Every failure
 * is logged and raised as a PrinterSetException, and once the connection is open it is always
 * closed before throwing and on success.
 */
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Communication
{
	public partial class PrinterComm
	{
		/// <summary>
		/// printerData is updated in place: ProtVersion, ProtDataAvailable and AFontsData are set
		/// as each reply arrives, so an exception can leave it partly filled.
		/// </summary>
		public void PrnCom_ReadAdvancedFontsInfo(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings)
		{
			ProtocollFields protocollFields = new ProtocollFields();
			// Stays ERR_NO unless the ref overload of CheckAnswer writes the printer's reported
			// error into it.
			PrinterSetException.PrinterSetError errorCodeOut = PrinterSetException.PrinterSetError.ERR_NO;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(8, 782118361, null, typeof(ResultWriteDataToPrinter.ResultType)));

			// No Close here, since the connection was never opened.
			if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126773, null, 4));
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
			}

			if (!ccomLayer.HandshakeCommunication(ref printerData))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609094, 4, 14L));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
			}

			byte[] data = Commands.GetCommand_GetProtocolVersion();
			ccomLayer.Write(data);
			// Only this read passes a timeout (GETPROTOCOLVERSION_TIMEOUT); the later reads use
			// ReadProtocollData's default.
			byte[] array = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
			if (array == null)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(3L, 1070616845, 8, 8));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
			}

			protocollFields.CreateFields(array);
			// A true result marks the reply as an error answer; the ref overload then extracts its
			// code, which becomes the exception's error.
			if (protocollFields.CheckAnswer())
			{
				protocollFields.CheckAnswer(ref errorCodeOut);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.FormatMessage<string, object>(UiHelpers.DecodeString(null, 7, 1108683210), (object)errorCodeOut, '\u0248', '\u027F'));
				ccomLayer.Close();
				throw new PrinterSetException(errorCodeOut);
			}

			// The runtime type of the parsed item shows which packet arrived, so anything but a
			// ProtocollVersion is treated as a malformed package.
			object obj = protocollFields.CreateClassItem((ProtocollVersion)null);
			if (!(obj is ProtocollVersion))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(6, '_', 14, 1812914718));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
			}

			printerData.ProtVersion = (ProtocollVersion)obj;
			ccomLayer.Write(Commands.Cmd_CommandCAN);
			// Reset first, so flags from an earlier read cannot survive if the data-available
			// reply is missing or of another type.
			printerData.ProtDataAvailable.Init();

			data = Commands.GetCommand_GetDataAvailable();
			ccomLayer.Write(data);
			array = ccomLayer.ReadProtocollData();
			bool dataAvailableRead = false;
			if (array != null)
			{
				protocollFields.CreateFields(array);
				obj = protocollFields.CreateClassItem((ProtocollVersion)null);
				// A reply that parses to nothing is fatal, but a reply of another type is not; it
				// falls through to the fallback below.
				if (obj == null)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(8, 1734062571, null));
					ccomLayer.Close();
					throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
				}
				if (obj is ProtocollDataAvailable)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, App.DecryptString(0, '\u00A1', 3, 1812914738));
					printerData.ProtDataAvailable = (ProtocollDataAvailable)obj;
					dataAvailableRead = true;
				}
			}

			// With no usable reply, the receive buffer is cleared and only setup data is assumed
			// available and to be saved, so AFontsDataAvailable stays at its Init value.
			if (!dataAvailableRead)
			{
				ccomLayer.CleanRX();
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553385978));
				printerData.ProtDataAvailable.Init();
				printerData.ProtDataAvailable.SetupDataAvailable = true;
				printerData.ProtDataAvailable.SetupDataToSave = true;
			}

			// Either way, the advanced fonts request below is still sent.
			if (printerData.ProtDataAvailable.AFontsDataAvailable)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextObject(1145123443, null, 1));
				ccomLayer.Write(Commands.Cmd_CommandCAN);
			}

			data = Commands.GetCommand_GetAdvancedFontsSupported();
			ccomLayer.Write(data);
			array = ccomLayer.ReadProtocollData();
			// A missing reply is reported as an unsupported protocol, as for the version request.
			if (array == null)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126671, null, 7));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
			}

			protocollFields.CreateFields(array);
			if (protocollFields.CheckAnswer())
			{
				protocollFields.CheckAnswer(ref errorCodeOut);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.FormatMessage<string, object>(UiHelpers.DecodeString(null, 0, 1108683213), (object)errorCodeOut, '*', '\u001D'));
				ccomLayer.Close();
				throw new PrinterSetException(errorCodeOut);
			}

			obj = protocollFields.CreateClassItem((ProtocollVersion)null);
			// An empty item is reported as a font loading error, while a wrong type below counts
			// as a package error.
			if (obj == null)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(3L, 1070615625, 2, 4));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADAFONTS);
			}
			if (!(obj is AFontsDataInfo))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057316000, 3, null));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
			}

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, BlackmarkAutosetTag.DecryptString(13L, 1070616079, 5, 11));
			printerData.AFontsData = (AFontsDataInfo)obj;
			// Closed on success too, so the caller must reopen for any later exchange.
			ccomLayer.Close();
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(2, '\u00DC', 7, 1812918830));
		}
	}
}
