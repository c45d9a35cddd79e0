/*
 * Gives the main window's tab pages their templates, which are parsed from XAML strings held in
 * MainWindowFunction, and switches pages when a header label is clicked. Each click handler passes
 * its label to ApplyLabelStyle or ApplyLabelStyle2 and then selects one page, either in
 * SecondaryTabControl or in mainTabControl. RefreshTabVisibility walks the SecondaryTabControl
 * pages in a fixed order. It shows the label of each visible, enabled page, collapses the other
 * labels, and selects the first page that qualifies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelveBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Parses the same XAML string once for each tab, so each of the twelve tabs gets its own
        /// ControlTemplate object rather than one shared instance. A string that is not valid XAML,
        /// or that is not a ControlTemplate, throws here, either at the parse or at the cast.
        /// </summary>
        private void ApplyTabTemplates()
        {
            String strStyle = MainWindowFunction.MainWindowKeys_内存文件头;
            PrintTabItem.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemOne.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemFour.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemTwo.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemEight.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemThree.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemSix.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemSeven.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            TabItemFive.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            FirstFontsTab.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            SecondFontsTab.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
            ThirdFontsTab.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
        }

        /// <summary>
        /// Each of the nine header handlers below pairs one label with one SecondaryTabControl
        /// page, using the same pairs that RefreshTabVisibility uses. The label is styled before
        /// the page is selected.
        /// </summary>
        private void OnHeaderOneClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(StatusLabel);
            SecondaryTabControl.SelectedItem = InfoTabItem;
        }

        private void OnHeaderTwoClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(cellLabelTwo);
            SecondaryTabControl.SelectedItem = itemTabOne;
        }

        private void OnCellThreeClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(cellLabelThree);
            SecondaryTabControl.SelectedItem = SetupTab;
        }

        private void OnCellFourClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(cellLabelFour);
            SecondaryTabControl.SelectedItem = itemTabThree;
        }

        private void OnCellFiveClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(cellLabelFive);
            SecondaryTabControl.SelectedItem = itemTabFour;
        }

        private void OnCellSixClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(cellLabelSix);
            SecondaryTabControl.SelectedItem = SetupTabSecond;
        }

        private void OnCellSevenClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(cellLabelSeven);
            SecondaryTabControl.SelectedItem = itemTabSix;
        }

        private void OnCellEightClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(ProgressLabel);
            SecondaryTabControl.SelectedItem = itemTabSeven;
        }

        private void OnCellNineClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle(cellLabelNine);
            SecondaryTabControl.SelectedItem = SetupTabThird;
        }

        /// <summary>
        /// The tools handlers select pages in mainTabControl and pass their label to
        /// ApplyLabelStyle2 rather than ApplyLabelStyle.
        /// </summary>
        private void OnToolsTabOneClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle2(InfoLabel);
            mainTabControl.SelectedItem = TabItemTwo;
        }

        private void OnToolsTabTwoClick(object sender, MouseButtonEventArgs e)
        {
            ApplyLabelStyle2(SectionLabelTwo);
            mainTabControl.SelectedItem = TabItemEight;
        }

        private void RefreshTabVisibility()
        {
            bool tabSelected = false;
            String strStyle = MainWindowFunction.PrintKeys_横放装入介质;
            // tabs and labels are parallel arrays, so the label at index i belongs to the tab at
            // index i. A new page must be added to both arrays at the same position.
            Control[] tabs = { InfoTabItem, itemTabOne, SetupTab, itemTabThree, itemTabFour, SetupTabSecond, itemTabSix, itemTabSeven, SetupTabThird };
            Label[] labels = { StatusLabel, cellLabelTwo, cellLabelThree, cellLabelFour, cellLabelFive, cellLabelSix, cellLabelSeven, ProgressLabel, cellLabelNine };
            for (int i = 0; i < tabs.Length; i++)
            {
                Control tab = tabs[i];
                // A null tab counts as hidden, so its label is collapsed. The labels themselves
                // are never checked for null.
                if (tab != null && tab.Visibility == System.Windows.Visibility.Visible && tab.IsEnabled)
                {
                    labels[i].Visibility = System.Windows.Visibility.Visible;
                    // Only the first qualifying tab in array order is selected. For example, if
                    // InfoTabItem is collapsed and itemTabOne is visible and enabled, StatusLabel
                    // is collapsed, cellLabelTwo is shown and styled, and itemTabOne becomes the
                    // selection. If no tab qualifies, the current selection stays as it was.
                    if (!tabSelected)
                    {
                        SecondaryTabControl.SelectedItem = tab;
                        ApplyLabelStyle(labels[i]);
                        tabSelected = true;
                    }
                    // Every qualifying tab, selected or not, gets a freshly parsed template from
                    // PrintKeys_横放装入介质. Tabs that fail the check keep whatever template they
                    // already had.
                    tab.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(strStyle);
                }
                else
                {
                    labels[i].Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
    }
}
