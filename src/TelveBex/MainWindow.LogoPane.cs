/*
 * Manages the logo pane of the main window. A tools menu dispatches on each item's Tag to add,
 * delete, print, reorder or copy the selected logo, changing printerData and then redisplaying it
 * through RefreshPrinterState. UpdateLogoPreview picks a logo index and builds a bitmap. It either
 * hands that bitmap to a background worker when GridToggleButton is checked or shows it directly,
 * and the direct path ends in FitPreviewImage. FitPreviewImage sizes the image to the preview grid
 * or to its natural size, depending on FitToggleButton, and every resize of the preview reruns it.
 */
#region Using

using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;


using TelveBex.Models;
using TelveBex.Tools;
using TelveBex.Communication;
using TelveBex.Windows;

using Custom.Tools.APIProxy.Message;

#endregion
namespace TelveBex
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Methods

        #region Events

        private void OnPreviewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A null sender leaves the fit toggle unchanged, so a resize only recomputes the size
            // for the current mode.
            this.FitPreviewImage(null, null);
        }

        private void OnToolsMenuItemClick(object sender, System.EventArgs e)
        {
            // The cast expects routed event arguments whose Source is a MenuItem; any other source
            // throws here.
            MenuItem m = (MenuItem)((RoutedEventArgs)e).Source;
            // The print, reorder and copy branches each check this index against the logo count
            // before using it.
            int index = logoListBox.GetSelectedIndex();

            if ((string)m.Tag == "InsertLogo")
            {
                OnAddImageClick(null, null);
            } else if ((string)m.Tag == "DeleteLogo")
            {
                OnRemoveImageClick(null, null);
            } else if ((string)m.Tag == "PrintLogo")
            {
                if ((index >= 0) && (index <= printerData.LogoItems.Length))
                {
                    if (printerData.LogosType.supportPrintPreview)
                    {
                        // Printing runs only when the logo type reports preview-print support;
                        // otherwise the user gets an error box.
                        StartBackgroundPrint(index);
                    }
                    else
                    {
                        CustomMessageBox.ShowOK("This function is not supported by the printer.", "Error", MessageBoxImage.Hand);
                    }
                }
            } else if ((string)m.Tag == "MoveUp")
            {
                // Index 0 is excluded because the first logo cannot move higher; with three logos,
                // index 2 moves to 1.
                if ((index > 0) && (index < printerData.LogoItems.Length))
                {
                    LogoItem.MoveListElement(ref printerData, index, index - 1);
                    // Each move is followed by a refresh with the logos data type, so the list
                    // shows the new order.
                    RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
                }
            } else if ((string)m.Tag == "MoveDown")
            {
                // The upper bound excludes the last logo; with three logos, only index 0 or 1 can
                // move down.
                if ((index >= 0) && (index < printerData.LogoItems.Length - 1))
                {
                    LogoItem.MoveListElement(ref printerData, index, index + 1);
                    RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
                }
            } else if ((string)m.Tag == "MoveFirst")
            {
                if ((index > 0) && (index < printerData.LogoItems.Length))
                {
                    LogoItem.MoveListElement(ref printerData, index, 0);
                    RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
                }
            } else if ((string)m.Tag == "MoveLast")
            {
                if ((index >= 0) && (index < printerData.LogoItems.Length - 1))
                {
                    // The target is the last position, so a logo at index 0 of three ends at index
                    // 2.
                    LogoItem.MoveListElement(ref printerData, index, printerData.LogoItems.Length - 1);
                    RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
                }
            } else if ((string)m.DataContext == "CopyToClipboardLogo")
            {
                // Kopieren
                if ((index >= 0) && (index <= printerData.LogoItems.Length))
                {
                    LogoItem.CopyToClipboardElement(ref printerData, index);
                }
            }
        }

        private void OnPreviewToggleClick(object arg1, MouseButtonEventArgs arg2)
        {
            // Clicking the preview flips the grid mode and re-renders at once, so the new mode
            // takes effect without reselecting.
            GridToggleButton.IsChecked = !GridToggleButton.IsChecked;
            GridToggleButton.Refresh(true);

            UpdateLogoPreview(null, null);
        }

        private void UpdateLogoPreview(object sender, System.EventArgs e)
        {
            // The state object carries the owner window, the chosen index and the bitmap to
            // whichever path renders the preview.
            DragState state = new DragState();
            state.Owner = this;

            if (logoListBox.ListBoxSelectedValue == null)
            {
                PreviewImage.Source = null;
                ImagePreviewGrid.Visibility = Visibility.Hidden;
                return;
            }

            object selectedValue = logoListBox.ListBoxSelectedValue;
            // A drop position from a drag takes priority, then the selection, then 0; for example,
            // no drop (-1) with selection 2 gives 2, and both negative give 0.
            state.LogoPosition = logoListBox.GetDropPosition();

            if (state.LogoPosition < 0)
                state.LogoPosition = logoListBox.GetSelectedIndex();

            if (state.LogoPosition < 0)
                state.LogoPosition = 0;

            state.Info = null;
            // A new Bitmap is built from the stored logo image, so the preview works on its own
            // bitmap object.
            state.Picture = new System.Drawing.Bitmap((System.Drawing.Image)printerData.LogoItems[state.LogoPosition].LogoImage);

            if (selectedValue == null)
            {
                PreviewImage.Source = null;
                ImagePreviewGrid.Visibility = Visibility.Hidden;
                FitPreviewImage(null, null);
                return;
            }

            if (GridToggleButton.IsChecked)
            {
                DragWorkerState workerState = new DragWorkerState();
                workerState.Processor = state;
                workerState.BusyCursor = this.Cursor;

                // While the worker runs, the wait cursor is forced and the window is disabled; the
                // window's cursor from before this step is kept in workerState.BusyCursor.
                Mouse.OverrideCursor = Cursors.Wait;
                this.IsEnabled = false;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += state.ProcessLogoImage;
                // BackgroundWorker raises RunWorkerCompleted on the thread that started it, so the
                // completion handler runs on the UI thread.
                worker.RunWorkerCompleted += workerState.OnImageLoaded;
                worker.RunWorkerAsync();
            }
            else
            {
                // Without grid mode, the bitmap is converted and shown synchronously, then sized.
                PreviewImage.Source = GenericFunctions.ToBitmapSource(state.Picture);
                state.Picture.Dispose();
                ImagePreviewGrid.Visibility = Visibility.Visible;
                FitPreviewImage(null, null);
            }
        }

        private void FitPreviewImage(object sender, MouseButtonEventArgs e)
        {
            // Only a real click, which passes a sender, flips the fit toggle; internal calls pass
            // null and keep the current mode.
            if (sender != null)
            {
                FitToggleButton.IsChecked = !FitToggleButton.IsChecked;
                FitToggleButton.Refresh(true);
            }

            if (PreviewImage.Source != null)
            {
                ImagePreviewGrid.Visibility = Visibility.Visible;

                if (FitToggleButton.IsChecked)
                {
                    int width = 0;
                    int height = 0;
                    // A 10-pixel margin is taken from the grid's actual size.
                    int maxWidth = (int)ImagePreviewGrid.ActualWidth - 10;
                    int maxHeight = (int)ImagePreviewGrid.ActualHeight - 10;

                    // calculate zoom of current logo
                    double zoom = (double)PreviewImage.Source.Width / (double)PreviewImage.Source.Height;
                    // The two width-to-height ratios decide which side is bound; for a 400x100
                    // image (ratio 4) in a 300x200 area (ratio 1.5), the width is bound, giving
                    // 300x75.
                    double zoomRect = (double)maxWidth / (double)maxHeight;

                    if (zoom >= 1)
                    {
                        if (zoomRect < zoom)
                        {
                            width = maxWidth;
                            height = (int)(maxWidth / zoom);
                        }
                        else
                        {
                            height = maxHeight;
                            width = (int)(zoom * maxHeight);
                        }
                    }
                    else
                    {
                        // For a 100x400 image (ratio 0.25) in the same area, the height is bound,
                        // giving 50x200; small images are also enlarged to fill the bound side.
                        if (zoomRect > zoom)
                        {
                            height = maxHeight;
                            width = (int)(zoom * maxHeight);
                        }
                        else
                        {
                            width = maxWidth;
                            height = (int)(maxWidth / zoom);
                        }
                    }

                    PreviewImage.Width = width;
                    PreviewImage.Height = height;
                    PreviewImage.Stretch = Stretch.Uniform;
                }
                else
                {
                    // Natural size uses the Source's own width and height with no stretching.
                    PreviewImage.Width = PreviewImage.Source.Width;
                    PreviewImage.Height = PreviewImage.Source.Height;
                    PreviewImage.Stretch = Stretch.None;
                }
            }
            else
            {
                // Without a source, the grid is hidden and the image is collapsed to zero size.
                ImagePreviewGrid.Visibility = Visibility.Hidden;
                PreviewImage.Width = 0;
                PreviewImage.Height = 0;
            }
        }

        private static object GetItemAtPoint(ListBox sender, Point e)
        {
            object ret = null;

            //This gets the UI element
            UIElement ui = sender.InputHitTest(e) as UIElement;
            if (ui != null)
            {
                //This gets the data item of the element
                ret = sender.ItemContainerGenerator.ItemFromContainer(ui);
                // UnsetValue means the hit element is not an item container, so the loop climbs
                // the visual tree until it finds one, and reaching the list box itself yields
                // null.
                if (ret == DependencyProperty.UnsetValue)
                {
                    do
                    {
                        ui = VisualTreeHelper.GetParent(ui) as UIElement;

                        if (ui == sender)
                        {
                            return null;
                        }
                        else if (ui != null)
                        {
                            ret = sender.ItemContainerGenerator.ItemFromContainer(ui);
                        }
                    }
                    while (ret == DependencyProperty.UnsetValue);
                }
            }

            return ret;
        }

        #endregion

        #endregion
    }
}
