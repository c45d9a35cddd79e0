/*
 * A user control that is its own binding source and exposes a replaceable main brush, raising
 * PropertyChanged on each assignment so bindings in its markup refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelveBex.Views
{
	/// <summary>
	/// UIMainBTool.xaml 的交互逻辑
	/// </summary>
	public partial class UIMainBTool : UserControl, System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private System.Windows.Media.Brush _mainColor = new System.Windows.Media.SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);

		public System.Windows.Media.Brush MainColor
		{
			get { return _mainColor; }
			// Notifies on every set, even when the same brush is assigned again.
			set
			{
				_mainColor = value;
				OnPropertyChanged("MainColor");
			}
		}
		public UIMainBTool()
		{
			InitializeComponent();
			// Setting DataContext before assigning MainColor lets bindings resolve against this
			// control and receive the initial brush.
			this.DataContext = this;
			MainColor = new System.Windows.Media.SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
		}

		public void SetMainColor(System.Windows.Media.SolidColorBrush sb)
		{
			MainColor = sb;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
