using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelveBex.Views
{
    public class UIToolsOpButtonMinus : UserControl, System.Windows.Markup.IComponentConnector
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

        internal System.Windows.Controls.Border ButtonBorder;
        internal System.Windows.Controls.Grid ButtonGrid;
        internal System.Windows.Shapes.Path IconPath;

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

        private bool _bInitialized = false;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_bInitialized)
            {
                return;
            }
            _bInitialized = true;
            System.Uri resourceLocater = new System.Uri("/TelveBex;component/views/uitoolsopbuttonminus.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.ButtonBorder = ((System.Windows.Controls.Border)(target));
                    return;
                case 2:
                    this.ButtonGrid = ((System.Windows.Controls.Grid)(target));
                    this.ButtonGrid.MouseEnter += new System.Windows.Input.MouseEventHandler(this._rootGrid_OnMouseEnter);

                    this.ButtonGrid.MouseLeave += new System.Windows.Input.MouseEventHandler(this._rootGrid_OnMouseLeave);

                    this.ButtonGrid.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this._rootGrid_OnMouseDown);

                    this.ButtonGrid.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this._rootGrid_OnMouseUp);

                    return;
                case 3:
                    this.IconPath = ((System.Windows.Shapes.Path)(target));
                    return;
                default:
                    this._bInitialized = true;
                    return;
            }
        }
    }

}
