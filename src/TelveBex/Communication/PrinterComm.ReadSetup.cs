/*
 * Reads a printer's configuration in one fixed request sequence: open and handshake, read the
 * protocol version, ask which data is available, and, when setup data is available, read the
 * header, optionally the life, device and head information and the serial number, then the ID list
 * and one setup item per ID. Each request is preceded by a CAN command, answered through
 * ReadProtocollData, decoded by one shared ProtocollFields instance and turned into a typed object
 * by CreateClassItem, whose result is stored on printerData. Two counters passed by ref through
 * CreateClassItem carry across calls and are checked once after the connection is closed. Fatal
 * paths log, close the layer and throw a PrinterSetException, while optional reads fall back to
 * new empty info objects or a "-" serial number.
 */
namespace TelveBex.Communication {
    using System;
    using System.Collections.Generic;
    using System.Linq;

using TelveBex.Models;
using Custom.Tools.APIProxy;
using TelveBex.Tools;
using TelveBex.Windows;
using TelveBex.Views;

using PrinterUpgrade;
    
    public partial class PrinterComm
    {
        /// <summary>
        /// Liest die Setup-Daten vom Drucker ein. Das geöffnete Com-Layer und die zugehörigen CommPort-Daten werden übergeben.
        /// Der Schalter readEverything gibt an, ob nur die für das unmittelbare Anzeigen vorhandenen Daten eingelesen werden, oder ob ALLE Daten eingelesen werden sollen.
        /// Es wird eine Liste von ausgelesenen IDs extrahiert
        /// Es muss eine Verknüpfung zwischen den einzelnen Setup-Daten gesucht werden (anhand der Variablen-Namen)
        /// </summary>
        /// <exception cref="PrinterSetException"></exception>
        public UInt64[] PrnCom_ReadSetupData(CommLayer ccomLayer, ref PrinterData printerData, ref CommPortSettings commPortSettings, Boolean readEverything)
        {
            byte[] dataBlock;

            // One ProtocollFields instance serves every answer; each answer is decoded into it
            // with CreateFields before CheckAnswer or CreateClassItem is used, so those calls
            // always work on the most recent answer.
            ProtocollFields protocollFields = new ProtocollFields();
            // Both counters are passed by ref to the CreateClassItem overload that takes them.
            // They are reset before each single read, but only once before the whole ID loop, so
            // for the setup items they add up over all IDs. Their final values are checked at the
            // end and returned to the caller.
            UInt64 systemErrorCount = 0;
            UInt64 valueErrorCount = 0;

            UInt64[] errorCounts;

            // i is 64-bit to match numberOfID and is cast to Int32 whenever it indexes a list; j
            // sums link counts as Int32 because it sizes the link array.
            UInt64 i;
            Int32 j;
            UInt64 numberOfID;
            // Counts failed attempts for the current ID; any mix of no answer, error answer or
            // wrong package counts, and the third failure ends the whole read.
            UInt64 numberOfTry;

            Object createdObject;

            // Gets exactly one SetupItemType per ID, in ID-list order; the link extraction and the
            // final SetupItems array both rely on that order and on every entry being a
            // SetupItemType.
            List<Object> readSetupItems = new List<Object>();                               //Liste der eingelesenen Items

            SetupItemType[] setupItemTypes;                                                 //Liste der Setup-Items

            // Starts at ERR_NO and is only overwritten by CheckAnswer(ref retError), which always
            // follows a CheckAnswer() that returned true, so a logged or thrown code belongs to
            // the answer just checked.
            PrinterSetException.PrinterSetError retError = PrinterSetException.PrinterSetError.ERR_NO;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Kommunikation wird vorbereitet...");

            // OpenPrinterConnection gets the layer by ref, so it can replace the local reference
            // used by every later call. This is the only failing exit that throws without calling
            // Close.
            if (OpenPrinterConnection(ref ccomLayer, ref commPortSettings) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Verbindung zum Drucker konnte nicht hergestellt werden!");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }
            
            // The handshake gets printerData by ref; a failed handshake is reported with
            // ERR_PRNNOTFOUND, the same code as a failed open, so the two cases share one error
            // code.
            if (ccomLayer.HandshakeCommunication(ref printerData) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Drucker nicht angeschlossen!");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND);
            }

            //Befehl an den Drucker abschicken
            byte[] getCommandInfo = Commands.GetCommand_GetProtocolVersion();

            // The version answer is read with its own GETPROTOCOLVERSION_TIMEOUT, while every
            // later read uses the parameterless ReadProtocollData.
            ccomLayer.Write(getCommandInfo);

            //Antwort bekommen
            dataBlock = ccomLayer.ReadProtocollData(GenericConst.GETPROTOCOLVERSION_TIMEOUT);

            // A null block means no answer arrived; at this point the handshake has already
            // succeeded, and the case is reported as ERR_PROTNOTSUP.
            if (dataBlock == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Keine Antwort vom Drucker erhalten!");
                ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }

            //Antwort in Felder dekodieren
            protocollFields.CreateFields(dataBlock);

            // CheckAnswer() returns true for an error answer from the printer; the ref overload
            // then yields the matching error code, which is logged and thrown unchanged.
            if (protocollFields.CheckAnswer() == true)
            {
                protocollFields.CheckAnswer(ref retError);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[ERROR] - " + retError);
                ccomLayer.Close();
                throw new PrinterSetException(retError);
            }

            systemErrorCount = 0;
            valueErrorCount = 0;

            //Aus den Felder die Struktur erzeugen
            createdObject = protocollFields.CreateClassItem(ref systemErrorCount, ref valueErrorCount);
            // A null result leaves printerData.ProtVersion as it was and the read goes on; only a
            // non-null object of another type counts as a wrong package.
            if (createdObject != null)
            {
                if (createdObject is ProtocollVersion)
                {
                    // ProtVersion is later passed to the header, ID list and ID information
                    // commands, so it has to be set before those commands are built.
                    printerData.ProtVersion = (ProtocollVersion) createdObject;
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }
            }


            //Vorgang abbrechen
            ccomLayer.Write(Commands.Cmd_CommandCAN);

            //Nachschauen, welche Daten im Drucker verfügbar sind (speziell, was das Setup betrifft)
            printerData.ProtDataAvailable.Init();

            // Init runs before the request so that a missing or unusable answer does not leave
            // flags from an earlier read; a valid answer replaces the whole object.
            getCommandInfo = Commands.GetCommand_GetDataAvailable();

            ccomLayer.Write(getCommandInfo);

            //Antwort bekommen
            dataBlock = ccomLayer.ReadProtocollData();

            // No CheckAnswer is done for this request: a null block or a null decoded object
            // leaves the flag false, while a non-null object of another type throws ERR_PACKAGE.
            Boolean dataAvailableReceived = false;

            if (dataBlock != null)
            {
                //Antwort in Felder dekodieren
                protocollFields.CreateFields(dataBlock);

                systemErrorCount = 0;
                valueErrorCount = 0;
                
                createdObject = protocollFields.CreateClassItem(ref systemErrorCount, ref valueErrorCount);
                if (createdObject != null)
                {
                    if (createdObject is ProtocollDataAvailable)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Bitmaske vom Drucker empfangen.");
                        printerData.ProtDataAvailable = (ProtocollDataAvailable) createdObject;
                        dataAvailableReceived = true;
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }
            }

            // Fallback when no usable availability answer arrived: unread bytes are discarded and
            // the flags are reset so that only SetupDataAvailable and SetupDataToSave are true,
            // which forces the setup read below.
            if (dataAvailableReceived == false)
            {
                //Cache leeren, nicht gelesene Daten wegschmeißen
                ccomLayer.CleanRX();

                //jetzt alles prüfen, was runtergeladen werden soll
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Übertragung von Setup-Items");

                printerData.ProtDataAvailable.Init();
                printerData.ProtDataAvailable.SetupDataAvailable = true;
                printerData.ProtDataAvailable.SetupDataToSave = true;
            }
                           
            //Kopfdaten
            if (printerData.ProtDataAvailable.SetupDataAvailable)
            {
                //Vorgang abbrechen
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Header wird ausgelesen");
                // From here each request follows the same pattern: CAN to abort whatever the
                // printer is still doing, write the command, read one answer, decode, check,
                // convert. Without SetupDataAvailable, SetupHeader, SetupIDList, SetupItems and
                // SetupLinkItems are not touched and the method goes straight to Close.
                ccomLayer.Write(Commands.Cmd_CommandCAN);

                //Befehl an den Drucker abschicken
                getCommandInfo = Commands.GetCommand_GetHeaderSetup(printerData.ProtVersion);

                ccomLayer.Write(getCommandInfo);

                //Antwort bekommen
                dataBlock = ccomLayer.ReadProtocollData();

                // A missing header is not fatal: the receive buffer is cleared so late bytes are
                // not read as the next answer, and SetupHeader becomes a new empty
                // SetupItemHeader.
                if (dataBlock == null)
                {
                    //Cache leeren, nicht gelesene Daten wegschmeißen
                    ccomLayer.CleanRX();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Keine Header-Daten vom Drucker erhalten.");
                    printerData.SetupHeader = new SetupItemHeader();
                }
                else
                {
                    //Antwort in Felder dekodieren
                    protocollFields.CreateFields(dataBlock);

                    systemErrorCount = 0;
                    valueErrorCount = 0;

                    createdObject = protocollFields.CreateClassItem(ref systemErrorCount, ref valueErrorCount);
                    // There is no CheckAnswer and no null test here: anything other than a
                    // SetupItemHeader, including null or an error answer, throws ERR_PACKAGE.
                    if (createdObject is SetupItemHeader)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Header Setup vom Drucker empfangen.");
                        printerData.SetupHeader = (SetupItemHeader) createdObject;
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                        ccomLayer.Close();
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                    }
                }

                //Vorgang abbrechen
                ccomLayer.Write(Commands.Cmd_CommandCAN);

                // With readEverything false, the life, device and head information and the serial
                // number are skipped; those printerData members then keep whatever they held
                // before the call.
                if (readEverything == true)
                {
                    //Befehl an den Drucker abschicken
                    getCommandInfo = Commands.GetCommand_CommandGetPrnLifeInfo();

                    ccomLayer.Write(getCommandInfo);

                    //Antwort bekommen
                    dataBlock = ccomLayer.ReadProtocollData();

                    // The three info reads share one rule: no answer, or an error answer from the
                    // printer, is tolerated and yields a new empty info object; retError is logged
                    // but not thrown.
                    if (dataBlock == null)
                    {
                        //Cache leeren, nicht gelesene Daten wegschmeißen
                        ccomLayer.CleanRX();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Keine Lebensdauer-Informationen vom Drucker erhalten.");
                        printerData.InfoPrnLifeInfo = new InfoItemPrnLifeInfo();
                    }
                    else
                    {
                        //Antwort in Felder dekodieren
                        protocollFields.CreateFields(dataBlock);

                        if (protocollFields.CheckAnswer() == true)
                        {
                            protocollFields.CheckAnswer(ref retError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[ERROR] - " + retError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Lebensdauer-Informationen werden nicht unterstützt.");
                            printerData.InfoPrnLifeInfo = new InfoItemPrnLifeInfo();
                        }
                        else
                        {
                            systemErrorCount = 0;
                            valueErrorCount = 0;

                            createdObject = protocollFields.CreateClassItem(ref systemErrorCount, ref valueErrorCount);
                            // A wrong object type is fatal for the life information, unlike a
                            // missing or error answer.
                            if (createdObject is InfoItemPrnLifeInfo)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "InfoItemPrnLifeInfo vom Drucker empfangen.");
                                printerData.InfoPrnLifeInfo = (InfoItemPrnLifeInfo) createdObject;
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                                ccomLayer.Close();
                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                            }
                        }
                    }

                    //Vorgang abbrechen
                    ccomLayer.Write(Commands.Cmd_CommandCAN);

                    //Befehl an den Drucker abschicken
                    getCommandInfo = Commands.GetCommand_CommandGetPrnDeviceInfo();

                    ccomLayer.Write(getCommandInfo);

                    //Antwort bekommen
                    dataBlock = ccomLayer.ReadProtocollData();

                    if (dataBlock == null)
                    {
                        //Cache leeren, nicht gelesene Daten wegschmeißen
                        ccomLayer.CleanRX();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Keine Geräteinformationen vom Drucker erhalten.");
                        printerData.InfoPrnDeviceInfo = new InfoItemPrnDeviceInfo();
                    }
                    else
                    {
                        //Antwort in Felder dekodieren
                        protocollFields.CreateFields(dataBlock);

                        // As with the life information, an error answer means the feature is
                        // treated as unsupported and the read continues.
                        if (protocollFields.CheckAnswer() == true)
                        {
                            protocollFields.CheckAnswer(ref retError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[ERROR] - " + retError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Geräteinformationen werden nicht unterstützt.");
                            printerData.InfoPrnDeviceInfo = new InfoItemPrnDeviceInfo();
                        }
                        else
                        {
                            systemErrorCount = 0;
                            valueErrorCount = 0;

                            createdObject = protocollFields.CreateClassItem(ref systemErrorCount, ref valueErrorCount);
                            // A wrong object type is fatal for the device information, just as for
                            // the life information.
                            if (createdObject is InfoItemPrnDeviceInfo)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "InfoItemPrnDeviceInfo vom Drucker empfangen.");
                                printerData.InfoPrnDeviceInfo = (InfoItemPrnDeviceInfo) createdObject;
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                                ccomLayer.Close();
                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                            }
                        }
                    }

