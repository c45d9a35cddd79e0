/*
 * Keys of the hidden texts that the licence window asks ConsoleManager.ThreadDecrypt for; the
 * texts themselves are not in the source.
 */
namespace TelveBex.Windows
{
    internal static class CellTag
    {
        internal const string STR_WM_MUTEX = nameof(STR_WM_MUTEX);
        internal const string STR_MESSAGEUserLicenseWindow = nameof(STR_MESSAGEUserLicenseWindow);
    }
}
