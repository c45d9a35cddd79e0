/*
 * Handles several main-window actions for printer setup. A blackmark right margin from the preview
 * is drawn in ScanView and stored in printer dots on the template entry picked in ElementSelector.
 * Two starters turn a semicolon-separated Tag into numbers and refuse to run unless
 * commPortSettings is present and valid. If it is, they hand a context object to a
 * BackgroundWorker and block the UI with a modal WaitingWindow. The three worker-side methods each
 * initialise printerComm, call one printer routine, and return either its result or the caught
 * exception as an object.
 */
using TelveBex.Communication;
using TelveBex.Events;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Windows;
using PrinterUpgrade;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using XamlGeneratedNamespace;

namespace TelveBex
{
  public partial class MainWindow : Window
  {
    /// <summary>
    /// A null DoubleMessage means there is no value to apply, so both the preview and the template
    /// stay unchanged.
    /// </summary>
    private void ApplyBlackmarkRightMargin(object sender, RoutedEventArgs e)
    {
      // Any other args type makes this cast throw InvalidCastException.
      GenericRoutedEventArgs args = (GenericRoutedEventArgs) e;
      if (!args.DoubleMessage.HasValue)
        return;
      this.ScanView.SetBlackmarkRightMargin(args.DoubleMessage, this.printerData.BlackmarkIntData.BackgroundImage);
      int selectedIndex = this.ElementSelector.SelectedIndex;
      // The selected index is used directly as the TemplateData index, so a selection of -1 or
      // past the end throws.
      BlackmarkValInfo rightPos = this.printerData.BlackmarkIntData.TemplateData[selectedIndex].BlackmarkRightPos;
      // The value is converted with the image's horizontal DPI and the current measure type, so it
      // stays in step with what the preview shows.
      rightPos.Value = new int?(MeasureTools.GetDotFromMeasure(args.DoubleMessage.Value, this.ScanView.CurrentImageDpiH, this.ScanView.CurrentMeasureType));
    }

