/*
 * Waiting indicator whose only code-side behaviour is showing a caller-set message.
 */
using System.Windows.Controls;

namespace TelveBex.Views
{
    /// <summary>
    /// WaitingAnimationCustom.xaml 的互動邏輯
    /// </summary>
    public partial class WaitingAnimationCustom : UserControl
    {
        /// <summary>
        /// Write-only; the value becomes the label content.
        /// </summary>
        public string Text { set { textLabel.SetValue(Label.ContentProperty, value); } }
        public WaitingAnimationCustom()
        {
            InitializeComponent();
        }
    }
}
