/*
 * Asks the user for one line of text in a modal window that shows a title, a question and a box
 * pre-filled with a default answer. OK sets DialogResult to true; Cancel, which Escape also
 * triggers, sets it to false and clears the box, so Answer returns an empty string after a cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using TelveBex.Tools;
using TelveBex.Models;
using TelveBex.Views;

namespace TelveBex.Windows
{
    /// <summary>
    /// InputDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog(string strTitle, string strQuestion, string defaultAnswer = "")
        {
            InitializeComponent();

            this.Icon = IconManager.GetIcon();

            Title = strTitle;
            QuestionLabel.Content = strQuestion;
            AnswerBox.Text = defaultAnswer;

            // The system question icon is shown beside the question and also replaces the window
            // icon set above.
            System.Drawing.Icon systemIcon = System.Drawing.SystemIcons.Question;

            BitmapSource bitmapSource =
                Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle,
                    Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            IconImage.Source = bitmapSource;
            this.Icon = bitmapSource;

        }

        private void btnDialogOk_Click(object cur_sender, RoutedEventArgs cur_e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object cur_sender, RoutedEventArgs cur_e)
        {
            DialogResult = false;

            AnswerBox.Text = "";
        }

        private void Window_ContentRendered(object cur_sender, EventArgs cur_e)
        {
            // Runs after the first render, so the default text is selected and focused and typing
            // replaces it.
            AnswerBox.SelectAll();
            AnswerBox.Focus();
        }

        public string Answer
        {
            get { return AnswerBox.Text; }
        }
    }
}
