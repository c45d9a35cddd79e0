/*
 * Event handlers that keep the scan image view, the numeric edit boxes and the selected template's
 * blackmark settings in step. Slider and button handlers drive the view's zoom, fit and
 * black/white threshold, and switch its editing mode. Edit-box handlers move the matching marker
 * in the view. Position callbacks take a distance in the current measure unit and mirror it into
 * the edit box. Both paths convert to printer dots, using the image's vertical DPI for positions
 * and heights and its horizontal DPI for right position and width. They write into the template at
 * ElementSelector's index, so a template must be selected.
 */
using System;

using System.Windows.Controls.Primitives;

using System.Windows.Controls;

using System.Windows.Input;

using System.Windows;

using TelveBex.Events;

using TelveBex.Models;

using TelveBex.Views;

namespace TelveBex
{
public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector
{
	private void OnBWThresholdChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		// This can fire before the named controls exist, so it returns until both are assigned.
		if (ToolsButton == null || ScanView == null)
		{
			return;
		}
		// The slider value is truncated to an int, so 127.8 becomes 127.
		ScanView.SetPictureBWThreshold(new int?((int)e.NewValue), ToolsButton.IsChecked);
		int selectedIndex = ElementSelector.SelectedIndex;
		// The template is only updated once blackmark data has been loaded; the view threshold is
		// applied regardless.
		if ((printerData.BlackmarkIntData != null) && (selectedIndex >= 0))
		{
			printerData.BlackmarkIntData.TemplateData[selectedIndex].BWThreshold.Value = new int?((int)ThresholdSlider.Value);
		}
	}

