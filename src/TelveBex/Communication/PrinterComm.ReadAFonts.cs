/*
 * Reads every advanced font a connected printer reports and stores it in the PrinterData model
 * through one request/reply exchange over a CommLayer. The single method opens the port and does
 * the handshake. It then reads the protocol version and asks which data the printer offers. For
 * each supported font kind (TrueType by file name, TrueType by number, soft font by number), it
 * fetches the list of fonts and then each font in turn. Every request follows the same pattern:
 * Write, ReadProtocollData, CreateFields, an error-answer check and a type test on the decoded
 * item. Any failure logs a message, closes the port and throws PrinterSetException with a code; on
 * success the printer may be reset and the port is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelveBex.Models;
using TelveBex.Models.UpgradeItems;
using System.Text;
using TelveBex.Tools;
using TelveBex.Properties;
using Custom.Tools;
using PrinterUpgrade;
using static TelveBex.PrinterSetException;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {

        //############################################################################################
        //----------------------------------------------------------------------------------------------
        //Lectura de AFonts						
        //----------------------------------------------------------------------------------------------
        public void PrnCom_ReadAFonts(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] data;
            // One ProtocollFields instance is reused for every reply; each CreateFields call
            // reloads it from the newest bytes, so its state always belongs to the last request
            // sent.
            ProtocollFields protocollFields = new ProtocollFields();
            // Stays ERR_NO unless CheckAnswer(ref error) writes the printer's error code into it,
            // and that code is then both logged and thrown.
            PrinterSetError error = PrinterSetError.ERR_NO;
            // Each decoded reply arrives as a plain object, so every use is guarded by an is test
            // before the cast.
            object item;
            AFontsDataInfo.AFontsType fontType;
            string[] fontNames;
            List<AFontsItem> fontItems;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, Resources.PrinterCommReadAFontsBegin);

            // Opening failed, so there is nothing to close yet and the method throws at once; from
            // the handshake on, every failure path calls Close before throwing so the port is not
            // left open.
            if (!OpenPrinterConnection(ref ccomLayer, ref commPortSettings))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsOpeningCommunicationPortFailed);
                throw new PrinterSetException(PrinterSetError.ERR_PRNNOTFOUND);
            }

            // The handshake receives printerData by reference, so the model is shared with the
            // CommLayer from this point on; a failed handshake is reported with the same
            // ERR_PRNNOTFOUND code as a failed open.
            if (!ccomLayer.HandshakeCommunication(ref printerData))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsHandshakeFailed);
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetError.ERR_PRNNOTFOUND);
            }
			
		    #region Protocol Version
            // This is the only read that passes an explicit wait, GETPROTOCOLVERSION_TIMEOUT;
            // later reads use ReadProtocollData's own default, and a null result from any of them
            // means no usable reply.
            byte[] command = Commands.GetCommand_GetProtocolVersion();
            ccomLayer.Write(command);
            data = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);
            if (data == null) 
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetProtocolVersionNoResponse);
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
			}

            // Decodes the reply first, because CheckAnswer works on the decoded fields; a true
            // result is treated as an error answer, and the ref overload then fetches its code.
            protocollFields.CreateFields(data);
			if (protocollFields.CheckAnswer())
			{
				protocollFields.CheckAnswer(ref error);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetProtocolVersionError + error);
                ccomLayer.Close();
				throw new PrinterSetException(error);
			}
            
            // The typed null only picks the CreateClassItem overload; the reply itself decides
            // what kind of object comes back, which is why the next step checks the type.
            item = protocollFields.CreateClassItem((ProtocollVersion)null);

			if (!(item is ProtocollVersion))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidProtocolVersionType);
                ccomLayer.Close();
			    throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
			}
            
			// The version is stored only after all three checks pass, so a failed read leaves the
			// previous ProtVersion in the model.
			printerData.ProtVersion = (ProtocollVersion) item;
			
			//Send CANCEL Characterization, so reseting the Port we don´t receive bad data 
			ccomLayer.Write(Commands.Cmd_CommandCAN);
			#endregion

			#region Get Data Available
			// Init runs before the request so the model holds its default values if the printer
			// sends nothing; unlike the other requests, a null reply here is not an error and
			// simply skips the block.
			printerData.ProtDataAvailable.Init();

            command = Commands.GetCommand_GetDataAvailable();
            ccomLayer.Write(command);
            data = ccomLayer.ReadProtocollData(); 
            if (data != null) 
			{
                protocollFields.CreateFields(data);
                // This reply gets only the type test and no CheckAnswer call; anything that does
                // not decode to ProtocollDataAvailable ends as ERR_PACKAGE.
                item = protocollFields.CreateClassItem((ProtocollVersion)null);

			    if (!(item is ProtocollDataAvailable))
			    {
				    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidProtocolDataAvailableType);
                    ccomLayer.Close();
				    throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
			    }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadProtocolDataAvailable);
			    printerData.ProtDataAvailable = (ProtocollDataAvailable)item;
			}

			// Drops any bytes still waiting in the receive buffer so they cannot be read as part
			// of the next reply.
			ccomLayer.CleanRX();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsCleanPrinterDataBuffer);
			#endregion

			#region Omit Read Setup Data
			// Only the two setup flags are set; the font check below reads the printer's answer.
			printerData.ProtDataAvailable.SetupDataAvailable = true;
			printerData.ProtDataAvailable.SetupDataToSave = true;
			#endregion


            // Font reading happens only when this flag is set; otherwise the else branch closes
            // the port and throws ERR_LOADAFONTS, so a normal return always means the font blocks
            // had their chance to run.
            if (printerData.ProtDataAvailable.AFontsDataAvailable)
			{
				#region Adv Fonts Supported
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsStarting);
                // A CAN is written again before the font queries, the same step taken after the
                // version request.
                ccomLayer.Write(Commands.Cmd_CommandCAN);
			    
				command = Commands.GetCommand_GetAdvancedFontsSupported();
                ccomLayer.Write(command);
                data = ccomLayer.ReadProtocollData();
                if(data == null) 
				{
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontsSupportedNoResponse);
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
				}

                protocollFields.CreateFields(data);
                if (protocollFields.CheckAnswer())
				{
					protocollFields.CheckAnswer(ref error);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontsSupportedError + error);
                    ccomLayer.Close();
					throw new PrinterSetException(error);
				}

                item = protocollFields.CreateClassItem((ProtocollVersion)null);

				if (!(item is AFontsDataInfo))
				{
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidAdvancedFontsSupportedType);
					ccomLayer.Close();
				    throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
				}
                
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadGetAdvancedFontsSupported);
				// The three Supported flags of this record decide which of the font blocks below
				// run; they are tested one by one, so any combination may run, always in the order
				// file name, TrueType number, soft font.
				printerData.AFontsData = (AFontsDataInfo)item;

				if (printerData.AFontsData.SupportedTTFFilename)
				{
					#region TTF Filename
					fontType = AFontsDataInfo.AFontsType.TTF_FILENAME;
					
					fontNames = null;

					// The list request for file-name fonts must decode to string[]; each entry is
					// later sent back as the key of a single-font request.
					command = Commands.GetCommand_GetAdvancedFontsList(fontType);
                    ccomLayer.Write(command);
                    data = ccomLayer.ReadProtocollData();
                    if (data == null) 
					{
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetTtfFileNameOrderingNoResponse);
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
					}

                    protocollFields.CreateFields(data);
                    if (protocollFields.CheckAnswer())
					{
                        protocollFields.CheckAnswer(ref error);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetTtfFileNameOrderingError + error);
                        ccomLayer.Close();
                        throw new PrinterSetException(error);
					}

                    item = protocollFields.CreateClassItem((ProtocollVersion)null);

					if (!(item is string[]))
					{
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidTtfFileNameOrderingType);
                        ccomLayer.Close();
						throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
					}

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadGetAdvancedFontsTTFFilenameOrdering);
					fontNames = (string[])item;

					// A new list for each font kind keeps descriptors of different kinds from
					// mixing, since fontItems is shared by all three blocks.
					fontItems = new List<AFontsItem>();

					// One request per name, in list order: a reply of {"a.ttf","b.ttf"} leads to
					// two single-font requests and two descriptors stored in that order; an empty
					// list runs no requests.
					for(int i=0;i<fontNames.Length;i++)
					{
						command = Commands.GetCommand_GetAdvancedFont(fontType, fontNames[i]);
                        ccomLayer.Write(command);
                        data = ccomLayer.ReadProtocollData();
                        if (data == null) 
						{
                            // The failing name is placed between two resource texts so the log
                            // shows which font did not answer; the whole read stops here and fonts
                            // fetched so far are not stored.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontTTFFilenameNoResponse + fontNames[i] + Resources.PrinterCommReadAFontsGetAdvancedFontTTFFilenameNoResponse2);
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
						}

                        protocollFields.CreateFields(data);
                        if (protocollFields.CheckAnswer())
						{
							protocollFields.CheckAnswer(ref error);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontTTFFilenameError + error);
                            ccomLayer.Close();
							throw new PrinterSetException(error);
						}

                        item = protocollFields.CreateClassItem((ProtocollVersion)null);

						if (!(item is byte[]))
						{
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidAdvancedFontTTFFilenameType);
                            ccomLayer.Close();
							throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
						}
						
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadGetAdvancedFontTTFFilenameLength);
						byte[] temp = (byte[])item;
						// FillInfoElement builds the descriptor from the key, the raw font bytes
						// and the font kind; the same call shape is used for all three kinds.
						AFontsItem descriptor = AFontsDataInfo.FillInfoElement(fontNames[i].ToString(), temp, fontType);
						fontItems.Add(descriptor);
					}

					// The array is stored under this font kind only after every font was read; an
					// empty name list stores an empty array.
					printerData.AFontsData.SetFontsItemArray(fontType, fontItems.ToArray());

					#endregion
				}

				if (printerData.AFontsData.SupportedTTFID)
				{
					#region TTF ID
					fontType = AFontsDataInfo.AFontsType.TTF_ID;
					
					// Numbered fonts come back as int[] rather than names, so this block keeps its
					// own id array.
					int[] fontIDs = null;

					command = Commands.GetCommand_GetAdvancedFontsList(fontType);
                    ccomLayer.Write(command);
                    data = ccomLayer.ReadProtocollData();
                    if (data == null) 
					{
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetTtfIdOrderingNoResponse);
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
					}

                    protocollFields.CreateFields(data);
                    if (protocollFields.CheckAnswer())
					{
                        protocollFields.CheckAnswer(ref error);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetTtfIdOrderingError + error);
                        ccomLayer.Close();
                        throw new PrinterSetException(error);
					}

                    item = protocollFields.CreateClassItem((ProtocollVersion)null);

					if (!(item is int[]))
					{
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidTtfIdOrderingType);
                        ccomLayer.Close();
						throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
					}

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadGetAdvancedFontsTTFIDOrdering);
					fontIDs = (int[])item;

					fontItems = new List<AFontsItem>();

					for(int i=0;i<fontIDs.Length;i++)
					{
						// The number is sent as its decimal text, so id 3 is requested as "3", and
						// the same text becomes the descriptor key below.
						command = Commands.GetCommand_GetAdvancedFont(fontType, fontIDs[i].ToString());
                        ccomLayer.Write(command);
                        data = ccomLayer.ReadProtocollData();
                        if (data == null) 
						{
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontTTFIDNoResponse + fontIDs[i] + Resources.PrinterCommReadAFontsGetAdvancedFontTTFIDNoResponse2);
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
						}

                        protocollFields.CreateFields(data);
                        if (protocollFields.CheckAnswer())
						{
							protocollFields.CheckAnswer(ref error);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontTTFIDError + error);
                            ccomLayer.Close();
							throw new PrinterSetException(error);
						}

                        item = protocollFields.CreateClassItem((ProtocollVersion)null);

						if (!(item is byte[]))
						{
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidAdvancedFontTTFIDType);
                            ccomLayer.Close();
							throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
						}
						
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadGetAdvancedFontTTFID);
						byte[] temp = (byte[])item;
						AFontsItem descriptor = AFontsDataInfo.FillInfoElement(fontIDs[i].ToString(), temp, fontType);
						fontItems.Add(descriptor);
					}

					// Replaces whatever AFontsData held for TrueType numbers with the descriptors
					// just read, in the order the printer listed them.
					printerData.AFontsData.SetFontsItemArray(fontType, fontItems.ToArray());

					
					#endregion
				}

				if (printerData.AFontsData.SupportedSoftFontID)
				{
					#region SoftFont IDs
					// Soft fonts use the same path as TrueType numbers: an int[] list, one request
					// per id and one descriptor per reply, differing only in fontType and log
					// texts.
					fontType = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
				
					int[] fontIDs = null;
				
					command = Commands.GetCommand_GetAdvancedFontsList(fontType);
                    ccomLayer.Write(command);
                    data = ccomLayer.ReadProtocollData();
                    if (data == null) 
					{
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetSoftFontIdOrderingNoResponse);
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
					}

                    protocollFields.CreateFields(data);
                    if (protocollFields.CheckAnswer())
					{
                        protocollFields.CheckAnswer(ref error);
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetSoftFontIdOrderingError + error);
                        ccomLayer.Close();
                        throw new PrinterSetException(error);
					}

                    item = protocollFields.CreateClassItem((ProtocollVersion)null);

					if (!(item is int[]))
					{
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidSoftFontIdOrderingType);
                        ccomLayer.Close();
						throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
					}

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadGetAdvancedFontsSoftFontIDOrdering);
					// The cast is made only after the is test above, so a reply of the wrong type
					// never gets here.
					fontIDs = (int[])item;

					fontItems = new List<AFontsItem>();

					for(int i=0;i<fontIDs.Length;i++)
					{
						command = Commands.GetCommand_GetAdvancedFont(fontType, fontIDs[i].ToString());
                        ccomLayer.Write(command);
                        data = ccomLayer.ReadProtocollData();
                        if (data == null) 
						{
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontSoftFontIDNoResponse + fontIDs[i] + Resources.PrinterCommReadAFontsGetAdvancedFontSoftFontIDNoResponse2);
                            ccomLayer.Close();
                            throw new PrinterSetException(PrinterSetError.ERR_PROTNOTSUP);
						}

                        protocollFields.CreateFields(data);
                        if (protocollFields.CheckAnswer())
						{
							protocollFields.CheckAnswer(ref error);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsGetAdvancedFontSoftFontIDError + error);
                            ccomLayer.Close();
							throw new PrinterSetException(error);
						}

                        item = protocollFields.CreateClassItem((ProtocollVersion)null);

						if (!(item is byte[]))
						{
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsInvalidAdvancedFontSoftFontIDType);
                            ccomLayer.Close();
							throw new PrinterSetException(PrinterSetError.ERR_PACKAGE);
						}
						
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, Resources.PrinterCommReadAFontsReadGetAdvancedFontSoftFontID);
						byte[] temp = (byte[])item;
						// Each descriptor is keyed by the id's decimal text, matching the text
						// sent in the request above.
						AFontsItem descriptor = AFontsDataInfo.FillInfoElement(fontIDs[i].ToString(), temp, fontType);
						fontItems.Add(descriptor);
					}
					
					// Like the other kinds, the soft-font array is stored only after every listed
					// font was read.
					printerData.AFontsData.SetFontsItemArray(fontType, fontItems.ToArray());
					#endregion
				}
				#endregion
			}
			else
			{
                // Reached when the printer does not report advanced fonts as available; the read
                // ends here with ERR_LOADAFONTS and no reset is sent.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, Resources.PrinterCommReadAFontsNotAvailable);
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetError.ERR_LOADAFONTS);
			}
			
			#region Reinit
		    // The reset command is sent only when the command-line setting asks for it, and always
		    // before Close so it goes out over the still-open port.
		    if (CommandLineVars.ResetPrinterAfterOP)
		    {
		        ccomLayer.Write(Commands.GetCommand_PrnReset());
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, Resources.PrinterCommReadAFontsResetPerformed);
		    }
			// This is the only Close on the success path; every earlier exit closed the port on
			// its own before throwing.
			ccomLayer.Close();
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, Resources.PrinterCommReadAFontsFinished);
			#endregion
        }


    }
}
