/*
 * Builds tooltip content from an optional bitmap and optional text, and collapses whichever part
 * is missing so the panel shows only what was given.
 */
namespace TelveBex.Views {
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Imaging;
  
  
  /// <summary>
  /// Interaction logic for UICharTooltip.xaml
  /// </summary>
  public partial class UICharTooltip : UserControl {
    
    public UICharTooltip(BitmapSource bmpSource, string StrText) {
      this.InitializeComponent();
      if ((bmpSource != null)) {
        ImagePreview.Source = bmpSource;
        // The image is shown at twice the bitmap's size, so a 16 by 16 source fills 32 by 32.
        ImagePreview.Width = (bmpSource.Width * 2);
        ImagePreview.Height = (bmpSource.Height * 2);
      }
      else {
        ImagePreview.Visibility = System.Windows.Visibility.Collapsed;
      }
      if (((StrText != null) 
                  && (StrText.Length > 0))) {
        TooltipText.Text = StrText;
      }
      else {
        TooltipText.Visibility = System.Windows.Visibility.Collapsed;
      }
    }
  }
}
