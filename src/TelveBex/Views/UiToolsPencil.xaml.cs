/*
 * Toolbar pencil icon with a changeable colour: the control is its own DataContext, so bindings to
 * MainColor resolve against it, and every assignment through the property or SetMainColor raises
 * PropertyChanged so those bindings update.
 */
using System.ComponentModel;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelveBex.Models.ToolsItems;

namespace TelveBex.Views
{
	public partial class UiToolsPencil : UserControl, INotifyPropertyChanged
	{
		private Brush _mainColor;

		public Brush MainColor
		{
			get
			{
				return this._mainColor;
			}
			set
			{
				this._mainColor = value;
				// Raised on every set, even when the same brush is assigned again.
				this.OnPropertyChanged("MainColor");
			}
		}

		public UiToolsPencil()
		{
			this.InitializeComponent();
			this.DataContext = this;
			this.MainColor = new SolidColorBrush(GenericConst.COLORS_SYSTEMSEMIBLACK);
		}

		public void SetMainColor(SolidColorBrush sb)
		{
			this.MainColor = sb;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		[SecuritySafeCritical]
		static UiToolsPencil()
		{
			// The static constructor runs once, before the first instance is created or a static
			// member is used.
			SetDateTimeTag.InitializeResolverHook();
		}
	}
}
