/*
 * Draws a rectangle whose fill is bound to its own MainColor property. The control is its own
 * DataContext and raises PropertyChanged, so setting a new brush repaints the fill.
 */
namespace TelveBex.Views {
  using System.ComponentModel;
  using System.Windows.Media;
  
  
  /// <summary>
  /// Interaction logic for UiToolsOpNegative.xaml
  /// </summary>
  public partial class UiToolsOpNegative : System.Windows.Controls.UserControl, INotifyPropertyChanged {
    
    private Brush _mainColor;
    
    public Brush MainColor {
      get {
                return this._mainColor;
            }
      set {
                this._mainColor = value;
                this.OnPropertyChanged("MainColor");
            }
    }

    #region INotifyPropertyChanged Members
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void OnPropertyChanged(string propertyName)
    {
      // The handler is copied first, so a subscriber removed between the null check and the call
      // cannot cause a call on null.
      PropertyChangedEventHandler propertyChangedHandler = this.PropertyChanged;
      if (propertyChangedHandler != null)
      {
        propertyChangedHandler((object)this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
    
    public UiToolsOpNegative() {
      this.InitializeComponent();
      this.DataContext = this;
      // This is set after DataContext, so the binding picks up the default brush.
      this.MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
    }

    public void SetMainColor(SolidColorBrush sb)
    {
      this.MainColor = sb;
    }
  }
}
