/*
 * Handles the main window's printing, connection and file-loading actions. The print and
 * logo-preview helpers each set up communication through the shared printerComm, update the wait
 * dialog and send one job, turning any exception into a logged failure result. Window load and the
 * connect button both work on the shared commPortSettings field, and loading goes on only when
 * those settings are valid. After that it resets printer data and runs a printer reset on a
 * BackgroundWorker behind a modal wait dialog. Dropped or browsed files follow the same worker
 * pattern, and saved PrinterData can be read back with BinaryFormatter, limited by a binder to the
 * types a PrinterData holds.
 */
namespace TelveBex
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Runtime.Serialization;
  using System.Runtime.Serialization.Formatters.Binary;
  using System.Windows;
  using System.Windows.Controls;
  using System.ComponentModel;
  using TelveBex.Communication;
  using TelveBex.Models;
  using TelveBex.Models.StatusItems;
  using TelveBex.Windows;
  using TelveBex.Tools;
  using TelveBex.Views;
  using System.IO;
  using Microsoft.Win32;
  using PrinterUpgrade;

  /// <summary>
  /// MainWindow
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Return is true only when the write call finishes without throwing, and GenericObj then holds
    /// the ResultWriteDataToPrinter that ButtonContext.OnPrintCompleted can turn into a per-item
    /// report. PrinterData and CommPortSettings are passed by reference, so whatever PrnCom_Init
    /// assigns to them reaches the caller too.
    /// </summary>
    private ReturnFunc PrintPrinterData(CommLayer CommLayer, ref PrinterData PrinterData, ProtocollDataAvailable PDTagSelector, ref CommPortSettings CommPortSettings, WaitingWindow sWaitingStatusWindow)
    {
      ResultWriteDataToPrinter ret = null;
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "[BEGIN]");
      // Starts as a failure with the default message, so any exception leaves Return false, and
      // only a PrinterSetException can replace the message.
      ReturnFunc ret_f = new ReturnFunc(false, GenericConst.FALSE_CONST);
      // The body runs once, because the break after the catch blocks ends the loop whether or not
      // an exception was caught.
      while (true)
      {
        try
        {
          // WAITING WINDOW ENABLE
          WaitingWindow.SetWaitingWindowText(sWaitingStatusWindow, WaitingWindow.WaitingTextLANG.verify_paper_data_to_printer, GenericConst.PLEASE_WAIT,
            GenericConst.PLEASE_WAIT);

          // Initialization comes first, and the write below uses the same CommLayer and the
          // settings this call received by reference.
          printerComm.PrnCom_Init(CommLayer, ref PrinterData, ref CommPortSettings);

          WaitingWindow.SetWaitingWindowText(sWaitingStatusWindow, WaitingWindow.WaitingTextLANG.verify_paper_data_to_printer,
            LanguageResources.writing_printer_memory, WaitingWindow.WaitingTextLANG.reading_printer_memory);

          ret = printerComm.PrnCom_WriteDataToPrinter(
              CommLayer,
              PrinterData,
              PDTagSelector,
              CommPortSettings,
              true  // Mode
          );

          ret_f.Return = true;
          ret_f.GenericObj = ret;
        }
        catch (PridaRixException ex)
        {
          StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
        }
        catch (PrinterSetException ex)
        {
          StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);

          // One particular description is logged but not passed on, so the caller keeps the
          // default message for it. Any other description becomes the returned message.
          if (ex.StrErrorDescription != "Logos Innheten for stor")
          {
            ret_f.Message = ex.StrErrorDescription;
          }
        }
        catch (Exception ex)
        {
          StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
        }

        break;
      }
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, $"[END]\t{ret_f.Return}");

      return ret_f;
    }

    /// <summary>
    /// nItem is zero-based. The method returns true only if the preview was sent without an
    /// exception, and every exception is logged and swallowed.
    /// </summary>
    private bool PrintPreviewLogo(CommLayer CommLayer, ref PrinterData PrinterData, int nItem, ref CommPortSettings CommPortSettings, WaitingWindow sWaitingStatusWindow)
    {
      bool Retval = false;

      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "[BEGIN]");
      try
      {
        WaitingWindow.SetWaitingWindowText(sWaitingStatusWindow, WaitingWindow.WaitingTextLANG.formating_logo, GenericConst.PLEASE_WAIT,
          GenericConst.PLEASE_WAIT);

        printerComm.PrnCom_Init(CommLayer, ref PrinterData, ref CommPortSettings);
        // The label is one-based with two digits, so nItem 0 shows Logo 01 and nItem 11 shows Logo
        // 12.
        WaitingWindow.SetWaitingWindowText(sWaitingStatusWindow, WaitingWindow.WaitingTextLANG.formating_logo,
        $"Logo {(nItem + 1):00}", LanguageResources.sending_data);

        printerComm.PrnComPrintPreviewLogoToPrinter(CommLayer, PrinterData, nItem, CommPortSettings, true);
        Retval = true;
      }
      catch (PridaRixException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
      }
      catch (PrinterSetException ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
      }
      catch (Exception ex)
      {
        StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
      }
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, $"[END]\t{Retval}");

      return Retval;
    }

    /// <summary>
    /// OnWindowLoaded also calls this directly with null arguments, so sender and e must not be
    /// used here.
    /// </summary>
    private void OnConnectClick(object sender, RoutedEventArgs e)
    {
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "[BEGIN]");
      ComunicationWindow local_ComunicationWindow = new ComunicationWindow(commPortSettings);
      local_ComunicationWindow.ShowDialog();
      // A cancelled or closed dialog leaves commPortSettings unchanged.
      if (local_ComunicationWindow.DialogResult.HasValue)
      {
        if (local_ComunicationWindow.DialogResult.Value)
        {
          commPortSettings = local_ComunicationWindow.CurrentSettings;
          StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "CommPortSettings new settings");

          if (FeatureFlags.FlagFourteen && commPortSettings.IsGenesysUSBScanner)
          {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "IS_GENESYS_USB_SCANNER");
            OFScannerGenesysWindow local_OFScannerGenesysWindow = new OFScannerGenesysWindow();
            local_OFScannerGenesysWindow.ShowDialog();
            Nullable<bool> boolResult = local_OFScannerGenesysWindow.DialogResult;
            if (boolResult.HasValue)
            {
              if (boolResult.Value)
              {
                string RetString = local_OFScannerGenesysWindow.RetString;
                StartSettingsWorker(RetString);
              }
            }
            // The settings are cleared whether or not the scanner dialog was confirmed, so after
            // this path OnWindowLoaded finds no valid settings and stops.
            commPortSettings = null;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "END IS_GENESYS_USB_SCANNER");
          }
        }
      }
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "[END]");
    }

    private void OnWindowLoaded(object sender, RoutedEventArgs e)
    {
      SetupCompletionHandler local_SetupHandler = new SetupCompletionHandler();
      local_SetupHandler.Owner = this;
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "[BEGIN]");

      // Without valid settings the user is asked once. If the settings are still null or invalid
      // after that, the method returns without resetting data or starting the worker.
      if ((commPortSettings == null) || (!commPortSettings.IsValid))
      {
        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "CommPortSettings not valid");
        OnConnectClick(null, null);
        if ((commPortSettings == null) || (!commPortSettings.IsValid))
        {
          return;
        }
      }

      // All printer data and tab visibility are reset before the background job starts, so no data
      // from before the reset is shown while it runs.
      ResetPrinterData(ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING);
      UpdateTabVisibility(ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING);

      BackgroundWorker local_ResetPrinter = new BackgroundWorker();
      local_SetupHandler.Waiter = new WaitingWindow();
      local_SetupHandler.Waiter.Owner = Application.Current.MainWindow;

      local_ResetPrinter.DoWork += new DoWorkEventHandler(ResetPrinterInBackground);
      local_ResetPrinter.RunWorkerCompleted += new RunWorkerCompletedEventHandler(local_SetupHandler.OnPrinterSetupCompleted);
      // The wait dialog is handed to ResetPrinterInBackground as its argument. The worker is
      // started before ShowDialog because ShowDialog blocks this method until the dialog closes.
      local_ResetPrinter.RunWorkerAsync(local_SetupHandler.Waiter);
      local_SetupHandler.Waiter.ShowDialog();
    }

    private void OnFileDrop(object sender, DragEventArgs e)
    {
      // While the logo grid is visible, a drop is handled only on TabItemFour, where it goes to
      // LoadFileInBackground2. On other tabs it is ignored and never reaches the general loader
      // below.
      if (LogoGrid.Visibility == Visibility.Visible)
      {
        TabItem tab = mainTabControl.SelectedItem as TabItem;
        if (tab == TabItemFour)
        {
          String[] strings = (String[])e.Data.GetData(DataFormats.FileDrop);
          if (strings != null && strings.Length == 1)
          {
            String filename = strings[0];
            LoadFileInBackground2(filename);
          }
        }
        return;
      }

      String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
      // Only a single dropped file is loaded. Two or more files, or data that is not a file list,
      // do nothing.
      if (files != null && files.Length == 1)
      {
        String pathFileName = files[0];
        LoadFileInBackground(pathFileName);
      }
    }

    private void OnBrowseClick(object sender, RoutedEventArgs e)
    {
      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "[BEGIN]");
      OpenFileDialog local_LogoFilename = new OpenFileDialog();
      local_LogoFilename.DefaultExt = GenericConst.FILE_SL_EXTENSION;
      local_LogoFilename.Title = GenericConst.FILE_L_DESCRIPTION;
      local_LogoFilename.RestoreDirectory = true;
      Nullable<bool> local_RetBool = local_LogoFilename.ShowDialog();
      // Comparing the nullable result to true treats both a cancelled (false) result and a null
      // result as no file chosen.
      if (local_RetBool == true)
      {
        string sLogoFilename = local_LogoFilename.FileName;
        LoadFileInBackground(sLogoFilename);
      }
    }

    /// <summary>
    /// The worker receives the path as its argument, and FilePrintContext.OnUpgradeCompleted
    /// handles the outcome. ShowDialog keeps this method blocked until the wait dialog is closed.
    /// </summary>
    private void LoadFileInBackground(string sPathFilename)
    {
      FilePrintContext local_FileContext = new FilePrintContext();
      local_FileContext.Owner = this;
      // All printer data is cleared before the read, so nothing loaded earlier is kept alongside
      // the file's data.
      ResetPrinterData(ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING);
      UpdateTabVisibility(ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_EVERYTHING);

      BackgroundWorker local_OpenPrnFile = new BackgroundWorker();
      local_FileContext.Waiter = new WaitingWindow();
      local_FileContext.Waiter.Owner = Application.Current.MainWindow;
      // The wait dialog shows the file path while the file is read.
      WaitingWindow.SetWaitingWindowText(local_FileContext.Waiter, WaitingWindow.WaitingTextLANG.reading_printer_memory, GenericConst.PLEASE_WAIT, sPathFilename);

      local_OpenPrnFile.DoWork += new DoWorkEventHandler(ReadPrinterSettings);
      local_OpenPrnFile.RunWorkerCompleted += new RunWorkerCompletedEventHandler(local_FileContext.OnUpgradeCompleted);
      local_OpenPrnFile.RunWorkerAsync(sPathFilename);

      local_FileContext.Waiter.ShowDialog();
    }

    /// <summary>
    /// Returns true and sets PD only when the file deserializes to a PrinterData. On any failure PD
    /// is null and the method returns false.
    /// </summary>
    private bool TryLoadPrinterData(string filePathName, ref PrinterData PD)
    {
      bool retVal = false;
      object reVal = null;
      BinaryFormatter binaryFormatter = null;

      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "[BEGIN]");

      // PD is cleared first so that every failure path leaves the caller's reference null.
      PD = null;
      FileStream FStream = null;
      while (true)
      {
        try
        {
          FStream = new FileStream(filePathName, FileMode.Open, FileAccess.Read);
          binaryFormatter = new BinaryFormatter();
          binaryFormatter.Binder = new PrinterDataBinder();
          // The binder is consulted for each type name in the stream and rejects disallowed types
          // before any object of that type is built.
          reVal = binaryFormatter.Deserialize(FStream);
          // A file that holds some other allowed type fails this cast, and the
          // InvalidCastException lands in the general handler.
          PD = (PrinterData)reVal;
          retVal = true;
        }
        catch (SerializationException ex)
        {
          StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
          PD = null;
        }
        catch (Exception ex)
        {
          StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.InitialState, ex);
          PD = null;
        }
        finally
        {
          // The stream is closed after both success and failure. It stays null if opening the file
          // threw.
          if (FStream != null)
          {
            FStream.Close();
          }
        }
        break;
      } // while (true)

      StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, $"[END]\tIsSuccess {retVal}");

      return retVal;
    }

    /// <summary>
    /// Lets a settings file name only the types a saved PrinterData holds: the program's own
    /// types, bitmaps, primitive values and strings, and arrays, lists and nullables of them. Any
    /// other type stops the load before it is built.
    /// </summary>
    private sealed class PrinterDataBinder : SerializationBinder
    {
      /// <summary>
      /// The name is resolved with throwOnError set to true, so an unknown type throws instead of
      /// returning null. A known but disallowed type throws a SerializationException, which
      /// TryLoadPrinterData catches.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName)
      {
        Type type = Type.GetType(typeName + ", " + assemblyName, true);
        if (!IsPrinterDataType(type))
        {
          throw new SerializationException(typeName);
        }
        return type;
      }

      private static bool IsPrinterDataType(Type type)
      {
        if (type.IsArray)
        {
          // Arrays are judged by their element type, so Bitmap[] and int[][] pass while object[]
          // does not.
          return IsPrinterDataType(type.GetElementType());
        }
        if (type.IsGenericType)
        {
          Type definition = type.GetGenericTypeDefinition();
          // List<T> and Nullable<T> are the only generic types allowed, and every type argument
          // must pass as well. For example, List<string> and int? pass, while Dictionary<string,
          // int> fails, as does any other generic type, even one from the program's own assembly.
          return (definition == typeof(List<>) || definition == typeof(Nullable<>)) && type.GetGenericArguments().All(IsPrinterDataType);
        }
        // A type that is neither generic nor an array passes when it comes from the PrinterData
        // assembly or is Bitmap, a primitive, string or DateTime. decimal is not a primitive type,
        // so it is rejected.
        return type.Assembly == typeof(PrinterData).Assembly || type == typeof(Bitmap) || type.IsPrimitive || type == typeof(string) || type == typeof(DateTime);
      }
    }
 }
}
