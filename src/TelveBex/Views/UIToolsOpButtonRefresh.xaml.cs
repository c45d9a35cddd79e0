/*
 * Drives the refresh button's look from mouse input on its inner grid. The enter, down, up and
 * leave handlers each set a state and the Clicked flag, then call Refresh to repaint the border,
 * icon fill and control background. Mouse down also raises UiClick to subscribers. Refresh skips
 * repainting when the state equals the last painted one, unless it is forced.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelveBex.Views
{
    /// <summary>
    /// UIToolsOpButtonRefresh.xaml 的交互逻辑
    /// </summary>
    public partial class UIToolsOpButtonRefresh : UserControl
    {
        /// <summary>
        /// Raised on every mouse down over the grid, whatever the button, with the mouse event
        /// arguments passed on as the EventArgs.
        /// </summary>
        public event EventHandler UiClick;

        internal enum RefreshButtonState
        {
            Normal,
            Hover,
            Pressed
        };

        /// <summary>
        /// Only changes the Hover look: when true the icon turns white on a main-colour background,
        /// otherwise the icon is main-colour on white.
        /// </summary>
        public bool Clicked { get; set; }

        /// <summary>
        /// The state to paint next; Refresh compares it with oldCnableStatus.
        /// </summary>
        RefreshButtonState nCnableStatus = RefreshButtonState.Normal;

        /// <summary>
        /// The state last painted, so an unforced Refresh can skip work when nothing changed.
        /// </summary>
        RefreshButtonState oldCnableStatus = RefreshButtonState.Normal;

        public UIToolsOpButtonRefresh()
        {
            InitializeComponent();
            Clicked = false;
            nCnableStatus = RefreshButtonState.Normal;
            // Forced because both states already equal Normal, so an unforced call would paint
            // nothing.
            Refresh(true);
        }

        public void Refresh(bool bForce = false)//刷新
        {
            // Every shown caller passes true, so a repaint always happens on mouse input.
            if (bForce || nCnableStatus != oldCnableStatus)
            {
                oldCnableStatus = nCnableStatus;
                if (nCnableStatus == RefreshButtonState.Normal)
                {
                    ButtonBorder.BorderBrush = Brushes.Transparent;
                    ButtonPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
                    this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                }
                if (nCnableStatus == RefreshButtonState.Pressed)
                {
                    // Only the background is set here; the border and icon keep whatever colours
                    // were painted before.
                    this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                }
                if (nCnableStatus == RefreshButtonState.Hover)
                {
                    if (Clicked)
                    {
                        ButtonBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        ButtonPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                        this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                    }
                    else
                    {
                        ButtonBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        ButtonPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                    }
                }
            }
        }

        private void Mouse_Enter_Refresh(object sender, MouseEventArgs e)
        {
            nCnableStatus = RefreshButtonState.Hover;
            Refresh(true);
        }

        private void Mouse_Leave_Refresh(object sender, MouseEventArgs e)
        {
            // Clearing Clicked here means re-entering after a press shows the plain hover look,
            // not the pressed one.
            Clicked = false;
            nCnableStatus = RefreshButtonState.Normal;
            Refresh(true);
        }

        private void grd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (UiClick != null)
            {
                // Subscribers run before the pressed colours are applied below.
                UiClick(this, e);
            }
            Clicked = true;
            nCnableStatus = RefreshButtonState.Hover;
            Refresh(true);
        }

        private void grd_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The pointer is still over the grid, so the button returns to the plain hover look.
            Clicked = false;
            nCnableStatus = RefreshButtonState.Hover;
            Refresh(true);
        }
    }
}
