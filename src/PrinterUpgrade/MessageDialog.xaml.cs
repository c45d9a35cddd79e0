/*
 * A WPF message box: each constructor loads the layout, takes the application icon and main window
 * as owner, sets the message (and caption), then picks the visible buttons and, when an image is
 * given, the icon. The button handlers store a MessageBoxResult and close, so callers read Result
 * once the window has closed.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Markup;

namespace PrinterUpgrade {
	internal sealed partial class MessageDialog : Window, IComponentConnector {
		/// <summary>
		/// Caption is only another name for the window Title.
		/// </summary>
		internal string Caption {
			get => this.Title;
			set {
				this.Title = value;
			}
		}
		internal String MessageText {
			get{
				String tmp = this.MessageTextBlock.Text;
				return tmp;
			}
			set {
				// The text block gets value combined by Cell.Concat with a decoded text, so
				// reading MessageText back can differ from what was set.
				this.MessageTextBlock.Text = TelveBex.Views.Cell.Concat<string, string>(value, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(2L, 1070618336, 8, 5), 251, 246);
			}
		}

		public const string BlankText = "     ";

		/// <summary>
		/// Stays MessageBoxResult.None, the enum's zero value, until a button handler sets it.
		/// </summary>
		private MessageBoxResult messageBoxResult;

		internal String NoButtonText {
			get {
				String tmp_11 = this.NoButton.Content.ToString();
				return tmp_11;
			}
			set {
				this.NoButton.Content = TelveBex.GenericFunctions.CreateButtonContent(value);
			}
		}
		internal String OkButtonText {
			get{
				String tmp_1 = this.OkButton.Content.ToString();
				return tmp_1;
			}
			set {
				this.OkButton.Content = TelveBex.GenericFunctions.CreateButtonContent(value);
			}
		}
		internal String CancelButtonText {
			get{
				String tmp_0 = this.CancelButton.Content.ToString();
				return tmp_0;
			}
			set {
				this.CancelButton.Content = TelveBex.GenericFunctions.CreateButtonContent(value);
			}
		}
		internal String YesButtonText {
			get {
				String tmp_4 = this.YesButton.Content.ToString();
				return tmp_4;
			}
			set {
				this.YesButton.Content = TelveBex.GenericFunctions.CreateButtonContent(value);
			}
		}

		public MessageBoxResult Result {
			get { return this.messageBoxResult; }
			set { this.messageBoxResult = value; }
		}

		/// <summary>
		/// With no caption the title stays as the layout defines it; only OK is shown.
		/// </summary>
		internal MessageDialog(string message) {
			InitializeComponent();

			this.Icon = TelveBex.Tools.IconManager.GetIcon();
			this.Owner = TelveBex.MainWindow.currentIstance;
			this.MessageText = message;

			IconImage.Visibility = Visibility.Collapsed;

			SetupButtons(MessageBoxButton.OK);
		}

		internal MessageDialog(string message, string caption) {
			InitializeComponent();

			this.Icon = TelveBex.Tools.IconManager.GetIcon();
			this.Owner = TelveBex.MainWindow.currentIstance;

			this.MessageText = message;
			this.Caption = caption;

			IconImage.Visibility = Visibility.Collapsed;

			SetupButtons(MessageBoxButton.OK);
		}

		internal MessageDialog(string message, string caption, MessageBoxButton buttons) {
			InitializeComponent();

			this.Icon = TelveBex.Tools.IconManager.GetIcon();
			this.Owner = TelveBex.MainWindow.currentIstance;

			this.MessageText = message;
			this.Caption = caption;

			IconImage.Visibility = Visibility.Collapsed;

			SetupButtons(buttons);
		}

		/// <summary>
		/// No collapse is needed here, since SetupImage always makes the icon visible.
		/// </summary>
		internal MessageDialog(string message, string caption, MessageBoxImage image) {
			InitializeComponent();

			this.Icon = TelveBex.Tools.IconManager.GetIcon();
			this.Owner = TelveBex.MainWindow.currentIstance;

			this.MessageText = message;
			this.Caption = caption;

			SetupImage(image);
			SetupButtons(MessageBoxButton.OK);
		}

		internal MessageDialog(string message, string caption, MessageBoxButton buttons, MessageBoxImage image) {
			InitializeComponent();

			this.Icon = TelveBex.Tools.IconManager.GetIcon();
			this.Owner = TelveBex.MainWindow.currentIstance;

			this.MessageText = message;
			this.Caption = caption;

			// This collapse is undone by SetupImage below, which makes the icon visible for every
			// image value, MessageBoxImage.None included.
			this.IconImage.Visibility = Visibility.Collapsed;

			SetupButtons(buttons);
			SetupImage(image);
		}

		#region helper methods

		internal void ApplyStyle(string resourceKey, int fontSize) {
			object var_3 = Application.Current.TryFindResource(resourceKey) ;
			if (var_3 == null)
				var_3 = "";

			// A missing resource becomes an empty string so that this exact-type test fails and
			// the text keeps its style; a resource whose type derives from Style fails the test
			// too.
			if (var_3.GetType() == typeof(Style))
			{
				this.MessageTextBlock.Style = (Style)var_3;
				// Set after the style because a local value outranks a style setter, so fontSize
				// wins over any size the style sets.
				this.MessageTextBlock.FontSize = fontSize;
			}
		}

		void SetupButtons(MessageBoxButton mbb) {
			MessageBoxButton messageBoxButton = mbb;

			// Each case sets all four buttons, so a later call replaces an earlier layout
			// completely; a value with no case leaves the buttons as they were.
			switch (messageBoxButton) {
				case MessageBoxButton.OK:
					this.OkButton.Visibility = Visibility.Visible;
					this.YesButton.Visibility = Visibility.Collapsed;
					this.NoButton.Visibility = Visibility.Collapsed;
					this.CancelButton.Visibility = Visibility.Collapsed;
					break;

				case MessageBoxButton.YesNo:
					this.YesButton.Visibility = Visibility.Visible;
					this.NoButton.Visibility = Visibility.Visible;
					this.OkButton.Visibility = Visibility.Collapsed;
					this.CancelButton.Visibility = Visibility.Collapsed;
					break;

				case MessageBoxButton.YesNoCancel:
					this.YesButton.Visibility = Visibility.Visible;
					this.NoButton.Visibility = Visibility.Visible;
					this.CancelButton.Visibility = Visibility.Visible;
					this.OkButton.Visibility = Visibility.Collapsed;
					break;

				case MessageBoxButton.OKCancel:
					this.OkButton.Visibility = Visibility.Visible;
					this.CancelButton.Visibility = Visibility.Visible;
					this.YesButton.Visibility = Visibility.Collapsed;
					this.NoButton.Visibility = Visibility.Collapsed;
					break; 
            }
		}

		void SetupImage(MessageBoxImage mbi) {
			System.Drawing.Icon icon;
			// Asterisk, Exclamation and Hand share their values with Information, Warning and
			// Error/Stop, so those names land in these cases too; None and any other value get the
			// information icon.
			switch (mbi) {
				case MessageBoxImage.Asterisk:
					icon = SystemIcons.Information;
					break;

				case MessageBoxImage.Question:
					icon = SystemIcons.Question;
					break;

				case MessageBoxImage.Exclamation:
					icon = SystemIcons.Warning;
					break;

				case MessageBoxImage.Hand:
					icon = SystemIcons.Error;
					break;

				default:
					icon = SystemIcons.Information;
					break;
			}

			this.IconImage.Source = TelveBex.GenericGraphicTools.ToImageSource(icon);
			this.IconImage.Visibility = Visibility.Visible;
		}

		#endregion

		#region button handlers

		/// <summary>
		/// The result is stored before Close so it is already set when the caller resumes; closing
		/// from the title bar stores nothing and keeps the previous Result.
		/// </summary>
		void button_ok_click(object sender, RoutedEventArgs args) {
			this.Result = MessageBoxResult.OK;
			this.Close();
		}
		/// <summary>
		/// This is the Cancel button's handler, so pressing it reports MessageBoxResult.Cancel.
		/// </summary>
		void quit_button_click(object sender, RoutedEventArgs args) {
			this.Result = MessageBoxResult.Cancel;
			this.Close();
		}

		void button_yes_click(object sender, RoutedEventArgs args) {
			this.Result = MessageBoxResult.Yes;
			this.Close();
		}

		void button_no_click(object sender, RoutedEventArgs args) {
			this.Result = MessageBoxResult.No;
			this.Close();
		}
		#endregion
	}
}
