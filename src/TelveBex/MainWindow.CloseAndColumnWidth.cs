/*
 * Decides whether the main window may close and switches the details column between a fixed width
 * and a content-sized width. The close prompt appears only while LogoGrid is visible, and the two
 * column handlers pass the width through the listColumnWidth field.
 */
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace TelveBex
{
	public partial class MainWindow : Window
	{
		private void ConfirmClose(object b, CancelEventArgs c)
		{
			try
			{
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
			if (b != null || c != null)
			{
				columnDefinition.Width = this.listColumnWidth;
				// MinWidth 50 keeps the restored column at least 50 units wide.
				columnDefinition.MinWidth = 50.0;
				return;
			}
			this.listColumnWidth = columnDefinition.Width;
		}

		private void SaveColumnWidth(object b, RoutedEventArgs c)
		{
			int column = SetDateTimeTag.GetGridRow<UIElement>(this.DetailsExpander, 825, 794);
			ColumnDefinition columnDefinition = this.LogoGrid.ColumnDefinitions[column];
			// The width is stored before it is replaced with Auto. Swapping these lines would save
			// Auto and lose the previous width.
			this.listColumnWidth = columnDefinition.Width;
			columnDefinition.Width = GridLength.Auto;
			columnDefinition.MinWidth = 0.0;
		}
	}
}
