/*
 * Modal picker. The constructor copies the given integers, shows each one as a combo box entry
 * with decoded text around it, and preselects an index. OK stores the chosen integer in
 * CurrentValue and closes with a true DialogResult. Cancel leaves CurrentValue unchanged.
 */
using System;
using System.Windows;
using TelveBex.Tools;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;

namespace TelveBex.Windows
{
	/// <summary>
	/// Interaction logic for ComboElementsWindow.xaml
	/// </summary>
	public partial class ComboElementsWindow : Window
	{
		private int[] iIntValues;

		private int iCurrentValue;

		public int[] IntValuesArray
		{
			get
			{
				return this.iIntValues;
			}
			set
			{
				this.iIntValues = value;
			}
		}

		public int CurrentValue
		{
			get
			{
				return this.iCurrentValue;
			}
			set
			{
				this.iCurrentValue = value;
			}
		}

		public ComboElementsWindow(string strMessageString, int[] _mmDistanceArray, int iPosDefValue)
		{
			this.InitializeComponent();
			base.Owner = Application.Current.MainWindow;
			if (strMessageString != "")
			{
				this.MessageLabel.Content = strMessageString;
			}
			// Keeps its own copy, so later changes to the caller's array cannot alter the value
			// returned for an index.
			this.IntValuesArray = new int[_mmDistanceArray.Length];
			Array.Copy(_mmDistanceArray, this.IntValuesArray, _mmDistanceArray.Length);
			this.ValueComboBox.Items.Clear();
			for (int i = 0; i < _mmDistanceArray.Length; i++)
			{
				this.ValueComboBox.Items.Add(ConsoleManager.DecodeText(1057310961, 0, null) + _mmDistanceArray[i].ToString() + BlackmarkAutosetTag.DecryptString(7L, 1070618934, 3, iPosDefValue));
			}
			// iPosDefValue is an index into the list, not one of the listed values.
			this.ValueComboBox.SelectedIndex = iPosDefValue;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Combo entries and IntValuesArray share indices, so choosing the third entry returns
			// _mmDistanceArray[2].
			this.CurrentValue = this.IntValuesArray[this.ValueComboBox.SelectedIndex];
			base.DialogResult = new bool?(true);
			base.Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			GenericFunctions.SetRenderMode(this);
		}
	}
}
