/*
 * Completion handlers for the main window's background jobs. Each small class holds the main
 * window and usually its waiting window, and its method is attached to a BackgroundWorker so it
 * runs once the job has ended. The handlers read the job's result from e.Result, which is a
 * boolean or a bitmap. On success they show the font list or the character editor and enable the
 * grid and the buttons. On failure they tear those down and disable them. Each closes the waiting
 * window before showing a message box, and most of them log the boolean outcome.
 */
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using PrinterUpgrade;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using XamlGeneratedNamespace;

namespace TelveBex
{
    public partial class MainWindow
    {
        internal sealed partial class DragWorkerState
        {
            /// <summary>
            /// Runs when the image-loading job ends: a non-null result is taken to be a
            /// System.Drawing.Bitmap and is shown in the preview, and a null result clears and
            /// hides the preview.
            /// </summary>
            public void OnImageLoaded(object sender, RunWorkerCompletedEventArgs e)
            {
                // Only null selects the hidden branch, so an empty bitmap still makes the preview
                // grid visible.
                if (e.Result != null)
                {
                    Processor.Owner.PreviewImage.Source = GenericFunctions.ToBitmapSource((System.Drawing.Bitmap)e.Result);
                    ((System.Drawing.Bitmap)e.Result).Dispose();
                    Processor.Owner.ImagePreviewGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    Processor.Owner.PreviewImage.Source = null;
                    Processor.Owner.ImagePreviewGrid.Visibility = Visibility.Hidden;
                }

                // Runs whichever branch was taken: the cursor override is set to BusyCursor and
                // hit testing on the owner window is switched back on.
                Mouse.OverrideCursor = BusyCursor;
                Processor.Owner.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Runs the logo preview print on a worker thread and reports to the user whether it
        /// worked.
        /// </summary>
        internal sealed class ExportWorkHandler
        {
            public WaitingWindow Waiter;
            public MainWindow Owner;
            /// <summary>
            /// Passed unchanged to PrintPreviewLogo as its length argument.
            /// </summary>
            public int ReadLength;

            /// <summary>
            /// The WaitingWindow is not read from the Waiter field here but comes in as the worker
            /// argument, so the caller must pass it to RunWorkerAsync.
            /// </summary>
            public void DoWork(object sender, DoWorkEventArgs e)
            {
                // printerData and commPortSettings are passed by ref, so anything PrintPreviewLogo
                // writes to them lands directly in the main window's fields.
                e.Result = Owner.PrintPreviewLogo(Owner.commLayer, ref Owner.printerData, ReadLength, ref Owner.commPortSettings, (WaitingWindow)e.Argument);
            }

            public void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // The waiter is closed before e.Result is read, so it goes away even if reading
                // the result throws because the job failed.
                Waiter.Close();
                bool result = (bool)e.Result;

                if (result)
                {
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057310368, 0, null), App.DecryptString(1, '¤', 2, 1812920406), MessageBoxImage.Asterisk);
                }
                else
                {
                    CustomMessageBox.ShowOK(UiHelpers.DecodeString(null, 7, 1108681136), UiHelpers.DecodeString(null, 8, 1108682873), MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Finishes loading font data: it builds and wires the font list window on success, and on
        /// failure it resets the editing state.
        /// </summary>
        private sealed class FontSetupHandler
        {
            public WaitingWindow Waiter;
            public MainWindow Owner;

            public void CompleteFontSetup(object sender, RunWorkerCompletedEventArgs e)
            {
                // The modified flag is cleared in both outcomes, because the grid content has just
                // been replaced or cleared.
                Owner.editableGridSetup.AlreadyModified = false;
                bool result = (bool)e.Result;

                if (result)
                {
                    Owner.editableGridSetup.IsEnabled = true;
                    Owner.editableGridSetup.DrawEverything();

                    // Only this handler hooks the draw-type callback; DeviceSetupHandler otherwise
                    // builds the same window without it.
                    Owner.editableGridSetup.SelectDrawTypeDelegateCallback = new UIEditableGrid.SelectDrawTypeDelegate(Owner.SelecDrawTypeDelegateCallbackfn);
                    Owner.fontListWindow = new FontList();
                    Owner.fontListWindow.SelectFontDelegateCallback = new FontList.SelectFontDelegate(Owner.SelectFontDelegateCallbackfn);
                    Owner.fontListWindow.SelectCharDelegateCallback = new FontList.SelectCharDelegate(Owner.SelectCharDelegateCallbackfn);
                    Owner.fontListWindow.UpdateCompleteTableBitmapDelegateCallback = new FontList.UpdateCompleteTableBitmapDelegate(Owner.UpdateCompleteTableBitmapDelegateCallbackfn);
                    Owner.fontListWindow.PrintFontDelegateCallback = new FontList.PrintFontDelegate(Owner.PrintFontDelegateCallbackfn);
                    // moduleFontData is dereferenced here, so a true result requires the job to
                    // have filled it.
                    Owner.fontListWindow.SetFontList(Owner.moduleFontData.GetFontsList(), Owner.moduleFontData.GetFontsInfo());

                    // The layout is recomputed before the new window is shown, and Owner is set
                    // only after Show.
                    Owner.OnLayoutUpdated(null, new EventArgs());
                    Owner.fontListWindow.Show();
                    Owner.fontListWindow.Owner = Owner;

                    Owner.resetButton.IsEnabled = true;
                    Owner.printButton.IsEnabled = true;
                    Owner.PositionWindow();

                    // The waiter is closed before the optional confirmation, which appears only
                    // while FeatureFlags.FlagEleven is true.
                    Waiter.Close();
                    if (FeatureFlags.FlagEleven)
                    {
                        CustomMessageBox.ShowOK(SetDateTimeTag.DecodeLiteral(null, 1, 1553390925), GeneratedInternalTypeHelper.DecodeString(7, 1734059856, null), MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    // Failure drops the loaded font data and closes and nulls both child windows
                    // when they exist, so a later success always starts from fresh windows.
                    Owner.moduleFontData = null;
                    Owner.editableGridSetup.IsEnabled = false;
                    Owner.editableGridSetup.ClearAll();

                    if (Owner.fontListWindow != null)
                    {
                        Owner.fontListWindow.Hide();
                        Owner.fontListWindow.Close();
                        Owner.fontListWindow = null;
                    }

                    if (Owner.cfnFont != null)
                    {
                        Owner.cfnFont.Hide();
                        Owner.cfnFont.Close();
                        Owner.cfnFont = null;
                    }

                    Owner.resetButton.IsEnabled = false;
                    Owner.printButton.IsEnabled = false;

                    Waiter.Close();
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689607326, 3, 7L), UiHelpers.DecodeString(null, 1, 1108682864), MessageBoxImage.Hand);
                }

                // Runs after both branches; string.Format inserts the boolean as True or False.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format(SetDateTimeTag.DecodeString(null, 5, 40858132, null), result));
            }
        }

        /// <summary>
        /// Finishes a job that prepares the character editor window and then restores the grid's
        /// draw mode.
        /// </summary>
        internal sealed class CellSetupHandler
        {
            /// <summary>
            /// Draw mode saved by the code that starts the job; it is written back to the grid once
            /// the job ends.
            /// </summary>
            public UIEditableGrid.DrawTypes DrawMode;
            public WaitingWindow Waiter;
            public MainWindow Owner;

            public void CompleteCellSetup(object sender, RunWorkerCompletedEventArgs e)
            {
                bool result = (bool)e.Result;

                if (result)
                {
                    // A new CfnFont is created from fontData on every success; the true flag is
                    // passed straight to SetFont.
                    Owner.cfnFont = new CfnFont();
                    Owner.cfnFont.SetFont(Owner.fontData, true);

                    Owner.OnLayoutUpdated(null, new EventArgs());
                    Owner.cfnFont.Show();
                    Owner.cfnFont.Owner = Owner;
                    Owner.PositionWindow();

                    Waiter.Close();
                    if (FeatureFlags.FlagEleven)
                    {
                        CustomMessageBox.ShowOK(SetDateTimeTag.DecodeLiteral(null, 8, 1553390916), GeneratedInternalTypeHelper.DecodeString(7, 1734059856, null), MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    // Failure touches neither the grid nor the buttons; it only closes the waiter
                    // and reports the error.
                    Waiter.Close();
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689610051, 0, 11L), UiHelpers.DecodeString(null, 3, 1108682866), MessageBoxImage.Hand);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format(SetDateTimeTag.DecodeString(null, 3, 40858130, null), result));

                // Runs after logging in both outcomes, so the grid always returns to the saved
                // draw mode.
                Owner.editableGridSetup.DrawType = DrawMode;
            }
        }

        /// <summary>
        /// Finishes setting up the device: success and failure follow FontSetupHandler step by
        /// step, except that no draw-type callback is attached to the grid.
        /// </summary>
        private sealed class DeviceSetupHandler
        {
            public WaitingWindow Waiter;
            public MainWindow Owner;

            public void CompleteDeviceSetup(object sender, RunWorkerCompletedEventArgs e)
            {
                Owner.editableGridSetup.AlreadyModified = false;
                bool result = (bool)e.Result;

                if (result)
                {
                    Owner.editableGridSetup.IsEnabled = true;
                    Owner.editableGridSetup.DrawEverything();

                    Owner.fontListWindow = new FontList();
                    Owner.fontListWindow.SelectFontDelegateCallback = new FontList.SelectFontDelegate(Owner.SelectFontDelegateCallbackfn);
                    Owner.fontListWindow.SelectCharDelegateCallback = new FontList.SelectCharDelegate(Owner.SelectCharDelegateCallbackfn);
                    Owner.fontListWindow.UpdateCompleteTableBitmapDelegateCallback = new FontList.UpdateCompleteTableBitmapDelegate(Owner.UpdateCompleteTableBitmapDelegateCallbackfn);
                    Owner.fontListWindow.PrintFontDelegateCallback = new FontList.PrintFontDelegate(Owner.PrintFontDelegateCallbackfn);
                    // As in the font setup, a true result requires moduleFontData to be non-null.
                    Owner.fontListWindow.SetFontList(Owner.moduleFontData.GetFontsList(), Owner.moduleFontData.GetFontsInfo());

                    Owner.OnLayoutUpdated(null, new EventArgs());
                    Owner.fontListWindow.Show();
                    Owner.fontListWindow.Owner = Owner;

                    Owner.resetButton.IsEnabled = true;
                    Owner.printButton.IsEnabled = true;
                    Owner.PositionWindow();

                    Waiter.Close();
                    if (FeatureFlags.FlagEleven)
                    {
                        CustomMessageBox.ShowOK(SetDateTimeTag.DecodeLiteral(null, 3, 1553390927), GeneratedInternalTypeHelper.DecodeString(7, 1734059856, null), MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    // Failure clears the grid, the child windows and the buttons exactly as a
                    // failed font setup does.
                    Owner.moduleFontData = null;
                    Owner.editableGridSetup.IsEnabled = false;
                    Owner.editableGridSetup.ClearAll();

                    if (Owner.fontListWindow != null)
                    {
                        Owner.fontListWindow.Hide();
                        Owner.fontListWindow.Close();
                        Owner.fontListWindow = null;
                    }

                    if (Owner.cfnFont != null)
                    {
                        Owner.cfnFont.Hide();
                        Owner.cfnFont.Close();
                        Owner.cfnFont = null;
                    }

                    Owner.resetButton.IsEnabled = false;
                    Owner.printButton.IsEnabled = false;

                    Waiter.Close();
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689610052, 7, 14L), UiHelpers.DecodeString(null, 0, 1108682865), MessageBoxImage.Hand);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format(SetDateTimeTag.DecodeString(null, 1, 40858128, null), result));
            }
        }

        /// <summary>
        /// Reports the outcome of a device check; it changes no window state and only informs the
        /// user and logs.
        /// </summary>
        private sealed class CheckResultHandler
        {
            public WaitingWindow Waiter;
            public MainWindow Owner;

            public void CompleteCheckResult(object sender, RunWorkerCompletedEventArgs e)
            {
                // Closing the waiter first means the message box is never left behind the waiting
                // window.
                Waiter.Close();
                bool result = (bool)e.Result;

                if (result)
                {
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057309299, 2, null), App.DecryptString(8, 'S', 10, 1812920497), MessageBoxImage.Asterisk);
                }
                else
                {
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057310498, 5, null), UiHelpers.DecodeString(null, 2, 1108682867), MessageBoxImage.Hand);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format(SetDateTimeTag.DecodeString(null, 4, 40858133, null), result));
            }
        }

