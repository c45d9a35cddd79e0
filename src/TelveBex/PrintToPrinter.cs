/*
 * Builds a flat, ordered list of ObjectToPrint entries from printer data or from font sample
 * bitmaps, then prints that list through a PrintDocument, either directly or in a print preview
 * dialog. PrintParamsToPrinter and PrintFontsToPrinter each clear ListPrnObj and fill it in
 * document order. Each then puts the bitmap from UiHelpers.LocalizedBlackmarkBitmap at the front
 * and calls PrintThis. PrintThis hooks PrintPage to the document's PrintPage event, and the
 * framework then calls PrintPage once per page. PrintPage walks the list from CurrentObjToPrint
 * and advances a vertical position until the page is full. ListPrnObj and CurrentObjToPrint are
 * the state shared between these steps, so the list must be complete before PrintThis runs.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using TelveBex.Models;
using Custom;
using PrinterUpgrade;


namespace TelveBex
{
    public class PrintToPrinter
    {
        // Members
        public int CurrentObjToPrint { get; set; }
        /// <summary>
        /// Ordered objects for one document; PrintPage reads them by index, and CurrentObjToPrint
        /// holds the index of the next object to draw between page events.
        /// </summary>
        public List<ObjectToPrint> ListPrnObj { get; set; }

        // Privates
        Font PrnFnt_Title = new Font(GenericConst.PRINT_FNT_NAME, GenericConst.PRINT_FNT_SIZE, FontStyle.Bold);
        /// <summary>
        /// Both fonts share name and size and differ only in weight; the bold title font's height
        /// also sets the line pitch of description and value lines in PrintPage.
        /// </summary>
        Font PrnFnt_Descr = new Font(GenericConst.PRINT_FNT_NAME, GenericConst.PRINT_FNT_SIZE);

          
        public PrintToPrinter()
        {
            ListPrnObj = new List<ObjectToPrint>();
        }

        /// <summary>
        /// Adds sections in a fixed order: setup (title, header lines, setup items), device info,
        /// head info, life info, then logos. Each section is added only when its data exists, and
        /// the setup and logo sections also need bit value 8 of their tab status to be clear.
        /// Nothing is printed when no section qualifies.
        /// </summary>
        public void PrintParamsToPrinter(bool printPreview, string printerName, PrinterData prnData, ProtocollDataAvailable dataAvailable)
        {
            ObjectToPrint objtoprn;

            //
            // Prepare Objects to print, add them to the list of objects to print
            //
                        
            // Clear list
            ListPrnObj.Clear();

            // If we have any setup data
            if (dataAvailable.SetupDataAvailable && (prnData.WindowTabsStatus.TabStatus_PrinterSetup & 8) == 0)
            {
                // Add title
                objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
                objtoprn.Text = TabResources.Print_Params;
                ListPrnObj.Add(objtoprn);

                // Add Setup header data, if available
                if (prnData.SetupHeader.ListHeaderTextLines != null)
                {
                    // Add header
                    if (prnData.SetupHeader.ListHeaderTextLines.Count > 0)
                    {
                        // The setup title and its header lines are added only when there is at
                        // least one line, so a null or empty list leaves no empty heading.
                        objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
                        objtoprn.Text = TabResources.Print_Setup;
                        ListPrnObj.Add(objtoprn);

                        for (int i = 0; i < prnData.SetupHeader.ListHeaderTextLines.Count; i++)
                        {
                            // Each header line becomes its own PRNOBJ_HEADER, which PrintPage
                            // draws indented at MyMargin2 with extra space below it.
                            objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_HEADER);
                            objtoprn.Text = prnData.SetupHeader.ListHeaderTextLines[i];
                            ListPrnObj.Add(objtoprn);
                        }
                    }
                }

                // Add title of the setup items
                objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
                // This title is added even when no setup item yields a print line.
                objtoprn.Text = TabResources.Print_SetupItems;
                ListPrnObj.Add(objtoprn);

                // Get all SetupItems
                for (int i = 0; i < prnData.SetupItems.Count(); i++)
                {
                    // A setup item may return several objects for its line; a null result means
                    // the item adds nothing and is skipped.
                    ObjectToPrint[] ListNewObjectsToPrint = prnData.SetupItems[i].GetPrintLine();
                    if (ListNewObjectsToPrint != null)
                    {
                        ListPrnObj.AddRange(ListNewObjectsToPrint);
                    }
                }
            }


            // Add Printer Infos, if available

            if (prnData.InfoPrnDeviceInfo != null)
            {

                // Add PrinterInfo header data, if available
                if (prnData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines != null)
                {
                    // Add header, if there is one
                    if (prnData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines.Count > 0)
                    {
                        objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
                        // Only the device info title is a format string filled with printerName;
                        // the head and life titles below are plain resource texts.
                        objtoprn.Text =  string.Format(TabResources.Print_PrinterInfoDevice, printerName);
                        ListPrnObj.Add(objtoprn);

                        for (int i = 0; i < prnData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines.Count; i++)
                            {
                                objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_HEADER);
                                objtoprn.Text = prnData.InfoPrnDeviceInfo.ListPrnDeviceInfoTextLines[i];
                                ListPrnObj.Add(objtoprn);
                            }
                    }
                }
            }

            // Add Printer Head Infos, if available

            if (prnData.InfoPrnHeadInfo != null)
            {

                // Add PrinterInfo header data, if available
                if (prnData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines != null)
                {
                    // Add header, if there is one
                    if (prnData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines.Count > 0)
                    {
                        objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
                        objtoprn.Text = TabResources.Print_PrinterInfoHead;
                        ListPrnObj.Add(objtoprn);

                        for (int i = 0; i < prnData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines.Count; i++)
                        {
                            objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_HEADER);
                            objtoprn.Text = prnData.InfoPrnHeadInfo.ListPrnHeadInfoTextLines[i];
                            ListPrnObj.Add(objtoprn);
                        }
                    }
                }
            }

            // Add Printer Life Infos, if available

            if (prnData.InfoPrnLifeInfo != null)
            {

                // Add PrinterInfo header data, if available
                if (prnData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines != null)
                {
                    // Add header, if there is one
                    if (prnData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines.Count > 0 && CommandLineVars.ShowPrnLifeInfo)
                    {
                        // Life info also needs CommandLineVars.ShowPrnLifeInfo; when that is false
                        // these lines are left out even if present.
                        objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
                        objtoprn.Text = TabResources.Print_PrinterInfoSetupInfos;
                        ListPrnObj.Add(objtoprn);

                        for (int i = 0; i < prnData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines.Count; i++)
                        {
                            objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_HEADER);
                            objtoprn.Text = prnData.InfoPrnLifeInfo.ListPrnLifeInfoTextLines[i];
                            ListPrnObj.Add(objtoprn);
                        }
                    }
                }
            }
            
            // If we any logodata
            if (dataAvailable.LogoDataAvailable)
            {
                // Uses the same bit value 8 test on the logo tab status as the setup section uses
                // on its tab status.
                if ((prnData.WindowTabsStatus.TabStatus_PrinterLogos & 8) == 0)
                {
                    // Add title
                    objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
                    objtoprn.Text = string.Format(TabResources.Print_PrinterLogo, printerName);
                    ListPrnObj.Add(objtoprn);

                    // Add images
                    for (int i = 0; i < prnData.LogoItems.Length; i++)
                    {                    

                        objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_LOGOITEM);
                        // The logo's Filename is the caption that PrintPage draws above the image.
                        objtoprn.Text = prnData.LogoItems[i].Filename;

                        Bitmap bmp = prnData.LogoItems[i].LogoImage;

                        //
                        // Images higher than 300 pixels are scaled down to a height of 300
                        //
                        if (bmp.Height > 300)
                        {
                            // Scaling keeps the aspect ratio, and the width is multiplied before
                            // dividing so integer division loses less: an image 600 wide and 1200
                            // high becomes 300 * 600 / 1200 = 150 wide and 300 high.
                            int newDpmHeight = 300;
                            int newDpmWidth = newDpmHeight * bmp.Width / bmp.Height;
                            // Resize takes bmp by ref, so the scaled bitmap is the one stored in
                            // Picture below.
                            GenericGraphicTools.Resize(ref bmp, newDpmWidth, newDpmHeight);
                        }

                        objtoprn.Picture = bmp;
                        ListPrnObj.Add(objtoprn);

                        // A PRNOBJ_LF follows each logo; PrintPage skips these without moving the
                        // position.
                        objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_LF);
                        ListPrnObj.Add(objtoprn);
                    
                    }
                }
            }


            // If no objects to print, then leave
            if (ListPrnObj.Count == 0)
            {
                // Returning before the top picture is inserted keeps an empty document away from
                // both the printer and the preview.
                return;
            }

            // Add picture on top
            objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_PICTURE);
            // Inserted at index 0 only after the list is complete, so this bitmap always heads the
            // first page as a PRNOBJ_PICTURE with bottom spacing.
            objtoprn.Picture = UiHelpers.LocalizedBlackmarkBitmap();
            ListPrnObj.Insert(0, objtoprn);
            PrintThis(printerName, printPreview);
        }


        /// <summary>
        /// Prints one title naming strFontName, then one PRNOBJ_FONTPICTURE per bitmap in array
        /// order. A null bmpFontList throws at Length; an empty array yields only the title and the
        /// line feed.
        /// </summary>
        public void PrintFontsToPrinter(bool printPreview, string printerName, string strFontName, Bitmap[] bmpFontList)
        {
            ObjectToPrint objtoprn;


            //
            // Prepare Objects to print, add them to the list of objects to print
            //

            // Clear list
            ListPrnObj.Clear();

            // Add title
            objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE);
            objtoprn.Text = TabResources.Print_Fonts + " (" + strFontName + ")";
            ListPrnObj.Add(objtoprn);

            // Add images
            for (int i = 0; i < bmpFontList.Length; i++)
            {
                objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_FONTPICTURE);
                objtoprn.Picture = bmpFontList[i];
                ListPrnObj.Add(objtoprn);
            }

            // The trailing PRNOBJ_LF is skipped by PrintPage and adds no space.
            objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_LF);
            ListPrnObj.Add(objtoprn);

            // If no objects to print, then leave
            if (ListPrnObj.Count == 0)
            {
                return;
            }

            // Add picture on top
            objtoprn = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_PICTURE);
            objtoprn.Picture = UiHelpers.LocalizedBlackmarkBitmap();
            ListPrnObj.Insert(0, objtoprn);

            PrintThis(printerName, printPreview);
        }

        /// <summary>
        /// Configures a PrintDocument for selectedPrinter, hooks PrintPage and either shows a modal
        /// preview or sends the job directly. Both paths use the same custom margins with
        /// OriginAtMargins set.
        /// </summary>
        void PrintThis(string selectedPrinter, bool printPreview)
        {
            try
            {
                PrintDocument docToPrint = new PrintDocument();
                Margins customMargins = new Margins(GenericConst.PRINT_MARGIN_L, GenericConst.PRINT_MARGIN_T, GenericConst.PRINT_MARGIN_R, GenericConst.PRINT_MARGIN_B);

                // An empty name leaves the PrintDocument on its default printer.
                if (selectedPrinter != "")
                {
                    docToPrint.PrinterSettings.PrinterName = selectedPrinter;
                }
                // An unknown printer name makes the settings invalid. The thrown exception lands
                // in the catch below, so the method ends without printing or showing anything.
                if (!docToPrint.PrinterSettings.IsValid)
                {
                    throw new System.Exception();
                }

                // Print the content page by page
                CurrentObjToPrint = 0;
                // The cursor is reset before the handler is hooked, so a new job starts at the
                // first object even if an earlier one stopped midway.
                docToPrint.PrintPage += new PrintPageEventHandler(PrintPage);

                // Print preview?
                if (printPreview)
                {
                    // yes
                    docToPrint.OriginAtMargins = true;
                    docToPrint.DefaultPageSettings.Margins = customMargins;

                    // The dialog renders the document by raising PrintPage itself, and printing
                    // from the dialog raises it again; this is why PrintPage resets the cursor
                    // when it finishes.
                    PrintPreviewDialog Preview = new PrintPreviewDialog();
                    // A fixed 800 by 800 client area with AutoZoom scales the page to fit the
                    // window.
                    Preview.ClientSize = new System.Drawing.Size(800, 800);
                    Preview.PrintPreviewControl.AutoZoom = true;

                    // Smooth the preview
                    Preview.UseAntiAlias = true;

                    Preview.Document = docToPrint;

                    Preview.ShowDialog();
                    Preview.Dispose();
                }
                else
                {
                    // Print it
                    docToPrint.OriginAtMargins = true;
                    docToPrint.DefaultPageSettings.Margins = customMargins;

                    // Print raises PrintPage once per page until a handler call leaves
                    // HasMorePages false.
                    docToPrint.Print();
                }
                docToPrint.Dispose();
            }
            catch (System.Exception)
            {
            }
         }


        //
        // Print the content
        //
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            // Under this page unit, drawing positions and GetHeight results are in millimetres.
            // lineHeight is the vertical position on the current page and starts again at zero on
            // every page.
            e.Graphics.PageUnit = GraphicsUnit.Millimeter;
            float lineHeight = 0;


            // The usable height is the margin bounds' height, given in hundredths of an inch and
            // turned into millimetres, the page unit set above; every fit test below compares the
            // next position against it.
            float docHeight = e.MarginBounds.Height * 0.254f;

            float lineLeft = e.MarginBounds.Left + GenericConst.PRINT_LEFTMARGIN_DESCR;
            // The value column starts after the description column, plus the width
            // PRINT_TEXT_MAXSIZE takes in the description font, plus a gap. This lines up the
            // values of all PRNOBJ_SETUPITEM entries in one column.
            float textLeft = lineLeft + Generic.GetStringSizeInPixel(e.Graphics, PrnFnt_Descr, GenericConst.PRINT_TEXT_MAXSIZE).Width
                            + GenericConst.PRINT_LEFTMARGIN_TEXT;

            float MyMargin;
            float MyMargin2;

            MyMargin = e.MarginBounds.Left;
            // MyMargin is the left edge for titles and pictures; MyMargin2 indents headers and
            // logo captions by PRINT_LEFTMARGIN_HEADER.
            MyMargin2 = e.MarginBounds.Left + GenericConst.PRINT_LEFTMARGIN_HEADER;

            // Graphics and image ready?
            if (ListPrnObj == null || e == null)
            {
                // no
                return;
            }

            // Print all objects
            while (CurrentObjToPrint < ListPrnObj.Count)
            {
                // Get this object
                ObjectToPrint objtoprt = ListPrnObj[CurrentObjToPrint];

                // Single LF in lines? ignore!
                if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_LF)
                {
                    CurrentObjToPrint++;
                    continue;
                }

                // Print it

                // Is it a description with its text?
                if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM)
                {
                    // Are we at the end of the page for this line, then prepare other page
                    if (lineHeight + PrnFnt_Title.GetHeight(e.Graphics) >= docHeight)
                    {
                        // The fit test uses the bold font's height. Returning without advancing
                        // the cursor redraws this same object at the top of the next page.
                        e.HasMorePages = true;
                        return;
                    }

                    lineLeft = MyMargin + GenericConst.PRINT_LEFTMARGIN_DESCR;
                    e.Graphics.DrawString(objtoprt.Description, PrnFnt_Descr, Brushes.Black, lineLeft, lineHeight, new StringFormat());
                    // The description is drawn in the regular font at the description column and
                    // the value in bold at textLeft, both at the same top. The line then advances
                    // by the bold height.
                    e.Graphics.DrawString(objtoprt.Text, PrnFnt_Title, Brushes.Black, textLeft, lineHeight, new StringFormat());
                    lineHeight += PrnFnt_Title.GetHeight(e.Graphics);
                }
                else
                // Is it a title
                if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE)
                {
                    // A title first skips one bold line, is drawn, then is followed by two
                    // description-line heights. With a 5 mm bold and 4 mm regular height, a title
                    // starting at 10 is drawn at 15 and the next object starts at 23. Titles and
                    // headers get no fit test before drawing; only the check after this chain can
                    // start a new page.
                    lineHeight += PrnFnt_Title.GetHeight(e.Graphics);
                    lineLeft = MyMargin;
                    e.Graphics.DrawString(objtoprt.Text, PrnFnt_Title, Brushes.Black, lineLeft, lineHeight, new StringFormat());
                    lineHeight += (2 * PrnFnt_Descr.GetHeight(e.Graphics)); // Only one empty line
                }
                else
                    // Is it a header?
                    if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_HEADER)
                    {
                        // From 20 with a 4 mm description height, the header text sits at 24 and
                        // the next object starts at 24 + 12 = 36.
                        lineHeight += PrnFnt_Descr.GetHeight(e.Graphics);
                        lineLeft = MyMargin2;
                        e.Graphics.DrawString(objtoprt.Text, PrnFnt_Descr, Brushes.Black, lineLeft, lineHeight, new StringFormat());
                        lineHeight += (3 * PrnFnt_Descr.GetHeight(e.Graphics));
                    }
                    else
                        // Is it a body stripe?
                        if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_PICTURE)
                        {
                            // Are we at the end of the page for this picture, then prepare other page
                            if (lineHeight + PixelsToMm(objtoprt.Picture.Height, objtoprt.Picture.VerticalResolution) + GenericConst.PRINT_BOTTOMMARGIN_PICTURE >= docHeight)
                            {
                                // PRINT_BOTTOMMARGIN_PICTURE is part of the fit test, so a picture
                                // is drawn only if its trailing space fits as well.
                                e.HasMorePages = true;
                                return;
                            }

                            lineLeft = MyMargin;
                            // DrawImageUnscaled draws at the bitmap's own size and resolution, not
                            // at a size chosen here.
                            e.Graphics.DrawImageUnscaled(objtoprt.Picture, (int)lineLeft, (int)lineHeight);

                            // free space for next picture
                            lineHeight += PixelsToMm(objtoprt.Picture.Height, objtoprt.Picture.VerticalResolution) + GenericConst.PRINT_BOTTOMMARGIN_PICTURE;
                        }
                        else
                            // Is it a font picture?
                            if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_FONTPICTURE)
                            {
                                // Are we at the end of the page for this picture, then prepare other page
                                if (lineHeight + PixelsToMm(objtoprt.Picture.Height, objtoprt.Picture.VerticalResolution) >= docHeight)
                                {
                                    // Font pictures get no trailing space, so consecutive samples
                                    // sit directly under each other.
                                    e.HasMorePages = true;
                                    return;
                                }

                                lineLeft = MyMargin;

                                int picWidth = objtoprt.Picture.Width;
                                int picHeight = objtoprt.Picture.Height;

                                // The bitmap's pixel width and height are converted to
                                // millimetres using its resolution for the destination size.
                                e.Graphics.DrawImage(objtoprt.Picture, (int)lineLeft, (int)lineHeight, PixelsToMm(picWidth, objtoprt.Picture.HorizontalResolution), PixelsToMm(picHeight, objtoprt.Picture.VerticalResolution));

                                // free space for next picture
                                lineHeight += PixelsToMm(picHeight, objtoprt.Picture.VerticalResolution);
                            }
                            else
                                // Is it a LineFeed?
                                if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_LF)
                                {
                                    // ignore, was already processed
                                }
                                else
                                    // Is it an Logo?
                                    if (objtoprt.Type == ObjectToPrint.ObjectToPrintType.PRNOBJ_LOGOITEM)
                                    {
                                        // Are we at the end of the page for this picture, then prepare other page
                                        if (lineHeight + this.PrnFnt_Descr.GetHeight(e.Graphics) + PixelsToMm(objtoprt.Picture.Height, objtoprt.Picture.VerticalResolution) + GenericConst.PRINT_BOTTOMMARGIN_PICTURE >= docHeight)
                                        {
                                            // The test covers the caption line, the image and the
                                            // spacing together, so a caption is never left alone
                                            // at the foot of a page.
                                            e.HasMorePages = true;
                                            return;
                                        }

                                        // The caption is indented like headers, and the image goes
                                        // at the left margin below it.
                                        lineLeft = MyMargin2;
                                        e.Graphics.DrawString(objtoprt.Text, PrnFnt_Descr, Brushes.Black, lineLeft, lineHeight, new StringFormat());
                                        lineHeight += PrnFnt_Descr.GetHeight(e.Graphics);

                                        lineLeft = MyMargin;
                                        e.Graphics.DrawImageUnscaled(objtoprt.Picture, (int)lineLeft, (int)lineHeight);

                                        // free space for next picture
                                        lineHeight += PixelsToMm(objtoprt.Picture.Height, objtoprt.Picture.VerticalResolution) + GenericConst.PRINT_BOTTOMMARGIN_PICTURE;
                                    }


                                    // max. Zeilen pro Seite erreicht?
                                    if (lineHeight >= docHeight)
                                    {
                                        // yes
                                        e.HasMorePages = true;
                                        // Unlike after the fit tests above, this object is already
                                        // drawn, so the cursor moves on before the next page
                                        // starts.
                                        CurrentObjToPrint++;
                                        return;
                                    }

                                    // nächste Zeile
                                    CurrentObjToPrint++;
            }

            // print all lines
            e.HasMorePages = false;
            // Resetting after the last page lets the same PrintDocument be rendered again, as
            // happens when the user prints from the preview.
            CurrentObjToPrint = 0;
        }

        private static float PixelsToMm(int pixels, float dpi)
        {
            return pixels * 25.4f / dpi;
        }
    }
}
