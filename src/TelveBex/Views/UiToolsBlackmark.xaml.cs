/*
 * Holds the black-mark tool view's theme brush in MainColor, which starts as the semi-black system
 * colour and can be replaced through SetMainColor. Each change raises PropertyChanged for
 * bindings.
 */
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls;

namespace TelveBex.Views
{
    public partial class UiToolsBlackmark : UserControl, INotifyPropertyChanged
    {
        private Brush _mainColor;

        public UiToolsBlackmark()
        {
            InitializeComponent();
            DataContext = this;
            // Assigning through the property rather than the field raises the change event, so
            // bindings see the first brush.
            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public Brush MainColor
        {
            get { return _mainColor; }
            set { _mainColor = value; OnPropertyChanged("MainColor"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void SetMainColor(SolidColorBrush sb)
        {
            MainColor = sb;
        }
    }
}
