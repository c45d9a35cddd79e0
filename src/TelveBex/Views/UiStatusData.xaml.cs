/*
 * Shows a status bit's description beside a 20 by 20 signal lamp chosen by the bit's signal
 * family. Assigning SetupItem creates the lamp, places it in the grid's second column, sets the
 * text and an optional tooltip, then switches the lamp off through Reset. SetStatusImage casts the
 * stored lamp back to the type that the family selected, so SetupItem must be assigned before
 * Reset or either status call.
 */
using System.Windows.Controls;
using System.Windows.Markup;


namespace TelveBex.Views
{
	/// <summary>
	/// Interaction logic for UiStatusData.xaml
	/// </summary>
	public partial class UserControlStatusData : UserControl, IComponentConnector
	{
		//===================================================
		// Declarations ...
		//---------------------------------------------------
		TelveBex.Models.StatusItems.StatusBitInfo stItem;
		UserControl userControlImage;
		public UserControlStatusData()
		{
			InitializeComponent();
			stItem = null;
		}

		public TelveBex.Models.StatusItems.StatusBitInfo SetupItem
		{
			get
			{
				return stItem;
			}
			set
			{
				// Warning selects yellow, error selects red, and any other family falls back to
				// green; SetStatusImage repeats this three-way test to choose its cast.
				stItem = value;
				if (userControlImage != null)
				{
					layoutGrid.Children.Remove(userControlImage);
				}
				//...................................................
				// Set LED ...
				//...................................................
				if (stItem.SignalFamily == TelveBex.Models.StatusItems.StatusBitInfo.SignalFamilyTable.SIGNAL_WARNING)
				{
					userControlImage = new UiStatusLedYellow();
				}
				else
					if (stItem.SignalFamily == TelveBex.Models.StatusItems.StatusBitInfo.SignalFamilyTable.SIGNAL_ERROR)
					{
						userControlImage = new UiStatusLedRed();
					}
					else
					{
						userControlImage = new UiStatusLedGreen();
					}
				int a = 20;
				int b = 20;

				Grid.SetColumn(userControlImage, 1);
				Grid.SetRow(userControlImage, 0);

				userControlImage.Width = a;
				userControlImage.Height = b;
				layoutGrid.Children.Add(userControlImage);


				descriptionBlock.Text = stItem.Description;
				// A null or empty AddDescription leaves the block without a tooltip.
				if (string.IsNullOrEmpty(stItem.AddDescription) == false)
				{
					descriptionBlock.ToolTip = stItem.AddDescription;
				}
				Reset();
			}
		}
		public void Reset()
		{
			SetStatusImage(0);
		}
		public void SetStatusImages(int iStatusImage)
		{
			SetStatusImage(iStatusImage);
		}
		//===================================================
		// class function ... 
		//---------------------------------------------------
		public void SetStatusImage(int iStatusImage)
		{
			bool bStatus;
			// Any nonzero value counts as on: for example, 1 or -5 both light the lamp, and only 0
			// switches it off.
			if (iStatusImage == 0)
			{
				bStatus = false;
			}
			else
			{
				bStatus = true;
			}
			if (stItem.SignalFamily == TelveBex.Models.StatusItems.StatusBitInfo.SignalFamilyTable.SIGNAL_WARNING)
			{
				((UiStatusLedYellow)userControlImage).SetStatus(bStatus);
			}
			else
				if (stItem.SignalFamily == TelveBex.Models.StatusItems.StatusBitInfo.SignalFamilyTable.SIGNAL_ERROR)
				{
					((UiStatusLedRed)userControlImage).SetStatus(bStatus);
				}
				else
				{
					((UiStatusLedGreen)userControlImage).SetStatus(bStatus);
				}
		}
	}
}
