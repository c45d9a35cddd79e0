/*
 * Manages the main window's logo list, which is held in printerData.LogoItems. Logos are read from
 * the printer through printerComm, added from a file dialog or from dropped files and folders,
 * removed, moved, and edited for name, id and storage; a resize or modify action runs on a
 * background worker through LogoSelection. Each edit changes printerData through a static LogoItem
 * helper and then calls RefreshPrinterState with DTYPE_LOGOS to redraw the list. The drag handlers
 * share the dropIndex field: a value of -1 means the dragged data came from outside the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using System.IO;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Windows.Controls.Primitives;
using System.Resources;
using System.ComponentModel;
using System.Security;
using TelveBex;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using PrinterUpgrade;

namespace TelveBex
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Logos

		/// <summary>
		/// Handles the click on a logo tool button.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
		private void OnImageSizeClick(object sender, MouseButtonEventArgs e)
		{
			// ICLogoSelection carries everything the worker needs: the owner, the action read from
			// the sender's Tag, the selected index, an optional new size and the cursor to keep.
			LogoSelection ICLogoSelection = new LogoSelection();
			ICLogoSelection.Owner = this;
			ICLogoSelection.Element = null;
			// The Tag must hold an integer string, because Convert.ToInt32 throws FormatException
			// on any other text.
			ICLogoSelection.LogoPosition = Convert.ToInt32(((UserControl)sender).Tag.ToString());

			// Is Index in Range? Firstly - Range Check
			ICLogoSelection.SelectedIndex = logoListBox.GetSelectedIndex();

			if (ICLogoSelection.SelectedIndex < 0)
				return;

			if (ICLogoSelection.SelectedIndex > printerData.LogoItems.Length)
				return;

			// When the grid toggle is checked, its click handler is called with null arguments to
			// switch the preview back before the logo is changed.
			if (GridToggleButton.IsChecked == true)
			{
				OnPreviewToggleClick(null, null);
			}

			// Is Index in Range? Secondly for Buttonpress
			if (ICLogoSelection.SelectedIndex > printerData.LogoItems.Length)
				return;

			// Only position 5 opens the size dialog, which starts from the current width and
			// height. Cancelling returns before the cursor or hit testing is touched.
			if (ICLogoSelection.LogoPosition == 5)
			{
				Size ICLogo = new Size(printerData.LogoItems[ICLogoSelection.SelectedIndex].LogoImage.Width, printerData.LogoItems[ICLogoSelection.SelectedIndex].LogoImage.Height);

				SelNewImageSizeWindow ICImageResize = new SelNewImageSizeWindow("Resize image", ICLogo);

				Nullable<bool> ICResult = ICImageResize.ShowDialog();
				if (!ICResult.Value)
					return;

				ICLogoSelection.Element = ICImageResize.ImageSize;
			}

			// The window's cursor is stored before the wait cursor is forced for the whole
			// application.
			ICLogoSelection.BusyCursor = this.Cursor;
			Mouse.OverrideCursor = Cursors.Wait;

			// Input to the window stays blocked while the worker runs, and this method never
			// resets it or the cursor. DoWork runs on a pool thread, and RunWorkerCompleted comes
			// back on the UI thread that started the worker.
			this.IsHitTestVisible = false;

			BackgroundWorker ICWorker = new BackgroundWorker();
			ICWorker.DoWork += ICLogoSelection.ModifyLogoElement;
			ICWorker.RunWorkerCompleted += ICLogoSelection.OnLogoModified;
			ICWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Initializes the port and then downloads the logos, updating the waiting window text
		/// before each step. It returns true only when both calls finish without throwing. Every
		/// exception is logged and turned into false, so callers never see one. Both ref arguments
		/// may be replaced by the printerComm calls.
		/// </summary>
		private bool ConnectAndReadLogos(CommLayer CommLayer, ref PrinterData ICPrnDataObj, ref CommPortSettings ICPrnCPS, WaitingWindow ICWaitingWindow)
		{
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Start");

			bool ICResult = false;

			try
			{
				WaitingWindow.SetWaitingWindowText(ICWaitingWindow, "Connect to Printer, please wait ...", "(verify COM port settings and printer power)", "...");
				// If initialization throws, the logo download is skipped and the result stays
				// false.
				printerComm.PrnCom_Init(CommLayer, ref ICPrnDataObj, ref ICPrnCPS);

				WaitingWindow.SetWaitingWindowText(ICWaitingWindow, "Logo Download , please wait ...", "(verify COM port settings and printer power)", "...");
				printerComm.PrnCom_ReadLogos(CommLayer, ref ICPrnDataObj, ref ICPrnCPS, true);

				ICResult = true;
			}
			catch (PridaRixException ICComException)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ICComException);
			}
			catch (PrinterSetException ICPrinterSetException)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ICPrinterSetException);
			}
			catch (Exception ICException)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ICException);
			}

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, string.Format("End, Result = {0}", ICResult));

			return ICResult;
		}
		#endregion

		private void OnAddImageClick(object sender, RoutedEventArgs e)
		{
			int ICSelected = logoListBox.GetSelectedIndex();

			OpenFileDialog ICNewLogoOpenFileObj = new OpenFileDialog();

			ICNewLogoOpenFileObj.Filter = "All Files (*.*)|*.*|Image Files (*.bmp)|*.bmp";
			ICNewLogoOpenFileObj.Multiselect = true;
			ICNewLogoOpenFileObj.RestoreDirectory = true;

			Nullable<bool> ICOpenFileResult = ICNewLogoOpenFileObj.ShowDialog();

			if (!ICOpenFileResult.Value)
				return;

			// Is Index in Range? Otherwise append at the end
			if (ICSelected < 0)
				ICSelected = printerData.LogoItems.Length;

			// Clamps the insert position so that an empty selection appends at the end. For
			// example, with 3 logos and a selection of -1, the new files go in at index 3.
			if (ICSelected > printerData.LogoItems.Length)
				ICSelected = printerData.LogoItems.Length;

			List<string> ICStringLogosList = new List<string>();

			foreach (var FileName in ICNewLogoOpenFileObj.FileNames)
			{
				ICStringLogosList.Add(FileName);
			}

			// The files are sorted by the default string comparer, so picking b.bmp and a.bmp
			// inserts a.bmp first. The filter also allows files of any type.
			ICStringLogosList.Sort();

			LogoItem.AddListElement(ref printerData, ICStringLogosList.ToArray(), ICSelected);

			// UpdateImageLogoList
			RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
		}

		private void OnRemoveImageClick(object sender, RoutedEventArgs e)
		{
			// Is Index in Range? Firstly - Range Check
			int ICSelected = logoListBox.GetSelectedIndex();

			if (ICSelected < 0)
				return;

			if (ICSelected > printerData.LogoItems.Length)
				return;

			// Is Index in Range? Secondly for Buttonpress
			if (ICSelected > printerData.LogoItems.Length)
				return;

			// Refresh runs after the removal, and then the preview is fitted again because the
			// shown image may have changed.
			LogoItem.RemoveListElement(ref printerData, ICSelected);

			// UpdateImageLogoList
			RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);

			// Update UI
			FitPreviewImage(null, null);
		}

		/// <summary>
		/// Any mouse movement over an item starts a drag. dropIndex records the source position,
		/// and movement over empty space sets it to -1 and starts nothing.
		/// </summary>
		private void OnLogoListMouseMove(object sender, System.EventArgs e)
		{
			ListBox parent = (ListBox)sender;
			object data = GetItemAtPoint(parent, ((MouseEventArgs)e).GetPosition(parent));

			if (data != null)
			{
				dropIndex = logoListBox.GetDropPosition();
			}
			else
			{
				dropIndex = -1;
				return;
			}

			// Selects the dragged item so that the list shows which logo is moving.
			parent.SelectedIndex = dropIndex;

			// DoDragDrop blocks until the drop ends, so for an internal drag OnLogoListDrop runs
			// while this call is still pending and still sees dropIndex.
			DragDrop.DoDragDrop(parent, data, DragDropEffects.Move);

			// The drag is over, so a later drop from outside the list is not taken as a move.
			dropIndex = -1;
		}

		/// <summary>
		/// Treats a drop as external files when dropIndex is -1, and otherwise as a move from
		/// dropIndex to the drop position.
		/// </summary>
		private void OnLogoListDrop(object sender, System.EventArgs e)
		{
			int ICLogoDropIndex = logoListBox.GetDropPosition();

			if (dropIndex == -1)
			{
				List<string> ICLogos = new List<string>();

				string[] ICDroppedFiles = (string[])((DragEventArgs)e).Data.GetData(DataFormats.FileDrop, false);
				// Data that is not a file list gives null. It becomes an empty array, so nothing
				// is added.
				if (ICDroppedFiles == null)
					ICDroppedFiles = new string[0];

				foreach (string ICDroppedFileName in ICDroppedFiles)
				{
					// A folder is expanded only at its top level with Directory.GetFiles, and
					// every file in it is taken whatever its extension.
					if (Directory.Exists(ICDroppedFileName))
					{
						ICLogos.AddRange(Directory.GetFiles(ICDroppedFileName));
					}
					else
					{
						ICLogos.Add(ICDroppedFileName);
					}
				}

				ICLogos.Sort();

				LogoItem.AddListElement(ref printerData, ICLogos.ToArray(), ICLogoDropIndex);

				// UpdateLogoListbox
				RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
			}
			else if (dropIndex != ICLogoDropIndex)
			{
				// A drop at the item's own position skips this branch, so nothing moves or
				// redraws.
				LogoItem.MoveListElement(ref printerData, dropIndex, ICLogoDropIndex);

				// UpdateLogoListbox
				RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
			}

			// The reset keeps a later drop from outside the list from being taken as a move.
			dropIndex = -1;

			// Brings the window to the front, which matters when the files were dragged in from
			// another application.
			this.Activate();
		}

		private void OnEditImageInfoClick(object sender, EventArgs e)
		{
			if (printerData.ProtDataAvailable.ALogosDataAvailable == false)
				return;

			// Is Index in Range? Firstly - Range Check
			int ICSelected = logoListBox.GetSelectedIndex();

			if (ICSelected < 0)
				return;

			if (ICSelected > printerData.LogoItems.Length)
				return;

			// Collects the filenames and ids of every logo except the selected one, and passes
			// them to the dialog along with the storage and long-filename flags.
			List<string> ICLogoFilenameList = new List<string>();
			List<UInt64> ICLogoIDList = new List<UInt64>();

			for (int i = 0; i < printerData.LogoItems.Length; i++)
			{
				if (i == ICSelected)
					continue;
				ICLogoFilenameList.Add(printerData.LogoItems[i].Filename);
				ICLogoIDList.Add(printerData.LogoItems[i].LogoId);
			}


			Boolean ICExternalStorageAvailable = printerData.ProtDataAvailable.ExternalStorageAvailable;
			Boolean ICLongFilenameSupported = printerData.ProtDataAvailable.LongFilenameSupported;

			SetImageInformationsWindow ICSetImage = new SetImageInformationsWindow(printerData.LogoItems[ICSelected], ICLogoFilenameList.ToArray(), ICLogoIDList.ToArray(), ICExternalStorageAvailable, ICLongFilenameSupported);
			Nullable<bool> ICResult = ICSetImage.ShowDialog();

			if (!ICResult.Value)
				return;

			printerData.LogoItems[ICSelected].Filename = ICSetImage.ImageFilename;
			printerData.LogoItems[ICSelected].LogoId = ICSetImage.ImageID;

			// Storage is written back only when the printer reports external storage; otherwise
			// the logo keeps its current storage.
			if (ICExternalStorageAvailable)
				printerData.LogoItems[ICSelected].Storage = ICSetImage.ImageStorage;

			// UpdateImageLogoList
			RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
		}

		/// <summary>
		/// The Delete key removes the selected logo just like the remove button, but without
		/// refitting the preview. Every other key is ignored.
		/// </summary>
		private void OnLogoListKeyDown(object sender, System.EventArgs e)
		{
			if (((KeyEventArgs)e).Key != Key.Delete)
				return;

			// Is Index in Range? Firstly - Range Check
			int ICSelected = logoListBox.GetSelectedIndex();

			if (ICSelected < 0)
				return;

			if (ICSelected > printerData.LogoItems.Length)
				return;

			LogoItem.RemoveListElement(ref printerData, ICSelected);

			// UpdateImageLogoList
			RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
		}

	}
}
