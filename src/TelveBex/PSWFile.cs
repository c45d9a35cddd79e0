/*
 * Loads a PSW image from disk or memory, splits it into typed headers found at 32-byte steps,
 * checks and descrambles it, and exposes the headers for display and updating. LoadPSWFromFile and
 * LoadPSWFromMemory fill DataBufferFromFile and hand over to LoadPSW, which runs
 * INTEGRITY_CheckSum. That method scans the buffer into LstHeaders, checks header counts, decrypts
 * the BIN buffer with PSWScramble, lets every header pull its own data through ExtractDataBuffers,
 * reclassifies DATA modules and finally checks BIN checksums for TYPE1. DataBufferFromFile,
 * LstHeaders, Components and PswType are shared state that every load rebuilds. The query methods
 * (GetHeaders, GetFileInfo, GetBitmapsLogos and the single-header getters) read LstHeaders and
 * assume a load has succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TelveBex.Models;
using TelveBex.Models.ModuleItems;
using PrinterUpgrade;

namespace TelveBex
{
    /// <summary>
    /// Holds one parsed PSW image; instances are reused across loads, each load replacing the
    /// header list and resetting the component list.
    /// </summary>
    public class PSWFile
    {
        /// <summary>
        /// Result codes of INTEGRITY_CheckSum; LoadPSW turns INTEGRITY_ERROR into a returned
        /// PrinterSetException and any other non-OK code into false.
        /// </summary>
        public enum PSWLOAD
        {
            OK = 0,
            INTEGRITY_ERROR,
            STRUCT_ERROR,
            DECYPT_ERROR,
            EXTRACTDATA_ERROR
        }

        /// <summary>
        /// Format read from the printer header during the scan. TYPE1 limits the component list to
        /// FW and verifies checksums over the decrypted BIN buffer; TYPE2 verifies them over the
        /// file bytes after the first 32.
        /// </summary>
        public enum PSWTYPE
        {
            TYPE1 = 0,
            TYPE2
        }

        /// <summary>
        /// Replaced on each load; LoadPSWFromMemory stores its own copy, so later edits to the
        /// caller's array do not reach it. The header scan and getChecksum read it as stored.
        /// </summary>
        private byte[] _DataBufferFromFile;                     // Contenido del fichero PSW

        public byte[] DataBufferFromFile
        {
            get
            {
                return _DataBufferFromFile;
            }
            set
            {
                _DataBufferFromFile = value;
            }
        }

        /// <summary>
        /// Stays TYPE1 until a printer header is scanned, then takes that header's iPswType; a load
        /// with more than one printer header is rejected anyway.
        /// </summary>
        private PSWTYPE _PswType = PSWTYPE.TYPE1;               // Tipo del fichero PSW

        public PSWTYPE PswType
        {
            get
            {
                return _PswType;
            }
            set
            {
                _PswType = value;
            }
        }

        /// <summary>
        /// Reset at the start of every load and filled while headers are scanned; for TYPE1 it is
        /// cut back to FW alone.
        /// </summary>
        private PSWComponents _Components;                      // Lista de modulos del fichero PSW

        public PSWComponents Components
        {
            get
            {
                return _Components;
            }
            set
            {
                _Components = value;
            }
        }

        /// <summary>
        /// Headers in the order they appear in the file; LoadPSW replaces the list on every load,
        /// so a reference kept from an earlier load goes stale. Every lookup filters this list.
        /// </summary>
        public List<PSWHeader> LstHeaders = new List<PSWHeader>();

        /// <summary>
        /// Constructor
        /// </summary>
        public PSWFile()
        {
            Components = new PSWComponents();
            Components.ResetList();
        }

        /// <summary>
        /// Está habilitada la opción de escoger Componente?
        /// </summary>
        public bool HasModuleToChoose()
        {
            // Answers from the component list built by the last scan, so it depends on which
            // modules were found and on the TYPE1 reduction.
            return Components.HasModuleToChoose();
        }

        /// <summary>
        /// Obtiene la información de la cabecera de un fichero PSW en un array de string
        /// </summary>
        public string[] GetFileInfo()
        {
            List<string> lstStrings = new List<string>();
            // Needs a loaded printer header: with none, indexing [0] throws
            // IndexOutOfRangeException. Output order is DLL banner, optional upgrade details,
            // logos, fonts, then modules.
            PSWHeader[] lstHeaderDummies = GetHeaders(PSWHeader.HTYPE.PRINTER);
            PSWHeaderPrinter hPrinterDummy = (PSWHeaderPrinter)lstHeaderDummies[0];

            // *****************
            // ** CABECERA DLL **
            // *****************
            lstStrings.Add(GenericConst.SEP_ASTER);
            lstStrings.Add(GenericConst.SEP_ASTER);

            // CABECERA DLL: Datos de Releases
            string strRelease = hPrinterDummy.strReleasePSW.Insert(1, ".");
            // A dot is put after the first character of the release text, so "123" becomes "1.23";
            // an empty release string makes Insert throw ArgumentOutOfRangeException.
            lstStrings.Add("DLL " + strRelease);

            // CABECERA DLL: Otros datos
            lstStrings.Add("     " + hPrinterDummy.strCreationDate);

            // Upgrade details appear only when the command-line switch is on and exactly one
            // upgrade header exists; any exception while reading them is swallowed so the banner
            // still completes.
            if(CommandLineVars.ShowPrnLifeInfo)
            {
                try
                {
                    PSWHeader[] aHeaderTemp = GetHeaders(PSWHeader.HTYPE.UPGRADE);

                    if(null != aHeaderTemp)
                    {
                        if(1 == aHeaderTemp.Length)
                        {
                            lstStrings.Add("     Version: " + ((UpgradeHeader)aHeaderTemp[0]).RawVersion);
                            lstStrings.Add("     Length: " + ((UpgradeHeader)aHeaderTemp[0]).DataLength);
                            lstStrings.Add("     Checksum: " + ((UpgradeHeader)aHeaderTemp[0]).Checksum);
                        }
                    }
                }
                catch(Exception)
                {
                    // no mostrar nada
                }
            }

            lstStrings.Add(GenericConst.SEP_ASTER);
            lstStrings.Add(GenericConst.SEP_ASTER);
            lstStrings.Add("");

            // ***********************************
            // ** Headers: Mostrados si existen  **
            // ***** CABECERA DE LOGOs *****
            // ***********************************
            PSWHeader[] lstHeaders = GetHeaders(PSWHeader.HTYPE.LOGOS);

            if(null != lstHeaders)
            {
                if(0 < lstHeaders.Length)
                {
                    // The section appears only when the first logo header's iTotLogos is above
                    // zero. The heading count comes from that field while the "k / n" lines count
                    // logo headers, so the two can differ: iTotLogos 3 with two headers gives
                    // "Logos: 3" then "Logo 1 / 2" and "Logo 2 / 2".
                    if(0 < ((PSWHeaderLogos)lstHeaders[0]).iTotLogos)
                    {
                        lstStrings.Add("   Logos: " + ((PSWHeaderLogos)lstHeaders[0]).iTotLogos);
                        for(int k = 0; k < lstHeaders.Length; k++)
                        {
                            lstStrings.Add("");
                            lstStrings.Add("   Logo " + (k + 1) + " / " + lstHeaders.Length);
                            PSWHeaderLogos hLogos = (PSWHeaderLogos)(lstHeaders[k]);
                            lstStrings.Add("      " + hLogos.iDotSizeX + " x " + hLogos.iDotSizeY);
                        }
                        lstStrings.Add(GenericConst.SEP_LINES);
                        lstStrings.Add("");
                    }
                }
            }

            // ***********************************
            // ** Headers: Mostrados si existen  **
            // ***** CABECERA DE FUENTES *****
            // ***********************************
            lstHeaders = GetHeaders(PSWHeader.HTYPE.FONTS);

            if(null != lstHeaders)
            {
                if(0 < lstHeaders.Length)
                {
                    // Same rule as for logos: gated and counted by the first font header's
                    // iTotFonts, then listed once per font header.
                    if(0 < ((PSWHeaderFonts)lstHeaders[0]).iTotFonts)
                    {
                        lstStrings.Add("   Fonts: " + ((PSWHeaderFonts)lstHeaders[0]).iTotFonts);
                        
                        for(int k = 0; k < lstHeaders.Length; k++)
                        {
                            lstStrings.Add("");
                            lstStrings.Add("   Font " + (k + 1) + " / " + lstHeaders.Length);
                            PSWHeaderFonts hFonts = (PSWHeaderFonts)(lstHeaders[k]);
                            lstStrings.Add("      " + hFonts.iFontSizeX + " x " + hFonts.iFontSizeY);
                        }
                        lstStrings.Add(GenericConst.SEP_LINES);
                        lstStrings.Add("");
                    }
                }
            }

            // ***********************************
            // ** Headers: Mostrados si existen  **
            // ***** CABECERA DE MODULOS ********
            // ***********************************
            lstHeaders = GetHeaders(PSWHeader.HTYPE.MODULE);

            if(null != lstHeaders)
            {
                if(0 < lstHeaders.Length)
                {
                    // The heading is written as soon as any module header exists, even if every
                    // module is then skipped or fails to parse.
                    lstStrings.Add("   Modules:");
                    for(int k = 0; k < lstHeaders.Length; k++)
                    {
                        // El módulo de software no se interpreta
                        PSWHeaderModule hModule = (PSWHeaderModule)lstHeaders[k];
                        if(PSWHeaderModule.PSWMODULEID.SOFTWARE == hModule.modModuleID)
                        {
                            continue;
                        }

                        // Interpretamos la cabecera del módulo
                        ModuleData hModuleData = new ModuleData();
                        // Modules whose buffer ModuleData cannot parse add no lines; bDataBuffer
                        // is only filled by ExtractDataBuffers during a load.
                        if(true == hModuleData.LoadModuleFromMemory(hModule.bDataBuffer))
                        {
                            lstStrings.AddRange(hModuleData.GetFileInfo());
                            lstStrings.Add(GenericConst.SEP_LINES);
                            lstStrings.Add("");
                        }
                    }
                }
            }
            return lstStrings.ToArray();
        }

        /// <summary>
        /// Carga un fichero PSW de disco al atributo _DataBufferFromFile
        /// </summary>
        public object LoadPSWFromFile(string filename, bool bCheckHeaderPSW)
        {
            // Declaraciones
            FileStream fsPSW = null;
            BinaryReader brPSW = null;

            // Returns an object: true on success, false on a read or structure failure, or a
            // PrinterSetException instance (returned, not thrown) for checksum and scramble
            // failures passed up from LoadPSW.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Cargar el fichero: " + filename);

            // Reset before opening the file, so a failed read does not leave the previous file's
            // components in place.
            Components.ResetList();

            try
            {
                // Abrimos el fichero
                fsPSW = new FileStream(filename, FileMode.Open, FileAccess.Read);
                brPSW = new BinaryReader(fsPSW);

                // Cargamos el caché con el contenido del fichero PSW
                DataBufferFromFile = new byte[brPSW.BaseStream.Length];                  // Leer tamaño del fichero PSW
                DataBufferFromFile = brPSW.ReadBytes((int)brPSW.BaseStream.Length);      // Lee el contenido del fichero PSW

                // Reader and stream are closed here on success and in the catch on failure; a
                // failed read returns false before LstHeaders is touched.
                brPSW.Close();
                fsPSW.Close();
            }
            catch (Exception ex)
            {
                StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);

                if (null != brPSW)
                    brPSW.Close();
                if (null != fsPSW)
                    fsPSW.Close();

                return false;
            }

            // Parsing runs outside the try, so exceptions thrown while parsing the buffer reach
            // the caller instead of becoming false.
            return LoadPSW(bCheckHeaderPSW);
        }

        /// <summary>
        /// Carga un fichero PSW de memoria al atributo _DataBufferFromFile
        /// </summary>
        public object LoadPSWFromMemory(byte[] bBufferPSW, bool bCheckHeaderPSW)
        {
            // Same return contract as LoadPSWFromFile; a null buffer throws NullReferenceException
            // when its Length is read.
            Components.ResetList();

            // Copiamos el contenido
            DataBufferFromFile = new byte[bBufferPSW.Length];
            Array.Copy(bBufferPSW, 0, DataBufferFromFile, 0, DataBufferFromFile.Length);

            return LoadPSW(bCheckHeaderPSW);
        }

        /// <summary>
        /// Carga un fichero PSW de memoria a LstHeaders
        /// </summary>
        private object LoadPSW(bool bCheckHeaderPSW)
        {
            // A fresh list per load keeps headers from an earlier file out; INTEGRITY_CheckSum
            // fills it.
            LstHeaders = new List<PSWHeader>();

            // comprueba el integrity CHKSUM y lo carga en memoria
            PSWLOAD rt = INTEGRITY_CheckSum();

            if(PSWLOAD.OK != rt)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "funcion INTEGRITY_CheckSum() ret " + rt);

                // Only a checksum mismatch becomes the ERR_CRYPT exception object; structure,
                // decrypt and extract failures all collapse to false.
                if (PSWLOAD.INTEGRITY_ERROR == rt)
                    return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_CRYPT);

                return false;
            }

            // comprobar las cabeceras de actualización
            if (bCheckHeaderPSW)
            {
                // With bCheckHeaderPSW set, a file without any UPGRADE header is refused with
                // false; an exception during the lookup is also turned into false.
                try
                {
                    PSWHeader[] aHeaderUpgrade = GetHeaders(PSWHeader.HTYPE.UPGRADE);
                    if(null != aHeaderUpgrade)
                    {
                        if(0 == aHeaderUpgrade.Length)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "0 cabeceras en modulos");
                            return false;
                        }
                    }
                }
                catch(Exception)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERR_CRYPT");
                    return false;
                }
            }

            // El fichero debe estar cifrado
            if (FeatureFlags.FlagSix && bCheckHeaderPSW)
            {
                // Under FlagSix with header checking, a scramble byte of zero (the low 8 bits of
                // iScrambleByte, the value PSWScramble treats as nothing to decrypt) refuses the
                // file with ERR_CRYPT. Indexing [0] holds because INTEGRITY_CheckSum only returns
                // OK with exactly one printer header.
                PSWHeader[] aPSWHeaderPrinter = GetHeaders(PSWHeader.HTYPE.PRINTER);
                PSWHeaderPrinter hPrinter = (PSWHeaderPrinter)aPSWHeaderPrinter[0];
                Byte bScrambleByte = (Byte)hPrinter.iScrambleByte;
                if (0 == bScrambleByte)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERR_CRYPT");
                    return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_CRYPT);
                }
            }

            return true;
        }

        /// <summary>
        /// Obtiene la/s cabecera/s de un determinado tipo
        /// </summary>
        public PSWHeader[] GetHeaders(PSWHeader.HTYPE hType)
        {
            // Linear filter over LstHeaders keeping file order; returns a new array, empty when
            // nothing matches.
            PSWHeader hPSW = null;
            List<PSWHeader> lstHeaders = new List<PSWHeader>();

            for (int i = 0; i < LstHeaders.Count; i++)
            {
                hPSW = LstHeaders[i];
                if (hPSW.HeaderType == hType)
                {
                    lstHeaders.Add(hPSW);
                }
            }
            return lstHeaders.ToArray();
        }

        /// <summary>
        /// Obtiene la cabecera de printer
        /// </summary>
        public PSWHeaderPrinter GetHeaderPrinter()
        {
            // Throws IndexOutOfRangeException when no printer header is loaded; after a successful
            // load exactly one exists.
            return (PSWHeaderPrinter)GetHeaders(PSWHeader.HTYPE.PRINTER)[0];
        }

        /// <summary>
        /// Obtiene la cabecera de bin
        /// </summary>
        public PSWHeaderBin GetHeaderBin()
        {
            // Same precondition as GetHeaderPrinter, for the single BIN header.
            return (PSWHeaderBin)GetHeaders(PSWHeader.HTYPE.BIN)[0];
        }

        /// <summary>
        /// Obtiene la cabecera de modulo de software incluido dentro de FlashDisk
        /// Si no se detecta, devuelve null
        /// </summary>
        public PSWHeaderModule GetHeaderModuleSoftware()
        {
            // Busca cabeceras de modulo en ese nivel 
            PSWHeader[] aHeaderModule = GetHeaders(PSWHeader.HTYPE.MODULE);
            // Find SW
            for (int i = 0; i < aHeaderModule.Length; i++)
            {
                // Returns the first SOFTWARE module in file order; null as well when there are no
                // module headers at all.
                if (((PSWHeaderModule)aHeaderModule[i]).modModuleID == PSWHeaderModule.PSWMODULEID.SOFTWARE)
                {
                    return (PSWHeaderModule)aHeaderModule[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Añade la cabecera del PSW
        /// </summary>
        public void Add(PSWHeader pswHeader)
        {
            // Appends without checks; a second header of a type that INTEGRITY_CheckSum limits to
            // one is not rejected here and makes GetHeaders return both.
            LstHeaders.Add(pswHeader);
        }

        /// <summary>
        /// Obtiene los logos para dibujarlos
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage[] GetBitmapsLogos()
        {
            // One image per logo header in file order: each bDataBuffer is turned into a Bitmap of
            // iDotSizeX by iDotSizeY dots and then into a WPF BitmapImage. The buffers come from
            // ExtractDataBuffers, so this is only meaningful after a load.
            List<System.Windows.Media.Imaging.BitmapImage> lstBitmaps = new List<System.Windows.Media.Imaging.BitmapImage>();
            PSWHeader[] aHeaderLogos = GetHeaders(PSWHeader.HTYPE.LOGOS);
            for (int i = 0; i < aHeaderLogos.Length; i++)
            {
                PSWHeaderLogos hLogos = (PSWHeaderLogos)aHeaderLogos[i];
                Byte[] bRstLogo = hLogos.bDataBuffer;
                System.Drawing.Bitmap bmBitmap = GenericFunctions.RstByteArrayToBitmap(bRstLogo, hLogos.iDotSizeX, hLogos.iDotSizeY);
                lstBitmaps.Add(GenericFunctions.Bitmap2BitmapImage(bmBitmap));
            }
            return lstBitmaps.ToArray();
        }

        /// <summary>
        /// Comprueba el Integrity CheckSums.
        /// Carga las cabeceras en LstHeaders.
        /// </summary>
        private PSWLOAD INTEGRITY_CheckSum()
        {
            // Walks the buffer in 32-byte steps, reads the first byte of each step as a marker and
            // hands the slot to the header class whose marker array contains it. Branch order
            // matters: a marker listed in several arrays goes to the earlier branch, and a slot
            // with an unknown marker is skipped. After the scan come the count checks,
            // PSWScramble, ExtractDataBuffers, CheckFlashDiskModules and the TYPE1 BIN checksums,
            // in that order because each uses the previous step's result.
            PSWHeader pswHeader = null;
            // Expected checksums copied from the printer header during the scan; they are kept
            // until the TYPE1 BIN check at the end.
            int uChecksum1 = 0;
            int uChecksum2 = 0;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Analizando el PSW...");

            // Posición inicial del puntero
            int iPos = 0;

            // ------------------------
            // extraer cabeceras de LstHeaders
            // ------------------------

            while (iPos < DataBufferFromFile.Length)
            {
                pswHeader = null;
                bool bReadMorePSW = false;
                // A single byte at or above 0x80 is not valid UTF-8 on its own and decodes to the
                // replacement character U+FFFD.
                String strMarker = System.Text.Encoding.UTF8.GetString(DataBufferFromFile, iPos, 1);

                if (Array.IndexOf(PSWHeaderPrinter.HeaderMarker, strMarker) >= 0)
                {
                    pswHeader = new PSWHeaderPrinter();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    // PswType is set from this header before the checksum block below reads the
                    // type.
                    PswType = ((PSWHeaderPrinter)pswHeader).iPswType;
                    LstHeaders.Add(pswHeader);

                    #region Comprueba los ChkSum
                    // Under FlagSeven the stored checksums are copied for every type but compared
                    // here only for TYPE2; TYPE1 compares them later against the BIN buffer. For
                    // TYPE2 a zero in either value skips the comparison with only a log line.
                    if (FeatureFlags.FlagSeven)
                    {
                        // Reads the printer header back from LstHeaders, so if the file holds a
                        // second printer header the first one found still supplies the checksums.
                        PSWHeader[] aHeaderPrinter = GetHeaders(PSWHeader.HTYPE.PRINTER);
                        if (0 < aHeaderPrinter.Length)
                        {
                            PSWHeaderPrinter hPrinter = (PSWHeaderPrinter)aHeaderPrinter[0];
                            uChecksum1 = hPrinter.uiChecksum1;
                            uChecksum2 = hPrinter.uiChecksum2;

                            if (PSWTYPE.TYPE2 == hPrinter.iPswType)
                            {
                                if (uChecksum1 == 0 || uChecksum2 == 0)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Checksum no definido");
                                }
                                else
                                {
                                    int uiData4checkValue1 = 0;
                                    int uiData4checkValue2 = 0;
                                    // Covers every byte after the first 32, headers and data
                                    // alike, so any change after that point alters the result.
                                    getChecksum(ref uiData4checkValue1, ref uiData4checkValue2);

                                    if (uiData4checkValue1 != uChecksum1)
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERR_PSW_CHECK");
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("ERR_PSW_CHECK1 [{0}][{1}]", uChecksum1, uiData4checkValue1));
                                        return PSWLOAD.INTEGRITY_ERROR;
                                    }
                                    if (uiData4checkValue2 != uChecksum2)
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERR_PSW_CHECK");
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("ERR_PSW_CHECK2 [{0}][{1}]", uChecksum2, uiData4checkValue2));
                                        return PSWLOAD.INTEGRITY_ERROR;
                                    }

                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "*** Verificando fichero ***");
                                }
                            }
                        }
                    }
                    #endregion
                }
                else if (Array.IndexOf(PSWHeaderSoftware.HeaderMarker, strMarker) >= 0)
                {
                    pswHeader = new PSWHeaderSoftware();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    LstHeaders.Add(pswHeader);

                    // Cabecera de actualización a continuación del software
                    if (bReadMorePSW)
                    {
                        pswHeader = new UpgradeHeader();
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada cabecera de actualización");
                        pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                        LstHeaders.Add(pswHeader);
                    }

                    // Each software header found adds an FW component.
                    Components.Add(PSWComponents.PSWCOMPONENTS.FW);
                }
                else if (Array.IndexOf(PSWHeaderLogos.HeaderMarker, strMarker) >= 0)
                {
                    pswHeader = new PSWHeaderLogos();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    LstHeaders.Add(pswHeader);
                }
                else if (Array.IndexOf(PSWHeaderFonts.HeaderMarker, strMarker) >= 0)
                {
                    pswHeader = new PSWHeaderFonts();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    LstHeaders.Add(pswHeader);
                }
                else if (Array.IndexOf(UsbLoaderHeader.EntryNames, strMarker) >= 0)
                {
                    pswHeader = new UsbLoaderHeader();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    LstHeaders.Add(pswHeader);
                }
                else if (Array.IndexOf(AuxHeader.Markers, strMarker) >= 0)
                {
                    pswHeader = new AuxHeader();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    LstHeaders.Add(pswHeader);
                }
                else if (Array.IndexOf(GenericDataHeader.LookupNames, strMarker) >= 0)
                {
                    pswHeader = new GenericDataHeader();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    LstHeaders.Add(pswHeader);
                }
                else if (Array.IndexOf(PSWHeaderModule.HeaderMarker, strMarker) >= 0)
                {
                    pswHeader = new PSWHeaderModule();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);
                    LstHeaders.Add(pswHeader);

                    // Insertar el componente FW si es el Software
                    if(PSWHeaderModule.PSWMODULEID.SOFTWARE == ((PSWHeaderModule)pswHeader).modModuleID)
                    {
                        Components.Add(PSWComponents.PSWCOMPONENTS.FW);
                    }
                    // Insertar el componente MOD_BFONTS si es el BFONTS
                    else if(PSWHeaderModule.PSWMODULEID.FONT == ((PSWHeaderModule)pswHeader).modModuleID)
                    {
                        Components.Add(PSWComponents.PSWCOMPONENTS.MOD_BFONTS);
                    }
                    else if(PSWHeaderModule.PSWMODULEID.FONT_PROP == ((PSWHeaderModule)pswHeader).modModuleID)
                    {
                        Components.Add(PSWComponents.PSWCOMPONENTS.MOD_BFONTS);
                    }
                    // Insertar el componente MOD_BFLASHDISK si es el BFLASHDISK
                    else if(PSWHeaderModule.PSWMODULEID.DATA == ((PSWHeaderModule)pswHeader).modModuleID)
                    {
                        Components.Add(PSWComponents.PSWCOMPONENTS.MOD_BFLASHDISK);
                    }
                    // Insertar el componente MOD_ALOGOS si es el ALOGOS
                    else if(PSWHeaderModule.PSWMODULEID.LOGOS == ((PSWHeaderModule)pswHeader).modModuleID)
                    {
                        Components.Add(PSWComponents.PSWCOMPONENTS.MOD_ALOGOS);
                    }
                    // Insertar el componente MOD_AUNKNOWN si es el AUNKNOWN
                    else
                    {
                        Components.Add(PSWComponents.PSWCOMPONENTS.MOD_AUNKNOWN);
                    }
                }
                else if (Array.IndexOf(PSWHeaderBin.HeaderMarker, strMarker) >= 0)
                {
                    pswHeader = new PSWHeaderBin();
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Encontrada " + pswHeader.HeaderType);
                    pswHeader.ExtractHeaderInfo(DataBufferFromFile, iPos, ref bReadMorePSW);

                    // El BIN ocupa el resto del fichero
                    iPos = DataBufferFromFile.Length - 32;
                    LstHeaders.Add(pswHeader);
                }

                // Every step advances 32 bytes whatever was found; a last step shorter than 32
                // bytes still has its first byte checked, since the loop only tests iPos < Length.
                iPos += 32;
            }

            // Exactly one PRINTER, one SOFTWARE and one BIN header are required; zero or several
            // of any of them give STRUCT_ERROR, logged as multiple headers in both cases.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Se han cargado en memoria: " + LstHeaders.Count + " Headers en el fichero");

            // detectar que el printer tiene 1 header
            if (GetHeaders(PSWHeader.HTYPE.PRINTER).Length != 1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Cabeceras múltiples: " + PSWHeader.HTYPE.PRINTER);
                return PSWLOAD.STRUCT_ERROR;
            }

            // detectar que el software tiene 1 header
            if (GetHeaders(PSWHeader.HTYPE.SOFTWARE).Length != 1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Cabeceras múltiples: " + PSWHeader.HTYPE.SOFTWARE);
                return PSWLOAD.STRUCT_ERROR;
            }

            // detectar que el bin tiene 1 header
            if (GetHeaders(PSWHeader.HTYPE.BIN).Length != 1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Cabeceras múltiples: " + PSWHeader.HTYPE.BIN);
                return PSWLOAD.STRUCT_ERROR;
            }

            // en el formato TYPE1 solo se actualiza el firmware
            if (PSWTYPE.TYPE1 == PswType)
            {
                // In TYPE1 only FW is offered, whatever module components the scan added.
                Components.ResetList();
                Components.Add(PSWComponents.PSWCOMPONENTS.FW);
            }

            // Decryption must come before ExtractDataBuffers so the headers copy decrypted data
            // out of the BIN buffer.
            if (!PSWScramble())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error al descifrar el PSW");
                return PSWLOAD.DECYPT_ERROR;
            }

            if (!ExtractDataBuffers())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Error al extraer los datos del PSW");
                return PSWLOAD.EXTRACTDATA_ERROR;
            }

            // Runs after ExtractDataBuffers because it parses each DATA module's data buffer.
            CheckFlashDiskModules();

            #region CheckSums BIN
            if (FeatureFlags.FlagSeven && PSWTYPE.TYPE1 == PswType)
            {
                // For TYPE1 the BIN check is skipped only when both stored checksums are zero,
                // unlike the TYPE2 check, which is skipped when either is zero.
                if (uChecksum1 != 0 || uChecksum2 != 0)
                {
                    PSWHeaderBin hBin = (PSWHeaderBin)GetHeaders(PSWHeader.HTYPE.BIN)[0];

                    Byte[] bBin = hBin.bBinBuffer;
                    UInt16 usdataTot = 0;
                    UInt16 uiChecksum = 0;

                    // Sums are kept in UInt16 and wrap modulo 65536, and they run over the
                    // decrypted buffer because PSWScramble has already run. BIN bytes 05 03 give
                    // usdataTot 8 and uiChecksum (0^5)+(1^3) = 5+2 = 7.
                    for (int j = 0; j < bBin.Length; j++)
                    {
                        Byte bData = bBin[j];
                        usdataTot += bData;
                        uiChecksum += (ushort)(j ^ bData);
                    }

                    if (uChecksum1 != usdataTot)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERR_PSW_CHECK");
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("ERR_BIN_CHECK1 [{0}][{1}]", uChecksum1, usdataTot));
                        return PSWLOAD.INTEGRITY_ERROR;
                    }
                    if (uChecksum2 != uiChecksum)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "ERR_BIN_CHECK");
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("ERR_PSW_CHECK2 [{0}][{1}]", uChecksum2, uiChecksum));
                        return PSWLOAD.INTEGRITY_ERROR;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "*** Verificando fichero ***");
                }
            }
            #endregion

            return PSWLOAD.OK;
        }

        /// <summary>
        /// Los módulos DATA que no son FLASHDISK se marcan como desconocidos
        /// </summary>
        private void CheckFlashDiskModules()
        {
            // Confirms each DATA module by parsing its data buffer with ModuleData.
            for (int i = 0; i < LstHeaders.Count; i++)
            {
                if (PSWHeader.HTYPE.MODULE == LstHeaders[i].HeaderType)
                {
                    PSWHeaderModule hModule = (PSWHeaderModule)LstHeaders[i];
                    if (PSWHeaderModule.PSWMODULEID.DATA == hModule.modModuleID)
                    {
                        ModuleData hModuleData = new ModuleData();
                        // When parsing fails or the module type is not FLASHDISK, the header
                        // becomes UNKNOWN, so GetFileInfo and later readers of modModuleID see it
                        // as unknown, and a MOD_BFLASHDISK entry in the component list is swapped
                        // for MOD_AUNKNOWN.
                        if (!hModuleData.LoadModuleFromMemory(hModule.bDataBuffer) || ModulesAvailable.ModuleType.FLASHDISK != hModuleData.ModuleModID)
                        {
                            hModule.modModuleID = PSWHeaderModule.PSWMODULEID.UNKNOWN;
                            Components.ChangeFirstModuleFind(PSWComponents.PSWCOMPONENTS.MOD_BFLASHDISK, PSWComponents.PSWCOMPONENTS.MOD_AUNKNOWN);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extrae los datos de cada cabecera desde el buffer del BIN
        /// </summary>
        private bool ExtractDataBuffers()
        {
            PSWHeader[] aHeaderBins = GetHeaders(PSWHeader.HTYPE.BIN);
            // Indexing [0] holds because the count checks ensured one BIN header. Every header,
            // the BIN header included, receives the whole decrypted BIN buffer plus the BIN
            // header's iStartDataIntoFile to find its own data.
            PSWHeaderBin hBin = (PSWHeaderBin)aHeaderBins[0];

            for (int i = 0; i < LstHeaders.Count; i++)
            {
                PSWHeader header = LstHeaders[i];
                header.ExtractDataBuffer(hBin.bBinBuffer, hBin.iStartDataIntoFile);
            }
            return true;
        }

        /// <summary>
        /// Obtiene el CheckSum del DATA para comprobar la integridad del PSW
        /// </summary>
        private void getChecksum(ref int checksum1, ref int checksum2)
        {
            // Skips the first 32 bytes. checksum1 is the plain sum of bytes; checksum2 sums index
            // XOR byte, with the index counted from 0 at offset 32 and cut to 16 bits, so index
            // 65536 XORs with 0 again. Bytes 05 03 after offset 32 give checksum1 8 and checksum2
            // 5+2 = 7.
            int iData;

            checksum1 = 0;
            checksum2 = 0;
            int index1 = 0;
            while (index1 < (DataBufferFromFile.Length - 32))
            {
                iData = DataBufferFromFile[index1 + 32];
                checksum1 += iData;
                checksum2 += (ushort)(((ushort)index1) ^ (ushort)iData);
                index1++;
            }
            // Both results are masked to 16 bits to match the stored values: a running sum of
            // 70000 becomes 70000 & 65535 = 4464.
            checksum1 = (ushort)(checksum1 & 65535);
            checksum2 = (ushort)(checksum2 & 65535);
        }

        /// <summary>
        /// Desciframiento PSW Scramble
        /// </summary>
        private bool PSWScramble()
        {
            // The key is the low 8 bits of iScrambleByte; zero means nothing is decrypted.
            // Otherwise iGSILow is decrypted in place on the printer header, and the BIN buffer is
            // decrypted through a working copy.
            PSWHeader[] aHeaders = GetHeaders(PSWHeader.HTYPE.PRINTER);
            PSWHeaderPrinter hPrinter = (PSWHeaderPrinter)aHeaders[0];
            Byte bScrambleByte = (Byte)hPrinter.iScrambleByte;
            if (0 == bScrambleByte)
            {
                return true;
            }

            hPrinter.iGSILow = EncryptionPSW.DecryptionGSIByte((byte)hPrinter.iGSILow, bScrambleByte);

            aHeaders = GetHeaders(PSWHeader.HTYPE.BIN);
            PSWHeaderBin headerBin = (PSWHeaderBin)aHeaders[0];
            Byte[] bData = new Byte[headerBin.bBinBuffer.Length];
            Array.Copy(headerBin.bBinBuffer, bData, headerBin.bBinBuffer.Length);
            EncryptionPSW.DecryptionBuffer(bScrambleByte, ref bData, 0, headerBin.bBinBuffer.Length);

            // Si no se crea un nuevo array, se pasa por referencia y no se desencripta un poco
            Array.Copy(bData, headerBin.bBinBuffer, headerBin.bBinBuffer.Length);

            return true;
        }
    }
}
