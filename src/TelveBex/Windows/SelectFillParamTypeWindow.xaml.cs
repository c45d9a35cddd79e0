/*
 * Modal dialog, owned by the main window, that turns a choice between two radio buttons into a
 * FillParamtype. The constructor may replace the default message and tab text. The OK handler
 * stores the choice in FParamType and ends the dialog with a true result, so callers read
 * FParamType after ShowDialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TelveBex.Tools;

using TelveBex.Models;

namespace TelveBex.Windows
{
    /// <summary>
    /// SelectFillParamTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFillParamTypeWindow : Window
    {
        public SelectFillParamTypeWindow( string strMessageString, string strTabString )
        {
            InitializeComponent( );
            this.Icon = IconManager.GetIcon( );
            this.Owner = Application.Current.MainWindow;

            ///判断传入的内容是否为空，当不为空时替换掉原始内容
            if(strMessageString != null && strMessageString != "")
            {
                MessageLabel.Content = strMessageString;
            }

            // Null or empty arguments keep the text set in the XAML.
            if(strTabString != null && strTabString != "")
            {
                TabRadioButton.Content = EnumHelper.GetEnumText<FillParamtype>(FillParamtype.TAB) + strTabString + EnumHelper.GetEnumText<NullEnumTypeString>(NullEnumTypeString.EmptyString);
            }
            

        }
        public enum FillParamtype : UInt32
        {
            ALL = 0,
            TAB = 1

        }
        /// <summary>
        /// Defaults to ALL (0) until OK is pressed.
        /// </summary>
        private FillParamtype m_FillParamType;

        public FillParamtype FParamType
        {
            get
            {
                return m_FillParamType;
            }
            set
            {
                m_FillParamType = value;
            }
        }


        ///<summary> 窗口style </summary>
        private void StyleSet(object sender, RoutedEventArgs e) => GenericFunctions.SetRenderMode(this);


        private void m_bOKButton_Click(object sender,RoutedEventArgs e)
        {

            // IsChecked is a nullable bool, so an All button that is unchecked or indeterminate
            // leads to TAB.
            if (this.AllRadioButton.IsChecked == true)
            {
                FParamType = FillParamtype.ALL;
            }
            else
            {
                FParamType = FillParamtype.TAB;
            }
            this.DialogResult = true;
            this.Close( );
        }
    }
}
