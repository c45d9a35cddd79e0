/*
 * Three tool icon controls each hold one main brush, start it at a semi-black default and raise a
 * change notice whenever it is set. Each control is its own data context, so bindings in its
 * markup resolve against its MainColor. A yellow status light control shows exactly one of two
 * overlaid paths and starts in the off state. Callers recolour an icon through SetMainColor or
 * MainColor, and switch the light through SetStatus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex.Views
{
    public partial class UiToolsWhite : UserControl, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Backing store for MainColor; written only through the property setter, so every change
        /// is announced.
        /// </summary>
        Brush main_color_;
        /// <summary>
        /// primary color
        /// </summary>
        public Brush MainColor
        {
            // Raises PropertyChanged on every assignment, even when the new brush is the same as
            // the old one; a null brush is stored and announced the same way.
            set
            {
                main_color_ = value;
                this.OnPropertyChanged("MainColor");
            }
            get
            {
                return main_color_;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means the null check and the call use the same handler
            // list, even if a handler unsubscribes in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public UiToolsWhite()
        {
            InitializeComponent();
            this.DataContext = this;

            // Every icon starts with the semi-black system colour until a caller picks another.
            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        /// <summary>
        /// Narrower than the property because it accepts only solid brushes; it goes through the
        /// setter so listeners are still notified.
        /// </summary>
        public void SetMainColor(System.Windows.Media.SolidColorBrush sb)
        {
            MainColor = sb;
        }

    }

    public partial class UiToolsBrush : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Same role as in UiToolsWhite: changed only through MainColor.
        /// </summary>
        Brush main_color_;
        /// <summary>
        /// primary color
        /// </summary>
        public Brush MainColor
        {
            set
            {
                main_color_ = value;
                this.OnPropertyChanged("MainColor");
            }
            get
            {
                return main_color_;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public UiToolsBrush()
        {
            InitializeComponent();
            this.DataContext = this;

            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public void SetMainColor(System.Windows.Media.SolidColorBrush sb)
        {
            MainColor = sb;
        }
    }

    public partial class UiToolsSelect : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Same backing role as in the other icon controls.
        /// </summary>
        private Brush main_color_;
        /// <summary>
        /// primary color
        /// </summary>
        public Brush MainColor
        {
            set
            {
                main_color_ = value;
                this.OnPropertyChanged("MainColor");
            }
            get { return main_color_; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public UiToolsSelect()
        {
            InitializeComponent();
            this.DataContext = this;

            MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
        }

        public void SetMainColor(System.Windows.Media.SolidColorBrush sb)
        {
            MainColor = sb;
        }
    }

    public partial class UiStatusLedYellow : UserControl
    {
        public UiStatusLedYellow()
        {
            InitializeComponent();
            this.DataContext = this;

            // Forces the off shape at construction, so exactly one path is visible from the start.
            SetStatus(false);
        }

        /// <summary>
        /// true shows the on path and false the off path; both paths sit in the same Grid cell and
        /// overlap.
        /// </summary>
        public void SetStatus(bool bSet)
        {
            if (bSet)
            {
                // Hidden rather than Collapsed keeps the unused path's layout space, so the
                // control's size stays the same in both states.
                LedOnPath.Visibility = System.Windows.Visibility.Visible;
                LedOffPath.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                LedOnPath.Visibility = System.Windows.Visibility.Hidden;
                LedOffPath.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
