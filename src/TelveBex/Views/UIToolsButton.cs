/*
 * Builds an image-editor toolbar button whose icon, size and colours are set from code. Setting
 * ImgSel maps a numeric string to a ToolKind and a matching icon control, sizes the icon, places
 * it in column 0 of ToolGrid and asks Refresh to paint it. IsSelected and the IsEnabledChanged
 * handler move currentState, and Refresh compares it with shownState to decide whether to recolour
 * the border, icon and label through SetIconColor. A left-button release on the grid raises
 * UiClick to its subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Threading;
using TelveBex.Models.ToolsItems;
using TelveBex.Communication;
using TelveBex.Models;
using Custom.Tools.APIProxy.Message;
using TelveBex.Tools;
using System.Xml.Linq;

namespace TelveBex.Views
{
    /// <summary>
    /// UIToolsButton.xaml 的交互逻辑
    /// </summary>
    public partial class UIToolsButton : UserControl
    {
        /// <summary>
        /// Idle is painted according to IsChecked. Active is set whenever the control is disabled
        /// and is painted grey. Hovered is set by IsSelected(true) but has no paint branch in
        /// Refresh, so the previous colours stay.
        /// </summary>
        private enum ToolState
        {
            Idle,
            Hovered,
            Active
        }

        /// <summary>
        /// The numeric values equal the strings ImgSel switches on, for example Pencil = 11 for
        /// "11", with gaps between groups. ImgSel never assigns Default (0), and no branch in
        /// SetIconColor matches it.
        /// </summary>
        internal enum ToolKind
        {
            Default,
            Invert,
            Black,
            White,
            Pencil = 11,
            Brush,
            Fill,
            Erase,
            Select,
            Cut = 20,
            Blackmark,
            SControl,
            Preview = 30,
            Fit,
            PreviewSecondary
        }

        private EventHandler uiClick;

        /// <summary>
        /// Created by ImgSel and null until a recognised value is set. SetIconColor casts it to the
        /// concrete class implied by toolKind, so these two fields must always be set together.
        /// </summary>
        UserControl toolIcon;
        /// <summary>
        /// The state most recently requested by IsSelected or by an enable change.
        /// </summary>
        private ToolState currentState;
        /// <summary>
        /// The state Refresh last painted, so a non-forced Refresh can skip repainting when nothing
        /// changed.
        /// </summary>
        private ToolState shownState;
        private string buttonText;
        private ToolKind toolKind;
        private bool isChecked;

        /// <summary>
        /// Subscribing reads uiClick, builds the combined delegate, and swaps it in only if the
        /// field still holds the value that was read. If another thread changed the field in
        /// between, the loop retries with the newer value, so no concurrent subscription is lost.
        /// </summary>
        public event EventHandler UiClick
        {
            add
            {
                EventHandler ThreadSafetyBuffer = uiClick;
                EventHandler previous;
                do
                {
                    previous = ThreadSafetyBuffer;
                    EventHandler value2 = (EventHandler)Delegate.Combine(previous, value);
                    ThreadSafetyBuffer = Interlocked.CompareExchange(ref uiClick, value2, previous);
                }
                while (ThreadSafetyBuffer != previous);
            }
            // Mirrors add using Delegate.Remove. Removing a handler that was never subscribed
            // leaves the list unchanged.
            remove
            {
                EventHandler ThreadSafetyBuffer = uiClick;
                EventHandler previous;
                do
                {
                    previous = ThreadSafetyBuffer;
                    EventHandler value2 = (EventHandler)Delegate.Remove(previous, value);
                    ThreadSafetyBuffer = Interlocked.CompareExchange(ref uiClick, value2, previous);
                }
                while (ThreadSafetyBuffer != previous);
            }
        }

        /// <summary>
        /// Only stores the flag. The new colours appear on the next Refresh that repaints, which
        /// needs a state change or bForce set to true.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
            }
        }


        /// <summary>
        /// Write-only. The label text updates immediately.
        /// </summary>
        public string BtnText
        {
            set
            {
                buttonText = value;
                LabelText.Text = buttonText;
            }
        }


        public string ImgSel
        {
            set
            {
                // num is the icon width and num2 its height. Both are 25 unless a case below
                // changes them.
                int num = 25;
                int num2 = 25;
                // For this one value the icon column collapses to zero width, no icon is created,
                // and only Refresh runs.
                if (value == SetDateTimeTag.DecodeLiteral(null, 7, 1553391421))
                {
                    ToolGrid.ColumnDefinitions[0].Width = new GridLength(0.0);
                    Refresh(false);
                    return;
                }

                // The panel height is set before the switch, so it is always 25, even when a case
                // below shrinks num2.
                ToolPanel.Height = num2;
                // An unmatched string leaves toolKind and toolIcon as they were.
                switch (value)
                {
                    case "1":
                        {
                            toolKind = ToolKind.Invert;

                            this.toolIcon = new UiToolsInvert();
                            break;
                        }

                    case "2":
                        toolKind = ToolKind.Black;
                        this.toolIcon = new UiToolsBlack();
                        break;
                    case "3":
                        toolKind = ToolKind.White;
                        this.toolIcon = new UiToolsWhite();
                        break;
                    case "11":
                        {
                            toolKind = ToolKind.Pencil;

                            this.toolIcon = new UiToolsPencil();
                            break;
                        }

                    case "12":
                        toolKind = ToolKind.Brush;
                        this.toolIcon = new UiToolsBrush();
                        break;
                    case "13":
                        toolKind = ToolKind.Fill;
                        this.toolIcon = new UiToolsFill();
                        break;
                    case "14":
                        {
                            toolKind = ToolKind.Erase;

                            this.toolIcon = new UiToolsErase();
                            break;
                        }

                    case "15":
                        toolKind = ToolKind.Select;
                        this.toolIcon = new UiToolsSelect();
                        break;
                    case "20":
                        toolKind = ToolKind.Cut;
                        this.toolIcon = new UiToolsCut();
                        // Cut is drawn shorter. In integer arithmetic 25 * 6 / 10 = 15, giving a
                        // 25 x 15 icon.
                        num2 = num2 * 6 / 10;
                        break;
                    case "21":
                        {
                            toolKind = ToolKind.Blackmark;

                            this.toolIcon = new UiToolsBlackmark();
                            break;
                        }

                    case "22":
                        toolKind = ToolKind.SControl;
                        this.toolIcon = new UiToolsSControl();
                        break;
                    case "30":
                        toolKind = ToolKind.Preview;
                        this.toolIcon = new UiToolsPreview();
                        // Same reduction as Cut: the icon is 25 x 15.
                        num2 = num2 * 6 / 10;
                        break;
                    case "31":
                        toolKind = ToolKind.Fit;
                        this.toolIcon = new UiToolsFit();
                        break;
                    case "32":
                        // The secondary preview reuses the Preview icon at a larger base. 35 * 6 /
                        // 10 = 21, so the icon is 35 x 21.
                        num = 35;
                        num2 = 35;
                        toolKind = ToolKind.PreviewSecondary;
                        this.toolIcon = new UiToolsPreview();
                        num2 = num2 * 6 / 10;
                        break;
                }

                // Null only when no recognised value has ever been set. In that case nothing is
                // added to the grid or painted.
                if (this.toolIcon != null)
                {
                    this.toolIcon.Width = num;
                    this.toolIcon.Height = num2;
                    // Column 0 has Auto width, so the column follows the icon size. The label sits
                    // in column 1.
                    this.toolIcon.SetValue(Grid.ColumnProperty, 0);
                    this.toolIcon.Padding = new Thickness(1.0, 1.0, 1.0, 1.0);
                    this.ToolGrid.Children.Add(this.toolIcon);
                    Refresh(false);
                }
            }
        }

        /// <summary>
        /// Each branch casts toolIcon to the icon class that ImgSel created for the current
        /// toolKind, so a mismatched pair would throw InvalidCastException. With toolKind at
        /// Default no branch runs and the icon keeps its colour.
        /// </summary>
        private void SetIconColor(SolidColorBrush b)
        {
            if (toolKind == ToolKind.Black)
            {
                ((UiToolsBlack)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.White)
            {
                ((UiToolsWhite)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Invert)
            {
                ((UiToolsInvert)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Pencil)
            {
                ((UiToolsPencil)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Brush)
            {
                ((UiToolsBrush)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Fill)
            {
                ((UiToolsFill)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Erase)
            {
                ((UiToolsErase)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Select)
            {
                ((UiToolsSelect)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Cut)
            {
                ((UiToolsCut)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Blackmark)
            {
                ((UiToolsBlackmark)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.SControl)
            {
                ((UiToolsSControl)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Preview)
            {
                ((UiToolsPreview)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.Fit)
            {
                ((UiToolsFit)this.toolIcon).SetMainColor(b);
            }
            else if (toolKind == ToolKind.PreviewSecondary)
            {
                ((UiToolsPreview)this.toolIcon).SetMainColor(b);
            }
        }

        public UIToolsButton()
        {
            // Must run first so the named XAML elements exist before any setter or Refresh touches
            // them.
            InitializeComponent();
            // currentState and shownState both start at Idle here.
            IsChecked = false;
        }

        /// <summary>
        /// Wired to ToolGrid in the XAML. It passes this button as sender and the mouse arguments
        /// as the EventArgs, and does nothing when there are no subscribers.
        /// </summary>
        private void ToolGrid_MouseLeftButtonUp(object b, MouseButtonEventArgs c)
        {
            if (uiClick != null)
            {
                uiClick(this, c);
            }
        }

        public void Refresh(bool bForce = false)
        {
            // A fresh control has both states at Idle, so a non-forced call, such as the one in
            // ImgSel, paints nothing until the state changes. Pass true to repaint after changing
            // IsChecked.
            if (bForce || currentState != shownState)
            {
                shownState = currentState;
                if (currentState == ToolState.Idle)
                {
                    if (IsChecked)
                    {
                        // A checked idle button shows the main system colour on its border, icon
                        // and label.
                        HighlightBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        SetIconColor(new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN));
                        LabelText.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                    }
                    else
                    {
                        // An unchecked idle button hides its border and draws the icon and label
                        // in semi-black.
                        HighlightBorder.BorderBrush = Brushes.Transparent;
                        SetIconColor(new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK));
                        LabelText.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
                    }
                }
                else if (currentState == ToolState.Active)
                {
                    // The disabled look is applied regardless of IsChecked. The border is cleared
                    // and the icon and label turn grey.
                    HighlightBorder.BorderBrush = Brushes.Transparent;
                    SetIconColor(new SolidColorBrush(GenericConst.COLORS_SYSTEMGREY));
                    LabelText.Foreground = new SolidColorBrush(GenericConst.COLORS_SYSTEMGREY);
                }
            }
        }

        public void IsSelected(bool bsel)
        {
            // A disabled control always goes to Active, whatever bsel says. Otherwise true means
            // Hovered and false means Idle.
            if (!IsEnabled)
            {
                currentState = ToolState.Active;
            }
            else if (bsel)
            {
                currentState = ToolState.Hovered;
            }
            else
            {
                currentState = ToolState.Idle;
            }

            // Repaints only if the chosen state differs from the one last shown.
            Refresh();
        }

        /// <summary>
        /// Wired in the XAML. Re-enabling always returns the button to Idle and drops any Hovered
        /// state, and disabling sets Active so Refresh paints the grey look.
        /// </summary>
        private void UserControl_IsEnabledChanged(object b, DependencyPropertyChangedEventArgs c)
        {
            if (!IsEnabled)
            {
                currentState = ToolState.Active;
            }
            else
            {
                currentState = ToolState.Idle;
            }

            Refresh();
        }
    }
}
