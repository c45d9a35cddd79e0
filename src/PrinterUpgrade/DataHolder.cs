/*
 * Types that the code names only as type arguments of its text decoders.
 */
namespace PrinterUpgrade
{
    internal sealed class UpgradeSettings
    {
    }

    internal static class DataHolder
    {
        internal sealed class DataBlock3
        {
        }

        internal sealed class DataBlock1024
        {
        }
    }
}
