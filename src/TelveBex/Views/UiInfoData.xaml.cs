/*
 * Shows a fixed description beside the three-state lamp declared in the markup. The constructor
 * sets the text and an optional tooltip, then Reset puts the lamp into its null state.
 */
using System.Windows.Controls;
using System.Windows.Markup;


namespace TelveBex.Views
{
	/// <summary>
	/// Interaction logic for UiInfoData.xaml
	/// </summary>
	public partial class UserControlInfoData : UserControl, IComponentConnector
	{
		//===================================================
		// Declarations ...
		//---------------------------------------------------
		string strDescription;
		string strAddDescription;
		public UserControlInfoData(string strDescription, string strAddDescription)
		{
			InitializeComponent();
			this.strDescription = strDescription;
			this.strAddDescription = strAddDescription;

			descriptionBlock.Text = strDescription;
			// A null or empty extra description leaves the text block without a tooltip.
			if (string.IsNullOrEmpty(strAddDescription) == false)
			{
				descriptionBlock.ToolTip = strAddDescription;
			}
			Reset();
		}
		public void Reset()
		{
			SetStatusImage(null);
		}
		public void SetStatusImages(bool? bStatus)
		{
			SetStatusImage(bStatus);
		}
		//===================================================
		// class function ... 
		//---------------------------------------------------
		public void SetStatusImage(bool? bStatus)
		{

			// True, false and null are all passed to the lamp unchanged.
			statusLed.SetStatus(bStatus);
		}
	}
}
