/*
 * Builds and updates a status panel from two arrays of status bit descriptions, a general set and
 * an extended set. SetStatusItems clears the four grids, then adds one 30-pixel row and indicator
 * per description, sending warnings, errors and other signals to separate grids, and ends with one
 * information row. Each indicator is kept in statusGen or statusExt with its description and the
 * last value seen. The refresh methods test each described bit of the status bytes and repaint
 * only indicators whose value changed. SetStatusItems must run before any refresh or reset, since
 * those fields start null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TelveBex.Models.StatusItems;
using TelveBex.Models.ToolsItems;
using TelveBex.Models;

namespace TelveBex.Views
{
    /// <summary>
    /// StatusItemPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusItemPanel : UserControl
    {
        //======================================================================
        public class UiElement
        {
            /// <summary>
            /// Pairs one indicator with the bit description it shows, so RefreshStatus can find it
            /// by ByteRef and BitRef.
            /// </summary>
            private UserControlStatusData ui;
            private StatusBitInfo sbInfo;
            /// <summary>
            /// Stores the masked bit, not 0 or 1: a set bit 3 is stored as 8, matching the lValue
            /// that RefreshStatus compares against.
            /// </summary>
            private int lastValue = 0;

            public UserControlStatusData Ui
            {
                get { return ui; }
                set { ui = value; }
            }

            public StatusBitInfo SbInfo
            {
                get { return sbInfo; }
                set { sbInfo = value; }
            }

            public int LastValue
            {
                get { return lastValue; }
                set { lastValue = value; }
            }

            /// <summary>
            /// LastValue starts at 0, so the first refresh repaints only indicators whose bit is
            /// set.
            /// </summary>
            public UiElement(UserControlStatusData _ui, StatusBitInfo _sbinfo)
            {
                Ui = _ui;
                SbInfo = _sbinfo;
                LastValue = 0;
            }
        }

        //======================================================================
        public class UiElementInfo
        {
            /// <summary>
            /// Wraps the single information row; RefreshStatusInfo passes its value straight to the
            /// control and never reads or writes LastValue, which only ResetStatusInfo sets back to
            /// 0.
            /// </summary>
            private UserControlInfoData ui;
            private int lastValue = 0;

            public UserControlInfoData Ui
            {
                get { return ui; }
                set { ui = value; }
            }

            public int LastValue
            {
                get { return lastValue; }
                set { lastValue = value; }
            }

            public UiElementInfo(UserControlInfoData _ui)
            {
                Ui = _ui;
                LastValue = 0;
            }
        }

        //----------------------------------------------------------------------
        private UiElementInfo statusInfo = null;
        /// <summary>
        /// Both stay null until SetStatusItems runs, so the reset and refresh methods throw if
        /// called before it.
        /// </summary>
        private UiElement[] statusGen = null;
        private UiElement[] statusExt = null;

        /// <summary>
        /// Only ever raised, starting at -1 so the first item always sets it; Clear leaves it
        /// alone, so it holds the largest ByteRef across all calls.
        /// </summary>
        private int maxByteRefGen = -1;
        private int maxByteRefExt = -1;

        //======================================================================
        //----------------------------------------------------------------------
        public StatusItemPanel()
        {
            InitializeComponent();
            // MainGrid declares no Width in the markup, so this copies WPF's default NaN and
            // GeneralGrid stays auto-sized.
            GeneralGrid.Width = MainGrid.Width;
        }

        //----------------------------------------------------------------------
        public void ShowHideNurse()
        {
            // Hidden keeps the icon's layout space in row 0; any state other than Visible,
            // Collapsed included, becomes Visible.
            if (NurseIcon.Visibility == Visibility.Visible)
            {
                NurseIcon.Visibility = Visibility.Hidden;
            }
            else
            {
                NurseIcon.Visibility = Visibility.Visible;
            }
        }

        //----------------------------------------------------------------------
        public void Clear()
        {            
            // Removes row definitions as well as children, unlike ClearItems, so the rebuilt rows
            // start again at index 0.
            GeneralGrid.RowDefinitions.Clear();
            GeneralGrid.Children.Clear();

            GeneralContentGrid.RowDefinitions.Clear();
            GeneralContentGrid.Children.Clear();

            ExtendedContentGrid.RowDefinitions.Clear();
            ExtendedContentGrid.Children.Clear();

            ExtendedGrid.RowDefinitions.Clear();
            ExtendedGrid.Children.Clear();
        }

        //----------------------------------------------------------------------
        public void SetStatusItems(StatusBitInfo[] stsBitGenInfo, StatusBitInfo[] stsBitExtInfo)
        {
            // The row counters are shared by both loops below, so extended items continue after
            // the general items in the same grid.
            int iBitIndex_Other = 0;
            int iBitIndex_Warn = 0;
            int iBitIndex_Error = 0;
            int iBitIndex_Info = 0;

            // GLOB SENSOR & ERROR
            Clear();

            // Collects indicators in input order; the array made from it is what RefreshStatus
            // scans.
            List<UiElement> list = new List<UiElement>();

            if (stsBitGenInfo != null && stsBitGenInfo.Length > 0)
            {
                RowDefinition rowDefinitionInfo = null;

                for (int i = 0; i < stsBitGenInfo.Length; i++)
                {
                    // Warnings go to GeneralContentGrid, errors to ExtendedContentGrid, and every
                    // other family to GeneralGrid.
                    if (stsBitGenInfo[i].SignalFamily == StatusBitInfo.SignalFamilyTable.SIGNAL_WARNING)
                    {
                        rowDefinitionInfo = new RowDefinition();
                        rowDefinitionInfo.Height = new GridLength(30, GridUnitType.Pixel);
                        GeneralContentGrid.RowDefinitions.Add(rowDefinitionInfo);

                        UserControlStatusData item = new UserControlStatusData();
                        item.SetupItem = stsBitGenInfo[i];
                        // Post-increment: the first warning gets row 0 and the counter becomes 1,
                        // matching the row definition just added.
                        item.SetValue(Grid.RowProperty, iBitIndex_Warn++);
                        GeneralContentGrid.Children.Add(item);
                        list.Add(new UiElement(item, stsBitGenInfo[i]));

                        // Tracks the highest general byte referenced.
                        if (stsBitGenInfo[i].ByteRef > maxByteRefGen)
                        {
                            maxByteRefGen = stsBitGenInfo[i].ByteRef;
                        }
                    }
                    else if (stsBitGenInfo[i].SignalFamily == StatusBitInfo.SignalFamilyTable.SIGNAL_ERROR)
                    {
                        rowDefinitionInfo = new RowDefinition();
                        rowDefinitionInfo.Height = new GridLength(30, GridUnitType.Pixel);
                        ExtendedContentGrid.RowDefinitions.Add(rowDefinitionInfo);

                        UserControlStatusData item = new UserControlStatusData();
                        item.SetupItem = stsBitGenInfo[i];
                        item.SetValue(Grid.RowProperty, iBitIndex_Error++);
                        ExtendedContentGrid.Children.Add(item);
                        list.Add(new UiElement(item, stsBitGenInfo[i]));

                        if (stsBitGenInfo[i].ByteRef > maxByteRefGen)
                        {
                            maxByteRefGen = stsBitGenInfo[i].ByteRef;
                        }
                    }
                    else
                    {
                        rowDefinitionInfo = new RowDefinition();
                        rowDefinitionInfo.Height = new GridLength(30, GridUnitType.Pixel);
                        GeneralGrid.RowDefinitions.Add(rowDefinitionInfo);

                        UserControlStatusData item = new UserControlStatusData();
                        item.SetupItem = stsBitGenInfo[i];
                        item.SetValue(Grid.RowProperty, iBitIndex_Other++);
                        GeneralGrid.Children.Add(item);
                        list.Add(new UiElement(item, stsBitGenInfo[i]));

                        if (stsBitGenInfo[i].ByteRef > maxByteRefGen)
                        {
                            maxByteRefGen = stsBitGenInfo[i].ByteRef;
                        }
                    }
                }
            }

            // The general array is fixed here and a fresh list starts for the extended items.
            statusGen = list.ToArray();
            list = new List<UiElement>();

            // With two general warnings already on rows 0 and 1, the first extended warning lands
            // on row 2.
            if (stsBitExtInfo != null && stsBitExtInfo.Length > 0)
            {
                RowDefinition rowDefinitionInfo = null;

                for (int i = 0; i < stsBitExtInfo.Length; i++)
                {
                    if (stsBitExtInfo[i].SignalFamily == StatusBitInfo.SignalFamilyTable.SIGNAL_WARNING)
                    {
                        rowDefinitionInfo = new RowDefinition();
                        rowDefinitionInfo.Height = new GridLength(30, GridUnitType.Pixel);
                        GeneralContentGrid.RowDefinitions.Add(rowDefinitionInfo);

                        UserControlStatusData item = new UserControlStatusData();
                        item.SetupItem = stsBitExtInfo[i];
                        item.SetValue(Grid.RowProperty, iBitIndex_Warn++);
                        GeneralContentGrid.Children.Add(item);
                        list.Add(new UiElement(item, stsBitExtInfo[i]));

                        if (stsBitExtInfo[i].ByteRef > maxByteRefExt)
                        {
                            maxByteRefExt = stsBitExtInfo[i].ByteRef;
                        }
                    }
                    else if (stsBitExtInfo[i].SignalFamily == StatusBitInfo.SignalFamilyTable.SIGNAL_ERROR)
                    {
                        rowDefinitionInfo = new RowDefinition();
                        rowDefinitionInfo.Height = new GridLength(30, GridUnitType.Pixel);
                        ExtendedContentGrid.RowDefinitions.Add(rowDefinitionInfo);

                        UserControlStatusData item = new UserControlStatusData();
                        item.SetupItem = stsBitExtInfo[i];
                        item.SetValue(Grid.RowProperty, iBitIndex_Error++);
                        ExtendedContentGrid.Children.Add(item);
                        list.Add(new UiElement(item, stsBitExtInfo[i]));

                        if (stsBitExtInfo[i].ByteRef > maxByteRefExt)
                        {
                            maxByteRefExt = stsBitExtInfo[i].ByteRef;
                        }
                    }
                    else
                    {
                        rowDefinitionInfo = new RowDefinition();
                        rowDefinitionInfo.Height = new GridLength(30, GridUnitType.Pixel);
                        GeneralGrid.RowDefinitions.Add(rowDefinitionInfo);

                        UserControlStatusData item = new UserControlStatusData();
                        item.SetupItem = stsBitExtInfo[i];
                        item.SetValue(Grid.RowProperty, iBitIndex_Other++);
                        GeneralGrid.Children.Add(item);
                        list.Add(new UiElement(item, stsBitExtInfo[i]));

                        if (stsBitExtInfo[i].ByteRef > maxByteRefExt)
                        {
                            maxByteRefExt = stsBitExtInfo[i].ByteRef;
                        }
                    }
                }
            }

            statusExt = list.ToArray();

            // Adds the single information row to ExtendedGrid after all bit indicators;
            // iBitIndex_Info is still 0 here, so it always takes row 0.
            RowDefinition rowDefinitionStatusInfo = new RowDefinition();
            rowDefinitionStatusInfo.Height = new GridLength(30, GridUnitType.Pixel);
            ExtendedGrid.RowDefinitions.Add(rowDefinitionStatusInfo);

            UserControlInfoData itemInfoPanel = new UserControlInfoData(string.Empty, null);
            itemInfoPanel.SetValue(Grid.RowProperty, iBitIndex_Info++);
            ExtendedGrid.Children.Add(itemInfoPanel);
            // Kept for RefreshStatusInfo and ResetStatusInfo, which use it without a null check.
            statusInfo = new UiElementInfo(itemInfoPanel);
        }

        //----------------------------------------------------------------------
        public void ClearItems()
        {
            // Removes only the children; the row definitions remain, so the grids keep their
            // 30-pixel row heights.
            GeneralGrid.Children.Clear();

            GeneralContentGrid.Children.Clear();

            ExtendedContentGrid.Children.Clear();
            ExtendedGrid.Children.Clear();
        }

        //----------------------------------------------------------------------
        public void RefreshStatusInfo(bool? bSts)
        {
            // Throws if SetStatusItems has not run, since statusInfo is null until then.
            statusInfo.Ui.SetStatusImages(bSts);
        }

        //----------------------------------------------------------------------
        public void ResetStatusInfo()
        {
            statusInfo.Ui.Reset();
            statusInfo.LastValue = 0;
        }

        //----------------------------------------------------------------------
        public void ResetStatusGen()
        {
            // An empty array returns early; a null array (before SetStatusItems) throws on Length.
            if (statusGen.Length == 0)
            {
                return;
            }

            ResetStatus(statusGen);
        }

        //----------------------------------------------------------------------
        public void RefreshStatusGen(byte[] sts)
        {
            // A null byte array, or no general items, resets every indicator instead of
            // refreshing.
            if (sts != null && statusGen.Length > 0)
            {
                RefreshStatus(sts, statusGen);
            }
            else
            {
                // ResetStatusGen
                ResetStatus(statusGen);
            }
        }

        //----------------------------------------------------------------------
        public void ResetStatusExt()
        {       
            if (statusExt.Length == 0)
            {
                return;
            }

            ResetStatus(statusExt);
        }

        //----------------------------------------------------------------------
        public void RefreshStatusExt(byte[] sts)
        {
            if (sts != null && statusExt.Length > 0)
            {
                RefreshStatus(sts, statusExt);
            }
            else
            {
                // Same fallback as RefreshStatusGen: a null byte array resets all extended
                // indicators.
                ResetStatus(statusExt);
            }
        }

        //----------------------------------------------------------------------
        public void ResetStatus(UiElement[] uiearray)
        {
            int i;

            // Setting LastValue back to 0 means the next refresh repaints every indicator whose
            // bit is set.
            for (i = 0; i < uiearray.Length; ++i)
            {
                uiearray[i].Ui.Reset();
                uiearray[i].LastValue = 0;
            }
        }

        //----------------------------------------------------------------------
        public void RefreshStatus(byte[] sts, UiElement[] uiearray)
        {
            int iByte;
            int iBit;

            byte _BitField;
            int lValue;

            int iIndex;

            ////////////////////////////////////////////////////////////////////
            iByte = 1;
            iBit = 0;
            // Visits every bit of the array once; items whose ByteRef lies beyond sts.Length are
            // never reached and keep their last image.
            for (iIndex = 0; iIndex < sts.Length * 8; iIndex++)
            {
                foreach (UiElement ui in uiearray)
                {
                    // Each bit position scans the whole array, so a refresh costs the bit count
                    // times the number of items.
                    if (ui.SbInfo.ByteRef != iByte)
                    {
                        continue;
                    }
                    if (ui.SbInfo.BitRef != iBit)
                    {
                        continue;
                    }

                    // For sts = {0x00, 0x04} at iIndex 10, iByte is 2 and iBit is 2, the mask is
                    // 0x04 and lValue is 4.
                    _BitField = (byte)(1 << iBit);
                    lValue = (sts[iByte - 1] & _BitField);

                    // Repaints only on change: if the earlier value was 0, the indicator is
                    // updated with 4 and LastValue becomes 4; the same bytes next time cause no
                    // update.
                    if (ui.LastValue != lValue)
                    {
                        UpdateStatusImages(ui, lValue);
                        ui.LastValue = lValue;
                    }
                    // Stops at the first match, so when two items share the same ByteRef and
                    // BitRef only the earlier one in the array is updated.
                    break;
                }

                // Moves to the next bit, wrapping to bit 0 of the next byte after bit 7.
                iBit++;
                if (iBit == 8)
                {
                    iBit = 0;
                    iByte++;
                }
            }
        }

        //======================================================================
        //----------------------------------------------------------------------
        private void UpdateStatusImages(UiElement element, int value)
        {
            // Passes the masked value, such as 4 or 128, not a 0 or 1 flag.
            element.Ui.SetStatusImages(value);
        }
    }
}
