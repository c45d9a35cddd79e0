/*
 * Builds the control's drawing canvas in code, wiring mouse down, move and up to canvas handlers
 * and attaching a context menu whose eight items share one click handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace TelveBex.Views
{
    public partial class UIEditableGrid : UserControl
    {
        /// <summary>
        /// Each drawing tool's value is its CursorTypes value plus ten, for example PENCIL 1 and
        /// 11, while NONE is -1 here.
        /// </summary>
        public enum DrawTypes
        {
            NONE = -1,

            PENCIL = 11,
            PAINT = 12,
            FILL = 13,
            ERASE = 14,
            SELECTION = 15
        }

        public enum ToolsTypes
        {
            INVERTCOLORS = 0,

            MIRROW_HORIZONTAL = 1,
            MIRROW_VERTICAL = 2
        }

        public enum SelectionStates
        {
            NONE = 0,
            SELECTION_IN_PROGRESS = 1,
            AREA_SELECTIONED = 2,
            MOVE_SELECTION = 3
        }

        public enum MoveTypes
        {
            DOWN = 0,
            UP = 1,
            RIGHT = 2,
            LEFT = 3
        }

        // The grid is built in code by InitializeComponent, so no markup ever calls Connect.
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }

        /// <summary>
        /// The isInitialized guard makes this run at most once, so repeated calls add no duplicate
        /// handlers or menu items; the canvas becomes the control's whole content. Each menu item's
        /// Tag is the action OnMenuItemClick runs: 1 undo, 2 redo, 3 cut, 4 copy, 5 paste, 6 delete,
        /// 7 select all, 8 select none, in the order UpdateMenuState enables them.
        /// </summary>
        public void InitializeComponent()
        {
            if (isInitialized)
                return;
            isInitialized = true;

            DrawCanvas = new Canvas();
            DrawCanvas.MouseDown += OnCanvasMouseDown;
            DrawCanvas.MouseUp += OnCanvasMouseUp;
            DrawCanvas.MouseMove += OnCanvasMouseMove;

            var contextMenu = new ContextMenu();
            contextMenu.Loaded += UpdateMenuState;

            ContextMenuItem1 = new MenuItem { Tag = 1 };
            ContextMenuItem1.Click += OnMenuItemClick;
            contextMenu.Items.Add(ContextMenuItem1);

            ContextMenuItem2 = new MenuItem { Tag = 2 };
            ContextMenuItem2.Click += OnMenuItemClick;
            contextMenu.Items.Add(ContextMenuItem2);

            ContextMenuItem3 = new MenuItem { Tag = 3 };
            ContextMenuItem3.Click += OnMenuItemClick;
            contextMenu.Items.Add(ContextMenuItem3);

            ContextMenuCopy = new MenuItem { Tag = 4 };
            ContextMenuCopy.Click += OnMenuItemClick;
            contextMenu.Items.Add(ContextMenuCopy);

            ClearMenuItem = new MenuItem { Tag = 5 };
            ClearMenuItem.Click += OnMenuItemClick;
            contextMenu.Items.Add(ClearMenuItem);

            ContextMenuItem6 = new MenuItem { Tag = 6 };
            ContextMenuItem6.Click += OnMenuItemClick;
            contextMenu.Items.Add(ContextMenuItem6);

            ContextMenuItem7 = new MenuItem { Tag = 7 };
            ContextMenuItem7.Click += OnMenuItemClick;
            contextMenu.Items.Add(ContextMenuItem7);

            ContextMenuClear = new MenuItem { Tag = 8 };
            ContextMenuClear.Click += OnMenuItemClick;
            contextMenu.Items.Add(ContextMenuClear);

            DrawCanvas.ContextMenu = contextMenu;
            Content = DrawCanvas;
        }
    }
}
