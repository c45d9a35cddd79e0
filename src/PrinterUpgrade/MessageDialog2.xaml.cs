/*
 * Shows a message box whose visible buttons come from a MessageBoxButton value. Each constructor
 * fills the message and bold caption, optionally sets the window title, then calls SetButtons. A
 * button click stores the matching MessageBoxResult and closes the window, so callers read Result
 * after ShowDialog returns. A mouse press on the message text copies it to the clipboard.
 */
using System.Windows;
using System.Windows.Input;
using TelveBex;
using TelveBex.Tools;
using TelveBex.Models.ToolsItems;

namespace PrinterUpgrade
{
	/// <summary>
	/// Interaction logic for MessageDialog2.xaml
	/// </summary>
	internal sealed partial class MessageDialog2 : Window
	{
		public const string Padding = "     ";

		/// <summary>
		/// Stays MessageBoxResult.None, the enum's zero value, when the window is closed from its
		/// title bar instead of by one of the four buttons.
		/// </summary>
		private MessageBoxResult dialog_Result_;

		internal string WindowTitle
		{
			get
			{
				return this.Title;
			}
			set
			{
				this.Title = value;
			}
		}

		internal string Message
		{
			get
			{
				return this.MessageText.Text;
			}
			set
			{
				// The setter appends a decoded suffix, so the getter returns the assigned text
				// plus that suffix.
				this.MessageText.Text = string.Concat(value, BlackmarkAutosetTag.DecryptString(14L, 1070618336, 8, 2));
			}
		}

		internal string Caption
		{
			get
			{
				return (string)this.CaptionLabel.Content;
			}
			set
			{
				this.CaptionLabel.Content = value;
			}
		}

		internal string OkButtonText
		{
			get
			{
				// Returns Content.ToString() of whatever CreateButtonContent built, so it need not
				// match the string given to the setter; the other button text properties behave
				// the same way.
				return this.OkButton.Content.ToString();
			}
			set
			{
				this.OkButton.Content = GenericFunctions.CreateButtonContent(value);
			}
		}

		internal string CancelButtonText
		{
			get
			{
				return this.CancelButton.Content.ToString();
			}
			set
			{
				this.CancelButton.Content = GenericFunctions.CreateButtonContent(value);
			}
		}

		internal string YesButtonText
		{
			get
			{
				return this.YesButton.Content.ToString();
			}
			set
			{
				this.YesButton.Content = GenericFunctions.CreateButtonContent(value);
			}
		}

		internal string NoButtonText
		{
			get
			{
				return this.NoButton.Content.ToString();
			}
			set
			{
				this.NoButton.Content = GenericFunctions.CreateButtonContent(value);
			}
		}

		public MessageBoxResult Result
		{
			get
			{
				return this.dialog_Result_;
			}
			set
			{
				this.dialog_Result_ = value;
			}
		}

		internal MessageDialog2(string _msg, string _tit)
		{
			this.InitializeComponent();
			base.Icon = IconManager.GetIcon();
			// Owner is set before the window is shown so that CenterOwner can place the dialog
			// over that window.
			base.Owner = MainWindow.currentIstance;
			this.Message = _msg;
			this.Caption = _tit;
			this.SetButtons(System.Windows.MessageBoxButton.OK);
		}

		internal MessageDialog2(string _msg, string _tit, string _cod)
		{
			this.InitializeComponent();
			base.Icon = IconManager.GetIcon();
			base.Owner = MainWindow.currentIstance;
			this.Message = _msg;
			this.Caption = _tit;
			this.WindowTitle = _cod;
			this.SetButtons(System.Windows.MessageBoxButton.OK);
		}

		internal MessageDialog2(string _msg, string _tit, string _cod, System.Windows.MessageBoxButton _buttons)
		{
			this.InitializeComponent();
			base.Icon = IconManager.GetIcon();
			base.Owner = MainWindow.currentIstance;
			this.Message = _msg;
			this.Caption = _tit;
			this.WindowTitle = _cod;
			this.SetButtons(_buttons);
		}

		/// <summary>
		/// Every branch sets all four buttons, so the outcome doesn't depend on XAML defaults. For
		/// example, YesNo shows Yes and No and hides OK and Cancel. MessageBoxButton.OK and any
		/// unlisted value take the default branch.
		/// </summary>
		private void SetButtons(System.Windows.MessageBoxButton _buttons)
		{
			switch (_buttons)
			{
				case System.Windows.MessageBoxButton.OKCancel:
					this.OkButton.Visibility = Visibility.Visible;
					this.CancelButton.Visibility = Visibility.Visible;
					this.YesButton.Visibility = Visibility.Collapsed;
					this.NoButton.Visibility = Visibility.Collapsed;
					break;
				case System.Windows.MessageBoxButton.YesNoCancel:
					this.YesButton.Visibility = Visibility.Visible;
					this.NoButton.Visibility = Visibility.Visible;
					this.CancelButton.Visibility = Visibility.Visible;
					this.OkButton.Visibility = Visibility.Collapsed;
					break;
				case System.Windows.MessageBoxButton.YesNo:
					this.YesButton.Visibility = Visibility.Visible;
					this.NoButton.Visibility = Visibility.Visible;
					this.OkButton.Visibility = Visibility.Collapsed;
					this.CancelButton.Visibility = Visibility.Collapsed;
					break;
				default:
					this.OkButton.Visibility = Visibility.Visible;
					this.YesButton.Visibility = Visibility.Collapsed;
					this.NoButton.Visibility = Visibility.Collapsed;
					this.CancelButton.Visibility = Visibility.Collapsed;
					break;
			}
		}

		/// <summary>
		/// DialogResult is never set, so ShowDialog itself reports false; callers must use Result
		/// instead.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.dialog_Result_ = MessageBoxResult.OK;
			base.Close();
		}

		/// <summary>
		/// This button has no IsCancel in the XAML, so the Escape key does not reach this handler.
		/// </summary>
		private void btnAnnull_Click(object sender, RoutedEventArgs e)
		{
			this.dialog_Result_ = MessageBoxResult.Cancel;
			base.Close();
		}

		private void btnYes_Click(object sender, RoutedEventArgs e)
		{
			this.dialog_Result_ = MessageBoxResult.Yes;
			base.Close();
		}

		private void btnNo_Click(object sender, RoutedEventArgs e)
		{
			this.dialog_Result_ = MessageBoxResult.No;
			base.Close();
		}

		/// <summary>
		/// Fires for any mouse button and copies the full shown text, suffix included.
		/// </summary>
		private void textBlockMessage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			string text = this.MessageText.Text;
			Clipboard.Clear();
			Clipboard.SetText(text);
		}
	}
}
