/*
 * Binds one list-type printer option to a combo box. Assigning SetupItem fills the list, label and
 * tooltips, then selects the stored UI value. Reading SetupItem writes the selected key back into
 * the item. Every non-null selection, whether from the user or from the two Set…PrinterValue
 * methods, raises EventItemChangedValue.
 */
#region usings

using System;
using System.Windows.Controls;
using TelveBex.Events;
using TelveBex.Models;

#endregion

namespace TelveBex.Views
{
	public partial class UserControlDataTypeList
	{
		#region private members

		private SetupItemTypeList setupItem;

		#endregion

		#region ctor
		public UserControlDataTypeList() 
		{
			InitializeComponent();
			setupItem = new SetupItemTypeList(); 
			DataContext = setupItem;
		}
		#endregion
		#region public members
		public SetupItemTypeList SetupItem
		{
			get
			{
				// With no selection the key counts as 0. A non-numeric key makes int.Parse throw.
				var val = setupItem.CurrentUIValue = int.Parse(SelectedValue==null ? "0" : SelectedValue.ToString());
				setupItem.CurrentValue = val;
				return setupItem;
			}
			set
			{
				setupItem = value;
				comboBox.DisplayMemberPath = "Value";
				comboBox.SelectedValuePath = "Key";
				comboBox.ItemsSource = setupItem.Items;
				textBlock.Text = setupItem.Description;
				var tooltip = value.UIDefaultValue();
				textBlock.ToolTip = tooltip;
				// The text block keeps the default hint. The combo tooltip is rebuilt from
				// AddDescription alone, and it is left unchanged when that is empty.
				tooltip = string.Empty;
				if (!string.IsNullOrEmpty(setupItem.AddDescription))
					tooltip += setupItem.AddDescription;
                if (!string.IsNullOrEmpty(tooltip))
                    comboBox.ToolTip = tooltip;
				// Runs after ItemsSource is set so the key can be matched.
				comboBox.SelectedValue = setupItem.CurrentUIValue;
			}
		}

		public int SelectedIndex
		{
			get { return comboBox.SelectedIndex; }
		}

		public object SelectedValue
		{
			get { return comboBox.SelectedValue; }
		}

		public string SelectedText
		{
			get { return comboBox.Text; }
		}

		public void SetCurrentPrinterValue()
		{
			comboBox.SelectedValue = setupItem.CurrentValue;
			// Called directly so the host is notified even when the selection does not actually
			// change.
			ComboBoxSelectionChanged(comboBox, null);
		}

		public void SetFactoryPrinterValue()
		{
			comboBox.SelectedValue = setupItem.DefaultValue;
			ComboBoxSelectionChanged(comboBox, null);
		}
		#endregion

		#region Events

		public event EventHandler<GenericEventArgs> EventItemChangedValue;
		/// <summary>
		/// The key passed on is SelectedValue, not the display text.
		/// </summary>
		private void ComboBoxSelectionChanged(object b, SelectionChangedEventArgs c)
		{
			var combo = b as ComboBox;
			if (combo == null) 
				return;
			var data = combo.SelectedValue;
			if (data == null)
				return;
			var evt = EventItemChangedValue;
			if (evt == null)
				return;
			var ee = new GenericEventArgs(setupItem, data);
			evt(this, ee);
		}
		#endregion
	}
}
