/*
 * Provides a number box that rejects keystrokes matching a character pattern, mirrors the typed
 * text into a nullable ValueNum, and tints its frame by whether that value lies between MinValue
 * and MaxValue. Text edits flow through ValueTextBox_TextChanged, which parses the text, reverts
 * text that is not a proper decimal, recolours the frame and raises the bubbling ValueChanged
 * event. The plus and minus buttons start a repeating timer on mouse-down and stop it on mouse-up.
 * Each tick marshals a step onto the UI thread, and StepValue writes the clamped result back into
 * the text box, so every step also passes through the text-changed path.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using TelveBex;
using TelveBex.Tools;
using TelveBex.Models.ToolsItems;
using System.Timers;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UIEditNumber.xaml
    /// </summary>
    public partial class UIEditNumber : UserControl
    {
        /// <summary>
        /// Fires every 300 ms while a button is held, on a thread-pool thread rather than the UI
        /// thread.
        /// </summary>
        private Timer repeatTimer = null;
        /// <summary>
        /// Set by the mouse-down handlers and read by each timer tick to choose the direction; it
        /// keeps its last value after release, but by then the timer is disabled.
        /// </summary>
        private object pressedButton = null;

        /// <summary>
        /// Null means the box holds no usable number, such as empty text or a lone sign.
        /// </summary>
        private double? valueNum;
        private double step;

        /// <summary>
        /// The last text accepted as a proper decimal, used to undo a rejected edit; it is cleared
        /// whenever the text is empty or only partial.
        /// </summary>
        private string lastValidText;

        public double? ValueNum
        {
            get
            {
                return this.valueNum;
            }
            set
            {
                this.valueNum = value;
            }
        }

        public double Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }

        /// <summary>
        /// Chooses which character pattern IsInputAllowed applies, strDictStd when true and
        /// strDictNoDec when false.
        /// </summary>
        public bool Decimal
        {
            get { return (bool)GetValue(DecimalProperty); }
            set { SetValue(DecimalProperty, value); }
        }
        public static readonly DependencyProperty DecimalProperty =
            DependencyProperty.Register(App.DecryptString(1, 'Y', 5, 1812915167), typeof(Boolean), typeof(UIEditNumber), new UIPropertyMetadata(false));

        /// <summary>
        /// The bounds are ints even though the value is a double, so a range such as 0.5 to 1.5
        /// cannot be expressed.
        /// </summary>
        public int MinValue
        {
            get { return (int)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(UIEditNumber), new UIPropertyMetadata(0));

        public int MaxValue
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(UIEditNumber), new UIPropertyMetadata(0));

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent ValueChangedEvent
             = EventManager.RegisterRoutedEvent(SetDateTimeTag.DecodeString(null, 3, 40855201, null), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UIEditNumber));

        // Provide CLR accessors for the event
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(UIEditNumber.ValueChangedEvent, value); }
            remove {RemoveHandler(UIEditNumber.ValueChangedEvent, value);}
        }

        /// <summary>
        /// These are regex patterns of rejected characters: a keystroke whose text matches the
        /// active pattern is blocked.
        /// </summary>
        public String strDictStd = ConsoleManager.DecodeTextObject(1145121944, null, 5);
        public String strDictNoDec = SetDateTimeTag.DecodeLiteral(null, 5, 1553385900);

        private Color validColor = XamlGeneratedNamespace.GeneratedInternalTypeHelper.ResolveColor('\u0003', 47);
        private Color invalidColor = App.GetAlertColor(166, 147);


        public UIEditNumber()
        {
            InitializeComponent();

            // The constructor sets its defaults after InitializeComponent, so values set in XAML
            // attributes are overwritten by these.
            this.Decimal = false;

            this.ValueNum = default(double?);
            this.MinValue = -2000;
            this.MaxValue = 2000;
            this.Step = 1;

            // repeat timer init
            repeatTimer = new System.Timers.Timer(); ;
            // AutoReset (below) keeps it firing. The first step comes only after one full
            // interval, so a button held for one second gives three steps.
            repeatTimer.Interval = 300;
            repeatTimer.Enabled = false;

            repeatTimer.Elapsed += new ElapsedEventHandler(RepeatTimer_Elapsed);
            repeatTimer.AutoReset = true; 
        }

        /// <summary>
        /// Clamps and then formats with the invariant culture, so the text always uses '.' as its
        /// decimal mark, matching the invariant parsing elsewhere.
        /// </summary>
        public void SetValueNum(double val)
        {
            this.ValueNum = ClampValue(val);
            this.ValueTextBox.Text = ((double)this.ValueNum).ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.RaiseValueChanged();
        }
        
        /// <summary>
        /// Example with the default bounds: 2500 becomes 2000, -3000 becomes -2000 and 12.5 is
        /// returned unchanged.
        /// </summary>
        private double ClampValue(double b)
        {
            if (b > this.MaxValue)
            {
                b = this.MaxValue;
            }

            if (b < this.MinValue)
            {
                b = this.MinValue;
            }

            return b;
        }

        /// <summary>
        /// Empty text counts as 0 and is then clamped, so with bounds 5 to 10 it yields 5.
        /// </summary>
        private double ParseClamped(string b)
        {
            double c = 0d;
            if (b.Length == 0)
            {
                return ClampValue(c);
            }

            c = double.Parse(b, System.Globalization.CultureInfo.InvariantCulture);

            return ClampValue(c);
        }

        /// <summary>
        /// Empty text is tested as 0, so with bounds 5 to 10 an empty box would report out of
        /// range.
        /// </summary>
        private bool IsInRange(string b)
        {
            double c = 0d;

            if (b.Length != 0)
            {
                c = double.Parse(b, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (c > this.MaxValue)
            {
                return false;
            }

            if (c < this.MinValue)
            {
                return false;
            }
            
            return true;
        }

        // Step the value: tag 0 increments, any other tag decrements
        private void StepValue(object sender, MouseButtonEventArgs e)
        {
            // The sender's Tag must hold an integer string, or Convert.ToInt32 throws.
            int direction = Convert.ToInt32(((UserControl)sender).Tag.ToString());

            // A Nullable with no value prints as empty text, so this starts stepping from zero
            // when the box is empty.
            if (this.ValueNum.ToString().CompareTo("") == 0)
            {
                this.ValueNum = 0d;
            }

            if (direction == 0)
            {
                // Example: a value of 1999.5 with Step 1 gives 2000.5, which is clamped to 2000.
                this.ValueNum = this.ClampValue(((double)this.ValueNum + this.Step));
            }
            else
            {
                this.ValueNum = this.ClampValue(((double)this.ValueNum - this.Step));
            }

            // No event is raised here directly; assigning the text runs ValueTextBox_TextChanged,
            // which raises ValueChanged.
            this.ValueTextBox.Text = ((double)this.ValueNum).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private void ValueTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled stops a matching character before it reaches the text, but pasted
            // text does not go through this check, so TextChanged validates again.
            bool allowed = IsInputAllowed(e.Text);
            e.Handled = !allowed;
        }

        private void ValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // empty text: no value
            if (this.ValueTextBox.Text.Length == 0)
            {
                // An empty box is shown as valid and announced with a null value.
                this.lastValidText = null;
                
                this.ValueBorder.Background = new SolidColorBrush(validColor);

                this.ValueNum = default(double?);

                this.RaiseValueChanged();
                
                return;
            }
            // incomplete input: no value yet
            else if ((string.Compare(this.ValueTextBox.Text, "-", false, System.Globalization.CultureInfo.InvariantCulture) == 0) || (string.Compare(this.ValueTextBox.Text, App.DecryptString(1, 'q', 8, 1812915139), false, System.Globalization.CultureInfo.InvariantCulture) == 0))
            {
                // A lone sign or the other partial form is treated like empty text, so typing can
                // continue toward a number without the frame turning red.
                this.ValueBorder.Background = new SolidColorBrush(validColor);

                this.ValueNum = default(double?);

                this.lastValidText = null;
                
                this.RaiseValueChanged();
                return;
            }

            // Text that is a proper decimal is parsed without clamping: typing 2500 with the
            // default bounds sets ValueNum to 2500, and the frame turns invalid below.
            if (GenericFunctions.IsCorrectDecimalString(this.ValueTextBox.Text))
            {
                try
                {
                    // If the parse fails, ValueNum keeps its previous value.
                    this.ValueNum = double.Parse(this.ValueTextBox.Text, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }

                this.lastValidText = this.ValueTextBox.Text;
            }
            else
            {
                // revert to the last accepted text, keeping the selection
                int ind_select = this.ValueTextBox.SelectionStart;
                // Assigning the text re-enters this handler with the restored text, and the saved
                // selection is put back afterwards so the caret does not jump.
                int len_select = this.ValueTextBox.SelectionLength;
                this.ValueTextBox.Text = this.lastValidText;
                this.ValueTextBox.SelectionStart = ind_select;
                this.ValueTextBox.SelectionLength = len_select;
            }

            // This check only colours the frame and never changes ValueNum.
            if (this.IsInRange(this.ValueTextBox.Text))
            {
                this.ValueBorder.Background = new SolidColorBrush(validColor);
            }
            else
            {
                this.ValueBorder.Background = new SolidColorBrush(invalidColor);
            }

            this.RaiseValueChanged();
        }

        // tests the input text against the allowed-character pattern
        private bool IsInputAllowed(string b)
        {
            string ch;
            if (this.Decimal)
            {
                ch = this.strDictStd;
            }
            else
            {
                ch = this.strDictNoDec;
            }

            Regex reg = new Regex(ch);
            // The result is inverted: input is allowed only when the pattern finds no match in it.
            return !reg.IsMatch(b);

        }

        private void RaiseValueChanged()
        {
            // A disabled control raises no ValueChanged, even though ValueNum and the text still
            // change.
            if (this.IsEnabled == true)
            {
                TelveBex.Events.GenericRoutedEventArgs ev = new TelveBex.Events.GenericRoutedEventArgs(ValueChangedEvent, this.ValueNum);

                RaiseEvent(ev);
            }
        }

        /// <summary>
        /// The timer raises Elapsed on a worker thread, and StepValue touches ValueTextBox, so each
        /// step is sent to the Dispatcher thread through Invoke.
        /// </summary>
        private void RepeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (pressedButton == PlusButton)
            {
                if (this.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                    StepValue(PlusButton, null);
                else
                {
                    // Invoke blocks this timer thread until the step finishes on the UI thread.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(StepUp));
                }
            }
            else if (pressedButton == MinusButton)
            {
                if (this.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                    StepValue(MinusButton, null);
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(StepDown));
                }
            }
        }

        /// <summary>
        /// Enabling the timer both records the direction and starts the repeat; nothing steps at
        /// once on the press itself.
        /// </summary>
        private void PlusButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pressedButton = PlusButton;
            repeatTimer.Enabled = true;
        }

        /// <summary>
        /// Disabling stops further ticks, but a tick already queued through the Dispatcher still
        /// runs.
        /// </summary>
        private void PlusButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            repeatTimer.Enabled = false;
        }

        private void MinusButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pressedButton = MinusButton;
            repeatTimer.Enabled = true;
        }

        private void MinusButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            repeatTimer.Enabled = false;
        }

        /// <summary>
        /// These wrappers fit the Action delegate used by Dispatcher.Invoke and pass a null event
        /// argument, which StepValue never reads.
        /// </summary>
        private void StepUp()
        {
            StepValue(PlusButton, null);
        }

        private void StepDown()
        {
            StepValue(MinusButton, null);
        }
    }
}
