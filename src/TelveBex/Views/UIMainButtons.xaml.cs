/*
 * Builds a navigation button whose icon page is picked by ImgSel, then paints the icon, caption
 * and background from a selection state. Callers set ImgSel once to create the icon page, then
 * call IsSelected to switch between normal, selected and disabled. Both paths end in Refresh,
 * which repaints only when the state differs from the last painted one, unless forced. Mouse
 * clicks on the button are passed on as UiClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelveBex.Views
{
    /// <summary>
    /// UIMainButtons.xaml 的互動邏輯
    /// </summary>
    public partial class UIMainButtons : UserControl
    {
        /// <summary>
        /// Raised with this control as the sender and the mouse arguments from Btn_Click; nothing
        /// is raised when no handler is attached.
        /// </summary>
        public event EventHandler UiClick;
        /// <summary>
        /// Icon page created by ImgSel; it stays null until a value from "1" to "5" is set, and
        /// while null Refresh skips the enabled painting.
        /// </summary>
        UserControl mPage = null;

        enum SelectionState
        {
            Normal = 0, Selected, Disabled,
        }
        enum ButtonKind
        {
            None = 0, Load, Save, Port, Tool, Help
        }

        /// <summary>
        /// State that Refresh last painted; it is compared with mBtnSel to skip repeated repaints.
        /// </summary>
        SelectionState mOldBtnSel = SelectionState.Normal;
        SelectionState mBtnSel = SelectionState.Normal;
        /// <summary>
        /// Selects the cast SetMainColor applies to mPage, so it must always match the page type
        /// that ImgSel created.
        /// </summary>
        ButtonKind mBtnPage;

        /// <summary>
        /// Write-only; the text goes straight into the caption block.
        /// </summary>
        public string BtnText { set { mBtnText = value; caption.SetValue(TextBlock.TextProperty, mBtnText); } }


        string mBtnText;

        private void Btn_Click(object sender, MouseButtonEventArgs e)
        {
            if (UiClick != null)
                UiClick(this, e);
        }

        public string ImgSel
        {
            set
            {
                int w = 50, h = 50;

                // Values other than "1" to "5" change nothing here, so mPage and mBtnPage keep
                // their earlier values.
                switch (value)
                {
                    case "1":
                        w = 50; h = 50;
                        mBtnPage = ButtonKind.Load;
                        mPage = new UIMainBLoad();
                        break;
                    case "2":
                        w = 50; h = 50;
                        mBtnPage = ButtonKind.Save;
                        mPage = new UIMainBSave();
                        break;
                    case "3":
                        w = 50; h = 50;
                        mBtnPage = ButtonKind.Port;
                        mPage = new UIMainBPort();
                        break;
                    case "4":
                        w = 50; h = 50;
                        mBtnPage = ButtonKind.Tool;
                        mPage = new UIMainBTool();
                        break;
                    case "5":
                        // The help icon is narrower: 50 * 0.7 gives a width of 35, and the height
                        // stays 50.
                        w = Convert.ToInt32(w * 0.7D); h = 50;
                        mBtnPage = ButtonKind.Help;
                        mPage = new UIMainBHelp();
                        break;
                }

                if (mPage != null)
                {
                    mPage.Width = w;
                    mPage.Height = h;
                    mPage.SetValue(Grid.ColumnProperty, 0);
                    mPage.Padding = new Thickness(5, 5, 5, 5);
                    mainGrid.Children.Add(mPage);
                }
                // Not forced, so while the state is still Normal this returns before painting
                // anything.
                Refresh();
            }
        }

        public UIMainButtons()
        {
            InitializeComponent();
        }

        private void SetMainColor(SolidColorBrush b)
        {
            if (mBtnPage == ButtonKind.Load)
                ((UIMainBLoad)mPage).SetMainColor(b);
            else if (mBtnPage == ButtonKind.Save)
                ((UIMainBSave)mPage).SetMainColor(b);
            else if (mBtnPage == ButtonKind.Port)
                ((UIMainBPort)mPage).SetMainColor(b);
            else if (mBtnPage == ButtonKind.Tool)
                ((UIMainBTool)mPage).SetMainColor(b);
            else if (mBtnPage == ButtonKind.Help)
                ((UIMainBHelp)mPage).SetMainColor(b);
        }

        /// <summary>
        /// Repaints on enable changes, even when the selection state is unchanged.
        /// </summary>
        private void Ui_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Refresh(true);
        }

        public void Refresh(bool bForce = false)
        {
            // Returns early when the state matches the last painted one, unless bForce is true.
            if (bForce == false && mBtnSel == mOldBtnSel) return;

            mOldBtnSel = mBtnSel;

            // The control must be enabled and the state must not be Disabled; if either check
            // fails, the disabled colours are painted.
            if (IsEnabled == true && mBtnSel != SelectionState.Disabled)
            {
                if (mPage != null)
                {
                    if (mBtnSel == SelectionState.Selected)
                    {
                        SetMainColor(new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE));
                        mainGrid.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN_SEL);
                    }
                    else
                    {
                        SetMainColor(new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE));
                        mainGrid.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                    }
                    caption.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                }
            }
            else
            {
                // This branch recolours the icon and caption but leaves the grid background as it
                // was last painted.
                SetMainColor(new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN_DISABLE));
                caption.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN_DISABLE);
            }
        }

        public void IsSelected(bool bsel)
        {
            // A disabled control always becomes Disabled, whatever bsel asks for.
            if (IsEnabled == true)
            {
                if (bsel == true)
                    this.mBtnSel = SelectionState.Selected;
                else
                    this.mBtnSel = SelectionState.Normal;
            }
            else
            {
                this.mBtnSel = SelectionState.Disabled;
            }
            Refresh();
        }
    }
}
