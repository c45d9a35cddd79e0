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
    

    public class UserControlCheckbox : UserControl, IComponentConnector
    {
        internal Border CheckboxBorder;
        internal TextBlock CheckboxText;
        internal CheckBox MainCheckBox;
        private bool _contentLoaded;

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

        /// <summary>
		/// InitializeComponent
		/// </summary>
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(1, 782116107, null, typeof(global::PrinterUpgrade.PswUpgrader2.ConfirmDialogState)), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.CheckboxBorder = (Border)target;
                    return;
                case 2:
                    this.CheckboxText = (TextBlock)target;
                    return;
                case 3:
                    this.MainCheckBox = ((CheckBox)(target));
                    this.MainCheckBox.Checked += new RoutedEventHandler(this.CheckboxChecbox_Changed);
                    this.MainCheckBox.Unchecked += new RoutedEventHandler(this.CheckboxChecbox_Changed);
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
