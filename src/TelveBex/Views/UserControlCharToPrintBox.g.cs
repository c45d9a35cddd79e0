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
    public class UserControlCharToPrintBox : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 10 "..\..\UserControlCharToPrintBox.xaml"
        internal System.Windows.Controls.TextBlock BoxTextBlock;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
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
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TelveBex;component/views/usercontrolchartoprintbox.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\UserControlCharToPrintBox.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.BoxTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