        private sealed partial class DataRequestHandler
        {
            public WaitingWindow Waiter;
            public MainWindow Owner;

            /// <summary>
            /// Finishes a printer data request; on success it repositions the window and refreshes
            /// the printer state.
            /// </summary>
            public void CompleteDataRequest(object sender, RunWorkerCompletedEventArgs e)
            {
                bool result = (bool)e.Result;

                if (result)
                {
                    Owner.PositionWindow();
                    Waiter.Close();
                    if (FeatureFlags.FlagEleven)
                    {
                        CustomMessageBox.ShowOK(SetDateTimeTag.DecodeLiteral(null, 1, 1553390925), GeneratedInternalTypeHelper.DecodeString(2, 1734059861, null), MessageBoxImage.Asterisk);
                    }

                    // The refresh runs only on success and after the optional confirmation has
                    // been dismissed, and it is limited to the DTYPE_AFONTS data type.
                    Owner.RefreshPrinterState(Owner.printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS);
                }
                else
                {
                    // Failure only closes the waiter and shows the error; the printer state is not
                    // refreshed.
                    Waiter.Close();
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689610049, 2, 14L), UiHelpers.DecodeString(null, 1, 1108682864), MessageBoxImage.Hand);
                }

                // Logged for both outcomes, with the boolean inserted into the message.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format(SetDateTimeTag.DecodeString(null, 6, 40858135, null), result));
            }
        }
    }
}
