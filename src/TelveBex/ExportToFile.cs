/*
 * Builds two kinds of export file from one PrinterData snapshot: a readable text report and a
 * line-based dump script. ExportToExternalFile picks the writer from the requested type. The text
 * path fills the shared ListExportObj with title, header and item objects, then writes each one
 * with its own layout. The dump path collects marker lines and encoded printer commands for setup
 * values and logos in replay order, then inserts a checksum line before writing. Both writers
 * overwrite the target file and return false when they have nothing to write.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using TelveBex.Communication;
using static TelveBex.Communication.PrinterComm;
using TelveBex.Models;
using TelveBex.Tools;
using TelveBex.Views;
using PrinterUpgrade;

namespace TelveBex
{
    /// <summary>
    /// Holds the object list that the text export fills, and turns printer data into either output
    /// format.
    /// </summary>
    public class ExportToFile
    {
        /// <summary>
        /// Picks the output format; EXPORTFILE_NONE, or any value without a case, makes
        /// ExportToExternalFile return false without touching the file.
        /// </summary>
        public enum ExportToFileType
        {
            EXPORTFILE_NONE,
            EXPORTFILE_TXT,
            EXPORTFILE_ZPD
        }

        private int mCurrentObjToExport;
        /// <summary>
        /// Flat, ordered list of report objects; ExportToTextFile clears it first, so it only ever
        /// holds the most recent text report.
        /// </summary>
        private List<ObjectToExport> mListExportObj;

        public int CurrentObjToExport
        {
            get
            {
                return mCurrentObjToExport;
            }
            set
            {
                mCurrentObjToExport = value;
            }
        }

        public List<ObjectToExport> ListExportObj
        {
            get
            {
                return mListExportObj;
            }
            set
            {
                mListExportObj = value;
            }
        }

        /// <summary>
        /// Creates the list here because ExportToTextFile calls Clear on it without a null check.
        /// </summary>
        public ExportToFile()
        {
            ListExportObj = new List<ObjectToExport>();
        }

        /// <summary>
        /// Routes to the writer for the chosen type and passes its result through: true only when a
        /// file was written.
        /// </summary>
        public bool ExportToExternalFile( ExportToFileType extType, string strFilename, PrinterData prnData, ProtocollDataAvailable dataAvailable ) {
            switch ( extType ) {
                case ExportToFileType.EXPORTFILE_TXT:
                    return ExportToTextFile( extType, strFilename, prnData, dataAvailable );

                case ExportToFileType.EXPORTFILE_ZPD:
                    return ExportToZplDumpFile( extType, strFilename, prnData, dataAvailable );
            }

            return false;
        }

        /// <summary>
        /// Builds the report in section order (setup, device info, print head, life data), writes
        /// it, and returns false without creating a file when no section produced anything.
        /// </summary>
        private bool ExportToTextFile( ExportToFileType Type, string Filename, PrinterData mainPData, ProtocollDataAvailable ProtData ) {
            ListExportObj.Clear();

            // The setup section needs setup data from the protocol and bit value 8 clear in the
            // setup tab status; the dump script applies the same test.
            if ( ProtData.SetupDataToSave ) {
                if ( ( mainPData.WindowTabsStatus.TabStatus_PrinterSetup & 8 ) == 0 ){
                    ObjectToExport title = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_TITLE );
                    title.Text = StringsResources.TxtTitlePrinterSetup;
                    ListExportObj.Add( title );

                    // The header title is only added when there are header lines, so the report
                    // never shows an empty header section.
                    if ( mainPData.SetupHeader.ListHeaderTextLines != null ) {
                        if (mainPData.SetupHeader.ListHeaderTextLines.Count > 0 ) {//Stampa header
                            title = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_TITLE );
                            title.Text = StringsResources.TxtTitleSetupHeader;
                            ListExportObj.Add( title );

                            for ( int i = 0; i < mainPData.SetupHeader.ListHeaderTextLines.Count; i++ ) {
                                ObjectToExport header = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_HEADER );
                                header.Text = mainPData.SetupHeader.ListHeaderTextLines[i];

                                ListExportObj.Add( header );
                            }
                        }
                    }

                    title = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_TITLE );
                    title.Text = StringsResources.TxtTitleSetupItems;
                    ListExportObj.Add( title );
                    // Each setup item gives its own print-line objects, which are converted into
                    // export objects; an item that returns null adds nothing.
                    for ( int i = 0; i < mainPData.SetupItems.Length; i++ ) {//Parametri setup
                        ObjectToPrint[] ObjPrint = mainPData.SetupItems[i].GetPrintLine();

                        if ( ObjPrint != null ) {
                            ObjectToExport[] objExp = ObjectToExport.ConverPrintToExport( ObjPrint );
                            if ( ObjPrint != null )
                                ListExportObj.AddRange( objExp );
                        }
                    }
                }
            }
                
            //Informazioni Dispositivo di stampa(Modello, Firmware, Id, ecc.) + Print head
            if ( mainPData.InfoPrnDeviceInfo != null ) {
                // Each device info line becomes a header object under a single title; a null or
                // empty list leaves the section out.
                if ( mainPData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines != null ) {
                    if ( mainPData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines.Count > 0 ) {
                        ObjectToExport title = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_TITLE );
                        title.Text = StringsResources.TxtTitlePrinterInfo;
                        ListExportObj.Add( title );

                        for ( int i = 0; i < mainPData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines.Count; i++ ) {
                            ObjectToExport header = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_HEADER );
                            header.Text = mainPData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines[i];

                            ListExportObj.Add( header );
                        }
                    }
                }
            }

            // Print head lines follow the same pattern: one title, then one header object per
            // line.
            if ( mainPData.InfoPrnHeadInfo != null ) {
                if ( mainPData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines != null ) {
                    if ( mainPData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines.Count > 0 ) {
                        ObjectToExport title = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_TITLE );
                        title.Text = StringsResources.TxtTitlePrintHeadData;
                        ListExportObj.Add( title );

                        for ( int i = 0; i < mainPData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines.Count; i++ ) {
                            ObjectToExport header = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_HEADER );
                            header.Text = mainPData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines[i];

                            ListExportObj.Add( header );
                        }
                    }
                }
            }

            // Life data also needs the ShowPrnLifeInfo command-line flag, so it is left out unless
            // that flag is set even when the data exists.
            if ( mainPData.InfoPrnLifeInfo != null && CommandLineVars.ShowPrnLifeInfo )
            {
                if ( mainPData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines != null ) {
                    if ( mainPData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines.Count > 0 ) {
                        ObjectToExport title = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_TITLE );
                        title.Text = StringsResources.TxtTitlePrinterInfo;
                        ListExportObj.Add( title );

                        for ( int i = 0; i < mainPData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines.Count; i++ ) {
                            ObjectToExport header = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_HEADER );
                            header.Text = mainPData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines[i];

                            ListExportObj.Add( header );
                        }
                    }
                }
            }

            // This test runs before the picture is inserted, so a report with only the picture
            // never counts as content.
            if ( ListExportObj.Count == 0 )
                return false;

            // The picture goes in at index 0. The write switch has no case for picture objects, so
            // it adds no line to the text file.
            ObjectToExport imgPortrait = new ObjectToExport( ObjectToExport.ObjectToExportType.EXOBJ_PICTURE );
            imgPortrait.Picture = UiHelpers.LocalizedBlackmarkBitmap();
            ListExportObj.Insert( 0, imgPortrait );

            // The StreamWriter path constructor creates the file, or overwrites an existing one.
            using ( StreamWriter sw = new StreamWriter( Filename ) ) {
            for ( int i = 0; i < ListExportObj.Count; i++ ) {
                ObjectToExport objExport = ListExportObj[i];
                // Items write a separator, the description and the text. Titles sit between two
                // section lines. Headers write a caption line and then the text. Any other type is
                // skipped.
                switch ( objExport.Type ) {
                    case ObjectToExport.ObjectToExportType.EXOBJ_ITEM:
                        sw.WriteLine( StringsResources.ExportItemSeparator );
                        sw.WriteLine( objExport.Description );
                        sw.WriteLine( objExport.Text );
                        break;

                    case ObjectToExport.ObjectToExportType.EXOBJ_TITLE:
                        sw.WriteLine( StringsResources.ExportSections );
                        sw.WriteLine( objExport.Text );
                        sw.WriteLine( StringsResources.ExportSections );
                        break;

                    case ObjectToExport.ObjectToExportType.EXOBJ_HEADER:
                        sw.WriteLine( StringsResources.CaptionHeaderLine );
                        sw.WriteLine( objExport.Text );
                        break;
                }
            }
            sw.Close();
            }

            return true;
        }


        /// <summary>
        /// Builds every script line in memory in replay order, computes a checksum over them,
        /// inserts the checksum as the second line, and writes the file.
        /// </summary>
        private bool ExportToZplDumpFile( ExportToFileType Type, string Filename, PrinterData mainPData, ProtocollDataAvailable ProtData )
        {
            List<String> ListZpl = new List<String>();

            // The first line holds the sign, the protocol version marker, a label and the current
            // time in the culture's default format.
            ListZpl.Add( ZPDFormat.MARKER_SIGN + ZPDFormat.MARKER_ZPDVERSIONPROTO + "PDumpProt" + DateTime.Now.ToString() );
            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );
            ListZpl.Add( ZPDFormat.MARKER_STARTHEADER );
            // The header block records the printer's GSI and firmware release through the
            // MARKER_DEVGSI format string.
            ListZpl.Add( String.Format( ZPDFormat.MARKER_DEVGSI, mainPData.PrinterGSI, mainPData.PrinterFWRel ));
            ListZpl.Add( ZPDFormat.MARKER_ENDHEADER );
            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

            // The script opens by selecting the ESC/POS protocol command set. It then sends the
            // protocol version query and waits for the answer, before any setup or logo command.
            ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.Cmd_CommandSetESCPOSProt ) );

            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

            ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.GetCommand_GetProtocolVersion() ) );
            ListZpl.Add( ZPDFormat.MARKER_OPWAITPSANSWER );

            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

            // Same gate as the text report: setup data available and bit value 8 clear in the
            // setup tab status.
            if ( ProtData.SetupDataToSave ) {
                if ( ( mainPData.WindowTabsStatus.TabStatus_PrinterSetup & 8 ) == 0 ){
                    StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.QueuedState, StringsResources.TxtExportPreparePrinter );

                    // A CAN command opens the setup block, and again the logo block.
                    ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.Cmd_CommandCAN ) );
                    ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

                    // Only writable items get a comment line, a set command and a wait marker;
                    // read-only items add just the empty line.
                    for (int i = 0; i < mainPData.SetupItems.Length; i++ ) {
                        ulong id = mainPData.SetupItems[i].Id;
                        // stringValue goes into the command bytes. exportValue only replaces it in
                        // the readable comment line, so masking changes what is shown, not what is
                        // sent.
                        string stringValue = mainPData.SetupItems[i].UIValue();
                        string exportValue = stringValue;

                        if ( mainPData.SetupItems[i].IsReadOnlyParam() == false ) {
                            if ( mainPData.SetupItems[i].Type == GenericConst.PROT_TYPE_STRING ) {
                                SetupItemTypeString item = (SetupItemTypeString)mainPData.SetupItems[i];
                                // Either bit masks the shown value. For example, DataMask 2049 or
                                // 1 shows TxtExportHiddenValue, while 4 shows the real value.
                                if ( ( item.DataMask & 2048 ) != 0 || ( item.DataMask & 1 ) != 0 )
                                    exportValue = StringsResources.TxtExportHiddenValue;
                            }

                            // Comment line format: generic marker, item description, the
                            // TxtExportExceptionValue text, then the shown value.
                            ListZpl.Add( ZPDFormat.MARKER_GENERIC + mainPData.SetupItems[i].Description + StringsResources.TxtExportExceptionValue + exportValue );
                            ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.GetCommand_SetIDValue( mainPData.ProtVersion, id, stringValue ) ) );
                            ListZpl.Add( ZPDFormat.MARKER_OPWAITPSANSWER);
                        }

                        ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );
                    }

                    // After every single-value command comes one set-all-values command with its
                    // wait marker.
                    ListZpl.Add( ZPDFormat.MARKER_GENERIC + StringsResources.TxtExportEmptyExceptionValue );

                    ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.GetCommand_SetAllValuesOnPrinter( mainPData.ProtVersion ) ) );
                    ListZpl.Add( ZPDFormat.MARKER_OPWAITPSANSWER );
                    ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

                    // This status message is logged after the setup lines have been added to the
                    // list.
                    StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Lettura dati di setup in corso..." );
                }
            }

            // Logos are exported only when logo data is available and bit value 8 is clear in the
            // logos tab status.
            if ( ProtData.LogoDataToSave ) {
                if ( ( mainPData.WindowTabsStatus.TabStatus_PrinterLogos & 8 ) == 0 ){
                    byte[] bmpBuffer = null;
                    LogosInfo logoInfo = null;
                    // Every logo is converted into a payload first, so the delete-all command can
                    // go ahead of all uploads in the script.
                    List<LogoDataToSend> LogoData = new List<LogoDataToSend>();

                    StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.QueuedState, StringsResources.TxtExportPreparePrinter );

                    ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.Cmd_CommandCAN ) );
                    ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

                    for ( int i = 0; i < mainPData.LogoItems.Length; i++ ) {//Loghi 
                        // Works on a new Bitmap copy, so cropping and dithering do not change the
                        // stored LogoImage.
                        Bitmap LogoBitmap = new Bitmap( mainPData.LogoItems[i].LogoImage );

                        try {
                            logoInfo = mainPData.LogosType.GetLogosInfoFromLogoPosition( i );
                        }
                        catch ( Exception ) {
                            logoInfo = null;
                        }

                        if ( logoInfo != null ) {
                            // For fixed-size positions the stored size is set to the maximum and
                            // the image is cropped from (0,0) to that box. These size writes
                            // change the shared LogoItems and remain after the export.
                            if ( logoInfo.MaxImageSizeFixed ) {
                                mainPData.LogoItems[i].LogoSizeX = logoInfo.MaxImageSizeX;
                                mainPData.LogoItems[i].LogoSizeY = logoInfo.MaxImageSizeY;
                                GenericGraphicTools.Crop( ref LogoBitmap, 0, 0, logoInfo.MaxImageSizeX, logoInfo.MaxImageSizeY, LogoBitmap.PixelFormat );
                            }
                            else if ( LogoBitmap.Width > logoInfo.MaxImageSizeX || LogoBitmap.Height > logoInfo.MaxImageSizeY ) {
                                int width = LogoBitmap.Width;
                                if ( width > logoInfo.MaxImageSizeX )
                                    width = logoInfo.MaxImageSizeX;

                                int height = LogoBitmap.Height;
                                if ( height > logoInfo.MaxImageSizeY )
                                    height = logoInfo.MaxImageSizeY;

                                mainPData.LogoItems[i].LogoSizeX = width;
                                mainPData.LogoItems[i].LogoSizeY = height;
                                GenericGraphicTools.Crop( ref LogoBitmap, 0, 0, width, height, LogoBitmap.PixelFormat );
                            }

                            // Positions with one-bit colour support get Floyd-Steinberg dithering,
                            // then a BMP buffer (passing 1) or an RST byte array depending on the
                            // logo type. Other positions get a BMP buffer built with 3.
                            if ( logoInfo.NumBitColorSupported == 1 ) {
                                GenericGraphicTools.ToBlackWhiteWithFloydSteimbergUnsafe( ref LogoBitmap );

                                if ( mainPData.LogoItems[i].Type == LogoItem.LogoType.BMP )
                                    bmpBuffer = GenericFunctions.GetBitmapBMPFile( LogoBitmap, 1 );
                                else if ( mainPData.LogoItems[i].Type == LogoItem.LogoType.RST )
                                    bmpBuffer = GenericFunctions.BitmapToRstByteArray( LogoBitmap );
                            }
                            else
                                bmpBuffer = GenericFunctions.GetBitmapBMPFile( LogoBitmap, 3 );
                        }
                        else
                            bmpBuffer = GenericFunctions.GetBitmapBMPFile( LogoBitmap, 1 );

                        LogoBitmap.Dispose();

                        LogoDataToSend item = new LogoDataToSend();
                        item.LogoID = mainPData.LogoItems[i].LogoId;
                        item.LogoType = mainPData.LogoItems[i].Type;
                        item.BMPBuffer = bmpBuffer;
                        item.Filename = mainPData.LogoItems[i].Filename;
                        // With external storage the file name gets a prefix: txtMemoryFlash when
                        // Storage is 0, retMemoryRam for any other value.
                        if ( mainPData.ProtDataAvailable.ExternalStorageAvailable ) {
                            if ( mainPData.LogoItems[i].Storage == 0 )
                                item.Filename = StringsResources.txtMemoryFlash + mainPData.LogoItems[i].Filename;
                            else
                                item.Filename = StringsResources.retMemoryRam + mainPData.LogoItems[i].Filename;
                        }
                        // The size string uses LogoSizeX/Y after any clamping above, so it matches
                        // the cropped bitmap.
                        item.LogoImageSize = String.Format( StringsResources.ImgSizeFormat, mainPData.LogoItems[i].LogoSizeX, mainPData.LogoItems[i].LogoSizeY );

                        LogoData.Add( item );
                    }

                    ListZpl.Add( ZPDFormat.MARKER_GENERIC + StringsResources.TxtExportEmptyExceptionValue );

                    // One delete-all-logos command and its wait marker come before the per-logo
                    // uploads.
                    ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.GetCommand_DeleteAllLogos() ) );
                    ListZpl.Add( ZPDFormat.MARKER_OPWAITPSANSWER );
                    ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

                    for ( int i = 0; i < LogoData.Count; i++ ) {
                        // Each logo adds a comment line with its ID, the upload command built from
                        // its payload, a wait marker and an empty line.
                        ListZpl.Add( ZPDFormat.MARKER_GENERIC + StringsResources.TxtExportLogoId + LogoData[i].LogoID );
                        ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.GetCommand_SetIDLogoBMP( mainPData.ProtVersion,
                                                                                                    LogoData[i].LogoID,
                                                                                                    LogoData[i].LogoType,
                                                                                                    LogoData[i].Filename,
                                                                                                    LogoData[i].LogoImageSize,
                                                                                                    LogoData[i].BMPBuffer ) ) );
                        ListZpl.Add( ZPDFormat.MARKER_OPWAITPSANSWER );
                        ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );
                    }

                    StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Lettura dati di logo in corso..." );
                }
            }

            // The closing block adds a statistics comment line and a sleep marker formatted with
            // 2000.
            ListZpl.Add( ZPDFormat.MARKER_GENERIC + StringsResources.TxtExportStatisticsEmptyExceptionValue );

            ListZpl.Add( String.Format( ZPDFormat.MARKER_OPSLEEPMSEC, 2000 ) );
            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

            ListZpl.Add( ZPDFormat.MARKER_GENERIC + StringsResources.TxtExportFinish );
            // The script ends with the reset command, the reset-device marker, the end marker and
            // two empty lines.
            ListZpl.Add( ZPDFormat.ByteBufferToZap( Commands.GetCommand_PrnReset() ) );
            ListZpl.Add( ZPDFormat.MARKER_OPRESETDEV );
            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );
            
            ListZpl.Add( ZPDFormat.MARKER_ENDZPD );
            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );
            ListZpl.Add( ZPDFormat.MARKER_EMPTYLINE );

            if ( ListZpl.Count == 0 )
                return false;

            // The checksum covers every line built so far. It is then inserted at index 1, right
            // after the signature line, so it does not cover itself, and any later edit to the
            // list would not match it.
            Int16 Checksum = 0;
            Checksum = ZPDFormat.CalcTextfileCksum( ListZpl );
            ListZpl.Insert( 1, String.Format( ZPDFormat.MARKER_CKSUM, Checksum ) );

            // Each list entry becomes one line of the file, in list order, overwriting any
            // existing file.
            using ( StreamWriter sw = new StreamWriter( Filename ) ) {

            for ( int i = 0; i < ListZpl.Count; i++ ) {
                sw.WriteLine( ListZpl[i] );
            }

            sw.Close();
            }

            return true;
        }
    }
}
