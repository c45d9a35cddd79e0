/*
 * Two ways of feeding a printer: one method only builds a byte stream that writes every setup
 * item, and the other talks to the printer directly to send a logo preview. The preview path runs
 * in a fixed order: read the printer's setup over a separate read, check compatibility, open the
 * connection, handshake, fetch the protocol version, then fit and convert the image, send it and
 * check the reply. The protocol version stored in printerData decides how later commands are
 * encoded, and every failure after the connection opens closes it before throwing
 * PrinterSetException.
 */
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Windows;
using PrinterUpgrade;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using XamlGeneratedNamespace;

namespace TelveBex.Communication
{
	public partial class PrinterComm
	{
		/// <summary>
		/// Nothing is sent here; the caller gets the whole stream, which opens with the protocol
		/// switch and CAN, then holds one set-value command per setup item, then the command
		/// applying all values, and ends with a reset.
		/// </summary>
		public byte[] GetDataToPrinter(PrinterData printerData)
		{
			List<byte> list = new List<byte>();
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(EthLocatorWindow.SaveContext)));
			list.AddRange(Commands.Cmd_CommandSetESCPOSProt);
			list.AddRange(Commands.Cmd_CommandCAN);
			// Items are written in list order. An empty list still yields the header, the apply
			// command and the reset.
			for (int index = 0; index < printerData.SetupItems.Count<SetupItemType>(); index++)
			{
				ulong id = printerData.SetupItems[index].Id;
				string value = printerData.SetupItems[index].UIValue();
				// The command encoding depends on printerData.ProtVersion, so it must already hold
				// the printer's version, as the preview method stores it.
				list.AddRange(Commands.GetCommand_SetIDValue(printerData.ProtVersion, id, value));
			}
			list.AddRange(Commands.GetCommand_SetAllValuesOnPrinter(printerData.ProtVersion));
			list.AddRange(Commands.GetCommand_PrnReset());
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, '\u0019', 15, 1812918829));
			return list.ToArray();
		}

		public void PrnComPrintPreviewLogoToPrinter(CommLayer ccomLayer, PrinterData printerData, int indexlogo, CommPortSettings commPortSettings, bool writeOnlyDifference = false)
		{
			bool flag = false;
			ProtocollFields protocollFields = new ProtocollFields();
			PrinterSetException.PrinterSetError printerSetError = PrinterSetException.PrinterSetError.ERR_NO;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(7, 782118358, null, typeof(MainWindow.DragWorkerState)));

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, BlackmarkAutosetTag.DecryptString(1L, 1070616204, 8, 1));
			PrinterData printerData2 = new PrinterData();
			// The connected printer's current setup is read into a separate object so it can be
			// compared with the data about to be sent. This happens before this method opens its
			// own connection.
			this.PrnCom_ReadSetupData(ccomLayer, ref printerData2, ref commPortSettings, false);
			if (!printerData.IsThisPrinterCompatible(printerData2, ref flag))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(7, '\u0094', 2, 1812914803));
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, SetDateTimeTag.DecodeLiteral(null, 8, 1553385560));
			}

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 0, 40854812, null));
			if (!this.OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145126770, null, 3));
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
			}

			// From here on the connection is open, so each failure closes it before throwing.
			if (!ccomLayer.HandshakeCommunication(ref printerData))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689609090, 0, 5L));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
			}

			byte[] command = Commands.GetCommand_GetProtocolVersion();
			ccomLayer.Write(command);
			byte[] answer = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
			if (answer == null)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(5L, 1070616839, 2, 4));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
			}

			protocollFields.CreateFields(answer);
			// A true result marks an error answer, and the second overload then fills in the
			// specific error code that is thrown.
			if (protocollFields.CheckAnswer())
			{
				protocollFields.CheckAnswer(ref printerSetError);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 4, 1108683209), printerSetError));
				ccomLayer.Close();
				throw new PrinterSetException(printerSetError);
			}

			// The typed null selects which item class the answer is parsed into. Anything other
			// than a ProtocollVersion counts as a bad package.
			object obj = protocollFields.CreateClassItem((ProtocollVersion)null);
			if (!(obj is ProtocollVersion))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(1, '2', indexlogo, 1812914713));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
			}

			printerData.ProtVersion = (ProtocollVersion)obj;
			byte[] array = null;
			LogosInfo logosInfo = null;
			List<Bitmap> usedImages = new List<Bitmap>();
			try
			{
			ccomLayer.Write(Commands.Cmd_CommandCAN);

			// A new bitmap is made from the stored logo, so the cropping and conversions below
			// work on it and leave LogoImage as it was.
			Bitmap image = new Bitmap(printerData.LogoItems[indexlogo].LogoImage);
			usedImages.Add(image);
			GenericGraphicTools.ToFormat24bppRgb(ref image);
			usedImages.Add(image);
			try
			{
				// Any exception leaves logosInfo null. The image is then sent as a 1-bit BMP at
				// its full size, and the stored logo size is left unchanged.
				logosInfo = printerData.LogosType.GetLogosInfoFromLogoPosition(indexlogo);
			}
			catch (Exception)
			{
			}

			if (logosInfo == null)
			{
				array = GenericFunctions.GetBitmapBMPFile(image, 1);
			}
			else
			{
				// A fixed-size slot always gets the maximum size, and the image is cropped to it
				// from the top-left corner.
				if (logosInfo.MaxImageSizeFixed)
				{
					printerData.LogoItems[indexlogo].LogoSizeX = logosInfo.MaxImageSizeX;
					printerData.LogoItems[indexlogo].LogoSizeY = logosInfo.MaxImageSizeY;
					GenericGraphicTools.Crop(ref image, 0, 0, logosInfo.MaxImageSizeX, logosInfo.MaxImageSizeY, image.PixelFormat);
					usedImages.Add(image);
				}
				else if (image.Width > logosInfo.MaxImageSizeX || image.Height > logosInfo.MaxImageSizeY)
				{
					int width = image.Width;
					if (width > logosInfo.MaxImageSizeX)
					{
						width = logosInfo.MaxImageSizeX;
					}
					int height = image.Height;
					if (height > logosInfo.MaxImageSizeY)
					{
						height = logosInfo.MaxImageSizeY;
					}
					printerData.LogoItems[indexlogo].LogoSizeX = width;
					printerData.LogoItems[indexlogo].LogoSizeY = height;
					GenericGraphicTools.Crop(ref image, 0, 0, width, height, image.PixelFormat);
					usedImages.Add(image);
				}

				// One-bit slots are dithered to black and white first. RST logos are then
				// converted to raster bytes, and every other type keeps the BMP built from the
				// dithered image.
				if (logosInfo.NumBitColorSupported == 1)
				{
					GenericGraphicTools.ToBlackWhiteWithFloydSteimbergUnsafe(ref image);
					usedImages.Add(image);
					array = GenericFunctions.GetBitmapBMPFile(image, 1);
					if (printerData.LogoItems[indexlogo].Type == LogoItem.LogoType.BMP)
					{
						array = GenericFunctions.GetBitmapBMPFile(image, 1);
					}
					else if (printerData.LogoItems[indexlogo].Type == LogoItem.LogoType.RST)
					{
						array = GenericFunctions.BitmapToRstByteArray(image);
					}
				}
				else
				{
					array = GenericFunctions.GetBitmapBMPFile(image, 3);
				}
			}

			PrinterComm.LogoDataToSend logoDataToSend = default(PrinterComm.LogoDataToSend);
			logoDataToSend.BMPBuffer = array;
			logoDataToSend.Filename = SetDateTimeTag.DecodeLiteral(null, 3, 1553385725);
			// The size string comes from the stored LogoSizeX and LogoSizeY, which the cropping
			// steps above have just updated.
			logoDataToSend.LogoImageSize = string.Format(GeneratedInternalTypeHelper.DecodeString(3, 1734060389, null), printerData.LogoItems[indexlogo].LogoSizeX, printerData.LogoItems[indexlogo].LogoSizeY);
			command = Commands.GetCommand_PrintPreviewLogoBMP(printerData.ProtVersion, printerData.LogoItems[indexlogo].Type, logoDataToSend.Filename, logoDataToSend.LogoImageSize, logoDataToSend.BMPBuffer);

			ccomLayer.Write(command);
			// This reply gets a fixed wait of 20000 instead of the protocol-version timeout
			// constant.
			answer = ccomLayer.ReadProtocollData(20000);
			if (answer == null)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 4, 40854995, null));
				ccomLayer.Close();
				throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_SAVELOGO);
			}

			protocollFields.CreateFields(answer);
			if (protocollFields.CheckAnswer())
			{
				protocollFields.CheckAnswer(ref printerSetError);
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 1, 1108683212), printerSetError));
				ccomLayer.Close();
				throw new PrinterSetException(printerSetError);
			}
			}
			catch (PrinterSetException)
			{
				throw;
			}
			catch (Exception)
			{
				ccomLayer.Close();
				throw;
			}
			finally
			{
				foreach (Bitmap usedImage in usedImages)
				{
					if (usedImage != null)
					{
						usedImage.Dispose();
					}
				}
			}

			// The connection is closed on success too, so each call opens its own connection.
			ccomLayer.Close();
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, '\u0018', 0, 1812918829));
		}
	}
}
