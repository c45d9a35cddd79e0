/*
 * Shows a scanned strip bitmap in a zoomable preview and keeps three sets of overlay markers on
 * it: a blackmark rectangle with a matching full-height column, a cut line and a stock-control
 * rectangle, all placed in image pixels (dots). The caller loads state with SetDpi,
 * SetBlackmarkType and SetImage, then calls Init, and pushes values in measurement units through
 * the Set methods, which convert them to dots. When the user clicks a mark or releases a dragged
 * marker, the geometry is converted back and reported through the PositionChanged callbacks.
 * Positions are chained: the cut is measured from the blackmark top and the stock control from the
 * cut control top. Moving the blackmark therefore re-reports the cut and stock values too, and the
 * sensor type must be set before SetImage because inversion happens at load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using Bitmap = System.Drawing.Bitmap;
using System.Windows.Interop;
using TelveBex.Models;
using TelveBex.Communication;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UIScanView.xaml
    /// </summary>
    public partial class UIScanView : UserControl
    {
        /// <summary>
        /// Selects which marker set accepts input; DoBMEnable enables only the matching canvas and
        /// raises it above the others.
        /// </summary>
        public enum Mode
        {
            BLACKMARK,
            CUT,
            SCONTROL
        }
        public enum CursorTypes
        {
            NONE,
            ARROW,
            MAGICWAND
        }
        #region Members
        /// <summary>
        /// Opacities used to highlight the markers of the active mode (Sel) and to fade the rest
        /// (UnSel).
        /// </summary>
        public const double defopacitySel = 0.8;
        public const double defopacityUnSel = 0.1;
        Brush selectbrush = new SolidColorBrush(GenericConst.COLORS_SYSTEMGREEN);
        Brush unselectbrush = new SolidColorBrush(GenericConst.COLORS_SYSTEMAGENTA);
        Brush bwbrush = new SolidColorBrush(GenericConst.COLORS_SYSTEMAGENTA);
        bool m_bIsEnabled;
        /// <summary>
        /// One-dot overhang used by AdjustBlackmarkFromBlackmark, so the blackmark column starts
        /// one dot above the image and ends one dot past its height.
        /// </summary>
        int percValue = 1;
        #endregion
        /// <summary>
        /// Zoom factor stored in a dependency property; setting it runs OnScaleChanged, which
        /// rescales the whole image-and-overlay grid.
        /// </summary>
        public double PictureScale
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }
        public static readonly DependencyProperty ScaleXProperty;

        /// <summary>
        /// Registers PictureScale without a default value, so it starts at 0.0 for double until a
        /// scale is set.
        /// </summary>
        static UIScanView()
        {
            ScaleXProperty = DependencyProperty.Register("PictureScale",
                typeof(double), typeof(UIScanView),
                new FrameworkPropertyMetadata(
                    (PropertyChangedCallback)OnScaleChanged));
        }

        /// <summary>
        /// Mirrors the new value into ScaleFactor and applies it as a LayoutTransform, so scroll
        /// extents follow the zoom. Writing ScaleFactor directly does not rescale anything.
        /// </summary>
        private static void OnScaleChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UIScanView ui = source as UIScanView;
            if (ui == null)
                return;
            double val = (double)e.NewValue;
            ui.ScaleFactor = val;
            ui.scaledGrid.LayoutTransform = new ScaleTransform(ui.ScaleFactor, ui.ScaleFactor);
        }

        public double ScaleFactor
        {
            get; set;
        }

        /// <summary>
        /// Static, so the current mode is shared by every UIScanView instance.
        /// </summary>
        public static Mode CurrentMode
        {
            get;set;
        }

        public Bitmap CurrentImage
        {
            get;set;
        }
        /// <summary>
        /// Gray level per pixel indexed [x, y], built in SetImage; the click hit-test compares it
        /// with BWThreshold.
        /// </summary>
        public byte[,] CurrentImageGray
        {
            get;set;
        }
        /// <summary>
        /// Pixel data of the displayed source, passed with the gray array to ToBlackWhite when the
        /// threshold view is drawn.
        /// </summary>
        public GenericGraphicTools.ImageBytes CurrentImagePixels
        {
            get; set;
        }

        public int CurrentImageDpiH
        {
            get; set;
        }
        public int CurrentImageDpiV
        {
            get; set;
        }
        public MeasureTools.MeasuresType CurrentMeasureType
        {
            get; set;
        }
        public int BWThreshold
        {
            get; set;
        }
        public bool ShowBWImage
        {
            get; set;
        }
        public CursorTypes CurrentCursorType
        {
            get; set;
        }
        public BlackmarkFeederStatus.BlackmarkSensorType BSType
        {
            get; set;
        }
        public bool Modifing
        {
            get;
            set;
        }

        /// <summary>
        /// Each callback receives one value already converted to the current measurement unit; this
        /// control does not read the returned bool.
        /// </summary>
        public delegate bool PositionChangedBMRightDelegate(int m);
        public PositionChangedBMRightDelegate PositionChangedBMRightDelegateCallback;
        public delegate bool PositionChangedBMWidthDelegate(int m);
        public PositionChangedBMWidthDelegate PositionChangedBMWidthDelegateCallback;
        public delegate bool PositionChangedBMHeightDelegate(int m);
        public PositionChangedBMHeightDelegate PositionChangedBMHeightDelegateCallback;
        public delegate bool PositionChangedCutDelegate(int m);
        public PositionChangedCutDelegate PositionChangedCutDelegateCallback;
        public delegate bool PositionChangedStockControlDelegate(int m);
        public PositionChangedStockControlDelegate PositionChangedStockControlDelegateCallback;
        public delegate bool PositionChangedStockControlHeightDelegate(int m);
        public PositionChangedStockControlHeightDelegate PositionChangedStockControlHeightDelegateCallback;

        /// <summary>
        /// Sets marker colours and opacities, defaults the unit to MM10 and hides the preview until
        /// SetImage supplies a bitmap.
        /// </summary>
        public UIScanView()
        {
            InitializeComponent();

            cutLine.Stroke = bwbrush;
            cutLine.Fill = bwbrush;
            cutLine.Opacity = defopacitySel;
            cutLine.Visibility = Visibility.Visible;

            blackmarkRightLine.Stroke = selectbrush;
            blackmarkRightLine.Fill = selectbrush;
            blackmarkRightLine.Opacity = defopacitySel;

            stockRectangle.Stroke = unselectbrush;
            stockRectangle.Fill = unselectbrush;
            stockRectangle.Opacity = defopacitySel;

            blackmarkRightLine.Visibility = Visibility.Visible;

            blackmarkLeftLine.Stroke = selectbrush;
            blackmarkLeftLine.Opacity = defopacitySel;
            blackmarkLeftLine.StrokeThickness = cutLine.StrokeThickness;

            CurrentMeasureType = MeasureTools.MeasuresType.MM10;
            previewImage.Visibility = Visibility.Hidden;
            Modifing = false;
        }
        /// <summary>
        /// Without an image source the view is disabled and nothing else is reset. Otherwise it
        /// returns to colour display, arrow cursor and blackmark mode, and rebuilds the column from
        /// the blackmark rectangle.
        /// </summary>
        public void Init()
        {
            if (previewImage.Source == null)
            {
                this.Enabled(false);
                return;
            }
            ShowBWImage = false;
            CurrentCursorType = CursorTypes.ARROW;
            CurrentMode = Mode.BLACKMARK;
            AdjustBlackmarkFromBlackmark();
            Selector.SetIsSelected(blackmarkTopControl, false);
        }
        /// <summary>
        /// Runs on Loaded, so the blackmark column matches the rectangle once layout has given the
        /// controls their sizes.
        /// </summary>
        private void assistCookie_SizeChanged(object sender, RoutedEventArgs e)
        {
            AdjustBlackmarkFromBlackmark();
        }
        /// <summary>
        /// Only hides or shows the scaled content; WPF's IsEnabled, which ChangeCursorType checks,
        /// is left untouched.
        /// </summary>
        public void Enabled(bool bValue)
        {
            m_bIsEnabled = bValue;
            if (m_bIsEnabled)
            {
                scaledGrid.Visibility = Visibility.Visible;
            }
            else
            {
                scaledGrid.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Sets the cursor, the input canvas and the marker opacities for the mode. Blackmark and
        /// stock modes use the magic wand cursor, but only blackmark mode reacts to clicks on the
        /// image.
        /// </summary>
        public void SelectMode(Mode m)
        {
            CurrentMode = m;
            switch(m)
            {
                case Mode.BLACKMARK:
                    this.ChangeCursorType(CursorTypes.MAGICWAND);
                    this.DoBMEnable();
                    cutLine.Opacity = defopacityUnSel;
                    blackmarkRightLine.Opacity = defopacitySel;
                    blackmarkLeftLine.Opacity = defopacitySel;
                    stockRectangle.Opacity = defopacityUnSel;
                    break;
                case Mode.CUT:
                    this.ChangeCursorType(CursorTypes.ARROW);
                    this.DoBMEnable();
                    cutLine.Opacity = defopacitySel;
                    blackmarkRightLine.Opacity = defopacityUnSel;
                    blackmarkLeftLine.Opacity = defopacityUnSel;
                    stockRectangle.Opacity = defopacityUnSel;
                    break;
                case Mode.SCONTROL:
                    this.ChangeCursorType(CursorTypes.MAGICWAND);
                    this.DoBMEnable();
                    cutLine.Opacity = defopacityUnSel;
                    blackmarkRightLine.Opacity = defopacityUnSel;
                    blackmarkLeftLine.Opacity = defopacityUnSel;
                    stockRectangle.Opacity = defopacitySel;
                    break;
            }
        }
        /// <summary>
        /// The active canvas is enabled and raised to Z index 10, and the other two are disabled at
        /// 2. This keeps overlapping markers from catching the drag meant for the active one.
        /// </summary>
        void DoBMEnable()
        {
            switch (CurrentMode)
            {
                case Mode.BLACKMARK:
                    rightCanvas.IsEnabled = false;
                    Canvas.SetZIndex(rightCanvas, 2);
                    cutModeCanvas.IsEnabled = true;
                    Canvas.SetZIndex(cutModeCanvas, 10);
                    stockCanvas.IsEnabled = false;
                    Canvas.SetZIndex(stockCanvas, 2);
                    break;
                case Mode.CUT:
                    rightCanvas.IsEnabled = true;
                    Canvas.SetZIndex(rightCanvas, 10);
                    cutModeCanvas.IsEnabled = false;
                    Canvas.SetZIndex(cutModeCanvas, 2);
                    stockCanvas.IsEnabled = false;
                    Canvas.SetZIndex(stockCanvas, 2);
                    break;
                case Mode.SCONTROL:
                    rightCanvas.IsEnabled = false;
                    Canvas.SetZIndex(rightCanvas, 2);
                    cutModeCanvas.IsEnabled = false;
                    Canvas.SetZIndex(cutModeCanvas, 2);
                    stockCanvas.IsEnabled = true;
                    Canvas.SetZIndex(stockCanvas, 10);
                    break;
            }
        }
        public void SetPictureScale(double dScale)
        {
            this.PictureScale = dScale;
        }
        /// <summary>
        /// Returns the zoom that fits the image width into the control minus a 50-pixel margin,
        /// e.g. (1050 - 50) / 2000 = 0.5. The caller must apply it, for example through
        /// SetPictureScale.
        /// </summary>
        public double SetPictureScaleToWidth()
        {
            double perc;
            perc = 0;
            perc = (this.ActualWidth - 50) / previewImage.ActualWidth;
            return perc;
        }
        /// <summary>
        /// Same as the width fit but along the height.
        /// </summary>
        public double SetPictureScaleToHeight()
        {
            double perc;
            perc = 0;
            perc = (this.ActualHeight - 50) / previewImage.ActualHeight;
            return perc;
        }
        /// <summary>
        /// A null threshold becomes 128. With a transparent sensor the image was inverted at load,
        /// so the threshold is mirrored, e.g. 128 becomes 255 - 128 = 127.
        /// </summary>
        public void SetPictureBWThreshold(int? dThreshold, bool bShowTransformation)
        {
            if (CurrentImage == null)
                return;
            if (!dThreshold.HasValue)
                dThreshold = new int?(128);
            this.BWThreshold = dThreshold.Value;
            int iTValue;
            if (bShowTransformation)
            {
                iTValue = this.BWThreshold;
                if (BSType == BlackmarkFeederStatus.BlackmarkSensorType.TRASPARENT)
                {
                    iTValue = 255-iTValue;
                }
                GenericGraphicTools.ToBlackWhite(ref this.previewImage, CurrentImageGray, CurrentImagePixels, iTValue);

                this.ShowBWImage = bShowTransformation;
            }
            else
            {
                // The colour bitmap is rebuilt only when leaving the black-and-white view, so
                // repeated calls while already in colour cost nothing.
                if (this.ShowBWImage != bShowTransformation)
                {
                    this.previewImage.Source = GenericGraphicTools.ToBitmapSource(CurrentImage);
                    this.ShowBWImage = bShowTransformation;
                }
            }
        }
        /// <summary>
        /// Handles release of mouse capture inside the cut line control: capture gaining (true) is
        /// ignored, so values are reported only when a drag ends.
        /// </summary>
        void assistCookie_PositionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                return;
            if (PositionChangedCutDelegateCallback != null)
            {
                // Cut distance = blackmark top minus the cut line's actual y (control top plus the
                // line's offset in it). For example, top 400, control 300 and offset 2 give 98
                // dots, converted with the vertical DPI.
                double totdot = Canvas.GetTop(blackmarkTopControl);
                var pt = cutLine.TranslatePoint(new Point(0, 0), cutLineControl);
                double cutdot = Canvas.GetTop(cutLineControl) + pt.Y;

                double dDist = totdot - cutdot;

                PositionChangedCutDelegateCallback(MeasureTools.GetMeasureFromDot((int)dDist, this.CurrentImageDpiV, this.CurrentMeasureType));
            }

            // A default event-args value has a null NewValue, which cutline_PositionChanged treats
            // as a direct call, so the stock-control offset is re-reported after the cut moves.
            cutline_PositionChanged(null, new DependencyPropertyChangedEventArgs());
        }
        /// <summary>
        /// Inverse of the cut reporting. A value giving 98 dots, with blackmark top 400 and line
        /// offset 2, places the control at 400 - (98 + 2) = 300.
        /// </summary>
        public void SetCutPosition(double? dValue)
        {
            if (dValue == null)
                return;
            var pt = cutLine.TranslatePoint(new Point(0, 0), cutLineControl);
            
            Canvas.SetTop(cutLineControl, Canvas.GetTop(blackmarkTopControl) - (MeasureTools.GetDotFromMeasure((double)dValue.Value, this.CurrentImageDpiV, this.CurrentMeasureType) + pt.Y));
            // The stock report is skipped without a visible image or while Modifing is set.
            if (previewImage.Visibility != Visibility.Hidden)
            {
                if (previewImage.Source != null && !this.Modifing)
                {
                    cutline_PositionChanged(null, new DependencyPropertyChangedEventArgs());
                }
            }
        }
        public void ShowCutLine(bool bVisible)
        {
            if (bVisible)
                cutLineControl.Visibility = Visibility.Visible;
            else
                cutLineControl.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// With the cut line hidden its control is parked at the blackmark top, so the reported cut
        /// distance reduces to minus the line's offset inside the control.
        /// </summary>
        public void SetCutPositionWhenNotVisible()
        {
            if (cutLineControl.Visibility == Visibility.Hidden)
                Canvas.SetTop(cutLineControl, Canvas.GetTop(blackmarkTopControl));
        }
        public void SetBlackmarkType(BlackmarkFeederStatus.BlackmarkSensorType bstype)
        {
            this.BSType = bstype;
        }
        public void SetBlackmarkTopMargin(double? dValue)
        {
            if (dValue == null)
                return;
            // The given value is treated as the bottom edge: the rectangle's rendered height is
            // subtracted to get its top.
            Canvas.SetTop(blackmarkTopControl, (double)dValue.Value-blackmarkTopControl.ActualHeight);
        }
        /// <summary>
        /// Returns the current top edge in dots, truncated to int.
        /// </summary>
        public int GetBlackmarkTopMargin()
        {
            return (int)Canvas.GetTop(blackmarkTopControl);
        }

        /// <summary>
        /// Keeps the right edge fixed. With left 800 and width 100 the edge is 900, so a new width
        /// of 150 dots moves both controls to left 750.
        /// </summary>
        public void SetBlackmarkWidth(double? dValue)
        {
            double fullwidth;
            if (dValue == null)
                return;
            fullwidth = Canvas.GetLeft(blackmarkTopControl) + blackmarkTopControl.Width;
            double value = MeasureTools.GetDotFromMeasure((double)dValue.Value, this.CurrentImageDpiH, this.CurrentMeasureType);
            blackmarkTopControl.Width = blackmarkLeftControl.Width = value;

            Canvas.SetLeft(blackmarkTopControl, fullwidth - blackmarkTopControl.Width);
            Canvas.SetLeft(blackmarkLeftControl, fullwidth - blackmarkTopControl.Width);
        }
        /// <summary>
        /// Only Height changes, so the rectangle grows or shrinks downward from its current top.
        /// </summary>
        public void SetBlackmarkHeight(double? dValue)
        {
            if (dValue == null)
                return;
            blackmarkTopControl.Height = (double)MeasureTools.GetDotFromMeasure((double)dValue.Value, this.CurrentImageDpiV, this.CurrentMeasureType);
        }
        /// <summary>
        /// Margin is counted from the image's right edge. Width 1000, a margin of 50 dots and a
        /// mark width of 100 put the left edge at 1000 - (50 + 100) = 850. The current mark width
        /// must be set first.
        /// </summary>
        public void SetBlackmarkRightMargin(double? dValue, Bitmap imgRef)
        {
            if (dValue == null)
                return;

            if (imgRef == null)
                return;
            int imwidth = (int)imgRef.Width;
            dValue = new double?(imwidth - (MeasureTools.GetDotFromMeasure((double)dValue.Value, this.CurrentImageDpiH, this.CurrentMeasureType) + blackmarkTopControl.Width));
            Canvas.SetLeft(blackmarkTopControl, (double)dValue.Value);
            Canvas.SetLeft(blackmarkLeftControl, (double)dValue.Value);
        }
        /// <summary>
        /// Makes the column span the full strip under the blackmark. With an image 2000 high it
        /// runs from -1 to 2000 at the rectangle's left and width.
        /// </summary>
        public void AdjustBlackmarkFromBlackmark()
        {
            Canvas.SetTop(blackmarkLeftControl, -percValue);
            Canvas.SetLeft(blackmarkLeftControl, Canvas.GetLeft(blackmarkTopControl));
            blackmarkLeftControl.Width = blackmarkTopControl.Width;
            if (this.CurrentImage != null)
                blackmarkLeftControl.Height = this.CurrentImage.Height + percValue;
        }
        /// <summary>
        /// Reverse sync: after the column is dragged, the rectangle takes the column's left and
        /// width, while its top and height stay.
        /// </summary>
        public void AdjustBlackmarkFromBlackmarkLines()
        {
            Canvas.SetLeft(blackmarkTopControl, Canvas.GetLeft(blackmarkLeftControl));
            blackmarkTopControl.Width = blackmarkLeftControl.Width;
        }
        /// <summary>
        /// Release of capture inside the blackmark rectangle. The column is rebuilt from the
        /// rectangle, and the cut and stock values are re-reported because they depend on the
        /// rectangle's top.
        /// </summary>
        private void UserControl_SizeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                return;
            adjustBlackmark(true, false, true);
        }

        /// <summary>
        /// Release of capture inside the column. Only the horizontal geometry moves, so the cut
        /// distance is not re-reported.
        /// </summary>
        void UserControl_SizeChanged2(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                return;
            adjustBlackmark(false, true, false);
        }
        /// <summary>
        /// Magic-wand pick: the dark area under the click becomes the blackmark rectangle, and all
        /// dependent values are reported as if it had been dragged.
        /// </summary>
        void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurrentMode != Mode.BLACKMARK)
                return;
            // Canvas coordinates match image pixels because the image is drawn unstretched and the
            // zoom is applied above this canvas.
            Point pNow = e.GetPosition(this.cursorCanvas);
            Rect? area = getBMWhenMouseDown(pNow);
            if (area == null)
                return;
            Canvas.SetLeft(blackmarkTopControl, area.Value.Left);
            Canvas.SetTop(blackmarkTopControl, area.Value.Top);
            blackmarkTopControl.Width = area.Value.Width;
            blackmarkTopControl.Height = area.Value.Height;
            cutModeCanvas.Visibility = Visibility.Visible;

            adjustBlackmark(true, false, true);
        }
        /// <summary>
        /// b syncs the column from the rectangle, else c syncs the rectangle from the column. The
        /// sync runs first so the reports below read the updated geometry; e adds the cut and stock
        /// reports.
        /// </summary>
        private void adjustBlackmark(bool b, bool c, bool e)
        {
            if (b)
                this.AdjustBlackmarkFromBlackmark();
            else if (c)
                this.AdjustBlackmarkFromBlackmarkLines();
            double diff1 = 0;

            if (PositionChangedBMRightDelegateCallback != null)
            {
                double leftnow = Canvas.GetLeft(blackmarkTopControl);
                double imgwidth = CurrentImage.Width;
                // Right margin in dots: with image width 1000, left 850 and width 100 this gives
                // 50.
                diff1 = imgwidth - (leftnow + blackmarkTopControl.Width);
                PositionChangedBMRightDelegateCallback(MeasureTools.GetMeasureFromDot((int)diff1, this.CurrentImageDpiH, this.CurrentMeasureType));
            }

            if (PositionChangedBMWidthDelegateCallback != null)
            {
                diff1 = blackmarkTopControl.Width;
                PositionChangedBMWidthDelegateCallback(MeasureTools.GetMeasureFromDot((int)diff1, this.CurrentImageDpiH, this.CurrentMeasureType));
            }

            if (PositionChangedBMHeightDelegateCallback != null)
            {
                diff1 = blackmarkTopControl.Height;
                PositionChangedBMHeightDelegateCallback(MeasureTools.GetMeasureFromDot((int)diff1, this.CurrentImageDpiV, this.CurrentMeasureType));
            }

            if (!e)
                return;
            
            if (PositionChangedCutDelegateCallback != null)
            {
                double totdot = Canvas.GetTop(blackmarkTopControl);
                var pt = cutLine.TranslatePoint(new Point(0, 0), cutLineControl);
                double cutdot = Canvas.GetTop(cutLineControl) + pt.Y;
                double dDist = totdot - cutdot;

                PositionChangedCutDelegateCallback(MeasureTools.GetMeasureFromDot((int)dDist, this.CurrentImageDpiV, this.CurrentMeasureType));
            }
            if (previewImage.Visibility != Visibility.Hidden)
                cutline_PositionChanged(null, new DependencyPropertyChangedEventArgs());
        }
        /// <summary>
        /// Scans from the clicked pixel along its row and its column while pixels are at or below
        /// BWThreshold. Clicks outside the gray array or on a light pixel give null.
        /// </summary>
        private Nullable<Rect> getBMWhenMouseDown(Point pNow)
        {
            int xStart, yStart, xStop, yStop;
            int xNow, yNow;
            xNow = (int)pNow.X;
            yNow = (int)pNow.Y;
            if (CurrentImageGray == null || xNow < 0 || yNow < 0 || xNow >= CurrentImageGray.GetLength(0) || yNow >= CurrentImageGray.GetLength(1))
                return null;
            if (CurrentImageGray[xNow, yNow] > this.BWThreshold)
                return null;

            xStart = xNow;
            // Each scan stops on the first light pixel or at the image border. If the row is dark
            // from x 100 to 130, a click at 120 yields xStart 99 and xStop 131, so the width is
            // 32.
            while (CurrentImageGray[xStart, yNow] <= this.BWThreshold)
            {
                xStart--;
                if (xStart <= 0)
                    break;
            }

            xStop = xNow;
            while (CurrentImageGray[xStop, yNow] <= this.BWThreshold)
            {
                xStop++;
                if (xStop >= CurrentImage.Width)
                    break;
            }

            // Height comes only from the column through the click point, so the rectangle is as
            // tall as the dark run directly above and below the click.
            yStart = yNow;
            while (yStart > 0 && CurrentImageGray[xNow, yStart] <= this.BWThreshold)
            {
                yStart--;
            }

            yStop = yNow;
            while (yStop < CurrentImage.Height && CurrentImageGray[xNow, yStop] <= this.BWThreshold)
            {
                yStop++;
            }
            Rect r = new Rect(xStart, yStart, xStop - xStart, yStop - yStart);
            return r;
        }
        /// <summary>
        /// Reports the stock rectangle's height and its offset from the cut control's top. Capture
        /// gain is ignored, while a default args value (null NewValue) from direct calls is let
        /// through.
        /// </summary>
        private void cutline_PositionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && (bool)e.NewValue)
                return;
            if (previewImage.Visibility == Visibility.Hidden)
                return;
            if (previewImage.Source == null)
                return;
            if (PositionChangedStockControlHeightDelegateCallback != null)
            {
                double height = stockControl.ActualHeight;
                PositionChangedStockControlHeightDelegateCallback(MeasureTools.GetMeasureFromDot((int)height, this.CurrentImageDpiV, this.CurrentMeasureType));
            }
            if (PositionChangedStockControlDelegateCallback != null)
            {
                // The offset is measured from the control's top, not from the line inside it. With
                // cut control at 300 and stock at 360 it is 60 dots.
                double diff0 = Canvas.GetTop(cutLineControl);
                double diff2 = Canvas.GetTop(stockControl);
                double dDist = diff2 - diff0;

                PositionChangedStockControlDelegateCallback(MeasureTools.GetMeasureFromDot((int)dDist, this.CurrentImageDpiV, this.CurrentMeasureType));
            }
        }
        /// <summary>
        /// Inverse of the stock offset report: the position is the cut control's top plus the
        /// converted value, so the cut must be placed first.
        /// </summary>
        public void SetStockControlPosition(double? dValue)
        {
            if (dValue == null)
                return;
            Canvas.SetTop(stockControl, Canvas.GetTop(cutLineControl) + MeasureTools.GetDotFromMeasure((double)dValue.Value, this.CurrentImageDpiV, this.CurrentMeasureType));
        }
        public void SetStockControlHeight(double? dValue)
        {
            if (dValue == null)
                return;
            stockControl.Height = (double)MeasureTools.GetDotFromMeasure((double)dValue.Value, this.CurrentImageDpiV, this.CurrentMeasureType);
        }
        public void SetDpi(int iDpiH, int iDpiV)
        {
            this.CurrentImageDpiH = iDpiH;
            this.CurrentImageDpiV = iDpiV;
        }
        /// <summary>
        /// With a transparent sensor the bitmap is inverted before anything is derived from it, so
        /// the display, the gray array and the pixel data all use the inverted image.
        /// </summary>
        public void SetImage(Bitmap bmp)
        {
            if (bmp != null)
            {
                if (BSType == BlackmarkFeederStatus.BlackmarkSensorType.TRASPARENT)
                    GenericGraphicTools.SetInvert(ref bmp);
                CurrentImage = bmp;
                previewImage.Source = GenericFunctions.ToBitmapSource(CurrentImage);
                CurrentImageGray = GenericGraphicTools.ToBitmapGray(CurrentImage);
                CurrentImagePixels = GenericGraphicTools.GetPixels(previewImage.Source as BitmapSource);

                imageScrollViewer.ScrollToHome();
                imageScrollViewer.ScrollToLeftEnd();
                Canvas.SetTop(blackmarkLeftControl, -2);
                blackmarkLeftControl.Height = bmp.Height + 2;
                previewImage.Visibility = Visibility.Visible;
                contentGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                CurrentImage = null;
                previewImage.Source = null;
                CurrentImageGray = null;
                previewImage.Visibility = Visibility.Hidden;
                contentGrid.Visibility = Visibility.Visible;
                statusBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// When WPF disables the control a fixed cursor is shown and CurrentCursorType stays as it
        /// was. A request for the current type returns early without reapplying the cursor.
        /// </summary>
        public void ChangeCursorType(CursorTypes cType)
        {
            if (!this.IsEnabled)
            {
                cursorCanvas.Cursor = App.GetCursor("Resources/no.cur");
                return;
            }
            if (cType == CurrentCursorType)
                return;
            CurrentCursorType = cType;
            switch (CurrentCursorType) {
                case CursorTypes.NONE:
                    cursorCanvas.Cursor = App.GetCursor("Resources/hand.cur");
                    break;
                case CursorTypes.ARROW:
                    cursorCanvas.Cursor = Cursors.Arrow;
                    break;
                case CursorTypes.MAGICWAND:
                    cursorCanvas.Cursor = App.GetCursor("Resources/magicwand.cur");
                    break;
                default:
                    cursorCanvas.Cursor = Cursors.Cross;
                    break;
            }
        }
        /// <summary>
        /// The readout is shown only while the pointer is over the visible image. The text is
        /// updated on every move, converting canvas dots with the horizontal and vertical DPI
        /// separately.
        /// </summary>
        void imgScan_MouseMove(object sender, MouseEventArgs e)
        {
            Point posNow = e.GetPosition(cursorCanvas);

            if (posNow.X < 0 || posNow.Y < 0 || posNow.X > previewImage.ActualWidth || posNow.Y > previewImage.ActualHeight || previewImage.Visibility != Visibility.Visible)
            {
                statusBorder.Visibility = Visibility.Collapsed;
                statusText.Visibility = Visibility.Collapsed;
            }
            else
            {
                statusBorder.Visibility = Visibility.Visible;
                statusText.Visibility = Visibility.Visible;
            }
            statusText.Text = "X:" + MeasureTools.GetMeasureFromDot((int)posNow.X, this.CurrentImageDpiH, this.CurrentMeasureType) + "   Y:" + MeasureTools.GetMeasureFromDot((int)posNow.Y, this.CurrentImageDpiV, this.CurrentMeasureType) + " " + MeasureTools.GetMeasureDescr(this.CurrentMeasureType) + "         ";
        }
    }
}
