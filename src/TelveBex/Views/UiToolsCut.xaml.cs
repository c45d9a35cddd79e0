/*
 * Code-behind for a user control that exposes one bindable brush, MainColor, and acts as its own
 * data context so the control's bindings pick it up. Callers change the fill through SetMainColor,
 * which raises PropertyChanged.
 */
#pragma warning disable
namespace TelveBex.Views;
using TelveBex.Models;
using TelveBex.Tools;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


public partial class UiToolsCut : UserControl, INotifyPropertyChanged
{
    private Brush _mainColor;

    /// <summary>
    /// Event que guarda un registro de si hubo ecambio de algunas de las propiedades del control
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Método que avisa producido un evento que es suscrito por el puntero al método
    /// </summary>
    /// <param name="propertyName">Nombre de la propiedad</param>
    protected void OnPropertyChanged(string propertyName)
    {
        // The event is null when nothing has subscribed, so raising it without this check would
        // throw.
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Propiedad para guardar el color principal del control
    /// </summary>
    public Brush MainColor
    {
        get { return _mainColor; }
        set
        {
            _mainColor = value;
            // Raised on every assignment, even when the same brush is set again.
            OnPropertyChanged("MainColor");
        }
    }


    public UiToolsCut()
    {
        this.InitializeComponent();

        // Binding paths in the control's markup resolve against this instance, so MainColor is
        // found by name.
        this.DataContext = this;

        MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
    }

    /// <summary>
    /// Método para cambiar el color del fondo del control
    /// </summary>
    /// <param name="sb">Color de relleno para el control</param>
    public void SetMainColor(SolidColorBrush sb)
    {
        MainColor = sb;
    }
}
