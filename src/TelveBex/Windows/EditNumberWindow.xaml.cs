/*
 * A dialog for editing one number bounded by Min and Max and snapped to Step. The constructor
 * stores the value and limits, and on Loaded the value is shown as invariant-culture text and
 * selected. OK, or Enter in the box, parses the text, rejects values out of range with a message,
 * rounds to a multiple of Step and closes with DialogResult true. Callers read Number after
 * ShowDialog returns true. Typed characters are filtered as they arrive, so only digits and a few
 * sign and separator characters reach the box.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace TelveBex.Windows
{
    /// <summary>
    /// Edit number window
    /// </summary>
    public partial class EditNumberWindow : Window
    {
        #region Properties

        private double m_Number;
        /// <summary>
        /// Gets or sets the number
        /// </summary>
        public double Number
        {
            get { return m_Number; }
            set { m_Number = value; }
        }

        private double m_Min;
        /// <summary>
        /// Gets or sets the minimum number allowed
        /// </summary>
        public double Min
        {
            get { return m_Min; }
            set { m_Min = value; }
        }

        private double m_Max;
        /// <summary>
        /// Gets or sets the maximum number allowed
        /// </summary>
        public double Max
        {
            get { return m_Max; }
            set { m_Max = value; }
        }

        private double m_Step;
        /// <summary>
        /// Gets or sets the step for the number
        /// </summary>
        public double Step
        {
            get { return m_Step; }
            set { m_Step = value; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of the EditNumberWindow class
        /// </summary>
        /// <param name="_number">Number to edit</param>
        /// <param name="max">Maximum number value</param>
        /// <param name="min">Minimum number value</param>
        /// <param name="step">Number step</param>
        public EditNumberWindow(double _number, double min, double max, double step)
        {
            //Initialize the variables
            this.Number = _number;
            this.Min = min;
            this.Max = max;
            this.Step = step;
            // Number is already set here, but it is copied into the box only on Loaded.
            InitializeComponent();

            //Operate the operations required to show the window
            this.Icon = Tools.IconManager.GetIcon();
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Window loaded event handler
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event argument</param>
        private void EditNumberWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Invariant culture gives a period decimal separator, matching the invariant parse on
            // OK and the period the input filter allows.
            this.numberTextBox.Text = this.Number.ToString(CultureInfo.InvariantCulture);
            this.numberTextBox.Focus();
            // Selecting everything makes the first keystroke replace the old value.
            this.numberTextBox.SelectAll();
        }
        
        /// <summary>
        /// OK button click event handler
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event argument</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Parse failures, such as empty text, "1.2.3" or a lone "-", throw and are swallowed,
            // leaving the window open with no message.
            try
            {
                //Get the number
                this.Number = double.Parse(this.numberTextBox.Text.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                //Check if beyond the minimum value
                if (this.Number < this.Min)
                {
                    // Number was assigned before this check, so after a rejected entry it holds
                    // the rejected value; the same range message is shown for either bound.
                    CustomMessageBox.ShowOK(string.Concat("", this.Min.ToString(CultureInfo.InvariantCulture), "", this.Max.ToString(CultureInfo.InvariantCulture)), "", MessageBoxImage.Error);
                    return;
                }
                //Check if beyond the maximum value
                else if (this.Number > this.Max)
                {
                    CustomMessageBox.ShowOK(string.Concat("", this.Min.ToString(CultureInfo.InvariantCulture), "", this.Max.ToString(CultureInfo.InvariantCulture)), "", MessageBoxImage.Error);
                    return;
                }
                //Get the number with the correct step (discard the differences)
                double diff = Math.Floor(this.Number / this.Step) * this.Step;
                if (this.Number - diff > this.Step / 2.0)
                    diff += this.Step;
                this.Number = diff;
                this.DialogResult = true;
                base.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cancel button click event handler
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event argument</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset, so ShowDialog returns false.
            this.Close();
        }

        /// <summary>
        /// Value preview text input event handler
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event argument</param>
        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks the input handled, which drops it, when it contains any disallowed character:
            // "a" is blocked and "5" passes.
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Value preview key down event handler
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event argument</param>
        private void txtValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Manage the return key
            if (e.Key == Key.Return)
            {
                //Operate the click event management
                this.btnOK_Click(null, null);
            }
        }

        private static bool IsTextAllowed(string text)
        {
            // Inside the brackets, "+-." is a range from plus to period, so the allowed characters
            // are plus, comma, minus, period and the digits.
            Regex regex = new Regex("[^+-.0-9]+"); //regex that matches disallowed text
            // Text is allowed only when no run of disallowed characters appears anywhere in it.
            return !regex.IsMatch(text);
        }
        #endregion
    }
}
