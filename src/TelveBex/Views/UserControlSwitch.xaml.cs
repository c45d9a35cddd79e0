/*
 * Wraps a check box from the XAML layout: IsChecked reads and writes the check box's state
 * directly, and a click raises CheckBoxChanged carrying the new state in a GenericEventArgs.
 */
namespace TelveBex.Views
{
    using TelveBex.Events;
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaktionslogik für UserControlSwitch.xaml
    /// </summary>
    public partial class UserControlSwitch : UserControl
    {
        public event EventHandler CheckBoxChanged;
        public bool? IsChecked
        {
            get { return this.checkBox.IsChecked; }
            set { this.checkBox.IsChecked = value; }
        }

        //
        // Konstruktor
        //
        public UserControlSwitch()
        {
            this.InitializeComponent();
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            // Only Click raises the event, so setting IsChecked from code does not notify
            // subscribers; the sender passed on is the inner check box, not this control.
            if (CheckBoxChanged != null) CheckBoxChanged(sender, new GenericEventArgs(this.IsChecked));
        }
    }
}
