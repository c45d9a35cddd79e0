/*
 * Shows a video clip in a window sized from the clip's dimensions and keeps replaying it.
 * SetVideoPath must run before the window is shown: it sets the source and stores MediaW/MediaH.
 * The Loaded handler uses these values to start playback, resize the window and centre it over the
 * application's main window. When the native window handle appears, the maximize and minimize
 * buttons are removed, and when the clip ends it is rewound and played again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using TelveBex.Tools;

using System.Runtime.InteropServices;

namespace TelveBex
{
    /// <summary>
    /// PlayVideo.xaml 的交互逻辑
    /// </summary>
    public partial class PlayVideo : Window
    {
        /// <summary>
        /// Constants
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public PlayVideo()
        {
            InitializeComponent();
            this.Icon = IconManager.GetIcon();
            // Zero means no clip size is known, and SetVideoPath then keeps the layout's size for
            // that side.
            MediaW = 0;
            MediaH = 0;
        }
        public int MediaW { get; set; }
        public int MediaH { get; set; }

        #region 窗口初始化事件
        /// <summary>
        /// 窗口初始化事件，去掉最大化和最小化按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StyleWindow(object sender, EventArgs e)
        {
            // Runs on SourceInitialized, the first point where the handle exists. Clearing the two
            // style bits removes both caption buttons.
            IntPtr hWnd = new WindowInteropHelper((Window)sender).Handle;
            var value = GetWindowLong(hWnd, GWL_STYLE);
            SetWindowLong(hWnd, GWL_STYLE, (int)(value & ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX)));
        }
        #endregion

        #region 主窗口加载事件
        /// <summary>
        /// 主窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Play works here because the element's LoadedBehavior is Manual.
            mediaPlayer.Play();

            if (this.MediaW != 0)
            {
                this.Width = this.MediaW;
            }
            if (this.MediaH != 0)
            {
                this.Height = this.MediaH + 20 + this.videoGrid.RowDefinitions[1].Height.Value;
            }
            this.UpdateLayout();

            var appcur = System.Windows.Application.Current.MainWindow;
            // Centres over the main window: at Left 100 and Width 1000, a 640-wide window gets
            // Left 100 + 180 = 280.
            this.Left = appcur.Left + (appcur.Width - this.ActualWidth) / 2;
            this.Top = appcur.Top + (appcur.Height - this.ActualHeight) / 2;
        } 
        #endregion

        #region 设置视频路径
        /// <summary>
        /// 设置视频路径并准备播放
        /// </summary> 
        /// <param name="strPath"></param>
        public void SetVideoPath(string strPath , int iWidth , int iHeight)
        {
            // The path is resolved as a relative URI.
            mediaPlayer.Source = new Uri(strPath, UriKind.Relative);
            this.MediaW = iWidth;
            this.MediaH = iHeight;
            if (this.MediaW != 0)
            {
                this.Width = this.MediaW;
            } 
            if (this.MediaH != 0)
            {
                int iMargin = 20 ;
                // Adds room for the button row (40 in the layout) plus a 20 margin, so a 480-high
                // clip gives a 540-high window.
                var reduce = iMargin + this.videoGrid.RowDefinitions[1].Height.Value;
                this.Height = this.MediaH + reduce;
            }
        }
        #endregion

        #region 播放结束事件
        /// <summary>
        /// 播放结束后从头重新播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mediaPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinding to zero and calling Play again loops the clip until the window closes.
            this.mediaPlayer.Position = TimeSpan.Zero;
            this.mediaPlayer.Play();
        }
        #endregion

    }
}