    /// <summary>
    /// The sender's Tag must hold at least four integers, such as "0;0;5;1". That gives FirstValue
    /// 0, SecondValue 0, ThirdValue 5 and Offset 1, which sets IsSucceeded. Fewer parts throw
    /// IndexOutOfRangeException and non-numeric parts throw FormatException.
    /// </summary>
    private void StartWaitingOperation(object sender, RoutedEventArgs e)
    {
      MainWindow.ProcessWorker evaluationObject = new MainWindow.ProcessWorker();
      evaluationObject.Owner = this;
      evaluationObject.SourcePath = (string) ((FrameworkElement) sender).Tag;
      evaluationObject.SourcePaths = evaluationObject.SourcePath.Split(';');
      evaluationObject.FirstValue = (uint) Convert.ToInt32(evaluationObject.SourcePaths[0]);
      evaluationObject.SecondValue = (uint) Convert.ToInt32(evaluationObject.SourcePaths[1]);
      evaluationObject.ThirdValue = (uint) Convert.ToInt32(evaluationObject.SourcePaths[2]);
      evaluationObject.IsSucceeded = false;
      evaluationObject.Offset = (uint) Convert.ToInt32(evaluationObject.SourcePaths[3]);
      evaluationObject.IsSucceeded = evaluationObject.Offset == 1U;
      // FeatureFlags.FlagEighteen overrides the Tag flag and always forces IsSucceeded to false.
      if (FeatureFlags.FlagEighteen)
        evaluationObject.IsSucceeded = false;
      evaluationObject.IsCancelled = false;
      BackgroundWorker backgroundWorker = new BackgroundWorker();
      evaluationObject.ProcessWaitDialog = new WaitingWindow();
      ((Window) evaluationObject.ProcessWaitDialog).Owner = (Window) Application.Current.MainWindow;
      // The port is checked before the worker is wired up. On failure the created wait window is
      // never shown and no work starts.
      if (this.commPortSettings == null || !this.commPortSettings.IsValid)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608286, 3, 2L));
        CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608281, 4, 2L), UiHelpers.DecodeString(null, 8, 1108682873), MessageBoxImage.Exclamation);
        return;
      }
      // With "0;0;5;1" both leading values are zero, so IsCancelled becomes true and is passed to
      // the worker together with the other fields.
      if (evaluationObject.FirstValue == 0U && evaluationObject.SecondValue == 0U)
        evaluationObject.IsCancelled = true;
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, SetDateTimeTag.DecodeLiteral(null, 7, 1553388466));
      backgroundWorker.DoWork += new DoWorkEventHandler(evaluationObject.RunProcess);
      backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(evaluationObject.OnCompleted);
      // The wait window is the worker argument, so the background side can reach the dialog it
      // runs behind.
      backgroundWorker.RunWorkerAsync((object) evaluationObject.ProcessWaitDialog);
      // RunWorkerAsync must come first, because ShowDialog does not return until the window closes
      // and would otherwise block the start of the work.
      evaluationObject.ProcessWaitDialog.ShowDialog();
    }

    /// <summary>
    /// Toggles marked buttons only when the typed answer equals UiHelpers.LocalizedSetupText().
    /// </summary>
    private void UpdateButtonsAfterInput()
    {
      InputDialog inputDialog = new InputDialog(GeneratedInternalTypeHelper.DecodeString(2, 1734061014, null), SetDateTimeTag.DecodeLiteral(null, 1, 1553387950), ConsoleManager.DecodeText(1057311290, 3, null));
      inputDialog.ShowDialog();
      string answer = inputDialog.Answer;
      // An empty or different answer leaves every button as it is.
      if (answer.Length == 0 || answer != UiHelpers.LocalizedSetupText())
        return;
      // The enumerator is disposed in the finally block even if the walk throws.
      IEnumerator<Visual> enumerator = GenericFunctions.GetChildren(this.mainGrid, true).GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          Visual current = enumerator.Current;
          // Only visuals whose runtime type is exactly Button pass this check, so types derived
          // from Button are skipped.
          if (!(((object) current).GetType() != typeof (Button)))
          {
            Button button = current as Button;
            if (button != null)
            {
              string cellText;
              try
              {
                // A null Tag throws here and is treated as an empty string, so that button is
                // never toggled.
                cellText = button.Tag.ToString();
              }
              catch (Exception ex)
              {
                cellText = "";
              }
              if (cellText.IndexOf(ConsoleManager.DecodeTextObject(1145120009, null, 1)) != -1)
              {
                // Collapsed buttons are shown and enabled, and any other state, Hidden included,
                // is collapsed and disabled. A second correct entry therefore undoes the first.
                if (((UIElement) button).Visibility == Visibility.Collapsed)
                {
                  ((UIElement) button).Visibility = Visibility.Visible;
                  ((Control) button).IsEnabled = true;
                }
                else
                {
                  ((UIElement) button).Visibility = Visibility.Collapsed;
                  ((Control) button).IsEnabled = false;
                }
              }
            }
          }
        }
      }
      finally
      {
        enumerator?.Dispose();
      }
    }

    /// <summary>
    /// Runs on the worker side. The caught exception is returned as an object instead of being
    /// rethrown, so the caller must check the type of the result.
    /// </summary>
    private object ExecuteOptionalFeatureOnPrinter(CommLayer commLayer, ref PrinterData printerData, uint autosetBlackmarkLen, uint autosetMediaLen, uint autosetSpeed, ref CommPortSettings portSettings, bool showAutoconfigReportAndMediaParams, System.Windows.Window parent, WaitingWindow winWaiting)
    {
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Executing Thread");
      object obj = (object) false;
      try
      {
        WaitingWindow.SetWaitingWindowText(winWaiting, SetDateTimeTag.DecodeLiteral(null, 4, 1553387523), ConsoleManager.DecodeText(1057311289, 0, null), ConsoleManager.DecodeText(1057311293, 4, null));
        // Initialisation has to come first. printerData and portSettings are passed by ref, so any
        // values it sets are the ones handed to the feature call.
        this.printerComm.PrnCom_Init(commLayer, ref printerData, ref portSettings);
        WaitingWindow.SetWaitingWindowText(winWaiting, SetDateTimeTag.DecodeString(null, 8, 40860394, null), BlackmarkAutosetTag.DecryptString(3L, 1070617321, 3, 9), ConsoleManager.DecodeText(1057310128, 4, null));
        // The three autoset values and the report flag are passed through unchanged to
        // printerComm.
        obj = this.printerComm.ExecOptionalFeatureOnPrinter(commLayer, printerData, parent, winWaiting, autosetBlackmarkLen, autosetMediaLen, autosetSpeed, portSettings, showAutoconfigReportAndMediaParams);
      }
      catch (PridaRixException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, (Exception) ex);
        obj = (object) ex;
      }
      catch (PrinterSetException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, (Exception) ex);
        obj = (object) ex;
      }
      catch (Exception ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
        obj = (object) ex;
      }
      return obj;
    }

    /// <summary>
    /// The Tag holds at least four integers in the order mode, offset, mask and flag. For example,
    /// "2;16;255;1" gives Mode 2, Offset 16, Mask 255 and IsDryRun true, unless
    /// FeatureFlags.FlagEighteen forces it to false.
    /// </summary>
    private void StartSettingsWorker(string tag)
    {
      MainWindow.SettingsLoadContext evaluationObject = new MainWindow.SettingsLoadContext();
      evaluationObject.Owner = this;
      string[] strArray = tag.Split(';');
      evaluationObject.Mode = (uint) Convert.ToInt32(strArray[0]);
      evaluationObject.Offset = (uint) Convert.ToInt32(strArray[1]);
      evaluationObject.Mask = (uint) Convert.ToInt32(strArray[2]);
      evaluationObject.IsDryRun = false;
      uint num = (uint) Convert.ToInt32(strArray[3]);
      evaluationObject.IsDryRun = num == 1U;
      if (FeatureFlags.FlagEighteen)
        evaluationObject.IsDryRun = false;
      BackgroundWorker backgroundWorker = new BackgroundWorker();
      evaluationObject.WaitWindow = new WaitingWindow();
      ((Window) evaluationObject.WaitWindow).Owner = (Window) Application.Current.MainWindow;
      // Without valid port settings a message is shown and the worker is never started.
      if (this.commPortSettings == null || !this.commPortSettings.IsValid)
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608280, 5, 3L));
        CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689608282, 7, 9L), UiHelpers.DecodeString(null, 4, 1108682869), MessageBoxImage.Exclamation);
        return;
      }
      backgroundWorker.DoWork += new DoWorkEventHandler(evaluationObject.OnDoWork);
      backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(evaluationObject.OnCompleted);
      // As in StartWaitingOperation, the work is started before ShowDialog blocks, and the wait
      // window is passed as the worker argument.
      backgroundWorker.RunWorkerAsync((object) evaluationObject.WaitWindow);
      ((Window) evaluationObject.WaitWindow).ShowDialog();
    }

    /// <summary>
    /// Runs the refresh routine in the same init-then-call order as
    /// ExecuteOptionalFeatureOnPrinter, but without autoset lengths, speed or the report flag.
    /// </summary>
    private object RefreshOptionalFeatureOnPrinter(CommLayer commLayer, ref PrinterData printerData, ref CommPortSettings portSettings, System.Windows.Window parent, WaitingWindow winWaiting)
    {
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Executing Thread");
      object obj = (object) false;
      try
      {
        WaitingWindow.SetWaitingWindowText(winWaiting, SetDateTimeTag.DecodeLiteral(null, 1, 1553387526), ConsoleManager.DecodeText(1057311291, 2, null), ConsoleManager.DecodeText(1057311294, 7, null));
        // Initialisation may update printerData and portSettings through ref before the refresh
        // call reads them.
        this.printerComm.PrnCom_Init(commLayer, ref printerData, ref portSettings);
        WaitingWindow.SetWaitingWindowText(winWaiting, SetDateTimeTag.DecodeString(null, 2, 40860331, null), BlackmarkAutosetTag.DecryptString(13L, 1070617325, 7, 7), ConsoleManager.DecodeText(1057310132, 0, null));
        obj = this.printerComm.ExecRefreshOptionalFeatureOnPrinter(commLayer, printerData, parent, winWaiting, portSettings);
      }
      catch (PridaRixException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, (Exception) ex);
        obj = (object) ex;
      }
      catch (PrinterSetException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, (Exception) ex);
        obj = (object) ex;
      }
      catch (Exception ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
        obj = (object) ex;
      }
      return obj;
    }

    /// <summary>
    /// Follows the same sequence as ExecuteOptionalFeatureOnPrinter, with the same parameters, but
    /// ends in printerComm.ExecOptionalFeatureOnGenesys.
    /// </summary>
    private object ExecuteOptionalFeatureOnGenesys(CommLayer commLayer, ref PrinterData printerData, uint autosetBlackmarkLen, uint autosetMediaLen, uint autosetSpeed, ref CommPortSettings portSettings, bool showAutoconfigReportAndMediaParams, System.Windows.Window parent, WaitingWindow winWaiting)
    {
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Executing Thread");
      object obj = (object) false;
      try
      {
        WaitingWindow.SetWaitingWindowText(winWaiting, SetDateTimeTag.DecodeLiteral(null, 1, 1553387526), ConsoleManager.DecodeText(1057311293, 4, null), ConsoleManager.DecodeText(1057311294, 7, null));
        this.printerComm.PrnCom_Init(commLayer, ref printerData, ref portSettings);
        WaitingWindow.SetWaitingWindowText(winWaiting, SetDateTimeTag.DecodeString(null, 5, 40860391, null), BlackmarkAutosetTag.DecryptString(5L, 1070617314, 8, 1), ConsoleManager.DecodeText(1057310140, 8, null));
        // Returns the routine's own result. Any exception replaces it in the catch blocks below.
        obj = this.printerComm.ExecOptionalFeatureOnGenesys(commLayer, printerData, parent, winWaiting, autosetBlackmarkLen, autosetMediaLen, autosetSpeed, portSettings, showAutoconfigReportAndMediaParams);
      }
      catch (PridaRixException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, (Exception) ex);
        obj = (object) ex;
      }
      catch (PrinterSetException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, (Exception) ex);
        obj = (object) ex;
      }
      catch (Exception ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
        obj = (object) ex;
      }
      return obj;
    }
  }
}
