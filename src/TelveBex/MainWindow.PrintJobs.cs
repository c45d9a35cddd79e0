/*
 * Runs the main window's background printer jobs and reports how each one ended. Each nested class
 * holds the state one job needs, such as the wait dialog, the owning window and what to save or
 * load. Its DoWork handler runs on the BackgroundWorker thread. Its completed handler closes the
 * wait dialog, reads e.Result and shows a message box. Saving chooses serialized or binary output
 * from the file extension. Loading chooses module or upgrade parsing from the extension, then
 * shows the file's entries and copies them to the clipboard; the wait dialog must be assigned
 * before the job starts, because every completed handler closes it first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;

using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Windows;

namespace TelveBex
{
    public partial class MainWindow : Window
    {
        private sealed partial class ButtonContext
        {
            /// <summary>
            /// Expects e.Result to be a ReturnFunc. A false Return shows an error, with the
            /// returned message appended when there is one. A successful write-data result under
            /// ForceSetIDs shows a per-item setup report. Any other success shows a plain
            /// confirmation.
            /// </summary>
            public void OnPrintCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // The wait dialog is closed before any dialog opens, so it never stays up while
                // the outcome is shown.
                Waiter.Close();
                ReturnFunc returnFunc = e.Error == null ? (ReturnFunc)e.Result : null;

                if (returnFunc == null || !returnFunc.Return)
                {
                    string message = ConsoleManager.DecodeTextObject(1145118878, sender, 3);
                    // The extra detail is formatted in only when the job supplied a message, so a
                    // null Message yields the base text alone.
                    if (returnFunc != null && returnFunc.Message != null)
                    {
                        message = message + string.Format(global::PrinterUpgrade.UiHelpers.DecodeString(null, 7, 1108684101), returnFunc.Message);
                    }
                    CustomMessageBox.ShowOK(message,
                                    global::PrinterUpgrade.UiHelpers.DecodeString(null, 2, 1108682867),
                                    MessageBoxImage.Hand);
                    return;
                }

                // The detailed report needs all three: the command-line flag, a non-null payload,
                // and a payload whose exact runtime type is ResultWriteDataToPrinter, so a derived
                // type falls through to the plain confirmation.
                if (CommandLineVars.ForceSetIDs
                    && returnFunc.GenericObj != null
                    && returnFunc.GenericObj.GetType() == typeof(ResultWriteDataToPrinter))
                {
                    string text = ConsoleManager.DecodeText(1057311289, 0, null);
                    ResultWriteDataToPrinter result = (ResultWriteDataToPrinter)returnFunc.GenericObj;

                    // The fixed header parts are appended in a set order, then the setup title,
                    // and each setup item follows on its own segment.
                    text = text + global::PrinterUpgrade.UiHelpers.DecodeString(null, 1, 1108684484);
                    text = text + global::PrinterUpgrade.UiHelpers.DecodeString(null, 3, 1108684106);
                    text = text + global::PrinterUpgrade.UiHelpers.DecodeString(null, 6, 1108684483);
                    text = text + result.GetResultItemSetupTitle() + global::PrinterUpgrade.UiHelpers.DecodeString(null, 2, 1108684487);

                    // Each setup item adds its ToString text plus a separator, so an empty
                    // ItemsSetup leaves only the header and title.
                    foreach (ResultWriteDataToPrinter.ResultItemSetup item in result.ItemsSetup)
                    {
                        text = text + item.ToString() + global::PrinterUpgrade.UiHelpers.DecodeString(null, 8, 1108684493);
                    }

                    // A dedicated dialog is used so the OK button text can be replaced before it
                    // is shown modally.
                    var dialog = new global::PrinterUpgrade.MessageDialog2(text,
                                    global::PrinterUpgrade.UiHelpers.DecodeString(null, 4, 1108684049),
                                    ConsoleManager.DecodeTextObject(1145119092, null, 1));
                    dialog.OkButtonText = ConsoleManager.DecodeText(1057312118, 7, null);
                    dialog.ShowDialog();
                    return;
                }

                CustomMessageBox.ShowOK(global::PrinterUpgrade.UiHelpers.DecodeString(null, 1, 1108684052),
                                ConsoleManager.DecodeTextObject(1145119094, sender, 3),
                                MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Carries what a save job needs: which protocol data is present, the wait dialog to close,
        /// and the window whose printerData is written.
        /// </summary>
        private sealed class SaveContext
        {
            public ProtocollDataAvailable dataAvailable;
            public TelveBex.Windows.WaitingWindow waitingWindow;
            public MainWindow owner;

            /// <summary>
            /// e.Argument must be the target path. The extension includes its dot and is
            /// upper-cased before comparison, so "out.abc" and "OUT.ABC" both become ".ABC" and
            /// choose the same writer.
            /// </summary>
            public void OnWriteDoWork(object sender, DoWorkEventArgs e)
            {
                string filePath = (string)e.Argument;
                if (Path.GetExtension(filePath).ToUpper() == ConsoleManager.DecodeTextWide(689609147, 6, 13L))
                {
                    e.Result = owner.SavePrinterDataSerialized(filePath, owner.printerData, dataAvailable);
                }
                else
                {
                    // Every other extension, including a path with none (an empty extension), is
                    // written in binary form.
                    e.Result = owner.SavePrinterDataBinary(filePath, owner.printerData, dataAvailable);
                }
            }

            /// <summary>
            /// Both save writers return a bool, which decides between the success and failure
            /// message.
            /// </summary>
            public void OnWriteCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                waitingWindow.Close();
                bool success = (bool)e.Result;
                if (success)
                {
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057309300, 5, null),
                                    App.DecryptString(1, '¸', 4, 1812919809),
                                    MessageBoxImage.Asterisk);
                }
                else
                {
                    CustomMessageBox.ShowOK(global::PrinterUpgrade.UiHelpers.DecodeString(null, 4, 1108684001),
                                    global::PrinterUpgrade.UiHelpers.DecodeString(null, 2, 1108682867),
                                    MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Shared completion handler for jobs whose worker returns a bool; it closes its wait
        /// dialog, then shows success or failure.
        /// </summary>
        internal sealed class ResultNotifier
        {
            public TelveBex.Windows.WaitingWindow waitingWindow;

            public void OnNotifyCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                waitingWindow.Close();
                bool success = (bool)e.Result;
                if (success)
                {
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeTextWide(689609756, 4, 13L),
                                    SetDateTimeTag.DecodeNameString(4, 782118735, null, typeof(TelveBex.Views.UIToolsOpButtonRefresh.RefreshButtonState)),
                                    MessageBoxImage.Asterisk);
                }
                else
                {
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057309428, 0, null),
                                    global::PrinterUpgrade.UiHelpers.DecodeString(null, 8, 1108682873),
                                    MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Carries a load job's state; fileList gathers the entry lines the parser produces and is
        /// read back in the completed handler.
        /// </summary>
        private sealed class FileLoadWorker
        {
            public string filePath;
            public TelveBex.Windows.WaitingWindow waitingWindow;
            public List<string> fileList;
            public MainWindow owner;

            public void OnLoadDoWork(object sender, DoWorkEventArgs e)
            {
                // The argument is a List<object> whose first item is the path. It is stored on the
                // instance so the completed handler can show it in the listing.
                List<object> arguments = e.Argument as List<object>;
                filePath = (string)arguments[0];

                string extension = Path.GetExtension(filePath);
                // Lower-casing makes the extension checks ignore case.
                extension = extension.ToLower();

                bool isModuleFile = false;
                bool isUpgradeFile = false;
                // One extension marks a module file; either of two others marks an upgrade file;
                // anything else is unsupported.
                if (extension == SetDateTimeTag.DecodeString(null, 7, 40858844, null))
                {
                    isModuleFile = true;
                }
                else if (extension == ConsoleManager.DecodeText(1057311230, 2, null)
                    || extension == SetDateTimeTag.DecodeNameString(6, 782117424, null, typeof(PSWHeaderBin)))
                {
                    isUpgradeFile = true;
                }

                if (isModuleFile)
                {
                    // The owner's field holds a fresh object only while parsing and is cleared
                    // afterwards, so only the returned result and fileList survive the job.
                    owner.moduleData = new ModuleData();
                    e.Result = MainWindow.LoadModuleFromFile(filePath, ref owner.moduleData, ref fileList);
                    owner.moduleData = null;
                    return;
                }

                if (isUpgradeFile)
                {
                    owner.pswFile = new PSWFile();
                    e.Result = MainWindow.LoadUpgradeFromFile(filePath, ref owner.pswFile, ref fileList, true);
                    owner.pswFile = null;
                    return;
                }

                // A null result tells the completed handler the extension was not recognized.
                e.Result = null;
            }

            /// <summary>
            /// Checks e.Result in order: null means an unsupported file, then a
            /// PrinterSetException, then a false bool. Any other result, including true, goes on to
            /// list the file's entries.
            /// </summary>
            public void OnLoadCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                waitingWindow.Close();

                if (e.Result == null)
                {
                    CustomMessageBox.ShowOK(SetDateTimeTag.DecodeNameString(1, 782118780, null, typeof(TelveBex.Models.UpgradeItems.UpgradeConfirmation)),
                                    global::PrinterUpgrade.UiHelpers.DecodeString(null, 7, 1108682870),
                                    MessageBoxImage.Hand);
                    owner.moduleData = null;
                    return;
                }

                // Exact type comparison: an exception of a derived type would not match here and
                // would reach the listing code instead.
                if (e.Result.GetType() == typeof(PrinterSetException))
                {
                    var error = (PrinterSetException)e.Result;
                    // A decryption failure gets its own message; every other error code shares one
                    // generic message.
                    if (error.CErrorCode == PrinterSetException.PrinterSetError.ERR_CRYPT)
                    {
                        CustomMessageBox.ShowOK(App.DecryptString(0, 'ò', 14, 1812919865),
                                        global::PrinterUpgrade.UiHelpers.DecodeString(null, 1, 1108682864),
                                        MessageBoxImage.Hand);
                    }
                    else
                    {
                        CustomMessageBox.ShowOK(App.DecryptString(4, 'm', 0, 1812919876),
                                        global::PrinterUpgrade.UiHelpers.DecodeString(null, 6, 1108682871),
                                        MessageBoxImage.Hand);
                    }
                    owner.moduleData = null;
                    return;
                }

                if (e.Result.GetType() == typeof(bool))
                {
                    bool success = (bool)e.Result;
                    // Only false stops here; true falls through to the listing.
                    if (!success)
                    {
                        CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057309386, 1, null),
                                        global::PrinterUpgrade.UiHelpers.DecodeString(null, 5, 1108682868),
                                        MessageBoxImage.Hand);
                        owner.moduleData = null;
                        return;
                    }
                }

                // The text starts with a header holding the file path, and each entry in fileList
                // is then appended after a separator.
                string text = global::PrinterUpgrade.UiHelpers.DecodeString(null, 8, 1108683944)
                    + filePath
                    + XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(1, 1734060182, null);

                for (int index = 0; index < fileList.Count; index++)
                {
                    string line = fileList[index];
                    // Separator marker lines are swapped for display strings. CompareTo is
                    // culture-sensitive, and zero means equal.
                    if (line.CompareTo(GenericConst.SEP_ASTER) == 0)
                    {
                        line = App.DecryptString(6, 'A', 2, 1812919893);
                    }
                    else if (line.CompareTo(GenericConst.SEP_LINES) == 0)
                    {
                        line = SetDateTimeTag.DecodeString(null, 5, 40857943, null);
                    }
                    text = text + global::PrinterUpgrade.UiHelpers.DecodeString(null, 7, 1108684482) + line;
                }

                // The same text is put on the clipboard and shown in the message box, so the user
                // can paste the full listing.
                Clipboard.SetText(text);
                CustomMessageBox.ShowOK(text,
                                SetDateTimeTag.DecodeNameString(4, 782118802, null, typeof(MainWindow)),
                                MessageBoxImage.Asterisk);
            }
        }

        private sealed partial class LoadContext
        {
            /// <summary>
            /// Flags for which kind of file a load produced, plus the wait dialog, the collected
            /// entry names and the owning window.
            /// </summary>
            public bool ModuleLoaded;
            public bool UpgradeLoaded;
            public TelveBex.Windows.WaitingWindow WaitDialog;
            public List<string> ItemNames;
            public MainWindow Owner;
        }
    }
}
