using TelveBex.Models.ToolsItems;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TelveBex.Tools;
using System.Windows.Controls.Primitives;

namespace TelveBex.Views
{
    public class ListBoxFontsItem
    {
        public int FileNameIDWidth { get; set; }
        public string FileNameID { get; set; }
        public string FontName { get; set; }
        public BitmapSource BmpPreview { get; set; }
        public string ToolTipsText { get; set; }
    }
    

    public partial class UserControlCheckbox : UserControl, IComponentConnector
    {
        public UserControlCheckbox()
        {
            this.InitializeComponent();
        }

        public void SetText(string strText)
        {
            CheckboxText.Text = strText;
        }

        public void SetCheckbox(bool bChecked)
        {
            MainCheckBox.IsChecked = bChecked;
        }

        public bool GetCheckbox()
        {
            return (bool)MainCheckBox.IsChecked;
        }

        private void CheckboxChecbox_Changed(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                CheckboxText.SetValue(TextBlock.FontWeightProperty, FontWeights.UltraBold);
            else
                CheckboxText.SetValue(TextBlock.FontWeightProperty, FontWeights.Normal);
        }
    }
}
