/*
 * Displays the help view with a themed brush. MainColor holds the brush, and every assignment,
 * from the constructor or from SetMainColor, raises PropertyChanged so XAML bindings repaint.
 */
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls;

namespace TelveBex.Views
{
    public partial class UIMainBHelp : UserControl, INotifyPropertyChanged
    {
        private Brush _mainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);

        public UIMainBHelp()
        {
            InitializeComponent();
            // Bindings resolve against the control itself, so XAML can bind straight to MainColor.
            DataContext = this;
            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public Brush MainColor
        {
            get { return _mainColor; }
            set
            {
                _mainColor = value;
                OnPropertyChanged("MainColor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is only raised when something has subscribed to it.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void SetMainColor(SolidColorBrush sb)
        {
            MainColor = sb;
        }
    }
}
