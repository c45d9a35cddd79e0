/*
 * Dialogs of the optional-feature licence flows. The runners and hosts ask the user for a licence
 * key (null when the dialog is cancelled); the prompts ask the user to confirm the key before it is
 * reserved on the server, and answer Yes only when the user chooses Yes. None of them accepts a key
 * by itself: the server and printer checks in the flows still decide.
 */
using System.Windows;
using PrinterUpgrade;
using TelveBex.Windows;

namespace TelveBex
{
    public static partial class CommFeaturesData
    {
        // Shows the licence window; returns the entered key, or null when it is not confirmed with OK.
        private static string AskLicenseKey()
        {
            UserLicenseWindow licenseWindow = new UserLicenseWindow(string.Concat(StrLicenseDictionaryNumbers, StrLicenseDictionaryLowerChars, StrLicenseDictionaryUpperChars), ChecksumCalculator.CodeWidth + ChecksumCalculator.BufferSize + ChecksumCalculator.RetryCount, true);
            licenseWindow.ShowDialog();
            if (licenseWindow.DialogResult != null && licenseWindow.DialogResult.Value)
                return licenseWindow.License;
            return null;
        }

        // Asks the user to confirm the entered key.
        private static MessageBoxResult AskConfirmKey(string licenseKey)
        {
            string text = string.Empty; // hidden text, not in the source
            string caption = string.Empty; // hidden text, not in the source
            return CustomMessageBox.Show(text + licenseKey, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        public class LicenseDialogHost
        {
            public string License;

            public void ShowLicenseDialog()
            {
                License = AskLicenseKey();
            }
        }

        public class LicenseConfirmPrompt
        {
            public LicenseDialogHost DialogHost;
            public MessageBoxResult PromptResult;

            public void ShowConfirmPrompt()
            {
                PromptResult = AskConfirmKey(DialogHost.License);
            }
        }

        public class LicenseDialogRunner
        {
            public string LicenseKey;

            public void RunLicenseDialog()
            {
                LicenseKey = AskLicenseKey();
            }
        }

        public class ConfirmFlowState
        {
            public LicenseDialogRunner DialogRunner;
            public MessageBoxResult PromptResult;

            public void ShowRetryPrompt()
            {
                PromptResult = AskConfirmKey(DialogRunner.LicenseKey);
            }
        }

        public class AltLicenseDialogRunner
        {
            public string LicenseKey;

            public void RunAltLicenseDialog()
            {
                LicenseKey = AskLicenseKey();
            }
        }

        public class AltLicenseRetryPrompt
        {
            public AltLicenseDialogRunner AltDialogRunner;
            public MessageBoxResult PromptResult;

            public void ShowAltPrompt()
            {
                PromptResult = AskConfirmKey(AltDialogRunner.LicenseKey);
            }
        }
    }
}
