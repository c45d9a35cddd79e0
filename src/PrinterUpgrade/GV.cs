/*
 * Text that a printer's answer to the network search must contain.
 */
namespace PrinterUpgrade
{
    internal static class GV
    {
        public static readonly string strTelveBexPrinterResponse = string.Empty; // hidden text, not in the source
    }
}
