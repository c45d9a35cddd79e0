/*
 * Edits one numeric setup item on a slider whose range, step, label format and tooltips come from
 * the item given to SetupItem, and reading SetupItem writes the slider value back into that item.
 * The value label mirrors the slider through a binding. Double-clicking the label opens a number
 * dialog, and a confirmed result moves the slider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelveBex.Windows;
using TelveBex.Tools;
using TelveBex.Models;
using System.Globalization;

namespace TelveBex.Views
{
  public partial class UserControlDataTypeNumeric : UserControl
  {
    private SetupItemTypeNumeric mSetupItem;

    public UserControlDataTypeNumeric()
    {
      InitializeComponent();

       mSetupItem = new SetupItemTypeNumeric();
       DataContext = mSetupItem; 
    }

    /// <summary>
    /// Counts decimal places by shifting the fractional part left until it is whole: 0.25 goes to
    /// 2.5, then 25, giving 2. Decimal is exact, so the loop ends.
    /// </summary>
    public int GetNumOfFractionalDigits(decimal n)
    {  
      n = n - System.Math.Truncate(n);
      int places = 0;
      n = System.Math.Abs(n); //make sure it is positive.

      while (n != System.Math.Truncate(n))
      {
        n *= 10;
        places++; //Will also keep incrementing your places like it should
      }
      return places;
    }

    public SetupItemTypeNumeric SetupItem
    {
      get
      {
        // Reading has a side effect: both CurValue and CurUIValue are overwritten with the slider
        // value.
        var val = (float)Convert.ToDouble(SelectedValue != null ? SelectedValue.ToString() : "0");
        mSetupItem.CurValue = mSetupItem.CurUIValue = val; 
        return mSetupItem;
      }

      set
      {
        mSetupItem = value;
        DescriptionText.Text = mSetupItem.Description;
        DescriptionText.ToolTip = "" + mSetupItem.UIDefaultValue();

        string sliderToolTip = "";

        if (mSetupItem.AddDescription != null)
          sliderToolTip += mSetupItem.AddDescription;

        if (!string.IsNullOrEmpty(sliderToolTip))
          ValueSlider.ToolTip = sliderToolTip;

        int numOFracDigits = GetNumOfFractionalDigits(Convert.ToDecimal(mSetupItem.StepValue));

        // A step of 0.25 gives "0.00" for the label, while a whole step gives "0." with no decimal
        // places.
        TitleLabel.ContentStringFormat = ("0.".PadRight(numOFracDigits +2,'0'));

        // Going through invariant text keeps the float's short digits, so 0.1f becomes 0.1 rather
        // than 0.10000000149 as a double.
        var minValStr = ((float)(mSetupItem.MinValue)).ToString(NumberFormatInfo.InvariantInfo);

        minValStr = minValStr.Replace(',', '.');
        ValueSlider.Minimum = double.Parse(minValStr , NumberStyles.Any ,  CultureInfo.InvariantCulture);

        var maskValStr = ((float)( mSetupItem.MaxValue)).ToString(NumberFormatInfo.InvariantInfo );
        maskValStr = maskValStr.Replace(',', '.');
        ValueSlider.Maximum = double.Parse(maskValStr, NumberStyles.Any, CultureInfo.InvariantCulture);

        var stepvalString = mSetupItem.StepValue.ToString(NumberFormatInfo.InvariantInfo);
        stepvalString = stepvalString.Replace(',', '.');
        ValueSlider.SmallChange = double.Parse(stepvalString , NumberStyles.Any, CultureInfo.InvariantCulture);

        var stepDatastring =  mSetupItem.StepValue.ToString(NumberFormatInfo.InvariantInfo);
        stepDatastring = stepDatastring.Replace(',','.');
        ValueSlider.TickFrequency =  double.Parse(stepDatastring, NumberStyles.Any, CultureInfo.InvariantCulture);

        // Set last so the value is clamped into the new Minimum and Maximum.
        ValueSlider.Value = mSetupItem.CurUIValue; 
      }
    }

    public Object SelectedValue
    {
      get { return ValueSlider.Value; }
    }

    public void SetCurrentPrinterValue()
    { 
      // CurValue holds whatever the getter last read, not necessarily the value first given.
      ValueSlider.Value = mSetupItem.CurValue;
    }

    public void SetFactoryPrinterValue()
    { 
      ValueSlider.Value = mSetupItem.DefValue ;
    }
 

    private void EditLabel_Click(object sender, MouseButtonEventArgs e)
    {  
     EditNumberWindow enw = new EditNumberWindow(ValueSlider.Value, ValueSlider.Minimum ,ValueSlider.Maximum ,ValueSlider.SmallChange);
     enw.ShowDialog();

     var dialogRes = enw.DialogResult;

      // A closed or cancelled dialog leaves the slider unchanged.
      if (!dialogRes.HasValue || dialogRes.Value == false)
        return;

      ValueSlider.Value = enw.Number;
    }
  }
}
