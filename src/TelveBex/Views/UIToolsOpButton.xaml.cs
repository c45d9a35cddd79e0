/*
 * Builds an image-tool button whose look follows the mouse. ImgSel picks one of six icon controls
 * from a numeric string and places it in the grid's middle column, and BtnText fills the label.
 * The mouse handlers wired in the markup move gButtonClick between the idle and hover states.
 * Refresh paints the border, icon, label and background from that state and the Clicked flag,
 * reaching the icon through UpdateMainImageColor, which casts UiTarget by gBtnOpType. Pressing
 * raises UiClick.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using TelveBex.Models;
using System.Windows.Input;
using TelveBex.Tools;

namespace TelveBex.Views
{
    /// <summary>
    /// UIToolsOpButton.xaml 的交互逻辑
    /// </summary>
    public partial class UIToolsOpButton : UserControl
    {
        /// <summary>
        /// Values 1 to 6 match the strings ImgSel accepts; Op_Back, the default of gBtnOpType,
        /// means no icon was chosen.
        /// </summary>
        internal enum ToolKind
        {
            Op_Back = 0,
            Op_Horizontal_mirror = 1,
            Op_Vertical_mirror = 2,
            Op_Negative = 3,
            Op_Rotation_90 = 4,
            Op_Rotation_270 = 5,
            Op_Resize = 6,
        };
        /// <summary>
        /// Refresh paints only Btn_NoClick and Btn_NormalClick; any other state leaves the current
        /// look unchanged.
        /// </summary>
        private enum ButtonState
        {
            Btn_NoClick = 0,
            Btn_NormalClick = 1,
            Btn_NormalClickHighly = 2,
        };
        private UserControl UiTarget;
        private ButtonState gButtonClick;
        /// <summary>
        /// Last state painted by Refresh, compared with gButtonClick so unforced calls skip
        /// repaints when nothing changed.
        /// </summary>
        private ButtonState gButtonClickBefore;
        private string gStrBtnText;
        private ToolKind gBtnOpType;
        /// <summary>
        /// Set by a press and cleared by release or leave; while it is true, the hover look becomes
        /// the filled pressed look.
        /// </summary>
        public bool Clicked { get; set; }

        public event EventHandler UiClick;

        /// <summary>
        /// Write-only; it keeps the text and shows it in the label straight away.
        /// </summary>
        public string BtnText
        {
            set
            {
                gStrBtnText = value;
                ButtonLabel.Text = gStrBtnText;
            }
        }

        /// <summary>
        /// Write-only and expects "1" to "6". Any other string leaves UiTarget null, so no icon is
        /// added and colour updates skip the icon.
        /// </summary>
        public string ImgSel
        {
            set
            {
                // Despite the names, intHeight becomes the icon width and intLeft its height, both
                // 25. The rotation icons get width Convert.ToInt32(25 * 0.8f) = 20.
                int intHeight = 25;
                int intLeft = 25;
                string strValue = value;
                if (strValue == (1).ToString())
                {
                    this.gBtnOpType = ToolKind.Op_Horizontal_mirror;
                    UiTarget = new TelveBex.Views.UiToolsOpHMirrow();
                }
                else if (strValue == (2).ToString())
                {
                    this.gBtnOpType = ToolKind.Op_Vertical_mirror;
                    UiTarget = new TelveBex.Views.UiToolsOpVMirrow();
                }
                else if (strValue == (3).ToString())
                {
                    this.gBtnOpType = ToolKind.Op_Negative;
                    UiTarget = new TelveBex.Views.UiToolsOpNegative();
                }
                else if (strValue == (4).ToString())
                {
                    this.gBtnOpType = ToolKind.Op_Rotation_90;
                    UiTarget = new TelveBex.Views.UiToolsOpRotation90();
                    intHeight = Convert.ToInt32(intHeight * 0.8f);
                }
                else if (strValue == (5).ToString())
                {
                    this.gBtnOpType = ToolKind.Op_Rotation_270;
                    UiTarget = new TelveBex.Views.UiToolsOpRotation270();
                    intHeight = Convert.ToInt32(intHeight * 0.8f);
                }
                else if (strValue == (6).ToString())
                {
                    this.gBtnOpType = ToolKind.Op_Resize;
                    UiTarget = new TelveBex.Views.UiToolsOpResize();
                }

                if(UiTarget != null)
                {
                    UiTarget.Width = intHeight;
                    UiTarget.Height = intLeft;
                    // Column 1 is the Auto column between the 5-unit spacer and the label, so the
                    // icon's width sets that column's size.
                    UiTarget.SetValue(Grid.ColumnProperty, 1);
                    UiTarget.Padding = new Thickness(1.0, 1.0, 1.0, 1.0);
                    ToolGrid.Children.Add(UiTarget);
                }

                // Without force, this repaints only if the hover state changed since the last
                // paint.
                Refresh();
            }
        }
        /// <summary>
        /// Each cast must match the type ImgSel created for the same gBtnOpType. With Op_Back no
        /// branch runs, so this does nothing before ImgSel is set.
        /// </summary>
        private void UpdateMainImageColor(SolidColorBrush brush)
        {
            if (this.gBtnOpType == ToolKind.Op_Horizontal_mirror)
            {
                ((UiToolsOpHMirrow)UiTarget).SetMainColor(brush);
            }
            else if (this.gBtnOpType == ToolKind.Op_Vertical_mirror)
            {
                ((UiToolsOpVMirrow)UiTarget).SetMainColor(brush);
            }
            else if (this.gBtnOpType == ToolKind.Op_Negative)
            {
                ((UiToolsOpNegative)UiTarget).SetMainColor(brush);
            }
            else if (this.gBtnOpType == ToolKind.Op_Rotation_90)
            {
                ((UiToolsOpRotation90)UiTarget).SetMainColor(brush);
            }
            else if (this.gBtnOpType == ToolKind.Op_Rotation_270)
            {
                ((UiToolsOpRotation270)UiTarget).SetMainColor(brush);
            }
            else if (this.gBtnOpType == ToolKind.Op_Resize)
            {
                ((UiToolsOpResize)UiTarget).SetMainColor(brush);
            }
        }

        public UIToolsOpButton()
        {
            InitializeComponent();
            this.Clicked = false;
            this.gButtonClick = ButtonState.Btn_NoClick;
            // Forced because gButtonClickBefore already equals the initial Btn_NoClick, so an
            // unforced call would skip the first paint.
            this.Refresh(true);
        }

        public void Refresh(bool bForce = false)
        {
            // bForce matters when Clicked changes but gButtonClick does not, as on press and
            // release, which both keep Btn_NormalClick.
            if (bForce || gButtonClick != gButtonClickBefore)
            {
                gButtonClickBefore = gButtonClick;
                switch (gButtonClick) {
                case ButtonState.Btn_NoClick:
                    ButtonBorder.BorderBrush = Brushes.Transparent;
                    this.UpdateMainImageColor(new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK));
                    ButtonLabel.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
                    Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                    break;
                case ButtonState.Btn_NormalClick:
                    // A pressed button is filled with the main colour and has a white icon and
                    // label. Otherwise hover shows the main colour as outline, icon and text on
                    // white.
                    if (Clicked)
                    {
                        ButtonBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        this.UpdateMainImageColor(new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE));
                        ButtonLabel.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                        Background = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                    }
                    else
                    {
                        ButtonBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        this.UpdateMainImageColor(new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN));
                        ButtonLabel.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                    }
                    break;
                default:
                    break;
                }
            }
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            this.gButtonClick = ButtonState.Btn_NormalClick;
            this.Refresh(true);
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving clears a press too, so the idle look returns even if the button is still
            // held.
            Clicked = false;
            this.gButtonClick = ButtonState.Btn_NoClick;
            this.Refresh(true);
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            EventHandler handler;
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null invocation. Subscribers run before Clicked is set, so they still see
            // its earlier value.
            handler = UiClick;
            if (handler != null)
            {
                handler(this, e);
            }
            this.Clicked = true;
            this.gButtonClick = ButtonState.Btn_NormalClick;
            this.Refresh(true);
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Release keeps the hover state but drops Clicked, switching from the filled look back
            // to the outlined one.
            this.Clicked = false;
            this.gButtonClick = ButtonState.Btn_NormalClick;
            this.Refresh(true);
        }
    }
}
