/*
 * Edits one text setup item in a text box: SetupItem fills the description and the text from the
 * item, and reading SetupItem writes the text back into the item. CharsPassword tells whether the
 * item's data mask marks the text as a password.
 */
using System.Windows.Controls;
using TelveBex.Models;

namespace TelveBex.Views
{
  public partial class UserControlDataTypeString : UserControl
  {
    private SetupItemTypeString mSetupItem;

    public UserControlDataTypeString()
    {
      InitializeComponent();

      mSetupItem = new SetupItemTypeString();
      DataContext = mSetupItem;
    }

    public SetupItemTypeString SetupItem
    {
      get
      {
        mSetupItem.CurValue = mSetupItem.CurUIValue = ValueTextBox.Text;
        return mSetupItem;
      }

      set
      {
        mSetupItem = value;
        DescriptionText.Text = mSetupItem.Description;
        DescriptionText.ToolTip = "" + mSetupItem.UIDefaultValue();
        ValueTextBox.Text = mSetupItem.CurUIValue;
      }
    }

    public bool CharsPassword
    {
      get { return (mSetupItem.DataMask & (ulong)SetupItemTypeString.Datatype.DATATYPE_PASSWORD) != 0; }
    }

    public object SelectedValue
    {
      get { return ValueTextBox.Text; }
    }
  }
}
