/*
 * Members of the main window that other parts name but no piece holds: the window's KeyDown
 * handler (its key bindings are not in the source, so no key starts a job), and the refresh and
 * message-box captions that LogoItem uses before it reports a refused import.
 */
using System.Windows;
using System.Windows.Input;

namespace TelveBex
{
    public partial class MainWindow : Window
    {
        // hidden text, not in the source
        internal readonly string[] _arrMessageBoxResources = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

        private void HandleShortcutKeys(object sender, KeyEventArgs e)
        {
        }

        internal void RefreshUI(bool bWorking)
        {
            SetControlsEnabled(!bWorking, !bWorking);
        }
    }
}
