/*
 * A user control that binds to itself: the constructor makes the instance its own DataContext, so
 * XAML bindings to MainColor resolve here, and every assignment to MainColor, whether direct or
 * through SetMainColor, raises PropertyChanged so bound elements update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using TelveBex.Tools;
namespace TelveBex.Views
{
    /// <summary>
    /// Logica di interazione per UiToolsFit.xaml
    /// </summary>
    public partial class UiToolsFit : UserControl, INotifyPropertyChanged
    {
        private Brush _MainColor;

        public Brush MainColor
        {
            get { return _MainColor;}
            set
            {
                _MainColor = value;
                // Raised on every assignment, even when the new brush is the same as the old one.
                OnPropertyChanged("MainColor");
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        public UiToolsFit()
        {
            this.InitializeComponent();
            this.DataContext = this;
            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public void SetMainColor(SolidColorBrush sb)
        {
            MainColor = sb;
        }


    }

}
