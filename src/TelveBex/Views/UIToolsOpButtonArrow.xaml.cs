/*
 * Draws an arrow button whose background, border and arrow colours follow mouse activity over its
 * grid. Each mouse handler sets the requested state and the Clicked flag, then calls Refresh.
 * Refresh copies the requested state into the applied one and assigns new brushes. Mouse down also
 * raises UiClick to the host before repainting, so the host sees the click on press rather than on
 * release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using TelveBex.Models;
using TelveBex.Tools;

namespace TelveBex.Views
{
    /// <summary>
    /// UIToolsOpButtonArrow.xaml 的交互逻辑
    /// </summary>
    public partial class UIToolsOpButtonArrow : UserControl
    {
        /// <summary>
        /// 按钮当前的状态
        /// 
        /// Normal：鼠标未在控件上移动时的状态
        /// 
        /// Hover：鼠标在控件上移动时的状态
        /// 
        /// Pressed：鼠标按下时的状态
        ///
        /// </summary>
        private enum ButtonState
        {
            Normal = 0,
            Hover = 1,
            Pressed = 2,
        }

        #region Property
        /// <summary>
        /// Chooses between the filled and outline hover looks in Refresh; it is true only between a
        /// mouse down and the next mouse up or leave.
        /// </summary>
        public bool Clicked { get => mClicked; set => mClicked = value; }

        /// <summary>
        /// 自定义的按钮控件点击事件,把事件传出到外部使用
        /// </summary>
        public event System.EventHandler UiClick;
        #endregion ////end Property////


        #region FiledDefinition
        /// <summary>
        /// Requested state. The field below holds the state last painted, and Refresh skips work
        /// when the two match unless it is forced.
        /// </summary>
        private ButtonState mEUpDownArrowState = ButtonState.Normal;
        private ButtonState mCurUpDownArrowState = ButtonState.Normal;
        private bool mClicked;
        #endregion ////end FiledDefinition////

        public UIToolsOpButtonArrow()
        {
            InitializeComponent();
            this.Clicked = false;
            mEUpDownArrowState = ButtonState.Normal;
            // Forced because both fields start as Normal, so an unforced call would paint nothing.
            Refresh(true);
        }

        #region PubilcEventHandler

        public void Refresh(bool bForce = false)
        {
            if (bForce == true || mEUpDownArrowState != mCurUpDownArrowState)
            {
                mCurUpDownArrowState = mEUpDownArrowState;
                // States with no case here leave the previous brushes in place.
                switch (mEUpDownArrowState)
                {
                    case ButtonState.Normal:
                        this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                        outerBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        arrowPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        break;
                    case ButtonState.Hover:
                        // Held down: an inverted look, with the main colour as fill and a white
                        // arrow.
                        if (this.Clicked)
                        {
                            outerBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                            arrowPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                            this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        }
                        else
                        {
                            outerBorder.BorderBrush = Brushes.Transparent;
                            arrowPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
                            this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                        }
                        break;
                }
            }
        }
        #endregion

        #region ControlEventHander

        /// <summary>
        /// Runs on every mouse movement, and the forced refresh repaints each time even though the
        /// state stays Hover.
        /// </summary>
        private void ButtonBaseControl_MouseMove(object sender, MouseEventArgs e)
        {
            mEUpDownArrowState = ButtonState.Hover;
            this.Refresh(true);
        }

        private void ButtonBaseControl_MouseLeftLeave(object sender, MouseEventArgs e)
        {
            // Clearing here keeps the pressed look from staying if the button is released outside
            // the control.
            this.Clicked = false;
            mEUpDownArrowState = ButtonState.Normal;
            this.Refresh(true);
        }

        private void ButtonBaseControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The null check skips the call when no host has subscribed.
            if (UiClick != null)
            {
                this.UiClick(this, e);
            }
            this.Clicked = true;
            mEUpDownArrowState = ButtonState.Hover;
            this.Refresh(true);
        }

        private void ButtonBaseControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Clicked = false;
            // Stays Hover because the pointer is still over the grid after release.
            mEUpDownArrowState = ButtonState.Hover;
            this.Refresh(true);
        }

        #endregion ////end ControlEventHander////
    }
}