	private void OnScaleChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		// Rounding to two decimals and writing it back keeps the slider on values like 1.23 rather
		// than 1.2345.
		double scale = Math.Round(e.NewValue, 2);
		scaleSlider.Value = scale;
		if (ScanView != null)
		{
			ScanView.SetPictureScale(scale);
		}
	}

	private void OnFitWidthClick(object sender, RoutedEventArgs e)
	{
		// The fit scale is snapped down to a tick: with a fit of 1.37 and TickFrequency 0.1, 13.7
		// truncates to 13, giving 1.3. Zoom never exceeds the fitted size by a fraction of a tick.
		double num = (int)(ScanView.SetPictureScaleToWidth() / scaleSlider.TickFrequency);
		num *= scaleSlider.TickFrequency;
		// Rounding removes floating-point residue from the multiplication, such as
		// 1.3000000000000003.
		double value = System.Math.Round(num, 2);
		scaleSlider.Value = value;
	}

	private void OnFitHeightClick(object sender, RoutedEventArgs e)
	{
		double num = (int)(ScanView.SetPictureScaleToHeight() / scaleSlider.TickFrequency);
		num *= scaleSlider.TickFrequency;
		double value = System.Math.Round(num, 2);
		scaleSlider.Value = value;
	}

	private void OnSetupTabChanged(object sender, SelectionChangedEventArgs e)
	{
		// Refreshes the blackmark data only while the tab control is shown, so tab changes while
		// it is hidden cause no printer query.
		if (mainTabControl.Visibility != Visibility.Visible)
		{
			return;
		}
		RefreshPrinterState(printerData, ProtocollDataAvailable.PrinterDataTypeAvailable.DTYPE_BMARKINT);
	}

	private void OnToolsButtonClick(object sender, MouseButtonEventArgs e)
	{
		UIToolsButton uitoolsButton = sender as UIToolsButton;
		if (uitoolsButton == null)
		{
			return;
		}
		// All three mode buttons are unchecked and redrawn before the clicked one is checked, so
		// exactly one appears selected.
		cutModeButton.IsChecked = false;
		cutModeButton.Refresh(true);
		stockControlModeButton.IsChecked = false;
		stockControlModeButton.Refresh(true);
		blackmarkModeButton.IsChecked = false;
		blackmarkModeButton.Refresh(true);
		uitoolsButton.IsChecked = true;
		uitoolsButton.Refresh(true);
		// The clicked button's Tag must parse as an integer; it is matched against each mode
		// button's Tag to pick the view mode.
		int mode = Convert.ToInt32(uitoolsButton.Tag.ToString());
		if (mode == int.Parse((string)cutModeButton.Tag))
		{
			ScanView.SelectMode(UIScanView.Mode.CUT);
		}
		if (mode == int.Parse((string)stockControlModeButton.Tag))
		{
			ScanView.SelectMode(UIScanView.Mode.BLACKMARK);
		}
		if (mode == int.Parse((string)blackmarkModeButton.Tag))
		{
			ScanView.SelectMode(UIScanView.Mode.SCONTROL);
		}
	}

	public void PositionChangedCutDelegateCallbackfn(int iDistance)
	{
		int selectedIndex = ElementSelector.SelectedIndex;
		// Unless the template allows setting a cut position over transparent media, a transparent
		// feeder sensor forces the distance to 0. The edit box and the stored dot value then both
		// become 0.
		if (!printerData.BlackmarkIntData.BTransparentSetCutPosition)
		{
			if (printerData.BlackmarkIntData.BFeederStatus.GetFeederStatus(selectedIndex) == BlackmarkFeederStatus.BlackmarkSensorType.TRASPARENT)
			{
				iDistance = 0;
			}
		}
		cutPositionEdit.SetValueNum(iDistance);
		printerData.BlackmarkIntData.TemplateData[selectedIndex].BlackmarkCutPos.Value = new int?((int)MeasureTools.GetDotFromMeasure((double)iDistance, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
	}

	public void PositionChangedStockControlDelegateCallbackfn(int iDistance)
	{
		this.stockControlPositionEdit.SetValueNum(iDistance);
		int selectedIndex = ElementSelector.SelectedIndex;
		int dotFromMeasure = (int)MeasureTools.GetDotFromMeasure((double)iDistance, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
		BlackmarkValInfo sControlCutPos = printerData.BlackmarkIntData.TemplateData[selectedIndex].SControlCutPos;
		// Limits are nullable, so a missing ValMin or ValMax makes that comparison false and skips
		// that bound. For example, with limits 10 and 200, a result of 250 dots is stored as 200.
		if (dotFromMeasure < sControlCutPos.ValMin)
		{
			dotFromMeasure = sControlCutPos.ValMin.Value;
		}
		else if (dotFromMeasure > sControlCutPos.ValMax)
		{
			dotFromMeasure = sControlCutPos.ValMax.Value;
		}
		sControlCutPos.Value = new int?(dotFromMeasure);
	}

	public void PositionChangedStockControlHeightDelegateCallbackfn(int iDistance)
	{
		stockControlHeightEdit.SetValueNum(iDistance);
		printerData.BlackmarkIntData.TemplateData[ElementSelector.SelectedIndex].SControlHeight.Value = new int?((int)MeasureTools.GetDotFromMeasure((double)iDistance, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
	}

	public void PositionChangedBMRightDelegateCallbackfn(int iDistance)
	{
		blackmarkRightEdit.SetValueNum(iDistance);
		// Horizontal DPI is used here because the right position is measured across the label.
		printerData.BlackmarkIntData.TemplateData[ElementSelector.SelectedIndex].BlackmarkRightPos.Value = new int?((int)MeasureTools.GetDotFromMeasure((double)iDistance, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType));
	}

	public void PositionChangedBMWidthDelegateCallbackfn(int iDistance)
	{
		blackmarkWidthEdit.SetValueNum(iDistance);
		printerData.BlackmarkIntData.TemplateData[ElementSelector.SelectedIndex].BlackmarkWidth.Value = new int?((int)MeasureTools.GetDotFromMeasure((double)iDistance, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType));
	}

	public void PositionChangedBMHeightDelegateCallbackfn(int iDistance)
	{
		blackmarkHeightEdit.SetValueNum(iDistance);
		printerData.BlackmarkIntData.TemplateData[ElementSelector.SelectedIndex].BlackmarkHeight.Value = new int?((int)MeasureTools.GetDotFromMeasure((double)iDistance, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
	}

	private void OnBlackmarkThresholdChanged(object sender, RoutedEventArgs e)
	{
		// A direct cast, so an event carrying any other args type throws InvalidCastException. A
		// null DoubleMessage is ignored and nothing changes.
		GenericRoutedEventArgs genericRoutedEventArgs = (GenericRoutedEventArgs)e;
		if (!genericRoutedEventArgs.DoubleMessage.HasValue)
		{
			return;
		}
		int selectedIndex = ElementSelector.SelectedIndex;
		// The threshold is stored as-is, without conversion to dots or a limit check.
		printerData.BlackmarkIntData.TemplateData[selectedIndex].BThreshold.Value = new int?((int)genericRoutedEventArgs.DoubleMessage.Value);
	}

	private void OnCutPositionChanged(object sender, RoutedEventArgs e)
	{
		GenericRoutedEventArgs genericRoutedEventArgs = (GenericRoutedEventArgs)e;
		if (!genericRoutedEventArgs.DoubleMessage.HasValue)
		{
			return;
		}
		// The view marker is moved first, then the same measure value is converted to dots with
		// the vertical DPI and stored as the cut position.
		ScanView.SetCutPosition(genericRoutedEventArgs.DoubleMessage);
		int selectedIndex = ElementSelector.SelectedIndex;
		printerData.BlackmarkIntData.TemplateData[selectedIndex].BlackmarkCutPos.Value = new int?((int)MeasureTools.GetDotFromMeasure(genericRoutedEventArgs.DoubleMessage.Value, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
	}

	private void OnStockControlPositionChanged(object sender, RoutedEventArgs e)
	{
		GenericRoutedEventArgs genericRoutedEventArgs = (GenericRoutedEventArgs)e;
		if (!genericRoutedEventArgs.DoubleMessage.HasValue)
		{
			return;
		}
		ScanView.SetStockControlPosition(genericRoutedEventArgs.DoubleMessage);
		int selectedIndex = ElementSelector.SelectedIndex;
		// Uses the same ValMin/ValMax clamping as PositionChangedStockControlDelegateCallbackfn,
		// so typed and dragged values obey identical limits.
		int dotFromMeasure = (int)MeasureTools.GetDotFromMeasure(genericRoutedEventArgs.DoubleMessage.Value, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType);
		BlackmarkValInfo sControlCutPos = printerData.BlackmarkIntData.TemplateData[selectedIndex].SControlCutPos;
		if (dotFromMeasure < sControlCutPos.ValMin)
		{
			dotFromMeasure = sControlCutPos.ValMin.Value;
		}
		else if (dotFromMeasure > sControlCutPos.ValMax)
		{
			dotFromMeasure = sControlCutPos.ValMax.Value;
		}
		sControlCutPos.Value = new int?(dotFromMeasure);
	}

	private void OnStockControlHeightChanged(object sender, RoutedEventArgs e)
	{
		GenericRoutedEventArgs genericRoutedEventArgs = (GenericRoutedEventArgs)e;
		if (!genericRoutedEventArgs.DoubleMessage.HasValue)
		{
			return;
		}
		ScanView.SetStockControlHeight(genericRoutedEventArgs.DoubleMessage);
		int selectedIndex = ElementSelector.SelectedIndex;
		printerData.BlackmarkIntData.TemplateData[selectedIndex].SControlHeight.Value = new int?((int)MeasureTools.GetDotFromMeasure(genericRoutedEventArgs.DoubleMessage.Value, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
	}

	private void OnBlackmarkWidthChanged(object sender, RoutedEventArgs e)
	{
		GenericRoutedEventArgs genericRoutedEventArgs = (GenericRoutedEventArgs)e;
		if (!genericRoutedEventArgs.DoubleMessage.HasValue)
		{
			return;
		}
		ScanView.SetBlackmarkWidth(genericRoutedEventArgs.DoubleMessage);
		int selectedIndex = ElementSelector.SelectedIndex;
		// Width is converted with horizontal DPI, unlike the height handler below, which uses
		// vertical DPI.
		printerData.BlackmarkIntData.TemplateData[selectedIndex].BlackmarkWidth.Value = new int?((int)MeasureTools.GetDotFromMeasure(genericRoutedEventArgs.DoubleMessage.Value, ScanView.CurrentImageDpiH, ScanView.CurrentMeasureType));
	}

	private void OnBlackmarkHeightChanged(object sender, RoutedEventArgs e)
	{
		GenericRoutedEventArgs genericRoutedEventArgs = (GenericRoutedEventArgs)e;
		if (!genericRoutedEventArgs.DoubleMessage.HasValue)
		{
			return;
		}
		ScanView.SetBlackmarkHeight(genericRoutedEventArgs.DoubleMessage);
		int selectedIndex = ElementSelector.SelectedIndex;
		printerData.BlackmarkIntData.TemplateData[selectedIndex].BlackmarkHeight.Value = new int?((int)MeasureTools.GetDotFromMeasure(genericRoutedEventArgs.DoubleMessage.Value, ScanView.CurrentImageDpiV, ScanView.CurrentMeasureType));
	}
}
}
