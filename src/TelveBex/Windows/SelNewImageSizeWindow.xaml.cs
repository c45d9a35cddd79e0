/*
 * Asks the user for a new image size in pixels, starting from a given size. Every edit to either
 * text box re-runs ValidateData. ValidateData parses both boxes into the stored size and enables
 * OK only when both values lie between 1 and MaxWidthHeight and differ from the starting size.
 * While the keep-ratio box is checked, typing in one box rewrites the other from the starting
 * width/height ratio, and a focus test stops that rewrite from echoing back. OK closes with a true
 * DialogResult only after a final check, which leaves the accepted size in ImageSize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelveBex.Tools;

namespace TelveBex.Windows
{
    /// <summary>
    /// SelNewImageSizeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelNewImageSizeWindow : Window
    {
        /// <summary>
        /// Follows the keep-ratio check box: set while it is checked and cleared when unchecked. It
        /// starts false because the box starts unchecked.
        /// </summary>
        private bool m_bKaysPress = false;
        /// <summary>
        /// The size passed in. A typed size equal to it is rejected, so OK needs a real change.
        /// </summary>
        private Size m_szOldInPixels = new Size(0, 0);

        private Size m_szImageSize = new Size(0, 0);

        public SelNewImageSizeWindow(string strMessageString, Size sz)
        {
            InitializeComponent();
            this.Icon = IconManager.GetIcon();
            MaxWidthHeight = 2000;
            this.Owner = Application.Current.MainWindow;

            ImageSize = sz;
            m_szOldInPixels = sz;
            // Width divided by height, fixed from the starting size (800x600 gives 1.333). Both
            // ratio updates use it.
            m_lfInchToPixInUsrDevice = sz.Width / sz.Height;

            if (strMessageString != String.Empty)
            {
                messageLabel.Content = strMessageString;
            }
            // Filling the boxes fires TextChanged. While heightBox is still empty the parse fails,
            // and once both boxes hold the starting size it counts as unchanged, so OK starts
            // disabled.
            widthBox.Text = ((int)sz.Width).ToString();
            heightBox.Text = ((int)sz.Height).ToString();

        }

        private double m_lfInchToPixInUsrDevice;    //宽高比
        public int MaxWidthHeight { get; set; }         //宽高上限
        public Size ImageSize                           //图像尺寸（像素）
        {
            get { return m_szImageSize; }
            set { m_szImageSize = value; }
        }
        /// <summary>
        /// 校验横向，纵向尺寸
        /// </summary>
        /// <param name="gestOkButton">校验后是否更新“确定”按钮的可用状态</param>
        /// <returns></returns>
        public bool ValidateData(bool gestOkButton)
        {
            bool bSuccess = true;
            //判断横纵尺寸是否合理
            try
            {
                // Any parse failure (empty text, letters, a decimal such as "1.5", or a value
                // beyond Int32) goes to the catch, which zeroes both sides. Values that parse are
                // kept in ImageSize even when a later check fails.
                m_szImageSize.Width = Convert.ToInt32(widthBox.Text);//尝试获得数据
                m_szImageSize.Height = Convert.ToInt32(heightBox.Text);//尝试获得数据
            }
            catch (Exception)
            {
                m_szImageSize.Width = 0;
                m_szImageSize.Height = 0;
                bSuccess = false;
            }
            if (m_szImageSize.Width <= 0)//宽度要大于0
            {
                bSuccess = false;
            }
            else if (m_szImageSize.Width > MaxWidthHeight)//宽度要小于上限
            {
                bSuccess = false;
            }

            if (m_szImageSize.Height <= 0)//高度度要大于0
            {
                bSuccess = false;
            }
            else if (m_szImageSize.Height > MaxWidthHeight)//高度要小于上限
            {
                bSuccess = false;
            }

            if (m_szOldInPixels.Height == m_szImageSize.Height && m_szOldInPixels.Width == m_szImageSize.Width)//尺寸未发生变化时
            {
                bSuccess = false;
            }

            // Passing false leaves the button state as it is.
            if (okButton != null)
            {
                if (gestOkButton)
                {
                    if (bSuccess)
                    {
                        okButton.IsEnabled = true;
                    }
                    else
                    {
                        okButton.IsEnabled = false;
                    }
                }
            }

            return bSuccess;

        }

        /// <summary>
        /// 横向数据改变时
        /// </summary>
        private void OnTextChanged_tbWidth(object sender, TextChangedEventArgs e)
        {
            // Recomputes only when the ratio is locked and the user is typing here. The height box
            // this writes to has no focus, so its own TextChanged only validates and does not
            // write back.
            if (m_bKaysPress && widthBox.IsKeyboardFocusWithin)
            {
                UpdateHeightFromWidth();
            }

            ValidateData(true);
        }
        /// <summary>
        /// 纵向数据改变时
        /// </summary>
        private void OnTextChanged_tbHeight(object sender, TextChangedEventArgs e)
        {
            if (m_bKaysPress && heightBox.IsKeyboardFocusWithin)
            {
                UpdateWidthFromHeight();
            }

            ValidateData(true);
        }

        private void OnClick_ok(object sender, RoutedEventArgs e)
        {
            // Re-parses and re-checks both boxes; on failure the dialog stays open.
            if (ValidateData(false))
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            GenericFunctions.SetRenderMode(this);
        }

        private void OnChecked_keepRatio(object sender, RoutedEventArgs e)
        {
            m_bKaysPress = true;
        }
        private void OnUnchecked_keepRatio(object sender, RoutedEventArgs e)
        {
            m_bKaysPress = false;
        }

        private void OnTextInput_tbWidth(object sender, TextCompositionEventArgs e)
        {
        }
        private void OnTextInput_tbHeight(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// 按高度和宽高比计算宽度
        /// </summary>
        private void UpdateWidthFromHeight()
        {
            int tw = 0, th = 0, oldWidth = 0;
            try
            {
                // If either parse fails, tw still equals oldWidth (or both are zero), so the box
                // is left as typed.
                oldWidth = tw = Convert.ToInt32(widthBox.Text);
                th = Convert.ToInt32(heightBox.Text);
                // The cast truncates: at ratio 1.333, a height of 301 gives 401.33, so the width
                // becomes 401.
                tw = (int)(th * m_lfInchToPixInUsrDevice);
                if (tw < 0)
                {
                    tw = 0;
                }
            }
            catch (Exception)
            {
            }
            // Writing only on change avoids a redundant TextChanged.
            if (oldWidth != tw)
            {
                widthBox.Text = tw.ToString();
            }
        }
        /// <summary>
        /// 按宽度和宽高比计算高度
        /// </summary>
        private void UpdateHeightFromWidth()
        {
            int tw = 0, th = 0, oldHeight = 0;
            try
            {
                tw = Convert.ToInt32(widthBox.Text);
                oldHeight = th = Convert.ToInt32(heightBox.Text);
                // For a 800x600 start with width 401 typed: 401 / 1.333 = 300.75, truncated to
                // 300.
                th = (int)(tw / m_lfInchToPixInUsrDevice);
                if (th < 0)
                {
                    th = 0;
                }
            }
            catch (Exception)
            {
            }
            if (oldHeight != th)
            {
                heightBox.Text = th.ToString();
            }
        }
    }
}
