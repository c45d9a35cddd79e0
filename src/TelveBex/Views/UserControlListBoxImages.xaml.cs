/*
 * Wraps a ListBox and passes its selection, key, context-menu, drop, double-click, press and
 * drag-threshold events to the host as plain events, each raised only when a handler is attached.
 * The host fills the list through AddList and ClearList, and CurrentListItems serves as the
 * ListBox's ItemsSource. A collection-change handler on the ListBox items shows ContentGrid while
 * the list is empty and collapses it otherwise. The press handler records the start point that the
 * mouse-move handler measures against, so drag detection depends on a left-button press inside the
 * list first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaktionslogik für UserControlListBoxImages.xaml
    /// </summary>
    public partial class UserControlListBoxImages : UserControl
    {
        /// <summary>
        /// Window-relative position of the last left-button press, from GetPosition(null); reset to
        /// (0,0) on release.
        /// </summary>
        private Point startPoint; //for drag & drop
        private bool leftButtonPressedInList; // true between a left-button press in the list and its release
        public List<ListBoxImagesItem> CurrentListItems { get; set; }
        
        public bool IsDragging { get; set; }
        public bool ALogosAvailable { get; set; }

        public event EventHandler ListBoxSelectedValueChanged;
        public event EventHandler ListBoxSelectedValueKeyPressed;
        public event EventHandler ListBoxSelectedValueRightButtonPressed;
        public event EventHandler ListBoxDrop;
        public event EventHandler ListBoxDoubleClick;
        public event EventHandler ListBoxPreviewMouseMove;
        public event EventHandler ListBoxPreviewMouseLeftButtonDown;

        public object ListBoxSelectedValue
        {
            get
            {
                return ItemsListBox.SelectedValue;
            }
        }

        public UserControlListBoxImages()
        {
            InitializeComponent();
            this.CurrentListItems = new List<ListBoxImagesItem>();
            this.ItemsListBox.SelectionChanged += new SelectionChangedEventHandler(ListBoxSelectedValueChanged_Handler);
            this.ItemsListBox.KeyDown += new KeyEventHandler(ListBoxSelectedValueKeyPressed_Handler);

            this.IsDragging = false;
            this.ALogosAvailable = false;

            // The list starts empty, so ContentGrid starts visible; from then on the
            // collection-change handler below keeps its visibility in step with the item count.
            this.ContentGrid.Visibility = System.Windows.Visibility.Visible;            
            ((System.Collections.Specialized.INotifyCollectionChanged)this.ItemsListBox.Items).CollectionChanged += ItemsListBox_CollectionChanged;
        }

        private void ListBoxSelectedValueChanged_Handler(object o, EventArgs e)
        {
            if (this.ListBoxSelectedValueChanged != null)
            {
                this.ListBoxSelectedValueChanged(o, e);
            }
        }

        private void ListBoxSelectedValueKeyPressed_Handler(object sender, KeyEventArgs e)
        {
            if (this.ListBoxSelectedValueKeyPressed != null)
            {
                this.ListBoxSelectedValueKeyPressed(sender, e);
            }
        }

        private void ListBoxMenuItemContextMenu_Click(object sender, RoutedEventArgs e)
        {
            if (this.ListBoxSelectedValueRightButtonPressed != null)
            {
                this.ListBoxSelectedValueRightButtonPressed(sender, e);
            }
        }

        private void ListBoxPreviewMouseLeftButtonDown_Handler(object sender, MouseButtonEventArgs e)
        {
            // remember the current mouse position on left button down
            startPoint = e.GetPosition(null);
            leftButtonPressedInList = true;
            if (this.ListBoxPreviewMouseLeftButtonDown != null)
            {
                // The host receives null event args here, so its handler must rely on sender
                // alone.
                this.ListBoxPreviewMouseLeftButtonDown(sender, null);
            }
        }

        private void ListBoxPreviewMouseLeftButtonUp_Handler(object sender, MouseButtonEventArgs e)
        {
            // After release the reference point is the origin, and moves are not measured until
            // the next press inside the list.
            startPoint = new Point();
            leftButtonPressedInList = false;
        }

        private void ListBoxDrop_Handler(object sender, DragEventArgs e)
        {
            if (this.ListBoxDrop != null)
            {
                this.ListBoxDrop(sender, e);
            }
        }

        private void ListBoxDragEnter_HandIer(object sender, DragEventArgs e)
        {
            // Every drag entering the list is shown the None effect.
            e.Effects = DragDropEffects.None;
        }

        // Raise the mouse move event if the mouse move was > min horizontal / vertical distance
        private void ListBoxPreviewMouseMove_Handler(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && leftButtonPressedInList)
            {
                // Moves that start on the scroll bar are ignored, so dragging the scroll thumb
                // does not count as starting an item drag.
                if (e.OriginalSource.GetType().Name == "ScrollBar")
                {
                }
                else
                {
                    // Get the current mouse position
                    Point mousePos = e.GetPosition(null);
                    // Example: press at (100,50), move to (103,58): X differs by 3 and Y by 8, so
                    // the event is raised if 8 exceeds the system's minimum vertical drag
                    // distance. It is raised again on every further move past the threshold, not
                    // just once.
                    if ((Math.Abs(mousePos.X - startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                        (Math.Abs(mousePos.Y - startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        // trigger dragdrop when MinimumVerticalDragDistance or MinimumHorizontalDragDistance reached
                        if (this.ListBoxPreviewMouseMove != null)
                        {
                            this.ListBoxPreviewMouseMove(sender, e);
                        }
                    }
                }
            }
            else if (e.LeftButton != MouseButtonState.Pressed)
            {
                // A release the list did not see (after a drag, or outside it) ends the press too.
                leftButtonPressedInList = false;
            }
        }

        // double-click handler
        private void ListBoxPreviewDoubleClick_Handler(object sender, MouseButtonEventArgs e)
        {
            if (this.ListBoxDoubleClick != null)
            {
                this.ListBoxDoubleClick(sender, e);
            }
        }

        private void ItemsListBox_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Runs after every change to the ListBox items, including the reset caused by
            // assigning a new ItemsSource.
            if (this.ItemsListBox.Items.Count > 0)
            {
                this.ContentGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.ContentGrid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #region Public functions

        public void SetAdvancedLogosAvailable(Boolean bALogosDataAvailable)
        {
            this.ALogosAvailable = bALogosDataAvailable;
        }

        public void ClearList()
        {
            // A new list instance gives the ListBox a new ItemsSource, which empties the display
            // and shows ContentGrid again.
            this.CurrentListItems = new List<ListBoxImagesItem>();
            this.ItemsListBox.ItemsSource = this.CurrentListItems; 
        }

        public void AddList(ListBoxImagesItem[] lstItems, int iDropPos)
        {
            // A position of -1 means append. This is also what GetDropPosition returns when no
            // item is under the mouse.
            if (iDropPos == -1)
            {
                this.CurrentListItems.AddRange(lstItems);
            }
            else
            {
                for (var i = 0; i < lstItems.Length; i++)
                {
                    // Inserting at iDropPos + i keeps the dropped items in their order. Example:
                    // [A,B,C] with position 1 and items [X,Y] gives [A,X,Y,B,C]. A position below
                    // 0 or above the count throws ArgumentOutOfRangeException.
                    this.CurrentListItems.Insert(iDropPos + i, lstItems[i]);
                }
            }
            this.ItemsListBox.ItemsSource = this.CurrentListItems;                
            // List<T> raises no change notifications and the ItemsSource may be the same instance,
            // so Refresh makes the view show the inserted items.
            this.ItemsListBox.Items.Refresh();
        }

        public void SetSelectedIndex(int iIndex)
        {
            ItemsListBox.SelectedIndex = iIndex;
            // Focus sends later key presses to the list, where KeyDown passes them on to the host.
            this.ItemsListBox.Focus();
        }

        public int GetSelectedIndex()
        {
            return this.ItemsListBox.SelectedIndex;
        }

        private ListBoxItem ItemContainerFromIndex(int index)
        {
            // Until containers are generated there is no ListBoxItem to test, so null is returned.
            if (this.ItemsListBox.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }
            return (ListBoxItem)this.ItemsListBox.ItemContainerGenerator.ContainerFromIndex(index);
        }

        public int GetDropPosition()
        {
            int iPos = -1;
            // Scans items in order and returns the first index whose container
            // GenericFunctions.IsMouseOverItem accepts; -1 if none does.
            for (int i = 0; i < this.ItemsListBox.Items.Count; i++)
            {
                ListBoxItem listBoxItem = ItemContainerFromIndex(i);
                if (GenericFunctions.IsMouseOverItem(listBoxItem))
                {
                    iPos = i;
                    break;
                }
            }
            return iPos;
        }

        #endregion Public functions
    }
}
