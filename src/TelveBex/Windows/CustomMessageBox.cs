/*
 * Static wrappers that replace MessageBox.Show with a MessageDialog window. Each call creates a
 * new dialog and passes it whichever of text, caption, button set and icon the overload receives.
 * It then shows the dialog modally and returns the dialog's Result once the window closes. The
 * owner overloads set Owner before showing. The ShowOK, ShowOKCancel, ShowYesNo and
 * ShowYesNoCancel families also assign button labels, either from the constants below or, in
 * ShowYesNoTextChanged, from the caller. No state is kept between calls.
 */
using System.Windows;
using PrinterUpgrade;

namespace TelveBex.Windows
{
    /// <summary>
    /// This class can be used in place of the standard MessageBox.Show() windows.
    /// When calling the show methods you can optionally reference an "owner" window.
    /// </summary>
    public static class CustomMessageBox
    {
        #region Constants

        /// <summary>
        /// Labels written into the dialog's button text properties by the ShowOK, ShowOKCancel,
        /// ShowYesNo and ShowYesNoCancel methods; the plain Show overloads assign none of them.
        /// </summary>
        private const string OK = "OK";
        private const string Cancel = "Cancel";
        private const string Yes = "Yes";
        private const string No = "No";

        #endregion

        #region Methods

        /// <summary>
        /// This overload sets no Owner and no button texts; whatever MessageDialog uses by default
        /// applies.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText);
            // ShowDialog blocks until the window closes, so Result is read only after the user has
            // chosen or dismissed the dialog.
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption);
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText);
            // Owner is assigned before ShowDialog, so the modal window opens as an owned window of
            // the given one and stays above it while open.
            windowMessageBox.Owner = owner;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption);
            windowMessageBox.Owner = owner;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        /// <summary>
        /// The button set comes from the caller, but no label is assigned here, unlike the ShowOK
        /// or ShowYesNo families.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, button);
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, button, icon);
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        /// <summary>
        /// Only the OK label is set because the button set is MessageBoxButton.OK; the Cancel, Yes
        /// and No labels are left untouched.
        /// </summary>
        public static MessageBoxResult ShowOK(string messageBoxText, string caption)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.OK);
            windowMessageBox.OkButtonText = OK;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption, MessageBoxImage icon)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.OK, icon);
            windowMessageBox.OkButtonText = OK;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.OKCancel);
            windowMessageBox.OkButtonText = OK;
            windowMessageBox.CancelButtonText = Cancel;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, MessageBoxImage icon)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.OKCancel, icon);
            windowMessageBox.OkButtonText = OK;
            windowMessageBox.CancelButtonText = Cancel;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        /// <summary>
        /// Sets the Yes and No labels to match the YesNo button set; no Cancel label is assigned
        /// because that button set has no Cancel button.
        /// </summary>
        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.YesNo);
            windowMessageBox.YesButtonText = Yes;
            windowMessageBox.NoButtonText = No;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, MessageBoxImage icon)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.YesNo, icon);
            windowMessageBox.YesButtonText = Yes;
            windowMessageBox.NoButtonText = No;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        /// <summary>
        /// Same as ShowYesNo with an icon, except that the caller supplies both labels; only the
        /// captions change, and the button set stays YesNo.
        /// </summary>
        public static MessageBoxResult ShowYesNoTextChanged(string messageBoxText, string caption, MessageBoxImage icon,string strYESText,string strNOText)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.YesNo, icon);
            windowMessageBox.YesButtonText = strYESText;
            windowMessageBox.NoButtonText = strNOText;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        /// <summary>
        /// All three labels are set because YesNoCancel shows three buttons.
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.YesNoCancel);
            windowMessageBox.YesButtonText = Yes;
            windowMessageBox.NoButtonText = No;
            windowMessageBox.CancelButtonText = Cancel;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, MessageBoxImage icon)
        {
            MessageDialog windowMessageBox = new MessageDialog(messageBoxText, caption, MessageBoxButton.YesNoCancel, icon);
            windowMessageBox.YesButtonText = Yes;
            windowMessageBox.NoButtonText = No;
            windowMessageBox.CancelButtonText = Cancel;
            windowMessageBox.ShowDialog();
            return windowMessageBox.Result;
        }

        #endregion
    }
}
