/*
 * Runs three main-window jobs for the printer tool: a background job shown behind a modal waiting
 * window, export of every stored logo into a text file of byte lines, and tab and label upkeep for
 * the tool pages. The job path reloads printerData through LoadSetupItems before the port check.
 * The export then reads printerData.LogoItems and LogosType in index order.
 * UpdateSelectionVisibility relies on ApplyLabelStyle2 to restyle the two section labels after it
 * picks a tab, and ForceradioButtonDraw checks the option button whose Tag matches a number.
 */
namespace TelveBex
{
    using PrinterUpgrade;
    using TelveBex.Communication;
    using TelveBex.Models;
    using TelveBex.Models.ToolsItems;
    using TelveBex.Tools;
    using TelveBex.Views;
    using TelveBex.Windows;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;

    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Builds an ExportWorkHandler carrying readLength and this window, then runs
        /// handler.DoWork on a BackgroundWorker only when commPortSettings exists and reports
        /// IsValid; otherwise it logs and shows a warning instead.
        /// </summary>
        private void StartBackgroundPrint(int readLength)
        {
            System.ComponentModel.BackgroundWorker worker = default(System.ComponentModel.BackgroundWorker);
            MainWindow.ExportWorkHandler handler = default(MainWindow.ExportWorkHandler);
            {
                handler = new MainWindow.ExportWorkHandler();
                handler.ReadLength = readLength;
                handler.Owner = this;
                // Refreshes printerData before any port check, so it is reloaded even when the job
                // is then refused.
                LoadSetupItems(ref printerData);
            }

            worker = new System.ComponentModel.BackgroundWorker();
            handler.Waiter = new TelveBex.Windows.WaitingWindow();

            // The waiting window is owned by the application's main window, so it stays above it
            // while modal.
            handler.Waiter.Owner = System.Windows.Application.Current.MainWindow;

            if (commPortSettings != null)
            {
                if (commPortSettings.IsValid)
                {
                    worker.DoWork += new System.ComponentModel.DoWorkEventHandler(handler.DoWork);
                    worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(handler.OnWorkCompleted);
                    // The waiter is passed as the DoWork argument, and the work starts before
                    // ShowDialog, so the job runs while the modal window blocks this UI thread.
                    worker.RunWorkerAsync(handler.Waiter);

                    handler.Waiter.ShowDialog();
                    return;
                }
            }

            // Reached when commPortSettings is null or not valid; nothing is started and the
            // waiter is never shown.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, TelveBex.Tools.ConsoleManager.DecodeTextWide(689608283, 6, 12L));

            TelveBex.Windows.CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608277, 8, 8L), UiHelpers.DecodeString(null, 5, 1108682868), System.Windows.MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Asks for an export name, optionally switches on extendedMode and sets optionFlag, picks
        /// a target file, and writes one header block and a run of BuildDataString lines per logo
        /// in printerData.LogoItems.
        /// </summary>
        private void ExportLogosToFile()
        {
            bool extendedMode = default(bool);
            bool optionFlag = default(bool);
            string baseName = default(string);
            {
                extendedMode = false;
            }

            {
                optionFlag = true;
            }

            baseName = TelveBex.Tools.ConsoleManager.DecodeText(1057311292, 5, null);

            TelveBex.Windows.InputDialog dialog = default(TelveBex.Windows.InputDialog);
            {
                dialog = new TelveBex.Windows.InputDialog(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(5, 1734061009, null), TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553387950), TelveBex.Tools.ConsoleManager.DecodeText(1057311290, 3, null));
                dialog.ShowDialog();
            }

            string answer = dialog.Answer;
            // An empty answer cancels the export before any file dialog appears.
            if (answer.Length == 0)
            {
                return;
            }

