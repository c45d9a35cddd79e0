/*
 * Runs the license entry dialog. The constructor stores the allowed character set and minimum
 * length, and can hide the purchase rows and shrink the window to match. Every text change,
 * including the forced one at load, goes through UserLicense_TextChanged. It rejects text with any
 * character outside the allowed set by putting back the last accepted text, and enables OK only at
 * the minimum length. A loaded file is parsed for its marked code block, the user picks one code,
 * and it is written into the box, so it is checked like typed text. OK copies the text into
 * License for the caller.
 */
using TelveBex.Communication;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using Custom.Tools.APIProxy.Message;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TelveBex.Windows
{
    /// <summary>
    /// UserLicenseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserLicenseWindow : Window
    {
        /// <summary>
        /// Set only by OK; the caller reads it after ShowDialog returns true.
        /// </summary>
        public string License { get; set; }
        /// <summary>
        /// OK stays disabled while the text is shorter than this.
        /// </summary>
        private int validMinLength;
        /// <summary>
        /// Every character of the entered text must appear in this string.
        /// </summary>
        private string strDictionary;
        /// <summary>
        /// Last text that passed the character check; a rejected edit is replaced with it.
        /// </summary>
        private string _asmMessage;
        /// <summary>
        /// Same as the other constructor with no custom label text, so the default label is kept.
        /// </summary>
        public UserLicenseWindow(string _strDictionary, int _minLength, bool bShowPurchaseMessage) : this(_strDictionary, _minLength, null, bShowPurchaseMessage)
        {
        }
        public UserLicenseWindow(string _strDictionary, int _minLength, string strtextBlockUseLicense, bool bShowPurchaseMessage)
        {
            strDictionary = ConsoleManager.ThreadDecrypt(GenericConst.EMPTY_STRING, CellTag.STR_WM_MUTEX);
            _asmMessage = ConsoleManager.ThreadDecrypt(GenericConst.EMPTY_STRING, CellTag.STR_MESSAGEUserLicenseWindow, strtextBlockUseLicense);
            // Set before the window is shown so that CenterOwner centres it on the main window.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Icon = IconManager.GetIcon();
            LicenseTextBox.Text = ConsoleManager.ThreadDecrypt(GenericConst.EMPTY_STRING, CellTag.STR_WM_MUTEX);
            strDictionary = _strDictionary;
            validMinLength = _minLength;
            if (strtextBlockUseLicense != null)
                this.UseLicenseLabel.Content = strtextBlockUseLicense;
            if (!bShowPurchaseMessage)
            {
                // Indexes 4 and 5 are the purchase link row (40) and the hint row (30) in the XAML
                // row order, so reordering rows there breaks this.
                GridLength purchaseMessageHeight = this.MainGrid.RowDefinitions[4].Height;
                GridLength useLicenseHint = this.MainGrid.RowDefinitions[5].Height;
                this.MainGrid.RowDefinitions[4].Height = new GridLength(0);
                this.MainGrid.RowDefinitions[5].Height = new GridLength(0);
                // Shrinks the window by the hidden rows, e.g. 260 - (40 + 30) = 190.
                this.Height -= purchaseMessageHeight.Value + useLicenseHint.Value;
            }
            Loaded += UserLicenseWindow_Loaded;
        }

        private void UserLicenseWindow_Loaded(object win, RoutedEventArgs e)
        {
            GenericFunctions.SetRenderMode(this);
            this.LicenseTextBox.Focusable = true;
            this.LicenseTextBox.Focus();
            // The handler ignores its arguments, so null is accepted; this sets the starting OK
            // state for the initial text.
            this.UserLicense_TextChanged(null, null);
        }


        private void Sync()
        {
            foreach (UIElement el in MainGrid.Children)
            {
                if (el is Border)
                    (el as Border).BorderThickness = new System.Windows.Thickness(0);
            }
        }

        /// <summary>
        /// 输入
        /// </summary>
        private void SetUI(bool b)
        {
            this.LicenseTextBox.IsEnabled = b;
            this.UseLicenseLabel.IsEnabled = b;
        }

        private void BtnOk_Click(object b, RoutedEventArgs e)
        {
            License = this.LicenseTextBox.Text;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// The Cancel button has IsCancel set, so WPF closes the dialog with a false DialogResult
        /// without code here.
        /// </summary>
        private void BtnCancel_Click(object b, RoutedEventArgs e)
        {
        }

        private void BtnSelLicense_Click(object b, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = GenericConst.FILE_EXTENSION_TXT;
            dialog.Filter = GenericConst.FILE_DESCRIPTION_TXT;
            dialog.RestoreDirectory = true;
            bool? b1 = dialog.ShowDialog();
            if (b1 == true)
            {
                string[] licensesInfo = new string[0];
                // licensesInfo stays empty unless the file has a complete info block.
                string[] licenses = SelectLicenseCode(dialog.FileName, ref licensesInfo);
                if (licenses != null && licenses.Length > 0)
                {
                    SelLicenseFromList wnd = new SelLicenseFromList(licenses, licensesInfo);
                    wnd.ShowDialog();
                    bool? res1 = wnd.DialogResult;
                    if (res1.HasValue && res1.Value)
                    {
                        string strlicense = wnd.LicenseCodeSelect;
                        // Setting Text raises TextChanged, so a picked code with a disallowed
                        // character is rejected like typed input.
                        this.LicenseTextBox.Text = strlicense;
                    }
                }
            }
        }

        /// <summary>
        /// 返回所有的许可证信息
        /// </summary>
        private string[] SelectLicenseCode(string files, ref string[] licensesInfo)
        {
            // Any read error ends in the catch and returns null, which the caller treats like a
            // file with no codes.
            try
            {
                List<string> licensesArray = new List<string>();
                List<string> licensesInfoArray = new List<string>();
                string[] licenseFile = System.IO.File.ReadAllLines(files);
                bool bLicenseBegin = false;
                bool bLicenseInfomationBegin = false;
                bool bLicenseInformationEnd = false;
                bool bLicenseEnd = false;

                // A state walk over the lines: marker lines are skipped by continue, and lines
                // between BEGIN and END become codes. Lines between the info markers become info,
                // and one line can land in both lists.
                foreach (string lincenseFileLine in licenseFile)
                {
                    if (string.IsNullOrEmpty(lincenseFileLine))
                        continue;
                    if (!bLicenseBegin)
                    {
                        // The begin marker is only looked for until it is found once, so a second
                        // block later in the file is ignored.
                        if (lincenseFileLine.IndexOf(GenericConst.FILE_LIC_BEGIN) != -1) //始
                        {
                            bLicenseBegin = true;
                            continue;
                        }
                    }
                    else if (!bLicenseEnd)
                    {
                        if (lincenseFileLine.IndexOf(GenericConst.FILE_LIC_END) != -1)  //终
                        {
                            bLicenseEnd = true;
                            continue;
                        }
                    }
                    if (!bLicenseInfomationBegin)
                    {
                        if (lincenseFileLine.IndexOf(GenericConst.FILE_LIC_INFO_BEGIN) != -1)
                        {
                            bLicenseInfomationBegin = true;
                            continue;
                        }
                    }
                    else if (!bLicenseInformationEnd)
                    {
                        if (lincenseFileLine.IndexOf(GenericConst.FILE_LIC_INFO_END) != -1)
                        {
                            bLicenseInformationEnd = true;
                            continue;
                        }
                    }
                    if (bLicenseBegin && !bLicenseEnd)
                        licensesArray.Add(lincenseFileLine);
                    if (bLicenseInfomationBegin && !bLicenseInformationEnd)
                        licensesInfoArray.Add(lincenseFileLine);
                }

                // Info is handed back only when its block was closed.
                if (bLicenseInfomationBegin && bLicenseInformationEnd)
                    licensesInfo = licensesInfoArray.ToArray();
                // An unclosed code block gives null. For example, BEGIN, "AAAA", "BBBB", END gives
                // ["AAAA","BBBB"].
                if (bLicenseBegin && bLicenseEnd)
                    return licensesArray.ToArray();
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// True when every character of license appears in str; an empty license is true. str must
        /// not be null. For example, with str "0123456789ABCDEF", "1A2" passes and "1G" fails at G.
        /// </summary>
        private bool IsValidLicense(string license, string str)
        {
            int countLength = 0;
            while (countLength < license.Length)
            {
                char ch = license[countLength];
                if (!str.Contains(ch.ToString()))
                    return false;
                countLength++;
            }
            return true;
        }

        private void Hyperlink_RequestNavigate(object b, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        private void UserLicense_TextChanged(object b, TextChangedEventArgs e)
        {
            string txtStr = this.LicenseTextBox.Text;
            // The caret index and screen caret spot are saved first, because replacing Text moves
            // the caret.
            int current = this.LicenseTextBox.CaretIndex;
            System.Drawing.Point p = new System.Drawing.Point();
            GetCaretPos(out p);

            if (!IsValidLicense(txtStr, strDictionary))
            {
                // Assigning Text here raises this handler again with the restored text, which
                // passes and leaves the state unchanged.
                this.LicenseTextBox.Text = _asmMessage;
                if (current > 0)
                {
                    // Steps back over the one rejected character. For example, "AB" with "#" typed
                    // at the end gives caret 3, and it is put back at 2 after "AB" is restored.
                    LicenseTextBox.Select(current - 1, 0);
                }
                else
                {
                    LicenseTextBox.Select(current, 0);
                }
                SetCaretPos((int)p.X, (int)p.Y);
                return;
            }
            // Only text that passed the check is remembered for later rollbacks.
            _asmMessage = txtStr;
            if (this.OkButton == null)
                return;
            // For example, with a minimum of 20, OK is enabled from the twentieth character
            // onward.
            if (LicenseTextBox.Text.Length < validMinLength)
            {
                OkButton.IsEnabled = false;
            }
            else
            {
                OkButton.IsEnabled = true;
            }
        }

        // MoveCaret back:
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetCaretPos(int x, int y);

        /// <summary>
        /// Fills p with the caret position in client coordinates; System.Drawing.Point matches the
        /// two-int layout the call writes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetCaretPos(out System.Drawing.Point p);
    }
}
