/*
 * Asks the user for a licence code in a dialog, accepts only the one supported feature code, and
 * writes it to the printer through the holder's communication layer, logging and showing the
 * result. Two small helper classes show a warning with an error code and ask a yes/no question.
 * LicenseFlow reads Holder and writes Done, MessageNotifier reads ErrorCode, and
 * ConfirmationPrompt can only clear IsConfirmed. Each nested class calls
 * SetDateTimeTag.InitializeResolverHook once, in its static constructor, before first use.
 */
using System;
using System.Security;
using System.Windows;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using TelveBex.Windows;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {

        internal sealed partial class LicenseFlow
        {
            [SecuritySafeCritical]
            static LicenseFlow()
            {
                SetDateTimeTag.InitializeResolverHook();
            }

            public void RunPrintFlow()
            {
                string text = null;
                // The dialog accepts characters from the digit, lower-case and upper-case
                // dictionaries, joined in that order. Its length argument is the sum of three
                // ChecksumCalculator values.
                UserLicenseWindow userLicenseWindow = new UserLicenseWindow(string.Concat(CommFeaturesData.StrLicenseDictionaryNumbers, CommFeaturesData.StrLicenseDictionaryLowerChars, CommFeaturesData.StrLicenseDictionaryUpperChars), ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize + ChecksumCalculator.RetryCount, BlackmarkAutosetTag.DecryptString(9L, 1070616934, 7, 15), false);
                userLicenseWindow.ShowDialog();
                // DialogResult is a nullable bool. Only an explicit true keeps the entered code,
                // so cancelling or closing the window leaves text null.
                if (userLicenseWindow.DialogResult != null && userLicenseWindow.DialogResult.Value)
                {
                    text = userLicenseWindow.License;
                }
                // This log entry is written before the null check, so it appears whether or not a
                // code was entered.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 2, 1108681537) + ConsoleManager.DecodeTextWide(689607473, 1, 13L));
                if (text == null)
                {
                    return;
                }
                // The entered code is upper-cased and must then equal FEAT_AEROUPGRADE. Any other
                // code is rejected here, before the printer is contacted.
                if (string.Compare(text.ToUpper(), CommFeaturesData.FEAT_AEROUPGRADE) != 0)
                {
                    CustomMessageBox.ShowOK(UiHelpers.DecodeString(null, 5, 1108687337), SetDateTimeTag.DecodeString(null, 0, 40858954, null), MessageBoxImage.Hand);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 1, 1108687341));
                    return;
                }
                string error = ConsoleManager.DecodeText(1057311290, 3, null);
                // The call returns a bool or an exception object instead of throwing, and the two
                // branches below tell them apart by runtime type. error is passed by reference,
                // preset to a default text.
                object obj = CommFeaturesData.BurnWithDevCommunication(this.Holder.ComLayer, text, CommFeaturesData.FEAT_AEROUPGRADE, ref error);
                if (obj.GetType() == typeof(bool))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, GeneratedInternalTypeHelper.DecodeString(4, 1734062125, null));
                    this.Done = false;
                    return;
                }
                if (obj.GetType() != typeof(bool))
                {
                    // Any result that is not a bool is handled as a PrinterSetException. Its
                    // description is appended to both the log entry and the message box.
                    PrinterSetException ex = (PrinterSetException)obj;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 7, 40855177, null) + ex.StrErrorDescription);
                    CustomMessageBox.ShowOK(ConsoleManager.DecodeText(1057316853, 3, null) + ex.StrErrorDescription, SetDateTimeTag.DecodeString(null, 0, 40858954, null), MessageBoxImage.Hand);
                    return;
                }
            }
        }

        internal sealed class MessageNotifier
        {
            public PrinterComm.LicenseFlow Flow;

            public PrinterComm.CommLayerHolder Printer;

            public int ErrorCode;
            [SecuritySafeCritical]
            static MessageNotifier()
            {
                SetDateTimeTag.InitializeResolverHook();
            }

            public void ShowWarning()
            {
                // ErrorCode is inserted into the decoded format string before it is shown.
                string str = string.Format(SetDateTimeTag.DecodeNameString(2, 782121098, null, typeof(Cell)), this.ErrorCode);
                CustomMessageBox.ShowOK(str, SetDateTimeTag.DecodeLiteral(null, 2, 1553385937), MessageBoxImage.Exclamation);
            }
        }

        private sealed class ConfirmationPrompt
        {
            public PrinterComm.CommLayerHolder Printer;

            public bool IsConfirmed;
            [SecuritySafeCritical]
            static ConfirmationPrompt()
            {
                SetDateTimeTag.InitializeResolverHook();
            }

            public void AskConfirmation()
            {
                string messageContent = SetDateTimeTag.DecodeNameString(7, 782121125, null, typeof(WaitingWindow.WaitingTextState));
                MessageBoxResult messageBoxResult = CustomMessageBox.ShowYesNo(messageContent, SetDateTimeTag.DecodeString(null, 6, 40858956, null), MessageBoxImage.Question);
                // Only Yes returns early and leaves IsConfirmed as the caller set it. Any other
                // answer sets it false, so the field must be preset to true for a Yes to be
                // detectable.
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    return;
                }
                this.IsConfirmed = false;
            }
        }
    }
}
