/*
 * Program-wide references that model code reaches without a window of its own.
 */
namespace TelveBex
{
    public static class GlobalVariables
    {
        // The main window currently shown.
        public static MainWindow mainWindow { get { return MainWindow.currentIstance; } }
    }
}