                    //Kopfinformationen auslesen, evtl Anzahl aller mit dem Drucker produzierten Labels
                    //Vorgang abbrechen
                    ccomLayer.Write(Commands.Cmd_CommandCAN);

                    //Befehl an den Drucker abschicken
                    getCommandInfo = Commands.GetCommand_CommandGetPrnHeadInfo();

                    ccomLayer.Write(getCommandInfo);

                    //Antwort bekommen
                    dataBlock = ccomLayer.ReadProtocollData();

                    if (dataBlock == null)
                    {
                        //Cache leeren, nicht gelesene Daten wegschmeißen
                        ccomLayer.CleanRX();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Keine Kopfinformationen vom Drucker erhalten.");
                        printerData.InfoPrnHeadInfo = new InfoItemPrnHeadInfo();
                    }
                    else
                    {
                        //Antwort in Felder dekodieren
                        protocollFields.CreateFields(dataBlock);

                        if (protocollFields.CheckAnswer() == true)
                        {
                            protocollFields.CheckAnswer(ref retError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[ERROR] - " + retError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Kopfinformationen werden nicht unterstützt.");
                            printerData.InfoPrnHeadInfo = new InfoItemPrnHeadInfo();
                        }
                        else
                        {
                            systemErrorCount = 0;
                            valueErrorCount = 0;

                            createdObject = protocollFields.CreateClassItem(ref systemErrorCount, ref valueErrorCount);
                            // Unlike the life and device information, a wrong object type is not
                            // fatal here; the head information becomes a new empty
                            // InfoItemPrnHeadInfo and the read goes on.
                            if (createdObject is InfoItemPrnHeadInfo)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "InfoItemPrnHeadInfo vom Drucker empfangen.");
                                printerData.InfoPrnHeadInfo = (InfoItemPrnHeadInfo) createdObject;
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Kopfinformationen werden nicht unterstützt.");
                                printerData.InfoPrnHeadInfo = new InfoItemPrnHeadInfo();
                            }
                        }
                    }

                    //Seriennummer auslesen
                    //Vorgang abbrechen
                    ccomLayer.Write(Commands.Cmd_CommandCAN);

                    //Befehl an den Drucker abschicken
                    getCommandInfo = Commands.GetCommand_CommandGetDeviceSN();

                    ccomLayer.Write(getCommandInfo);

                    // deviceNumber ends as either the string from the printer or "-"; it is only
                    // logged and, on success, appended to the device information, not kept
                    // anywhere else in printerData.
                    String deviceNumber = null;

                    //Antwort bekommen
                    dataBlock = ccomLayer.ReadProtocollData();

                    if (dataBlock == null)
                    {
                        //Cache leeren, nicht gelesene Daten wegschmeißen
                        ccomLayer.CleanRX();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "[INFORMATION] Seriennummer konnte nicht gelesen werden.");
                        deviceNumber = "-";
                    }
                    else
                    {
                        //Antwort in Felder dekodieren
                        protocollFields.CreateFields(dataBlock);

                        // An error answer never aborts the read; ERR_PRNERR_PARAMNOTOK only
                        // changes which information text is logged.
                        if (protocollFields.CheckAnswer() == true)
                        {
                            protocollFields.CheckAnswer(ref retError);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[ERROR] - " + retError);

                            //Viele Drucker behaupten, GetCommandSerialNumber zu haben, können das dann aber nicht. Hier aus Gründen der Kompatibilität abfangen.
                            if (retError == PrinterSetException.PrinterSetError.ERR_PRNERR_PARAMNOTOK)
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "[INFORMATION] Seriennummer wird vom Drucker nicht unterstützt.");
                            else
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "[INFORMATION] Seriennummer konnte nicht gelesen werden.");

                            deviceNumber = "-";
                        }
                        else
                        {
                            // This CreateClassItem overload takes no counters, so the serial
                            // number answer does not change systemErrorCount or valueErrorCount.
                            createdObject = protocollFields.CreateClassItem();
                            if (createdObject is String)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Seriennummer vom Drucker empfangen.");
                                deviceNumber = (String) createdObject;

                                //Seriennummer als Extrazeile mit abspeichern
                                if (printerData.InfoPrnDeviceInfo != null)
                                    if (printerData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines != null)
                                    {
                                        // The line is only appended when the device information
                                        // and its text line list are both non-null.
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Seriennummer wird zu den Geräteinformationen hinzugefügt.");
                                        // The label is padded to 30 characters: "Serial number ="
                                        // has 15 characters, so 15 spaces follow before the value,
                                        // e.g. the label, 15 spaces, then "A123".
                                        printerData.InfoPrnDeviceInfo.AddTextLine("Serial number =".PadRight(30, ' ') + deviceNumber);
                                    }
                            }
                            else
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "[INFORMATION] Seriennummer konnte nicht gelesen werden.");
                                deviceNumber = "-";
                            }
                        }
                    }

                    // Logged on every path, so a failed read shows "-" here.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "[INFORMATION] Seriennummer ist " + deviceNumber);

                    //Vorgang abbrechen
                    ccomLayer.Write(Commands.Cmd_CommandCAN);
                }

                //alle Setup-IDs wollen wir eigentlich nicht runterladen, sondern nur die, welche über das Protokolldokument angesprochen werden oder für das Anzeigen der Labels
                //hinzugehörig sind.
                getCommandInfo = Commands.GetCommand_GetIDList(printerData.ProtVersion);

                // The ID list is mandatory: no answer ends the read with ERR_PROTNOTSUP, an error
                // answer with the printer's own code, and any other object type with ERR_PACKAGE.
                ccomLayer.Write(getCommandInfo);
                
                //Antwort bekommen
                dataBlock = ccomLayer.ReadProtocollData();

                if (dataBlock == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Keine Antwort vom Drucker erhalten!");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                }

                //Antwort in Felder dekodieren
                protocollFields.CreateFields(dataBlock);

                if (protocollFields.CheckAnswer() == true)
                {
                    protocollFields.CheckAnswer(ref retError);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[ERROR] - " + retError);
                    ccomLayer.Close();
                    throw new PrinterSetException(retError);
                }

                // No counters are passed here either, so the ID list does not affect the final
                // counter check.
                createdObject = protocollFields.CreateClassItem();
                if (createdObject is SetupItemIDList)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "SetupIDList vom Drucker empfangen.");
                    printerData.SetupIDList = (SetupItemIDList) createdObject;
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                    ccomLayer.Close();
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                }

                // numberOfID fixes the loop length. Each ID must yield exactly one SetupItemType
                // or the whole method throws, so readSetupItems has no gaps; an empty ID list
                // sends no requests and leads to no links and an empty SetupItems array.
                numberOfID = (UInt64)printerData.SetupIDList.ListId.Count();

                // Reset once for the whole loop, not per ID, so the counters sum what all setup
                // items report.
                systemErrorCount = 0;
                valueErrorCount = 0;

                for (i = 0; i < numberOfID; i++)
                {
                    UInt64 currentId = printerData.SetupIDList.ListId[(Int32) i];

                    // The try counter is reset per ID, and createdObject is cleared so the retry
                    // loop runs at least once.
                    numberOfTry = 0;
                    createdObject = null;
                    
                    // The loop ends only when CreateClassItem returns a SetupItemType; every
                    // failure branch leaves createdObject null. Example: no answer (try 1), error
                    // answer (try 2), no answer (try 3) makes numberOfTry reach 3 and throws
                    // ERR_PROTNOTSUP; had the third failure been the error answer, the printer's
                    // code would be thrown instead.
                    while (createdObject == null)
                    {
                        //Vorgang abbrechen
                        ccomLayer.Write(Commands.Cmd_CommandCAN);

                        //Befehl an den Drucker abschicken
                        byte[] getCommandId = Commands.GetCommand_GetIDInformation(printerData.ProtVersion, currentId);
                        
                        // CAN is sent again before every attempt, retries included, so each
                        // attempt starts with any pending operation aborted.
                        ccomLayer.Write(getCommandId);
                        
                        //Antwort bekommen
                        dataBlock = ccomLayer.ReadProtocollData();

                        if (dataBlock == null)
                        {
                            // The attempt shown is numberOfTry + 1 out of a fixed 3, the same
                            // limit checked just below.
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("Keine Antwort vom Drucker für ID {0} erhalten (Versuch {1} von {2})", currentId, numberOfTry + 1, 3));
                            numberOfTry++;

                            if (numberOfTry >= 3)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Keine Antwort vom Drucker erhalten!");
                                ccomLayer.Close();
                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
                            }

                            continue;
                        }

                        //Antwort in Felder dekodieren
                        protocollFields.CreateFields(dataBlock);

                        // CheckAnswer(ref) is only called on the third failure, so the thrown code
                        // is the one from the last error answer, not the first.
                        if (protocollFields.CheckAnswer() == true)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Fehlerhafte Antwort vom Drucker erhalten!");
                            numberOfTry++;

                            if (numberOfTry >= 3)
                            {
                                protocollFields.CheckAnswer(ref retError);
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[ERROR] - " + retError);
                                ccomLayer.Close();
                                throw new PrinterSetException(retError);
                            }

                            continue;
                        }

                        // Counters are passed by ref and keep accumulating across IDs, since they
                        // are not reset inside the loop.
                        createdObject = protocollFields.CreateClassItem(ref systemErrorCount, ref valueErrorCount);
                        if (createdObject is SetupItemType)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "SetupItemType vom Drucker empfangen: " + currentId);
                        }
                        else
                        {
                            // Cleared so the while condition retries; otherwise a wrong object
                            // would end the loop and be added to readSetupItems.
                            createdObject = null;

                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("Falsches Paket für ID {0} erhalten (Versuch {1} von {2})", currentId, numberOfTry + 1, 3));
                            numberOfTry++;

                            if (numberOfTry >= 3)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Falsches Paket erhalten!");
                                ccomLayer.Close();
                                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
                            }
                        }
                    }

                    // Reached only after a SetupItemType was received, so the list index matches
                    // the position in SetupIDList.ListId.
                    readSetupItems.Add(createdObject);
                }
                
                //jetzt aus der Liste die Links extrahieren
                j = 0;
                // First pass sums the link counts of all items, skipping items whose ListLinks is
                // null, so the array can be sized exactly. Example: items with 2, null and 3 links
                // give j = 5.
                for (i = 0; i < (UInt64)readSetupItems.Count(); i++)
                {
                    if (((SetupItemType)readSetupItems[(Int32)i]).ListLinks != null) j += ((SetupItemType)readSetupItems[(Int32)i]).ListLinks.Count();
                }

                if (j > 0)
                {
                    printerData.SetupLinkItems = new SetupItemLink[j];

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Anzahl gefundener SetupLink: " + j);

                    Int32 id = 0;

                    // Second pass copies links in item order: with the example, entries 0 and 1
                    // come from the first item and entries 2 to 4 from the third. Each item's
                    // ListLinks is then cleared, so afterwards the links live only in
                    // printerData.SetupLinkItems.
                    for (i = 0; i < (UInt64)readSetupItems.Count(); i++)
                    {
                        Int32 k;

                        if (((SetupItemType)readSetupItems[(Int32)i]).ListLinks == null) continue;

                        for (k = 0; k < ((SetupItemType)readSetupItems[(Int32)i]).ListLinks.Count(); k++)
                        {
                            // id never exceeds j - 1 because both passes skip the same null lists
                            // and count the same entries; each entry is cast to SetupItemLink.
                            printerData.SetupLinkItems[id++] = (SetupItemLink)((SetupItemType)readSetupItems[(Int32)i]).ListLinks[k];
                        }

                        ((SetupItemType)readSetupItems[(Int32)i]).ListLinks.Clear();
                    }                   
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Keine SetupLinks gefunden.");
                    // SetupLinkItems becomes an empty array rather than null when no item has
                    // links.
                    printerData.SetupLinkItems = new SetupItemLink[0];
                }

                //Setup-Items aus der Liste generieren
                setupItemTypes = new SetupItemType[readSetupItems.Count()];

                i = 0;
                // Elements are taken by index i from readSetupItems in read order, so
                // SetupItems[n] belongs to SetupIDList.ListId[n].
                foreach (SetupItemType setupItemType in readSetupItems)
                {
                    setupItemTypes[i] = (SetupItemType)readSetupItems[(Int32)i];
                    i++;
                }

                printerData.SetupItems = setupItemTypes;
            }
                            
            // The layer is closed on the success path before the counter check, so the throw below
            // happens with the connection already closed.
            ccomLayer.Close();

            // Non-zero counters after all reads are logged; only a non-zero systemErrorCount throws
            // ERR_PARAMNOTOK, while a non-zero valueErrorCount alone is only logged and
            // returned. Without setup data, the counters hold what the version or availability
            // conversion left.
            if ((systemErrorCount != 0) || (valueErrorCount != 0))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, String.Format("PrnCom_ReadSetupData = Falsche Anzahl Kommandos erhalten - {0} / Strukturkommandos - {1} not expected!", systemErrorCount, valueErrorCount));

                if (systemErrorCount != 0)
                {
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PARAMNOTOK);
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "The data was successfully read");

            // Because a non-zero systemErrorCount throws above, errorCounts[0] is always 0 on return;
            // errorCounts[1] carries the valueErrorCount value.
            errorCounts = new UInt64[2];

            errorCounts[0] = systemErrorCount;
            errorCounts[1] = valueErrorCount;

            return errorCounts;
        }
    }
}
