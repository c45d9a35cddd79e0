using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelveBex.Views
{
    public partial class UIToolsOpButtonPlus : UserControl, System.Windows.Markup.IComponentConnector
    {
        private enum PlusButtonState
        {
            Normal,
            Hover,
            Pressed,
        }

        private event EventHandler _uiClick;
        public event EventHandler UiClick
        {
            add
            {
                _uiClick += value;
            }
            remove
            {
                _uiClick -= value;
            }
        }

        public bool Clicked { get; set; }
        private PlusButtonState _nCurrentStatus;
        private PlusButtonState _nLastStatus;

        public UIToolsOpButtonPlus()
        {
            InitializeComponent();
            this.Clicked = false;
            _nCurrentStatus = PlusButtonState.Normal;
            this.Refresh(true);
        }

        public void Refresh(bool bForce = false)
        {
            if (bForce == false
            && _nCurrentStatus == _nLastStatus)
                return;
            _nLastStatus = _nCurrentStatus;
            switch (_nCurrentStatus)
            {
                case PlusButtonState.Normal:
                    ButtonBorder.BorderBrush = Brushes.Transparent;
                    IconPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
                    this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                    break;

                case PlusButtonState.Hover:
                    if (true == this.Clicked)
                    {
                        ButtonBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        IconPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                        this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                    }
                    else
                    {
                        ButtonBorder.BorderBrush = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        IconPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEM_MAIN);
                        this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                    }
                    break;
            }
            return;
        }

        private void _rootGrid_OnMouseEnter(object sender, MouseEventArgs e)
        {
            _nCurrentStatus = PlusButtonState.Hover;
            this.Refresh(true);
        }

        private void _rootGrid_OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.Clicked = false;
            _nCurrentStatus = PlusButtonState.Normal;
            this.Refresh(true);
        }

        private void _rootGrid_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_uiClick != null)
            {
                _uiClick(this, e);
            }
            this.Clicked = true;

            _nCurrentStatus = PlusButtonState.Hover;
            this.Refresh(true);

            return;
        }

        private void _rootGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Clicked = false;
            _nCurrentStatus = PlusButtonState.Hover;
            this.Refresh(true);
            return;
        }
    }
}
