/*
 * Asks for confirmation before the main window closes and toggles the details column between a
 * saved width and content size. ConfirmClose prompts only while LogoGrid is visible and turns the
 * answer into c.Cancel. SaveColumnWidth and ApplyColumnWidth share listColumnWidth, so a save must
 * run before a restore for the restore to mean anything.
 */
namespace TelveBex
{
    using TelveBex.Models;
    using TelveBex.Models.ToolsItems;
    using TelveBex.Tools;
    using TelveBex.Windows;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class MainWindow : Window
    {
        private void ConfirmClose(object b, CancelEventArgs c)
        {
            try
            {
                // A missing or hidden LogoGrid skips the prompt and leaves c.Cancel as earlier
                // handlers set it.
                if (this.LogoGrid == null || this.LogoGrid.Visibility != Visibility.Visible)
                {
                    return;
                }
                string caption = SetDateTimeTag.DecodeNameString(8, 782115444, null, typeof(PSWHeaderBin));
                MessageBoxResult YesNo = CustomMessageBox.ShowYesNo(ConsoleManager.DecodeTextWide(689606851, 6, 4L), caption, MessageBoxImage.Question);
                if (YesNo == MessageBoxResult.No)
                {
                    c.Cancel = true;
                }
                else
                {
                    // Any result other than No clears Cancel, which overrides a true set earlier
                    // in the closing chain.
                    c.Cancel = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ApplyColumnWidth(object b, RoutedEventArgs c)
        {
            int column = SetDateTimeTag.GetGridRow<UIElement>(this.DetailsExpander, 604, 639);
            ColumnDefinition columnDefinition = this.LogoGrid.ColumnDefinitions[column];
            // Passing null for both arguments makes this a snapshot call: it records the current
            // width instead of restoring it, and MinWidth stays unchanged.
            if (b != null || c != null)
            {
                columnDefinition.Width = this.listColumnWidth;
                columnDefinition.MinWidth = 50.0;
                return;
            }
            this.listColumnWidth = columnDefinition.Width;
        }

        private void SaveColumnWidth(object b, RoutedEventArgs c)
        {
            int column = SetDateTimeTag.GetGridRow<UIElement>(this.DetailsExpander, 825, 794);
            ColumnDefinition columnDefinition = this.LogoGrid.ColumnDefinitions[column];
            this.listColumnWidth = columnDefinition.Width;
            // Auto sizes the column to its content, and MinWidth 0 lets it shrink fully until
            // ApplyColumnWidth writes the saved width back with a floor of 50.
            columnDefinition.Width = GridLength.Auto;
            columnDefinition.MinWidth = 0.0;
        }
    }
}
