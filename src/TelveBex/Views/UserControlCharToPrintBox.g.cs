using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;


namespace TelveBex.Views {
    /// <summary>
    ///  UserControlCharToPrintBox
    /// </summary>
    public partial class UserControlCharToPrintBox : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        public UserControlCharToPrintBox(string strBoxText) {
            InitializeComponent();
            if (strBoxText != null && strBoxText.Length != 0) {
                this.BoxTextBlock.Text = strBoxText;
            } else {
                this.BoxTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
            this.Width = 30d;
            this.Height = 30d;
        }
    }
}
