/*
 * Fixed texts used when printer data is checked.
 */
namespace TelveBex.Models
{
    public static class PrinterDefaultValues
    {
        // Setup item description ({0}) followed by its error text ({1}).
        public const string ERROR_MSG_CHECK_SETUP_FIELD = "{0}: {1}";
    }
}
