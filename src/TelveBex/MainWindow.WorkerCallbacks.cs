/*
 * Holds the callback objects that the main window's background workers run on the worker thread
 * and report back through on the UI thread. Loading chooses between a module file and an upgrade
 * package by the file's extension, then fills the component list and shows the matching panel, or
 * clears that state and tells the operator why it failed. The other helpers close the waiting
 * dialog and report how a status check, a printer upgrade or a logo load ended, apply a logo
 * change, or prepare a logo image for its slot. Each helper reads fields the window sets before
 * the worker starts and writes its results back into the owning window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using PrinterUpgrade;

namespace TelveBex
{
    public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector
    {
		private sealed partial class LoadContext
		{
			/// <summary>
			/// Runs on the worker thread and expects the argument to be a list whose first item is
			/// the file path. One extension sets ModuleLoaded and two others set UpgradeLoaded, all
			/// compared ignoring case. When neither flag is set, the result is null, which the
			/// completion handler reports as an error.
			/// </summary>
			public void LoadModuleAndUpgrade(object b, DoWorkEventArgs c)
			{
				List<object> arguments = c.Argument as List<object>;
				string fileName = (string)arguments[0];
				string extension = Path.GetExtension(fileName);
				if (string.Equals(extension, SetDateTimeTag.DecodeString(null, 5, 40858846, null), StringComparison.OrdinalIgnoreCase))
				{
					ModuleLoaded = true;
				}
				else if (string.Equals(extension, ConsoleManager.DecodeText(1057311227, 7, null), StringComparison.OrdinalIgnoreCase)
					|| string.Equals(extension, SetDateTimeTag.DecodeNameString(3, 782117429, null, typeof(PrinterUpgrade.PswUpgrader3.PortContext)), StringComparison.OrdinalIgnoreCase))
				{
					UpgradeLoaded = true;
				}

				// The module check comes first, so if both flags are set, only the module is
				// loaded.
				if (ModuleLoaded)
				{
					// A new object is created before each load so the loader fills it through the
					// ref argument, while ItemNames collects the component names for the list.
					Owner.moduleData = new ModuleData();
					c.Result = MainWindow.LoadModuleFromFile(fileName, ref Owner.moduleData, ref ItemNames);
					return;
				}
				if (UpgradeLoaded)
				{
					Owner.pswFile = new PSWFile();
					c.Result = MainWindow.LoadUpgradeFromFile(fileName, ref Owner.pswFile, ref ItemNames, true);
					return;
				}
				c.Result = null;
			}

			/// <summary>
			/// Expects a null, a PrinterSetException or a bool result; any other type returns once
			/// the dialog is closed, leaving the panels as they were.
			/// </summary>
			public void OnLoadCompleted(object b, RunWorkerCompletedEventArgs c)
			{
				Owner.UpdateControlStates();
				WaitDialog.Close();

				bool loaded = false;
				if (c.Result == null)
				{
					CustomMessageBox.ShowOK(SetDateTimeTag.DecodeNameString(5, 782118776, null, typeof(ClipboardFontTableCompleteData)), UiHelpers.DecodeString(null, 6, 1108682871), MessageBoxImage.Hand);
				}
				else if (c.Result.GetType() == typeof(PrinterSetException))
				{
					PrinterSetException exception = (PrinterSetException)c.Result;
					// A decryption error gets its own message, and every other error code shares
					// one.
					if (exception.CErrorCode == PrinterSetException.PrinterSetError.ERR_CRYPT)
					{
						CustomMessageBox.ShowOK(App.DecryptString(7, 'À', 15, 1812919870), UiHelpers.DecodeString(null, 7, 1108682870), MessageBoxImage.Hand);
					}
					else
					{
						CustomMessageBox.ShowOK(App.DecryptString(6, '\u0084', 5, 1812919878), UiHelpers.DecodeString(null, 3, 1108682866), MessageBoxImage.Hand);
					}
				}
				else if (c.Result.GetType() == typeof(bool))
				{
					if ((bool)c.Result)
					{
						loaded = true;
					}
					else
					{
						CustomMessageBox.ShowOK(App.DecryptString(1, '\u007F', 1, 1812919873), UiHelpers.DecodeString(null, 5, 1108682868), MessageBoxImage.Hand);
					}
				}
				else
				{
					return;
				}

				// On any failure moduleData is cleared and both panels are hidden and disabled, so
				// no panel stays usable without loaded data.
				if (!loaded)
				{
					Owner.moduleData = null;
					Owner.writeModuleButton.Visibility = Visibility.Collapsed;
					Owner.writeModuleButton.IsEnabled = false;
					Owner.upgradeButton.Visibility = Visibility.Collapsed;
					Owner.upgradeButton.IsEnabled = false;
					return;
				}

				// Names are appended after any items already in the list, then the list is shown
				// and the empty-list label hidden.
				ItemNames.ForEach(AddItemName);
				Owner.upgradeListBox.Visibility = Visibility.Visible;
				Owner.lblEmptyList.Visibility = Visibility.Hidden;
				if (FeatureFlags.FlagFour)
				{
					CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057310317, 3, null), App.DecryptString(5, 'ë', 15, 1812920749), MessageBoxImage.Asterisk);
				}

				// After a success exactly one panel is visible and enabled, and it takes keyboard
				// focus.
				if (ModuleLoaded)
				{
					Owner.writeModuleButton.Visibility = Visibility.Visible;
					Owner.writeModuleButton.IsEnabled = true;
					Keyboard.Focus(Owner.writeModuleButton);
					Owner.upgradeButton.Visibility = Visibility.Collapsed;
					Owner.upgradeButton.IsEnabled = false;
				}
				else if (UpgradeLoaded)
				{
					Owner.writeModuleButton.Visibility = Visibility.Collapsed;
					Owner.writeModuleButton.IsEnabled = false;
					Owner.upgradeButton.Visibility = Visibility.Visible;
					Owner.upgradeButton.IsEnabled = true;
					Keyboard.Focus(Owner.upgradeButton);
				}
			}

			private void AddItemName(string b)
			{
				Owner.upgradeListBox.Items.Add(b);
			}
		}

		private sealed class StatusChecker
		{
			public WaitingWindow WaitDialog;
			public MainWindow Owner;

			public void OnStatusCompleted(object b, RunWorkerCompletedEventArgs c)
			{
				WaitDialog.Close();
				// The result is unboxed straight to bool, so the worker must always set a bool; a
				// null result would throw here.
				bool success = (bool)c.Result;
				if (success)
				{
					CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689607278, 0, 13L), ConsoleManager.DecodeTextObject(1145119091, null, 6), MessageBoxImage.Asterisk);
				}
				else
				{
					CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057310264, 8, null), UiHelpers.DecodeString(null, 7, 1108682870), MessageBoxImage.Hand);
				}
			}
		}

		private sealed class TaskRunner
		{
			public WaitingWindow WaitDialog;
			public PSWComponents Components;
			public MainWindow Owner;

			public void ExecuteTask(object b, DoWorkEventArgs c)
			{
				// The waiting window arrives as the worker argument and is passed on to
				// UpgradePrinter; commPortSettings goes by ref, so any change UpgradePrinter makes
				// to it lands on the window.
				c.Result = Owner.UpgradePrinter(Owner.commLayer, Owner.pswFile, ref Owner.commPortSettings, (WaitingWindow)c.Argument, Components);
			}

			public void OnTaskCompleted(object b, RunWorkerCompletedEventArgs c)
			{
				WaitDialog.Close();
				// The icon defaults to Hand on failure and Asterisk on success unless the result
				// supplies one, and a fixed text stands in when Message is null.
				ReturnFunc result = (ReturnFunc)c.Result;
				if (!result.Return)
				{
					MessageBoxImage errorIcon = MessageBoxImage.Hand;
					if (result.MessageBoxImageIcon.HasValue)
					{
						errorIcon = result.MessageBoxImageIcon.Value;
					}
					if (result.Message != null)
					{
						CustomMessageBox.ShowOK(result.Message, UiHelpers.DecodeString(null, 4, 1108682869), errorIcon);
					}
					else
					{
						CustomMessageBox.ShowOK(SetDateTimeTag.DecodeString(null, 4, 40857697, null), UiHelpers.DecodeString(null, 5, 1108682868), errorIcon);
					}
					return;
				}

				MessageBoxImage infoIcon = MessageBoxImage.Asterisk;
				if (result.MessageBoxImageIcon.HasValue)
				{
					infoIcon = result.MessageBoxImageIcon.Value;
				}
				if (result.Message != null)
				{
					CustomMessageBox.ShowOK(result.Message, ConsoleManager.DecodeTextObject(1145119601, b, 4), infoIcon);
				}
				else
				{
					CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689607221, 1, 1L), ConsoleManager.DecodeTextObject(1145119600, null, 5), infoIcon);
				}
			}
		}

		private sealed class LogosLoader
		{
			public WaitingWindow WaitDialog;
			public MainWindow Owner;

			public void OnLogosLoaded(object b, RunWorkerCompletedEventArgs c)
			{
				// Logo state is refreshed before the result is checked, and the preview is
				// refitted whatever the outcome.
				Owner.RefreshPrinterState(Owner.printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
				WaitDialog.Close();
				bool success = (bool)c.Result;
				if (!success)
				{
					CustomMessageBox.ShowOK(BlackmarkAutosetTag.DecryptString(2L, 1070618366, 0, 14), UiHelpers.DecodeString(null, 0, 1108682865), MessageBoxImage.Hand);
				}
				else if (FeatureFlags.FlagFour)
				{
					CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057310230, 5, null), App.DecryptString(0, 'Ò', 8, 1812920806), MessageBoxImage.Asterisk);
				}
				Owner.FitPreviewImage(null, null);
			}
		}

		private sealed class LogoSelection
		{
			public Cursor BusyCursor;
			public object Element;
			public int LogoPosition;
			public int SelectedIndex;
			public MainWindow Owner;

			public void ModifyLogoElement(object b, DoWorkEventArgs c)
			{
				// Passes printerData by ref so the change is made on the window's own data.
				LogoItem.ModifyGrElement(LogoPosition, ref Owner.printerData, SelectedIndex, Element);
			}

			public void OnLogoModified(object b, RunWorkerCompletedEventArgs c)
			{
				Owner.RefreshPrinterState(Owner.printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_LOGOS);
				// Reselects the edited entry after the refresh, then restores the cursor saved in
				// BusyCursor and makes the window respond to input again.
				Owner.logoListBox.SetSelectedIndex(SelectedIndex);
				Mouse.OverrideCursor = BusyCursor;
				Owner.IsHitTestVisible = true;
			}
		}

		internal sealed class DragState
		{
			public int LogoPosition;
			public LogosInfo Info;
			public System.Drawing.Bitmap Picture;
			public MainWindow Owner;

			public void ProcessLogoImage(object b, DoWorkEventArgs c)
			{
				// A failed lookup is swallowed and leaves Info null, and then the picture is
				// returned unprocessed.
				try
				{
					Info = Owner.printerData.LogosType.GetLogosInfoFromLogoPosition(LogoPosition);
				}
				catch (Exception)
				{
				}
				if (Info != null)
				{
					if (Info.MaxImageSizeFixed)
					{
						// Crops from the top-left corner to MaxImageSizeX by MaxImageSizeY only
						// when the slot's size is fixed.
						GenericGraphicTools.Crop(ref Picture, 0, 0, Info.MaxImageSizeX, Info.MaxImageSizeY, Picture.PixelFormat);
					}
					if (Info.NumBitColorSupported == 1)
					{
						// Floyd–Steinberg dithering runs only for slots that support one bit per
						// pixel, after any crop.
						GenericGraphicTools.ToBlackWhiteWithFloydSteimbergUnsafe(ref Picture);
					}
				}
				c.Result = Picture;
			}
		}

		internal sealed partial class DragWorkerState
		{
			/// <summary>
			/// Holds the image processor and the cursor to restore, so both are available when the
			/// drag's worker finishes.
			/// </summary>
			public MainWindow.DragState Processor;
			public Cursor BusyCursor;
		}
	}
}
