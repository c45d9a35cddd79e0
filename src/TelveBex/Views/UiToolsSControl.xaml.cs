/*
 * Holds a brush that the control's XAML can bind to as MainColor, and raises PropertyChanged every
 * time it is assigned so those bindings pick up the new value. The constructor makes the control
 * its own DataContext and then assigns a default brush from GenericConst. SetMainColor lets
 * callers swap the colour at runtime.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UiToolsSControl.xaml
    /// </summary>
    public partial class UiToolsSControl : System.Windows.Controls.UserControl
        , INotifyPropertyChanged
    {
        private System.Windows.Media.Brush mainColor;
        public System.Windows.Media.Brush MainColor {
            get { return this.mainColor; }
            set {
                // There is no equality check, so assigning the same brush again still raises a
                // notification.
                this.mainColor = value;
                this.OnPropertyChanged("MainColor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The event is null until something subscribes, so the check prevents a
            // NullReferenceException.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public UiToolsSControl()
        {
            InitializeComponent();
            // This must come before MainColor is set so that bindings already resolve against this
            // instance when the first notification fires.
            this.DataContext = this;
            this.MainColor = new System.Windows.Media.SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public void SetMainColor(System.Windows.Media.SolidColorBrush sb)
        {
            this.MainColor = sb;
        }
    }
}
