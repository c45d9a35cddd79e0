/*
 * Code-behind for a control that shows a caller-supplied text in its label.
 */
using System.Windows.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaktionslogik für WaitingAnimation.xaml
    /// </summary>
    public partial class WaitingAnimation : UserControl
    {
        //
        // Übergabe Text
        //
        public string Text
        {
            // Write-only: the value goes straight into the label's Content and cannot be read back
            // through this property.
            set { this.label.Content = value; }
        }

        //
        // Konstruktor
        //
        public WaitingAnimation()
        {
            this.InitializeComponent();
        }
    }
}
