/*
 * Backs the horizontal-mirroring operation page: a user control exposing a bindable MainColor
 * brush that starts at a default colour and that SetMainColor can replace.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UiToolsOpHMirrow.xaml
    /// </summary>
    public partial class UiToolsOpHMirrow : UserControl, INotifyPropertyChanged
    {
        private Brush mainColor;
        public Brush MainColor
        {
            get { return mainColor; }
            set
            {
                mainColor = value;
                // Raising the change after storing the value lets bindings read the new brush;
                // without it, bound elements keep the old colour.
                this.OnPropertyChanged("MainColor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Skips raising the event when no handler is attached.
            if(this.PropertyChanged!=null)
            {
                this.PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }
        public UiToolsOpHMirrow()
        {
            InitializeComponent();
            systaskbar.SetViews(this);
            this.MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public void SetMainColor(SolidColorBrush sb)
        {
            this.MainColor = sb;
        }
    }
}
