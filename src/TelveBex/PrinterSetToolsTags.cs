/*
 * Key names of the entries in a saved printer data file: the file signature and version at the
 * start, the printer identity, the item counts, the per-item type prefix (followed by the item
 * index) and the end signature. Each key names one XML element of the DRADATO format.
 */
namespace TelveBex
{
    public static class PrinterSetToolsTags
    {
        public const string DATA_SIGN = "DATA_SIGN";
        public const string DATA_FILE_APP_VERSION = "DATA_FILE_APP_VERSION";
        public const string DATA_SIGN_END = "DATA_SIGN_END";
        public const string PRN_GSI = "PRN_GSI";
        public const string PRN_FW_REL = "PRN_FW_REL";
        public const string PRN_SETUP_LINK_ITEM_COUNT = "PRN_SETUP_LINK_ITEM_COUNT";
        public const string PRN_SETUP_ITEM_COUNT = "PRN_SETUP_ITEM_COUNT";
        public const string PRN_SETUP_ITEM_TYPE = "PRN_SETUP_ITEM_TYPE";
        public const string PRN_LOGO_ITEM_COUNT = "PRN_LOGO_ITEM_COUNT";
    }
}
