/*
 * Shows a modal choice dialog owned by the main window. Clicking any panel button stores that
 * button's Tag in RetString and closes with DialogResult true, while Cancel closes with false.
 * Pressing U while Ctrl, Shift and Alt are all held asks for a password, and a correct answer
 * shows or hides the service buttons.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media;
using TelveBex.Tools;

namespace TelveBex.Windows
{
    /// <summary>
    ///     Lógica de interacción para OFScannerGenesysWindow.xaml
    /// </summary>
    public partial class OFScannerGenesysWindow : Window
    {
        public OFScannerGenesysWindow()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Icon = IconManager.GetIcon();
            Loaded += (b, c) => GenericFunctions.SetRenderMode(this);
            // Callers that read RetString after a cancel get an empty string rather than null.
            RetString = "";
        }

        private void Window_PreviewKeyDown(object b, KeyEventArgs c)
        {
            if (c.Key != Key.U) return;
            // The modifiers are read from live keyboard state, so either the left or the right
            // Ctrl, Shift and Alt must all be down when U is pressed.
            if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) || !(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                || !(Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
                return;
            ShowContextMenu();
        }
        private void Button_Click(object b, RoutedEventArgs c)
        {
            RetString = (string)((Button)b).Tag;
            this.DialogResult = true;
            Close();
        }

        private void ShowContextMenu()
        {

            var dialog = new InputDialog("Set Date and Time", "yyyy-MM", "");
            dialog.ShowDialog();
            string answer = dialog.Answer;
            if (answer.Length == 0)
                return;
            if (answer != PrinterUpgrade.UiHelpers.LocalizedSetupText())
                return;

            foreach (Visual child in GenericFunctions.GetChildren(this.ButtonPanel, true))
            {
                if (child.GetType() != typeof(System.Windows.Controls.Button))
                    continue;
                System.Windows.Controls.Button controller = child as Button;
                if (controller == null)
                    continue;
                string a;

                try
                {
                    a = controller.Tag.ToString();
                }
                catch (Exception ex)
                {
                    a = "";
                }

                // Tags that sort before "9" are left alone. For example, "1" is skipped and "9" is
                // toggled, and a missing Tag becomes "" above, so it is skipped too.
                if (string.Compare(a, "9") == -1)
                    continue;

                // Visibility and IsEnabled change together, so repeating the key combination and
                // password hides the buttons it showed.
                if (controller.Visibility == Visibility.Collapsed)
                {
                    controller.Visibility = Visibility.Visible;
                    controller.IsEnabled = true;
                }
                else
                {
                    controller.Visibility = Visibility.Collapsed;
                    controller.IsEnabled = false;
                }
            }
        }

        private void OnButtonCancelClick(object b, RoutedEventArgs c)
        {
            this.DialogResult = false;
            this.Close();
        }

        public string RetString { get; set; }
    }
}
