/*
 * The constructor sizes the window from its two arguments. The native style is edited once the
 * window handle exists, and the Loaded handler collapses entries whose VideosManager availability
 * flag is false, then centres the window over the application's main window. Each entry's MouseUp
 * handler points the shared mediaPlayer at one VideosManager path and starts it from zero. The
 * MediaEnded handler rewinds and replays the current source, so playback loops until another entry
 * is clicked.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using TelveBex.Tools;

namespace TelveBex
{
    /// <summary>
    /// Interaction logic for VideoList.xaml
    /// </summary>
    public partial class VideoList : Window
    {
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read and write the window style bits.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        public VideoList(int iWindowsW,int iWindowsH)
        {
            InitializeComponent();

            this.Icon = IconManager.GetIcon();

            this.Width = iWindowsW;
            this.Height = iWindowsH;
        }

        /// <summary>
        /// Wired to SourceInitialized, so the HWND already exists but the window is not yet shown.
        /// The mask 0x00030000 equals WS_MAXIMIZEBOX | WS_MINIMIZEBOX, so both caption buttons are
        /// cleared and all other style bits are kept.
        /// </summary>
        private void Window_Loaded(object sender, EventArgs e)
        {
            var windowInteropHelper = new WindowInteropHelper(this);
            IntPtr hwnd = windowInteropHelper.Handle;
            int style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, style & ~0x00030000);
        }

        private void VideoList_OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateSelect();
            var mWindow = Application.Current.MainWindow;
            // Runs on Loaded, after layout, so ActualWidth and ActualHeight are measured. For
            // example, a main window at Left 100 and Width 800 with this window 400 wide gives
            // Left = 100 + (800 - 400) / 2 = 300.
            Left = mWindow.Left + (mWindow.Width - this.ActualWidth) / 2;
            Top = mWindow.Top + (mWindow.Height - this.ActualHeight) / 2;
        }

        /// <summary>
        /// Collapses each entry whose video is unavailable, so it takes no space in the list, and
        /// returns the sum of those entries' Height values, each truncated to int.
        /// </summary>
        private int UpdateSelect()
        {
            var t = 0;
            
            if (!VideosManager.AvailableVideoSetup01)
            {
                t += (int)setupTextBlock.Height;
                setupTextBlock.Visibility = Visibility.Collapsed;
            }
            if (!VideosManager.AvailableVideoLogos01)
            {
                t += (int)logosTextBlock.Height;
                logosTextBlock.Visibility = Visibility.Collapsed;
            }
            if (!VideosManager.AvailableVideoFonts01)
            {
                t += (int)fontsTextBlock.Height;
                fontsTextBlock.Visibility = Visibility.Collapsed;
            }
            if (!VideosManager.AvailableVideoUpgrade01)
            {
                t += (int)upgradeTextBlock.Height;
                upgradeTextBlock.Visibility = Visibility.Collapsed;
            }
            if (!VideosManager.AvailableVideoBlackmark01)
            {
                t += (int)blackmarkTextBlock.Height;
                blackmarkTextBlock.Visibility = Visibility.Collapsed;
            }

            return t;
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The XAML sets LoadedBehavior to Manual on mediaPlayer, so nothing plays until Play
            // is called. Resetting Position first makes a repeat click restart the video from the
            // beginning.
            this.mediaPlayer.Source = new Uri(VideosManager.GetVideoPathSetup01(), UriKind.RelativeOrAbsolute);
            this.mediaPlayer.Position = new TimeSpan(0);
            this.mediaPlayer.Play();
        }

        private void TextBlock1_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.mediaPlayer.Source = new Uri(VideosManager.GetVideoPathLogos01(), UriKind.RelativeOrAbsolute);
            this.mediaPlayer.Position = new TimeSpan(0);
            this.mediaPlayer.Play();
        }

        private void TextBlock2_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.mediaPlayer.Source = new Uri(VideosManager.GetVideoPathFonts01(), UriKind.RelativeOrAbsolute);
            this.mediaPlayer.Position = new TimeSpan(0);
            this.mediaPlayer.Play();
        }

        private void TextBlock3_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.mediaPlayer.Source = new Uri(VideosManager.GetVideoPathUpgrade01(), UriKind.RelativeOrAbsolute);
            this.mediaPlayer.Position = new TimeSpan(0);
            this.mediaPlayer.Play();
        }

        private void TextBlock4_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.mediaPlayer.Source = new Uri(VideosManager.GetVideoPathBlackmark01(), UriKind.RelativeOrAbsolute);
            this.mediaPlayer.Position = new TimeSpan(0);
            this.mediaPlayer.Play();
        }

        /// <summary>
        /// Rewinding and calling Play again keeps the current video looping until another source is
        /// chosen.
        /// </summary>
        private void VideoName_MediaEnded(object sender, RoutedEventArgs e)
        {
            mediaPlayer.Position = new TimeSpan(0);
            mediaPlayer.Play();
        }
    }
}
