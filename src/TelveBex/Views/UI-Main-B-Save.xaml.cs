/*
 * A user control that exposes a MainColor brush, which starts as
 * GenericConst.COLORS_SYSTEMSEMIBLACK. It raises PropertyChanged on every change so bindings in
 * its markup repaint, and callers recolour it through SetMainColor.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex.Views
{
    /// <summary>
    /// UI_Main_B_Save.xaml 的交互逻辑
    /// </summary>
    public partial class UIMainBSave : UserControl, INotifyPropertyChanged
    {
        private Brush _mainColor;
        public Brush MainColor
        {
            get => _mainColor;
            // Raises PropertyChanged on every assignment, even when the same brush is set again.
            set
            {
                _mainColor = value;
                OnPropertyChanged(nameof(MainColor));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public UIMainBSave()
        {
            InitializeComponent();

            // Making the control its own DataContext lets its markup bind directly to MainColor.
            this.DataContext = this;
            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public void SetMainColor(SolidColorBrush sb)
        {
            MainColor = sb;
        }
    }
}
