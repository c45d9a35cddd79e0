/*
 * Icon of the black tool: the control is its own DataContext and holds the MainColor brush, which
 * starts as the semi-black system colour; SetMainColor replaces it and PropertyChanged tells the
 * bindings.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex.Views
{
    public partial class UiToolsBlack : UserControl, INotifyPropertyChanged
    {
        private Brush _mainColor;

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
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public UiToolsBlack()
        {
            InitializeComponent();
            DataContext = this;
            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public void SetMainColor(SolidColorBrush sb)
        {
            MainColor = sb;
        }
    }
}
