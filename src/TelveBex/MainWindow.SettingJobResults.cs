/*
 * Reports the outcome of background printer-setting jobs on the UI thread and, for one kind of
 * result, updates option buttons from the printer's feature bits. Each completion handler closes
 * its wait window first. It then checks e.Result by exact type: a PrinterSetException shows an
 * error box, a true bool shows a success box, and anything else ends quietly.
 * SettingsLoadContext's fields must be set before its worker starts, because OnDoWork passes them,
 * along with the owner's shared printer state, to ExecuteOptionalFeatureOnGenesys.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TelveBex.Tools;
using TelveBex.Windows;
using TelveBex.Models.ToolsItems;
using PrinterUpgrade;


namespace TelveBex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private sealed partial class ProcessWorker
        {
            public void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // Running on the UI thread
                ProcessWaitDialog.Close();
                object result = e.Result;

                if (result != null && result.GetType() == typeof(PrinterSetException))
                {
                    // Default text, replaced below by a prefix plus the exception's description
                    // when that description is non-empty.
                    string message = ConsoleManager.DecodeText(1057311281, 8, null);
                    var exception = (PrinterSetException)result;
                    if (exception.StrErrorDescription != null && exception.StrErrorDescription.Length > 0)
                    {
                        message = UiHelpers.DecodeString(null, 2, 1108684487) + exception.StrErrorDescription;
                    }
                    CustomMessageBox.ShowOK(UiHelpers.DecodeString(null, 7, 1108680775) + message, UiHelpers.DecodeString(null, 8, 1108682873), MessageBoxImage.Hand);
                    return;
                }

                if (result != null && result.GetType() == typeof(bool))
                {
                    if ((bool)result)
                    {
                        CustomMessageBox.ShowOK(BlackmarkAutosetTag.DecryptString(9L, 1070618615, 7, 1), BlackmarkAutosetTag.DecryptString(7L, 1070618219, 4, 14), MessageBoxImage.Asterisk);
                    }
                    return;
                }

                // Only a uint[] result with IsCancelled set goes on to update buttons; a null
                // result or any other type ends here.
                if (!IsCancelled || result == null || result.GetType() != typeof(uint[]))
                {
                    return;
                }

                // Index 0 serves tags whose first field is 1 and index 1 serves all others, so the
                // array needs two entries.
                var bitMasks = (uint[])result;
                foreach (var child in GenericFunctions.GetChildren(Owner.operationsPanel, true))
                {
                    if (child.GetType() != typeof(Button)) continue;
                    var button = (Button)child;
                    // Each Button here must carry a string Tag, which is also kept as the key for
                    // finding the button's note.
                    SourcePath = (string)button.Tag;
                    if (SourcePath.IndexOf(ConsoleManager.DecodeTextObject(1145120015, sender, 7)) != -1) continue;

                    // The tag must split into at least three integer fields, with empty pieces
                    // dropped; for fields 1, 4, 0, FirstValue is 1, SecondValue is 4 and Offset is
                    // 0.
                    SourcePaths = SourcePath.Split(new[] { ConsoleManager.DecodeTextWide(689607098, 0, 9L) }, StringSplitOptions.RemoveEmptyEntries);
                    FirstValue = (uint)Convert.ToInt32(SourcePaths[0]);
                    SecondValue = (uint)Convert.ToInt32(SourcePaths[1]);
                    Offset = (uint)Convert.ToInt32(SourcePaths[2]);
                    // IsSucceeded ends up true only when the third field is 1 and
                    // FeatureFlags.FlagEighteen is off.
                    IsSucceeded = Offset == 1;
                    if (FeatureFlags.FlagEighteen)
                    {
                        IsSucceeded = false;
                    }

                    // Buttons whose first two fields are both zero, and hidden buttons, keep their
                    // current state.
                    if (FirstValue == 0 && SecondValue == 0) continue;
                    if (button.Visibility != Visibility.Visible) continue;

                    // Example: FirstValue 1, SecondValue 4 and bitMasks[0] 6 give 4 & 6 = 4, so
                    // the button is disabled; with a mask of 3 the result is 0 and the button is
                    // enabled.
                    uint state = FirstValue == 1 ? SecondValue & bitMasks[0] : SecondValue & bitMasks[1];

                    // The note is the first TextBlock under the same border whose Tag matches the
                    // button's tag under a culture-aware comparison; if none matches, only the
                    // button changes.
                    TextBlock note = null;
                    foreach (var item in GenericFunctions.GetChildren(Owner.operationsPanel, true))
                    {
                        if (item.GetType() != typeof(TextBlock)) continue;
                        var tag = (string)((TextBlock)item).Tag;
                        if (tag == null || tag.CompareTo(SourcePath) != 0) continue;
                        note = (TextBlock)item;
                        break;
                    }

                    if (state != 0)
                    {
                        button.IsEnabled = false;
                        if (note != null)
                        {
                            note.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        button.IsEnabled = true;
                        if (note != null)
                        {
                            note.Visibility = Visibility.Collapsed;
                        }
                    }
                }

                CustomMessageBox.ShowOK(App.DecryptString(8, 'l', 0, 1812921329), BlackmarkAutosetTag.DecryptString(5L, 1070618218, 5, 2), MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Carries one job's parameters to the background thread; Owner supplies the shared
        /// communication layer, printer data and port settings.
        /// </summary>
        internal sealed class SettingsLoadContext
        {
            public uint Mode;
            public uint Offset;
            public uint Mask;
            public bool IsDryRun;
            /// <summary>
            /// Closed on completion; OnDoWork uses the worker argument instead, so that argument
            /// must be a WaitingWindow or null.
            /// </summary>
            public WaitingWindow WaitWindow;
            public MainWindow Owner;

            /// <summary>
            /// printerData and commPortSettings are passed by ref, so the call can change Owner's
            /// fields from the background thread; its return value becomes e.Result.
            /// </summary>
            public void OnDoWork(object sender, DoWorkEventArgs e)
            {
                // Run on background thread
                e.Result = Owner.ExecuteOptionalFeatureOnGenesys(Owner.commLayer, ref Owner.printerData, Mode, Offset, Mask, ref Owner.commPortSettings, IsDryRun, Owner, (WaitingWindow)e.Argument);
            }

            public void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // Running on the UI thread
                WaitWindow.Close();
                object result = e.Result;

                if (result != null && result.GetType() == typeof(PrinterSetException))
                {
                    string message = ConsoleManager.DecodeText(1057311294, 7, null);
                    var exception = (PrinterSetException)result;
                    if (exception.StrErrorDescription != null && exception.StrErrorDescription.Length > 0)
                    {
                        message = UiHelpers.DecodeString(null, 4, 1108684481) + exception.StrErrorDescription;
                    }
                    CustomMessageBox.ShowOK(UiHelpers.DecodeString(null, 3, 1108680771) + message, UiHelpers.DecodeString(null, 5, 1108682868), MessageBoxImage.Hand);
                    return;
                }

                // Unlike ProcessWorker, there is no uint[] case here; any non-bool result ends
                // without a message, and so does false.
                if (result == null || result.GetType() != typeof(bool))
                {
                    return;
                }

                if ((bool)result)
                {
                    CustomMessageBox.ShowOK(BlackmarkAutosetTag.DecryptString(12L, 1070618608, 0, 6), BlackmarkAutosetTag.DecryptString(9L, 1070618217, 6, 12), MessageBoxImage.Asterisk);
                }
            }
        }

        public enum ViewOperation : uint
        {
            SHOW = 0x00,
            HIDE = 0x01,
            DISABLE = 0x02,
        }

        private enum PrintPhase
        {
            Idle = 0,
            Running = 1,
            Done = 2,
        }
    }
}