            // Only this special answer leads to the two extra questions; any other non-empty
            // answer exports with extendedMode false and optionFlag true.
            if (answer == UiHelpers.LocalizedSetupText())
            {
                System.Windows.MessageBoxResult firstAnswer = TelveBex.Windows.CustomMessageBox.ShowYesNo(UiHelpers.DecodeString(null, 4, 1108681951), TelveBex.Tools.ConsoleManager.DecodeTextObject(1145125221, null, 8), System.Windows.MessageBoxImage.Question);

                if (firstAnswer == System.Windows.MessageBoxResult.Yes)
                {
                    extendedMode = true;
                    System.Windows.MessageBoxResult secondAnswer = TelveBex.Windows.CustomMessageBox.ShowYesNo(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 7, 1553388388), TelveBex.Tools.ConsoleManager.DecodeTextObject(1145125221, null, 8), System.Windows.MessageBoxImage.Question);

                    // The second answer decides optionFlag and adds one of two suffixes to
                    // baseName, so the default file name shows which variant was chosen.
                    if (secondAnswer == System.Windows.MessageBoxResult.Yes)
                    {
                        optionFlag = true;
                        baseName = string.Concat(baseName, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(1, 782116293, null, typeof(TelveBex.Views.UiToolsSelect)));
                    }
                    else
                    {
                        optionFlag = false;
                        baseName = string.Concat(baseName, TelveBex.Tools.ConsoleManager.DecodeText(1057315549, 3, null));
                    }
                }
            }

            string fileName = default(string);
            string extension = default(string);
            string filter = default(string);
            {
                fileName = TelveBex.Tools.ConsoleManager.DecodeText(1057311289, 0, null);
                extension = GenericConst.FILE_EXTENSION_C;
                filter = GenericConst.FILE_DESCRIPTION_C;
            }

            Microsoft.Win32.SaveFileDialog saveDialog = default(Microsoft.Win32.SaveFileDialog);
            {
                saveDialog = new Microsoft.Win32.SaveFileDialog();
                // The suggested name is a decoded prefix, then baseName, then a decoded suffix.
                saveDialog.FileName = string.Concat(UiHelpers.DecodeString(null, 6, 1108681812), baseName, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 3, 1553388446));
                saveDialog.DefaultExt = extension;
                saveDialog.Filter = filter;
                saveDialog.RestoreDirectory = true;
            }

            System.Nullable<bool> result = default(System.Nullable<bool>);
            {
                result = saveDialog.ShowDialog();
            }

            // Is the operation successful
            if (result != true)
            {
                return;
            }

            // The name is read back because the user may have changed it in the dialog.
            fileName = saveDialog.FileName;

            System.IO.StreamWriter writer = default(System.IO.StreamWriter);
            {
                writer = new System.IO.StreamWriter(fileName);
            }

            try
            {
            // Each logo is processed by its position, and that index is also the position passed
            // to GetLogosInfoFromLogoPosition.
            for (int index = 0; index < printerData.LogoItems.Length; index++)
            {
                System.Drawing.Bitmap bitmap = default(System.Drawing.Bitmap);
                {
                    bitmap = new System.Drawing.Bitmap((System.Drawing.Image)printerData.LogoItems[index].LogoImage);
                    // Working on a 24bpp copy leaves the stored LogoImage unchanged by the crop
                    // and dithering below.
                    GenericGraphicTools.ToFormat24bppRgb(ref bitmap);
                }

                byte[] data = null;
                TelveBex.Models.LogosInfo logosInfo = null;
                try
                {
                    // Any lookup failure is swallowed and treated like a missing entry, so the
                    // logo is still exported through the no-info path below.
                    logosInfo = printerData.LogosType.GetLogosInfoFromLogoPosition(index);
                }
                catch (System.Exception)
                {
                }

                if (logosInfo == null)
                {
                    data = GenericFunctions.GetBitmapBMPFile(bitmap, 1);
                }
                else
                {
                    // Cropping starts at the top-left corner, and the cropped size is what the
                    // header reports as width and height.
                    if (logosInfo.MaxImageSizeFixed)
                    {
                        GenericGraphicTools.Crop(ref bitmap, 0, 0, logosInfo.MaxImageSizeX, logosInfo.MaxImageSizeY, bitmap.PixelFormat);
                    }

                    // A one-bit printer gets Floyd-Steinberg dithered black and white data; every
                    // other depth takes the GetBitmapBMPFile path with argument 3.
                    if (logosInfo.NumBitColorSupported == 1)
                    {
                        GenericGraphicTools.ToBlackWhiteWithFloydSteimbergUnsafe(ref bitmap);

                        data = GenericFunctions.GetBitmapBMPFile(bitmap, 1);

                        // RST logos keep the dithered image but replace the BMP bytes with the RST
                        // byte array, so data.Length in the header follows the format that is
                        // written.
                        if (printerData.LogoItems[index].Type == TelveBex.Models.LogoItem.LogoType.RST)
                        {
                            data = GenericFunctions.BitmapToRstByteArray(bitmap);
                        }
                    }
                    else
                    {
                        data = GenericFunctions.GetBitmapBMPFile(bitmap, 3);
                    }
                }

                // Placeholders 0 to 5 are filled with the width, height, file name, logo id, logo
                // type and data byte count.
                string header = string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(0, 1734060841, null), new object[]
                {
                    bitmap.Width,
                    bitmap.Height,
                    printerData.LogoItems[index].Filename,
                    printerData.LogoItems[index].LogoId,
                    printerData.LogoItems[index].Type,
                    data.Length
                });

                // This opening line uses the same decoded text that baseName starts from.
                writer.WriteLine(TelveBex.Tools.ConsoleManager.DecodeText(1057311292, 5, null));
                writer.WriteLine(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(8, 1734061215, null));
                writer.WriteLine(header);
                writer.WriteLine(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(4, 1734061203, null));
                writer.WriteLine(TelveBex.Tools.ConsoleManager.DecodeText(1057311281, 8, null));
                writer.WriteLine(TelveBex.Tools.ConsoleManager.DecodeText(1057311291, 2, null));
                writer.WriteLine(TelveBex.Tools.ConsoleManager.DecodeText(1057311292, 5, null));

                // Extended mode doubles the bytes per output line. For 70 bytes, 16 per line gives
                // lines of 16, 16, 16, 16 and 6, while 32 per line gives 32, 32 and 6.
                int chunkSize = 16;
                if (extendedMode)
                {
                    chunkSize *= 2;
                }

                int offset = 0;
                while (offset < data.Length)
                {
                    byte[] chunk = default(byte[]);
                    {
                        // The last chunk is shortened to the bytes left, so no padding bytes are
                        // written.
                        int remaining = data.Length - offset;

                        if (remaining >= chunkSize)
                        {
                            chunk = new byte[chunkSize];
                        }
                        else
                        {
                            chunk = new byte[remaining];
                        }
                    }

                    System.Array.Copy(data, offset, chunk, 0, chunk.Length);

                    // Both export choices shape every data line, so all logos in one file share
                    // the same format.
                    string line = BuildDataString(chunk, extendedMode, optionFlag);

                    writer.WriteLine(line);

                    offset += chunk.Length;
                }

                // Writes the closing line of this logo's block before the next logo starts.
                writer.WriteLine(TelveBex.Tools.ConsoleManager.DecodeText(1057311281, 8, null));

                bitmap.Dispose();
            }

            }
            finally
            {
                // The file is closed after every logo is written, or when a write fails; the
                // confirmation follows only after a full write.
                writer.Close();
            }

            TelveBex.Windows.CustomMessageBox.ShowOK(TelveBex.Tools.ConsoleManager.DecodeTextWide(689609755, 3, 2L), TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(3, 782118728, null, typeof(TelveBex.Views.UIMainBHelp)), System.Windows.MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Sets each of InfoLabel and SectionLabelTwo to one resource style if it is the label
        /// passed in and to another style if not, so at most one of them carries the first style.
        /// </summary>
        private void ApplyLabelStyle2(System.Windows.Controls.Label label)
        {
            if (label == InfoLabel)
            {
                InfoLabel.Style = (System.Windows.Style)this.FindResource(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 0, 1553387985));
            }
            else
            {
                InfoLabel.Style = (System.Windows.Style)this.FindResource(UiHelpers.DecodeString(null, 5, 1108682318));
            }

            // Passing any label other than these two leaves both on their second styles.
            if (label == SectionLabelTwo)
            {
                SectionLabelTwo.Style = (System.Windows.Style)this.FindResource(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 6, 1553387991));
                return;
            }

            SectionLabelTwo.Style = (System.Windows.Style)this.FindResource(UiHelpers.DecodeString(null, 2, 1108682313));
        }

        /// <summary>
        /// Shows each section label only when its tab is visible and enabled, and selects the first
        /// such tab, checking TabItemTwo before TabItemEight.
        /// </summary>
        private void UpdateSelectionVisibility()
        {
            bool selected = default(bool);
            {
                selected = false;
            }

            // selected starts false, so a usable TabItemTwo is always selected and its label
            // styled here.
            if (TabItemTwo != null && TabItemTwo.Visibility == System.Windows.Visibility.Visible && TabItemTwo.IsEnabled)
            {
                InfoLabel.Visibility = System.Windows.Visibility.Visible;

                if (!selected)
                {
                    mainTabControl.SelectedItem = TabItemTwo;

                    ApplyLabelStyle2(InfoLabel);

                    selected = true;
                }
            }
            else
            {
                InfoLabel.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (TabItemEight != null && TabItemEight.Visibility == System.Windows.Visibility.Visible && TabItemEight.IsEnabled)
            {
                SectionLabelTwo.Visibility = System.Windows.Visibility.Visible;

                // TabItemEight is selected only when TabItemTwo was not usable.
                if (!selected)
                {
                    mainTabControl.SelectedItem = TabItemEight;

                    ApplyLabelStyle2(SectionLabelTwo);

                    selected = true;
                }

                return;
            }

            SectionLabelTwo.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Checks the first of the five option buttons whose Tag, read as an integer, equals iTag;
        /// if none match, no button changes. Each Tag must hold an integer string, or
        /// Convert.ToInt32 throws.
        /// </summary>
        public void ForceradioButtonDraw(int iTag)
        {
            if (System.Convert.ToInt32(importToolsButton.Tag.ToString()) == iTag)
            {
                importToolsButton.IsChecked = true;
                return;
            }

            if (System.Convert.ToInt32(toolsButton2.Tag.ToString()) == iTag)
            {
                toolsButton2.IsChecked = true;
                return;
            }

            if (System.Convert.ToInt32(toolsButton3.Tag.ToString()) == iTag)
            {
                toolsButton3.IsChecked = true;
                return;
            }

            if (System.Convert.ToInt32(toolsButton4.Tag.ToString()) == iTag)
            {
                toolsButton4.IsChecked = true;
                return;
            }

            if (System.Convert.ToInt32(toolsButton5.Tag.ToString()) == iTag)
            {
                toolsButton5.IsChecked = true;
            }
        }
    }
}
