/*
 * Keeps the main window's top buttons and their pop-up menus in step with the mouse, and links the
 * section labels to the pages of mainTabControl and the panels beside them. UpdateTabMenuState
 * runs on mouse events and decides, for each button, whether it stays selected or its menu is
 * shut. Each label click handler first calls HighlightSelectedLabel, which restyles all eight
 * labels, sets two panels and calls ApplyTabTemplates. Only after that does the handler assign the
 * page. UpdateTabVisibility copies each page's Visibility onto the panels tied to it.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Tools;
using TelveBex.Windows;
using TelveBex.Views;


namespace TelveBex
    {
    public partial class MainWindow : Window
        {
        #region Private Methods

        /// <summary>
        /// Works through the buttons one by one in the same way. A button stays selected while it
        /// is enabled and the pointer is over either the button or its still-enabled menu. In every
        /// other case the button is deselected and its menu is both disabled and closed. Once
        /// disabled, a menu no longer counts in this hover test until other code enables it again,
        /// so moving the pointer onto it afterwards will not keep the button selected.
        /// </summary>
        private void UpdateTabMenuState (Object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Each menu is looked up through its own button's resources, so the key must resolve
            // to a ContextMenu from that button's place in the tree.
            ContextMenu Cm                   = ButtonsPrimary.FindResource ( "cmHomeSubmenu" ) as ContextMenu;
            ContextMenu cmPrintOptionMenu    = MainButtonSecond.FindResource ( "cmPrintOptionHealthMenu" ) as ContextMenu;
            ContextMenu cmToolMenu           = mainButtonsBottom.FindResource ( "cmToolMenuHealthSubmenu" ) as ContextMenu;
            ContextMenu cmSubMenu            = MainButtonFifth.FindResource ( "cmSubSubmenu" ) as ContextMenu;

            // The && operators short-circuit, so a disabled button always takes the else branch
            // and closes its menu, even while the pointer is over it. The menu's IsEnabled is read
            // before the hover check on it.
            if (ButtonsPrimary.IsEnabled && (GenericFunctions.IsMouseOverItem (ButtonsPrimary) || (Cm.IsEnabled && GenericFunctions.IsMouseOverItem (Cm))))
                {
                ButtonsPrimary.IsSelected ( true );
                }
            else
                {
                ButtonsPrimary.IsSelected ( false );
                Cm.IsEnabled = false;
                Cm.IsOpen = false;
                }

            if (MainButtonSecond.IsEnabled && (GenericFunctions.IsMouseOverItem (MainButtonSecond) || (cmPrintOptionMenu.IsEnabled && GenericFunctions.IsMouseOverItem (cmPrintOptionMenu))))
                {
                MainButtonSecond.IsSelected ( true );
                }
            else
                {
                MainButtonSecond.IsSelected ( false );
                cmPrintOptionMenu.IsEnabled=false;
                cmPrintOptionMenu.IsOpen=false;
                }

            // mainButtonsTop has no menu, so only the hover over the button itself counts.
            if (mainButtonsTop.IsEnabled && GenericFunctions.IsMouseOverItem (mainButtonsTop))
                mainButtonsTop.IsSelected ( true );
            else
                mainButtonsTop.IsSelected ( false );

            if (mainButtonsBottom.IsEnabled && (GenericFunctions.IsMouseOverItem (mainButtonsBottom) || (cmToolMenu.IsEnabled && GenericFunctions.IsMouseOverItem (cmToolMenu))))
                {
                mainButtonsBottom.IsSelected ( true );
                }
            else
                {
                mainButtonsBottom.IsSelected ( false );
                cmToolMenu.IsEnabled = false;
                cmToolMenu.IsOpen = false;
                }

            if (MainButtonFifth.IsEnabled && (GenericFunctions.IsMouseOverItem (MainButtonFifth) || (cmSubMenu.IsEnabled && GenericFunctions.IsMouseOverItem (cmSubMenu))))
                {
                MainButtonFifth.IsSelected ( true );
                }
            else
                {
                MainButtonFifth.IsSelected ( false );
                cmSubMenu.IsEnabled = false;
                cmSubMenu.IsOpen = false;
                }
        }

        /// <summary>
        /// Each click handler restyles the labels before choosing the page. ApplyTabTemplates
        /// therefore runs while the previous page is still selected.
        /// </summary>
        private void OnPrintTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( StatusText );
            mainTabControl.SelectedItem = PrintTabItem;
        }

        private void OnFirstTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( InfoText2 );
            mainTabControl.SelectedItem = TabItemOne;
        }

        private void OnDefaultTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( InfoText );

            // Picks the page from whichever of InfoLabel or SectionLabelTwo currently has the
            // FormTabItem_On style. The styles are compared by reference with the resource
            // returned by the lookup. If both labels match, the second test runs last, so
            // TabItemEight wins. If neither matches, the selected page is left as it was.
            if ( InfoLabel.Style == (Style)FindResource ( "FormTabItem_On" ) )
                mainTabControl.SelectedItem = TabItemTwo;

            if ( SectionLabelTwo.Style == (Style)FindResource ( "FormTabItem_On" ) )
                mainTabControl.SelectedItem = TabItemEight;
        }

        private void OnSecondTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( SectionTitleOne );
            mainTabControl.SelectedItem = TabItemThree;
        }

        private void OnThirdTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( FooterText );
            mainTabControl.SelectedItem = TabItemFour;
        }

        private void OnFourthTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( SectionTitleThree );
            mainTabControl.SelectedItem = TabItemSix;
        }

        private void OnFifthTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( FooterTextOne );
            mainTabControl.SelectedItem = TabItemSeven;
        }

        private void OnSixthTabClick ( Object sender, MouseButtonEventArgs e )
        {
            HighlightSelectedLabel ( FooterTextTwo );
            mainTabControl.SelectedItem = TabItemFive;
        }

        /// <summary>
        /// Mostly one-to-one copies. For example, collapsing TabItemFour also collapses
        /// ContentGrid.
        /// </summary>
        private void UpdateTabVisibility()
        {
            previewGrid.Visibility = PrintTabItem.Visibility;

            if (mainTabControl.SelectedItem == PrintTabItem)
                ContentFooterGrid.Visibility = PrintTabItem.Visibility;

            SideGrid.Visibility = TabItemOne.Visibility;
            ContentGrid.Visibility = TabItemFour.Visibility;

            // DetailGrid serves both TabItemTwo and TabItemEight. If TabItemTwo is collapsed but
            // TabItemEight is visible, the grid stays visible.
            if (TabItemEight.Visibility == Visibility.Visible || TabItemTwo.Visibility == Visibility.Visible)
                DetailGrid.Visibility = Visibility.Visible;
            else
                DetailGrid.Visibility = Visibility.Collapsed;

            // SectionGridOne follows whichever of the two pages is selected. When another page is
            // selected, SectionGridOne keeps its current value.
            if (mainTabControl.SelectedItem == TabItemTwo)
                SectionGridOne.Visibility = TabItemTwo.Visibility;

            if (mainTabControl.SelectedItem == TabItemEight)
                SectionGridOne.Visibility = TabItemEight.Visibility;

            FooterGrid.Visibility = TabItemThree.Visibility;
            SectionGridFour.Visibility = TabItemSix.Visibility;
            FooterGridOne.Visibility = TabItemSeven.Visibility;
            FooterGridTwo.Visibility = TabItemFive.Visibility;
        }

        /// <summary>
        /// Gives SubmenuButton_On to the label passed in and SubmenuButton to the other seven, so
        /// at most one label looks active. If a TextBlock that is not one of the eight is passed,
        /// all eight are switched off and both linked panels are collapsed.
        /// </summary>
        private void HighlightSelectedLabel(TextBlock textBlock)
        {
            if (textBlock == StatusText)
            {
                StatusText.Style = (Style)FindResource("SubmenuButton_On");
                // Only the StatusText and InfoText labels also drive a panel here. Their panels
                // are collapsed whenever another label is chosen.
                ContentFooterGrid.Visibility = Visibility.Visible;
            }
            else
            {
                StatusText.Style = (Style)FindResource("SubmenuButton");
                ContentFooterGrid.Visibility = Visibility.Collapsed;
            }


            if (textBlock == InfoText2)
                InfoText2.Style = (Style)FindResource("SubmenuButton_On");
            else
                InfoText2.Style = (Style)FindResource("SubmenuButton");


            if (textBlock == InfoText)
            {
                InfoText.Style = (Style)FindResource("SubmenuButton_On");
                SectionGridOne.Visibility = Visibility.Visible;
            }
            else
            {
                InfoText.Style = (Style)FindResource("SubmenuButton");
                SectionGridOne.Visibility = Visibility.Collapsed;
            }


            if (textBlock == SectionTitleOne)
                SectionTitleOne.Style = (Style)FindResource("SubmenuButton_On");
            else
                SectionTitleOne.Style = (Style)FindResource("SubmenuButton");


            if (textBlock == FooterText)
                FooterText.Style = (Style)FindResource("SubmenuButton_On");
            else
                FooterText.Style = (Style)FindResource("SubmenuButton");


            if (textBlock == SectionTitleThree)
                SectionTitleThree.Style = (Style)FindResource("SubmenuButton_On");
            else
                SectionTitleThree.Style = (Style)FindResource("SubmenuButton");


            if (textBlock == FooterTextOne)
                FooterTextOne.Style = (Style)FindResource("SubmenuButton_On");
            else
                FooterTextOne.Style = (Style)FindResource("SubmenuButton");

            if (textBlock == FooterTextTwo)
                FooterTextTwo.Style = (Style)FindResource("SubmenuButton_On");
            else
                FooterTextTwo.Style = (Style)FindResource("SubmenuButton");

            // Runs after every style is set, so it sees the final highlight state.
            ApplyTabTemplates();
        }

        #endregion
        }
    }
