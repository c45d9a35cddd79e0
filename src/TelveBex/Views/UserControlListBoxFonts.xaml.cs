/*
 * Forwards the inner list's selection, key, double-click, context-menu, drag-move and drop events
 * to host handlers, copying the control's Tag onto the inner ListBox first so handlers that get
 * the ListBox as sender can tell instances apart. A left press records the pointer position, and a
 * later move with the button held past the system drag distance raises the drag-move event. Items
 * live in a plain List that AddList or ClearList installs as ItemsSource, so AddList refreshes the
 * view itself. GetDropPosition returns -1 when no item is under the pointer, which is the value
 * AddList takes as append.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Threading;

namespace TelveBex.Views
{
    /// <summary>
    /// Interaction logic for UserControlListBoxFonts.xaml
    /// </summary>
    public partial class UserControlListBoxFonts : UserControl
    {
              #region Member Data

        /// <summary>
        /// The starting point, used when checking whether a drag occured.
        /// </summary>
        private Point startPoint;
        private bool leftButtonPressedInList; // true between a left-button press in the list and its release

        /// <summary>
        /// Collection of custom objects that our ItemsSource is bound to.
        /// </summary>
        private List<ListBoxFontsItem> listItems;

        /// <summary>
        /// Keeps track of whether we're dragging at the moment or not.
        /// </summary>
        private bool isDragging;
        #endregion // Member Data

        #region Events

        /// <summary>
        /// A custom callback that is raised when the value of the ListBox changes
        /// </summary>
        public event EventHandler ListBoxFontsSelectedValueChanged;

        /// <summary>
        /// custom callback that is raised when a key is pressed in the ListBox
        /// </summary>
        public event EventHandler ListBoxFontsSelectedValueKeyPressed;

        public event EventHandler ListBoxFontsSelectedValueRightButtonPressed;

        /// <summary>
        /// A custom callback that is raised when something is dropped on the ListBox.
        /// </summary>
        public event EventHandler ListBoxFontsDrop;

        /// <summary>
        /// the mouse move event, can be used in other project
        /// </summary>
        public event EventHandler ListBoxFontsPreviewMouseMove;

        /// <summary>
        /// Raised when user double click the item
        /// </summary>
        public event EventHandler ListBoxFontsDoubleClick;

        #endregion // Events

        #region Properties

        /// <summary>
        /// Gets the collection of items backing the ListBox.
        /// </summary>
        public List<ListBoxFontsItem> CurrentListItems
        {
            // Returns the same List instance the ListBox displays, so changes made through it show
            // up only after a refresh such as the one AddList does.
            get { return listItems; }
            set { listItems = value; }
        }

        /// <summary>
        /// Gets whether this ListBox is currently in a drag operation.
        /// </summary>
        public bool IsDragging
        {
            get { return isDragging; }
            set { isDragging = value; }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public UserControlListBoxFonts()
        {
            // This call is required by the Designer.
            InitializeComponent();

            // ItemsSource is not set here; the list is attached by the first AddList or ClearList
            // call.
            this.CurrentListItems = new List<ListBoxFontsItem>();

            // These two handlers are wired in code, while the rest come from the XAML; every
            // forwarder passes the inner ListBox, not this control, as sender.
            this.FontsListBox.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
            this.FontsListBox.KeyDown += new KeyEventHandler(ListBox_KeyDown);

            this.IsDragging = false;

            ((INotifyCollectionChanged)FontsListBox.Items).CollectionChanged += new NotifyCollectionChangedEventHandler(ItemsSource_CollectionChanged);
        }

        #endregion // Constructor

        #region Functions

        /// <summary>
        /// With no SelectedValuePath, WPF returns the selected item itself here, or null when
        /// nothing is selected.
        /// </summary>
        public object ListBoxSelectedValue
        {
            get
            {
                return this.FontsListBox.SelectedValue;
            }
        }
// the message is raised only when selection has changed
        void ListBox_SelectionChanged(object sender, EventArgs e)
        {
            ((ListBox)sender).Tag = this.Tag;
            // Handlers read the instance's Tag from the sender ListBox, which is why it is copied
            // just before raising.
            if (this.ListBoxFontsSelectedValueChanged != null) { this.ListBoxFontsSelectedValueChanged(sender, e); }
        }

        void ListBox_KeyDown(object sender, KeyEventArgs e)
        {
            ((ListBox)sender).Tag = this.Tag;
            // The KeyEventArgs go through typed as EventArgs, so handlers cast back to read the
            // key or set Handled.
            if (this.ListBoxFontsSelectedValueKeyPressed != null) { this.ListBoxFontsSelectedValueKeyPressed(sender, e); }
        }

        void MenuItem_RightButtonPressed(object sender, RoutedEventArgs e)
        {
            // Both context-menu entries share this handler, so the host must tell them apart by
            // the MenuItem sender; this event carries the MenuItem's DataContext in its Tag rather
            // than the control's Tag.
            MenuItem menuItem = (MenuItem)sender;
            menuItem.Tag = menuItem.DataContext;
            if (this.ListBoxFontsSelectedValueRightButtonPressed != null) { this.ListBoxFontsSelectedValueRightButtonPressed(sender, e); }
        }
        void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((ListBox)sender).Tag = this.Tag;
            // MouseDoubleClick fires for a double click anywhere in the ListBox, including space
            // below the last item, so the selection may be unchanged or empty.
            if (this.ListBoxFontsDoubleClick != null) { this.ListBoxFontsDoubleClick(sender, e); }
        }

        void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Measured relative to the root element, the same reference the move handler uses, so
            // the two points can be compared directly.
            this.startPoint = e.GetPosition(null);
            leftButtonPressedInList = true;
        }
        /// <summary>
        /// Clear the last mouse button left position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The next left press overwrites this before any move with the button held is measured
            // against it.
            this.startPoint = new Point();
            leftButtonPressedInList = false;
        }

        void ListBox_PreviewDrop(object sender, DragEventArgs e)
        {
            ((ListBox)sender).Tag = this.Tag;
            // As a tunnelling event this reaches the host before any Drop handler inside the list;
            // the host gets the DragEventArgs to read the dragged data.
            if (this.ListBoxFontsDrop != null) { this.ListBoxFontsDrop(sender, e); }
        }

        void ListBox_DragOver(object sender, DragEventArgs e)
        {
            // Every DragOver over the list sets the reported effect to None, whatever data is
            // being dragged.
            e.Effects = DragDropEffects.None;
        }

        void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves without the left button held are ignored, so no drag event can start from
            // hover alone.
            if (e.LeftButton == MouseButtonState.Pressed && leftButtonPressedInList)
            {
                Type temp = e.OriginalSource.GetType();

                if (!temp.Name.Equals("System.Windows.Controls.ListBoxItem"))
                {
                    Point point = e.GetPosition(null);

                    // If user did not move cursor very far, its probably
                    // still within the double click window and we did not want
                    // to be messing around with drag and drop on double click.
                    if ((Math.Abs(point.X - this.startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                        (Math.Abs(point.Y - this.startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        // Just set the listBox tag of this instance...
                        ((ListBox)sender).Tag = this.Tag;
                        // Raised on every qualifying move, not once per press: if
                        // MinimumHorizontalDragDistance is 4 and the press was at X 100, a move to
                        // X 104 raises nothing but X 105 does, and so does each later move while
                        // the button stays down.
                        if (this.ListBoxFontsPreviewMouseMove != null) { this.ListBoxFontsPreviewMouseMove(sender, e); }
                    }
                }
            }
            else if (e.LeftButton != MouseButtonState.Pressed)
            {
                // A release the list did not see (after a drag, or outside it) ends the press too.
                leftButtonPressedInList = false;
            }
        }

        /// <summary>
        /// Called when the items of the ListBox change.
        /// </summary>
        void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Convenience method for completely emptying the contents of this ListBox.
        /// This includes clearing the items backing the list.
        /// </summary>
        public void ClearList()
        {
            // A new List replaces the old one, so a reference a caller took earlier from
            // CurrentListItems no longer tracks what is shown.
            this.CurrentListItems = new List<ListBoxFontsItem>();
            this.FontsListBox.ItemsSource = this.CurrentListItems;
        }

        /// <summary>
        /// Convenience method for adding to this ListBox at a specified drop point
        /// </summary>
        /// <param name="lstItems">List of objects being added</param>
        /// <param name="iDropPos">Index for the drop point</param>
        public void AddList(ListBoxFontsItem[] lstItems, int iDropPos)
        {
            // -1 is the no-hit value from GetDropPosition and means append; any other value must
            // lie between 0 and the current count, or List.Insert throws
            // ArgumentOutOfRangeException.
            if (iDropPos != -1)
            {
                // Inserting at iDropPos + i keeps the dropped order: dropping A, B at 2 into x, y,
                // z gives x, y, A, B, z.
                for (int i = 0; i < lstItems.Length; i++)
                {
                    // insert items sequentially from drop position
                    this.CurrentListItems.Insert(iDropPos + i, lstItems[i]);
                }
            }
            else
            {
                this.CurrentListItems.AddRange(lstItems);
            }
            // On the first call after construction this attaches the list; later calls pass the
            // same reference, so only the Refresh below updates the view.
            this.FontsListBox.ItemsSource = this.CurrentListItems;
            // As we are not binding to this collection, have to do this manually to inform UI of the drop
            FontsListBox.Items.Refresh();
        }

        /// <summary>
        /// set the selected index for the list box
        /// </summary>
        /// <param name="iIndex">the selected index</param>
        public void SetSelectedIndex(int iIndex)
        {
            // Focus moves keyboard input to the list, so following key presses reach
            // ListBox_KeyDown.
            this.FontsListBox.SelectedIndex = iIndex;
            this.FontsListBox.Focus();
        }

        /// <summary>
        /// get the selected index for the list box
        /// </summary>
        /// <returns></returns>
        public int GetSelectedIndex()
        {
            // Returns -1 when nothing is selected.
            return this.FontsListBox.SelectedIndex;
        }
        /// <summary>
        /// Helper method to obtain a ListBoxItem for the ListBox item at the specified index.
        /// </summary>
        /// <param name="iIndex">The index of the ListBox item to retrieve.</param>
        /// <returns>ListBoxItem</returns>
        private ListBoxItem GetListBoxItem(int iIndex)
        {
            // Returns null until the generator has built containers, for example before the list
            // is first laid out.
            if (this.FontsListBox.ItemContainerGenerator.Status !=
                System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            { return null; }

            // With the ListBox's default virtualization, items scrolled out of view may have no
            // container, so this can also return null.
            return (ListBoxItem)this.FontsListBox.ItemContainerGenerator.ContainerFromIndex(iIndex);
        }

        /// <summary>
        /// Determines the insertion point of the drop.
        /// </summary>
        /// <remarks>
        /// So we're simply looking for the container we're dropping on otherwise we have
        /// a -1 :)
        /// </remarks>
        /// <returns>
        /// -1 or the position we are dropping over.
        /// </returns>
        public int GetDropPosition()
        {
            int iDropPos = -1;
            // Tests items in index order and returns the first under the pointer: with three items
            // and the pointer on the second, it returns 1 and AddList inserts the dropped items
            // before that old second item.
            for (int i = 0; i < this.FontsListBox.Items.Count; i++)
            {
                if (GenericFunctions.IsMouseOverItem(this.GetListBoxItem(i)))
                {
                    return i;
                }
            }

            // Reached when no item is under the pointer, such as over empty space below the last
            // item.
            return iDropPos;
        }

        #endregion // Functions
    }
}
