/*
 * Handles the main window's tool buttons and font-list actions. A tool button selects the tab
 * whose numeric Tag matches its own, while import, delete and drag each find the active font list
 * by comparing the selected tab's Tag with each list's Tag. Import and delete edit the shared
 * printerData through AFontsDataInfo, then call RefreshPrinterState so the lists show the changed
 * font arrays. Reading the printer runs ReadHeaderStatusInBackground on a BackgroundWorker behind
 * a modal waiting window. InitializeAndReadFonts initialises the port and then reads the fonts
 * into the same printerData.
 */
namespace TelveBex
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using TelveBex.Communication;
	using TelveBex.Models;
	using TelveBex.Models.ToolsItems;
	using TelveBex.Properties;
	using TelveBex.Tools;
	using TelveBex.Views;
	using TelveBex.Windows;
	using Microsoft.Win32;
	using Custom.Tools;
	using System.Collections.Generic;
	using PrinterUpgrade;
	using XamlGeneratedNamespace;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : System.Windows.Window
	{
		private void OnToolsButtonMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only UIToolsButton senders are handled; any other sender returns without changing
			// buttons or tabs.
			UIToolsButton button = sender as UIToolsButton;
			if (button == null)
			{
				return;
			}

			// All three tool buttons are cleared and redrawn before the sender is checked, so
			// exactly one stays checked, as in a radio group.
			PrintDeviceButton.IsChecked = false;
			PrintDeviceButton.Refresh(true);
			HeadTestButton.IsChecked = false;
			HeadTestButton.Refresh(true);
			FlashResetButton.IsChecked = false;
			FlashResetButton.Refresh(true);

			button.IsChecked = true;
			button.Refresh(true);

			// The button's Tag and each tab's Tag must parse as integers, because Convert.ToInt32
			// throws on non-numeric text. If no tab matches, the checked button changes but the
			// selected tab stays as it was.
			int tabIndex = Convert.ToInt32(button.Tag.ToString());
			if (tabIndex == Convert.ToInt32(FirstFontsTab.Tag.ToString()))
			{
				MainTabs.SelectedItem = FirstFontsTab;
			}
			else if (tabIndex == Convert.ToInt32(SecondFontsTab.Tag.ToString()))
			{
				MainTabs.SelectedItem = SecondFontsTab;
			}
			else if (tabIndex == Convert.ToInt32(ThirdFontsTab.Tag.ToString()))
			{
				MainTabs.SelectedItem = ThirdFontsTab;
			}
		}

		private void OnImportFontsClick(object sender, RoutedEventArgs e)
		{
			AFontsDataInfo.AFontsType fontsType = AFontsDataInfo.AFontsType.NONE;
			UserControlListBoxFonts fontsList = null;
			TabItem selectedTab = (TabItem)MainTabs.SelectedItem;

			string filter = ConsoleManager.DecodeText(1057311281, 8, null);
			int count = 0;

			// Each branch picks the list, its font kind, its file-dialog filter and the current
			// length of its printerData array. A null array leaves count at 0.
			if (string.Compare((string)selectedTab.Tag, (string)FirstFontsList.Tag) == 0)
			{
				fontsList = FirstFontsList;
				fontsType = AFontsDataInfo.AFontsType.TTF_FILENAME;
				filter = SetDateTimeTag.DecodeString(null, 1, 40860656, null);
				if (printerData.AFontsData.AFontsTTFFilename != null)
				{
					count = printerData.AFontsData.AFontsTTFFilename.Length;
				}
			}
			else if (string.Compare((string)selectedTab.Tag, (string)SecondFontsList.Tag) == 0)
			{
				fontsList = SecondFontsList;
				fontsType = AFontsDataInfo.AFontsType.TTF_ID;
				filter = SetDateTimeTag.DecodeString(null, 3, 40860658, null);
				if (printerData.AFontsData.AFontsTTFID != null)
				{
					count = printerData.AFontsData.AFontsTTFID.Length;
				}
			}
			else if (string.Compare((string)selectedTab.Tag, (string)SoftFontIdList.Tag) == 0)
			{
				fontsList = SoftFontIdList;
				fontsType = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
				filter = GeneratedInternalTypeHelper.DecodeString(7, 1734061173, null);
				if (printerData.AFontsData.AFontsSoftFontID != null)
				{
					count = printerData.AFontsData.AFontsSoftFontID.Length;
				}
			}

			int selectedIndex = fontsList.GetSelectedIndex();

			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = filter;
			dialog.Multiselect = true;
			dialog.RestoreDirectory = true;

			// Cancelling the dialog returns before anything is inserted, so printerData is left
			// untouched.
			if (dialog.ShowDialog() != true)
			{
				return;
			}

			// The insert position is the selected row, or the end when nothing is selected or the
			// selection lies past the array. With count 5, selection 2 gives 2, no selection (-1)
			// gives 5, and selection 7 gives 5.
			int position = selectedIndex;
			if (position < 0)
			{
				position = count;
			}
			if (position > count)
			{
				position = count;
			}

			List<string> fileNames = new List<string>();
			foreach (string fileName in dialog.FileNames)
			{
				fileNames.Add(fileName);
			}

			// Sorting makes the inserted order follow the file names rather than the order in
			// which they were picked in the dialog.
			fileNames.Sort();
			AFontsDataInfo.AddListElement(ref printerData, fileNames.ToArray(), position, fontsType);
			// Refreshing with DTYPE_AFONTS redraws the font lists from the updated printerData.
			RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS);
		}

		private void OnDeleteFontClick(object sender, RoutedEventArgs e)
		{
			AFontsDataInfo.AFontsType fontsType = AFontsDataInfo.AFontsType.NONE;
			UserControlListBoxFonts fontsList = null;
			TabItem selectedTab = (TabItem)MainTabs.SelectedItem;

			int count = 0;

			if (string.Compare((string)selectedTab.Tag, (string)FirstFontsList.Tag) == 0)
			{
				fontsList = FirstFontsList;
				fontsType = AFontsDataInfo.AFontsType.TTF_FILENAME;
				if (printerData.AFontsData.AFontsTTFFilename != null)
				{
					count = printerData.AFontsData.AFontsTTFFilename.Length;
				}
			}
			else if (string.Compare((string)selectedTab.Tag, (string)SecondFontsList.Tag) == 0)
			{
				fontsList = SecondFontsList;
				fontsType = AFontsDataInfo.AFontsType.TTF_ID;
				if (printerData.AFontsData.AFontsTTFID != null)
				{
					count = printerData.AFontsData.AFontsTTFID.Length;
				}
			}
			else if (string.Compare((string)selectedTab.Tag, (string)SoftFontIdList.Tag) == 0)
			{
				fontsList = SoftFontIdList;
				fontsType = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
				if (printerData.AFontsData.AFontsSoftFontID != null)
				{
					count = printerData.AFontsData.AFontsSoftFontID.Length;
				}
			}

			// Without a selected row, nothing is removed and printerData stays as it was.
			int selectedIndex = fontsList.GetSelectedIndex();
			if (selectedIndex < 0 || selectedIndex > count)
			{
				return;
			}

			AFontsDataInfo.RemoveListElement(ref printerData, selectedIndex, fontsType);
			RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_AFONTS);
		}

		private void OnReadPrinterClick(object sender, RoutedEventArgs e)
		{
			DataRequestHandler handler = new DataRequestHandler();
			handler.Owner = this;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(2, 782118355, null, typeof(SoftFont)));

			// Reading needs valid port settings. Otherwise the user sees a warning and no worker
			// is started.
			if (commPortSettings == null || !commPortSettings.IsValid)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, ConsoleManager.DecodeTextWide(689608287, 2, 4L));
				CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608285, 0, 3L), UiHelpers.DecodeString(null, 2, 1108682867), MessageBoxImage.Exclamation);
				return;
			}

			// The worker receives the waiting window as its argument and, when it finishes, hands
			// off to handler.CompleteDataRequest.
			BackgroundWorker worker = new BackgroundWorker();
			handler.Waiter = new WaitingWindow();
			handler.Waiter.Owner = Application.Current.MainWindow;
			worker.DoWork += new DoWorkEventHandler(ReadHeaderStatusInBackground);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(handler.CompleteDataRequest);
			worker.RunWorkerAsync(handler.Waiter);
			// ShowDialog blocks until the window closes, so the worker must be started before this
			// call.
			handler.Waiter.ShowDialog();
		}

		/// <summary>
		/// Returns true only when both the port init and the font read finish without an exception.
		/// Every exception is logged and yields false.
		/// </summary>
		private bool InitializeAndReadFonts(CommLayer layer, ref CommPortSettings settings, WaitingWindow waitingWindow)
		{
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(BitSourceType.Entry)));

			bool result = false;
			try
			{
				WaitingWindow.SetWaitingWindowText(waitingWindow, SetDateTimeTag.DecodeLiteral(null, 5, 1553387522), ConsoleManager.DecodeText(1057311281, 8, null), ConsoleManager.DecodeText(1057311292, 5, null));
				// Init must run before the font read; if it throws, ReadAFonts is skipped and
				// result stays false.
				printerComm.PrnCom_Init(layer, ref printerData, ref settings);

				WaitingWindow.SetWaitingWindowText(waitingWindow, SetDateTimeTag.DecodeNameString(6, 782115579, null, typeof(SourceInfo)), ConsoleManager.DecodeTextObject(1145125206, null, 4), ConsoleManager.DecodeText(1057311281, 8, null));
				printerComm.PrnCom_ReadAFonts(layer, ref printerData, ref settings);

				result = true;
			}
			catch (PridaRixException ex)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
			}
			catch (PrinterSetException ex)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
			}
			catch (Exception ex)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
			}

			// The outcome is logged before it is returned to the caller.
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format(SetDateTimeTag.DecodeString(null, 4, 40858133, null), (object)result));
			return result;
		}

		private void OnFontListMouseMove(object sender, EventArgs e)
		{
			UserControlListBoxFonts fontsList = null;
			TabItem selectedTab = (TabItem)MainTabs.SelectedItem;

			if (string.Compare((string)selectedTab.Tag, (string)FirstFontsList.Tag) == 0)
			{
				fontsList = FirstFontsList;
			}
			else if (string.Compare((string)selectedTab.Tag, (string)SecondFontsList.Tag) == 0)
			{
				fontsList = SecondFontsList;
			}
			else if (string.Compare((string)selectedTab.Tag, (string)SoftFontIdList.Tag) == 0)
			{
				fontsList = SoftFontIdList;
			}

			ListBox listBox = (ListBox)sender;
			// Only a press on a list item starts a drag; empty space resets dragIndex to -1.
			object item = GetItemAtPoint(listBox, ((MouseEventArgs)e).GetPosition(listBox));
			if (item == null)
			{
				dragIndex = -1;
				return;
			}

			// dragIndex comes from the active font list, and that row is selected before the drag
			// starts.
			dragIndex = fontsList.GetDropPosition();
			listBox.SelectedIndex = dragIndex;
			// DoDragDrop runs synchronously until the drop finishes or is cancelled, moving the
			// item under the pointer.
			DragDrop.DoDragDrop(listBox, item, DragDropEffects.Move);

			// The drag is over, so a later drop from outside the list is not taken as a move.
			dragIndex = -1;
		}

		private class SourceInfo { }
	}
}
