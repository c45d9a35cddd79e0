/*
 * Shows one bitmap inside a control fixed at 30 by 30. The image is sized to the bitmap's own
 * dimensions and scaled by nearest neighbour, so each pixel stays a sharp block instead of being
 * blurred.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelveBex.Views
{
    /// <summary>
    /// Logica di interazione per UserControlCharToPrint.xaml
    /// </summary>
    public partial class UserControlCharToPrint : UserControl
    {
       public UserControlCharToPrint(BitmapSource bmpSource)
        {
            InitializeComponent();
            // d is a scale factor fixed at 1.0, so a 12 by 16 bitmap shows at 12 by 16
            // device-independent units.
            double d = 1.0;
            this.charImage.Source = bmpSource;
            RenderOptions.SetBitmapScalingMode(this.charImage, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetEdgeMode(this.charImage, EdgeMode.Unspecified);
            this.charImage.Width = bmpSource.Width * d;
            this.charImage.Height = bmpSource.Height * d;
            // The control keeps this size whatever the image size is.
            this.Width = 30;
            this.Height = 30;
        }
    }
}
