/*
 * Holds a MainColor brush for an icon control, initialised to GenericConst.COLORS_SYSTEMSEMIBLACK.
 * It notifies bindings through INotifyPropertyChanged whenever the brush changes, and SetMainColor
 * is the public way to recolour it.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex.Views
{
    /// <summary>
    /// UI_Main_B_Tools.xaml 的交互逻辑
    /// </summary>
    public partial class UiToolsInvert : UserControl, INotifyPropertyChanged
    {
        private Brush _mainColor;
        public Brush MainColor
        {
            get
            {
                return _mainColor;
            }
            // Every set notifies listeners of MainColor, including one that assigns an unchanged
            // brush.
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

        public UiToolsInvert()
        {
            InitializeComponent();

            // With the control as its own DataContext, bindings in its markup resolve MainColor on
            // this instance.
            this.DataContext = this;
            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }
        /// <summary>
        /// Accepts only a SolidColorBrush, though MainColor itself holds any Brush.
        /// </summary>
        public void SetMainColor(SolidColorBrush sb)
        {
            MainColor = sb;
        }
    }
}
