using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelveBex.Views
{
    public partial class UIToolsOpButtonMinus : UserControl, System.Windows.Markup.IComponentConnector
    {
        internal enum MinusButtonState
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
        private MinusButtonState _nCurrentStatus;
        private MinusButtonState _nLastStatus;

        public UIToolsOpButtonMinus()
        {
            InitializeComponent();
            this.Clicked = false;
            _nCurrentStatus = MinusButtonState.Normal;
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
                case MinusButtonState.Normal:
                    ButtonBorder.BorderBrush = Brushes.Transparent;
                    IconPath.Fill = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
                    this.Background = new SolidColorBrush(GenericConst.COLORS_SYSTEMWHITE);
                    break;

                case MinusButtonState.Hover:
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
            _nCurrentStatus = MinusButtonState.Hover;
            this.Refresh(true);
        }

        private void _rootGrid_OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.Clicked = false;
            _nCurrentStatus = MinusButtonState.Normal;
            this.Refresh(true);
        }

        private void _rootGrid_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_uiClick != null)
            {
                _uiClick(this, e);

                this.Clicked = true;
                _nCurrentStatus = MinusButtonState.Hover;
                this.Refresh(true);
            }
            return;
        }

        private void _rootGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Clicked = false;
            _nCurrentStatus = MinusButtonState.Hover;
            this.Refresh(true);
            return;
        }
    }

}
