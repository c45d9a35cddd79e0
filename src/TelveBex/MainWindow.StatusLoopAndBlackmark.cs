/*
 * Runs a background loop that polls the printer's general and extended status until startEvent is
 * signalled. Each result is passed to a reused PrintWaitContext, whose refresh methods run on the
 * UI thread through Dispatcher.Invoke. Between steps the loop spins on readiness predicates and
 * atomically resets the shared retryCount after each UI update, and it sets doneEvent on exit. The
 * same class also resets all blackmark templates and sends them to the printer, starts a blackmark
 * print on a BackgroundWorker behind a modal waiting window, reads a template picture, and stores
 * the slider's black/white threshold in the selected template.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Drawing.Printing;
using TelveBex.Windows;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Communication;
using PrinterUpgrade;

namespace TelveBex
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// This method is called for the Thread that refreshes the Printer Object.
		/// </summary>
		private void RunPrintSequence()
		{
			// One context serves every pass; its status fields are cleared at the top of each
			// pass.
			PrintWaitContext context = new PrintWaitContext();
			context.Owner = this;
			context.StatusBytes = null;
			// Minimum time in milliseconds between polling passes, used as the bound of the wait
			// loop below.
			context.ProgressValue = 250;

			while (true)
			{
				// Clearing first makes a skipped or failed fetch show as false in this pass
				// instead of reusing the last pass's result.
				context.GenStatus = null;
				context.ExtStatus = null;
				context.StatusBytes = null;

				try
				{
					// A 1 ms wait keeps this a quick check for a stop request, and breaking here
					// goes straight to doneEvent.Set.
					if (startEvent.WaitOne(1))
						break;
				}
				catch
				{ }

				// SpinUntil without a timeout blocks until the predicate returns true.
				SpinWait.SpinUntil(CheckHeadTestStatus);
				Dispatcher.Invoke(DispatcherPriority.Send, new Action(context.ReadRangeValue));
				// Reset with Interlocked because retryCount is touched from more than one thread.
				Interlocked.Exchange(ref retryCount, 0);

				try
				{
					if (startEvent.WaitOne(1))
						break;
				}
				catch
				{ }

				try
				{
					//refresh the general status if the Printer is available
					if (printerData.StatusInfoGeneric.StatusPorts.Available())
						context.StatusBytes = FetchGeneralStatus(commLayer, ref printerData, ref commPortSettings);

					try
					{
						if (startEvent.WaitOne(1))
							break;
					}
					catch
					{ }

					// If the port was not available, StatusBytes stays null and GenStatus is
					// reported as false.
					SpinWait.SpinUntil(IsRetryExhausted);

					//check if the load was ok
					if (context.StatusBytes != null)
						context.GenStatus = true;
					else
						context.GenStatus = false;

					Dispatcher.Invoke(DispatcherPriority.Send, new Action(context.RefreshGenStatus));
					Interlocked.Exchange(ref retryCount, 0);
				}
				catch
				{ }

				// Extended status is polled only when the printer defines extended status bytes;
				// zero skips this block entirely.
				if (printerData.StatusInfoExtended.NumBytesStatus != 0)
				{
					try
					{
						//refresh the extended status if the Printer is available
						if (printerData.StatusInfoExtended.StatusPorts.Available())
							context.StatusBytes = FetchExtendedStatus(commLayer, ref printerData, ref commPortSettings);

						try
						{
							if (startEvent.WaitOne(1))
								break;
						}
						catch
						{ }

						SpinWait.SpinUntil(CheckBaseResponseStatus);

						//check if the load was ok
						if (context.StatusBytes != null)
							context.ExtStatus = true;
						else
							context.ExtStatus = false;

						Dispatcher.Invoke(DispatcherPriority.Send, new Action(context.RefreshExtStatus));
						Interlocked.Exchange(ref retryCount, 0);
					}
					catch
					{ }
				}

				// Every pass ends with an UpdateStatusInfo on the UI thread, even when both
				// fetches failed.
				SpinWait.SpinUntil(IsTimeoutElapsed);
				Dispatcher.Invoke(DispatcherPriority.Send, new Action(context.UpdateStatusInfo));
				Interlocked.Exchange(ref retryCount, 0);

				// Waits in 25 ms sleeps until ProgressValue ms have passed. With 250 ms that is
				// about 10 iterations, so only counter 0 reaches the every-20th ReadRangeMax call
				// in a normal pass.
				DateTime startTime = DateTime.Now;
				int counter = 0;
				TimeSpan elapsed;
				do
				{
					if (counter % 20 == 0)
					{
						SpinWait.SpinUntil(IsFlashBusy);
						Dispatcher.Invoke(DispatcherPriority.Send, new Action(context.ReadRangeMax));
						Interlocked.Exchange(ref retryCount, 0);
					}

					// This break only leaves the wait loop; the check after the loop ends the
					// outer loop.
					if (startEvent.WaitOne(1))
						break;

					try
					{
						Thread.Sleep(25);
					}
					catch
					{ }

					counter++;
					elapsed = DateTime.Now.Subtract(startTime);
				}
				while (elapsed.TotalMilliseconds < context.ProgressValue);

				if (startEvent.WaitOne(1))
					break;
			}

			// Reached only through a break, so this signals that polling has fully stopped.
			doneEvent.Set();
		}

		/// <summary>
		/// Restores the default values of all Blackmark templates and sends them to the Printer
		/// </summary>
		private void ResetBlackmarkTemplates(object sender, RoutedEventArgs e)
		{
			// Templates are reset in place, then the whole blackmark block is sent in one refresh.
			for (int i = 0; i < printerData.BlackmarkIntData.TemplateData.Length; i++)
				printerData.BlackmarkIntData.TemplateData[i].SetDefault();

			RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_BMARKINT);
		}

		/// <summary>
		/// Show the Array for Blackmark
		/// </summary>
		private void OnBlackmarkSetupClick(object sender, RoutedEventArgs e)
		{
			BlackmarkPrintWorker setup = new BlackmarkPrintWorker();
			setup.Owner = this;
			setup.PrintMode = 0;

			// Without valid port settings no dialog is shown and no print is started.
			if ((commPortSettings == null) || !commPortSettings.IsValid)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608282, 7, 3L));

				//show error label
				CustomMessageBox.ShowOK(Properties.Resources.PrinterNotAvailable,
					Properties.Resources.Error, MessageBoxImage.Exclamation);
				return;
			}

			//create a new window and fill it with data, then show it
			ComboElementsWindow window = new ComboElementsWindow(Properties.Resources.BlackmarkScanDistancesHeader,
				GenericConst.Blackmark_ScanDistances, GenericConst.Blackmark_ScanDistances_def);
			window.ShowDialog();

			//check success and copy data if so
			if (window.DialogResult.HasValue)
			{
				if (window.DialogResult.Value)
				{
					// The dialog value is in millimetres and is converted to dots with the
					// horizontal dpi of the current scan image.
					setup.PrintMode = window.CurrentValue;
					setup.PrintMode = MeasureTools.GetDotFromMeasure(setup.PrintMode, ScanView.CurrentImageDpiH, MeasureTools.MeasuresType.MM);
					// The selected template index travels to the worker as CopyCount.
					setup.CopyCount = ElementSelector.SelectedIndex;

					BackgroundWorker printThread = new BackgroundWorker();
					setup.WaitDialog = new WaitingWindow();
					setup.WaitDialog.Owner = Application.Current.MainWindow;

					printThread.DoWork += new DoWorkEventHandler(setup.RunBlackmarkPrint);
					printThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(setup.OnBlackmarkCompleted);

					// The waiting window is passed as the worker argument so the background work
					// can update it while ShowDialog keeps it modal.
					printThread.RunWorkerAsync(setup.WaitDialog);

					setup.WaitDialog.ShowDialog();
				}
			}
		}

		/// <summary>
		/// This method is used to read a Blackmark Template from the printer
		/// </summary>
		private object ReadBlackmarkPicture(CommLayer comm, ref CommPortSettings commSettings, int index, int ddd, WaitingWindow win)
		{
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, Properties.Resources.BlackmarkReadTemplate);
			// Becomes true on success, or the PrinterSetException itself for parameter or command
			// errors, so a caller can tell a rejected request from other failures, which leave it
			// false.
			object result = (object)false;
			result = false;
			
			try
			{
				WaitingWindow.SetWaitingWindowText(win, Properties.Resources.BlackmarkReadTemplate +"\n" + "test_1", "test_2", "test3");

				// The comm layer is initialised before every read.
				printerComm.PrnCom_Init(comm, ref printerData, ref commSettings);

				//load template file
				WaitingWindow.SetWaitingWindowText(win, Properties.Resources.BlackmarkLoadingFile, UiHelpers.DecodeString(null, 2, 1108681800), "");

				printerComm.PrnCom_ReadBlackmarkIntPicture(comm, ref printerData, ref commSettings, index, ddd);

				result = true;
			}
			catch (PridaRixException exCmL)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, exCmL);
			}
			catch (PrinterSetException exPS)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, exPS);

				if ((exPS.CErrorCode == PrinterSetException.PrinterSetError.ERR_PRNERR_PARAMNOTOK) || (exPS.CErrorCode == PrinterSetException.PrinterSetError.ERR_PRNERR_COMMAND))
					result = exPS;
			}
			catch (Exception ex)
			{
				StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
			}

			// The log shows True, False or the exception text, depending on the outcome.
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, Properties.Resources.BlackmarkReadingFile + result.ToString() + Properties.Resources.File);

			return result;
		}

		/// <summary>
		/// Starts the calcuation of a new BlackmarkImage
		/// </summary>
		private void OnScanPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			//switch checkbox value
			ToolsButton.IsChecked = !ToolsButton.IsChecked;
			// The toggle is applied before the image check, so it changes even when no image is
			// loaded.
			ToolsButton.Refresh(true);

			//check if a image was loaded
			if ((ToolsButton != null) && (ScanView != null) && (ScanView.CurrentImage != null))
				ScanView.SetPictureBWThreshold((int)ThresholdSlider.Value, ToolsButton.IsChecked);

			// The threshold is saved to the selected template whether or not an image was
			// re-rendered.
			int index = ElementSelector.SelectedIndex;

			//save BWThreshold to current template
			if ((printerData.BlackmarkIntData != null) && (index >= 0))
				printerData.BlackmarkIntData.TemplateData[index].BWThreshold.Value = (int)ThresholdSlider.Value;
		}
	}
}
